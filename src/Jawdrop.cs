/*
 * An enemy that patrols sideways around where it spawned, drops when a player comes into a box
 * around and below it, then lands, squashes, swings its two side pieces open and turns on an
 * attack hitbox. Update counts down invincibility, runs whichever State_ method the state delegate
 * points to, and adds splashes as the body crosses a water surface. Each state ends by calling
 * InteractWithObjects, which picks a target and handles damage results, and ShaderUpdate, which
 * swaps the flash material. shootTimer and turnTimer are shared by the states, and each state
 * reads them in its own way. Only State_Open checks for respawn.
 */
using UnityEngine;

public class Jawdrop : FPBase360Enemy
{
    /// <summary>
    /// Static, so all Jawdrops share it, and each Start overwrites it with the value returned by
    /// RegisterObjectType.
    /// </summary>
    public static int classID;

    [Header("Jawdrop Settings")]
    public FPWaterSurface targetWaterSurface;
    public Sprite spriteFront;
    public Sprite spriteLeft;
    public Sprite spriteRight;
    public Sprite spriteTaunt;

    public FPChildSprite childLeft;
    public FPChildSprite childRight;

    public float patrolWidth;
    public float patrolHeight;
    public float patrolVelocity;
    public float triggerRangeX;
    public float triggerRangeY;
    public FPHitBox hbAttack;
    public FPHitBox hbSpike;

    public bool respawnEnabled;

    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    [Header("Sfx Settings")]
    public AudioClip sfxFall;
    public AudioClip sfxLand;
    public AudioClip sfxOpen;
    public AudioClip sfxBlock;
    public AudioClip sfxKO;
    public AudioClip sfxExplode;

    /// <summary>
    /// shootTimer starts at 50, so State_Default can trigger a drop as soon as one tick pushes it
    /// past 50. Its meaning changes by state: a cooldown in Default, time since the drop began in
    /// Falling, and the opening timeline in Open. turnTimer is the pause at a patrol edge in
    /// Default and the taunt time in Open.
    /// </summary>
    float turnTimer, flashTime, shootTimer = 50f;
    bool flashing, inWater;

    /// <summary>
    /// spawnPoint stays fixed as the patrol centre and the respawn point. start is overwritten on
    /// landing and is the base height State_Open shakes around.
    /// </summary>
    Vector2 spawnPoint, start;
    FPPlayer targetPlayer;
    SpriteRenderer spriteRenderer;
    bool readyToReset;

    /// <summary>
    /// Draws the weakpoint and attack hitboxes as red rectangles when they are visible, plus a
    /// white box patrolWidth*2 by patrolHeight*2. The box is centred on the current transform
    /// position, not on spawnPoint.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Vector3 a, b;
        a.z = 0;
        b.z = 0;
        if (hbWeakpoint.visible)
        {
            Gizmos.color = new Color(0.75f, 0, 0f, 1f);
            a.x = transform.position.x + hbWeakpoint.left;
            b.x = transform.position.x + hbWeakpoint.right;
            a.y = transform.position.y + hbWeakpoint.top;
            b.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(a, b);

            a.x = transform.position.x + hbWeakpoint.left;
            b.x = transform.position.x + hbWeakpoint.right;
            a.y = transform.position.y + hbWeakpoint.bottom;
            b.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(a, b);

            a.x = transform.position.x + hbWeakpoint.left;
            b.x = transform.position.x + hbWeakpoint.left;
            a.y = transform.position.y + hbWeakpoint.top;
            b.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(a, b);

            a.x = transform.position.x + hbWeakpoint.right;
            b.x = transform.position.x + hbWeakpoint.right;
            a.y = transform.position.y + hbWeakpoint.top;
            b.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(a, b);
        }

        if (hbAttack.visible)
        {
            Gizmos.color = new Color(0.75f, 0, 0f, 1f);
            a.x = transform.position.x + hbAttack.left;
            b.x = transform.position.x + hbAttack.right;
            a.y = transform.position.y + hbAttack.top;
            b.y = transform.position.y + hbAttack.top;
            Gizmos.DrawLine(a, b);

            a.x = transform.position.x + hbAttack.left;
            b.x = transform.position.x + hbAttack.right;
            a.y = transform.position.y + hbAttack.bottom;
            b.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(a, b);

            a.x = transform.position.x + hbAttack.left;
            b.x = transform.position.x + hbAttack.left;
            a.y = transform.position.y + hbAttack.top;
            b.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(a, b);

            a.x = transform.position.x + hbAttack.right;
            b.x = transform.position.x + hbAttack.right;
            a.y = transform.position.y + hbAttack.top;
            b.y = transform.position.y + hbAttack.bottom;
            Gizmos.DrawLine(a, b);
        }

        Gizmos.color = new Color(1, 1, 1, 1f);
        {
            Vector3 center;
            center.z = 0;
            Vector3 size;
            size.z = 1;

            size.y = patrolHeight * 2;
            size.x = patrolWidth * 2;

            center.y = transform.position.y;
            center.x = transform.position.x;
            Gizmos.DrawWireCube(center, size);
        }
    }

    void Start()
    {
        // The prefab references are replaced by new instances, so from here on childLeft and
        // childRight point to this enemy's own pieces, which ShaderUpdate and the states change.
        childLeft = Instantiate(childLeft);
        childLeft.parentObject = this;
        childRight = Instantiate(childRight);
        childRight.parentObject = this;
        spriteRenderer = GetComponent<SpriteRenderer>();

        velocity.x = patrolVelocity;

        spawnPoint.x = transform.position.x;
        spawnPoint.y = transform.position.y;

        start.x = transform.position.x;
        start.y = transform.position.y;

        // The state is set before base.Start runs.
        state = State_Default;

        base.Start();

        classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name);
        objectID = classID;
    }

    void Update()
    {
        if (invincibility > 0)
        {
            invincibility -= FPStage.deltaTime;
        }

        // States run only once the stage has registered its objects, so none of them run on frames
        // before that.
        if (FPStage.objectsRegistered && state != null)
        {
            state();
        }

        if (targetWaterSurface != null)
        {
            // Splashes are skipped while patrolling. Going below the surface y calls CreateSplash
            // with 24 and zeroes the vertical velocity. Rising above it calls CreateSplash with
            // -24. The inWater flag makes each crossing fire once.
            if (state != State_Default)
            {
                if (inWater)
                {
                    if (position.y > targetWaterSurface.transform.position.y)
                    {
                        inWater = false;
                        targetWaterSurface.CreateSplash(position.x, -24);
                        FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
                    }
                }
                else
                {
                    if (position.y < targetWaterSurface.transform.position.y)
                    {
                        inWater = true;
                        targetWaterSurface.CreateSplash(position.x, 24);
                        FPAudio.PlaySfx(targetWaterSurface.sfxSplash);
                        velocity.y = 0;
                    }
                }
            }
        }
    }

    void InteractWithObjects()
    {
        FPBaseObject baseObject = null;
        float distance;
        // Any player closer than 10000 horizontally can win. If no player is found, targetPlayer
        // keeps the one from an earlier call, because it is never cleared.
        float lowestDistance = 10000f;

        // Target the horizontally nearest player
        while (FPStage.ForEach(FPPlayer.classID, ref baseObject))
        {
            distance = Mathf.Abs(baseObject.position.x - position.x);
            if (distance < lowestDistance)
            {
                lowestDistance = distance;
                targetPlayer = (FPPlayer)baseObject;
            }
        }

        // Results from DamageCheck: DAMAGED is a hit that flashes, KILLED is defeat, BLOCKED is a
        // block, FROZEN is freezing; any other value does nothing.
        int hitState;
        hitState = DamageCheck();

        switch (hitState)
        {
            default:
                {
                    break;
                }

            case DAMAGED:
                {
                    flashTime = 2.0f;
                    break;
                }

            case BLOCKED:
                {
                    FPAudio.PlaySfx(sfxBlock);

                    // A block while open starts 25 ticks of the taunt sprite, which State_Open
                    // shows while turnTimer is above zero.
                    if (state == State_Open)
                    {
                        turnTimer = 25;
                    }
                    break;
                }

            case KILLED:
                {
                    flashTime = 2.0f;
                    FPAudio.PlaySfx(sfxKO);
                    state = State_Death;
                    // Keeps the enemy updating off screen, so State_Death runs until it hits
                    // terrain.
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    break;
                }

            case FROZEN:
                {
                    health = 1;
                    state = State_Frozen;
                    break;
                }
        }
    }

    /// <summary>
    /// The flashing flag makes the material swap happen once when flashTime goes above zero and
    /// once when it runs out, not every frame. The body and both child pieces change together.
    /// </summary>
    void ShaderUpdate()
    {
        if (this != null)
        {
            if (flashTime > 0)
            {
                flashTime -= FPStage.deltaTime;

                if (!flashing)
                {
                    GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
                    childLeft.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
                    childRight.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_FLASH];
                    flashing = true;
                }
            }
            else if (flashing)
            {
                GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                childLeft.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                childRight.GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                flashing = false;
            }
        }
    }

    void State_Default()
    {
        // Because shootTimer is a float, shootTimer % 2 lies in [0, 2). This gives a small bob
        // above spawnPoint.y.
        position.y = spawnPoint.y + (shootTimer % 2);
        // Moves only while turnTimer has run out. When it passes spawnPoint.x ± patrolWidth, the
        // velocity is flipped and turnTimer is set to 12. The else branch then shows the front
        // sprite and children until turnTimer counts down. With a patrolVelocity of zero, it stays
        // in the else branch.
        if (turnTimer <= 0 && velocity.x > 0)
        {
            position.x += velocity.x * FPStage.deltaTime;
            spriteRenderer.sprite = spriteRight;
            childLeft.childSprite.enabled = false;
            childRight.childSprite.enabled = false;

            if (position.x > spawnPoint.x + patrolWidth)
            {
                velocity.x *= -1;
                turnTimer = 12;
            }
        }
        else if (turnTimer <= 0 && velocity.x < 0)
        {
            position.x += velocity.x * FPStage.deltaTime;
            spriteRenderer.sprite = spriteLeft;
            childLeft.childSprite.enabled = false;
            childRight.childSprite.enabled = false;

            if (position.x < spawnPoint.x - patrolWidth)
            {
                velocity.x *= -1;
                turnTimer = 12;
            }
        }
        else
        {
            spriteRenderer.sprite = spriteFront;
            childLeft.childSprite.enabled = true;
            childRight.childSprite.enabled = true;
            turnTimer -= FPStage.deltaTime;
        }

        // This resets the block box every frame, which undoes the wide shape State_Open sets.
        hbBlock.left = -20;
        hbBlock.right = 20;
        hbBlock.bottom = 20;
        hbBlock.top = 80;

        shootTimer += FPStage.deltaTime;

        // For example, with triggerRangeX 100 at x=500, a player at x=580 qualifies horizontally.
        // Vertically the player must be above position.y - triggerRangeY and below position.y +
        // 50.
        if (shootTimer > 50 && targetPlayer != null && targetPlayer.position.x > position.x - triggerRangeX && targetPlayer.position.x < position.x + triggerRangeX &&
            targetPlayer.position.y > position.y - triggerRangeY && targetPlayer.position.y < position.y + 50)
        {
            velocity.x = 0;
            spriteRenderer.sprite = spriteFront;
            childLeft.childSprite.enabled = true;
            childRight.childSprite.enabled = true;

            // Keeps the enemy active for the whole fall. shootTimer is reset here so it counts
            // time since the drop began.
            activationMode = FPActivationMode.ALWAYS_ACTIVE;
            shootTimer = 0;
            turnTimer = 0;
            state = State_Falling;
            hbSpike.enabled = true;
            hbBlock.enabled = false;

            FPAudio.PlaySfx(sfxFall);

            // A 64x64 warning that stays on the enemy, with only its top side marked, lasting 60
            // ticks.
            Warning warning = (Warning)FPStage.CreateStageObject(Warning.classID, position.x, position.y);
            warning.parentObject = this;
            warning.warningBoxSize.x = 64;
            warning.warningBoxSize.y = 64;
            warning.top = true;
            warning.left = false;
            warning.right = false;
            warning.bottom = false;
            warning.duration = 60;
            warning.snapToParent = true;
            warning.parentOffset.x = 0;
            warning.parentOffset.y = 0;
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Falling()
    {
        shootTimer += FPStage.deltaTime;

        // For the first 8 ticks velocity.y is left alone, so the enemy hangs before dropping.
        // After that it speeds up by 0.375 per tick until velocity.y reaches -20. The check comes
        // before the subtraction, so the last step can go up to one step past -20.
        if (shootTimer > 8.0f && velocity.y > -20)
        {
            velocity.y -= 0.375f * FPStage.deltaTime;
        }

        position.y += velocity.y * FPStage.deltaTime;
        Process360Movement();

        FPBaseObject baseObject = null;
        while (FPStage.ForEach(FPPlayer.classID, ref baseObject))
        {
            FPPlayer player = (FPPlayer)baseObject;

            if (FPCollision.CheckOOBB(this, hbSpike, baseObject, player.hbTouch) && player.invincibilityTime <= 0)
            {
                // Adds 0.5 damage on every frame of overlap while the player has no invincibility
                // time. (3*player + enemy)/4 puts the spark three quarters of the way toward the
                // player, with ±20 jitter. Adding half of the negative fall speed pushes the
                // player down.
                player.healthDamage += 0.5f;
                FPStage.CreateStageObject(HitSpark.classID, (player.position.x * 3 + position.x) * 0.25f + Random.Range(-20f, 20f), (player.position.y * 3 + position.y) * 0.25f + Random.Range(-20f, 20f));
                player.velocity.y += velocity.y * 0.5f;
            }
        }

        if (onGround)
        {
            // Records the landing spot as the base for State_Open and restarts shootTimer as the
            // opening timeline.
            start.x = position.x;
            start.y = position.y;
            shootTimer = 0;
            FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 12);
            hbSpike.enabled = false;

            for (int i = 0; i < 6; i++)
            {
                Dust dust = (Dust)FPStage.CreateStageObject(Dust.classID, position.x, position.y - 12);
                dust.parentObject = null;
                dust.xOffset = 0;
                dust.yOffset = 0;
                // 0.0174533 converts degrees to radians, so the dust moves along the surface
                // angle. The speed 4 - i*1.6 gives 4, 2.4, 0.8, -0.8, -2.4 and -4, so three puffs
                // go each way.
                dust.velocity = new Vector2(Mathf.Cos(0.0174533f * angle) * (4 - (i * 1.6f)), Mathf.Sin(0.0174533f * angle) * (4 - (i * 1.6f)));
                dust.scale = new Vector3(1, 1, 1);
            }

            state = State_Open;

            FPAudio.PlaySfx(sfxLand);
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Open()
    {
        shootTimer += FPStage.deltaTime;
        velocity.x = 0;
        groundVel = 0;

        if (turnTimer > 0)
        {
            spriteRenderer.sprite = spriteTaunt;
            turnTimer -= FPStage.deltaTime;
        }
        else if (spriteRenderer.sprite != spriteFront)
        {
            spriteRenderer.sprite = spriteFront;
        }

        // The timeline runs by shootTimer. Below 6 it shakes. From 6 to 20 it squashes: at 20,
        // scale.x is 1.28 and scale.y is 0.72. From 20 to 90 it relaxes and opens. From 90 to 97
        // it shakes again and turns on hbAttack.
        if (shootTimer < 6)
        {
            position.y = start.y + Random.Range(-3, 3f);
        }
        else if (shootTimer < 20)
        {
            position.y = start.y;
            scale.x = 1 + ((shootTimer - 6) * 0.02f);
            scale.y = 1 - ((shootTimer - 6) * 0.02f);
        }
        else if (shootTimer < 20 + 70)
        {
            scale.x = Mathf.Max(1, scale.x - 0.04f * FPStage.deltaTime);
            scale.y = Mathf.Min(1, scale.y + 0.04f * FPStage.deltaTime);

            // The swing speed grows with shootTimer: at 20 it is 8 degrees per tick. Min and Max
            // clamp the pieces at ±90, which is what lets the equality test below become true.
            childLeft.angle = Mathf.Min(90, childLeft.angle + (shootTimer) * 0.4f * FPStage.deltaTime);
            childRight.angle = Mathf.Max(-90, childRight.angle - (shootTimer) * 0.4f * FPStage.deltaTime);

            if (childLeft.angle == 90)
            {
                // Jumping shootTimer to 90 ends the opening phase at once. The block box then
                // becomes a wide, flat slab of 160 by 40.
                shootTimer = 90;
                FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 5);
                hbBlock.left = -80;
                hbBlock.right = 80;
                hbBlock.bottom = -20;
                hbBlock.top = 20;
                hbBlock.enabled = true;
                FPAudio.PlaySfx(sfxOpen);
            }
        }
        else if (shootTimer < 97)
        {
            position.y = start.y + Random.Range(-3, 3f);
            hbAttack.enabled = true;
        }

        FPBaseObject baseObject = null;
        while (FPStage.ForEach(FPPlayer.classID, ref baseObject))
        {
            FPPlayer player = (FPPlayer)baseObject;

            // Overlapping hbAttack hurts the player, but not when the player also overlaps the
            // weakpoint. A hit also stops any downward motion of the player.
            if (FPCollision.CheckOOBB(this, hbAttack, baseObject, player.hbTouch) && !FPCollision.CheckOOBB(this, hbWeakpoint, baseObject, player.hbTouch) && player.invincibilityTime <= 0)
            {
                player.healthDamage += 0.5f;
                FPStage.CreateStageObject(HitSpark.classID, (player.position.x * 3 + position.x) * 0.25f + Random.Range(-20f, 20f), (player.position.y * 3 + position.y) * 0.25f + Random.Range(-20f, 20f));
                player.velocity.y = Mathf.Max(player.velocity.y, 0);
            }
        }

        Process360Movement();
        InteractWithObjects();
        ShaderUpdate();

        if (respawnEnabled)
        {
            float stageLeft = FPCamera.stageCamera.left;
            float stageRight = FPCamera.stageCamera.right;
            float stageTop = FPCamera.stageCamera.top;
            float stageBottom = FPCamera.stageCamera.bottom;

            // Counts as far once it is more than 100 beyond the activation range sideways or 400
            // vertically. The reset happens on the first frame it is back inside, so it happens
            // out of view rather than in front of the player.
            if (position.x < stageLeft - activationRange.x - 100 || position.x > stageRight + activationRange.x + 100 || position.y > stageTop + activationRange.y + 400 || position.y < stageBottom - activationRange.y - 400)
            {
                readyToReset = true;
            }
            else if (readyToReset == true)
            {
                readyToReset = false;
                activationMode = FPActivationMode.XY_RANGE;
                childLeft.angle = 0;
                childRight.angle = 0;
                scale.x = 1;
                scale.y = 1;
                angle = 0;
                onGround = false;
                velocity.x = patrolVelocity;
                velocity.y = 0;
                // shootTimer is 0 here, not 50, so after respawning it must patrol for 50 ticks
                // before it can drop again.
                shootTimer = 0;
                turnTimer = 0;
                position.x = spawnPoint.x;
                position.y = spawnPoint.y;
                inWater = false;
                hbAttack.enabled = false;

                state = State_Default;
            }
        }
    }

    void State_Frozen()
    {
        // The frozen flag means the ice block pieces are created only on the first tick that
        // freezeTimer is above zero.
        if (!frozen)
        {
            if (freezeTimer > 0)
            {
                // Spawn an iceblock around this enemy
                iceBlockBack = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCKBACK]);
                iceBlockBack.parentObject = this;
                iceBlockBack.yOffset = 6;
                iceBlock = Instantiate(FPResources.childSprite[FPResources.CHILDSPRITE_ICEBLOCK]);
                iceBlock.parentObject = this;
                iceBlock.yOffset = 6;

                frozen = true;
            }
        }

        InteractWithObjects();
        ShaderUpdate();
    }

    void State_Death()
    {
        // Falls under gravity of 0.3 per tick without Process360Movement, until a circle of radius
        // 24 touches terrain.
        velocity.y -= 0.3f * FPStage.deltaTime;
        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

        if (FPCollision.CheckTerrainCircle(this, 24))
        {
            // Shuffle the debris sprites array so it's in a random order.
            for (int i = 0; i < debrisSprites.Length; i++)
            {
                Sprite sprite = debrisSprites[i];

                int randomSlot = Random.Range(i, debrisSprites.Length);
                debrisSprites[i] = debrisSprites[randomSlot];
                debrisSprites[randomSlot] = sprite;
            }

            // Spawn the shuffled debris sprites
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

    void Action_Debris(int spriteIndex)
    {
        Debris debris;
        debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        // Max keeps the four calls from stacking the shake above 10.
        FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
        // With 4 sprites, the base speeds by index are -6, -2, 2 and 6, plus or minus 8 of
        // randomness, so the pieces fan out from left to right. Pieces with more sideways speed
        // get less upward speed. For example, vx = 10 gives vy from 0.5 to 12.5.
        debris.velocity.x = Random.Range(-8f, 8f) - 8 + ((spriteIndex + 0.5f) * (16.0f / debrisSprites.Length));
        debris.velocity.y = Random.Range(8f, 20f) - (Mathf.Abs(debris.velocity.x) * 0.75f);
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = debrisSprites[spriteIndex];
        debris.playSound = true;
    }
}
