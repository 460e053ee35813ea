/*
 * Loads shared materials, animator controllers and child sprites from the Resources folder into
 * static arrays when the object wakes. The constants are the index of each asset in its array.
 * Other code reads the arrays through those indices, so they hold nothing until Awake has run. If
 * an asset is missing or has the wrong type, its slot is left null.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPResources : MonoBehaviour
{
	public const int MATERIAL_DEFAULT = 0;
	public const int MATERIAL_FLASH = 1;
	public const int MATERIAL_PLAYERHIT = 2;
	public const int MATERIAL_PLAYERHIT2 = 3;

	/// <summary>
	/// The array sizes must match the count of index constants for each kind: 4 materials, 3
	/// animators and 2 child sprites.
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
		material[MATERIAL_DEFAULT] = Resources.Load<Material>("MatDefault");
		material[MATERIAL_FLASH] = Resources.Load<Material>("MatFlash");
		material[MATERIAL_PLAYERHIT] = Resources.Load<Material>("MatPlayerHit");
		material[MATERIAL_PLAYERHIT2] = Resources.Load<Material>("MatPlayerHit2");

		// The as cast gives null, not an exception, when the loaded asset is not an animator
		// controller.
		animator[ANIMATOR_CAROL] = Resources.Load("Carol Animator") as RuntimeAnimatorController;
		animator[ANIMATOR_BIKECAROL] = Resources.Load("Carol Bike Animator") as RuntimeAnimatorController;
		animator[ANIMATOR_BIGWAVE] = Resources.Load("BigWave") as RuntimeAnimatorController;

		childSprite[CHILDSPRITE_ICEBLOCK] = Resources.Load<FPChildSprite>("IceBlock");
		childSprite[CHILDSPRITE_ICEBLOCKBACK] = Resources.Load<FPChildSprite>("IceBlockBack");
	}
}
