using UnityEngine;

/// <summary>
/// A spark flying off at the velocity its spawner gives; it is gone when its animation has played once.
/// </summary>
public class Spark : FPBaseObject
{
	public static int classID = -1;

	[HideInInspector]
	public Animator animator;

	void Start()
	{
		animator = GetComponent<Animator>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// Spawners set the velocity and scale after creation; a reused spark starts still and full size.
		velocity = new Vector2(0, 0);
		scale = new Vector3(1, 1, 1);
		animator.Play("Spark", -1, 0);
	}

	void Update()
	{
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
