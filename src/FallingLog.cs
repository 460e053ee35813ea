/*
 * A log that tips over and becomes a platform. State_Default waits for a trigger, a grounded
 * player touching hbTouch or, when scriptedFallOnly is set, a ProtoPincerBall, then retags the
 * object as a terrain platform, reshapes its box collider, and switches to State_Fall. State_Fall
 * spins it with growing speed until it reaches endAngle, then it rests in State_Ground. Apart from
 * the states, each Update flags every player standing on this log's collider so they rotate with
 * it.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Rng = System.Random;

public class FallingLog : FPBaseObject
{
    public static int classID = -1;

    public FPObjectState state; //short name for "currentState"

    [Header("Log Settings")]
    public bool scriptedFallOnly = false;
    /// <summary>
    /// Knocked off only when the scripted trigger fires.
    /// </summary>
    public WireTree parentTree;
    public FPHitBox hbTouch;
    public float endAngle;
    /// <summary>
    /// Angular acceleration per deltaTime; at 0.0375 the spin reaches its cap of 3 after 80 units
    /// of deltaTime.
    /// </summary>
    public float fallSpeed = 0.0375f;
    public AudioClip sfxFall;
    public AudioClip sfxSlam;
    private float rotationSpeed;
    /// <summary>
    /// The object's Collider2D, compared with each player's ground collider to find who stands on
    /// the log.
    /// </summary>
    private Collider2D colliderSeesaw;

    #region init
    private void OnDrawGizmosSelected()
    {
        Vector3 p1;
        Vector3 p2;
        p1.z = 0;
        p2.z = 0;

        if (hbTouch.visible == true)
        {
            Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);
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

    private void Start()
    {
        colliderSeesaw = GetComponent<Collider2D>();
        state = State_Default;

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
    }

    private void Update()
    {
        // States wait until the stage has registered its objects.
        if (FPStage.objectsRegistered)
        {
            if (state != null)
                state();
        }

        //Players standing on the log rotate with it
        FPBaseObject currentObject = null;
        while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
        {
            FPPlayer player = (FPPlayer)currentObject;
            if (player.colliderGround == colliderSeesaw)
            {
                player.mustRotate = true;
            }
        }
    }
    #endregion

    private void State_Default()
    {
        FPBaseObject currentObject = null;
        // The if has no braces and so guards the whole while loop that follows; the same form is
        // used for the scripted loop below.
        if (!scriptedFallOnly)
        while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
        {
            FPPlayer player = (FPPlayer)currentObject;
            if (FPCollision.CheckOOBB(this, hbTouch, currentObject, player.hbTouch)
                && player.onGround)
            {
                // The box is moved up to offset 40 with height 16 so the falling log works as a
                // thin platform.
                tag = "Terrain Platform";
                BoxCollider2D box = GetComponent<BoxCollider2D>();
                box.offset = new Vector2(box.offset.x, 40);
                box.size = new Vector2(box.size.x, 16);

                state = State_Fall;
                // Kept always active so the fall finishes off-screen; landing sets it back to
                // XY_RANGE.
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                FPAudio.PlaySfx(sfxFall);
            }
        }

        currentObject = null;
        if (scriptedFallOnly)
        while (FPStage.ForEach(ProtoPincerBall.classID, ref currentObject))
        {
            ProtoPincerBall proto = (ProtoPincerBall)currentObject;
            if (FPCollision.CheckOOBB(this, hbTouch, currentObject, proto.hbTouch))
            {
                // Stuns the ball for 5 as it knocks the log over.
                proto.hitStun = 5;
                tag = "Terrain Platform";
                BoxCollider2D box = GetComponent<BoxCollider2D>();
                if (box != null)
                {
                    box.offset = new Vector2(box.offset.x, 40);
                    box.size = new Vector2(box.size.x, 16);
                }

                state = State_Fall;
                activationMode = FPActivationMode.ALWAYS_ACTIVE;
                FPAudio.PlaySfx(sfxFall);

                if (parentTree != null)
                    parentTree.Action_KnockOff();
            }
        }
    }

    private void State_Fall()
    {
        // Facing right spins toward lower angles, facing left toward higher ones, so endAngle must
        // lie on the matching side of the start angle.
        if (direction == FPDirection.FACING_RIGHT)
        {
            rotationSpeed -= fallSpeed * FPStage.deltaTime;
            if (rotationSpeed < -3)
                rotationSpeed = -3;

            if (angle <= endAngle)
            {
                angle = endAngle;
                state = State_Ground;
                activationMode = FPActivationMode.XY_RANGE;
                FPAudio.PlaySfx(sfxSlam);
                return;
            }
        }
        else
        {
            rotationSpeed += fallSpeed * FPStage.deltaTime;
            if (rotationSpeed > 3)
                rotationSpeed = 3;

            if (angle >= endAngle)
            {
                angle = endAngle;
                state = State_Ground;
                activationMode = FPActivationMode.XY_RANGE;
                FPAudio.PlaySfx(sfxSlam);
                return;
            }
        }

        // Applied after the check, so the angle can pass endAngle by one step; the next update
        // clamps it to endAngle.
        angle += rotationSpeed * FPStage.deltaTime;
    }

    /// <summary>
    /// Empty on purpose: the landed log keeps endAngle and only the player rotation in Update still
    /// applies.
    /// </summary>
    private void State_Ground()
    {
    }
}
