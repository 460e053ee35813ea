/*
 * Launches a player who touches its hitbox along the ring's own angle, and keeps forcing that
 * velocity for a set time. On contact while boostTimer is at or below zero, the player is put in
 * the air with the BoostRing animation and snapped to the ring's centre. The launch velocity comes
 * from angle and launchSpeed, boostTimer restarts from duration, and a flash and sound play. While
 * the timer runs, the last launched player is held to that velocity as long as their animation is
 * still BoostRing. The timer is shared by all players, so a ring launches at most once per
 * duration.
 */
using UnityEngine;

///----------------
///BOOST RING CLASS NEW
///----------------
public class BoostRing : FPBaseObject
{
	public static int classID = -1;
	public FPObjectState state;

	//inspector variables
	[Header("Boost Ring Settings")]
	public FPHitBox hbTouch;

	public float launchSpeed;

	public float duration;
	public AudioClip sfxBoost;

	private FPPlayer targetPlayer;
	/// <summary>
	/// Counts down by FPStage.deltaTime at the end of each State_Default; a touch launches only
	/// once it is at or below zero.
	/// </summary>
	private float boostTimer = 0;

	/// <summary>
	/// Draws the four edges of hbTouch around the object in the editor when it is selected.
	/// </summary>
	private void OnDrawGizmosSelected ()
	{
		Vector3 v0 = new Vector3(0,0,0), v1 = new Vector3(0,0,0);

		//render solid hitbox
		if (hbTouch.visible)
		{
			Gizmos.color = new Color(0, 1, 0, 1);

			v0.x = transform.position.x + hbTouch.left;
			v1.x = transform.position.x + hbTouch.right;

			v0.y = transform.position.y + hbTouch.top;
			v1.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine(v0,v1);

			v0.x = transform.position.x + hbTouch.left;
			v1.x = transform.position.x + hbTouch.right;

			v0.y = transform.position.y + hbTouch.bottom;
			v1.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(v0,v1);

			v0.x = transform.position.x + hbTouch.left;
			v1.x = transform.position.x + hbTouch.left;

			v0.y = transform.position.y + hbTouch.top;
			v1.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(v0,v1);

			v0.x = transform.position.x + hbTouch.right;
			v1.x = transform.position.x + hbTouch.right;

			v0.y = transform.position.y + hbTouch.top;
			v1.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(v0,v1);
		}
	}

	//Start
	void Start ()
	{
		state = State_Default;

		base.Start();
		//register class
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
		objectID = classID;
	}

	// Update is called once per frame
	void Update ()
	{
		//State machine
		if (FPStage.objectsRegistered && state != null)
			state();
	}

	void State_Default ()
	{
		FPBaseObject checkObject = null;

		while (FPStage.ForEach(FPPlayer.classID, ref checkObject))
		{
			FPPlayer player = (FPPlayer)checkObject;

			if (FPCollision.CheckOOBB(this, hbTouch, checkObject, player.hbTouch) && boostTimer <= 0)
			{
				if (player.state != player.State_KO && player.state != player.State_KO_Recover)
					player.state = player.State_InAir;

				player.SetPlayerAnimation("BoostRing", 0, 0);
				player.jumpReleaseFlag = false;
				player.jumpAbilityFlag = false;
				player.boostCount = 0;
				player.onGround = false;
				player.flashTime = 15;
				player.guardTime = 30;
				player.invincibilityTime = Mathf.Max(player.invincibilityTime, 15);

				player.position = position;
				// The offset angle drives both axes; for angle 90, angle - 450 is -360, so sin
				// gives 0 and cos gives 1, sending the player straight up at launchSpeed. The
				// player's angle is set to the same offset value.
				player.velocity.x = Mathf.Sin((angle - 450) * Mathf.Deg2Rad) * -launchSpeed;
				player.velocity.y = Mathf.Cos((angle - 450) * Mathf.Deg2Rad) * launchSpeed;
				player.angle = angle - 450;

				targetPlayer = player;

				boostTimer = duration;

				GuardFlash flash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
				flash.parentObject = this;

				FPAudio.PlaySfx(sfxBoost);
			}

			// Checking the animation lets the player break out early: once anything changes it,
			// the ring stops overriding velocity even while the timer runs.
			if (boostTimer > 0 && player == targetPlayer && player.currentAnimation == "BoostRing")
			{
				player.angle = angle - 450;
				player.velocity.x = Mathf.Sin((angle - 450) * Mathf.Deg2Rad) * -launchSpeed;
				player.velocity.y = Mathf.Cos((angle - 450) * Mathf.Deg2Rad) * launchSpeed;
			}
		}

		// Decrementing after the player loop means a launch and its first forced frame happen
		// before the timer starts shrinking.
		if (boostTimer > 0)
			boostTimer -= FPStage.deltaTime;
	}
}
