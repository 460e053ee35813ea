using UnityEngine;

/// <summary>
/// Base class of the enemies that do not use 360-degree terrain movement. It mirrors FPBase360Enemy.
/// </summary>
public class FPBaseEnemy : FPBaseObject
{
	public FPObjectState state;
	public string faction;

	[Header("Enemy Settings")]
	public float health = 5;
	public bool cannotBeFrozen = false;

	public FPHitBox hbWeakpoint;
	public FPHitBox hbBlock;

	[HideInInspector]
	public float invincibility = 0;
	[HideInInspector]
	public bool frozen = false;
	[HideInInspector]
	public float freezeTimer = 0;
	[HideInInspector]
	public FPChildSprite iceBlock;
	[HideInInspector]
	public FPChildSprite iceBlockBack;

	protected float deathSpinSpeed = 0;

	// The results of DamageCheck: 0 no damage, 1 damaged, 2 killed, 3 blocked, 4 frozen.
	public int DamageCheck()
	{
		return 0;
	}
}
