/*
 * An orb bound to a player. For its first 30 time units it eases toward a point 60 above
 * spawnLocation, or toward the player if there is none. Afterwards it hovers 40 units ahead on the
 * player's facing side with a small bob, or over the player while Rolling. After that intro it
 * bursts and destroys itself when shieldHealth is 0 or below, or when another orb serves the same
 * player. Without a parent it is destroyed at once.
 */
using UnityEngine;

public class ShieldOrb : FPBaseObject {
	
	public static int classID; // Set automatically on stage start
	
	private float targetX;
	private float targetY;
	[HideInInspector] public int shotsLeft;
	private float floatStep;

	[HideInInspector] public FPBaseObject spawnLocation; // Object will spiral out from this location
    [HideInInspector] public FPPlayer parentObject;
	[HideInInspector] public Animator animator;
	
	private Vector3 projectileOrigin;
	private bool shotFired;
	private float returnTimer;
	private float energy;
	
	private void Start() {
		animator = GetComponent<Animator>();
		
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 16);
		objectID = classID;
	}
	
	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		returnTimer = 30;
	}
	
	private void Update() {
		if(parentObject != null) {
			// Get center position
			float xLoc;
			float yLoc;
			if(spawnLocation != null) {
				xLoc = spawnLocation.position.x;
				yLoc = spawnLocation.position.y + 60; // Start slightly higher
			}else{
				xLoc = parentObject.position.x;
				yLoc = parentObject.position.y;
			}
			
			// Flip to face left/right
			if(position.x > parentObject.position.x) {
				scale.x = -1;
			} else {
				scale.x = 1;
			}
			
			// Spinning away at the start
			if(returnTimer > 0) {
				returnTimer -= FPStage.deltaTime;
				targetX = xLoc;
				targetY = yLoc;
			
			// Follow the player	
			}else{
				if(parentObject.direction == FPDirection.FACING_RIGHT) {
					if(parentObject.currentAnimation == "Rolling") {
						targetX = parentObject.position.x;
					}else{
						targetX = parentObject.position.x + 40;
					}
					// The bob adds up to 4 units, and floatStep advances 2 degrees per time unit,
					// one cycle per 180 units. Facing left uses 24 instead of 16 above the player.
					targetY = parentObject.position.y + 16 + Mathf.Sin(Mathf.Deg2Rad * floatStep) * 4;
				}else{
					if(parentObject.currentAnimation == "Rolling") {
						targetX = parentObject.position.x;
					}else{
						targetX = parentObject.position.x - 40;
					}
					targetY = parentObject.position.y + 24 + Mathf.Sin(Mathf.Deg2Rad * floatStep) * 4;
				}
			}
			
			floatStep = (floatStep + (FPStage.deltaTime * 2)) % 360;

			// The orb moves a fifth of the remaining distance each frame, independent of
			// deltaTime: moving from 0 toward 100 gives 20, then 36.
			position.x = (position.x * 4 + targetX) * 0.2f;
			position.y = (position.y * 4 + targetY) * 0.2f;

			// The health check waits for the intro to end, so an orb created with an empty shield
			// still spins out first.
			if(returnTimer <= 0 && parentObject.shieldHealth <= 0) { // Destroy orb if the it runs out of energy
				WhiteBurst burst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
				burst.scale.x = 1;
				burst.scale.y = 1;
				FPStage.DestroyStageObject(this);
				return;
			}

            // Destroy this orb if another orb belongs to the same player
            if (returnTimer <= 0)
            {
                FPBaseObject orbObject = null;
                // orbObject starts null, and ForEach advances it through objects of this class
                // until it returns false.
                while (FPStage.ForEach(classID, ref orbObject))
                {
                    ShieldOrb orb = (ShieldOrb)orbObject;
                    if (orb != this)
                        if (orb.parentObject == parentObject)
                        {
                            WhiteBurst burst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
                            burst.scale.x = 1;
                            burst.scale.y = 1;
                            FPStage.DestroyStageObject(this);
                            break;
                        }
                }
            }
		}else{
			FPStage.DestroyStageObject(this);
		}
	}
}
