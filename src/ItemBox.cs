using UnityEngine;

public class ItemBox : FPBaseObject
{
	public static int classID = -1;
	public FPHitBox hbAttack;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
	}
}
