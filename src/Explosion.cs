/*
 * Explosion that plays its main animation and spreads a ring of child particles outward until the
 * animation finishes. Start clones each child prefab and points the clone back to this object.
 * ObjectCreated resets the children's offsets and restarts their animations, and Update pushes
 * them apart.
 */
using UnityEngine;
using System;

public class Explosion : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public bool animationFinished;
	Animator animator;

	public FPChildSprite[] childParticles;
	public FPHitBox hbTouch;

	float particleAngleOffset;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator> ();

		animationFinished = false;

		for (int i = 0; i < childParticles.Length; i++) {
			childParticles[i] = Instantiate(childParticles[i]);
			childParticles[i].parentObject = this;
		}

		// Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 32);
		objectID = classID;
	}

	public override void ObjectCreated() {

		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		animator.Play ("Explosion", -1, 0);

		particleAngleOffset = UnityEngine.Random.Range (0f, 90f);

		for (int i = 0; i < childParticles.Length; i++) {
			childParticles[i].xOffset = 0;
			childParticles[i].yOffset = 0;
			childParticles [i].GetComponent<Animator> ().Play ("ExplosionSmall", -1, 0);
		}
	}

	// Update is called once per frame
	void Update () {
		if (animationFinished) {
			FPStage.DestroyStageObject (this);
		} else {
			for (int i = 0; i < childParticles.Length; i++) {
				// Child i moves along the angle i × 360 / count plus a random offset, at 8 units
				// per time unit. With four children and offset 10, they head out at 10, 100, 190
				// and 280 degrees.
				childParticles[i].xOffset += Mathf.Cos(Mathf.Deg2Rad * ((i * (360.0f / childParticles.Length)) + particleAngleOffset)) * 8 * FPStage.deltaTime;
				childParticles[i].yOffset += Mathf.Sin(Mathf.Deg2Rad * ((i * (360.0f / childParticles.Length)) + particleAngleOffset)) * 8 * FPStage.deltaTime;
			}
		}
	}
}
