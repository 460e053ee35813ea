/*
 * A spark effect that starts its animation from the beginning with a random quarter-turn rotation
 * and destroys itself when animationFinished becomes true. If it has a parentObject, Update holds
 * it at the point where it was created plus its offsets, rotated by the parent angle read when it
 * was created.
 */
using UnityEngine;

public class HitSpark : FPBaseObject {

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
		animator.Play("HitSpark", -1, 0f);
		// The rounded integer from 0 to 40, times 90, always reduces to 0, 90, 180 or 270 degrees.
		// For example, 22 gives 1980°, which is 180°.
		transform.rotation = Quaternion.Euler(0f, 0f, Mathf.RoundToInt(Random.Range(0f, 40f)) * 90f);
		
		origin = position;
		if(parentObject != null) {
			originAngle = parentObject.angle;		
		}
	}
	
	private void setPos() {
		Vector3 newPos;
		// A tilted, rotation-using parent triggers the rotated offset, but the rotation is the
		// stored originAngle. For example, offsets (0,8) at originAngle 90 give about (-8,0).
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
