/*
 * Drives an enemy spark that grows from zero scale over launchDelay while aiming at the
 * horizontally nearest player. It then fires a fan of ProjectileBasic shots, one per 6 time units,
 * and after the ninth shot it bursts and is removed. Update also refreshes playSounds from the
 * camera bounds padded by soundRange, and deals half-point damage to touching players.
 */
using UnityEngine;

public class DelaySpark : FPBaseObject
{
	public static int classID;

	[Header("Projectile Settings")]
	public string faction;

	public float launchDelay;

	public float launchSpeed;

	public FPHitBox hbTouch;

	public RuntimeAnimatorController childAnimator;

	private float launchAngle;

	private int launchCount;

	[HideInInspector]
	public FPBaseObject parentObject;

	[HideInInspector]
	public bool collision;

	[HideInInspector]
	public Animator animator;

	private float launchTimer;

	[Header("Sfx Settings")]
	public float soundRange;

	private bool playSounds;

	public AudioClip sfxShoot;

	public AudioClip sfxExplode;

	private void Start()
	{
		animator = GetComponent<Animator>();
		base.Start();
		classID = FPStage.RegisterObjectType(base.gameObject, GetType().Name, 32);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		collision = false;
		launchTimer = 0f;
		velocity.x = 0f;
		velocity.y = 0f;
		// The spark starts invisible at zero scale and grows during the delay.
		scale = new Vector3(0f, 0f, 1f);
		launchCount = 0;
	}

	private void Update()
	{
		if (launchTimer < launchDelay)
		{
			launchTimer += FPStage.deltaTime;
			// Scale is launchTimer/launchDelay, capped at 1; launchDelay 30 at timer 15 gives 0.5.
			// With launchDelay 0 this branch never runs and the scale stays zero.
			scale = new Vector3(Mathf.Min(launchTimer * (1f / launchDelay), 1f), Mathf.Min(launchTimer * (1f / launchDelay), 1f), 1f);
		}
		else
		{
			launchTimer += FPStage.deltaTime;
			// Fires when the timer passes a multiple of 6, once per 6 units at any frame step.
			if (Mathf.Repeat(launchTimer, 6f) < FPStage.deltaTime)
			{
				ProjectileBasic projectileBasic = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y);
				projectileBasic.animatorController = childAnimator;
				projectileBasic.animator = projectileBasic.GetComponent<Animator>();
				projectileBasic.animator.runtimeAnimatorController = projectileBasic.animatorController;
				// launchAngle is in radians; the fan starts 80 degrees off it and each shot turns by
				// 40 degrees.
				projectileBasic.velocity.x = Mathf.Cos(launchAngle + Mathf.Deg2Rad * (80f + launchCount * -40f)) * launchSpeed;
				// Example: launchCount 0 aims at +80°, 2 at 0° and 8 at −240° from launchAngle, so
				// the nine shots span 320 degrees.
				projectileBasic.velocity.y = Mathf.Sin(launchAngle + Mathf.Deg2Rad * (80f + launchCount * -40f)) * launchSpeed;
				projectileBasic.explodeType = FPExplodeType.WHITEBURST;
				projectileBasic.parentObject = this;
				projectileBasic.faction = faction;
				launchCount++;
				FPAudio.PlaySfx(sfxShoot);
			}
			else if (launchCount >= 9)
			{
				CreateExplosion();
				FPStage.DestroyStageObject(this);
				// playSounds still holds the previous frame's value, because it is refreshed
				// below.
				if (playSounds)
				{
					FPAudio.PlaySfx(sfxExplode);
				}
			}
		}
		if (position.x >= FPCamera.stageCamera.left - soundRange && position.x <= FPCamera.stageCamera.right + soundRange && position.y <= FPCamera.stageCamera.top + soundRange && position.y >= FPCamera.stageCamera.bottom - soundRange)
		{
			playSounds = true;
		}
		else
		{
			playSounds = false;
		}
		FPBaseObject target = null;
		float nearestDistance = 10000f;
		while (FPStage.ForEach(FPPlayer.classID, ref target))
		{
			FPPlayer player = (FPPlayer)target;
			// Players are compared only by horizontal distance. Aim updates only during the delay,
			// so launchAngle freezes at its last value once firing starts.
			float distance = Mathf.Abs(target.position.x - position.x);
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				if (launchTimer < launchDelay)
				{
					launchAngle = Mathf.Atan2(player.position.y - position.y, player.position.x - position.x);
					// This velocity sets the player knockback below.
					velocity.x = Mathf.Cos(launchAngle) * launchSpeed;
					velocity.y = Mathf.Sin(launchAngle) * launchSpeed;
				}
			}
			if (FPCollision.CheckOOBB(this, hbTouch, target, player.hbTouch) && player.invincibilityTime <= 0f)
			{
				// Half a point of damage is added on every overlapping frame while the player is
				// not invincible.
				player.healthDamage += 0.5f;
				player.hurtKnockbackX = velocity.x * 0.6f;
			}
		}
	}

	private void CreateExplosion()
	{
		FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
	}
}
