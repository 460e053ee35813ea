/*
 * A stationary cannon enemy that alternates between an idle state and a shooting burst, through a
 * state delegate that Update invokes each frame once stage objects are registered. Every state
 * calls InteractWithObjects to react to hits and ShaderUpdate to swap the flash material. The
 * default and shooting states also apply gravity and then Process360Movement. The shared
 * shootTimer and shotsFired drive the cycle: after more than 50 time units idle the cannon flips
 * direction and fires shotsToFire projectiles, then returns to idle. A kill switches to
 * State_Death, which scatters debris and crystals, spawns an explosion and removes the object.
 */
using UnityEngine;

public class TowerCannon : FPBase360Enemy
{
	/// <summary>
	/// Set in Start from FPStage.RegisterObjectType and copied into objectID; being static, the
	/// value is shared by every TowerCannon.
	/// </summary>
	public static int classID;

	/// <summary>
	/// Remaining hit-flash time, set to 2 on damage or kill and counted down by ShaderUpdate.
	/// </summary>
	private float flashTime;
	/// <summary>
	/// True while the flash material is applied, so ShaderUpdate swaps materials only on the change
	/// into or out of a flash.
	/// </summary>
	private bool flashing;
	/// <summary>
	/// Shots fired in the current burst; reset to 0 both when a burst starts and when it ends.
	/// </summary>
	private int shotsFired;

	[HideInInspector]
	public Animator animator; // Animator for this Stage object.

	// Tower Settings
	[Header("TowerCannon Settings")]
	public RuntimeAnimatorController projectileAnimator;
	/// <summary>
	/// Horizontal projectile speed; the sign is flipped when facing left, while shotVelocityY is
	/// applied unchanged.
	/// </summary>
	public float shotVelocityX = 7;
	public float shotVelocityY;
	/// <summary>
	/// Burst size; a value of 0 or less makes State_Shooting return to State_Default on its first
	/// frame.
	/// </summary>
	public int shotsToFire;
	/// <summary>
	/// Public, so a starting value set on the object shortens or lengthens the wait before the
	/// first burst.
	/// </summary>
	public float shootTimer;

	// Sfx Values
	[Header("Sfx Settings")]
	public AudioClip sfxShoot;					// Sound effect played when shot.
	public AudioClip sfxProjectileHit; 			// Sound effect played when this shot hits the player.
	public AudioClip sfxBlock;     				// Sound effect played when this object blocks the player.
	public AudioClip sfxKO;    					// Sound effect played when this object blocks and is destroyed by the player.
	public AudioClip sfxExplode; 				// Sound effect played when this object explodes offscreen.

	// Debris sprite settings.
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	/// <summary>
	/// Renderer on this object or a parent, found in Start; ShaderUpdate assigns its material.
	/// </summary>
	private Renderer render;


	

	/// <summary>
	/// Editor-only outline: each hitbox whose visible flag is set is drawn as four edges offset
	/// from the transform, red for the weakpoint and green for the block box.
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

		// Draw block hitbox;
		if (hbBlock.visible)
		{
			Gizmos.color = new Color(0.0f, 0.75f, 0.0f, 1.0f);
			pointA.x = transform.position.x + hbBlock.left;
			pointB.x = transform.position.x + hbBlock.right;
			pointA.y = transform.position.y + hbBlock.top;
			pointB.y = transform.position.y + hbBlock.top;
			Gizmos.DrawLine(pointA, pointB);

			pointA.x = transform.position.x + hbBlock.left;
			pointB.x = transform.position.x + hbBlock.right;
			pointA.y = transform.position.y + hbBlock.bottom;
			pointB.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(pointA, pointB);

			pointA.x = transform.position.x + hbBlock.left;
			pointB.x = transform.position.x + hbBlock.left;
			pointA.y = transform.position.y + hbBlock.top;
			pointB.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(pointA, pointB);

			pointA.x = transform.position.x + hbBlock.right;
			pointB.x = transform.position.x + hbBlock.right;
			pointA.y = transform.position.y + hbBlock.top;
			pointB.y = transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(pointA, pointB);
		}
	}

	/// <summary>
	/// The animator is fetched before the first Play, and a left-facing cannon starts on the "Left"
	/// clip at once.
	/// </summary>
	void Start()
	{
		// Set initial state.
		state = State_Default;

		// Set reference variables.
		animator = GetComponent<Animator>();
		if (direction == FPDirection.FACING_LEFT)
			animator.Play("Left");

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
			// Counts down in every state, before the state routine runs.
			invincibility -= FPStage.deltaTime;
		}

		// Execute state routine every frame.
		if (FPStage.objectsRegistered && state != null)
		{
			// The state routine runs only after FPStage reports objects registered.
			state();
		}
	}

	/// <summary>
	/// Reads DamageCheck once per frame and turns the result into flash, sound and state changes.
	/// </summary>
	private void InteractWithObjects()
	{
		// DAMAGED, KILLED (destroyed), BLOCKED and FROZEN are handled; any other value leaves the
		// state unchanged.
		int hitState = DamageCheck();

		switch (hitState)
		{
			// Player caused Damage.
			case DAMAGED:
				flashTime = 2.0f;
				break;

			// Player Blocked with shield.
			case BLOCKED:
				FPAudio.PlaySfx(sfxBlock);
				break;

			// Player Destroyed this object
			case KILLED:
				flashTime = 2.0f;
				FPAudio.PlaySfx(sfxKO);
				state = State_Death;
				// Set on kill before State_Death runs on a later frame.
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				break;

			case FROZEN:
				// Health is pinned to 1 and the animation stopped; State_Frozen in this class
				// never assigns another state itself, but its InteractWithObjects call can still
				// switch to State_Death on a kill.
				health = 1;
				state = State_Frozen;
				animator.speed = 0;
				break;
		}
	}

	/// <summary>
	/// While flashTime is positive the flash material is applied once and the timer drains; on the
	/// first frame after it runs out the default material is restored.
	/// </summary>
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


	void State_Default()
	{
		// Idle time accumulates until it passes 50, which starts a burst.
		shootTimer += FPStage.deltaTime;
		if (shootTimer > 50)
		{
			// Both counters restart so State_Shooting begins with its 15-unit wind-up and an empty
			// shot count.
			shootTimer = 0;
			shotsFired = 0;
			// XOR with FACING_RIGHT toggles the facing, and the turn clip is then chosen from the
			// new direction.
			direction = direction ^ FPDirection.FACING_RIGHT;
			if (direction == FPDirection.FACING_LEFT)
				animator.Play("Right_Turn");
			else
				animator.Play("Left_Turn");
			state = State_Shooting;
		}
		else
		{
			if (direction == FPDirection.FACING_LEFT)
				animator.Play("Left");
			else
				animator.Play("Right");
		}

		InteractWithObjects();
		ShaderUpdate();

		if (!onGround)
		{
			// Gravity of 0.375 per time unit while airborne; for example, after 10 units of
			// airtime velocity.y is -3.75, and landing zeroes it.
			velocity.y -= 0.375f * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}
		else
			velocity.y = 0.0f;

		// Zeroed so Process360Movement receives no ground speed from this object.
		groundVel = 0;

		Process360Movement();
	}

	void State_Shooting()
	{
		shootTimer += FPStage.deltaTime;
		if (shotsFired < shotsToFire)
		{
			// After a 15-unit wind-up, fires whenever the timer passes a multiple of 6, e.g. 18,
			// 24, 30: once per 6-unit window at any frame step.
			if (shootTimer > 15 && (Mathf.Repeat(shootTimer, 6) < FPStage.deltaTime))
			{
				// The shot spawns 16 above the cannon and is then pushed 40 toward the facing
				// side; a left-facing cannon at x 100 fires from x 60 with velocity.x of -7 by
				// default.
				var shot = (ProjectileBasic) FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y + 16);
				shot.animatorController = projectileAnimator;
				shot.animator = shot.GetComponent<Animator>();
				shot.animator.runtimeAnimatorController = shot.animatorController;
				shot.direction = direction;

				// Set coordinates
				shot.angle = 0;
				shot.velocity.y = shotVelocityY;
				shot.explodeType = FPExplodeType.WHITEBURST;
				shot.sfxExplode = sfxProjectileHit;
				// Parent and faction are copied from the cannon onto the shot.
				shot.parentObject = this;
				shot.faction = faction;
				if (direction == FPDirection.FACING_LEFT)
				{
					shot.position.x -= 40;
					shot.velocity.x = -shotVelocityX;
				}
				else
				{
					shot.position.x += 40;
					shot.velocity.x = shotVelocityX;
				}
				FPAudio.PlaySfx(sfxShoot);
				shotsFired++;
			}
		}
		else
		{
			// Burst finished: counters reset so the next burst again waits a full 50 units in
			// State_Default.
			shootTimer = 0;
			shotsFired = 0;
			state = State_Default;
		}
		InteractWithObjects();
		ShaderUpdate();

		if (!onGround)
		{
			velocity.y -= 0.375f * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}
		else
			velocity.y = 0.0f;

		groundVel = 0;

		Process360Movement();
	}

	void State_Frozen()
	{
		// Create ice blocks if freshly frozen.
		if (!frozen && freezeTimer > 0)
		{
			iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlockBack.transform.localScale = new Vector3(1.0f, 1.25f, 1);
			iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			iceBlock.transform.localScale = new Vector3(1.0f, 1.25f, 1);
			frozen = true;
		}

		InteractWithObjects();
		ShaderUpdate();
	}

	/// <summary>
	/// Everything here happens in one frame, with the object handed to DestroyStageObject
	/// afterwards.
	/// </summary>
	void State_Death()
	{
		// Shuffle Debris Sprites
		for (int i = 0; i < debrisSprites.Length; i += 1)
		{
			Sprite sprite;
			int j;
			// Fisher–Yates shuffle: the integer Random.Range excludes its upper bound, so j runs
			// from i to Length-1 and any sprite can land at each index.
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
		ShaderUpdate();
	}

	/// <summary>
	/// Angles 55, 90 and 125 degrees give three crystals at speed 5; for example, 55 degrees yields
	/// velocity (2.87, 4.10).
	/// </summary>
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

	/// <summary>
	/// With 4 sprites, the x term (index + 0.5) * 4 - 8 gives base speeds -6, -2, 2 and 6, to which
	/// random noise of ±8 is added. Vertical speed is 8–20 minus 0.75 of the horizontal speed's
	/// size, so wider-flung pieces rise less.
	/// </summary>
	private void Action_Debris(int spriteIndex)
	{
		Debris debris = (Debris) FPStage.CreateStageObject(Debris.classID, position.x, position.y);

		//Vars
		debris.velocity.x = Random.Range(-8.0f, 8.0f) - 8 + (spriteIndex + 0.5f) * (16.0f / debrisSprites.Length);
		debris.velocity.y = Random.Range(8.0f, 20.0f) - Mathf.Abs(debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[spriteIndex];
		debris.playSound = true;
	}
}
