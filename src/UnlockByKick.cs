/*
 * A lock opened by a kick: the first kick on its KickModule sets activated, turns the rotator by
 * angle (clockwise when kicked from the left, the other way from the right) over duration, and then
 * frees what it held by switching its blocking colliders off. isAnimating is true while it turns.
 */
using System.Collections;
using UnityEngine;

public class UnlockByKick : MonoBehaviour
{
    public KickModule km;
    public Transform rotator;
    public float angle = 90f;
    public float duration = 1f;
    public Collider2D[] blockingColliders;
    public SFX_Object SFX_OnUnlock;

    [ReadOnly] public bool activated;
    [ReadOnly] public bool isAnimating;

    private void Start()
    {
        km.Event_Kicked += OnKicked;
    }

    private void OnDestroy()
    {
        if (km != null)
            km.Event_Kicked -= OnKicked;
    }

    public void OnKicked(NPC kicker, Vector2 position, Vector2 direction)
    {
        if (activated)
            return;

        activated = true;
        isAnimating = true;
        km.Event_Kicked -= OnKicked;

        if (SFX_OnUnlock != null)
            GameManager.SoundSystem.PlayW_SFX(SFX_OnUnlock, position);

        StartCoroutine(_Unlock(direction.x >= 0f ? -angle : angle));
    }

    private IEnumerator _Unlock(float signedAngle)
    {
        if (rotator != null)
        {
            Vector3 startAngles = rotator.localEulerAngles;
            Vector3 endAngles = startAngles + Vector3.forward * signedAngle;

            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                rotator.localEulerAngles = Vector3.LerpUnclamped(startAngles, endAngles, EasingFunction.EaseOutBack(0f, 1f, t / duration));
                yield return null;
            }
            rotator.localEulerAngles = endAngles;
        }

        for (int i = 0; i < blockingColliders.Length; i++)
        {
            if (blockingColliders[i] != null)
                blockingColliders[i].enabled = false;
        }

        isAnimating = false;
    }
}
