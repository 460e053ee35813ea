/*
 * Spins at a speed that eases toward a randomly chosen resting speed, and jumps up when a fast
 * player brushes it. Whenever speedChangeTimer passes 90, it restarts at a random 0–30 and a new
 * resting speed in 1–3 is drawn. On contact, if the player's summed absolute velocity beats the
 * spin, the spin gains 1 plus half that sum, capped at 15. For example, spin 2 and player velocity
 * (8, 2) give min(2 + 1 + 5, 15) = 8. The transform is rotated only when useRotation is set.
 */
using UnityEngine;

///---------------
///GENERIC OBJECTS
///---------------
public class SpinningFlower : FPBaseObject
{
	public static int classID = -1;

	//inspector variables
	public FPHitBox hbTouch;

	//values
	private float spinSpeed;
	private float minSpeed;

	//Speed change timer
	private float speedChangeTimer = 0;

	// Use this for initialization
	void Start()
	{
		minSpeed = UnityEngine.Random.Range(1.0f, 3.0f);
		speedChangeTimer = UnityEngine.Random.Range(0f, 30f);

		base.Start();
		//register class
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
		objectID = classID;
	}

	// Update is called once per frame
	void Update()
	{
		speedChangeTimer += FPStage.deltaTime;

		if (speedChangeTimer > 90f)
		{
			speedChangeTimer = UnityEngine.Random.Range(0f, 30f);

			minSpeed = UnityEngine.Random.Range(1.0f, 3.0f);
		}

		if (spinSpeed > minSpeed)
		{
			// Eases by 0.05 per deltaTime unit and clamps at minSpeed, so it settles on it instead
			// of oscillating.
			spinSpeed = Mathf.Max(spinSpeed - 0.05f * FPStage.deltaTime, minSpeed);
		}
		else if (spinSpeed < minSpeed)
		{
			spinSpeed = Mathf.Min(spinSpeed + 0.05f * FPStage.deltaTime, minSpeed);
		}

		angle += spinSpeed * FPStage.deltaTime;

		FPBaseObject checkObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref checkObject))
		{
			FPPlayer player = (FPPlayer)checkObject;

			if (FPCollision.CheckOOBB(this, hbTouch, checkObject, player.hbTouch))
			{
				if (spinSpeed < (Mathf.Abs(player.velocity.x) + Mathf.Abs(player.velocity.y)))
				{
					spinSpeed = Mathf.Min(spinSpeed + 1.0f + ((Mathf.Abs(player.velocity.x) + Mathf.Abs(player.velocity.y)) * 0.5f), 15);
				}
			}
		}

		if (useRotation)
			transform.rotation = Quaternion.Euler(0, 0, angle);
	}
}
