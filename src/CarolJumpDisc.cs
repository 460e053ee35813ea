/*
 * Runs a thrown disc through three states that share genericTimer and the current velocity.
 * State_Default flies under gravity with 360 movement, counting genericTimer down from travelTime.
 * State_Hang holds still, counting it down from hangTime. State_Return uses it as a 0-to-1 blend
 * from startPoint toward the owner and ends in a WhiteBurst. Update runs the state and decays
 * hitStun. It also forces a return once the disc is more than 320 units from parentObject.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class CarolJumpDisc : FPBase360
{
	public static int classID;

	public FPObjectState state;

	[Header("Projectile Settings")]
	public float travelSpeed;

	public float travelTime;

	public float hangTime;

	public float gravityStrength;

	public FPHitBox hbTouch;

	public float attackPower;

	public float attackHitStun;

	public float attackEnemyInvTime;

	[HideInInspector]
	public float hitStun;

	[HideInInspector]
	public float genericTimer;

	[HideInInspector]
	public FPPlayer parentObject;

	private float distanceFromParent;

	[HideInInspector]
	public bool enemyCollision;

	[HideInInspector]
	public bool parentHasWarped;

	private Vector2 startPoint;

	[HideInInspector]
	public FPBaseObject targetEnemy;

	[Header("Sfx Settings")]
	public float soundRange;

	public AudioClip sfxExplode;

	[HideInInspector]
	public Vector2 attackKnockback;

	[HideInInspector]
	public Animator animator;

	private void Start()
	{
		state = State_Default;
		animator = GetComponent<Animator>();
		base.Start();
		classID = FPStage.RegisterObjectType(base.gameObject, GetType().Name, 32);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		genericTimer = travelTime;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		parentHasWarped = false;
		enemyCollision = false;
		onGround = false;
		targetEnemy = null;
		state = State_Default;
	}

	private void Update()
	{
		// States only run after the stage reports that its objects are registered.
		if (FPStage.objectsRegistered && state != null)
		{
			state();
		}
		if (hitStun > 0f)
		{
			hitStun -= FPStage.deltaTime;
		}
		if (parentObject != null)
		{
			FPBaseObject playerObject = null;
			while (FPStage.ForEach(FPPlayer.classID, ref playerObject))
			{
				FPPlayer player = (FPPlayer)playerObject;
				if (parentObject == player)
				{
					if (player.state == player.State_Hurt)
					{
						parentHasWarped = false;
					}
					// Euclidean distance to the owner. Example: dx 300 and dy 160 give 340, which
					// is over 320, so a return starts.
					distanceFromParent = Mathf.Sqrt(Mathf.Pow(parentObject.position.x - position.x, 2f) + Mathf.Pow(parentObject.position.y - position.y, 2f));
					// The State_Return check stops startPoint and the timer from being reset on
					// every frame of the return.
					if (Mathf.Abs(distanceFromParent) > 320f && state != State_Return)
					{
						startPoint = new Vector2(position.x, position.y);
						genericTimer = 0f;
						state = State_Return;
					}
				}
			}
		}
	}

	private void State_Default()
	{
		// Movement pauses for the first half of a stun. With attackHitStun 10, a hitStun of 8
		// freezes the disc and 5 lets it move.
		if (hitStun <= attackHitStun * 0.5f)
		{
			velocity.y += gravityStrength * FPStage.deltaTime;
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
			Process360Movement();
		}
		genericTimer -= FPStage.deltaTime;
		// Knockback dealt by the disc is three quarters of its current velocity.
		attackKnockback = new Vector2(velocity.x * 0.75f, velocity.y * 0.75f);
		if (genericTimer < 0f)
		{
			velocity.x = 0f;
			velocity.y = 0f;
			groundVel = 0f;
			genericTimer = hangTime;
			state = State_Hang;
		}
		if (enemyCollision)
		{
			Collide();
			enemyCollision = false;
		}
		if (targetEnemy != null)
		{
			// Each frame the disc moves a fifth of the way toward targetEnemy, without deltaTime
			// scaling. Example: x 100 with enemy at 150 gives (400+150)×0.2 = 110.
			position.x = (position.x * 4f + targetEnemy.position.x) * 0.2f;
			position.y = (position.y * 4f + targetEnemy.position.y) * 0.2f;
		}
	}

	public void State_Hang()
	{
		velocity.x = 0f;
		velocity.y = 0f;
		groundVel = 0f;
		genericTimer -= FPStage.deltaTime;
		if (genericTimer < 0f)
		{
			startPoint = new Vector2(position.x, position.y);
			genericTimer = 0f;
			targetEnemy = null;
			state = State_Return;
			// The Bike animation is swapped back to Default when the return begins.
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("Bike"))
			{
				animator.Play("Default");
			}
		}
		Process360Movement();
		if (targetEnemy != null)
		{
			position.x = (position.x * 4f + targetEnemy.position.x) * 0.2f;
			position.y = (position.y * 4f + targetEnemy.position.y) * 0.2f;
		}
	}

	public void State_Return()
	{
		FPBaseObject playerObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref playerObject))
		{
			FPPlayer player = (FPPlayer)playerObject;
			float maxDistance = 320f;
			// For each player, the distance from startPoint is capped at 320 and sets the speed.
			// Rate = 0.04 + (320−d)/2560, so d 320 gives 0.04, reaching 1 in 25 units, and d 0
			// gives 0.165.
			float playerDistance = Mathf.Min(maxDistance, Mathf.Abs(Mathf.Sqrt(Mathf.Pow(player.position.x - startPoint.x, 2f) + Mathf.Pow(player.position.y - startPoint.y, 2f))));
			if (hitStun <= attackHitStun * 0.5f)
			{
				genericTimer += FPStage.deltaTime * (0.04f + (maxDistance - playerDistance) / (maxDistance * 8f));
			}
			if (parentObject == player && hitStun <= 0f)
			{
				// Blending toward the owner's current position makes the disc chase a moving
				// player. The position is held while hitStun is positive.
				position.x = startPoint.x * (1f - genericTimer) + player.position.x * genericTimer;
				position.y = startPoint.y * (1f - genericTimer) + player.position.y * genericTimer;
			}
		}
		// The return ends on terrain within halfWidth, when the blend reaches 1, or when there is
		// no owner.
		if (FPCollision.CheckTerrainCircle(this, halfWidth) || genericTimer >= 1f || parentObject == null)
		{
			parentObject = null;
			FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
			FPStage.DestroyStageObject(this);
		}
	}

	public void Collide()
	{
	}
}
