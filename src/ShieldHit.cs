/*
 * A one-shot shield impact effect that copies its parent's scale when created, follows the
 * parent's x and y each frame, and destroys itself once animationFinished is true.
 */
using UnityEngine;

public class ShieldHit : FPBaseObject {
	
	public static int classID; // Set automatically on stage start
	
	[HideInInspector] public bool animationFinished;
	private Animator animator;
	[HideInInspector] public FPBaseObject parentObject;
	
	private void Start() {
		animator = GetComponent<Animator>();
		
		animationFinished = false;
		
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 32);
		objectID = classID;
	}
	
	public override void ObjectCreated() {
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("ShieldHit", -1, 0f);

		// Scale is copied only here, so a parent assigned after creation leaves this effect at
		// whatever scale it already had.
		if(parentObject != null) {
			scale =  parentObject.scale;
		}
	}
	
	private void Update() {		
		if(parentObject != null) {
			position.x = parentObject.position.x;
			position.y = parentObject.position.y;
		}

		if(animationFinished) {
			FPStage.DestroyStageObject(this);	
		}

	}
}
