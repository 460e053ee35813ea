/*
 * Turns player input into per-frame movement and carries out the player's one-shot actions. Button
 * and axis reads fill the input flags. The ground, air, gravity and water force methods turn those
 * flags into changes of groundVel, velocity, direction and angle, each step scaled by
 * FPStage.deltaTime. The jump actions turn groundVel and the ground angle into a free velocity and
 * clear ground contact. The other Action_ methods spawn stage objects tied back to this player
 * through parentObject and faction. Action_SetWaterFlag swaps the movement constants that the
 * force and jump methods read.
 */
using System;
using UnityEngine;

public partial class FPPlayer : FPBase360
{
	/// <summary>
	/// Left and right come from buttons; up and down come from one vertical axis compared with
	/// Controls.sensitivity, so a value inside that dead zone sets neither. Every flag is rewritten
	/// on each call: the Press fields are true only on the frame the button goes down, and the Hold
	/// fields while it stays down.
	/// </summary>
	public void GetInputFromPlayer1()
	{
		if(InputControl.GetButton(Controls.buttons.left))
			input.left = true;
		else input.left = false;
	
		if(InputControl.GetButton(Controls.buttons.right))
			input.right = true;
		else input.right = false;
		
		float inputVert = InputControl.GetAxis(Controls.axes.vertical);
		
		if(inputVert > Controls.sensitivity)
			input.up = true;
		else input.up = false;
		
		if(inputVert < -Controls.sensitivity)
			input.down = true;
		else input.down = false;
		
		input.jumpPress = InputControl.GetButtonDown(Controls.buttons.jump);
		input.jumpHold = InputControl.GetButton(Controls.buttons.jump);
		input.attackPress = InputControl.GetButtonDown(Controls.buttons.attack);
		input.attackHold = InputControl.GetButton(Controls.buttons.attack);
		input.specialPress = InputControl.GetButtonDown(Controls.buttons.special);
		input.specialHold = InputControl.GetButton(Controls.buttons.special);
		input.guardPress = InputControl.GetButtonDown(Controls.buttons.guard);
		input.guardHold = InputControl.GetButton(Controls.buttons.guard);
	}
	
	/// <summary>
	/// Does nothing when aniName is already current, so calling it every frame does not restart the
	/// clip; Action_Jump clears currentAnimation first to force a restart. On a change it resets
	/// speed to 1, disables the attack hitbox and plays the new clip.
	/// </summary>
	public void SetPlayerAnimation(string aniName, float aniPos=0, float aniChildPos=0)
	{
		if(currentAnimation != aniName)
		{
			currentAnimation = aniName;
			animator.speed = 1;
			hbAttack.enabled = false;
			
			// A position of 0 uses the single-argument Play; any other value is passed as
			// normalized time on layer -1, for example 0.5 to start halfway.
			if(aniPos==0)
				animator.Play(aniName);
			else animator.Play(aniName, -1, aniPos);
			
			if(childAnimator != null)
			{
				childAnimator.gameObject.SetActive(true);
				
				// The child animator is shown only when layer 0 has a state with the same name;
				// otherwise its object is deactivated until a later change finds a matching state.
				if(childAnimator.HasState(0, Animator.StringToHash(aniName)))
				{
					childAnimator.speed = 1;
					
					if(aniChildPos==0)
						childAnimator.Play(aniName);
					else childAnimator.Play(aniName, -1, aniChildPos);
				}
				else childAnimator.gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Without a child animator this is a no-op.
	/// </summary>
	public void SetChildAnimatorSpeed(float newSpeed)
	{
		if(childAnimator != null)
			childAnimator.speed = newSpeed;
	}
	
	/// <summary>
	/// While inputLock counts down, input is ignored and only a slope term acts. Otherwise left and
	/// right accelerate or skid, a slope factor is added, speed is capped at 24 either way,
	/// friction acts with no horizontal input, and a slow player on a wall or ceiling is detached
	/// into the air.
	/// </summary>
	void ApplyGroundForces()
	{
		if(inputLock > 0)
		{
			inputLock -= FPStage.deltaTime;
			// Slope term: at groundAngle 30 the sine is 0.5, so groundVel drops by 0.09375 per
			// unit of deltaTime; past 180 degrees the sine is negative and the push reverses.
			groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.1875f * FPStage.deltaTime;
		}
		else
		{
			if(input.left == true)
			{
				if(groundVel > -topSpeed)
				{
					if(groundVel > 0.0f)
					{
						// A skid starts only on the floor quadrant above skidThreshold. The sound
						// plays only when skidTimer was below 1, so holding the skid does not
						// retrigger it, and a skidTimer of 16 keeps the facing unchanged.
						if(quadrant == QUADRANT_FLOOR && groundVel > skidThreshold)
						{
							if(skidTimer < 1)
								Action_PlaySoundUninterruptable(sfxSkid);
							
							skidTimer = 16.0f;
						}
						
						// When the forward speed left is smaller than one skidDeceleration step,
						// velocity flips straight to -skidDeceleration and the skid ends; for
						// example groundVel 0.3 with skidDeceleration 0.5 becomes -0.5.
						if(groundVel < skidDeceleration)
						{
							groundVel = -skidDeceleration;
							skidTimer = 0;
						}
						else groundVel -= skidDeceleration * FPStage.deltaTime;
					}
					else
					{
						groundVel -= acceleration * FPStage.deltaTime;
						skidTimer = 0;
						
						// On the floor below speed 3 the push is nine times acceleration in total,
						// which gives a quick start: with acceleration 0.110625 that is about
						// 0.996 per unit of deltaTime.
						if(quadrant == QUADRANT_FLOOR && groundVel > -3.0f)
							groundVel -= (acceleration * 8) * FPStage.deltaTime;
					}
				}
				// Facing follows the input only when no skid is running and directionLock is off.
				if(skidTimer == 0 && directionLock == false)
					direction = FPDirection.FACING_LEFT;
			}
			
			// Mirror of the left branch with the signs swapped; if both buttons are held, both
			// branches run in turn.
			if(input.right == true)
			{
				if(groundVel < topSpeed)
				{
					if(groundVel < 0.0f)
					{
						if(quadrant == QUADRANT_FLOOR && groundVel < -skidThreshold)
						{
							if(skidTimer < 1)
								Action_PlaySoundUninterruptable(sfxSkid);
							
							skidTimer = 16.0f;
						}
						
						if(groundVel > -skidDeceleration)
						{
							groundVel = skidDeceleration;
							skidTimer = 0;
						}
						else groundVel += skidDeceleration * FPStage.deltaTime;
					}
					else
					{
						groundVel += acceleration * FPStage.deltaTime;
						skidTimer = 0;
						
						if(quadrant == QUADRANT_FLOOR && groundVel < 3.0f)
							groundVel += (acceleration * 8) * FPStage.deltaTime;
					}
				}
				if(skidTimer == 0 && directionLock == false)
					direction = FPDirection.FACING_RIGHT;
			}
			
			// At or beyond topSpeed the stronger slope factor 0.234375 applies, and below it
			// 0.115722, so slopes change a fast runner's speed about twice as much.
			if(groundVel > 0)
			{
				if(groundVel >= topSpeed)
					groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.234375f * FPStage.deltaTime;
				else groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.115722f * FPStage.deltaTime;
				
				if(groundVel > 24)
					groundVel = 24;
			}
			else
			{
				if(groundVel <= -topSpeed)
					groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.234375f * FPStage.deltaTime;
				else groundVel += Mathf.Sin(groundAngle * Mathf.Deg2Rad) * -0.115722f * FPStage.deltaTime;
				
				if(groundVel < -24)
					groundVel = -24;
			}
			
			// Friction and the steep-slope lock act only with no horizontal input, and not in
			// State_Carol_Roll.
			if((input.left == false && input.right == false) && state != new FPObjectState(State_Carol_Roll))
			{
				// On steep slopes, between 45 and 90 or between 270 and 315 degrees, a speed under
				// 3 either way sets inputLock to 30, so the player slides under the slope term
				// alone until it runs out.
				if(groundAngle > 270 && groundAngle < 315)
				{
					if(groundVel > -3f && groundVel < 3f)
					{
						inputLock = 30;
					}
				}
				else if(groundAngle > 45 && groundAngle < 90)
				{
					if(groundVel > -3f && groundVel < 3f)
					{
						inputLock = 30;
					}
				}
				
				// Floor friction is four times deceleration, rising to six times once the speed is
				// at or below 3, and the clamp stops the player at 0 instead of reversing; off the
				// floor, plain deceleration applies.
				if(quadrant == QUADRANT_FLOOR)
				{
					if(groundVel > 0)
					{
						groundVel -= (deceleration * 4f) * FPStage.deltaTime;
						if(groundVel <= 3f)
							groundVel -= (deceleration * 2f) * FPStage.deltaTime;
						if(groundVel < 0)
							groundVel = 0;
					}
					else
					{
						// This branch also runs at exactly 0, where the clamp below holds the
						// speed at 0.
						groundVel += (deceleration * 4f) * FPStage.deltaTime;
						if(groundVel >= -3f)
							groundVel += (deceleration * 2f) * FPStage.deltaTime;
						if(groundVel > 0)
							groundVel = 0;
					}
				}
				else
				{
					if(groundVel > 0)
					{
						groundVel -= deceleration * FPStage.deltaTime;
						if(groundVel < 0)
							groundVel = 0;
					}
					else
					{
						groundVel += deceleration * FPStage.deltaTime;
						if(groundVel > 0)
							groundVel = 0;
					}
				}
			}
			
			//stop movement on walls and ceilings
			if(state == new FPObjectState(State_Lilac_Cyclone))
			{
				// In State_Lilac_Cyclone the band is 120 to 240 degrees instead of the 90 to 270
				// used otherwise, so fewer wall angles detach the player in that state.
				if(groundAngle <= 240 && groundAngle >= 120 && Mathf.Abs(groundVel) < 0.75f)
				{
					// groundVel is projected along the ground direction to give the air velocity;
					// for example groundVel 0.5 at 180 degrees gives velocity (-0.5, 0).
					velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
					velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
					groundAngle = 0f;
					onGround = false;
				}
			}
			else if(groundAngle <= 270 && groundAngle >= 90 && Mathf.Abs(groundVel) < 0.75f)
			{
				velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
				velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
				groundAngle = 0f;
				onGround = false;
			}
		}
	}
	/// <summary>
	/// Applies drag near the top of a rise, then accelerates toward the held direction. The
	/// topSpeed check comes before the push, so one step can pass topSpeed, but speed builds no
	/// further.
	/// </summary>
	void ApplyAirForces()
	{
		// Drag acts only while rising slowly (vertical speed between 0 and 6) and moving faster
		// than 3 sideways. The expression equals velocity.x * 0.03125, so at velocity.x 8 it
		// removes 0.25 per unit of deltaTime.
		if(velocity.y < 6 && velocity.y > 0 && Mathf.Abs(velocity.x) > 3)
		{
			velocity.x -= (velocity.x - velocity.x * 0.96875f) * FPStage.deltaTime;
		}
		
		if(velocity.x > -topSpeed)
		{
			if(input.left == true)
			{
				velocity.x -= airAceleration * FPStage.deltaTime;
				// Below 3 in the pushed direction the air push is three times airAceleration in
				// total; out of water that is 0.22125 * 3, about 0.664 per unit of deltaTime.
				if(velocity.x > -3f)
					velocity.x -= (airAceleration * 2) * FPStage.deltaTime;
				
				if(!directionLock)
					direction = FPDirection.FACING_LEFT;
			}
		}
		else
		{
			// At or past topSpeed the input still turns the player but adds no speed.
			if(input.left == true)
			{
				if(!directionLock)
					direction = FPDirection.FACING_LEFT;
			}
		}
		
		if(velocity.x < topSpeed)
		{
			if(input.right == true)
			{
				velocity.x += airAceleration * FPStage.deltaTime;
				if(velocity.x < 3f)
					velocity.x += (airAceleration * 2) * FPStage.deltaTime;
				
				if(!directionLock)
					direction = FPDirection.FACING_RIGHT;
			}
		}
		else
		{
			if(input.right == true)
			{
				if(!directionLock)
					direction = FPDirection.FACING_RIGHT;
			}
		}
	}
	/// <summary>
	/// Gravity is skipped while hitStun is positive, but the fall cap of -24 still applies. Each
	/// call also sets the quadrant to FLOOR and eases the sprite angle toward upright.
	/// </summary>
	void ApplyGravityForce()
	{
		if(hitStun <= 0f)
		{
			velocity.y += gravityStrength * FPStage.deltaTime;
		}
		
		if(velocity.y < -24)
			velocity.y = -24f;
		
		quadrant = FPQuadrant.FLOOR;
		RotatePlayerUpright();
	}
	/// <summary>
	/// Clears jumpAbilityFlag on every call. Holding down sinks the player at 0.5 per unit of
	/// deltaTime down to -4. Holding up or jump rises toward +4. With no input, upward speed decays
	/// by 0.3 and downward drift grows by 0.05 until it reaches -3.
	/// </summary>
	void ApplyWaterForces()
	{
		jumpAbilityFlag = false;
		
		if(input.down == true)
		{
			velocity.y -= 0.5f * FPStage.deltaTime;
			if(velocity.y < -4f)
				velocity.y = -4f;
		}
		else if(input.up == true || input.jumpHold == true)
		{
			if(velocity.y <= 4f)
			{
				velocity.y += 0.5f * FPStage.deltaTime;
				if(velocity.y > 4f)
					velocity.y = 4f;
			}
			else
			{
				// A rise above 4 is bled off by 0.3 but clamped back to 4, so a fast rise settles
				// at the swim rise speed instead of dropping below it.
				velocity.y -= 0.3f * FPStage.deltaTime;
				if(velocity.y < 4f)
					velocity.y = 4f;
			}
		}
		else
		{
			if(velocity.y > 0)
				velocity.y -= 0.3f * FPStage.deltaTime;
			else velocity.y -= 0.05f * FPStage.deltaTime;
			
			if(velocity.y < -3f)
				velocity.y = -3f;
		}
	}
	/// <summary>
	/// Angles below 180 turn toward 0 and angles from 180 up turn toward 360, by 6 degrees per unit
	/// of deltaTime, each clamped at the upright value; for example 20 becomes 14 and 350 becomes
	/// 356.
	/// </summary>
	void RotatePlayerUpright()
	{
		if(angle < 180f)
		{
			if(angle > 0f)
				angle -= 6f * FPStage.deltaTime;
			if(angle < 0f)
				angle = 0f;
		}
		else
		{
			if(angle < 360f)
				angle += 6f * FPStage.deltaTime;
			if(angle > 360f)
				angle = 360f;
		}
	}
	
	/// <summary>
	/// Drains bonusBarTimer by a fifth of deltaTime. Each time the player is more than 100 units in
	/// straight-line distance from bonusPosition, it drops a SpeedGateTag, and that point becomes
	/// the new reference.
	/// </summary>
	void SpeedGateBonus()
	{
		bonusBarTimer -= FPStage.deltaTime * 0.2f;
		
		float posDifference = Mathf.Sqrt(Mathf.Pow(bonusPosition.x-position.x, 2.0f) + Mathf.Pow(bonusPosition.y-position.y, 2.0f));
		
		if(Mathf.Abs(posDifference) > 100f)
		{
			SpeedGateTag newObject = (SpeedGateTag)FPStage.CreateStageObject(SpeedGateTag.classID, position.x, position.y);
			newObject.parentObject = this;
			newObject.spriteRenderer = newObject.GetComponent<SpriteRenderer>();
			// bonusTags counts up after each drop, so the returnDelay of each tag is 2 more than
			// the last, starting from twice the count at the first drop.
			newObject.returnDelay = bonusTags * 2;
			
			bonusTags++;
			bonusPosition.x = position.x;
			bonusPosition.y = position.y;
		}
	}
	
	/// <summary>
	/// Linear scan of powerups; an empty array gives false.
	/// </summary>
	public bool IsPowerupActive(FPPowerup p)
	{
		if(powerups.Length > 0)
		{
			for(int i = 0; i < powerups.Length; i++)
				if(powerups[i] == p)
					return true;
		}
		return false;
	}
	
	/// <summary>
	/// Launches at right angles to the ground: the vector (0, jumpStrength) is rotated by
	/// groundAngle, and groundVel is added along the ground. On a 90 degree wall with groundVel 2
	/// this gives (-jumpStrength, 2). In the air the angle is forced to 0, so the result is
	/// (groundVel, jumpStrength).
	/// </summary>
	public void Action_Jump()
	{
		if(onGround == false)
			groundAngle = 0f;
		
		float cos = Mathf.Cos(groundAngle * Mathf.Deg2Rad);
		float sin = Mathf.Sin(groundAngle * Mathf.Deg2Rad);
		
		velocity.x = (sin * -jumpStrength) + (cos * groundVel);
		velocity.y = (cos * jumpStrength) + (sin * groundVel);
		
		// Platform velocity is carried into the jump once, then cleared so it is not added again.
		velocity.x += currentPlatformVelocity.x;
		velocity.y += currentPlatformVelocity.y;
		
		currentPlatformVelocity.x = 0f;
		currentPlatformVelocity.y = 0f;
		onGround = false;
		groundAngle = 0f;
		if(inWater == true)
		{
			state = new FPObjectState(State_Swimming);
			SetPlayerAnimation("Swimming", 0f, 0f);
		}
		else
		{
			state = new FPObjectState(State_InAir);
			// Clearing currentAnimation makes SetPlayerAnimation restart Jumping even if it is
			// already playing.
			currentAnimation = "";
			SetPlayerAnimation("Jumping", 0f, 0f);
		}
		skidTimer = 0f;
		pushTimer = 0f;
		genericTimer = 0f;
		// Action_SoftJump and Action_CycloneJump read this flag and clear it on their next call.
		jumpReleaseFlag = true;
		Action_PlaySoundUninterruptable(sfxJump);
	}
	/// <summary>
	/// Gives the same launch as Action_Jump but leaves state and animation alone. In water while
	/// airborne it only sets the vertical speed; airborne out of water, it rotates the current
	/// velocity.x in place of groundVel.
	/// </summary>
	public void Action_SoftJump()
	{
		if(jumpReleaseFlag == true)
		{
			jumpReleaseFlag = false;
			if(velocity.y > jumpRelease)
				velocity.y = jumpRelease;
		}
		
		float cos = Mathf.Cos(groundAngle * Mathf.Deg2Rad);
		float sin = Mathf.Sin(groundAngle * Mathf.Deg2Rad);
		
		if(inWater == true && onGround == false)
			velocity.y = jumpStrength;
		else if(onGround == true)
		{
			velocity.x = (sin * -jumpStrength) + (cos * groundVel);
			velocity.y = (cos * jumpStrength) + (sin * groundVel);
		}
		else
		{
			// velocity.x is copied first because it is overwritten before the y line reads it.
			float velocityX = velocity.x;
			velocity.x = (sin * -jumpStrength) + (cos * velocityX);
			velocity.y = (cos * jumpStrength) + (sin * velocityX);
		}
		
		// During Uppercut the horizontal speed is forced to at least 3 in the facing direction,
		// and the jump sound is skipped; facing right at velocity.x 1 it becomes 3.
		if(currentAnimation == "Uppercut")
		{
			if(direction == FPDirection.FACING_RIGHT)
				velocity.x = Mathf.Max(velocity.x, 3.0f);
			else velocity.x = Mathf.Min(velocity.x, -3.0f);
		}
		else Action_PlaySoundUninterruptable(sfxJump);
		
		velocity.x += currentPlatformVelocity.x;
		velocity.y += currentPlatformVelocity.y;
		
		currentPlatformVelocity.x = 0;
		currentPlatformVelocity.y = 0;
		onGround = false;
		groundAngle = 0;
		
		skidTimer = 0;
		pushTimer = 0;
		genericTimer = 0;
		jumpReleaseFlag = true;
	}
	/// <summary>
	/// Works like the grounded case of Action_SoftJump, with the upward part cut to 70%: on flat
	/// ground with jumpStrength 10.5, velocity.y is 7.35. It never sets jumpReleaseFlag, so after a
	/// call that found it set, the flag stays cleared.
	/// </summary>
	public void Action_CycloneJump()
	{
		if(jumpReleaseFlag == true)
		{
			jumpReleaseFlag = false;
			if(velocity.y > jumpRelease)
				velocity.y = jumpRelease;
		}
		
		float cos = Mathf.Cos(groundAngle * Mathf.Deg2Rad);
		float sin = Mathf.Sin(groundAngle * Mathf.Deg2Rad);
		
		velocity.x = (sin * -jumpStrength) + (cos * groundVel);
		velocity.y = (cos * jumpStrength * 0.7f) + (sin * groundVel);
		
		velocity.x += currentPlatformVelocity.x;
		velocity.y += currentPlatformVelocity.y;
		
		currentPlatformVelocity.x = 0;
		currentPlatformVelocity.y = 0;
		onGround = false;
		groundAngle = 0;
		
		Action_PlaySoundUninterruptable(sfxJump);
	}
	
	/// <summary>
	/// Enters State_Guard. Unless NO_GUARDING is active, it sets flash time 15, guard time 30 and
	/// at least 15 invincibility, keeping any longer invincibility already running.
	/// </summary>
	public void Action_Guard()
	{
		genericTimer = 0f;
		state = new FPObjectState(State_Guard);
		
		if(!IsPowerupActive(FPPowerup.NO_GUARDING))
		{
			flashTime = 15f;
			guardTime = 30f;
			invincibilityTime = Mathf.Max(invincibilityTime, 15f);
		}
	}
	/// <summary>
	/// Fires two big-wave projectiles from the player's position, one up at speed 15 and one down,
	/// each with explodeType NONE and no explode sound, and raises the screen shake to at least 30.
	/// </summary>
	public void Action_BoostBreakerShockwave()
	{
		screenShake = Mathf.Max(screenShake, 30f);
		Action_PlaySoundUninterruptable(sfxBigBoostLaunch);
		
		ProjectileBasic proj1 = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y);
		proj1.velocity.x = 0f;
		proj1.velocity.y = 15f;
		// The Animator component is fetched before its controller is assigned; the second
		// projectile repeats the same setup.
		proj1.animatorController = FPResources.animator[FPResources.ANIMATOR_BIGWAVE];
		proj1.animator = proj1.GetComponent<Animator>();
		proj1.animator.runtimeAnimatorController = proj1.animatorController;
		proj1.direction = direction;
		proj1.angle = 90;
		proj1.explodeType = FPExplodeType.NONE;
		proj1.sfxExplode = null;
		proj1.parentObject = this;
		proj1.faction = faction;
		
		ProjectileBasic proj2 = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y);
		proj2.velocity.x = 0f;
		proj2.velocity.y = -15f;
		proj2.animatorController = FPResources.animator[FPResources.ANIMATOR_BIGWAVE];
		proj2.animator = proj2.GetComponent<Animator>();
		proj2.animator.runtimeAnimatorController = proj2.animatorController;
		proj2.direction = direction;
		proj2.angle = -90;
		proj2.explodeType = FPExplodeType.NONE;
		proj2.sfxExplode = null;
		proj2.parentObject = this;
		proj2.faction = faction;
	}
	
	/// <summary>
	/// Refills millaCubeEnergy to 100 on every call, but creates the MillaMasterCube only while
	/// cubeSpawned is false.
	/// </summary>
	public void Action_MillaCubeSpawn()
	{
		millaCubeEnergy = 100.0f;
		
		if(cubeSpawned == false)
		{
			MillaMasterCube newObject = (MillaMasterCube)FPStage.CreateStageObject(MillaMasterCube.classID, position.x, position.y);
			newObject.parentObject = this;
			cubeSpawned = true;
		}
		
		Action_PlaySoundUninterruptable(sfxMillaCubeSpawn);
	}
	public void Action_MillaShieldSpawn()
	{
		genericTimer = 0f;
		
		// The shield is created at (-100, -100), and setPos moves it once parentObject and the
		// other fields are set.
		MillaShield newObject = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, -100, -100);
		newObject.parentObject = this;
		newObject.superShield = false;
		newObject.attackPower = 2f;
		newObject.animator.Play("Spawn", -1, 0f);
		newObject.setPos();
		Action_PlaySoundUninterruptable(sfxMillaShieldFire);
	}
	
	/// <summary>
	/// Spawns the shot 32 units ahead along angle and 8 units across it, or -8 while
	/// crouch-attacking, moving at 20 along angle and mirrored when facing left. Facing right at
	/// angle 0, it appears at (x+32, y+8) with velocity (20, 0).
	/// </summary>
	public void Action_NeeraProjectile(RuntimeAnimatorController projectileAnimator)
	{
		ProjectileBasic newProjectile;
		
		float extraPos = 8f;
		if(currentAnimation == "CrouchAttack_Loop")
			extraPos = -8f;
		
		if(direction == FPDirection.FACING_LEFT)
		{
			newProjectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x - (Mathf.Cos(Mathf.Deg2Rad * angle) * 32f) + (Mathf.Sin(Mathf.Deg2Rad * angle) * extraPos), position.y + (Mathf.Cos(Mathf.Deg2Rad * angle) * extraPos) - (Mathf.Sin(Mathf.Deg2Rad * angle) * 32));
			newProjectile.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * -20;
			newProjectile.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * -20;
		}
		else
		{
			newProjectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x + (Mathf.Cos(Mathf.Deg2Rad * angle) * 32f) + (Mathf.Sin(Mathf.Deg2Rad * angle) * extraPos), position.y + (Mathf.Cos(Mathf.Deg2Rad * angle) * extraPos) + (Mathf.Sin(Mathf.Deg2Rad * angle) * 32));
			newProjectile.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * 20;
			newProjectile.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * 20;
		}
		
		newProjectile.animatorController = projectileAnimator;
		newProjectile.animator = newProjectile.GetComponent<Animator>();
		newProjectile.animator.runtimeAnimatorController = newProjectile.animatorController;
		
		newProjectile.direction = direction;
		newProjectile.angle = angle;
		newProjectile.explodeType = FPExplodeType.WHITEBURST;
		newProjectile.sfxExplode = null;
		newProjectile.parentObject = this;
		newProjectile.faction = faction;
	}
	/// <summary>
	/// Fires from the player's centre at right angles to angle: at angle 0 the velocity is (0, 16).
	/// It also shakes the screen and scatters one sparkle within 60 units and two sparks.
	/// </summary>
	public void Action_NeeraFreezeRay(RuntimeAnimatorController projectileAnimator)
	{
		ProjectileBasic newProjectile = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, position.x, position.y);
		newProjectile.velocity.x = Mathf.Sin(Mathf.Deg2Rad * angle) * -16f;
		newProjectile.velocity.y = Mathf.Cos(Mathf.Deg2Rad * angle) * 16f;
		newProjectile.animatorController = projectileAnimator;
		newProjectile.animator = newProjectile.GetComponent<Animator>();
		newProjectile.animator.runtimeAnimatorController = newProjectile.animatorController;
		
		newProjectile.direction = direction;
		newProjectile.angle = angle;
		newProjectile.explodeType = FPExplodeType.WHITEBURST;
		newProjectile.sfxExplode = null;
		newProjectile.parentObject = this;
		newProjectile.faction = faction;
		newProjectile.GetComponent<SpriteRenderer>().sortingOrder = 1;
		
		Action_ScreenShake(4f);
		
		FPStage.CreateStageObject(Sparkle.classID, position.x + UnityEngine.Random.Range(-60f, 60f), position.y + UnityEngine.Random.Range(-60f, 60f));
		// Both sparks share one random speed and use mirrored offsets along angle. Each is tilted
		// by a quarter of its offset in degrees (an offset of -40 adds 10 degrees), and each spawn
		// point is moved ahead by one velocity step.
		float sparkPosX = UnityEngine.Random.Range(-60f, -30f);
		float sparkSpeed = UnityEngine.Random.Range(10f, 30f);
		float sparkVelX = Mathf.Sin(Mathf.Deg2Rad * (angle - (sparkPosX * 0.25f))) * -sparkSpeed;
		float sparkVelY = Mathf.Cos(Mathf.Deg2Rad * (angle - (sparkPosX * 0.25f))) * sparkSpeed;
		Spark spark0 = (Spark)FPStage.CreateStageObject(Spark.classID, position.x + (Mathf.Cos(Mathf.Deg2Rad * angle) * sparkPosX) + sparkVelX, position.y + (Mathf.Sin(Mathf.Deg2Rad * angle) * sparkPosX) + sparkVelY);
		spark0.velocity.x = sparkVelX;
		spark0.velocity.y = sparkVelY;
		spark0.scale.x = 0.5f;
		spark0.scale.y = 0.5f;
		
		sparkPosX *= -1;
		sparkVelX = Mathf.Sin(Mathf.Deg2Rad * (angle - (sparkPosX * 0.25f))) * -sparkSpeed;
		sparkVelY = Mathf.Cos(Mathf.Deg2Rad * (angle - (sparkPosX * 0.25f))) * sparkSpeed;
		Spark spark1 = (Spark)FPStage.CreateStageObject(Spark.classID, position.x + (Mathf.Cos(Mathf.Deg2Rad * angle) * sparkPosX) + sparkVelX, position.y + (Mathf.Sin(Mathf.Deg2Rad * angle) * sparkPosX) + sparkVelY);
		spark1.velocity.x = sparkVelX;
		spark1.velocity.y = sparkVelY;
		spark1.scale.x = 0.5f;
		spark1.scale.y = 0.5f;
		
		// Costs 6 energy per shot, and sets hitStun only when none is running, which also pauses
		// gravity in ApplyGravityForce.
		energy -= 6;
		if(hitStun <= 0f)
			hitStun = attackHitstun;
	}
	/// <summary>
	/// Places the freeze shot as Action_NeeraProjectile does, with a fixed offset of 8, at speed 8
	/// along angle. Half the player's horizontal speed is added only when it points the way the
	/// shot goes: facing right at angle 0 with velocity.x 6, the shot moves at 11. All energy is
	/// spent.
	/// </summary>
	public void Action_NeeraFreeze(AudioClip sound)
	{
		NeeraFreeze newFreeze;
		if(direction == FPDirection.FACING_LEFT)
		{
			newFreeze = (NeeraFreeze)FPStage.CreateStageObject(NeeraFreeze.classID, position.x - (Mathf.Cos(Mathf.Deg2Rad * angle) * 32) + (Mathf.Sin(Mathf.Deg2Rad * angle) * 8), position.y + (Mathf.Cos(Mathf.Deg2Rad * angle) * 8) - (Mathf.Sin(Mathf.Deg2Rad * angle) * 32));
			
			newFreeze.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * -8;
			newFreeze.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * -8;
			
			newFreeze.velocity.x += Mathf.Min(0f, velocity.x * 0.5f);
		}
		else
		{
			newFreeze = (NeeraFreeze)FPStage.CreateStageObject(NeeraFreeze.classID, position.x + (Mathf.Cos(Mathf.Deg2Rad * angle) * 32) + (Mathf.Sin(Mathf.Deg2Rad * angle) * 8), position.y + (Mathf.Cos(Mathf.Deg2Rad * angle) * 8) + (Mathf.Sin(Mathf.Deg2Rad * angle) * 32));
			
			newFreeze.velocity.x = Mathf.Cos(Mathf.Deg2Rad * angle) * 8;
			newFreeze.velocity.y = Mathf.Sin(Mathf.Deg2Rad * angle) * 8;
			
			newFreeze.velocity.x += Mathf.Max(0f, velocity.x * 0.5f);
		}
		newFreeze.direction = direction;
		newFreeze.angle = angle;
		newFreeze.gravityStrength = 0f;
		newFreeze.explodeTimer = 120f;
		newFreeze.parentObject = this;
		newFreeze.faction = faction;
		
		energy = 0;
		
		Action_PlaySoundUninterruptable(sound);
	}
	
	/// <summary>
	/// A dashSpeed of 0 halves groundVel and velocity.x as a brake; otherwise the dash speed is
	/// added in the facing direction, to groundVel on the ground or to velocity.x in the air.
	/// </summary>
	public void Action_ForwardDash(float dashSpeed)
	{
		if(dashSpeed == 0f)
		{
			groundVel *= 0.5f;
			velocity.x *= 0.5f;
		}
		else if(direction == FPDirection.FACING_RIGHT)
		{
			if(onGround == true)
				groundVel += dashSpeed;
			else velocity.x += dashSpeed;
		}
		else
		{
			if(onGround == true)
				groundVel -= dashSpeed;
			else velocity.x -= dashSpeed;
		}
	}
	/// <summary>
	/// Only raises the shake, so a weaker request never cuts a stronger shake short.
	/// </summary>
	public void Action_ScreenShake(float intensity)
	{
		screenShake = Mathf.Max(screenShake, intensity);
	}
	/// <summary>
	/// Swaps between the underwater and normal movement constants, keeping air acceleration at
	/// twice ground acceleration. Entering water halves vertical speed; leaving while swimming
	/// turns the player into a jump at speed 9 with jumpAbilityFlag cleared.
	/// </summary>
	public void Action_SetWaterFlag(bool underwater)
	{
		if(underwater)
		{
			acceleration = 0.0853125f;
			airAceleration = acceleration * 2;
			topSpeed = 6.0f;
			jumpStrength = 9.0f;
			jumpRelease = 3.0f;
			
			velocity.y *= 0.5f;
		}
		else
		{
			acceleration = 0.110625f;
			airAceleration = acceleration * 2;
			topSpeed = 7.5f;
			jumpStrength = 10.5f;
			jumpRelease = 4.5f;
			
			if(state == new FPObjectState(State_Swimming))
			{
				state = new FPObjectState(State_InAir);
				velocity.y = 9.0f;
				SetPlayerAnimation("Jumping", 0f, 0f);
				jumpAbilityFlag = false;
			}
		}
		inWater = underwater;
	}
	
	public void Action_PlaySound(AudioClip sfxClip)
	{
		if(sfxClip == null || this == null)
			return;
		
		// CHANNEL_ATTACKSFX is for regular sounds and CHANNEL_SFX for uninterruptable ones; the
		// this == null test catches a destroyed Unity object.
		audioChannel[CHANNEL_ATTACKSFX].PlayOneShot(sfxClip);
	}
	/// <summary>
	/// Has the same guards as Action_PlaySound; PlayOneShot lets several clips overlap on the
	/// channel.
	/// </summary>
	public void Action_PlaySoundUninterruptable(AudioClip sfxClip)
	{
		if(sfxClip == null)
			return;
		
		if(this == null)
			return;
		
		audioChannel[CHANNEL_SFX].PlayOneShot(sfxClip);
	}
}
