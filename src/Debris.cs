/*
 * Falling debris chunk. Update applies gravity and moves the chunk by its velocity. It ends in a
 * SmokeBlast either when an optional countdown runs out or when it touches terrain while not
 * rising. The sprite is cleared on creation and set again each frame from debrisSprite.
 */
using UnityEngine;
using System;

public class Debris : FPBaseObject {

	public static int classID = -1;

	public float gravityStrength;

	public FPHitBox hbTouch;

	public Sprite debrisSprite;

	[Header ("Debris Settings")]
	public float explodeTimer = -1.0f;

	[Header ("Sfx Settings")]
	public AudioClip[] sfxDebris;
	public bool playSound;


	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	// Use this for initialization
	void Start () {

		// Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 128);
		objectID = classID;

		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public override void ObjectCreated() {

		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		spriteRenderer.sprite = null;

	}

	// Update is called once per frame
	void Update () {
		if (debrisSprite != null) {
			spriteRenderer.sprite = debrisSprite;
		}

		velocity.y += gravityStrength * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		// An explodeTimer of -1 or below turns the countdown off. Any larger value counts down and
		// detonates once it goes negative.
		if (explodeTimer > -1) {
			explodeTimer -= FPStage.deltaTime;
			if (explodeTimer < 0) {
				FPStage.CreateStageObject (SmokeBlast.classID, position.x, position.y);
				FPStage.DestroyStageObject (this);
				// The integer overload of Random.Range excludes its upper bound, so only
				// sfxDebris[1] or sfxDebris[2] is picked. The array needs at least three entries.
				FPAudio.PlaySfx (sfxDebris[UnityEngine.Random.Range(1,3)]);
				return;
			}
		}

		if (velocity.y <= 0 && FPCollision.CheckTerrainCircle (this, 12)) {
			FPStage.CreateStageObject (SmokeBlast.classID, position.x, position.y);
			FPStage.DestroyStageObject (this);
			if(playSound) {
				FPAudio.PlaySfx (sfxDebris[UnityEngine.Random.Range(1,3)]);
			}
		}
	}
}
