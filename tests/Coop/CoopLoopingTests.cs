using UnityEngine;
using Xunit;

// The co-op car loop: triggers round the circle tell the loop where a car is, and the loop turns
// the car's collisions with its left and right halves on and off so the car can drive round it.
public class CoopLoopingTests : EngineTest
{
    [Fact]
    public void LoopTriggersSwitchWhichHalfOfTheLoopTheCarRidesOn()
    {
        var carGo = new GameObject("Car");
        carGo.SetActive(false);
        var car = carGo.AddComponent<NewPikuCar>();
        car.rb = carGo.AddComponent<Rigidbody2D>();
        car.carCollider = carGo.AddComponent<BoxCollider2D>();
        car.headCollider = carGo.AddComponent<CircleCollider2D>();
        car.wheelColliders = new Collider2D[] { carGo.AddComponent<CircleCollider2D>(), carGo.AddComponent<CircleCollider2D>() };

        var loop = Make<TwoPlayers_Looping>();
        loop.AllowedVehicle = new[] { car };
        loop.LeftPart = new GameObject("Left").AddComponent<EdgeCollider2D>();
        loop.RightPart = new GameObject("Right").AddComponent<EdgeCollider2D>();
        Looping_Collision Trigger(TwoPlayers_Looping.TriggerPosition position, Vector2 at)
        {
            var go = new GameObject(position.ToString());
            go.transform.SetParent(loop.transform);
            go.transform.position = at;
            var trigger = go.AddComponent<Looping_Collision>();
            trigger.position = position;
            return trigger;
        }
        var down = Trigger(TwoPlayers_Looping.TriggerPosition.DOWN, new Vector2(0f, -5f));
        var left = Trigger(TwoPlayers_Looping.TriggerPosition.LEFT, new Vector2(-5f, 0f));
        var up = Trigger(TwoPlayers_Looping.TriggerPosition.UP, new Vector2(0f, 5f));
        EngineLoop.Frame();

        bool RidesOn(Collider2D part)
        {
            bool ignored = Physics2D.GetIgnoreCollision(car.carCollider, part);
            Assert.Equal(ignored, Physics2D.GetIgnoreCollision(car.headCollider, part));
            Assert.Equal(ignored, Physics2D.GetIgnoreCollision(car.wheelColliders[1], part));
            return !ignored;
        }

        // On start the loop is passed through on both halves.
        Assert.False(RidesOn(loop.LeftPart));
        Assert.False(RidesOn(loop.RightPart));

        // Entering at the bottom from the left, heading right: ride up the right half; another
        // collider than the car body changes nothing.
        car.rb.position = new Vector2(-1f, -5f);
        down.SendMessage("OnTriggerEnter2D", car.carCollider, SendMessageOptions.DontRequireReceiver);
        Assert.False(RidesOn(loop.LeftPart));
        Assert.True(RidesOn(loop.RightPart));
        down.SendMessage("OnTriggerEnter2D", car.headCollider, SendMessageOptions.DontRequireReceiver);
        Assert.Equal(TwoPlayers_Looping.TriggerPosition.DOWN, car.LastLoopPosition);
        car.rb.position = new Vector2(1f, -5f);
        down.SendMessage("OnTriggerEnter2D", car.wheelColliders[0], SendMessageOptions.DontRequireReceiver);
        Assert.True(RidesOn(loop.RightPart));

        // Over the top: both halves; down the left side below its trigger: still both; back at the
        // bottom after the left side: the left half.
        up.SendMessage("OnTriggerEnter2D", car.carCollider, SendMessageOptions.DontRequireReceiver);
        Assert.True(RidesOn(loop.LeftPart) && RidesOn(loop.RightPart));
        car.rb.position = new Vector2(-5f, -1f);
        left.SendMessage("OnTriggerEnter2D", car.carCollider, SendMessageOptions.DontRequireReceiver);
        Assert.True(RidesOn(loop.LeftPart) && RidesOn(loop.RightPart));
        Assert.Equal(TwoPlayers_Looping.TriggerPosition.LEFT, car.LastLoopPosition);
        car.rb.position = new Vector2(1f, -5f);
        down.SendMessage("OnTriggerEnter2D", car.carCollider, SendMessageOptions.DontRequireReceiver);
        Assert.True(RidesOn(loop.LeftPart));
        Assert.False(RidesOn(loop.RightPart));
    }
}
