using UnityEngine;

public class InvincibilityStar : FPBaseObject {
	
	public static int classID; // Set automatically on stage start
	
	[HideInInspector] public FPPlayer parentObject;
	[HideInInspector] public float rotation;
	[HideInInspector] public bool descend; // Shrink down to target
	[HideInInspector] public float distance = 40f; // Distance from target
	
	private void Start() {
       		
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 32);
		objectID = classID;
	}
	
	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		distance = 40f;
		descend = false;
	}
	
	private void Update() {
		
		if(parentObject != null) { // Parent is still active
			// At 10 degrees per time unit a full orbit takes 36 units.
			rotation += FPStage.deltaTime * 10f; // Rotate ccwise around parent
			if(rotation >= 360) {
				rotation -= 360; // Wrap rotation
			}
			
			position.x = parentObject.position.x - Mathf.Cos(Mathf.Deg2Rad * rotation) * distance;
			// The orbit is centred 4 units below the parent.
			position.y = parentObject.position.y - 4f + (Mathf.Sin(Mathf.Deg2Rad * rotation) * distance);

			if(descend) {
				// Shrink down and fall downwards (after knockback from taking damage)
				distance -= 5f * FPStage.deltaTime;
				// Once the radius passes zero it keeps decreasing, and the star drops along a
				// parabola: at -200 it is 600 units above the parent's y, then it is destroyed.
				if(distance <= 0f) {
					position.x = parentObject.position.x - Mathf.Cos(Mathf.Deg2Rad * rotation) * 24;
					position.y = parentObject.position.y + distance * distance * 0.015f;
					if(distance < -200f) {
						FPStage.DestroyStageObject(this);
					}
				}
				// rotation/10 wrapped to 5 is below 1 for the first 10 degrees of every 50, so
				// sparkles appear in bursts.
				if(Mathf.Repeat(rotation / 10f, 5f) < 1f) {
					FPStage.CreateStageObject(Sparkle.classID, position.x + Random.Range(-5f, 5f), position.y + Random.Range(-5f, 5f));
				}
			}else{
				if(Mathf.Repeat(rotation / 10f, 5f) < 1f) {
					FPStage.CreateStageObject(Sparkle.classID, parentObject.position.x + Random.Range(-30f, 30f), parentObject.position.y - 4f + Random.Range(-30f, 30f));
				}
				// When invincibility runs out the star removes itself, stopping the jingle only
				// when currentJingle is 0.
				if(parentObject.invincibilityTime <= 0f) {
					// End of Invincible - Stop Music
                    if(FPAudio.currentJingle == 0)
                    {
                        FPAudio.currentJingle = 0;
                        FPAudio.StopJingle();
                    }

					FPStage.DestroyStageObject(this);
				}
			}
		}else{
			FPStage.DestroyStageObject(this); // Object has no parent
		}
	}
}
