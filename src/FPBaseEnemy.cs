using UnityEngine;

/// <summary>
/// Base class of the enemies that do not use 360-degree terrain movement. It mirrors FPBase360Enemy.
/// </summary>
public class FPBaseEnemy : FPBaseObject
{
	public FPObjectState state;
	public string faction;

	[Header("Enemy Settings")]
	public float health = 5;
	public bool cannotBeFrozen = false;

	public FPHitBox hbWeakpoint;
	public FPHitBox hbBlock;

	[HideInInspector]
	public float invincibility = 0;
	[HideInInspector]
	public bool frozen = false;
	[HideInInspector]
	public float freezeTimer = 0;
	[HideInInspector]
	public FPChildSprite iceBlock;
	[HideInInspector]
	public FPChildSprite iceBlockBack;

	protected float deathSpinSpeed = 0;

	/// <summary>
	/// These codes are what DamageCheck returns; callers compare against them, so their values must
	/// stay distinct.
	/// </summary>
	protected const int NO_DAMAGE = 0;                                  // constant: enemy did not take damage
	protected const int DAMAGED = 1;                                    // constant: enemy took damage, but not enough to be killed
	protected const int KILLED = 2;                                     // constant: enemy was killed
	protected const int BLOCKED = 3;                                    // constant: enemy blocked an attack
	protected const int FROZEN = 4;                                     // constant: enemy was frozen

	/// <summary>
	/// Checks to see if an enemy has been hit by a projectile
	/// 
	/// Returns: <br />
	/// NO_DAMAGE - nothing happened to the enemy<br />
	/// DAMAGED - the enemy was damaged<br />
	/// KILLED - the enemy was killed<br />
	/// BLOCKED - the enemy blocked an attack<br />
	/// FROZEN - the enemy was frozen
	/// </summary>
	public int DamageCheck()
	{
		FPBaseObject attacker = null;
		// Both centres are offsets in the same space as position, taken from the middle of each
		// hitbox; a hitbox spanning left -10 to right 30 puts the centre 10 units right of
		// position.
		Vector2 attackSpriteCenter = new Vector2(position.x + ((hbWeakpoint.left + hbWeakpoint.right) * 0.5f), position.y + ((hbWeakpoint.bottom + hbWeakpoint.top) * 0.5f));		// find sprite center of attack hitbox
		Vector2 touchSpriteCenter = new Vector2(position.x + ((hbBlock.left + hbBlock.right) * 0.5f), position.y + ((hbBlock.bottom + hbBlock.top) * 0.5f));					// find sprite center of touch hitbox

		#region Check collision with special weapons

		#region "BoostFireball" super fireball

		// This loop runs before the invincibility check below, so the super fireball can hit or be
		// blocked even while invincibility is above 0.
		while (FPStage.ForEach(BoostFireball.classID, ref attacker) == true)
		{
			BoostFireball b = (BoostFireball)attacker;

			if (FPCollision.CheckOOBB(this, hbWeakpoint, attacker, b.hbTouch) == true)					// hit weakpoint
			{
				invincibility = b.attackEnemyInvTime;															// set invincibility
				health -= b.attackPower;																		// deduct health
				b.enemyCollision = true;																		// enemy was hit

				// The spark sits one third of the way from the hitbox centre toward the fireball,
				// (fireball + 2 * centre) / 3, then jitters by up to 10 units; with the fireball
				// at x 30 and the centre at x 0 it lands near x 10.
				FPStage.CreateStageObject(HitSpark.classID, ((b.position.x + attackSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f), ((b.position.y + attackSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f));	// spawn hit spark

				if (health <= 0)																// enemy is killed
				{
					velocity.y = 4.5f + b.attackKnockback.y;													// apply knockback
					velocity.x = b.attackKnockback.x;
					// An enemy killed this way stays active so its death spin keeps running even
					// after it moves off screen.
					activationMode = FPActivationMode.ALWAYS_ACTIVE;										// make sure enemy always processes, to prevent soft lock when enemy spins to offscreen location

					// The spin magnitude is at least 8 and otherwise 1.5 times the horizontal
					// knockback, so knockback 4 gives 8 and knockback 10 gives 15; the minus sign
					// fixes the spin direction for this attack type.
					deathSpinSpeed = -Mathf.Max(Mathf.Abs(b.attackKnockback.x * 1.5f), 8);					// enemy will always spin backwards

					DestroyIceBlock();																		// destroy ice block if one exists

					return KILLED;																			// return enemy was killed
				}
				else
				{
					FPAudio.PlaySfx (FPAudio.SFX_ENEMYHIT_BASIC);	// play hit sound
					return DAMAGED;																			// return enemy was hit
				}
			}
			else if (FPCollision.CheckOOBB(this, hbBlock, attacker, b.hbTouch) == true)					// hit attack block
			{
				invincibility = b.attackEnemyInvTime;															// set invincibility
				b.enemyCollision = true;																		// enemy was hit

				FPStage.CreateStageObject(HitBlock.classID, ((b.position.x + touchSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f), ((b.position.y + touchSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f));		// spawn block spark

				return BLOCKED;																					// return enemy blocked attack
			}
		}

		#endregion

		#region Invincibility check

		// Every attack type checked after this point is ignored while invincibility is above 0.
		if (invincibility > 0)			// return if we're invincible
		{
			return NO_DAMAGE;	
		}

		#endregion

		#region "ItemBox" Pellerator green box

		// The lookup by type name lets the loop be skipped entirely when no item box is on the
		// stage.
		if (FPStage.FindObjectType("ItemBox") > -1)		// one or more boxes exist
		{
			// attacker is reset before each ForEach so iteration starts from the first object of the
			// next class rather than from the last object of the previous one.
			attacker = null;
			while (FPStage.ForEach(ItemBox.classID, ref attacker) == true)
			{
				ItemBox b = (ItemBox)attacker;

				if (FPCollision.CheckOOBB(this, hbWeakpoint, attacker, b.hbAttack) == true)					// hit weakpoint
				{
					// Item box hits use fixed invincibility and damage instead of values carried
					// by the attacker.
					invincibility = 15;																				// set invincibility
					health -= 20;																					// deduct health

					FPStage.CreateStageObject(HitSpark.classID, ((b.position.x + attackSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f), ((b.position.y + attackSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f));	// spawn hit spark

					if (health <= 0)																		// enemy is killed
					{
						// Knockback points away from the box along the offset between the two
						// positions, clamped to the range -10 to 10 on each axis; an offset of 25
						// gives 10 and an offset of -3 gives -3.
						velocity.y = Mathf.Max(-10, Mathf.Min(position.y - b.position.y, 10));				// apply knockback
						velocity.x = Mathf.Max(-10, Mathf.Min(position.x - b.position.x, 10));

						// Unlike most other kills, spin speed here comes from the box's velocity
						// rather than from an attack knockback value.
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(b.velocity.x * 1.5f), 8);						// enemy will always spin backwards

						DestroyIceBlock();																		// destroy ice block if one exists

						return KILLED;																			// return enemy was killed
					}																						
					else																					// hit but not killed
					{
						FPAudio.PlaySfx(FPAudio.SFX_ENEMYHIT_WHACK);			// play hit sound
						return DAMAGED;																			// return enemy was hit
					}
				}
				else if (FPCollision.CheckOOBB(this, hbBlock, attacker, b.hbAttack))						// hit attack block
				{
					invincibility = 15;																			// set invincibility

					FPStage.CreateStageObject(HitBlock.classID, ((b.position.x + touchSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f), ((b.position.y + touchSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f));														// spawn block spark

					return BLOCKED;																				// return enemy blocked attack
				}
			}
		}

		#endregion

		#region "BoostNeera" Neera blue fireball

		attacker = null;
		while (FPStage.ForEach(NeeraFreeze.classID, ref attacker) == true)
		{
			NeeraFreeze f = (NeeraFreeze)attacker;

			// A freezable enemy counts a touch on either hitbox as a hit; an enemy that cannot be
			// frozen only counts the weakpoint here.
			if (FPCollision.CheckOOBB(this, hbWeakpoint, attacker, f.hbTouch) || (cannotBeFrozen == false && FPCollision.CheckOOBB(this, hbBlock, attacker, f.hbTouch)) == true)		// hit weakpoint or touch hitbox (if the enemy can be frozen)
			{
				invincibility = f.attackEnemyInvTime;															// set invincibility
				f.enemyCollision = true;																		// enemy was hit

				FPStage.CreateStageObject(HitSpark.classID, ((f.position.x + attackSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f), ((f.position.y + attackSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f));	// spawn hit spark

				// An enemy that cannot be frozen takes normal damage from the freeze shot instead.
				if (cannotBeFrozen == true)				// damage the enemy instead
				{
					health -= f.attackPower;							// lower enemy health

					if (health <= 0)	// enemy is killed
					{
						velocity.y = 4.5f + f.attackKnockback.y;			// apply knockback
						velocity.x = f.attackKnockback.x;
						activationMode = FPActivationMode.ALWAYS_ACTIVE;	// make sure enemy always processes, to prevent soft lock when enemy spins to offscreen location

						deathSpinSpeed = -Mathf.Max(Mathf.Abs(f.attackKnockback.x * 1.5f), 8);					// enemy will always spin backwards

						DestroyIceBlock();						// destroy ice block if one exists

						return KILLED;						// return enemy was killed
					}
					else                    // hit but not killed
					{
						FPAudio.PlaySfx(FPAudio.SFX_ENEMYHIT_FREEZEHIT);			// play hit sound
						return DAMAGED;						// return enemy was hit
					}
				}
				else     // freeze the enemy
				{
					// Only freezeTimer is set here; health, frozen and the ice block sprites are
					// not changed by this branch.
					freezeTimer = f.freezeTime;							// reset freeze timer

					return FROZEN;										// return enemy was frozen
				}
			}
			else if (FPCollision.CheckOOBB(this, hbBlock, attacker, f.hbTouch) == true)					// hit attack block
			{
				invincibility = f.attackEnemyInvTime;															// set invincibility
				f.enemyCollision = true;																		// enemy was hit

				FPStage.CreateStageObject(HitBlock.classID, ((f.position.x + touchSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f), ((f.position.y + touchSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f));	// spawn block spark

				return BLOCKED;																					// return enemy blocked attack
			}
		}

		#endregion

		#region "FPPlayer" Basic Attack

		attacker = null;
		while (FPStage.ForEach(FPPlayer.classID, ref attacker) == true)
		{
			FPPlayer p = (FPPlayer)attacker;

			// The argument order is reversed from the projectile checks: the player's attack box
			// comes first and the enemy's box second.
			if (FPCollision.CheckOOBB(attacker, p.hbAttack, this, hbWeakpoint) == true)					// hit weakpoint
			{
				invincibility = p.attackEnemyInvTime;															// set invincibility
				health -= p.attackPower;										// lower enemy health
				// Player hitstun is only set when it has run out, so repeated hits do not keep
				// extending it.
				if (p.hitStun <= 0)				// unless already in hitstun, give us some hitstun so we don't get stunlocked
				{
					p.hitStun = p.attackHitstun;	// set player hitstun
				}

				// The player spark uses a quarter-way blend, (player + 3 * centre) / 4, and a
				// wider jitter of up to 20 units; with the player at x 40 and the centre at x 0 it
				// lands near x 10.
				FPStage.CreateStageObject(HitSpark.classID, ((p.position.x + attackSpriteCenter.x * 3) * 0.25f) + UnityEngine.Random.Range(-20f, 20f), ((p.position.y + attackSpriteCenter.y * 3) * 0.25f) + UnityEngine.Random.Range(-20f, 20f));	// spawn hit spark

				if (health <= 0)	// enemy is killed
				{
					velocity.y = 4.5f + p.attackKnockback.y;			// apply knockback
					velocity.x = p.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;	// make sure enemy always processes, to prevent soft lock when enemy spins to offscreen location

					// For attacks tied to the player, the spin sign follows the enemy's facing
					// instead of being fixed, so a right-facing enemy spins with a positive speed.
					if (direction == FPDirection4.RIGHT)    // enemy will always spin backwards
					{
						deathSpinSpeed = Mathf.Max(Mathf.Abs(p.attackKnockback.x * 1.5f), 8);
					}
					else
					{
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(p.attackKnockback.x * 1.5f), 8);
					}

					DestroyIceBlock();						// destroy ice block if one exists

					return KILLED;						// return enemy was killed
				}
				else                    // hit but not killed
				{
					FPAudio.PlaySfx (p.attackSfx);			// play hit sound
					return DAMAGED;						// return enemy was hit
				}
			}
			else if (FPCollision.CheckOOBB(attacker, p.hbAttack, this, hbBlock) == true)					// hit attack block
			{
				invincibility = p.attackEnemyInvTime;															// set invincibility
				if (p.hitStun <= 0)				// unless already in hitstun, give us some hitstun so we don't get stunlocked
				{
					p.hitStun = p.attackHitstun;	// set player hitstun
				}

				FPStage.CreateStageObject(HitBlock.classID, ((p.position.x + touchSpriteCenter.x * 3) * 0.25f) + UnityEngine.Random.Range(-10f, 10f), ((p.position.y + touchSpriteCenter.y * 3) * 0.25f) + UnityEngine.Random.Range(-10f, 10f));	// spawn block spark

				return BLOCKED;																					// return enemy blocked attack
			}
		}

		#endregion

		#region "BoostExplosion" super explosion

		attacker = null;
		while (FPStage.ForEach(BoostExplosion.classID, ref attacker) == true)
		{
			BoostExplosion p = (BoostExplosion)attacker;

			if (FPCollision.CheckOOBB(this, hbWeakpoint, attacker, p.hbAttack) == true)					// hit weakpoint
			{
				invincibility =  p.attackEnemyInvTime;															// set invincibility
				health -= p.attackPower;										// lower enemy health

				if (health <= 0)	// enemy is killed
				{
					velocity.y = 4.5f + p.attackKnockback.y;			// apply knockback
					velocity.x = p.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;	// make sure enemy always processes, to prevent soft lock when enemy spins to offscreen location

					// For the explosion the spark is spawned only on a kill; a hit that does not
					// kill plays a sound but spawns no spark.
					FPStage.CreateStageObject(HitSpark.classID, ((p.position.x + attackSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-20f, 20f), ((p.position.y + attackSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-20f, 20f));	// spawn hit spark

					if (direction == FPDirection4.RIGHT)    // enemy will always spin backwards
					{
						deathSpinSpeed = Mathf.Max(Mathf.Abs(p.attackKnockback.x * 1.5f), 8);
					}
					else
					{
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(p.attackKnockback.x * 1.5f), 8);
					}

					DestroyIceBlock();						// destroy ice block if one exists

					return KILLED;						// return enemy was killed
				}
				else                    // hit but not killed
				{
					FPAudio.PlaySfx (FPAudio.SFX_ENEMYHIT_BASIC);			// play hit sound
					return DAMAGED;						// return enemy was hit
				}
			}
			else if (FPCollision.CheckOOBB(this, hbBlock, attacker, p.hbAttack) == true)					// hit attack block
			{
				invincibility =  p.attackEnemyInvTime;															// set invincibility

				FPStage.CreateStageObject(HitBlock.classID, ((p.position.x + touchSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-20f, 20f), ((p.position.y + touchSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-20f, 20f));	// spawn block spark

				return BLOCKED;																					// return enemy blocked attack
			}
		}

		#endregion

		#region "CarolJumpDisc" sword disc

		attacker = null;
		while (FPStage.ForEach(CarolJumpDisc.classID, ref attacker) == true)
		{
			CarolJumpDisc p = (CarolJumpDisc)attacker;

			if (FPCollision.CheckOOBB(this, hbWeakpoint, attacker, p.hbTouch) == true)					// hit weakpoint
			{
				invincibility = p.attackEnemyInvTime;															// set invincibility
				health -= p.attackPower;												// lower enemy health
				// Hitting the enemy stuns the disc and sets this enemy as its target.
				p.hitStun = p.attackHitStun;											// stun disc
				p.targetEnemy = this;													// disc locks on to the enemy that it hit

				FPStage.CreateStageObject(HitSpark.classID, ((p.position.x + attackSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-20f, 20f), ((p.position.y + attackSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-20f, 20f));	// spawn hit spark

				if (health <= 0)	// enemy is killed
				{
					velocity.y = 4.5f + p.attackKnockback.y;			// apply knockback
					velocity.x = p.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;	// make sure enemy always processes, to prevent soft lock when enemy spins to offscreen location

					if (direction == FPDirection4.RIGHT)    // enemy will always spin backwards
					{
						deathSpinSpeed = Mathf.Max(Mathf.Abs(p.attackKnockback.x * 1.5f), 8);
					}
					else
					{
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(p.attackKnockback.x * 1.5f), 8);
					}

					DestroyIceBlock();						// destroy ice block if one exists

					return KILLED;						// return enemy was killed
				}
				else                    // hit but not killed
				{
					FPAudio.PlaySfx (FPAudio.SFX_ENEMYHIT_BASIC);			// play hit sound
					return DAMAGED;						// return enemy was hit
				}
			}
			else if (FPCollision.CheckOOBB(this, hbBlock, attacker, p.hbTouch) == true)					// hit attack block
			{
				invincibility = p.attackEnemyInvTime;															// set invincibility
				p.hitStun = p.attackHitStun;											// stun disc

				FPStage.CreateStageObject(HitBlock.classID, ((p.position.x + touchSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-20f, 20f), ((p.position.y + touchSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-20f, 20f));	// spawn block spark

				return BLOCKED;																					// return enemy blocked attack
			}
		}

		#endregion

		#region "MillaShield" shield

		attacker = null;
		while (FPStage.ForEach(MillaShield.classID, ref attacker) == true)
		{
			MillaShield p = (MillaShield)attacker;

			if (FPCollision.CheckOOBB(attacker, p.hbAttack, this, hbWeakpoint) == true)					// hit weakpoint
			{
				invincibility = p.attackEnemyInvTime;															// set invincibility
				health -= p.attackPower;

				FPStage.CreateStageObject(HitSpark.classID, ((p.position.x + attackSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-20f, 20f), ((p.position.y + attackSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-20f, 20f));	// spawn hit spark

				if (health <= 0)	// enemy is killed
				{
					velocity.y = 4.5f + p.attackKnockback.y;			// apply knockback
					velocity.x = p.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;	// make sure enemy always processes, to prevent soft lock when enemy spins to offscreen location

					if (direction == FPDirection4.RIGHT)    // enemy will always spin backwards
					{
						deathSpinSpeed = Mathf.Max(Mathf.Abs(p.attackKnockback.x * 1.5f), 8);
					}
					else
					{
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(p.attackKnockback.x * 1.5f), 8);
					}

					DestroyIceBlock();						// destroy ice block if one exists

					return KILLED;						// return enemy was killed
				}
				else                    // hit but not killed
				{
					// The hit sound depends on whether the shield is in its super state.
					if (p.superShield == false)		// normal shield
					{
						FPAudio.PlaySfx (FPAudio.SFX_ENEMYHIT_BASIC);			// play hit sound
					}
					else						// super shield
					{
						FPAudio.PlaySfx (FPAudio.SFX_ENEMYHIT_WHACK);			// play hit sound
					}

					return DAMAGED;						// return enemy was hit
				}
			}
			else if (FPCollision.CheckOOBB(attacker, p.hbAttack, this, hbBlock) == true)					// hit attack block
			{
				invincibility =	p.attackEnemyInvTime;															// set invincibility

				FPStage.CreateStageObject(HitBlock.classID, ((p.position.x + touchSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-20f, 20f), ((p.position.y + touchSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-20f, 20f));	// spawn block spark

				return BLOCKED;																					// return enemy blocked attack
			}
		}

		#endregion

		#region "MillaCube" cube

		attacker = null;
		while (FPStage.ForEach(MillaCube.classID, ref attacker) == true)
		{
			MillaCube p = (MillaCube)attacker;

			if (FPCollision.CheckOOBB(this, hbWeakpoint, attacker, p.hbTouch) == true)					// hit weakpoint
			{
				invincibility = p.attackEnemyInvTime;															// set invincibility
				health -= p.attackPower;																		// deduct health
				p.enemyCollision = true;																		// enemy was hit

				FPStage.CreateStageObject(HitSpark.classID, ((p.position.x + attackSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f), ((p.position.y + attackSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f));	// spawn hit spark

				if (health <= 0)    // enemy is killed
				{
					velocity.y = 4.5f + p.attackKnockback.y;                // apply knockback
					velocity.x = p.attackKnockback.x;
					activationMode = FPActivationMode.ALWAYS_ACTIVE;        // make sure enemy always processes, to prevent soft lock when enemy spins to offscreen location

					deathSpinSpeed = -Mathf.Max(Mathf.Abs(p.attackKnockback.x * 1.5f), 8);					// enemy will always spin backwards

					DestroyIceBlock();                                      // destroy ice block if one exists

					return KILLED;                                          // return enemy was killed
				}
				else
				{
					FPAudio.PlaySfx (FPAudio.SFX_ENEMYHIT_BASIC);			// play hit sound
					return DAMAGED;																			// return enemy was hit
				}
			}
			else if (FPCollision.CheckOOBB(this, hbBlock, attacker, p.hbTouch) == true)					// hit attack block
			{
				invincibility = p.attackEnemyInvTime;															// set invincibility
				p.enemyCollision = true;																		// enemy was hit

				FPStage.CreateStageObject(HitBlock.classID, ((p.position.x + touchSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f), ((p.position.y + touchSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f));		// spawn block spark

				return BLOCKED;																					// return enemy blocked attack
			}
		}

		#endregion

		#endregion

		#region Check collision with projectiles

		#region "ProjectileBasic" red ball

		// The lookup by type name skips the loop when no basic projectiles exist.
		if (FPStage.FindObjectType("ProjectileBasic") > -1)			// check to see if projectile objects exist
		{
			attacker = null;
			while (FPStage.ForEach(ProjectileBasic.classID, ref attacker) == true)
			{
				ProjectileBasic p = (ProjectileBasic)attacker;

				// A weakpoint hit requires a different faction and a projectile not fired by this
				// enemy; the block branch below only checks that it was not fired by this enemy.
				if (FPCollision.CheckOOBB(this, hbWeakpoint, attacker, p.hbTouch) == true && p.faction != faction && p.parentObject != this)	// hit weakpoint
				{
					// Projectile hits set short fixed invincibility values instead of using a
					// value carried by the projectile.
					invincibility = 3;												// set invincibility

					health -= p.attackPower;										// lower enemy health
					// The projectile is flagged so that it can despawn after touching the enemy.
					p.collision = true;												// mark projetile's collision as true so it can despawn if needed

					FPStage.CreateStageObject(HitSpark.classID, ((p.position.x + attackSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f), ((p.position.y + attackSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f));	// spawn hit spark

					if (health <= 0)	// enemy is killed
					{
						// Knockback takes half the projectile's velocity, plus a fixed upward push
						// of 4.5; a projectile moving at x 12 gives velocity.x 6.
						velocity.y = 4.5f + p.velocity.y * 0.5f;									// apply knockback
						velocity.x = p.velocity.x * 0.5f;

						// Here the spin uses the projectile's raw horizontal speed with a minimum
						// of 8, without the 1.5 multiplier used elsewhere.
						deathSpinSpeed = -Mathf.Max(Mathf.Abs(p.velocity.x), 8);					// enemy will always spin backwards

						DestroyIceBlock();						// destroy ice block if one exists

						return KILLED;						// return enemy was killed
					}
					else                    // hit but not killed
					{
						FPAudio.PlaySfx (p.sfxEnemyHit);			// play hit sound
						return DAMAGED;						// return enemy was hit
					}
				}
				else if (FPCollision.CheckOOBB(this, hbBlock, attacker, p.hbTouch) == true && p.parentObject != this)		// hit attack block
				{
					invincibility = 5;												// set invincibility
					p.collision = true;												// mark projetile's collision as true so it can despawn if needed

					FPStage.CreateStageObject(HitBlock.classID, ((p.position.x + touchSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f), ((p.position.y + touchSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f));	// spawn block spark

					return BLOCKED;																// return enemy blocked attack
				}
			}
		}

		#endregion

		#region "PellerBomb" bomb

		if (FPStage.FindObjectType("PellerBomb") > -1)			// check to see if projectile objects exist
		{
			attacker = null;
			while (FPStage.ForEach(PellerBomb.classID, ref attacker) == true)
			{
				PellerBomb p = (PellerBomb)attacker;

				if (FPCollision.CheckOOBB(this, hbWeakpoint, attacker, p.hbTouch) == true && p.faction != faction && p.parentObject != this)	// hit weakpoint
				{
					invincibility = 5;															// set invincibility

					// Bomb damage is a fixed 5 instead of a value carried by the bomb.
					health -= 5;															// lower enemy health
					p.collision = true;														// mark projetile's collision as true so it can despawn if needed

					FPStage.CreateStageObject(HitSpark.classID, ((p.position.x + attackSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f), ((p.position.y + attackSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f));	// spawn hit spark

					if (health <= 0)	// enemy is killed
					{
						// Knockback is the bomb's full velocity, plus the fixed 4.5 upward push.
						velocity.y = 4.5f + p.velocity.y;											// apply knockback
						velocity.x = p.velocity.x;

						deathSpinSpeed = -Mathf.Max(Mathf.Abs(p.velocity.x * 1.5f), 8);				// enemy will always spin backwards

						DestroyIceBlock();						// destroy ice block if one exists

						return KILLED;						// return enemy was killed
					}
					else                    // hit but not killed
					{
						FPAudio.PlaySfx (FPAudio.SFX_ENEMYHIT_BASIC);			// play hit sound
						return DAMAGED;						// return enemy was hit
					}
				}
				else if (FPCollision.CheckOOBB(this, hbBlock, attacker, p.hbTouch) == true && p.parentObject != this)		// hit attack block
				{
					invincibility = 5;												// set invincibility
					p.collision = true;												// mark projetile's collision as true so it can despawn if needed

					FPStage.CreateStageObject(HitBlock.classID, ((p.position.x + touchSpriteCenter.x * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f), ((p.position.y + touchSpriteCenter.y * 2) * 0.33333334f) + UnityEngine.Random.Range(-10f, 10f));	// spawn block spark

					return BLOCKED;																// return enemy blocked attack
				}
			}
		}

		#endregion

		#endregion	
		
		// Reached only when no attack source touched either hitbox; every hit above returns at
		// once, so at most one hit is applied per call.
		return NO_DAMAGE;
	}

	/// <summary>
	/// Destroys an enemy's ice block, plus plays effect
	/// </summary>
	public void DestroyIceBlock()
	{
		if (iceBlockBack != null)					// destroy background sprite
		{
			Destroy(iceBlockBack.gameObject);
		}

		if (iceBlock != null)									// destroy ice sprite
		{
			// The background sprite is destroyed even if the main block is missing, but debris,
			// the sound and the change to cannotBeFrozen all depend on the main block being
			// present.
			Destroy(iceBlock.gameObject);			// destroy ice block child object

			int i = 0;
			Glass shard;
			// Eight pieces are spread at 45-degree steps around the enemy, so together they cover
			// a full circle.
			while (i < 8)			// create debris
			{
				// The constant converts degrees to radians; each piece starts 10 units out along
				// its angle, so i = 2 (90 degrees) places it 10 units above position.
				shard = (Glass)FPStage.CreateStageObject (Glass.classID, position.x + UnityEngine.Mathf.Cos (i * 45 * Mathf.Deg2Rad) * 10, position.y + UnityEngine.Mathf.Sin (i * 45 * Mathf.Deg2Rad) * 10);		// create debris

				// Each piece moves outward at speed 8 with up to 5 units of random sideways
				// change, and the enemy's velocity is not added.
				shard.velocity.x = UnityEngine.Mathf.Cos (i * 45 * Mathf.Deg2Rad) * 8 + UnityEngine.Random.Range (-5f, 5f);			// move debris while NOT inheriting enemy's momentum
				// The vertical speed also gets an added upward push of 3 to 6, so for i = 2 it
				// starts between 11 and 14.
				shard.velocity.y = UnityEngine.Mathf.Sin (i * 45 * Mathf.Deg2Rad) * 8 + UnityEngine.Random.Range (3f, 6f);
				shard.gravityStrength = -0.7f;
				shard.debrisSprite = Resources.Load<Sprite> ("IceBlockDebris");

				i++;
			}

			FPAudio.PlaySfx(FPAudio.SFX_ENEMYICEBREAK);		// play ice breaking sound

			// After the block breaks, cannotBeFrozen stays true, so later freeze shots deal damage
			// instead of freezing.
			cannotBeFrozen = true;	// prevent from being refrozen
		}
	}
}
