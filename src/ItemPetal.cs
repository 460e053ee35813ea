using UnityEngine;

/// <summary>
/// Collectible petal. State_Released throws it out with the velocity its spawner gives and lets it fall
/// until it lands.
/// </summary>
public class ItemPetal : FPBaseObject
{
	public static int classID = -1;
	public FPObjectState state;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 64);
		objectID = classID;
	}

	public override void ObjectCreated()
	{
		// Callers overwrite the state right after creation, so a new petal starts at rest.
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
}
