/*
 * Checks three devices driven by a BaseButton. The elevator rises or sinks at its maximum speed,
 * stops at the top, and shows an arrow that matches its motion. The air blower sizes its air
 * column from SetHeight and switches its parts on and off with the button. The swipe door moves to
 * its open point, measured from where it starts, and returns when switched off.
 */
using UnityEngine;
using Xunit;

public class LevelButtonMechanismTests : EngineTest
{
    [Fact]
    public void ElevatorRisesAtMaxSpeedOnButtonOnThenSnapsToTheTopAndReversesOnOff()
    {
        var button = Make<BaseButton>();
        var elevator = Make<Elevator>();
        elevator.button = button;
        elevator.selfTransform = elevator.transform;
        // At 5 units per second the 2-unit climb takes 0.4 s, so after the 1 s run the platform
        // must already be stopped at the top.
        elevator.maxHeight = 2f;
        elevator.maxSpeed = 5f;
        elevator.screenRenderer = elevator.gameObject.AddComponent<MeshRenderer>();
        elevator.upArrow = new Material((Shader)null);
        elevator.downArrow = new Material((Shader)null);
        elevator.noArrow = new Material((Shader)null);
        elevator.platformRB = new GameObject("Platform").AddComponent<Rigidbody2D>();
        // With gravity off, only the elevator's velocity moves the platform.
        elevator.platformRB.gravityScale = 0f;
        EngineLoop.Frame();

        button.TurnIt_ON();
        Assert.Same(elevator.upArrow, elevator.screenRenderer.sharedMaterial);
        EngineLoop.Run(0.1f);
        Assert.Equal(0f, elevator.platformRB.velocity.x, 4);
        Assert.Equal(5f, elevator.platformRB.velocity.y, 4);
        EngineLoop.Run(1f);
        Assert.Equal(new Vector2(0f, 2f), elevator.platformRB.position);
        Assert.Equal(Vector2.zero, elevator.platformRB.velocity);
        // At rest at the top the velocity is zero and the screen shows no arrow.
        Assert.Same(elevator.noArrow, elevator.screenRenderer.sharedMaterial);

        // A second ON while up starts nothing; OFF sends it down, and ON mid-way sends it back up.
        button.TurnIt_ON();
        Assert.Same(elevator.noArrow, elevator.screenRenderer.sharedMaterial);
        button.TurnIt_OFF();
        EngineLoop.Run(0.1f);
        Assert.Equal(-5f, elevator.platformRB.velocity.y, 4);
        // ON partway down reverses the elevator, which climbs back to the top.
        button.TurnIt_ON();
        EngineLoop.Run(1f);
        Assert.Equal(new Vector2(0f, 2f), elevator.platformRB.position);
    }

    [Fact]
    public void AirBlowerSetHeightSizesItsColumnAndButtonTogglesIt()
    {
        LevelKit.Scene();
        var blower = Make<AirBlower>();
        blower.button = Make<BaseButton>();
        blower.particles_air = blower.gameObject.AddComponent<ParticleSystem>();
        blower.collider_air = blower.gameObject.AddComponent<BoxCollider2D>();
        // The air collider starts disabled, so the later check shows that turning the blower ON
        // enables it.
        blower.collider_air.enabled = false;
        blower.effector = blower.gameObject.AddComponent<BuoyancyEffector2D>();
        blower.meshRenderer_heat = new GameObject("Heat").AddComponent<MeshRenderer>();
        blower.helix = blower.gameObject.AddComponent<ConstantTransformRotation>();
        blower.loop = blower.gameObject.AddComponent<LoopingAudioSource>();
        blower.loop.audioSource = blower.gameObject.AddComponent<AudioSource>();
        blower.collidersWhenActive = new Collider2D[] { blower.gameObject.AddComponent<CircleCollider2D>() };

        // From a height of 12: the column is 13 tall and centred at 6.5, half its height. The
        // effector surface sits at 12, and the heat scale and particle lifetime take the values
        // checked below.
        blower.SetHeight(12f);
        Assert.Equal(13f, blower.collider_air.size.y);
        Assert.Equal(6.5f, blower.collider_air.offset.y);
        Assert.Equal(13.4f, blower.meshRenderer_heat.transform.localScale.y, 4);
        Assert.Equal(12f, blower.effector.surfaceLevel);
        Assert.Equal(0.6f, blower.particles_air.main.startLifetime.constant, 4);

        EngineLoop.Frame();
        blower.button.TurnIt_ON();
        Assert.Equal(AirBlower.AirBlowerState.ACTIVE, blower.CurrentState);
        Assert.True(blower.collider_air.enabled);
        Assert.True(blower.particles_air.isPlaying);
        blower.button.TurnIt_OFF();
        Assert.Equal(AirBlower.AirBlowerState.INACTIVE, blower.CurrentState);
        // Turning it OFF disables the extra colliders and hides the heat renderer.
        Assert.False(blower.collidersWhenActive[0].enabled);
        Assert.False(blower.meshRenderer_heat.enabled);
    }

    [Fact]
    public void SwipeDoorOnItsOwnTransformOpensToItsOpenPointAndClosesBack()
    {
        LevelKit.Scene();
        var button = Make<BaseButton>();
        var go = new GameObject("SwipeDoor");
        go.SetActive(false);
        // The door starts at (2, 1). Its open point (0, 3) is an offset from that start, so the
        // door opens to (2, 4).
        go.transform.position = new Vector3(2f, 1f, 0f);
        var door = go.AddComponent<SwipeDoor>();
        door.button = button;
        door.selfTransform = go.transform;
        door.rb = go.AddComponent<Rigidbody2D>();
        door.rb.isKinematic = true;
        // Without the safety collider, nothing but the movement needs to be set up.
        door.useSafetyCollider = false;
        door.Position_Open = new Vector2(0f, 3f);
        go.SetActive(true);
        EngineLoop.Frame();

        button.TurnIt_ON();
        EngineLoop.Run(1f);
        // The door switches its own component off once it reaches the open point.
        Assert.False(door.enabled);
        Assert.Equal(2f, door.rb.position.x, 3);
        Assert.Equal(4f, door.rb.position.y, 2);

        button.TurnIt_OFF();
        EngineLoop.Run(1f);
        // Turning it OFF brings the door back to its starting height of 1.
        Assert.Equal(1f, door.rb.position.y, 2);
    }
}
