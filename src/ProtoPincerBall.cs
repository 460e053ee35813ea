/*
 * A ball that waits until a player enters a box around it, then rolls under gravity and breaks any
 * breakable object it touches. Past endX it either swings once around a circular wire before
 * rolling on, or switches to another collision layer. Start works out the detection box edges in
 * world space from the start position, so the box does not follow the object later. Update drives
 * the state machine: State_Default leads to State_Rolling. If the wire is enabled and not yet
 * passed, State_Rolling leads to State_Wire, which hands back to State_Rolling after one turn.
 * hitStun pauses rolling briefly after each hit.
 */
using UnityEngine;

public class ProtoPincerBall : FPBase360
{
	public static int classID = -1;
	public FPObjectState state;

	[Header("Ball Settings")]
	public Transform childSprite;
	public FPHitBox hbTouch;
	public Vector2 detectionRange;
	public Vector2 detectionOffset;
	public Vector2 startVelocity;
	public float endX;
	public AudioClip sfxRolling;

	[Header("Wire Settings")]
	public bool enableWire = true;
	public GameObject[] wireSegment;

	//values
	private float edgeLeft;
	private float edgeRight;
	private float edgeTop;
	private float edgeBottom;

	//Hit stun
	[HideInInspector]
	public float hitStun = 0;
	/// <summary>
	/// Rotation of childSprite in degrees, turned against the direction of travel to show rolling;
	/// it is wrapped only when it goes below zero.
	/// </summary>
	private float childAngle = 0;

	//Debug Functions
	private void OnDrawGizmosSelected ()
	{
		Vector3 v0 = new Vector3(0,0,0), v1 = new Vector3(0,0,0);

		//render touch hitbox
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

		//render detection range
		Gizmos.color = new Color(1, 1, 1, 1);

		// detectionRange is a half-size, so the drawn box is twice detectionRange wide and tall,
		// centred on detectionOffset from the object.
		Vector3 boxPos = new Vector3(0,0,0), boxSize = new Vector3(0,0,1);
		boxSize.x = detectionRange.x * 2;
		boxSize.y = detectionRange.y * 2;

		boxPos.x = transform.position.x + detectionOffset.x;
		boxPos.y = transform.position.y + detectionOffset.y;
		Gizmos.DrawWireCube(boxPos, boxSize);
	}

	void Start()
	{
		edgeLeft = transform.position.x - detectionRange.x + detectionOffset.x;
		edgeRight = transform.position.x + detectionRange.x + detectionOffset.x;
		edgeBottom = transform.position.y - detectionRange.y + detectionOffset.y;
		edgeTop = transform.position.y + detectionRange.y + detectionOffset.y;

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

	void State_Default ()
	{
		FPBaseObject checkObject = null;

		while (FPStage.ForEach(FPPlayer.classID, ref checkObject))
		{
			FPPlayer targetPlayer = (FPPlayer)checkObject;

			// Comparisons are strict, so a player standing exactly on an edge does not start the
			// roll.
			if (targetPlayer.position.x > edgeLeft && targetPlayer.position.x < edgeRight)
			{
				if (targetPlayer.position.y > edgeBottom && targetPlayer.position.y < edgeTop)
				{
					state = State_Rolling;
					velocity = startVelocity;
					onGround = false;
					FPAudio.PlaySfx(sfxRolling);
				}
			}
		}
	}

	void State_Rolling ()
	{
		if (hitStun <= 0)
		{
			if (onGround)
			{
				// On the ground, speed along the surface is reset to startVelocity.x every frame,
				// so it stays constant; in the air, gravity of 0.375 per deltaTime unit is applied
				// here by hand.
				groundVel = startVelocity.x;
				velocity.y = 0;
			}
			else
			{
				position.y += (velocity.y * FPStage.deltaTime);
				velocity.y -= (0.375f * FPStage.deltaTime);
			}

			FPBaseObject checkObject = null;

			while (FPStage.ForEach(FPBreakable.classID, ref checkObject))
			{
				FPBreakable targetObject = (FPBreakable)checkObject;

				if (FPCollision.CheckOOBB(this, hbTouch, checkObject, targetObject.hbSolid))
				{
					// The spark lands a third of the way from the target toward the ball,
					// (2·target + ball) / 3, plus up to 10 units of jitter; with target x 100 and
					// ball x 130 it is near 110.
					FPStage.CreateStageObject(HitSpark.classID, (targetObject.position.x * 2 + position.x) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (targetObject.position.y * 2 + position.y) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
					targetObject.Hit();
					// A hit skips movement for the rest of this frame through the check below, and
					// later frames count hitStun down before rolling resumes.
					hitStun = 4;
				}
			}

			if (hitStun <= 0)
			{
				Process360Movement();

				if (onGround)
					childAngle -= (groundVel * 2 * FPStage.deltaTime);
				else
					childAngle -= (velocity.x * 2 * FPStage.deltaTime);

				if (childAngle < 0)
					childAngle += 360;

				angle = groundAngle;

				childSprite.transform.localRotation = Quaternion.Euler(0, 0, childAngle);
			}

			if (position.x > endX)
			{
				if (enableWire && !wirePassed)
				{
					for (int i = 0; i < wireSegment.Length; i++)
					{
						// Each prefab entry is replaced by its scene copy, so State_Wire moves and
						// later destroys the copies held in the array.
						wireSegment[i] = GameObject.Instantiate(wireSegment[i]);
					}

					// The anchor sits 160 above the ball at endX, and angle 270 gives cos 0 and
					// sin -1. That places the ball exactly 160 below the anchor, matching the
					// radius used in State_Wire.
					wireAnchorPoint = new Vector2(endX, (position.y + 160));
					wireAngle = 270;

					state = State_Wire;
				}
				else
				{
					// With the wire disabled or already passed, crossing endX only sets collision
					// layer 512 each frame, and the ball keeps rolling.
					collisionLayer = 512;
				}
			}
		}
		else
		{
			hitStun -= FPStage.deltaTime;
		}
	}

	Vector2 wireAnchorPoint;
	float wireAngle = 0;
	/// <summary>
	/// Set after one full swing so that staying past endX does not start the wire again.
	/// </summary>
	bool wirePassed = false;

	void State_Wire ()
	{
		position.x = wireAnchorPoint.x + (Mathf.Cos(Mathf.Deg2Rad * wireAngle) * 160.0f);
		position.y = wireAnchorPoint.y + (Mathf.Sin(Mathf.Deg2Rad * wireAngle) * 160.0f);

		for (int i = 0; i < wireSegment.Length; i++)
		{
			float destX = 0, destY = 0, destZ = 0;
			float length = wireSegment.Length;

			// Segment 0 sits on the ball and later segments step linearly toward the anchor; with
			// 4 segments, segment 2 lies halfway.
			destX = position.x * (1.0f - i / length) + wireAnchorPoint.x * (i / length);
			destY = position.y * (1.0f - (i / length)) + wireAnchorPoint.y * (i / length);

			destZ = 0;

			wireSegment[i].transform.position = new Vector3(destX, destY, destZ);
		}

		childAngle -= (velocity.x * FPStage.deltaTime);

		if (childAngle < 0)
			childAngle += 360;

		childSprite.transform.localRotation = Quaternion.Euler(0, 0, childAngle);

		// The angle grows by 5 minus 3·sin(angle) per deltaTime unit. Near 270 (bottom) sin is -1,
		// so it moves 8. Near 450 (top) sin is 1, so it moves only 2, and the ball slows as it
		// climbs.
		wireAngle += (Mathf.Sin(Mathf.Deg2Rad * wireAngle) * -3 * FPStage.deltaTime) + ((5 * FPStage.deltaTime));

		// 630 is one full turn on from the start at 270, back at the bottom under the anchor.
		if (wireAngle >= 630)
		{
			for (int i = 0; i < wireSegment.Length; i++)
			{
				Destroy(wireSegment[i].gameObject);
			}

			wirePassed = true;
			state = State_Rolling;
		}
	}
}
