/*
 * Keeps a tumbleweed hidden until Piku enters its trigger while it is offscreen. It then puts the
 * tumbleweed back at its start position and lets a constant force roll it as a dynamic body.
 * Update waits for it to be seen and then leave view before hiding it again. The component's
 * enabled flag marks a run in progress.
 */
using UnityEngine;

public class Lake_Tumbleweed : MonoBehaviour
{
    public Rigidbody2D rb;
    public MeshRenderer meshRenderer;
    public Collider2D collido;
    public ConstantForce2D force;
    private Vector2 startPosition;
    private int state;
    private bool firstTime = true;



    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Do nothing if the script is already on.
        if (enabled) {
            return;
        }

        // Do nothing if it's not Piku.
        if (!collision.IsPiku()) {
            return;
        }

        // Return if the mesh renderer is visible.
        if (meshRenderer.isVisible) {
            return;
        }

        Reset();
        Launch();
    }


    private void Launch()
    {
        meshRenderer.enabled = true;
        collido.enabled = true;
        force.enabled = true;
        enabled = true;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0f;
        rb.bodyType = RigidbodyType2D.Dynamic;
    }


    private void Hide()
    {
        meshRenderer.enabled = false;
        collido.enabled = false;
        rb.bodyType = RigidbodyType2D.Kinematic;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0f;
        force.enabled = false;
        enabled = false;
    }


    private void Reset()
    {
        if (!Application.isPlaying) {
            return;
        }

        // The start position is taken from wherever the body sits the first time it launches.
        if (firstTime) {
            firstTime = false;
            startPosition = rb.transform.position;
        }

        state = 0;
        rb.transform.position = new Vector3(startPosition.x, startPosition.y, rb.transform.position.z);
    }


    private void Update()
    {
        switch (state)
        {
            case 0:
                // State 0 waits until the tumbleweed is first seen, so it is not hidden before the
                // camera has shown it. isVisible counts any camera, including the editor's scene
                // view.
                if (meshRenderer.isVisible) {
                    state = 1;
                }
                break;

            case 1:
                if (!meshRenderer.isVisible) {
                    state = 2;
                }
                break;

            case 2:
                Hide();
                break;
        }
    }
}
