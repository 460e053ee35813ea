/*
 * A heart that rises one unit per frame and sways around the x it was created at, destroying
 * itself once heartFinished is true; ObjectCreated resets the flag, randomises the animation start
 * and records that x.
 */
using UnityEngine;

public class Heart : FPBaseObject {
	
	public static int classID; // Set automatically on stage start
	
	[HideInInspector] private float initialX;
	[HideInInspector] public bool heartFinished;
	
	private Animator animator;
	
	private void Start() {
		animator = GetComponent<Animator>();
		
		heartFinished = false;
		
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 16);
		objectID = classID;
	}
	
	public override void ObjectCreated() {
		heartFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("Heart", -1, Random.Range(0.0f, 0.6f));
		initialX = position.x;
	}
	
	private void Update() {
		
		// Fly upwards
		position.y++;
		// The sine of normalizedTime×10 radians, scaled by 7.5, keeps x within 7.5 units either
		// side of initialX.
		position.x = initialX + Mathf.Sin(animator.GetCurrentAnimatorStateInfo(0).normalizedTime * 10) * 7.5f;
		
		// Self destruct
		if(heartFinished) {
			FPStage.DestroyStageObject(this);
		}
	}
}
