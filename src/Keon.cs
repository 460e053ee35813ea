/*
 * Runs a burrowing enemy as a chain of state delegates that Update calls each frame once the stage
 * has registered its objects. The enemy stays buried until a player enters a rectangle around it,
 * then rises out of the ground, lands, and walks toward the nearest player, jumping when it meets
 * a wall. Walk, Jump, Land and Frozen handle damage through InteractWithObjects, while the death
 * state calls DamageCheck itself and ends in debris and an explosion when it touches terrain. The
 * start pose captured in Start is used by the rising state and by the walk state's respawn reset.
 * Flash timing, water entry and exit, and facing are kept in fields that are updated alongside the
 * state.
 */
using System;
using UnityEngine;

public class Keon : FPBase360Enemy
{
    /// <summary>
    /// Type id returned by FPStage.RegisterObjectType. It is static, so every instance shares it,
    /// and each Start overwrites it with the value returned.
    /// </summary>
    public static int classID;

    //Keon Settings

    [Header("Keon Settings")]
    public Vector2 detectRange;
    /// <summary>
    /// Optional. When null, Keon never enters water, never splashes and never uses the weaker
    /// in-water gravity.
    /// </summary>
    public FPWaterSurface targetWaterSurface;
    public FPHitBox hbAttack;
    /// <summary>
    /// When true, State_Walk puts the enemy back at its start pose and in the buried state after it
    /// leaves the padded camera bounds and then comes back inside them.
    /// </summary>
    public bool respawnEnabled;

    //Components

    [HideInInspector] public Animator animator;
    [HideInInspector] public SpriteRenderer spriteRenderer;

    //Sfx

    [Header("Sfx Settings")]
    public AudioClip sfxBurrow;
    public AudioClip sfxWalk;
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    //Debris

    [Header("Debris Sprites")]
    public Sprite digSprite;
    /// <summary>
    /// Shuffled in place on each death, so the order keeps whatever the last shuffle left. The
    /// array length also sets how widely the debris spreads sideways.
    /// </summary>
    public Sprite[] debrisSprites = new Sprite[4];

    //Private Vars

    private float genericTimer;
    private Vector2 start;
    private FPDirection startDirection;
    private float startAngle;
    /// <summary>
    /// Remaining flash time in stage time units. ShaderUpdate counts it down and keeps the flash
    /// material on while it is positive.
    /// </summary>
    private float flashTime;
    /// <summary>
    /// Tracks whether the flash material is applied, so the material is swapped only when the flash
    /// starts or ends, not every frame.
    /// </summary>
    private bool flashing;
    /// <summary>
    /// Set while the enemy is outside the padded camera bounds. The reset runs on the first walk
    /// frame back inside them.
    /// </summary>
    private bool readyToReset;
    /// <summary>
    /// True while the enemy is below the water surface. Update sets and clears it, and Walk and
    /// Jump read it to pick the weaker gravity.
    /// </summary>
    private bool inWater;

    // FUNCTIONS

    void OnDrawGizmosSelected()
    {
        Vector3 posA = new Vector3();
        posA.z = 0;
        Vector3 posB = new Vector3();
        posB.z = 0;

        //Weakpoint Hitbox

        if (hbWeakpoint.visible == true)
        {
            Gizmos.color = new Color(0.75F, 0F, 0F, 1F);
            posA.x = transform.position.x + hbWeakpoint.left;
            posB.x = transform.position.x + hbWeakpoint.right;
            posA.y = transform.position.y + hbWeakpoint.top;
            posB.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(posA, posB);
            posA.x = transform.position.x + hbWeakpoint.left;
            posB.x = transform.position.x + hbWeakpoint.right;
            posA.y = transform.position.y + hbWeakpoint.bottom;
            posB.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(posA, posB);
            posA.x = transform.position.x + hbWeakpoint.left;
            posB.x = transform.position.x + hbWeakpoint.left;
            posA.y = transform.position.y + hbWeakpoint.top;
            posB.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(posA, posB);
            posA.x = transform.position.x + hbWeakpoint.right;
            posB.x = transform.position.x + hbWeakpoint.right;
            posA.y = transform.position.y + hbWeakpoint.top;
            posB.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(posA, posB);
        }

        //Attack Hitbox

        if (hbAttack.visible == true)
        {
            Gizmos.color = new Color(1, 0.5F, 0, 1);
            posA.x = transform.position.x + hbAttack.left;
            posB.x = transform.position.x + hbAttack.right;
            posA.y = transform.position.y + hbAttack.top;
            posB.y = transform.position.y + hbAttack.top;
            Gizmos.DrawLine(posA, posB);
            posA.x = transform.position.x + hbAttack.left;
            posB.x = transform.position.x + hbAttack.right;
            posA.y = transform.position.y + hbAttack.bottom;
            posB.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(posA, posB);
            posA.x = transform.position.x + hbAttack.left;
            posB.x = transform.position.x + hbAttack.left;
            posA.y = transform.position.y + hbAttack.top;
            posB.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(posA, posB);
            posA.x = transform.position.x + hbAttack.right;
            posB.x = transform.position.x + hbAttack.right;
            posA.y = transform.position.y + hbAttack.top;
            posB.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(posA, posB);
        }

        //Body Hitbox

        if (hbBlock.visible == true)
        {
            Gizmos.color = new Color(0, 0.75F, 0, 1);
            posA.x = transform.position.x + hbBlock.left;
            posB.x = transform.position.x + hbBlock.right;
            posA.y = transform.position.y + hbBlock.top;
            posB.y = transform.position.y + hbBlock.top;
            Gizmos.DrawLine(posA, posB);
            posA.x = transform.position.x + hbBlock.left;
            posB.x = transform.position.x + hbBlock.right;
            posA.y = transform.position.y + hbBlock.bottom;
            posB.y = transform.position.y + hbBlock.bottom;
            Gizmos.DrawLine(posA, posB);
            posA.x = transform.position.x + hbBlock.left;
            posB.x = transform.position.x + hbBlock.left;
            posA.y = transform.position.y + hbBlock.top;
            posB.y = transform.position.y + hbBlock.bottom;
            Gizmos.DrawLine(posA, posB);
            posA.x = transform.position.x + hbBlock.right;
            posB.x = transform.position.x + hbBlock.right;
            posA.y = transform.position.y + hbBlock.top;
            posB.y = transform.position.y + hbBlock.bottom;
            Gizmos.DrawLine(posA, posB);
        }

        //Detect Area

        Gizmos.color = new Color(1, 1, 1, 1);
        Vector3 detectCenter = new Vector3();
        detectCenter.z = 0;
        Vector3 detectSize = new Vector3();
        detectSize.z = 1;
        // detectRange holds half-extents, so the box is doubled to cover the full trigger area.
        detectSize.y = detectRange.y * 2;
        detectSize.x = detectRange.x * 2;
        detectCenter.y = transform.position.y;
        detectCenter.x = transform.position.x;
        Gizmos.DrawWireCube(detectCenter, detectSize);
    }

    /// <summary>
    /// Saves the placed position, direction and angle for the rise and respawn code, starts buried,
    /// and after base.Start registers the type to get the shared id.
    /// </summary>
    void Start()
    {
        start.x = transform.position.x;
        start.y = transform.position.y;
        startDirection = direction;
        startAngle = angle;
        state = State_Default;
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
    }

    void Update()
    {
        // Invincibility counts down in every state, including death and frozen. AttackUpdate stays
        // off until it reaches zero, and State_Walk skips movement while it is above 1.
        if (invincibility > 0)
        {
            invincibility -= FPStage.deltaTime;
        }

        //Update State
        if (FPStage.objectsRegistered == true)
        {
            // No state logic runs until the stage reports that its objects are registered.
            if (state != null)
            {
                state();
            }
        }

        //Update Facing
        if (direction == FPDirection.FACING_LEFT)
        {
            // Facing is shown by flipping the horizontal scale, with -1 for left.
            scale.x = -1;
        }
        else
        {
            scale.x = 1;
        }

        //Update Water State
        if (targetWaterSurface != null)
        {
            // The buried state is skipped, so a spawn point below the surface counts as a water
            // entry only after the enemy leaves State_Default.
            if (state != State_Default)
            {
                if (inWater == false)
                {
                    if (position.y < targetWaterSurface.transform.position.y)
                    {
                        inWater = true;
                        targetWaterSurface.CreateSplash(position.x, 24);
                        FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
                        // Entering water cancels the current vertical speed at the surface. The
                        // splash argument is 24 on entry and -24 on exit.
                        velocity.y = 0;
                    }
                }
                else
                {
                    if (position.y > targetWaterSurface.transform.position.y)
                    {
                        inWater = false;
                        targetWaterSurface.CreateSplash(position.x, -24);
                        FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns the DamageCheck result into a reaction. A kill sets 20 units of invincibility, which
    /// also stops contact damage, and switches to the falling death state. A freeze leaves one hit
    /// point and pauses the animator.
    /// </summary>
    void InteractWithObjects()
    {

        switch (DamageCheck())
        {
            case DAMAGED:
                flashTime = 2;
                break;

            case KILLED:
                flashTime = 2;
                animator.Play("Default");
                FPAudio.PlaySfx(sfxKO);
                state = State_Death;
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                invincibility = 20;
                break;

            case FROZEN:
                health = 1;
                state = State_Frozen;
                animator.speed = 0;
                break;
        }
    }

    void ShaderUpdate()
    {
        // Unity's overloaded equality treats a destroyed object as null. State_Death calls this
        // method right after DestroyStageObject.
        if (this != null)
        {
            if (flashTime > 0)
            {
                flashTime -= FPStage.deltaTime;
                if (flashing == false)
                {
                    GetComponentInChildren<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
                    flashing = true;
                }

            }
            else if (flashing == true)
            {
                GetComponentInChildren<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                flashing = false;
            }
        }
    }

    /// <summary>
    /// Deals contact damage through hbAttack to every player whose touch box overlaps it, but only
    /// while Keon's own invincibility has run out.
    /// </summary>
    void AttackUpdate()
    {
        if (invincibility <= 0)
        {
            FPBaseObject playerObject = null;
            while (FPStage.ForEach(FPPlayer.classID, ref playerObject) == true)
            {
                FPPlayer player = (FPPlayer)playerObject;
                if (FPCollision.CheckOOBB(this, hbAttack, playerObject, player.hbTouch) == true)
                {
                    if (player.invincibilityTime <= 0)
                    {
                        // Adds half a point of pending damage on each frame of overlap while the
                        // player is not invincible.
                        player.healthDamage += 0.5f;
                        // The spark sits three quarters of the way from Keon to the player, with
                        // up to ±20 jitter. For example, a player at x=100 and Keon at x=0 give
                        // (300+0)*0.25 = 75.
                        FPStage.CreateStageObject(HitSpark.classID, (player.position.x * 3 + position.x) * 0.25f + UnityEngine.Random.Range(-20F, 20F), (player.position.y * 3 + position.y) * 0.25f + UnityEngine.Random.Range(-20F, 20F));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns to face the player nearest by horizontal distance only. Because the comparison is
    /// strict, the first player found wins a tie. Players 10000 or more away, no players, or being
    /// frozen leave the direction unchanged.
    /// </summary>
    void Pursue()
    {
        FPBaseObject playerObject = null;
        float detectedPlayerDistance = 10000;
        while (FPStage.ForEach(FPPlayer.classID, ref playerObject) == true)
        {
            float playerDistance = UnityEngine.Mathf.Abs(playerObject.position.x - position.x);
            if (frozen == false)
            {
                if (playerDistance < detectedPlayerDistance)
                {
                    detectedPlayerDistance = playerDistance;
                    if (playerObject.position.x < position.x)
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
    }

    /// <summary>
    /// Holds the first Burrow frame with the animator stopped. The body box is solid and the
    /// weakpoint is off, and no damage is checked here, but AttackUpdate still hurts players by
    /// contact.
    /// </summary>
    void State_Default()
    {
        animator.Play("Burrow", -1, 0);
        animator.speed = 0;
        hbBlock.enabled = true;
        hbWeakpoint.enabled = false;
        AttackUpdate();

        FPBaseObject playerObject = null;
        while (FPStage.ForEach(FPPlayer.classID, ref playerObject) == true)
        {
            // Strict comparisons on both axes, so a player exactly on the edge of the rectangle
            // does not trigger the rise.
            if (playerObject.position.x < position.x + detectRange.x && playerObject.position.x > position.x - detectRange.x && playerObject.position.y < position.y + detectRange.y && playerObject.position.y > position.y - detectRange.y)
            {
                if (direction == FPDirection.FACING_LEFT)
                {
                    // This ±600 offset is replaced on the next state call, because State_Appear
                    // sets the position from start on its first frame.
                    position.x = start.x + 600;
                }
                else
                {
                    position.x = start.x - 600;
                }
                position.y = start.y + 600;
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                WhiteBurst burst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, start.x, start.y);
                burst.scale.x = 1;
                burst.scale.y = 1;
                hbWeakpoint.enabled = true;
                genericTimer = 0;
                FPAudio.PlaySfx(sfxBurrow);
                state = State_Appear;
            }
        }
    }

    /// <summary>
    /// Rises from start toward angle+90, which is straight up for angle 0 (cos 90 = 0, sin 90 = 1).
    /// With delta time 1 the timer runs 0, 3, …, 63, 66. The body is drawn at the value before each
    /// step, so the last rise frame is at 63 and the next call switches to Land.
    /// </summary>
    void State_Appear()
    {
        AttackUpdate();
        if (genericTimer < 64)
        {
            animator.Play("Burrow");
            animator.speed = 1;

            float riseAngle = angle + 90;
            float riseDistance = Mathf.Min(genericTimer, 64);

            genericTimer += 3 * FPStage.deltaTime;
            position.x = start.x + Mathf.Cos(Mathf.Deg2Rad * riseAngle) * riseDistance;
            position.y = start.y + Mathf.Sin(Mathf.Deg2Rad * riseAngle) * riseDistance;
        }
        else
        {
            state = State_Land;
            // Land restarts from frame 0 so that State_Land can wait for its normalized time to
            // reach 1.
            animator.Play("Land", -1, 0);
        }
    }

    /// <summary>
    /// Keon can be hurt while landing but deals no contact damage, since AttackUpdate is not called
    /// here. It walks once the Land animation has played through once.
    /// </summary>
    void State_Land()
    {
        hbBlock.enabled = false;
        hbWeakpoint.enabled = true;
        InteractWithObjects();
        ShaderUpdate();

        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            state = State_Walk;
        }
    }

    void State_Walk()
    {
        animator.Play("Walk");
        // Walk animation speed follows ground speed with a floor of 0.5. For example, a groundVel
        // of 5 gives 1.75.
        animator.speed = Mathf.Max(0.5f, Mathf.Abs(groundVel) * 0.35F);
        hbBlock.enabled = false;
        hbWeakpoint.enabled = true;
        InteractWithObjects();
        ShaderUpdate();
        AttackUpdate();
        // Movement pauses while more than one unit of invincibility remains after a hit.
        if (invincibility <= 1)
        {
            Process360Movement();
        }

        //Drift Movement

        angle = groundAngle;
        Pursue();

        if (direction == FPDirection.FACING_LEFT)
        {
            // Ground speed changes by 0.25 per time unit toward ±5, so turning around from 5 to -5
            // takes 40 units.
            groundVel = Mathf.Max(groundVel - 0.25f * FPStage.deltaTime, -5);
        }
        else
        {
            groundVel = Mathf.Min(groundVel + 0.25f * FPStage.deltaTime, 5);
        }

        if (colliderWall != null)
        {
            // Hitting a wall reverses the previous frame's ground speed and sets an upward speed
            // of 9. State_Jump does not move the body until the Jump animation has finished.
            groundVel = -prevGroundVel;
            state = State_Jump;
            animator.Play("Jump");
            animator.speed = 1;
            velocity.y = 9;
            onGround = false;
        }

        //Air Behaviour

        if (onGround == true)
        {
            velocity.y = 0;
        }
        else
        {
            // While airborne the body moves by its own vertical speed, with gravity of 0.375 that
            // is halved in water.
            position.y += velocity.y * FPStage.deltaTime;

            if (inWater == false)
            {
                velocity.y -= 0.375f * FPStage.deltaTime;
            }
            else
            {
                velocity.y -= 0.1875f * FPStage.deltaTime;
            }
        }

        //Reset Position

        if (respawnEnabled == true)
        {
            float l = FPCamera.stageCamera.left;
            float r = FPCamera.stageCamera.right;
            float t = FPCamera.stageCamera.top;
            float b = FPCamera.stageCamera.bottom;

            // The camera edges are padded outward by the activation range less 40. Being past any
            // edge arms the reset.
            if (position.x < l - activationRange.x + 40)
            {
                readyToReset = true;
            }
            else if (position.x > r + activationRange.x - 40)
            {
                readyToReset = true;
            }
            else if (position.y > t + activationRange.y - 40)
            {
                readyToReset = true;
            }
            else if (position.y < b - activationRange.y + 40)
            {
                readyToReset = true;
            }
            else if (readyToReset == true)
            {
                // Runs on the first frame back inside the padded bounds. It restores the saved
                // pose, clears all speeds and returns to the buried state, so the enemy can
                // trigger again.
                readyToReset = false;
                position.x = start.x;
                position.y = start.y;
                velocity.x = 0;
                velocity.y = 0;
                groundVel = 0;
                direction = startDirection;
                angle = startAngle;
                state = State_Default;
            }
        }
    }

    /// <summary>
    /// Holds still until the Jump animation finishes, then steers velocity.x toward ±5 by 0.25 per
    /// unit. Ground speed is kept at zero while airborne, and touching the ground goes back through
    /// Land to Walk.
    /// </summary>
    void State_Jump()
    {
        hbBlock.enabled = false;
        hbWeakpoint.enabled = true;
        InteractWithObjects();
        ShaderUpdate();
        AttackUpdate();
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            Process360Movement();

            //Air Control

            if (direction == FPDirection.FACING_LEFT)
            {
                velocity.x = Mathf.Max(velocity.x - 0.25f * FPStage.deltaTime, -5);
            }
            else
            {
                velocity.x = Mathf.Min(velocity.x + 0.25f * FPStage.deltaTime, 5);
            }
            groundVel = 0;

            //Air Behaviour

            if (onGround == true)
            {
                velocity.y = 0;
                animator.Play("Land", -1, 0);
                state = State_Land;
            }
            else
            {
                position.y += velocity.y * FPStage.deltaTime;

                if (inWater == false)
                {
                    velocity.y -= 0.375f * FPStage.deltaTime;
                }
                else
                {
                    velocity.y -= 0.1875f * FPStage.deltaTime;
                }
            }
        }
    }

    /// <summary>
    /// Spawns the back and front ice sprites once, when freezeTimer is positive and frozen is still
    /// false. Setting frozen stops them being spawned again. After that it only checks damage and
    /// updates the flash.
    /// </summary>
    void State_Frozen()
    {
        if (frozen == false)
        {
            if (freezeTimer > 0)
            {
                iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
                iceBlockBack.parentObject = this;
                iceBlockBack.yOffset = 6;
                // A sorting order of -2 draws the back half of the ice block behind the sprite.
                iceBlockBack.GetComponent<SpriteRenderer>().sortingOrder = -2;
                iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
                iceBlock.parentObject = this;
                iceBlock.yOffset = 6;
                frozen = true;
            }
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    /// <summary>
    /// Falls under 0.3 gravity along its current velocity and spins by deathSpinSpeed each call,
    /// which is not scaled by delta time. Another kill restarts the flash and KO sound and clears
    /// frozen, and a freeze moves to State_Frozen.
    /// </summary>
    void State_Death()
    {
        //Movement

        velocity.y -= 0.3f * FPStage.deltaTime;
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;
        angle -= deathSpinSpeed;

        switch (DamageCheck())
        {
            case KILLED:
                flashTime = 2;
                FPAudio.PlaySfx(sfxKO);
                frozen = false;
                break;
            case FROZEN:
                health = 1;
                state = State_Frozen;
                animator.speed = 0;
                break;
        }

        //Ground Behaviour

        if (FPCollision.CheckTerrainCircle(this, 24) == true)
        {
            //Shuffle the debris sprites (Knuth shuffle).
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Sprite sprite = debrisSprites[i];
                int randomIndex = UnityEngine.Random.Range(i, debrisSprites.Length);
                debrisSprites[i] = debrisSprites[randomIndex];
                debrisSprites[randomIndex] = sprite;
            }
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Action_Debris(i);
            }
            FPStage.CreateStageObject(Shade.classID, position.x, position.y);
            FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
            FPStage.DestroyStageObject(this);
            FPAudio.PlaySfx(sfxExplode);
        }
        ShaderUpdate();
    }

    /// <summary>
    /// Spreads the pieces across slots. With 4 sprites the base horizontal speed is -8 + (i+0.5)*4,
    /// giving -6, -2, 2 and 6, plus a random ±8. Vertical speed is a random 8 to 20 minus three
    /// quarters of |vx|, so vx = -6 gives 3.5 to 15.5.
    /// </summary>
    void Action_Debris(int spriteIndex)
    {
        // Screen shake is raised to at least 10 and never lowered.
        FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
        Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + (spriteIndex + 0.5F) * (16f / debrisSprites.Length);
        debris.velocity.y = UnityEngine.Random.Range(8F, 20F) - Mathf.Abs(debris.velocity.x) * 0.75F;
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = debrisSprites[spriteIndex];
        debris.playSound = true;
    }
}
