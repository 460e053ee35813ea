/*
 * Plays the alert-bar animation from its first frame when spawned, then counts stage time. From
 * 100 to 113 units it slides right 50 units per frame, and past 113 it is removed from the stage.
 */
using UnityEngine;

public class BossAlertBar : FPBaseObject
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
		animator.Play("BossAlertBar", -1, 0f);
	}

	// Update is called once per frame
	void Update()
    {
        genericTimer += FPStage.deltaTime;
		// Removal is checked before the slide, so it wins once both limits are passed.
		if (genericTimer > 113f)
		{
			FPStage.DestroyStageObject(this);
		}
		else if (genericTimer > 100f)
		{
			position.x += 50f;
		}
	}
}
