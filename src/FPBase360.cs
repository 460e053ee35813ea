/*
 * Moves an object over 2D terrain at any angle by line-casting a set of sensors (indices 0 to 13)
 * against collisionLayer, with one mode that follows the surface while onGround and another that
 * moves freely in the air. Process360Movement is the per-frame entry point. It hides the object's
 * own collider, records last-frame values and calls GroundCollision or AirCollision. Each of those
 * places the sensors, clips the move at the nearest accepted hit and updates position, velocity,
 * groundVel, groundAngle and the ground, wall and roof colliders. Start must run first, because it
 * gives each sensor its one-slot hit buffer.
 */
using UnityEngine;

public class FPBase360 : FPBaseObject {

	[Header("360 Movement Settings")]
	public bool terrainCollision;
	/// <summary>
	/// When true, sensorAngle follows groundAngle even at zero groundVel, and the stand-still
	/// branch of GroundCollision is skipped. Process360Movement clears it after every call.
	/// </summary>
	[HideInInspector] public bool mustRotate;
	[HideInInspector] public bool onGround;
	[HideInInspector] public bool onGroundLastFrame;
	/// <summary>
	/// Speed along the surface while onGround, signed along groundAngle; on landing it is derived
	/// from velocity in AirCollision.
	/// </summary>
	[HideInInspector] public float groundVel;
	/// <summary>
	/// Surface slope in degrees, kept in [0,360) after a hit: a normal of (0,1) gives 0,
	/// (-0.707,0.707) gives 45, (0,-1) gives 180 and (1,0) gives 270.
	/// </summary>
	[HideInInspector] public float groundAngle;
	/// <summary>
	/// Rotation applied to the ground sensors. It only takes groundAngle while moving or when
	/// mustRotate is set, so a standing object keeps its old sensor orientation.
	/// </summary>
	[HideInInspector] public float sensorAngle;
	/// <summary>
	/// AirCollision rotates velocity by minus this angle so that "down" is negative y before the
	/// landing and roof rules run, then rotates it back.
	/// </summary>
	[HideInInspector] public float gravityAngle;
	/// <summary>
	/// Offset for the current move or step; hits shorten or redirect it before it is added to
	/// position.
	/// </summary>
	[HideInInspector] public Vector2 destination;

	/// <summary>
	/// Maps sensorAngle to a 90 degree band centred on 0, 90, 180 or 270, numbered as the constants
	/// below.
	/// </summary>
	[HideInInspector] public int quadrant;
	public const int QUADRANT_FLOOR = 0;
	public const int QUADRANT_LWALL = 1;
	public const int QUADRANT_ROOF = 2;
	public const int QUADRANT_RWALL = 3;

	[HideInInspector] public Vector2 prevVelocity;
	[HideInInspector] public float prevGroundVel;

	/// <summary>
	/// All three are reset to null at the start of each Process360Movement, so a non-null value
	/// means contact during this call.
	/// </summary>
	[HideInInspector] public Collider2D colliderGround;
	[HideInInspector] public Collider2D colliderWall;
	[HideInInspector] public Collider2D colliderRoof;
	/// <summary>
	/// Layout: 0-4 feet, 5/6 left/right walls, 7/8 low side bounds, 9/10 high side bounds, 11-13
	/// head. Loops index up to 13, so the array needs at least SENSOR_COUNT entries.
	/// </summary>
	public FPSensor[] collisionSensors;
	public const int SENSOR_COUNT = 14;
	/// <summary>
	/// Starting index of the side sensor scan, 5 (left) or 6 (right); set to -1 once a wall clips
	/// the move.
	/// </summary>
	int collisionSideX;
	/// <summary>
	/// Starting index of the vertical scan, 0 (feet) or 11 (head); -1 means landed, -2 means hit a
	/// roof.
	/// </summary>
	int collisionSideY;
	public float halfWidth;
	public float halfHeight;
	/// <summary>
	/// Height of wall sensors 5 and 6 relative to the object's centre.
	/// </summary>
	public float wallOffset;
	Collider2D colliderBody;

	/// <summary>
	/// Each sensor gets a one-element hit buffer, so LinecastNonAlloc stores at most one hit per
	/// cast and allocates nothing per frame.
	/// </summary>
	protected void Start () {
		base.Start();
		colliderBody = GetComponent<Collider2D>();
		for (int i = 0; i < collisionSensors.Length; i++) {
			collisionSensors[i].result = new RaycastHit2D[1];
		}
	}

	public void Process360Movement () {
		colliderGround = null; colliderWall = null; colliderRoof = null;
		if (colliderBody != null) {
			// The object's own collider is switched off while the sensors cast, so the casts
			// cannot report it; it is turned back on at the end.
			colliderBody.enabled = false;
		}
		// Snapshots are taken before any collision changes velocity, groundVel or onGround.
		prevVelocity = velocity;
		prevGroundVel = groundVel;
		onGroundLastFrame = onGround;
		if (terrainCollision) {
			if (onGround) {
				if (groundVel != 0 || mustRotate) {
					sensorAngle = groundAngle;
				}
				GroundCollision();
			}
			else {
				// In the air the sensors always take groundAngle, although PositionSensorsInAir
				// itself does not rotate them.
				sensorAngle = groundAngle;
				AirCollision();
			}
		}
		else {
			// With terrain collision off, nothing is cast. Ground speed is turned into velocity
			// along the slope, and position moves by velocity times deltaTime.
			if (onGround) {
				velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
				velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
			}
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}
		if (colliderBody != null) {
			colliderBody.enabled = true;
		}
		mustRotate = false;
	}

	/// <summary>
	/// Sets only the start points, axis-aligned around position; AirCollision builds each end point
	/// from destination just before casting.
	/// </summary>
	void PositionSensorsInAir () {
		//X
		collisionSensors[0].start.x = (-halfWidth+2); collisionSensors[1].start.x = 0; collisionSensors[2].start.x = (halfWidth-2); collisionSensors[3].start.x = halfWidth*-0.5f; collisionSensors[4].start.x = halfWidth*0.5f;
		//Y (Ground, Roof)
		collisionSensors[0].start.y = -halfHeight; collisionSensors[1].start.y = -halfHeight; collisionSensors[2].start.y = -halfHeight; collisionSensors[3].start.y = -halfHeight; collisionSensors[4].start.y = -halfHeight;
		//X (Walls)
		collisionSensors[5].start.x = -halfWidth; collisionSensors[6].start.x = halfWidth;
		//Y (Walls)
		collisionSensors[5].start.y = wallOffset; collisionSensors[6].start.y = wallOffset;
		//X (Enemy Wall Bounds)
		collisionSensors[7].start.x = -halfWidth; collisionSensors[8].start.x = halfWidth;
		//Y (Enemy Wall Bounds)
		collisionSensors[7].start.y = 1-halfHeight; collisionSensors[8].start.y = 1-halfHeight;
		//X (Platform Bounds)
		collisionSensors[9].start.x = -halfWidth; collisionSensors[10].start.x = halfWidth;
		//Y (Platform Bounds)
		collisionSensors[9].start.y = halfHeight-2; collisionSensors[10].start.y = halfHeight-2;

		//X (Roof)
		collisionSensors[11].start.x = (-halfWidth+2); collisionSensors[12].start.x = 0; collisionSensors[13].start.x = (halfWidth-2);
		//Y (Roof)
		collisionSensors[11].start.y = halfHeight; collisionSensors[12].start.y = halfHeight; collisionSensors[13].start.y = halfHeight;

		// Offsets are local to the centre until this loop moves them into world space.
		for (int i = 0; i < SENSOR_COUNT; i++) {
			collisionSensors[i].start.x += position.x; collisionSensors[i].start.y += position.y;
		}
	}

	/// <summary>
	/// Sets start, gripStart and end for sensors 0-10, rotates them about the centre by
	/// sensorAngle, then moves them to position. Sensors 11-13 only get an unrotated x here.
	/// </summary>
	void PositionSensorsOnGround () {
		//X
		collisionSensors[0].start.x = (-halfWidth+2); collisionSensors[1].start.x = 0; collisionSensors[2].start.x = (halfWidth-2); collisionSensors[3].start.x = halfWidth*-0.5f; collisionSensors[4].start.x = halfWidth*0.5f;
		collisionSensors[0].end.x = collisionSensors[0].start.x; collisionSensors[1].end.x = collisionSensors[1].start.x; collisionSensors[2].end.x = collisionSensors[2].start.x; collisionSensors[3].end.x = collisionSensors[3].start.x; collisionSensors[4].end.x = collisionSensors[4].start.x;
		collisionSensors[0].gripStart.x = collisionSensors[0].start.x; collisionSensors[1].gripStart.x = collisionSensors[1].start.x; collisionSensors[2].gripStart.x = collisionSensors[2].start.x; collisionSensors[3].gripStart.x = collisionSensors[3].start.x; collisionSensors[4].gripStart.x = collisionSensors[4].start.x;
		//Y (Ground, Roof)
		collisionSensors[0].start.y = -halfHeight; collisionSensors[1].start.y = -halfHeight; collisionSensors[2].start.y = -halfHeight; collisionSensors[3].start.y = -halfHeight; collisionSensors[4].start.y = -halfHeight;
		// Each foot sensor casts from 12 units above the feet to 12 units below, so the object can
		// stay attached over small bumps and dips.
		collisionSensors[0].gripStart.y = -halfHeight+12; collisionSensors[1].gripStart.y = -halfHeight+12; collisionSensors[2].gripStart.y = -halfHeight+12; collisionSensors[3].gripStart.y = -halfHeight+12; collisionSensors[4].gripStart.y = -halfHeight+12;
		collisionSensors[0].end.y = -halfHeight-12; collisionSensors[1].end.y = -halfHeight-12; collisionSensors[2].end.y = -halfHeight-12; collisionSensors[3].end.y = -halfHeight-12; collisionSensors[4].end.y = -halfHeight-12;
		//X (Walls)
		collisionSensors[5].start.x = -halfWidth; collisionSensors[6].start.x = halfWidth;
		//Y (Walls)
		collisionSensors[5].start.y = wallOffset; collisionSensors[6].start.y = wallOffset;
		// Side sensors cast from the centre line outward, so a wall already inside the half-width
		// is still found.
		collisionSensors[5].gripStart.x = 0; collisionSensors[6].gripStart.x = 0;
		collisionSensors[5].gripStart.y = wallOffset; collisionSensors[6].gripStart.y = wallOffset;
		//X (Enemy Wall Bounds)
		collisionSensors[7].start.x = -halfWidth; collisionSensors[8].start.x = halfWidth;
		//Y (Enemy Wall Bounds)
		collisionSensors[7].start.y = 2-halfHeight; collisionSensors[8].start.y = 2-halfHeight;
		collisionSensors[7].gripStart.x = 0; collisionSensors[8].gripStart.x = 0;
		collisionSensors[7].gripStart.y = 2-halfHeight; collisionSensors[8].gripStart.y = 2-halfHeight;
		//X (Platform Bounds)
		collisionSensors[9].start.x = -halfWidth; collisionSensors[10].start.x = halfWidth;
		//Y (Platform Bounds)
		collisionSensors[9].start.y = halfHeight-2; collisionSensors[10].start.y = halfHeight-2;
		collisionSensors[9].gripStart.x = 0; collisionSensors[10].gripStart.x = 0;
		collisionSensors[9].gripStart.y = halfHeight-2; collisionSensors[10].gripStart.y = halfHeight-2;

		//X
		collisionSensors[11].start.x = (-halfWidth+2); collisionSensors[12].start.x = 0; collisionSensors[13].start.x = (halfWidth-2);

		//Sensor Rotate
		Quaternion rot = Quaternion.Euler(0,0,sensorAngle);

		// Example: sensorAngle 44 gives (449 % 360) / 90 = 0, floor; 45 gives 450 % 360 = 90, so
		// 1; 225 gives 630 % 360 = 270, so 3.
		quadrant = (((int)sensorAngle + 405) % 360) / 90;

		// Only sensors 0-10 are rotated and placed in world space, because GroundCollision never
		// casts 11-13.
		for (int i = 0; i < 11; i++) {
			collisionSensors[i].start = rot* collisionSensors[i].start; collisionSensors[i].gripStart = rot* collisionSensors[i].gripStart; collisionSensors[i].end = rot* collisionSensors[i].end;
			collisionSensors[i].start.x += position.x; collisionSensors[i].start.y += position.y;
			collisionSensors[i].gripStart.x += position.x; collisionSensors[i].gripStart.y += position.y;
			collisionSensors[i].end.x += position.x; collisionSensors[i].end.y += position.y;
		}
	}

	void GetCollisionSides () {
		Vector2 testVelocity;
		testVelocity.x = velocity.x * FPStage.deltaTime;
		testVelocity.y = velocity.y * FPStage.deltaTime;
		testVelocity = Quaternion.Euler(0,0,-gravityAngle)*velocity;
		// In the gravity frame, moving right scans the right-side sensors from 6, anything else
		// from 5. Falling or standing scans the feet from 0, rising scans the head from 11.
		if (testVelocity.x > 0) {
			collisionSideX = 6;
		}
		else {
			collisionSideX = 5;
		}
		if (testVelocity.y <= 0) {
			collisionSideY = 0;
		}
		else {
			collisionSideY = 11;
		}
	}

	/// <summary>
	/// Destination starts as one frame of velocity. It is clipped first along x by side sensors,
	/// then along y by foot or head sensors.
	/// </summary>
	void AirCollision () {
		PositionSensorsInAir();
		GetCollisionSides();
		destination.x = velocity.x * FPStage.deltaTime;
		destination.y = velocity.y * FPStage.deltaTime;
		//Horizontal
		int closestSensor = -1;
		float tempTestDist;
		float closestDist = 9999999;
		// Steps by 2 so only one side is tested: 6, 8, 10 when moving right, 5, 7, 9 when moving
		// left.
		for (int i = collisionSideX; i < 11; i += 2) {
			collisionSensors[i].end.x = collisionSensors[i].start.x + destination.x;
			collisionSensors[i].end.y = collisionSensors[i].start.y;
			if (Physics2D.LinecastNonAlloc(collisionSensors[i].start, collisionSensors[i].end, collisionSensors[i].result, collisionLayer) > 0) {
				if (i < 7) {
					// Wall sensors ignore platforms and exactly level surfaces (normal.y of 1 or
					// -1). The bound sensors below also ignore "Terrain Solid" and anything
					// flatter than 0.9.
					if (collisionSensors[i].result[0].collider.tag != "Terrain Platform" && Mathf.Abs(collisionSensors[i].result[0].normal.y) < 1) {
						collisionSensors[i].collision = true;
						tempTestDist = Mathf.Abs(Vector2.Distance(collisionSensors[i].result[0].point,collisionSensors[i].start));
						if (tempTestDist < closestDist) {
							closestSensor = i;
							closestDist = tempTestDist;
						}
					}
					else {
						collisionSensors[i].collision = false;
					}
				}
				else {
					if (collisionSensors[i].result[0].collider.tag != "Terrain Platform" && collisionSensors[i].result[0].collider.tag != "Terrain Solid" && Mathf.Abs(collisionSensors[i].result[0].normal.y) < 0.9f) {
						collisionSensors[i].collision = true;
						tempTestDist = Mathf.Abs(Vector2.Distance(collisionSensors[i].result[0].point,collisionSensors[i].start));
						if (tempTestDist < closestDist) {
							closestSensor = i;
							closestDist = tempTestDist;
						}
					}
					else {
						collisionSensors[i].collision = false;
					}
				}
			}
		}
		// The nearest side hit trims x so the object stops at the hit point; collisionSideX
		// becomes -1 to zero horizontal speed later.
		if (closestSensor > -1) {
			colliderWall = collisionSensors[closestSensor].result[0].collider;
			destination.x = collisionSensors[closestSensor].result[0].point.x - collisionSensors[closestSensor].start.x;
			collisionSideX = -1;
		}
		//Vertical
		int side = collisionSideY;
		int toSide = collisionSideY+3;
		// Three vertical sensors: 0-2 for the feet or 11-13 for the head. Sensors 3 and 4 are not
		// cast in the air.
		for (int i = side; i < toSide; i++) {
			collisionSensors[i].end.x = collisionSensors[i].start.x;
			collisionSensors[i].end.y = collisionSensors[i].start.y + destination.y;
			if (Physics2D.LinecastNonAlloc(collisionSensors[i].start, collisionSensors[i].end, collisionSensors[i].result, collisionLayer) > 0) {
				collisionSensors[i].collision = true;
			}
			else {
				collisionSensors[i].collision = false;
			}
		}
		closestSensor = -1;
		closestDist = 999999;
		for (int i = side; i < toSide; i++) {
			if (collisionSensors[i].collision) {
				tempTestDist = Mathf.Abs(Vector2.Distance(collisionSensors[i].result[0].point, collisionSensors[i].start));
				if (tempTestDist < closestDist) {
					// Hits with an exactly horizontal normal (normal.x of 1 or -1) are skipped as
					// vertical flats.
					if (Mathf.Abs(collisionSensors[i].result[0].normal.x) < 1) {
						closestSensor = i;
						closestDist = tempTestDist;
					}
				}
			}
		}
		if (closestSensor > -1) {
			// Platforms only stop the object while it falls in the gravity frame, so rising
			// through one leaves destination.y unclipped.
			if (collisionSensors[closestSensor].result[0].collider.tag == "Terrain Platform") {
				Vector2 testVelocity = Quaternion.Euler(0,0,-gravityAngle)*velocity;
				if (testVelocity.y < 0) {
					if (collisionSideY == 0) {
						collisionSideY = -1;
					}
					else {
						collisionSideY = -2;
					}
					destination.y = collisionSensors[closestSensor].result[0].point.y - collisionSensors[closestSensor].start.y;
					groundAngle = Mathf.Atan2(collisionSensors[closestSensor].result[0].normal.x,collisionSensors[closestSensor].result[0].normal.y) * -Mathf.Rad2Deg;
					groundAngle = Mathf.Repeat(groundAngle + 360, 360);
				}
			}
			else {
				if (collisionSideY == 0) {
					collisionSideY = -1;
				}
				else {
					collisionSideY = -2;
				}
				destination.y = collisionSensors[closestSensor].result[0].point.y - collisionSensors[closestSensor].start.y;
				groundAngle = Mathf.Atan2(collisionSensors[closestSensor].result[0].normal.x,collisionSensors[closestSensor].result[0].normal.y) * -Mathf.Rad2Deg;
				groundAngle = Mathf.Repeat(groundAngle + 360, 360);
			}
		}

		// Position moves by the clipped destination before velocity is corrected, so the
		// correction below does not affect this frame's distance.
		position.x += destination.x;
		position.y += destination.y;

		if (collisionSideX < 0 || collisionSideY < 0) {
			Vector2 testVelocity = Quaternion.Euler(0,0,-gravityAngle)*velocity;
			// A side hit stops horizontal motion in the gravity frame and zeroes groundVel.
			if (collisionSideX == -1) {
				testVelocity.x = 0;
				groundVel = 0;
			}
			switch (collisionSideY) {
				case -1:
					onGround = true;
					colliderGround = collisionSensors[closestSensor].result[0].collider;
					// Landing speed depends on slope. Below 30 degrees (or above 333) horizontal
					// speed carries over. Between 30 and 60 (or 300 and 333) the larger of x and
					// 0.84 times y wins. Steeper slopes take whichever component is larger.
					if (groundAngle < 180) {
						if (groundAngle < 30) {
							groundVel = testVelocity.x;
						}
						else if (groundAngle < 60) {
							if (Mathf.Abs(testVelocity.x) > Mathf.Abs(testVelocity.y)*0.84f) {
								groundVel = testVelocity.x;
							}
							else {
								// Example at 45 degrees with testVelocity (2, -10): 2 is not above
								// 8.4, so groundVel is -8.4, which sends the object down-slope to
								// the left.
								groundVel = testVelocity.y*0.84f;
							}
						}
						else if (Mathf.Abs(testVelocity.x) > Mathf.Abs(testVelocity.y)) {
							groundVel = testVelocity.x;
						}
						else {
							groundVel = testVelocity.y;
						}
					}
					else {
						if (groundAngle > 333) {
							groundVel = testVelocity.x;
						}
						else if (groundAngle > 300) {
							if (Mathf.Abs(testVelocity.x) > Mathf.Abs(testVelocity.y)*0.84f) {
								groundVel = testVelocity.x;
							}
							else {
								// The sign flips on the mirrored side. At 315 degrees the same (2,
								// -10) gives 8.4, down-slope to the right.
								groundVel = testVelocity.y*-0.84f;
							}
						}
						else if (Mathf.Abs(testVelocity.x) > Mathf.Abs(testVelocity.y)) {
							groundVel = testVelocity.x;
						}
						else {
							groundVel = -testVelocity.y;
						}
					}
					break;
				case -2:
					colliderRoof = collisionSensors[closestSensor].result[0].collider;
					// A roof hit cancels vertical speed in the gravity frame.
					testVelocity.y = 0;
					break;
				default:
					break;
			}
			// Rotates the adjusted velocity back out of the gravity frame.
			velocity = Quaternion.Euler(0,0,gravityAngle)*testVelocity;
		}
	}

	void GroundCollision () {
		float stepVel = (groundVel * FPStage.deltaTime);
		// Splits the move into equal sub-steps of under 16 units. Example: a move of 40 gives 3
		// steps of about 13.33.
		int maxSteps = (int)(Mathf.Abs(stepVel)/16) + 1;
		stepVel /= maxSteps;
		// A groundVel of zero scans the left side.
		if (groundVel > 0) {
			collisionSideX = 6;
		}
		else {
			collisionSideX = 5;
		}
		for (int currentStep = 0; currentStep < maxSteps; currentStep++) {
			if (groundVel != 0 || mustRotate) {
				sensorAngle = groundAngle;
			}
			velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
			velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
			// Velocity follows groundAngle, but the step follows sensorAngle, which may lag when
			// standing still.
			destination.x = stepVel * Mathf.Cos(sensorAngle * Mathf.Deg2Rad);
			destination.y = stepVel * Mathf.Sin(sensorAngle * Mathf.Deg2Rad);
			PositionSensorsOnGround();
			int closestSensor = -1;
			float tempTestAngle = 0;
			float tempTestDist;
			float closestDist = 999999;
			for (int i = collisionSideX; i < 11; i += 2) {
				collisionSensors[i].end.x = collisionSensors[i].start.x + destination.x;
				collisionSensors[i].end.y = collisionSensors[i].start.y + destination.y;
				// Side casts run from gripStart on the centre line to the edge plus this step.
				// Distance is measured from gripStart.
				if (Physics2D.LinecastNonAlloc(collisionSensors[i].gripStart, collisionSensors[i].end, collisionSensors[i].result, collisionLayer) > 0) {
					if (i < 7) {
						if (collisionSensors[i].result[0].collider.tag != "Terrain Platform") {
							collisionSensors[i].collision = true;
							tempTestDist = Mathf.Abs(Vector2.Distance(collisionSensors[i].result[0].point,collisionSensors[i].gripStart));
							if (tempTestDist < closestDist) {
								closestSensor = i;
								closestDist = tempTestDist;
							}
						}
						else {
							collisionSensors[i].collision = false;
						}
					}
					else {
						if (collisionSensors[i].result[0].collider.tag != "Terrain Platform" && collisionSensors[i].result[0].collider.tag != "Terrain Solid") {
							collisionSensors[i].collision = true;
							tempTestDist = Mathf.Abs(Vector2.Distance(collisionSensors[i].result[0].point,collisionSensors[i].gripStart));
							if (tempTestDist < closestDist) {
								closestSensor = i;
								closestDist = tempTestDist;
							}
						}
						else {
							collisionSensors[i].collision = false;
						}
					}
				}
			}
			if (closestSensor > -1) {
				colliderWall = collisionSensors[closestSensor].result[0].collider;
				groundVel = 0;
				// Destination becomes hit point minus edge start. If the hit lies inside the
				// half-width, this pushes the object back out.
				destination.x = collisionSensors[closestSensor].result[0].point.x - collisionSensors[closestSensor].start.x;
				destination.y = collisionSensors[closestSensor].result[0].point.y - collisionSensors[closestSensor].start.y;
				// Setting currentStep to maxSteps makes this step the last one.
				currentStep = maxSteps;
				collisionSideX = -1;
			}
			closestSensor = -1;
			tempTestAngle = 0;
			closestDist = 999999;
			Vector2 surfaceNormal = new Vector2(0,0);
			float normalCount = 0;
			for (int i = 0; i < 5; i++) {
				// Only gripStart and end are shifted by the step. Start stays put, so hit point
				// minus start gives the full move including the snap onto the surface.
				collisionSensors[i].gripStart.x += destination.x;
				collisionSensors[i].gripStart.y += destination.y;
				collisionSensors[i].end.x += destination.x;
				collisionSensors[i].end.y += destination.y;
				if (Physics2D.LinecastNonAlloc(collisionSensors[i].gripStart, collisionSensors[i].end, collisionSensors[i].result, collisionLayer) > 0) {
					tempTestAngle = Mathf.Atan2(collisionSensors[i].result[0].normal.x,collisionSensors[i].result[0].normal.y) * -Mathf.Rad2Deg;
					// A foot hit counts only if its surface angle is within 80 degrees of
					// groundAngle. The +360 term covers wrap-around: a raw -10 against 350 passes
					// through the second test.
					if ((Mathf.Abs(tempTestAngle - groundAngle) < 80 || Mathf.Abs((tempTestAngle+360) - groundAngle) < 80)) {
						collisionSensors[i].collision = true;
						//Add normals together to get average of surface normals
						surfaceNormal += collisionSensors[i].result[0].normal;
						normalCount++;

						tempTestDist = Mathf.Abs(Vector2.Distance(collisionSensors[i].result[0].point, collisionSensors[i].gripStart));
						if (tempTestDist < closestDist) {
							closestSensor = i;
							closestDist = tempTestDist;
						}
					}
					else {
						collisionSensors[i].collision = false;
					}
				}
				else {
					collisionSensors[i].collision = false;
				}
			}
			if (closestSensor > -1) {
				if (collisionSideX < 0) {
					Vector2 tempDestination;
					tempDestination.x = collisionSensors[closestSensor].result[0].point.x - collisionSensors[closestSensor].start.x;
					tempDestination.y = collisionSensors[closestSensor].result[0].point.y - collisionSensors[closestSensor].start.y;
					// After a wall hit, the ground snap replaces destination only if it is
					// shorter, so it cannot carry the object past the wall.
					if (tempDestination.x*tempDestination.x+tempDestination.y*tempDestination.y < destination.x*destination.x+destination.y*destination.y) {
						destination = tempDestination;
					}
				}
				else {
					destination.x = collisionSensors[closestSensor].result[0].point.x - collisionSensors[closestSensor].start.x;
					destination.y = collisionSensors[closestSensor].result[0].point.y - collisionSensors[closestSensor].start.y;
				}
				// normalCount is at least 1 here, because a closest sensor exists only where a normal
				// was added.
				surfaceNormal.x /= normalCount;
				surfaceNormal.y /= normalCount;
				// Atan2 depends only on the direction of the summed normals, giving their mean
				// direction as the new slope.
				groundAngle = Mathf.Atan2(surfaceNormal.x,surfaceNormal.y) * -Mathf.Rad2Deg;
				groundAngle = Mathf.Repeat(groundAngle + 360, 360);
				colliderGround = collisionSensors[closestSensor].result[0].collider;
			}
			else {
				velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
				velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
				// A slow object on flat ground that finds no floor tips groundAngle to 90 or 270
				// by facing and stays onGround. Any other loss of ground makes it airborne.
				if (Mathf.Abs(groundVel) < 1 && groundAngle == 0 && !mustRotate) {
					if (direction == FPDirection.FACING_RIGHT) {
						groundAngle = 90;
					}
					else {
						groundAngle = 270;
					}
				}
				else {
					// Leaving the ground ends the remaining steps and resets groundAngle to 0.
					onGround = false;
					currentStep = maxSteps;
					groundAngle = 0;
				}
			}
			// Position still advances by this step's destination, including the step that ended
			// the loop.
			position.x += destination.x;
			position.y += destination.y;
		}
	}
}
