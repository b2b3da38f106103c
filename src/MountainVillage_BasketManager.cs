/*
 * Runs a best-of-three kick-ball match between the player and a villager. A separate coroutine
 * call to _StartMatch drives the whole match: it raises both players on platforms, reads out the
 * rules, then hands the villager to VillagerAI and waits. Goal (triggered per scored point)
 * updates the shared score vector, and the coroutine polls it until either side reaches 3. It then
 * stages the win or loss celebration, returns both players to their house spots, pays out a win,
 * tracks win and loss streaks, and zeroes the score for the next match.
 */
using System.Collections;
using Pikuniku;
using Rewired;
using TMPro;
using UnityEngine;

public class MountainVillage_BasketManager : MonoBehaviour
{
	/// <summary>
	/// Updated by OnBallKicked, which Start subscribes to the ball's kick event.
	/// </summary>
	public NPC WhoKickedLast;
	public KickModule ballKm;
	public Rigidbody2D ballRb;
	public Collider2D ballCollider;
	/// <summary>
	/// x holds Player1's points and y the villager's; both are floats, so RefreshScore casts them
	/// to int for display.
	/// </summary>
	public Vector2 score;
	public Piku Player1;
	public Villager Player2;
	public TextMeshPro ScoreText_Left;
	public TextMeshPro ScoreText_Right;
	public SFX_Object SFX_Goal;
	public SFX_Object SFX_LongWhistle;
	public SFX_Object SFX_ShortWhistle;
	public Rigidbody2D PlatformL;
	public Rigidbody2D PlatformR;
	public Transform PlatformL_HidePosition;
	public Transform PlatformR_HidePosition;
	public Transform PlatformL_ShowPosition;
	public Transform PlatformR_ShowPosition;
	public Transform Avatar_Player1;
	public Transform Avatar_Player2;
	public Transform HousePos1;
	public Transform HousePos2;
	public float Avatar_GamePos = 7.5f;
	public float Avatar_EndPos = 6f;
	public CamBounds camBounds;
	public AudioSource MusicAS;
	public Transform ballDefaultPos;
	public RumbleAsset Rumble_OnPoint;
	public float Rumble_OnPointDuration;

	[Space]
	public Transform final_cloudWrapper;

	public Transform final_cloudTransform;
	public MeshRenderer final_cloudRenderer;
	public ParticleSystem final_cloudParticles;

	public Transform final_confettiWrapper;

	public ParticleSystem final_confettiParticles;

	private Vector3 final_cloudPosition;
	private Vector3 final_confettiPosition;

	public Event_MountainVillage_Basket eventScript;

	public SFX_Object SFX_Elevator;
	public SFX_Object SFX_Countdown;
	public SFX_Object SFX_OnWin;
	public SFX_Object SFX_OnLoss;

	/// <summary>
	/// Consecutive match results; each result resets the opposite counter, so only an unbroken
	/// streak reaches 3.
	/// </summary>
	private int lossRow;
	private int winRow;

	/// <summary>
	/// Steps must run in order: the scene is rearranged behind a closed transition, the platforms
	/// rise after it opens, and play only starts once the rules dialogue finishes.
	/// </summary>
	public IEnumerator _StartMatch()
	{
		GameManager.SoundSystem.WorldMusic.Pause();

		Player2.canSleep = false;
		Player2.actionModule.isEnabled = false;

		// posBefore is read but not used later in this method.
		var posBefore = this.Player1.bodyRb.position;
		this.Player1.BehaviorStart_StickTo(direction.right);

		TransitionModule.S.Close(duration: 1, tfx: TransitionModule.S.TFX_HorizontalDoors);
		while (TransitionModule.S.isPlaying) { yield return null; }

		// The platforms are dropped to their hidden spots while the screen is covered, so both
		// players can be teleported onto them before the reveal.
		PlatformL.MovePosition(PlatformL_HidePosition.position);
		PlatformR.MovePosition(PlatformR_HidePosition.position);

		yield return null;

		ScoreText_Left.text = ScoreText_Right.text = "0";
		// Waiting a physics step and a frame end lets the MovePosition calls settle before the
		// players are teleported.
		yield return new WaitForFixedUpdate();
		yield return new WaitForEndOfFrame();

		this.Player1.Teleport(PlatformL_HidePosition.position + Vector3.up);
		this.Player2.Teleport(PlatformR_HidePosition.position + Vector3.up);
		this.Player1.BehaviorStart_StickTo(direction.right);
		this.Player2.BehaviorStart_StickTo(direction.left);
		LevelSpecific.S.PikuCam.InstantBounds(camBounds);
		yield return Yields.WaitForASec;


		TransitionModule.S.Open(duration: 1, tfx: TransitionModule.S.TFX_HorizontalDoors);

		GameManager.SoundSystem.PlayW_SFX(SFX_Elevator);

		// Loops until both platforms are within 0.05 of their show heights, so neither one can end
		// the rise early.
		while (MathHelpers.Approximate(PlatformL.position.y, PlatformL_ShowPosition.position.y, 0.05f) == false
			 || MathHelpers.Approximate(PlatformR.position.y, PlatformR_ShowPosition.position.y, 0.05f) == false)
		{
			// Upward speed is 5 per unit of remaining distance, capped to 0..2. For example, 1
			// unit below gives 5, clamped to 2, while 0.2 below gives 1, so the platform slows as
			// it arrives.
			PlatformL.velocity = Vector2.up * (Mathf.Clamp((PlatformL_ShowPosition.position.y - PlatformL.position.y) * 5, 0, 2));
			PlatformR.velocity = Vector2.up * (Mathf.Clamp((PlatformR_ShowPosition.position.y - PlatformR.position.y) * 5, 0, 2));
			yield return new WaitForFixedUpdate();
		}

		// Velocity is cleared before snapping to the exact height; otherwise the platform would
		// drift past the target.
		PlatformL.velocity = PlatformR.velocity = Vector2.zero;
		PlatformL.MovePosition(PlatformL_ShowPosition.position);
		PlatformR.MovePosition(PlatformR_ShowPosition.position);
		yield return Yields.WaitForASemiSec;

		yield return Player2._WaitForDialogue(MatchRules, Player1, DialMove.NoneAndNoDirection);
		yield return Yields.WaitForASemiSec;

		GameManager.SoundSystem.PlayW_SFX(SFX_LongWhistle);

		MusicAS.Play();
		// Clearing forceOrientation undoes the facing that BehaviorStart_StickTo imposed during
		// the intro.
		Player1.forceOrientation = Player2.forceOrientation = 0;
		Player1.PlayerInput();
		Player2.CustomBehavior(VillagerAI);

		// The first side to 3 points ends the match; Goal is what advances the score.
		while (score.x != 3 && score.y != 3)
			yield return null;

		GameManager.SoundSystem.PlayW_SFX(SFX_LongWhistle);
		MusicAS.Stop();
		Player1.CustomBehavior(null);
		Player2.CustomBehavior(null);
		Player2.Act(expressionEnum.none);
		Player1.Act(expressionEnum.none);
		yield return Yields.WaitForASec;

		Player1.Dance(true);
		Player2.Dance(true);
		// On a win the sad cloud goes over the villager and the confetti over Player1; on a loss
		// they swap. Only x is assigned here, so y and z keep their earlier values.
		if (score.x == 3)
		{
			GameManager.SoundSystem.PlayW_SFX(SFX_OnWin);
			Player2.Act(expressionEnum.sad);
			this.final_cloudPosition.x = Player2.bodyRb.position.x;
			Player1.Act(expressionEnum.happy);
			this.final_confettiPosition.x = Player1.bodyRb.position.x;
		}
		else
		{
			GameManager.SoundSystem.PlayW_SFX(SFX_OnLoss);
			Player2.Act(expressionEnum.happy);
			this.final_cloudPosition.x = Player1.bodyRb.position.x;
			Player1.Act(expressionEnum.sad);
			this.final_confettiPosition.x = Player2.bodyRb.position.x;
		}

		this.final_cloudWrapper.position = this.final_cloudPosition;
		this.final_confettiWrapper.position = this.final_confettiPosition;

		this.final_cloudTransform.localScale = Vector3.zero;
		this.final_cloudRenderer.enabled = true;
		this.final_confettiParticles.Play();

		// The cloud scales in over 0.3 seconds. LerpUnclamped keeps any spring overshoot above 1
		// instead of cutting it off.
		for (float i = 0; i < 0.3f; i += Time.deltaTime)
		{
			this.final_cloudTransform.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.Spring(0, 1, i / 0.3f));
			yield return null;
		}

		this.final_cloudTransform.localScale = Vector3.one;
		this.final_cloudParticles.Play();
		yield return Yields.WaitFor4Secs;

		TransitionModule.S.Close(duration: 1, tfx: TransitionModule.S.TFX_HorizontalDoors);
		while (TransitionModule.S.isPlaying) { yield return null; }

		this.final_confettiParticles.Stop();
		this.final_cloudParticles.Stop();
		this.final_cloudRenderer.enabled = false;

		Player1.Act(expressionEnum.none);
		Player2.Act(expressionEnum.none);
		Player2.Dance(false);
		Player1.Dance(false);

		this.Player1.Teleport(HousePos1.position + Vector3.up);
		this.Player2.Teleport(HousePos2.position + Vector3.up);

		yield return Yields.WaitForASec;

		// Passes true when Player1 reached 3 points.
		eventScript.OnGameEnd(score.x >= 3);
		yield return Yields.WaitForASec;

		// The ball is reset while the screen is still covered, so the next match starts from
		// ballDefaultPos.
		ballRb.velocity = Vector2.zero;
		ballRb.angularVelocity = 0;
		ballRb.position = ballDefaultPos.position;

		GameManager.SoundSystem.WorldMusic.Resume();

		TransitionModule.S.Open(duration: 1, tfx: TransitionModule.S.TFX_HorizontalDoors);
		while (TransitionModule.S.isPlaying) { yield return null; }

		if (score.x == 3)
		{
			this.lossRow = 0;
			this.winRow++;
			// Checked with == so the achievement call happens once, when the streak first hits 3,
			// not again at 4 or more.
			if (this.winRow == 3)
				Pikuniku.Achievements.AchievementManager.S.Baskick_Wins(3);

			yield return Player2._WaitForDialogue(basketWin, Player1, DialMove.Talker);

			//Winning prize
			var wallet = InventoryManager.S.Coins;
			wallet.AddCredit(5);
		}
		else
		{
			this.winRow = 0;
			this.lossRow++;
			if (this.lossRow == 3)
				Pikuniku.Achievements.AchievementManager.S.Baskick_Loss(3);

			yield return Player2._WaitForDialogue(basketLose, Player1, DialMove.Talker);
		}

		yield return null;

		Player2.BehaviorStart_Wander();
		Player1.PlayerInput();

		Player2.actionModule.isEnabled = true;
		Player2.canSleep = true;

		// The score is zeroed only at the very end, because the checks above still read it. The
		// display texts keep the final numbers until the next _StartMatch sets them to "0".
		this.score = Vector2.zero;
	}

	private static readonly dialogueSegment MatchRules = new dialogueSegment("vilBasketRules", dialogueType.SceneSpecific);
	private static readonly dialogueSegment basketWin = new dialogueSegment("vilBasketWin", dialogueType.SceneSpecific);
	private static readonly dialogueSegment basketLose = new dialogueSegment("vilBasketLose", dialogueType.SceneSpecific);

	public float DistanceTiming = 1;

	private void Start()
	{
		this.ballKm.Event_Kicked += OnBallKicked;
	}

	public void OnBallKicked(NPC npc, Vector2 position, Vector2 direction)
	{
		this.WhoKickedLast = npc;
	}

	/// <summary>
	/// ID 0 credits Player1 (score.x) and any other ID credits the villager (score.y); the scorer
	/// looks happy and the other surprised.
	/// </summary>
	public void Goal(int ID)
	{
		if (ID == 0)
		{
			this.score.x++;
			this.Player2.Act(expressionEnum.surprised);
			this.Player2.FX_Shake();
			this.Player1.Act(expressionEnum.happy);
			this.Player1.FX_Shake();
		}
		else
		{
			this.score.y++;
			this.Player2.Act(expressionEnum.happy);
			this.Player2.FX_Shake();
			this.Player1.Act(expressionEnum.surprised);
			this.Player1.FX_Shake();
		}

		RefreshScore();

		GameManager.SoundSystem.PlayW_SFX(SFX_ShortWhistle);
		LevelSpecific.S.PikuCam.Shake(0.75f, 2f);
		
		if (SFX_Goal)
			GameManager.SoundSystem.PlayW_SFX(SFX_Goal);

		// Rumble is sent to player 0 only, whichever side scored.
		PlayerManager.S.GetPlayer(0).Vibrate_OneShot(Rumble_OnPoint, Rumble_OnPointDuration);
	}

	public void RefreshScore()
	{
		ScoreText_Left.text = ((int)score.x).ToString();
		ScoreText_Right.text = ((int)score.y).ToString();
	}

	public void ResetScore()
	{
		score = Vector2.zero;
		RefreshScore();
	}

	public float prevAxisHorizontal;
	/// <summary>
	/// Uses Time.deltaTime, so it is built to be called once per frame. winner is the target stick
	/// direction: +1 moves right when the ball is right of (villager x minus 1), else -1.
	/// </summary>
	public void VillagerAI()
	{
		float winner = 0;
		if (this.ballKm.rb.position.x + 1 > Player2.bodyRb.position.x)
			winner = 1;
		else
			winner = -1;

		//Timing of IA action
		if (DistanceTiming >= 1 * 0.7f)
		{
			bool hasBeenKicked = false;
			if (winner > 0)
			{
				//Base jump
				if (Mathf.Abs(ballKm.rb.position.x - Player2.bodyRb.position.x) < 5)
					Player2.buttonJump = true;
			}
			else
			{
				// Ground actions are skipped while the villager is falling. When the ball's right
				// edge is within 2.5 of the villager's left edge, the villager jumps if the ball
				// is wholly above its head and kicks it otherwise.
				if (this.Player2.state_Movement != NPC.movementEnum.Fall)
				{
					//Jump
					if (Mathf.Abs(ballCollider.bounds.max.x - Player2.bodyBounds.min.x) < 2.5)
					{
						if (ballCollider.bounds.min.y > Player2.bodyBounds.max.y)
							Player2.buttonJump = true;
						else
						{
							Player2.Kick(ballKm);
							hasBeenKicked = true;
						}

						Player2.Act(expressionEnum.surprised, 0.3f);
					}
				}
			}

			//Headkick
			if (!hasBeenKicked && Random.value > 0.2f)
			{
				if (Mathf.Abs(this.Player1.bodyRb.position.x - Player2.bodyRb.position.x) < 3.5f)
				{
					Player2.Kick(this.Player1.kickModule);
					Player2.Act(expressionEnum.surprised, 0.3f);
				}
			}

			DistanceTiming = 0;
		}
		else
			DistanceTiming += Time.deltaTime;

		// Smooths the stick toward winner. At 60 fps, t = 0.05, so going from 0 toward 1 gives
		// 0.05 on the first call.
		Player2.axisHorizontal = Mathf.Lerp(prevAxisHorizontal, winner, Time.deltaTime * 3);
		prevAxisHorizontal = Player2.axisHorizontal;
	}
}
