/*
 * Runs a small pixel-art ball-juggling minigame in the world scene: the character walks and jumps
 * along a floor and bounces a falling ball, each bounce scores a point, and the ball reaching the
 * ground ends the round. Open, hooked to the activation event in Start, resets positions and score
 * and starts the _LaunchGame coroutine, which calls UpdateGame once per frame until an exit press
 * and then calls Close to restore player control and save the high score. UpdateGame reads input,
 * from the controller or from the built-in auto-player when AI is set, and then dispatches on
 * game_state. The states cycle PRE_LAUNCH, PAUSE_BEFORE_LAUNCH, PLAYING, LOST, PAUSE_AFTER_LOSS
 * and back to PRE_LAUNCH, with each On_ method setting a Time.time deadline that its Update_
 * method checks. Positions are simulated in unrounded vectors and snapped to a pixel grid only
 * when written to transforms, and the score is kept as three decimal digits, the hundreds digit
 * also choosing the colour palette.
 */
using UnityEngine;
using System;
using Pikuniku.Persistence;
using Pikuniku.Achievements;
using Sirenix.OdinInspector;
//using Vector3 = UnityEngine.Vector3;


public class Forest_NesGame : MonoBehaviour {
	/// <summary>
	/// One colour scheme: the background goes to the camera clear colour, and the char colour goes
	/// to the ground, ball and character sprites and, made translucent, to the score digits.
	/// </summary>
	[Serializable]
	public class Palette {
		public Color color_background = Color.white;
		public Color color_char = Color.white;
	}
	/// <summary>
	/// Indexed with 0 at each launch and then by the hundreds digit, so reaching every hundreds
	/// value from 0 to 9 takes ten entries.
	/// </summary>
	public Palette[] palettes;
	
	private int index_palette = 0;
	private bool hasSpecialPalette = false;
	private Color color_background = Color.white;
	private Color color_char = Color.white;
	private Color color_score = Color.white;
	/// <summary>
	/// Alpha given to the score colour so the digits sit faintly behind play.
	/// </summary>
	private float alpha_score = 0.25f;


	private float axis_horizontal = 0;
	private bool button_jump = false;

	/// <summary>
	/// Last non-zero facing (1 right, -1 left); starting at 1 means the unflipped sprite counts as
	/// facing right, so flipX only changes on an actual turn.
	/// </summary>
	private int currentAxis = 1;

	public float limits_char_min;
	public float limits_char_max;
	public float frame_interval = 0.1f;

	public float ball_normalHit = 1.25f;
	/// <summary>
	/// The auto-player jumps when a falling ball is below this height plus one pixel.
	/// </summary>
	public float ball_jumpHit = 1.35f;
	public float ball_limit_ceiling = 5.55f;
	/// <summary>
	/// Half-width of the play area; the ball x is clamped to plus or minus this value.
	/// </summary>
	public float ball_limit_walls = 2.95f;
	/// <summary>
	/// A ball y below this counts as touching the ground and loses the round.
	/// </summary>
	public float ball_onGround = 0.25f;

	int index_explosion = -1;
	/// <summary>
	/// Replaced by PRE_LAUNCH through On_PreLaunch whenever the game is opened.
	/// </summary>
	GameStates game_state = GameStates.PAUSE_AFTER_LOSS;

	enum GameStates { PLAYING, LOST, PAUSE_AFTER_LOSS, PRE_LAUNCH, PAUSE_BEFORE_LAUNCH }
	enum CharStates { NONE, WALKING, JUMPING, STUNNED	}
	/// <summary>
	/// Set from Jump until end_jump passes; it lifts the character hit circle by one pixel and, in
	/// CheckForCollisions, prevents the head stun and the vertical damping.
	/// </summary>
	bool isJumping = false;

	public float char_speed = 1f;
	public Camera cam;

	public SpriteRenderer spriteRenderer_ground;
	public SpriteRenderer spriteRenderer_ball;
	public SpriteRenderer spriteRenderer_char;

	public Transform transform_char;
	public float groundLine;

	public Sprite sprite_normalChar;
	public Sprite[] sprite_walkingChar;
	public Sprite sprite_stunned;
	public Sprite sprite_jump;
	public Sprite sprite_loss;
	public Sprite sprite_ball;
	public Sprite[] sprite_explosion;
	int index_walk = 0;

	int hitCount = 0;
	bool hasLost = false;
	float nextTick_explosion = 0;

	/// <summary>
	/// Rewired action id for jump, swapped by SetJumpButton when player 0 changes controller.
	/// </summary>
	InputWorld input_jump = InputWorld.Jump;
	
	public Transform transform_ball;
	

	public float gravity = -9f;
	public float bounceForce = 5f;
	
	/// <summary>
	/// Zeroed in On_Playing, so each round starts with the ball dropping straight down from where
	/// the pre-launch sweep left it.
	/// </summary>
	public Vector2 ball_velocity = Vector2.right;


	[HeaderAttribute("Audio")]
	public SFX_Object SFX_Step;
	public SFX_Object SFX_Bounce;
	public SFX_Object SFX_Explosion;
	public SFX_Object SFX_Jump;
	public SFX_Object SFX_999;
	public SFX_Object SFX_OnTen;
	
	/// <summary>
	/// The _real vectors hold unrounded simulation positions and the _pixel vectors hold their
	/// snapped copies, so movement smaller than a pixel per frame builds up instead of being lost
	/// to rounding.
	/// </summary>
	Vector2 pos_char_pixel = Vector2.zero;
	Vector2 pos_ball_pixel = Vector2.zero;
	Vector2 pos_char_real = Vector2.zero;
	Vector2 pos_ball_real = Vector2.zero;	
	
	/// <summary>
	/// Each collision circle is centred at the object's real position, raised by its offset.
	/// </summary>
	public float circle_char_radius;
	public float circle_char_offset;
	public float circle_ball_radius;
	public float circle_ball_offset;
	/// <summary>
	/// Backing vectors reused by the two properties below, which overwrite them on every read.
	/// </summary>
	Vector2 _circle_char_pos = Vector2.zero;
	Vector2 _circle_ball_pos = Vector2.zero;
	public float maxPosOnHead = 0.5f;

	public Villager villagerToStop;
	/// <summary>
	/// Built from the unrounded position; while jumping the circle rises by one pixelSize (0.1), so
	/// a jump lifts the hit point slightly.
	/// </summary>
	public Vector2 circle_char_pos {
		get {
			_circle_char_pos.x = pos_char_real.x;
			_circle_char_pos.y = pos_char_real.y + circle_char_offset;
			if(isJumping){ _circle_char_pos.y += pixelSize; }
			return _circle_char_pos;
		}
	}
	public Vector2 circle_ball_pos {
		get {
			_circle_ball_pos.x = pos_ball_real.x;
			_circle_ball_pos.y = pos_ball_real.y + circle_ball_offset;
			return _circle_ball_pos;
		}
	}
	
	/// <summary>
	/// While playing, draws the live collision circles; in the editor, derives them from the
	/// transforms so offsets and radii can be tuned. Green means the circles overlap, and the blue
	/// cross marks midPoint, which AreIntersecting updates only when it returns true.
	/// </summary>
	void OnDrawGizmosSelected() {
		bool isIntersecting = false;
		if(Application.isPlaying){
			isIntersecting = AreIntersecting(circle_ball_pos, circle_ball_radius, circle_char_pos, circle_char_radius);
			Gizmos.color = isIntersecting ? Color.green : Color.red;
			if(transform_ball){ Gizmos.DrawWireSphere(circle_ball_pos, circle_ball_radius); }
			if(transform_char){ Gizmos.DrawWireSphere(circle_char_pos, circle_char_radius); }
		}else{
			isIntersecting = AreIntersecting(
				transform_ball.position + Vector3.up * circle_ball_offset, 
				circle_ball_radius,
				transform_char.position + Vector3.up * circle_char_offset, 
				circle_char_radius);
			Gizmos.color = isIntersecting ? Color.green : Color.red;
			if(transform_ball){ Gizmos.DrawWireSphere(transform_ball.position + Vector3.up * circle_ball_offset, circle_ball_radius); }
			if(transform_char){ Gizmos.DrawWireSphere(transform_char.position + Vector3.up * circle_char_offset, circle_char_radius); }
		}
		if(isIntersecting){ GizmosX.DrawCross(midPoint, 0.5f, Color.blue); }
	}
	
	/// <summary>
	/// Puts the character at the origin and the ball hidden at height 3, then resets the score and
	/// enters pre-launch, which shows the ball again at height 4.5.
	/// </summary>
	void OnPreOpening(){
		pos_char_real = Vector2.zero;
		ApplyPixelPos_Char();
		
		pos_ball_real = Vector2.up * 3f;
		ApplyPixelsPos_Ball();
		spriteRenderer_ball.enabled = false;

		spriteRenderer_char.sprite = sprite_normalChar;
		spriteRenderer_ball.sprite = sprite_ball;

		Score_Reset();
		On_PreLaunch();
	}
	
	void RetrieveHighScore(){
		// The record is stored as a float vector whose x, y and z are the hundreds, tens and units
		// digits; they are rounded back to ints here, and a missing key reads as 000.
		Vector3 _hiScore = (Vector3)DataManager.Get("NesGame_Score", new Pikuniku.Persistence.Vector3(0, 0, 0));
		hiScore.x = Mathf.RoundToInt(_hiScore.x);
		hiScore.y = Mathf.RoundToInt(_hiScore.y);
		hiScore.z = Mathf.RoundToInt(_hiScore.z);
		Score_Hi_SetSprites();
	}


	void SaveHighScore(){
		// Nothing is written when the record still equals its value at Open, so a session without
		// a new best saves nothing.
		if(hiscore_onlaunch == score_hi_full){ return; }
		DataManager.Set("NesGame_Score", 
			new Pikuniku.Persistence.Vector3(
				(float)hiScore.x, 
				(float)hiScore.y, 
				(float)hiScore.z)
			);
		SlotManager.S.Save(LevelSpecific.S.Save_AtRuntime, true);
	}


	public GameObject go_wrapper;
	public GameObject go_canvas;

	public ActionModule am;

	int hiscore_onlaunch = 0;

	[Button]
	void Open(NPC npc, int param){
		hiscore_onlaunch = score_hi_full;
		LevelSpecific.S.Piku.BehaviorStart_StickTo(direction.none);
		OnPreOpening();
		go_wrapper.SetActive(true);
		go_canvas.SetActive(true);
		StartCoroutine(_LaunchGame());
	}

	[Button]
	void Close(){
		LevelSpecific.S.Piku.PlayerInput();
		go_wrapper.SetActive(false);
		go_canvas.SetActive(false);
		am.StartCooldown(0.5f);
		SaveHighScore();
	}
	
	System.Collections.IEnumerator _LaunchGame(){
		LevelSpecific.S.StopWorldMusic();
		// Stays set for the whole session and is cleared only after Close, one yielded frame
		// later.
		GameManager.dialogueIsPlaying = true; 
		villagerToStop.BehaviorStart_StickToWithOrientation(LevelSpecific.S.Piku.bodyTransform);
		// Polls Rewired button 37 on player 0 each frame; the game advances one UpdateGame step
		// per frame until that button goes down, and the frame with the press gets no update.
		while(PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown(37) == false){
			UpdateGame();
			yield return null;
		}
		Close();
		LevelSpecific.S.ResumeWorldMusic();
		villagerToStop.BehaviorStart_Wander();
		yield return null;
		GameManager.dialogueIsPlaying = false; 
	}


	void Start(){
		// Open runs through this event only when am is assigned; otherwise only the inspector
		// button calls it.
		if(am){ am.Event_Activation += Open; }
		PlayerManager.S.Event_OnControllerChanged += SetJumpButton;
		// Called once for player 0 so that input_jump matches the controller present at start.
		SetJumpButton(0);
		RetrieveHighScore();
	}

	void OnDestroy(){
		// Removes the handler from the manager singleton so it is not called after this object is
		// destroyed.
		PlayerManager.S.Event_OnControllerChanged -= SetJumpButton;
	}

	void SetJumpButton(int playerID){
		// Only player 0 plays this game, so changes for other players are ignored.
		if(playerID != 0){ return; }
		input_jump = PlayerManager.S.GetPlayer(0).IsSwitchController() ? InputWorld.Switch_Jump : InputWorld.Jump;
	}

	void UpdateGame(){
		// Input reads are also skipped here; because every timer is an absolute Time.time
		// deadline, a timer can expire during a pause and act on the first update afterwards.
		if(TransitionModule.S.isPlaying){ return; }
		if(GameManager.isPausing){ return; }

		float t = Time.time;
		float DT = Time.deltaTime;

		
		GetPlayerInput();
		
		switch(game_state){
			case GameStates.PRE_LAUNCH:
				Update_PreLaunch();
				break;
			case GameStates.PAUSE_BEFORE_LAUNCH:
				Update_PauseBeforeLaunch();
				break;
			case GameStates.PLAYING:
				Update_Playing();
				break;
			case GameStates.LOST:
				Update_Lost();
				break;
			case GameStates.PAUSE_AFTER_LOSS:
				Update_PauseAfterLost();
				break;
		}

		if(score_isAnimating){
			Update_ScoreAnimation();
		}
	}
	
	/// <summary>
	/// Each Score_Add step drops its digit one pixel; once end_scoreAnimation passes, one
	/// frame_interval after the hit, all three digits return to their rest positions, giving a
	/// short bump.
	/// </summary>
	void Update_ScoreAnimation(){
		float t = Time.time;
		if(t < end_scoreAnimation){ return; }
		score_isAnimating = false;
		transform_score_single.localPosition = score_pos_single;
		transform_score_ten.localPosition = score_pos_ten;
		transform_score_hundred.localPosition = score_pos_hundred;

	}
	


	/// <summary>
	/// Resets the palette and the 999 flag, shows the ball with its normal sprite in place of the
	/// last explosion frame and allows 3 s of pre-launch; the Update_PreLaunch call places the ball
	/// in this same frame.
	/// </summary>
	void On_PreLaunch(){
		timeOnStart = Time.time;
		SwitchToPalette(0);
		hasDone999 = false;
		spriteRenderer_ball.enabled = true;
		spriteRenderer_ball.sprite = sprite_ball;
		spriteRenderer_char.sprite = sprite_normalChar;
		
		float t = Time.time;
		end_preLaunch = t + 3.00f;
		game_state = GameStates.PRE_LAUNCH;

		Update_PreLaunch();
	}
	
	void Update_PreLaunch(){
		float t = Time.time;

		// Sweeps the ball between the walls at 5 units/s: PingPong gives 0 to 2w, and subtracting
		// w gives -w to w. With w = 2.95 the ball makes a full return every 2.36 s.
		pos_ball_real.x = Mathf.PingPong(t * 5f, (ball_limit_walls * 2)) - ball_limit_walls;
		pos_ball_real.y = 4.5f;
		ApplyPixelsPos_Ball();
		
		Update_Character();
		Update_Character_Animation();
		if(t > end_preLaunch){ On_PauseBeforeLaunch(); }
	}

	float end_pauseBeforeLaunch = 0;
	void On_PauseBeforeLaunch(){
		game_state = GameStates.PAUSE_BEFORE_LAUNCH;
		float t = Time.time;
		end_pauseBeforeLaunch = t + 1.00f;
	}
	/// <summary>
	/// The character can already move during this second, while the ball stays frozen at its last
	/// sweep position.
	/// </summary>
	void Update_PauseBeforeLaunch(){
		float t = Time.time;
		Update_Character();
		Update_Character_Animation();
		if(t < end_pauseBeforeLaunch){ return; }
		On_Playing();
	}
	void On_Playing(){
		game_state = GameStates.PLAYING;
		ball_velocity = Vector2.zero;
	}
	void Update_Playing(){
		Update_Character();
		Update_Character_Animation();

		// Gravity is applied to the velocity before the position uses it. At gravity -9 and 60
		// fps, about 0.0167 s per frame, the ball gains 0.15 units/s of downward speed each frame.
		ball_velocity.y += (gravity * Time.deltaTime);
		
		pos_ball_real.x += (ball_velocity.x * Time.deltaTime);
		pos_ball_real.y += (ball_velocity.y * Time.deltaTime);
		
		// Collisions run before snapping, so the clamped or pushed-out position is the one
		// displayed.
		CheckForCollisions();
		
		ApplyPixelsPos_Ball();
	}

	/// <summary>
	/// Starting index_explosion at -1 lets the Update_Lost call below show explosion frame 0 at
	/// once.
	/// </summary>
	void On_Lost(){
		hasLost = true;
		index_explosion = -1;
		game_state = GameStates.LOST;
		end_loss = Time.time + 2.5f;
		Update_Lost();
		GameManager.SoundSystem.PlayW_SFX(SFX_Explosion);
		spriteRenderer_char.sprite = sprite_loss;
	}
	/// <summary>
	/// Advances one explosion sprite on the ball renderer every frame_interval and moves on after
	/// the last one, so 4 frames at 0.1 s take about 0.4 s.
	/// </summary>
	void Update_Lost(){
		float t = Time.time;
		if(t < nextTick_explosion){ return; }
		index_explosion++;
		if(index_explosion >= sprite_explosion.Length){ 
			On_PauseAfterLost();
			return; 
		}
		nextTick_explosion = t + frame_interval;
		spriteRenderer_ball.sprite = sprite_explosion[index_explosion];
	}
	
	void On_PauseAfterLost(){
		spriteRenderer_ball.enabled = false;
		float t = Time.time;
		end_loss = t + 2.5f;
		game_state = GameStates.PAUSE_AFTER_LOSS;
	}
	/// <summary>
	/// The high-score check has to come before Score_Reset, which zeroes the finished round's
	/// digits.
	/// </summary>
	void Update_PauseAfterLost(){
		float t = Time.time;
		if(t < end_loss){ return; }
		CheckForHiScore();
		Score_Reset();
		On_PreLaunch();
	}
	


	/// <summary>
	/// Results of AreIntersecting, kept in fields; CheckForCollisions and the gizmo read midPoint
	/// right after a true result.
	/// </summary>
	Vector2 intersection1;
	Vector2 intersection2;
	Vector2 midPoint;

	/// <summary>
	/// Returns true when the two circle outlines cross or touch, meaning |r0 - r1| &lt;= D &lt;= r0
	/// + r1 where D is the distance between centres, so a circle lying wholly inside the other
	/// gives false. On true it also works out the two crossing points and their midpoint.
	/// </summary>
	bool AreIntersecting(Vector2 c0, float radius0, Vector2 c1, float radius1 ) {
		float dx = c0.x - c1.x;
		float dy = c0.y - c1.y;
		float distanceBetweenCenters = Mathf.Sqrt((dx * dx) + (dy * dy));
		if(distanceBetweenCenters > radius0 + radius1){
			return false; // No intersection
		}
		if(distanceBetweenCenters < Mathf.Abs(radius0 - radius1)){
			return false; // No intersection
		}

		// d is the distance from c0 along the centre line to the chord through both crossing
		// points, from r0^2 - d^2 = r1^2 - (D - d)^2, and h is half that chord; for r0 = r1 = 1
		// and D = 1, d = 0.5 and h is about 0.866.
		float d = ((radius0 * radius0) - (radius1 * radius1) + (distanceBetweenCenters * distanceBetweenCenters)) / (2 * distanceBetweenCenters);
		float h = Mathf.Sqrt((radius0 * radius0) - (d * d));
	
		float point2_x = c0.x + (d * (c1.x - c0.x)) / distanceBetweenCenters;
		float point2_y = c0.y + (d * (c1.y - c0.y)) / distanceBetweenCenters;

		// Stepping h either way along the perpendicular (dy, -dx)/D from point2 gives the two
		// crossing points.
		intersection1.x = point2_x + (h * (c1.y - c0.y)) / distanceBetweenCenters; 
		intersection1.y = point2_y - (h * (c1.x - c0.x)) / distanceBetweenCenters;

		intersection2.x = point2_x - (h * (c1.y - c0.y)) / distanceBetweenCenters; 
		intersection2.y = point2_y + (h * (c1.x - c0.x)) / distanceBetweenCenters;

		// The midpoint of the two crossings is the chord's base point2, which lies on the centre
		// line.
		midPoint.x = Mathf.Lerp(intersection1.x, intersection2.x, 0.5f);
		midPoint.y = Mathf.Lerp(intersection1.y, intersection2.y, 0.5f);
		return true;
	}
	
	
	
	void CheckForCollisions(){
		// Side walls reflect the ball and keep 90% of its horizontal speed: vx = 2 becomes -1.8.
		if(pos_ball_real.x > ball_limit_walls){
			pos_ball_real.x = ball_limit_walls;
			ball_velocity.x = -ball_velocity.x;
			ball_velocity.x *= 0.90f;
		}else if(pos_ball_real.x < -ball_limit_walls){
			pos_ball_real.x = -ball_limit_walls;
			ball_velocity.x = -ball_velocity.x;
			ball_velocity.x *= 0.90f;
		}
		
		// Touching the ground ends the round at once, with no bounce.
		if(pos_ball_real.y < ball_onGround){
			pos_ball_real.y = ball_onGround;
			On_Lost();
			return;
		}else if(pos_ball_real.y > ball_limit_ceiling){
			pos_ball_real.y = ball_limit_ceiling;
			ball_velocity.y = 0;
			
		} else {
			// Only a ball that is falling or still can hit the character, so a ball that has just
			// bounced upward is not counted again while the circles still overlap.
			if(ball_velocity.y > 0){ return; }
			if(AreIntersecting(circle_char_pos, circle_char_radius, circle_ball_pos, circle_ball_radius)){
				// midPoint lies on the line between the centres, so dir points from the character
				// circle toward the ball.
				Vector2 dir = (midPoint - circle_char_pos).normalized;
				Debug.DrawRay(circle_char_pos, dir, Color.green);

				pos_ball_real = midPoint + (dir * circle_ball_radius); // Retira a bola do char
				if(!isJumping){
					// With dir.y above 0.4 the ball landed mostly from above, so a standing
					// character is stunned.
					if(dir.y > 0.4f){ // Chute no char
						Stun();
					}
					dir.y *= 0.75f; // Não joga a bola muito alto
				}
				// Outgoing speed is bounceForce times dir, so a standing hit with dir (0.6, 0.8)
				// and bounceForce 5 leaves at (3, 3), and the same hit while jumping leaves at (3,
				// 4).
				ball_velocity = bounceForce * dir; // Joga a bola de volta
				GameManager.SoundSystem.PlayW_SFX(SFX_Bounce);
				Score_OnHit();
			}
		}
	}


	/// <summary>
	/// Score digits are x hundreds, y tens and z units, and carries ripple upward: at 199, one hit
	/// takes the units and tens to 0 and the hundreds to 2, and each digit that changed is bumped
	/// down a pixel.
	/// </summary>
	void Score_AddSingle(){
		score.z++;
		if(score.z >= 10){ 
			score.z = 0;
			Score_AddTen();
		}
		transform_score_single.localPosition += Vector3.down * pixelSize;
	} 


	void Score_AddTen(){
		score.y++;
		if(score.y >= 10){ 
			score.y = 0;
			Score_AddHundred();
		}
		GameManager.SoundSystem.PlayW_SFX(SFX_OnTen);
		transform_score_ten.localPosition += Vector3.down * pixelSize;
	} 
	/// <summary>
	/// Passing 999 wraps the hundreds to 0, sets hasDone999 and calls
	/// AchievementManager.S.Stubborn; the palette then follows the new hundreds digit.
	/// </summary>
	void Score_AddHundred(){
		score.x++;
		if(score.x >= 10){
			score.x = 0;
			GameManager.SoundSystem.PlayW_SFX(SFX_999);
			hasDone999 = true;
			AchievementManager.S.Stubborn();
		}
		SwitchToPalette(score.x);
		transform_score_hundred.localPosition += Vector3.down * pixelSize;
	} 

	void Score_OnHit(){
		// With the auto-player on, each hit re-rolls its tracking dead zone to 0.25 to 0.7 pixels
		// on each side and its aim to within 1.25 pixels (0.125 units) of the ball's x, so its
		// returns vary.
		if(AI){
			AI_precision = UnityEngine.Random.Range(0.25f, 0.7f);
			AI_targetAdd = UnityEngine.Random.Range(-pixelSize * 1.25f, pixelSize * 1.25f);
		}
		Score_AddSingle();
		Score_SetSprites();
		score_isAnimating = true;
		end_scoreAnimation = Time.time + frame_interval;
	}

	/// <summary>
	/// The score colour copies the char colour but takes alpha_score as its alpha.
	/// </summary>
	void SwitchToPalette(int index){
		color_background = palettes[index].color_background;
		color_char = palettes[index].color_char;
		color_score = color_char;
		color_score.a = alpha_score;
		ApplyColors();
	}
	void ApplyColors(){
		Color a;
		a = color_char; 
		spriteRenderer_ball.color = spriteRenderer_ground.color = spriteRenderer_char.color = a;
		cam.backgroundColor = color_background;
		a = color_score;
		spriteRenderer_score_single.color = spriteRenderer_score_ten.color = spriteRenderer_score_hundred.color = spriteRenderer_score_hi_single.color = spriteRenderer_score_hi_ten.color = spriteRenderer_score_hi_hundred.color = color_score;
	}

	public Sprite[] sprite_numbers;
	public SpriteRenderer spriteRenderer_score_single;
	public SpriteRenderer spriteRenderer_score_ten;
	public SpriteRenderer spriteRenderer_score_hundred;
	public Transform transform_score_single;
	public Transform transform_score_ten;
	public Transform transform_score_hundred;
	Vector2 score_pos_single = new Vector2(0.8f, 0);
	Vector2 score_pos_ten = new Vector2(0.4f, 0);
	Vector2 score_pos_hundred = new Vector2(0, 0);
	Vector3Int score = Vector3Int.zero;

	bool score_isAnimating = false;
	public SpriteRenderer spriteRenderer_score_hi_single;
	public SpriteRenderer spriteRenderer_score_hi_ten;
	public SpriteRenderer spriteRenderer_score_hi_hundred;
	Vector3Int hiScore = Vector3Int.zero;
	void Score_Hi_SetSprites(){
		spriteRenderer_score_hi_single.sprite = sprite_numbers[hiScore.z];
		spriteRenderer_score_hi_ten.sprite = sprite_numbers[hiScore.y];
		spriteRenderer_score_hi_hundred.sprite = sprite_numbers[hiScore.x];
	}
	/// <summary>
	/// A round that wrapped past 999 counts as 999, because the wrapped digits would compare low;
	/// only a strictly greater total replaces the record.
	/// </summary>
	void CheckForHiScore(){
		if(hasDone999){
			score.x = score.y = score.z = 9;
		}
		if(score_full > score_hi_full){
			hiScore.z = score.z;
			hiScore.y = score.y;
			hiScore.x = score.x;
			Score_Hi_SetSprites();
		}
		
	}
	/// <summary>
	/// Turns the digits into a number: x = 1, y = 2, z = 3 gives 123.
	/// </summary>
	int score_full { get { return (score.z + score.y * 10 + score.x * 100); } }
	int score_hi_full { get { return (hiScore.z + hiScore.y * 10 + hiScore.x * 100); } }

	void Score_Reset(){
		score.x = score.y = score.z = 0;
		Score_SetSprites();
	}
	void Score_SetSprites(){
		spriteRenderer_score_single.sprite = sprite_numbers[score.z];
		spriteRenderer_score_ten.sprite = sprite_numbers[score.y];
		spriteRenderer_score_hundred.sprite = sprite_numbers[score.x];
	}

	/// <summary>
	/// The stun lasts two frame_intervals, and ForceNextAnimationFrame restarts the animation clock
	/// from now.
	/// </summary>
	void Stun(){
		isStunned = true;
		currentCharState = CharStates.STUNNED;
		spriteRenderer_char.sprite = sprite_stunned;
		end_stun = Time.time + (frame_interval * 2);
		ForceNextAnimationFrame();
	}


	/// <summary>
	/// Grid step given to MathHelpers.RoundToNearestMultiple for displayed positions, and the unit
	/// for the jump lift, the score bump and the auto-player offsets.
	/// </summary>
	float pixelSize = 0.1f;
	void ApplyPixelPos_Char(){
		pos_char_pixel.x = MathHelpers.RoundToNearestMultiple(pos_char_real.x, pixelSize);
		pos_char_pixel.y = MathHelpers.RoundToNearestMultiple(pos_char_real.y, pixelSize);
		transform_char.localPosition = pos_char_pixel;
	}
	void ApplyPixelsPos_Ball(){
		pos_ball_pixel.x = MathHelpers.RoundToNearestMultiple(pos_ball_real.x, pixelSize);
		pos_ball_pixel.y = MathHelpers.RoundToNearestMultiple(pos_ball_real.y, pixelSize);
		transform_ball.localPosition = pos_ball_pixel;
	}

	float tick_char_animation = 0;
	CharStates currentCharState = CharStates.NONE;
	/// <summary>
	/// Steps at most once per frame_interval; only WALKING changes sprites here, cycling
	/// sprite_walkingChar and playing a step sound each time the cycle wraps.
	/// </summary>
	void Update_Character_Animation(){
		float t = Time.time;
		if(t < tick_char_animation){ return; }
		tick_char_animation = t + frame_interval;

		switch(currentCharState){
			case CharStates.NONE:
				break;
			case CharStates.JUMPING:
				break;
			case CharStates.WALKING:
				spriteRenderer_char.sprite = sprite_walkingChar[index_walk];
				index_walk++;
				if(index_walk >= sprite_walkingChar.Length){ index_walk = 0; GameManager.SoundSystem.PlayW_SFX(SFX_Step); }
				break;
			case CharStates.STUNNED:
				break;
		}
	}
	void ForceNextAnimationFrame(){
		float t = Time.time;
		// A tick in the past makes the call below step immediately, and that step restarts the
		// frame_interval clock from now.
		tick_char_animation = t - 1; // Garantimos que a próxima animação vai ocorrer
		Update_Character_Animation();
	}
	bool isStunned = false;

	void Update_Character(){
		int axis = 0;
		// A dead zone of 0.35 on the axis; facing changes only for a non-zero direction, so
		// letting go of the stick keeps the last facing.
		if(axis_horizontal < -0.35f){ axis = -1; } else if(axis_horizontal > 0.35f){ axis = 1; }
		if(axis != 0 && axis != currentAxis){
			currentAxis = axis;
			spriteRenderer_char.flipX = (axis < 0) ? true : false;
		}

		switch(currentCharState){
			case CharStates.NONE:
				// Jump takes priority over walking; for a human player button_jump is true only on
				// the frame the button is pressed.
				if(isJumping == false && button_jump){ 
					Jump();
				}else
				if(axis != 0){
					currentCharState = CharStates.WALKING;
				}
				break;
			case CharStates.WALKING:
				if(isJumping == false && button_jump){ 
					Jump();
				}else
				if(axis == 0){
					currentCharState = CharStates.NONE;
					spriteRenderer_char.sprite = sprite_normalChar;
				} else {
					// At char_speed 1 and 60 fps the character moves about 0.0167 per frame, under
					// one pixel, which builds up in pos_char_real until the snapped position
					// changes.
					pos_char_real.x = Mathf.Clamp(pos_char_real.x + (axis * char_speed * Time.deltaTime), limits_char_min, limits_char_max);
					ApplyPixelPos_Char();
				}
				break;
			case CharStates.JUMPING:
				// A jump lasts three frame_intervals, 0.3 s at 0.1, before the character returns
				// to NONE.
				if(Time.time < end_jump){ return; }
				isJumping = false;
				currentCharState = CharStates.NONE;
				spriteRenderer_char.sprite = sprite_normalChar;
				ForceNextAnimationFrame();
				break;
			case CharStates.STUNNED:
				if(Time.time < end_stun){ return; }
				isStunned = false;
				currentCharState = CharStates.NONE;
				spriteRenderer_char.sprite = sprite_normalChar;
				ForceNextAnimationFrame();
				break;
		}
	}

	float end_jump;

	float end_stun;
	float end_loss;
	float end_preLaunch;
	float end_scoreAnimation = 0;

	void Jump(){
		isJumping = true;
		end_jump = Time.time + (frame_interval * 3);
		currentCharState = CharStates.JUMPING;
		spriteRenderer_char.sprite = sprite_jump;
		GameManager.SoundSystem.PlayW_SFX(SFX_Jump);
	}

	int jump_frames = 3;
	int jump_totalFrames = 3;




	float timeOnStart;
	bool hasDone999 = false;

	/// <summary>
	/// These starting values hold only until the first hit re-rolls them in Score_OnHit.
	/// </summary>
	float AI_precision = 2.5f;
	float AI_targetAdd = 0.3f;
	float AI_horizontal = 0;
	public bool AI;

	void GetPlayerInput(){
		if(AI){
			// The auto-player steers toward the ball's x plus AI_targetAdd and stops inside a dead
			// zone of pixelSize times AI_precision, which is plus or minus 0.25 before the first
			// hit.
			if(pos_char_real.x < (pos_ball_real.x + AI_targetAdd) - pixelSize * AI_precision){
				AI_horizontal = 1;
			}else
			if(pos_char_real.x > (pos_ball_real.x + AI_targetAdd) + pixelSize * AI_precision){
				AI_horizontal = -1;
			}else{
				AI_horizontal = 0;
			}
			// The axis eases toward the target at a rate of 5.5 per second, so the auto-player's
			// turns are gradual.
			axis_horizontal = Mathf.Lerp(axis_horizontal, AI_horizontal, Time.deltaTime * 5.5f);
			// Jumps when not already jumping, while the ball is falling, is below ball_jumpHit
			// plus one pixel and its displayed x is within 2.75 pixels (0.275) of the character.
			button_jump = isJumping ? false : 
				(ball_velocity.y < 0	&& 
				pos_ball_real.y < (ball_jumpHit + pixelSize) && 
				(pos_ball_pixel.x > pos_char_real.x - pixelSize * 2.75f && 
				pos_ball_pixel.x < pos_char_real.x + pixelSize * 2.75f)
			);
		}else{
			axis_horizontal = PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetAxis(0);
			button_jump = PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown((int)input_jump);
		}
	}
}
