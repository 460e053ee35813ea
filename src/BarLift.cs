/*
 * A lift with a hanging bar: a player who drops onto the bar from above latches on, their weight
 * drives the lift along a straight path from where it was placed toward that point plus endPoint,
 * and once nobody hangs the lift eases back to its start. Each Update first moves the lift by
 * interpolating currentPos between 0 and 1, then checks every player for grabbing, holding,
 * dropping and, when sliding is allowed, clamping at the bar ends. accel is the shared speed:
 * BarWeight raises it while someone hangs, and the return step lowers it whenever the lift is away
 * from its start. targetPlayer remembers the last hanger so that, when they let go, the lift's
 * last movement is added to their velocity.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Random = UnityEngine.Random;
using Rng = System.Random;

public class BarLift : FPBaseObject
{
    public static int classID = -1;

    public FPObjectState state; //short name for "currentState"

    [Header("Lift Settings")]
    public FPChildSprite wheel;
    /// <summary>
    /// Offset from the start position, not an absolute point: the far end of the path is startPoint
    /// + endPoint.
    /// </summary>
    public Vector2 endPoint;
    /// <summary>
    /// Caps accel in both directions, so it is the largest share of the whole path covered per unit
    /// of FPStage.deltaTime.
    /// </summary>
    public float liftSpeed;
    [Header("Bar Settings")]
    public FPHitBox barDimensions; //In animation
    /// <summary>
    /// Built in Start as 20-unit-wide, 16-unit-tall boxes at each end of the bar, and only checked
    /// when allowSliding is set.
    /// </summary>
    private FPHitBox barEdgeLeft;
    private FPHitBox barEdgeRight;
    public bool allowSliding;
    public AudioClip sfxBar;

    private Vector2 startPoint;
    private FPPlayer targetPlayer;
    private float accel;
    /// <summary>
    /// 0 at the start point, 1 at startPoint + endPoint.
    /// </summary>
    private float currentPos;
    /// <summary>
    /// The lift's displacement during the current frame, used to fling a player who lets go.
    /// </summary>
    private Vector2 relativeSpeed;

    #region init
    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.0f, 0.0f, 0.75f, 0.5f);
        // Drawn centred between the hitbox edges, e.g. left -32, right 32, top 8, bottom -8 gives
        // a 64 by 16 box centred on the lift.
        Gizmos.DrawCube(new Vector3((barDimensions.right + barDimensions.left) * 0.5f + transform.position.x, (barDimensions.top + barDimensions.bottom) * 0.5f + transform.position.y, transform.position.z), new Vector3(barDimensions.right - barDimensions.left, barDimensions.top - barDimensions.bottom, 1));
    }
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0.0f, 1.0f, 1.0f, 1.0f);
        Gizmos.DrawWireSphere(new Vector3(transform.position.x + endPoint.x, transform.position.y + endPoint.y, transform.position.z), 3.0f);
    }

    private void Start()
    {
        // Example: with barDimensions.left = -48 and right = 48, the left edge box spans -48..-28
        // and the right one 28..48.
        barEdgeLeft.bottom = -8;
        barEdgeLeft.top = 8;
        barEdgeLeft.right = barDimensions.left + 20;
        barEdgeLeft.left = barDimensions.left;
        barEdgeLeft.enabled = true;
        barEdgeRight.bottom = -8;
        barEdgeRight.top = 8;
        barEdgeRight.right = barDimensions.right;
        barEdgeRight.left = barDimensions.right - 20;
        barEdgeRight.enabled = true;
        barDimensions.enabled = true;
        wheel.parentObject = this;

        startPoint.x = transform.position.x;
        startPoint.y = transform.position.y;

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
    }

    private void Update()
    {
        // Clamped to 0..1, e.g. currentPos 0.98 plus accel 0.05 at deltaTime 1 gives 1.0, so the
        // lift stops at either end while accel keeps its value.
        currentPos = Mathf.Min(Mathf.Max(currentPos + accel * FPStage.deltaTime, 0.0f), 1.0f);
        relativeSpeed = position;
        position.x = startPoint.x * (1 - currentPos) + (startPoint.x + endPoint.x) * currentPos;
        position.y = startPoint.y * (1 - currentPos) + (startPoint.y + endPoint.y) * currentPos;
        relativeSpeed = -(relativeSpeed - position);

        // Turns 2 degrees per unit of horizontal travel, e.g. x = 100 gives 360 - 200 = 160.
        wheel.angle = 360.0f - (position.x * 2) % 360.0f;

        FPBaseObject currentObject = null;
        while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
        {
            FPPlayer player = (FPPlayer)currentObject;

            if (FPCollision.CheckAABB(this, barDimensions, currentObject, player.hbTouch))
            {
                // Hurt or KO players, and any with barTimer still running, can neither grab nor
                // stay on the bar.
                if (player.state != player.State_Hurt
                    && player.state != player.State_KO
                    && player.barTimer <= 0)
                {
                    // The character- and animator-based offset only affects the grab test below;
                    // the snap height does not use it.
                    float playerY;
                    if (player.characterID == FPCharacterID.MILLA)
                        playerY = player.position.y - 12;
                    else if (player.hasSwitchedAnimators)
                        playerY = player.position.y - 8;
                    else
                        playerY = player.position.y;

                    // A grab needs downward motion and the adjusted height at or below the bar top
                    // minus the player's touch box top.
                    if (player.velocity.y < 0   
                        && playerY <= position.y + barDimensions.top - player.hbTouch.top)
                    {
                        //Snap to the bar
                        player.position.y = position.y + barDimensions.top - 8 - player.hbTouch.top;

                        //Hang in place if sliding is disabled
                        if (!allowSliding)
                        {
                            // With both flags set the player cannot move along the bar; with
                            // sliding on they start false and the edge clamps below set them.
                            player.hangingLeftEdge = true;
                            player.hangingRightEdge = true;
                            player.position.x = position.x;
                        }
                        else
                        {
                            player.hangingLeftEdge = false;
                            player.hangingRightEdge = false;
                        }

                        //Save offset
                        player.gimmickOffset.x = player.position.x - position.x;
                        player.gimmickOffset.y = player.position.y - position.y;
                        player.targetGimmick = this;
                        player.state = player.State_Hanging;
                        player.SetPlayerAnimation("Hanging");
                        player.onGround = false;
                        player.jumpAbilityFlag = false;
                        player.boostCount = 0;

                        FPAudio.PlaySfx(sfxBar);
                        player.Action_StopSound();
                    }

                    // Runs every frame the player hangs, the grab frame included: it adds the
                    // player's weight to accel and pins them to the lift's x and the snap height.
                    if (player.state == player.State_Hanging)
                    {
                        BarWeight();
                        player.position.x = position.x;
                        player.position.y = position.y + barDimensions.top - 8 - player.hbTouch.top;
                        targetPlayer = player;
                    }
                }
                else if (player.state == player.State_Hanging)
                {
                    // A hanging player who can no longer hold, e.g. hurt or with barTimer running,
                    // falls into State_InAir once outside the bar's horizontal span.
                    if (player.position.x > position.x + barDimensions.right
                        || player.position.x < position.x + barDimensions.left)
                    {
                        player.state = player.State_InAir;
                        player.genericTimer = 0;
                    }
                }
            }

            // The right edge is tested first, so the left edge is only checked for a player not
            // touching the right one.
            if (allowSliding)
            {
                if (FPCollision.CheckAABB(this, barEdgeRight, currentObject, player.hbTouch))
                {
                    player = (FPPlayer)currentObject;
                    if (player.state == player.State_Hanging)
                    {
                        // Example: barEdgeRight.left = 28 and lift x = 100 keeps the player at x
                        // <= 128.
                        if (player.position.x > position.x + barEdgeRight.left)
                        {
                            //Clamp to right edge
                            player.position.x = position.x + barEdgeRight.left;
                            player.velocity.x = 0;
                            player.hangingRightEdge = true;
                        }
                    }
                }
                else if (FPCollision.CheckAABB(this, barEdgeLeft, currentObject, player.hbTouch))
                {
                    player = (FPPlayer)currentObject;
                    if (player.state == player.State_Hanging)
                    {
                        if (player.position.x < position.x + barEdgeLeft.right)
                        {
                            //Clamp to left edge
                            player.position.x = position.x + barEdgeLeft.right;
                            player.velocity.x = 0;
                            player.hangingLeftEdge = true;
                        }
                    }
                }
            }
        }

        // Away from the start, accel falls by 0.1 * liftSpeed per deltaTime down to -liftSpeed;
        // while someone hangs, BarWeight adds 0.2 * liftSpeed, so the net push is +0.1 *
        // liftSpeed. At currentPos 0 accel is left alone, so a lift that came back at -liftSpeed
        // needs 5 units of deltaTime of weight before it moves out again.
        if (currentPos > 0)
        {
            accel = Mathf.Max(accel - liftSpeed * 0.1f * FPStage.deltaTime, -liftSpeed);
            if (targetPlayer != null)
            {
                // The release fling only happens here, while currentPos > 0; the player gets 0.625
                // of the lift's last frame displacement.
                if (targetPlayer.state != targetPlayer.State_Hanging)
                {
                    targetPlayer.velocity += relativeSpeed * 0.625f;
                    targetPlayer = null;
                }
            }
        }
    }
    #endregion

    private void BarWeight()
    {
        accel = Mathf.Min(accel + liftSpeed * 0.2f * FPStage.deltaTime, liftSpeed);
    }
}
