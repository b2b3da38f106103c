/*
 * Slides a rigidbody between its starting position and that position plus offsetWhenOpen,
 * following a ground button's ON and OFF events. Open and Close only flip isOpen and re-enable the
 * component. FixedUpdate then eases the body toward its target and disables the component on
 * arrival, so no physics work is done while it is at rest. Because the component starts enabled,
 * the first steps settle the body at its closed position and then disable it.
 */
using Pikuniku;
using UnityEngine;

public class OpenableObstacle : MonoBehaviour
{

    public GroundButton GrBut;

    public Collider2D collido;

    public Rigidbody2D rb;
    private Vector2 closedPos;
    public Vector2 offsetWhenOpen;
    private Vector2 openedPos;

    public float duration = 0.5f;
    public float speed = 10f;

    private bool isOpen;

    private void Start()
    {
        closedPos = rb.position;
        openedPos = closedPos + offsetWhenOpen;

        GrBut.Event_ON += Open;
        GrBut.Event_OFF += Close;
    }

    void Open(bool instant = false)
    {
        if (!isOpen)
        {
            isOpen = true;
            enabled = true;
        }
    }

    void Close(bool instant = false)
    {
        if (isOpen)
        {
            isOpen = false;
            enabled = true;
        }
    }

    public void FixedUpdate()
    {
        if (isOpen)
        {
            if (rb.position.ApproximateVector2(openedPos, 0.05f))
            {
                rb.MovePosition(openedPos);
                enabled = false;
                return;
            }

            // Each step covers a fixed share of the remaining distance. With speed 10 and a 0.02 s
            // physics step that is 20%, so the motion slows as it nears the target until the 0.05
            // check snaps it into place.
            rb.MovePosition(Vector2.Lerp(rb.position, openedPos, Time.fixedDeltaTime * speed));


        }
        else
        {
            if (rb.position.ApproximateVector2(closedPos, 0.05f))
            {
                rb.MovePosition(closedPos);
                enabled = false;
                return;
            }

            rb.MovePosition(Vector2.Lerp(rb.position, closedPos, Time.fixedDeltaTime * speed));


        }
    }


}
