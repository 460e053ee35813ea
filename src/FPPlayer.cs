using UnityEngine;

// Contains the player physics.
// Parent Class: FPBase360
public partial class FPPlayer : FPBase360
{
	// Shield types.
	public const int SHIELD_WOOD = 0;
	public const int SHIELD_EARTH = 1;
	public const int SHIELD_WATER = 2;
	public const int SHIELD_FIRE = 3;
	public const int SHIELD_METAL = 4;
	
	public static int classID;
	
	// Public player physics variables.
	[HeaderAttribute("Player Physics Stats")]
	public float topSpeed;
	public float acceleration;
	public float deceleration;
	public float airAceleration;
	public float skidDeceleration;
	public float skidThreshold;
	public float gravityStrength;
	public float jumpStrength;
	public float jumpRelease;
	public float climbingSpeed;
	public float fightStanceTime;
	public int idlePoses;
	[HideInInspector]
	public bool jumpReleaseFlag;
	[HideInInspector]
	public bool jumpAbilityFlag;
	[HideInInspector]
	public bool inWater;
	[HideInInspector]
	public bool directionLock;
	[HideInInspector]
	public bool superArmor;
	[HideInInspector]
	public bool hangingLeftEdge;
	[HideInInspector]
	public bool hangingRightEdge;
	[HideInInspector]
	public Vector2 currentPlatformVelocity;
	[HideInInspector]
	public FPBaseObject targetGimmick;
	[HideInInspector]
	public Vector2 gimmickOffset;
	
	// Public player character stats.
	[HeaderAttribute("Player Info Stats")]
	public FPCharacterID characterID;
	public FPChildSprite childSprite;
	public FPPlayer swapCharacter;
	public string faction;
	public int crystals;
	public int totalCrystals;
	public int extraLifeCost;
	public int lives;
	public float health;
	public float healthMax;
	public float energy;
	public float energyRecoverRate;
	public int shieldID;
	public int shieldHealth;
	public FPPowerup[] powerups;
	public int goldGems;
	public int[] collectedPowerups;
	public bool hasSpecialItem;
	[HideInInspector]
	public float inputLock;
	[HideInInspector]
	public float skidTimer;
	[HideInInspector]
	public float pushTimer;
	[HideInInspector]
	public float genericTimer;
	[HideInInspector]
	public float barTimer;
	[HideInInspector]
	public int crystalBonus;
	[HideInInspector]
	public float crystalBonusTimer;
	[HideInInspector]
	public float bonusBarTimer;
	[HideInInspector]
	public float idleTimer;
	[HideInInspector]
	public float voiceTimer;
	private int nextIdlePose;
	private float bikeExhaustTimer;
	[HideInInspector]
	public float invincibilityTime;
	[HideInInspector]
	public float guardTime;
	private float jumpBuffer;
	private float specialAttackBuffer;
	
	[HideInInspector]
	public Animator childAnimator;
	[HideInInspector]
	public float attackHitstun;
	[HideInInspector]
	public float attackPower;
	[HideInInspector]
	public float attackEnemyInvTime;
	[HideInInspector]
	public Vector2 attackKnockback;
	[HideInInspector]
	public int attackSfx;
	[HideInInspector]
	public float hitStun;
	[HideInInspector]
	public int nextAttack;
	[HideInInspector]
	public bool hideChildObject;
	[HideInInspector]
	public float healthDamage;
	[HideInInspector]
	public float hurtKnockbackX;
	[HideInInspector]
	public float hurtKnockbackY;
	[HideInInspector]
	public bool cubeSpawned;
	
	// Public player hitboxes.
	[HeaderAttribute("Player Hitboxes")]
	public FPHitBox hbAttack;
	public FPHitBox hbHurt;
	public FPHitBox hbTouch;
	
	// Public player sprites.
	[HeaderAttribute("Debris Sprites")]
	public Sprite[] debrisSprites;
	
	// Sound fx clips.
	[HeaderAttribute("Player Sound FX")]
	public AudioClip sfxJump;
	public AudioClip sfxSkid;
	public AudioClip sfxHurt;
	public AudioClip sfxKO;
	public AudioClip sfxGuard;
	public AudioClip sfxHairWhip;
	public AudioClip sfxCrouchWhip;
	public AudioClip sfxUppercut;
	public AudioClip sfxBoostCharge;
	public AudioClip sfxBoostLaunch;
	public AudioClip sfxBigBoostLaunch;
	public AudioClip sfxBoostRebound;
	public AudioClip sfxBoostExplosion;
	public AudioClip sfxDivekick1;
	public AudioClip sfxDivekick2;
	public AudioClip sfxCyclone;
	public AudioClip sfxCarolAttack1;
	public AudioClip sfxCarolAttack2;
	public AudioClip sfxCarolAttack3;
	public AudioClip sfxPounce;
	public AudioClip sfxWallCling;
	public AudioClip sfxRolling;
	public AudioClip sfxMillaShieldSummon;
	public AudioClip sfxMillaShieldFire;
	public AudioClip sfxMillaSuperShield;
	public AudioClip sfxMillaCubeSpawn;
	public AudioClip sfxShieldHit;
	public AudioClip sfxShieldBreak;
	// Voice clips.
	[HeaderAttribute("Voice Sound FX")]
	public AudioClip[] vaAttack;
	public AudioClip[] vaHardAttack;
	public AudioClip[] vaSpecialA;
	public AudioClip[] vaSpecialB;
	public AudioClip[] vaHit;
	public AudioClip vaKO;
	public AudioClip[] vaIdle;
	public AudioClip[] vaRevive;
	public AudioClip[] vaStart;
	public AudioClip[] vaItemGet;
	public AudioClip[] vaClear;
	public AudioClip[] vaJackpotClear;
	public AudioClip[] vaLowDamageClear;
	public AudioClip[] vaExtra;
	// Vehicle clips.
	[HeaderAttribute("Vehicle Sound FX")]
	public AudioClip sfxIdle;
	public AudioClip sfxMove;
	// Music.
	[HeaderAttribute("Player Music")]
	public AudioClip bgmResults;
	
	// audioChannel array indexes.
	private const int CHANNEL_VOICE = 0;
	private const int CHANNEL_ATTACKSFX = 1;
	private const int CHANNEL_SFX = 2;
	private const int CHANNEL_BIKEIDLE = 3;
	private const int CHANNEL_BIKEMOVE = 4;
	
	// Special attack variables.
	[HideInInspector]
	public int specialAttackDirection = 0;
	[HideInInspector]
	public int boostCount;
	[HideInInspector]
	public float effectSpawnX;
	[HideInInspector]
	public float effectSpawnY;
	private Vector2 jumpDiscStart;
	private Vector2 jumpDiscEnd;
	private bool combo;
	// Speed Gate bonus variables.
	private Vector2 bonusPosition;
	[HideInInspector]
	public int bonusTags;
	// Used to calculate velocity for the the idle and acceleration sfx.
	private float rpm;
	
	// Milla mechanics.
	[HideInInspector]
	public float millaCubeEnergy;
	
	// Input reference variable.
	[HideInInspector]
	public FPPlayerInput input;
	public FPObjectState inputMethod;
	public FPObjectState state;
	public FPObjectState attackStats;
	
	// Animation components.
	[HideInInspector]
	public Animator animator;
	[HideInInspector]
	public string currentAnimation;

	private float runThreshold = 6f;
	// Sprite flash variables.
	[HideInInspector]
	public float flashTime;
	private bool flashing;
	
	// Animator switching bool for Lilac
	[HideInInspector]
	public bool hasSwitchedAnimators;
	
	private bool useSpecialItem;
	[HideInInspector]
	public bool isTalking;
	
	// Renderer used for the flash effect.
	private Renderer render;
	// sfx audio channels.
	[HideInInspector]
	public AudioSource[] audioChannel;

	[HideInInspector]
	public bool zoomOutFlag;
	[HideInInspector]
	public bool manualCamera;
	[HideInInspector]
	public float screenShake;
	private SpriteRenderer spriteRenderer;

	// Gizmos only used for selected objects.
	private void OnDrawGizmosSelected()
	{
		Vector3 p1;
		p1.z = 0.0f;
		Vector3 p2;
		p2.z = 0.0f;
		
		// If the collision box is visible:
		if(hbAttack.visible == true)
		{
			// Draw red gizmos.
			Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);
			// Top line.
			{
				p1.x = transform.position.x + hbAttack.left;
				p2.x = transform.position.x + hbAttack.right;
				p1.y = transform.position.y + hbAttack.top;
				p2.y = transform.position.y + hbAttack.top;
				Gizmos.DrawLine(p1, p2);
			}
			// Bottom line.
			{
				p1.x = transform.position.x + hbAttack.left;
				p2.x = transform.position.x + hbAttack.right;
				p1.y = transform.position.y + hbAttack.bottom;
				p2.y = transform.position.y + hbAttack.bottom;
				Gizmos.DrawLine(p1, p2);
			}
			// Left line.
			{
				p1.x = transform.position.x + hbAttack.left;
				p2.x = transform.position.x + hbAttack.left;
				p1.y = transform.position.y + hbAttack.top;
				p2.y = transform.position.y + hbAttack.bottom;
				Gizmos.DrawLine(p1, p2);
			}
			// Right line.
			{
				p1.x = transform.position.x + hbAttack.right;
				p2.x = transform.position.x + hbAttack.right;
				p1.y = transform.position.y + hbAttack.top;
				p2.y = transform.position.y + hbAttack.bottom;
				Gizmos.DrawLine(p1, p2);
			}
		}
		
		// If the collision box is visible:
		if(hbHurt.visible == true)
		{
			Gizmos.color = new Color(0.0f, 0.75f, 0.0f, 1.0f);
			// Top line.
			{
				p1.x = transform.position.x + hbHurt.left;
				p2.x = transform.position.x + hbHurt.right;
				p1.y = transform.position.y + hbHurt.top;
				p2.y = transform.position.y + hbHurt.top;
				Gizmos.DrawLine(p1, p2);
			}
			// Bottom line.
			{
				p1.x = transform.position.x + hbHurt.left;
				p2.x = transform.position.x + hbHurt.right;
				p1.y = transform.position.y + hbHurt.bottom;
				p2.y = transform.position.y + hbHurt.bottom;
				Gizmos.DrawLine(p1, p2);
			}
			// Left line.
			{
				p1.x = transform.position.x + hbHurt.left;
				p2.x = transform.position.x + hbHurt.left;
				p1.y = transform.position.y + hbHurt.top;
				p2.y = transform.position.y + hbHurt.bottom;
				Gizmos.DrawLine(p1, p2);
			}
			// Right line.
			{
				p1.x = transform.position.x + hbHurt.right;
				p2.x = transform.position.x + hbHurt.right;
				p1.y = transform.position.y + hbHurt.top;
				p2.y = transform.position.y + hbHurt.bottom;
				Gizmos.DrawLine(p1, p2);
			}
		}
		
		// If the collision box is visible:
		if(hbTouch.visible == true)
		{
			Gizmos.color = new Color(0.0f, 0.0f, 0.75f, 1.0f);
			// Top line.
			{
				p1.x = transform.position.x + hbTouch.left;
				p2.x = transform.position.x + hbTouch.right;
				p1.y = transform.position.y + hbTouch.top;
				p2.y = transform.position.y + hbTouch.top;
				Gizmos.DrawLine(p1, p2);
			}
			// Bottom line.
			{
				p1.x = transform.position.x + hbTouch.left;
				p2.x = transform.position.x + hbTouch.right;
				p1.y = transform.position.y + hbTouch.bottom;
				p2.y = transform.position.y + hbTouch.bottom;
				Gizmos.DrawLine(p1, p2);
			}
			// Left line.
			{
				p1.x = transform.position.x + hbTouch.left;
				p2.x = transform.position.x + hbTouch.left;
				p1.y = transform.position.y + hbTouch.top;
				p2.y = transform.position.y + hbTouch.bottom;
				Gizmos.DrawLine(p1, p2);
			}
			// Right line.
			{
				p1.x = transform.position.x + hbTouch.right;
				p2.x = transform.position.x + hbTouch.right;
				p1.y = transform.position.y + hbTouch.top;
				p2.y = transform.position.y + hbTouch.bottom;
				Gizmos.DrawLine(p1, p2);
			}
		}
		
		// Draw the effect spawn point.
		if(effectSpawnX != 0.0f || effectSpawnY != 0.0f)
		{
			// The marker is skipped when the offset is exactly (0,0), which is treated as meaning
			// unset.
			Gizmos.color = new Color(0.0f, 1.0f, 1.0f, 1.0f);
			Gizmos.DrawWireSphere(new Vector3(transform.position.x + effectSpawnX, transform.position.y + effectSpawnY, transform.position.z), 3.0f);
		}
	}

	// Initialized before the first frame update.
	new void Start()
	{
		state = State_Init;
		// Both delegates must be set before the first Update. Update calls state and attackStats
		// every frame when they are non-null.
		attackStats = AttackStats_Idle;

		jumpReleaseFlag = false;
		jumpAbilityFlag = false;
			
		// If the child sprite is not null:
		if(childSprite != null)
		{
			// Spawn child sprite.
			childSprite = Instantiate(childSprite);
			
			// Set up a reference for the parent object.
			childSprite.parentObject = this;
			// Grab a reference for the animator component.
			childAnimator = childSprite.GetComponent<Animator>();
			
			// If this is Carol's default form:
			if(characterID == FPCharacterID.BIKECAROL)
			{
				// Bike Carol keeps the child sprite and animator alive but hidden.
				childSprite.GetComponent<SpriteRenderer>().enabled = false;
			}
		}
		
		// Initial component grab.
		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		render = GetComponent<Renderer>();
		
		//Set the camera target
		FPCamera.SetCameraTarget("Player 1");
		
		// Create an array of AudioSource components for every needed audio channel.
		if(characterID == FPCharacterID.CAROL || characterID == FPCharacterID.BIKECAROL)
		{
			// Carol and Bike Carol need five channels because CHANNEL_BIKEIDLE (3) and
			// CHANNEL_BIKEMOVE (4) are used as indices. Other characters get three, so those two
			// constants must never be used on them or the index goes out of range.
			audioChannel = new AudioSource[5];
			for(int i = 0; i < 5; i++)
			{
				GameObject g = new GameObject("PlayerAudioSource");
				g.transform.parent = gameObject.transform;
				audioChannel[i] = g.AddComponent<AudioSource>();
				audioChannel[i].volume = FPSaveManager.volumeSfx;
			}
			// Voice and effects shouldn't match volume.
			audioChannel[CHANNEL_VOICE].volume = FPSaveManager.volumeVoices;
			audioChannel[CHANNEL_BIKEIDLE].clip = sfxIdle;
			audioChannel[CHANNEL_BIKEMOVE].clip = sfxMove;
		}
		else
		{
			audioChannel = new AudioSource[3];
			for(int i = 0; i < 3; i++)
			{
				GameObject g = new GameObject("PlayerAudioSource");
				g.transform.parent = gameObject.transform;
				audioChannel[i] = g.AddComponent<AudioSource>();
				audioChannel[i].volume = FPSaveManager.volumeSfx;
			}
			audioChannel[CHANNEL_VOICE].volume = FPSaveManager.volumeVoices;
		}
		
		// Add all powerups the player will have.
		if(powerups.Length > 0)
		{
			for(int i = 0; i < powerups.Length; i++)
			{
				switch(powerups[i])
				{
					default:
						break;
						
					case FPPowerup.EXTRA_STOCK:
						// The stock, crystal and health adjustments below apply only when
						// checkpoints are off. This keeps a checkpoint restart from stacking the
						// same bonus or penalty again. The cost changes and ONE_HIT_KO are not
						// guarded and apply on every start.
						if(FPStage.checkpointEnabled == false)
						{
							lives += 1;
						}
						break;
						
					case FPPowerup.MINUS_STOCK:
						if(FPStage.checkpointEnabled == false)
						{
							lives -= 1;
						}
						break;
						
					case FPPowerup.CHEAPER_STOCKS:
						extraLifeCost -= 50;
						if(FPStage.checkpointEnabled == false)
						{
							crystals -= 50;
						}
						break;
						
					// The opposite of CHEAPER_STOCKS: +50 to extraLifeCost and crystals.
					case FPPowerup.PRICY_STOCKS:
						extraLifeCost += 50;
						if(FPStage.checkpointEnabled == false)
						{
							crystals += 50;
						}
						break;
						
					case FPPowerup.MAX_LIFE_UP:
						healthMax += 1;
						if(FPStage.checkpointEnabled == false)
						{
							health += 1;
						}
						break;
						
					case FPPowerup.MAX_LIFE_DOWN:
						healthMax -= 1;
						if(FPStage.checkpointEnabled == false)
						{
							health -= 1;
						}
						break;
						
					case FPPowerup.POWERUP_START:
						hasSpecialItem = true;
						break;
						
					case FPPowerup.STOCK_DRAIN:
						if(FPStage.checkpointEnabled == false)
						{
							lives = 0;
						}
						break;
						
					case FPPowerup.EXPENSIVE_STOCKS:
						extraLifeCost += 100;
						if(FPStage.checkpointEnabled == false)
						{
							crystals += 100;
						}
						break;
						
					// Health is set to 0 after earlier entries may have raised it, so entry order
					// in powerups does not matter for this one. Later health changes in the array
					// still add or subtract from 0.
					case FPPowerup.ONE_HIT_KO:
						health = 0;
						break;
				}
			}
		}
		
		base.Start();
		
		// Registration runs after base.Start() and the powerup loop, and its result is stored both
		// in the static classID and in this instance's objectID. Every FPPlayer that starts
		// overwrites the static with whatever the registry returns.
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
		// Without checkpoints every start records the spawn position as the checkpoint. With
		// checkpoints the stored position is kept, so a restart resumes there.
		if(FPStage.checkpointEnabled == false)
		{
			FPStage.checkpointPos = position;
		}
	}
	
	// Update is called once per frame.
	void Update()
	{
		if(inputMethod != null)
		{
			inputMethod();
		}
		
		if(state != null)
		{
			state();
		}
		
		// During hitstun, energy regeneration and all movement physics are skipped and only the
		// stun timer ticks. State and input callbacks still run every frame.
		if(hitStun <= 0.0f)
		{
			if(energy < 100.0f)
			{
				energy += energyRecoverRate * FPStage.deltaTime;
			}
			
			// Subroutine that uses 360-movement physics.
			Process360Movement();
		}
		else
		{
			// Tick the player's hitstun.
			hitStun -= FPStage.deltaTime;
		}
		
		if(attackStats != null)
		{
			// Used to define other properties related to certain attacks, such as what sfx to play.
			attackStats();
		}
		
		// If the player is the main character:
		if(FPCamera.stageCamera.targetPlayer == this && manualCamera == false)
		{
			// Should the camera be look up a bit for y movement?
			if(onGround == true)
			{
				// This assumes ySlack is driven down in steps of 4 from 48. Other values could
				// leave it slightly negative, since it is only reduced while positive.
				if(FPCamera.stageCamera.ySlack > 0.0f)
				{
					FPCamera.stageCamera.ySlack -= 4.0f;
				}
			}
			else
			{
				FPCamera.stageCamera.ySlack = 48.0f;
			}
			
			// Auto zoom enabled.
			if(FPSaveManager.autoZoom >= 3)
			{
				// Define a velocity value used for zooming out.
				float vel;
				// If the player is in midair.
				if(onGround == false)
				{
					// Sqrt(x^2 + y^2)
					vel = Mathf.Sqrt(Mathf.Pow(velocity.x, 2.0f) + Mathf.Pow(velocity.y, 2.0f)) / 10.0f;
				}
				else
				{
					vel = Mathf.Abs(groundVel) / 10.0f;
				}
				
				// The camera eases toward a zoom of 2 by 1.25% of the gap per time step. It eases
				// in when zoomOutFlag is set or when zoom is below the speed-derived target,
				// capped at 1.5. For example, a ground speed of 12 gives vel 1.2. At zoom 1.0 the
				// step is (2-1)*0.0125 = 0.0125 times deltaTime.
				if(zoomOutFlag == true || FPCamera.stageCamera.zoom < Mathf.Min(vel, 1.5f))
				{
					FPCamera.stageCamera.zoom += (2.0f - FPCamera.stageCamera.zoom) * 0.0125f * FPStage.deltaTime;
				}
				// Don't zoom back into regular zoom if the player is stopped midair.
				else if(onGround == true && vel < 5.0f)
				{
					// Zoom back into the original view.
					FPCamera.stageCamera.zoom += Mathf.Min((1.0f - FPCamera.stageCamera.zoom) * 0.025f, -0.00025f) * FPStage.deltaTime;
					if(FPCamera.stageCamera.zoom < 1.0f)
					{
						FPCamera.stageCamera.zoom = 1.0f;
					}
				}
				// In this mode the flag lasts for only one frame. It must be set again every
				// Update to keep forcing zoom-out.
				zoomOutFlag = false;
			}
			// Auto zoom legacy.
			else
			{
				float vel = 0.0f;
				if(onGround == false)
				{
					vel = Mathf.Sqrt(Mathf.Pow(velocity.x, 2.0f) + Mathf.Pow(velocity.y, 2.0f));
				}
				else
				{
					// The +1 means a player at rest on the ground still counts as speed 1 against
					// the thresholds.
					vel = Mathf.Abs(groundVel) + 1.0f;
				}
				
				// Legacy mode uses hysteresis with separate thresholds. It zooms out at 32 -
				// 7*autoZoom and clears at 13 - 3*autoZoom. For example, with autoZoom 2 it zooms
				// out at speed 18 and clears at 7. The step sizes here are per frame, not scaled
				// by deltaTime.
				if(vel >= (32.0f - (FPSaveManager.autoZoom * 7.0f)))
				{
					zoomOutFlag = true;
				}
				if(zoomOutFlag == true && FPCamera.stageCamera.zoom < 1.5f)
				{
					FPCamera.stageCamera.zoom += (2.0f - FPCamera.stageCamera.zoom) * 0.0125f;
				}
				else if(zoomOutFlag == false)
				{
					FPCamera.stageCamera.zoom += Mathf.Min((1.0f - FPCamera.stageCamera.zoom) * 0.025f, -0.00625f);
					if(FPCamera.stageCamera.zoom < 1.0f)
					{
						FPCamera.stageCamera.zoom = 1.0f;
					}
				}
				if(vel <= (13.0f - (FPSaveManager.autoZoom * 3.0f)))
				{
					zoomOutFlag = false;
				}
			}
		}
		
		// Flip the player sprite accordingly.
		if(direction == FPDirection.FACING_LEFT)
		{
			scale.x = -1f;
		}
		else
		{
			scale.x = 1f;
		}
		
		// If the player fell out of the level:
		if(state != State_KO && FPCamera.stageCamera.enableFallingKO == true && position.y < FPCamera.stageCamera.newYboundaryB - halfHeight)
		{
			nextAttack = 0;
			genericTimer = 20f;
			invincibilityTime = 200f;
			// Prevent horizontal movement.
			velocity.x = 0.0f;
			// Set the KO behavior.
			state = State_KO;
			
			shieldHealth = 0;
			shieldID = 0;
			
			Action_PlaySoundUninterruptable(sfxKO);
			Action_PlayVoice(vaKO);
			// Music fades and the stage timer stops only when the main camera target falls with no
			// lives left.
			if(lives == 0 && FPCamera.stageCamera.targetPlayer == this)
			{
				FPAudio.FadeMusic();
				FPStage.timeEnabled = false;
			}
		}
		// Does the player want to get hurt?
		else if(healthDamage > 0.0f)
		{
			// Thunder Shield has the shield recover from hits.
			if(shieldHealth > 0)
			{
				Action_ShieldHurt();
			}
			// Otherwise the player gets hurt.
			else
			{
				Action_Hurt();
			}
		}
	}

	// LateUpdate is called once per frame after Update.
	void LateUpdate()
	{
		// Keep player variables roudned.
		if(energy < 0.0f)
		{
			energy = 0.0f;
		}
		else if(energy > 100.0f)
		{
			energy = 100.0f;
		}
		
		// Keep health within bounds.
		if(health < 0.0f)
		{
			health = 0.0f;
		}
		
		// Tick down the player's invincibility time.
		if(invincibilityTime > 0.0f)
		{
			invincibilityTime -= FPStage.deltaTime;
		}
		
		// Tick the guard time down.
		if(guardTime > 0f)
		{
			guardTime -= FPStage.deltaTime;
		}
		
		// Tick the bar timer down.
		if(barTimer > 0.0f)
		{
			barTimer -= FPStage.deltaTime;
		}
		
		if(crystalBonusTimer > 0.0f)
		{
			crystalBonusTimer -= FPStage.deltaTime;
		}
		
		if(voiceTimer > 0.0f)
		{
			voiceTimer -= FPStage.deltaTime;
		}
		else if(crystalBonusTimer <= 0.0f)
		{
			if(crystalBonus > 0)
			{
				crystalBonus = 0;
			}
		}
		
		// Tick the jump buffer down.
		if(jumpBuffer > 0.0f)
		{
			jumpBuffer -= FPStage.deltaTime;
		}
		// The press is handled after the decrement, so a fresh press always starts the buffer at a
		// full 3.0 for the states to read on the next frame.
		if(input.jumpPress == true)
		{
			jumpBuffer = 3.0f;
		}
		
		// Tick down the special attack buffer.
		if(specialAttackBuffer > 0.0f)
		{
			specialAttackBuffer -= FPStage.deltaTime;
		}
		if(input.specialPress == true)
		{
			specialAttackBuffer = 3.0f;
		}
		
		// Tick idle.
		if(idleTimer < 0.0f)
		{
			idleTimer += FPStage.deltaTime;
		}
		
		// If the bar timer is greater than 0:
		if(bonusBarTimer > 0.0f)
		{
			// Tick down the bar and do the needy stuff.
			SpeedGateBonus();
		}
		
		// Hide the child object when requested.
		if(childAnimator != null && hideChildObject == true)
		{
			childAnimator.gameObject.SetActive(false);
		}
		
		// Flash the sprite while the flash timer runs.
		if(flashTime > 0.0f)
		{
			flashTime -= FPStage.deltaTime;
			// The flash cycles over a 7.5 period. The remainder below 2.5 uses MATERIAL_PLAYERHIT,
			// above 5.0 uses MATERIAL_PLAYERHIT2, and otherwise uses MATERIAL_DEFAULT. For example,
			// flashTime 12 gives remainder 4.5, which is the default. The first frame always shows
			// MATERIAL_PLAYERHIT.
			if(flashing == false)
			{
				render.material = FPResources.material[FPResources.MATERIAL_PLAYERHIT];
				flashing = true;
			}
			else if(flashTime % 7.5f < 2.5f)
			{
				render.material = FPResources.material[FPResources.MATERIAL_PLAYERHIT];
			}
			else if(flashTime % 7.5f > 5.0f)
			{
				render.material = FPResources.material[FPResources.MATERIAL_PLAYERHIT2];
			}
			else
			{
				render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
			}
		}
		else if(flashing == true)
		{
			render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
			flashing = false;
		}
		
		switch(characterID)
		{
			default:
				break;
				
			case FPCharacterID.LILAC:
				if(state == State_Lilac_Cyclone)
				{
					// The cyclone tilt falls by 0.5 degrees for every unit of genericTimer. For
					// example, a timer of 10 gives 15 degrees and a timer of 40 gives 0.
					childSprite.angle = 20f - (0.5f * genericTimer);
				}
				else
				{
					childSprite.angle = 0f;
				}
				break;
				
			case FPCharacterID.CAROL:
				break;
				
			case FPCharacterID.BIKECAROL:
				// Play the idle sound effect indefinitally.
				if(audioChannel[CHANNEL_BIKEIDLE].isPlaying == false && state != State_Carol_JumpDiscThrow)
				{
					audioChannel[CHANNEL_BIKEIDLE].loop = true;
					audioChannel[CHANNEL_BIKEIDLE].Play();
				}
				// Play the acceleration sound effect indefinitally.
				if(audioChannel[CHANNEL_BIKEMOVE].isPlaying == false && state != State_Carol_JumpDiscThrow)
				{
					audioChannel[CHANNEL_BIKEMOVE].loop = true;
					audioChannel[CHANNEL_BIKEMOVE].Play();
				}
				
				// Check what speed we have.
				float speed = 0.0f;
				if(onGround == true)
				{
					// The ground stat is tallied into our ground speed.
					speed = Mathf.Abs(groundVel);
				}
				else if(state == State_LadderClimb || state == State_Carol_Wall)
				{
					// Square root of (x^2 + y^2)
					speed = Mathf.Abs(Mathf.Sqrt(Mathf.Pow(velocity.x, 2) + Mathf.Pow(velocity.y, 2)));
				}
				else
				{
					// Take the horizontal speed.
					speed = Mathf.Abs(velocity.x);
				}
				
				// Change our RPM to be more gradual.
				if(rpm > speed)
				{
					rpm -= 0.25f;
				}
				else if(rpm < speed)
				{
					rpm += 0.25f;
				}
				
				// Change the pitch of the idle sound.
				audioChannel[CHANNEL_BIKEIDLE].pitch = (rpm * 0.1f) + 1.0f;
				audioChannel[CHANNEL_BIKEIDLE].volume = (1.0f - Mathf.Min(rpm * 0.05f, 1.0f));
				audioChannel[CHANNEL_BIKEIDLE].volume = audioChannel[CHANNEL_BIKEIDLE].volume * FPSaveManager.volumeSfx * 3f;
				
				// Change the pitch of the acceleration sound.
				audioChannel[CHANNEL_BIKEMOVE].pitch = (rpm * 0.1f) + 1.0f;
				audioChannel[CHANNEL_BIKEMOVE].volume = Mathf.Max(rpm * 0.2f, 0.0f);
				audioChannel[CHANNEL_BIKEMOVE].volume = audioChannel[CHANNEL_BIKEMOVE].volume * FPSaveManager.volumeSfx * 3f;
				
				// Spawn Dust every 4 frames.
				bikeExhaustTimer += FPStage.deltaTime;
				// The timer accumulates deltaTime and resets to 0, so any overshoot past 4 is
				// dropped.
				if(bikeExhaustTimer > 4.0f)
				{
					bikeExhaustTimer = 0.0f;
					if(direction == FPDirection.FACING_RIGHT)
					{
						// effectSpawnX/Y are rotated by the body angle. When facing left the x offset is
						// mirrored. The exhaust drifts opposite to the facing direction at 1.5 units.
						Dust d = (Dust)FPStage.CreateStageObject(Dust.classID, position.x + (Mathf.Cos(Mathf.Deg2Rad * angle) * effectSpawnX) - (Mathf.Sin(Mathf.Deg2Rad * angle) * effectSpawnY), position.y + (Mathf.Sin(Mathf.Deg2Rad * angle) * effectSpawnX) + (Mathf.Cos(Mathf.Deg2Rad * angle) * effectSpawnY));
						d.parentObject = this;
						d.xOffset = 0.0f;
						d.yOffset = 0.0f;
						float angleRad = Mathf.Deg2Rad * angle;
						d.velocity = new Vector2(Mathf.Cos(angleRad) * -1.5f, Mathf.Sin(angleRad) * -1.5f);
						d.scale = new Vector3(0.5f, 0.5f, 1.0f);
					}
					else if(direction == FPDirection.FACING_LEFT)
					{
						Dust d = (Dust)FPStage.CreateStageObject(Dust.classID, position.x - (Mathf.Cos(Mathf.Deg2Rad * angle) * effectSpawnX) - (Mathf.Sin(Mathf.Deg2Rad * angle) * effectSpawnY), position.y - (Mathf.Sin(Mathf.Deg2Rad * angle) * effectSpawnX) + (Mathf.Cos(Mathf.Deg2Rad * angle) * effectSpawnY));
						d.parentObject = this;
						d.xOffset = 0.0f;
						d.yOffset = 0.0f;
						float angleRad = Mathf.Deg2Rad * angle;
						d.velocity = new Vector2(Mathf.Cos(angleRad) * 1.5f, Mathf.Sin(angleRad) * 1.5f);
						d.scale = new Vector3(0.5f, 0.5f, 1.0f);
					}
				}
				break;
				
			case FPCharacterID.MILLA:
				// Restore deceleration outside of the shield states.
				if(deceleration == 0.0f && state != State_Milla_Shield && state != State_Milla_ShieldRelease)
				{
					// The shield states zero deceleration. This restores the value once Milla
					// leaves them, and that value must match her configured deceleration.
					deceleration = 0.110625f;
				}
				
				// If the player is using the spring,
				if(currentAnimation == "Spring" && energy < 100f)
				{
					// Keep the energy full.
					energy = 100f;
				}

				break;
				
			case FPCharacterID.NEERA:
				// Above ground speed 14, one ice segment is created every frame, 32 units below
				// along the surface normal.
				if(onGround == true && Mathf.Abs(groundVel) > 14.0f)
				{
					IceFloor ice = (IceFloor)FPStage.CreateStageObject(IceFloor.classID, this.position.x + (Mathf.Sin(Mathf.Deg2Rad * this.angle) * 32.0f), position.y + (Mathf.Cos(Mathf.Deg2Rad * this.angle) * -32.0f));
					ice.angle = angle;
					ice.parentSpeed = Mathf.Abs(groundVel);
					ice.genericTimer = 0f;
				}
				break;
		}
		
		// Do whatever the base class can do.
		base.LateUpdate();
	}
}
