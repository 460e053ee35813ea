/*
 * A hovering fountain that bobs on a sine wave around its starting height. Every frame it pushes
 * upward each player and MeteorRoller whose box overlaps hbTouch. Grounded targets are first
 * lifted off the ground, with their ground speed carried into horizontal velocity. Each pushed
 * object gets one splash particle attached to it per frame.
 */
using IDHash = System.Int32;

using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class WaterFountain : FPBaseObject
{
    private void OnDrawGizmosSelected()
    {
        Vector3 p1; p1.z = 0;
        Vector3 p2; p2.z = 0;

        // The touch box is outlined in blue only when its visible flag is set.
        if (hbTouch.visible)
        {
            Gizmos.color = new Color(0.0f, 0f, 0.75f, 1.0f);

            p1.x = transform.position.x + hbTouch.left;
            p2.x = transform.position.x + hbTouch.right;
            p1.y = transform.position.y + hbTouch.top;
            p2.y = transform.position.y + hbTouch.top;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbTouch.left;
            p2.x = transform.position.x + hbTouch.right;
            p1.y = transform.position.y + hbTouch.bottom;
            p2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbTouch.left;
            p2.x = transform.position.x + hbTouch.left;
            p1.y = transform.position.y + hbTouch.top;
            p2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbTouch.right;
            p2.x = transform.position.x + hbTouch.right;
            p1.y = transform.position.y + hbTouch.top;
            p2.y = transform.position.y + hbTouch.bottom;
            Gizmos.DrawLine(p1, p2);
        }
    }

    public static IDHash classID;

    [Header("Fountain Settings")]
    public FPChildSprite backSprite;
    public float hoverSpeed;
    public float hoverHeight;
    public float hoverAngleOffset;
    public float fountainStrength;
    public float fountainMaxVelocity;
    public FPHitBox hbTouch;

    [Header("Sfx Settings")]
    public AudioClip    sfxSplash;

    [HideInInspector]
    public bool spawnParticles;

    private float startY;

    private void Start()
    {
        startY = transform.position.y;
        if (backSprite != null)
        {
            backSprite = Instantiate(backSprite);
            backSprite.parentObject = this;
        }

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    private void Update()
    {
        FPBaseObject currentObject = null;

        // Height uses the angle before it is advanced: hoverHeight 8 at an angle of 90 puts the
        // fountain 8 above startY.
        position.y = startY + Mathf.Sin(Mathf.Deg2Rad * hoverAngleOffset) * hoverHeight;
        hoverAngleOffset += hoverSpeed * FPStage.deltaTime;
        // A single subtraction keeps the angle in [0, 360) as long as one frame's step is under
        // 360.
        if (hoverAngleOffset >= 360)
            hoverAngleOffset -= 360;

        while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
        {
            FPPlayer player = (FPPlayer)currentObject;

            if (FPCollision.CheckAABB(this, hbTouch, currentObject, player.hbTouch))
            {
                // Airborne jump-style animations are swapped for Spring while inside the water.
                if (player.currentAnimation == "Jumping" ||
                    player.currentAnimation == "DoubleJump" ||
                    player.currentAnimation == "Pounce" ||
                    player.currentAnimation == "Floating")
                    player.SetPlayerAnimation("Spring");

                // Delegate equality compares target and method, so this holds when the player's
                // state is that same player's State_Lilac_DivekickPt2.
                if (player.state == new FPObjectState(player.State_Lilac_DivekickPt2))
                {
                    player.state = new FPObjectState(player.State_InAir);
                    player.SetPlayerAnimation("Spring");
                }

                player.jumpReleaseFlag = false;
                player.jumpAbilityFlag = false;
                player.boostCount = 0;
                // Grounded players are levelled and launched with their ground speed as horizontal
                // velocity, so the push also works from standing.
                if (player.onGround)
                {
                    player.angle = 0;
                    player.velocity.x = player.groundVel;
                    player.onGround = false;
                }

                // The check comes before the add, so speed can pass the cap by up to one step: cap
                // 10, strength 3 and speed 9 give 12.
                if (player.velocity.y < fountainMaxVelocity)
                    player.velocity.y += fountainStrength;

                { // Spawn Particles
                    // Offsets are random, x in [-15, 15] and y in [-20, 30], and the velocity
                    // follows them, so offsets (10, 20) give (5, 5).
                    float xSpawn = UnityEngine.Random.Range(-15f, 15f);
                    float ySpawn = UnityEngine.Random.Range(-20f, 30f);
                    TinySplash splash = (TinySplash)FPStage.CreateStageObject(TinySplash.classID, player.position.x + xSpawn, player.position.y + ySpawn);
                    splash.parentObject = player;
                    splash.velocity.x = xSpawn * .5f;
                    splash.velocity.y = ySpawn * .2f + 1f;
                    splash.xOffset = xSpawn;
                    splash.yOffset = ySpawn;
                }
            }
        }


        currentObject = null;
        while (FPStage.ForEach(MeteorRoller.classID, ref currentObject))
        {
            MeteorRoller roller = (MeteorRoller)currentObject;

            // Rollers are tested with their weak-point box rather than a touch box.
            if (FPCollision.CheckAABB(this, hbTouch, currentObject, roller.hbWeakpoint))
            {
                if (roller.onGround)
                {
                    roller.angle = 0;
                    roller.velocity.x = roller.groundVel;
                    roller.onGround = false;
                }

                // Rollers are capped at half the player cap, and the Min also pulls a roller
                // already rising faster down to that limit. For example, cap 10 makes the limit 5.
                roller.velocity.y = Mathf.Min(roller.velocity.y + fountainStrength, fountainMaxVelocity * 0.5f);

                { // Spawn Particles
                    float xSpawn = UnityEngine.Random.Range(-15f, 15f);
                    float ySpawn = UnityEngine.Random.Range(-20f, 30f);
                    TinySplash splash = (TinySplash)FPStage.CreateStageObject(TinySplash.classID, roller.position.x + xSpawn, roller.position.y + ySpawn);
                    splash.parentObject = roller;
                    splash.velocity.x = xSpawn * .5f;
                    splash.velocity.y = ySpawn * .2f + 1f;
                    splash.xOffset = xSpawn;
                    splash.yOffset = ySpawn;
                }
            }
        }
    }
}
