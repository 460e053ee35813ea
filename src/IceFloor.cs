/*
 * A floor streak whose width follows parentSpeed and whose height shrinks away, destroying itself
 * after 30 time units.
 */
using UnityEngine;

public class IceFloor : FPBaseObject {
	
	public static int classID; // Set automatically on stage start
	
	[HideInInspector] public float genericTimer;
	[HideInInspector] public float parentSpeed;
	
	private void Start() {
       		
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 64);
		objectID = classID;
	}
	
	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		genericTimer = 0f;
		scale = new Vector3(parentSpeed * 0.07f, 1f, 1f);
		transform.localScale = new Vector3(0f, 0f, 1f);
	}
	
	private void Update() {
		genericTimer += FPStage.deltaTime;
		// Height stays 1 until genericTimer reaches 20, then falls linearly to 0 at 30; for
		// example, 25 gives -2+2.5=0.5. Width is parentSpeed×0.07, so a speed of 10 gives 0.7.
		scale = new Vector3(parentSpeed * 0.07f, 1f - Mathf.Max(0f, Mathf.Min(-2f + genericTimer * 0.1f, 1f)), 1f);
		if(genericTimer > 30f) {
			angle = 0f;
			transform.rotation = Quaternion.Euler(0f, 0f, 0f);
			scale = new Vector3(0f, 0f, 0f);
			FPStage.DestroyStageObject(this);
		}
	}
}
