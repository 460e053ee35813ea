/*
 * Drives a meteor enemy through state methods that Update calls each frame. It waits until a
 * player enters spawnRange, jumps 600 units up and to one side, falls diagonally back onto its
 * start point, bounces with crashVelocity, then rolls along terrain and burns players it touches.
 * InteractWithObjects and ShaderUpdate run inside each live state, so damage, freezing and the
 * white flash are handled only while such a state is current. A kill moves it to State_Death,
 * which arcs under gravity and bursts into debris on touching terrain. With respawnEnabled, a
 * rolling meteor that leaves the camera area goes back to waiting at start.
 */
using UnityEngine;

public class MeteorRoller : FPBase360Enemy {
	/// <summary>
	/// Set from FPStage.RegisterObjectType in Start and copied to objectID; being static, it holds
	/// whatever the most recent Start registered.
	/// </summary>
	public static int classID;
		
	// --SETTINGS--
	float genericTimer;
	/// <summary>
	/// Landing point recorded when a player is spotted; the fall ends here and a respawn returns
	/// here.
	/// </summary>
	Vector2 start;
	/// <summary>
	/// Facing at Start, restored on respawn because wall hits toggle direction while rolling.
	/// </summary>
	FPDirection startDirection;
	/// <summary>
	/// Remaining white-flash time, counted down by ShaderUpdate; flashing records whether the flash
	/// material is applied, so materials are swapped only on a change.
	/// </summary>
	float flashTime;
	bool flashing;
	/// <summary>
	/// Set while the meteor is outside the extended camera area; the reset itself waits for a later
	/// frame back inside.
	/// </summary>
	bool readyToReset;
	/// <summary>
	/// Whether the meteor is below targetWaterSurface; Update flips it on each crossing, and the
	/// states use it to halve motion and hide the flames.
	/// </summary>
	bool inWater;
	
	//Components
	[HideInInspector]
	public Animator animator;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;
	
	/// <summary>
	/// Renderer found in Start whose material ShaderUpdate swaps.
	/// </summary>
	Renderer render;
	
	//Public Attributes
	[Header("MeteorRoller Settings")]
	public FPChildSprite flameSpriteA;
	public FPChildSprite flameSpriteB;
	/// <summary>
	/// Half-width and half-height of the box around the meteor in which a player triggers the fall.
	/// </summary>
	public Vector2 spawnRange;
	/// <summary>
	/// Bounce after the fall: x is signed by facing, y becomes the upward speed.
	/// </summary>
	public Vector2 crashVelocity;
	/// <summary>
	/// When null, no water checks run at all.
	/// </summary>
	public FPWaterSurface targetWaterSurface;
	/// <summary>
	/// Hurts players only while rolling, and is disabled underwater.
	/// </summary>
	public FPHitBox hbAttack;
	public bool respawnEnabled;
	/// <summary>
	/// Vertical offset given to both flame sprites on every rolling frame.
	/// </summary>
	[HideInInspector]
	public float flameOffsetY;
	
	// SFX
	[Header("Sfx Settings")]
	public AudioClip sfxSpawn;
	public AudioClip sfxCrash;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;
	
	// SPLOSION SPRITES
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];
	
	/// <summary>
	/// When the object is selected in the editor, outlines hbWeakpoint in dark red and hbAttack in
	/// orange as four edge lines each, offset by the transform position, for each box marked
	/// visible. z is set once because only x and y change between edges.
	/// </summary>
	void OnDrawGizmosSelected() {
		Vector3 v1;
		Vector3 v2;
		
		v1.z = 0;
		v2.z = 0;
		
		
		if (hbWeakpoint.visible) {
			Gizmos.color = new Color(0.75F,0,0,1);
			v1.x = transform.position.x + hbWeakpoint.left;
			v2.x = transform.position.x + hbWeakpoint.right;
			v1.y = transform.position.y + hbWeakpoint.top;
			v2.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(v1,v2);
			
			v1.x = transform.position.x + hbWeakpoint.left;
			v2.x = transform.position.x + hbWeakpoint.right;
			v1.y = transform.position.y + hbWeakpoint.bottom;
			v2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(v1,v2);
			
			v1.x = transform.position.x + hbWeakpoint.left;
			v2.x = transform.position.x + hbWeakpoint.left;
			v1.y = transform.position.y + hbWeakpoint.top;
			v2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(v1,v2);
			
			v1.x = transform.position.x + hbWeakpoint.right;
			v2.x = transform.position.x + hbWeakpoint.right;
			v1.y = transform.position.y + hbWeakpoint.top;
			v2.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(v1,v2);
		}
		
		if (hbAttack.visible) {
			Gizmos.color = new Color(1,0.5F,0,1);
			v1.x = transform.position.x + hbAttack.left;
			v2.x = transform.position.x + hbAttack.right;
			v1.y = transform.position.y + hbAttack.top;
			v2.y = transform.position.y + hbAttack.top;
			Gizmos.DrawLine(v1,v2);
			
			v1.x = transform.position.x + hbAttack.left;
			v2.x = transform.position.x + hbAttack.right;
			v1.y = transform.position.y + hbAttack.bottom;
			v2.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(v1,v2);
			
			v1.x = transform.position.x + hbAttack.left;
			v2.x = transform.position.x + hbAttack.left;
			v1.y = transform.position.y + hbAttack.top;
			v2.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(v1,v2);
			
			v1.x = transform.position.x + hbAttack.right;
			v2.x = transform.position.x + hbAttack.right;
			v1.y = transform.position.y + hbAttack.top;
			v2.y = transform.position.y + hbAttack.bottom;
			Gizmos.DrawLine(v1,v2);
		}
	}
	
	// Use this for initialization
	void Start () {
		// Each flame prefab is replaced by its own instance parented to this meteor, so later
		// enabling, offsets and Destroy act only on this meteor's copies.
		flameSpriteA = Instantiate(flameSpriteA);
		flameSpriteA.parentObject = this;
		flameSpriteB = Instantiate(flameSpriteB);
		flameSpriteB.parentObject = this;
		startDirection = direction;
		
		state = State_Default;
		
		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		
		render = GetComponentInParent<Renderer>();
		
	    base.Start();
		// Registration follows base.Start; the returned id serves as both the shared classID and
		// this object's objectID.
		classID = FPStage.RegisterObjectType(gameObject,this.GetType().Name,0);
		objectID = classID;
	}
	// Update is called once per frame
	void Update () {
		// Invincibility, set to 20 on death, decays by frame time before the state runs.
		if (invincibility > 0) {
			invincibility -= FPStage.deltaTime;
		}
		
		// States run only once FPStage reports objects registered.
		if (FPStage.objectsRegistered && state != null) {
			state();
		}
		
		// Left-facing meteors are mirrored horizontally; every other direction draws unmirrored.
		switch (direction) {
			case FPDirection.FACING_LEFT:
					scale.x = -1;
			break;
			default:
					scale.x = 1;
			break;
		}
		
		// Water crossings are ignored while in State_Default. Each crossing of the surface height
		// flips inWater, spawns a splash at the meteor's x and plays the surface's splash sound.
		if (targetWaterSurface != null && state != State_Default) {
			// If in Water
			if (inWater) {
				// If Above Water
				if (position.y > targetWaterSurface.transform.position.y) {
					inWater = false;
					targetWaterSurface.CreateSplash(position.x,-24);
					FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
				}
			} else {
				// If Below Water
				if (position.y < targetWaterSurface.transform.position.y) {
					inWater = true;
					targetWaterSurface.CreateSplash(position.x,24);
					FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
					// Entering water cancels vertical speed, so a fall or bounce is stopped at the
					// surface.
					velocity.y = 0;
				}
			}
		}
		
	}
	/// <summary>
	/// DamageCheck results: DAMAGED flashes only, KILLED switches to the death arc, FROZEN freezes
	/// with health kept at 1.
	/// </summary>
	void InteractWithObjects() {
		switch (DamageCheck()) {
			case DAMAGED:
				flashTime = 2;
			break;
			
			case KILLED:
				flashTime = 2;
				// Flames are destroyed only when the kill happens in State_Active; in other states
				// they stay as disabled instances.
				if (state == State_Active) {
					if (flameSpriteA.gameObject != null) {
						Destroy(flameSpriteA.gameObject);
					}
					if (flameSpriteB.gameObject != null) {
						Destroy(flameSpriteB.gameObject);
					}
				}
				animator.Play("Destroyed");
				FPAudio.PlaySfx(sfxKO);
				state = State_Death;
				// The death arc keeps updating regardless of distance from the camera.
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
	/// <summary>
	/// Applies the white flash material while flashTime is positive and counts it down, then
	/// restores the default material once it runs out. With flashTime 2 and a deltaTime of 1, the
	/// calls leave 1, then 0, and the third call restores the default material.
	/// </summary>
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
	/// <summary>
	/// Runs every frame while waiting. It replays Spawn, keeps the flames hidden, then tests each
	/// player against the open box of spawnRange around the meteor. On a match it records start,
	/// attaches a 64 by 64 warning to itself, moves away and enters State_Falling. Players tested
	/// later in the same loop are compared with the moved position.
	/// </summary>
	void State_Default() {
		// INIT
		animator.Play("Spawn");
		flameSpriteA.childSprite.enabled = false;
		flameSpriteB.childSprite.enabled = false;
		
		FPBaseObject player = null;
		while (FPStage.ForEach(FPPlayer.classID,ref player)) {
			if (player.position.x < position.x+spawnRange.x && player.position.x > position.x-spawnRange.x &&
				player.position.y < position.y+spawnRange.y && player.position.y > position.y-spawnRange.y) {
			
				start.x = position.x;
				start.y = position.y;
				Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID,position.x,position.y);
				warning.parentObject = this;
				warning.warningBoxSize.x = 64;
				warning.warningBoxSize.y = 64;
				warning.top = true;
				warning.left = true;
				warning.right = true;
				warning.bottom = false;
				warning.duration = 50;
				warning.snapToParent = true;
				warning.parentOffset.x = 0;
				warning.parentOffset.y = 0;
				// Facing left places the meteor 600 to the right so the fall heads left toward
				// start; facing right does the reverse.
				if (direction == FPDirection.FACING_LEFT) {
					position.x = start.x + 600;
				} else {
					position.x = start.x - 600;
				}
				position.y = start.y + 600;
				// Kept active far from its placed spot until landing sets XY_RANGE again.
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				WhiteBurst burst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID,position.x,position.y);
				burst.scale.x = 1;
				burst.scale.y = 1;
				
				// The weak point becomes hittable only once the meteor has launched.
				hbWeakpoint.enabled = true;
				
				// Play SFX
				FPAudio.PlaySfx(sfxSpawn);
				
				// START FALL
				state = State_Falling;
			}
		}
		
	}
	void State_Falling() {
		// PROCESS
		
		InteractWithObjects();
		ShaderUpdate();
		
		animator.Play("Crash");
		// Both axes move 15 per unit of frame time, so from the 600-unit offset x and y reach
		// start together after 40 units.
		if (direction == FPDirection.FACING_LEFT) {
			position.x -= 15 * FPStage.deltaTime;
			// velocity.x is stored for the bounce; the fall itself moves position directly.
			velocity.x = -crashVelocity.x;
		} else {
			position.x += 15 * FPStage.deltaTime;
			velocity.x = crashVelocity.x;
		}
		position.y -= 15 * FPStage.deltaTime;
		
		// Any overshoot below start is snapped back to start before the bounce begins.
		if (position.y <= start.y) {
			
			position.x = start.x;
			position.y = start.y;
			
			velocity.y = crashVelocity.y;
			onGround = false;
			
			genericTimer = 0;
			
			// Screenshake
			FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake,20);
			
			// Crash Particles
			FPStage.CreateStageObject(Explosion.classID,position.x,position.y);
			
			// Play SFX
			FPAudio.PlaySfx(sfxCrash);
			
			// Start Crash
			state = State_Crash;
		}
		
	}
	void State_Crash() {
		// PROCESS
		
		InteractWithObjects();
		ShaderUpdate();
		
		// Do Animation Stuff
		animator.Play("Crash");
		
		// Frame Independant Project
		
		if (inWater) {
			// Underwater, both movement and gravity are halved.
			position.x += velocity.x * 0.5F * FPStage.deltaTime;
			position.y += velocity.y * 0.5F * FPStage.deltaTime;
			velocity.y -= 0.25F * FPStage.deltaTime;
		} else {
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
			velocity.y -= 0.5F * FPStage.deltaTime;
		}
		
		// 360 Functionality
		Process360Movement();
		
		// GENERATE DUST CLOUDS
		genericTimer += 1 * FPStage.deltaTime;
		// Each window fires one pair of smoke blasts beside start, then jumps the timer to the
		// window's end so that pair cannot repeat. At 3 the pair is 32 out and 32 up, at 13 it is
		// 64, at 23 it is 96, and after 30 no more appear.
		if (genericTimer >= 3 && genericTimer < 10) {
			FPStage.CreateStageObject(SmokeBlast.classID,start.x-32,start.y+32);
			FPStage.CreateStageObject(SmokeBlast.classID,start.x+32,start.y+32);
			genericTimer = 10;
		} else if (genericTimer >= 13 && genericTimer < 20) {
			FPStage.CreateStageObject(SmokeBlast.classID,start.x-64,start.y+64);
			FPStage.CreateStageObject(SmokeBlast.classID,start.x+64,start.y+64);
			genericTimer = 20;
		} else if (genericTimer >= 23 && genericTimer < 30) {
			FPStage.CreateStageObject(SmokeBlast.classID,start.x-96,start.y+96);
			FPStage.CreateStageObject(SmokeBlast.classID,start.x+96,start.y+96);
			genericTimer = 30;
		}
		
		
		// WAIT UNTIL LANDING
		if (onGround) {
			// On landing, a ground speed of 4 toward the facing side takes over and air x speed is
			// cleared.
			activationMode = FPActivationMode.XY_RANGE;
			if (direction == FPDirection.FACING_LEFT) {
				groundVel = -4;
			} else {
				groundVel = 4;
			}
			velocity.x = 0;
			state = State_Active;
		}
		
	}
	void State_Active() {
		// Hazard starts Rolling												
		
		InteractWithObjects();
		ShaderUpdate();
		
		// Animation
		animator.Play("Default");
		
		// 360 Functionality
		Process360Movement();
		
		// Rotation
		angle = groundAngle;
		
		// Set FX
		if (inWater) {
			// A submerged meteor hides its flames and disables hbAttack, so it cannot hurt
			// players.
			flameSpriteA.childSprite.enabled = false;
			flameSpriteB.childSprite.enabled = false;
			hbAttack.enabled = false;
		} else {
			flameSpriteA.childSprite.enabled = true;
			flameSpriteB.childSprite.enabled = true;
			hbAttack.enabled = true;
			
		}
		// Only flame A's x offset follows facing; flame B keeps its own offset.
		if (direction == FPDirection.FACING_LEFT) {
			flameSpriteA.xOffset = 30;
		} else {
			flameSpriteA.xOffset = -30;
		}
		flameSpriteA.yOffset = flameOffsetY;
		flameSpriteB.yOffset = flameOffsetY;
		
		// Hit Wall
		if (colliderWall != null) {
			// A wall hit reverses the previous ground speed and toggles direction with
			// FACING_RIGHT.
			groundVel = -prevGroundVel;
			direction ^= FPDirection.FACING_RIGHT;
		}
		
		// Gravity
		if (onGround) {
			// Grounded meteors lose vertical speed; airborne ones fall with gravity 0.375, halved
			// underwater.
			velocity.y = 0;
		} else {
			position.y += velocity.y * FPStage.deltaTime;
			if (inWater) {
				velocity.y -= 0.375F * 0.5F * FPStage.deltaTime;
			} else {
				velocity.y -= 0.375F * FPStage.deltaTime;
			}
		}
		
		// Player interaction
		FPBaseObject player = null;
		while (FPStage.ForEach(FPPlayer.classID,ref player)) {
			FPPlayer p = (FPPlayer)player;
			// Overlap with a player's hbTouch adds 0.5 to healthDamage on each frame that player's
			// invincibilityTime is not positive. The spark sits three quarters of the way from
			// meteor to player, plus up to 20 of jitter: meteor x 0 and player x 100 give 75.
			if (FPCollision.CheckOOBB(this,hbAttack,player,p.hbTouch) && p.invincibilityTime <= 0) {
				p.healthDamage += 0.5F;
				FPStage.CreateStageObject(HitSpark.classID,(p.position.x*3+position.x)*0.25F + Random.Range(-20F,20F), (p.position.y*3+position.y)*0.25F + Random.Range(-20F,20F));
			}
		}
		
		// Respawn
		if (respawnEnabled) {
			float cameraL = FPCamera.stageCamera.left;
			float cameraR = FPCamera.stageCamera.right;
			float cameraU = FPCamera.stageCamera.top;
			float cameraD = FPCamera.stageCamera.bottom;
			// The test area is the camera rectangle grown on each side by activationRange minus
			// 40. With camera left 0 and activationRange.x 200, an x below -160 counts as outside.
			if (position.x < cameraL - activationRange.x + 40 || position.x > cameraR + activationRange.x - 40 ||
				position.y > cameraU + activationRange.y - 40 || position.y < cameraD - activationRange.y + 40) {
					readyToReset = true;
			} else if (readyToReset) {
				// Reset Object
				
				// INIT
				readyToReset = false;
				animator.Play("Spawn");
				flameSpriteA.childSprite.enabled = false;
				flameSpriteB.childSprite.enabled = false;
				
				// The reset restores position, facing, angle and water state and returns to
				// waiting, so the next player inside spawnRange triggers a new fall.
				position.x = start.x;
				position.y = start.y;
				inWater = false;
				
				direction = startDirection;
				angle = 0;
				
				state = State_Default;
				
			}
		}
	}
	void State_Frozen() {
		// INIT
		if (!frozen && freezeTimer > 0) {
			// Create Block
			iceBlockBack = Instantiate(FPResources.childSprite[(int)FPChildSprites.ICE_BLOCK_HIT]);
			// The ice blocks are made once per freeze, guarded by frozen, and both sit 6 above the
			// meteor.
			iceBlockBack.parentObject = this;
			iceBlockBack.yOffset = 6;
			iceBlock = Instantiate(FPResources.childSprite[(int)FPChildSprites.ICE_BLOCK]);
			iceBlock.parentObject = this;
			iceBlock.yOffset = 6;
		
			frozen = true;
		}
		
		// A meteor killed while rolling has lost its flames.
		if (flameSpriteA != null) {
			flameSpriteA.childSprite.enabled = false;
			flameSpriteB.childSprite.enabled = false;
		}
		
		// Damage is still checked while frozen, so a kill switches to State_Death.
		InteractWithObjects();
		ShaderUpdate();
	}
	/// <summary>
	/// Falls with gravity 0.3, keeps its x speed and spins by deathSpinSpeed each frame, then
	/// bursts when a terrain circle of radius 24 touches ground.
	/// </summary>
	void State_Death() {
		// PROCESS
		velocity.y -= 0.3F * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		
		angle -= deathSpinSpeed;
		
		// Interact With Objects
		switch (DamageCheck()) {
			// A further kill during the arc only reflashes, replays the KO sound and clears
			// frozen; the state stays.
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
				// Fisher-Yates shuffle: each slot swaps with a random slot at or after it, since
				// integer Random.Range excludes its upper bound, so the pieces take the sprites in
				// random order.
				Sprite oldSprite = debrisSprites[d];
				int rndIndex = Random.Range(d,debrisSprites.Length);
				debrisSprites[d] = debrisSprites[rndIndex];
				debrisSprites[rndIndex] = oldSprite;
			}
			// One debris piece per sprite; the index sets its horizontal spread.
			for (int d = 0; d < debrisSprites.Length; d++) {
				// Generate Debris
				Action_Debris(d);
			}
			FPStage.CreateStageObject(Explosion.classID,position.x,position.y);
			// The explosion and the removal happen in the same frame as the ground hit.
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx(sfxExplode);
		}
		ShaderUpdate();
	}
	/// <summary>
	/// Spreads each piece by index. The fixed part -8 + (i+0.5)*16/n gives -6, -2, 2 and 6 with
	/// four sprites, plus a random ±8, so lower indices tend left. Vertical speed of 8 to 20 loses
	/// three quarters of the horizontal speed, so wider pieces rise less. Each call raises screen
	/// shake to at least 10.
	/// </summary>
	void Action_Debris(int spriteIndex) {
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake,10);
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID,position.x,position.y);
		
		debris.velocity.x = Random.Range(-8F,8F) - 8 + (spriteIndex+0.5F) * (16F/debrisSprites.Length);
		debris.velocity.y = Random.Range(8F,20F) - Mathf.Abs(debris.velocity.x) * 0.75F;
		debris.gravityStrength = -0.7F;
		debris.debrisSprite = debrisSprites[spriteIndex];
		debris.playSound = true;
	}
	
}
