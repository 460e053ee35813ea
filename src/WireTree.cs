/*
 * A wire swing: a player who flies into the hitbox fast enough, heading away from the centre, is
 * captured in ball form and swung around the object. The swing is drawn with a row of wire sprites
 * and lasts until the player jumps, stalls, gets hurt, or lands near the sides of the arc. Start
 * copies each wire sprite prefab and hides the copies. State_Default waits for a capture, then
 * State_Swing moves the rider and sprites each frame. Once the rider is gone, the wire swings on
 * until swingAngle reaches 160–200, then hides and ignores contact for 30 deltaTime units.
 * Action_Dismount restores the player's draw order and releases them; Action_KnockOff also
 * destroys the wire and object.
 */
using UnityEngine;

///-----------------
///WIRE TREE OBJECTS
///-----------------
public class WireTree : FPBaseObject
{
	public static int classID = -1;
	public FPObjectState state;

	[Header("Wire Tree Settings")]
	public GameObject[] wireSprites;
	public Sprite leafSprite;

	public FPHitBox hbTouch;

	//values
	private float touchTimer = 0;

	//values
	private FPPlayer targetPlayer;

	/// <summary>
	/// Height the wire sprites hang from: it follows the rider while swinging and is clamped to the
	/// hitbox top while moving up.
	/// </summary>
	private float playerY;
	/// <summary>
	/// Copied from the player's velocity on capture: x drives the angle and the arc radius, and y
	/// is the rider's vertical speed under half gravity.
	/// </summary>
	private Vector2 swingSpeed;

	/// <summary>
	/// Degrees around the object, kept in 0–360 while swinging; sin sets the horizontal offset and
	/// cos the front/back draw order.
	/// </summary>
	private float swingAngle = 0;

	//Debug Functions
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

	void Start()
	{
		state = State_Default;

		//instantiate wire sprites
		for (int i = 0; i < wireSprites.Length; i++)
		{
			// Each prefab entry is replaced by its scene copy, so the array holds the live sprites
			// that State_Swing moves and Action_KnockOff destroys.
			wireSprites[i] = GameObject.Instantiate(wireSprites[i]);
			wireSprites[i].GetComponent<SpriteRenderer>().enabled = false;
		}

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

	void State_Default ()
	{
		// touchTimer is set only when a riderless swing comes to rest, so contact is ignored for
		// 30 deltaTime units after each swing.
		if (touchTimer <= 0)
		{
			FPBaseObject checkObject = null;

			while (FPStage.ForEach(FPPlayer.classID, ref checkObject))
			{
				FPPlayer player = (FPPlayer)checkObject;

				if (FPCollision.CheckOOBB(this, hbTouch, checkObject, player.hbTouch))
				{
					if (!player.onGround && player.state != player.State_KO)
					{
						// Capture needs more than 2 horizontal speed, moving away from the centre
						// on the side the player is on; slower players, or players heading inward,
						// pass through.
						if (player.velocity.x > 2 && player.position.x > position.x)
						{
							player.onGround = false;
							player.jumpAbilityFlag = false;
							player.state = player.State_Ball;
							player.Action_StopSound();
							state = State_Swing;
							swingAngle = 0;
							swingSpeed = player.velocity;
							this.targetPlayer = player;
							playerY = player.position.y;
							// The object stays always active for the whole swing, and goes back to
							// XY_RANGE when the wire comes to rest.
							activationMode = FPActivationMode.ALWAYS_ACTIVE;

							for (int i = 0; i < wireSprites.Length; i++)
							{
								wireSprites[i].GetComponent<SpriteRenderer>().enabled = true;
							}
						}
						else if (player.velocity.x < -2 && player.position.x < position.x)
						{
							player.onGround = false;
							player.jumpAbilityFlag = false;
							player.state = player.State_Ball;
							player.Action_StopSound();
							state = State_Swing;
							swingAngle = 0;
							swingSpeed = player.velocity;
							this.targetPlayer = player;
							playerY = player.position.y;
							activationMode = FPActivationMode.ALWAYS_ACTIVE;

							for (int i = 0; i < wireSprites.Length; i++)
							{
								wireSprites[i].GetComponent<SpriteRenderer>().enabled = true;
							}
						}
					}
				}
			}
		}
		else
		{
			touchTimer -= FPStage.deltaTime;
		}
	}

	void State_Swing ()
	{
		float width = hbTouch.right - hbTouch.left;

		if (targetPlayer != null)
		{
			if (targetPlayer.state != targetPlayer.State_Hurt && targetPlayer.state != targetPlayer.State_KO)
			{
				//Stay in ball state (prevent player from fumbling the animation)
				targetPlayer.state = targetPlayer.State_Ball;
			}

			targetPlayer.SetPlayerAnimation("Rolling", 0f, 0);
			targetPlayer.jumpReleaseFlag = false;
			targetPlayer.jumpAbilityFlag = false;

			// The radius grows with the sprite count and the speed. With width 32, 3 sprites and
			// speed 8, it is 32 + 3·24 = 104, so at swingAngle 90 the rider is 104 to the right.
			targetPlayer.position.x = position.x + (Mathf.Sin(Mathf.Deg2Rad * swingAngle) * (width + (wireSprites.Length * (16 + Mathf.Abs(swingSpeed.x)))));
			// cos maps to order 1 at 0°, -2 at 90° and -5 at 180°, putting the rider in front near
			// 0° and behind near 180°; the child sprite copies it.
			targetPlayer.GetComponent<SpriteRenderer>().sortingOrder = (int)(Mathf.Cos(Mathf.Deg2Rad * swingAngle) * 3) - 2;

			if (targetPlayer.childSprite != null)
				targetPlayer.childSprite.childSprite.sortingOrder = targetPlayer.GetComponent<SpriteRenderer>().sortingOrder;

			if (targetPlayer.hitStun <= 0)
			{
				swingSpeed.y += targetPlayer.gravityStrength * 0.5f * FPStage.deltaTime;
				targetPlayer.position.y += swingSpeed.y * FPStage.deltaTime;
			}

			if (swingSpeed.y < -24)
				swingSpeed.y = -24;

			if (targetPlayer.onGround)
			{
				swingSpeed.y = 0;
			}

			playerY = targetPlayer.position.y;

			//launch player off
			if (targetPlayer.state == targetPlayer.State_Hurt || targetPlayer.state == targetPlayer.State_KO)
			{
				targetPlayer.velocity.x = Mathf.Sin(Mathf.Deg2Rad * swingAngle) * Mathf.Abs(swingSpeed.x);

				Action_Dismount();
			}
			else if (targetPlayer.input.jumpPress == true || swingSpeed.x == 0)
			{
				targetPlayer.Action_Jump();
				targetPlayer.velocity.x = Mathf.Sin(Mathf.Deg2Rad * swingAngle) * Mathf.Abs(swingSpeed.x);

				Action_Dismount();
			}
			else if (targetPlayer.onGround)
			{
				// Landing releases the rider only near the sides of the arc, 80–100° or 260–280°,
				// where they are furthest out; elsewhere ground contact only zeroes the vertical
				// swing speed.
				if ((swingAngle >= 80 && swingAngle <= 100) || (swingAngle >= 260 && swingAngle <= 280))
				{
					targetPlayer.onGround = true;
					targetPlayer.state = targetPlayer.State_Ground;
					targetPlayer.groundVel = Mathf.Sin(Mathf.Deg2Rad * swingAngle) * Mathf.Abs(swingSpeed.x);

					Action_Dismount();
				}
			}
		}
		else
		{
			// With no rider, the wire keeps swinging until the angle is in 160–200. It then hides,
			// arms touchTimer and returns to range-based activation.
			if (swingAngle >= 160 && swingAngle <= 200)
			{
				for (int i = 0; i < wireSprites.Length; i++)
				{
					wireSprites[i].GetComponent<SpriteRenderer>().enabled = false;
				}

				this.state = State_Default;
				touchTimer = 30;
				activationMode = FPActivationMode.XY_RANGE;
			}
		}

		if (targetPlayer == null || targetPlayer.hitStun <= 0)
		{
			// The angle advances by half of swingSpeed.x per deltaTime unit, and stops while the
			// rider is in hit stun so the wire freezes with them.
			swingAngle += swingSpeed.x * 0.5f * FPStage.deltaTime;

			if (swingAngle >= 360)
				swingAngle -= 360;
			if (swingAngle < 0)
				swingAngle += 360;

			if ((playerY > position.y + hbTouch.top) && swingSpeed.y > 0)
			{
				playerY = position.y + hbTouch.top;
				swingSpeed.y = 0;
			}
		}

		for (int i = 0; i < wireSprites.Length; i++)
		{
			float destX, destY, destZ;
			float length = wireSprites.Length;

			// Sprite i sits on the same arc at radius width + i·(16 + |x|) and height playerY +
			// (length − i)·(24 − |x|), so sprite 0 hangs highest. Faster swings flatten the wire.
			// Its z is −(i+1)·cos, which is positive behind the object near 180°.
			destX = position.x + (Mathf.Sin(Mathf.Deg2Rad * swingAngle) * (width + (i * (16 + Mathf.Abs(swingSpeed.x)))));
			destY = playerY - (i * (24 - Mathf.Abs(swingSpeed.x))) + ((length) * (24 - Mathf.Abs(swingSpeed.x)));
			destZ = (Mathf.Cos(Mathf.Deg2Rad * swingAngle) * (-(i + 1)));

			wireSprites[i].transform.position = new Vector3(destX, destY, destZ);
		}

		// While vertical speed is downward and larger than the horizontal speed, the horizontal
		// speed grows by one per deltaTime unit in its own direction.
		if (swingSpeed.x > 0 && swingSpeed.x < -swingSpeed.y)
			swingSpeed.x += (FPStage.deltaTime);
		else if (swingSpeed.x < 0 && swingSpeed.x > -swingSpeed.y)
			swingSpeed.x -= (FPStage.deltaTime);
	}

	/// <summary>
	/// Throws off any rider as a jump press would. It then bursts each wire sprite into 8 leaves,
	/// 45° apart starting at 22.5° and 12 units out, with outward speed rising from 2 to 3.75 by
	/// leaf index. Finally it destroys the sprites and this object.
	/// </summary>
	public void Action_KnockOff ()
	{
		if (targetPlayer != null)
		{
			targetPlayer.Action_Jump();
			targetPlayer.velocity.x = Mathf.Sin(Mathf.Deg2Rad * swingAngle) * Mathf.Abs(swingSpeed.x);

			Action_Dismount();
		}

		//Shatter wire sprite into leaves
		for (int j = 0; j < wireSprites.Length; j++)
		{
			for (int i = 0; i < 8; i++)
			{
				FallingLeaf newLeaf = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, wireSprites[j].transform.position.x + (Mathf.Cos(Mathf.Deg2Rad * (i * 45 + 22.5f)) * 12), wireSprites[j].transform.position.y + (Mathf.Sin(Mathf.Deg2Rad * (i * 45 + 22.5f)) * 12));

				newLeaf.leafSprite = leafSprite;
				newLeaf.floatingSpeed = new Vector2(Mathf.Cos(Mathf.Deg2Rad * (i * 45 + 22.5f)) * (2.0f + i * 0.25f), Mathf.Sin(Mathf.Deg2Rad * (i * 45 + 22.5f)) * (2.0f + i * 0.25f));
				newLeaf.duration = UnityEngine.Random.Range(50f, 100f);
			}

			Destroy(wireSprites[j].gameObject);
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// Sets the rider's draw order, and the child sprite's, back to 3, then drops the reference;
	/// callers set the player's state and velocity before this.
	/// </summary>
	private void Action_Dismount()
	{
		targetPlayer.GetComponent<SpriteRenderer>().sortingOrder = 3;

		if (targetPlayer.childSprite != null)
			targetPlayer.childSprite.childSprite.sortingOrder = targetPlayer.GetComponent<SpriteRenderer>().sortingOrder;

		targetPlayer = null;
	}
}
