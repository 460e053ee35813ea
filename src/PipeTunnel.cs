/*
 * Carries a player through a pipe. Touching either opening box captures the player, who moves
 * straight toward the object's centre, then rides a circle of curveRadius around it until
 * curveLength degrees are swept, then leaves straight through the other opening. Each phase is a
 * state method stored in state and run from Update. targetPlayer is the single player being
 * carried, and reverseTravel records whether the trip began at the exit box, which picks the
 * opening used to leave. activationMode is ALWAYS_ACTIVE during a trip. Clearing targetPlayer on
 * release returns to State_Default, which trails smoke along the launch path before setting
 * XY_RANGE again.
 */
using IDHash = System.Int32;

using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class PipeTunnel : FPBaseObject
{
    private void OnDrawGizmos()
    {
        // A solid black 48 by 48 square marks the pivot.
        Gizmos.color = new Color(0.0f, 0.0f, 0.0f);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));

        Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.75f);
        Vector3 p1, p2;
        float angle = 180;
        p1.z = 0;
        p2.x = p2.y = p2.z = 0;
        p1.x = transform.position.x;
        p1.y = transform.position.y;
        for (int i = 0; i < 16; i++)
        {
            // The loop draws 16 chords of 22.5 degrees each to preview the curve radius.
            p1.x = Mathf.Cos(angle * Mathf.Deg2Rad) * curveRadius + transform.position.x;
            p1.y = Mathf.Sin(angle * Mathf.Deg2Rad) * curveRadius + transform.position.y;
            angle += 360f / 16;
            p2.x = Mathf.Cos(angle * Mathf.Deg2Rad) * curveRadius + transform.position.x;
            p2.y = Mathf.Sin(angle * Mathf.Deg2Rad) * curveRadius + transform.position.y;

            Gizmos.DrawLine(p1, p2);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Vector3 p1; p1.z = 0;
        Vector3 p2; p2.z = 0;


        // Each opening box is outlined in green, offset from the object's position, only when its
        // visible flag is set.
        if (hbPipeEntry.visible)
        {
            Gizmos.color = new Color(0.0f, 0.75f, 0.0f, 1.0f);

            p1.x = transform.position.x + hbPipeEntry.left;
            p2.x = transform.position.x + hbPipeEntry.right;
            p1.y = transform.position.y + hbPipeEntry.top;
            p2.y = transform.position.y + hbPipeEntry.top;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbPipeEntry.left;
            p2.x = transform.position.x + hbPipeEntry.right;
            p1.y = transform.position.y + hbPipeEntry.bottom;
            p2.y = transform.position.y + hbPipeEntry.bottom;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbPipeEntry.left;
            p2.x = transform.position.x + hbPipeEntry.left;
            p1.y = transform.position.y + hbPipeEntry.top;
            p2.y = transform.position.y + hbPipeEntry.bottom;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbPipeEntry.right;
            p2.x = transform.position.x + hbPipeEntry.right;
            p1.y = transform.position.y + hbPipeEntry.top;
            p2.y = transform.position.y + hbPipeEntry.bottom;
            Gizmos.DrawLine(p1, p2);
        }

        if (hbPipeExit.visible)
        {
            Gizmos.color = new Color(0.0f, 0.75f, 0.0f, 1.0f);

            p1.x = transform.position.x + hbPipeExit.left;
            p2.x = transform.position.x + hbPipeExit.right;
            p1.y = transform.position.y + hbPipeExit.top;
            p2.y = transform.position.y + hbPipeExit.top;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbPipeExit.left;
            p2.x = transform.position.x + hbPipeExit.right;
            p1.y = transform.position.y + hbPipeExit.bottom;
            p2.y = transform.position.y + hbPipeExit.bottom;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbPipeExit.left;
            p2.x = transform.position.x + hbPipeExit.left;
            p1.y = transform.position.y + hbPipeExit.top;
            p2.y = transform.position.y + hbPipeExit.bottom;
            Gizmos.DrawLine(p1, p2);

            p1.x = transform.position.x + hbPipeExit.right;
            p2.x = transform.position.x + hbPipeExit.right;
            p1.y = transform.position.y + hbPipeExit.top;
            p2.y = transform.position.y + hbPipeExit.bottom;
            Gizmos.DrawLine(p1, p2);
        }
    }


    public static IDHash classID;
    public FPObjectState    state;

    [Header("PipeTunnel Settings")]
    public FPHitBox hbPipeEntry;
    public FPHitBox hbPipeExit;
    public float    entryAngle;
    public float    exitAngle;
    public float    curveLength;
    public float    curveRadius;

    [Header("Sfx Settings")]
    public AudioClip    sfxEntry;
    public AudioClip    sfxExit;

    /// <summary>
    /// Only one player is carried at a time; null means the pipe is idle or has just released its
    /// rider.
    /// </summary>
    private FPPlayer        targetPlayer;
    /// <summary>
    /// False when travel began at hbPipeEntry and true when it began at hbPipeExit. It selects the
    /// box and angle used to leave.
    /// </summary>
    private bool            reverseTravel;
    /// <summary>
    /// The direction of travel in degrees during the straight phases, and the player's angle around
    /// the centre during the curve.
    /// </summary>
    public float            currentMovementAngle;
    /// <summary>
    /// Signed curve speed: positive sweeps the angle upward (counter-clockwise), negative sweeps it
    /// downward.
    /// </summary>
    private float           movementVelocity;
    /// <summary>
    /// Degrees swept so far on the curve, compared against curveLength.
    /// </summary>
    private float           curveDistanceTravelled;
    private Vector2         particleSpawn;
    private Vector2         particleVelocity;
    /// <summary>
    /// Starts above 10 so no smoke appears before the first release.
    /// </summary>
    private float           particleTimer = 99;

    private void Start()
    {
        state = new FPObjectState(State_Default);

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    private void Update()
    {
        // States run only once FPStage reports objects registered.
        if (FPStage.objectsRegistered && state != null)
            state();
    }

    private void State_Default()
    {
        // Smoke trail for 10 time units after a release. Each SmokeBlast is placed at the release
        // point plus the saved velocity times the timer, so velocity (18, 0) at timer 3.2 puts it
        // 57.6 units along x.
        if (particleTimer < 10)
        {
            // Repeat takes the timer modulo 3, so spawning happens during the first unit of every
            // three, possibly on several frames in a row.
            if (Mathf.Repeat(particleTimer, 3) < 1)
                FPStage.CreateStageObject(SmokeBlast.classID, particleSpawn.x + particleVelocity.x * particleTimer * 1, particleSpawn.y + particleVelocity.y * particleTimer * 1);
            particleTimer += FPStage.deltaTime;
        }
        else if (activationMode != FPActivationMode.XY_RANGE)
        {
            // Once the trail ends, the XY_RANGE activation mode is restored.
            activationMode = FPActivationMode.XY_RANGE;
        }

        FPBaseObject currentObject = null;
        while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
        {
            FPPlayer player = (FPPlayer)currentObject;
            // Both openings are tested for every player, and the loop does not stop after a
            // capture, so the last qualifying player and opening in a frame wins.
            if (FPCollision.CheckOOBB(this, hbPipeEntry, currentObject, player.hbTouch))
            {
                reverseTravel = false;

                // Horizontal openings capture on any touch and set the player's y to the box
                // centre plus 4. Vertical openings (next branch) need the player moving the
                // opening's way, upward for 90 and downward for 270, and centre the player on x
                // instead.
                if (entryAngle == 0 || entryAngle == 180)
                {
                    player.onGround = false;
                    player.position.y = position.y + (hbPipeEntry.top + hbPipeEntry.bottom) * 0.5f + 4;
                    player.Action_StopSound();

                    targetPlayer = player;
                    currentMovementAngle = entryAngle;
                    curveDistanceTravelled = 0;
                    // activationMode stays ALWAYS_ACTIVE for the whole trip. It returns to
                    // XY_RANGE only from State_Default after the smoke trail, or from a
                    // null-player branch.
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    state = new FPObjectState(State_TravelStraight);
                    FPAudio.PlaySfx(sfxEntry);
                }
                else if (entryAngle == 90 && player.velocity.y >= 0 ||
                         entryAngle == 270 && player.velocity.y <= 0)
                {
                    player.onGround = false;
                    player.position.x = position.x + (hbPipeEntry.left + hbPipeEntry.right) * 0.5f;
                    player.Action_StopSound();

                    targetPlayer = player;
                    currentMovementAngle = entryAngle;
                    curveDistanceTravelled = 0;
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    state = new FPObjectState(State_TravelStraight);
                    FPAudio.PlaySfx(sfxEntry);
                }
            }

            if (FPCollision.CheckOOBB(this, hbPipeExit, currentObject, player.hbTouch))
            {
                reverseTravel = true;

                // Mirrors the entry branch using the exit box and angle; the entry sound is played
                // here too.
                if (exitAngle == 0 || exitAngle == 180)
                {
                    player.onGround = false;
                    player.position.y = position.y + (hbPipeExit.top + hbPipeExit.bottom) * 0.5f + 4;
                    player.Action_StopSound();

                    targetPlayer = player;
                    currentMovementAngle = exitAngle;
                    curveDistanceTravelled = 0;
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    state = new FPObjectState(State_TravelStraight);
                    FPAudio.PlaySfx(sfxEntry);
                }
                else if (exitAngle == 90 && player.velocity.y >= 0 ||
                         exitAngle == 270 && player.velocity.y <= 0)
                {
                    player.onGround = false;
                    player.position.x = position.x + (hbPipeExit.left + hbPipeExit.right) * 0.5f;
                    player.Action_StopSound();

                    targetPlayer = player;
                    currentMovementAngle = exitAngle;
                    curveDistanceTravelled = 0;
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    state = new FPObjectState(State_TravelStraight);
                    FPAudio.PlaySfx(sfxEntry);
                }
            }
        }
    }

    private void State_TravelStraight()
    {
        if (targetPlayer != null)
        {
            // Re-applied every frame while carried, together with the rolling animation and
            // cleared jump flags.
            targetPlayer.state = new FPObjectState(targetPlayer.State_Ball);
            targetPlayer.SetPlayerAnimation("Rolling");
            targetPlayer.jumpReleaseFlag = false;
            targetPlayer.jumpAbilityFlag = false;
            // Angle 0 moves right, 90 up, 180 left and 270 down, at 18 per unit of deltaTime.
            targetPlayer.position.x += Mathf.Cos(Mathf.Deg2Rad * currentMovementAngle) * 18.0f * FPStage.deltaTime;
            targetPlayer.position.y += Mathf.Sin(Mathf.Deg2Rad * currentMovementAngle) * 18.0f * FPStage.deltaTime;

            // Once the player passes the centre on the travel axis, the curve starts at the circle
            // point on the player's side: bottom (270) if below the centre, top (90) if above. The
            // velocity sign keeps the horizontal motion going the same way, so moving right (0)
            // from below gives +15, sweeping 270 toward 360.
            if (currentMovementAngle == 0 && targetPlayer.position.x > position.x ||
                currentMovementAngle == 180 && targetPlayer.position.x < position.x)
            {
                if (targetPlayer.position.y < position.y)
                {
                    movementVelocity = 15 * Mathf.Cos(Mathf.Deg2Rad * currentMovementAngle);
                    currentMovementAngle = 270;
                }
                else
                {
                    movementVelocity = -15 * Mathf.Cos(Mathf.Deg2Rad * currentMovementAngle);
                    currentMovementAngle = 90;
                }

                state = new FPObjectState(State_TravelCurve);
            }
            else if (currentMovementAngle == 90 && targetPlayer.position.y > position.y ||
                     currentMovementAngle == 270 && targetPlayer.position.y < position.y)
            {
                // In the vertical case, the curve starts at 180 if the player is left of centre
                // and at 0 if right. The sign keeps the vertical motion, so moving up (90) on the
                // left gives -15, sweeping 180 toward 90.
                if (targetPlayer.position.x < position.x)
                {
                    movementVelocity = -15 * Mathf.Sin(Mathf.Deg2Rad * currentMovementAngle);
                    currentMovementAngle = 180;
                }
                else
                {
                    movementVelocity = 15 * Mathf.Sin(Mathf.Deg2Rad * currentMovementAngle);
                    currentMovementAngle = 0;
                }

                state = new FPObjectState(State_TravelCurve);
            }

        }
        else
        {
            // A missing player sends the pipe straight back to idle with XY_RANGE activation.
            state = new FPObjectState(State_Default);
            activationMode = FPActivationMode.XY_RANGE;
        }
    }

    private void State_TravelCurve()
    {
        if (targetPlayer != null)
        {
            // The player is placed on the circle each frame rather than moved by velocity, so
            // entering the curve snaps them to curveRadius. The +4 matches the vertical offset
            // used on capture.
            targetPlayer.position.x = position.x + Mathf.Cos(Mathf.Deg2Rad * currentMovementAngle) * curveRadius;
            targetPlayer.position.y = position.y + Mathf.Sin(Mathf.Deg2Rad * currentMovementAngle) * curveRadius + 4;
            // Dividing by curveRadius/100 keeps the speed along the arc about constant: radius 100
            // sweeps 15 degrees per unit of deltaTime, and radius 50 sweeps 30.
            currentMovementAngle += movementVelocity / (curveRadius * 0.01f) * FPStage.deltaTime;

            // This uses the unsigned 15, so it counts degrees swept whichever way the player
            // turns. curveLength is therefore an arc in degrees; for example, 90 with radius 100
            // takes 6 units of deltaTime.
            curveDistanceTravelled += 15 / (curveRadius * 0.01f) * FPStage.deltaTime;

            if (curveDistanceTravelled >= curveLength)
            {
                FPHitBox openingBox;
                float openingAngle;
                if (!reverseTravel)
                {
                    openingBox = hbPipeExit;
                    openingAngle = exitAngle;
                }
                else
                {
                    openingBox = hbPipeEntry;
                    openingAngle = entryAngle;
                }

                // The player leaves opposite to the direction used to enter through that opening.
                // They are centred on the box across the direction of travel, and ExitStraight
                // moves them along it.
                currentMovementAngle = openingAngle + 180;
                if (openingAngle == 0 || openingAngle == 180)
                {
                    targetPlayer.position.y = position.y + (openingBox.top + openingBox.bottom) * 0.5f + 4;
                }
                else
                {
                    targetPlayer.position.x = position.x + (openingBox.left + openingBox.right) * 0.5f;
                }

                state = new FPObjectState(State_ExitStraight);
            }
        }
        else
        {
            state = new FPObjectState(State_Default);
            activationMode = FPActivationMode.XY_RANGE;
        }
    }

    private void State_ExitStraight()
    {
        if (targetPlayer != null)
        {
            // Exit speed is 20, against 18 on the way in.
            targetPlayer.position.x += Mathf.Cos(Mathf.Deg2Rad * currentMovementAngle) * 20.0f * FPStage.deltaTime;
            targetPlayer.position.y += Mathf.Sin(Mathf.Deg2Rad * currentMovementAngle) * 20.0f * FPStage.deltaTime;

            FPHitBox openingBox;
            float openingAngle;
            if (!reverseTravel)
            {
                openingBox = hbPipeExit;
                openingAngle = exitAngle;
            }
            else
            {
                openingBox = hbPipeEntry;
                openingAngle = entryAngle;
            }

            // The cast picks one of the four axis angles. Release happens once the player is past
            // the box's far edge in the travel direction.
            switch ((int)openingAngle)
            {
                case 0:
                    if (targetPlayer.position.x < position.x + openingBox.left)
                    {
                        targetPlayer.state = new FPObjectState(targetPlayer.State_InAir);
                        // Horizontal launch speed goes to groundVel if the player reports being
                        // grounded, and to velocity.x otherwise.
                        if (targetPlayer.onGround)
                            targetPlayer.groundVel = -18.0f;
                        else
                            targetPlayer.velocity.x = -18.0f;
                        targetPlayer.velocity.y = 0.0f;
                        targetPlayer.direction = FPDirection.FACING_LEFT;

                        // Vector2 is a value type, so the launch point and velocity are copies
                        // that the smoke trail reads later.
                        particleSpawn = new Vector2(targetPlayer.position.x, targetPlayer.position.y);
                        particleVelocity = targetPlayer.velocity;

                        // Clearing the player ends the trip; the next update takes the else branch
                        // below.
                        targetPlayer = null;
                    }
                    break;

                case 90:
                    if (targetPlayer.position.y < position.y + openingBox.bottom)
                    {
                        targetPlayer.state = new FPObjectState(targetPlayer.State_InAir);
                        targetPlayer.velocity.x = 0.0f;
                        targetPlayer.velocity.y = -18.0f;
                        // Leaving downward keeps the rolling animation, while leaving upward (case
                        // 270) switches to the spring animation.
                        targetPlayer.SetPlayerAnimation("Rolling");

                        particleSpawn = new Vector2(targetPlayer.position.x, targetPlayer.position.y);
                        particleVelocity = targetPlayer.velocity;

                        targetPlayer = null;
                    }
                    break;

                case 180:
                    if (targetPlayer.position.x > position.x + openingBox.right)
                    {
                        targetPlayer.state = new FPObjectState(targetPlayer.State_InAir);
                        if (targetPlayer.onGround)
                            targetPlayer.groundVel = 18.0f;
                        else
                            targetPlayer.velocity.x = 18.0f;
                        targetPlayer.velocity.y = 0.0f;
                        targetPlayer.direction = FPDirection.FACING_RIGHT;

                        particleSpawn = new Vector2(targetPlayer.position.x, targetPlayer.position.y);
                        particleVelocity = targetPlayer.velocity;

                        targetPlayer = null;
                    }
                    break;

                case 270:
                    if (targetPlayer.position.y > position.y + openingBox.top)
                    {
                        targetPlayer.state = new FPObjectState(targetPlayer.State_InAir);
                        targetPlayer.velocity.x = 0.0f;
                        targetPlayer.velocity.y = 18.0f;
                        targetPlayer.SetPlayerAnimation("Spring");

                        particleSpawn = new Vector2(targetPlayer.position.x, targetPlayer.position.y);
                        particleVelocity = targetPlayer.velocity;

                        targetPlayer = null;
                    }
                    break;
            }
        }
        else
        {
            // Back to idle: the smoke trail restarts from 0 and the exit sound plays once.
            // activationMode stays ALWAYS_ACTIVE until State_Default finishes the trail.
            state = new FPObjectState(State_Default);
            particleTimer = 0;
            FPAudio.PlaySfx(sfxExit);
        }
    }
}
