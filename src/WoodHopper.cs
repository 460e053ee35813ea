/*
 * A hopping enemy with a tongue attack, run by the state delegate that Update calls once
 * FPStage.objectsRegistered is set. It loops through Default (waits 30), then JumpingPt1 (a
 * 15-unit wind-up before launching at 12 up and 5 toward its facing), then JumpingPt2 (airborne
 * until onGround). Then come Landing (20), Open (18) and Shooting, where the tongue grows, hurts
 * overlapping players and retracts back to Default. genericTimer is the one counter shared by
 * these states, and each step of the loop resets it. Update adds gravity while airborne and zeroes
 * all motion on the ground, while hits can flash it, freeze it or send it into State_Death.
 */
using System;
using UnityEngine;

public class WoodHopper : FPBase360Enemy
{
	public static int classID;

	[HideInInspector]
	private float genericTimer = 50f;

	[HideInInspector]
	private float flashTime;

	[HideInInspector]
	private bool flashing;

	[HideInInspector]
	private bool hasShot;

	[HideInInspector]
	public Animator animator;

	[Header("WoodHopper Settings")]
	public FPChildSprite tongueSprite;

	public Sprite[] tongueSpriteFrames = new Sprite[1];

	private float tongueScale;

	public FPHitBox hbAttack;

	[Header("Sfx Settings")]
	public AudioClip sfxJump;
	public AudioClip sfxLand;
	public AudioClip sfxShoot;
	public AudioClip sfxKO;
	public AudioClip sfxExplode;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	private void OnDrawGizmosSelected()
	{
		Vector3 pointA = default(Vector3);
		pointA.z = 0f;
		Vector3 pointB = default(Vector3);
		pointB.z = 0f;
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
		// The prefab field is replaced by a clone whose parentObject is this enemy; the states
		// below then drive that clone.
		tongueSprite = UnityEngine.Object.Instantiate(tongueSprite);
		tongueSprite.parentObject = this;
		animator = GetComponent<Animator>();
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
		if (FPStage.objectsRegistered && state != null)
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
		if (onGround)
		{
			// On the ground all motion stops, and the return skips gravity.
			velocity.x = 0f;
			groundVel = 0f;
			velocity.y = 0f;
			return;
		}
		// Airborne gravity is 0.375 per unit of time, with fall speed capped at 24.
		velocity.y += -0.375f * FPStage.deltaTime;
		if (velocity.y < -24f)
		{
			velocity.y = -24f;
		}
	}

	private void InteractWithObjects()
	{
		int hitState = DamageCheck();
		if (hitState == DAMAGED)
		{
			flashTime = 2f;
		}
		else if (hitState == KILLED)
		{
			flashTime = 2f;
			FPAudio.PlaySfx(sfxKO);
			animator.Play("Destroyed");
			// The tongue copy is destroyed here, so State_Death must never reach tongueSprite; a
			// second kill (after a freeze) finds it already gone.
			if (tongueSprite != null)
				UnityEngine.Object.Destroy(tongueSprite.gameObject);
			// Clearing onGround keeps Update from zeroing velocity, so the death fall can move.
			onGround = false;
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
			if (flashTime > 0f)
			{
				flashTime -= FPStage.deltaTime;
				if (!flashing)
				{
					GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}
			else if (flashing)
			{
				GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
	}

	/// <summary>
	/// Faces the player closest on the x axis; with no players the facing is left unchanged.
	/// </summary>
	private void LookAtPlayer()
	{
		FPBaseObject target = null;
		float closestDistance = 10000f;
		while (FPStage.ForEach(FPPlayer.classID, ref target))
		{
			float playerDistance = Mathf.Abs(target.position.x - position.x);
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
	}

	private void State_Default()
	{
		genericTimer += FPStage.deltaTime;
		tongueSprite.childSprite.enabled = false;
		if (genericTimer > 30f)
		{
			genericTimer = 0f;
			LookAtPlayer();
			animator.Play("Jumping");
			state = State_JumpingPt1;
		}
		InteractWithObjects();
		ShaderUpdate();
		Process360Movement();
	}

	private void State_JumpingPt1()
	{
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 15f)
		{
			genericTimer = 0f;
			velocity.y = 12f;
			if (direction == FPDirection.FACING_LEFT)
			{
				velocity.x = -5f;
			}
			else if (direction == FPDirection.FACING_RIGHT)
			{
				velocity.x = 5f;
			}
			onGround = false;
			state = State_JumpingPt2;
			FPAudio.PlaySfx(sfxJump);
		}
		InteractWithObjects();
		ShaderUpdate();
		Process360Movement();
	}

	private void State_JumpingPt2()
	{
		if (onGround)
		{
			genericTimer = 0f;
			animator.Play("Landing");
			state = State_Landing;
			FPAudio.PlaySfx(sfxLand);
		}
		else
		{
			// An extra fall of 0.5 per frame on top of Update's gravity, not scaled by deltaTime.
			velocity.y -= 0.5f;
			// Holds the jump animation on its last frame (normalized time 1) for the whole time in
			// the air.
			animator.Play("Jumping", -1, 1f);
		}
		InteractWithObjects();
		ShaderUpdate();
		Process360Movement();
	}

	private void State_Landing()
	{
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 20f)
		{
			genericTimer = 0f;
			hasShot = false;
			animator.Play("Open");
			LookAtPlayer();
			state = State_Open;
		}
		InteractWithObjects();
		ShaderUpdate();
		Process360Movement();
	}

	private void State_Open()
	{
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 18f)
		{
			genericTimer = 0f;
			animator.Play("Shooting");
			// The tongue starts at length 10. useScaling is off for the attack and switched back
			// on when it returns to Default.
			tongueSprite.childSprite.enabled = true;
			tongueSprite.childSprite.sprite = tongueSpriteFrames[0];
			tongueScale = 10f;
			state = State_Shooting;
			useScaling = false;
		}
		InteractWithObjects();
		ShaderUpdate();
		Process360Movement();
	}

	private void State_Shooting()
	{
		// The attack box reaches as far as the tongue. The sprite's x scale is tongueScale *
		// 0.0125, so length 160 draws at scale 2 and length 10 at 0.125. Facing left mirrors the
		// scale, offset and tilt.
		hbAttack.right = tongueScale;
		if (direction == FPDirection.FACING_LEFT)
		{
			tongueSprite.xOffset = -18f;
			tongueSprite.angle = -10f;
			tongueSprite.transform.localScale = new Vector3((0f - tongueScale) * 0.0125f, 1f, 1f);
		}
		else if (direction == FPDirection.FACING_RIGHT)
		{
			tongueSprite.xOffset = 18f;
			tongueSprite.angle = 10f;
			tongueSprite.transform.localScale = new Vector3(tongueScale * 0.0125f, 1f, 1f);
		}
		// Three phases run in turn. The tongue grows by 20 per unit from 10 to 160 (7.5 units),
		// then holds while genericTimer, reset on entry, climbs to 10. It then retracts at 20 per
		// unit until it reaches length 10.
		if (!hasShot)
		{
			tongueScale += 20f * FPStage.deltaTime;
			if (tongueScale >= 160f)
			{
				hasShot = true;
				hbAttack.enabled = true;
				FPAudio.PlaySfx(sfxShoot);
			}
		}
		else if (hasShot && genericTimer < 10f)
		{
			genericTimer += FPStage.deltaTime;
			// The frame index (int)(t * 0.5) % 3 changes every 2 units and reads entries 0 to 2,
			// so tongueSpriteFrames needs at least three sprites.
			tongueSprite.childSprite.sprite = tongueSpriteFrames[(int)(genericTimer * 0.5f) % 3];
			FPBaseObject target = null;
			if (direction == FPDirection.FACING_LEFT)
			{
				// The angle is tilted by 10 only around the overlap test and set back to 0 after
				// it.
				angle = -10f;
			}
			else if (direction == FPDirection.FACING_RIGHT)
			{
				angle = 10f;
			}
			while (FPStage.ForEach(FPPlayer.classID, ref target))
			{
				FPPlayer player = (FPPlayer)target;
				if (FPCollision.CheckOOBB(this, hbAttack, target, player.hbTouch) && player.invincibilityTime <= 0f)
				{
					// Adds 0.5 damage on each frame that a player with no invincibilityTime left
					// overlaps the box, unscaled by deltaTime.
					player.healthDamage += 0.5f;
					// The spark lands three quarters of the way from the enemy to the player,
					// jittered by up to 20 on each axis: a player at x 100 and the enemy at 0 give
					// 75.
					FPStage.CreateStageObject(HitSpark.classID, (player.position.x * 3f + position.x) * 0.25f + UnityEngine.Random.Range(-20f, 20f), (player.position.y * 3f + position.y) * 0.25f + UnityEngine.Random.Range(-20f, 20f));
				}
			}
			angle = 0f;
		}
		else
		{
			hbAttack.enabled = false;
			tongueScale -= 20f * FPStage.deltaTime;
			tongueSprite.childSprite.sprite = tongueSpriteFrames[0];
			if (tongueScale <= 10f)
			{
				hasShot = false;
				animator.Play("Default");
				tongueSprite.childSprite.enabled = false;
				genericTimer = 0f;
				state = State_Default;
				useScaling = true;
			}
		}
		// Unlike the other states, shooting does not call Process360Movement.
		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Frozen()
	{
		if (!frozen && freezeTimer > 0f)
		{
			iceBlockBack = UnityEngine.Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
			iceBlockBack.parentObject = this;
			iceBlock = UnityEngine.Object.Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
			iceBlock.parentObject = this;
			frozen = true;
		}
		// While frozen it falls an extra 0.5 per frame, moved by Process360Movement.
		velocity.y -= 0.5f;
		Process360Movement();
		InteractWithObjects();
		ShaderUpdate();
	}

	private void State_Death()
	{
		// With terrainCollision off, the end of the fall is found by the 24-radius terrain check
		// or onGround below.
		terrainCollision = false;
		Process360Movement();
		angle -= deathSpinSpeed;
		int hitState = DamageCheck();
		if (hitState == KILLED)
		{
			flashTime = 2f;
			FPAudio.PlaySfx(sfxKO);
		}
		else if (hitState == FROZEN)
		{
			health = 1f;
			state = State_Frozen;
			animator.speed = 0f;
		}
		if (FPCollision.CheckTerrainCircle(this, 24f) || onGround)
		{
			// An in-place shuffle gives a random debris order each death, and the new order stays
			// in the array.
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
			FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
			FPAudio.PlaySfx(sfxExplode);
		}
		ShaderUpdate();
	}

	private void Action_Debris(int spriteIndex)
	{
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		debris.velocity.x = UnityEngine.Random.Range(-6f, 6f);
		// Later pieces are thrown higher: index 0 gets 4 to 6 upward and index 3 gets 13 to 15.
		debris.velocity.y = UnityEngine.Random.Range(4f, 6f) + spriteIndex * 3f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[spriteIndex];
	}
}
