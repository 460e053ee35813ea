/*
 * Fading afterimage behind a boosting player. It drifts by its velocity but freezes while its
 * parent player is in hit stun. It fades over its last 20 time units and is destroyed once
 * fadeTimer exceeds duration.
 */
using UnityEngine;

public class BoostFlameTrail : FPBaseObject {

	public static int classID = -1;

	public float duration;

	[Header("Sprites")]
	public Sprite defaultSprite;
	public Sprite chargedSprite;

	[HideInInspector]
	public FPPlayer parentObject;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;
	float fadeTimer;

	// Use this for initialization
	void Start () {
		fadeTimer = 0;
		spriteRenderer = this.GetComponent<SpriteRenderer>();

		// Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 16);
		objectID = classID;
	}

	public override void ObjectCreated() {
		fadeTimer = 0;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		spriteRenderer.color = new Color(1,1,1,1);
	}

	// Update is called once per frame
	void Update () {
		if(parentObject != null && parentObject.hitStun <= 0){
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		} else if (parentObject == null) {
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}

		fadeTimer += FPStage.deltaTime;
		if (fadeTimer > (duration - 20)) {
			// Alpha falls linearly from 1 at duration - 20 to 0 at duration. For example, duration
			// 40 and fadeTimer 30 give alpha 0.5.
			spriteRenderer.color = new Color (1, 1, 1, (duration - fadeTimer) * 0.05f);
		}

		if (fadeTimer > duration) {
			FPStage.DestroyStageObject (this);
		}
	
	}
}
