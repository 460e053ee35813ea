/*
 * Runs FPPlayer's per-frame handlers and actions for guarding, taking damage, knockout and
 * revival, the victory and item pickup poses, and Lilac's move selection and hair-whip combo.
 * Control moves between handlers by assigning a new FPObjectState delegate to state. Each handler
 * applies ground or air forces for the frame, then switches state when an animation finishes
 * (normalizedTime reaches 1) or a timer passes a threshold. Several fields carry meaning from one
 * handler to the next: genericTimer is a frame counter each state reuses, nextAttack counts combo
 * steps or KO revival presses, and Action_Hurt consumes healthDamage and hurtKnockbackX/Y, which
 * must be set before it is called.
 */
using System;
using UnityEngine;

public partial class FPPlayer : FPBase360
{
	/// <summary>
	/// Per-frame guard state: the guard animation runs to its end, then the player returns to
	/// ground or air control, with a soft jump allowed from a grounded guard.
	/// </summary>
	public void State_Guard()
	{
		// Letting go of jump caps upward speed at jumpRelease, which gives a variable-height jump.
		// Clearing jumpReleaseFlag means the cap is applied only once.
		if (!this.input.jumpHold && this.jumpReleaseFlag)
		{
			this.jumpReleaseFlag = false;
			if (this.velocity.y > this.jumpRelease)
			{
				this.velocity.y = this.jumpRelease;
			}
		}
		// Flooring speed at 1 keeps any faster speed set by the move that started the guard, but
		// the guard never plays slower than normal, so normalizedTime reaches 1 in bounded time.
		this.animator.speed = Mathf.Max(1f, this.animator.speed);
		if (this.childAnimator != null)
		{
			this.childAnimator.speed = Mathf.Max(1f, this.childAnimator.speed);
		}
		// When the guard animation ends, Milla goes straight into Running_Loop if her ground speed
		// is at or above runThreshold, or into FightStance while idleTimer is negative. Other
		// characters just switch to State_Ground.
		if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			if (this.onGround)
			{
				this.state = new FPObjectState(this.State_Ground);
				if (this.characterID == FPCharacterID.MILLA && Mathf.Abs(this.groundVel) >= this.runThreshold)
				{
					SetPlayerAnimation("Running", 0f, 0f);
					this.animator.Play("Running_Loop");
				}
				else if (this.characterID == FPCharacterID.MILLA && this.idleTimer < 0f)
				{
					SetPlayerAnimation("FightStance", 0f, 0f);
				}
			}
			else
			{
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				this.state = new FPObjectState(this.State_InAir);
			}
		}
		if (this.onGround)
		{
			// A jump from a grounded guard switches to the air guard animation. The standing
			// "Guard" animation wipes left and right input so the player cannot walk out of it,
			// while other guard animations such as GuardRun keep the movement input.
			if (this.input.jumpPress)
			{
				this.Action_SoftJump();
				SetPlayerAnimation("GuardAir", 0.5f, 0.5f);
			}
			if (this.currentAnimation == "Guard")
			{
				this.input.left = false;
				this.input.right = false;
			}
			if (this.characterID == FPCharacterID.MILLA)
			{
				// Milla's energy is refilled to 100 on every grounded guard frame.
				this.energy = 100f;
			}
			this.ApplyGroundForces();
			this.angle = this.groundAngle;
			// The return keeps air and water forces from also running on a grounded frame.
			return;
		}
		this.ApplyAirForces();
		this.ApplyGravityForce();
		// Water adds a small upward push of 0.3 per deltaTime and clamps fall speed at -4.5, so a
		// guard in water sinks slowly.
		if (this.inWater)
		{
			this.ApplyWaterForces();
			this.velocity.y += 0.3f * FPStage.deltaTime;
			if (this.velocity.y < -4.5f)
			{
				this.velocity.y = -4.5f;
			}
		}
	}

	/// <summary>
	/// Absorbs a hit with the shield. Above 1, shieldHealth loses one point and the hit sound
	/// plays; at 1 or below it drops to 0 and the break sound plays, so 2 goes to 1, then 0.
	/// Knockback and pending damage are zeroed so the hit does no harm, at least 30 frames of
	/// invincibility are granted, and a ShieldHit effect is attached to the player.
	/// </summary>
	public void Action_ShieldHurt()
	{
		if (this.shieldHealth > 1)
		{
			this.Action_PlaySoundUninterruptable(this.sfxShieldHit);
			this.shieldHealth--;
		}
		else
		{
			this.Action_PlaySoundUninterruptable(this.sfxShieldBreak);
			this.shieldHealth = 0;
		}
		this.hurtKnockbackX = 0f;
		this.hurtKnockbackY = 0f;
		this.healthDamage = 0f;
		this.invincibilityTime = Mathf.Max(this.invincibilityTime, 30f);
		ShieldHit shieldHit = (ShieldHit)FPStage.CreateStageObject(ShieldHit.classID, this.position.x, this.position.y);
		shieldHit.parentObject = this;
	}

	/// <summary>
	/// Applies a pending hit in this order: ignore it during KO, discard it while invincible,
	/// convert it to a guard under EASY_GUARDING, and otherwise apply knockback, choose the KO or
	/// hurt outcome, then subtract healthDamage.
	/// </summary>
	public void Action_Hurt()
	{
		if (this.state == new FPObjectState(this.State_KO))
		{
			return;
		}
		// The pending damage is cleared here as well, so a hit taken while invincible cannot carry
		// over into a later call.
		if (this.invincibilityTime > 0f)
		{
			this.healthDamage = 0f;
			return;
		}
		// With EASY_GUARDING, off guard cooldown and in one of the listed movement or attack
		// states, the hit becomes a guard. A guard press is injected, damage is zeroed, and the
		// character's air or ground move routine runs this frame, where the guardPress branch can
		// start the guard.
		if (this.IsPowerupActive(FPPowerup.EASY_GUARDING) && this.guardTime <= 0f && (this.state == new FPObjectState(this.State_Ground) || this.state == new FPObjectState(this.State_InAir) || this.state == new FPObjectState(this.State_LookUp) || this.state == new FPObjectState(this.State_Crouching) || this.state == new FPObjectState(this.State_Swimming) || this.state == new FPObjectState(this.State_Lilac_Cyclone) || (this.state == new FPObjectState(this.State_Lilac_Uppercut) && !this.onGround) || this.state == new FPObjectState(this.State_Lilac_DivekickPt2) || (this.state == new FPObjectState(this.State_Carol_Roll) && this.onGround) || this.state == new FPObjectState(this.State_Milla_ShieldRelease) || this.state == new FPObjectState(this.State_Milla_Dig) || this.state == new FPObjectState(this.State_Milla_Float)))
		{
			this.input.guardPress = true;
			this.healthDamage = 0f;
			if (!this.onGround)
			{
				FPCharacterID character = this.characterID;
				if (character == FPCharacterID.LILAC)
				{
					this.Action_Lilac_AirMoves();
				}
				if (character == FPCharacterID.CAROL)
				{
					this.Action_Carol_AirMoves();
				}
				if (character == FPCharacterID.BIKECAROL)
				{
					this.Action_Carol_AirMoves();
				}
				if (character == FPCharacterID.MILLA)
				{
					this.Action_Milla_AirMoves();
				}
				if (character == FPCharacterID.NEERA)
				{
					this.Action_Neera_AirMoves();
				}
			}
			else
			{
				FPCharacterID character = this.characterID;
				if (character == FPCharacterID.LILAC)
				{
					this.Action_Lilac_GroundMoves();
				}
				if (character == FPCharacterID.CAROL)
				{
					this.Action_Carol_GroundMoves();
				}
				if (character == FPCharacterID.BIKECAROL)
				{
					this.Action_Carol_GroundMoves();
				}
				if (character == FPCharacterID.MILLA)
				{
					this.Action_Milla_GroundMoves();
				}
				if (character == FPCharacterID.NEERA)
				{
					this.Action_Neera_GroundMoves();
				}
			}
			return;
		}
		// Keeps 75% of the current velocity and adds the knockback, plus a fixed upward pop of 2.
		// For example, velocity (4, -1) with knockback (3, 2) gives x = 3 + 3 = 6 and y = -0.75 +
		// 2 + 2 = 3.25.
		this.velocity.x = this.velocity.x * 0.75f + this.hurtKnockbackX;
		this.velocity.y = this.velocity.y * 0.75f + 2f + this.hurtKnockbackY;
		if (!this.superArmor)
		{
			// Hit1 plays when the horizontal knockback has the same sign as the facing direction;
			// every other case, including zero knockback, plays Hit2. superArmor leaves the
			// current animation untouched.
			if ((this.direction == FPDirection.FACING_LEFT && this.hurtKnockbackX < 0f) || (this.direction == FPDirection.FACING_RIGHT && this.hurtKnockbackX > 0f))
			{
				SetPlayerAnimation("Hit1", 0f, 0f);
			}
			else
			{
				SetPlayerAnimation("Hit2", 0f, 0f);
			}
		}
		// Guarantees a horizontal speed of at least 2 in the knockback's direction. Zero knockback
		// counts as leftward, so velocity x 0.5 with knockback 0 becomes -2.
		if (this.velocity.x < 1f && this.velocity.x > -1f)
		{
			if (this.hurtKnockbackX > 0f)
			{
				this.velocity.x = 2f;
			}
			else
			{
				this.velocity.x = -2f;
			}
		}
		this.genericTimer = 0f;
		// The player is forced airborne with a level ground angle, so the hurt or KO state starts
		// in the air.
		this.onGround = false;
		this.groundAngle = 0f;
		// Health is tested before this hit's damage is subtracted at the end. With health 1 and
		// damage 1 the player is hurt and left at 0; the next hit at 0 triggers the KO.
		if (this.health <= 0f)
		{
			// KO setup: the horizontal speed is saved in hurtKnockbackX for State_KO's later
			// bounce, and nextAttack is reset because it becomes the revival press counter.
			// genericTimer at -20 drives State_KO's slow-motion phase, and the launch is 8 up with
			// double the horizontal speed.
			this.hurtKnockbackX = this.velocity.x;
			this.hurtKnockbackY = 0f;
			this.nextAttack = 0;
			this.genericTimer = -20f;
			this.invincibilityTime = 200f;
			this.state = new FPObjectState(this.State_KO);
			this.velocity.y = 8f;
			this.velocity.x = this.velocity.x * 2f;
			this.Action_PlaySoundUninterruptable(this.sfxKO);
			this.Action_PlayVoice(this.vaKO);
			// On the last life, and only when the camera follows this player, the music fades and
			// the stage timer stops.
			if (this.lives == 0 && FPCamera.stageCamera.targetPlayer == this)
			{
				FPAudio.FadeMusic();
				FPStage.timeEnabled = false;
			}
		}
		else
		{
			this.hurtKnockbackX = 0f;
			this.hurtKnockbackY = 0f;
			// Under superArmor the current state and sound continue, but the hurt sound,
			// invincibility and flash still apply.
			if (!this.superArmor)
			{
				this.state = new FPObjectState(this.State_Hurt);
				this.Action_StopSound();
			}
			this.Action_PlaySoundUninterruptable(this.sfxHurt);
			// The hit voice plays only when the player is not already flashing, so repeated hits
			// during the 60-frame flash set just below do not restart it.
			if (this.flashTime <= 0f)
			{
				this.Action_StopVoice();
				this.audioChannel[CHANNEL_VOICE].PlayOneShot(this.vaHit[UnityEngine.Random.Range(0, this.vaHit.Length)]);
			}
			this.invincibilityTime = Mathf.Max(this.invincibilityTime, 60f);
			this.flashTime = 60f;
		}
		// DOUBLE_DAMAGE subtracts the damage twice, so health 5 with damage 1 ends at 3.
		// healthDamage is then cleared so the hit cannot be applied again.
		this.health -= this.healthDamage;
		if (this.IsPowerupActive(FPPowerup.DOUBLE_DAMAGE))
		{
			this.health -= this.healthDamage;
		}
		this.healthDamage = 0f;
	}

	/// <summary>
	/// Blocks steering for 20 frames, counted by genericTimer, which Action_Hurt reset to 0. After
	/// that the player returns to ground control, or to the air state with the Jumping animation.
	/// </summary>
	public void State_Hurt()
	{
		this.input.left = false;
		this.input.right = false;
		if (this.onGround)
		{
			this.ApplyGroundForces();
		}
		else
		{
			this.ApplyAirForces();
			this.ApplyGravityForce();
		}
		this.genericTimer += FPStage.deltaTime;
		if (this.genericTimer >= 20f)
		{
			if (this.onGround)
			{
				this.state = new FPObjectState(this.State_Ground);
				return;
			}
			SetPlayerAnimation("Jumping", 1f, 0.5f);
			this.state = new FPObjectState(this.State_InAir);
		}
	}

	/// <summary>
	/// Holds the player in place as an attacking ball, topping invincibility up to at least 5 on
	/// each frame.
	/// </summary>
	public void State_Ball()
	{
		this.invincibilityTime = Mathf.Max(this.invincibilityTime, 5f);
		this.velocity.x = 0f;
		this.velocity.y = 0f;
		// Velocity is zeroed just above, so attackPower evaluates to 3 and knockback x to 4.5,
		// negated when facing left.
		this.attackPower = 3f + Mathf.Abs(this.velocity.x / 7.5f);
		this.attackEnemyInvTime = 5f;
		this.attackKnockback.x = Mathf.Max(Mathf.Abs(this.velocity.x * 1.5f), 4.5f);
		if (this.direction == FPDirection.FACING_LEFT)
		{
			this.attackKnockback.x = -this.attackKnockback.x;
		}
	}

	public void State_KO()
	{
		// Bike Carol sheds the bike: stats, sounds and the next swapCharacter are copied from
		// swapCharacter, the animator switches to Carol's controller, and the bike loops stop.
		// characterID changes here, so this block runs only on the first KO frame.
		if (this.characterID == FPCharacterID.BIKECAROL)
		{
			this.characterID = this.swapCharacter.characterID;
			this.topSpeed = this.swapCharacter.topSpeed;
			this.acceleration = this.swapCharacter.acceleration;
			this.deceleration = this.swapCharacter.deceleration;
			this.airAceleration = this.swapCharacter.airAceleration;
			this.skidDeceleration = this.swapCharacter.skidDeceleration;
			this.skidThreshold = this.swapCharacter.skidThreshold;
			this.gravityStrength = this.swapCharacter.gravityStrength;
			this.jumpStrength = this.swapCharacter.jumpStrength;
			this.jumpRelease = this.swapCharacter.jumpRelease;
			this.climbingSpeed = this.swapCharacter.climbingSpeed;
			this.sfxJump = this.swapCharacter.sfxJump;
			this.sfxSkid = this.swapCharacter.sfxSkid;
			this.sfxIdle = this.swapCharacter.sfxIdle;
			this.sfxMove = this.swapCharacter.sfxMove;
			this.swapCharacter = this.swapCharacter.swapCharacter;
			this.animator.runtimeAnimatorController = FPResources.animator[FPResources.ANIMATOR_CAROL];
			this.hasSpecialItem = false;
			this.hasSwitchedAnimators = true;
			if (this.childSprite != null)
			{
				this.childSprite.childSprite.enabled = true;
			}
			this.audioChannel[CHANNEL_BIKEIDLE].Stop();
			this.audioChannel[CHANNEL_BIKEMOVE].Stop();
			for (int i = 0; i < this.debrisSprites.Length; i++)
			{
				Debris debris = (Debris)FPStage.CreateStageObject(Debris.classID, this.position.x, this.position.y);
				// The base term (i + 0.5) * 16 / n - 8 spaces the n pieces evenly across -8 to 8,
				// plus a random offset of up to ±8. With 4 pieces the bases are -6, -2, 2 and 6.
				// Upward speed of 8 to 20 is reduced by 0.75 of the horizontal speed, so pieces
				// thrown wide fly lower.
				debris.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8f + (i + 0.5f) * (16f / this.debrisSprites.Length);
				debris.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
				debris.gravityStrength = -0.7f;
				debris.debrisSprite = this.debrisSprites[i];
				debris.playSound = true;
			}
			FPStage.CreateStageObject(Explosion.classID, this.position.x, this.position.y);
		}
		this.input.left = false;
		this.input.right = false;
		if (this.onGround)
		{
			this.ApplyGroundForces();
			this.angle = this.groundAngle;
			SetPlayerAnimation("KO_Ground", 1f, 0.5f);
		}
		else
		{
			// Gravity is applied twice per airborne frame, so the KO fall is faster than a normal
			// fall.
			this.ApplyAirForces();
			this.ApplyGravityForce();
			this.ApplyGravityForce();
		}
		// genericTimer phases: it starts at -20, and below -1 it counts up with the game at
		// quarter speed for slow motion. From -1 to 0 the game runs at normal speed while the
		// player falls. Landing sets it to 1 and kicks up dust; it then counts to 10, and at 10
		// one bounce fires and jumps it to 20, which stops any further phase.
		if (this.genericTimer <= 0f)
		{
			if (this.genericTimer < -1f)
			{
				this.genericTimer += FPStage.deltaTime;
				FPStage.SetGameSpeed(0.25f);
			}
			else
			{
				FPStage.SetGameSpeed(1f);
			}
			if (!this.onGround)
			{
				SetPlayerAnimation("KO_Fall", 1f, 0.5f);
			}
			else
			{
				this.genericTimer = 1f;
				FPStage.SetGameSpeed(1f);
				SetPlayerAnimation("KO_Ground", 1f, 0.5f);
				// The five dust puffs sit 32 below the player at x offsets -24, -12, 0, 12 and 24.
				for (int j = 0; j < 5; j++)
				{
					Dust dust = (Dust)FPStage.CreateStageObject(Dust.classID, this.position.x, this.position.y);
					dust.parentObject = this;
					dust.xOffset = -24f + j * 12f;
					dust.yOffset = -32f;
					dust.velocity = new Vector2(0f, 0f);
					dust.scale = new Vector3(1f, 1f, 1f);
				}
			}
		}
		else if (this.genericTimer > 0f && this.genericTimer < 10f)
		{
			this.genericTimer += FPStage.deltaTime;
		}
		else if (this.genericTimer >= 10f && this.genericTimer < 20f)
		{
			this.genericTimer = 20f;
			this.onGround = false;
			this.velocity.y = 6f;
			this.velocity.x = this.hurtKnockbackX;
			SetPlayerAnimation("KO_Bounce", 1f, 0.5f);
		}
		// Revival input is accepted once slow motion ends. While lives remain, revivals are
		// allowed and the player is above the camera's lower bound minus halfHeight, each jump,
		// attack, special or guard press adds one to nextAttack and at least 80 frames of
		// invincibility.
		if (this.genericTimer >= -1f)
		{
			if (this.lives > 0 && !this.IsPowerupActive(FPPowerup.NO_REVIVALS) && (this.input.jumpPress || this.input.attackPress || this.input.specialPress || this.input.guardPress) && this.position.y > FPCamera.stageCamera.newYboundaryB - this.halfHeight)
			{
				this.invincibilityTime = Mathf.Max(this.invincibilityTime, 80f);
				if (this.onGround)
				{
					this.animator.Play("KO_Ground", -1, 0f);
				}
				this.flashTime = 2f;
				this.nextAttack++;
			}
			// Eight presses revive the player and consume a life. FULL_REVIVALS restores health to
			// 4; otherwise negative health is raised to 0. A HUD subtract effect appears at fixed
			// coordinates 292, -64 for 40 frames, and State_KO_Recover takes over.
			if (this.lives > 0 && this.nextAttack >= 8)
			{
				if (this.onGround)
				{
					SetPlayerAnimation("KO_Recover", 0f, 0f);
				}
				else
				{
					SetPlayerAnimation("GuardAir", 0f, 0f);
				}
				this.nextAttack = 0;
				this.lives--;
				if (this.IsPowerupActive(FPPowerup.FULL_REVIVALS))
				{
					this.health = 4f;
				}
				else
				{
					this.health = Mathf.Max(this.health, 0f);
				}
				this.healthDamage = 0f;
				CrystalBonus crystalBonus = (CrystalBonus)FPStage.CreateStageObject(CrystalBonus.classID, 292f, -64f);
				crystalBonus.animator.Play("HUD_Subtract");
				crystalBonus.duration = 40f;
				this.invincibilityTime = Mathf.Max(this.invincibilityTime, 300f);
				this.flashTime = Mathf.Max(this.invincibilityTime, 300f);
				GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, this.position.x, this.position.y);
				guardFlash.parentObject = this;
				this.state = new FPObjectState(this.State_KO_Recover);
				this.audioChannel[CHANNEL_VOICE].PlayOneShot(this.vaRevive[UnityEngine.Random.Range(0, this.vaRevive.Length)]);
			}
		}
	}

	/// <summary>
	/// Waits for the recover animation to finish, then enters ground control in fight stance. The
	/// negative idleTimer holds the stance.
	/// </summary>
	public void State_KO_Recover()
	{
		this.input.left = false;
		this.input.right = false;
		if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			SetPlayerAnimation("FightStance", 0f, 0f);
			this.idleTimer = -this.fightStanceTime;
			this.state = new FPObjectState(this.State_Ground);
		}
	}

	/// <summary>
	/// Per-frame clear pose. Bike Carol ejects the bike as a CarolJumpDisc, and this runs once
	/// because characterID changes. Unlike the KO path, this one leaves hasSpecialItem true.
	/// </summary>
	public void State_Victory()
	{
		this.input.left = false;
		this.input.right = false;
		this.angle = 0f;
		this.invincibilityTime = Mathf.Max(this.invincibilityTime, 30f);
		if (this.characterID == FPCharacterID.BIKECAROL)
		{
			CarolJumpDisc carolJumpDisc = (CarolJumpDisc)FPStage.CreateStageObject(CarolJumpDisc.classID, this.position.x, this.position.y);
			carolJumpDisc.animator.Play("Bike");
			carolJumpDisc.hangTime = 80f;
			carolJumpDisc.parentObject = this;
			carolJumpDisc.velocity.x = 0f;
			carolJumpDisc.velocity.y = 6f;
			this.energy = 0f;
			this.Action_PlaySoundUninterruptable(this.sfxBoostCharge);
			this.audioChannel[CHANNEL_BIKEIDLE].Stop();
			this.audioChannel[CHANNEL_BIKEMOVE].Stop();
			this.characterID = this.swapCharacter.characterID;
			this.topSpeed = this.swapCharacter.topSpeed;
			this.acceleration = this.swapCharacter.acceleration;
			this.deceleration = this.swapCharacter.deceleration;
			this.airAceleration = this.swapCharacter.airAceleration;
			this.skidDeceleration = this.swapCharacter.skidDeceleration;
			this.skidThreshold = this.swapCharacter.skidThreshold;
			this.gravityStrength = this.swapCharacter.gravityStrength;
			this.jumpStrength = this.swapCharacter.jumpStrength;
			this.jumpRelease = this.swapCharacter.jumpRelease;
			this.climbingSpeed = this.swapCharacter.climbingSpeed;
			this.sfxJump = this.swapCharacter.sfxJump;
			this.sfxSkid = this.swapCharacter.sfxSkid;
			this.sfxIdle = this.swapCharacter.sfxIdle;
			this.sfxMove = this.swapCharacter.sfxMove;
			this.swapCharacter = this.swapCharacter.swapCharacter;
			this.animator.runtimeAnimatorController = FPResources.animator[FPResources.ANIMATOR_CAROL];
			this.hasSpecialItem = true;
			this.hasSwitchedAnimators = true;
			if (this.childSprite != null)
			{
				this.childSprite.childSprite.enabled = true;
			}
		}
		if (this.onGround)
		{
			this.direction = FPDirection.FACING_RIGHT;
			// The victory animation and voice start only on the first grounded frame; Milla gets
			// no voice. On later frames the player is just held still.
			if (this.currentAnimation != "Victory")
			{
				SetPlayerAnimation("Victory", 0f, 0f);
				if (this.characterID != FPCharacterID.MILLA)
				{
					this.Action_PlayVoice(this.vaClear[UnityEngine.Random.Range(0, this.vaClear.Length)]);
				}
			}
			this.groundVel = 0f;
			this.ApplyGroundForces();
			// Only the player the camera follows shifts the camera view, with a vertical look
			// offset of 60.
			if (FPCamera.stageCamera.targetPlayer == this)
			{
				FPCamera.stageCamera.lookOffsetY = 60f;
			}
		}
		else
		{
			SetPlayerAnimation("Jumping", 0f, 0f);
			this.ApplyAirForces();
			this.ApplyGravityForce();
		}
	}

	/// <summary>
	/// genericTimer timeline: the idle animation plays up to 30, and after 30 the ItemGet animation
	/// and sound start once. The voice plays in the 60 to 70 window, and past 110 the player
	/// returns to ground control with the timer reset.
	/// </summary>
	public void State_ItemGet()
	{
		this.input.left = false;
		this.input.right = false;
		this.invincibilityTime = Mathf.Max(this.invincibilityTime, 5f);
		if (FPCamera.stageCamera.targetPlayer == this)
		{
			FPCamera.stageCamera.lookOffsetY = 60f;
		}
		if (this.onGround)
		{
			if (this.genericTimer <= 30f)
			{
				SetPlayerAnimation("Idle", 0f, 0f);
			}
			else if (this.genericTimer > 30f && this.currentAnimation != "ItemGet")
			{
				SetPlayerAnimation("ItemGet", 0f, 0f);
				FPAudio.PlaySfx(10);
				this.direction = FPDirection.FACING_RIGHT;
			}
			this.groundVel = 0f;
			this.ApplyGroundForces();
		}
		else
		{
			SetPlayerAnimation("Jumping", 0f, 0f);
			this.ApplyAirForces();
			this.ApplyGravityForce();
		}
		this.genericTimer += FPStage.deltaTime;
		if (this.genericTimer > 110f)
		{
			this.genericTimer = 0f;
			this.state = new FPObjectState(this.State_Ground);
			return;
		}
		// Adding 10 pushes the timer past 70 at once, so the voice plays only once; a timer at 61
		// plays it and jumps to 71.
		if (this.genericTimer > 60f && this.genericTimer < 70f)
		{
			this.genericTimer += 10f;
			this.Action_PlayVoiceArray("ItemGet");
		}
	}

	/// <summary>
	/// Chooses Lilac's grounded move from this frame's input; it is also called by Action_Hurt for
	/// easy guarding. boostCount resets on the ground and counts air dragon boosts.
	/// </summary>
	public void Action_Lilac_GroundMoves()
	{
		this.boostCount = 0;
		// With full energy (exactly 100) and special held, Dragon Boost begins, unless its second
		// phase is already running.
		if (this.input.specialHold && this.state != new FPObjectState(this.State_Lilac_DragonBoostPt2) && this.energy == 100f)
		{
			this.genericTimer = 0f;
			this.specialAttackDirection = 2;
			this.state = new FPObjectState(this.State_Lilac_DragonBoostPt1);
			this.Action_PlaySoundUninterruptable(this.sfxBoostCharge);
		}
		// An attack without down or jump starts a move. With up held it is an uppercut. Otherwise
		// a new hair-whip combo starts unless one is already running, since State_Lilac_HairWhip
		// chains the later steps.
		if (this.input.attackPress && !this.input.down && !this.input.jumpPress)
		{
			this.genericTimer = 0f;
			this.idleTimer = -this.fightStanceTime;
			if (this.input.up)
			{
				SetPlayerAnimation("Uppercut", 0f, 0f);
				this.state = new FPObjectState(this.State_Lilac_Uppercut);
				this.Action_StopSound();
				this.Action_PlayVoiceArray("HardAttack");
			}
			else if (this.state != new FPObjectState(this.State_Lilac_HairWhip))
			{
				if (Mathf.Abs(this.groundVel) < 4f)
				{
					// Combo step rule: a nextAttack of 2 or 3 plays that step and advances. Any
					// other value restarts at step 1 and sets nextAttack to 2, so 3 plays
					// HairWhip3, becomes 4, and the next attack restarts at HairWhip1.
					if (this.nextAttack > 1 && this.nextAttack < 4)
					{
						SetPlayerAnimation("HairWhip" + this.nextAttack, 0f, 0f);
						this.nextAttack++;
					}
					else
					{
						SetPlayerAnimation("HairWhip1", 0f, 0f);
						this.nextAttack = 2;
					}
				}
				else
				{
					if (this.nextAttack > 1 && this.nextAttack < 4)
					{
						SetPlayerAnimation("AirAttack" + this.nextAttack, 0f, 0f);
						this.nextAttack++;
					}
					else
					{
						SetPlayerAnimation("AirAttack", 0f, 0f);
						this.nextAttack = 2;
					}
					// Animator speed scales with horizontal speed as 0.7 + 0.05 × |vx|, floored at
					// 1; vx of 10 gives 1.2.
					this.animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
					this.childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
				}
				this.state = new FPObjectState(this.State_Lilac_HairWhip);
				this.combo = false;
				this.Action_StopSound();
			}
		}
		if (this.input.down && this.input.attackPress)
		{
			// Down plus attack while moving faster than 1 starts the Cyclone, and the voice is
			// rate-limited by a 600-frame voiceTimer. From a crouch it starts a crouch attack
			// inside the hair-whip state, which never chains.
			if (Mathf.Abs(this.groundVel) > 1f && this.state != new FPObjectState(this.State_Lilac_Cyclone))
			{
				this.genericTimer = 0f;
				SetPlayerAnimation("Cyclone", 0f, 0f);
				this.state = new FPObjectState(this.State_Lilac_Cyclone);
				this.attackStats = new FPObjectState(this.AttackStats_Cyclone);
				this.Action_PlaySound(this.sfxCyclone);
				if (this.voiceTimer <= 0f)
				{
					this.voiceTimer = 600f;
					this.Action_PlayVoiceArray("SpecialA");
				}
			}
			else if (this.state == new FPObjectState(this.State_Crouching))
			{
				SetPlayerAnimation("CrouchAttack", 0f, 0f);
				this.state = new FPObjectState(this.State_Lilac_HairWhip);
				this.combo = false;
				this.idleTimer = -this.fightStanceTime;
				this.genericTimer = -20f;
				this.Action_PlayVoiceArray("Attack");
			}
		}
		else if (this.guardTime <= 0f && this.input.guardPress)
		{
			if (Mathf.Abs(this.groundVel) < 3f)
			{
				SetPlayerAnimation("Guard", 0f, 0f);
				this.idleTimer = Mathf.Min(this.idleTimer, 0f);
				this.groundVel = 0f;
			}
			else
			{
				SetPlayerAnimation("GuardRun", 0f, 0f);
				this.animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
				this.childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
			}
			this.Action_Guard();
			GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, this.position.x, this.position.y);
			guardFlash.parentObject = this;
			this.Action_StopSound();
			FPAudio.PlaySfx(this.sfxGuard);
			return;
		}
		else if (this.currentAnimation != "Cyclone")
		{
			// The child sprite's angle and offsets are reset whenever the Cyclone animation is not
			// playing.
			this.childSprite.angle = 0f;
			this.childSprite.xOffset = 0f;
			this.childSprite.yOffset = 0f;
		}
	}

	/// <summary>
	/// Chooses Lilac's airborne move. The checks run in priority order: divekick, Cyclone on jump,
	/// Dragon Boost, attack, then guard.
	/// </summary>
	public void Action_Lilac_AirMoves()
	{
		if (this.input.down && this.input.attackPress && this.state != new FPObjectState(this.State_Lilac_DivekickPt2))
		{
			this.genericTimer = 0f;
			this.state = new FPObjectState(this.State_Lilac_DivekickPt1);
			this.Action_PlaySoundUninterruptable(this.sfxDivekick1);
			return;
		}
		// The air Cyclone is used once per airtime through jumpAbilityFlag, and not in water.
		// Holding down zeroes vertical speed. With jumpReleaseFlag set, rise is capped at
		// jumpRelease, or at jumpStrength - 2 out of an uppercut, then raised to at least 5;
		// rising at 9 with jumpRelease 4 ends at 5.
		if (this.input.jumpPress && !this.jumpAbilityFlag && this.state != new FPObjectState(this.State_Lilac_Cyclone) && !this.inWater)
		{
			if (this.input.down)
			{
				this.velocity.y = 0f;
			}
			else if (this.jumpReleaseFlag)
			{
				this.jumpReleaseFlag = false;
				if (this.velocity.y > this.jumpRelease)
				{
					if (this.state == new FPObjectState(this.State_Lilac_Uppercut))
					{
						this.velocity.y = Mathf.Min(this.velocity.y, this.jumpStrength - 2f);
					}
					else
					{
						this.velocity.y = this.jumpRelease;
					}
				}
				this.velocity.y = Mathf.Max(this.velocity.y, 5f);
			}
			else
			{
				this.velocity.y = Mathf.Max(this.velocity.y, 5f);
			}
			this.genericTimer = 0f;
			SetPlayerAnimation("Cyclone", 0f, 0f);
			this.state = new FPObjectState(this.State_Lilac_Cyclone);
			this.jumpAbilityFlag = true;
			this.attackStats = new FPObjectState(this.AttackStats_Cyclone);
			this.Action_PlaySound(this.sfxCyclone);
			if (this.voiceTimer <= 0f)
			{
				this.voiceTimer = 600f;
				this.Action_PlayVoiceArray("SpecialA");
				return;
			}
		}
		else if (this.input.specialHold && this.state != new FPObjectState(this.State_Lilac_DragonBoostPt2) && this.energy == 100f)
		{
			// An air Dragon Boost halves horizontal speed and quarters vertical speed before
			// charging, and counts toward boostCount.
			this.velocity.x = this.velocity.x * 0.5f;
			this.velocity.y = this.velocity.y * 0.25f;
			this.genericTimer = 0f;
			this.specialAttackDirection = 2;
			this.boostCount++;
			this.state = new FPObjectState(this.State_Lilac_DragonBoostPt1);
			this.Action_PlaySoundUninterruptable(this.sfxBoostCharge);
			return;
		}
		else if (this.input.attackPress && this.state != new FPObjectState(this.State_Lilac_Uppercut))
		{
			// The air uppercut shares jumpAbilityFlag with the Cyclone, so only one of them is
			// available per airtime.
			if (!this.jumpAbilityFlag && this.input.up)
			{
				SetPlayerAnimation("Uppercut", 0f, 0f);
				this.state = new FPObjectState(this.State_Lilac_Uppercut);
				this.angle = 0f;
				this.jumpAbilityFlag = true;
				this.Action_StopSound();
				this.Action_PlayVoiceArray("HardAttack");
				return;
			}
			if (this.state != new FPObjectState(this.State_Lilac_HairWhip))
			{
				this.genericTimer = 0f;
				this.idleTimer = -this.fightStanceTime;
				if (this.nextAttack > 1 && this.nextAttack < 4)
				{
					SetPlayerAnimation("AirAttack" + this.nextAttack, 0f, 0f);
					this.nextAttack++;
				}
				else
				{
					SetPlayerAnimation("AirAttack", 0f, 0f);
					this.nextAttack = 2;
				}
				this.animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
				this.childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
				this.state = new FPObjectState(this.State_Lilac_HairWhip);
				this.combo = false;
				this.Action_StopSound();
				return;
			}
		}
		else if (this.guardTime <= 0f && this.input.guardPress)
		{
			SetPlayerAnimation("GuardAir", 0f, 0f);
			this.animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
			this.childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
			this.Action_Guard();
			GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, this.position.x, this.position.y);
			guardFlash.parentObject = this;
			this.Action_StopSound();
			FPAudio.PlaySfx(this.sfxGuard);
			return;
		}
		else if (this.currentAnimation != "Cyclone")
		{
			this.childSprite.angle = 0f;
			this.childSprite.xOffset = 0f;
			this.childSprite.yOffset = 0f;
		}
	}

	/// <summary>
	/// Per-frame hair-whip state. An attack press after half the animation buffers a combo, and at
	/// 95% the next step chains in: an uppercut if grounded with up held, a HairWhip step if
	/// grounded and slower than 4, otherwise an AirAttack step. When the animation ends, Lilac
	/// moves to crouch, ground or air.
	/// </summary>
	public void State_Lilac_HairWhip()
	{
		if (this.onGround)
		{
			if (this.input.jumpPress)
			{
				this.Action_SoftJump();
			}
			else
			{
				this.ApplyGroundForces();
				this.angle = this.groundAngle;
			}
			// Touching the ground clears jumpAbilityFlag, which makes the air Cyclone or uppercut
			// available again.
			this.jumpAbilityFlag = false;
		}
		else
		{
			this.ApplyAirForces();
			this.ApplyGravityForce();
			this.RotatePlayerUpright();
			if (!this.input.jumpHold && this.jumpReleaseFlag)
			{
				this.jumpReleaseFlag = false;
				if (this.velocity.y > this.jumpRelease)
				{
					this.velocity.y = this.jumpRelease;
				}
			}
			if (this.inWater)
			{
				this.ApplyWaterForces();
				this.velocity.y += 0.3f * FPStage.deltaTime;
				if (this.velocity.y < -4.5f)
				{
					this.velocity.y = -4.5f;
				}
			}
		}
		if (this.input.attackPress && this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f)
		{
			this.combo = true;
		}
		if (this.combo && this.currentAnimation != "CrouchAttack" && this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
		{
			this.combo = false;
			if (this.onGround && this.input.up)
			{
				SetPlayerAnimation("Uppercut", 0f, 0f);
				this.state = new FPObjectState(this.State_Lilac_Uppercut);
				this.Action_PlayVoiceArray("HardAttack");
			}
			else if (Mathf.Abs(this.groundVel) < 4f && this.onGround)
			{
				if (this.nextAttack > 1 && this.nextAttack < 4)
				{
					SetPlayerAnimation("HairWhip" + this.nextAttack, 0f, 0f);
					this.nextAttack++;
				}
				else
				{
					SetPlayerAnimation("HairWhip1", 0f, 0f);
					this.nextAttack = 2;
				}
			}
			else
			{
				if (this.nextAttack > 1 && this.nextAttack < 4)
				{
					SetPlayerAnimation("AirAttack" + this.nextAttack, 0f, 0f);
					this.nextAttack++;
				}
				else
				{
					SetPlayerAnimation("AirAttack", 0f, 0f);
					this.nextAttack = 2;
				}
				this.animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
				this.childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(this.velocity.x * 0.05f));
			}
		}
		if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			if (this.onGround)
			{
				// Holding down at speed 3 or less ends the attack in a crouch instead of ground
				// control.
				if (this.input.down && Mathf.Abs(this.groundVel) <= 3f)
				{
					this.state = new FPObjectState(this.State_Crouching);
					this.currentAnimation = string.Empty;
					SetPlayerAnimation("Crouching", 1f, 0f);
				}
				else
				{
					this.state = new FPObjectState(this.State_Ground);
				}
			}
			else
			{
				if (this.currentAnimation == "AirAttack" || this.currentAnimation == "AirAttack2" || this.currentAnimation == "AirAttack3")
				{
					SetPlayerAnimation("Jumping", 1f, 0.5f);
				}
				else
				{
					SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				}
				this.state = new FPObjectState(this.State_InAir);
			}
		}
		// The hair-whip hit stats are reassigned at the end of every frame this state runs.
		this.attackStats = new FPObjectState(this.AttackStats_HairWhip);
	}
}
