using UnityEngine;

/// <summary>
/// Breakable terrain block (its collider is the terrain). Hit() breaks it into debris and takes it off
/// the stage. A player's attack breaks it too, unless it is scriptedBreakOnly: those only break when a
/// scripted event (a rolling ball, a falling boss) calls Hit().
/// </summary>
public class FPBreakable : FPBaseObject
{
	public static int classID = -1;
	public FPHitBox hbSolid;
	public bool scriptedBreakOnly;
	[Header("Debris Sprites")]
	public Sprite[] debrisSprites = new Sprite[4];

	public void Hit()
	{
		for (int i = 0; i < debrisSprites.Length; i++)
		{
			Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
			debris.velocity.x = Random.Range(-8.0f, 8.0f) - 8.0f + (i + 0.5f) * (16.0f / debrisSprites.Length);
			debris.velocity.y = Random.Range(8.0f, 20.0f) - Mathf.Abs(debris.velocity.x) * 0.75f;
			debris.gravityStrength = -0.7f;
			debris.debrisSprite = debrisSprites[i];
		}
		FPStage.DestroyStageObject(this);
	}

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
	}

	void Update()
	{
		if (scriptedBreakOnly)
			return;

		FPBaseObject currentObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
		{
			FPPlayer player = (FPPlayer)currentObject;
			if (FPCollision.CheckOOBB(currentObject, player.hbAttack, this, hbSolid))
			{
				Hit();
				return;
			}
		}
	}
}
