/*
 * Guard flash that restarts its GuardFlash animation on creation. Each frame it follows its
 * parentObject's x and y when a parent is set, and it removes itself once animationFinished is
 * true.
 */
using UnityEngine;

public class GuardFlash : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public bool animationFinished;

	Animator animator;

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

		animator.Play ("GuardFlash", -1, 0);

	}

	// Update is called once per frame
	void Update () {

		// Only x and y are copied, so the flash keeps its own depth.
		if (parentObject != null) {

			 this.position.x = parentObject.position.x;
			 this.position.y = parentObject.position.y;

		}

		if (animationFinished) {
			FPStage.DestroyStageObject (this);
		}
	}
}
