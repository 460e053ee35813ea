using UnityEngine;

public class ItemPetal : FPBaseObject
{
	public static int classID = -1;
	public FPObjectState state;

	public void State_Released()
	{
	}

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}
}
