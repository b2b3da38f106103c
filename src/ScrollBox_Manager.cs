/*
 * Runs a slot-machine puzzle. Start wires every box to this manager, and Update advances all
 * unactivated boxes every intervalDuration seconds. When a box reports activation, the manager
 * checks whether every box is activated and showing targetIndex. If so, it switches itself off for
 * good.
 */
using UnityEngine;

public class ScrollBox_Manager : BaseButton
{
    public ScrollBox_Box[] boxes;
    public Material[] materials;

    public int targetIndex;

    float intervalCurrentDuration;
    public float intervalDuration = 0.5f;


    public void Start()
    {
        for (int i = 0; i < boxes.Length; i++)
        {
            boxes[i].SetupScroll(materials);
            boxes[i].manager = this;
        }
    }

    public void Update()
    {
        intervalCurrentDuration += Time.deltaTime;
        if (intervalCurrentDuration >= intervalDuration)
        {
            MakeItScroll();
            // The counter resets to zero rather than subtracting the interval, so any overshoot
            // from a long frame is dropped.
            intervalCurrentDuration = 0f;
        }
    }



    public void MakeItScroll()
    {
        for (int i = 0; i < boxes.Length; i++)
        {
            boxes[i].Scroll();
        }
    }

    public void BoxKicked()
    {
        // Once Resolved has disabled this component, later kicks are ignored.
        if (!this.enabled) return;

        if (isDone())
        {
            Resolved();
        }
    }

    public bool isDone()
    {
        for (int i = 0; i < boxes.Length; i++)
        {
            if (!boxes[i].isActivated) return false;
            // A box locked on the wrong material fails the check. It has to be kicked again to
            // unlock it and let it keep scrolling.
            if (boxes[i].ScrollIndex != targetIndex) return false;
        }
        return true;
    }

    public void Resolved()
    {
        TurnIt_ON(false);
        // Clearing canBeActivated and disabling the component stops both further activation and
        // scrolling.
        canBeActivated = false;
        this.enabled = false;
    }
}
