using UnityEngine;

/// <summary>
/// The stage results menu.
/// </summary>
public class FPResultsMenu : MonoBehaviour
{
	[HideInInspector]
	public FPHudMaster stageHud;
}
