/*
 * Falling glass shard that moves under gravity and its velocity. It turns into a Dust object and
 * is destroyed when its optional countdown expires or when it meets terrain while not rising.
 */
using UnityEngine;

public class Glass : FPBaseObject {

	public static int classID = -1;

	public float gravityStrength;

	public FPHitBox hbTouch;

	public Sprite debrisSprite;
	SpriteRenderer spriteRenderer;

	[Header ("Glass Settings")]
	public float explodeTimer = -1.0f;


	// Use this for initialization
	void Start () {

		// Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 64);
		objectID = classID;

		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public override void ObjectCreated() {

		activationMode = FPActivationMode.ALWAYS_ACTIVE;

	}

	// Update is called once per frame
	void Update () {
		if (debrisSprite != null) {
			spriteRenderer.sprite = debrisSprite;
		}

		velocity.y += gravityStrength * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		if (explodeTimer > -1) {
			explodeTimer -= FPStage.deltaTime;
			if (explodeTimer < 0) {
				FPStage.CreateStageObject (Dust.classID, position.x, position.y);
				FPStage.DestroyStageObject (this);
				return;
			}
		}

		// Checking only when velocity.y <= 0 means terrain is ignored while the shard is still
		// moving upward.
		if (velocity.y <= 0 && FPCollision.CheckTerrainCircle (this, 12)) {
			FPStage.CreateStageObject (Dust.classID, position.x, position.y);
			FPStage.DestroyStageObject (this);
		}
	}
}
