using UnityEngine;

/// <summary>
/// Tag the player drops during a speed-gate bonus run. It waits where it was dropped for returnDelay
/// frames, then flies back to the player who dropped it and is removed on reaching them.
/// </summary>
public class SpeedGateTag : FPBaseObject
{
	public static int classID = -1;
	[HideInInspector]
	public FPPlayer parentObject;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;
	public float returnDelay;

	private float returnSpeed;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		returnSpeed = 0;
	}

	void Update()
	{
		if (returnDelay > 0) {
			returnDelay -= FPStage.deltaTime;
			return;
		}
		// Flies back faster each frame; a tag that reaches its parent is collected.
		returnSpeed += FPStage.deltaTime;
		Vector2 toParent = parentObject.position - position;
		if (toParent.magnitude <= returnSpeed * FPStage.deltaTime) {
			FPStage.DestroyStageObject(this);
		} else {
			position += toParent.normalized * returnSpeed * FPStage.deltaTime;
		}
	}
}
