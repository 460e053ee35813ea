/*
 * Drives a bell that swings when an explosion hits it and releases its stored crystals and petals
 * once. Each frame it counts down invincibility and runs DamageCheck with health forced to 0. It
 * then integrates a damped swing toward rest and, when not invincible, tests every Explosion
 * against its weakpoint box. Both a KILLED result and an explosion hit release the items, clear
 * their flags and play the hit sound. That sound plays on a child AudioSource created in Start,
 * whose volume tracks the saved sfx setting.
 */
using UnityEngine;

public class LargeBell : FPBaseEnemy
{
    new public static int classID;

    [Header("Bell Settings")]
    public bool containsCrystals;
    public bool containsPetals;

    [Header("Sfx Settings")]
    public AudioClip sfxHit;

    [HideInInspector]
    public AudioSource audioChannel;

    private void OnDrawGizmosSelected()
    {
        // When selected, outlines hbWeakpoint in red by drawing its four edges relative to the
        // transform.
        Vector3 start;
        start.z = 0;
        Vector3 end;
        end.z = 0;

        if(hbWeakpoint.visible)
        {
            //Base Hitbox
            Gizmos.color = new Color(0.75f, 0, 0, 1);

            start.x = this.transform.position.x + hbWeakpoint.left;
            end.x = this.transform.position.x + hbWeakpoint.right;
            start.y = this.transform.position.y + hbWeakpoint.top;
            end.y = this.transform.position.y + hbWeakpoint.top;
            Gizmos.DrawLine(start, end);

            start.x = this.transform.position.x + hbWeakpoint.left;
            end.x = this.transform.position.x + hbWeakpoint.right;
            start.y = this.transform.position.y + hbWeakpoint.bottom;
            end.y = this.transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(start, end);

            start.x = this.transform.position.x + hbWeakpoint.left;
            end.x = this.transform.position.x + hbWeakpoint.left;
            start.y = this.transform.position.y + hbWeakpoint.top;
            end.y = this.transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(start, end);

            start.x = this.transform.position.x + hbWeakpoint.right;
            end.x = this.transform.position.x + hbWeakpoint.right;
            start.y = this.transform.position.y + hbWeakpoint.top;
            end.y = this.transform.position.y + hbWeakpoint.bottom;
            Gizmos.DrawLine(start, end);
        }
    }

    void Start()
    {
        // A dedicated child source lets Stop cut off the previous hit sound before the next one
        // plays.
        GameObject audioObject = new GameObject("BellAudioSource");
        audioObject.transform.parent = gameObject.transform;

        audioChannel = audioObject.AddComponent<AudioSource>();

        base.Start();
        classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name);
        objectID = classID;
    }

    void Update()
    {
        if (invincibility > 0)
            invincibility -= FPStage.deltaTime;

        // health is reset to 0 every frame before DamageCheck.
        health = 0;

        int hitState = DamageCheck();
        // Only the KILLED result from DamageCheck releases items and rings; the flags are cleared
        // so items drop once.
        if (hitState != DAMAGED)
            if (hitState == KILLED)
            {
                if (containsCrystals)
                {
                    Action_ReleaseCrystals();
                    containsCrystals = false;
                }

                if (containsPetals)
                {
                    Action_ReleasePetals();
                    containsPetals = false;
                }

                audioChannel.Stop();
                audioChannel.PlayOneShot(sfxHit);
            }

        // velocity.x acts as swing speed. A constant 0.3*deltaTime pull toward zero angle makes
        // the bell pendulum back and forth.
        angle += velocity.x * 0.3f * FPStage.deltaTime;
        if (angle > 0)
        {
            velocity.x -= 0.3f * FPStage.deltaTime;
        }
        else if (angle < 0)
        {
            velocity.x += 0.3f * FPStage.deltaTime;
        }

        // Beyond 60 either way, outward speed is zeroed, so the restoring pull turns the bell
        // back.
        if (angle > 60 && velocity.x > 0 || angle < -60 && velocity.x < 0)
            velocity.x = 0;

        // Applies 2% damping per frame, independent of deltaTime.
        velocity.x *= 0.98f;

        // Snaps to rest once angle and speed are both within 1 of zero, ending tiny oscillations.
        if (angle > -1 && angle < 1 && Mathf.Abs(velocity.x) < 1)
        {
            velocity.x = 0;
            angle = 0;
        }

        FPBaseObject explosionObject = null;
        // The invincibility test sits outside the loop, so every explosion overlapping in this
        // frame applies its kick. The 20 units of invincibility set below then block later frames.
        if (invincibility <= 0)
            while (FPStage.ForEach(Explosion.classID, ref explosionObject))
            {
                Explosion explosion = (Explosion)explosionObject;
                if (FPCollision.CheckOOBB(this, hbWeakpoint, explosionObject, explosion.hbTouch))
                {
                    velocity.y = 4.5f;
                    // Random.Range on ints returns 0 or 1, so the sideways kick is -6 or +6.
                    velocity.x = Random.Range(0, 2) * 12 - 6;
                    activationMode = FPActivationMode.ALWAYS_ACTIVE;

                    if (containsCrystals)
                    {
                        Action_ReleaseCrystals();
                        containsCrystals = false;
                    }

                    if (containsPetals)
                    {
                        Action_ReleasePetals();
                        containsPetals = false;
                    }

                    audioChannel.Stop();
                    audioChannel.PlayOneShot(sfxHit);

                    invincibility = 20;
                }
            }

        // Volume follows the saved sfx setting every frame, so changes apply immediately.
        audioChannel.volume = FPSaveManager.volumeSfx;
    }

    void Action_ReleaseCrystals()
    {
        // Spawns three crystals at 235, 270 and 305 degrees, 120 below the bell, at speed 5. This
        // gives velocities of about (-2.87, -4.10), (0, -5) and (2.87, -4.10).
        for (float ang = 235; ang <= 305; ang += 35)
        {
            ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y - 120);
            crystal.state = crystal.State_Released;
            crystal.velocity.x = Mathf.Cos(ang * Mathf.Deg2Rad) * 5;
            crystal.velocity.y = Mathf.Sin(ang * Mathf.Deg2Rad) * 5;
        }
    }

    void Action_ReleasePetals()
    {
        for (float ang = 235; ang <= 305; ang += 35)
        {
            ItemPetal petal = (ItemPetal)FPStage.CreateStageObject(ItemPetal.classID, position.x, position.y - 120);
            petal.state = petal.State_Released;
            petal.velocity.x = Mathf.Cos(ang * Mathf.Deg2Rad) * 5;
            petal.velocity.y = Mathf.Sin(ang * Mathf.Deg2Rad) * 5;
        }
    }
}
