using UnityEngine;

/// <summary>
/// A hit zone of a boss (an eye, a cannon base) that passes the damage it takes on to its boss.
/// </summary>
public class BossWeakpoint : FPBaseEnemy
{
}
