/*
 * A flying enemy that patrols in a sine wave around its start position with orbiting orb sprites.
 * Every 100 time units, if a player has been targeted, it switches to a laser attack.
 * State_Shooting is phased by shootTimer: orbs blend via snapRatio from offsets captured in start
 * toward pairs flanking aim points near the player, the lasers then lock with jittering hitboxes,
 * then drift by targetVelocity, and finally the orbs ease back before State_Default resumes.
 * start, end, targetVelocity and snapRatio carry the attack between the two states. Laser j pairs
 * with orbs j*2 and j*2+1. A kill destroys the lasers, flings the orbs free and drops the body
 * until it hits terrain.
 */
using UnityEngine;

public class Traumagotcha : FPBaseEnemy
{
	public static int classID;

	private float flashTime;
	private bool flashing;

	/// <summary>
	/// Nearest player by horizontal distance, searched each State_Default frame; while null, no
	/// attack starts and State_Shooting reverts to default.
	/// </summary>
	private FPPlayer targetPlayer;

	/// <summary>
	/// Latch so sfxLaserSet plays once on entering the 70–100 phase and sfxLaserGo once on entering
	/// the 100–115 phase.
	/// </summary>
	private bool playSound;

	[HideInInspector]
	public Animator animator; // Animator for this Stage object.

	// Settings
	[Header("Traumagotcha Settings")]
	public float patrolWidth;
	public float patrolHeight;
	/// <summary>
	/// Assigned as prefabs, then replaced in Start by instances parented to this enemy.
	/// </summary>
	public FPChildSprite[] childOrb;
	public FPChildSprite[] childLaser;
	public FPHitBox[] hbLaser;
	/// <summary>
	/// Aim offsets from the target player's position, one per laser; each offset scaled by -0.2
	/// also becomes that beam's drift velocity.
	/// </summary>
	public Vector2[] targetCoordinates;
	public Sprite orbSpriteOff;
	public Sprite orbSpriteOn;

	private Vector2 startPos;
	/// <summary>
	/// Starts at 50, so the first attack comes after about 50 units instead of 100; the value also
	/// sets the orb orbit angle.
	/// </summary>
	private float shootTimer = 50.0f;
	/// <summary>
	/// Patrol phase in degrees, kept in 0–360.
	/// </summary>
	private float patrolStep;

	/// <summary>
	/// Orb offsets captured when an attack starts, used as the blend origin.
	/// </summary>
	private Vector2[] start;
	/// <summary>
	/// Orb offsets recorded during the attack and used as the blend target while retracting.
	/// </summary>
	private Vector2[] end;
	private Vector2[] targetVelocity;
	/// <summary>
	/// Blend factor clamped to 0–1; it moves 0.05 per time unit, so a full sweep takes 20 units.
	/// </summary>
	private float snapRatio;


	// Sfx Values
	[Header("Sfx Settings")]
	public AudioClip sfxShoot;					// Sound effect played when shot.
	public AudioClip sfxLaserSet;					// Sound effect played when shot.
	public AudioClip sfxLaserGo;					// Sound effect played when shot.
	public AudioClip sfxKO;    					// Sound effect played when this object blocks and is destroyed by the player.
	public AudioClip sfxExplode; 					// Sound effect played when this object explodes offscreen.

	// Debris sprite settings.
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	private Renderer render;




	/// <summary>
	/// Besides the red weakpoint box, draws a white patrol box 2*patrolWidth by 2*patrolHeight
	/// centred on the current transform position.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Vector3 pointA = new Vector3();
		Vector3 pointB = new Vector3();
		pointA.z = 0;
		pointB.z = 0;

		// Draw weakpoint hitbox;
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);
			pointA.x = transform.position.x + hbWeakpoint.left;
			pointB.x = transform.position.x + hbWeakpoint.right;
			pointA.y = transform.position.y + hbWeakpoint.top;
			pointB.y = transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(pointA, pointB);

			pointA.x = transform.position.x + hbWeakpoint.left;
			pointB.x = transform.position.x + hbWeakpoint.right;
			pointA.y = transform.position.y + hbWeakpoint.bottom;
			pointB.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(pointA, pointB);

			pointA.x = transform.position.x + hbWeakpoint.left;
			pointB.x = transform.position.x + hbWeakpoint.left;
			pointA.y = transform.position.y + hbWeakpoint.top;
			pointB.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(pointA, pointB);

			pointA.x = transform.position.x + hbWeakpoint.right;
			pointB.x = transform.position.x + hbWeakpoint.right;
			pointA.y = transform.position.y + hbWeakpoint.top;
			pointB.y = transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(pointA, pointB);
		}

		Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		Vector3 boxCenter = new Vector3();
		boxCenter.z = 0;
		Vector3 boxSize = new Vector3();
		boxSize.z = 1.0f;
		boxSize.y = patrolHeight * 2;
		boxSize.x = patrolWidth * 2;
		boxCenter.y = transform.position.y;
		boxCenter.x = transform.position.x;

		Gizmos.DrawWireCube(boxCenter, boxSize);
	}

	void Start()
	{
		// Set initial state.
		state = State_Default;

		// Patrol bounds and the vertical sine are measured from this captured start position.
		startPos.x = transform.position.x;
		startPos.y = transform.position.y;

		for (int j = 0; j < childOrb.Length; j++)
		{
			// Each prefab reference is swapped for a fresh instance, so this enemy owns its own
			// orbs and lasers.
			childOrb[j] = Instantiate(childOrb[j]);
			childOrb[j].parentObject = this;
		}

		for (int j = 0; j < childLaser.Length; j++)
		{
			childLaser[j] = Instantiate(childLaser[j]);
			childLaser[j].parentObject = this;
			childLaser[j].childSprite = childLaser[j].GetComponent<SpriteRenderer>();
			// Laser sprites stay hidden until the attack reveals them.
			childLaser[j].childSprite.enabled = false;
		}

		// Set reference variables.
		animator = GetComponent<Animator>();
		// Get 360 reference variables
		render = GetComponentInParent<Renderer>();
		base.Start();

		// Set object type and ID
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
		objectID = classID;
	}

	// Update is called once per frame
	void Update()
	{
		// Update invincibility timer.
		if (invincibility > 0)
		{
			invincibility -= FPStage.deltaTime;
		}

		// Execute state routine every frame.
		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}

		// Applied after the state routine, so a direction change made this frame mirrors the
		// sprite in the same frame.
		if (direction == FPDirection.FACING_LEFT)
			scale.x = -1;
		else
			scale.x = 1;
	}

	/// <summary>
	/// On a kill the lasers are destroyed, the orbs are detached and flung with half the body's
	/// velocity plus up to ±2 of random speed, and the array entries are set to null.
	/// </summary>
	private void InteractWithObjects()
	{
		int hitState = DamageCheck();

		switch (hitState)
		{
			// Player caused Damage.
			case DAMAGED:
				flashTime = 2.0f;
				break;

			// Player destroyed the orbs
			case KILLED:
				flashTime = 2.0f;

				// Destroy all children
				for (int j = 0; j < childLaser.Length; j++)
				{
					if (childLaser[j] != null)
						Destroy(childLaser[j].gameObject);
				}

				for (int j = 0; j < childOrb.Length; j++)
				{
					if (childOrb[j] != null)
					{
						childOrb[j].detachFromParent = true;
						childOrb[j].parentObject = null;
						childOrb[j].velocity.x = velocity.x * 0.5f + Random.Range(-2.0f, 2.0f);
						childOrb[j].velocity.y = velocity.y * 0.5f + Random.Range(-2.0f, 2.0f);
						childOrb[j] = null;
					}
				}

				FPAudio.PlaySfx(sfxKO);
				state = State_Death;
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				// Twenty units of invincibility follow the kill before State_Death's own hit
				// checks can register.
				invincibility = 20;
				break;

			case FROZEN:
				// Hide all lasers
				for (int j = 0; j < childLaser.Length; j++)
				{
					if (childOrb[j] != null)
						childLaser[j].childSprite.enabled = false;
				}

				health = 1;
				state = State_Frozen;
				animator.speed = 0;
				break;
		}
	}

	private void ShaderUpdate()
	{
		if (this != null)
		{
			if (flashTime > 0 && GetComponentInParent<Renderer>() != null)
			{
				flashTime -= FPStage.deltaTime;
				if (!flashing)
				{
					render.material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}
			else if (flashing && GetComponentInParent<Renderer>() != null)
			{
				render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
	}


	/// <summary>
	/// Velocity is chosen from direction before the bounds check, so a turn made here takes effect
	/// on the next frame.
	/// </summary>
	void State_Default()
	{
		// Move in the facing direction
		if (direction == FPDirection.FACING_LEFT)
			velocity.x = -2.0f;
		else
			velocity.x = 2.0f;

		if (position.x < startPos.x - patrolWidth)
			direction = FPDirection.FACING_RIGHT;
		else if (position.x > startPos.x + patrolWidth)
			direction = FPDirection.FACING_LEFT;

		position.x += velocity.x * FPStage.deltaTime;
		// Height is startPos.y + sin(patrolStep) * patrolHeight; at 3 degrees per unit a full bob
		// takes 120 units, and with patrolHeight 32 at patrolStep 90 the enemy sits 32 above its
		// start.
		position.y = startPos.y + Mathf.Sin(Mathf.Deg2Rad * patrolStep) * patrolHeight;
		patrolStep += 3 * FPStage.deltaTime;

		if (patrolStep >= 360.0f)
			patrolStep -= 360.0f;

		for (int j = 0; j < childOrb.Length; j++)
		{
			// Orbit angle is -8*shootTimer + 30*(j%4) + 180*(j/4) degrees; integer j/4 puts orbs
			// 4–7 opposite orbs 0–3, and radii grow with j%4 (x 24 to 42, y 32 to 56). The centre
			// is shifted 16 away from the facing side.
			childOrb[j].xOffset = Mathf.Cos(Mathf.Deg2Rad * (shootTimer * -8 + (j % 4) * 30 + (j / 4 * 180))) * (24 + (j % 4) * 6);
			if (direction == FPDirection.FACING_LEFT)
				childOrb[j].xOffset += 16;
			else
				childOrb[j].xOffset -= 16;

			childOrb[j].yOffset = Mathf.Sin(Mathf.Deg2Rad * (shootTimer * -8 + (j % 4) * 30 + (j / 4 * 180))) * (32 + (j % 4) * 8);
		}

		shootTimer += FPStage.deltaTime;
		// targetPlayer comes from the search below, so an attack can only start on a frame after a
		// player was found.
		if (shootTimer > 100 && targetPlayer != null)
		{
			shootTimer = 0;
			animator.Play("Shooting");

			// Current orb offsets become the blend origin, and end is allocated fresh for this
			// attack.
			start = new Vector2[childOrb.Length];
			for (int j = 0; j < start.Length; j++)
			{
				start[j].x = childOrb[j].xOffset;
				start[j].y = childOrb[j].yOffset;
			}

			targetVelocity = new Vector2[targetCoordinates.Length];
			for (int j = 0; j < targetVelocity.Length; j++)
			{
				// Drift velocity per beam; for example, an offset of (100, 0) drifts at (-20, 0)
				// per time unit.
				targetVelocity[j].x = targetCoordinates[j].x * -0.2f;
				targetVelocity[j].y = targetCoordinates[j].y * -0.2f;
			}

			end = new Vector2[childOrb.Length];
			state = State_Shooting;
			// Kept ALWAYS_ACTIVE during the attack and restored to XY_RANGE when it ends.
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			FPAudio.PlaySfx(sfxShoot);
		}

		// Find closest player.
		FPBaseObject playerObject = null;
		// Only horizontal distance counts; when no player is closer than 10000, targetPlayer keeps
		// its previous value.
		var closestDistance = 10000.0f;
		while (FPStage.ForEach(FPPlayer.classID, ref playerObject))
		{
			FPPlayer p = (FPPlayer) playerObject;
			float playerDistance = Mathf.Abs(playerObject.position.x - this.position.x);
			if (playerDistance < closestDistance)
			{
				closestDistance = playerDistance;
				targetPlayer = p;
			}
		}
		
		InteractWithObjects();
		ShaderUpdate();

	}

	/// <summary>
	/// Phases by shootTimer: below 70 aim, 70–100 lock and jitter, 100–115 drift, above 140
	/// retract; between 115 and 140 no phase branch runs, so lasers and hitboxes stay as the drift
	/// left them.
	/// </summary>
	void State_Shooting()
	{
		if (targetPlayer != null)
		{
			shootTimer += FPStage.deltaTime;

			if (shootTimer < 70)
			{
				for (int j = 0; j < targetCoordinates.Length; j++)
				{

					// Aim point relative to this enemy: the player's position plus this laser's
					// offset.
					Vector2 target = new Vector2(-position.x + targetPlayer.position.x + targetCoordinates[j].x,
						-position.y + targetPlayer.position.y + targetCoordinates[j].y);

					childLaser[j].xOffset = target.x;
					childLaser[j].yOffset = target.y;
					if (snapRatio >= 1)
					{
						// Lasers appear only once snapRatio has reached 1, which happens about 20
						// units into the attack.
						childLaser[j].GetComponent<Animator>().Play("Laser");
						childLaser[j].childSprite.enabled = true;
					}


					// Orbs blend from start toward 60 either side of the aim point; for example,
					// snapRatio 0.5, start x 30 and target x 100 give 15 + 20 = 35.
					childOrb[j * 2].xOffset = start[j * 2].x * (1 - snapRatio) + (target.x - 60) * (snapRatio);
					childOrb[j * 2].yOffset = start[j * 2].y * (1 - snapRatio) + (target.y) * (snapRatio);
					childOrb[j * 2 + 1].xOffset = start[j * 2 + 1].x * (1 - snapRatio) + (target.x + 60) * (snapRatio);
					childOrb[j * 2 + 1].yOffset = start[j * 2 + 1].y * (1 - snapRatio) + (target.y) * (snapRatio);

					// Only y is recorded here, as the base for the jitter in the next phase.
					end[j * 2].y = childOrb[j * 2].yOffset;
					end[j * 2 + 1].y = childOrb[j * 2 + 1].yOffset;
				}

				playSound = false;
			}
			else if (shootTimer >= 70 && shootTimer < 100)
			{
				if (!playSound)
				{
					playSound = true;
					FPAudio.PlaySfx(sfxLaserSet);
				}
				for (int j = 0; j < targetCoordinates.Length; j++)
				{
					childLaser[j].childSprite.enabled = true;
					if (direction == FPDirection.FACING_RIGHT)
					{
						// Hitbox is 120 wide and 20 tall around the laser offset; when facing left
						// the x range is mirrored by negating xOffset.
						hbLaser[j].left = childLaser[j].xOffset - 60;
						hbLaser[j].right = childLaser[j].xOffset + 60;
					}
					else
					{
						hbLaser[j].left = -childLaser[j].xOffset - 60;
						hbLaser[j].right = -childLaser[j].xOffset + 60;
					}
					hbLaser[j].bottom = childLaser[j].yOffset - 10;
					hbLaser[j].top = childLaser[j].yOffset + 10;
					hbLaser[j].enabled = true;

					// shootTimer % 6 adds a sawtooth of up to +6 to end.y - 3, so beam and orbs
					// shake between -3 and +3 of the stored height.
					childLaser[j].yOffset = end[j * 2].y-3 + (shootTimer % 6);
					childOrb[j * 2].yOffset = end[j*2].y-3 + (shootTimer % 6);
					childOrb[j * 2 + 1].yOffset = end[j * 2 + 1].y-3 + (shootTimer % 6);

					childOrb[j * 2].childSprite.sprite = orbSpriteOn;
					childOrb[j * 2 + 1].childSprite.sprite = orbSpriteOn;

					childLaser[j].GetComponent<Animator>().Play("Laser_Fire");
				}


			}
			else if (shootTimer >= 100 && shootTimer < 115)
			{
				if (playSound)
				{
					playSound = false;
					FPAudio.PlaySfx(sfxLaserGo);
				}
				for (int j = 0; j < targetCoordinates.Length; j++)
				{
					// Beams and their orbs drift together at targetVelocity, and the hitbox is
					// rebuilt each frame to follow them.
					childLaser[j].xOffset += targetVelocity[j].x * FPStage.deltaTime;
					childLaser[j].yOffset += targetVelocity[j].y * FPStage.deltaTime;
					childOrb[j * 2].xOffset += targetVelocity[j].x * FPStage.deltaTime;
					childOrb[j * 2].yOffset += targetVelocity[j].y * FPStage.deltaTime;
					childOrb[j * 2 + 1].xOffset += targetVelocity[j].x * FPStage.deltaTime;
					childOrb[j * 2 + 1].yOffset += targetVelocity[j].y * FPStage.deltaTime;

					childLaser[j].childSprite.enabled = true;
					if (direction == FPDirection.FACING_RIGHT)
					{
						hbLaser[j].left = childLaser[j].xOffset - 60;
						hbLaser[j].right = childLaser[j].xOffset + 60;
					}
					else
					{
						hbLaser[j].left = -childLaser[j].xOffset - 60;
						hbLaser[j].right = -childLaser[j].xOffset + 60;
					}
					hbLaser[j].bottom = childLaser[j].yOffset - 10;
					hbLaser[j].top = childLaser[j].yOffset + 10;
					hbLaser[j].enabled = true;

					// Final drifted positions are stored as the targets for the retract blend.
					end[j * 2].x = childOrb[j * 2].xOffset;
					end[j * 2].y = childOrb[j * 2].yOffset;
					end[j * 2 + 1].x = childOrb[j * 2 + 1].xOffset;
					end[j * 2 + 1].y = childOrb[j * 2 + 1].yOffset;
				}

			}

			// Each overlapping laser adds 1 to healthDamage whenever the player's
			// invincibilityTime is 0 or less; the spark lands three quarters of the way toward the
			// player with ±20 of random jitter.
			for (int j = 0; j < hbLaser.Length; j++)
			{
				if (FPCollision.CheckOOBB(this, hbLaser[j], targetPlayer, targetPlayer.hbTouch)
					&& targetPlayer.invincibilityTime <= 0)
				{
					targetPlayer.healthDamage++;
					FPStage.CreateStageObject(HitSpark.classID,
						(targetPlayer.position.x * 3 + position.x) * 0.25f + Random.Range(-20.0f, 20.0f),
						(targetPlayer.position.y * 3 + position.y) * 0.25f + Random.Range(-20.0f, 20.0f));

				}
					
			}

			if (shootTimer > 140)
			{
				for (int j = 0; j < targetCoordinates.Length; j++)
				{
					childLaser[j].childSprite.enabled = false;
					hbLaser[j].enabled = false;
					// Retract: as snapRatio falls, orbs blend from end back to the start offsets
					// taken when the attack began.
					childOrb[j * 2].xOffset = start[j * 2].x * (1 - snapRatio) + end[j * 2].x * snapRatio;
					childOrb[j * 2].yOffset = start[j * 2].y * (1 - snapRatio) + end[j * 2].y * snapRatio;
					childOrb[j * 2 + 1].xOffset = start[j * 2 + 1].x * (1 - snapRatio) + end[j * 2 + 1].x * snapRatio;
					childOrb[j * 2 + 1].yOffset = start[j * 2 + 1].y * (1 - snapRatio) + end[j * 2 + 1].y * snapRatio;

					childOrb[j * 2].childSprite.sprite = orbSpriteOff;
					childOrb[j * 2 + 1].childSprite.sprite = orbSpriteOff;
				}

				snapRatio = Mathf.Max(snapRatio - 0.05f * FPStage.deltaTime, 0);

				// Once fully retracted, the timer resets so the next attack waits a full 100
				// units.
				if (snapRatio <= 0)
				{
					shootTimer = 0;
					animator.Play("Default");
					state = State_Default;
					activationMode = FPActivationMode.XY_RANGE;
				}
			}
			else
			{
				snapRatio = Mathf.Min(snapRatio + 0.05f * FPStage.deltaTime, 1);
			}


			InteractWithObjects();
			ShaderUpdate();
		}
		else // Revert to default mode
		{
			state = State_Default;
			activationMode = FPActivationMode.XY_RANGE;
		}
	}

	void State_Frozen()
	{
		// Create ice blocks if freshly frozen.
		if (!frozen && freezeTimer > 0)
		{
			// Unlike TowerCannon, the ice blocks keep their prefab scale.
			iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			frozen = true;
		}

		InteractWithObjects();
		ShaderUpdate();
	}

	/// <summary>
	/// Falls with gravity 0.3 per unit under the velocity left at the kill; the spin step
	/// deathSpinSpeed is applied per frame, not scaled by deltaTime.
	/// </summary>
	void State_Death()
	{
		velocity.y -= 0.3f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;

		// Hits are still read while falling: another kill refreshes the flash and clears frozen,
		// and a freeze sends the body back to State_Frozen.
		int hitState = DamageCheck();

		switch (hitState)
		{
			// Player continued damaging.
			case KILLED:
				flashTime = 2.0f;
				FPAudio.PlaySfx(sfxKO);
				frozen = false;
				break;

			// Player uses klonoa ball.
			case FROZEN:
				health = 1;
				state = State_Frozen;
				animator.speed = 0;
				break;
		}

		// The body bursts only when a terrain circle of radius 24 touches ground, using the same
		// shuffle, debris, crystal and explosion steps as TowerCannon.
		if (FPCollision.CheckTerrainCircle(this, 24.0f))
		{
			// Shuffle Debris Sprites
			for (int i = 0; i < debrisSprites.Length; i += 1)
			{
				Sprite sprite;
				int j;
				j = Random.Range(i, debrisSprites.Length);
				sprite = debrisSprites[i];
				debrisSprites[i] = debrisSprites[j];
				debrisSprites[j] = sprite;
			}

			for (int i = 0; i < debrisSprites.Length; i++)
			{
				Action_Debris(i);
			}

			Action_ReleaseCrystals();
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx(sfxExplode);
		}
		ShaderUpdate();
	}

	private void Action_ReleaseCrystals()
	{
		// Release crystals.
		for (float launchAngle = 55; launchAngle <= 125; launchAngle += 35)
		{
			ItemCrystal crystal = (ItemCrystal) FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
			crystal.state = crystal.State_Released;
			crystal.velocity.x = Mathf.Cos(launchAngle * Mathf.Deg2Rad) * (5);
			crystal.velocity.y = Mathf.Sin(launchAngle * Mathf.Deg2Rad) * (5);
		}
	}

	private void Action_Debris(int spriteIndex)
	{
		Debris debris = (Debris) FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// Each debris piece raises the camera target's screen shake to at least 10 without
		// lowering a stronger shake.
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);

		//Vars
		debris.velocity.x = Random.Range(-8.0f, 8.0f) - 8 + (spriteIndex + 0.5f) * (16.0f / debrisSprites.Length);
		debris.velocity.y = Random.Range(8.0f, 20.0f) - Mathf.Abs(debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[spriteIndex];
		debris.playSound = true;
	}
}
