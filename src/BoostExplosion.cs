/*
 * One-shot explosion effect for the object pool. ObjectCreated restarts its animation, and Update
 * removes the object once animationFinished is true. This class only clears that flag and never
 * sets it. The hitbox and attack fields are only stored here.
 */
using UnityEngine;

public class BoostExplosion : FPBaseObject {

	public static int classID = -1;
	[HideInInspector]
	public bool animationFinished;
	Animator animator;

	public FPHitBox hbAttack;
	public float attackPower;
	[HideInInspector]
	public Vector2 attackKnockback;
	[HideInInspector]
	public float attackEnemyInvTime = 5.0f;
	[HideInInspector]
	public FPBaseObject parentObject;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator> ();

		animationFinished = false;

		// Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 32);
		objectID = classID;
	}

	public override void ObjectCreated() {

		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// Normalized time 0 on layer -1 restarts the clip from its first frame each time a pooled
		// instance is reused.
		animator.Play ("BoostExplosion", -1, 0);

	}

	// Update is called once per frame
	void Update () {
		if (animationFinished) {
			FPStage.DestroyStageObject (this);
		}
	}
}
