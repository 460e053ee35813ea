using UnityEngine;

/// <summary>
/// The surface of a body of water; objects crossing it make splashes. Players crossing it downward enter
/// the water and upward leave it.
/// </summary>
public class FPWaterSurface : MonoBehaviour
{
	public AudioClip sfxSplash;

	void Update()
	{
		FPBaseObject currentObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
		{
			FPPlayer player = (FPPlayer)currentObject;
			bool below = player.position.y < transform.position.y;
			if (below != player.inWater)
			{
				player.Action_SetWaterFlag(below);
				CreateSplash(player.position.x, below ? 24 : -24);
				FPAudio.PlaySfx(sfxSplash);
			}
		}
	}

	// Spawns a splash of droplets at x on the surface line. Callers pass +24 or -24: the size sets how many
	// droplets there are and how high they are thrown.
	public void CreateSplash(float x, float strength)
	{
		float size = Mathf.Abs(strength);
		int i = 0;
		while (i < size / 4)
		{
			float xSpawn = UnityEngine.Random.Range(-15f, 15f);
			TinySplash splash = (TinySplash)FPStage.CreateStageObject(TinySplash.classID, x + xSpawn, transform.position.y);
			splash.parentObject = null;
			splash.velocity.x = xSpawn * 0.2f;
			splash.velocity.y = UnityEngine.Random.Range(0.5f, 1f) * size * 0.25f;
			i++;
		}
	}
}
