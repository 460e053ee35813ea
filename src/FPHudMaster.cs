using UnityEngine;

/// <summary>
/// The stage HUD.
/// </summary>
public class FPHudMaster : MonoBehaviour
{
	public int state;
}
