/*
 * Draws a flame attached to a player while a boost animation runs. Each Update pulses the sprite's
 * scale and places it xOffset in front of or behind the player, based on facing. The offset is
 * rotated with the player's angle when rotation is in use, and the flame copies the player's
 * layer. The flame destroys itself when the player leaves Dragonboost, Wings_Loop or a charged
 * Rolling, or enters the ball state. It is removed at once if parentObject is null.
 */
using UnityEngine;

public class BoostFlame : FPBaseObject {

	public static int classID = -1;

	[Header("Sprites")]
	public Sprite defaultSprite;
	public Sprite chargedSprite;

	public float yOffset;
	public float xOffset = 48;
	public float zOffset;

	[HideInInspector]
	public float relativeX;
	[HideInInspector]
	public bool animationFinished;
	[HideInInspector]
	public FPPlayer parentObject;
	[HideInInspector]
	float spriteScale;
	[HideInInspector]
	float rotation;

	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	// Use this for initialization
	void Start () {
		spriteRenderer = this.GetComponent<SpriteRenderer>();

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

		Vector3 pos;
		Vector3 scale = new Vector3 (0, 0, 0);

		if (parentObject != null) {
			if (parentObject.useRotation) {
				this.transform.rotation = Quaternion.Euler (0, 0, parentObject.angle + angle);
			}

			// spriteScale climbs 2 per time unit and wraps at 10, so the flame pulses. At 0 the
			// scale is 0.5 by 0.6; at 9.9 it is about 1.49 by 0.35.
			spriteScale += (2.0f * FPStage.deltaTime);
			spriteScale %= 10.0f;

			if (parentObject.direction == FPDirection.FACING_LEFT) {
				scale.x = -0.5f - (spriteScale * 0.1f);
				relativeX = -xOffset;
			} else {
				scale.x = 0.5f + (spriteScale * 0.1f);
				relativeX = xOffset;
			}
			scale.y = 0.6f - (spriteScale * 0.025f);
			this.transform.localScale = scale;

			if (parentObject.useRotation && parentObject.angle != 0) { // Modify XY position to be relative to player's angle
				Quaternion q = Quaternion.Euler (0, 0, parentObject.angle);
				Vector2 offset = new Vector2 (relativeX, yOffset);
				// Rotating the offset keeps the flame at the same spot relative to a player on a
				// slope, and Floor snaps it to whole pixels.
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
			position = pos;

			this.gameObject.layer = parentObject.gameObject.layer;

			// The flame is destroyed when the player is in none of the three animations, is
			// Rolling with energy below 100, or is in the ball state.
			if (parentObject.currentAnimation != "Dragonboost" && parentObject.currentAnimation != "Wings_Loop" && parentObject.currentAnimation != "Rolling"
				|| (parentObject.currentAnimation == "Rolling" && parentObject.energy < 100) || parentObject.state == parentObject.State_Ball) {
				FPStage.DestroyStageObject (this);
			}
		} else {
			FPStage.DestroyStageObject (this);
		}

	
	}

}
