/*
 * The lab capsule that holds the hybrid. Open() slides its glass by openOffset over duration and then
 * frees the way (glassCollider off). The component stays enabled exactly while the glass moves, so a
 * caller can wait for `enabled` to drop. Opening an open cage does nothing.
 */
using UnityEngine;

public class HQ_HybridCage : MonoBehaviour
{
    public Transform glassTransform;
    public Collider2D glassCollider;
    public Vector3 openOffset = new Vector3(0f, 3f, 0f);
    public float duration = 1f;
    public SFX_Object SFX_Open;

    [ReadOnly] public bool isOpen;

    private Vector3 closedPosition;
    private float currentTime;

    private void Awake()
    {
        this.enabled = false;
    }

    public void Open()
    {
        if (isOpen)
            return;

        isOpen = true;
        currentTime = 0f;
        if (glassTransform != null)
            closedPosition = glassTransform.localPosition;
        if (SFX_Open != null)
            GameManager.SoundSystem.PlayW_SFX(SFX_Open, transform.position);
        this.enabled = true;
    }

    private void Update()
    {
        float t = duration > 0f ? currentTime / duration : 1f;
        if (t >= 1f)
        {
            t = 1f;
            if (glassCollider != null)
                glassCollider.enabled = false;
            this.enabled = false;
        }
        else
        {
            currentTime += Time.deltaTime;
        }

        if (glassTransform != null)
            glassTransform.localPosition = closedPosition + openOffset * EasingFunction.EaseInOutCubic(0f, 1f, t);
    }
}
