/*
 * Resets a ball to the spot where the spawner stood at Start, with no speed or spin, each time the
 * linked button raises Event_ON. A small puff plays at the ball's old position unless the reset is
 * instant.
 */
using UnityEngine;

public class BallSpawner : MonoBehaviour
{
    public Rigidbody2D ball;

    Vector2 position;
    public BaseButton button;


    void Start()
    {
        // The spawn point is captured once, so moving the spawner later does not change it.
        position = transform.position;

        button.Event_ON += Restart;
    }

    private void Restart(bool instant = false)
    {
        if(!instant)
        {
            ScreenEffects.S.LaunchSmallPuff(ball.position);
        }

        ball.velocity = Vector2.zero;
        ball.position = position;
        ball.rotation = 0;
        ball.angularVelocity = 0;
    }
}
