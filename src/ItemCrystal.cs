using UnityEngine;

public class ItemCrystal : FPBaseObject
{
	public static int classID = -1;
	public FPObjectState state;

	public void State_Released()
	{
	}

	public void State_ReleasedInAir()
	{
	}

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}
}
