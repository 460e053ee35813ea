/*
 * A projectile that first rises while slowing, then flies sideways at 6 units per time unit in its
 * facing direction with a slowly growing upward speed. It drops a ShadeTrail every 4 time units
 * and destroys itself outside the camera plus activationRange.
 */
using UnityEngine;

public class Shade : FPBaseObject {
	
	public static int classID; // Set automatically on stage start
	
	private bool isFlying;
	private float particleTimer;

	private void Start() {
       		
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 32);
		objectID = classID;
	}
	
	public override void ObjectCreated() {
		velocity.x = 0f;
		velocity.y = 5f;
		isFlying = false;
		particleTimer = 0f;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}
	
	private void Update() {
		// Position moves before velocity changes, so each new velocity takes effect on the next
		// frame.
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		
		if(!isFlying) { // Float upwards, then go straight
			// Starting from 5 and losing 0.2 per time unit, the rise lasts 25 time units before
			// flying starts.
			velocity.y -= 0.2f * FPStage.deltaTime;
			if(velocity.y <= 0f) {
				isFlying = true;
			}
		}else{
			velocity.y += 0.1f * FPStage.deltaTime;
			if(direction == FPDirection.FACING_RIGHT) {
				velocity.x = 6f;
			}else{
				velocity.x = -6f;
			}
		}
		
		particleTimer += FPStage.deltaTime;
		if(particleTimer > 4f) {
			particleTimer = 0f;
			FPStage.CreateStageObject(ShadeTrail.classID, position.x, position.y);
		}
		
		float leftLimit = FPCamera.stageCamera.left;
		float rightLimit = FPCamera.stageCamera.right;
		float topLimit = FPCamera.stageCamera.top;
		float bottomLimit = FPCamera.stageCamera.bottom;
		
		if(position.x < leftLimit - activationRange.x || position.x > rightLimit + activationRange.x || position.y > topLimit + activationRange.y || position.y < bottomLimit - activationRange.y) {
			FPStage.DestroyStageObject(this); // Destroy if too far away
		}
	}
}
