using UnityEngine;

public class DCWeakPoint : FPBaseObject
{
	public static int classID = -1;
	public DrakeCoccoon parentObject;

	public void Action_Fall()
	{
	}

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
	}
}
