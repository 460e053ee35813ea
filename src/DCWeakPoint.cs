using UnityEngine;

/// <summary>
/// A point that holds DrakeCoccoon up. While it is intact it keeps resetting the boss's releaseTimer,
/// which would otherwise send the boss into its death; Action_Fall (the boss's death sweep, or a clip
/// event) lets it drop off the stage.
/// </summary>
public class DCWeakPoint : FPBaseObject
{
	public static int classID = -1;
	public DrakeCoccoon parentObject;
	public float gravityStrength = -0.5f;
	[HideInInspector]
	public bool falling;

	public void Action_Fall()
	{
		falling = true;
	}

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
	}

	void Update()
	{
		if (!falling)
		{
			if (parentObject != null)
				parentObject.releaseTimer = 0;
			return;
		}

		velocity.y += gravityStrength * FPStage.deltaTime;
		position += velocity * FPStage.deltaTime;
		if (position.y < FPCamera.stageCamera.bottom - 64)
			FPStage.DestroyStageObject(this);
	}
}
