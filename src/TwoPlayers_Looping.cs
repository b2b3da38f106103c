/*
 * Switches which halves of a loop track each listed car collides with as it rides through the
 * loop. Trigger objects report hits through HasCollided along with their position on the loop. The
 * chosen setting depends on that position, on the car's last recorded loop position, and on which
 * side of the trigger the car is. IgnoreCollision applies the setting to the car's body, head and
 * wheel colliders.
 */
using UnityEngine;

public class TwoPlayers_Looping : MonoBehaviour {

    public Transform center;
    public float radius = 5f;
    public NewPikuCar[] AllowedVehicle;
    public float MinVelocity;
    public Collider2D LeftPart;
    public Collider2D RightPart;

    public enum TriggerPosition {UP, LEFT, RIGHT, DOWN}

    /// <summary>
    /// Both halves start ignored for every allowed vehicle until a trigger turns one on.
    /// </summary>
    public void Start() {

        for (int i = 0; i < AllowedVehicle.Length; i++) {
            IgnoreCollision(AllowedVehicle[i], LeftPart, false);
            IgnoreCollision(AllowedVehicle[i], RightPart, false);
        }

    }

    /// <summary>
    /// Called by a trigger
    /// </summary>
    /// <param name="hit">object colliding</param>
    /// <param name="trigger">trigger that was hit</param>
    public void HasCollided(Collider2D hit, Looping_Collision trigger) {

        // Only the body collider is matched, so hits from head or wheel colliders are ignored.
        NewPikuCar car = GetCar(hit);
        if(car == null) return;

        switch (trigger.position) {
            case TriggerPosition.DOWN:

                // Coming down after the left trigger, the car collides with the left half only;
                // both branches below do the same.
                if(car.LastLoopPosition == TriggerPosition.LEFT) {

                    if(car.rb.position.x < trigger.transform.position.x) {
                        IgnoreCollision(car, LeftPart, true);
                        IgnoreCollision(car, RightPart, false);
                    }
                    else {
                        IgnoreCollision(car, LeftPart, true);
                        IgnoreCollision(car, RightPart, false);
                    }

                }
                else if(car.LastLoopPosition == TriggerPosition.RIGHT) {

                    // Coming down after the right trigger, the car collides with the right half
                    // only, whichever side it is on.
                    if(car.rb.position.x < trigger.transform.position.x) {
                        IgnoreCollision(car, LeftPart, false);
                        IgnoreCollision(car, RightPart, true);
                    }
                    else {
                        IgnoreCollision(car, LeftPart, false);
                        IgnoreCollision(car, RightPart, true);
                    }

                }
                else {

                    // For any other last position the side decides: left of the trigger gives the
                    // right half, right of it gives the left half.
                    if(car.rb.position.x < trigger.transform.position.x) {
                        IgnoreCollision(car, LeftPart, false);
                        IgnoreCollision(car, RightPart, true);
                    }
                    else {
                        IgnoreCollision(car, LeftPart, true);
                        IgnoreCollision(car, RightPart, false);
                    }

                }
            break;
            
            case TriggerPosition.RIGHT:

                // Below the right trigger the car collides with both halves; above it, with the
                // right half only.
                if(car.rb.position.y < trigger.transform.position.y) {
                    IgnoreCollision(car, LeftPart, true);
                    IgnoreCollision(car, RightPart, true);
                }
                else {
                    IgnoreCollision(car, LeftPart, false);
                    IgnoreCollision(car, RightPart, true);
                }
            break;

            case TriggerPosition.LEFT:

                // Below the left trigger the car collides with both halves; above it, with the
                // left half only.
                if(car.rb.position.y < trigger.transform.position.y) {
                    IgnoreCollision(car, LeftPart, true);
                    IgnoreCollision(car, RightPart, true);
                }
                else {
                    IgnoreCollision(car, LeftPart, true);
                    IgnoreCollision(car, RightPart, false);
                }
            break;

            case TriggerPosition.UP:

                // At the top both halves are solid.
                IgnoreCollision(car, LeftPart, true);
                IgnoreCollision(car, RightPart, true);

            break;
            default:
            break;
        }

        // Recorded for the next DOWN hit; for example, a car that hits LEFT and then DOWN ends up
        // colliding with the left half only.
        car.LastLoopPosition = trigger.position;

    }

    /// <summary>
    /// ShouldCollide true means the car collides with the collider; it is inverted because
    /// Physics2D.IgnoreCollision takes whether to ignore.
    /// </summary>
    public void IgnoreCollision(NewPikuCar car, Collider2D collider, bool ShouldCollide) {

        ShouldCollide = !ShouldCollide;

        Physics2D.IgnoreCollision(car.carCollider, collider, ShouldCollide);
        Physics2D.IgnoreCollision(car.headCollider, collider, ShouldCollide);

        // Each wheel collider gets the same setting as the body and head.
        for (int i = 0; i < car.wheelColliders.Length; i++) {
            Physics2D.IgnoreCollision(car.wheelColliders[i], collider, ShouldCollide);
        }

    }

    public NewPikuCar GetCar(Collider2D collider) {

        for (int i = 0; i < AllowedVehicle.Length; i++) {
            if(collider == AllowedVehicle[i].carCollider) return AllowedVehicle[i];
        }

        // Null when the collider belongs to no allowed vehicle, which makes HasCollided return
        // early.
        return null;

    }
    
}
