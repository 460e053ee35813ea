using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Bosses run from their stage files under host/stages (bosses-*.stage), which hold Player 1, the
// boss and the clip events and curves the boss's clips would give.
public class BossTests
{
	static Stage Boss(string file) => Stage.Load(Path.Combine(StageRun.StagesDir, file));

	static string State(FPObjectState state) => state == null ? "none" : state.Method.Name;

	// The boss's stage file without its at lines for Player 1's attack box: the test aims the box itself.
	static Stage BossWithoutAttackLines(string file) => StageRun.Load(string.Join("\n",
		File.ReadAllLines(Path.Combine(StageRun.StagesDir, file)).Where(l => !l.StartsWith("at ") || !l.Contains("hbAttack"))));

	// Where a zone placed at offset from its boss stands now: the offset mirrored with the boss's flipped body.
	static Vector2 OnBoss(FPBaseObject boss, Vector2 offset) =>
		boss.position + new Vector2(offset.x * boss.transform.localScale.x, offset.y);

	// Opens Player 1's attack box, the size of a hair whip (48 by 48), over target, given in her facing's frame.
	static void AimAttack(FPPlayer p, Vector2 target)
	{
		float dx = (target.x - p.position.x) * Mathf.Sign(p.scale.x), dy = target.y - p.position.y;
		p.hbAttack = new FPHitBox { left = dx - 24, right = dx + 24, top = dy + 24, bottom = dy - 24, enabled = true };
	}

	[Fact]
	public void ProtoPincerRisesBouncesFlinchesOnItsEyesAndDiesIntoAStarCard()
	{
		Stage stage = BossWithoutAttackLines("bosses-protopincer.stage");
		ProtoPincer boss = stage.Get<ProtoPincer>("Boss");
		BossWeakpoint eye = stage.Get<BossWeakpoint>("Boss Left Eye");
		BossWeakpoint rightEye = stage.Get<BossWeakpoint>("Boss Right Eye");
		FPPlayer player = stage.Get<FPPlayer>("Player 1");
		stage.RunTo(3);
		Assert.Equal(-536f - 1440f, boss.position.y);
		float y = boss.position.y;
		stage.Step();
		Assert.Equal(y + 16f, boss.position.y);
		int maxBombs = 0;
		bool ballSpeed = false, flinched = false, clawed = false;
		float eyeHits = 0, healthBefore = boss.health;
		while (stage.Frame < 2000 && boss != null)
		{
			string before = State(boss.state);
			// Player 1 whips at one eye or the other, where it should now stand on the crab, unless it is a ball.
			if (stage.Frame >= 520 && !before.StartsWith("State_Ball"))
				AimAttack(player, OnBoss(boss, new Vector2(stage.Frame % 2 == 0 ? -24 : 24, 48)));
			stage.Step();
			if (boss == null) break;
			string now = State(boss.state);
			// Each eye rides on the crab, mirrored with its flipped body, on every frame of the fight.
			Assert.Equal(boss.direction == FPDirection.FACING_LEFT ? -1f : 1f, boss.transform.localScale.x);
			Assert.Equal(OnBoss(boss, new Vector2(-24, 48)), eye.position);
			Assert.Equal(OnBoss(boss, new Vector2(24, 48)), rightEye.position);
			// Ball speed 10 + (200 - (100 - 50)) * 0.05 = 17.5 on each axis.
			if (before == "State_Initialize" && now == "State_BallMode")
				ballSpeed = boss.velocity == new Vector2(17.5f, 17.5f);
			if (now == "State_Claw") clawed = true;
			if (before != now && now == "State_BallModeEnter")
				flinched = eye.invincibility > 55f && boss.health <= 50f;
			if (boss.health < healthBefore) eyeHits++;
			healthBefore = boss.health;
			maxBombs = Mathf.Max(maxBombs, stage.Count("StingerBomb"));
		}
		Assert.True(ballSpeed && clawed && flinched);
		Assert.True(maxBombs >= 2);              // a bomb beside the template after a floor bounce
		Assert.True(player.health < 7);           // the ball hurt Player 1
		Assert.True(eyeHits >= 20);               // 100 health taken 2 + 2 at a time through the eyes
		Assert.True(stage.Find("Boss") == null);  // destroyed at the end of its death sequence
		Assert.Equal(2, stage.Count("ItemStarCard"));
		Assert.Equal(2, stage.Count("Shade"));

		// A killing blow on its body while it walks, its walk timer well past 35, starts the death
		// sequence at 35 at a quarter speed and stops the boss music.
		stage = BossWithoutAttackLines("bosses-protopincer.stage");
		boss = stage.Get<ProtoPincer>("Boss");
		player = stage.Get<FPPlayer>("Player 1");
		while (State(boss.state) != "State_Walking" || (float)stage.GetValue("Boss", "ProtoPincer", "genericTimer") < 70)
			stage.Step();
		boss.health = 1;
		boss.hbWeakpoint = new FPHitBox { left = -64, right = 64, top = 64, bottom = -64, enabled = true };
		AimAttack(player, boss.position);
		stage.Step();
		Assert.Equal("State_Death", State(boss.state));
		Assert.Null(FPAudio.music);
		stage.Step();
		Assert.Equal(0.25f, FPStage.deltaTime);
		Assert.Equal(35.25f, (float)stage.GetValue("Boss", "ProtoPincer", "genericTimer"));
	}

	[Fact]
	public void TriggerJoyAmbushesAtItsFirstPointThenFightsShootsLasersAndExplodes()
	{
		Stage stage = BossWithoutAttackLines("bosses-triggerjoy.stage");
		TriggerJoy boss = stage.Get<TriggerJoy>("Mech");
		BossWeakpoint cannonBase = stage.Get<BossWeakpoint>("Mech Cannon Base");
		FPPlayer player = stage.Get<FPPlayer>("Player 1");
		stage.RunTo(3);
		Assert.Equal(new Vector2(120, -300), boss.position);
		Assert.Equal(1, boss.currentActivationPoint);
		stage.RunTo(8);
		Assert.Equal(1 + 3, stage.Count("SmokeBlast"));   // the landing's 3 smoke blasts
		Assert.Equal(1f, FPStage.deltaTime);               // an ambush landing keeps full speed
		bool slowLanding = false, lasers = false;
		Vector2 lastBase = cannonBase.position;
		while (stage.Frame < stage.Frames)
		{
			// Player 1 whips at the cannon base where it should now stand on the mech.
			if (stage.Frame >= 600 && stage.Frame < 900 && boss != null)
				AimAttack(player, OnBoss(boss, new Vector2(10, 32)));
			stage.Step();
			if (boss != null)
			{
				// The cannon base rides on the mech, mirrored with its flipped body.
				Assert.Equal(boss.direction == FPDirection.FACING_LEFT ? -1f : 1f, boss.transform.localScale.x);
				Assert.Equal(OnBoss(boss, new Vector2(10, 32)), cannonBase.position);
				lastBase = cannonBase.position;
			}
			if (boss != null && boss.currentActivationPoint == 2 && State(boss.state) == "State_Falling" && boss.onGround)
				slowLanding = FPStage.deltaTime == 0.5f;
			if (stage.Count("ProjectileBasic") == 1 + 7 && stage.Count("Warning") == 1 + 7)
				lasers = true;
		}
		Assert.True(slowLanding && lasers);
		Assert.True(stage.Get<FPPlayer>("Player 1").health < 7);
		Assert.True(stage.Find("Mech") == null);
		Assert.Equal(2, stage.Count("ItemStarCard"));
		// The star card appears where the cannon base last stood, on the stage.
		Assert.Equal(lastBase, stage.Get<ItemStarCard>("ItemStarCard(Clone)").position);
		Assert.InRange(lastBase.x, 0, 2000);
	}

	[Fact]
	public void DrakeCoccoonShootsSparksAndOnceReleasedTearsItsWebsAndCrashesThroughTheBlocks()
	{
		Stage stage = Boss("bosses-drakecoccoon.stage");
		DrakeCoccoon boss = stage.Get<DrakeCoccoon>("Coccoon");
		stage.RunTo(73);
		Assert.Equal(1 + 1, stage.Count("DelaySpark"));
		stage.RunTo(151);
		Assert.Equal(1 + 5, stage.Count("ProjectileBasic"));   // the spark's fan: 9 shots 6 frames apart around
		stage.RunTo(158);                                        // the aim, those toward the floor already burst
		Assert.Equal(1, stage.Count("DelaySpark"));
		Assert.True(boss.health < 40);                          // Player 1's attack box hurt it
		stage.RunTo(202);
		Assert.Equal("State_Shooting", State(boss.state)); // the weak point keeps it alive
		DCWeakPoint point = stage.Get<DCWeakPoint>("DC Point");
		stage.Step();                                           // until Lilac's whip kills it: it falls
		Assert.True(point.health <= 0 && point.falling);
		stage.RunTo(230);
		Assert.Equal("State_Death", State(boss.state));
		Assert.Equal(0, stage.Count("DCWeb"));
		Assert.Equal(3, stage.Count("FPBreakable"));
		stage.RunTo(400);
		Assert.Equal(0, stage.Count("FPBreakable"));
		Assert.Equal(1 + 5, stage.Count("ItemCrystal"));
		Assert.True(stage.Find("Coccoon") == null);
	}

	[Fact]
	public void DrakeCoccoonWithoutAWeakPointDiesOnItsFourthFrame()
	{
		Stage stage = StageRun.Load("include bosses-drakecoccoon.stage\nat 1 \"DC Point\" DCWeakPoint parentObject=none\n");
		DrakeCoccoon boss = stage.Get<DrakeCoccoon>("Coccoon");
		stage.RunTo(3);
		Assert.Equal("State_Default", State(boss.state));
		stage.Step();
		Assert.Equal("State_Death", State(boss.state));
	}

	[Fact]
	public void ChargeBeamChargesThenTravelsAndBurnsPlayer1()
	{
		Stage stage = Boss("bosses-chargebeam.stage");
		stage.RunTo(39);
		ChargeBeam beam = stage.Get<ChargeBeam>("Beam");
		Assert.Equal(1, stage.Count("Warning"));
		stage.RunTo(50);
		Assert.Equal(2, stage.Count("Warning"));
		Assert.Equal(700f, beam.position.x);
		Assert.Equal(100f, beam.hbTouch.right, 3);
		stage.RunTo(60);
		Assert.Equal(600f, beam.position.x);
		stage.RunTo(240);
		Assert.Equal(6f, stage.Get<FPPlayer>("Player 1").health);
		Assert.Equal(2, stage.Count("ChargeBeam"));
		stage.Step();
		Assert.Equal(1, stage.Count("ChargeBeam"));
	}

	[Fact]
	public void BossAlertZoneShowsTheWarningOnceAndTheBossFlashGrowsAndFades()
	{
		Stage stage = Boss("bosses-alert.stage");
		stage.RunTo(40);
		Assert.Equal(1, stage.Count("BossAlertBar"));
		Assert.False(FPAudio.musicFading);
		stage.Step();
		Assert.Equal(2, stage.Count("BossAlertBar"));
		Assert.Equal(2, stage.Count("BossAlertText"));
		Assert.True(FPAudio.musicFading);
		Assert.Equal(13.2f, stage.Get<Transform>("Flash").localScale.y, 3);
		stage.RunTo(141);
		Assert.Equal(2, stage.Count("BossAlertText"));
		stage.Step();
		Assert.Equal(1, stage.Count("BossAlertText"));
		stage.RunTo(200);
		Assert.Equal(1, stage.Count("BossAlertBar"));
		Assert.True(stage.Find("Flash") == null);
	}

	[Fact]
	public void BreakablesBreakOnAPlayerAttackUnlessScriptedOnly()
	{
		Stage stage = StageRun.Load(StageRun.Lilac + "include enemies.stage\n" +
			"object Open 260 -584 layer=9 tag=\"Terrain Solid\"\n+FPBreakable hbSolid.left=-16 hbSolid.right=16 hbSolid.top=16 hbSolid.bottom=-16 hbSolid.enabled=true debrisSprites=[3]\n+BoxCollider2D size=32,32\n" +
			"object Scripted 140 -584 layer=9 tag=\"Terrain Solid\"\n+FPBreakable scriptedBreakOnly=true hbSolid.left=-16 hbSolid.right=16 hbSolid.top=16 hbSolid.bottom=-16 hbSolid.enabled=true\n+BoxCollider2D size=32,32\n" +
			"at 30 \"Player 1\" FPPlayer hbAttack.enabled=true hbAttack.left=-80 hbAttack.right=80 hbAttack.top=40 hbAttack.bottom=-40\n", 31);
		Assert.Equal(1, stage.Count("FPBreakable"));
		Assert.True(stage.Find("Open") == null);
		Assert.Equal(1 + 3, stage.Count("Debris"));
		stage.Get<FPBreakable>("Scripted").Hit();
		Assert.Equal(0, stage.Count("FPBreakable"));
	}
}
