using UnityEngine;

public class WhiteBurst : FPBaseObject
{
	public static int classID = -1;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		objectID = classID;
	}
}
