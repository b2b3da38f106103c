/*
 * Holds one insect cutscene's animator, clip, camera bounds and music, and caches a hash of the
 * clip name for Animator.Play.
 */
using UnityEngine;

public class Insect_Scene : MonoBehaviour
{
    public Animator animator;
    public AnimationClip clip;
    public CamBounds camBounds;
    public AudioClip music;

    [HideInInspector] public int id;

    private void Start()
    {
        id = Animator.StringToHash(clip.name);
    }
}
