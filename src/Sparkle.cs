using UnityEngine;

public class Sparkle : FPBaseObject
{
	public static int classID = -1;
	[HideInInspector]
	public Animator animator;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}
}
