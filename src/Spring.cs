/*
 * Spring that launches players who touch the side it faces. Start reduces its angle to one of four
 * facings. Each Update looks through all players for one whose ground, wall or roof collider is
 * this spring. For that player it sets velocity, state and facing, plays the launch sound and
 * starts the bounce animation, which steps through the sprite frames before returning to idle.
 */
using UnityEngine;

public class Spring : FPBaseObject {

	public static int classID = -1;

	private const int STATE_IDLE = 0;
	private const int STATE_BOUNCE = 1;
	private const int SPRING_UP = 0;
	private const int SPRING_LEFT = 1;
	private const int SPRING_DOWN = 2;
	private const int SPRING_RIGHT = 3;

	[Header("Spring Settings")]
	public float springStrength;

	[Header("Sprite Settings")]
	public Sprite[] springFrames = new Sprite[6];
	/// <summary>
	/// During a bounce the timer steps show springFrames 1 to 5 in turn, and springFrames 0 is
	/// shown once the bounce ends.
	/// </summary>
	int[] frameIDs = new int[6] {1, 2, 3, 4, 5, 0};

	[Header("Sfx Settings")]
	public AudioClip sfxLauncher;

	private Collider2D colliderSpring;
	private int state = STATE_IDLE;
	private int springType = 0;
	private float bounceTimer = 0;
	private SpriteRenderer springRenderer;

	// Use this for initialization
	void Start () {
		colliderSpring = GetComponent<Collider2D>();
		springRenderer = GetComponent<SpriteRenderer>();

		// Determine the type of spring this will act as by its angle
		springType = (int) angle;

		// Adding 360 before the modulo maps negative angles into 0–359. For example, -90 becomes
		// 270, which falls in the right-facing range; 90 gives left and 180 gives down.
		springType = (springType + 360) % 360;
		if (springType <= 45 || springType >= 315) {
			// Up
			springType = SPRING_UP;
		} else if (springType >= 135 && springType <= 225) {
			// Down
			springType = SPRING_DOWN;
		} else if (springType < 180) {
			// Left
			springType = SPRING_LEFT;
		} else {
			// Right
			springType = SPRING_RIGHT;
		}

		// Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		objectID = classID;

	}
		
	//Draw Spring Sprite Rotated
	void OnDrawGizmos()
	{
		if (useRotation)
		{
			this.transform.rotation = Quaternion.Euler(0, 0, angle);
		}
	}
	
	// Update is called once per frame
	void Update () {

		FPBaseObject nextObject = null;

		// Detect player
		switch (springType) {
		case SPRING_UP:
			while (FPStage.ForEach (FPPlayer.classID, ref nextObject)) {
				FPPlayer player = (FPPlayer)nextObject;
				if (player.colliderGround == colliderSpring) {
					if (player.state != player.State_KO && player.state != player.State_KO_Recover) {
						player.state = player.State_InAir;
					}
					player.SetPlayerAnimation ("Spring", 0, 0);

					player.jumpReleaseFlag = false;
					player.jumpAbilityFlag = false;
					player.boostCount = 0;

					// Ground speed is carried into air velocity before the player leaves the
					// ground, so sideways momentum survives the launch.
					if (player.onGround) {
						player.angle = 0;
						player.velocity.x = player.groundVel;
						player.onGround = false;
					}

					bounceTimer = 0;
					this.state = STATE_BOUNCE;

					FPAudio.PlaySfx (sfxLauncher);

					if (angle == 0) {
						player.velocity.y = springStrength;
					} else {
						// Tilted springs push along their facing. At angle 30, x is -0.5 ×
						// strength and y is about 0.87 × strength.
						player.velocity.x = Mathf.Sin (angle * Mathf.Deg2Rad) * -springStrength;
						player.velocity.y = Mathf.Cos (angle * Mathf.Deg2Rad) * springStrength;
					}
				}
			}
			break;
		case SPRING_LEFT:
			while (FPStage.ForEach (FPPlayer.classID, ref nextObject)) {
				FPPlayer player = (FPPlayer)nextObject;
				// The position test means only players on the spring's left side react to it.
				if (player.position.x < position.x && player.colliderWall == colliderSpring) {

					// A player in State_Lilac_DragonBoostPt2 is not redirected, but the spring
					// still plays its sound and bounces.
					if (player.state != player.State_Lilac_DragonBoostPt2) {
						if (player.onGround) {
							player.groundVel = -springStrength;
							player.inputLock = 16;
						} else {
							player.velocity.x = -springStrength;
						}

						player.direction = FPDirection.FACING_LEFT;
					}

					bounceTimer = 0;
					FPAudio.PlaySfx (sfxLauncher);
					this.state = STATE_BOUNCE;
				}
			}
			break;
		case SPRING_DOWN:
			while (FPStage.ForEach (FPPlayer.classID, ref nextObject)) {
				FPPlayer player = (FPPlayer)nextObject;
				if (player.colliderRoof == colliderSpring) {
					if (player.state != player.State_KO && player.state != player.State_KO_Recover) {
						player.state = player.State_InAir;
					}

					player.onGround = false;
					player.angle = 0;
					bounceTimer = 0;
					FPAudio.PlaySfx (sfxLauncher);
					this.state = STATE_BOUNCE;

					// At exactly 180 the launch is straight down. Other angles in the down range
					// use the same sine and cosine split as the up case.
					if (angle == 180) {
						player.velocity.y = -springStrength;
					} else {
						player.velocity.x = Mathf.Sin (angle * Mathf.Deg2Rad) * -springStrength;
						player.velocity.y = Mathf.Cos (angle * Mathf.Deg2Rad) * springStrength;
					}
				}
			}
			break;
		case SPRING_RIGHT:
			while (FPStage.ForEach (FPPlayer.classID, ref nextObject)) {
				FPPlayer player = (FPPlayer)nextObject;
				if (player.position.x > position.x && player.colliderWall == colliderSpring) {

					if (player.state != player.State_Lilac_DragonBoostPt2) {
						if (player.onGround) {
							player.groundVel = springStrength;
							player.inputLock = 16;
						} else {
							player.velocity.x = springStrength;
						}

						player.direction = FPDirection.FACING_RIGHT;
					}

					bounceTimer = 0;
					FPAudio.PlaySfx (sfxLauncher);
					this.state = STATE_BOUNCE;
				}
			}
			break;
		}

		switch (state) {
		case STATE_IDLE:
			break;
		case STATE_BOUNCE:
			{
				// The timer advances 0.35 per time unit, so the frame index changes about every
				// 2.86 units. When it reaches 5, springFrames[0] is shown and the spring returns
				// to idle.
				int delay = (int) bounceTimer;
				if (delay >= 5) {
					delay = 5;
					this.state = STATE_IDLE;
				}
				springRenderer.sprite = springFrames [frameIDs [delay]];
				bounceTimer += FPStage.deltaTime * 0.35f;
				break;
			}
		}

	}
}
