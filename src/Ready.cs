/*
 * Shows the Ready sprite until Go swaps in the Go sprite and starts the timer. From 30 units it
 * slides right 24 per unpaused frame, and past 50 it is destroyed.
 */
using UnityEngine;

public class Ready : MonoBehaviour
{
	public Sprite spriteReady;
	public Sprite spriteGo;

	SpriteRenderer spriteRenderer;
	float timer;

	// Use this for initialization
	void Start ()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = spriteReady;
		timer = 0f;
	}
	
	public void Go()
	{
		spriteRenderer.sprite = spriteGo;
		// A nonzero timer is what makes Update keep counting.
		timer += FPStage.deltaTime;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (timer > 0f)
			timer += FPStage.deltaTime;

		if (timer > 30f && FPStage.state != FPStageState.STATE_PAUSED)
			transform.position = new Vector3(transform.position.x + 24f, transform.position.y, transform.position.z);

		if (timer > 50f)
			Destroy(gameObject);
	}
}
