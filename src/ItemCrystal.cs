using UnityEngine;

/// <summary>
/// Collectible crystal. Spawners set one of its released states right after creating it: State_Released
/// throws it out with the velocity they give and lets it fall until it lands; State_ReleasedInAir leaves it
/// hovering where it was placed. A player touching its hbTouch collects it.
/// </summary>
public class ItemCrystal : FPBaseObject
{
	public static int classID = -1;
	public FPObjectState state;
	public FPHitBox hbTouch;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		// Callers overwrite the state right after creation, so a new crystal starts at rest.
		state = null;
		velocity = new Vector2(0, 0);
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}

	void Update()
	{
		if (state != null)
		{
			state();
		}

		FPBaseObject currentObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
		{
			FPPlayer player = (FPPlayer)currentObject;
			if (FPCollision.CheckOOBB(this, hbTouch, currentObject, player.hbTouch))
			{
				player.crystals++;
				player.totalCrystals++;
				FPStage.DestroyStageObject(this);
				return;
			}
		}
	}

	public void State_Released()
	{
		velocity.y -= 0.5f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		if (FPCollision.CheckTerrainCircle(this, 12f))
		{
			// Landed: it rests where it is.
			state = null;
		}
	}

	public void State_ReleasedInAir()
	{
		// No gravity: the crystal stays on the point it was placed on.
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
	}
}
