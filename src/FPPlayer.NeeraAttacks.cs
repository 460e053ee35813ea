/*
 * Two per-frame state handlers for Neera's attacks move her with ground, air and water physics and
 * decide when the attack animation hands control back to the ground or air state. Both use the
 * same flags shared with the rest of the player: onGround, velocity, jumpReleaseFlag and
 * currentAnimation. The forward attack picks its attack stats from the current animation on every
 * frame. The freeze attack also keeps genericTimer, which must pass 2 before the state may end. A
 * debug label prints position and velocity on screen.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class FPPlayer : FPBase360
{
	public void State_Neera_AttackForward()
	{
		animator.speed = 1;

		// Up specials raise the camera's look offset, but only when the camera is following this
		// player.
		if(currentAnimation == "SpecialUp" || currentAnimation == "AirSpecialUp")
			if(FPCamera.stageCamera.targetPlayer == this)
			    FPCamera.stageCamera.lookOffsetY = FPCamera.stageCamera.lookUpSize;

		if(onGround)
		{
			if(input.jumpPress)
				Action_SoftJump();
			else
			{
				ApplyGroundForces();
				angle = groundAngle;
			}

			// A grounded attack clears jumpAbilityFlag, so the air ability becomes available again
			// after the next jump.
			jumpAbilityFlag = false;
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();

			RotatePlayerUpright();

			// Letting go of jump early caps upward speed at jumpRelease once; clearing the flag
			// keeps later frames from cutting it again.
			if(!input.jumpHold && jumpReleaseFlag)
			{
				jumpReleaseFlag = false;

				if(velocity.y > jumpRelease)
				{
					velocity.y = jumpRelease;
				}
			}

			if(inWater)
			{
				// In water a small upward push of 0.3 per time unit is added, and falls are
				// limited to -4.5.
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;

				if(velocity.y < -4.5f)
					velocity.y = -4.5f;
			}
		}

		// When the clip has played through (normalizedTime 1), the attack ends and the next state
		// depends on whether she is grounded.
		if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{
			if(onGround)
			{
				state = State_Ground;
				currentAnimation = "Idle";
				animator.Play("Idle");

				if(childAnimator != null)
				{
					childAnimator.gameObject.SetActive(true);
					childAnimator.Play("Idle");
				}
			}
			else
			{
				if(currentAnimation == "AirAttackForward")
					SetPlayerAnimation("Jumping", 1, 0.5f);
				else
					SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				state = State_InAir;
			}
		}
        else if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.35f && currentAnimation == "AirAttackForward" && velocity.y < 0)
        {
            // Late in the air attack, falling speed is reduced by 0.4 per time unit up to zero, so
            // a fall of -3 becomes -2.6 and the hero hangs briefly.
            velocity.y = Mathf.Min(velocity.y + 0.4f * FPStage.deltaTime, 0);
        }
		else if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.35f && currentAnimation == "AirAttackForward" && onGround)
		{
			// If an air attack lands before 35% of its clip, it becomes the ground attack at the
			// same point in the clip, so the swing continues instead of restarting.
			SetPlayerAnimation("AttackForward", animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0);
		}

		// The attack stats are chosen again on every frame, so switching clips during the state
		// also changes the stats that are applied.
		if(currentAnimation == "AttackUp" || currentAnimation == "AirAttackUp")
			attackStats = AttackStats_NeeraUp;
		else if(currentAnimation == "AttackDown" || currentAnimation == "AirAttackDown")
			attackStats = AttackStats_NeeraDown;
		else
			attackStats = AttackStats_NeeraForward;
	}

	public void State_Neera_Freeze()
	{
		animator.speed = 1;
		genericTimer += FPStage.deltaTime;

		// The freeze ends only when genericTimer is above 2, combo is false and the clip has
		// finished; if any of these fails, the state continues.
		if(genericTimer > 2 && !combo)
		{
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
			{
				if(onGround)
				{
					state = State_Ground;
					currentAnimation = "Idle";
					animator.Play("Idle");

					if(childAnimator != null)
					{
						childAnimator.gameObject.SetActive(true);
						childAnimator.Play("Idle");
					}
				}
				else
				{
					if(currentAnimation == "AirFreeze")
						SetPlayerAnimation("Jumping", 1, 0.5f);
					else
						SetPlayerAnimation("Jumping", 0.5f, 0.5f);
					state = State_InAir;
				}
			}
		}

		attackStats = AttackStats_NeeraNeutral;

		if(onGround)
		{
			if(input.jumpPress)
			{
				// Jumping resets the timer, so the minimum freeze duration starts again in the
				// air.
				genericTimer = 0;
				Action_SoftJump();
			}
			else
			{
				// Clearing left and right input before the ground forces keeps her from walking
				// during the freeze.
				input.left = false;
				input.right = false;

				ApplyGroundForces();
				angle = groundAngle;
			}
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();

			RotatePlayerUpright();

			if(!input.jumpHold && jumpReleaseFlag)
			{
				jumpReleaseFlag = false;

				if(velocity.y > jumpRelease)
				{
					velocity.y = jumpRelease;
				}
			}

			if(inWater)
			{
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;

				if(velocity.y < -4.5f)
					velocity.y = -4.5f;
			}
		}
	}

	void OnGUI()
	{
		GUI.Label(new Rect(5, 3, 200, 60), string.Format("X:{0:+00000.00;-00.00}  {2:+00.00;-00.00}\nY:{1:+00000.00;-00.00}    {3:+00.00;-00.00}", position.x, position.y, velocity.x, velocity.y));
	}
}
