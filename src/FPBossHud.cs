using UnityEngine;

/// <summary>
/// The boss health display, on the boss's GameObject. It stays out of view until the boss calls MoveIn
/// when the fight starts.
/// </summary>
public class FPBossHud : MonoBehaviour
{
	[HideInInspector]
	public bool movedIn;

	public void MoveIn()
	{
		movedIn = true;
	}
}
