/*
 * Holds the player's sound helpers, the per-attack stat setters and the movement state methods.
 * The sound helpers play clips on two entries of audioChannel: one indexed by CHANNEL_ATTACKSFX
 * and one by CHANNEL_VOICE. Each AttackStats_ method overwrites the same shared fields
 * (attackPower, attackHitstun, attackEnemyInvTime, attackKnockback, attackSfx), so the values in
 * force are those of the last setter called. The State_ methods hand control to one another by
 * assigning a method to state, and share timers such as genericTimer, idleTimer, pushTimer and
 * skidTimer. The ground, air, look-up, crouching and swimming states dispatch on characterID to
 * character-specific move handlers.
 */
using UnityEngine;
using System;

/*
 * The main player state and associated functions.
 */
public partial class FPPlayer : FPBase360 {

    // Play the carol attack sound.
    public void Action_PlaySoundCarolAttack() {
        // The array is rebuilt on every call. The integer overload of Random.Range excludes its
        // upper bound, so the index is 0, 1 or 2 with equal chance.
        AudioClip[] clips = new AudioClip[3];
        clips[0] = sfxCarolAttack1;
        clips[1] = sfxCarolAttack2;
        clips[2] = sfxCarolAttack3;
        // grab a random clip to play
        int randClip = UnityEngine.Random.Range(0, clips.Length);
        // If the chosen slot is empty, nothing plays this call; no other clip is tried in its
        // place.
        if (clips[randClip] == null)
            return;

        // Unity's overloaded equality reports a destroyed object as null, so this returns once the
        // component has been destroyed.
        if (this == null)
            return;

        // Play the clip.
        audioChannel[CHANNEL_ATTACKSFX].PlayOneShot(clips[randClip]);
    }

    // Stop all sounds.
    public void Action_StopSound() {
        // Only the attack channel is stopped; anything on the voice channel keeps playing.
        audioChannel[CHANNEL_ATTACKSFX].Stop();
    }

    // Play a voice clip.
    public void Action_PlayVoice(AudioClip voiceClip) {
        // If the player is still speaking, then don't play another.
        if (isTalking || voiceClip == null)
            return;

        // Same destroyed-object check as in the attack sound helper, made before either channel is
        // touched.
        if (this == null)
            return;

        // Stop playing the previous clip if it hasn't already.
        audioChannel[CHANNEL_VOICE].Stop();
        // Play the clip.
        audioChannel[CHANNEL_VOICE].PlayOneShot(voiceClip);
    }

    // Play a random voice clip from an array.
    public void Action_PlayVoiceArray(string voiceArray) {
        // Uses the same guards as Action_PlayVoice, with the array name standing in for the clip.
        if (isTalking || voiceArray == null)
            return;

        if (this == null)
            return;

        // The channel is stopped before the name is matched, so a name that matches no case
        // silences the voice without playing anything.
        audioChannel[CHANNEL_VOICE].Stop();

        // Names are matched exactly and are case-sensitive. The variable r is declared in the
        // first case and reused by the later ones, because all sections of a switch share one
        // scope.
        switch (voiceArray) {
            case "Attack":
                int r = UnityEngine.Random.Range(0, vaAttack.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaAttack[r]);
                break;
            case "HardAttack":
                r = UnityEngine.Random.Range(0, vaHardAttack.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaHardAttack[r]);
                break;
            case "SpecialA":
                r = UnityEngine.Random.Range(0, vaSpecialA.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialA[r]);
                break;
            case "SpecialB":
                r = UnityEngine.Random.Range(0, vaSpecialB.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaSpecialB[r]);
                break;
            case "Clear":
                r = UnityEngine.Random.Range(0, vaClear.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaClear[r]);
                break;
            case "ItemGet":
                r = UnityEngine.Random.Range(0, vaItemGet.Length);
                audioChannel[CHANNEL_VOICE].PlayOneShot(vaItemGet[r]);
                break;
        }
    }

    // Stop voice audios.
    public void Action_StopVoice() {
        // Stops only the voice channel, leaving attack sounds alone.
        audioChannel[CHANNEL_VOICE].Stop();
    }

    /*
     * Set player attack variables.
     */

    // Idle
    void AttackStats_Idle() {
        // The idle hit has zero knockback in both axes, so it deals damage and hitstun without
        // pushing the target.
        attackPower = 2.0f;
        attackHitstun = 4.0f;
        attackEnemyInvTime = 5.0f;
        attackKnockback.x = 0;
        attackKnockback.y = 0;
        attackSfx = FPAudio.SFX_ENEMYHIT_BASIC;
    }

    // Lilac Hair Whip
    void AttackStats_HairWhip() {
        attackPower = 3.0f;
        attackHitstun = 4.0f;
        attackEnemyInvTime = 5.0f;
        // Horizontal knockback is 1.5 times the player's horizontal speed, with a floor of 4.5.
        // For example, velocity.x -5 gives 7.5, and velocity.x 2 gives 3, which is raised to 4.5.
        // The sign then comes from facing, not from the velocity.
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT)
            attackKnockback.x = -attackKnockback.x;
        // Half the player's vertical velocity is passed on with its sign kept, so rising hits lift
        // and falling hits push down.
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = FPAudio.SFX_ENEMYHIT_BASIC;
    }

    // Lilac Cyclone
    void AttackStats_Cyclone() {
        attackPower = 2.0f;
        attackHitstun = 3.0f;
        attackEnemyInvTime = 6.0f;
        // There is no facing flip here, so horizontal knockback is never negative: at least 1.5
        // whichever way the player faces.
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 1.5f);
        // On the ground the hit has no vertical knockback; in the air it takes half the vertical
        // velocity.
        if (onGround)
            attackKnockback.y = 0;
        else
            attackKnockback.y = velocity.y * 0.5f;
        attackSfx = 4;
    }

    // Lilac Dragonboost
    void AttackStats_Dragonboost() {
        attackPower = 5.0f;
        attackHitstun = 4.0f;
        attackEnemyInvTime = 6.0f;
        // Same knockback formula as the hair whip, but with higher power and the whack hit sound.
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT)
            attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = FPAudio.SFX_ENEMYHIT_WHACK;
    }

    // Lilac Divekick
    void AttackStats_Divekick() {
        attackPower = 2.0f;
        attackHitstun = 4.0f;
        attackEnemyInvTime = 6.0f;
        // The divekick has no floor and no facing flip, so knockback follows the velocity
        // directly. For example, velocity (6, -10) gives knockback (3, -10).
        attackKnockback.x = velocity.x * 0.5f;
        attackKnockback.y = velocity.y;
        attackSfx = FPAudio.SFX_ENEMYHIT_BASIC;
    }

    // Carol Punch
    void AttackStats_CarolPunch() {
        attackPower = 3.0f;
        attackHitstun = 4.0f;
        attackEnemyInvTime = 5.0f;
        // Same formula and values as the hair whip.
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT)
            attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = FPAudio.SFX_ENEMYHIT_BASIC;
    }

    // Carol Shadow Jump
    void AttackStats_CarolShadowJump() {
        attackPower = 5.0f;
        attackHitstun = 4.0f;
        // Enemy invulnerability is much longer at 15. The 0.5 multiplier means the 4.5 floor wins
        // until the absolute value of velocity.x exceeds 9.
        attackEnemyInvTime = 15.0f;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 0.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT)
            attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = FPAudio.SFX_ENEMYHIT_BASIC;
    }

    // Carol Rolling Attack
    void AttackStats_CarolRoll() {
        attackPower = 2.0f;
        attackHitstun = 3.0f;
        attackEnemyInvTime = 6.0f;
        // The roll's floor is 6, which is exceeded once the absolute value of velocity.x passes 4.
        // For example, velocity.x 5 gives 7.5.
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 6.0f);
        if (direction == FPDirection.FACING_LEFT)
            attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = 7;
    }

    // Milla Ground Attack
    void AttackStats_MillaGroundAttack() {
        attackPower = 3.0f;
        attackHitstun = 4.0f;
        attackEnemyInvTime = 5.0f;
        // Same knockback shape as the other basic ground strikes, with the 4.5 floor and a
        // facing-based sign.
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT)
            attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = FPAudio.SFX_ENEMYHIT_BASIC;
    }

    // Milla Air Attack
    void AttackStats_MillaAirAttack() {
        attackPower = 2.0f;
        // Hitstun and enemy invulnerability are both only 2, the lowest of these setters.
        attackHitstun = 2.0f;
        attackEnemyInvTime = 2.0f;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT)
            attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = 4;
    }

    // Neera Neutral
    void AttackStats_NeeraNeutral() {
        attackPower = 4.0f;
        attackHitstun = 4.0f;
        attackEnemyInvTime = 5.0f;
        // Same knockback as the basic strikes, with power 4.
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 4.5f);
        if (direction == FPDirection.FACING_LEFT)
            attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = FPAudio.SFX_ENEMYHIT_BASIC;
    }

    // Neera Forward
    void AttackStats_NeeraForward() {
        attackPower = 6.0f;
        attackHitstun = 4.0f;
        attackEnemyInvTime = 5.0f;
        // The floor is 7, exceeded only when the absolute value of velocity.x is above about 4.67.
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x * 1.5f), 7.0f);
        if (direction == FPDirection.FACING_LEFT)
            attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = velocity.y * 0.5f;
        attackSfx = FPAudio.SFX_ENEMYHIT_BASIC;
    }

    // Neera Up
    void AttackStats_NeeraUp() {
        attackPower = 3.0f;
        attackHitstun = 3.0f;
        attackEnemyInvTime = 4.0f;
        // Horizontal speed is used unscaled. Vertical knockback adds a fixed 7 upward; for
        // example, velocity.y -2 gives 6.
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x), 4.5f);
        if (direction == FPDirection.FACING_LEFT)
            attackKnockback.x = -attackKnockback.x;
        attackKnockback.y = (velocity.y * 0.5f) + 7.0f;
        attackSfx = 4;
    }

    // Neera Down
    void AttackStats_NeeraDown() {
        attackPower = 10.0f;
        attackHitstun = 5.0f;
        attackEnemyInvTime = 10.0f;
        attackKnockback.x = Mathf.Max(Mathf.Abs(velocity.x), 4.5f);
        if (direction == FPDirection.FACING_LEFT)
            attackKnockback.x = -attackKnockback.x;
        // Vertical knockback adds a fixed 10 downward; for example, velocity.y 4 gives -8. Power
        // 10 is the highest of these setters.
        attackKnockback.y = (velocity.y * 0.5f) - 10.0f;
        attackSfx = FPAudio.SFX_ENEMYHIT_WHACK;
    }

    /*
     * Custom FP Object States.
     */

    public void State_Init()
    {
		// The camera target is claimed only if none is set, so the first player to run this state
		// becomes the camera target.
		if (FPCamera.stageCamera.targetPlayer == null)
			FPCamera.stageCamera.targetPlayer = this;
        // Only the object named "Player 1" is placed at the checkpoint. This runs on every call
        // while in this state, and each call also raises the stored checkpoint y by 1, so the
        // player moves up with it.
        if (name == "Player 1")
        {
            position = FPStage.checkpointPos;
            FPStage.checkpointPos.y += 1;
        }

        // genericTimer accumulates until it passes 8. It is then zeroed so the next state starts
        // with a clean timer, and control passes to State_InAir.
        genericTimer += FPStage.deltaTime;
        if (genericTimer > 8.0f)
        {
            genericTimer = 0;
            state = State_InAir;
        }
    }

    public void State_Ground()
    {
        // pushTimer grows only while a direction is held and ground speed stays below 0.25 in
        // either direction. Any other frame resets it to zero.
        if (input.left || input.right) {
            if (Mathf.Abs(groundVel) < 0.25f) {
                // Player is pressing into a wall.
                // Count push time.
                pushTimer += FPStage.deltaTime;
            }else {
                pushTimer = 0.0f;
            }
        }else {
            pushTimer = 0.0f;
        }
        // Ground forces run before onGround is read, so this frame's movement decides whether the
        // player stays on the ground.
        ApplyGroundForces();
        if (onGround) {
            // The sprite follows the slope only when it is more than 5 degrees from flat either
            // way; tilts inside that band are shown as 0.
            if (groundAngle > 5.0f && groundAngle < 355.0f) {
                angle = groundAngle;
            } else {
                angle = 0.0f;
            }

            // Both jump flags are cleared while grounded, so a jump started from the ground begins
            // with them false.
            jumpReleaseFlag = false;
            jumpAbilityFlag = false;

            // A jump starts on a fresh press, or when a buffered jump is pending and the button is
            // still held.
            if (input.jumpPress ||
                (jumpBuffer > 0.0f && input.jumpHold)) {
                SetPlayerAnimation("Jumping", 0, 0);
                Action_Jump();
            } else if (input.up && groundVel == 0 && currentAnimation != "Sit" && currentAnimation != "Sit_Loop") {
                SetPlayerAnimation("LookUp", 0, 0);
                genericTimer = 0.0f;
                state = State_LookUp;
                idleTimer = 0.0f;
            } else if (input.down && !input.left && !input.right &&
                Mathf.Abs(groundVel) <= 3.0f && currentAnimation != "Sit" && currentAnimation != "Sit_Loop") {
                // Crouching requires down alone, with no horizontal input, and a ground speed of
                // at most 3 in either direction.
                SetPlayerAnimation("Crouching", 0, 0);
                genericTimer = 0.0f;
                state = State_Crouching;
                idleTimer = 0.0f;
            } else {
                // The checks run in priority order: pushing after 2 units of pushTimer, then
                // skidding, then standing still, then moving.
                if (pushTimer >= 2.0f) {
                    SetPlayerAnimation("Pushing", 0, 0);
                    idleTimer = 0.0f;
                } else if (skidTimer > 0.0f) {
                    // skidTimer counts down while skidding. Dust spawns whenever skidTimer modulo
                    // 2.5 is above 1. For example, at 4.0 the remainder is 1.5, so dust spawns; at
                    // 3.0 it is 0.5, so none does. The result is bursts on consecutive frames.
                    skidTimer -= FPStage.deltaTime;
                    SetPlayerAnimation("Skidding", 0, 0);
                    if (Mathf.Repeat(skidTimer, 2.5f) > 1.0f) {
                        // The dust is parented to the player and offset 32 units below its
                        // position, with no velocity and unit scale.
                        Dust dust = (Dust)FPStage.CreateStageObject(Dust.classID, position.x, position.y);
                        dust.parentObject = this;
                        dust.xOffset = 0;
                        dust.yOffset = -32;
                        dust.velocity = new Vector2(0, 0);
                        dust.scale = new Vector3(1, 1, 1);
                    }
                } else if (groundVel == 0.0f) {
                    // Standing still resets the walk/run switch point to topSpeed.
                    runThreshold = topSpeed;
                    // If an idle pose is playing and its clip has finished (normalized time at
                    // least 1), the player returns to Idle. Lilac's child animator is restarted on
                    // its idle loop.
                    if (animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose1") ||
                        animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose2") ||
                        animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose3") ||
                        animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose4")) {
                        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {
                            SetPlayerAnimation("Idle", 0, 0);
                            if (childAnimator != null && characterID == FPCharacterID.LILAC) {
                                childAnimator.Play("Idle_Loop", -1, 0.0f);
                            }
                        }
                    } else if (animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose1") == false &&
                               animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose2") == false &&
                               animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose3") == false &&
                               animator.GetCurrentAnimatorStateInfo(0).IsName("IdlePose4") == false &&
                               currentAnimation != "Sit" && currentAnimation != "Sit_Loop") {
                        // A negative idleTimer means the fighting stance. Milla first plays
                        // FightStance_In and switches to FightStance only once that clip finishes;
                        // other characters go straight to FightStance.
                        if (idleTimer < 0.0f) {
                            if (currentAnimation != "FightStance" && currentAnimation != "FightStance_In" &&
                                characterID == FPCharacterID.MILLA) {
                                SetPlayerAnimation("FightStance_In", 0, 0);
                            } else if (currentAnimation != "FightStance_In" ||
                                       animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {
                                SetPlayerAnimation("FightStance", 0, 0);
                            }
                        } else {
                            // Once idleTimer is no longer negative, the stance ends after its clip
                            // finishes. Non-Milla characters go to Idle; Milla plays
                            // FightStance_Out first and reaches Idle when that finishes.
                            if (idleTimer >= 0.0f && currentAnimation == "FightStance") {
                                if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {
                                    if (characterID != FPCharacterID.MILLA)
                                        SetPlayerAnimation("Idle", 0, 0);
                                    else
                                        SetPlayerAnimation("FightStance_Out", 0, 0);
                                }
                            } else if (currentAnimation == "FightStance_Out") {
                                if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {
                                    SetPlayerAnimation("Idle", 0, 0);
                                }
                            } else if (currentAnimation != "FightStance" && currentAnimation != "FightStance_Out") {
                                // idleTimer accumulates only here, in plain Idle. The child
                                // animator is kept in step by restarting its Idle_Loop at the main
                                // animator's normalized time plus 0.025.
                                SetPlayerAnimation("Idle", 0, 0);
                                idleTimer += FPStage.deltaTime;
                                if (childAnimator != null) {
                                    if (childAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle_Loop")) {
                                        if (!childAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                                            childAnimator.Play("Idle_Loop", -1, animator.GetCurrentAnimatorStateInfo(0).normalizedTime + 0.025f);
                                    }
                                }
                            }
                        }
                    }
                    // After more than 600 units of idling, the next pose number is taken. Numbers
                    // past idlePoses alternate between 1 and 3 by parity. For example, with
                    // idlePoses 4, nextIdlePose 5 gives 1, 6 gives 3 and 7 gives 1. nextIdlePose
                    // is not reset here.
                    if (idleTimer > 600.0f) {
                        idleTimer = 0.0f;
                        nextIdlePose++;
                        int pose = nextIdlePose;
                        if (pose > idlePoses) {
                            if (pose % 2 == 1) {
                                pose = 1;
                            } else {
                                pose = 3;
                            }
                        }
                        SetPlayerAnimation("IdlePose" + pose, 0, 0);
                        if (childAnimator != null)
                            childAnimator.Play("IdlePose" + pose);
                    }

                    // Unless forced rotation is on, angles within 3 degrees of upright snap to 0
                    // while standing.
                    if (mustRotate == false) {
                        if (angle < 3.0f || angle > 357.0f) {
                            angle = 0;
                        }
                    }
                } else {
                    // Moving discards any positive idle count but keeps a negative stance value.
                    idleTimer = Mathf.Min(idleTimer, 0.0f);

                    if (groundVel > 0.0f) {
                        // Facing left while moving right with only right held is a backpedal.
                        // Lilac plays Moonwalk; every other character simply turns to face right.
                        if (direction == FPDirection.FACING_LEFT && input.right == true && input.left == false) {
                            // Backpedal / Moonwalk
                            if (characterID == FPCharacterID.LILAC) {
                                SetPlayerAnimation("Moonwalk", 0, 0);
                                // Animation speed rises 0.125 per unit above topSpeed. For
                                // example, groundVel equal to topSpeed + 4 gives 1.5; below
                                // topSpeed it drops under 1.
                                animator.speed = (1.0f + ((groundVel - topSpeed) * 0.125f));
                                runThreshold = topSpeed - 1.0f;
                            } else {
                                direction = FPDirection.FACING_RIGHT;
                            }
                        } else if(characterID == FPCharacterID.BIKECAROL && input.down) {
                            SetPlayerAnimation("Crouching", 0, 0);
                        } else if (groundVel > 14.0f) {
                            SetPlayerAnimation("TopSpeed", 0, 0);
                        } else if (groundVel < runThreshold) {
                            SetPlayerAnimation("Walking", 0, 0);
                            if (characterID != FPCharacterID.BIKECAROL)
                                animator.speed = 1.0f + groundVel * 0.25f;
                            runThreshold = topSpeed;
                        } else {
                            SetPlayerAnimation("Running", 0, 0);
                            if (characterID != FPCharacterID.BIKECAROL)
                                animator.speed = 1.0f + ((groundVel - topSpeed) * 0.125f);
                            runThreshold = topSpeed - 1.0f;
                        }
                    } else {
                        // Mirror of the rightward branch for negative ground speed, with each
                        // comparison negated.
                        if (direction == FPDirection.FACING_RIGHT && input.left && !input.right) {
                            // Backpedal
                            if (characterID == FPCharacterID.LILAC) {
                                SetPlayerAnimation("Moonwalk", 0, 0);
                                // Negating groundVel makes the speed formula match the rightward
                                // case; for example, groundVel -(topSpeed + 4) gives 1.5.
                                animator.speed = (1.0f + ((-groundVel - topSpeed) * 0.125f));
                                runThreshold = topSpeed - 1.0f;
                            } else {
                                direction = FPDirection.FACING_LEFT;
                            }
                        } else if (characterID == FPCharacterID.BIKECAROL && input.down) {
                            SetPlayerAnimation("Crouching", 0, 0);
                        } else if (groundVel < -14.0f) {
                            SetPlayerAnimation("TopSpeed", 0, 0);
                        } else if (groundVel > -runThreshold) {
                            SetPlayerAnimation("Walking", 0, 0);
                            if (characterID != FPCharacterID.BIKECAROL)
                                animator.speed = 1.0f + groundVel * -0.25f;
                            runThreshold = topSpeed;
                        } else {
                            SetPlayerAnimation("Running", 0, 0);
                            if (characterID != FPCharacterID.BIKECAROL)
                                animator.speed = 1.0f + ((-groundVel - topSpeed) * 0.125f);
                            runThreshold = topSpeed - 1.0f;
                        }
                    }
                }

                // Character moves run after the animation is chosen. BIKECAROL shares Carol's
                // ground moves.
                switch (characterID) {
                    case FPCharacterID.LILAC:
                        Action_Lilac_GroundMoves();
                        break;
                    case FPCharacterID.CAROL:
                        Action_Carol_GroundMoves();
                        break;
                    case FPCharacterID.BIKECAROL:
                        Action_Carol_GroundMoves();
                        break;
                    case FPCharacterID.MILLA:
                        Action_Milla_GroundMoves();
                        break;
                    case FPCharacterID.NEERA:
                        Action_Neera_GroundMoves();
                        break;
                }
            }
        } else {
            // Leaving the ground clears both timers, switches to the air state and applies gravity
            // in this same frame.
            skidTimer = 0.0f;
            pushTimer = 0.0f;
            state = State_InAir;
            ApplyGravityForce();
        }

        // The child animator always ends the frame at the main animator's speed.
        SetChildAnimatorSpeed(animator.speed);
    }

    public void State_InAir() {
        // Air forces and gravity are applied before onGround is checked, so landing is detected
        // from this frame's movement.
        ApplyAirForces();
        ApplyGravityForce();

        if (!onGround) {
            // While a spring launch is rising, animation speed scales with upward speed, capped at
            // 3. For example, velocity.y 6 gives 1.75, and 20 would give 5.25, capped to 3. Once
            // falling, the jump animation takes over.
            if (currentAnimation == "Spring") {
                if (velocity.y < 0.0f) {
                    SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                } else {
                    animator.speed = 0.25f + (velocity.y * 0.25f);
                    if (animator.speed > 3.0f)
                        animator.speed = 3.0f;
                }
            } else {
                // Falling faster than 2 while in water switches to swimming and returns before any
                // air moves run.
                if (inWater && velocity.y < -2.0f) {
                    state = State_Swimming;
                    return;
                }
                // Ground, hanging and stance animations carried into the air are replaced by the
                // jump animation.
                if (currentAnimation == "Walking" || currentAnimation == "Running" || currentAnimation == "TopSpeed" ||
                    currentAnimation == "Moonwalk" || currentAnimation == "Idle" || currentAnimation == "FightStance" ||
                    currentAnimation == "Hanging" || currentAnimation == "Shimmy" || currentAnimation == "Skidding" ||
                    currentAnimation == "ClimbingTop" || currentAnimation == "FightStance_In" || currentAnimation == "FightStance_Out" ||
                    currentAnimation == "AirAttackNeutral_Loop" || currentAnimation == "Crouching") {
                    SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                }
            }
            // Releasing jump while jumpReleaseFlag is set caps upward speed at jumpRelease. For
            // example, velocity.y 10 with jumpRelease 4 becomes 4. Clearing the flag makes the cap
            // apply only once per jump.
            if (input.jumpHold == false && jumpReleaseFlag == true) {
                jumpReleaseFlag = false;
                if (velocity.y > jumpRelease)
                    velocity.y = jumpRelease;
            }

            switch (characterID) {
                case FPCharacterID.LILAC:
                    Action_Lilac_AirMoves();
                    break;
                case FPCharacterID.CAROL:
                    Action_Carol_AirMoves();
                    break;
                case FPCharacterID.BIKECAROL:
                    Action_Carol_AirMoves();
                    break;
                case FPCharacterID.MILLA:
                    Action_Milla_AirMoves();
                    break;
                case FPCharacterID.NEERA:
                    Action_Neera_AirMoves();
                    break;
            }
        } else {
            // Landing clears skidTimer and switches to the ground state; the ground logic starts
            // running from the next state call.
            skidTimer = 0.0f;
            state = State_Ground;
        }
    }

    public void State_LookUp() {
        // Horizontal input is cleared before ground forces run, so the player cannot walk while
        // looking up. Any later code this frame also sees it cleared.
        input.left = false;
        input.right = false;

        ApplyGroundForces();
        if (onGround) {
            // Unlike the ground state, the angle follows the ground with no 5-degree snap.
            angle = groundAngle;
            if (!input.up) {
                genericTimer = 0.0f;
                state = State_Ground;
            } else {
                // After 15 units of holding up, the camera shifts up, but only if this player is
                // its target. The timer stops growing at 15.
                if (genericTimer >= 15.0f) {
                    if (FPCamera.stageCamera.targetPlayer == this) {
                        FPCamera.stageCamera.lookOffsetY = FPCamera.stageCamera.lookUpSize;
                    }
                } else {
                    genericTimer += FPStage.deltaTime;
                }
                if (input.jumpPress) {
                    Action_Jump();
                }
            }

            // Character ground moves run even on the frame the state returns to State_Ground.
            switch (characterID) {
                case FPCharacterID.LILAC:
                    Action_Lilac_GroundMoves();
                    break;
                case FPCharacterID.CAROL:
                    Action_Carol_GroundMoves();
                    break;
                case FPCharacterID.BIKECAROL:
                    Action_Carol_GroundMoves();
                    break;
                case FPCharacterID.MILLA:
                    Action_Milla_GroundMoves();
                    break;
                case FPCharacterID.NEERA:
                    Action_Neera_GroundMoves();
                    break;
            }
        } else {
            // Walking off an edge while looking up goes straight to the air state with the jump
            // animation.
            SetPlayerAnimation("Jumping", 0.5f, 0.5f);
            state = State_InAir;
        }
    }

    public void State_Crouching() {
        // Horizontal input is cleared so crouching holds the player in place.
        input.left = false;
        input.right = false;

        ApplyGroundForces();
        if (onGround) {
            angle = groundAngle;
            if (!input.down) {
                genericTimer = 0;
                state = State_Ground;
            } else {
                // After 60 units of crouching, the camera looks down for its target player. Only
                // Milla keeps counting past 60, and she plays Crouching_Pose once the timer
                // exceeds 180.
                if (genericTimer >= 60.0f) {
                    if (FPCamera.stageCamera.targetPlayer == this) {
                        FPCamera.stageCamera.lookOffsetY = FPCamera.stageCamera.lookDownSize;
                    }

                    if (characterID == FPCharacterID.MILLA) {
                        if (genericTimer > 180.0f && currentAnimation != "Crouching_Pose") {
                            SetPlayerAnimation("Crouching_Pose", 0, 0);
                        } else {
                            genericTimer += FPStage.deltaTime;
                        }
                    }
                } else {
                    genericTimer += FPStage.deltaTime;
                }
                // Carol cannot jump from a crouch. BIKECAROL is a separate id, so it can.
                if (characterID != FPCharacterID.CAROL && input.jumpPress) {
                    Action_Jump();
                }
            }
        } else {
            SetPlayerAnimation("Jumping", 0.5f, 0.5f);
            state = State_InAir;
        }
        // This dispatch sits outside the onGround check, so ground moves still run on the frame
        // the player leaves the ground.
        switch (characterID) {
            case FPCharacterID.LILAC:
                Action_Lilac_GroundMoves();
                break;
            case FPCharacterID.CAROL:
                Action_Carol_GroundMoves();
                break;
            case FPCharacterID.BIKECAROL:
                Action_Carol_GroundMoves();
                break;
            case FPCharacterID.MILLA:
                Action_Milla_GroundMoves();
                break;
            case FPCharacterID.NEERA:
                Action_Neera_GroundMoves();
                break;
        }
    }

    public void State_LadderClimb() {
        // All horizontal motion is cancelled each frame on a ladder. Milla's energy is refilled to
        // 100 while climbing.
        velocity.x = 0;
        angle = 0;

        if (characterID == FPCharacterID.MILLA) {
            energy = 100;
        }

        // Up climbs and down descends, while no vertical input holds still. Pressing down on the
        // ground leaves the ladder instead.
        if (input.up) {
            SetPlayerAnimation("ClimbingUp", 0, 0);
            velocity.y = climbingSpeed;
        } else if (input.down) {
            if (onGround) {
                state = State_Ground;
                return;
            }
            SetPlayerAnimation("ClimbingDown", 0, 0);
            velocity.y = -climbingSpeed;
        } else {
            SetPlayerAnimation("ClimbingIdle", 0, 0);
            velocity.y = 0;
        }
        // onGround is forced false every frame so ground contact cannot end the climb except
        // through the down-input exit.
        onGround = false;

        // Jumping off gives a sideways speed of 2 toward the held direction, or none. With down
        // held, the player drops with zero vertical speed and the air state runs immediately this
        // frame; otherwise a normal jump starts from zero vertical speed.
        if (input.jumpPress) {
            if (input.left) {
                groundVel = -2.0f;
            } else if (input.right) {
                groundVel = 2.0f;
            } else {
                groundVel = 0.0f;
            }

            if (input.down) {
                velocity.y = 0;
                SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                state = new FPObjectState(State_InAir);
                State_InAir();
            } else {
                velocity.y = 0;
                Action_Jump();
            }
        }
    }

    public void State_LadderTop() {
        velocity.x = 0;
        velocity.y = 0;
        groundVel = 0;
        angle = 0;
        onGround = true;
        SetPlayerAnimation("ClimbingTop", 0, 0);
        
        // With a positive deltaTime, the timer exceeds 0 on the first call unless it was negative
        // on entry. The player is then raised by halfHeight, the camera offset is lowered by the
        // same amount to hide the jump, and terrain collision is restored.
        genericTimer += FPStage.deltaTime;
        if (genericTimer > 0) {
            genericTimer = 0;
            position.y += halfHeight;
            FPCamera.stageCamera.lookOffsetY -= halfHeight;
            groundVel = 0;
            terrainCollision = true;
            state = State_Ground;
        } else {
            // Terrain collision stays off only while genericTimer is still not above 0.
            terrainCollision = false;
        }
    }

    public void State_Hanging()
    {
        // Velocity is zeroed, and the position is rebuilt from the gimmick's position plus
        // gimmickOffset, so a moving gimmick carries the player with it.
        velocity.x = 0;
        velocity.y = 0;

        if (characterID == FPCharacterID.MILLA) {
            energy = 100;
        }

        if (targetGimmick != null)
        {
            position.x = targetGimmick.position.x + gimmickOffset.x;
            position.y = targetGimmick.position.y + gimmickOffset.y;
        }

        angle = 0.0f;
        groundAngle = 0.0f;
        if (childAnimator != null) {
            // The child sprite's rotation is reset to match the upright body.
            childSprite.angle = 0;
        }

        if (input.left) {
            direction = FPDirection.FACING_LEFT;
        } else if (input.right) {
            direction = FPDirection.FACING_RIGHT;
        }

        // Shimmying moves the offset 5 units per unit of deltaTime. An edge flag blocks movement
        // in its own direction, and moving away from an edge clears the opposite flag.
        if (input.right && !hangingRightEdge)
        {
            SetPlayerAnimation("Shimmy", 0, 0);
            gimmickOffset.x += 5.0f * FPStage.deltaTime;
            hangingLeftEdge = false;
        }
        else if (input.left && !hangingLeftEdge)
        {
            SetPlayerAnimation("Shimmy", 0, 0);
            gimmickOffset.x -= 5.0f * FPStage.deltaTime;
            hangingRightEdge = false;
        } else {
            SetPlayerAnimation("Hanging", 0, 0);
            if (childAnimator != null) {
                // The child animator's hanging loop is resynced to the main animation's normalized
                // time plus 0.365.
                if (childAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hanging_Loop")) {
                    if (!childAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hanging"))
                        childAnimator.Play("Hanging_Loop", -1, animator.GetCurrentAnimatorStateInfo(0).normalizedTime + 0.365f);
                }
            }
        }
        onGround = false;
        // Jump or guard lets go: the gimmick link is cleared, and sideways speed is set to 2
        // toward the held direction, or 0. Down or guard drops the player with velocity.y -2;
        // otherwise a normal jump starts. barTimer is set to 10 on every release.
        if (input.jumpPress || input.guardPress) {
            targetGimmick = null;
            gimmickOffset = new Vector2(0, 0);
            if (input.left) {
                groundVel = -2.0f;
            } else if (input.right) {
                groundVel = 2.0f;
            } else {
                groundVel = 0.0f;
            }

            if (input.down || input.guardPress) {
                state = State_InAir;
                velocity.y = -2;
                SetPlayerAnimation("Jumping", 0.5f, 0.5f);
            } else {
                Action_Jump();
            }
            barTimer = 10;
        }
    }

    public void State_Swimming() {
        // Water forces are applied on top of air forces each frame, and the player is turned
        // upright.
        ApplyAirForces();
        ApplyWaterForces();
        RotatePlayerUpright();
        SetPlayerAnimation("Swimming", 0, 0);
        // Swim animation speed rises with vertical speed in either direction; for example,
        // velocity.y -4 gives 1.75.
        animator.speed = 0.75f + Mathf.Abs(velocity.y * 0.25f);

        // Air moves stay available while swimming. Touching ground returns to the ground state,
        // and this method has no other exit.
        if (!onGround) {
            switch (characterID) {
                case FPCharacterID.LILAC:
                    Action_Lilac_AirMoves();
                    break;
                case FPCharacterID.CAROL:
                    Action_Carol_AirMoves();
                    break;
                case FPCharacterID.BIKECAROL:
                    Action_Carol_AirMoves();
                    break;
                case FPCharacterID.MILLA:
                    Action_Milla_AirMoves();
                    break;
                case FPCharacterID.NEERA:
                    Action_Neera_AirMoves();
                    break;
            }
        } else {
            state = State_Ground;
        }
    }
}
