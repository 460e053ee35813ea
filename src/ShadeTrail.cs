/*
 * A trail puff that circles its spawn point at radius 12, turning 4 degrees per time unit from a
 * random start angle. It shrinks after 30 time units and is destroyed after 60.
 */
using UnityEngine;

public class ShadeTrail : FPBaseObject {
	
	public static int classID; // Set automatically on stage start
	
	private Vector2 start;
	
	private float genericTimer;
	private float angleOffset;
	private Animator animator;
	
	private void Start() {
		start.x = transform.position.x;
		start.y = transform.position.y;
		angleOffset = Random.Range(0, 360f);
		
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 128);
		objectID = classID;
	}
	
	public override void ObjectCreated() {
		
		start.x = transform.position.x;
		start.y = transform.position.y;
		angleOffset = Random.Range(0, 360f);
		
		genericTimer = 0f;
		scale = new Vector3(1f, 1f, 1f);
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}
	
	private void Update() {
		genericTimer += FPStage.deltaTime;
		// Scale stays 1 until genericTimer reaches 30, then drops 0.02 per unit; at 60 it is
		// 1-0.6=0.4 when the object is destroyed.
		float newScale = 1f - Mathf.Max(0f, -0.6f + genericTimer * 0.02f);
		scale = new Vector3(newScale, newScale, 1);
		
		float angle = (genericTimer * 4f) + angleOffset;
		
		position = new Vector2(start.x + Mathf.Cos(Mathf.Deg2Rad * angle) * 12f, start.y + Mathf.Sin(Mathf.Deg2Rad * angle) * 12f);
		if(genericTimer > 60f) {
			FPStage.DestroyStageObject(this); // Destroy when the trail has faded
		}
	}
}
