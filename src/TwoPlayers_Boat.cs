/*
 * Counts Piku colliders inside the boat's trigger and starts the ending coroutine once two are
 * aboard, with counting frozen while the ending plays.
 */
using UnityEngine;

public class TwoPlayers_Boat : MonoBehaviour
{
    public Transform boatTransform;
    public int PikusOnBoat;
    public float boatForce = 2000f;
    public MeshRenderer boatRenderer;
    public Rigidbody2D boatRb;
    public SFX_Object audio_sailOpen;
    public float finalTime;

    public Transform sailTransform;

    public TwoPlayers_Ending endScript;


    public void Start()
    {
        // The centre of mass is moved one unit down in the body's local space.
        boatRb.centerOfMass = -Vector2.up;
    }

    public void OnTriggerEnter2D(Collider2D hit)
    {
        if (!endScript.isPlaying)
        {
            if (hit.IsPiku())
                PikusOnBoat++;
            // The check runs on every enter, so it can also fire when a non-Piku collider enters
            // while the count is 2.
            if (PikusOnBoat == 2)
                StartCoroutine(endScript._PlayEnd());
        }
    }
    public void OnTriggerExit2D(Collider2D hit)
    {
        if (!endScript.isPlaying && hit.IsPiku())
            PikusOnBoat--;
    }
}
