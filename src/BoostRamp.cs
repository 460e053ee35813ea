/*
 * Pushes any player on this object's 2D collider along it every frame, and on the first frame of a
 * fresh contact also puts that player into a guarded pose. That first contact adds launchSpeed
 * once, spawns a flash and plays a sound. Start caches the collider, then Update runs
 * State_Default once stage objects are registered. targetPlayer holds the last launched player, so
 * the one-off launch waits until that player leaves the collider.
 */
using UnityEngine;

///----------------
///BOOST RAMP CLASS
///----------------
public class BoostRamp : FPBaseObject
{
	public static int classID = -1;
	public FPObjectState state;

	//inspector variables
	[Header("Boost Ramp Settings")]
	public float launchSpeed;
	public AudioClip sfxBoost;

	private Collider2D colliderRamp;
	private FPPlayer targetPlayer;

	//Start
	void Start()
	{
		colliderRamp = GetComponent<Collider2D>();
		state = State_Default;

		base.Start();
		//register class
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
		objectID = classID;
	}

	// Update is called once per frame
	void Update()
	{
		//State machine
		if (FPStage.objectsRegistered && state != null)
			state();
	}

	void State_Default()
	{
		FPBaseObject checkObject = null;

		while (FPStage.ForEach(FPPlayer.classID, ref checkObject))
		{
			FPPlayer player = (FPPlayer)checkObject;

			if (player.colliderGround == colliderRamp)
			{
				// The sign of launchSpeed picks the direction: with 6, groundVel 2 becomes 6 while
				// 9 stays 9; with -6, groundVel 1 drops to -6. Zero leaves groundVel alone.
				if (launchSpeed > 0)
					player.groundVel = Mathf.Max(launchSpeed, player.groundVel);
				else if (launchSpeed < 0)
					player.groundVel = Mathf.Min(launchSpeed, player.groundVel);
			}

			if (player.onGround && player.colliderGround == colliderRamp && targetPlayer != player)
			{
				// Knocked-out players keep their KO state but still get the boost and pose below.
				if (player.state != player.State_KO && player.state != player.State_KO_Recover)
					player.state = player.State_Guard;

				player.SetPlayerAnimation("GuardAir", 0, 0);
				player.jumpReleaseFlag = false;
				player.jumpAbilityFlag = false;
				player.boostCount = 0;
				player.flashTime = 15;
				player.guardTime = 30;
				player.invincibilityTime = Mathf.Max(player.invincibilityTime, 15);

				player.groundVel += launchSpeed;

				targetPlayer = player;

				GuardFlash flash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
				flash.parentObject = this;

				FPAudio.PlaySfx(sfxBoost);
			}
			else if (player.colliderGround != colliderRamp && targetPlayer == player)
			{
				targetPlayer = null;
			}
		}
	}
}
