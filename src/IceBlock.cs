/*
 * Scenery that, while within activationRange of the camera edges, spawns a Sparkle within 32 units
 * of itself each time its unpaused timer passes 15. It alternates between the default sparkle and
 * SparkleSmall.
 */
using UnityEngine;

public class IceBlock : MonoBehaviour {
	
	private float sparkleTimer;
	private bool smallSparkle;
	
	[Header("Object Activation Settings")]
	public Vector2 activationRange = new Vector2(160, 320);
	
	private void Start() {
		
	}
	
	private void Update() {
		float leftLimit = FPCamera.stageCamera.left;
		float rightLimit = FPCamera.stageCamera.right;
		float topLimit = FPCamera.stageCamera.top;
		float bottomLimit = FPCamera.stageCamera.bottom;
		
		// activationRange widens the camera rectangle on each side: x on the left and right, y on
		// the top and bottom.
		if(transform.position.x >= leftLimit - activationRange.x && transform.position.x <= rightLimit + activationRange.x && transform.position.y <= topLimit + activationRange.y && transform.position.y >= bottomLimit - activationRange.y) {
			// Object is in active range
			if(FPStage.state != FPStageState.STATE_PAUSED) {
				sparkleTimer += FPStage.deltaTime;
			}
			if(sparkleTimer > 15f) {
				sparkleTimer = 0f;
				Sparkle sparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, transform.position.x + Random.Range(-32f, 32f), transform.position.y + Random.Range(-32f, 32f));
				sparkle.spriteRenderer.sprite = null;
				// The flag flips on every spawn, so only every second sparkle plays SparkleSmall.
				if(smallSparkle) {
					sparkle.animator.Play("SparkleSmall");
					smallSparkle = false;
				}else{
					smallSparkle = true;
				}
			}
		}
	}
}
