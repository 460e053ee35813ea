using UnityEngine;

/// <summary>
/// The boss health display, on the boss's GameObject.
/// </summary>
public class FPBossHud : MonoBehaviour
{
	public void MoveIn()
	{
	}
}
