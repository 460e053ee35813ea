/*
 * Runs a boss enemy as a state machine: Update calls the current state delegate each frame,
 * mirrors the sprite by facing, and makes the player closest on the x axis the targetPlayer. The
 * boss waits hidden below its start point and activates when a player comes near. It then rises,
 * bounces around as a ball, and lands to walk and cycle through claw, slam and kick attacks. Each
 * 50 health lost sends it back to ball mode. Every state shares genericTimer, resets it on most
 * transitions, and calls InteractWithObjects for damage and flinch checks and ShaderUpdate for the
 * flash material.
 */
using UnityEngine;

public class ProtoPincer : FPBase360Enemy
{
	/// <summary>
	/// Static, so all instances share it; Start fills it from FPStage.RegisterObjectType and copies
	/// it into objectID.
	/// </summary>
	public static int classID;

	public float walkSpeed = 1.0f;

	[Header("Boss Settings")]
	public FPHitBox hbAttack;
	/// <summary>
	/// The boundaries are offsets from start.x, not world positions; Movement turns walkDirection
	/// around when x passes either one.
	/// </summary>
	public float leftBoundary = 0.0f;
	public float rightBoundary = 0.0f;
	public float desperationAttackHealth = 0.0f;
	/// <summary>
	/// Holds only +1 or -1 and acts as the sign of groundVel in Movement.
	/// </summary>
	float walkDirection = 1.0f;

	[Header("Child Settings")]
	public BossWeakpoint childLeftEye = null;
	public BossWeakpoint childRightEye = null;
	public GameObject deathExplosion = null;

	[Header("Projectile Settings")]
	public RuntimeAnimatorController bulletAnimator = null;
	public float shotGravity = -2.0f;
	public float shotDecay = -1.0f;

	[Header("Theme Song")]
	public AudioClip bgmBoss = null;

	[Header("Sfx Settings")]
	public AudioClip sfxStep = null;
	public AudioClip sfxClaw = null;
	public AudioClip sfxKick = null;
	public AudioClip sfxBallFormEnter = null;
	public AudioClip sfxBallFormExit = null;
	public AudioClip sfxRebound = null;
	public AudioClip sfxSlamAttack = null;
	public AudioClip sfxHitGround = null;
	public AudioClip sfxBlock = null;
	public AudioClip sfxBossFlash = null;
	public AudioClip sfxKO = null;
	public AudioClip sfxBigExplode = null;
	public AudioClip sfxBossExplode = null;
	public AudioClip[] sfxExplode = new AudioClip[3];

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	bool bossActivated = false;
	Vector2 start = Vector2.zero;
	float startHealth = 0.0f;
	Animator animator = null;
	/// <summary>
	/// Counts in FPStage.deltaTime units within the current state; State_Initialize uses it as a
	/// rising speed, not as a clock.
	/// </summary>
	float genericTimer = 0.0f;
	bool wallCollision = false;
	float targetX = 0.0f;
	FPPlayer targetPlayer = null;
	float flashTime = 0.0f;
	bool flashing = false;
	/// <summary>
	/// Index into the walking attack cycle, 0 to 4; Claw and Slam add one and the kick resets it.
	/// </summary>
	int nextAction = 0;
	bool genericFlag = false;
	/// <summary>
	/// Falls by 50 at each flinch, e.g. with 300 starting health it starts at 250, and at health
	/// 250 or less ball mode is forced and it becomes 200.
	/// </summary>
	float healthToFlinch = 0.0f;
	/// <summary>
	/// Set after each ball-mode bounce; above 10 the ball freezes, and from 10 down to 0 it moves
	/// but ignores new collisions, so one contact can't flip velocity again on the next frames.
	/// </summary>
	float hitStun = 0.0f;
	float explodeTimer = 0.0f;

	/// <summary>
	/// Draws the weakpoint box in dark red and the attack box in white, each as four lines offset
	/// from the transform position.
	/// </summary>
	void OnDrawGizmosSelected ()
	{
		// Only z is fixed here; x and y are overwritten before each of the eight lines.
		Vector3 gizmoStart;
		gizmoStart.z = 0.0f;
		
		Vector3 gizmoEnd;
		gizmoEnd.z = 0.0f;
		
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);
			
			gizmoStart.x = transform.position.x + hbWeakpoint.left;
			gizmoEnd.x = transform.position.x + hbWeakpoint.right;
			gizmoStart.y = transform.position.y + hbWeakpoint.top;
			gizmoEnd.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(gizmoStart, gizmoEnd);
			
			gizmoStart.x = transform.position.x + hbWeakpoint.left;
			gizmoEnd.x = transform.position.x + hbWeakpoint.right;
			gizmoStart.y = transform.position.y + hbWeakpoint.bottom;
			gizmoEnd.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(gizmoStart, gizmoEnd);
			
			gizmoStart.x = transform.position.x + hbWeakpoint.left;
			gizmoEnd.x = transform.position.x + hbWeakpoint.left;
			gizmoStart.y = transform.position.y + hbWeakpoint.top;
			gizmoEnd.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(gizmoStart, gizmoEnd);
			
			gizmoStart.x = transform.position.x + hbWeakpoint.right;
			gizmoEnd.x = transform.position.x + hbWeakpoint.right;
			gizmoStart.y = transform.position.y + hbWeakpoint.top;
			gizmoEnd.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(gizmoStart, gizmoEnd);
		}
		
		if (hbAttack.visible)
		{
			Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			
			gizmoStart.x = transform.position.x + hbAttack.left;
			gizmoEnd.x = transform.position.x + hbAttack.right;
			gizmoStart.y = transform.position.y + hbAttack.top;
			gizmoEnd.y = transform.position.y + hbAttack.top;
			Gizmos.DrawLine(gizmoStart, gizmoEnd);
			
			gizmoStart.x = transform.position.x + hbAttack.left;
			gizmoEnd.x = transform.position.x + hbAttack.right;
			gizmoStart.y = transform.position.y + hbAttack.bottom;
			gizmoEnd.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(gizmoStart, gizmoEnd);
			
			gizmoStart.x = transform.position.x + hbAttack.left;
			gizmoEnd.x = transform.position.x + hbAttack.left;
			gizmoStart.y = transform.position.y + hbAttack.top;
			gizmoEnd.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(gizmoStart, gizmoEnd);
			
			gizmoStart.x = transform.position.x + hbAttack.right;
			gizmoEnd.x = transform.position.x + hbAttack.right;
			gizmoStart.y = transform.position.y + hbAttack.top;
			gizmoEnd.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(gizmoStart, gizmoEnd);
		}
	}
	
	void Start ()
	{
		start.x = transform.position.x;
		start.y = transform.position.y;
		startHealth = health;
		// The first flinch comes 50 below the starting health.
		healthToFlinch = health - 50.0f;
		
		// The state and animator are set before base.Start runs, and objectID is assigned only
		// after registration gives the class ID.
		state = new FPObjectState(State_Default);
		
		animator = GetComponent<Animator>();
		
		// Base code:
		base.Start();
		
		// Register the class of this object:
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (invincibility > 0)
			invincibility -= FPStage.deltaTime;

		// States don't run until the stage has finished registering objects.
		if (FPStage.objectsRegistered && state != null)
			state();

		if (direction == FPDirection.FACING_LEFT)
            transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
		else
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // Check for closest target player:
		FPBaseObject player = null;
		// A large starting distance means the first player found always wins the comparison; with
		// no players, targetPlayer keeps its earlier value, which starts as null.
		float distance = 100000;

		while (FPStage.ForEach(FPPlayer.classID, ref player))
		{
			if (Mathf.Abs (player.position.x - position.x) < distance)
			{
				distance = Mathf.Abs (player.position.x - position.x);
				targetPlayer = (FPPlayer)player;
			}
		}
	}
	
	void InteractWithObjects ()
	{
		switch (DamageCheck ())
		{
		case FPDamageResult.DEALT_DAMAGE:
			// DEALT_DAMAGE gives a two-unit flash; INVINCIBLE plays the block sound and changes
			// nothing else.
			flashTime = 2.0f;
			break;
		case FPDamageResult.INVINCIBLE:
			FPAudio.PlaySfx(sfxBlock);
			break;
		case FPDamageResult.KILLING_BLOW:
			flashTime = 2.0f;
			FPAudio.PlaySfx(sfxKO);
			// As below: the death sequence starts at 35 at a quarter speed, and the boss music stops.
			genericTimer = 35.0f;
			if (bgmBoss != null)
				FPAudio.StopMusic();
			FPStage.SetGameSpeed(0.25f);
			state = new FPObjectState(State_Death);
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			// Clears the marker that the attack code sets whenever this boss damages a player.
			if (FPSaveManager.previousBoss == "ProtoPincer")
			{
				FPSaveManager.previousBoss = string.Empty;
			}	
			break;
		}

		// Only one threshold is lowered per call, so damage that skips past several thresholds
		// triggers one flinch per frame until healthToFlinch falls below health.
		if (bossActivated && health <= healthToFlinch)
		{
			healthToFlinch -= 50.0f;

			childLeftEye.invincibility = 60.0f;
			childRightEye.invincibility = 60.0f;
			FPAudio.PlaySfx(sfxBossFlash);
			// C# delegate equality compares target and method, so fresh delegates can be tested
			// against the current state; only the four grounded states switch to ball mode, and
			// the others keep running but still flash.
			if (state == new FPObjectState(State_Walking) || 
				state == new FPObjectState(State_Claw) || 
				state == new FPObjectState(State_Slam) || 
				state == new FPObjectState(State_Kick))
			{
				state = new FPObjectState(State_BallModeEnter);
				genericTimer = 0.0f;
				animator.speed = 1.0f;
				FPAudio.PlaySfx(sfxBallFormEnter);
			}
			flashTime = 60.0f;
		}

		// While an eye's invincibility is above 5, Mathf.Repeat(...,4) < 1 refreshes the flash
		// during about one unit of every four, which gives a blinking pattern.
		if (childLeftEye.invincibility > 5.0f)
		{
			if (Mathf.Repeat(childLeftEye.invincibility, 4.0f) < 1.0f)
				flashTime = 2.0f;
		}

		if (childRightEye.invincibility > 5.0f)
		{
			if (Mathf.Repeat(childRightEye.invincibility, 4.0f) < 1.0f)
				flashTime = 2.0f;
		}

		// Covers health reaching zero without a KILLING_BLOW result; this path leaves
		// activationMode and previousBoss unchanged.
		if (state != new FPObjectState(State_Death))
		{
			if (health <= 0.0f)
			{
				FPAudio.PlaySfx(sfxKO);

				genericTimer = 35.0f;

				if (bgmBoss != null)
					FPAudio.StopMusic();

				FPStage.SetGameSpeed(0.25f);

				state = new FPObjectState(State_Death);
			}
		}
	}
	
	/// <summary>
	/// Swaps every child renderer's material only when the flash starts or ends; the flashing flag
	/// stops the swap from repeating each frame.
	/// </summary>
	void ShaderUpdate ()
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null.
		if (this != null)
		{
			if (flashTime > 0.0f)
			{
				flashTime -= FPStage.deltaTime;
				
				if (flashing == false)
				{
					for (int i = 0; i < GetComponentsInChildren<Renderer>().Length; i++)
						GetComponentsInChildren<Renderer>()[i].material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}
			else if (flashing)
			{
				for (int i = 0; i < GetComponentsInChildren<Renderer>().Length; i++)
					GetComponentsInChildren<Renderer>()[i].material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
	}

	//////////////////////////////////////////////////////////////
	///  Set of state functions that make up the boss' various
	///  attacks and behavior patterns.
	//////////////////////////////////////////////////////////////
	void State_Default ()
	{
		animator.Play("Ball");

		position.y = start.y - 1440;

		if (!bossActivated)
		{
			if (targetPlayer != null)
			{
				// The activation window is 400 units either side on x, with the player above
				// start.y - 72.
				if (targetPlayer.position.x > position.x - 400 && targetPlayer.position.x < position.x + 400)
				{
					if (targetPlayer.position.y > start.y - 72)
					{
						bossActivated = true;

						FPBossHud bossHud = GetComponent<FPBossHud> ();
						if (bossHud != null)
							bossHud.MoveIn();

						// Resets health, so any damage taken before activation is discarded.
						health = startHealth;
						state = new FPObjectState(State_Initialize);
						activationMode = FPActivationMode.ALWAYS_ACTIVE;
					}
				}
			}
		}
		else
		{
			animator.Play("Default");

            genericTimer += FPStage.deltaTime;

			if (genericTimer > 30)
			{
                // Seeds the walk timer from health, e.g. health 60 starts it at 30 and health 90
                // or more starts it at 0; walking attacks fire above 120, so low health brings the
                // first attack sooner.
                genericTimer = 90 - Mathf.Min(health, 90);
				state = new FPObjectState(State_Walking);
			}

			InteractWithObjects ();
			ShaderUpdate();
		}
	}

	/// <summary>
	/// Below the start height it rises at a steady 16 per unit. Above it, genericTimer becomes a
	/// speed that drops 0.75 per unit, so the boss coasts up about 16²/(2·0.75) ≈ 171 units, stops,
	/// and starts bouncing.
	/// </summary>
	void State_Initialize ()
	{
		animator.Play("Ball");

		if (position.y < start.y)
		{
			genericTimer = 16.0f;
            position.y += genericTimer * FPStage.deltaTime;
		}
		else
		{
			genericTimer -= 0.75f * FPStage.deltaTime;
            position.y += genericTimer * FPStage.deltaTime;

			if (genericTimer <= 0.0f)
			{
				genericTimer = 0.0f;
				state = new FPObjectState(State_BallMode);

				// Speed grows as thresholds drop, e.g. healthToFlinch 150 gives 10 + 50·0.05 =
				// 12.5 and 250 gives 7.5.
				float speed = 10 + (200 - healthToFlinch) * 0.05f;
				velocity = new Vector2(speed, speed);

				if (bgmBoss != null)
					FPAudio.PlayMusic(bgmBoss);
			}
		}

		InteractWithObjects ();
		ShaderUpdate();
	}

	void State_BallMode ()
	{
		// targetPlayer must be non-null here once a boss theme is assigned.
		if (bgmBoss != null)
			targetPlayer.zoomOutFlag = true;

		animator.Play("Ball");

		halfHeight = 64.0f;
		genericTimer += FPStage.deltaTime;

		if (hitStun <= 10.0f)
		{
            animator.speed = 2.0f;
			onGround = false;
			float speed = 10 + (200 - healthToFlinch) * 0.05f;

			// A zero velocity component is reset to speed, so the ball never stalls on one axis.
			if (velocity.x == 0.0f)
				velocity.x = speed;

			if (velocity.y == 0.0f)
				velocity.y = speed;

			Process360Movement();

			if (hitStun <= 0.0f)
			{
				velocity.y -= 0.5f * FPStage.deltaTime;
				
				if (colliderWall != null)
				{
					hitStun = 12.0f;
					// Mirrors the velocity from before the collision, because movement may already
					// have zeroed the current one.
					velocity.x = -prevVelocity.x;
					FPAudio.PlaySfx(sfxRebound);
				}
				
				// A roof hit takes priority over a ground hit in the same frame.
				if (colliderRoof != null)
				{
					hitStun = 12.0f;
					velocity.y = -prevVelocity.y;
					FPAudio.PlaySfx(sfxRebound);
				}
				else if (colliderGround != null)
				{
					// A ground bounce freezes one unit longer than other bounces, relaunches
					// upward at the full speed, shakes the camera and drops a StingerBomb 56 below
					// the centre.
					hitStun = 13.0f;
					velocity.y = speed;

					FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 20.0f);
					StingerBomb stingerBomb = (StingerBomb)FPStage.CreateStageObject(StingerBomb.classID, position.x, position.y - 56.0f);
					stingerBomb.explodeTimer = 999.0f;

					// Ball mode ends only on a ground bounce after more than 100 units have built
					// up.
					if (genericTimer > 100.0f)
					{
						state = new FPObjectState(State_BallModeExit);
						velocity.y = 8.0f;
						velocity.x *= 0.5f;

						onGround = false;

						animator.speed = 1.0f;
						genericTimer = 0.0f;

						FPAudio.PlaySfx(sfxBallFormExit);
					}
				}

			}

			// Check for overlap with player(s):
			FPBaseObject player = null;
			while (FPStage.ForEach(FPPlayer.classID, ref player))
			{
				FPPlayer character = (FPPlayer)player;

				if (FPCollision.CheckOOBB(this, hbAttack, player, character.hbTouch))
				{
					if (character.invincibilityTime <= 0.0f)
					{
						character.healthDamage++;

						character.hurtKnockbackX = velocity.x * 0.6f;
						character.hurtKnockbackY = velocity.y * 0.6f;
						
						// Puts the spark three quarters of the way from the boss to the player,
						// since (3·player + boss)/4, with ±20 jitter on each axis.
						FPStage.CreateStageObject(HitSpark.classID, (character.position.x * 3.0f + position.x) * 0.25f + Random.Range(-20.0f, 20.0f), (character.position.y * 3.0f + position.y) * 0.25f + Random.Range(-20.0f, 20.0f));

						FPSaveManager.previousBoss = "ProtoPincer";
                    }
				}
			}
		}
		else
			animator.speed = 0.0f;

		// Counts down after the bounce checks, so a hitStun of 12 first lets movement resume at
		// the frame where it reaches 10 or less.
		if (hitStun > 0.0f)
			hitStun -= FPStage.deltaTime;

		InteractWithObjects ();
		ShaderUpdate();
	}

	/// <summary>
	/// Moves vertically with its own gravity of 0.5 until grounded and not rising, then plays
	/// Ball_Exit and walks after at least 5 units once the clip has finished.
	/// </summary>
	void State_BallModeExit ()
	{
        if (onGround && velocity.y <= 0.0f)
		{
			animator.Play("Ball_Exit");

			velocity.x = 0.0f;
			groundVel = 0.0f;

            genericTimer += FPStage.deltaTime;

			if (genericTimer > 5)
			{
				if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f)
				{
					state = new FPObjectState (State_Walking);
					genericTimer = 0.0f;
				}
			}
		}
		else
		{
            position.y += velocity.y * FPStage.deltaTime;
            velocity.y -= 0.5f * FPStage.deltaTime;

			// Switches to the taller 88 half height on the way down, so the standing body settles
			// on the floor.
			if (velocity.y < 0.0f)
				halfHeight = 88.0f;
		}

		Process360Movement();
		InteractWithObjects ();
		ShaderUpdate();
	}

	/// <summary>
	/// Holds still through Ball_Enter and then starts ball mode with a fresh diagonal velocity;
	/// InteractWithObjects is not called here, so no damage or flinch is handled during the
	/// transform.
	/// </summary>
	void State_BallModeEnter ()
	{
		if (bgmBoss != null)
			targetPlayer.zoomOutFlag = true;

        halfHeight = 64.0f;
		animator.Play("Ball_Enter");

		velocity.x = 0.0f;
        groundVel = 0.0f;

        genericTimer += FPStage.deltaTime;

		if (genericTimer > 5)
		{
			if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f)
			{
				genericTimer = 0.0f;
				state = new FPObjectState (State_BallMode);
				
				float speed = 10 + (200 - healthToFlinch) * 0.05f;
				velocity = new Vector2(speed, speed);
			}
		}

		ShaderUpdate();
	}

	void State_Walking ()
	{
		animator.Play("Walk");
		animator.speed = walkSpeed;

		genericTimer += FPStage.deltaTime;

		// Within 160 units of the player the timer runs three times as fast, so an attack comes
		// after 40 units instead of 120.
		if (position.x > targetPlayer.position.x - 160 && position.x < targetPlayer.position.x + 160)
			genericTimer += 2.0f * FPStage.deltaTime;

		if (genericTimer > 120.0f)
		{
			// normalizedTime of 1 or more means at least one full walk cycle has played, so
			// attacks begin at the end of a step.
			if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f)
			{
				if (position.x < targetPlayer.position.x)
					direction = FPDirection.FACING_LEFT;
				else
					direction = FPDirection.FACING_RIGHT;

				animator.speed = 1.0f;

				// Over one cycle the order is claw, claw, slam, claw, kick. Each finished attack adds
				// one; the kick resets the counter, and its end starts the next cycle at 0.
				switch (nextAction)
				{
				case 0:
				case 1:
					genericTimer = 0.0f;
					state = new FPObjectState(State_Claw);
					FPAudio.PlaySfx(sfxClaw);
					break;
				case 2:
					genericTimer = 0.0f;
					state = new FPObjectState(State_Slam);
					FPAudio.PlaySfx(sfxSlamAttack);
					break;
				case 3:
					genericTimer = 0.0f;
					state = new FPObjectState(State_Claw);
					FPAudio.PlaySfx(sfxClaw);
					break;
				case 4:
					genericTimer = 0.0f;
					state = new FPObjectState(State_Kick);
					nextAction = 0;
					FPAudio.PlaySfx(sfxKick);
					break;
				}
			}
		}

		Process360Movement();

		InteractWithObjects ();
		ShaderUpdate();
		FloorCheck();
	}

	/// <summary>
	/// Stays in place for at least 5 units and until the claw clip ends, then adds one to
	/// nextAction and returns to Walking.
	/// </summary>
	void State_Claw ()
	{
		animator.Play("LeftClaw");

		velocity.x = 0.0f;
        groundVel = 0.0f;

        genericTimer += FPStage.deltaTime;

		if (genericTimer > 5)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
			{
				state = new FPObjectState(State_Walking);
				nextAction++;
				genericTimer = 0.0f;
			}
		}

		// Check for overlap with player(s):
		FPBaseObject player = null;
		while (FPStage.ForEach(FPPlayer.classID, ref player))
		{
			FPPlayer character = (FPPlayer)player;

			if (FPCollision.CheckOOBB(this, hbAttack, player, character.hbTouch))
			{
				if (character.invincibilityTime <= 0.0f)
				{
					character.healthDamage += 0.5f;

					// The x knockback sign follows the facing, and the upward knockback is always
					// 6.
					if (direction == FPDirection.FACING_RIGHT)
						character.hurtKnockbackX = -6.0f;
					else
						character.hurtKnockbackX = 6.0f;

					character.hurtKnockbackY = 6.0f;
						
					FPStage.CreateStageObject(HitSpark.classID, (character.position.x * 3.0f + position.x) * 0.25f + Random.Range(-20.0f, 20.0f), (character.position.y * 3.0f + position.y) * 0.25f + Random.Range(-20.0f, 20.0f));

					FPSaveManager.previousBoss = "ProtoPincer";
                }
			}
		}

		Process360Movement();

		InteractWithObjects ();
		ShaderUpdate();
		FloorCheck();
	}

	/// <summary>
	/// Works like the claw, but knockback follows the angle from the boss to the player and
	/// nextAction goes back to 0.
	/// </summary>
	void State_Kick ()
	{
		animator.Play("Kick");

		velocity.x = 0.0f;
		groundVel = 0.0f;

        genericTimer += FPStage.deltaTime;

		if (genericTimer > 5)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
			{
				state = new FPObjectState(State_Walking);
				nextAction = 0;
				genericTimer = 0.0f;
			}
		}

		// Check for overlap with player(s):
		FPBaseObject player = null;
		while (FPStage.ForEach(FPPlayer.classID, ref player))
		{
			FPPlayer character = (FPPlayer)player;

			if (FPCollision.CheckOOBB(this, hbAttack, player, character.hbTouch))
			{
				if (character.invincibilityTime <= 0.0f)
				{
					character.hitStun = 4.0f;
					// Vector2.Angle is unsigned (0 to 180), so sin is never negative: a player
					// straight right gets (-5, 3), and one straight above gets about (0, -2), the
					// same as one straight below.
					character.hurtKnockbackX = Mathf.Cos(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, character.position - position)) * -5.0f;
					character.hurtKnockbackY = Mathf.Sin(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, character.position - position)) * -5.0f + 3.0f;
					character.healthDamage += 0.5f;
						
					FPStage.CreateStageObject(HitSpark.classID, (character.position.x * 3.0f + position.x) * 0.25f + Random.Range(-20.0f, 20.0f), (character.position.y * 3.0f + position.y) * 0.25f + Random.Range(-20.0f, 20.0f));

					FPSaveManager.previousBoss = "ProtoPincer";
                }
				else if (character.state == new FPObjectState(character.State_Hurt))
				{
					if (character.invincibilityTime <= 54.0f)
					{
						character.hitStun = 4.0f;
						character.hurtKnockbackX = Mathf.Cos(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, character.position - position)) * -5.0f;
						character.hurtKnockbackY = Mathf.Sin(Mathf.Deg2Rad * Vector2.Angle(Vector2.right, character.position - position)) * -5.0f + 3.0f;
						character.healthDamage += 0.1f;
						character.invincibilityTime = 0.0f;
						
						FPStage.CreateStageObject(HitSpark.classID, (character.position.x * 3.0f + position.x) * 0.25f + Random.Range(-20.0f, 20.0f), (character.position.y * 3.0f + position.y) * 0.25f + Random.Range(-20.0f, 20.0f));

						FPSaveManager.previousBoss = "ProtoPincer";
					}
				}
			}
		}

		Process360Movement();

		InteractWithObjects ();
		ShaderUpdate();
	}

	/// <summary>
	/// Has no player overlap check of its own; it only times the slam and returns to Walking.
	/// </summary>
	void State_Slam ()
	{
		animator.Play("Slam");

		velocity.x = 0.0f;
		groundVel = 0.0f;

        genericTimer += FPStage.deltaTime;

		if (genericTimer > 5)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
			{
				state = new FPObjectState(State_Walking);
				nextAction++;
				genericTimer = 0.0f;
			}
		}

		Process360Movement();

		InteractWithObjects ();
		ShaderUpdate();
		FloorCheck();
	}

	/// <summary>
	/// The kill code starts genericTimer at 35. Up to 70, a KO pose plays with small explosions at
	/// quarter speed. Then normal speed returns and the boss bounces as an exploding ball. From 280
	/// it stops bouncing, and it lands within 50 of start.x to explode, spawn items and remove
	/// itself.
	/// </summary>
	void State_Death ()
	{
		genericTimer += FPStage.deltaTime;

		bool nearStart;

		if (position.x > start.x - 50 && position.x < start.x + 50)
			nearStart = true;
		else
			nearStart = false;

		if (genericTimer < 70.0f)
		{
			animator.Play("KO");

			genericFlag = false;
			groundVel = 0.0f;
			halfHeight = 64.0f;
			velocity = new Vector2(0.0f, 0.0f);

			childLeftEye.health = 0.0f;
			childRightEye.health = 0.0f;

			// Fires on every frame whose timer falls in the first quarter unit of each 2-unit
			// period, so the count per period depends on deltaTime.
			if (Mathf.Repeat(genericTimer, 2.0f) < 0.25f)
			{
				flashTime = 2.0f;

				FPStage.CreateStageObject(Explosion.classID, position.x + Random.Range(-24.0f, 24.0f), 
								position.y + Random.Range(-24.0f, 24.0f));

				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5.0f);
			}

			// Random.Range with ints excludes the upper bound, giving indexes 0 to 2, so
			// sfxExplode needs three clips.
			if (Mathf.Repeat(genericTimer, 4.0f) < 0.25f)
				FPAudio.PlaySfx(sfxExplode[Random.Range(0, 3)]);
		}
		else if ((genericTimer >= 70.0f && genericTimer < 280.0f) ||
				 (genericTimer >= 280.0f && (!colliderGround || !nearStart)))
		{
			if (genericFlag == false)
			{
				// genericFlag makes the game-speed reset run once; the final phase sets it back to
				// false.
				FPStage.SetGameSpeed(1.0f);
				genericFlag = true;
			}

			animator.Play("Ball");
			animator.speed = 2.0f;

			explodeTimer += FPStage.deltaTime;

			if (explodeTimer > 8)
			{
				// A random negative-to-positive reset spaces big explosions 7 to 10 units apart.
				explodeTimer = Random.Range(-2.0f, 1.0f);

				flashTime = 4.0f;

				Vector2 newPos = new Vector2 (transform.position.x + Random.Range (-80.0f, 80.0f), transform.position.y + Random.Range (-80.0f, 80.0f));
				FPStage.CreateStageObject (Explosion.classID, newPos.x, newPos.y);
				FPAudio.PlayStaticSfx (sfxBigExplode);

                FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10.0f);
            }

			// Bouncing needs bgmBoss; without it, only the constant sinking at the end of the
			// method moves the boss.
			if (bgmBoss != null)
			{
				onGround = false;
				float speed = 32.0f;

				if (velocity.x == 0.0f)
					velocity.x = speed;
				
				if (velocity.y == 0.0f)
					velocity.y = speed;

				Process360Movement();

				if (colliderWall != null)
				{
					velocity.x = -prevVelocity.x;
				}
				
				if (colliderRoof != null)
				{
					velocity.y = -speed;

					// After 260, roof hits aim x toward start.x at half speed so the boss can land
					// near its start.
					if (genericTimer > 260.0f)
					{
						if (position.x > start.x)
							velocity.x = -speed * 0.5f;
						else
							velocity.x = speed * 0.5f;
					}
				}
				else if (colliderGround != null)
				{
					// Before 280 the floor bounces it back up; after that it sets onGround, which
					// stops the sinking and lets the final branch run.
					if (genericTimer < 280.0f)
					{
						velocity.y = speed;
						onGround = false;
					}
					else
					{
						onGround = true;
					}
				}
			}
		}
		else if (genericTimer >= 280.0f && colliderGround != null && nearStart)
		{
			if (genericFlag == true)
			{
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max (FPCamera.stageCamera.targetPlayer.screenShake, 40.0f);

				genericFlag = false;

				// The prefab reference is replaced by the spawned instance; genericFlag limits
				// this to one time.
				deathExplosion = Instantiate(deathExplosion);
				deathExplosion.transform.position = transform.position;
				FPAudio.PlaySfx(sfxBossExplode);
				
				velocity = new Vector2 (0.0f, 0.0f);
				// Pins the timer at 280 so the 330 check counts 50 units from landing.
				genericTimer = 280.0f;
			}

			if (genericTimer >= 330.0f)
			{
				// A star card is spawned only when FPStage reports the ItemStarCard type, i.e. a
				// return value above -1.
				if (FPStage.FindObjectType ("ItemStarCard") > -1)
					FPStage.CreateStageObject (ItemStarCard.classID, position.x, position.y);
				
				FPStage.CreateStageObject(Shade.classID, position.x, position.y);
				
				FPStage.DestroyStageObject(this);
			}
		}

		// Applies in every death phase, at 20 per unit whenever the boss is airborne.
		if (!onGround)
			position.y -= 20.0f * FPStage.deltaTime;

		ShaderUpdate();
	}

	/// <summary>
	/// With start.x 1000, leftBoundary -200 and rightBoundary 200, passing x 1200 sets the
	/// direction to -1 and passing 800 sets it to +1; groundVel is then distance × direction ×
	/// walkSpeed.
	/// </summary>
	void Movement (float distance)
	{
		if (position.x < start.x + leftBoundary)
			walkDirection = 1.0f;
		
		if (position.x > start.x + rightBoundary)
			walkDirection = -1.0f;
		
		groundVel = distance * walkDirection * walkSpeed;
	}

	void PlaySound (AudioClip clip)
	{
		FPAudio.PlaySfx (clip);
	}

	/// <summary>
	/// Attaches a 64 by 200 warning box to the boss for 120 units, lit on the left side when facing
	/// right and on the right otherwise.
	/// </summary>
	void CreateWarning ()
	{
		Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
		warning.parentObject = this;
		warning.warningBoxSize.x = 64.0f;
		warning.warningBoxSize.y = 200.0f;
		
		warning.top = false;
		
		if (direction == FPDirection.FACING_RIGHT)
		{
			warning.left = true;
			warning.right = false;
		}
		else
		{
			warning.left = false;
			warning.right = true;
		}
		
		warning.bottom = false;
		
		warning.duration = 120.0f;
		warning.snapToParent = true;
		warning.parentOffset.x = 0.0f;
		warning.parentOffset.y = 0.0f;
	}
	
	/// <summary>
	/// Uses gravity of 0.375, lighter than the 0.5 in ball mode, and clears vertical velocity while
	/// grounded.
	/// </summary>
	void FloorCheck ()
	{
		if (onGround)
        {
            velocity.y = 0.0f;
        }
		else
        {
			position.y += velocity.y * FPStage.deltaTime;
            velocity.y -= 0.375f * FPStage.deltaTime;
        }
	}
	
	void Action_StepSound ()
	{
		FPAudio.PlaySfx(sfxStep);
	}

	void Action_ClawSnap (float yOffset)
	{
		FPStage.CreateStageObject (HitSpark.classID, position.x + Random.Range(-10.0f, 10.0f), position.y + yOffset + Random.Range(-10.0f, 10.0f));
	}

	/// <summary>
	/// Shakes the camera and places two non-exploding StingerBombs 160 units to each side and 80
	/// below.
	/// </summary>
	void Action_Shockwave ()
	{
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 20.0f);
		
		StingerBomb stingerBomb = (StingerBomb)FPStage.CreateStageObject(StingerBomb.classID, position.x - 160.0f, position.y - 80.0f);
		stingerBomb.explodeTimer = 999.0f;
		
		stingerBomb = (StingerBomb)FPStage.CreateStageObject(StingerBomb.classID, position.x + 160.0f, position.y - 80.0f);
		stingerBomb.explodeTimer = 999.0f;
	}

	void Action_Debris (int sprite)
	{
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);		
		
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10.0f);

		// With four sprites, (sprite + 0.5)·4 - 8 centres the pieces at -6, -2, 2 and 6 for
		// indexes 0 to 3, plus ±8 random; sprite must be a valid index into debrisSprites.
		debris.velocity.x = Random.Range(-8.0f, 8.0f) - 8.0f + (sprite + 0.5f) * (16.0f / debrisSprites.Length);
		// Lowers the upward speed by 0.75 of the horizontal speed, so pieces thrown wider rise
		// less.
		debris.velocity.y = Random.Range(8.0f, 20.0f) - Mathf.Abs(debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;

		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;	
	}
}
