/*
 * Drives a walking cannon boss as a state machine: Update runs whichever State_ method is stored
 * in state each frame, and each state moves on by assigning another. Before activation the boss
 * ambushes the player from a list of activation points by landing, shooting, walking and jumping
 * ahead to the next point. Once the points run out it activates, shows the boss HUD and cycles
 * through forward shots, backward lasers, egg bombs and, below a health threshold, a jump across
 * its walk range. The states share genericTimer, genericFlag and nextAction, so each state resets
 * or seeds them before handing over. InteractWithObjects handles flinching and the switch to
 * State_Death, and ShaderUpdate drives the hit flash.
 */
using UnityEngine;

public class TriggerJoy : FPBase360Enemy
{

	/// <summary>
	/// Type ID returned by FPStage.RegisterObjectType in Start, also copied into objectID.
	/// </summary>
	public static int classID;

	public float walkSpeed = 1f;

	[Header("Boss Settings")]
	public FPHitBox walkRange;

	private float leftBoundary;

	private float rightBoundary;

	/// <summary>
	/// Either +1 or -1; multiplies the ground speed in Movement and is flipped on wall contact or
	/// at the walk boundaries.
	/// </summary>
	private float walkDirection = 1f;

	/// <summary>
	/// In State_Walking, action 3 makes the jump only when health is below this value; otherwise it
	/// falls back to a forward shot.
	/// </summary>
	public float desperationAttackHealth;

	public float shotGravity = -2f;

	/// <summary>
	/// Copied to each laser's explodeTimer in State_BackShoot.
	/// </summary>
	public float shotDecay = -1f;

	[Header("Activation Points")]
	public Vector2[] activationPoint;

	public int currentActivationPoint;

	[Header("Child Settings")]
	public GameObject childTorso;

	public GameObject childCannon;

	public BossWeakpoint childCannonBase;

	public GameObject deathExplosion;

	[Header("Projectile Settings")]
	public RuntimeAnimatorController eggBombAnimator;

	public RuntimeAnimatorController laserAnimator;

	public RuntimeAnimatorController bulletAnimator;

	public RuntimeAnimatorController bulletCaseAnimator;

	public RuntimeAnimatorController jetFlameAnimator;

	[Header("Theme Song")]
	public AudioClip bgmBoss;

	[Header("Sfx Settings")]
	public AudioClip sfxStep;

	public AudioClip sfxProjectileHit;

	public AudioClip sfxShoot;

	public AudioClip sfxLaserHit;

	public AudioClip sfxBomb;

	public AudioClip sfxSquawk;

	public AudioClip sfxBlock;

	public AudioClip sfxBossFlash;

	public AudioClip sfxKO;

	public AudioClip sfxBigExplode;

	public AudioClip sfxBossExplode;

	public AudioClip[] sfxExplode = new AudioClip[3];

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	private bool bossActivated;

	private float startHealth;

	private Animator animator;

	/// <summary>
	/// Frame counter shared by every state; each state reads its own thresholds from it, so a state
	/// that hands over sets the value the next state starts from.
	/// </summary>
	private float genericTimer;

	private bool wallCollision;

	private float targetX;

	private FPPlayer targetPlayer;

	private float flashTime;

	private bool flashing;

	/// <summary>
	/// Step in the attack cycle: 0 forward shot, 1 taunt with lasers, 2 egg bomb, 3 jump or shot, 4
	/// an extra forward shot. The shooting states add one when they finish.
	/// </summary>
	private int nextAction;

	/// <summary>
	/// One-shot guard reused by several states so a spawn or effect fires once per phase; states
	/// clear it before handing over.
	/// </summary>
	private bool genericFlag;

	/// <summary>
	/// Health level of the next flinch, kept 50 below the last one.
	/// </summary>
	private float healthToFlinch;

	/// <summary>
	/// Set on activation so the first landing halves game speed and stops the music, then restores
	/// both once.
	/// </summary>
	private bool slowdownOnLanding;

	/// <summary>
	/// Countdown between torso explosions during death.
	/// </summary>
	private float explodeTimer;

	/// <summary>
	/// Draws the walkRange rectangle in the editor, offset from the transform, only while
	/// walkRange.visible is set.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		Vector3 from = default(Vector3);
		from.z = 0f;
		Vector3 to = default(Vector3);
		to.z = 0f;
		if (walkRange.visible)
		{
			Gizmos.color = new Color(1f, 1f, 1f, 1f);
			from.x = base.transform.position.x + walkRange.left;
			to.x = base.transform.position.x + walkRange.right;
			from.y = base.transform.position.y + walkRange.top;
			to.y = base.transform.position.y + walkRange.top;
			Gizmos.DrawLine(from, to);
			from.x = base.transform.position.x + walkRange.left;
			to.x = base.transform.position.x + walkRange.right;
			from.y = base.transform.position.y + walkRange.bottom;
			to.y = base.transform.position.y + walkRange.bottom;
			Gizmos.DrawLine(from, to);
			from.x = base.transform.position.x + walkRange.left;
			to.x = base.transform.position.x + walkRange.left;
			from.y = base.transform.position.y + walkRange.top;
			to.y = base.transform.position.y + walkRange.bottom;
			Gizmos.DrawLine(from, to);
			from.x = base.transform.position.x + walkRange.right;
			to.x = base.transform.position.x + walkRange.right;
			from.y = base.transform.position.y + walkRange.top;
			to.y = base.transform.position.y + walkRange.bottom;
			Gizmos.DrawLine(from, to);
		}
	}

	/// <summary>
	/// Records the start health so activation can restore it, puts the first flinch 50 below it,
	/// and starts idle in State_Default before registering the type.
	/// </summary>
	private void Start()
	{
		startHealth = health;
		healthToFlinch = health - 50f;
		state = State_Default;
		animator = GetComponent<Animator>();
		base.Start();
		classID = FPStage.RegisterObjectType(base.gameObject, GetType().Name, 0);
		objectID = classID;
	}

	/// <summary>
	/// Counts down invincibility, runs the current state only once stage objects are registered,
	/// mirrors the sprite by facing, then retargets the nearest player.
	/// </summary>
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
		// Flipping localScale.x mirrors the child torso and cannon along with the body.
		if (direction == FPDirection.FACING_LEFT)
		{
			base.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		else
		{
			base.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		// Only horizontal distance counts; with no players found, the previous targetPlayer stays.
		FPBaseObject player = null;
		float nearestDistance = 100000f;
		while (FPStage.ForEach(FPPlayer.classID, ref player))
		{
			float distance = Mathf.Abs(player.position.x - position.x);
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				targetPlayer = (FPPlayer)player;
			}
		}
	}

	/// <summary>
	/// Called from the states each frame. Example: start health 300 gives flinches at 250, 200 and
	/// so on; each sets the cannon base's invincibility to 60, and while that stays above 5 the
	/// check below sets flashTime for one unit in every four, so the boss blinks.
	/// </summary>
	private void InteractWithObjects()
	{
		// Lowers the threshold one step per call, so a hit that skips several thresholds flinches
		// again on each following frame until it catches up.
		if (bossActivated && health <= healthToFlinch)
		{
			healthToFlinch -= 50f;
			childCannonBase.invincibility = 60f;
			FPAudio.PlaySfx(sfxBossFlash);
		}
		if (childCannonBase.invincibility > 5f && Mathf.Repeat(childCannonBase.invincibility, 4f) < 1f)
		{
			flashTime = 2f;
		}
		// Health at or below zero is ignored before activation, and activation resets health to
		// startHealth.
		if (bossActivated && state != State_Death && health <= 0f)
		{
			FPAudio.PlaySfx(sfxKO);
			// State_Death counts on from 35, so its KO phase below 70 lasts 35 ticks.
			genericTimer = 35f;
			if (bgmBoss != null)
			{
				FPAudio.StopMusic();
			}
			// Slow motion for the KO; State_Death sets game speed back to 1 when the debris
			// bursts.
			FPStage.SetGameSpeed(0.25f);
			state = State_Death;
		}
	}

	/// <summary>
	/// Swaps the torso and cannon base renderers to the flash material while flashTime is positive
	/// and back to the default when it runs out; flashing makes each swap happen once per
	/// transition. The null test uses Unity's comparison, so a destroyed component is skipped.
	/// </summary>
	private void ShaderUpdate()
	{
		if (!(this == null))
		{
			if (flashTime > 0f)
			{
				flashTime -= FPStage.deltaTime;
				if (!flashing)
				{
					// GetComponentInParent also searches the object itself, so this finds the
					// renderer on the child or its nearest ancestor that has one.
					childCannonBase.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					childTorso.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}
			else if (flashing)
			{
				childCannonBase.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				childTorso.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
				flashing = false;
			}
		}
	}

	/// <summary>
	/// Before activation, idles until a player is to the right and within 600 units, then drops in.
	/// After activation it is the short pause between attack cycles.
	/// </summary>
	private void State_Default()
	{
		if (!bossActivated)
		{
			if (targetPlayer != null && targetPlayer.position.x > position.x && targetPlayer.position.x < position.x + 600f)
			{
				leftBoundary = base.transform.position.x + walkRange.left;
				rightBoundary = base.transform.position.x + walkRange.right;
				// Points used up, so this approach starts the fight: HUD in, full health, landing
				// slowdown armed.
				if (currentActivationPoint >= activationPoint.Length)
				{
					bossActivated = true;
					slowdownOnLanding = true;
					FPBossHud bossHud = GetComponent<FPBossHud>();
					if (bossHud != null)
					{
						bossHud.MoveIn();
					}
					health = startHealth;
				}
				state = State_Falling;
			}
			else if (targetPlayer != null && currentActivationPoint < activationPoint.Length && targetPlayer.position.x > position.x + 600f)
			{
				position.x = activationPoint[currentActivationPoint].x;
				position.y = activationPoint[currentActivationPoint].y;
				currentActivationPoint++;
			}
		}
		else
		{
			// Landing sets genericTimer to 28, so this pause lasts about 2 ticks before walking.
			animator.Play("Default");
			genericTimer += FPStage.deltaTime;
			if (genericTimer > 30f)
			{
				// Lower health shortens the walk: at health 40 the walk starts at 50 and reaches
				// the 180 decision in 130 ticks; at 90 or more it starts at 0.
				genericTimer = 90f - Mathf.Min(health, 90f);
				state = State_Walking;
			}
			InteractWithObjects();
			ShaderUpdate();
		}
	}

	/// <summary>
	/// Walks within the range, then past 180 ticks picks the next attack from nextAction, the
	/// player's side and distance, and how near the boss is to the walk boundaries.
	/// </summary>
	private void State_Walking()
	{
		animator.Play("Walking");
		Process360Movement();
		// Edge-triggered: the direction reverses once per wall contact, not on every frame the
		// wall is touched.
		if (colliderWall != null && !wallCollision)
		{
			wallCollision = true;
			walkDirection = 0f - walkDirection;
		}
		else if (colliderWall == null && wallCollision)
		{
			wallCollision = false;
		}
		// Walking against the facing plays the walk animation backwards at the same rate.
		if ((direction == FPDirection.FACING_RIGHT && walkDirection == -1f) || (direction == FPDirection.FACING_LEFT && walkDirection == 1f))
		{
			animator.SetFloat("AnimationSpeed", -1f * walkSpeed);
		}
		else
		{
			animator.SetFloat("AnimationSpeed", 1f * walkSpeed);
		}
		// Gravity is applied by hand while airborne, 0.5 per tick.
		if (onGround)
		{
			velocity.y = 0f;
		}
		else
		{
			position.y += velocity.y * FPStage.deltaTime;
			velocity.y -= 0.5f * FPStage.deltaTime;
		}
		genericTimer += FPStage.deltaTime;
		// The first switch adjusts nextAction; the second dispatches on the result.
		if (genericTimer > 180f)
		{
			genericTimer = 0f;
			switch (nextAction)
			{
			// From 0, a player more than 400 units behind turns it into the egg bomb; being within
			// 200 of the boundary ahead turns it into the taunt and lasers, and this second test
			// wins when both hold.
			case 0:
				if (targetPlayer != null && ((direction == FPDirection.FACING_RIGHT && targetPlayer.position.x < position.x - 400f) || (direction == FPDirection.FACING_LEFT && targetPlayer.position.x > position.x + 400f)))
				{
					nextAction = 2;
				}
				if ((direction == FPDirection.FACING_RIGHT && position.x > rightBoundary - 200f) || (direction == FPDirection.FACING_LEFT && position.x < leftBoundary + 200f))
				{
					nextAction = 1;
				}
				break;
			case 1:
			case 2:
				// A player more than 300 units ahead swaps the backward attack for a forward shot.
				if (targetPlayer != null && ((direction == FPDirection.FACING_RIGHT && targetPlayer.position.x > position.x + 300f) || (direction == FPDirection.FACING_LEFT && targetPlayer.position.x < position.x - 300f)))
				{
					nextAction = 4;
				}
				// A planned action 2 turns into the forward shot near the boundary behind the boss.
				if (nextAction == 2 && ((direction == FPDirection.FACING_LEFT && position.x > rightBoundary - 200f) || (direction == FPDirection.FACING_RIGHT && position.x < leftBoundary + 200f)))
				{
					nextAction = 4;
				}
				break;
			}
			switch (nextAction)
			{
			case 0:
				CreateWarning();
				state = State_Shoot;
				break;
			case 1:
				state = State_BackShoot;
				break;
			case 2:
				state = State_BackShoot;
				break;
			// Resets nextAction to 0: a fallback shot ends by adding one, so the cycle resumes at
			// 1, while the jump lands in State_Default and resumes at 0.
			case 3:
				if (health < desperationAttackHealth)
				{
					// The jump target is the boundary in front of the boss.
					if (direction == FPDirection.FACING_RIGHT)
					{
						targetX = rightBoundary;
					}
					else
					{
						targetX = leftBoundary;
					}
					state = State_Jumping;
				}
				else
				{
					state = State_Shoot;
				}
				nextAction = 0;
				break;
			// Sets 2 so the shot's finishing increment carries the cycle on to 3.
			case 4:
				CreateWarning();
				state = State_Shoot;
				nextAction = 2;
				break;
			}
		}
		else if (genericTimer > 150f)
		{
			walkSpeed = 1f;
		}
		else if (genericTimer > 80f)
		{
			walkSpeed = 2f;
		}
		else
		{
			walkSpeed = 1.5f;
		}
		InteractWithObjects();
		ShaderUpdate();
	}

	/// <summary>
	/// Pre-activation walk after a shot: walks at speed 2 until the timer passes 120, then jumps on
	/// to the next activation point.
	/// </summary>
	private void State_Ambush()
	{
		animator.Play("Walking");
		Process360Movement();
		if (colliderWall != null && !wallCollision)
		{
			wallCollision = true;
			walkDirection = 0f - walkDirection;
		}
		else if (colliderWall == null && wallCollision)
		{
			wallCollision = false;
		}
		if ((direction == FPDirection.FACING_RIGHT && walkDirection == -1f) || (direction == FPDirection.FACING_LEFT && walkDirection == 1f))
		{
			animator.SetFloat("AnimationSpeed", -1f * walkSpeed);
		}
		else
		{
			animator.SetFloat("AnimationSpeed", 1f * walkSpeed);
		}
		if (onGround)
		{
			velocity.y = 0f;
		}
		else
		{
			position.y += velocity.y * FPStage.deltaTime;
			velocity.y -= 0.5f * FPStage.deltaTime;
		}
		genericTimer += FPStage.deltaTime;
		// The timer starts where State_Shoot left it, so a low-health boss jumps sooner.
		if (genericTimer > 120f)
		{
			genericTimer = 0f;
			state = State_Jumping;
		}
		else
		{
			walkSpeed = 2f;
		}
		InteractWithObjects();
		ShaderUpdate();
	}

	/// <summary>
	/// Plays the shooting animation and fires between ticks 10 and 90 once it is 60% through; from
	/// tick 60 it plays backwards and, back at the start, returns to State_Walking, or State_Ambush
	/// before activation.
	/// </summary>
	private void State_Shoot()
	{
		animator.Play("Shooting");
		genericTimer += FPStage.deltaTime;
		InteractWithObjects();
		ShaderUpdate();
		// Repeat(timer, 6) >= 5 limits firing to the last unit of each 6-tick cycle; at one tick
		// per frame, timer 11 fires and 12 does not, so about one bullet per 6 ticks.
		if (genericTimer > 10f && genericTimer < 90f && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.6f && Mathf.Repeat(genericTimer, 6f) >= 5f)
		{
			Vector2 force;
			if (direction == FPDirection.FACING_RIGHT)
			{
				force.x = 160f;
			}
			else
			{
				force.x = -160f;
			}
			force.y = 0f;
			// The bullet leaves the cannon tip at speed 20 along the cannon's z rotation.
			ProjectileBasic projectileBasic = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, childCannon.transform.position.x, childCannon.transform.position.y);
			projectileBasic.animatorController = bulletAnimator;
			projectileBasic.animator = projectileBasic.GetComponent<Animator>();
			projectileBasic.animator.runtimeAnimatorController = projectileBasic.animatorController;
			projectileBasic.direction = direction;
			if (direction == FPDirection.FACING_RIGHT)
			{
				projectileBasic.velocity.x = Mathf.Cos(Mathf.Deg2Rad * childCannon.transform.rotation.eulerAngles.z) * 20f;
				projectileBasic.velocity.y = Mathf.Sin(Mathf.Deg2Rad * childCannon.transform.rotation.eulerAngles.z) * 20f;
				projectileBasic.angle = childCannon.transform.rotation.eulerAngles.z;
			}
			else
			{
				projectileBasic.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (childCannon.transform.rotation.eulerAngles.z + 180f)) * 20f;
				projectileBasic.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (childCannon.transform.rotation.eulerAngles.z + 180f)) * -20f;
				projectileBasic.angle = 0f - childCannon.transform.rotation.eulerAngles.z;
			}
			projectileBasic.explodeType = FPExplodeType.EXPLOSION;
			projectileBasic.sfxExplode = sfxLaserHit;
			projectileBasic.parentObject = this;
			projectileBasic.faction = faction;
			// Each shot raises screen shake to at least 5.
			FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5f);
			FPAudio.PlaySfx(sfxShoot);
			// A spent case leaves the cannon base with a random speed of 6 to 8, an extra 4 upward
			// and a random gravity of -1 to -0.5.
			projectileBasic = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, childCannonBase.transform.position.x, childCannonBase.transform.position.y);
			projectileBasic.animatorController = bulletCaseAnimator;
			projectileBasic.animator = projectileBasic.GetComponent<Animator>();
			projectileBasic.animator.runtimeAnimatorController = projectileBasic.animatorController;
			projectileBasic.direction = direction;
			if (direction == FPDirection.FACING_RIGHT)
			{
				// The cases leave 90 degrees off the barrel, as in the left-facing branch.
				projectileBasic.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (childCannon.transform.rotation.eulerAngles.z + 90f)) * Random.Range(6f, 8f);
				projectileBasic.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (childCannon.transform.rotation.eulerAngles.z + 90f)) * Random.Range(6f, 8f) + 4f;
				projectileBasic.angle = childCannon.transform.rotation.eulerAngles.z;
			}
			else
			{
				projectileBasic.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (childCannon.transform.rotation.eulerAngles.z - 90f)) * Random.Range(-8f, -6f);
				projectileBasic.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (childCannon.transform.rotation.eulerAngles.z - 90f)) * Random.Range(-8f, -6f) + 4f;
				projectileBasic.angle = 0f - childCannon.transform.rotation.eulerAngles.z;
			}
			projectileBasic.gravityStrength = Random.Range(-1f, -0.5f);
			projectileBasic.explodeType = FPExplodeType.SMOKEBLAST;
			projectileBasic.sfxExplode = sfxLaserHit;
			projectileBasic.parentObject = this;
			projectileBasic.faction = faction;
		}
		if (genericTimer > 60f)
		{
			animator.SetFloat("AnimationSpeed", -1f);
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 0f)
			{
				// Seeds the next walk the same way as State_Default, so lower health shortens it.
				genericTimer = 90f - Mathf.Min(health, 90f);
				genericFlag = false;
				nextAction++;
				if (bossActivated)
				{
					state = State_Walking;
				}
				else
				{
					state = State_Ambush;
				}
			}
		}
		else
		{
			animator.SetFloat("AnimationSpeed", 1f);
		}
	}

	/// <summary>
	/// Backward attack: nextAction 2 throws one egg bomb, any other value (reached here with 1)
	/// plays the taunt and fires seven lasers. Either fires once, guarded by genericFlag, when the
	/// animation finishes between ticks 10 and 40; after 40 the animation reverses back to walking.
	/// </summary>
	private void State_BackShoot()
	{
		if (nextAction == 1)
		{
			animator.Play("Taunt");
		}
		else
		{
			animator.Play("ShootingBack");
		}
		genericTimer += FPStage.deltaTime;
		InteractWithObjects();
		ShaderUpdate();
		if (genericTimer > 10f && genericTimer < 40f && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			// Offsets point behind the boss: negative x when facing right.
			Vector2 eggOffset;
			Vector2 laserOffset;
			if (direction == FPDirection.FACING_RIGHT)
			{
				eggOffset.x = -48f;
				laserOffset.x = -64f;
			}
			else
			{
				eggOffset.x = 48f;
				laserOffset.x = 64f;
			}
			eggOffset.y = 32f;
			laserOffset.y = -136f;
			if (!genericFlag)
			{
				genericFlag = true;
				if (nextAction == 2)
				{
					ProjectileBasic projectileBasic = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + eggOffset.x, position.y + eggOffset.y);
					if (direction == FPDirection.FACING_RIGHT)
					{
						projectileBasic.velocity.x = -10f;
					}
					else
					{
						projectileBasic.velocity.x = 10f;
					}
					projectileBasic.velocity.y = 10f;
					projectileBasic.animatorController = eggBombAnimator;
					projectileBasic.animator = projectileBasic.GetComponent<Animator>();
					projectileBasic.animator.runtimeAnimatorController = projectileBasic.animatorController;
					projectileBasic.direction = direction;
					projectileBasic.angle = 0f;
					projectileBasic.explodeType = FPExplodeType.EGGBOMB;
					projectileBasic.sfxExplode = sfxProjectileHit;
					projectileBasic.parentObject = this;
					projectileBasic.faction = faction;
					FPStage.CreateStageObject(SmokeBlast.classID, position.x + eggOffset.x, position.y + eggOffset.y);
					FPAudio.PlaySfx(sfxBomb);
				}
				else
				{
					// Fan angles step by 8 degrees from 30 to 78; for i = 0, x speed is cos 30 ×
					// 10 ≈ 8.7 and y is sin 30 × 20 = 10, with x mirrored to point behind the boss
					// when it faces right.
					for (int i = 0; i < 7; i++)
					{
						ProjectileBasic laser = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + laserOffset.x, position.y + laserOffset.y);
						laser.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (i * 8f + 30f)) * 10f;
						laser.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (i * 8f + 30f)) * 20f;
						if (direction == FPDirection.FACING_RIGHT)
						{
							laser.velocity.x = 0f - laser.velocity.x;
							laser.direction = FPDirection.FACING_LEFT;
							laser.angle = Mathf.Cos(Mathf.Deg2Rad * (i * 8f + 210f)) * Mathf.Rad2Deg;
						}
						else
						{
							laser.direction = FPDirection.FACING_RIGHT;
							laser.angle = Mathf.Cos(Mathf.Deg2Rad * (i * 8f + 30f)) * Mathf.Rad2Deg;
						}
						laser.animatorController = laserAnimator;
						laser.animator = laser.GetComponent<Animator>();
						laser.animator.runtimeAnimatorController = laser.animatorController;
						laser.explodeTimer = shotDecay;
						laser.explodeType = FPExplodeType.EXPLOSION;
						laser.sfxExplode = sfxProjectileHit;
						laser.parentObject = this;
						laser.faction = faction;
						Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x + laserOffset.x, position.y + laserOffset.y);
						warning.parentObject = laser;
						warning.warningBoxSize.x = 64f;
						warning.warningBoxSize.y = 64f;
						warning.top = true;
						warning.left = true;
						warning.right = true;
						warning.bottom = true;
						// Each laser gets its own warning that follows it, lasting 50 ticks for
						// the first up to 110 for the seventh.
						warning.duration = 50f + i * 10f;
						warning.snapToParent = true;
						warning.parentOffset.x = 0f;
						warning.parentOffset.y = 0f;
					}
					FPAudio.PlaySfx(sfxSquawk);
				}
			}
		}
		else if (genericTimer > 40f)
		{
			animator.SetFloat("AnimationSpeed", -1f);
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 0f)
			{
				genericTimer = 90f - Mathf.Min(health, 90f);
				genericFlag = false;
				// Advances the cycle: after the taunt comes the egg bomb, after the egg bomb
				// action 3.
				nextAction++;
				state = State_Walking;
			}
		}
		else
		{
			animator.SetFloat("AnimationSpeed", 1f);
		}
	}

	/// <summary>
	/// After 10 ticks and the take-off animation finishing, moves by hand every frame at 24 across
	/// and 22 up with a smoke puff, then at tick 90 snaps to the target and hands over.
	/// </summary>
	private void State_Jumping()
	{
		animator.Play("Jumping");
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 10f && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			onGround = false;
			if (direction == FPDirection.FACING_RIGHT)
			{
				velocity.x = 24f;
			}
			else
			{
				velocity.x = -24f;
			}
			velocity.y = 22f;
			groundVel = 0f;
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
			FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
		}
		else
		{
			// Damage checks only run before take-off.
			InteractWithObjects();
		}
		if (genericTimer > 90f)
		{
			genericTimer = 0f;
			// targetX is the boundary chosen in State_Walking; before activation the next
			// activation point overrides it.
			position.x = targetX;
			if (!bossActivated)
			{
				position.x = activationPoint[currentActivationPoint].x;
				position.y = activationPoint[currentActivationPoint].y;
				currentActivationPoint++;
				bossActivated = false;
				state = State_Default;
			}
			else
			{
				// A boss at zero health lands with 1, so the next drop to zero starts State_Death.
				if (health <= 0f)
				{
					health = 1f;
				}
				// XOR with FACING_RIGHT toggles that flag in direction before the fall.
				direction ^= FPDirection.FACING_RIGHT;
				state = State_Falling;
			}
		}
		ShaderUpdate();
	}

	/// <summary>
	/// Drops at 20 per tick until onGround, then plays the landing with one burst of smoke and
	/// shake; when the landing animation ends it hands over to State_Default after activation,
	/// otherwise straight into State_Shoot.
	/// </summary>
	private void State_Falling()
	{
		if (!onGround)
		{
			animator.Play("Falling");
			velocity.x = 0f;
			velocity.y = -20f;
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
			genericFlag = false;
		}
		else
		{
			animator.Play("Landing");
			genericTimer += FPStage.deltaTime;
			velocity.x = 0f;
			velocity.y = 0f;
			groundVel = 0f;
			if (!genericFlag)
			{
				genericFlag = true;
				// Three smoke blasts 168 below position, 32 apart.
				FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y - 168f);
				FPStage.CreateStageObject(SmokeBlast.classID, position.x - 32f, position.y - 168f);
				FPStage.CreateStageObject(SmokeBlast.classID, position.x + 32f, position.y - 168f);
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 30f);
				if (slowdownOnLanding)
				{
					if (bgmBoss != null)
					{
						FPAudio.StopMusic();
					}
					FPStage.SetGameSpeed(0.5f);
				}
			}
			if (genericTimer > 5f && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
			{
				if (slowdownOnLanding)
				{
					if (bgmBoss != null)
					{
						FPAudio.PlayMusic(bgmBoss);
					}
					FPStage.SetGameSpeed(1f);
					slowdownOnLanding = false;
				}
				genericFlag = false;
				if (bossActivated)
				{
					// 28 leaves State_Default about 2 ticks before it starts walking.
					genericTimer = 28f;
					state = State_Default;
				}
				else
				{
					// Skips the first 8 of State_Shoot's 10-tick wind-up.
					genericTimer = 8f;
					walkDirection = 1f;
					state = State_Shoot;
				}
			}
			InteractWithObjects();
		}
		// Runs every frame here, unlike State_Jumping, which moves by hand.
		Process360Movement();
		ShaderUpdate();
	}

	/// <summary>
	/// Death sequence on genericTimer from 35: KO explosions until 70, one debris burst at 70,
	/// torso explosions until 280 with a fall animation from 280, the final explosion at 320, and
	/// removal at 370.
	/// </summary>
	private void State_Death()
	{
		genericTimer += FPStage.deltaTime;
		groundVel = 0f;
		if (genericTimer < 70f)
		{
			animator.Play("KO");
			genericFlag = false;
			childCannonBase.health = 0f;
			// Repeat against 2 and 4 spawns an explosion about every 2 ticks and a random
			// explosion sound about every 4.
			if (Mathf.Repeat(genericTimer, 2f) < 0.25f)
			{
				flashTime = 2f;
				FPStage.CreateStageObject(Explosion.classID, position.x + Random.Range(-24f, 24f), position.y + Random.Range(-24f, 24f));
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5f);
			}
			if (Mathf.Repeat(genericTimer, 4f) < 0.25f)
			{
				// The int overload of Random.Range excludes its upper bound, so 3 picks any of the
				// three clips.
				FPAudio.PlaySfx(sfxExplode[Random.Range(0, 3)]);
			}
		}
		else if (genericTimer >= 70f && genericTimer < 130f)
		{
			if (!genericFlag)
			{
				// Fisher–Yates shuffle, so each death scatters the sprites in a different order;
				// Action_Debris then spreads them left to right by index.
				for (int i = 0; i < debrisSprites.Length; i++)
				{
					Sprite sprite = debrisSprites[i];
					int swapIndex = Random.Range(i, debrisSprites.Length);
					debrisSprites[i] = debrisSprites[swapIndex];
					debrisSprites[swapIndex] = sprite;
				}
				for (int j = 0; j < debrisSprites.Length; j++)
				{
					Action_Debris(j);
				}
				SpriteRenderer spriteRenderer = childCannon.GetComponent<SpriteRenderer>();
				spriteRenderer.enabled = false;
				spriteRenderer = childCannonBase.GetComponent<SpriteRenderer>();
				spriteRenderer.enabled = false;
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 30f);
				FPAudio.PlaySfx(sfxBigExplode);
				// Ends the KO slow motion.
				FPStage.SetGameSpeed(1f);
				genericFlag = true;
			}
		}
		else if (genericTimer >= 130f && genericTimer < 320f)
		{
			if (genericTimer < 280f)
			{
				animator.Play("KO_Loop");
			}
			else
			{
				animator.Play("KO_Fall");
			}
			// Cleared each frame so the one-shot block from 320 runs.
			genericFlag = false;
			explodeTimer += FPStage.deltaTime;
			if (genericTimer < 280f && explodeTimer > 8f)
			{
				// The random reset makes the next burst come 7 to 10 ticks later.
				explodeTimer = Random.Range(-2f, 1f);
				flashTime = 4f;
				Vector2 explosionPosition = new Vector2(childTorso.transform.position.x + Random.Range(-80f, 80f), childTorso.transform.position.y + Random.Range(-80f, 80f));
				FPStage.CreateStageObject(Explosion.classID, explosionPosition.x, explosionPosition.y);
				FPAudio.PlayStaticSfx(sfxBigExplode);
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10f);
			}
		}
		else if (genericTimer >= 320f)
		{
			if (!genericFlag)
			{
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 40f);
				genericFlag = true;
				// Replaces the field's prefab reference with the clone.
				deathExplosion = Object.Instantiate(deathExplosion);
				deathExplosion.transform.position = childCannonBase.transform.position;
				FPAudio.PlaySfx(sfxBossExplode);
			}
			if (genericTimer >= 370f)
			{
				// A star card spawns only when FPStage.FindObjectType returns an index above -1
				// for that type.
				if (FPStage.FindObjectType("ItemStarCard") > -1)
				{
					FPStage.CreateStageObject(ItemStarCard.classID, childCannonBase.position.x, childCannonBase.position.y);
				}
				FPStage.CreateStageObject(Shade.classID, childCannonBase.position.x, childCannonBase.position.y);
				FPStage.DestroyStageObject(this);
			}
		}
		// Falls at 20 per tick while airborne.
		if (!onGround)
		{
			position.y -= 20f * FPStage.deltaTime;
		}
		Process360Movement();
		ShaderUpdate();
	}

	/// <summary>
	/// Sets ground speed from distance, walkDirection and walkSpeed: distance 2, walkDirection -1
	/// and walkSpeed 1.5 give -3. A call with distance 0 while groundVel is nonzero counts as a
	/// footfall: step sound, shake, and after activation a turn back inward when outside the
	/// boundaries.
	/// </summary>
	private void Movement(float distance)
	{
		if (groundVel != 0f && distance == 0f)
		{
			FPAudio.PlaySfx(sfxStep);
			FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5f);
			if (bossActivated && position.x < leftBoundary)
			{
				walkDirection = 1f;
			}
			if (bossActivated && position.x > rightBoundary)
			{
				walkDirection = -1f;
			}
		}
		groundVel = distance * walkDirection * walkSpeed;
	}

	private void PlaySound(AudioClip clip)
	{
		FPAudio.PlaySfx(clip);
	}

	/// <summary>
	/// Silent while the animation plays backwards, so reversed clips don't repeat their sounds.
	/// </summary>
	private void PlaySoundForward(AudioClip clip)
	{
		if (animator.GetFloat("AnimationSpeed") > 0f)
		{
			FPAudio.PlaySfx(clip);
		}
	}

	/// <summary>
	/// Attaches a 64 by 200 warning to the boss for 120 ticks, flagging its left edge when facing
	/// right and its right edge when facing left.
	/// </summary>
	private void CreateWarning()
	{
		Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
		warning.parentObject = this;
		warning.warningBoxSize.x = 64f;
		warning.warningBoxSize.y = 200f;
		warning.top = false;
		if (direction == FPDirection.FACING_RIGHT)
		{
			warning.left = true;
			warning.right = false;
		}
		else
		{
			warning.left = false;
			warning.right = true;
		}
		warning.bottom = false;
		warning.duration = 120f;
		warning.snapToParent = true;
		warning.parentOffset.x = 0f;
		warning.parentOffset.y = 0f;
	}

	/// <summary>
	/// Launches one debris piece whose index sets its horizontal spread: with four sprites the
	/// centres are -6, -2, 2 and 6, plus a random ±8. Upward speed is 8 to 20 minus three quarters
	/// of the horizontal speed, so wider pieces fly lower.
	/// </summary>
	private void Action_Debris(int sprite)
	{
		Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
		FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10f);
		debris.velocity.x = Random.Range(-8f, 8f) - 8f + (sprite + 0.5f) * (16f / debrisSprites.Length);
		debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;
	}
}
