/*
 * The neon sign over the boss stage. Launch(i) lights sign i alone: it flickers blinkCount times,
 * blinkInterval apart, then stays lit. Stop() puts every sign out.
 */
using UnityEngine;

public class HQ_Boss_Neon : MonoBehaviour
{
    public Renderer[] neons;
    public float blinkInterval = 0.08f;
    public int blinkCount = 3;
    public SFX_Object SFX_Neon;

    [ReadOnly] public int currentIndex = -1;

    private int blinksLeft;
    private float nextBlink;

    private void Awake()
    {
        Stop();
    }

    public void Launch(int index)
    {
        SetAll(false);
        if (index < 0 || index >= neons.Length)
        {
            currentIndex = -1;
            this.enabled = false;
            return;
        }

        currentIndex = index;
        neons[index].enabled = true;
        blinksLeft = blinkCount * 2;
        nextBlink = Time.time + blinkInterval;
        this.enabled = blinksLeft > 0;

        if (SFX_Neon != null)
            GameManager.SoundSystem.PlayW_SFX(SFX_Neon, neons[index].transform.position);
    }

    public void Stop()
    {
        SetAll(false);
        currentIndex = -1;
        blinksLeft = 0;
        this.enabled = false;
    }

    private void Update()
    {
        if (currentIndex < 0 || blinksLeft <= 0)
        {
            this.enabled = false;
            return;
        }

        if (Time.time < nextBlink)
            return;

        // Off and on again for each flicker; the last toggle leaves it lit.
        blinksLeft--;
        neons[currentIndex].enabled = blinksLeft % 2 == 0;
        nextBlink = Time.time + blinkInterval;
    }

    private void SetAll(bool lit)
    {
        for (int i = 0; i < neons.Length; i++)
        {
            if (neons[i] != null)
                neons[i].enabled = lit;
        }
    }
}
