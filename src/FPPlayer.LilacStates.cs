/*
 * Per-tick state handlers for Lilac's uppercut, divekick, Dragon Boost and cyclone moves, plus
 * Carol's ground-move input handler, all on the partial FPPlayer. Each State_ method runs while it
 * is assigned to state and hands control to another by assigning state. They share genericTimer as
 * a phase clock: it is advanced by FPStage.deltaTime and reset to 0 on most transitions. Divekick
 * and Dragon Boost each have two phases: Pt1 winds up and sets the launch velocity, and Pt2
 * carries the move. useSpecialItem decides in Pt1 whether Pt2 runs the winged version.
 * Action_Carol_GroundMoves first checks the jump-disc warp, then picks one action from an else-if
 * chain.
 */
using System;
using UnityEngine;

public partial class FPPlayer : FPBase360
{
	/// <summary>
	/// Ground or air physics runs every call, and the move ends only when layer 0's animation has
	/// fully played (normalizedTime reaches 1). It then goes to State_Ground or State_InAir
	/// depending on onGround.
	/// </summary>
	public void State_Lilac_Uppercut()
	{
		if (onGround == true)
		{
			ApplyGroundForces();
			angle = groundAngle;
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();
			Action_Lilac_AirMoves();
			groundAngle = 0f;

			// Water checks.
			if (inWater == true)
			{
				ApplyWaterForces();
				// In water, velocity.y gains 0.1 per time unit after the water forces and is then
				// clamped so the player sinks no faster than -4.5.
				velocity.y += 1f/10f * FPStage.deltaTime;
				if (velocity.y < -4.5f) velocity.y = -4.5f;
			}
		}
		
		// Return to normal.
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			if (onGround == true)
			{
				state = State_Ground;
			}
			else
			{
				SetPlayerAnimation("Jumping", 1f, 0.5f);
				state = State_InAir;
			}
		}
		attackStats = AttackStats_HairWhip;
	}

	/// <summary>
	/// Wind-up phase: half gravity and a fall cap of -24 until genericTimer passes 25, then the
	/// kick launches and Pt2 takes over.
	/// </summary>
	public void State_Lilac_DivekickPt1()
	{
		ApplyAirForces();
		velocity.y += gravityStrength * FPStage.deltaTime * 0.5f;
		if (velocity.y < -24f) velocity.y = -24f;

		quadrant = QUADRANT_FLOOR;
		if (onGround == true)
		{
			jumpAbilityFlag = false;
		}

		if (genericTimer < 25f)
		{
			genericTimer += FPStage.deltaTime;
			SetPlayerAnimation("Rolling", 0f, 0f);
			// Adding 10 once the timer is in [10,20) pushes it past 20, so the voice plays once.
			// For example, 10.3 becomes 20.3, which fails the range test on later calls while
			// still counting up to 25.
			if (genericTimer >= 10f && genericTimer < 20f)
			{
				Action_PlayVoiceArray("HardAttack");
				genericTimer += 10f;
			}
		}
		else
		{
			// The kick keeps any faster existing speed but guarantees at least 3 toward the facing
			// side. Facing left with velocity.x 1 gives min(-1,-3) = -3, and with -6 it gives -8.
			if (direction == FPDirection.FACING_LEFT) velocity.x = Mathf.Min(velocity.x - 2f, -3f);
			else velocity.x = Mathf.Max(velocity.x + 2f, 3f);
			velocity.y -= 5f;
			genericTimer = 0f;
			SetPlayerAnimation("Divekick", 0f, 0f);
			state = State_Lilac_DivekickPt2;
			attackStats = AttackStats_Divekick;
			Action_PlaySoundUninterruptable(sfxDivekick2);
		}
	}

	public void State_Lilac_DivekickPt2()
	{
		ApplyAirForces();
		ApplyGravityForce();
		// Hitstun switches to the Divekick2 pose and holds it for 2 timer units, after which the
		// Divekick animation is restored.
		if (onGround == false)
		{
			if (hitStun > 0f)
			{
				SetPlayerAnimation("Divekick2", 0f, 0f);
				genericTimer = 2f;
				idleTimer = -fightStanceTime;
			}
			else if (genericTimer > 0f)
			{
				genericTimer -= FPStage.deltaTime;
			}
			else if (genericTimer <= 0f)
			{
				SetPlayerAnimation("Divekick", 0f, 0f);
			}

			// Buffer input.
			if (input.attackPress == true) nextAttack = 3;

			// Water checks.
			if (inWater == true)
			{
				ApplyWaterForces();
				// In water, the kick counts as finished once the upward-pointing velocity.y
				// reaches -1 or more.
				if (velocity.y >= -1f) state = State_Ground;
			}
		}
		else
		{
			state = State_Ground;
		}
		
		Action_Lilac_AirMoves();
	}

	/// <summary>
	/// Wind-up for Dragon Boost: keeps at least 15 invincibility, drifts velocity toward zero in
	/// the air and reads the launch direction until genericTimer reaches 30. The next call after
	/// that launches into Pt2.
	/// </summary>
	public void State_Lilac_DragonBoostPt1()
	{
		// Hyperarmor.
		invincibilityTime = Mathf.Max(invincibilityTime, 15f);

		// Animation transition state to prepare for launch.
		if (onGround == true)
		{
			ApplyGroundForces();
			angle = 0f;
		}
		else
		{
			// Slow down in the air.
			if (velocity.x > 0f)
			{
				// Each velocity component moves 0.125 per time unit toward zero; components
				// already at zero are left alone.
				velocity.x -= 0.125f * FPStage.deltaTime;
			}
			else if (velocity.x < 0f)
			{
				velocity.x += 0.125f * FPStage.deltaTime;
			}
			if (velocity.y > 0f)
			{
				velocity.y -= 0.125f * FPStage.deltaTime;
			}
			else if (velocity.y < 0f)
			{
				velocity.y += 0.125f * FPStage.deltaTime;
			}

			// Player has control over plane direction.
			if (input.left == true) direction = FPDirection.FACING_LEFT;
			else if (input.right == true) direction = FPDirection.FACING_RIGHT;
		}
		if (genericTimer < 30f)
		{
			genericTimer += FPStage.deltaTime;

			// Determine launch direction.
			if (input.up == true)
			{
				specialAttackDirection = 0;
			}
			else if (input.down == true)
			{
				specialAttackDirection = 1;
			}
			else if (input.left == true || input.right == true)
			{
				specialAttackDirection = 2;
			}

			// Animation.
			if (currentAnimation != "Wings")
			{
				SetPlayerAnimation("Rolling", 0f, 0f);
				// useSpecialItem is cleared on every wind-up call that is not playing Wings, so
				// the upgraded boost requires the Wings animation to finish.
				useSpecialItem = false;

				// Second wind.
				if (hasSpecialItem == true && input.specialPress == true)
				{
					SetPlayerAnimation("Wings", 0f, 0f);
					// Triggering the wings restarts the wind-up from 0, so the 30-unit window
					// begins again.
					genericTimer = 0f;
					Action_PlaySound(sfxPounce);
					Action_PlayVoice(vaExtra[0]);
				}
			}
			else if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
			{
				// Setting 90 makes the next call fail the < 30 test and launch immediately.
				genericTimer = 90f;
				useSpecialItem = true;
			}

			// Repeat keeps the timer's position within each 4-unit cycle, so a sparkle spawns
			// while that position is below 1. For example, 8.5 maps to 0.5 and spawns one, while
			// 9.5 maps to 1.5 and does not.
			if (Mathf.Repeat(genericTimer, 4f) < 1f)
			{
				FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-24f, 24f), position.y + UnityEngine.Random.Range(-24f, 24f));
			}
		}
		else
		{
			// Override directional controls.
			switch(specialAttackDirection)
			{
				// Up and down launch diagonally at 12 on both axes toward the facing side.
				// Sideways launches at 18, but on the ground it only raises groundVel to at least
				// 18 in magnitude. Any other value matches no case and leaves velocity as it is.
				case 0:
				if (direction == FPDirection.FACING_LEFT) velocity.x = -12f;
				else velocity.x = 12f;
				velocity.y = 12f;
				onGround = false;
				break;

				case 1:
				if (direction == FPDirection.FACING_LEFT) velocity.x = -12f;
				else velocity.x = 12f;
				velocity.y = -12f;
				onGround = false;
				break;

				case 2:
				if (onGround == true)
				{
					if (direction == FPDirection.FACING_LEFT)
						groundVel = Mathf.Min(-18f, groundVel);
					else
						groundVel = Mathf.Max(18f, groundVel);
				}
				else
				{
					if (direction == FPDirection.FACING_LEFT)
					{
						velocity.x = -18f;
						velocity.y = 0f;
					}
					else
					{
						velocity.x = 18f;
						velocity.y = 0f;
					}
				}
				break;
			}

			// Reset state variables.
			BoostFlame boostFlame = (BoostFlame)FPStage.CreateStageObject(BoostFlame.classID, -100f, -100f);
			boostFlame.parentObject = this;
			boostFlame.spriteRenderer.sprite = boostFlame.defaultSprite;
			genericTimer = 0f;

			// Velocity adjustment.
			if (useSpecialItem == true)
			{
				// The winged launch scales the case velocity by 1.5. The up case becomes (±18,
				// 18), and the sideways air case becomes ±27.
				velocity.x *= 1.5f;
				velocity.y *= 1.5f;
				Action_PlaySoundUninterruptable(sfxBigBoostLaunch);
			}
			else
			{
				Action_PlaySoundUninterruptable(sfxBoostLaunch);
			}

			state = State_Lilac_DragonBoostPt2;
			attackStats = AttackStats_Dragonboost;
			screenShake = Mathf.Max(screenShake, 10f);
			// Returning here skips the idle attack stats below, so AttackStats_Dragonboost set
			// above stays in force.
			return;
		}

		attackStats = AttackStats_Idle;
		// During wind-up, attackKnockback.x is negated when facing left, mirroring it for the
		// facing side.
		if (direction == FPDirection.FACING_LEFT)
			attackKnockback.x = -attackKnockback.x;
	}

	public void State_Lilac_DragonBoostPt2()
	{
		// Hyperarmor.
		invincibilityTime = Mathf.Max(invincibilityTime, 15f);
		if (useSpecialItem == true)
			screenShake = Mathf.Max(screenShake, 10f);

		// Both versions drain the same total energy. Normal adds 1 per time unit to the timer and
		// drains 3.4 per unit, so 34 units cost 115.6. Winged adds 0.5 per unit, lasts 68 units
		// and drains 1.7 per unit, also costing 115.6. Neither the timer nor the energy drain
		// advances during hitstun.
		if (genericTimer < 34f)
		{
			if (hitStun <= 0f)
			{
				/// Movement.
				if (useSpecialItem == false) /// Normal jump.
				{
					SetPlayerAnimation("Dragonboost", 0f, 0f);
					energy -= 3.4f * FPStage.deltaTime;
					genericTimer += FPStage.deltaTime;
				}
				else /// Upgraded jump.
				{
					SetPlayerAnimation("Wings_Loop", 0f, 0f);
					energy -= 1.7f * FPStage.deltaTime;
					genericTimer += 0.5f * FPStage.deltaTime;

					// Two fireballs spawn per call in the first 2.5 timer units, 180 degrees apart
					// in wave phase. For example, at timer 1 the wave offsets are 40 and 220, and
					// facing right the xOffsets are -14 and -20.
					if (genericTimer < 2.5f)
					{
						// wave bursts
						BoostFireball firstFireball = (BoostFireball)FPStage.CreateStageObject(BoostFireball.classID, -100f, -100f);
						firstFireball.parentObject = this;
						firstFireball.waveOffset = 0f + (genericTimer * 2) * 20f;
						firstFireball.direction = direction;
						BoostFireball secondFireball = (BoostFireball)FPStage.CreateStageObject(BoostFireball.classID, -100f, -100f);
						secondFireball.parentObject = this;
						secondFireball.waveOffset = 180f + (genericTimer * 2) * 20f;
						secondFireball.direction = direction;
						if (direction == FPDirection.FACING_LEFT)
						{
							firstFireball.xOffset = (genericTimer * 2) * 15f - 16f;
							secondFireball.xOffset = (genericTimer * 2) * 15f - 10f;
						}
						else
						{
							firstFireball.xOffset = (genericTimer * 2) * -15f + 16f;
							secondFireball.xOffset = (genericTimer * 2) * -15f + 10f;
						}
					}
				}
			}

			// MOVEMENT.
			if (onGround == true)
			{
				/// Movement.
				if (direction == FPDirection.FACING_LEFT)
				{
					// These branches enforce a minimum ground speed toward the facing side (24
					// winged, 15 normal) and leave higher speeds untouched.
					if (useSpecialItem == true) /// Upgraded
					{
						if (groundVel > -24f) groundVel = -24f;
					}
					else /// Normal
					{
						if (groundVel > -15f) groundVel = -15f;
					}
				}
				else
				{
					if (useSpecialItem == true) /// Upgraded
					{
						if (groundVel < 24f) groundVel = 24f;
					}
					else /// Normal
					{
						if (groundVel < 15f) groundVel = 15f;
					}
				}

				/// Bounce off walls.
				if (colliderWall != null && onGroundLastFrame == true)
				{
					// On a wall hit while grounded now and last call, the previous ground speed is
					// reversed and direction is toggled by XOR with FACING_RIGHT.
					groundVel = -prevGroundVel;
					direction = direction ^ FPDirection.FACING_RIGHT;
					// Forcing specialPress makes the cancel block at the end of this method run in
					// this same call.
					if (velocity.y == 0f) input.specialPress = true;
					Action_PlaySoundUninterruptable(sfxBoostRebound);
				}

				/// Adjust to the ground.
				velocity.y = 0f;
				angle = groundAngle;
			}
			else
			{
				/// Bounce off walls.
				if (colliderWall != null)
				{
					// In the air, a wall reverses the previous horizontal velocity, and a ceiling
					// reverses only the previous vertical velocity.
					velocity.x = -prevVelocity.x;
					direction = direction ^ FPDirection.FACING_RIGHT;
					if (velocity.y == 0f) input.specialPress = true;
					Action_PlaySoundUninterruptable(sfxBoostRebound);
				}

				/// Bounce off ceilings.
				else if (colliderRoof != null)
				{
					velocity.x = prevVelocity.x;
					velocity.y = -prevVelocity.y;
					Action_PlaySoundUninterruptable(sfxBoostRebound);
				}

				/// Adjust to the air.
				if (velocity.x != 0 && state == State_Lilac_DragonBoostPt2)
				{			
					if (direction == FPDirection.FACING_RIGHT)
					{
						// The sprite angle follows the flight path. Facing left adds 180 so the
						// sprite is not upside down, and Repeat maps the result into [0, 360). For
						// example, (12, 12) facing right gives 45, and (-12, 12) facing left gives
						// 135 + 180 = 315.
						angle = (Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg);
					}
					else
					{
						angle = (Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg) + 180f;
					}
					angle = Mathf.Repeat(angle + 360f, 360f);
				}
			}

			/// Effect.
			if (hitStun <= 0f)
			{
				// Trails spawn while the timer's position in each 2-unit cycle is below 1. Each
				// trail is pushed 9 units backward along the flight angle; the sign differs by
				// facing because facing left already added 180 to the angle. Facing right at angle
				// 0 with velocity.x 18, the trail's velocity.x is 9.
				if (Mathf.Repeat(genericTimer, 2) < 1f)
				{
					BoostFlameTrail boostFlameTrail = (BoostFlameTrail)FPStage.CreateStageObject(BoostFlameTrail.classID, position.x + UnityEngine.Random.Range(-24f, 24f), position.y + UnityEngine.Random.Range(-24f, 24f));
					boostFlameTrail.parentObject = this;
					boostFlameTrail.spriteRenderer.sprite = boostFlameTrail.defaultSprite;
					if (direction == FPDirection.FACING_LEFT)
					{
						boostFlameTrail.velocity.x = velocity.x + (Mathf.Cos(angle * Mathf.Deg2Rad) * 9f);
						boostFlameTrail.velocity.y = velocity.y + (Mathf.Sin(angle * Mathf.Deg2Rad) * 9f);
					}
					else
					{
						boostFlameTrail.velocity.x = velocity.x - (Mathf.Cos(angle * Mathf.Deg2Rad) * 9f);
						boostFlameTrail.velocity.y = velocity.y - (Mathf.Sin(angle * Mathf.Deg2Rad) * 9f);
					}
					boostFlameTrail.angle = angle;
				}
			}
		}

		// EXIT BOOST.
		else
		{
			// BOOST BREAKER.
			if (useSpecialItem == true)
			{
				Action_BoostBreakerShockwave();
			}

			// Reset state variables.
			genericTimer = 0f;
			// Once the timer reaches 34, the boost ends: the winged version fires its shockwave,
			// and the player returns upright to State_InAir.
			angle = 0f;
			SetPlayerAnimation("Jumping", 0.25f, 0.25f);
			state = State_InAir;
		}

		// CANCEL THE BOOST.
		if (input.specialPress == true)
		{
			genericTimer = 0f;
			onGround = false;
			angle = 0f;
			energy *= 0.5f;

			/// Reset animation.
			SetPlayerAnimation("GuardAir", 0f, 0f);
			
			Action_Guard();

			if (useSpecialItem == true)
			{
				/// Add momentum.
				if (velocity.y <= 0f) velocity.y = velocity.y * 0.25f + 12f;
				else velocity.y -= 6f;

				/// Create explosion shockwave.
				Action_BoostBreakerShockwave();
			}
			else
			{
				/// Halve horizontal momentum.
				velocity.x *= 0.5f;

				/// Add momentum.
				if (velocity.y <= 0f) velocity.y = velocity.y * 0.25f + 8f;
				else velocity.y -= 4f;

				/// Screenshake.
				screenShake = Mathf.Max(screenShake, 10f);

				/// Create spark particles.
				for (int i = 0; i < 4; i++)
				{
					// Four sparks fly out at speed 20 on the diagonals 45, 135, 225 and 315
					// degrees.
					Spark spark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
					spark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (i * 90 + 45)) * 20f;
					spark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (i * 90 + 45)) * 20f;
				}
				Action_PlaySoundUninterruptable(sfxBoostExplosion);
			}
			
			/// Create the explosion.
			BoostExplosion boostExplosion = (BoostExplosion)FPStage.CreateStageObject(BoostExplosion.classID, position.x, position.y);
			// The explosion gets half of the player's current knockback and the same enemy
			// invincibility time.
			boostExplosion.attackKnockback.x = attackKnockback.x * 0.5f;
			boostExplosion.attackKnockback.y = attackKnockback.y * 0.5f;
			boostExplosion.attackEnemyInvTime = attackEnemyInvTime;
			boostExplosion.parentObject = this;
			Action_StopVoice();
		}
	}

	/// <summary>
	/// Spinning hover that lasts 80 timer units before returning to State_InAir. On the ground it
	/// still allows moves and the cyclone jump; in the air it allows air moves.
	/// </summary>
	public void State_Lilac_Cyclone()
	{
		if (onGround == true)
		{
			// Jump.
			if (input.jumpPress == true)
				Action_CycloneJump();
			else
			{
				ApplyGroundForces();
				angle = groundAngle;
			}
			Action_Lilac_GroundMoves();
			jumpAbilityFlag = false;
		}
		else
		{
			ApplyAirForces();
			RotatePlayerUpright();
			Action_Lilac_AirMoves();
		}

		// Effect
		if (Mathf.Repeat(genericTimer, 16f) < 1f)
		{
			FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-32f, 32f), position.y + UnityEngine.Random.Range(-24f, 24f));
		}

		// Reset attack direction.
		if (velocity.x < 0f) attackKnockback.x = -attackKnockback.x;

		// Gravity.
		if (input.down == false)
		{
			// Holding down uses plain gravityStrength; otherwise 0.225 is added to it. Either way
			// velocity.y is then clamped to no lower than -24.
			velocity.y += (gravityStrength + 0.225f) * FPStage.deltaTime;
		}
		else 
		{
			velocity.y += gravityStrength * FPStage.deltaTime;
		}
		if (velocity.y < -24f) velocity.y = -24f;

		quadrant = QUADRANT_FLOOR;
		// Holding up in the air limits descent speed: -10 becomes -3.
		if (onGround == false && input.up == true && velocity.y < -3f) velocity.y = -3f;
		if (genericTimer < 80f)
		{			
			genericTimer += FPStage.deltaTime;

			// Cyclone.
			SetPlayerAnimation("Cyclone", 0f, 0f);
			// The child sprite tilts linearly from 20 at timer 0 to -20 at timer 80.
			childSprite.angle = 20 - 0.5f * genericTimer;
			if (animator.speed > 0.25f)
			{
				// Both animators slow while the main one is above 0.25: the main one by 0.01 per
				// time unit and the child at half that rate.
				animator.speed -= FPStage.deltaTime * (1f/100f * 1f);
				childAnimator.speed -= FPStage.deltaTime * (1f/100f * 0.5f);
			}
		}
		else
		{
			genericTimer = 0f;
			SetPlayerAnimation("Jumping", 0.5f, 0.5f);
			state = State_InAir;
		}
	}

	public void Action_Carol_GroundMoves()
	{
		// Warps to the first thrown disc within 320 units that has not been used for a warp yet.
		if (hasSpecialItem == true && input.guardHold == true) /// WARPING WITH JUMPDISCS
		{
			FPBaseObject target = null;
			// FPStage.ForEach walks the stage's CarolJumpDisc objects. The first disc that this
			// player owns, that lies within 320 units and that has not yet been warped to is
			// chosen, and break stops the search there.
			while (FPStage.ForEach(CarolJumpDisc.classID, ref target) == true)
			{
				CarolJumpDisc carolJumpDisc = (CarolJumpDisc)target;
				float dist = Mathf.Sqrt(Mathf.Pow(carolJumpDisc.position.x - position.x, 2) + Mathf.Pow(carolJumpDisc.position.y - position.y, 2));
				if (carolJumpDisc.parentObject == this
				&& Mathf.Abs(dist) < (10*32)
				&& carolJumpDisc.parentHasWarped == false)
				{
					// Let the disc know it will be hanging.
					carolJumpDisc.state = carolJumpDisc.State_Hang;
					carolJumpDisc.genericTimer = carolJumpDisc.hangTime;
					// Marking parentHasWarped keeps this disc from being picked by a later warp.
					carolJumpDisc.parentHasWarped = true;

					// Set up animations.
					SetPlayerAnimation("Rolling", 0f, 0f);
					CarolSpin carolSpin = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100f, -100f);
					carolSpin.parentObject = this;

					// Action.
					genericTimer = 0f;
					// The warp state uses these start and end points and restarts genericTimer
					// from 0.
					jumpDiscStart = new Vector2(position.x, position.y);
					jumpDiscEnd = new Vector2(carolJumpDisc.position.x, carolJumpDisc.position.y);
					state = State_Carol_JumpDiscWarp;
					useSpecialItem = true;
					// Random.Range with ints excludes its upper bound, so the index stays inside
					// vaSpecialB.
					audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialB[UnityEngine.Random.Range(0, vaSpecialB.Length)]);
					break;
				}
			}
		}

		// Jump cancel.
		if (characterID == FPCharacterID.CAROL
		&& state == State_Crouching
		&& input.jumpPress == true)
		{
			// A crouching Carol pressing jump pounces forward at a horizontal speed of at least 12
			// and a vertical speed of at least 4.
			onGround = false;
			SetPlayerAnimation("Pounce", 0f, 0f);
			if (direction == FPDirection.FACING_RIGHT)
				velocity.x = Mathf.Max(velocity.x, 12f);
			else if (direction == FPDirection.FACING_LEFT)
				velocity.x = Mathf.Min(velocity.x, -12f);
			velocity.y = Mathf.Max(velocity.y, 4f);
			state = State_InAir;
			jumpAbilityFlag = true;
			Action_PlaySoundUninterruptable(sfxPounce);
		}

		// Attack.
		else if (input.attackPress == true)
		{
			animator.speed = 1f;

			if (characterID == FPCharacterID.BIKECAROL && input.down == true)
			{
				SetPlayerAnimation("WildClaw", 0f, 0f);
				nextAttack = 1;
				idleTimer = -fightStanceTime;
				state = State_Carol_Punch;
				combo = false;
			}
			else if (state != State_Carol_Punch)
			{
				// A crouch, or standing still with down held, gives the crouch attack with
				// genericTimer started at -20.
				if (state == State_Crouching || (onGround == true && input.down == true && groundVel == 0f))
				{
					SetPlayerAnimation("CrouchAttack", 0f, 0f);
					genericTimer = -20f;
				}

				else if (nextAttack > 1 && nextAttack < 4)
				{
					SetPlayerAnimation("Punch" + nextAttack, 0f, 0f);
					nextAttack++;
				}
				else
				{
					SetPlayerAnimation("Punch1", 0f, 0f);
					nextAttack = 2;
				}

				idleTimer = -fightStanceTime;
				state = State_Carol_Punch;
				combo = false;
			}
		}

		else if (guardTime <= 0f && input.guardPress == true)
		{
			if (characterID == FPCharacterID.BIKECAROL)
			{
				if (direction == FPDirection.FACING_RIGHT)
				{
					// Already moving 12 or more toward the facing side only plays the guard sound;
					// slower speeds get raised to 12 with a launch sound and sparks.
					if (groundVel >= 12f)
					{
						Action_PlaySoundUninterruptable(sfxGuard);
					}
					else
					{
						Action_PlaySoundUninterruptable(sfxBoostLaunch);
						groundVel = Mathf.Max(groundVel, 12f);

						for (int i = 0; i < 3; i++)
						{
							Spark spark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
							// The three sparks fly opposite the facing, at 150, 180 and 210
							// degrees when facing right, and at -30, 0 and 30 degrees when facing
							// left.
							spark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (i * 30f + 150f)) * 20f;
							spark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (i * 30f + 150f)) * 20f;
						}
					}
				}
				else if (direction == FPDirection.FACING_LEFT)
				{
					if (groundVel <= -12f)
					{
						Action_PlaySoundUninterruptable(sfxGuard);
					}
					else
					{
						Action_PlaySoundUninterruptable(sfxBoostLaunch);
						groundVel = Mathf.Min(groundVel, -12f);
						for (int i = 0; i < 3; i++)
						{
							Spark spark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
							spark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (i * 30f - 30f)) * 20f;
							spark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (i * 30f - 30f)) * 20f;
						}
					}
				}
				Action_Guard();

				// Effect.
				GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
				guardFlash.parentObject = this;
				WhiteBurst whiteBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, effectSpawnX, effectSpawnY);
				whiteBurst.scale.x = 0.3f;
				whiteBurst.scale.y = 1.2f;
				// Only this branch sets guardTime, which blocks guard presses until it drops back
				// to 0 or below.
				guardTime = 30f;
			}
			else if (state != State_Carol_JumpDiscWarp)
			{
				animator.speed = 1f;
				// Below speed 3 Carol stops and guards in place. Otherwise GuardRun plays at speed
				// max(1, 0.7 + |velocity.x| × 0.05), so velocity.x 10 gives 1.2 and velocity.x 4
				// stays at 1.
				if (Mathf.Abs(groundVel) < 3f)
				{
					SetPlayerAnimation("Guard", 0f, 0f);
					idleTimer = Mathf.Min(idleTimer, -0f);
					groundVel = 0f;

					FPAudio.PlaySfx(sfxGuard);
				}
				else
				{
					SetPlayerAnimation("GuardRun", 0f, 0f);
					animator.speed = Mathf.Max(1f, 0.7f+Mathf.Abs(velocity.x * 0.05f));
					if (childAnimator != null) childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
					FPAudio.PlaySfx(sfxGuard);
				}
				Action_Guard();

				// Effect.
				GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
				guardFlash.parentObject = this;
			}
		}
		else if (input.specialHold == true)
		{
			// INITIAL BOOST.
			if (state != State_Carol_JumpDiscThrow && energy >= 100f)
			{
				// The boost angle is in degrees. Up or down alone gives ±90, with left or right
				// added it gives ±45, and holding neither or both gives 0.
				if (input.up == true && input.down == false)
				{
					if (input.right == true || input.left == true) /// Diagonal up.
					{
						specialAttackDirection = 45;
					}
					else /// Straight up.
					{
						specialAttackDirection = 90;
					}
				}
				else if (input.down == true && input.up == false)
				{
					if (input.right == true || input.left == true) /// Diagonal down.
					{
						specialAttackDirection = -45;
					}
					else /// Straight down.
					{
						specialAttackDirection = -90;
					}
				}
				else
				{
					specialAttackDirection = 0;
				}

				combo = false;
				genericTimer = 0f;
				idleTimer = -fightStanceTime;
				SetPlayerAnimation("Throw", 0f, 0f);
				if (characterID == FPCharacterID.BIKECAROL) Action_PlaySoundUninterruptable(sfxBoostCharge);
				state = State_Carol_JumpDiscThrow;
			}

			// WARP WITHOUT DRAGON BOOST EFFECT.
			else
			{
				// With too little energy, or during a throw, holding special warps to matching
				// discs like the guard warp, but plays the pounce sound instead of setting
				// useSpecialItem.
				FPBaseObject target = null;
				while (FPStage.ForEach(CarolJumpDisc.classID, ref target) == true)
				{
					CarolJumpDisc carolJumpDisc = (CarolJumpDisc)target;
					float dist = Mathf.Sqrt(Mathf.Pow(carolJumpDisc.position.x - position.x, 2) + Mathf.Pow(carolJumpDisc.position.y - position.y, 2));
					if (carolJumpDisc.parentObject == this
					&& Mathf.Abs(dist) < (10*32)
					&& carolJumpDisc.parentHasWarped == false)
					{
						// Let the disc know it will be hanging.
						carolJumpDisc.state = carolJumpDisc.State_Hang;
						carolJumpDisc.genericTimer = carolJumpDisc.hangTime;
						carolJumpDisc.parentHasWarped = true;

						// Set up animations.
						SetPlayerAnimation("Rolling", 0f, 0f);
						CarolSpin carolSpin = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100f, -100f);
						carolSpin.parentObject = this;

						// Action.
						genericTimer = 0f;
						jumpDiscStart = new Vector2(position.x, position.y);
						jumpDiscEnd = new Vector2(carolJumpDisc.position.x, carolJumpDisc.position.y);
						state = State_Carol_JumpDiscWarp;
						Action_PlaySoundUninterruptable(sfxPounce);
						audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialB[UnityEngine.Random.Range(0, vaSpecialB.Length)]);
					}
				}
			}
		}
		else if (characterID == FPCharacterID.CAROL
		&& input.down == true
		&& state != State_Crouching
		&& state != State_Carol_Roll
		&& Mathf.Abs(groundVel) > 3f)
		{
			// The roll starts only for Carol holding down at a speed above 3, and only when not
			// already crouching or rolling.
			genericTimer = 0f;
			state = State_Carol_Roll;
			Action_PlaySoundUninterruptable(sfxRolling);
		}
	} /// End of function
}
