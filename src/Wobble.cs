/*
 * Scales a transform in a wobble that decays over time. MakeItWobble starts a countdown and
 * enables the component, and Update calls Warp each frame. Once Warp reports the countdown spent,
 * the component disables itself with the original scale restored.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class Wobble : MonoBehaviour
{
    public Transform toWarp;
    public bool isWobbling;
    public Vector3 startScale;
    public Vector3 maxScale;
    private Vector3 addScale;
    private float timeLeft;

    [Range(0f, 6.63225f)]
    public float timeOffsetY;

    public float speed = 20f;
    public float maxTime = 3f;

    [Range(0f, 6.63225f)]
    public float timeOffsetX = 0.5f;

    private float localTime = 6.63225f;

    private void Start()
    {
        startScale = toWarp.localScale;
        // Cached once here, so maxScale edits made after Start are not picked up.
        addScale = maxScale - startScale;
    }

    public void Update()
    {
        if (!Warp())
        {
            enabled = false;
        }
    }

    public bool Warp()
    {
        if (timeLeft <= 0f)
        {
            timeLeft = 0f;
            toWarp.localScale = startScale;
            return false;
        }

        timeLeft -= Time.deltaTime;
        // Fade falls from 1 to 0 as the countdown runs out; with maxTime 3 and 1.5 seconds left it
        // is 0.5, which halves the swing.
        float fade = Mathf.InverseLerp(0f, maxTime, timeLeft);
        float scaleX = startScale.x + addScale.x * (Mathf.Sin(localTime + timeOffsetX) + 1f) / 2f * fade;
        float scaleY = startScale.y + addScale.y * (Mathf.Sin(localTime + timeOffsetY) + 1f) / 2f * fade;
        // Vector3.forward pins the z scale to 1, whatever startScale.z was.
        Vector3 targetScale = Vector3.up * scaleY + Vector3.right * scaleX + Vector3.forward;
        toWarp.localScale = Vector3.Lerp(toWarp.localScale, targetScale, Time.deltaTime * 20f);
        localTime += Time.deltaTime * speed;
        return true;
    }

    [Button(ButtonSizes.Medium)]
    public void MakeItWobble()
    {
        // The phase resets only when idle, so triggering again mid-wobble keeps the motion
        // continuous.
        if (!enabled)
        {
            localTime = 6.63225f;
        }
        timeLeft = maxTime;
        enabled = true;
    }
}
