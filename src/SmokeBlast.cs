using UnityEngine;

public class SmokeBlast : FPBaseObject
{
	public static int classID = -1;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}
}
