/*
 * A hit effect that plays once in a random right-angle orientation and destroys itself once
 * animationFinished is true. With a parentObject, it is pinned each frame at its creation point
 * plus its offsets, rotated by the parent angle read in ObjectCreated.
 */
using UnityEngine;

public class HitBlock : FPBaseObject {

	public static int classID; // Set automatically on stage start
	[HideInInspector] public float relativeX;
	[HideInInspector] public bool animationFinished;
	
	public float xOffset;
	public float yOffset;
	public float zOffset;

    [HideInInspector] public FPPlayer parentObject;
	[HideInInspector] private Vector3 origin;
	[HideInInspector] private float originAngle;
	
	private Animator animator;
	
	private void Start() {
		animator = GetComponent<Animator>();
		
		animationFinished = false;
		
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}
	
	public override void ObjectCreated() {
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("HitBlock", -1, 0f);
		// Rounding a value from 0 to 40 gives an integer multiple of 90°, so only four
		// orientations result; for example 37 gives 3330°, which is 90°.
		transform.rotation = Quaternion.Euler(0f, 0f, Mathf.RoundToInt(Random.Range(0f, 40f)) * 90f);
		
		origin = position;
		if(parentObject != null) {
			originAngle = parentObject.angle;		
		}
	}
	
	private void setPos() {
		Vector3 newPos;
		// The parent's current angle only picks the branch, and the rotation uses originAngle. For
		// example, offsets (8,0) at originAngle 90 become about (0,8) before flooring.
		if(parentObject.useRotation && parentObject.angle != 0f) {
			Quaternion rotation = Quaternion.Euler(0f, 0f, originAngle);

			Vector2 offsetVectors = new Vector2();
			offsetVectors.x = xOffset;
			offsetVectors.y = yOffset;
			offsetVectors = rotation * offsetVectors;
			newPos.x = Mathf.Floor(origin.x + offsetVectors.x);
			newPos.y = Mathf.Floor(origin.y + offsetVectors.y);
		}else{
			newPos.x = Mathf.Floor(origin.x + xOffset);
			newPos.y = Mathf.Floor(origin.y + yOffset);
		}
		newPos.z = origin.z + zOffset;
        position = newPos;
	}
	
	private void Update() {		
		if(parentObject != null) {
			setPos();
		}
		
		if(animationFinished) {
			FPStage.DestroyStageObject(this);	
		}
	}
}
