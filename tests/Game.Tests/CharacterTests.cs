using UnityEngine;
using Xunit;

// Carol, Bike Carol, Milla and Neera, each run from its host stage file (host/stages/*-jobs.stage).
public class CharacterTests
{
	static Stage Run(string jobs, int frames) => StageRun.Load("include " + jobs + "\n", frames);

	static T Spawned<T>(int classID, FPPlayer owner, System.Func<T, FPPlayer> parent) where T : FPBaseObject
	{
		FPBaseObject obj = null;
		while (FPStage.ForEach(classID, ref obj))
			if (parent((T)obj) == owner)
				return (T)obj;
		return null;
	}

	[Fact]
	public void CarolRollsPouncesClingsToTheWallAndWallJumps()
	{
		Stage stage = Run("carol-moves-jobs.stage", 51);
		FPPlayer carol = stage.Get<FPPlayer>("Player 1");
		Assert.Equal(carol.State_Carol_Roll, carol.state);
		stage.RunTo(70);
		Assert.Equal(carol.State_Carol_Roll, carol.state);      // down still held: the roll keeps going
		stage.RunTo(72);
		Assert.Equal(carol.State_Ground, carol.state);          // down released after 15 frames: it ends
		stage.RunTo(92);
		Assert.Equal(new Vector2(12, 3), carol.velocity);       // pounce: max(vx, min(vx + 6, 12)), max(vy, 3)
		Assert.True(carol.jumpAbilityFlag);
		stage.RunTo(101);
		Assert.Equal(carol.State_Carol_Wall, carol.state);
		int dust = stage.Count("Dust");
		stage.RunTo(107);
		Assert.Equal(dust + 2, stage.Count("Dust"));            // wall dust every 3 frames
		Assert.True(carol.velocity.y >= -4);
		stage.RunTo(108);
		Assert.Equal(new Vector2(-5, carol.jumpStrength), carol.velocity);   // pushed away from the wall
		Assert.Equal(carol.State_InAir, carol.state);
	}

	[Fact]
	public void CarolPunchComboBreaksTheBlockAndTheRollAttackIsTheWildClaw()
	{
		Stage stage = Run("carol-punch-jobs.stage", 32);
		FPPlayer carol = stage.Get<FPPlayer>("Player 1");
		PlantBlock block = stage.Get<PlantBlock>("Block");
		Assert.Equal("Punch1", carol.currentAnimation);
		Assert.Equal(2f, block.health);                          // 5 - CarolPunch power 3
		stage.RunTo(42);
		Assert.Equal("Punch2", carol.currentAnimation);          // queued press plays at 75% of Punch1
		stage.RunTo(49);
		Assert.Equal(2, stage.Count("SmokeBlast"));              // second punch broke it
		stage.RunTo(56);
		Assert.Equal("Punch3", carol.currentAnimation);
		Assert.Equal(4, carol.nextAttack);
		stage.RunTo(80);
		Assert.Equal(carol.State_Ground, carol.state);
		stage.RunTo(122);
		Assert.Equal("WildClaw", carol.currentAnimation);        // attack out of the roll
		Assert.Equal(1, carol.nextAttack);
		Assert.Equal(carol.State_Carol_Punch, carol.state);
	}

	[Fact]
	public void CarolThrowsTheDiscWarpsToItAndTheDiscReturns()
	{
		Stage stage = Run("carol-disc-jobs.stage", 34);
		FPPlayer carol = stage.Get<FPPlayer>("Player 1");
		CarolJumpDisc disc = Spawned<CarolJumpDisc>(CarolJumpDisc.classID, carol, d => d.parentObject);
		Assert.NotNull(disc);                                    // thrown at 30% of the 0.5 s Throw clip
		Assert.Equal(new Vector2(6, 0), disc.velocity);
		Assert.Equal(0.4f, carol.energy, 3);                     // emptied, then one frame of regen
		stage.RunTo(55);
		Assert.Equal(disc.State_Hang, disc.state);
		Assert.Equal(452f, disc.position.x, 3);                  // 20 frames at twice travelSpeed
		stage.RunTo(56);
		Assert.Equal(carol.State_Carol_JumpDiscWarp, carol.state);
		Assert.Equal(2, stage.Count("CarolSpin"));
		int bursts = stage.Count("WhiteBurst"), sparks = stage.Count("Spark");
		stage.RunTo(71);
		Assert.Equal(disc.position.x, carol.position.x, 0);     // lerped onto the hanging disc
		stage.RunTo(72);
		Assert.Equal(carol.State_InAir, carol.state);
		Assert.Equal(new Vector2(12, 5), carol.velocity);        // (cos 0 * 12, sin 0 * 2 + 5)
		Assert.Equal(bursts + 1, stage.Count("WhiteBurst"));
		Assert.Equal(sparks + 3, stage.Count("Spark"));
		Assert.True(disc.parentHasWarped);
		stage.RunTo(99);
		Assert.Equal(1, stage.Count("CarolJumpDisc"));           // back at Carol: only the template is left
	}

	[Fact]
	public void CarolCallsHerBikeByWarpingToTheDiscAndAKnockoutTurnsHerBack()
	{
		Stage stage = Run("carol-bike-jobs.stage", 71);
		FPPlayer carol = stage.Get<FPPlayer>("Player 1");
		Assert.Equal(carol.State_Carol_JumpDiscWarp, carol.state);   // guard held while the disc is out
		Assert.Equal(FPCharacterID.CAROL, carol.characterID);
		stage.RunTo(72);
		Assert.Equal(FPCharacterID.BIKECAROL, carol.characterID);    // the warp ends in the swap
		Assert.Equal(10f, carol.topSpeed);
		Assert.Equal("Carol Bike Animator", carol.animator.runtimeAnimatorController.name);
		stage.RunTo(195);
		Assert.Equal(carol.State_KO, carol.state);
		Assert.Equal(FPCharacterID.CAROL, carol.characterID);
		Assert.Equal(8f, carol.topSpeed);
		Assert.Equal(9.5f, carol.jumpStrength);
		Assert.Equal("Carol Animator", carol.animator.runtimeAnimatorController.name);

		// With two of her discs in range she warps to one of them only.
		stage = StageRun.Load("include carol-bike-jobs.stage\nspawn 50 D2 CarolJumpDisc 300 -568 parentObject=@\"Player 1\"\n", 55);
		int spins = stage.Count("CarolSpin");
		stage.RunTo(56);
		Assert.Equal(spins + 1, stage.Count("CarolSpin"));
		int warped = 0;
		FPBaseObject obj = null;
		while (FPStage.ForEach(CarolJumpDisc.classID, ref obj))
			if (((CarolJumpDisc)obj).parentHasWarped) warped++;
		Assert.Equal(1, warped);
	}

	[Fact]
	public void BikeCarolPuffsExhaustBoostsOnGuardAndClimbsTheWall()
	{
		Stage stage = Run("bikecarol-jobs.stage", 39);
		FPPlayer bike = stage.Get<FPPlayer>("Player 1");
		int dust = stage.Count("Dust"), sparks = stage.Count("Spark");
		stage.RunTo(40);
		Assert.Equal(12f, bike.groundVel);
		Assert.Equal(sparks + 3, stage.Count("Spark"));
		stage.RunTo(49);
		Assert.Equal(dust + 2, stage.Count("Dust"));             // exhaust every 5 frames
		stage.RunTo(121);
		Assert.Equal(bike.State_Carol_Wall, bike.state);
		float vy = bike.velocity.y;
		stage.RunTo(122);
		Assert.Equal(12f, bike.velocity.y);                      // wall guard launches at 12
		Assert.True(vy < 12);

		// A jump press in the air swings the air claw.
		stage = StageRun.Load("include base.stage\ninclude bikecarol.stage\ninclude effects.stage\nhold jump 20 21\nhold jump 30\n", 30);
		bike = stage.Get<FPPlayer>("Player 1");
		Assert.Equal(bike.State_Carol_Punch, bike.state);
		Assert.Equal("WildClawAir", bike.currentAnimation);
	}

	[Fact]
	public void BikeCarolKnockedOutTurnsBackIntoCarolAndShedsTheBike()
	{
		Stage stage = Run("bikecarol-ko-jobs.stage", 138);
		FPPlayer bike = stage.Get<FPPlayer>("Player 1");
		Assert.Equal(FPCharacterID.BIKECAROL, bike.characterID);  // the first hit only hurt her
		int debris = stage.Count("Debris"), explosions = stage.Count("Explosion");
		stage.RunTo(140);
		Assert.Equal(bike.State_KO, bike.state);
		Assert.Equal(FPCharacterID.CAROL, bike.characterID);
		Assert.Equal("Carol Animator", bike.animator.runtimeAnimatorController.name);
		Assert.Equal(8f, bike.topSpeed);
		Assert.Equal(9.5f, bike.jumpStrength);
		Assert.False(bike.hasSpecialItem);
		Assert.Equal(debris + 4, stage.Count("Debris"));
		Assert.Equal(explosions + 1, stage.Count("Explosion"));
	}

	[Fact]
	public void MillaFloatsWhileJumpIsHeldAndDigs()
	{
		Stage stage = Run("milla-float-jobs.stage", 53);
		FPPlayer milla = stage.Get<FPPlayer>("Player 1");
		Assert.Equal(milla.State_Milla_Float, milla.state);
		Assert.Equal(95.4f, milla.energy, 3);                    // -5 to enter, +0.4 regen
		stage.RunTo(60);
		Assert.Equal(7 * 0.375f, milla.velocity.y);              // vy + g + 0.75 a frame (under the 3.5 cap)
		Assert.Equal(95.4f - 0.5f * 7, milla.energy, 3);         // -0.9 a frame (+0.4 regen)
		stage.RunTo(61);
		Assert.Equal(milla.State_InAir, milla.state);            // jump let go
		stage.RunTo(121);
		Assert.Equal(milla.State_Milla_Dig, milla.state);
		Assert.Equal(0.28f, milla.genericTimer, 4);
		stage.RunTo(130);
		Assert.Equal(0.42f, milla.genericTimer, 4);              // a second press digs on
		stage.RunTo(152);
		Assert.Equal(milla.State_Crouching, milla.state);
	}

	[Fact]
	public void MillaGuardsForTheMasterCubeFiresACubeAndBurstsTheSuperShield()
	{
		Stage stage = Run("milla-shield-jobs.stage", 25);
		FPPlayer milla = stage.Get<FPPlayer>("Player 1");
		Assert.Equal(100f, milla.millaCubeEnergy);
		Assert.True(milla.cubeSpawned);
		Assert.Equal(2, stage.Count("MillaMasterCube"));
		stage.RunTo(76);
		Assert.Equal(milla.State_Milla_ShieldRelease, milla.state);
		Assert.Equal(90f, milla.millaCubeEnergy);
		MillaCube cube = Spawned<MillaCube>(MillaCube.classID, milla, c => c.parentObject);
		Assert.Equal(7.0711f, cube.velocity.x, 3);                // shotVelocity 10 along 45 degrees
		Assert.Equal(7.0711f, cube.velocity.y, 3);
		stage.RunTo(92);
		Assert.True(cube.collision);                             // burst on its 15-frame timer
		cube.animationFinished = true;                           // as the Explode clip would
		stage.Step();
		Assert.Equal(1, stage.Count("MillaCube"));
		stage.RunTo(105);
		Assert.Equal(0f, milla.millaCubeEnergy);
		Assert.False(milla.cubeSpawned);
		Assert.Equal(1, stage.Count("MillaMasterCube"));
		stage.RunTo(106);
		Assert.Equal(-9f, milla.groundVel);                      // aimed straight (nothing held): pushed back by 6 + 3
	}

	[Fact]
	public void NeeraDoubleJumpsOnceAndLeavesAnIceTrailAbove14()
	{
		Stage stage = Run("neera-jobs.stage", 41);
		FPPlayer neera = stage.Get<FPPlayer>("Player 1");
		int bursts = stage.Count("WhiteBurst");
		stage.RunTo(42);
		Assert.Equal(neera.jumpStrength, neera.velocity.y);
		Assert.True(neera.jumpAbilityFlag);
		Assert.Equal(bursts + 1, stage.Count("WhiteBurst"));
		stage.RunTo(55);
		float vy = neera.velocity.y;
		stage.Step();
		Assert.Equal(vy - 0.375f, neera.velocity.y);             // the third press does nothing
		stage.RunTo(124);
		Assert.Equal(1, stage.Count("IceFloor"));
		stage.RunTo(126);
		Assert.Equal(20f, neera.groundVel);
		Assert.Equal(3, stage.Count("IceFloor"));                // one a frame above 14
		stage.RunTo(165);
		Assert.Equal(32, stage.Count("IceFloor"));               // each lasts 31 frames: 31 live + template
	}

	[Fact]
	public void NeeraSpearAndShardBreakABlockAndHerFreezeOrbFreezesACannon()
	{
		Stage stage = Run("neera-attack-jobs.stage", 32);
		FPPlayer neera = stage.Get<FPPlayer>("Player 1");
		PlantBlock a = stage.Get<PlantBlock>("BlockA");
		TowerCannon cannon = stage.Get<TowerCannon>("Cannon");
		Assert.Equal(1f, a.health);                              // NeeraNeutral power 4
		stage.RunTo(40);
		Assert.Equal("AttackNeutral_Loop", neera.currentAnimation);   // attack held: it loops
		stage.RunTo(45);
		Assert.Equal(0f, a.health);                              // the shard (power 1) breaks it
		stage.RunTo(58);
		Assert.Equal(neera.State_Ground, neera.state);           // released, the loop ends
		stage.RunTo(90);
		Assert.Equal(neera.State_Neera_Freeze, neera.state);
		Assert.Equal(0.4f, neera.energy, 3);
		NeeraFreeze orb = Spawned<NeeraFreeze>(NeeraFreeze.classID, neera, f => f.parentObject);
		Assert.Equal(8f, orb.velocity.x);
		Assert.Equal(119f, orb.explodeTimer);                    // 120, one frame spent
		stage.RunTo(118);
		Assert.Equal(180f, cannon.freezeTimer);
		Assert.Equal("State_Frozen", cannon.state.Method.Name);
		Assert.Equal(1f, cannon.health);                         // frozen with one health left
		stage.Step();
		Assert.True(cannon.frozen && cannon.iceBlock != null);   // inside its ice block
		orb.animationFinished = true;                            // as the Freeze clip would
		stage.Step();
		Assert.Equal(1, stage.Count("NeeraFreeze"));
	}
}
