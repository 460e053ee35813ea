/*
 * Start turns range, a half-size, into fixed world edges once, so moving the zone afterwards
 * leaves the trigger where it began. Each LateUpdate tests the camera's target player against
 * those edges with strict comparisons. On the first frame inside, the alert bar, text and sound
 * appear if displayWarning is set, and the music fades if fadeMusic is set. playerInRange is never
 * cleared, so this happens only once per zone.
 */
using UnityEngine;

//A 2D rectangle that shows a boss warning and fades the music when the player enters it.

public class FPBossAlertZone : MonoBehaviour {
	[Header("Hotspot Settings")]
	public Vector2		range;
	public bool			displayWarning = false;
	public AudioClip	sfxBossAlert;
	public bool			fadeMusic = false;
	[HideInInspector]
	public float		edgeLeft;
	[HideInInspector]
	public float		edgeRight;
	[HideInInspector]
	public float		edgeTop;
	[HideInInspector]
	public float		edgeBottom;
	private bool		playerInRange = false;
	private bool		enforceBoundaryL = false;
	private bool		enforceBoundaryR = false;
	private bool		enforceBoundaryT = false;
	private bool		enforceBoundaryB = false;

	//Used by the editor.
	void OnDrawGizmos () {
		Gizmos.color = new Color(0.00f, 0.00f, 0.00f, 0.50f);
		// The dark square marks the zone's centre; the amber box shows its full trigger area.
		Gizmos.DrawCube(transform.position, new Vector3(48.0f, 48.0f, 1.00f));
		Gizmos.color = new Color(1.00f, 0.80f, 0.00f, 0.50f);
		Gizmos.DrawWireCube(transform.position, new Vector3(range.x * 2.0f, range.y *2.0f, 1.00f));
	}

	//Start is called before the first frame update
	void Start () {
		edgeLeft = this.transform.position.x - range.x;
		edgeRight = this.transform.position.x + range.x;
		edgeBottom = this.transform.position.y - range.y;
		edgeTop = this.transform.position.y + range.y;
	}
	
	//Update is called once per frame
	void LateUpdate () {
		if ((FPCamera.stageCamera.targetPlayer != null) &&
		(FPCamera.stageCamera.targetPlayer.position.x > edgeLeft) &&
		(FPCamera.stageCamera.targetPlayer.position.x < edgeRight) &&
		(FPCamera.stageCamera.targetPlayer.position.y > edgeBottom) &&
		(FPCamera.stageCamera.targetPlayer.position.y < edgeTop) &&
		(playerInRange == false)) {
			playerInRange = true;
			if (displayWarning == true) {
				FPStage.CreateStageObject(BossAlertBar.classID, 0, -64);
				FPStage.CreateStageObject(BossAlertText.classID, 320, -64);
				FPAudio.PlaySfx(sfxBossAlert);
			}
			if (fadeMusic == true) FPAudio.FadeMusic();
		}
	}
}
