/*
 * Spreads copies of the segment sprites evenly across a span of twice width, centred on the
 * object. Each frame a grounded player inside the touch box sets a depressed segment index and a
 * tension that is largest at the centre and zero at the ends. Those two values build a two-sided
 * sine dip, and the segments ease toward it. With animateOnStep set, segment frames also step
 * toward a frame chosen by distance from that index.
 */
using IDHash = System.Int32;

using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class BridgeSpawner : FPBaseObject
{
    private void OnDrawGizmos()
    {
        Vector3 pos = new Vector3();
        pos.z = 0;

        Vector3 p1, p2;
        p1.z = 0;
        p2.z = 0;

        Gizmos.color = new Color(1f, 1f, 1f, 1f);
        Vector3 p;
        p.z = 0;
        Vector3 v;
        v.z = 1;
        v.y = 32;
        v.x = width * 2;
        p.y = transform.position.y;
        p.x = transform.position.x;
        Gizmos.DrawWireCube(p, v);

        if (segments.Length > 0)
        {
            for (int i = 0; i < segments.Length; i++)
            {
                if (segments[i] != null &&
                    segments[i].GetComponent<BoxCollider2D>() != null)
                {
                    float radius = segments[i].GetComponent<BoxCollider2D>().size.x * 0.5f;
                    Gizmos.DrawWireSphere(new Vector3(transform.position.x - width + i / (float)(segments.Length - 1) * width * 2, transform.position.y, transform.position.z), radius);
                }
            }
        }
    }

    public static IDHash classID;
    public FPObjectState    state;

    [Header("Bridge Settings")]
    public FPChildSprite[] segments;
    public float width;
    public float maxTension;

    [Header("Bridge Animation")]
    public bool animateOnStep;
    public Sprite[] frames;

    private float[] height; // Temp Variable
    private int[] animFrame; // Temp Variable

    private float frameTimer;
    private bool frameTimerReset;

    private FPHitBox hbTouch;

    private void Start()
    {
        hbTouch.left = -width;
        hbTouch.top = 100f;
        hbTouch.right = width;
        hbTouch.bottom = -100f;
        hbTouch.enabled = true;

        height = new float[segments.Length];
        animFrame = new int[segments.Length];
        for (int i = 0; i < segments.Length; i++)
        {
            // The prefab references in the array are replaced by the new instances. The first
            // segment sits at -width and the last at +width, so five segments with width 64 get
            // xOffsets -64, -32, 0, 32, 64.
            segments[i] = Instantiate(segments[i]);
            segments[i].parentObject = this;
            segments[i].xOffset = -width + (i / (float)(segments.Length-1)) * width * 2;
        }

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    private void Update()
    {
        for (int i = 0; i < segments.Length; i++)
        {
            this.height[i] = 0.0f;
        }

        // this.width below is half the span, while segmentWidth is a segment's collider size.
        float segmentWidth = segments[0].GetComponent<BoxCollider2D>().size.x;
        // Stands for no player: it is so far away that tensionMod clamps to 0 and every target
        // height stays 0.
        float playerXPosition = -9999.0f;

        {
            FPBaseObject currentObject = null;
            while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
            {
                FPPlayer player = (FPPlayer)currentObject;

                // If several grounded players overlap, the last one ForEach visits sets the dip.
                if (FPCollision.CheckOOBB(this, hbTouch, currentObject, player.hbTouch) && player.onGround)
                {
                    playerXPosition = player.position.x;
                }
            }
        }

        // Counts segment widths from the right end (position.x + width) to the player, clamped to
        // [0, 2*width]. For example, width 64, segment width 16 and a player at the centre give 4.
        int playerDepressedSegment = (int)Mathf.Max(Mathf.Min((Mathf.Abs(playerXPosition - position.x - this.width)) / segmentWidth, this.width*2 ), 0);
        float tensionMod = this.maxTension * Mathf.Max(1.0f-Mathf.Abs(Mathf.Floor(playerXPosition - position.x) / this.width), 0);

        float currentAngle = 0;
        float currentPlayerSegmentxAngle = 180;
        // This is float division, so a count of 0 gives infinity instead of throwing, and the loop
        // that uses it then runs zero times.
        float currentPlayerSegmentyAngle = 90f / playerDepressedSegment;
        float currentSegmentyAngle = 90f / (segments.Length - playerDepressedSegment);

        // With 9 segments and a count of 4, this loop fills indices 0 to 4 at angles 180, 162,
        // 144, 126, 108. The next loop fills 8, 7, 6, 5 at 180, 157.5, 135, 112.5. Both ends stay
        // near 0 and the dip is deepest, near -tension, around index 4.
        for (int i = 0; i < segments.Length - playerDepressedSegment; i++)
        {
            height[i] = Mathf.Sin(Mathf.Deg2Rad * (currentPlayerSegmentxAngle)) * -tensionMod;
            currentPlayerSegmentxAngle -= currentSegmentyAngle;
        }

        for (int i = 0; i < playerDepressedSegment; i++)
        {
            // The Max keeps the index at 0 or above when the count exceeds the segment count, as
            // happens with the no-player position.
            height[Mathf.Max(segments.Length - i - 1, 0)] = Mathf.Sin(Mathf.Deg2Rad * (180 - currentAngle)) * -tensionMod;
            currentAngle += currentPlayerSegmentyAngle;
        }

        // Frames step once on the update where the timer reaches 5. The next update resets it to
        // 0, once frameTimerReset has been set.
        if (frameTimer < 5)
            frameTimer += FPStage.deltaTime;
        else if (frameTimerReset)
            frameTimer = 0;

        for (int i = 0; i < segments.Length; i++)
        {
            // Closes 20% of the remaining gap each frame, so a target of -10 from 0 gives -2, then
            // -3.6.
            segments[i].yOffset += (height[i] - segments[i].yOffset) * 0.2f;

            if (animateOnStep)
            {
                // The segment at index length - count - 1 gets the last frame, and each segment
                // further away drops one frame, floored at 0.
                int targetFrame = Mathf.Max(Mathf.Min(frames.Length - 1 - Mathf.Abs(segments.Length - i - playerDepressedSegment - 1), frames.Length - 1), 0);
                if (frameTimer >= 5)
                {
                    frameTimerReset = true;
                    if (animFrame[i] > targetFrame)
                        animFrame[i]--;
                    else if (animFrame[i] < targetFrame)
                        animFrame[i]++;
                }

                segments[i].childSprite.sprite = frames[animFrame[i]];
            }
        }
    }
}
