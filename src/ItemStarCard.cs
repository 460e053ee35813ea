/*
 * Drives the stage-ending item. It sparkles while idle until a player not in State_KO touches its
 * hitbox. That touch stops stage time, sets the HUD state, spawns the results menu, puts the
 * player into State_Victory, starts the results music and jingle, and switches to State_Collected.
 * There it spins at triple speed, slows back to 1, and eases toward a point above the player.
 * State_Released falls until it hits terrain and then returns to idle; no code in this file
 * switches to it.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class ItemStarCard : FPBaseObject
{
	public static int classID;

	public FPObjectState state;

	private float genericTimer;

	private float sparkleTimer;

	private Animator animator;

	private FPBaseObject parentObject;

	private FPHitBox hbItem;

	[Header("Stage Completion")]
	public FPHudMaster stageHud;

	public FPResultsMenu resultsMenu;

	[Header("Sfx Settings")]
	public AudioClip sfxCardGet;

	private float spinSpeed = 1f;

	private void Start()
	{
		state = State_Idle;
		// The hitbox is 32 wide and 48 tall, centred on the card.
		hbItem.left = -16f;
		hbItem.top = 24f;
		hbItem.right = 16f;
		hbItem.bottom = -24f;
		hbItem.enabled = true;
		animator = GetComponent<Animator>();
		base.Start();
		classID = FPStage.RegisterObjectType(base.gameObject, GetType().Name, 256);
		objectID = classID;
	}

	private void Update()
	{
		if (state != null)
		{
			state();
		}
		animator.speed = spinSpeed;
	}

	private void State_Idle()
	{
		sparkleTimer += FPStage.deltaTime;
		// A small sparkle appears every 12 units, offset randomly by up to 12 horizontally and 16
		// vertically.
		if (sparkleTimer > 12f)
		{
			sparkleTimer = 0f;
			Sparkle sparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + Random.Range(-12f, 12f), position.y + Random.Range(-16f, 16f));
			sparkle.spriteRenderer.sprite = null;
			sparkle.animator.Play("SparkleSmall");
		}
		FPBaseObject currentObject = null;
		while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
		{
			FPPlayer player = (FPPlayer)currentObject;
			// Rechecking State_Idle stops a second player in the same loop from collecting the
			// card again.
			if (state == State_Idle && FPCollision.CheckOOBB(this, hbItem, currentObject, player.hbTouch) && player.state != player.State_KO)
			{
				FPStage.timeEnabled = false;
				stageHud.state = 2;
				// The prefab reference is replaced by the spawned menu instance.
				resultsMenu = Object.Instantiate(resultsMenu);
				resultsMenu.stageHud = stageHud;
				// Any upward speed is clamped to 0 as the player enters victory.
				player.velocity.y = Mathf.Min(player.velocity.y, 0f);
				player.state = player.State_Victory;
				parentObject = player;
				// The card stays always active so it keeps following the player.
				activationMode = FPActivationMode.ALWAYS_ACTIVE;
				FPStage.CreateStageObject(Sparkle.classID, position.x, position.y);
				spinSpeed = 3f;
				FPAudio.PlaySfx(sfxCardGet);
				FPAudio.PlayMusic(player.bgmResults);
				FPAudio.PlayJingle(1);
				FPAudio.currentJingle = 1;
				state = State_Collected;
			}
		}
	}

	public void State_Released()
	{
		velocity.y -= 0.5f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		if (FPCollision.CheckTerrainCircle(this, 12f))
		{
			state = State_Idle;
		}
	}

	private void State_Collected()
	{
		sparkleTimer += FPStage.deltaTime;
		if (sparkleTimer > 12f)
		{
			sparkleTimer = 0f;
			Sparkle sparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, position.x + Random.Range(-12f, 12f), position.y + Random.Range(-16f, 16f));
			sparkle.spriteRenderer.sprite = null;
			sparkle.animator.Play("SparkleSmall");
		}
		if (genericTimer < 50f)
		{
			genericTimer += FPStage.deltaTime;
		}
		else if (spinSpeed > 1f)
		{
			// After 50 units the spin slows by 0.025 per frame, taking 80 frames to fall from 3 to
			// 1.
			spinSpeed = Mathf.Max(spinSpeed - 0.025f, 1f);
		}
		if (parentObject != null)
		{
			// The card moves a tenth of the way per frame toward the player offset by 60 +
			// genericTimer×0.5 in y, which reaches 85 at timer 50.
			position.x = (position.x * 9f + parentObject.position.x) * 0.1f;
			position.y = (position.y * 9f + parentObject.position.y + 60f + genericTimer * 0.5f) * 0.1f;
		}
	}
}
