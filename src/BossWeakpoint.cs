using UnityEngine;

/// <summary>
/// A hit zone of a boss (an eye, a cannon base) that passes the damage it takes on to its boss.
/// It is a child of the boss's GameObject and follows it. It counts its own invincibility (the boss
/// sets it on a flinch, which makes the zone ignore attacks meanwhile); a health of 0, which the boss
/// sets when it dies, switches it off.
/// </summary>
public class BossWeakpoint : FPBaseEnemy
{
	FPBase360Enemy boss;

	void Start()
	{
		base.Start();
		boss = transform.parent.GetComponentInParent<FPBase360Enemy>();
	}

	void Update()
	{
		// The zone keeps its offset from the boss's transform (mirrored and turned with it) and stands
		// where the boss now is; LateUpdate writes it back after the boss's transform has moved there too.
		position = boss.position + (Vector2)(transform.position - boss.transform.position);

		if (invincibility > 0)
			invincibility -= FPStage.deltaTime;

		if (health > 0)
		{
			// The zone's own health only marks it alive: whatever an attack takes off goes to the boss.
			float previousHealth = health;
			DamageCheck();
			boss.health -= previousHealth - health;
			health = previousHealth;
		}
	}
}
