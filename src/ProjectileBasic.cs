using UnityEngine;

/// <summary>
/// A plain shot: it flies by its velocity (pulled by gravityStrength), hurts players outside its faction,
/// is turned back by Milla's shield, and explodes on terrain, when something it hit marks a collision, or when explodeTimer runs out
/// (-1 means no countdown). Exploding spawns the effect of explodeType.
/// </summary>
public class ProjectileBasic : FPBaseObject
{
	public static int classID = -1;

	[Header("Projectile Settings")]
	public string faction;
	public float attackPower;
	public float gravityStrength;
	public float explodeTimer = -1;
	public FPExplodeType explodeType;
	public FPHitBox hbTouch;

	[Header("Sfx Settings")]
	public AudioClip sfxExplode;
	public AudioClip sfxEnemyHit;

	[HideInInspector]
	public FPBaseObject parentObject;
	[HideInInspector]
	public bool collision;
	[HideInInspector]
	public Animator animator;
	[HideInInspector]
	public RuntimeAnimatorController animatorController;

	void Start()
	{
		animator = GetComponent<Animator>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// Spawners set the flight after creation; a reused shot starts without gravity, countdown or hit.
		useRotation = true;
		collision = false;
		explodeTimer = -1;
		gravityStrength = 0;
		velocity = new Vector2(0, 0);
	}

	void Update()
	{
		velocity.y += gravityStrength * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		// A raised MillaShield of another faction turns the shot back; taking its owner's faction, the shot
		// is turned back once per shield and no longer hurts that side.
		FPBaseObject shieldObject = null;
		while (FPStage.ForEach(MillaShield.classID, ref shieldObject))
		{
			MillaShield shield = (MillaShield)shieldObject;
			if (FPCollision.CheckOOBB(this, hbTouch, shieldObject, shield.hbBlock) && faction != shield.parentObject.faction)
			{
				FPAudio.PlaySfx(shield.sfxBlock);
				velocity.x = -velocity.x;
				velocity.y = -velocity.y;
				parentObject = shield.parentObject;
				faction = shield.parentObject.faction;
				FPStage.CreateStageObject(HitBlock.classID, (shield.position.x + position.x) / 2 + Random.Range(-10f, 10f), (shield.position.y + position.y) / 2 + Random.Range(-10f, 10f));
			}
		}

		FPBaseObject target = null;
		while (FPStage.ForEach(FPPlayer.classID, ref target))
		{
			FPPlayer player = (FPPlayer)target;
			if (player != parentObject && player.faction != faction && player.invincibilityTime <= 0 && FPCollision.CheckOOBB(this, hbTouch, target, player.hbTouch))
			{
				player.healthDamage += attackPower;
				player.hurtKnockbackX = velocity.x * 0.6f;
				collision = true;
			}
		}

		if (explodeTimer > -1)
		{
			explodeTimer -= FPStage.deltaTime;
			if (explodeTimer < 0)
			{
				collision = true;
			}
		}

		if (collision || FPCollision.CheckTerrainCircle(this, 12))
		{
			Explode();
		}
		// A shot that missed everything is gone once it has left the activation range of the view.
		else if (position.x < FPCamera.stageCamera.left - activationRange.x || position.x > FPCamera.stageCamera.right + activationRange.x
			|| position.y > FPCamera.stageCamera.top + activationRange.y || position.y < FPCamera.stageCamera.bottom - activationRange.y)
		{
			FPStage.DestroyStageObject(this);
		}
	}

	void Explode()
	{
		switch (explodeType)
		{
			case FPExplodeType.EXPLOSION:
			case FPExplodeType.EGGBOMB:
				FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
				break;
			case FPExplodeType.SMOKEBLAST:
				FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
				break;
			case FPExplodeType.WHITEBURST:
				FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
				break;
		}
		if (sfxExplode != null)
		{
			FPAudio.PlaySfx(sfxExplode);
		}
		FPStage.DestroyStageObject(this);
	}
}
