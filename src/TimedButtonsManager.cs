/*
 * Turns on when its count of pressed single-use buttons reaches their total. The first press
 * starts a coroutine that shrinks a line from MaxLine toward zero as a timer runs. If the timer
 * ends first, every button is reset; if the manager turns on first, the line is shown full in
 * doneColor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimedButtonsManager : BaseButton
{
    public SingleUseButton[] buttons;
    int currentActivatedButton;
    public float countdown = 3;

    int ButtonCount;

    public SFX_Object SFX_Countdown;

    public LineRenderer line;
    public Color progressColor;
    public Color doneColor;
    public float MaxLine = -1.8f;

    public void Start()
    {
        ButtonCount = buttons.Length;

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].Event_ON += AddingOne;
            buttons[i].Event_OFF += RemovingOne;
        }
    }

    public void AddingOne(bool instant = false)
    {
        // Only the first press, moving the count from 0 to 1, starts a countdown.
        if (currentActivatedButton == 0)
            StartCoroutine(_Countdown());

        currentActivatedButton++;

        if (!isOn && currentActivatedButton == ButtonCount)
        {
            TurnIt_ON(false);
            line.startColor = line.endColor = doneColor;
        }
    }

    public void RemovingOne(bool instant = false)
    {
        currentActivatedButton--;

        // Any release turns the whole manager off again.
        if (isOn)
            TurnIt_OFF(false);
    }

    IEnumerator _Countdown()
    {
        line.SetPosition(1, Vector3.right * MaxLine);
        line.startColor = line.endColor = progressColor;

        Timer timerTemp = new Timer
        {
            duration = countdown
        };
        timerTemp.Start();

        while (!isOn && !timerTemp.IsDone())
        {
            // With MaxLine -1.8 and the timer half done, the line's end point sits at x -0.9.
            line.SetPosition(1, Vector3.right * MaxLine * (1 - timerTemp.GetNormalised()));
            yield return null;
        }

        if (timerTemp.IsDone() && !isOn)
        {
            line.SetPosition(1, Vector3.zero);

            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Reset();
            }
        }

        else if (isOn)
        {
            line.SetPosition(1, Vector3.right * MaxLine);
            line.startColor = line.endColor = doneColor;
        } 
    }
}
