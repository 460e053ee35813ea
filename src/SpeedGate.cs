/*
 * Drives a gate made of separately instanced orbs that circle an ellipse of gateWidth by
 * gateHeight. Each orb's scale and sorting order follow its cosine to fake depth. The gate stays
 * idle until a player touches hbTouch. Then it flashes the orbs, plays its sound and jingle, and
 * sets the player's bonusBarTimer. In State_Collected the ellipse shrinks, and after 40 units the
 * orbs and the gate are destroyed. OnDrawGizmosSelected outlines hbTouch in the editor.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class SpeedGate : FPBaseObject
{
	public static int classID;

	public FPObjectState state;

	public float gateWidth;

	public float gateHeight;

	public FPChildSprite[] childOrbs;

	public Sprite[] orbSprites;

	public Sprite flashSprite;

	private bool createObjects;

	private float spinTimer;

	private float genericTimer;

	public FPHitBox hbTouch;

	[Header("Sfx Settings")]
	public AudioClip sfxGate;

	public AudioClip bgmSpeedGate;

	private void OnDrawGizmosSelected()
	{
		Vector3 a = default(Vector3);
		Vector3 b = default(Vector3);
		if (!hbTouch.visible)
		{
			return;
		}
		Gizmos.color = new Color(0.75f, 0f, 0f, 1f);
		a.x = base.transform.position.x + hbTouch.left;
		b.x = base.transform.position.x + hbTouch.right;
		a.y = base.transform.position.y + hbTouch.top;
		b.y = base.transform.position.y + hbTouch.top;
		Gizmos.DrawLine(a, b);
		a.x = base.transform.position.x + hbTouch.left;
		b.x = base.transform.position.x + hbTouch.right;
		a.y = base.transform.position.y + hbTouch.bottom;
		b.y = base.transform.position.y + hbTouch.bottom;
		Gizmos.DrawLine(a, b);
		a.x = base.transform.position.x + hbTouch.left;
		b.x = base.transform.position.x + hbTouch.left;
		a.y = base.transform.position.y + hbTouch.top;
		b.y = base.transform.position.y + hbTouch.bottom;
		Gizmos.DrawLine(a, b);
		a.x = base.transform.position.x + hbTouch.right;
		b.x = base.transform.position.x + hbTouch.right;
		a.y = base.transform.position.y + hbTouch.top;
		b.y = base.transform.position.y + hbTouch.bottom;
		Gizmos.DrawLine(a, b);
	}

	private void Start()
	{
		// The gate's own transform is zeroed so only the orbs are seen.
		base.transform.localScale = new Vector3(0f, 0f, 1f);
		state = State_Idle;
		base.Start();
		classID = FPStage.RegisterObjectType(base.gameObject, GetType().Name, 0);
		objectID = classID;
	}

	private void Update()
	{
		if (state != null)
		{
			state();
		}
		for (int i = 0; i < childOrbs.Length; i++)
		{
			// Orbs are spaced 360/n degrees apart. With 4 orbs at spinTimer 0 they sit at 0, 90,
			// 180 and 270, and orb 0 is at (gateWidth, 0).
			childOrbs[i].xOffset = Mathf.Cos(Mathf.Deg2Rad * (spinTimer + 360f / childOrbs.Length * i)) * gateWidth;
			childOrbs[i].yOffset = Mathf.Sin(Mathf.Deg2Rad * (spinTimer + 360f / childOrbs.Length * i)) * gateHeight;
			// The cosine gives a scale from 0.5 to 1.0 and a sorting order from 0 to 4, so the orb
			// at cosine 1 is largest and sorted highest.
			childOrbs[i].transform.localScale = new Vector3(Mathf.Cos(Mathf.Deg2Rad * (spinTimer + 360f / childOrbs.Length * i)) * 0.25f + 0.75f, Mathf.Cos(Mathf.Deg2Rad * (spinTimer + 360f / childOrbs.Length * i)) * 0.25f + 0.75f, 1f);
			SpriteRenderer orbRenderer = childOrbs[i].GetComponent<SpriteRenderer>();
			orbRenderer.sortingOrder = (int)(Mathf.Cos(Mathf.Deg2Rad * (spinTimer + 360f / childOrbs.Length * i)) * 2f + 2f);
			// The flash sprite set on collection stays; orbSprites must be at least as long as
			// childOrbs.
			if (state != State_Collected)
				orbRenderer.sprite = orbSprites[i];
		}
		// At 2 degrees per unit, one revolution takes 180 units.
		spinTimer += FPStage.deltaTime * 2f;
		if (spinTimer >= 360f)
		{
			spinTimer -= 360f;
		}
	}

	private void State_Idle()
	{
		if (!createObjects)
		{
			for (int i = 0; i < childOrbs.Length; i++)
			{
				// On the first idle frame the prefab entries are replaced by live instances;
				// createObjects makes this happen once.
				childOrbs[i] = Object.Instantiate(childOrbs[i]);
				childOrbs[i].parentObject = this;
			}
			createObjects = true;
		}
		FPBaseObject currentObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
		{
			FPPlayer player = (FPPlayer)currentObject;
			if (state == State_Idle && FPCollision.CheckOOBB(this, hbTouch, currentObject, player.hbTouch))
			{
				for (int i = 0; i < childOrbs.Length; i++)
				{
					SpriteRenderer orbRenderer = childOrbs[i].GetComponent<SpriteRenderer>();
					orbRenderer.sprite = flashSprite;
				}
				FPAudio.PlaySfx(sfxGate);
				FPAudio.PlayJingle(bgmSpeedGate);
				FPAudio.currentJingle = 9;
				state = State_Collected;
				player.bonusBarTimer = 100f;
			}
		}
	}

	private void State_Collected()
	{
		// The height shrinks twice as fast as the width, 12 against 6 per unit, over the 40 units
		// before removal.
		gateWidth -= 6f * FPStage.deltaTime;
		gateHeight -= 12f * FPStage.deltaTime;
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 40f)
		{
			for (int i = 0; i < childOrbs.Length; i++)
			{
				// The orbs are plain instances, so they are destroyed directly before the gate
				// removes itself.
				Object.Destroy(childOrbs[i].gameObject);
			}
			FPStage.DestroyStageObject(this);
		}
	}
}
