/*
 * A trigger area that latches active once a player or ProtoPincerBall is strictly inside a box
 * extending range in each direction from its position, playing a sound once and shaking the screen
 * of the camera's target player for 60 units of deltaTime. active is read by PlantBlock.FallCheck
 * and never cleared here, so the trigger fires once.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Random = UnityEngine.Random;
using Rng = System.Random;

public class PlantBlockFallTrigger : FPBaseObject
{
    public static int classID = -1;

    [Header("Trigger Settings")]
    public Vector2 range;
    public AudioClip sfxTrigger;
    [HideInInspector]
    public bool active;
    private float shakeTimer;

    private float edgeLeft;
    private float edgeRight;
    private float edgeTop;
    private float edgeBottom;

    #region init
    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
        Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.5f);
        Gizmos.DrawWireCube(transform.position, new Vector3(range.x * 2, range.y * 2, 1));
    }

    private void Start()
    {
        // Edges are fixed in world coordinates at Start, so moving the trigger later does not move
        // its area.
        edgeLeft = transform.position.x - range.x;
        edgeRight = transform.position.x + range.x;
        edgeBottom = transform.position.y - range.y;
        edgeTop = transform.position.y + range.y;

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
    }

    private void Update()
    {
        if (!active)
        {
            FPBaseObject currentObject = null;
            currentObject = null;
            while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
            {
                FPPlayer player = (FPPlayer)currentObject;

                // Strict comparisons, so a position on an edge does not count; the !active check
                // keeps several objects from replaying the sound.
                if (!active && player.position.x > edgeLeft && player.position.x < edgeRight && player.position.y > edgeBottom && player.position.y < edgeTop)
                {
                    active = true;
                    shakeTimer = 60;
                    FPAudio.PlaySfx(sfxTrigger);
                }
            }

            currentObject = null;
            while (FPStage.ForEach(ProtoPincerBall.classID, ref currentObject))
            {
                ProtoPincerBall proto = (ProtoPincerBall)currentObject;
                // The ProtoPincerBall check runs after the player loop, so it cannot fire a second
                // time in the same frame.
                if (!active && proto.position.x > edgeLeft && proto.position.x < edgeRight && proto.position.y > edgeBottom && proto.position.y < edgeTop)
                {
                    active = true;
                    shakeTimer = 60;
                    FPAudio.PlaySfx(sfxTrigger);
                }
            }
        }
        else
        {
            if (shakeTimer > 0)
            {
                shakeTimer -= FPStage.deltaTime;
                // Raises the shake to at least 10 every frame the timer runs, without lowering a
                // stronger shake.
                FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
            }
        }
    }
    #endregion
}
