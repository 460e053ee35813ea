/*
 * Drives an enemy beam that first shrinks in place while charging. It then fires: it plays its
 * animation, spawns a Warning tied to itself, sets its velocity from angle and direction, and
 * stretches its sprite and hitbox before travelling. Update runs the current state, then damages
 * each overlapping player that is not invincible. explodeTimer ends its life after 200 units.
 */
using UnityEngine;

public class ChargeBeam : FPBaseObject
{
	public static int classID;

	public FPObjectState state;

	public float speed;

	public FPHitBox hbTouch;

	[Header("Sfx Settings")]
	public AudioClip sfxBeam;

	[HideInInspector]
	public Animator animator;

	private Renderer render;

	[Header("Projectile Settings")]
	public float explodeTimer = 200f;

	private float chargeTime = 1f;

	private void Start()
	{
		state = State_Default;
		animator = GetComponent<Animator>();
		render = GetComponentInParent<Renderer>();
		base.Start();
		classID = FPStage.RegisterObjectType(base.gameObject, GetType().Name, 32);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		chargeTime = 1f;
		state = State_Default;
		explodeTimer = 200f;
		// The additive material is loaded by name for the charge phase and is replaced by the
		// default material on firing.
		render.material = Resources.Load<Material>("MatAdd");
	}

	private void Update()
	{
		if (state != null)
		{
			state();
		}
		FPBaseObject target = null;
		while (FPStage.ForEach(FPPlayer.classID, ref target))
		{
			FPPlayer p = (FPPlayer)target;
			// Damage repeats on every overlapping frame as long as the player's invincibilityTime
			// stays at or below zero.
			if (FPCollision.CheckOOBB(this, hbTouch, target, p.hbTouch) && p.invincibilityTime <= 0f)
			{
				p.healthDamage++;
				p.hurtKnockbackX = velocity.x * 0.6f;
				FPStage.CreateStageObject(HitSpark.classID, (p.position.x + position.x) * 0.5f + Random.Range(-20f, 20f), (p.position.y + position.y) * 0.5f + Random.Range(-20f, 20f));
			}
		}
	}

	private void State_Default()
	{
		if (chargeTime > 0f)
		{
			// Starting at 1 and falling 0.05 per unit, charging takes 20 units while the scale
			// shrinks from 1 to 0.
			chargeTime -= 0.05f * FPStage.deltaTime;
			scale.x = chargeTime;
			scale.y = chargeTime;
			return;
		}
		animator.Play("Charge Beam");
		state = State_Fire;
		scale.y = 1f;
		// chargeTime is reset to 0 and reused as the growth factor in State_Fire.
		chargeTime = 0f;
		render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
		Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
		warning.parentObject = this;
		warning.warningBoxSize.x = 64f;
		warning.warningBoxSize.y = 64f;
		warning.top = false;
		warning.left = false;
		warning.right = false;
		warning.bottom = false;
		warning.duration = 200f;
		warning.snapToParent = true;
		warning.parentOffset.x = 0f;
		warning.parentOffset.y = 0f;
		// Facing left adds 180 degrees to the angle. The Warning gets left set when facing right
		// and right set when facing left.
		if (direction == FPDirection.FACING_RIGHT)
		{
			velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * speed;
			velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * speed;
			warning.left = true;
		}
		else
		{
			velocity.x = Mathf.Cos(Mathf.Deg2Rad * (angle + 180f)) * speed;
			velocity.y = Mathf.Sin(Mathf.Deg2Rad * (angle + 180f)) * speed;
			warning.right = true;
		}
		FPAudio.PlaySfx(sfxBeam);
	}

	private void State_Fire()
	{
		if (chargeTime < 1f)
		{
			// Growth is speed×0.01 per frame, capped at 1, without deltaTime. With speed 20 that
			// is 0.2 per frame, so 5 frames grow the hitbox's right edge to 100 before the beam
			// starts moving.
			chargeTime = Mathf.Min(chargeTime + Mathf.Sqrt(Mathf.Pow(velocity.x, 2f) + Mathf.Pow(velocity.y, 2f)) * 0.01f, 1f);
			scale.x = chargeTime;
			hbTouch.right = chargeTime * 100f;
			if (direction == FPDirection.FACING_LEFT)
			{
				scale.x *= -1f;
			}
		}
		else
		{
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}
		// The timer counts down from 200 and the beam is destroyed once it drops below zero.
		if (explodeTimer > -1f)
		{
			explodeTimer -= FPStage.deltaTime;
			if (explodeTimer < 0f)
			{
				FPStage.DestroyStageObject(this);
			}
		}
	}
}
