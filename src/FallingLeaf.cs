/*
 * Drifting leaf. Its speed eases toward a straight-down fall while it sways side to side around a
 * moving centre line. It tilts with the sway and fades out over its final 20 time units.
 */
using UnityEngine;
using System;

public class FallingLeaf : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	float initialX;

	[HideInInspector]
	public bool animationFinished;
	public float duration;
	public Vector2 floatingSpeed;
	public Sprite leafSprite;
	float timer = 0;
	float offset;

	// Use this for initialization
	void Start () {

		timer = 0;
		offset = UnityEngine.Random.Range (0f, 360f);

		// Register this object
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 128);
		objectID = classID;

	}

	public override void ObjectCreated() {

		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		initialX = position.x;
		timer = 0;
		offset = UnityEngine.Random.Range (0f, 360f);
		GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);

	}

	// Update is called once per frame
	void Update () {

		timer += FPStage.deltaTime;

		// Horizontal speed decays toward 0 by 0.05 per time unit, and vertical speed approaches -2
		// by 0.1 per time unit. Each is clamped so it never overshoots its target.
		if (floatingSpeed.x < 0) {
			floatingSpeed.x = Mathf.Min (floatingSpeed.x + 0.05f * FPStage.deltaTime, 0);
		}

		if (floatingSpeed.x > 0) {
			floatingSpeed.x = Mathf.Max (floatingSpeed.x - 0.05f * FPStage.deltaTime, 0);
		}

		if (floatingSpeed.y < -2) {
			floatingSpeed.y = Mathf.Min (floatingSpeed.y + 0.1f * FPStage.deltaTime, -2);
		}

		if (floatingSpeed.y > -2) {
			floatingSpeed.y = Mathf.Max (floatingSpeed.y - 0.1f * FPStage.deltaTime, -2);
		}

		position.y += floatingSpeed.y;
		initialX += floatingSpeed.x;
		// The sway is ±20 units and the tilt ±30 degrees on the same sine, which advances 5
		// degrees per time unit, so one full swing takes 72 units.
		position.x = initialX + Mathf.Sin (Mathf.Deg2Rad * ((timer * 5) + offset)) * 20;
		this.angle =  Mathf.Sin (Mathf.Deg2Rad * ((timer * 5) + offset)) * 30;

		if (timer >= duration) {
			FPStage.DestroyStageObject (this);
		} else if (timer > duration - 20) {
			this.GetComponent<SpriteRenderer> ().color = new Color (1, 1, 1, (duration - timer) * 0.05f);
		}
	}
}
