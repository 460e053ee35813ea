/*
 * Lifts airborne players inside its hitbox and spawns drifting leaves for effect. Every 3
 * deltaTime units it creates one FallingLeaf at a random x across the hitbox, using a random
 * sprite from debrisSprites. Each leaf's speed is pushSpeed scaled by 0.8–2.2 on each axis, and it
 * lasts 80–110 units. A player in the box who is not grounded, hanging, in ball state or knocked
 * out loses jump abilities and gets an upward push, with vertical speed capped at pushSpeed.y.
 */
using UnityEngine;

///---------------
///GENERIC OBJECTS
///---------------
public class WindCollider : FPBaseObject
{
	public static int classID = -1;

	//inspector variables
	public FPHitBox hbTouch;
	public Vector2 pushSpeed;

	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[1];

	//debris manager
	private float debrisTimer = 0;

	//Debug Functions
	private void OnDrawGizmosSelected ()
	{
		Vector3 v0 = new Vector3(0,0,0), v1 = new Vector3(0,0,0);

		//render solid hitbox
		if (hbTouch.visible)
		{
			Gizmos.color = new Color(0.75f, 0, 0, 1);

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

	//New Start
	void Start ()
	{
		base.Start();

		//register class
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
		objectID = classID;
	}

	// Update is called once per frame
	void Update ()
	{
		//Spawn Debris
		debrisTimer += FPStage.deltaTime;

		if (debrisTimer > 3.0f)
		{
			debrisTimer = 0f;

			// The leaf's y is never lower than 30 units below the camera's bottom edge.
			FallingLeaf newLeaf = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, position.x + UnityEngine.Random.Range(hbTouch.left, hbTouch.right), Mathf.Max(position.y, FPCamera.stageCamera.bottom - 30));

			// The integer Range excludes its upper bound, so any sprite can be picked;
			// debrisSprites needs at least one entry to index.
			newLeaf.leafSprite = debrisSprites[UnityEngine.Random.Range(0, debrisSprites.Length)];
			newLeaf.floatingSpeed = new Vector2(pushSpeed.x * UnityEngine.Random.Range(0.8f, 2.2f), pushSpeed.y * UnityEngine.Random.Range(0.8f, 2.2f));
			newLeaf.duration = UnityEngine.Random.Range(80f, 110f);
		}

		FPBaseObject checkObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref checkObject))
		{
			FPPlayer player = (FPPlayer)checkObject;

			if (FPCollision.CheckAABB(this, hbTouch, checkObject, player.hbTouch))
			{
				if (!player.onGround && player.state != player.State_Hanging && player.state != player.State_Ball && player.state != player.State_KO && player.state != player.State_KO_Recover)
				{
					if (player.state == player.State_Ground)
						player.state = player.State_InAir;

					// A player still rising from a jump is switched to the Spring animation; other
					// animations are left alone.
					if (player.currentAnimation == "Jumping" && player.velocity.y > 0)
						player.SetPlayerAnimation("Spring", 0, 0);

					player.jumpReleaseFlag = false;
					player.jumpAbilityFlag = false;
					player.boostCount = 0;

					if (player.onGround)
					{
						player.angle = 0;
						player.velocity.x = player.groundVel;
						player.onGround = false;
					}

					// Each frame this cancels gravity and adds 1 per deltaTime unit, then caps the
					// result at pushSpeed.y. For example, velocity.y 3 with gravity 0.375 and
					// deltaTime 1 gives 4, then min(4, pushSpeed.y); with pushSpeed.y 3 the result
					// is 3.
					player.velocity.y = Mathf.Min(player.velocity.y - (player.gravityStrength * FPStage.deltaTime) + (FPStage.deltaTime * 1f), pushSpeed.y);
				}
			}
		}
	}
}
