/*
 * A laser barrier. Open switches the beam off (its collider off, the beam shrinking to nothing) so the
 * way is free; Close switches it back on. Both animate over duration unless asked to be instant.
 * isOpen is the barrier's state from the moment it is asked. A linked button opens it when turned on
 * and closes it when turned off. The link and the start state are set in Awake, before any event script
 * runs.
 */
using UnityEngine;

public class HQ_Laser : ActivableByButton
{
    [ReadOnly] public bool isOpen;
    public bool startOpen;

    [Space]
    public Collider2D laserCollider;
    public Transform beamTransform;
    public Renderer[] beamRenderers;
    public float duration = 0.25f;

    [Space]
    public SFX_Object SFX_OnOpen;
    public SFX_Object SFX_OnClose;

    private Vector3 beamScale = Vector3.one;
    private Transform scaledBeam;
    private float currentLerp = 1f;

    private void Awake()
    {
        if (button)
        {
            button.Event_ON += OnActivation;
            button.Event_OFF += OnDeactivation;
        }

        if (startOpen)
            Open(true);
        else
            Close(true);
    }

    private void OnActivation(bool instant)
    {
        Open(instant);
    }

    private void OnDeactivation(bool instant)
    {
        Close(instant);
    }

    public void Open(bool instant = false)
    {
        SetOpen(true, instant);
    }

    public void Close(bool instant = false)
    {
        SetOpen(false, instant);
    }

    private void SetOpen(bool open, bool instant)
    {
        if (isOpen == open && !instant)
            return;

        isOpen = open;
        if (laserCollider != null)
            laserCollider.enabled = !open;

        if (instant)
        {
            SetLerp(open ? 0f : 1f);
            this.enabled = false;
            return;
        }

        if (!open)
            SetRenderers(true);
        SFX_Object sfx = open ? SFX_OnOpen : SFX_OnClose;
        if (sfx != null)
            GameManager.SoundSystem.PlayW_SFX(sfx, transform.position);
        this.enabled = true;
    }

    private void Update()
    {
        float target = isOpen ? 0f : 1f;
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        SetLerp(Mathf.MoveTowards(currentLerp, target, step));

        if (currentLerp == target)
            this.enabled = false;
    }

    // 1 is the full beam, 0 none; the beam's thickness (its local y scale) follows the eased value.
    private void SetLerp(float lerp)
    {
        currentLerp = lerp;
        if (beamTransform != null)
        {
            // The full beam is the scale the beam had when first seen.
            if (scaledBeam != beamTransform)
            {
                beamScale = beamTransform.localScale;
                scaledBeam = beamTransform;
            }

            Vector3 scale = beamScale;
            scale.y = beamScale.y * EasingFunction.EaseOutCubic(0f, 1f, lerp);
            beamTransform.localScale = scale;
        }
        SetRenderers(lerp > 0f);
    }

    private void SetRenderers(bool visible)
    {
        for (int i = 0; i < beamRenderers.Length; i++)
        {
            if (beamRenderers[i] != null)
                beamRenderers[i].enabled = visible;
        }
    }
}
