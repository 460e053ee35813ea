using UnityEngine;

/// <summary>
/// A twinkle that plays once where it was spawned; spawners may switch it to another clip, such as
/// SparkleSmall. It is gone when the clip has played.
/// </summary>
public class Sparkle : FPBaseObject
{
	public static int classID = -1;

	[HideInInspector]
	public Animator animator;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	void Start()
	{
		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("Sparkle", -1, 0);
	}

	void Update()
	{
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
