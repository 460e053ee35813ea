/*
 * Plays the alert-text animation from its first frame when spawned, then counts stage time. From
 * 85 to 100 units it slides right 50 units per frame, and past 100 it is removed from the stage.
 */
using UnityEngine;

public class BossAlertText : FPBaseObject
{
	public static int classID;

	[HideInInspector]
	private float genericTimer;

	private Animator animator;

	// Start is called before the first frame update
	void Start()
    {
		animator = GetComponent<Animator>();

		genericTimer = 0f;

		base.Start();
		classID = FPStage.RegisterObjectType(base.gameObject, GetType().Name, 1);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		// Resetting here as well restarts the countdown whenever ObjectCreated runs.
		genericTimer = 0f;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("BossAlertText", -1, 0f);
	}

	// Update is called once per frame
	void Update()
    {
        genericTimer += FPStage.deltaTime;
		if (genericTimer > 100f)
		{
			FPStage.DestroyStageObject(this);
		}
		else if (genericTimer > 85f)
		{
			position.x += 50f;
		}
	}
}
