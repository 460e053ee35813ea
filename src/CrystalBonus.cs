/*
 * Bonus popup that plays its CrystalBonus animation and stays still for duration time units. It
 * then rises one unit per frame while fading over the next 20 units, and is then destroyed.
 */
using UnityEngine;

public class CrystalBonus : FPBaseObject {

	public static int classID = -1;

	float genericTimer;
	public float duration = 20.0f;

	[HideInInspector]
	public Animator animator;
	SpriteRenderer spriteRenderer;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator> ();
		spriteRenderer = GetComponent<SpriteRenderer> ();

		genericTimer = 0;

		// Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 16);
		objectID = classID;
	}

	public override void ObjectCreated() {
		genericTimer = 0;
		spriteRenderer.color = new Color (1, 1, 1, 1);
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play ("CrystalBonus", -1, 0);
			
	}

	// Update is called once per frame
	void Update () {
		genericTimer += FPStage.deltaTime;
		if (genericTimer > duration + 20) {
			FPStage.DestroyStageObject (this);
		} else if (genericTimer > duration) {
			position.y += 1;
			// Alpha goes from 1 to 0 over 20 units. For example, duration 20 and timer 30 give
			// alpha 0.5.
			spriteRenderer.color = new Color (1, 1, 1, 1 - (genericTimer - duration) * 0.05f);
		}
	}


}
