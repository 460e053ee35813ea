using UnityEngine;

public class Warning : FPBaseObject
{
	public static int classID = -1;
	[HideInInspector]
	public FPBaseObject parentObject;
	public Vector2 parentOffset;
	public bool snapToParent;
	public Vector2 warningBoxSize;
	public bool left;
	public bool right;
	public bool top;
	public bool bottom;
	public float duration;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 16);
		objectID = classID;
	}
}
