using UnityEngine;

public class StingerBomb : FPBaseObject
{
	public static int classID = -1;
	public float explodeTimer = -1;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		objectID = classID;
	}
}
