/*
 * Carol's moves for the player object: airborne move selection, a punch combo, wall clinging,
 * throwing a jump disc, warping to that disc, and a two-part shadow boost. Action_Carol_AirMoves
 * reads input and assigns one of the State_Carol_ methods to `state`, and each state method later
 * hands control back by assigning State_Ground, State_Crouching or State_InAir. The methods share
 * genericTimer, combo, nextAttack, specialAttackDirection, jumpDiscStart/jumpDiscEnd and
 * useSpecialItem, and each state resets or reuses them in its own way. A warp started with
 * useSpecialItem set, and the end of a throw made as BIKECAROL, each copy movement stats and
 * sounds from swapCharacter, switch the animator controller and advance swapCharacter along its
 * own chain.
 */
using UnityEngine;

/// <summary>
/// A player object that controls Carol.
/// </summary>
public partial class FPPlayer : FPBase360
{
	/// <summary>
	/// Checks inputs in a fixed order: attack, wall latch, guard-hold disc warp, and then at most
	/// one of jump, guard or special, because those three are chained with else-if.
	/// </summary>
	public void Action_Carol_AirMoves()
	{
		if (input.attackPress && state != State_Carol_Punch)
		{
			// Determine which animation to use.
			if (characterID == FPCharacterID.BIKECAROL && input.down)
			{
				SetPlayerAnimation("WildClaw");
				// A nextAttack of 1 lies outside the 2–3 range, so the next combo press falls
				// through to Punch1.
				nextAttack = 1;
			}
			else if (currentAnimation == "Pounce" || currentAnimation == "Rolling")
			{
				SetPlayerAnimation("WildClaw");
				nextAttack = 1;
			}
			else if (nextAttack > 1 && nextAttack < 4)
			{
				// Traced chain: Punch1 sets nextAttack to 2, Punch2 raises it to 3, Punch3 raises
				// it to 4, and 4 is out of range, so the following press restarts at Punch1.
				SetPlayerAnimation("Punch" + nextAttack);
				nextAttack++;
			}
			else
			{
				SetPlayerAnimation("Punch1");
				nextAttack = 2;
			}
			idleTimer = -fightStanceTime;
			state = State_Carol_Punch;
			combo = false;
		}
		// pushTimer grows only while every condition holds on the same call (airborne, rising
		// slower than 4, holding a side, near-zero groundVel, touching a wall), and any failing
		// call resets it to 0, so the wall contact must be unbroken.
		if (velocity.y < 4 && !onGround && (input.left || input.right) && Mathf.Abs(groundVel) < 0.25f && colliderWall != null)
			pushTimer += FPStage.deltaTime;
		else
			pushTimer = 0;
		//Carol will latch into walls if pushTimer > 2f

		if (pushTimer > 2 && state != State_Carol_Punch)
		{
			SetPlayerAnimation("Wall");
			state = State_Carol_Wall;
			// Clearing jumpAbilityFlag gives the air jump ability back after latching onto a wall.
			jumpAbilityFlag = false;
			Action_PlaySoundUninterruptable(sfxWallCling);
		}
		// Warps only to a disc this player owns that lies within 320 units (straight-line
		// distance) and has not been warped to yet. The break stops after the first match, and
		// useSpecialItem = true makes the warp finish with the stat swap.
		if (hasSpecialItem && input.guardHold)
		{
			FPBaseObject checkObject = null;
			while (FPStage.ForEach(CarolJumpDisc.classID, ref checkObject))
			{
				CarolJumpDisc discObject = (CarolJumpDisc)checkObject;
				float dist = Mathf.Sqrt(Mathf.Pow(discObject.position.x - position.x, 2) + Mathf.Pow(discObject.position.y - position.y, 2));
				if (discObject.parentObject == this && Mathf.Abs(dist) < 320 && !discObject.parentHasWarped)
				{
					discObject.state = discObject.State_Hang;
					discObject.genericTimer = discObject.hangTime;
					discObject.parentHasWarped = true;
					SetPlayerAnimation("Rolling");
					//set lastObject spin
					CarolSpin newSpin = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100, -100);
					// The spin object is created off-screen at (-100, -100) and linked back to
					// this player.
					newSpin.parentObject = this;
					// The warp state uses genericTimer as its 0-to-1 interpolation fraction, so it
					// must start at 0.
					genericTimer = 0;
					jumpDiscStart = new Vector2(position.x, position.y);
					jumpDiscEnd = new Vector2(discObject.position.x, discObject.position.y);
					state = State_Carol_JumpDiscWarp;
					useSpecialItem = true;
					audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialB[Random.Range(0, vaSpecialB.Length)]);
					break;
				}
			}
		}
		if (input.jumpPress && !jumpAbilityFlag && !inWater)
		{
			if (characterID == FPCharacterID.CAROL)
			{
				SetPlayerAnimation("Pounce");
				// Pounce adds up to 6 toward the facing side, capped at 12, but never slows the
				// player. Facing right with vx 3 gives min(9, 12) = 9. With vx 10 it gives 12.
				// With vx 14 it stays 14.
				if (direction == FPDirection.FACING_RIGHT)
					velocity.x = Mathf.Max(velocity.x, Mathf.Min(velocity.x + 6, 12));
				else if (direction == FPDirection.FACING_LEFT)
					velocity.x = Mathf.Min(velocity.x, Mathf.Max(velocity.x - 6, -12));
				velocity.y = Mathf.Max(velocity.y, 3);
				state = State_InAir;
			}
			else if (characterID == FPCharacterID.BIKECAROL)
			{
				// As BIKECAROL the jump becomes an upward WildClawAir attack, with vertical speed
				// of at least 75% of jumpStrength.
				SetPlayerAnimation("WildClawAir");
				nextAttack = 1;
				idleTimer = -fightStanceTime;
				state = State_Carol_Punch;
				combo = false;
				velocity.y = Mathf.Max(jumpStrength * 0.75f, velocity.y);
			}
			// Set for either character, so further jump presses do nothing until the flag is
			// cleared (on the ground in the punch state, or by a wall latch).
			jumpAbilityFlag = true;
			Action_PlaySoundUninterruptable(sfxPounce);
		}

		//GUARD
		else if (guardTime <= 0 && input.guardPress)
		{
			// guardTime above zero blocks this branch; the BIKECAROL path sets it to 30 below.
			if (state != State_Carol_JumpDiscWarp)
			{
				if (characterID == FPCharacterID.BIKECAROL)
				{
					//wall guard check
					if (state == State_Carol_Wall)
					{
						// On a wall, a BIKECAROL guard launches upward to a vertical speed of at
						// least 12. The boost sound plays only when that actually raises the
						// speed.
						if (velocity.y < 12)
							Action_PlaySoundUninterruptable(sfxBoostLaunch);
						else
							Action_PlaySoundUninterruptable(sfxGuard);
						velocity.y = Mathf.Max(velocity.y, 12);
						if (!IsPowerupActive(FPPowerup.NO_GUARDING))
						{
							flashTime = 15;
							guardTime = 30;
							invincibilityTime = Mathf.Max(invincibilityTime, 15);
						}
					}
					else
					{
						if (direction == FPDirection.FACING_RIGHT)
						{
							// Facing right, the boost raises vx to at least 12. The three sparks
							// fly at 150°, 180° and 210°, behind the player, at speed 20.
							if (velocity.x >= 12) //already guarding, set guard SFX
								Action_PlaySoundUninterruptable(sfxGuard);
							else
							{
								Action_PlaySoundUninterruptable(sfxBoostLaunch);
								velocity.x = Mathf.Max(velocity.x, 12);
								for (int i = 0; i < 3; i++)
								{
									Spark newSpark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
									newSpark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (i * 30 + 150)) * 20;
									newSpark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (i * 30 + 150)) * 20;
								}
							}
						}
						else if (direction == FPDirection.FACING_LEFT)
						{
							// Facing left, the sparks fly at -30°, 0° and 30°, again behind the
							// player.
							if (velocity.x <= -12) //already guarding, set guard SFX
								Action_PlaySoundUninterruptable(sfxGuard);
							else
							{
								Action_PlaySoundUninterruptable(sfxBoostLaunch);
								velocity.x = Mathf.Min(velocity.x, -12);
								for (int i = 0; i < 3; i++)
								{
									Spark newSpark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
									newSpark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (i * 30 - 30)) * 20;
									newSpark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (i * 30 - 30)) * 20;
								}
							}
						}
						Action_Guard();
					}
					//guard flash effect
					GuardFlash newFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
					// The flash, the burst and the 30-unit guard cooldown apply to both the wall
					// and the non-wall bike guards.
					newFlash.parentObject = this;
					//effect
					WhiteBurst newBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, effectSpawnX, effectSpawnY);
					// The burst is stretched to 0.3 by 1.2 and spawned at
					// effectSpawnX/effectSpawnY rather than at the player's position.
					newBurst.scale.x = 0.3f;
					newBurst.scale.y = 1.2f;
					guardTime = 30;
				}
				else
				{
					SetPlayerAnimation("GuardAir");
					// Animation speed rises with horizontal speed but never drops below 1. For
					// example, vx 10 gives 0.7 + 0.5 = 1.2, and vx 4 gives 0.9, which is clamped
					// to 1.0.
					animator.speed = Mathf.Max(1.0f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
					if (childAnimator != null)
						childAnimator.speed = Mathf.Max(1.0f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
					FPAudio.PlaySfx(sfxGuard);
					Action_Guard();
					//guard flash effect
					GuardFlash newFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
					newFlash.parentObject = this;
				}
			}
		}

		//throw disc
		else if (input.specialHold)
		{
			// A throw needs energy of at least 100 and no throw already in progress. Otherwise the
			// special button tries to warp back to an owned disc instead.
			if (state != State_Carol_JumpDiscThrow && energy >= 100)
			{
				// The aim is in degrees: up alone is 90, up with a side is 45, down alone is -90,
				// down with a side is -45, and anything else (including up and down together) is
				// 0. State_Carol_JumpDiscThrow turns this into the disc's velocity.
				if (input.up && !input.down)
				{
					if (!input.right && !input.left)
						specialAttackDirection = 90;
					else
						specialAttackDirection = 45;
				}
				else if (input.down && !input.up)
				{
					if (!input.right && !input.left)
						specialAttackDirection = -90;
					else
						specialAttackDirection = -45;
				}
				else
					specialAttackDirection = 0;
				combo = false;
				genericTimer = 0;
				idleTimer = -fightStanceTime;
				SetPlayerAnimation("Throw");
				if (characterID == FPCharacterID.BIKECAROL)
					Action_PlaySoundUninterruptable(sfxBoostCharge);
				state = State_Carol_JumpDiscThrow;
			}
			else
			{
				//hit bike to warp back in
				FPBaseObject checkObject = null;
				// This warp sets useSpecialItem to false, so arriving at the disc keeps the
				// current stats and leaves the disc in place.
				while (FPStage.ForEach(CarolJumpDisc.classID, ref checkObject))
				{
					CarolJumpDisc discObject = (CarolJumpDisc)checkObject;
					float dist = Mathf.Sqrt(Mathf.Pow(discObject.position.x - position.x, 2) + Mathf.Pow(discObject.position.y - position.y, 2));
					if (discObject.parentObject == this && Mathf.Abs(dist) < 320 && !discObject.parentHasWarped)
					{
						discObject.state = discObject.State_Hang;
						discObject.genericTimer = discObject.hangTime;
						discObject.parentHasWarped = true;
						SetPlayerAnimation("Rolling");
						//set lastObject spin
						CarolSpin newSpin = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100, -100);
						newSpin.parentObject = this;
						genericTimer = 0;
						jumpDiscStart = new Vector2(position.x, position.y);
						jumpDiscEnd = new Vector2(discObject.position.x, discObject.position.y);
						state = State_Carol_JumpDiscWarp;
						useSpecialItem = false;
						Action_PlaySoundUninterruptable(sfxPounce);
						audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialB[Random.Range(0, vaSpecialB.Length)]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts a warp with genericTimer already at 1, so the first warp update finishes it. The end
	/// point is the current position plus velocity plus 4 upward, and that offset sets the exit
	/// direction. useSpecialItem makes the finish swap stats.
	/// </summary>
	public void Action_Carol_AddBike()
	{
		state = State_Carol_JumpDiscWarp;
		jumpDiscStart = position;
		jumpDiscEnd = position + velocity + new Vector2(0, 4);
		genericTimer = 1;
		useSpecialItem = true;
	}

	/// <summary>
	/// Moves the player with ground or air physics while a punch plays. A press after 1% of the
	/// animation queues the next hit. A queued hit starts at 75% of the animation, and with nothing
	/// queued the state exits at 100%.
	/// </summary>
	public void State_Carol_Punch()
	{
		if (onGround)
		{
			if (input.jumpPress)
				Action_SoftJump();
			else
			{
				ApplyGroundForces();
				angle = groundAngle;
			}
			// Landing during a punch gives the air jump ability back.
			jumpAbilityFlag = false;
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();

			// Releasing jump early cuts upward speed down to jumpRelease. The flag makes this
			// happen once per jump.
			if (!input.jumpHold && jumpReleaseFlag)
			{
				jumpReleaseFlag = false;
				if (velocity.y > jumpRelease)
					velocity.y = jumpRelease;
			}

			// In water, 0.3 per deltaTime of upward speed is added and falling speed is capped at
			// -4.5.
			if (inWater)
			{
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f)
					velocity.y = -4.5f;
			}
		}
		//if combo button is pressed
		if (input.attackPress)
		{
			// The 1% threshold ignores the same press that started the current punch animation.
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.01f)
			{
				combo = true;
			}
		}
		//now play new animation
		if (combo)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.75f)
			{
				combo = false;
				// A crouch attack needs to be on the ground, holding down, and moving no faster
				// than 3.
				if (onGround && input.down && Mathf.Abs(groundVel) <= 3)
				{
					currentAnimation = string.Empty;
					SetPlayerAnimation("CrouchAttack");
				}
				else
				{
					if (nextAttack > 1 && nextAttack < 4)
					{
						SetPlayerAnimation("Punch" + nextAttack);
						nextAttack++;
					}
					else
					{
						SetPlayerAnimation("Punch1");
						nextAttack = 2;
					}
				}
			}
		}
		//transition normally otherwise
		if (!combo)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
			{
				if (onGround)
				{
					if (input.down && Mathf.Abs(groundVel) <= 3)
					{
						state = State_Crouching;
						SetPlayerAnimation("Crouching_Loop");
					}
					else
					{
						state = State_Ground;
					}
				}
				else
				{
					SetPlayerAnimation("Jumping", 0.5f, 0.5f);
					state = State_InAir;
				}
			}
		}
		// Set on every update so the punch damage values stay in effect for the whole state.
		attackStats = AttackStats_CarolPunch;
	}

	/// <summary>
	/// Handles a wall cling. genericTimer counts up while touching the wall and is reset on every
	/// exit.
	/// </summary>
	public void State_Carol_Wall()
	{
		ApplyAirForces();
		ApplyGravityForce();
		RotatePlayerUpright();

		//if still clinging to wall
		if (colliderWall != null)
		{
			genericTimer += FPStage.deltaTime;
			if (characterID == FPCharacterID.BIKECAROL)
			{
				// For BIKECAROL, 0.7 is added to vertical speed per update, capped at 12, and
				// added twice while moving downward. For example, vy -3 becomes -1.6 after one
				// update.
				velocity.y = Mathf.Min(velocity.y + 0.7f, 12f);
				//fall faster if going downwards
				if (velocity.y < 0)
					velocity.y = Mathf.Min(velocity.y + 0.7f, 12f);
			}
			else
			{
				// Non-bike Carol slides no faster than 4 downward. Mathf.Repeat(genericTimer, 3) <
				// 1 spawns dust during one unit of every three.
				velocity.y = Mathf.Max(velocity.y, -4);
				//make dust effect
				if (Mathf.Repeat(genericTimer, 3) < 1)
				{
					// The dust sits 20 below the player and 16 toward the facing side, where the
					// wall is.
					Dust newDust = (Dust)FPStage.CreateStageObject(Dust.classID, position.x, position.y - 20);
					newDust.parentObject = this;
					newDust.velocity = new Vector2(0, 0);
					newDust.scale = new Vector3(1, 1, 1);
					if (direction == FPDirection.FACING_LEFT)
						newDust.xOffset = -16;
					else if (direction == FPDirection.FACING_RIGHT)
						newDust.xOffset = 16;
					newDust.yOffset = 0;
				}
			}
			// A wall jump pushes away from the held direction: holding left sets vx to +5, and
			// holding right sets it to -5.
			if (input.jumpPress)
			{
				Action_Jump();
				if (input.left)
					velocity.x = 5;
				else if (input.right)
					velocity.x = -5;
				genericTimer = 0;
				state = State_InAir;
				SetPlayerAnimation("Jumping");
				audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialA[Random.Range(0, vaSpecialA.Length)]);
			}
			else if (onGround)
			{
				genericTimer = 0;
				state = State_Ground;
			}
			else if (direction == FPDirection.FACING_LEFT && !input.left || direction == FPDirection.FACING_RIGHT && !input.right)
			{
				// Reached when the player stops holding toward the facing side. && binds tighter
				// than ||, so each facing is tested with its own key.
				genericTimer = 0;
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				state = State_InAir;
			}
			//if new move button is pressed, let the AirMoves function determine the move
			else if (input.attackPress || input.guardPress)
			{
				// Attack and guard go through the shared air move checks, whose guard path has a
				// separate launch for the State_Carol_Wall case.
				Action_Carol_AirMoves();
			}
		}
		else
		{
			genericTimer = 0;
			SetPlayerAnimation("Jumping", 0.5f, 0.5f);
			state = State_InAir;
		}
	}

	/// <summary>
	/// Uses the same movement as the punch state. For non-bike Carol, the disc spawns once at 30%
	/// of the animation, with combo acting as the already-thrown flag until it is cleared at 100%.
	/// </summary>
	public void State_Carol_JumpDiscThrow()
	{
		if (onGround)
		{
			if (input.jumpPress)
				Action_SoftJump();
			else
			{
				ApplyGroundForces();
				angle = groundAngle;
			}
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();

			if (!input.jumpHold && jumpReleaseFlag)
			{
				jumpReleaseFlag = false;
				if (velocity.y > jumpRelease)
					velocity.y = jumpRelease;
			}

			if (inWater)
			{
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f)
					velocity.y = -4.5f;
			}
		}

		//play animation
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.3f && !combo && characterID != FPCharacterID.BIKECAROL)
		{
			combo = true;
			// The disc velocity is travelSpeed times (cos, sin) of specialAttackDirection, with x
			// mirrored when facing left. At 45° both parts are about 0.707 × travelSpeed.
			CarolJumpDisc newDisc = (CarolJumpDisc)FPStage.CreateStageObject(CarolJumpDisc.classID, position.x, position.y);
			newDisc.parentObject = this;

			if (direction == FPDirection.FACING_LEFT)
				newDisc.velocity.x = Mathf.Cos(Mathf.Deg2Rad * specialAttackDirection) * newDisc.travelSpeed * -1;
			else
				newDisc.velocity.x = Mathf.Cos(Mathf.Deg2Rad * specialAttackDirection) * newDisc.travelSpeed;

			newDisc.velocity.y = Mathf.Sin(Mathf.Deg2Rad * specialAttackDirection) * newDisc.travelSpeed;
			// Throwing spends the whole energy meter.
			energy = 0;
			Action_PlaySoundUninterruptable(sfxBoostRebound);
		}

		//return to standing idle
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{
			combo = false;
			if (onGround)
			{
				if (input.down && Mathf.Abs(groundVel) <= 3)
				{
					state = State_Crouching;
					SetPlayerAnimation("Crouching_Loop");
				}
				else
				{
					state = State_Ground;
				}
			}
			else
			{
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				state = State_InAir;
			}
			//characterID needs to be switched before exiting, because of bikecarol
			if (characterID == FPCharacterID.BIKECAROL)
			{
				// Copies movement stats and sounds from swapCharacter, then advances swapCharacter
				// to that object's own swapCharacter, which the next swap reads.
				characterID = swapCharacter.characterID;
				topSpeed = swapCharacter.topSpeed;
				acceleration = swapCharacter.acceleration;
				deceleration = swapCharacter.deceleration;
				airAceleration = swapCharacter.airAceleration;
				skidDeceleration = swapCharacter.skidDeceleration;
				skidThreshold = swapCharacter.skidThreshold;
				gravityStrength = swapCharacter.gravityStrength;
				jumpStrength = swapCharacter.jumpStrength;
				jumpRelease = swapCharacter.jumpRelease;
				climbingSpeed = swapCharacter.climbingSpeed;
				sfxJump = swapCharacter.sfxJump;
				sfxSkid = swapCharacter.sfxSkid;
				sfxIdle = swapCharacter.sfxIdle;
				sfxMove = swapCharacter.sfxMove;
				swapCharacter = swapCharacter.swapCharacter;
				// The switch back to the Carol controller also restores hasSpecialItem and shows
				// childSprite's child sprite, which the warp swap hides.
				animator.runtimeAnimatorController = FPResources.animator[FPResources.ANIMATOR_CAROL];
				hasSpecialItem = true;
				hasSwitchedAnimators = true;
				if(childSprite != null)
					childSprite.childSprite.enabled = true;
			}
		}
	}

	/// <summary>
	/// Throws the bike as a jump disc playing the Bike animation, with hangTime 50. It uses the
	/// same aim math as a normal throw, spends all energy, and silences the bike idle and move
	/// channels.
	/// </summary>
	public void Action_Carol_BikeThrow()
	{
		//throw the bike
		CarolJumpDisc newDisc = (CarolJumpDisc)FPStage.CreateStageObject(CarolJumpDisc.classID, position.x, position.y);
		newDisc.animator.Play("Bike");
		//set my bikeloss
		newDisc.hangTime = 50;

		newDisc.parentObject = this;

		if (direction == FPDirection.FACING_LEFT)
			newDisc.velocity.x = Mathf.Cos(Mathf.Deg2Rad * specialAttackDirection) * newDisc.travelSpeed * -1;
		else
			newDisc.velocity.x = Mathf.Cos(Mathf.Deg2Rad * specialAttackDirection) * newDisc.travelSpeed;

		newDisc.velocity.y = Mathf.Sin(Mathf.Deg2Rad * specialAttackDirection) * newDisc.travelSpeed;
		energy = 0;

		Action_PlaySoundUninterruptable(sfxRolling);

		// Stop the bike idle and bike move sounds.
		audioChannel[CHANNEL_BIKEIDLE].Stop();
		audioChannel[CHANNEL_BIKEMOVE].Stop();
	}

	/// <summary>
	/// Moves the player straight from jumpDiscStart to jumpDiscEnd by linear interpolation on
	/// genericTimer. Velocity is zeroed and the position is set directly, so physics does not move
	/// the player.
	/// </summary>
	public void State_Carol_JumpDiscWarp()
	{
		FPBaseObject checkObject = null;
		attackStats = AttackStats_CarolRoll; //do some damage
		hbAttack.enabled = false;
		onGround = false;
		CarolJumpDisc discObject;
		float maxDist = 320;
		// The distance is capped at 320, and nearer targets advance faster: rate = 0.04 + (320 -
		// dist) / 2560 per deltaTime. At 320 that gives 0.04 (25 time units), and at 0 it gives
		// 0.165 (about 6). The timer is frozen while hitStun is above 0.
		float dist = Mathf.Min(maxDist, Mathf.Abs((Mathf.Sqrt(Mathf.Pow(jumpDiscEnd.x - jumpDiscStart.x, 2) + Mathf.Pow(jumpDiscEnd.y - jumpDiscStart.y, 2)))));
		if(hitStun <= 0)
			genericTimer += FPStage.deltaTime * (0.04f + (maxDist - dist) / (maxDist * 8));
		velocity.x = 0;
		velocity.y = 0;
		position.x = jumpDiscStart.x * (1.0f - genericTimer) + jumpDiscEnd.x * genericTimer;
		position.y = jumpDiscStart.y * (1.0f - genericTimer) + jumpDiscEnd.y * genericTimer;
		// On arrival, three sparks fly at 45°, 135° and 225°.
		if (genericTimer >= 1)
		{
			FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
			for (int i = 0; i < 3; i++)
			{
				Spark newSpark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
				newSpark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (i * 90 + 45)) * 20;
				newSpark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (i * 90 + 45)) * 20;
			}
			animator.speed = 2;
			// The exit velocity follows the warp direction: 12 × cos horizontally, and 2 × sin + 5
			// vertically. A warp straight right leaves at (12, 5), and one straight up leaves at
			// (0, 7).
			float transAngle = Mathf.Atan2(jumpDiscEnd.y - jumpDiscStart.y, jumpDiscEnd.x - jumpDiscStart.x);
			velocity.x = Mathf.Cos(transAngle) * 12;
			velocity.y = Mathf.Sin(transAngle) * 2 + 5;
			checkObject = null;
			// Every disc that has a targetEnemy, whatever its owner, deals 5 damage when the enemy
			// has health and its invincibility is at most attackEnemyInvTime, and bounces the
			// player to vy 8.
			while (FPStage.ForEach(CarolJumpDisc.classID, ref checkObject))
			{
				discObject = (CarolJumpDisc)checkObject;
				if (discObject.targetEnemy != null)
				{
					if (discObject.targetEnemy is FPBaseEnemy)
					{
						FPBaseEnemy enemyObj = (FPBaseEnemy)discObject.targetEnemy;
						if (enemyObj.health > 0 && enemyObj.invincibility <= discObject.attackEnemyInvTime)
						{
							enemyObj.health -= 5;
							velocity.y = 8;
							FPAudio.PlaySfx(FPAudio.SFX_ENEMYHIT_WHACK);
						}
					}
					else if (discObject.targetEnemy is FPBase360Enemy)
					{
						FPBase360Enemy enemyObj = (FPBase360Enemy)discObject.targetEnemy;
						if (enemyObj.health > 0 && enemyObj.invincibility <= discObject.attackEnemyInvTime)
						{
							enemyObj.health -= 5;
							velocity.y = 8;
							FPAudio.PlaySfx(FPAudio.SFX_ENEMYHIT_WHACK);
						}
					}
				}
				//AND AWAY WE GO
				if (discObject.parentObject == this && useSpecialItem)
				{
					// Only this player's discs are destroyed, and only when useSpecialItem is set.
					// The owner link is cleared first.
					discObject.parentObject = null;
					FPStage.DestroyStageObject(discObject);
				}
			}

			// The swap goes to the BIKECAROL controller, hides childSprite's child sprite, and
			// starts Rolling both through SetPlayerAnimation and directly on the animator.
			if (useSpecialItem)
			{
				useSpecialItem = false;
				characterID = swapCharacter.characterID;
				topSpeed = swapCharacter.topSpeed;
				acceleration = swapCharacter.acceleration;
				deceleration = swapCharacter.deceleration;
				airAceleration = swapCharacter.airAceleration;
				skidDeceleration = swapCharacter.skidDeceleration;
				skidThreshold = swapCharacter.skidThreshold;
				gravityStrength = swapCharacter.gravityStrength;
				jumpStrength = swapCharacter.jumpStrength;
				jumpRelease = swapCharacter.jumpRelease;
				climbingSpeed = swapCharacter.climbingSpeed;
				sfxJump = swapCharacter.sfxJump;
				sfxSkid = swapCharacter.sfxSkid;
				sfxIdle = swapCharacter.sfxIdle;
				sfxMove = swapCharacter.sfxMove;
				swapCharacter = swapCharacter.swapCharacter;
				animator.runtimeAnimatorController = FPResources.animator[FPResources.ANIMATOR_BIKECAROL];
				hasSwitchedAnimators = true;
				if (childSprite != null)
					childSprite.childSprite.enabled = false;
				SetPlayerAnimation("Rolling");
				animator.Play("Rolling");
			}
			state = State_InAir;
			Action_PlaySoundUninterruptable(sfxBoostExplosion);
		}
	}

	/// <summary>
	/// Holds the player while energy drains at 0.4 per deltaTime and invincibility stays at 15 or
	/// more. After 4 units of genericTimer it launches using the last direction held. Here
	/// specialAttackDirection is a code (0 up, 1 down, 2 side), and the switch applies a boost only
	/// for those three values.
	/// </summary>
	public void State_Carol_ShadowJumpPt1()
	{
		invincibilityTime = Mathf.Max(invincibilityTime, 15);

		// Drain the energy meter.
		energy -= 0.4f * FPStage.deltaTime;

		// Freeze the player in air momentarily before performing Shadow Jump.
		if (onGround)
		{
			ApplyGroundForces();
			angle = 0;
		}
		else
		{
			// In the air the player hangs in place, but can still turn around.
			velocity.x = 0;
			velocity.y = 0;
			if (input.left)
				direction = FPDirection.FACING_LEFT;
			else if (input.right)
				direction = FPDirection.FACING_RIGHT;
		}

		// Maintain Carol in the launch state until the input is released.
		if (genericTimer < 4)
		{
			// With no direction held, the previous specialAttackDirection stays. Pt2 sets it to 2
			// before chaining back here.
			genericTimer += FPStage.deltaTime;
			// Determine imput direction.
			if (input.up)
				specialAttackDirection = 0;
			else if (input.down)
				specialAttackDirection = 1;
			else if (input.left)
				specialAttackDirection = 2;
			else if (input.right)
				specialAttackDirection = 2;

			// Create sparkle effect around the player.
			SetPlayerAnimation("Rolling");
			animator.speed = 2;
			// A sparkle appears during one unit of every four, placed within 24 of the player on
			// each axis.
			if (Mathf.Repeat(genericTimer, 4) < 1)
				FPStage.CreateStageObject(Sparkle.classID, position.x + Random.Range(-24.0f, 24.0f), position.y + Random.Range(-24.0f, 24.0f));
		}
		else
		{
			// Diagonal speed boost.
			switch (specialAttackDirection)
			{
				case 0:
					if (direction == FPDirection.FACING_LEFT)
						velocity.x = -12;
					else
						velocity.x = 12;
					velocity.y = 12;
					onGround = false;
					break;

				// Downward speed boost.
				case 1:
					if (direction == FPDirection.FACING_LEFT)
						velocity.x = -12;
					else
						velocity.x = 12;
					velocity.y = -12;
					onGround = false;
					break;

				// Horizontal speed boost.
				case 2:
					// On the ground the boost only raises speed. For example, groundVel -25 stays
					// -25 facing left, and -10 becomes -18.
					if (onGround)
					{
						//can't exceed current speed
						if (direction == FPDirection.FACING_LEFT)
							groundVel = Mathf.Min(-18, groundVel);
						else
							groundVel = Mathf.Max(18, groundVel);
					}
					else
					{
						if (direction == FPDirection.FACING_LEFT)
							velocity.x = -18;
						else
							velocity.x = 18;
					}
					break;
			}

			// Launch the player in the direction set.
			FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
			genericTimer = 0;
			state = State_Carol_ShadowJumpPt2;
			attackStats = AttackStats_CarolShadowJump;
			// The sprite stays hidden until Pt2 brings the player back.
			spriteRenderer.enabled = false;
		}
	}

	/// <summary>
	/// genericTimer runs in phases. Up to 15, the player flies invisibly under air physics. The
	/// first update past 15 stops the player, shows the sprite and jumps the timer to 100. From 100
	/// to 110 is a chain window, and past 110 the player falls normally.
	/// </summary>
	public void State_Carol_ShadowJumpPt2()
	{
		ApplyAirForces();
		ApplyGravityForce();
		RotatePlayerUpright();

		// Drain the energy meter.
		energy -= 0.4f * FPStage.deltaTime;

		// Reappear after a fixed time.
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 15 && genericTimer < 100)
		{
			// Warp the player.
			groundVel = 0;
			velocity.x = 0;
			velocity.y = 0;
			SetPlayerAnimation("GuardAir");
			FPStage.CreateStageObject(SmokeBlast.classID, position.x, position.y);
			spriteRenderer.enabled = true;
			// Jumping straight to 100 means the reappear step runs once and the chain window
			// starts on the next update.
			genericTimer = 100;
			combo = false;
		}

		// Allow the player to chain another boost within a short window.
		else if (genericTimer >= 100 && genericTimer <= 110)
		{
			// A chained boost needs energy above 1 and costs 40 more on top of the drain. It also
			// counts toward boostCount.
			if (input.specialPress && energy > 1)
			{
				genericTimer = 0;
				// Set to 2 so a chain with no direction held is a horizontal boost.
				specialAttackDirection = 2;
				boostCount++;
				state = State_Carol_ShadowJumpPt1;
				energy -= 40;
			}
		}
		else if (genericTimer > 110)
		{
			// Regular falling.
			genericTimer = 0;
			state = State_InAir;
		}
	}
}
