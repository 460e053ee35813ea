/*
 * Acts as a hanging bar that players grab while falling onto it; it sags under them and springs
 * back when released. Each frame it scans every player. A falling player whose touch box overlaps
 * the bar is snapped into the hanging state with this bar as its gimmick. Any overlapping hanging
 * player pushes the bar down through BarWeight. With sliding allowed, two 20-unit end boxes keep
 * hanging players inside the bar. startY is the rest height, which the Drawbridge compares against
 * to detect a pull.
 */
using UnityEngine;

public class DrawbridgeLever : FPBaseObject
{
    new public static int classID;

    [Header("Bar Settings")]
    public FPHitBox barDimensions;
    private FPHitBox barEdgeLeft;
    private FPHitBox barEdgeRight;
    public bool allowSliding;
    public AudioClip sfxBar;

    [HideInInspector]
    public float startY;

    private float accel;

    void Start()
    {
        // The edge boxes are 16 tall and span the first and last 20 units of the bar. A bar from
        // -64 to 64 gives a left edge of -64..-44 and a right edge of 44..64.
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

        startY = this.transform.position.y;
        base.Start();
        classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name);
        objectID = classID;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0.75f, 0.5f);
        // Draws the bar's box in the editor, centred on the hitbox midpoint plus the transform
        // position.
        Gizmos.DrawCube(new Vector3((barDimensions.right + barDimensions.left) * 0.5f + this.transform.position.x, (barDimensions.top + barDimensions.bottom) * 0.5f + this.transform.position.y, this.transform.position.z), new Vector3(barDimensions.right - barDimensions.left, barDimensions.top - barDimensions.bottom, 1));
    }

    void Update()
    {
        FPBaseObject currentObject = null;
        while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
        {
            FPPlayer player = (FPPlayer)currentObject;

            //Check if player is on the bar
            if (FPCollision.CheckAABB(this, barDimensions, currentObject, player.hbTouch))
            {
                // Hurt or KO players, and players with barTimer still positive, cannot grab; a
                // hanging player in that case goes to the else branch below.
                if (player.state != player.State_Hurt && player.state != player.State_KO && player.barTimer <= 0)
                {
                    //Become hanging state
                    float playerY;
                    // Milla's y is taken 12 lower and switched-animator players' 8 lower, so they
                    // grab while up to that much above the normal grab height.
                    if (player.characterID == FPCharacterID.MILLA)
                        playerY = player.position.y - 12;
                    else if (player.hasSwitchedAnimators)
                        playerY = player.position.y - 8;
                    else
                        playerY = player.position.y;

                    // Grabbing requires falling with the adjusted y at or below the bar line. The
                    // player is then snapped so the top of its touch box sits on the bar's y.
                    if (player.velocity.y < 0 && playerY <= position.y - player.hbTouch.top) 
                    {
                        player.position.y = position.y - player.hbTouch.top;
                        // Without sliding, both edge flags are set and the player is centred on
                        // the bar. With sliding they are cleared, so the edge boxes below can set
                        // them.
                        if (!allowSliding)
                        {
                            player.hangingLeftEdge = true;
                            player.hangingRightEdge = true;
                            player.position.x = this.position.x;
                        }
                        else
                        {
                            player.hangingLeftEdge = false;
                            player.hangingRightEdge = false;
                        }

                        player.gimmickOffset.x = player.position.x - this.position.x;
                        player.gimmickOffset.y = player.position.y - this.position.y;
                        player.targetGimmick = this;
                        player.state = player.State_Hanging;
                        player.SetPlayerAnimation("Hanging");
                        player.onGround = false;
                        player.jumpAbilityFlag = false;
                        player.boostCount = 0;

                        FPAudio.PlaySfx(sfxBar);
                        player.Action_StopSound();
                    }

                    //Bar weight/springback
                    if (player.state == player.State_Hanging)
                    {
                        BarWeight();
                        player.position.y = position.y + 8 - player.hbTouch.top;
                    }
                }
                else if(player.state == player.State_Hanging)
                {
                    // A hanging player with barTimer still running is dropped into the air only
                    // after passing either end of the bar.
                    if (player.position.x > this.position.x + barDimensions.right || player.position.x < this.position.x + barDimensions.left)
                    {
                        player.state = player.State_InAir;
                        player.genericTimer = 0;
                    }
                }
            }

            //Check sliding edges
            if (allowSliding)
            {
                // The right edge is tested first, so a player overlapping both edges is clamped on
                // the right only.
                if (FPCollision.CheckAABB(this, barEdgeRight, currentObject, player.hbTouch))
                {
                    player = (FPPlayer)currentObject;
                    if(player.state == player.State_Hanging && player.position.x > this.position.x + barEdgeRight.left)
                    {
                        // Pins the player at the edge box's inner side with no horizontal speed.
                        player.position.x = this.position.x + barEdgeRight.left;
                        player.velocity.x = 0;
                        player.hangingRightEdge = true;
                    }
                }
                else if (FPCollision.CheckAABB(this, barEdgeLeft, currentObject, player.hbTouch))
                {
                    player = (FPPlayer)currentObject;
                    if (player.state == player.State_Hanging && player.position.x < this.position.x + barEdgeLeft.right)
                    {
                        player.position.x = this.position.x + barEdgeLeft.right;
                        player.velocity.x = 0;
                        player.hangingLeftEdge = true;
                    }
                }
            }
        }

        // BarWeight zeroes accel on every weighted frame, so the springback builds from rest only
        // after release. While weighted, this still lifts the bar 0.2 after BarWeight lowers it 2,
        // a net sag of 1.8 per frame at deltaTime 1.
        if(this.position.y < startY)
        {
            accel += FPStage.deltaTime * 0.2f;
            this.position.y = Mathf.Min(this.position.y + accel, startY);
        }
    }

    void BarWeight()
    {
        accel = 0;
        // Sag is floored at 40 below startY.
        this.position.y = Mathf.Max(this.position.y - 2 * FPStage.deltaTime, startY - 40);
    }
}
