/*
 * Runs in-game conversations. A LaunchDialogue overload resolves a segment row and starts a
 * coroutine. The coroutine waits behind any running dialogue or screen transition, then positions
 * the talker, listener and Piku and snapshots their state packs. It types each localized line into
 * the speech bubble letter by letter and waits for a validate press or a timed cut. Callbacks and
 * choices can chain further rows before everything is restored. The coroutine shares state through
 * dialogueRunning, pendingDialogues, the current talker and listener, the three state packs and
 * forceStop, and language changes reapply fonts to both bubbles.
 */
using Pikuniku.Persistence;
using Rewired;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DialogueManager : MonoBehaviour
{
	/// <summary>
	/// Placeholder in sprite-bearing lines that is swapped for player 0's input code for that
	/// line's sprite ID.
	/// </summary>
	const string percent = "%";
	/// <summary>
	/// Rewired action IDs passed to player 0's GetButton, GetButtonDown and GetAxis queries.
	/// </summary>
	const int UI_Validate = 5;
	const int UI_Horizontal = 0;
	/// <summary>
	/// Assigned in Awake, so it points at the most recently awakened manager.
	/// </summary>
	public static DialogueManager S;

	public RectTransform bubbleRect;
	public RectTransform textRect;

	public TextMeshProUGUI text;

	/// <summary>
	/// Start overwrites these with the bubbles' inspector font sizes, and they then serve as the
	/// base size whenever fonts are reapplied for a language.
	/// </summary>
	float bubbleDefaultSize = 36f;
	float choiceDefaultSize = 36f;

	public SpeechBubble speechBubble;

	bool forceStop; // en cas de fail, on force la fin du dialogue en cours
	/// <summary>
	/// Reused for every displayed line: it is cleared, refilled with the line's clean text, patched
	/// for sprites, then copied into the bubble text.
	/// </summary>
	StringFast cleanLine = new StringFast(32);

	public DialogueKey dialogueKey;
	public bool debugStatePack;

	/// <summary>
	/// Delay between reveal steps. The timer is only checked once per frame, so at most one
	/// character appears per frame; at 60 fps that is about 16.7 ms per character, not 15.
	/// </summary>
	public float dialogueDelay = 0.015f;

	public ChoiceBubble choiceBubble;
	WaitForSeconds CutBubbleDuration = new WaitForSeconds(0.75f);
	/// <summary>
	/// Pause after each choice change, so a held stick steps through choices instead of cycling
	/// every frame.
	/// </summary>
	WaitForSeconds ChoiceSwitchDuration = new WaitForSeconds(0.4f);


	/// <summary>
	/// Set to the talking module's actionModule when a dialogue starts and cleared when it ends.
	/// </summary>
	public ActionModule CurrentDialogueTarget;

	private void Awake()
	{
		S = this;
	}

	public FontSettingsSO FontSettings;

	/// <summary>
	/// Index of the choice confirmed most recently, written once the choice loop exits.
	/// </summary>
	[ReadOnly]
	public int LastChoice;

	// Start is called before the first frame update
	void Start()
	{
		// The sizes must be read before the first OnLanguageChanged call, because that call feeds
		// them to the font setup as base sizes.
		bubbleDefaultSize = speechBubble.text.fontSize;
		choiceDefaultSize = choiceBubble.text.fontSize;
		OnLanguageChanged(Settings.S.Language);
		GameManager.OnLanguageChanged += OnLanguageChanged;
	}

	void OnDestroy()
	{
		GameManager.OnLanguageChanged -= OnLanguageChanged;
		// Destroying the object stops its coroutines, so the global flag is cleared here or it
		// would stay set.
		GameManager.dialogueIsPlaying = false;
	}

	void OnLanguageChanged(languageEnum newLang)
	{
		FontSettings.SetupTextComponent(speechBubble.text, bubbleDefaultSize, newLang);
		FontSettings.SetupTextComponent(choiceBubble.text, choiceDefaultSize, newLang);
	}

	/// <summary>
	/// The ID-based overloads overwrite the shared static trashSegment. The last overload resolves
	/// the row synchronously before starting the coroutine, which receives only the row and the
	/// type, so the shared instance is read only during this call.
	/// </summary>
	public void LaunchDialogue(string segmentID, dialogueType type, NPC talker, NPC listener, DialMove whoShouldMove = DialMove.Talker)
	{
		// The Unity object check treats a destroyed module as missing as well.
		if (!talker.dialogueModule)
		{
			throw new Exception(talker.name + " doesn't have a DialogueModule!");
		}
		trashSegment.ID = segmentID;
		trashSegment.dialType = type;
		LaunchDialogue(trashSegment, talker.dialogueModule, listener, whoShouldMove);
	}

	public void LaunchDialogue(string segmentID, dialogueType type, dialogueModule talker, NPC listener, DialMove whoShouldMove = DialMove.Talker)
	{
		trashSegment.ID = segmentID;
		trashSegment.dialType = type;
		LaunchDialogue(trashSegment, talker, listener, whoShouldMove);
	}

	static readonly dialogueSegment trashSegment = new dialogueSegment(string.Empty, dialogueType.SceneSpecific);

	public void LaunchDialogue(dialogueSegment segment, NPC talker, NPC listener, DialMove whoShouldMove = DialMove.Talker)
	{
		if (!talker.dialogueModule)
		{
			throw new Exception(talker.name + " doesn't have a DialogueModule!");
		}
		LaunchDialogue(segment, talker.dialogueModule, listener, whoShouldMove);
	}

	/// <summary>
	/// Throws when the segment cannot be resolved for the current level. The listener is optional
	/// and defaults to Piku later on.
	/// </summary>
	public void LaunchDialogue(dialogueSegment segment, dialogueModule talker, NPC listener = null, DialMove whoShouldMove = DialMove.Talker)
	{
		DialRow row = segment.GetSegment(LevelSpecific.S);
		if (row == null)
		{
			throw new Exception("No segments has been found for " + segment.ID);
		}
		StartCoroutine(_LaunchDialogue(segment.dialType, row, talker, listener, whoShouldMove));
	}

	/// <summary>
	/// pendingDialogues counts every coroutine started and not yet finished, queued ones included,
	/// so isPlaying is already true while a dialogue is still waiting its turn. dialogueRunning
	/// marks the one that owns the bubbles.
	/// </summary>
	int pendingDialogues;
	bool dialogueRunning;
	public bool isPlaying {
		get {
			return pendingDialogues > 0;
		}
	}

	/// <summary>
	/// Plays one conversation from start to finish. The steps are: queue, then stage the
	/// characters, then loop over rows (lines, callbacks, choices), then close the bubble and
	/// restore every saved state.
	/// </summary>
	IEnumerator _LaunchDialogue(dialogueType dialType, DialRow segment, dialogueModule dialMod, NPC listener, DialMove whoShouldMove)
	{
		pendingDialogues += 1;
		// Coroutines resume one after another within a frame. The first waiter to see both flags
		// clear sets dialogueRunning before the others check, so only that one proceeds; the extra
		// yield then leaves a one-frame gap after the previous dialogue.
		if (dialogueRunning || TransitionModule.S.isPlaying)
		{
			do
			{
				yield return null;
			} while (dialogueRunning || TransitionModule.S.isPlaying);
			dialogueRunning = true;
			yield return null;
		}
		dialogueRunning = true;

		GameManager.dialogueIsPlaying = true;
		CurrentDialogueTarget = dialMod.actionModule;

		// A module without a talker NPC is handled as a bare collider: characters look at its
		// action module's look target or its transform, and no talker state is saved or restored.
		bool isJustACollider = dialMod.talker == null ? true : false;
		bool emptyListener = listener == null;
		// The listener falls back to Piku, but emptyListener stays true, so the positioning switch
		// and the listener state restore are both skipped.
		if (listener == null)
		{
			listener = LevelSpecific.S.Piku;
		}


		if (LevelSpecific.S.Piku)
		{
			// Snapshots are taken before any look or move behaviour starts so the end of the
			// coroutine can restore them. The listener's pack is saved only when it is not Piku,
			// since PikuSP already covers Piku.
			LevelSpecific.S.Piku.GetStatePack(ref PikuSP, false);
		}
		currentListener = listener;
		currentTalker = (isJustACollider) ? null : dialMod.talker;

		if(!isJustACollider)
		{
			dialMod.talker.isTalking = true;
			dialMod.talker.GetStatePack(ref SPTalker, false);

			if (!emptyListener && listener != LevelSpecific.S.Piku)
			{
				listener.GetStatePack(ref SPListener, false);
			}

			if (!emptyListener && whoShouldMove != DialMove.NoneAndNoDirection)
			{
				dialMod.talker.LookIntenselyAt(listener);
				listener.LookIntenselyAt(dialMod.talker);
			}

			// Piku watches the speaker even when it is only a bystander.
			if(listener != LevelSpecific.S.Piku)
				LevelSpecific.S.Piku.LookIntenselyAt(dialMod.talker);
		}
		else
		{
			if(dialMod.actionModule != null)
			{
				if (!emptyListener && whoShouldMove != DialMove.NoneAndNoDirection)
				{
					listener.LookIntenselyAt(dialMod.actionModule.GetLookTarget());
				}

				if (listener != LevelSpecific.S.Piku)
					LevelSpecific.S.Piku.LookIntenselyAt(dialMod.actionModule.GetLookTarget());
			}
			else
			{
				if (!emptyListener && whoShouldMove != DialMove.NoneAndNoDirection)
				{
					listener.LookIntenselyAt(dialMod.transform);
				}

				if (listener != LevelSpecific.S.Piku)
					LevelSpecific.S.Piku.LookIntenselyAt(dialMod.transform);
			}
		}

		bool ShouldWalkToTarget = true;

		float goalX = 0f;

		Collider2D talkerCollider = dialMod.GetCollider();
		Bounds talkerBounds = talkerCollider.bounds;
		// Staging runs only for an explicit listener. Both walk targets leave a 2-unit gap between
		// the two bodies.
		if(!emptyListener)
		{
			switch (whoShouldMove)
			{
				case DialMove.None:
					// Nobody walks; each character just turns to face the other.
					listener.BehaviorStart_StickTo((talkerBounds.center.x > listener.bodyRb.position.x) == true ? direction.right : direction.left);
					if (!isJustACollider)
					{
						dialMod.talker.BehaviorStart_StickTo((listener.bodyRb.position.x < talkerBounds.center.x) == true ? direction.left : direction.right);
					}
					break;

				case DialMove.NoneAndNoDirection:
					// The listener keeps its forced orientation, and the talker is not touched.
					listener.BehaviorStart_StickTo(listener.forceOrientation);
					break;

				case DialMove.Listener:
					if (talkerBounds.center.x > listener.bodyRb.position.x)
					{
						// Example: talker min.x 10 and listener half-width 1 give goalX 7. A
						// listener centred at 5 walks to 7 facing right; one already at 8 is
						// inside the gap and only turns to face right.
						goalX = talkerBounds.min.x - listener.bodyBounds.extents.x - 2f;
						ShouldWalkToTarget &= listener.bodyBounds.center.x <= goalX;
					}
					else
					{
						goalX = talkerBounds.max.x + listener.bodyBounds.extents.x + 2f;
						ShouldWalkToTarget &= listener.bodyBounds.center.x >= goalX;
					}

					if (ShouldWalkToTarget == true)
					{
						listener.WalkTo(new Vector2(goalX, talkerBounds.center.y), (talkerBounds.center.x > listener.bodyRb.position.x) == true ? direction.right : direction.left);
					}
					else
					{
						listener.BehaviorStart_StickTo((talkerBounds.center.x > listener.bodyRb.position.x) == true ? direction.right : direction.left);
					}
					if (!isJustACollider)
					{
						dialMod.talker.BehaviorStart_StickTo((listener.bodyRb.position.x < talkerBounds.center.x) == true ? direction.left : direction.right);
					}

					break;

				case DialMove.Talker:
					{

						if (!isJustACollider)
						{
							if (listener.bodyBounds.center.x > dialMod.talker.bodyRb.position.x)
							{
								// Mirrors the Listener case, but the talker moves next to the
								// listener's bounds. When it is already close enough it only turns
								// toward the listener.
								goalX = listener.bodyBounds.min.x - dialMod.talker.bodyBounds.extents.x - 2f;
								ShouldWalkToTarget &= dialMod.talker.bodyBounds.center.x <= goalX;
							}
							else
							{
								goalX = listener.bodyBounds.max.x + dialMod.talker.bodyBounds.extents.x + 2f;
								ShouldWalkToTarget &= dialMod.talker.bodyBounds.center.x >= goalX;
							}

							if (ShouldWalkToTarget == true)
							{
								dialMod.talker.WalkTo(new Vector2(goalX, listener.bodyBounds.center.y), direction.none);
							}
							else
                                {
								dialMod.talker.BehaviorStart_StickTo((listener.bodyRb.position.x > dialMod.talker.bodyRb.position.x) == true ? direction.right : direction.left);
							}

						}
						// The listener faces the talker's collider centre. Bare colliders reach
						// only this line in the Talker case.
						listener.BehaviorStart_StickTo((listener.bodyRb.position.x < talkerBounds.center.x) == true ? direction.right : direction.left);
					}

					break;
			}
		}

		// A rolling Piku is taken out of the roll to listen, unless the roll is forced.
		if (LevelSpecific.S.Piku && listener == LevelSpecific.S.Piku && LevelSpecific.S.Piku.isRolling && !LevelSpecific.S.Piku.ForceRoll)
		{
			LevelSpecific.S.Piku.SwitchRoll(false);
		}

		// A bystander Piku faces the speaker: left when Piku stands to the speaker's right.
		if (LevelSpecific.S.Piku && dialMod.talker != LevelSpecific.S.Piku && listener != LevelSpecific.S.Piku)
			LevelSpecific.S.Piku.BehaviorStart_StickTo((LevelSpecific.S.Piku.bodyRb.position.x > (isJustACollider ? talkerBounds.center.x : dialMod.talker.bodyBounds.center.x)) == true ? direction.left : direction.right);

		bool segmentIsDone = false;
		// The speech bubble is opened on the talking module before any text is set.
		speechBubble.Launch(dialMod);

		List<string> segmentList = new List<string>();

		bool ForceExpression = true;
		bool hasRestarted = false;

		// Each pass shows one row. A TO callback or a choice result can replace segment and set
		// hasRestarted, so the loop plays the new row without reopening the bubble.
		while (!segmentIsDone && !forceStop)
		{
			bool checkAlt = true;
			do
			{ } while (!checkAlt && !forceStop);

			speechBubble.addChoice = false;

			// The language is read again on every pass, so a row reached after a language change
			// uses the new language.
			DialLine[] lines = segment.GetLocalDial(Settings.S.Language).LINES;

			if (ForceExpression)
			{
				StartingLine(dialMod, segment.expression);

			} else
			{
				if (segment.expression != DialExpression.NOTHING)
				{
					StartingLine(dialMod, segment.expression);
				}
			}

			bool ShouldShake = false;
			bool ShouldWave = false;


			// Wave toggles the wave component for the whole row, while shake triggers one bubble
			// shake per row.
			if (segment.TEXTFX != null && segment.TEXTFX.Length > 0)
			{
				for (int i = 0; i < segment.TEXTFX.Length; i++)
				{
					switch (segment.TEXTFX[i])
					{
						case DialTextFX.SHAKE:
							ShouldShake = true;
							break;

						case DialTextFX.WAVE:
							ShouldWave = true;
							break;
					}
				}
			}

			textFX_Wave.enabled = ShouldWave;

			if (ShouldShake)
			{
				speechBubble.ShakeIt();
			}

			for (int i = 0; i < lines.Length && !forceStop; i++)
			{
				// All characters are hidden before the new text is assigned so the line never
				// flashes fully.
				speechBubble.text.maxVisibleCharacters = 0;

				if (dialMod.Event_SpeechStart != null)
					dialMod.Event_SpeechStart();

				cleanLine.Clear();
				cleanLine.Append(lines[i].cleanLine);



				if (lines[i].hasSprite)
				{
					cleanLine.Replace(percent, PlayerManager.S.GetPlayer(0).GetCode(lines[i].spriteID));
				}

				speechBubble.text.text = cleanLine.ToString();
				// The forced mesh update plus a one-frame wait makes textInfo.characterCount and
				// the preferred size reflect the new text before they are read.
				speechBubble.text.ForceMeshUpdate();

				yield return null;

				// The bubble width is capped at 600 by GetPreferredSize.
				Vector2 prefSize = GetPreferredSize(speechBubble.text.text, speechBubble.text, 600f, 0f);


				// Only the very first line of a conversation snaps the bubble to size and plays
				// the open sound. Later lines and rows reached by a jump resize with animation.
				if (i == 0 && !hasRestarted)
				{
					speechBubble.SetInstantSize(prefSize);
					GameManager.SoundSystem.PlayUI_SFX(SFX_BubbleOpen);
				}
				else
				{
					speechBubble.SetDesiredSize(prefSize);
				}

				int totalCharacters = speechBubble.text.textInfo.characterCount;
				int counter = 0;
				int visibleCount = 0;

				bool doneDisplayingLine = false;
				bool shouldCut = segment.ShouldCut;
				bool SkipButtonDown = false;

				// The timer is restarted after every reveal step.
				Timer timerLetter = new Timer { duration = dialogueDelay, startTime = -100f };
				timerLetter.Start();
				int ShouldSound = 0;

				// A validate button still held from the previous confirm does not count as
				// skipping until it is released, so holding it cannot race through consecutive
				// lines.
				bool buttonDownOnStart = GameManager.players(0).GetButton(UI_Validate);



				while (!doneDisplayingLine && !forceStop)
				{

					if(timerLetter.IsDone())
					{
						if (SkipButtonDown)
						{
							// Skipping reveals the whole line and snaps the bubble to its final
							// size.
							visibleCount = totalCharacters;
							speechBubble.SetInstantSize(prefSize);
						}
						else
						{
							// With 5 characters, counter 0 to 5 gives 0 to 5 visible. The line is
							// marked done at 5, so the wrap back to 0 is never shown.
							visibleCount = counter % (totalCharacters + 1);
						}

						speechBubble.text.maxVisibleCharacters = visibleCount;

						// The tick sound plays on every fourth step: 0 plays and resets to 3, and
						// the next three steps count down.
						if (ShouldSound == 0)
						{
							GameManager.SoundSystem.PlayUI_SFX(SFX_LetterTick);
							ShouldSound = 3;
						}
						else
						{
							ShouldSound--;
						}

						doneDisplayingLine |= (visibleCount >= totalCharacters);

						counter += 1;

						timerLetter.Start();
					}

					// Rows marked ShouldCut ignore input: the line types out fully and then
					// advances by itself.
					if (!shouldCut)
					{
						if (buttonDownOnStart)
						{
							buttonDownOnStart = GameManager.players(0).GetButton(UI_Validate);
						}
						else
						{
							SkipButtonDown = GameManager.players(0).GetButton(UI_Validate);
						}
					}

					yield return null;
				}


				if(dialMod.Event_SpeechEnd != null)
					dialMod.Event_SpeechEnd();

				if (!shouldCut && !forceStop)
				{
					// The first wait needs the button released and the second needs a fresh press,
					// so the press that skipped the typing cannot also advance the line.
					dialogueKey.Launch();

					while (GameManager.players(0).GetButton(UI_Validate) && !shouldCut && !forceStop)
					{
						yield return null;
					}

					while (!GameManager.players(0).GetButtonDown(UI_Validate) && !shouldCut && !forceStop)
					{
						yield return null;
					}

					dialogueKey.Close();
				}
				else
				{
					if (shouldCut && !forceStop)
					{
						float timeOnStart = Time.time;
						// Cut rows hold the finished line for the row's CutDuration seconds.
						while (timeOnStart + (segment.CutDuration) > Time.time && !forceStop)
						{
							yield return null;
						}
					}
				}
			}

			// Callbacks run in order until a jump happens. CUT and FUNCTION end the row but do not
			// stop the scan, so for [CUT, TO x] the TO still jumps to x.
			if (segment.CALLBACKS != null && segment.CALLBACKS.Length > 0)
			{
				bool jumped = false;
				for (int i = 0; !jumped && i < segment.CALLBACKS.Length; i++)
				{
					switch (segment.CALLBACKS[i].callbackType)
					{
						case DialCallbackEnum.CUT:
							{
								segmentIsDone = true;
							}
							break;
						case DialCallbackEnum.FUNCTION:
							{
								LevelSpecific.S.ExecuteDialogueAction(segment.CALLBACKS[i].stringParam);
								segmentIsDone = true;
							}
							break;
						case DialCallbackEnum.TO:
							{
								if (!forceStop)
								{
									// A location-type dialogue looks up only location rows, and a
									// scene-type dialogue only scene rows. An unknown ID ends the
									// conversation.
									if (dialType == dialogueType.LocationSpecific && LevelSpecific.S.LocationDialogues.list.ContainsKey(segment.CALLBACKS[i].stringParam))
									{
										segment = LevelSpecific.S.LocationDialogues.list[segment.CALLBACKS[i].stringParam].GetRow();
										segmentIsDone = false;
										hasRestarted = true;
										jumped = true;
									}
									else
									{
										if (dialType == dialogueType.SceneSpecific && LevelSpecific.S.SceneDialogues.list.ContainsKey(segment.CALLBACKS[i].stringParam))
										{
											segment = LevelSpecific.S.SceneDialogues.list[segment.CALLBACKS[i].stringParam].GetRow();
											segmentIsDone = false;
											hasRestarted = true;
											jumped = true;
										}
										else
										{
											segmentIsDone = true;
										}
									}
								}
							}
							break;
						default:
							segmentIsDone = true;
							break;
					}
				}
			}
			else
			{
				segmentIsDone = true;
			}

			// Choices are offered only when the row ended without a jump and without a forced
			// stop.
			if (segmentIsDone && !forceStop)
			{
				if (segment.hasChoices)
				{
					int prevChoice = -1;
					int tempChoice = 0;

					speechBubble.addChoice = true;

					choiceBubble.text.text = segment.CHOICES[tempChoice].GetChoiceLine(Settings.S.Language);
					yield return null;

					// The 10 units of extra width pad the choice text inside its bubble.
					choiceBubble.SetInstantSize(new Vector2(choiceBubble.text.preferredWidth + 10f, choiceBubble.text.preferredHeight));
					// The choice bubble is anchored on the listener's module, which means Piku's
					// when no listener was given.
					choiceBubble.Launch(listener.dialogueModule);

					// A confirm counts only after the button has been released once, so the press
					// that ended the last line cannot pick a choice.
					bool buttonStillDown = true;



					while (prevChoice == -1)
					{
						if(buttonStillDown)
						{
							if (!GameManager.players(0).GetButton(UI_Validate))
							{
								buttonStillDown = false;
							}
						}

						if(!buttonStillDown && GameManager.players(0).GetButtonDown(UI_Validate))
						{
							prevChoice = tempChoice;
						}
						else if (GameManager.players(0).GetAxis(UI_Horizontal) < -0.3f || GameManager.players(0).GetNegativeButtonDown(UI_Horizontal))
						{
							// Mathf.Repeat wraps the index: with 3 choices, going left from 0
							// gives Repeat(-1, 3) = 2.
							tempChoice = (int)Mathf.Repeat(tempChoice - 1, segment.CHOICES.Length);

							choiceBubble.text.text = segment.CHOICES[tempChoice].GetChoiceLine(GameManager.CurrentLanguage);
							yield return null;
							choiceBubble.SetDesiredSize(new Vector2(choiceBubble.text.preferredWidth + 10f, choiceBubble.text.preferredHeight));
							yield return ChoiceSwitchDuration;
						}
						else
						{
							if (GameManager.players(0).GetAxis(UI_Horizontal) > 0.3f || GameManager.players(0).GetButtonDown(UI_Horizontal))
							{
								tempChoice = (int)Mathf.Repeat(tempChoice + 1, segment.CHOICES.Length);

								choiceBubble.text.text = segment.CHOICES[tempChoice].GetChoiceLine(GameManager.CurrentLanguage);
								yield return null;
								choiceBubble.SetDesiredSize(new Vector2(choiceBubble.text.preferredWidth + 10f, choiceBubble.text.preferredHeight));
								yield return ChoiceSwitchDuration;
							}
						}



						yield return null;

					}

					LastChoice = prevChoice;
					choiceBubble.Close();
					speechBubble.addChoice = false;

					// The result ID is resolved with the dialogue's own type. If nothing is found,
					// a log is written and the conversation ends, because segmentIsDone stays
					// true.
					if (!string.IsNullOrEmpty(segment.CHOICES[prevChoice].resultSegment))
					{
						segment = new dialogueSegment(segment.CHOICES[prevChoice].resultSegment, dialType).GetSegment(LevelSpecific.S);

						if(segment == null)
						{
							Debug.Log("No segment has been found! (<i>" + prevChoice + "</i>");
						} else
						{
							segmentIsDone = false;
							hasRestarted = true;
						}

					}

				}
			}
		}

		// The bubble is closed, then the coroutine waits for it to disable itself before any
		// character state is restored.
		speechBubble.Close();
		dialMod.alreadyTalkedOnce = true;

		for (int i = 0; i < segmentList.Count; i++)
		{
			LevelSpecific.S.AddDialOccurrence(segmentList[i]);
		}

		while (speechBubble.enabled)
		{
			yield return null;
		}

		if (!isJustACollider)
		{
			// The talker gets back its pre-dialogue state and is flagged as having talked.
			dialMod.talker.SetStatePack(SPTalker, debugStatePack);

			dialMod.talker.hasAlreadyTalked = true;
			dialMod.talker.isTalking = false;

		}

		currentListener = null;
		currentTalker = null;

		CurrentDialogueTarget = null;
		// Clearing dialogueRunning releases the next queued coroutine on its next frame.
		pendingDialogues -= 1;
		dialogueRunning = false;
		GameManager.dialogueIsPlaying = false;

		if (!emptyListener && listener != LevelSpecific.S.Piku)
		{
			listener.SetStatePack(SPListener, debugStatePack);
		}

		if (LevelSpecific.S.Piku)
		{
			LevelSpecific.S.Piku.SetStatePack(PikuSP, debugStatePack);
			// The action detector is refreshed after Piku's state is restored.
			LevelSpecific.S.Piku.actionDetector.Refresh(true);
		}

		// forceStop is reset so the next conversation is not cut short.
		forceStop = false;
	}

	NPC currentTalker;
	NPC currentListener;

	/// <summary>
	/// True only for the running dialogue's characters. A bare collider leaves currentTalker null,
	/// and an implicit Piku listener still counts as currentListener.
	/// </summary>
	public bool IsInDialogue(NPC npc)
	{
		return isPlaying && (currentTalker == npc || currentListener == npc);
	}

	NPC.StatePack PikuSP;
	NPC.StatePack SPTalker;
	NPC.StatePack SPListener;

	public SFX_Object SFX_BubbleOpen;
	public SFX_Object SFX_LetterTick;
	public TextFX_Wave textFX_Wave;

	/// <summary>
	/// Voice only, with no facial expression, read straight from dm.speechData and dm.VoicePitch,
	/// and does nothing without speech data. CUTE and EXCITED share the happy clip, YELLING uses
	/// the mad clip, and PASSIVE and ANNOYED use the annoyed clip.
	/// </summary>
	public void StartingLineForColliders(dialogueModule dm, DialExpression expression)
	{
		if (dm.speechData == null) return;
		switch (expression)
		{
			case DialExpression.NEUTRAL:
				GameManager.SoundSystem.PlayDialogue(dm.speechData.Exp_NEUTRAL, dm.VoicePitch);
				break;
			case DialExpression.MAD:
				GameManager.SoundSystem.PlayDialogue(dm.speechData.Exp_MAD, dm.VoicePitch);
				break;
			case DialExpression.HAPPY:
				GameManager.SoundSystem.PlayDialogue(dm.speechData.Exp_HAPPY, dm.VoicePitch);
				break;
			case DialExpression.CUTE:
				GameManager.SoundSystem.PlayDialogue(dm.speechData.Exp_HAPPY, dm.VoicePitch);
				break;
			case DialExpression.EXCITED:
				GameManager.SoundSystem.PlayDialogue(dm.speechData.Exp_HAPPY, dm.VoicePitch);
				break;
			case DialExpression.THINKING:
				GameManager.SoundSystem.PlayDialogue(dm.speechData.Exp_THINKING, dm.VoicePitch);
				break;
			case DialExpression.PASSIVE:
			case DialExpression.ANNOYED:
				GameManager.SoundSystem.PlayDialogue(dm.speechData.Exp_ANNOYED, dm.VoicePitch);
				break;
			case DialExpression.YELLING:
				GameManager.SoundSystem.PlayDialogue(dm.speechData.Exp_MAD, dm.VoicePitch);
				break;
			case DialExpression.SURPRISED:
				GameManager.SoundSystem.PlayDialogue(dm.speechData.Exp_SURPRISED, dm.VoicePitch);
				break;
			case DialExpression.SAD:
				GameManager.SoundSystem.PlayDialogue(dm.speechData.Exp_SAD, dm.VoicePitch);
				break;
			default:
				GameManager.SoundSystem.PlayDialogue(dm.speechData.Exp_NEUTRAL, dm.VoicePitch);
				break;
		}

	}

	/// <summary>
	/// Sets the module's expression through Act, then plays the matching voice clip if speech data
	/// exists. The clip mapping matches StartingLineForColliders; THINKING shows the passive face
	/// with the thinking clip.
	/// </summary>
	public void StartingLine(dialogueModule dm, DialExpression expression)
	{
		bool ForceExpressionOnCode = false;

		switch (expression)
		{
			case DialExpression.NEUTRAL:
				if (!ForceExpressionOnCode)
					dm.Act(expressionEnum.none);
				if (dm.GetSpeechData())
				{
					GameManager.SoundSystem.PlayDialogue(dm.GetSpeechData().Exp_NEUTRAL, dm.GetVoicePitch());
				}
				break;
			case DialExpression.MAD:
				if (!ForceExpressionOnCode)
					dm.Act(expressionEnum.mad);
				if (dm.GetSpeechData())
				{
					GameManager.SoundSystem.PlayDialogue(dm.GetSpeechData().Exp_MAD, dm.GetVoicePitch());
				}
				break;
			case DialExpression.HAPPY:
				if (!ForceExpressionOnCode)
					dm.Act(expressionEnum.happy);
				if (dm.GetSpeechData())
				{
					GameManager.SoundSystem.PlayDialogue(dm.GetSpeechData().Exp_HAPPY, dm.GetVoicePitch());
				}
				break;
			case DialExpression.CUTE:
				if (!ForceExpressionOnCode)
					dm.Act(expressionEnum.cute);
				if (dm.GetSpeechData())
				{
					GameManager.SoundSystem.PlayDialogue(dm.GetSpeechData().Exp_HAPPY, dm.GetVoicePitch());
				}
				break;
			case DialExpression.EXCITED:
				if (!ForceExpressionOnCode)
					dm.Act(expressionEnum.excited);
				if (dm.GetSpeechData())
				{
					GameManager.SoundSystem.PlayDialogue(dm.GetSpeechData().Exp_HAPPY, dm.GetVoicePitch());
				}
				break;
			case DialExpression.THINKING:
				if (!ForceExpressionOnCode)
					dm.Act(expressionEnum.passive);
				if (dm.GetSpeechData())
				{
					GameManager.SoundSystem.PlayDialogue(dm.GetSpeechData().Exp_THINKING, dm.GetVoicePitch());
				}
				break;
			case DialExpression.PASSIVE:
			case DialExpression.ANNOYED:
				if (!ForceExpressionOnCode)
					dm.Act(expressionEnum.passive);
				if (dm.GetSpeechData())
				{
					GameManager.SoundSystem.PlayDialogue(dm.GetSpeechData().Exp_ANNOYED, dm.GetVoicePitch());
				}
				break;
			case DialExpression.YELLING:
				if (!ForceExpressionOnCode)
					dm.Act(expressionEnum.mad);
				if (dm.GetSpeechData())
				{
					GameManager.SoundSystem.PlayDialogue(dm.GetSpeechData().Exp_MAD, dm.GetVoicePitch());
				}
				break;
			case DialExpression.SURPRISED:
				if (!ForceExpressionOnCode)
					dm.Act(expressionEnum.surprised);
				if (dm.GetSpeechData())
				{
					GameManager.SoundSystem.PlayDialogue(dm.GetSpeechData().Exp_SURPRISED, dm.GetVoicePitch());
				}
				break;
			case DialExpression.SAD:
				if (!ForceExpressionOnCode)
					dm.Act(expressionEnum.sad);
				if (dm.GetSpeechData())
				{
					GameManager.SoundSystem.PlayDialogue(dm.GetSpeechData().Exp_SAD, dm.GetVoicePitch());
				}
				break;
			default:
				if (!ForceExpressionOnCode)
					dm.Act(expressionEnum.none);
				if (dm.GetSpeechData())
				{
					GameManager.SoundSystem.PlayDialogue(dm.GetSpeechData().Exp_NEUTRAL, dm.GetVoicePitch());
				}
				break;
		}
	}

	/// <summary>
	/// Same expression and clip mapping as the module version, applied directly to an NPC.
	/// </summary>
	public void StartingLine(NPC npc, DialExpression expression)
	{
		switch (expression)
		{
			case DialExpression.NEUTRAL:
				npc.Act(expressionEnum.none);
				if (npc.SpeechData)
				{
					GameManager.SoundSystem.PlayDialogue(npc.SpeechData.Exp_NEUTRAL, npc.VoicePitch);
				}
				break;
			case DialExpression.MAD:
				npc.Act(expressionEnum.mad);
				if (npc.SpeechData)
				{
					GameManager.SoundSystem.PlayDialogue(npc.SpeechData.Exp_MAD, npc.VoicePitch);
				}
				break;
			case DialExpression.HAPPY:
				npc.Act(expressionEnum.happy);
				if (npc.SpeechData)
				{
					GameManager.SoundSystem.PlayDialogue(npc.SpeechData.Exp_HAPPY, npc.VoicePitch);
				}
				break;
			case DialExpression.CUTE:
				npc.Act(expressionEnum.cute);
				if (npc.SpeechData)
				{
					GameManager.SoundSystem.PlayDialogue(npc.SpeechData.Exp_HAPPY, npc.VoicePitch);
				}
				break;
			case DialExpression.EXCITED:
				npc.Act(expressionEnum.excited);
				if (npc.SpeechData)
				{
					GameManager.SoundSystem.PlayDialogue(npc.SpeechData.Exp_HAPPY, npc.VoicePitch);
				}
				break;
			case DialExpression.THINKING:
				npc.Act(expressionEnum.passive);
				if (npc.SpeechData)
				{
					GameManager.SoundSystem.PlayDialogue(npc.SpeechData.Exp_THINKING, npc.VoicePitch);
				}
				break;
			case DialExpression.PASSIVE:
			case DialExpression.ANNOYED:
				npc.Act(expressionEnum.passive);
				if (npc.SpeechData)
				{
					GameManager.SoundSystem.PlayDialogue(npc.SpeechData.Exp_ANNOYED, npc.VoicePitch);
				}
				break;
			case DialExpression.YELLING:
				npc.Act(expressionEnum.mad);
				if (npc.SpeechData)
				{
					GameManager.SoundSystem.PlayDialogue(npc.SpeechData.Exp_MAD, npc.VoicePitch);
				}
				break;
			case DialExpression.SURPRISED:
				npc.Act(expressionEnum.surprised);
				if (npc.SpeechData)
				{
					GameManager.SoundSystem.PlayDialogue(npc.SpeechData.Exp_SURPRISED, npc.VoicePitch);
				}
				break;
			case DialExpression.SAD:
				npc.Act(expressionEnum.sad);
				if (npc.SpeechData)
				{
					GameManager.SoundSystem.PlayDialogue(npc.SpeechData.Exp_SAD, npc.VoicePitch);
				}
				break;
			default:
				npc.Act(expressionEnum.none);
				if (npc.SpeechData)
				{
					GameManager.SoundSystem.PlayDialogue(npc.SpeechData.Exp_NEUTRAL, npc.VoicePitch);
				}
				break;
		}
	}

	/// <summary>
	/// Only the width is clamped: text wanting 750 units wide with a 600 maximum returns 600, and
	/// the height is left as measured.
	/// </summary>
	Vector2 GetPreferredSize(string desiredText, TextMeshProUGUI textComponent, float maxWidth, float maxHeight)
	{
		Vector2 prefSize = textComponent.GetPreferredValues(desiredText, maxWidth, maxHeight);

		if (prefSize.x > maxWidth)
		{
			prefSize.x = maxWidth;
		}

		return prefSize;
	}


}
