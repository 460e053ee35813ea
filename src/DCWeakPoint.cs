using UnityEngine;

/// <summary>
/// A point that holds DrakeCoccoon up. While it is intact it keeps resetting the boss's releaseTimer,
/// which would otherwise send the boss into its death. Players' attacks hurt it through DamageCheck; a
/// kill, or the boss's death sweep, calls Action_Fall, which lets it drop off the stage.
/// </summary>
public class DCWeakPoint : FPBaseEnemy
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
			if (invincibility > 0)
				invincibility -= FPStage.deltaTime;
			if (DamageCheck() == KILLED)
				Action_Fall();
			return;
		}

		velocity.y += gravityStrength * FPStage.deltaTime;
		position += velocity * FPStage.deltaTime;
		if (position.y < FPCamera.stageCamera.bottom - 64)
			FPStage.DestroyStageObject(this);
	}
}
