using UnityEngine;

public class SpeedGateTag : FPBaseObject
{
	public static int classID = -1;
	[HideInInspector]
	public FPPlayer parentObject;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;
	public float returnDelay;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		objectID = classID;
	}
}
