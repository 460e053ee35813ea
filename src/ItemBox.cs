using UnityEngine;

/// <summary>
/// Thrown item box. It flies by its velocity; enemies take damage where their weakpoint meets its hbAttack
/// (FPBase360Enemy.DamageCheck and FPBaseEnemy.DamageCheck).
/// </summary>
public class ItemBox : FPBaseObject
{
	public static int classID = -1;
	public FPHitBox hbAttack;

	void Start()
	{
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
	}

	void Update()
	{
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
	}
}
