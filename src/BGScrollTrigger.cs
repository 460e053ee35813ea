/*
 * Once the stage camera's target player is right of this object's x (or left of it when
 * enterFromRight is set), each frame eases every parallax layer from index 1 up toward scrollSpeed
 * scaled by that layer's own factors. Nothing is reset while the player is on the other side, so
 * the layers keep their last speeds.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class BGScrollTrigger : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        // Editor marker: a translucent 48 by 48 square at the trigger's position.
        Gizmos.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
    }


    [Header("Hotspot Settings")]
    public Vector2  scrollSpeed;
    public float    transitionSpeed;
    public bool     enterFromRight;

    private bool    activated;
    private float   genericTimer;

    private void Start()
    {
    }

    private void LateUpdate()
    {
        // Each && pair binds tighter than the ||, so enterFromRight picks exactly one side test.
        if (FPCamera.stageCamera.targetPlayer != null &&
            (!enterFromRight && 
            FPCamera.stageCamera.targetPlayer.position.x > transform.position.x ||
            enterFromRight &&
            FPCamera.stageCamera.targetPlayer.position.x < transform.position.x))
        {
            activated = true;
        }
        else
        {
            activated = false;
        }

        if (activated)
        {
            // Index 0 is skipped, so the first parallax layer's speeds are never changed here.
            for (int i = 1; i < FPCamera.stageCamera.parallaxLayers.Length; i++)
            {
                float xMove, yMove;
                float xMoveT, yMoveT;

                xMove = FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed;
                yMove = FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed;
                xMoveT = scrollSpeed.x * FPCamera.stageCamera.parallaxLayers[i].xFactor;
                yMoveT = scrollSpeed.y * FPCamera.stageCamera.parallaxLayers[i].yFactor;
                // Steps are per frame, not scaled by deltaTime, and are clamped so the speed lands
                // on the target. For example, scrollSpeed.x 4, xFactor 0.5 and transitionSpeed 1
                // give a target of 2, reached from 0 in four steps of 0.5.
                if (xMove < xMoveT)
                {
                    FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed = Mathf.Min(xMove + transitionSpeed * FPCamera.stageCamera.parallaxLayers[i].xFactor, xMoveT);
                }
                else if (xMove > xMoveT)
                {
                    FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed = Mathf.Max(xMove - transitionSpeed * FPCamera.stageCamera.parallaxLayers[i].xFactor, xMoveT);
                }
                if (FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed < yMoveT)
                {
                    FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed = Mathf.Min(yMove + transitionSpeed * FPCamera.stageCamera.parallaxLayers[i].yFactor, yMoveT);
                }
                else if (yMove > yMoveT)
                {
                    FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed = Mathf.Max(yMove - transitionSpeed * FPCamera.stageCamera.parallaxLayers[i].yFactor, yMoveT);
                }
            }
        }
    }
}
