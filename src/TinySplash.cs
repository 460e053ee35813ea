using UnityEngine;

/// <summary>
/// Water splash droplet. Like Dust, it drifts by its velocity; with a parent it moves its offset instead,
/// so it keeps following the parent.
/// </summary>
public class TinySplash : FPBaseObject
{
	public static int classID = -1;
	[HideInInspector]
	public FPBaseObject parentObject;
	public float xOffset;
	public float yOffset;

	[HideInInspector]
	public bool animationFinished;
	[HideInInspector]
	public Animator animator;

	void Start()
	{
		animator = GetComponent<Animator>();
		animationFinished = false;

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("TinySplash", -1, 0);
	}

	void Update()
	{
		if (parentObject != null) {
			xOffset += velocity.x * FPStage.deltaTime;
			yOffset += velocity.y * FPStage.deltaTime;
			position.x = parentObject.position.x + xOffset;
			position.y = parentObject.position.y + yOffset;
		} else {
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
		}

		if (animationFinished) {
			FPStage.DestroyStageObject(this);
		}
	}
}
