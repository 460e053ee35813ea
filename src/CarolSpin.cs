/*
 * Spinning effect pinned to a player while the player is in the Rolling animation. Update spins
 * the sprite in the player's facing direction, but the spin freezes during hit stun. It places the
 * sprite at relativeX and yOffset from the player, rotated with the player's slope angle, and
 * copies the player's layer. The effect is destroyed when the player stops rolling or parentObject
 * is null. Every frame it may also scatter Sparkle objects within 24 units of itself.
 */
using UnityEngine;
using System;

public class CarolSpin : FPBaseObject {

	public static int classID = -1;
	public float xOffset;
	public float yOffset;
	public float zOffset;
	public float rotationSpeed;

	[HideInInspector]
	public float relativeX;
	[HideInInspector]
	public bool animationFinished;
	[HideInInspector]
	public FPPlayer parentObject;

	float genericTimer = 0;

	// Use this for initialization
	void Start () {

		// Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 32);
		objectID = classID;
	}

	public override void ObjectCreated() {
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}

	// Update is called once per frame
	void Update () {

		if (parentObject != null) {
			// Flipping scale.x together with the sign of the spin keeps the rotation rolling
			// forward for either facing.
			if (parentObject.direction == FPDirection.FACING_LEFT && parentObject.hitStun <= 0) {
				scale.x = -1;
				angle += FPStage.deltaTime * rotationSpeed;
			} else if(parentObject.hitStun <= 0) {
				scale.x = 1;
				angle -= FPStage.deltaTime * rotationSpeed;
			}

			if (parentObject.useRotation) {
				this.transform.rotation = Quaternion.Euler (0, 0, parentObject.angle + angle);
			}

			Vector3 pos;
			if (parentObject.useRotation && parentObject.angle != 0) { // Modify XY position to be relative to player's angle
				Quaternion q = Quaternion.Euler (0, 0, parentObject.angle);
				Vector2 offset = new Vector2 (relativeX, yOffset);
				offset = q * offset;
				//Round down
				pos.x = Mathf.Floor (parentObject.position.x + offset.x);
				pos.y = Mathf.Floor (parentObject.position.y + offset.y);
			} else {
				//Round down
				pos.x = Mathf.Floor (parentObject.position.x + relativeX);
				pos.y = Mathf.Floor (parentObject.position.y + yOffset);
			}
			pos.z = parentObject.transform.position.z + zOffset;
			this.position = pos;


			// Match the parent's layer
			this.gameObject.layer = parentObject.gameObject.layer;

			if(parentObject.currentAnimation != "Rolling") {
				FPStage.DestroyStageObject(this);
			}
		} else {
			FPStage.DestroyStageObject (this);
		}


		genericTimer += FPStage.deltaTime;

		// Repeat wraps the timer into [0, 3), so sparkles spawn only in the first third of each
		// 3-unit cycle. For example, timer 4.5 wraps to 1.5 and spawns none.
		if (Mathf.Repeat (genericTimer, 3) < 1) {
			FPStage.CreateStageObject (Sparkle.classID, position.x + UnityEngine.Random.Range (-24f, 24f), position.y + UnityEngine.Random.Range (-24f, 24f));
		}

	}
}
