using UnityEngine;

/// <summary>
/// The surface of a body of water; objects crossing it make splashes.
/// </summary>
public class FPWaterSurface : MonoBehaviour
{
	public AudioClip sfxSplash;

	public void CreateSplash(float x, float strength)
	{
	}
}
