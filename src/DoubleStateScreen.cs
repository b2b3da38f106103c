/*
 * Switches a screen's texture between two atlas offsets as its linked button turns on or off;
 * instant is ignored.
 */
using UnityEngine;

public class DoubleStateScreen : ActivableByButton
{
    public Vector2 OnOffset;
    public Vector2 OffOffset;
    public MeshRenderer rendo;
    // Start is called before the first frame update
    void Start()
    {
        if (button != null)
        {
            button.Event_ON += SetOn;
            button.Event_OFF += SetOff;
        }
    }

    public void SetOn(bool instant = false)
    {
        // Writing renderer.material gives this renderer its own material instance.
        rendo.material.mainTextureOffset = OnOffset;
    }

    public void SetOff(bool instant = false)
    {
        rendo.material.mainTextureOffset = OffOffset;
    }
}
