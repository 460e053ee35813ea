/*
 * Flies a ship across the background once the camera's target player passes a trigger point.
 * Update waits until then, starts the ship left of the view, moves it right each frame and
 * destroys it once it passes the camera's right edge.
 */
using UnityEngine;

public class BackgroundShip : FPBaseObject {

	public static int classID = -1;

	public FPCamera targetCamera;

	public float flightSpeed;
	public float activationX;
	public float originYPosition;
	public float scrollFactor;

	bool isFlying = false;
	
	// Use this for initialization
	void Start () {
		// Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name);
		objectID = classID;
	}

	public override void ObjectCreated() {

		activationMode = FPActivationMode.ALWAYS_ACTIVE;

	}

	// Update is called once per frame
	void Update () {
		if (targetCamera != null && !isFlying) {
			// The window is open at both ends: with activationX 1000, only x strictly between 1000
			// and 1200 starts the flight.
			if (targetCamera.targetPlayer != null && targetCamera.targetPlayer.position.x > activationX && targetCamera.targetPlayer.position.x < activationX + 200) {
				isFlying = true;
				this.position = new Vector2 ((targetCamera.left - 100) * scrollFactor,originYPosition);
			}
		} else if (isFlying) {
			this.position.x += flightSpeed;
			if (position.x > targetCamera.right) {
				FPStage.DestroyStageObject (this);
			}
		}
	}
}
