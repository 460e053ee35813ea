/*
 * Drives a walking boss built from separately instantiated child sprites. Start clones the part
 * prefabs and records the start point. Update then runs the current state function: State_Default
 * walks and counts toward a shot, State_Shooting stands and fires one spark, and State_Death runs
 * the ending. Action_Movement animates legs, ears, neck and head from one phase angle, walkStep,
 * scaled by walkState so the pose eases between walking and standing. In death, a widening window
 * around the start x breaks the owned webs and drops the owned weak points. The body then falls
 * through scripted breakables until it rests on terrain and bursts into debris and crystals.
 */
using UnityEngine;

public class DrakeCoccoon : FPBaseEnemy {
	public static int classID;

	//Settings
	[Header("Boss Settings")]
	public Vector2		walkRange;
	public float		walkSpeed = 5;
	public float		walkStep;
	public float		shootDelay;
	public float		shootDuration;
	public FPHitBox		hbHitGround;
	/// <summary>
	/// walking is the target pose; walkState follows it, 1 meaning full stride and 0 standing still
	/// with lowered neck and head.
	/// </summary>
	private bool		walking = true;
	private float		walkState = 1;
	private float		genericTimer;
	private float		flashTime;
	private bool		flashing;
	private bool		shot;
	/// <summary>
	/// start is the spawn point; it centres the walk box, the death window and the breakable
	/// search.
	/// </summary>
	private Vector2		start;
	/// <summary>
	/// actualY is the walk path height before the step bob is added to position.y.
	/// </summary>
	private float		actualY;
	/// <summary>
	/// Update raises releaseTimer by one per frame up to 2, and InteractWithObjects starts the
	/// death once it reads 2, so other code has to keep setting it below 2 for the boss to stay
	/// alive.
	/// </summary>
	[HideInInspector]
	public float		releaseTimer = 0;
	/// <summary>
	/// breakTimer is the half-width of the crumble window around the falling body; it stays 0 until
	/// the first floor hit.
	/// </summary>
	private float		breakTimer;
	/// <summary>
	/// lastFloorHitY is the body's height at the latest bounce, the floor below which breakables
	/// are left alone.
	/// </summary>
	private float		lastFloorHitY;
	/// <summary>
	/// floorTimer counts how long the body has rested on terrain in the final drop.
	/// </summary>
	private float		floorTimer;
	/// <summary>
	/// walkSound latches so each step sound plays once per half cycle.
	/// </summary>
	private bool		walkSound;
	[HideInInspector]
	public Animator		animator;
	private Renderer	render;
	[Header("Child Sprite")]
	public FPChildSprite		body;
	public FPChildSprite		butt;
	public FPChildSprite		frontLeftKnee;
	public FPChildSprite		frontRightKnee;
	public FPChildSprite		backLeftKnee;
	public FPChildSprite		backRightKnee;
	public FPChildSprite		frontLeftLeg;
	public FPChildSprite		frontRightLeg;
	public FPChildSprite		backLeftLeg;
	public FPChildSprite		backRightLeg;
	public FPChildSprite[]		leftEar = new FPChildSprite[3];
	public FPChildSprite[]		rightEar = new FPChildSprite[3];
	public FPChildSprite		neck;
	public FPChildSprite		head;
	[Header("Sfx Settings")]
	public AudioClip			sfxStep;
	public AudioClip			sfxOpen;
	public AudioClip			sfxShoot;
	public AudioClip			sfxBlock;
	public AudioClip			sfxKO;
	public AudioClip[]			sfxExplode = new AudioClip[3];
	public AudioClip			sfxBigExplode;
	[Header("Debris Sprites")]
	public Sprite[]		debrisSprites = new Sprite[4];

	/// <summary>
	/// Draws each visible hitbox as four edges offset from the transform: red for the weak point,
	/// green for the block box, and pink for hbHitGround, the box that meets breakables during the
	/// fall.
	/// </summary>
	void OnDrawGizmosSelected () {
		Vector3 lineA;
		Vector3 lineB;

		lineA.z = 0.0f;
		lineB.z = 0.0f;
		if (hbWeakpoint.visible) {
			Gizmos.color = new Color(0.75f, 0.0f, 0.0f, 1.00f);
			lineA.x = base.transform.position.x + hbWeakpoint.left;
			lineB.x = base.transform.position.x + hbWeakpoint.right;
			lineA.y = base.transform.position.y + hbWeakpoint.top;
			lineB.y = base.transform.position.y + hbWeakpoint.top;
			Gizmos.DrawLine(lineA, lineB);
			lineA.x = base.transform.position.x + hbWeakpoint.left;
			lineB.x = base.transform.position.x + hbWeakpoint.right;
			lineA.y = base.transform.position.y + hbWeakpoint.bottom;
			lineB.y = base.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(lineA, lineB);
			lineA.x = base.transform.position.x + hbWeakpoint.left;
			lineB.x = base.transform.position.x + hbWeakpoint.left;
			lineA.y = base.transform.position.y + hbWeakpoint.top;
			lineB.y = base.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(lineA, lineB);
			lineA.x = base.transform.position.x + hbWeakpoint.right;
			lineB.x = base.transform.position.x + hbWeakpoint.right;
			lineA.y = base.transform.position.y + hbWeakpoint.top;
			lineB.y = base.transform.position.y + hbWeakpoint.bottom;
			Gizmos.DrawLine(lineA, lineB);
		}
		if (hbBlock.visible) {
			Gizmos.color = new Color(0.00f, 0.75f, 0.00f, 1.00f);
			lineA.x = base.transform.position.x + hbBlock.left;
			lineB.x = base.transform.position.x + hbBlock.right;
			lineA.y = base.transform.position.y + hbBlock.top;
			lineB.y = base.transform.position.y + hbBlock.top;
			Gizmos.DrawLine(lineA, lineB);
			lineA.x = base.transform.position.x + hbBlock.left;
			lineB.x = base.transform.position.x + hbBlock.right;
			lineA.y = base.transform.position.y + hbBlock.bottom;
			lineB.y = base.transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(lineA, lineB);
			lineA.x = base.transform.position.x + hbBlock.left;
			lineB.x = base.transform.position.x + hbBlock.left;
			lineA.y = base.transform.position.y + hbBlock.top;
			lineB.y = base.transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(lineA, lineB);
			lineA.x = base.transform.position.x + hbBlock.right;
			lineB.x = base.transform.position.x + hbBlock.right;
			lineA.y = base.transform.position.y + hbBlock.top;
			lineB.y = base.transform.position.y + hbBlock.bottom;
			Gizmos.DrawLine(lineA, lineB);
		}
		if (hbHitGround.visible) {
			Gizmos.color = new Color(1.00f, 0.70f, 0.70f, 1.00f);
			lineA.x = base.transform.position.x + hbHitGround.left;
			lineB.x = base.transform.position.x + hbHitGround.right;
			lineA.y = base.transform.position.y + hbHitGround.top;
			lineB.y = base.transform.position.y + hbHitGround.top;
			Gizmos.DrawLine(lineA, lineB);
			lineA.x = base.transform.position.x + hbHitGround.left;
			lineB.x = base.transform.position.x + hbHitGround.right;
			lineA.y = base.transform.position.y + hbHitGround.bottom;
			lineB.y = base.transform.position.y + hbHitGround.bottom;
			Gizmos.DrawLine(lineA, lineB);
			lineA.x = base.transform.position.x + hbHitGround.left;
			lineB.x = base.transform.position.x + hbHitGround.left;
			lineA.y = base.transform.position.y + hbHitGround.top;
			lineB.y = base.transform.position.y + hbHitGround.bottom;
			Gizmos.DrawLine(lineA, lineB);
			lineA.x = base.transform.position.x + hbHitGround.right;
			lineB.x = base.transform.position.x + hbHitGround.right;
			lineA.y = base.transform.position.y + hbHitGround.top;
			lineB.y = base.transform.position.y + hbHitGround.bottom;
			Gizmos.DrawLine(lineA, lineB);
		}
	}
	/// <summary>
	/// walkRange is a half-size, so the cube is twice as wide and tall, centred on the current
	/// position, which Start records as start.
	/// </summary>
	void OnDrawGizmos () {
		Gizmos.color = new Color(1.00f, 1.00f, 1.00f, 1.00f);

		Vector3 origin;
		Vector3 size;

		origin.z = 0;
		size.z = 1;
		size.x = (walkRange.x * 2);
		size.y = (walkRange.y * 2);
		origin.y = this.gameObject.transform.position.y;
		origin.x = this.gameObject.transform.position.x;
		Gizmos.DrawWireCube(origin, size);
	}

	//Start is called before the first frame update
	void Start () {
		// flip mirrors a part horizontally; left-side parts get it so they mirror their right
		// counterparts.
		Vector3 flip;

		state = new FPObjectState(State_Default);
		start.x = base.transform.position.x;
		start.y = base.transform.position.y;
		actualY = base.transform.position.y;
		// Both axes start at walkSpeed, so the body drifts diagonally and bounces inside the walk
		// box.
		velocity.x = walkSpeed;
		velocity.y = walkSpeed;
		flip.x = -1;
		flip.y = 1;
		flip.z = 1;
		// Each part is cloned from its prefab as a separate scene object and given this boss as
		// parent; these clones are what Action_Movement moves and State_Death destroys.
		body = Instantiate(body);
		body.parentObject = this;
		butt = Instantiate(butt);
		butt.parentObject = this;
		neck = Instantiate(neck);
		neck.parentObject = this;
		head = Instantiate(head);
		head.parentObject = this;
		frontLeftKnee = Instantiate(frontLeftKnee);
		frontLeftKnee.parentObject = this;
		frontLeftKnee.transform.localScale = flip;
		frontRightKnee = Instantiate(frontRightKnee);
		frontRightKnee.parentObject = this;
		backLeftKnee = Instantiate(backLeftKnee);
		backLeftKnee.parentObject = this;
		backLeftKnee.transform.localScale = flip;
		backRightKnee = Instantiate(backRightKnee);
		backRightKnee.parentObject = this;
		frontLeftLeg = Instantiate(frontLeftLeg);
		frontLeftLeg.parentObject = this;
		frontLeftLeg.transform.localScale = flip;
		frontRightLeg = Instantiate(frontRightLeg);
		frontRightLeg.parentObject = this;
		backLeftLeg = Instantiate(backLeftLeg);
		backLeftLeg.parentObject = this;
		backLeftLeg.transform.localScale = flip;
		backLeftLeg.childSprite = backLeftLeg.GetComponent<SpriteRenderer>();
		// The back legs get sorting order -4; Action_Debris later copies each part's order onto
		// its debris.
		backLeftLeg.childSprite.sortingOrder = -4;
		backRightLeg = Instantiate(backRightLeg);
		backRightLeg.parentObject = this;
		backRightLeg.childSprite = backRightLeg.GetComponent<SpriteRenderer>();
		backRightLeg.childSprite.sortingOrder = -4;
		for (int i = 0; i < 3; i++) {
			leftEar[i] = Instantiate(leftEar[i]);
			leftEar[i].parentObject = this;
			leftEar[i].transform.localScale = flip;
			rightEar[i] = Instantiate(rightEar[i]);
			rightEar[i].parentObject = this;
			// The ear pieces sit in a column, with the left x offsets mirroring the right.
			if (i == 0) {
				leftEar[i].xOffset = -26;
				leftEar[i].yOffset = -30;
				rightEar[i].xOffset = 26;
				rightEar[i].yOffset = -30;
			}
			if (i == 1) {
				leftEar[i].xOffset = -34;
				leftEar[i].yOffset = -14;
				rightEar[i].xOffset = 34;
				rightEar[i].yOffset = -14;
			}
			if (i == 2) {
				leftEar[i].xOffset = -34;
				leftEar[i].yOffset = 10;
				rightEar[i].xOffset = 34;
				rightEar[i].yOffset = 10;
			}
		}
		animator = base.GetComponent<Animator> ();
		render = base.GetComponentInParent<Renderer>();
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
		base.objectID = classID;
	}
	
	//Update is called once per frame
	void Update () {
		// The states read invincibility and pause walking while it is above 2.
		if (invincibility > 0) invincibility -= FPStage.deltaTime;
		if ((FPStage.objectsRegistered == true) && (state != null)) state();
		// The increment comes after state(), so a timer left at 0 is read as 0, then 1, then 2 on
		// the third frame.
		if (releaseTimer < 2) releaseTimer++;
	}
	
	void InteractWithObjects () {
		// The State_Death check keeps a second trigger from resetting genericTimer and velocity
		// partway through the death.
		if ((releaseTimer >= 2) && (state != State_Death)) {
			genericTimer = 0;
			velocity.y = 0;
			state = State_Death;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
		}
		int damageResult = DamageCheck();
		// A hit flashes, a block plays a sound, a kill starts the death.
		if (damageResult == DAMAGED) flashTime = 2;
		if (damageResult == BLOCKED) FPAudio.PlaySfx(sfxBlock);
		if (damageResult == KILLED) {
			flashTime = 2;
			FPAudio.PlaySfx(sfxKO);
			genericTimer = 0;
			velocity.y = 0;
			state = State_Death;
			activationMode = FPActivationMode.ALWAYS_ACTIVE;
		}
	}

	void ShaderUpdate () {
		if (this == null) {}
		else {
			// flashing tracks which material is set. The flash material is assigned once when
			// flashTime goes positive, and the default once after it runs out; flashTime = 2 lasts
			// 2 units of FPStage.deltaTime.
			if ((flashTime > 0) && (GetComponentInParent<Renderer> () != null)) {
				flashTime -= FPStage.deltaTime;
				if (flashing == false) {
					render.material = FPResources.material[FPResources.MATERIAL_FLASH];
					flashing = true;
				}
			}
			else {
				if ((flashing == true) && (GetComponentInParent<Renderer> () != null)) {
					render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
					flashing = false;
				}
			}
		}
	}

	/// <summary>
	/// Walks until genericTimer passes shootDelay, then hands over to State_Shooting with walking
	/// off, so walkState fades toward 0 while the spark charges.
	/// </summary>
	void State_Default () {
		InteractWithObjects();
		// While invincibility is above 2, Action_Movement is skipped, which freezes the pose and
		// position.
		if (invincibility <= 2) Action_Movement();
		genericTimer += FPStage.deltaTime;
		if (genericTimer > shootDelay) {
			shot = false;
			state = State_Shooting;
			walking = false;
			genericTimer = 0;
		}
		ShaderUpdate();
	}
	void State_Shooting () {
		InteractWithObjects();
		if (invincibility <= 2) Action_Movement();
		genericTimer += FPStage.deltaTime;
		// The spark spawns once, 64 below the body, after 10 units. The state ends on the first
		// frame genericTimer passes shootDuration, so with shootDuration below 10 the spark fires
		// only if that same frame also passes 10.
		if ((genericTimer > 10) && (!shot)) {
			shot = true;
			DelaySpark spark = FPStage.CreateStageObject(DelaySpark.classID, position.x, position.y - 64) as DelaySpark;
			spark.parentObject = this;
			spark.faction = faction;
			FPAudio.PlaySfx(sfxShoot);
		}
		if (genericTimer > shootDuration) {
			state = State_Default;
			walking = true;
			genericTimer = 0;
		}
		ShaderUpdate();
	}
	/// <summary>
	/// genericTimer grows three times as fast here and is the half-width of a window around
	/// start.x. At 30, owned webs and weak points with x strictly between start.x-30 and start.x+30
	/// break or fall, so the destruction spreads outward from the centre.
	/// </summary>
	void State_Death () {
		ShaderUpdate();
		genericTimer += FPStage.deltaTime * 3;
		FPBaseObject checkObject = null;
		while (FPStage.ForEach(DCWeb.classID, ref checkObject)) {
			DCWeb web = (DCWeb)checkObject;
			if (web.parentObject == this) {
				web.activationMode = FPActivationMode.ALWAYS_ACTIVE;
				if ((web.position.x > start.x - (genericTimer)) && (web.position.x < start.x + (genericTimer))) {
					web.Action_Break();
					// The int overload excludes its upper bound, so any of the three entries of
					// sfxExplode is picked.
					FPAudio.PlayStaticSfx(sfxExplode[Random.Range(0, 3)]);
				}
			}
		}
		// The same cursor variable serves each walk, so it is cleared before the next one starts.
		checkObject = null;
		while (FPStage.ForEach(DCWeakPoint.classID, ref checkObject)) {
			DCWeakPoint point = (DCWeakPoint)checkObject;
			if (point.parentObject == this) {
				point.activationMode = FPActivationMode.ALWAYS_ACTIVE;
				if ((point.position.x > start.x - (genericTimer)) && (point.position.x < start.x + (genericTimer))) {
					point.Action_Fall();
				}
			}
		}
		
		// Past 50, reached after about 16.7 units of deltaTime at triple rate, the body falls,
		// gaining 0.25 of downward speed per unit up to 16 per frame.
		if (genericTimer > 50) {
			velocity.y = Mathf.Max(velocity.y - (FPStage.deltaTime * 0.25f), -16);
			position.y += velocity.y;
			// Once a floor hit sets it, breakTimer widens by 6 per deltaTime unit, crumbling
			// nearby breakables outward from the impact point.
			if (breakTimer > 0) breakTimer += FPStage.deltaTime * 6;
			checkObject = null;
			while (FPStage.ForEach(FPBreakable.classID, ref checkObject)) {
				FPBreakable breakable = (FPBreakable)checkObject;
				// Only breakables marked scriptedBreakOnly within walkRange.x + 240 of start.x on
				// either side take part.
				if ((breakable.scriptedBreakOnly) && (breakable.position.x < start.x + walkRange.x + 240) && (breakable.position.x > start.x - walkRange.x - 240)) {
					breakable.activationMode = FPActivationMode.ALWAYS_ACTIVE;
					// A breakable is hit when its x is within breakTimer of the body and its y is
					// above lastFloorHitY - 100.
					if ((breakable.position.x > position.x - breakTimer) && (breakable.position.x < position.x + breakTimer) && (breakable.position.y > lastFloorHitY - 100)) {
						breakable.Hit();
					}
					// When hbHitGround touches one, the body bounces up at 4, the height is
					// recorded and the crumble window restarts at 1.
					if (FPCollision.CheckOOBB (this, hbHitGround, checkObject, breakable.hbSolid)) {
						velocity.y = 4;
						lastFloorHitY = position.y;
						breakTimer = 1;
						breakable.Hit();
					}
				}
			}
			
			// The finale waits until the body is more than walkRange.y + 160 below start and its
			// weak point box has touched terrain for over 2 deltaTime units in a row; any frame
			// off the floor restarts the count.
			if ((position.y < start.y - walkRange.y - 160) && (FPCollision.CheckTerrainOOBB(this, hbWeakpoint) == true)) floorTimer += FPStage.deltaTime;
			else floorTimer = 0;
			if (floorTimer > 2) {
				Action_ReleaseCrystals();
				FPStage.CreateStageObject(Explosion.classID, position.x, position.y);
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 20.0f);
				// Debris is thrown before anything is destroyed, because Action_Debris reads each
				// part's transform and sprite.
				Action_Debris(0, body);
				Action_Debris(1, body);
				Action_Debris(2, frontLeftLeg);
				Action_Debris(2, frontRightLeg);
				Action_Debris(2, backLeftLeg);
				Action_Debris(2, backRightLeg);
				Action_Debris(3, butt);
				Action_Debris(4, backLeftKnee);
				Action_Debris(4, backRightKnee);
				Action_Debris(5, frontLeftKnee);
				Action_Debris(5, frontRightKnee);
				Action_Debris(6, neck);
				Action_Debris(7, head);
				for (int i = 0; i < 3; i++) {
					Action_Debris(8, leftEar[i]);
					Action_Debris(8, rightEar[i]);
				}
				FPStage.DestroyStageObject(this);
				// The child sprites were instantiated as separate objects in Start, so each one is
				// destroyed here along with the boss.
				Destroy(body.gameObject);
				Destroy(butt.gameObject);
				Destroy(frontLeftKnee.gameObject);
				Destroy(frontRightKnee.gameObject);
				Destroy(backLeftKnee.gameObject);
				Destroy(backRightKnee.gameObject);
				Destroy(frontLeftLeg.gameObject);
				Destroy(frontRightLeg.gameObject);
				Destroy(backLeftLeg.gameObject);
				Destroy(backRightLeg.gameObject);
				Destroy(neck.gameObject);
				Destroy(head.gameObject);
				for (int i = 0; i < 3; i++) {
					Destroy(leftEar[i].gameObject);
					Destroy(rightEar[i].gameObject);
				}
				FPAudio.PlaySfx(sfxBigExplode);
			}
		}
	}

	void Action_Movement () {
		// walkStep is a phase in degrees that advances walkSpeed * 2.5 per deltaTime unit and
		// wraps at 360; with walkSpeed 5, one cycle takes 28.8 units. Every part offset below
		// comes from it.
		walkStep += FPStage.deltaTime * walkSpeed * 2.5f;
		if (walkStep >= 360) walkStep -= 360;

		// A step sound plays once per half cycle as the phase passes 160 of each 180, and is
		// re-armed below 140; State_Shooting stays silent.
		if ((state == State_Default) && (Mathf.Repeat(walkStep, 180) > 160) && (walkSound == false)) {
			walkSound = true;
			FPAudio.PlaySfx(sfxStep);
		}
		else if (Mathf.Repeat(walkStep, 180) < 140) walkSound = false;

		// The body bobs 0 to 10 above actualY, twice per cycle, scaled by walkState.
		position.y = actualY + (Mathf.Abs(Mathf.Sin(Mathf.Deg2Rad * walkStep) * 10) * walkState);
		for (int i = 0; i < 3; i++) {
			// The ears swing ±8 degrees at twice the step rate around 45, 22.5 and 0 degrees, with
			// the right side mirrored.
			leftEar[i].angle = (Mathf.Sin(Mathf.Deg2Rad * walkStep * 2) * 8 * walkState) + 45 - (i * 22.5f);
			rightEar[i].angle = (Mathf.Sin(Mathf.Deg2Rad * walkStep * 2) * -8 * walkState) - 45 + (i * 22.5f);
		}
		// At walkState 0 the neck and head drop by 36, to -88 and -104.
		neck.yOffset = -52 - (Mathf.Sin(Mathf.Deg2Rad * (walkStep * 2 + 90)) * 4 * walkState) - 36 * (1 - walkState);
		head.yOffset = -68 - (Mathf.Sin(Mathf.Deg2Rad * walkStep * 2) * 4 * walkState) - 36 * (1 - walkState);
		// Each front part swings by θ = sin(walkStep)·24·walkState degrees on a circle of radius
		// 70 about y -12. At walkStep 90 and full stride, θ = 24, giving front-right (63.9, 16.5)
		// and front-left (-63.9, -40.5). The back parts use -24, radius 64 and +54, so they swing
		// opposite the front.
		frontLeftLeg.xOffset = Mathf.Cos(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * 24 * walkState)) * -70;
		frontLeftLeg.yOffset = Mathf.Sin(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * 24 * walkState)) * -70 - 12;
		frontLeftKnee.xOffset = Mathf.Cos(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * 24 * walkState)) * -70;
		frontLeftKnee.yOffset = Mathf.Sin(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * 24 * walkState)) * -70 - 12;
		frontLeftKnee.angle = Mathf.Sin(Mathf.Deg2Rad * walkStep) * 24 * walkState;
		frontRightLeg.xOffset = Mathf.Cos(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * 24 * walkState)) * 70;
		frontRightLeg.yOffset = Mathf.Sin(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * 24 * walkState)) * 70 - 12;
		frontRightKnee.xOffset = Mathf.Cos(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * 24 * walkState)) * 70;
		frontRightKnee.yOffset = Mathf.Sin(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * 24 * walkState)) * 70 - 12;
		frontRightKnee.angle = Mathf.Sin(Mathf.Deg2Rad * walkStep) * 24 * walkState;
		backLeftLeg.xOffset = Mathf.Cos(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * -24 * walkState)) * -64;
		backLeftLeg.yOffset = Mathf.Sin(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * -24 * walkState)) * -64 + 54;
		backLeftKnee.xOffset = Mathf.Cos(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * -24 * walkState)) * -64;
		backLeftKnee.yOffset = Mathf.Sin(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * -24 * walkState)) * -64 + 54;
		backLeftKnee.angle = Mathf.Sin(Mathf.Deg2Rad * walkStep) * -24 * walkState;
		backRightLeg.xOffset = Mathf.Cos(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * -24 * walkState)) * 64;
		backRightLeg.yOffset = Mathf.Sin(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * -24 * walkState)) * 64 + 54;
		backRightKnee.xOffset = Mathf.Cos(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * -24 * walkState)) * 64;
		backRightKnee.yOffset = Mathf.Sin(Mathf.Deg2Rad * (Mathf.Sin(Mathf.Deg2Rad * walkStep) * -24 * walkState)) * 64 + 54;
		backRightKnee.angle = Mathf.Sin(Mathf.Deg2Rad * walkStep) * -24 * walkState;

		// Drift is scaled by walkState, so the body stops while standing to shoot. Each axis
		// reverses once it passes the edge of the walk box.
		position.x += velocity.x * walkState;
		actualY += velocity.y * walkState;
		if ((velocity.x > 0) && (position.x > start.x + walkRange.x) || (velocity.x < 0) && (position.x < start.x - walkRange.x)) velocity.x = -velocity.x;
		if ((velocity.y > 0) && (actualY > start.y + walkRange.y) || (velocity.y < 0) && (actualY < start.y - walkRange.y)) velocity.y = -velocity.y;
		// walkState eases by 0.1 per call, about ten calls between full stride and standing.
		if ((walking) && (walkState < 1)) walkState += 0.1f;
		else if ((!walking) && (walkState > 0)) walkState -= 0.1f;
	}
	/// <summary>
	/// Throws five crystals at 50, 70, 90, 110 and 130 degrees with speed 5, from 30 above the
	/// body: (130 - 50) / 20 is 4, and the bound is inclusive.
	/// </summary>
	void Action_ReleaseCrystals () {
		for (int i = 0; i <= (130 - 50) / 20; i++) {
			ItemCrystal crystal = FPStage.CreateStageObject(ItemCrystal.classID, position.x, position.y + 30) as ItemCrystal;
			crystal.state = crystal.State_Released;
			crystal.velocity.x = Mathf.Cos(((i * 20) + 50) * Mathf.Deg2Rad) * 5;
			crystal.velocity.y = Mathf.Sin(((i * 20) + 50) * Mathf.Deg2Rad) * 5;
		}
	}
	void Action_Debris (int sprite, FPChildSprite parent) {
		Debris debris = FPStage.CreateStageObject(Debris.classID, parent.transform.position.x, parent.transform.position.y) as Debris;
		// The centre of the x speed moves right with the index: with 8 sprites, index 0 centres at
		// -7 and index 7 at +7, each ±8. Faster sideways pieces rise less: vx -10 gives vy 0.5 to
		// 12.5.
		debris.velocity.x = Random.Range(-8.0f, 8.0f) - 8 + ((sprite + 0.5f) * (16.0f / debrisSprites.Length));
		debris.velocity.y = Random.Range(8.0f, 20.0f) - Mathf.Abs(debris.velocity.x * 0.75f);
		debris.gravityStrength = -0.7f;
		debris.debrisSprite = debrisSprites[sprite];
		debris.playSound = true;
		// Scale and sorting order come from the part, so mirrored left parts give mirrored debris.
		debris.scale = parent.transform.localScale;
		debris.spriteRenderer.sortingOrder = parent.childSprite.sortingOrder;
	}
}
