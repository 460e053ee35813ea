/*
 * Per-tick state handlers and input helpers for three move sets: a roll, Milla's shield, attack,
 * float and dig, and Neera's attacks and freeze. Each State_ method applies ground or air forces,
 * picks an animation and hands control on by assigning another handler to `state`. The
 * Action_..._GroundMoves and Action_..._AirMoves helpers read input in a fixed priority, create
 * stage objects such as shields, guard flashes and bursts, and enter an attack or guard. The
 * states share genericTimer, combo, nextAttack, idleTimer, energy and millaCubeEnergy, and the
 * animator's normalizedTime decides combo windows and exits.
 */
using UnityEngine;

public partial class FPPlayer : FPBase360
{
	//Individual player states
	public void State_Carol_Roll()
	{
		//Set the rolling animation
		SetPlayerAnimation("Rolling", 0, 0);
		// Attack stats are set again on every tick of the roll. genericTimer counts the time spent
		// rolling, and the exit check further down reads it.
		attackStats = AttackStats_CarolRoll;
		genericTimer += FPStage.deltaTime;

		if (onGround)
		{
			//Apply movement
			Action_Carol_GroundMoves();
			// Animation speed follows ground speed: groundVel 10 gives speed 1.5, and standing
			// still freezes the clip at 0.
			animator.speed = Mathf.Abs(groundVel) * 0.15f;

			if (input.jumpPress)
			{
				Action_SoftJump();
				// After a soft jump the speed is fixed at 2 instead of the speed-based value.
				animator.speed = 2;
			}
			else
			{
				ApplyGroundForces();

				//Adjust to angle
				angle = groundAngle;
			}
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
		}

		// Gives the roll a minimum length. Until genericTimer passes 15, none of the exit
		// conditions apply.
		if (genericTimer > 15)
		{
			// Exits when down is released, when grounded below speed 2, or when falling in the
			// air. For example, grounded at groundVel 1.5 goes to State_Ground even with down
			// still held.
			if (!input.down || (onGround && Mathf.Abs(groundVel) < 2) || (!onGround && velocity.y < 0))
			{
				if (onGround)
				{
					state = State_Ground;
				}
				else
				{
					state = State_InAir;
				}
				// Returning here skips the attack check, so an exit tick cannot also start a
				// punch.
				return;
			}
		}

		if (input.attackPress)
		{
			//neutral attack
			if (characterID == FPCharacterID.BIKECAROL && !onGround)
			{
				SetPlayerAnimation("WildClawAir", 0, 0);
			}
			else
			{
				SetPlayerAnimation("WildClaw", 0, 0);
			}

			// Resets the chain counter and the combo flag before handing over to
			// State_Carol_Punch. idleTimer is pushed below zero by fightStanceTime.
			nextAttack = 1;
			idleTimer = -fightStanceTime;
			state = State_Carol_Punch;
			combo = false;
		}
	}

	public void Action_Milla_GroundMoves()
	{
		if (onGround)
		{
			// Milla's float energy refills to 100 whenever this runs on the ground. Entering a
			// float costs 5, and floating drains it further.
			energy = 100;
		}

		if (input.specialHold && state != State_Milla_Shield)
		{
			// Holding special starts a normal shield. The shield is created at (-100, -100) and
			// linked back to the player through parentObject.
			genericTimer = 0;
			MillaShield shield;
			shield = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100, -100);
			shield.parentObject = this;
			shield.superShield = false;
			// A normal shield gets attackPower 2 and the super shield gets 6.
			shield.attackPower = 2;
			shield.animator.Play("Spawn", -1, 0.0f);
			 //Do not allow sound overlap
			if (state != State_Milla_ShieldRelease)
				Action_PlaySoundUninterruptable(sfxMillaShieldSummon);
			state = State_Milla_Shield;
		}

		if (input.attackPress && state != State_Milla_Dig)
		{
			// Attacking from a crouch starts a dig with genericTimer at 0.3. State_Milla_Dig uses
			// that value as dig strength, setting animation speed from it and decaying it.
			if (state == State_Crouching)
			{
				genericTimer = 0.3f;
				state = State_Milla_Dig;
			}
			else
				if (millaCubeEnergy > 0)
				{
					// Stored cube energy turns the attack into a super shield and spends all of
					// it. Skid and deceleration are zeroed until the shield states set
					// deceleration back.
					genericTimer = 0;
					skidTimer = deceleration = 0;
					MillaShield shield;
					shield = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100, -100);
					shield.parentObject = this;
					shield.superShield = true;
					shield.attackPower = 6;
					shield.animator.Play("SuperShield", -1, 0.0f);
					state = State_Milla_Shield;
					Action_PlayVoiceArray("Attack");
					millaCubeEnergy = 0;
				}
				else
				if (state != State_Milla_Attack)
				{
					// Below speed 4 the ground combo chain is used. Faster than that, the
					// AirAttack clip plays even on the ground.
					if (Mathf.Abs(groundVel) < 4)
					{
						// Up forces Attack3 and down forces Attack2. Otherwise a nextAttack of 2
						// or 3 plays that clip and advances, and anything else restarts at
						// Attack1. Example: Attack1 sets 2, then Attack2 sets 3, then Attack3 sets
						// 4, and 4 falls back to Attack1.
						if (onGround && input.up)
						{
							SetPlayerAnimation("Attack3", 0, 0);
							nextAttack = 4;
							Action_PlayVoiceArray("Attack");
						}
						else if (onGround && input.down)
						{
							SetPlayerAnimation("Attack2", 0, 0);
							nextAttack = 3;
						}
						else if (nextAttack > 1 && nextAttack < 4)
						{
							SetPlayerAnimation("Attack" + nextAttack, 0, 0);
							nextAttack++;
						}
						else
						{
							SetPlayerAnimation("Attack1", 0, 0);
							nextAttack = 2;
						}
					}
					else
						SetPlayerAnimation("AirAttack", 0, 0);

					state = State_Milla_Attack;
					idleTimer = -fightStanceTime;
					combo = false;
					animator.speed = 1;
					// Stops the current sound when an attack starts.
					Action_StopSound();
				}
		}
		else
			if (guardTime <= 0 && input.guardPress)
			{
				// A cube spawn is triggered on every accepted guard press, before the guard
				// itself.
				Action_MillaCubeSpawn();

				// Below speed 3 the guard is standing and stops the player. Faster, the running
				// guard scales animation speed as 0.7 + |velocity.x| × 0.05 with a floor of 1, so
				// velocity.x 10 gives 1.2.
				if (Mathf.Abs(groundVel) < 3)
				{
					SetPlayerAnimation("Guard", 0, 0);
					// Caps idleTimer at 0 without raising a negative value.
					idleTimer = Mathf.Min(idleTimer, 0);
					groundVel = 0;
				}
				else
				{
					SetPlayerAnimation("GuardRun", 0, 0);
					animator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x) * 0.05f);
					childAnimator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x) * 0.05f);
				}
				Action_Guard();

				// A GuardFlash is spawned at the player and parented to it.
				GuardFlash flash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
				flash.parentObject = this;
			}
	}
	/// <summary>
	/// Air priority is special hold, then attack, then float, then guard. The float and guard
	/// checks run as a separate block after the first two.
	/// </summary>
	public void Action_Milla_AirMoves()
	{
		if (input.specialHold)
		{
			if (state != State_Milla_Shield)
			{
				genericTimer = 0;
				MillaShield shield;
				shield = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100, -100);
				shield.parentObject = this;
				shield.superShield = false;
				shield.attackPower = 2;
				shield.animator.Play("Spawn", -1, 0.0f);
				//Do not allow sound overlap
				if (state != State_Milla_ShieldRelease)
					Action_PlaySoundUninterruptable(sfxMillaShieldSummon);
				state = State_Milla_Shield;
			}
		}
		else if (input.attackPress)
		{
				// Same super-shield conversion as on the ground, spending all stored cube energy.
				if (millaCubeEnergy > 0)
				{
					genericTimer = 0;
					skidTimer = deceleration = 0;
					MillaShield shield;
					shield = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100, -100);
					shield.parentObject = this;
					shield.superShield = true;
					shield.attackPower = 6;
					shield.animator.Play("SuperShield", -1, 0);
					state = State_Milla_Shield;
					Action_PlayVoiceArray("Attack");
					millaCubeEnergy = 0;
				}
				else
				if (state != State_Milla_Attack)
				{
					// In the air every plain attack is AirAttack. The ground combo chain is not
					// used here.
					genericTimer = 0;
					idleTimer = -fightStanceTime;
					SetPlayerAnimation("AirAttack", 0, 0);
					
					state = State_Milla_Attack;
					combo = false;
					Action_StopSound();
				}
		}

		//Float last
		if (state != State_Guard && state != State_Milla_Shield &&
			state != State_Milla_Float && state != State_Swimming &&
			!input.down && input.jumpHold && velocity.y <= 0 && energy > 0)
		{
			// Float starts only while jump is held, down is not, the player is at or past the apex
			// (velocity.y <= 0) and energy remains. Entry costs 5 energy. This check follows the
			// attack check, so on the same tick it can replace a state set there, except the
			// shield.
			state = State_Milla_Float;
			genericTimer = 0;
			energy -= 5;
			Action_PlayVoiceArray("SpecialA");
		}
		else if (guardTime <= 0 && input.guardPress && !input.attackPress)
		{
				Action_MillaCubeSpawn();

			SetPlayerAnimation("GuardAir", 0, 0);
			// Same speed formula as the running guard: floor 1, then 0.05 per unit of horizontal
			// speed above 0.7.
			animator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x) * 0.05f);
			childAnimator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x) * 0.05f);
			Action_Guard();

			GuardFlash flash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
			flash.parentObject = this;
		}
	}

	public void State_Milla_Attack()
	{
		// Animation speed is reset each tick because the entry paths leave other values.
		animator.speed = 1;

		if (onGround)
		{
			if (input.jumpPress)
			{
				Action_SoftJump();
			}
			else
			{
				ApplyGroundForces();

				//Adjust to angle
				angle = groundAngle;
			}
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();
			// Variable jump height: releasing jump clips upward speed to jumpRelease once.
			// Clearing jumpReleaseFlag stops it repeating.
			if (!input.jumpHold && jumpReleaseFlag)
			{
				jumpReleaseFlag = false;
				if (velocity.y > jumpRelease)
					velocity.y = jumpRelease;
			}

			// In water an extra 0.3 per deltaTime is added upward, and falling speed is clamped at
			// -4.5.
			if (inWater)
			{
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f)
					velocity.y = -4.5f;
			}
		}

		if (input.attackPress)
		{
			// A press only buffers the next hit once the current clip is half played. Earlier
			// presses are ignored.
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f)
			{
				combo = true;
			}
		}

		if (combo)
		{
			// A buffered hit starts at 95% of the clip, so the chain flows without waiting for the
			// end.
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
			{
				combo = false;

				//You will not get the combo if you get pushed during an attack
				if (Mathf.Abs(groundVel) < 4 && onGround)
				{
					// Chooses the next hit by the same rules as Action_Milla_GroundMoves,
					// continuing the nextAttack count.
					if (onGround && input.up)
					{
						SetPlayerAnimation("Attack3", 0, 0);
						nextAttack = 4;
						Action_PlayVoiceArray("Attack");
					}
					else if (onGround && input.down)
					{
						SetPlayerAnimation("Attack2", 0, 0);
						nextAttack = 3;
					}
					else if (nextAttack > 1 && nextAttack < 4)
					{
						SetPlayerAnimation("Attack" + nextAttack, 0, 0);
						nextAttack++;
					}
					else
					{
						SetPlayerAnimation("Attack1", 0, 0);
						nextAttack = 2;
					}
				}
				else
					SetPlayerAnimation("AirAttack", 0, 0);
			}
		}

		
		// When the clip ends: on the ground, FightStance is played directly on the animator, and
		// on the child animator if one exists, after reactivating it.
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{
			if (onGround)
			{
				state = State_Ground;
				currentAnimation = "FightStance";
				animator.Play("FightStance");
				
				if (childAnimator != null)
				{
					childAnimator.gameObject.SetActive(true);
					childAnimator.Play("FightStance");
				}
			}
			else
			{
				// When landing is not reached, the state falls back to Jumping. The first argument
				// is 1 after AirAttack and 0.5 otherwise.
				if (currentAnimation == "AirAttack")
					SetPlayerAnimation("Jumping",1,0.5f);
				else
					SetPlayerAnimation("Jumping",0.5f, 0.5f);
				state = State_InAir;
			}
		}

		// Stats are chosen after any animation change above, so they match the clip set on this
		// tick.
		if (currentAnimation == "AirAttack")
			attackStats = AttackStats_MillaAirAttack;
		else
			attackStats = AttackStats_MillaGroundAttack;
	}

	public void State_Milla_Shield()
	{
		if (onGround)
		{
			if (input.jumpPress)
			{
				Action_SoftJump();
			}
			else
			{
				// Shielding on the ground fixes deceleration, which also restores it after the
				// super shield zeroed it.
				deceleration = 0.110625f;

				// Ground aim: up alone is 90, up with a side is 45, down is -45, and anything else
				// is 0. There is no straight-down aim on the ground.
				if (input.up && !input.down)
				{
					if (!input.right && !input.left)
					{
						SetPlayerAnimation("Shield_Up90", 1, 1);
						specialAttackDirection = 90;
					}
					else
					{
						SetPlayerAnimation("Shield_Up45", 1, 1);
						specialAttackDirection = 45;
					}
				}
				else if (input.down && !input.up)
				{
					SetPlayerAnimation("Shield_Down45", 1, 1);
					specialAttackDirection = -45;
				}
				else
				{
					SetPlayerAnimation("Shield_Straight", 1, 1);
					specialAttackDirection = 0;
				}

				// Facing follows left and right input. Both are then cleared so ApplyGroundForces
				// does not walk the player while aiming.
				if (input.left)
				{
					direction = FPDirection.FACING_LEFT;
				}
				else if (input.right)
				{
					direction = FPDirection.FACING_RIGHT;
				}

				input.left = input.right = false;


				ApplyGroundForces();

				//Adjust to angle
				angle = groundAngle;
			}
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();

			// Air aim adds straight down (-90). It also uses "Back" clips when velocity.x points
			// against the facing direction. Facing itself is not changed in the air.
			if (input.up && !input.down)
			{
				if (!input.right && !input.left)
				{
					SetPlayerAnimation("AirShield_Up90", 0, 0);
					specialAttackDirection = 90;
				}
				else if ((velocity.x > 0 && direction == FPDirection.FACING_LEFT) ||
					(velocity.x < 0 && direction == FPDirection.FACING_RIGHT))
				{
					SetPlayerAnimation("AirShield_UpBack45", 0, 0);
					specialAttackDirection = 45;
				}
				else
				{
					SetPlayerAnimation("AirShield_Up45", 0, 0);
					specialAttackDirection = 45;
				}
			}
			else if (input.down && !input.up)
			{
				if (!input.right && !input.left)
				{
					SetPlayerAnimation("AirShield_Down90", 0, 0);
					specialAttackDirection = -90;
				}
				else if ((velocity.x > 0 && direction == FPDirection.FACING_LEFT) ||
					(velocity.x < 0 && direction == FPDirection.FACING_RIGHT))
				{
					SetPlayerAnimation("AirShield_DownBack45", 0, 0);
					specialAttackDirection = -45;
				}
				else
				{
					SetPlayerAnimation("AirShield_Down45", 0, 0);
					specialAttackDirection = -45;
				}
			}
			else if ((velocity.x > 0 && direction == FPDirection.FACING_LEFT) ||
				(velocity.x < 0 && direction == FPDirection.FACING_RIGHT))
			{
				SetPlayerAnimation("AirShield_Back", 0, 0);
				specialAttackDirection = 0;
			}
			else
			{
				SetPlayerAnimation("AirShield_Straight", 0, 0);
				specialAttackDirection = 0;
			}
		}

		//Release special
		if (!input.specialHold)
		{
			if (onGround)
			{
				// On release, currentAnimation is blanked and the aim clip is restarted at time 0
				// before SetPlayerAnimation is called with the same name.
				string shieldAnimation = currentAnimation;

				currentAnimation = string.Empty;
				animator.Play(shieldAnimation, -1, 0.0f);
				SetPlayerAnimation(shieldAnimation, 0, 0);
			}
			// directionLock stays on through the release state until its timer expires.
			directionLock = true;
			// genericTimer is not advanced while shielding, so the release state counts from the 0
			// it was given when the shield started.
			state = State_Milla_ShieldRelease;
			idleTimer = -fightStanceTime;
			Action_PlaySoundUninterruptable(sfxMillaShieldFire);
		}
	}

	public void State_Milla_ShieldRelease()
	{
		directionLock = true;
		if (onGround)
		{
			if (input.jumpPress)
			{
				Action_SoftJump();
			}
			else
			{
				// The ground moves run during release, so a new shield, attack or guard can
				// interrupt it. Left and right are cleared afterwards so the player does not
				// steer.
				Action_Milla_GroundMoves();

				//Disallow player control
				input.left = input.right = false;

				//Apply movement
				ApplyGroundForces();

				//Adjust to angle
				angle = groundAngle;
			}
		}
		else
		{
			Action_Milla_AirMoves();
			ApplyAirForces();
			ApplyGravityForce();
		}

		// The timer still runs after the moves above. Once it passes 15 it can overwrite a state
		// those moves chose on this tick.
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 15)
		{
			directionLock = false;
			// Restores the shield's deceleration value, undoing the zero set by a super shield.
			deceleration = 0.110625f;

			if (onGround)
			{
				state = State_Ground;
			}
			else
			{
				state = State_InAir;
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
			}
		}
	}

	public void State_Milla_Float()
	{
		if (!onGround)
		{
			Action_Milla_AirMoves();
			ApplyAirForces();
			ApplyGravityForce();
		}
		else
			onGround = false;

		//Pin downwards velocity
		velocity.y = Mathf.Min(velocity.y + 0.75f, 3.5f);

		// The velocity pin above adds 0.75 per tick, not scaled by deltaTime, and caps at 3.5.
		// From -6 it reaches -3 after four ticks. The Floating clip is set only when it is not
		// already current.
		if (currentAnimation != "Floating")
			SetPlayerAnimation("Floating", 0, 0);

		genericTimer += FPStage.deltaTime;


		// Animation speed ramps from 0.25 by 0.03 per unit of genericTimer and reaches its 1.5 cap
		// near 41.7.
		animator.speed = Mathf.Min(genericTimer * 0.03f + 0.25f, 1.5f);


		// Energy drains 0.9 per deltaTime. Starting from 100, minus 5 for entry, a float lasts
		// about 105.6 units.
		energy -= FPStage.deltaTime * 0.9f;


		// Floating ends when energy runs out or jump is released.
		if (energy <= 0 || !input.jumpHold)
		{
			if (onGround)
			{
				state = State_Ground;
				animator.speed = 1;
			}
			else
			{
				state = State_InAir;
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				animator.speed = 1;
			}
		}
	}

	public void State_Milla_Dig()
	{
		if (onGround)
		{
			// Horizontal input is cleared so digging holds the player in place.
			input.left = input.right = false;

			//Apply movement
			ApplyGroundForces();

			//Adjust to angle
			angle = groundAngle;

			SetPlayerAnimation("Digging", 0, 0);
			// Dig speed follows genericTimer: the entry value 0.3 gives 0.4, capped at 1.
			animator.speed = Mathf.Min(1, genericTimer + 0.1f);

			if (input.jumpPress)
			{
				// A full jump, not the soft jump used elsewhere, cancels the dig.
				Action_Jump();
			}
			else
			if (input.attackPress)
				genericTimer = Mathf.Min(genericTimer + 0.3f, 1);
			else
			if (genericTimer > 0)
				genericTimer -= 0.02f;
			else
			{
				state = State_Crouching;
				SetPlayerAnimation("Crouching_Loop", 0, 0);
			}
			// The ground moves run while digging, but their attack branch is skipped because the
			// state is the dig. Special and guard can still switch state.
			Action_Milla_GroundMoves();
		}
		else
		{
			// Leaving the ground ends the dig.
			state = State_Crouching;
			SetPlayerAnimation("Crouching_Loop", 0, 0);
		}
	}

	/// <summary>
	/// Neera's ground priority is guard, then attack, then special. Special requires energy of at
	/// least 100.
	/// </summary>
	public void Action_Neera_GroundMoves()
	{
		if (guardTime <= 0 && input.guardPress)
		{
			if (Mathf.Abs(groundVel) < 3)
			{
				SetPlayerAnimation("Guard", 0, 0);
				idleTimer = Mathf.Min(idleTimer, 0);
				groundVel = 0;
			}
			else
			{
				SetPlayerAnimation("GuardRun", 0, 0);
				animator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x) * 0.05f);
			}
			Action_Guard();

			GuardFlash flash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
			flash.parentObject = this;
			// Unlike Milla, the guard sound is played here directly.
			FPAudio.PlaySfx(sfxGuard);
		}
		else if (input.attackPress)
		{

			//Crouchy attack
			if (state == State_Crouching && animator.GetCurrentAnimatorStateInfo(0).IsName("Crouching_Loop"))
			{
				SetPlayerAnimation("CrouchAttack", 0, 0);
				genericTimer = 0;
				state = State_Neera_AttackNeutral;
				idleTimer = -fightStanceTime;
				combo = false;
				Action_StopSound();
			}
			//Down attack
			else if (input.down && state != State_Neera_AttackForward)
			{
				SetPlayerAnimation("AttackDown", 0, 0);
				genericTimer = 0;
				state = State_Neera_AttackForward;
				idleTimer = -fightStanceTime;
				combo = false;
				Action_PlayVoiceArray("HardAttack");
				Action_PlaySound(sfxCyclone);
			}
			//Up attack
			else if (input.up && state != State_Neera_AttackForward)
			{
				SetPlayerAnimation("AttackUp", 0, 0);
				genericTimer = 0;
				state = State_Neera_AttackForward;
				idleTimer = -fightStanceTime;
				combo = false;             
			}
			else if (state != State_Neera_AttackNeutral)
			{
				SetPlayerAnimation("AttackNeutral", 0, 0);
				genericTimer = 0;
				state = State_Neera_AttackNeutral;
				idleTimer = -fightStanceTime;
				combo = false;
				Action_StopSound();
			}
		}
		else if (input.specialPress && energy >= 100)
		{

			// Energy is checked but not spent here.
			if (input.up && state != State_Neera_AttackForward)
			{
				SetPlayerAnimation("SpecialUp", 0, 0);
				genericTimer = 0;
				state = State_Neera_AttackForward;
				idleTimer = -fightStanceTime;
				combo = false;             
			}
			//Freeze
			else if (state != State_Neera_Freeze)
			{
				SetPlayerAnimation("Freeze", 0, 0);
				genericTimer = 0;
				state = State_Neera_Freeze;
				idleTimer = -fightStanceTime;
				combo = false;
				Action_StopSound();

				// The voice line is rate-limited: voiceTimer is set to 800 and must fall to 0
				// before it plays again.
				if (voiceTimer <= 0)
				{
					voiceTimer = 800;
					Action_PlayVoiceArray("SpecialA");
				}
			}
		}
	}

	public void Action_Neera_AirMoves()
	{
		// One double jump per airborne period: jumpAbilityFlag blocks repeats until the Neera
		// attack states clear it on the ground. Max keeps a larger upward speed than jumpStrength.
		if (input.jumpPress && velocity.y < jumpStrength && !jumpAbilityFlag && !inWater)
		{
			jumpAbilityFlag = true;
			velocity.y = Mathf.Max(jumpStrength, velocity.y);
			state = State_InAir;
			// currentAnimation is blanked before DoubleJump is set.
			currentAnimation = string.Empty;
			SetPlayerAnimation("DoubleJump", 0, 0);
			genericTimer = 0;
			jumpReleaseFlag = true;

			//Do not allow sound overlap
			Action_PlaySoundUninterruptable(sfxJump);

			//Spawn a jump burst
			WhiteBurst jumpBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y - 24);
			// The burst is spawned 24 below the player and squashed to 1.5 by 0.3.
			jumpBurst.scale.x = 1.5f;
			jumpBurst.scale.y = 0.3f;

		}
		else if (guardTime <= 0 && input.guardPress)
		{
			SetPlayerAnimation("GuardAir", 0, 0);
			animator.speed = Mathf.Max(1, 0.7f + Mathf.Abs(velocity.x) * 0.05f);

			Action_Guard();

			GuardFlash flash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
			flash.parentObject = this;
			FPAudio.PlaySfx(sfxGuard);
		}
		else if (input.attackPress)
		{
			//Down attack
			if (input.down && state != State_Neera_AttackForward)
			{
				SetPlayerAnimation("AirAttackDown", 0, 0);
				genericTimer = 0;
				state = State_Neera_AttackForward;
				idleTimer = -fightStanceTime;
				combo = false;  
				Action_PlayVoiceArray("HardAttack");
				Action_PlaySound(sfxCyclone);
			}
			else if (input.up && state != State_Neera_AttackForward)
			{
				SetPlayerAnimation("AirAttackUp", 0, 0);
				genericTimer = 0;
				state = State_Neera_AttackForward;
				idleTimer = -fightStanceTime;
				combo = false;             
			}
			else if (state != State_Neera_AttackNeutral)
			{
				SetPlayerAnimation("AirAttackNeutral", 0, 0);
				genericTimer = 0;
				state = State_Neera_AttackNeutral;
				idleTimer = -fightStanceTime;
				combo = false;
				Action_StopSound();
			}
		}
		else if (input.specialPress && energy >= 100)
		{

			if (input.up && state != State_Neera_AttackForward)
			{
				SetPlayerAnimation("AirSpecialUp", 0, 0);
				genericTimer = 0;
				state = State_Neera_AttackForward;
				idleTimer = -fightStanceTime;
				combo = false;             
			}
			//Freeze
			else if (state != State_Neera_Freeze)
			{
				SetPlayerAnimation("AirFreeze", 0, 0);
				genericTimer = 0;
				state = State_Neera_Freeze;
				idleTimer = -fightStanceTime;
				combo = false;
				Action_StopSound();

				if (voiceTimer <= 0)
				{
					voiceTimer = 800;
					Action_PlayVoiceArray("SpecialA");
				}
			}
		}
	}

	public void State_Neera_AttackNeutral()
	{
		animator.speed = 1;

		// For the first 2 units of genericTimer no combo or exit checks run.
		genericTimer += FPStage.deltaTime;

		//	Attack each hit
		if (genericTimer > 2)
		{
			// Holding attack, not pressing it, arms the combo once the clip is half played.
			if (!combo && input.attackHold)
			{
				if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f)
				{
					combo = true;
				}
			}
			//See when the player has enough time left in the combo to decide what attack to do
			else if (combo)
			{
				// From 60%: a crouch attack goes to its loop, and a side input waits until 90% for
				// a forward jab. Otherwise a slow grounded attack goes to the ground loop and
				// anything else to the air loop. combo stays true on entry to part 2.
				if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.6f)
				{
					if (currentAnimation == "CrouchAttack")
					{
						SetPlayerAnimation("CrouchAttack_Loop", 0, 0);
						state = State_Neera_AttackNeutralPt2;
					}
					else if (input.right || input.left)
					{
						//Wait until the animation is done to start the jab
						if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
						{
							if (onGround)
								SetPlayerAnimation("AttackForward", 0, 0);
							else
								SetPlayerAnimation("AirAttackForward", 0, 0);
							genericTimer = 0;
							state = State_Neera_AttackForward;
							idleTimer = -fightStanceTime;
							combo = false; 
						}
					}
					else if (Mathf.Abs(groundVel) < 4 && onGround)
					{
						SetPlayerAnimation("AttackNeutral_Loop", 0, 0);
						state = State_Neera_AttackNeutralPt2;
					}
					else
					{
						SetPlayerAnimation("AirAttackNeutral_Loop", 0, 0);
						genericTimer = 0;
						state = State_Neera_AttackNeutralPt2;
					}
				}
			}
			
			//Otherwise, return to a normal state
			if (!combo)
			{
				//Crouching attack animation
				if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
				{
					if (currentAnimation == "CrouchAttack")
					{
						state = State_Crouching;
						currentAnimation = "Crouching";
						animator.Play("Crouching_Loop");
					}
					else if (onGround)
					{
						state = State_Ground;
						currentAnimation = "Idle";
						animator.Play("Idle");
						
						if (childAnimator != null)
						{
							childAnimator.gameObject.SetActive(true);
							childAnimator.Play("Idle");
						}
					}
					else
					{
						if (currentAnimation == "AirAttackNeutral")
							SetPlayerAnimation("Jumping",1,0.5f);
						else
							SetPlayerAnimation("Jumping",0.5f, 0.5f);
						state = State_InAir;
					}
				}
			}
		}

		// Stats are set every tick, after any state change above.
		attackStats = AttackStats_NeeraNeutral;

		if (onGround)
		{
			if (input.jumpPress)
			{
				genericTimer = 0;
				Action_SoftJump();
			}
			else
			{
				ApplyGroundForces();		
				// An extra 2% damping per tick slows ground sliding during the attack.
				groundVel *= 0.98f;

				//Adjust to angle
				angle = groundAngle;

			}
			// Landing clears jumpAbilityFlag, re-enabling the double jump.
			jumpAbilityFlag = false;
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
	}

	public void State_Neera_AttackNeutralPt2()
	{
		animator.speed = 1;

		if (onGround)
		{
			if (input.jumpPress)
			{
				Action_SoftJump();
			}
			else
			if (currentAnimation == "CrouchAttack_Loop")
			{
				// The loop clip is re-asserted each tick with the current normalizedTime. Left and
				// right are cleared so the loop does not walk.
				SetPlayerAnimation("CrouchAttack_Loop", animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0);
				input.left = input.right = false;

				//Apply movement
				ApplyGroundForces();

				//Adjust to angle
				angle = groundAngle;
			}
			else
			{
				SetPlayerAnimation("AttackNeutral_Loop", animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0);
				input.left = input.right = false;

				//Apply movement
				ApplyGroundForces();

				//Adjust to angle
				angle = groundAngle;
			}
			jumpAbilityFlag = false;
		}
		else
		{
			// In the air the air loop clip is set instead, so leaving or landing swaps the loop
			// clip.
			SetPlayerAnimation("AirAttackNeutral_Loop", animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0);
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
		// The loop ends only when attack is released and the clip has reached its end.
		if (!input.attackHold)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
			{
				if (currentAnimation == "CrouchAttack_Loop")
				{
					state = State_Crouching;
					currentAnimation = "Crouching";
					animator.Play("Crouching_Loop");
				}
				else if (onGround)
				{
					// A grounded exit plays Idle directly on the animator, without touching the
					// child animator.
					state = State_Ground;
					currentAnimation = "Idle";
					animator.Play("Idle");
				}
				else
				{
					SetPlayerAnimation("Jumping", 0.5f, 0.5f);
					state = State_InAir;
				}
			}
		}
	}
}
