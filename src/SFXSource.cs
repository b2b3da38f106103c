/*
 * Plays sound effects through one AudioSource. Start moves the source to the camera's depth, and
 * PlaySFX skips any effect when the camera is farther away than the source's maxDistance.
 */
using UnityEngine;

public class SFXSource : MonoBehaviour
{
    public AudioSource AS;

    public Transform selfTransform;

    public void Start()
    {
        selfTransform = transform;
        selfTransform.position = new Vector3(selfTransform.position.x, selfTransform.position.y, LevelSpecific.S.PikuCam.trueCamTransform.position.z);
    }

    public void PlaySFX(SFX sfx)
    {
        // The distance is measured in 2D, so the depth set in Start does not count.
        if (Vector2.Distance(LevelSpecific.S.PikuCam.trueCamTransform.position, selfTransform.position) > AS.maxDistance) return;


        AS.clip = sfx.clip;
        AS.volume = sfx.volume;
        AS.pitch = sfx.randomPitch ? Random.Range(sfx.pitchRange.x, sfx.pitchRange.y) : 1f;
        AS.Play();
    }
}
