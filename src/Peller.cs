/*
 * Drives a flying enemy that alternates between drifting and bombing. State_Default retargets
 * every 20 units of frame time toward a point beyond and above the nearest player and counts
 * toward shootDelay. State_Shooting then drops bombs until its timer passes 50 and returns to
 * State_Default after 70. InteractWithObjects and ShaderUpdate handle damage, freezing and the
 * flash in each live state. On death it arcs under gravity and, on touching terrain, bursts into
 * debris, each piece paired with an extra bomb.
 */
using UnityEngine;

public class Peller : FPBase360Enemy {
	public static int classID;
	
	/// <summary>
	/// The placed spot, which SetTarget keeps as the target when no player is found.
	/// </summary>
	Vector2 start;
	Vector2 target;
	
	// --SETTINGS--
	float genericTimer;
	/// <summary>
	/// Starting at 30 instead of 0 makes the first bombing run come 30 units sooner than later
	/// ones, which start from 0.
	/// </summary>
	float shootTimer = 30;
	float flashTime;
	bool flashing;
	bool hasShot;
	
	//Components
	[HideInInspector]
	public Animator animator;
	
	Renderer render;
	
	//Public Attributes
	[Header("Peller Settings")]
	public float moveSpeed;
	/// <summary>
	/// Frame time spent drifting between bombing runs.
	/// </summary>
	public float shootDelay;
	
	// SFX
	[Header("Sfx Settings")]
	public AudioClip sfxKO;
	public AudioClip sfxExplode;
	
	// SPLOSION SPRITES
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];
	
	// Use this for initialization
	void Start () {
		start.x = transform.position.x;
		start.y = transform.position.y;
		
		target.x = transform.position.x;
		target.y = transform.position.y;
		
		state = State_Default;
		
		animator = GetComponent<Animator>();
		
		render = GetComponentInParent<Renderer>();
		
	    base.Start();
		classID = FPStage.RegisterObjectType(gameObject,this.GetType().Name,0);
		objectID = classID;
	}
	// Update is called once per frame
	void Update () {
		if (invincibility > 0) {
			invincibility -= FPStage.deltaTime;
		}
		
		if (FPStage.objectsRegistered && state != null) {
			state();
		}
		
		switch (direction) {
			case FPDirection.FACING_LEFT:
					scale.x = -1;
			break;
			default:
					scale.x = 1;
			break;
		}
	}
	void InteractWithObjects() {
		switch (DamageCheck()) {
			case DAMAGED:
				flashTime = 2;
			break;
			
			case KILLED:
				flashTime = 2;
				FPAudio.PlaySfx(sfxKO);
				state = State_Death;
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				invincibility = 20;
				break;
			
			case FROZEN:
				health = 1;
				state = State_Frozen;
				animator.speed = 0;
			break;
		}
	}
	void ShaderUpdate() {
		if (this != null) {
			if (flashTime > 0 && GetComponentInParent<Renderer>() != null) {
	  			flashTime -= FPStage.deltaTime;
  				if (!flashing) {
  					render.material = FPResources.material[(int)FPShaders.FLASH_WHITE];
  					flashing = true;
  				}
			} else if (flashing && GetComponentInParent<Renderer>() != null) {
  				// Return to normal
  				render.material = FPResources.material[(int)FPShaders.DEFAULT];
  				flashing = false;
			}
		}
	}
	void State_Default() {
		
		// Animation
		animator.Play("Default");
		
		onGround = false;
		// 360 Functionality
		Process360Movement();
		
		genericTimer += FPStage.deltaTime;
		// Heading changes only here, because SetTarget is what sets velocity.
		if (genericTimer > 20) {
			genericTimer = 0;
			SetTarget();
		}
		
		// Shoot?
		shootTimer += FPStage.deltaTime;
		if (shootTimer > shootDelay) {
			shootTimer = 0;
			// The run stays active regardless of range and returns to XY_RANGE when it ends.
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			state = State_Shooting;
		}
		
		InteractWithObjects();
		ShaderUpdate();
		
	}
	void State_Shooting() {
		// Animation
		animator.Play("Bomb");
		
		// Shoot
		shootTimer += FPStage.deltaTime;
		// A bomb drops whenever the timer passes the start of a 5-unit window before 50, once a
		// window at any frame step. explodeTimer grows with shootTimer, so later bombs explode later.
		if (shootTimer < 50 && Mathf.Repeat(shootTimer,5) < FPStage.deltaTime) {
			PellerBomb bomb = (PellerBomb)FPStage.CreateStageObject(PellerBomb.classID,position.x,position.y-10);
			// Calculate Movement
			bomb.direction = direction;
			// Bombs get a random speed of up to 3 toward the facing side and up to 2 downward.
			if (direction == FPDirection.FACING_LEFT) {
				bomb.velocity.x = Random.Range(-3.0F,0);
			} else {
				bomb.velocity.x = Random.Range(0f,3.0F);
			}
			
			bomb.velocity.y = Random.Range(-2.0F,0);
			bomb.explodeTimer = 60+shootTimer;
			bomb.parentObject = this;
			bomb.faction = faction;
		}
		if (shootTimer > 70) {
			shootTimer = 0;
			// 99 exceeds the 20 threshold, so the first State_Default frame after a run retargets
			// at once.
			genericTimer = 99;
			activationMode = FPActivationMode.XY_RANGE;
			state = State_Default;
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	/// <summary>
	/// Picks the player with the smallest horizontal distance below 10000, faces it, and aims 40
	/// beyond it and 70 above. If no player qualifies, target stays at start and velocity is
	/// unchanged. Velocity points at target with size moveSpeed; the y difference is negated inside
	/// Atan2 and again on sin. A target 100 right and 100 up gives an angle of -45 degrees and
	/// about 0.707 moveSpeed on both axes.
	/// </summary>
	void SetTarget() {
		target = start;
		FPBaseObject player = null;
		float closestDistance = 10000;
		while (FPStage.ForEach(FPPlayer.classID,ref player)) {
			float playerDistance = Mathf.Abs(player.position.x-position.x);
			if (playerDistance < closestDistance) {
				closestDistance = playerDistance;
				if (player.position.x < position.x) {
					direction = FPDirection.FACING_LEFT;
					target.x = player.position.x - 40;
				} else {
					direction = FPDirection.FACING_RIGHT;
					target.x = player.position.x + 40;
				}
				target.y = player.position.y + 70;
				
				// Calculate Speed Velocity
				float moveAngle = Mathf.Atan2(position.y-target.y,target.x-position.x);
				
				velocity.x = Mathf.Cos(moveAngle) * moveSpeed;
				velocity.y = Mathf.Sin(moveAngle) * -moveSpeed;
			}
		}
	}
	void State_Frozen() {
		// INIT
		if (!frozen && freezeTimer > 0) {
			// Create Block
			iceBlockBack = Instantiate(FPResources.childSprite[(int)FPChildSprites.ICE_BLOCK_HIT]);
			// Ice blocks are created only when not yet frozen and freezeTimer is positive.
			iceBlockBack.parentObject = this;
			iceBlockBack.yOffset = 6;
			iceBlock = Instantiate(FPResources.childSprite[(int)FPChildSprites.ICE_BLOCK]);
			iceBlock.parentObject = this;
			iceBlock.yOffset = 6;
			
			frozen = true;
		}
		
		InteractWithObjects();
		ShaderUpdate();
	}
	/// <summary>
	/// Falls with gravity 0.3, spins, and on touching terrain within radius 24 shuffles the debris
	/// sprites and bursts.
	/// </summary>
	void State_Death() {
		// PROCESS
		velocity.y -= 0.3F * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		
		angle -= deathSpinSpeed;
		
		// Interact With Objects
		switch (DamageCheck()) {
			case KILLED:
				flashTime = 2;
				FPAudio.PlaySfx(sfxKO);
				frozen = false;
				break;
			
			case FROZEN:
				health = 1;
				state = State_Frozen;
				animator.speed = 0;
			break;
		}
		
		// DESTROY ON FLOOR HIT
		if (FPCollision.CheckTerrainCircle(this,24)) {
			// Shuffle Debris Order
			for (int d = 0; d < debrisSprites.Length; d++) {
				Sprite oldSprite = debrisSprites[d];
				int rndIndex = Random.Range(d,debrisSprites.Length);
				debrisSprites[d] = debrisSprites[rndIndex];
				debrisSprites[rndIndex] = oldSprite;
			}
			for (int d = 0; d < debrisSprites.Length; d++) {
				// Generate Debris
				Action_Debris(d);
			}
			FPStage.CreateStageObject(Explosion.classID,position.x,position.y);
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx(sfxExplode);
		}
		ShaderUpdate();
	}
	/// <summary>
	/// Launches three crystals at 55, 90 and 125 degrees with speed 5, fanned around straight up.
	/// </summary>
	void Action_ReleaseCrystals() {
		for (float launchAngle = 55; launchAngle <= 125; launchAngle += 35) {
			// Create Crystal
			ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID,position.x,position.y);
			crystal.state = crystal.State_Released;
			crystal.velocity.x = Mathf.Cos(launchAngle*Mathf.Deg2Rad) * 5;
			crystal.velocity.y = Mathf.Sin(launchAngle*Mathf.Deg2Rad) * 5;
		}
	}
	
	/// <summary>
	/// Besides the debris spread, each piece adds a bomb with a random x speed of ±6 and an upward
	/// speed of 2 to 3 plus 1.5 per index. With four sprites, explodeTimer becomes 60, 70, 80 and
	/// 90.
	/// </summary>
	void Action_Debris(int spriteIndex) {
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID,position.x,position.y);
		
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake,10);
		debris.velocity.x = Random.Range(-8F,8F) - 8 + (spriteIndex+0.5F) * (16F/debrisSprites.Length);
		debris.velocity.y = Random.Range(8F,20F) - Mathf.Abs(debris.velocity.x) * 0.75F;
		debris.gravityStrength = -0.7F;
		debris.debrisSprite = debrisSprites[spriteIndex];
		debris.playSound = true;
		
		//Generate Peller Bombs
		PellerBomb bomb = (PellerBomb)FPStage.CreateStageObject(PellerBomb.classID,position.x,position.y-10);
		// Calculate Movement
		bomb.direction = direction;
		bomb.velocity.x = Random.Range(-6.0F,6.0F);
		bomb.velocity.y = Random.Range(2.0F,3.0F) + spriteIndex * 1.5F;
		bomb.explodeTimer = 60+spriteIndex*10;
		bomb.parentObject = this;
		bomb.faction = faction;
	}
}
