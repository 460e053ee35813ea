/*
 * A stationary turret enemy, driven by the state delegate that Update calls each frame. In
 * State_Default it faces the nearest player by horizontal distance, and once shootTimer passes 100
 * it switches to State_Shooting. That state fires one projectile at 22.5 and returns at 45.
 * DamageCheck results can flash the sprite, freeze it into State_Frozen, or start State_Death. In
 * State_Death it falls and spins until it touches terrain, then bursts into debris, three crystals
 * and an explosion. shootTimer, hasShot and flashTime carry values across these states.
 */
using System;
using UnityEngine;

public class Turretus : FPBaseEnemy
{
	/// <summary>
	/// Starting at 40 rather than 0 makes the first shot cycle begin after 60 units instead of 100.
	/// </summary>
	private float shootTimer = 40f;
	public static int classID;
	private float flashTime;
	private bool flashing;
	public float shotVelocityX = 7f;
	public float shotVelocityY = 6f;
	/// <summary>
	/// Limits each shooting cycle to one projectile, and is cleared when a cycle starts.
	/// </summary>
	private bool hasShot;

	[HideInInspector]
	public Animator animator;

	[Header("Turretus Settings")]
	public RuntimeAnimatorController projectileAnimator;

	[Header("Sfx Settings")]
	public AudioClip sfxShoot;
	public AudioClip sfxProjectileHit;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	private Renderer render;

	private void OnDrawGizmosSelected()
	{
		Vector3 pointA = default(Vector3);
		pointA.z = 0f;
		Vector3 pointB = default(Vector3);
		pointB.z = 0f;
		// Outlines the weak-point box in the editor as four lines around the object's position.
		if (hbWeakpoint.visible)
		{
			Gizmos.color = new Color(0.75f, 0f, 0f, 1f);
			pointA.x = base.transform.position.x + hbWeakpoint.left;
			pointB.x = base.transform.position.x + hbWeakpoint.right;
			pointA.y = base.transform.position.y + hbWeakpoint.top;
			pointB.y = base.transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(pointA, pointB);
			pointA.x = base.transform.position.x + hbWeakpoint.left;
			pointB.x = base.transform.position.x + hbWeakpoint.right;
			pointA.y = base.transform.position.y + hbWeakpoint.bottom;
			pointB.y = base.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(pointA, pointB);
			pointA.x = base.transform.position.x + hbWeakpoint.left;
			pointB.x = base.transform.position.x + hbWeakpoint.left;
			pointA.y = base.transform.position.y + hbWeakpoint.top;
			pointB.y = base.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(pointA, pointB);
			pointA.x = base.transform.position.x + hbWeakpoint.right;
			pointB.x = base.transform.position.x + hbWeakpoint.right;
			pointA.y = base.transform.position.y + hbWeakpoint.top;
			pointB.y = base.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(pointA, pointB);
		}
	}

	private void Start()
	{
		state = State_Default;
		animator = GetComponent<Animator>();
		render = GetComponentInParent<Renderer>();
		base.Start();
		classID = FPStage.RegisterObjectType(base.gameObject, GetType().Name, 0);
		objectID = classID;
	}

	private void Update()
	{
		if (invincibility > 0f)
		{
			invincibility -= FPStage.deltaTime;
		}
		if (state != null)
		{
			state();
		}
		if (direction == FPDirection.FACING_LEFT)
		{
			scale.x = -1f;
		}
		else
		{
			scale.x = 1f;
		}
	}

	private void InteractWithObjects()
	{
		// Result codes used here: DAMAGED is a plain hit, KILLED is a knockout and FROZEN is a
		// freeze. Any other value changes nothing.
		int hitState = DamageCheck();
		if (hitState == DAMAGED)
		{
			flashTime = 2f;
		}
		else if (hitState == KILLED)
		{
			flashTime = 2f;
			FPAudio.PlaySfx(sfxKO);
			state = State_Death;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
			invincibility = 20f;
		}
		else if (hitState == FROZEN)
		{
			health = 1f;
			state = State_Frozen;
			animator.speed = 0f;
		}
	}

	private void ShaderUpdate()
	{
		if (this != null)
		{
			// The flash material is set once when flashTime starts, and the default is restored
			// once after it runs out. The flashing flag stops the material being reassigned every
			// frame.
			if (flashTime > 0f && GetComponentInParent<Renderer>() != null)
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

	private void State_Default()
	{
		FPBaseObject target = null;
		float closestDistance = 10000f;
		while (FPStage.ForEach(FPPlayer.classID, ref target))
		{
			float playerDistance = Mathf.Abs(target.position.x - position.x);
			// While frozen, the loop still walks every player but never changes direction.
			if (frozen)
			{
				continue;
			}
			if (playerDistance < closestDistance)
			{
				closestDistance = playerDistance;
				if (target.position.x < position.x)
				{
					direction = FPDirection.FACING_LEFT;
				}
				else
				{
					direction = FPDirection.FACING_RIGHT;
				}
			}
		}
		shootTimer += FPStage.deltaTime;
		if (shootTimer > 100f)
		{
			shootTimer = 0f;
			hasShot = false;
			animator.Play("Shooting");
			state = State_Shooting;
		}
		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Shooting()
	{
		shootTimer += FPStage.deltaTime;
		if (!hasShot && shootTimer > 22.5f)
		{
			// Spawned 16 above the turret; the 32-unit x offset toward the facing side is added
			// below.
			ProjectileBasic shot = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y + 16f);
			shot.animatorController = projectileAnimator;
			shot.animator = shot.GetComponent<Animator>();
			shot.animator.runtimeAnimatorController = shot.animatorController;
			shot.direction = direction;
			shot.angle = 0f;
			shot.velocity.y = shotVelocityY;
			shot.explodeType = FPExplodeType.EXPLOSION;
			shot.sfxExplode = sfxProjectileHit;
			shot.parentObject = this;
			shot.faction = faction;
			if (direction == FPDirection.FACING_LEFT)
			{
				shot.position.x -= 32f;
				shot.velocity.x = 0f - shotVelocityX;
			}
			else
			{
				shot.position.x += 32f;
				shot.velocity.x = shotVelocityX;
			}
			FPAudio.PlaySfx(sfxShoot);
			hasShot = true;
		}
		// The return at 45 resets shootTimer, so the next cycle begins after a full 100 units in
		// State_Default.
		if (shootTimer > 45f)
		{
			shootTimer = 0f;
			animator.Play("Default");
			state = State_Default;
		}
		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Frozen()
	{
		if (!frozen && freezeTimer > 0f)
		{
			// The ice sprites are made once, on the first frame where frozen is still false and
			// freezeTimer is positive; setting frozen stops repeats.
			iceBlockBack = UnityEngine.Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlockBack.yOffset = 6f;
			iceBlock = UnityEngine.Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			iceBlock.yOffset = 6f;
			iceBlock.GetComponent<SpriteRenderer>().sortingOrder = 3;
			frozen = true;
		}
		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Death()
	{
		// Gravity and motion are integrated here by hand: vertical speed drops by 0.3 per unit of
		// time.
		velocity.y -= 0.3f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		angle -= deathSpinSpeed;
		int hitState = DamageCheck();
		// A second knockout while falling replays the flash and sound and clears frozen, but keeps
		// this state.
		if (hitState == KILLED)
		{
			flashTime = 2f;
			FPAudio.PlaySfx(sfxKO);
			frozen = false;
		}
		else if (hitState == FROZEN)
		{
			health = 1f;
			state = State_Frozen;
			animator.speed = 0f;
		}
		if (FPCollision.CheckTerrainCircle(this, 24f))
		{
			// An in-place Fisher–Yates shuffle, so debris sprites come out in a random order each
			// death; the shuffled order stays in the array.
			for (int i = 0; i < debrisSprites.Length; i++)
			{
				Sprite sprite = debrisSprites[i];
				int randomIndex = UnityEngine.Random.Range(i, debrisSprites.Length);
				debrisSprites[i] = debrisSprites[randomIndex];
				debrisSprites[randomIndex] = sprite;
			}
			for (int j = 0; j < debrisSprites.Length; j++)
			{
				Action_Debris(j);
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
		// Angles 55, 90 and 125 degrees give three crystals at speed 5. At 55 degrees that is
		// about 2.87 right and 4.10 up.
		for (float launchAngle = 55f; launchAngle <= 125f; launchAngle += 35f)
		{
			ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y);
			crystal.state = crystal.State_Released;
			crystal.velocity.x = Mathf.Cos(launchAngle * Mathf.Deg2Rad) * 5f;
			crystal.velocity.y = Mathf.Sin(launchAngle * Mathf.Deg2Rad) * 5f;
		}
	}

	private void Action_Debris(int spriteIndex)
	{
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		// The term (spriteIndex + 0.5) * 16 / length spreads the pieces across a fan. With four
		// sprites it adds 2, 6, 10 and 14, so after the -8 the base speeds are -6, -2, 2 and 6,
		// each jittered by up to 8 either way.
		debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8f + (spriteIndex + 0.5f) * (16f / debrisSprites.Length);
		// Faster sideways pieces get less lift; for example, a horizontal speed of 6 takes 4.5 off
		// the upward roll.
		debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[spriteIndex];
		debris.playSound = true;
	}
}
