using UnityEngine;

/// <summary>
/// A puff of smoke that plays once where it was spawned, then is gone.
/// </summary>
public class SmokeBlast : FPBaseObject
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
		animator.Play("SmokeBlast", -1, 0);
	}

	void Update()
	{
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
