/*
 * A breakable plant block enemy that can also drop from a height. Update counts down
 * invincibility, runs the current state, mirrors the sprite by direction and then runs FallCheck.
 * State_Default breaks the block when a LineCutter's attack touches hbWeakpoint or DamageCheck
 * reports KILLED; State_Death spawns debris, leaves and smoke once and moves to State_Inactive,
 * which can restore the block after the camera goes far away and comes back. FallCheck waits for
 * the linked PlantBlockFallTrigger, drops the block by fallDistance, and breaks it if a player
 * overlaps hbWeakpoint when it lands.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Random = UnityEngine.Random;
using Rng = System.Random;

public class PlantBlock : FPBaseEnemy
{
    public static int classID = -1;

    public bool respawnEnabled;
    /// <summary>
    /// Set once the block is far off-screen; the respawn only happens after that.
    /// </summary>
    private bool readyToReset;
    [Header("Sfx Settings")]
    public AudioClip sfxHit;
    public Sprite leafSprite;
    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    //Crash Fall
    public PlantBlockFallTrigger fallTrigger;
    /// <summary>
    /// Only negative values move the block; the landing spot is startY + fallDistance.
    /// </summary>
    public float fallDistance;
    private bool isFalling;
    /// <summary>
    /// The drop can only start while the block is exactly at this height.
    /// </summary>
    private float startY;
    private float accel;

    #region init
    private void OnDrawGizmosSelected()
    {
        Vector3 p1;
        Vector3 p2;
        p1.z = 0;
        p2.z = 0;
        if (hbWeakpoint.visible == true)
        {
            Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.0f);
            p1.x = transform.position.x + hbWeakpoint.left;
            p2.x = transform.position.x + hbWeakpoint.right;
            p1.y = transform.position.y + hbWeakpoint.top;
            p2.y = transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(p1, p2);
            p1.x = transform.position.x + hbWeakpoint.left;
            p2.x = transform.position.x + hbWeakpoint.right;
            p1.y = transform.position.y + hbWeakpoint.bottom;
            p2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(p1, p2);
            p1.x = transform.position.x + hbWeakpoint.left;
            p2.x = transform.position.x + hbWeakpoint.left;
            p1.y = transform.position.y + hbWeakpoint.top;
            p2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(p1, p2);
            p1.x = transform.position.x + hbWeakpoint.right;
            p2.x = transform.position.x + hbWeakpoint.right;
            p1.y = transform.position.y + hbWeakpoint.top;
            p2.y = transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(p1, p2);
        }
    }

    private void OnDrawGizmos()
    {
        // Shows where the block will land, sized by its box collider.
        if (fallDistance != 0)
        {
            BoxCollider2D collider = GetComponent<BoxCollider2D>();
            Gizmos.color = new Color(0.75f, 0.5f, 0.0f, 1.0f);
            Gizmos.DrawWireCube(transform.position + new Vector3(0, fallDistance, 0), new Vector3(collider.size.x, collider.size.y, 0));
        }
    }

    private void Start()
    {
        startY = transform.position.y;
        state = State_Default;

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
    }

    private void Update()
    {
        if (invincibility > 0)
            invincibility -= FPStage.deltaTime;

        if (FPStage.objectsRegistered)
        {
            if (state != null)
                state();
        }

        // Mirrors the sprite by facing.
        if (direction == FPDirection.FACING_LEFT)
            scale.x = -1.0f;
        else
            scale.x = 1.0f;

        FallCheck();
    }

    private void InteractWithObjects()
    {
        // A DAMAGED result gets no reaction; only KILLED breaks the block.
        int hitState = DamageCheck();
        switch (hitState)
        {
            case DAMAGED: //Knockback
                break;
            case KILLED: //Death
                FPAudio.PlayStaticSfx(sfxHit);
                // Pushes the broken block 0.1 further back on z; the respawn takes it forward
                // again.
                transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.1f);
                state = State_Death;
                break;
        }
    }
    #endregion

    private void State_Default()
    {
        //Special LineCutter weakpoint
        if (FPStage.FindObjectType("LineCutter") > -1)
        {
            FPBaseObject currentObject = null;
            while (FPStage.ForEach(LineCutter.classID, ref currentObject))
            {
                LineCutter cutter = (LineCutter)currentObject;

                if (FPCollision.CheckOOBB(this, hbWeakpoint, currentObject, cutter.hbAttack))
                {
                    FPAudio.PlayStaticSfx(sfxHit);
                    transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.1f);
                    state = State_Death;
                }
            }
        }

        // Still runs in the frame a cutter breaks the block; the new state takes effect next
        // frame.
        InteractWithObjects();
    }

    private void State_Death()
    {
        //Shuffle the debris sprites
        Sprite sprite;
        int index;
        // Each slot i is swapped with a random slot from i to the end; the int Random.Range
        // excludes its max, e.g. with 4 sprites slot 0 picks 0..3.
        for (int i = 0; i < debrisSprites.Length; ++i)
        {
            sprite = debrisSprites[i];
            index = Random.Range(i, debrisSprites.Length);
            debrisSprites[i] = debrisSprites[index];
            debrisSprites[index] = sprite;
        }

        for (int i = 0; i < debrisSprites.Length; ++i)
            Action_Debris(i);

        // The 16 leaves go round the 8 directions 22.5, 67.5 ... 337.5 degrees twice, with speed
        // rising from 2 to 5.75, so the second round flies faster.
        for (int i = 0; i < 16; ++i)
        {
            FallingLeaf leaf = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, (position.x + Mathf.Cos(Mathf.Deg2Rad * (i * 45 + 22.5f)) * 12), position.y + Mathf.Sin(Mathf.Deg2Rad * (i * 45 + 22.5f)) * 12);
            leaf.leafSprite = leafSprite;
            leaf.floatingSpeed = new Vector2(Mathf.Cos(Mathf.Deg2Rad * (i * 45 + 22.5f)) * (2 + i * 0.25f), Mathf.Sin(Mathf.Deg2Rad * (i * 45 + 22.5f)) * (2 + i * 0.25f));
            leaf.duration = UnityEngine.Random.Range(50f, 100f);
        }

        FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);

        // Off, dimmed and always active, so State_Inactive keeps running while far from the
        // camera.
        GetComponent<BoxCollider2D>().enabled = false;
        GetComponent<SpriteRenderer>().color = new Color(0.2f, 0.35f, 0.35f, 1.0f);
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
        // Death effects happen once, since the state is left straight away.
        state = State_Inactive;
    }

    private void State_Inactive()
    {
        if (respawnEnabled)
        {
            float cameraLeft = FPCamera.stageCamera.left;
            float cameraRight = FPCamera.stageCamera.right;
            float cameraTop = FPCamera.stageCamera.top;
            float cameraBottom = FPCamera.stageCamera.bottom;
            // Off-screen means beyond a camera edge by activationRange plus 100 on any side;
            // larger y is up.
            if (position.x < cameraLeft - activationRange.x - 100 || position.x > cameraRight + activationRange.x + 100
                || position.y > cameraTop + activationRange.y + 100 || position.y < cameraBottom - activationRange.y - 100)
            {
                readyToReset = true;
            }
            else if (readyToReset)
            {
                readyToReset = false;
                activationMode = FPActivationMode.XY_RANGE;
                GetComponent<BoxCollider2D>().enabled = true;
                GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                // One hit breaks the block again.
                health = 1;
                transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.1f);
                state = State_Default;
            }
        }
    }

    private void Action_Debris(int spriteIndex)
    {
        Glass debris = (Glass)FPStage.CreateStageObject(Glass.classID, position.x, position.y);
        // Debris spreads across the sprites: with 4 pieces the base x speeds are -6, -2, 2 and 6,
        // each plus a random -8..8.
        debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + (spriteIndex + 0.5f) * (16.0f / debrisSprites.Length);
        // Upward speed is 8..20, less for pieces flung far sideways, e.g. vx 8 takes off 6.
        debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
        // Negative gravity pulls the debris down.
        debris.gravityStrength = -0.7f;
        debris.debrisSprite = debrisSprites[spriteIndex];
    }

    private void FallCheck()
    {
        if (!isFalling)
        {
            // position.y only equals startY before the drop, so a landed block does not fall again
            // although the trigger stays active.
            if (position.y == startY
                && fallTrigger != null)
            {
                if (fallTrigger.active)
                {
                    isFalling = true;
                    GetComponent<BoxCollider2D>().enabled = false;
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                }
            }
        }
        else
        {
            if (fallDistance < 0
                && position.y > startY + fallDistance)
            {
                // accel grows 0.3 per deltaTime up to 15 downward, e.g. -15 after 50 units; it is
                // added to y once per frame.
                accel -= 0.3f * FPStage.deltaTime;
                if (accel < -15f)
                    accel = -15f;

                // Never drops below the landing height.
                position.y = Mathf.Max(position.y + accel, startY + fallDistance);
                if (position.y <= startY + fallDistance)
                {
                    accel = 0;

                    FallingLeaf leaf = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, position.x, position.y - 12);
                    // A float from 0 to 16 gives any direction and a speed from 2 to 6 for the
                    // single landing leaf.
                    float i = Random.Range(0f, 16f);
                    leaf.leafSprite = leafSprite;
                    leaf.floatingSpeed = new Vector2(Mathf.Cos(Mathf.Deg2Rad * (i * 45 + 22.5f)) * (2 + i * 0.25f), Mathf.Sin(Mathf.Deg2Rad * (i * 45 + 22.5f)) * (2 + i * 0.25f));
                    leaf.duration = UnityEngine.Random.Range(50f, 100f);

                    isFalling = false;
                    // A block broken mid-fall stays non-solid and always active, so its inactive
                    // state can still respawn it.
                    if (state != State_Death && state != State_Inactive)
                    {
                        GetComponent<BoxCollider2D>().enabled = true;
                        activationMode = FPActivationMode.XY_RANGE;
                    }

                    // On landing, any player overlapping hbWeakpoint breaks the block.
                    FPBaseObject currentObject = null;
                    while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
                    {
                        FPPlayer player = (FPPlayer)currentObject;
                        if (FPCollision.CheckOOBB(this, hbWeakpoint, currentObject, player.hbTouch))
                        {
                            FPAudio.PlaySfx(sfxHit);
                            transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.1f);
                            state = State_Death;
                            GetComponent<BoxCollider2D>().enabled = false;
                        }
                    }
                }
            }
        }
    }
}
