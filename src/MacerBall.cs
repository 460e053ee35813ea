using System.Linq;
using UnityEngine;

#region MacerBall

public class MacerBall : FPBase360Enemy
{
	// Class ID for State Callbacks
	public static int classID;
	[Header("Projectile Settings")]
	// The object's child sprites
	public FPChildSprite[] chainSprites;
	// The object's explode type upon destruction
	public FPExplodeType explodeType;
	// The object's gravity strength
	public float gravityStrength;
	// If true this object will ignore all terrain collision
	public bool ignoreTerrain;
	// The object's parent object to avoid collision with if spawned by stage objects like players or other enemies
	[HideInInspector]
	public FPBaseObject parentObject;
	// If true this object has collided with another object
	[HideInInspector]
	public bool collision;
	// The object's animator component
	[HideInInspector]
	public Animator animator;
	// Plays / Destroys all active sound sources attached to this object
	private bool playSounds;
	// If true then this object has collided with a horizontal object
	private bool collisionX;
	[Header("Sfx Settings")]
	// The object's sound range, which checks if the object is within camera boundaries to avoid sounds from triggering
	public float soundRange;
	private AudioSource audioChannel;
	// The object's bounce sfx
	public AudioClip sfxBounce;
	// The object's block sfx, usually when it's being deflected from player projectiles
	public AudioClip sfxBlock;
	// The object's explode sfx
	public AudioClip[ ] sfxExplode;
	public float explodeTimer = -1;

	void Start( )
	{
		// A dedicated child AudioSource lets the bounce sound have its own random pitch without
		// affecting other sounds.
		GameObject audioSource = new GameObject("MacerBallAudioSource");
		audioSource.transform.parent = this.gameObject.transform;
		audioChannel = audioSource.AddComponent<AudioSource>( );
		audioChannel.clip = sfxBounce;
		audioChannel.playOnAwake = false;
		// Set the object's state to default
		state = new FPObjectState(State_Default);
		// Get the object's animator component
		animator = GetComponent<Animator>();
		// Call base.Start()
		base.Start( );	
		// Register all object data on start
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		// classID is static and reassigned on every Start, so all instances share the value from
		// the latest registration.
		objectID = classID;
	}
	// Set object parameters on creation
	public override void ObjectCreated( )
	{
		// Set activation mode state to always active
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// Reset collision state to false
		collision = false;
		// Reset collision state X to false
		collisionX = false;
		// Disable attack style state behavior by disabling hit box collider
		hbBlock.enabled = false;
		// Set the object's state to default
		state = new FPObjectState(State_Default);
	}
	// Called every frame
	void Update( )
	{
		// Set the sound volume to the player sound volume
		audioChannel.volume = FPSaveManager.volumeSfx;
		// If the object is within camera boundaries
		if (position.x >= FPCamera.stageCamera.left - soundRange && 
			position.x <= FPCamera.stageCamera.right + soundRange &&
			position.y <= FPCamera.stageCamera.top + soundRange &&
			position.y >= FPCamera.stageCamera.bottom - soundRange)
		{
			// Enable all sound source components
			playSounds = true;
		}
		else
		{
			// Disable all sound source components
			playSounds = false;
		}
		// If the object's invincibility timer is running, then decrease the timer until it reaches 0
		if (invincibility > 0)
		{
			// invincibility can go slightly below zero; later checks use comparisons, not equality
			// with zero.
			invincibility -= FPStage.deltaTime;
		}
		// Get the damage parameter of the object
		int damageResult = DamageCheck();
		// If the attack was blocked, play the object's block sfx
		if (damageResult == BLOCKED)
		{
			FPAudio.PlaySfx(sfxBlock);
		}
		// If this object is active within FPStage and the internal state has been assigned a function, then
		// execute state engine, which executes a function set by the internal state
		if (FPStage.objectsRegistered && state != null)
		{
			state.Invoke();
		}	
	}
	#region Macer Ball State

	// Default state
	private void State_Default()
	{
		// If the parent object is null
		if (parentObject == null)
		{
			// With no parent, a hidden sprite means the ball is removed at once, while a visible
			// one is reset and starts bouncing.
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			// If the sprite renderer is enabled
			if (spriteRenderer.enabled)
			{
				// Set the default color to white
				spriteRenderer.color = new Color(1, 1, 1, 1);
				// Set the default scale to 1-1-1
				scale = new Vector3(1, 1, 1);
				// Set the object's state to bouncing
				state = new FPObjectState(State_Bouncing);
			}
			else
			{
				// Destroy the instance
				FPStage.DestroyStageObject(this);
			}
		}
		// Otherwise, when the parent object has been assigned
		else
		{
			// If this object is in an attack style state, then get all player instances and check for collision 
			// with the player hit box container
			FPBaseObject target = null;
			// While a parent is assigned the ball stays in this state and only damages players it
			// touches, with no movement of its own.
			while (FPStage.ForEach(FPPlayer.classID, ref target))
			{
				FPPlayer player = (FPPlayer)target;
				if (FPCollision.CheckOOBB(this, hbBlock, target, player.hbTouch) &&
					player.invincibilityTime <= 0)
				{
					player.healthDamage += 1f;
					player.hurtKnockbackX = velocity.x * 0.6f;
					player.hurtKnockbackY = velocity.y * 0.6f;
				}
			}
		}
	}

	#endregion
	#region Macer Ball Bouncing State

	// State that makes the object bounce
	private void State_Bouncing()
	{
		// Enable hit box collider
		hbBlock.enabled = true;
		// Adjust Y velocity with gravity strength
		velocity.y += gravityStrength * FPStage.deltaTime;
		// Adjust angle over velocity abs Y
		angle += Mathf.Abs(velocity.y) * 2f + 2f;
		// Execute 360 degree movement with collision
		Process360Movement();
		// If Y velocity is negative and the object is on the ground
		if (velocity.y < 0f && onGround)
		{
			onGround = false;
			// Each ground contact resets the upward speed to a fixed 10, so the bounce height
			// stays constant no matter the fall height.
			velocity.y = 10f;
			if (playSounds)
			{
				audioChannel.pitch = Random.Range(0.9f, 1.1f);
				audioChannel.Play();
			}
		}
		// If the object is colliding with a horizontal object and the collision state on the X axis hasn't been set yet
		if (!collisionX && colliderWall != null)
		{
			// Invert direction
			direction = direction ^ FPDirection.FACING_RIGHT;
			// Set X velocity as inverted
			velocity.x = -prevVelocity.x;
			// A ball that hits a wall while moving exactly level gets an upward kick of 6 so it
			// does not slide along the floor.
			if (velocity.y == 0)
			{
				velocity.y = 6f;
			}
			// Set collision on X axis to true
			collisionX = true;
			if (playSounds)
			{
				audioChannel.pitch = Random.Range(0.9f, 1.1f);
				audioChannel.Play();
			}
		}
		// Otherwise, when no wall is being touched
		else if (colliderWall == null)
		{
			// Reset collision on X axis to false
			collisionX = false;
		}
		// If the explode timer is running
		if (explodeTimer > -1)
		{
			explodeTimer -= FPStage.deltaTime;
			// The hit box is switched on one frame before the timer goes negative, so the blast
			// frame can already register hits.
			if (explodeTimer <= FPStage.deltaTime)
			{
				hbBlock.enabled = true;
			}
			// If the time reaches 0
			if (explodeTimer < 0)
			{
				// Returning right after the state switch skips the player and shield checks for
				// this frame; State_Explode then counts explodeTimer up from its small negative
				// value to 3.
				CreateExplosion();
				state = new FPObjectState(State_Explode);
				return;
			}
		}
		// Otherwise, when the explode timer is set to -1, enable hit box collider
		else
		{
			hbBlock.enabled = true;
		}
		// If this object is in an attack style state, then get all player instances and check for collision 
		// with the player hit box container
		FPBaseObject target = null;
		while (FPStage.ForEach(FPPlayer.classID, ref target))
		{
			FPPlayer player = (FPPlayer)target;
			if (FPCollision.CheckOOBB(this, hbBlock, target, player.hbTouch) &&
				player.invincibilityTime <= 0)
			{
				player.healthDamage += 1f;
				player.hurtKnockbackX = velocity.x * 0.6f;
				player.hurtKnockbackY = velocity.y * 0.6f;
			}
		}
		// Get all millashield instances and check for collision with this object's hit block
		FPBaseObject shieldTarget = null;
		while (FPStage.ForEach(MillaShield.classID, ref shieldTarget))
		{
			MillaShield shield = (MillaShield)shieldTarget;
			if (FPCollision.CheckOOBB(this, hbBlock, shieldTarget, shield.hbBlock) &&
				faction != shield.parentObject.faction)
			{
				FPAudio.PlaySfx(shield.sfxBlock);
				// Both axes are negated, so a deflected ball travels straight back along its
				// incoming path.
				velocity.x = 0 - velocity.x;
				velocity.y = 0 - velocity.y;
				// Taking the shield owner's faction makes the faction check fail on later frames,
				// so one shield deflects the ball only once instead of reversing it every frame it
				// overlaps.
				parentObject = shield.parentObject;
				faction = shield.parentObject.faction;
				// The hit effect spawns at the midpoint between shield and ball, jittered by up to
				// 10 units on each axis.
				FPStage.CreateStageObject(HitBlock.classID, (shield.position.x + position.x) / 2 + Random.Range(-10f, 10f), (shield.position.y + position.y) / 2 + Random.Range(-10f, 10f));	
			}
		}
	}

	#endregion
	#region Macer Ball Explode State

	// State that handles exploding
    private void State_Explode()
    {
        // Increment explode timer
        explodeTimer += FPStage.deltaTime;
        // When the explode timer is over or equal to 3 seconds, destroy the object
        if (explodeTimer >= 3f)
        {
            FPStage.DestroyStageObject(this);
        }
    }

	// Create explosion function that spawns the object's type of explosion
	private void CreateExplosion()
	{
		switch (explodeType)
		{
			case FPExplodeType.NONE:
				break;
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
	}

	#endregion	
}

#endregion

#region MillaCube

public class MillaCube : FPBaseObject
{
	// Class ID for State Callbacks
	public static int classID;
	// The object's gravity strength
	public float gravityStrength;
	// If true this object will ignore all terrain collision
	public bool ignoreTerrain;
	// The object's hit touch collider
	public FPHitBox hbTouch;
	// The object's attack power
	public float attackPower;
	// The object's parent object to avoid collision with if spawned by stage objects like players or other enemies
	[HideInInspector]
	public FPPlayer parentObject;
	// If true this object has collided with another object
	[HideInInspector]
	public bool collision;
	// If true this object has collided with an enemy
	[HideInInspector]
	public bool enemyCollision;
	// If true the destruction animation has completed
	[HideInInspector]
	public bool animationFinished;
	[Header("Sfx Settings")]
	// The object's sound range, which checks if the object is within camera boundaries to avoid sounds from triggering
	public float soundRange;
	// Plays / Destroys all active sound sources attached to this object
    private bool playSounds;
	// The object's explode sfx
	public AudioClip sfxExplode;
	// The object's attack energy timer
	[HideInInspector]
	public float attackEnemyInvTime;
	// The object's attack knockback value
	[HideInInspector]
	public Vector2 attackKnockback;
	// The object's animator component
	private Animator animator;
	[Header("Projectile Settings")]
	// The object's explode timer
	public float explodeTimer = -1;
	void Start( )
	{
		animator = GetComponent<Animator>();
		base.Start( );	
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		objectID = classID;
	}
	// Set object parameters on creation
	public override void ObjectCreated( )
	{
		// Set activation mode state to always active
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// Set explode timer to 15 seconds
		explodeTimer = 15f;
		// Reset animation finished state to false
		animationFinished = false;
		// Reset collision state to false
		collision = false;
		// Reset collision state to false
		enemyCollision = false;
	}
	// Called every frame
	void Update( )
	{
		// collision doubles as the state switch: once set, the cube only waits for its destruction
		// animation.
		if (!collision)
		{
			State_Default();
		}
		else
		{
			State_Done();
		}
	}
	#region Milla Cube State

	// Default state
	private void State_Default()
	{
		// Adjust Y velocity with gravity strength
		velocity.y += gravityStrength * FPStage.deltaTime;
		// Adjust X and Y position with X and Y velocity
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		// Set the object's attack knockback value
		attackKnockback = new Vector2(velocity.x * 0.5f, velocity.y * 0.5f);
		// If the object is within camera boundaries
		if (position.x >= FPCamera.stageCamera.left - soundRange && 
			position.x <= FPCamera.stageCamera.right + soundRange &&
			position.y <= FPCamera.stageCamera.top + soundRange &&
			position.y >= FPCamera.stageCamera.bottom - soundRange)
		{
			// Enable all sound source components
			playSounds = true;
		}
		else
		{
			// Disable all sound source components
			playSounds = false;
		}
		// If the explode timer is on
		if (explodeTimer > -1)
		{
			// Spend it
			explodeTimer -= FPStage.deltaTime;
			// When the timer has beek spent
			if (explodeTimer < 0)
			{
				// Timer expiry starts the explosion without the sound Collide would play.
				animator.Play("Explode");
				collision = true;
				return;
			}
		}
		// Get all player instances and determine if one collides with the hit box touch collider
		FPBaseObject target = null;
        while (FPStage.ForEach(FPPlayer.classID, ref target))
        {
			FPPlayer player = (FPPlayer)target;
			// If collision has occurred and the player isn't the collision object
			if (FPCollision.CheckOOBB(this, hbTouch, target, player.hbTouch) &&
				player.invincibilityTime <= 0 &&
				parentObject != player)
			{
				// The collision object is hurt by this projectile
				player.healthDamage += 0.5f;
				// Give knock back on hurt
				player.hurtKnockbackX = velocity.x * 0.6f;
				// When the hitbox collider is in the player's object, stop immediately
				Collide();				
			}
		}
		// Determine if the enemy hit box collider touches the block hit box collider
		if (enemyCollision)
		{
			Collide();
			// enemyCollision is a one-shot flag set from outside and cleared here after it is
			// consumed.
			enemyCollision = false;
		}
		// Check if the object collides with terrain
		if (!ignoreTerrain && FPCollision.CheckTerrainCircle(this, 12))
		{
			Collide();
		}
	}
	// The function of trigger the destruction
	public void Collide()
	{
		animator.Play("Explode");
		collision = true;
		if (playSounds)
		{
			FPAudio.PlaySfx(sfxExplode);
		}
	}
	// Function to destroy the object on explode
	private void State_Done()
	{
		// animationFinished is set from outside, so the object stays alive until the Explode
		// animation reports that it is done.
		if (animationFinished)
		{
			FPStage.DestroyStageObject(this);
		}
	}

	#endregion	
}

#endregion

#region MillaMasterCube

public class MillaMasterCube : FPBaseObject
{
	// Class ID for State Callbacks
	public static int classID;
	// Public shots fired count
	[HideInInspector]
	public int shotsLeft;
	// The object's parent object to set position
	[HideInInspector]
	public FPPlayer parentObject;
	// CubeTest variable default on X axis
	private float targetX;
	// CubeTest variable default on Y axis
	private float targetY;
	// CubeTest variable float sine timer
	private float floatStep;
	// The object's projectile origin
	private Vector3 projectileOrigin;
	// If true a shot has been fired
	private bool shotFired;
	// The return time in seconds
	private float returnTimer;
	// The cube's energy value
	private float energy;

	void Start( )
	{
		// Call base.Start()
		base.Start( );	
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		objectID = classID;
	}
	// Set object parameters on creation
	public override void ObjectCreated( )
	{
		// Set activation mode state to always active
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// Set the return timer default in seconds
		returnTimer = 30f;
	}
	// Called every frame
	void Update( )
	{
		// If spawned within the player's instance range, apply parent object logic
		if (parentObject != null)
		{
			// When the return timer is running follow the player's position using X-Y sine
			if (returnTimer > 0)
			{
				returnTimer -= FPStage.deltaTime;
				if (parentObject.direction == FPDirection.FACING_RIGHT)
				{
					// For the first 21 seconds of the 30 the sine argument clamps to 0, so the
					// cube stays in line with the player; in the last 9 seconds it swings out up
					// to 40 units to the facing side and back.
					targetX = parentObject.position.x + Mathf.Sin((Mathf.Deg2Rad) * Mathf.Max(returnTimer * 10 - 90, 0)) * 40f;
				}
				else
				{
					targetX = parentObject.position.x - Mathf.Sin((Mathf.Deg2Rad) * Mathf.Max(returnTimer * 10 - 90, 0)) * 40f;
				}
				// Each blend moves the cube a fifth of the way to its target, and the shared blend
				// below applies a second step in the same frame.
				position.x = ((position.x * 4) + targetX) / 5;
				// The height offset is 60 for most of the timer and only rises toward 80 as
				// returnTimer nears zero.
				targetY = parentObject.position.y + Mathf.Min(60, 80 - returnTimer * 3);
				position.y = ((position.y * 4) + targetY) / 5;	
			}
			else
			{
				// If the parent object is facing left, stay on its right and float on the Y axis using sine
				if (parentObject.direction == FPDirection.FACING_LEFT)
				{
					if (parentObject.currentAnimation == "Rolling")
					{
						targetX = parentObject.position.x;
					}
					else
					{
						// Outside of rolling the cube sits 32 units behind the player's facing;
						// while rolling it centres on the player.
						targetX = parentObject.position.x + 32e0f;
					}
					targetY = parentObject.position.y + Mathf.Sin((Mathf.Deg2Rad)*floatStep)*4;
				}
				// Otherwise stay on its left and float on the Y axis using sine
				else
				{
					if (parentObject.currentAnimation == "Rolling")
					{
						targetX = parentObject.position.x;
					}
					else
					{
						targetX = parentObject.position.x - 32e0f;
					}
					targetY = parentObject.position.y + Mathf.Sin((Mathf.Deg2Rad)*floatStep)*4;
				}
			}
			// floatStep is treated as degrees, wrapped at 360, and advances 2 per deltaTime unit,
			// giving a 4-unit vertical bob.
			floatStep = (floatStep + FPStage.deltaTime*2e0f) %360e0f;
			position.x = ((position.x * 4) + targetX) / 5f;
			position.y = ((position.y * 4) + targetY) / 5f;
			// A guard held past 25 restarts the 30-second return sequence once the previous one
			// has ended.
			if (returnTimer <= 0 &&
				parentObject.state == parentObject.State_Guard && 
				parentObject.guardTime > 25)
			{
				returnTimer = 30;
			}
			// If the parent object the object is assigned to doesn't have any more milla cube energy then
			// kill the projectile, otherwise, if the player's milla cube energy is running low then
			// reduce the size based on the energy value
			if (parentObject.millaCubeEnergy <= 0)
			{
				// cubeSpawned is cleared before removal so the player side knows a new cube may be
				// spawned.
				parentObject.cubeSpawned = false;
				FPStage.DestroyStageObject(this);
			}
			else if (parentObject.millaCubeEnergy <= 25)
			{
				transform.localScale = new Vector3 (0.5f, 0.5f, 1.0f);
			}
			else if (parentObject.millaCubeEnergy <= 50)
			{
				transform.localScale = new Vector3 (0.75f, 0.75f, 1.0f);
			}
			else if (parentObject.millaCubeEnergy > 50)
			{
				transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			}
		}
	}
}

#endregion

#region NeeraFreeze

// Neera Freeze
public class NeeraFreeze : FPBase360
{
	// Class ID for State Callbacks
	public static int classID;
	[Header("Projectile Settings")]
	// The object's faction, used to avoid object against object collision
	public string faction;
	// The object's gravity strength
	public float gravityStrength;
	// The object's attack power
	public float attackPower;
	// The object's freeze time for character base enemies
	public float freezeTime;
	// If true this object will ignore all terrain collision
	public bool ignoreTerrain;
	public FPHitBox hbTouch;
	// The object's parent object to avoid collision with if spawned by stage objects like players or other enemies
	[HideInInspector]
	public FPPlayer parentObject;
	// If true this object has collided with an enemy
	[HideInInspector]
	public bool enemyCollision;
	// If true the destruction animation has completed
	[HideInInspector]
	public bool animationFinished;
	// Every 15 frames create sparkle fx
	private float sparkleTimer;
	// If true the object is inactive
	private bool stop;
	// If true this object has collided with a horizontal object
	private bool collisionX;
	// If true this object has collided with a vertical object
	private bool collisionY;
	[Header("Sfx Settings")]
	// The object's sound range, which checks if the object is within camera boundaries to avoid sounds from triggering
	public float soundRange;
	// Plays / Destroys all active sound sources attached to this object
    private bool playSounds;
	// The sfx that is played upon rebound
	public AudioClip sfxRebound;
	// The sfx that is played upon explode
	public AudioClip sfxExplode;
	// The object's attack knockback value
	[HideInInspector]
	public Vector2 attackKnockback;
	// The object's animator component
	private Animator animator;
	// The object's explode timer
	public float explodeTimer = -1;
	// The object's enemy damage timer
	public float attackEnemyInvTime = 15;
	void Start( )
	{
		animator = GetComponent<Animator>();
		base.Start( );	
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		objectID = classID;
	}
	// Set object parameters on creation
	public override void ObjectCreated( )
	{
		// The shot starts in XY_RANGE mode; Collide switches it to ALWAYS_ACTIVE so the freeze
		// animation finishes even off screen.
		activationMode = FPActivationMode.XY_RANGE;
		// Reset explode timer
		explodeTimer = 15f;
		// Reset animation finished state to false
		animationFinished = false;
		// Reset stop state to false
		stop = false;
		// Reset collision state X to false
		collisionX = false;
		// Reset collision state Y to false
		collisionY = false;
		// Reset enemy collision state to false
		enemyCollision = false;
	}
	// Called every frame
	void Update( )
	{
		if (!stop)
		{
			State_Default();
		}
		else
		{
			State_Done();
		}
	}

	#region Neera Freeze State

	// Default state
	private void State_Default()
	{
        sparkleTimer += FPStage.deltaTime;
        // sparkleTimer counts in deltaTime units, so a sparkle spawns once it passes 15.
        if (sparkleTimer > 15f)
        {
            sparkleTimer = 0f;
			Sparkle spark = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, transform.position.x + 
				UnityEngine.Random.Range(-32f, 32f), transform.position.y + UnityEngine.Random.Range(-12f, 12f));
			// The sparkle sprite is cleared right after creation, so only its other effects are
			// kept.
			spark.spriteRenderer.sprite = null;
        }
		// Adjust Y velocity with gravity strength
		velocity.y += gravityStrength * FPStage.deltaTime;
		// Follow X velocity and Y velocity while setting the attack knockback variables
		attackKnockback = new Vector2(velocity.x, velocity.y);
		// If the object is within camera boundaries
		if (position.x >= FPCamera.stageCamera.left - soundRange && 
			position.x <= FPCamera.stageCamera.right + soundRange &&
			position.y <= FPCamera.stageCamera.top + soundRange &&
			position.y >= FPCamera.stageCamera.bottom - soundRange)
		{
			// Enable all sound source components
			playSounds = true;
		}
		else
		{
			// Disable all sound source components
			playSounds = false;
		}
		// If the explode timer is on
		if (explodeTimer > -1)
		{
			// Spend it
			explodeTimer -= FPStage.deltaTime;
			// When the timer has beek spent
			if (explodeTimer < 0)
			{
				Collide();
			}
		}
		// Get all player instances and determine if one collides with the hit box touch collider
		FPBaseObject target = null;
        while (FPStage.ForEach(FPPlayer.classID, ref target))
        {
			FPPlayer player = (FPPlayer)target;
			// If collision has occurred and the player isn't the collision object
			if (FPCollision.CheckOOBB(this, hbTouch, target, player.hbTouch) &&
				player.invincibilityTime <= 0 &&
				parentObject != player)
			{
				// The collision object is hurt by this projectile
				player.healthDamage += 0.5f;
				// Give knock back on hurt
				player.hurtKnockbackX = velocity.x * 0.6f;
				// When the hitbox collider is in the player's object, stop immediately
				Collide();				
			}
		}
		// Determine if the enemy hit box collider touches the block hit box collider
		if (enemyCollision)
		{
			Collide();
			enemyCollision = false;
			// Only the enemy hit path plays the explode sound here; Collide itself is silent.
			if (playSounds)
			{
				FPAudio.PlaySfx(sfxExplode);
			}
		}
		// Reset the ground state before moving
		onGround = false;
		// Process 360 degree movement
		Process360Movement();
		// Check for horizontal rebound
		if (!collisionX && colliderWall != null)
		{
			// Invert direction if there's a collision on the X axis
			direction = direction ^ FPDirection.FACING_RIGHT;
			// After a wall hit the horizontal speed is forced to a fixed 6 in the new facing, not
			// a mirror of the previous speed.
			if (direction == FPDirection.FACING_LEFT)
			{
				velocity.x = -6f;
			}
			else
			{
				velocity.x = 6f;
			}
			if (velocity.y == 0)
			{
				velocity.y = 6f;
			}
			collisionX = true;
			if (playSounds)
			{
				FPAudio.PlaySfx(sfxRebound);
			}
		}
		// Otherwise, when there is no collision on the X axis
		else if (colliderWall == null)
		{
			// Set collision on X axis to false
			collisionX = false;
		}
		// Check for floor collision on Y axis
		if (!collisionY && colliderGround != null)
		{
			// Floor and roof contacts set a fixed vertical speed of 6 away from the surface;
			// collisionY latches until both are clear, so each contact rebounds once.
			velocity.y = 6f;
			collisionY = true;
			if (playSounds)
			{
				FPAudio.PlaySfx(sfxRebound);
			}
		}
		// Otherwise, when there is a collision with the roof on the Y axis
		else if (!collisionY && colliderRoof != null)
		{
			velocity.y = -6f;
			collisionY = true;
			if (playSounds)
			{
				FPAudio.PlaySfx(sfxRebound);
			}
		}
		// Otherwise, when all collisions points are null
		else if (colliderRoof == null && colliderGround == null)
		{
			collisionY = false;
		}
	}
	// The function of trigger the destruction
	public void Collide()
	{
		animator.Play("Freeze");
		stop = true;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}
	// Function to destroy the object on explode
	private void State_Done()
	{
		// A sparkle spawns every frame during the freeze, scattered up to 60 units on each axis.
		Sparkle spark = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + 
			UnityEngine.Random.Range(-60f, 60f), position.y + UnityEngine.Random.Range(-60f, 60f));
		spark.spriteRenderer.sprite = null;
		if (animationFinished)
		{
			FPStage.DestroyStageObject(this);
		}
	}

	#endregion	
}

#endregion

#region PellerBomb

// Peller Bomb
public class PellerBomb : FPBase360
{
	// Class ID for State Callbacks
	public static int classID;
	// The object's state machine
	public FPObjectState state;
	[Header("Projectile Settings")]
	// The object's faction, used to avoid object against object collision
	public string faction;
	// The object's explode type upon destruction
	public FPExplodeType explodeType;
	// The object's gravity strength
	public float gravityStrength;
	// If true this object will ignore all terrain collision
	public bool ignoreTerrain;
	// The object's hit box container
	public FPHitBox hbTouch;
	// The object's parent object to avoid collision with if spawned by stage objects like players or other enemies
	[HideInInspector]
	public FPBaseObject parentObject;
	// If true this object has collided with another object
	[HideInInspector]
	public bool collision;
	// The object's animator component
	[HideInInspector]
	public Animator animator;
	// Plays / Destroys all active sound sources attached to this object
	private bool playSounds;
	[Header("Sfx Settings")]
	// The object's sound range, which checks if the object is within camera boundaries to avoid sounds from triggering
	public float soundRange;
	private AudioSource audioChannel;
	// The object's bounce sfx
	public AudioClip sfxBounce;
	// The object's explode sfx
	public AudioClip[ ] sfxExplode;
	public float explodeTimer = -1;

	void Start( )
	{
		GameObject audioSource = new GameObject("PellerBombAudioSource");
		audioSource.transform.parent = this.gameObject.transform;
		audioChannel = audioSource.AddComponent<AudioSource>( );
		audioChannel.clip = sfxBounce;
		audioChannel.playOnAwake = false;
		// Set the object's state to default
		state = new FPObjectState(State_Default);
		// Get the object's animator component
		animator = GetComponent<Animator>();
		// Call base.Start()
		base.Start( );	
		// Register all object data on start
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}
	// Set object parameters on creation
	public override void ObjectCreated( )
	{
		// Set activation mode state to always active
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// Reset collision state to false
		collision = false;
		// Disable attack style state behavior by disabling hit box collider
		hbTouch.enabled = false;
		// Set the object's state to default
		state = new FPObjectState(State_Default);
	}
	// Called every frame
	void Update( )
	{
		// Set the sound volume to the player sound volume
		audioChannel.volume = FPSaveManager.volumeSfx;
		// If the object is within camera boundaries
		if (position.x >= FPCamera.stageCamera.left - soundRange && 
			position.x <= FPCamera.stageCamera.right + soundRange &&
			position.y <= FPCamera.stageCamera.top + soundRange &&
			position.y >= FPCamera.stageCamera.bottom - soundRange)
		{
			// Enable all sound source components
			playSounds = true;
		}
		else
		{
			// Disable all sound source components
			playSounds = false;
		}
		if (FPStage.objectsRegistered && state != null)
		{
			state.Invoke();
		}	
	}
	#region Peller Bomb State

	// Default state
	private void State_Default()
	{
		// Reset animation state to default
		animator.Play("Default");
		// Adjust Y velocity with gravity
		velocity.y += gravityStrength * FPStage.deltaTime;
		// Adjust angle over velocity abs Y
		angle += Mathf.Abs(velocity.y) * 2f + 2f;
		// Execute 360 degree movement with collision
		Process360Movement();
		// If Y velocity is negative and the object is on the ground
		if (velocity.y < 0f && onGround)
        {
            onGround = false;
            velocity.y = 5f;
            if (playSounds)
            {
				audioChannel.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
				audioChannel.Play();
            }
        }
		// Otherwise, if the object is colliding with a horizontal object
		else if (colliderWall != null)
        {
			// Reverse X velocity and multiply it by 1.5
            velocity.x = prevVelocity.x * -1.5f;
            if (playSounds)
            {
				audioChannel.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
				audioChannel.Play();
            }
        }
		// If the explode timer is running
		if (explodeTimer > -1)
		{
			explodeTimer -= FPStage.deltaTime;
			// The hit box opens one frame ahead of the blast, the same as in MacerBall.
			if (explodeTimer <= FPStage.deltaTime)
			{
				hbTouch.enabled = true;
			}
			// If the time reaches 0
			if (explodeTimer < 0)
			{
				// Random.Range with int bounds excludes the upper bound, so any entry of
				// sfxExplode can be picked; the array must not be empty.
				FPAudio.PlaySfx(sfxExplode[ UnityEngine.Random.Range( 0, sfxExplode.Length ) ]);
				CreateExplosion();
				state = new FPObjectState(State_Explode);
				return;
			}
		}
		// Otherwise, when the explode timer is set to -1, enable hit box collider
		else
		{
			hbTouch.enabled = true;
		}
		// Get all player instances and check for collision with the hit box touch collider
		FPBaseObject target = null;
        while (FPStage.ForEach(FPPlayer.classID, ref target))
        {
			FPPlayer player = (FPPlayer)target;
			// If this object is in an attack style state, then get all player instances and check for collision 
			// with the player hit box container
			if (FPCollision.CheckOOBB(this, hbTouch, target, player.hbTouch) &&
				player.invincibilityTime <= 0)
			{
				player.healthDamage += 0.5f;
				player.hurtKnockbackX = velocity.x * 0.6f;
				CreateExplosion();
				// The bomb is only queued for removal here; the shield, collision and terrain
				// checks below still run this frame.
				FPStage.DestroyStageObject(this);
				FPAudio.PlaySfx(sfxExplode[ UnityEngine.Random.Range( 0, sfxExplode.Length ) ]);
			}
		}
		// Get all millashield instances and check for collision with this object's hit block
		FPBaseObject shieldTarget = null;
        while (FPStage.ForEach(MillaShield.classID, ref shieldTarget))
        {
			MillaShield shield = (MillaShield)shieldTarget;
			if (FPCollision.CheckOOBB(this, hbTouch, shieldTarget, shield.hbBlock) &&
				faction != shield.parentObject.faction)
			{
				FPAudio.PlaySfx(shield.sfxBlock);
				velocity.x = 0 - velocity.x;
				velocity.y = 0 - velocity.y;
				// Adopting the shield owner's faction makes later shield checks fail, so each
				// shield deflects the bomb once.
				parentObject = shield.parentObject;
				faction = shield.parentObject.faction;
				FPStage.CreateStageObject(HitBlock.classID, (shield.position.x + position.x) / 2 + UnityEngine.Random.Range(-10f, 10f), (shield.position.y + position.y) / 2 + UnityEngine.Random.Range(-10f, 10f));	
			}
		}
		// When collided with another object
		if (collision)
		{
			CreateExplosion();
			state = new FPObjectState(State_Explode);
			FPAudio.PlaySfx(sfxExplode[ UnityEngine.Random.Range( 0, sfxExplode.Length ) ]);
		}
		// When collided with terrain
		if (!ignoreTerrain && FPCollision.CheckTerrainCircle(this, 12))
		{
			CreateExplosion();
			state = new FPObjectState(State_Explode);
			FPAudio.PlaySfx(sfxExplode[ UnityEngine.Random.Range( 0, sfxExplode.Length ) ]);
		}
	}
	#endregion
	#region Peller Bomb Explode State
	// State that handles exploding
    private void State_Explode()
    {
		// Play explosion animation state
		animator.Play("Explode");
        // Check for hit box collision with the ball hit box touch collider
		FPBaseObject target = null;
        while (FPStage.ForEach(FPPlayer.classID, ref target))
        {
			FPPlayer player = (FPPlayer)target;
			// If collision has occurred and the player isn't invincible
			if (FPCollision.CheckOOBB(this, hbTouch, target, player.hbTouch) &&
				player.invincibilityTime <= 0)
			{
				// Inflict hit damage to player
				player.healthDamage += 1;
				// Send player flying back
				player.hurtKnockbackX = velocity.x * 0.6f;
			}
		}
		// Increment explode timer
        explodeTimer += FPStage.deltaTime;
        // When the explode timer is over or equal to 3 seconds, destroy the object
        if (explodeTimer >= 3f)
        {
            // The explosion phase lasts until explodeTimer, counting up from its small negative
            // value, reaches 3.
            FPStage.DestroyStageObject(this);
        }
    }
	// Create explosion function that spawns the object's type of explosion
	private void CreateExplosion()
	{
		switch (explodeType)
		{
			case FPExplodeType.NONE:
				break;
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
	}
	#endregion	
}

#endregion
