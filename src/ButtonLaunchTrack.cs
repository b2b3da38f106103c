/*
 * Changes world music when its button turns on. Start subscribes Apply to Event_ON, and Apply
 * fades each track in or out over fadeDuration according to ShouldPlay.
 */
using UnityEngine;

public class ButtonLaunchTrack : ActivableByButton
{
    public BackgroundMusicSO.MusicTrack_PlaySettings shouldBePlaying;

    public bool oneTimeOnly = true;

    public float fadeDuration = 5f;

    #region Unity
    public void Start()
    {
        //Subscribe to event
        button.Event_ON += Apply;
    }

    #endregion

    #region Methods
    public void Apply(bool instant = false)
    {
        // With oneTimeOnly, Apply unsubscribes itself first, so later ON events do nothing.
        if (oneTimeOnly)
        {
            //Unsubscribe to event
            button.Event_ON -= Apply;
        }

        //Loop through set parameters
        for (int x = 0; x < shouldBePlaying.ShouldPlay.Length; x++)
        {
            // Index x is used as the track number, so ShouldPlay entries match WorldMusic tracks
            // by position.
            if (shouldBePlaying.ShouldPlay[x])
            {
                //Fade it IN.
                GameManager.SoundSystem.WorldMusic.PlayTrack(x, fadeDuration);
            }
            else
            {
                //Fade it OUT.
                GameManager.SoundSystem.WorldMusic.StopTrack(x, fadeDuration);
            }
        }
    }
    #endregion
}
