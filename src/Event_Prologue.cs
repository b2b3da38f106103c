/*
 * Plays the prologue as a chain of Animator sequences, with public methods for starting sequences,
 * sounds, music, dialogue and the final scene load. WaitForDialogue freezes the given animator by
 * setting its speed to 0. It then types each localized line into a TextMeshPro box with a ticking
 * sound and waits for player 0's dialogue button. TO callbacks lead on to further dialogue rows,
 * and the animator speed goes back to 1 at the end so the sequence resumes. The input prompt
 * sprite tracks controller changes through a handler subscribed in Start and removed in OnDestroy.
 * EndIt loads the scene named by FirstScene.
 */
using NaughtyAttributes;
using Pikuniku;
using Pikuniku.Persistence;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class Event_Prologue : MonoBehaviour
{
    public TextMeshProUGUI textContainer;
    public SFX_Object SFX_LetterTick;
    public Image InputImg;
    public SceneSO FirstScene;
    public FontSettingsSO fontSettings;
    /// <summary>
    /// The state name is hashed once in Start; PlayAnotherSequence plays this state on whichever
    /// Sequences animator it is given.
    /// </summary>
    private const string MainSequenceString = "MainSequence";
    private int MainSequenceInt;

    public Animator[] Sequences;
    public dialogueSO dialogueSheet;
    /// <summary>
    /// Indexed by the int passed to WaitForDialogue. TextID is the key into dialogueSheet.list, and
    /// talkingFace is optional.
    /// </summary>
    public DialoguePart[] dialogueParts;
    public WorldMusic_Source musicSource;

    public AudioSource audio_Explosion;
    public AudioSource audio_Airhorn;
    public AudioSource audio_Jingle;

    /// <summary>
    /// One reusable buffer, cleared and refilled for each line before being copied into the text
    /// box.
    /// </summary>
    private StringFast dialogueString = new StringFast(32);

    [System.Serializable]
    public class DialoguePart
    {
        public string TextID;
        public NewFace talkingFace;
    }

    public void Start()
    {
        GameManager.SoundSystem.SetMainVolume(1, 0);
        PlayerManager.S.Event_OnControllerChanged += SetImg;
        // Fills the prompt sprite once at start; the image stays hidden until a line finishes
        // typing.
        SetImg(0);
        InputImg.enabled = false;
        MainSequenceInt = Animator.StringToHash(MainSequenceString);

        SwitchLanguage(GameManager.CurrentLanguage);
        PlayAnotherSequence(0);
    }

    private void SwitchLanguage(languageEnum newLang)
    {
        textContainer.font = fontSettings.GetFont(newLang);
    }

    public void OnDestroy()
    {
        // Outside play mode the handler is not removed.
        if (!Application.isPlaying)
            return;

        PlayerManager.S.Event_OnControllerChanged -= SetImg;
    }

    public void SetImg(int PlayerID)
    {
        // Only player 0's controller changes update the prompt.
        if (PlayerID != 0)
            return;

        InputImg.sprite = PlayerManager.S.GetPlayer(0).GetInputSprite(InputWorld.Dialogue);
    }

    public void WaitForDialogue(int index, Animator animator)
    {
        // Does nothing outside play mode; otherwise starts the coroutine and returns at once.
        if (!Application.isPlaying)
            return;
        StartCoroutine(_PlayDialogue(index, animator));

    }

    private IEnumerator _PlayDialogue(int index, Animator animator)
    {
        // Holds the calling animator still until the whole dialogue, including any rows reached
        // through TO callbacks, is finished.
        animator.speed = 0;

        DialRow segment = dialogueSheet.list[dialogueParts[index].TextID].GetRow();

        bool segmentIsDone = false;
        // Repeats while a TO callback has pointed segment at another row, rereading that row's
        // lines in the current language.
        while (!segmentIsDone)
        {
            DialLine[] lines = segment.GetLocalDial(Settings.S.Language).LINES;


            for (int i = 0; i < lines.Length; i++)
            {
                // Hides every character before the new text is assigned, so the line never shows
                // in full for a frame.
                textContainer.maxVisibleCharacters = 0;

                dialogueString.Clear();

                dialogueString.Append(lines[i].cleanLine);


                textContainer.text = dialogueString.ToString();
                // ForceMeshUpdate plus one frame lets textInfo.characterCount reflect the new line
                // before typing starts.
                textContainer.ForceMeshUpdate();
                yield return null;

                int totalCharacters = textContainer.textInfo.characterCount;
                int counter = 0;
                int visibleCount = 0;
                bool doneDisplayingLine = false;

                bool shouldCut = segment.ShouldCut;
                bool SkipButtonDown = false;
                // One step of the typing animation every 0.015 seconds; the timer is restarted
                // after each step.
                Timer timerLetter = new Timer { duration = 0.015f, startTime = -100 };
                timerLetter.Start();

                // Counts down after each tick sound, so a sound plays on steps 0, 4, 8 and so on,
                // with three silent steps in between.
                int ShouldSound = 0;

                // If the button is already held when the line starts, it must be released and
                // pressed again before it counts as a skip.
                bool buttonDownOnStart = GameManager.players(0).GetButton(5);


                // The double negation uses the Unity object's bool conversion, so a missing
                // talkingFace is skipped.
                if (!!dialogueParts[index].talkingFace)
                {
                    dialogueParts[index].talkingFace.mouth.Babble();
                }

                //Fancy typewriter transition
                while (!doneDisplayingLine)
                {

                    if (timerLetter.IsDone())
                    {

                        if (SkipButtonDown)
                        {
                            visibleCount = totalCharacters;
                        }
                        else
                        {
                            // Counter runs from 0 to totalCharacters. For a 10-character line, the
                            // 11th step shows all 10 and ends the typing. A skip shows everything
                            // on the next step.
                            visibleCount = counter % (totalCharacters + 1);
                        }

                        textContainer.maxVisibleCharacters = visibleCount;

                        if (ShouldSound == 0)
                        {
                            GameManager.SoundSystem.PlayUI_SFX(SFX_LetterTick);
                            ShouldSound = 3;
                        }
                        else
                        {
                            ShouldSound--;
                        }
                        // Once true, the flag stays true for the rest of the line.
                        doneDisplayingLine |= visibleCount >= totalCharacters;
                        counter++;
                        timerLetter.Start();
                    }

                    // Lines from a row marked ShouldCut ignore the skip button and do not wait for
                    // acknowledgement.
                    if (!shouldCut)
                    {
                        if (buttonDownOnStart)
                        {
                            buttonDownOnStart = GameManager.players(0).GetButton(5);

                        }
                        else
                        {
                            SkipButtonDown = GameManager.players(0).GetButton(5);
                        }
                    }

                    yield return null;
                }
                if (!!dialogueParts[index].talkingFace)
                {
                    dialogueParts[index].talkingFace.mouth.ToPassive();
                }
                //Draw the cursor and wait for the user to acknowledge the line;

                if (!shouldCut)
                {
                    InputImg.enabled = true;
                    // Waits first for the button to be released, then for a fresh press, so the
                    // press that skipped the typing does not also acknowledge the line.
                    while (GameManager.players(0).GetButton(5) && !shouldCut)
                    {
                        yield return null;
                    }
                    while (!GameManager.players(0).GetButtonDown(5) && !shouldCut)
                    {
                        yield return null;
                    }
                }



                // Callbacks are checked after each line. A TO callback swaps segment to the named
                // row, and any other type marks the row done. The order of callbacks matters
                // because a later entry overrides an earlier one's result.
                if (segment.CALLBACKS.Length > 0)
                {
                    for (int callI = 0; callI < segment.CALLBACKS.Length; callI++)
                    {
                        DialCallbackEnum callback = segment.CALLBACKS[callI].callbackType;
                        switch (callback)
                        {
                            case DialCallbackEnum.TO:

                                segment = dialogueSheet.list[segment.CALLBACKS[callI].stringParam].GetRow();
                                segmentIsDone = false;
                                // Segment already points at the new row, so setting callI to that
                                // row's callback count ends the scan.
                                callI = segment.CALLBACKS.Length;
                                break;
                            default:
                                segmentIsDone = true;
                                break;
                        }
                    }

                }
                else
                {
                    // A row with no callbacks finishes after this line.
                    segmentIsDone = true;
                }
                InputImg.enabled = false;
            }
        }



        // Clears the text before the animator resumes.
        textContainer.maxVisibleCharacters = 0;

        animator.speed = 1;
    }



    public void PlayAnotherSequence(int index)
    {
        Sequences[index].Play(MainSequenceInt);
    }

    public void EndIt()
    {
        Debug.Log("Ending prologue");
        // Loads by name from the FirstScene asset, replacing the current scene.
        SceneManager.LoadScene(FirstScene.SceneName);
    }

    public void LaunchMusic()
    {
        musicSource.Play();
    }

    public void StopMusic()
    {
        musicSource.Stop(5);
    }

    public void LaunchJingle()
    {
    }

    public void Audio_LaunchExplosion()
    {
        audio_Explosion.Play();
    }
    public void Audio_LaunchAirhorn()
    {
        audio_Airhorn.Play();
    }
    public void Audio_LaunchJingle()
    {
        audio_Jingle.Play();
    }
    public void Audio_StopJingle()
    {
        audio_Jingle.Stop();
    }
}
