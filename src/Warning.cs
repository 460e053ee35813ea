using UnityEngine;

/// <summary>
/// Incoming-danger indicator. It is shown for duration frames, then removes itself; with snapToParent it
/// follows its parent at parentOffset. left, right, top and bottom name the edges the threat comes from.
/// </summary>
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

	public override void ObjectCreated()
	{
		// Callers set the parent, box, edges and duration right after creation.
		parentObject = null;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}

	void Update()
	{
		if (snapToParent && parentObject != null)
		{
			position.x = parentObject.position.x + parentOffset.x;
			position.y = parentObject.position.y + parentOffset.y;
		}

		duration -= FPStage.deltaTime;
		if (duration <= 0)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
