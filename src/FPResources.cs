using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads shared assets once into static arrays indexed by the constants below.
/// </summary>
public class FPResources : MonoBehaviour
{
	public const int MATERIAL_DEFAULT = 0;
	public const int MATERIAL_FLASH = 1;
	public const int MATERIAL_PLAYERHIT = 2;
	public const int MATERIAL_PLAYERHIT2 = 3;

	/// <summary>
	/// Array sizes must match the constants; adding an index means growing the array and loading it
	/// in Awake.
	/// </summary>
	public static Material[] material = new Material[4];

	public const int ANIMATOR_CAROL = 0;
	public const int ANIMATOR_BIKECAROL = 1;
	public const int ANIMATOR_BIGWAVE = 2;

	public static RuntimeAnimatorController[] animator = new RuntimeAnimatorController[3];

	public const int CHILDSPRITE_ICEBLOCK = 0;
	public const int CHILDSPRITE_ICEBLOCKBACK = 1;

	public static FPChildSprite[] childSprite = new FPChildSprite[2];

	void Awake()
	{
		material[0] = Resources.Load<Material>("MatDefault");
		material[1] = Resources.Load<Material>("MatFlash");
		material[2] = Resources.Load<Material>("MatPlayerHit");
		material[3] = Resources.Load<Material>("MatPlayerHit2");

		// An asset that is missing or of another type leaves its slot null instead of throwing.
		animator[0] = Resources.Load("Carol Animator") as RuntimeAnimatorController;
		animator[1] = Resources.Load("Carol Bike Animator") as RuntimeAnimatorController;
		animator[2] = Resources.Load("BigWave") as RuntimeAnimatorController;

		// Ice block sprites are indexed by the CHILDSPRITE constants.
		childSprite[0] = Resources.Load<FPChildSprite>("IceBlock");
		childSprite[1] = Resources.Load<FPChildSprite>("IceBlockBack");
	}
}
