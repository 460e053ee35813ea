using UnityEngine;

public class TinySplash : FPBaseObject
{
	public static int classID = -1;
	[HideInInspector]
	public FPBaseObject parentObject;
	public float xOffset;
	public float yOffset;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}
}
