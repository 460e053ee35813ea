using UnityEngine;

/// <summary>
/// Cutting line placed in a stage; a PlantBlock whose weakpoint meets its hbAttack breaks.
/// </summary>
public class LineCutter : FPBaseObject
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
