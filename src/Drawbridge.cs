/*
 * Swings a bridge between two angles each time its linked lever dips below its rest height. The
 * press is edge-detected: the target flips once per dip, and the trigger rearms only after the
 * lever is back at startY. The angle eases toward the target with a growing step. On arrival the
 * bridge plays a stop sound and starts an 8-unit invincibility countdown, which ShaderUpdate uses
 * to blink the parent renderer.
 */
using UnityEngine;

public class Drawbridge : FPBaseObject
{
    new public static int classID;

    [Header("Drawbridge Settings")]
    public DrawbridgeLever parentLever;
    public float angleChange;
    public AudioClip sfxMove;
    public AudioClip sfxStop;

    private bool trigger;

    private float startAngle, targetAngle;
    private float accel;

    private float sfxTimer;

    private float flashTime;
    private bool flashing;

    private float invincibility;

    void Start()
    {
        startAngle = angle;
        targetAngle = angle;
        base.Start();
        classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name);
        objectID = classID;
    }

    /// <summary>
    /// Counts invincibility down. It swaps in the flash material while flashTime runs and restores
    /// the default once it expires; the flashing flag limits this to one swap per change.
    /// </summary>
    private void ShaderUpdate()
    {
        if (invincibility > 0)
            invincibility -= FPStage.deltaTime;

        if (this != null)
        {
            if (flashTime > 0f)
            {
                flashTime -= FPStage.deltaTime;

                if (!flashing)
                {
                    GetComponentInParent<Renderer>().material = Resources.Load<Material>("MatLowFlash");
                    flashing = true;
                }
            }
            else if (flashing)
            {
                GetComponentInParent<Renderer>().material = FPResources.material[FPResources.MATERIAL_DEFAULT];
                flashing = false;
            }
        }
    }

    void Update()
    {
        if (parentLever != null)
        {
            if (!trigger && parentLever.position.y < parentLever.startY)
            {
                trigger = true;

                // Both angles start at the placed angle, so the first pull goes to startAngle +
                // angleChange and the next one returns.
                if (targetAngle == startAngle)
                    targetAngle = startAngle + angleChange;
                else
                    targetAngle = startAngle;
            }
            else if (trigger && parentLever.position.y >= parentLever.startY)
                trigger = false;
        }

        if (angle > targetAngle)
        {
            // accel is cleared only on arrival, so the step grows. At deltaTime 1 the angle moves
            // 0.2, then 0.4, then 0.6, clamped at targetAngle.
            accel += FPStage.deltaTime * 0.2f;
            angle = Mathf.Max(angle - accel, targetAngle);
            
            sfxTimer += FPStage.deltaTime;
            if (sfxTimer > 8)
            {
                sfxTimer -= 8;
                FPAudio.PlaySfx(sfxMove);
            }
        }
        else if (angle < targetAngle)
        {
            accel += FPStage.deltaTime * 0.2f;
            angle = Mathf.Min(angle + accel, targetAngle);

            sfxTimer += FPStage.deltaTime;
            if (sfxTimer > 8)
            {
                sfxTimer -= 8;
                FPAudio.PlaySfx(sfxMove);
            }
        }
        else if (accel > 0)
        {
            accel = 0;
            FPAudio.PlaySfx(sfxStop);
            invincibility = 8;
            flashing = false;
        }

        // Repeat(invincibility, 4) < 1 holds at 8, in [4, 5) and below 1, giving three blinks
        // after each stop.
        if (invincibility > 0 && Mathf.Repeat(invincibility, 4) < 1)
            flashTime = 2;

        ShaderUpdate();
    }
}
