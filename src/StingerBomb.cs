using UnityEngine;

/// <summary>
/// Bomb left by ProtoPincer's floor bounces and shockwaves. It works like PellerBomb: it falls, and it
/// explodes on terrain, on touching a player, or when its fuse (explodeTimer, -1 = no fuse) runs out.
/// </summary>
public class StingerBomb : FPBaseObject
{
	public static int classID = -1;
	public FPObjectState state;
	[Header("Projectile Settings")]
	public string faction;
	public FPExplodeType explodeType;
	public float gravityStrength;
	public FPHitBox hbTouch;
	[HideInInspector]
	public Animator animator;
	[Header("Sfx Settings")]
	public AudioClip[] sfxExplode;
	public float explodeTimer = -1;

	void Start()
	{
		state = new FPObjectState(State_Default);
		animator = GetComponent<Animator>();
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		velocity = Vector2.zero;
		hbTouch.enabled = false;
		state = new FPObjectState(State_Default);
	}

	void Update()
	{
		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}
	}

	void State_Default()
	{
		animator.Play("Default");
		velocity.y += gravityStrength * FPStage.deltaTime;
		position += velocity * FPStage.deltaTime;

		// The fuse counts down; the hit box opens one frame ahead of the blast, as in PellerBomb.
		if (explodeTimer > -1)
		{
			explodeTimer -= FPStage.deltaTime;
			if (explodeTimer <= FPStage.deltaTime)
			{
				hbTouch.enabled = true;
			}
			if (explodeTimer < 0)
			{
				Explode();
				return;
			}
		}
		else
		{
			hbTouch.enabled = true;
		}

		FPBaseObject target = null;
		while (FPStage.ForEach(FPPlayer.classID, ref target))
		{
			FPPlayer player = (FPPlayer)target;
			if (FPCollision.CheckOOBB(this, hbTouch, target, player.hbTouch) && player.invincibilityTime <= 0)
			{
				Explode();
				return;
			}
		}

		if (FPCollision.CheckTerrainCircle(this, 12))
		{
			Explode();
		}
	}

	void State_Explode()
	{
		animator.Play("Explode");
		hbTouch.enabled = true;
		FPBaseObject target = null;
		while (FPStage.ForEach(FPPlayer.classID, ref target))
		{
			FPPlayer player = (FPPlayer)target;
			if (FPCollision.CheckOOBB(this, hbTouch, target, player.hbTouch) && player.invincibilityTime <= 0)
			{
				player.healthDamage += 1;
				player.hurtKnockbackX = velocity.x * 0.6f;
			}
		}
		// The blast lasts until explodeTimer, counting up from what was left of the fuse, reaches 3.
		explodeTimer += FPStage.deltaTime;
		if (explodeTimer >= 3f)
		{
			FPStage.DestroyStageObject(this);
		}
	}

	void Explode()
	{
		switch (explodeType)
		{
			case FPExplodeType.EXPLOSION:
				FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
				break;
			case FPExplodeType.SMOKEBLAST:
				FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
				break;
			case FPExplodeType.WHITEBURST:
				FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
				break;
		}
		FPAudio.PlaySfx(sfxExplode[Random.Range(0, sfxExplode.Length)]);
		state = new FPObjectState(State_Explode);
	}
}
