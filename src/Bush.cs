/*
 * A bush that sways and sheds leaves when a player runs through it. While it is at rest
 * (angleIntensity 0), Update checks every player against hbTouch, and one moving faster than 2
 * units sideways or along the ground starts a sway, plays a sound and throws five FallingLeaf
 * objects in an upward arc. While swaying, no new hit is checked; the sway shrinks until it is
 * back at rest.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Random = UnityEngine.Random;
using Rng = System.Random;

public class Bush : FPBaseObject
{
    public static int classID = -1;

    public FPHitBox hbTouch; //In editor

    public Sprite leafSprite;
    public AudioClip sfxBush;

    /// <summary>
    /// Resting angle; the sway is always measured from it.
    /// </summary>
    private float angleStart;
    private float angleStep;
    private float angleIntensity;

    #region init

    private void Start()
    {
        angleStart = angle;

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
    }

    private void Update()
    {
        // Example: intensity 20 and angleStep 90 give angleStart - 20.
        angle = angleStart + Mathf.Sin(Mathf.Deg2Rad * angleStep) * -angleIntensity;

        if (angleIntensity <= 0)
        {
            FPBaseObject currentObject = null;
            while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
            {
                FPPlayer player = (FPPlayer)currentObject;

                if (FPCollision.CheckOOBB(this, hbTouch, currentObject, player.hbTouch))
                {
                    if (Mathf.Abs(player.velocity.x) > 2f
                        || Mathf.Abs(player.groundVel) > 2.0f)
                    {
                        // The sway is capped at 20, but the leaf speeds below use the uncapped
                        // value.
                        float intensity = Mathf.Max(Mathf.Abs(player.velocity.x), Mathf.Abs(player.groundVel));
                        FPAudio.PlaySfx(sfxBush);
                        angleIntensity = Mathf.Min(intensity, 20);
                        angleStep = 0;
                        for (int i = 0; i < 5; ++i)
                        {
                            // Leaves start at 30, 60, 90, 120 and 150 degrees on a radius-12
                            // circle raised 48 units, e.g. i = 0 puts one about 10.4 right and 54
                            // up.
                            FallingLeaf leaf = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, (position.x + Mathf.Cos(Mathf.Deg2Rad * (i * 30 + 30)) * 12), position.y + Mathf.Sin(Mathf.Deg2Rad * (i * 30 + 30)) * 12 + 48);
                            leaf.leafSprite = leafSprite;
                            leaf.floatingSpeed = new Vector2(Mathf.Cos(Mathf.Deg2Rad * (i * 30 + 30)) * (2 + intensity * 0.5f), Mathf.Sin(Mathf.Deg2Rad * (i * 30 + 30)) * (3f + intensity * 0.25f));
                            leaf.duration = UnityEngine.Random.Range(50f, 100f);
                        }
                    }
                }
            }
        }
        else
        {
            // Intensity drops 0.25 per deltaTime, so a full 20-strength sway lasts 80 units, while
            // one sway cycle takes 36.
            angleIntensity = Mathf.Max(angleIntensity - 0.25f * FPStage.deltaTime, 0);
            angleStep += 10f * FPStage.deltaTime;
            if (angleStep >= 360)
                angleStep -= 360;
        }
    }
    #endregion
}
