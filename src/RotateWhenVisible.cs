/*
 * Spins target only while at least one of several VisibilityDetectors reports it visible. Each
 * visibility change adjusts a shared counter, and the component enables itself above zero and
 * disables at zero or below, which stops Update.
 */
using UnityEngine;

public class RotateWhenVisible : MonoBehaviour
{
    public VisibilityDetector[] vd;

    public Transform target;

    public Vector3 RotationPerSecond;

    int totalVisible = 0;


    private void Start()
    {
        for (int i = 0; i < vd.Length; i++)
        {
            vd[i].Event_OnVisibilityChange += OnVisibilityChanged;
        }
    }

    void OnVisibilityChanged(bool isVisible)
    {
        if (isVisible) { AddVisible(); } else { RemoveVisible(); }
    }

    private void Update()
    {
        // Transform.Rotate takes Euler degrees, so (0, 0, 90) turns the target a quarter turn each
        // second.
        target.Rotate(RotationPerSecond * Time.deltaTime);
    }

    public void Visible() { enabled = true; }
    public void Invisible() { enabled = false; }

    public void AddVisible()
    {
        totalVisible += 1;
        if (totalVisible > 0) { Visible(); }
    }

    public void RemoveVisible()
    {
        totalVisible -= 1;
        if (totalVisible <= 0) { Invisible(); }
    }

    public void OnDestroy()
    {
        // Outside play mode nothing is unsubscribed. Detectors that are already destroyed are
        // skipped.
        if (!Application.isPlaying) { return; }
        for (int i = 0; i < vd.Length; i++)
        {
            if (!vd[i]) { continue; }
            vd[i].Event_OnVisibilityChange -= OnVisibilityChanged;
        }
    }
}
