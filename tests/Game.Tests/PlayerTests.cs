/*
 * Drives a player through stage files and the real frame loop, then checks her state, velocity,
 * health, camera look, stage clock and spawned effects at chosen frames. Load wraps a file in an
 * include line for StageRun.Load. StateName reads the method held by the player's state delegate,
 * so states are compared by name. Some tests change fields through "at" lines in the script, and
 * one assigns the state directly between frames.
 */
using UnityEngine;
using Xunit;

// Player jobs, each through its stage file in host/stages and the real frame loop.
public class PlayerTests
{
	/// <summary>
	/// The file is included from a one-line script rather than loaded by path, so lines can be
	/// added around it in the same form.
	/// </summary>
	static Stage Load(string file) => StageRun.Load("include " + file + "\n");

	/// <summary>
	/// state holds a method, such as State_Guard, and the test compares its name.
	/// </summary>
	static string StateName(FPPlayer p) => p.state.Method.Name;

	[Fact]
	public void RunSkidAndShortJump()
	{
		Stage stage = Load("player-run.stage");
		FPPlayer p = stage.Get<FPPlayer>("Player 1");
		stage.RunTo(60);
		Assert.Equal(p.topSpeed, p.groundVel);
		stage.RunTo(61);
		// Left at speed > skidThreshold: skid, speed drops by skidDeceleration, facing kept.
		Assert.Equal(9f - p.skidDeceleration, p.groundVel);
		Assert.Equal(FPDirection.FACING_RIGHT, p.direction);
		stage.RunTo(73);
		Assert.Equal(0f, p.groundVel);
		Assert.True(stage.Count("Dust") > 1);
		stage.RunTo(90);
		Assert.Equal(p.jumpStrength, p.velocity.y);
		stage.RunTo(94);
		// Releasing jump by frame 94 sets her rise to jumpRelease.
		Assert.Equal(p.jumpRelease, p.velocity.y);
		stage.RunTo(184);
		Assert.True(p.velocity.x > 6f && p.onGround);
	}

	[Fact]
	public void SlopeTiltsTheRunnerAndPullsHerBackDown()
	{
		Stage stage = Load("player-slope.stage");
		FPPlayer p = stage.Get<FPPlayer>("Player 1");
		stage.RunTo(56);
		// On the slope both groundAngle and her drawn angle read 50.
		Assert.Equal(50f, p.groundAngle, 3);
		Assert.Equal(50f, p.angle, 3);
		stage.RunTo(120);
		Assert.True(p.groundVel < -2f && p.onGround);
	}

	[Fact]
	public void LookUpAndCrouchEaseTheCamera()
	{
		Stage stage = Load("player-look.stage");
		FPPlayer p = stage.Get<FPPlayer>("Player 1");
		FPCamera cam = stage.Get<FPCamera>("Camera");
		stage.RunTo(45);
		Assert.Equal("State_LookUp", StateName(p));
		Assert.Equal(0f, cam.lookY);
		stage.RunTo(70);
		// lookY eases rather than jumping: it is 0 at frame 45, between 58 and 64 by frame 70, and
		// between -64 and -62 while she crouches.
		Assert.InRange(cam.lookY, 58f, 64f);
		stage.RunTo(189);
		Assert.Equal("State_Crouching", StateName(p));
		Assert.InRange(cam.lookY, -64f, -62f);
	}

	[Fact]
	public void GuardAbsorbsAHit()
	{
		Stage stage = Load("player-guard.stage");
		FPPlayer p = stage.Get<FPPlayer>("Player 1");
		stage.RunTo(30);
		Assert.Equal("State_Guard", StateName(p));
		// At frame 30 the guard shows 29 frames of guardTime and 14 of invincibility. The hit at
		// frame 35 leaves health at 7 and healthDamage at 0.
		Assert.Equal(29f, p.guardTime);
		Assert.Equal(14f, p.invincibilityTime);
		Assert.Equal(2, stage.Count("GuardFlash"));
		stage.RunTo(35);
		Assert.Equal(7f, p.health);
		Assert.Equal(0f, p.healthDamage);
		stage.RunTo(60);
		Assert.Equal("State_Ground", StateName(p));
	}

	[Fact]
	public void HurtKnocksBackThenTheShieldTakesTheNextHit()
	{
		Stage stage = Load("player-hurt.stage");
		FPPlayer p = stage.Get<FPPlayer>("Player 1");
		stage.RunTo(40);
		Assert.Equal("State_Hurt", StateName(p));
		// The first hit knocks her back at (3, 2), takes her from 7 to 6 and gives 59 frames of
		// invincibility. The check at frame 50 shows that no further damage gets through
		// meanwhile.
		Assert.Equal(new Vector2(3, 2), p.velocity);
		Assert.Equal(6f, p.health);
		Assert.Equal(59f, p.invincibilityTime);
		stage.RunTo(50);
		Assert.Equal(6f, p.health);
		stage.RunTo(60);
		Assert.Equal("State_Ground", StateName(p));
		stage.RunTo(110);
		// The later hit lands on the shield: health stays 6, shieldHealth reads 1, and
		// invincibility is 29.
		Assert.Equal(6f, p.health);
		Assert.Equal(1, p.shieldHealth);
		Assert.Equal(29f, p.invincibilityTime);
		Assert.Equal(2, stage.Count("ShieldHit"));
	}

	[Fact]
	public void KnockoutAndButtonPressRevive()
	{
		Stage stage = Load("player-ko.stage");
		FPPlayer p = stage.Get<FPPlayer>("Player 1");
		stage.RunTo(1);
		Assert.Equal(0f, p.health);
		Assert.Equal(3, p.lives);
		stage.RunTo(40);
		Assert.Equal("State_KO", StateName(p));
		Assert.Equal(8f, p.velocity.y);
		stage.RunTo(41);
		// During the knockout the frame step slows to 0.25, and it is back to 1 by frame 116.
		Assert.Equal(0.25f, FPStage.deltaTime);
		stage.RunTo(116);
		Assert.Equal(1f, FPStage.deltaTime);
		Assert.Equal(6, stage.Count("Dust"));
		stage.RunTo(143);
		Assert.Equal(7, p.nextAttack);
		stage.RunTo(144);
		Assert.Equal("State_KO_Recover", StateName(p));
		// Reviving costs a life: 3 before and 2 after.
		Assert.Equal(2, p.lives);
		Assert.Equal(2, stage.Count("CrystalBonus"));
		stage.RunTo(175);
		Assert.Equal("State_Ground", StateName(p));
	}

	[Fact]
	public void FallingOutKnocksOutWithoutRevivePresses()
	{
		Stage stage = Load("player-pit.stage");
		FPPlayer p = stage.Get<FPPlayer>("Player 1");
		stage.RunTo(84);
		Assert.Equal(2, p.shieldHealth);
		stage.RunTo(120);
		Assert.Equal("State_KO", StateName(p));
		// A pit knockout clears shieldHealth from 2 to 0 and stops her sideways, and nextAttack
		// stays 0 where the revive test reaches 7.
		Assert.Equal(0, p.shieldHealth);
		Assert.Equal(0f, p.velocity.x);
		Assert.Equal(0, p.nextAttack);
	}

	[Fact]
	public void PowerupsChangeGuardAndDamage()
	{
		Stage stage = Load("player-powerups.stage");
		FPPlayer p = stage.Get<FPPlayer>("Player 1");
		stage.RunTo(30);
		Assert.Equal("State_Guard", StateName(p));
		Assert.Equal(0f, p.guardTime);
		Assert.Equal(0f, p.invincibilityTime);
		stage.RunTo(35);
		Assert.Equal("State_Hurt", StateName(p));
		// With these powerups the guard has no guardTime or invincibility, so the hit at frame 35
		// hurts her from 7 to 5.
		Assert.Equal(5f, p.health);

		stage = Load("player-easyguard.stage");
		p = stage.Get<FPPlayer>("Player 1");
		stage.RunTo(35);
		Assert.Equal("State_Guard", StateName(p));
		Assert.Equal(7f, p.health);
		// The other stage's guard keeps its 29 frames and she takes no damage.
		Assert.Equal(29f, p.guardTime);

		// PRICY_STOCKS makes an extra life cost 50 crystals more.
		stage = StageRun.Load(StageRun.Lilac + "at 1 \"Player 1\" FPPlayer powerups=PRICY_STOCKS\n", 2);
		// The expected value is 100 plus the 50 extra, giving 150.
		Assert.Equal(150, stage.Get<FPPlayer>("Player 1").extraLifeCost);
	}

	[Fact]
	public void JumpWithDownHeldLetsGoOfALadder()
	{
		// No class of the game puts a player on a ladder; the test does, in the air, her air jump spent.
		Stage stage = StageRun.Load(StageRun.Lilac + "at 30 \"Player 1\" FPPlayer position=200,-400 onGround=false\nhold down 30 32\nhold jump 31\n", 30);
		FPPlayer p = stage.Get<FPPlayer>("Player 1");
		// The state is set after frame 30 runs, so the frame-31 update starts on the ladder with
		// down and jump both held.
		p.state = p.State_LadderClimb;
		p.jumpAbilityFlag = true;
		stage.RunTo(31);
		Assert.Equal("State_InAir", StateName(p));
	}

	[Fact]
	public void SwimmingThroughTheWaterSurface()
	{
		Stage stage = Load("player-swim.stage");
		FPPlayer p = stage.Get<FPPlayer>("Player 1");
		while (!p.inWater)                                   // runs off the bank and falls in
			stage.Step();
		Assert.True(p.position.y < -450 && p.position.y > -470);
		Assert.Equal(6f, p.topSpeed);
		// The 1 is the far-away template. Entering the water adds 6 splashes, and leaving adds 6
		// more, for 1 + 12.
		Assert.Equal(1 + 6, stage.Count("TinySplash"));
		stage.RunTo(99);
		Assert.Equal("State_Swimming", StateName(p));
		Assert.Equal(-3f, p.velocity.y);                      // sinking
		stage.RunTo(115);
		Assert.Equal(4f, p.velocity.y);                       // rising with up held
		while (p.inWater)
			stage.Step();
		Assert.Equal("State_InAir", StateName(p));            // out through the surface, launched
		// She leaves the water at 9, which is below jumpStrength's 10.5.
		Assert.Equal(9f, p.velocity.y);
		Assert.Equal(10.5f, p.jumpStrength);
		Assert.Equal(1 + 12, stage.Count("TinySplash"));
	}

	[Fact]
	public void DragonBoostReboundsOffAWallIntoTheCancelBurst()
	{
		Stage stage = Load("lilac-boost.stage");
		FPPlayer p = stage.Get<FPPlayer>("Player 1");
		stage.RunTo(60);
		Assert.Equal("State_Lilac_DragonBoostPt1", StateName(p));
		Assert.True(stage.Count("Sparkle") > 5);
		stage.RunTo(61);
		Assert.Equal("State_Lilac_DragonBoostPt2", StateName(p));
		// Part 2 sets groundVel to 18. By frame 84 energy has dropped to 31.
		Assert.Equal(18f, p.groundVel);
		Assert.Equal(2, stage.Count("BoostFlame"));
		stage.RunTo(84);
		Assert.Equal(31f, p.energy, 3);
		Assert.Equal(12, stage.Count("BoostFlameTrail"));
		stage.RunTo(85);
		Assert.Equal("State_Guard", StateName(p));
		Assert.Equal(FPDirection.FACING_LEFT, p.direction);
		// Hitting the wall turns her left into a guard at vertical speed 8, and one BoostFlame,
		// the template, is left.
		Assert.Equal(8f, p.velocity.y);
		Assert.Equal(5, stage.Count("Spark"));
		Assert.Equal(2, stage.Count("BoostExplosion"));
		Assert.Equal(1, stage.Count("BoostFlame"));
	}

	[Fact]
	public void UpgradedBoostCarriesFireballsAndEndsWithTheBreaker()
	{
		Stage stage = Load("lilac-wings.stage");
		FPPlayer p = stage.Get<FPPlayer>("Player 1");
		stage.RunTo(36);
		Assert.Equal("Wings", p.currentAnimation);
		stage.RunTo(70);
		Assert.Equal("Wings_Loop", p.currentAnimation);
		Assert.Equal(24f, p.groundVel);
		stage.RunTo(75);
		Assert.Equal(9, stage.Count("BoostFireball"));
		stage.RunTo(136);
		Assert.Equal("State_InAir", StateName(p));
		// The three are the template and two shock waves. The loop skips the template by its
		// unchanged name.
		Assert.Equal(3, stage.Count("ProjectileBasic"));
		// The two shock waves play the BigWave controller that FPResources loaded.
		FPBaseObject wave = null;
		while (FPStage.ForEach(ProjectileBasic.classID, ref wave))
			if (wave.name != "ProjectileBasic")
				Assert.Equal("BigWave", wave.GetComponent<Animator>().runtimeAnimatorController.name);
	}

	[Fact]
	public void CycloneOncePerAirtimeDiveKickAndAirCancel()
	{
		Stage stage = Load("lilac-air.stage");
		FPPlayer p = stage.Get<FPPlayer>("Player 1");
		stage.RunTo(40);
		Assert.Equal("State_Lilac_Cyclone", StateName(p));
		Assert.Equal(5f, p.velocity.y);
		stage.RunTo(61);
		// At frame 61 the cyclone's genericTimer reads 21.
		Assert.Equal(21f, p.genericTimer);
		stage.RunTo(121);
		Assert.Equal("State_InAir", StateName(p));
		stage.RunTo(173);
		Assert.Equal("State_Lilac_DivekickPt1", StateName(p));
		stage.RunTo(174);
		Assert.Equal("State_Lilac_DivekickPt2", StateName(p));
		Assert.Equal(3f, p.velocity.x);
		stage.RunTo(182);
		Assert.Equal("State_Ground", StateName(p));
		stage.RunTo(232);
		Assert.Equal(new Vector2(12, 12), p.velocity);
		stage.RunTo(240);
		// The cancel turns (12, 12) into (6, 8) and spawns one BoostExplosion beside its template.
		Assert.Equal(new Vector2(6, 8), p.velocity);
		Assert.Equal(2, stage.Count("BoostExplosion"));
	}

	[Fact]
	public void HairWhipComboAndUppercutDamageAnEnemy()
	{
		Stage stage = Load("lilac-attack.stage");
		FPPlayer p = stage.Get<FPPlayer>("Player 1");
		TowerCannon cannon = stage.Get<TowerCannon>("TowerCannon");
		stage.RunTo(33);
		Assert.Equal(7f, cannon.health);
		Assert.Equal(4f, p.hitStun);
		stage.RunTo(45);
		Assert.Equal("HairWhip2", p.currentAnimation);
		stage.RunTo(63);
		Assert.Equal("HairWhip3", p.currentAnimation);
		// The cannon's health falls from 7 at frame 33 to 1 by frame 63, 6 more over the combo.
		// The uppercut then puts it into State_Death.
		Assert.Equal(1f, cannon.health);
		Assert.Equal(4, stage.Count("HitSpark"));
		stage.RunTo(93);
		Assert.Equal("State_Lilac_Uppercut", StateName(p));
		Assert.Equal("State_Death", cannon.state.Method.Name);
		stage.RunTo(152);
		Assert.Equal("AirAttack2", p.currentAnimation);
		Assert.Equal(3, p.nextAttack);
	}

	[Fact]
	public void StarCardClearsTheStage()
	{
		Stage stage = Load("player-clear.stage");
		FPPlayer p = stage.Get<FPPlayer>("Player 1");
		FPHudMaster hud = stage.Get<FPHudMaster>("HUD");
		ItemStarCard card = stage.Get<ItemStarCard>("Star Card");
		stage.RunTo(37);
		Assert.True(FPStage.timeEnabled);
		// 37 frames at a 60th of a second each make about 0.6167 seconds, checked to four
		// decimals.
		Assert.Equal(37 / 60f, FPStage.time, 4);              // a 60th of a second each frame of play
		float time = FPStage.time;
		stage.RunTo(38);
		Assert.Equal("State_Victory", StateName(p));
		Assert.False(FPStage.timeEnabled);
		Assert.Equal(time, FPStage.time);                     // stopped on the frame the card is touched
		// On the clear the HUD moves to state 2, and the card's results menu points back at this
		// HUD.
		Assert.Equal(2, hud.state);
		Assert.Equal("Results Menu(Clone)", card.resultsMenu.name);
		Assert.Same(hud, card.resultsMenu.stageHud);
		stage.RunTo(42);
		Assert.Equal("Victory", p.currentAnimation);
		Assert.Equal(time, FPStage.time);
		Assert.Equal(0f, p.groundVel);
	}
}
