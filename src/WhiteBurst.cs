using UnityEngine;

/// <summary>
/// A white flash that plays once where it was spawned, at the scale its spawner gives, then is gone.
/// </summary>
public class WhiteBurst : FPBaseObject
{
	public static int classID = -1;

	[HideInInspector]
	public Animator animator;

	void Start()
	{
		animator = GetComponent<Animator>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		scale = new Vector3(1, 1, 1);
		animator.Play("WhiteBurst", -1, 0);
	}

	void Update()
	{
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{
			FPStage.DestroyStageObject(this);
		}
	}
}
