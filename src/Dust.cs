/*
 * Dust puff anchored to the point where it was created. ObjectCreated records that origin and, if
 * a parent player is already set, the player's angle. While a parent exists, Update grows the
 * offsets by velocity and setPos recomputes the position from origin. Without a parent it moves
 * position directly. The puff is destroyed once animationFinished is set.
 */
using UnityEngine;
using System;

public class Dust : FPBaseObject {

	public static int classID = -1;
	public float xOffset;
	public float yOffset;
	public float zOffset;

	[HideInInspector]
	public float relativeX;
	[HideInInspector]
	public bool animationFinished;
	[HideInInspector]
	public FPPlayer parentObject;

	[HideInInspector]
	Vector3 origin;
	[HideInInspector]
	float originAngle;

	[HideInInspector]
	public Animator animator;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator> ();

		animationFinished = false;

		// Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 128);
		objectID = classID;
		
	}

	public override void ObjectCreated() {
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play ("Dust", -1, 0);

		//Random rotation
		this.transform.rotation = Quaternion.Euler(0, 0, Mathf.RoundToInt(UnityEngine.Random.Range(0f, 40f)) * 90);

		origin = position;

		if (parentObject != null) {
			originAngle = parentObject.angle;
		}
	}

	void setPos() {
		Vector3 pos;
		// The test reads the player's current angle, but the rotation uses originAngle captured at
		// creation, so the puff keeps its original tilt.
		if (parentObject.useRotation && parentObject.angle != 0) { // Modify XY position to be relative to player's angle
			Quaternion q = Quaternion.Euler(0, 0, originAngle);
			Vector2 offset = new Vector2(xOffset, yOffset);
			offset = q * offset;
			//Round down
			pos.x = Mathf.Floor(origin.x + offset.x);
			pos.y = Mathf.Floor(origin.y + offset.y);
		} else{
			//Round down
			pos.x = Mathf.Floor(origin.x + xOffset);
			pos.y = Mathf.Floor(origin.y + yOffset);
		}

		pos.z = origin.z + zOffset;
		position = pos;
	}

	// Update is called once per frame
	void Update () {
		if (parentObject != null) {
			xOffset += velocity.x * FPStage.deltaTime;
			yOffset += velocity.y * FPStage.deltaTime;

			setPos ();
		} else {
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}

		if (animationFinished) {
			FPStage.DestroyStageObject (this);
		}
	}
}
