using UnityEngine;

public class FPBreakable : FPBaseObject
{
	public static int classID = -1;
	public FPHitBox hbSolid;
	public bool scriptedBreakOnly;

	public void Hit()
	{
	}

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
	}
}
