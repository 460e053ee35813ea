/*
 * Beam-like effect that stays horizontally centred on the stage camera. It grows its vertical
 * scale until duration, then fades and destroys its own GameObject 50 time units later.
 */
using UnityEngine;

public class BossExplosion : MonoBehaviour {

	[Header ("Explosion Settings")]
	public float transparency;
	public float duration;

	float scale = 0;
	float genericTimer;
	SpriteRenderer spriteRenderer;

	// Use this for initialization
	void Start () {
		spriteRenderer = GetComponent<SpriteRenderer> ();
	}
	
	// Update is called once per frame
	void Update () {

		this.transform.position = new Vector3 ((int)((FPCamera.stageCamera.left + FPCamera.stageCamera.right) * 0.5f), this.transform.position.y, this.transform.position.z);
		this.transform.localScale = new Vector3 (this.transform.localScale.x, scale, this.transform.localScale.z);
		spriteRenderer.color = new Color (1, 1, 1, transparency);

		genericTimer += FPStage.deltaTime;

		if (genericTimer > duration) {
			transparency = Mathf.Max (transparency - 0.02f, 0);
			if (genericTimer > duration + 50) {
				Destroy (this.gameObject);
			}
		} else {
			// The growth rate rises from 0.1 to a cap of 0.5 per time unit, reached when
			// genericTimer hits 10.
			scale += (0.1f + Mathf.Min (genericTimer * 0.04f, 0.4f)) * FPStage.deltaTime;
		}


	}
}
