using System.IO;
using UnityEngine;
using Xunit;

// Enemies, each through its host/stages/enemies-*.stage file, and the shared damage rules.
// Counts include the one far-away template of each spawned type.
public class EnemyTests
{
	static Stage Run(string file, int frames)
	{
		Stage stage = Stage.Load(Path.Combine(StageRun.StagesDir, "enemies-" + file + ".stage"));
		stage.RunTo(frames);
		return stage;
	}

	const string Lilac = StageRun.Lilac + "include enemies.stage\n";

	// A Turretus (FPBaseEnemy) right of Lilac, and her hair whip (power 3) pressed at frame 30, its clip opening the box at 33.
	const string Target = Lilac +
		"object T 260 -568\n+Turretus health=5 faction=\"Enemy\" debrisSprites=[4] hbWeakpoint.left=-16 hbWeakpoint.right=16 hbWeakpoint.top=32 hbWeakpoint.bottom=-32 hbWeakpoint.enabled=true\n+Animator\n+SpriteRenderer\n";
	const string Attack = "hold attack 30\nat 33 \"Player 1\" FPPlayer hbAttack.enabled=true hbAttack.left=0 hbAttack.right=48 hbAttack.top=24 hbAttack.bottom=-24\n";

	[Fact]
	public void KeonBurstsOutChasesHurtsAndDies()
	{
		Stage stage = Run("keon", 30);
		Keon keon = stage.Get<Keon>("Keon");
		Assert.Equal("State_Land", keon.state.Method.Name);
		Assert.Equal(2, stage.Count("WhiteBurst"));
		stage.RunTo(60);
		Assert.Equal(2f, keon.health);
		Assert.Equal(-1.5f, keon.groundVel);
		Assert.Equal(2, stage.Count("HitSpark"));
		stage.RunTo(62);
		Assert.Equal("State_Death", keon.state.Method.Name);
		Assert.Equal(-8f, (float)stage.GetValue("Keon", "Keon", "deathSpinSpeed"));
		Assert.Equal(FPActivationMode.ALWAYS_ACTIVE, keon.activationMode);
		stage.RunTo(95);
		Assert.Equal(0, stage.Count("Keon"));
		Assert.Equal(5, stage.Count("Debris"));
		Assert.Equal(2, stage.Count("Shade"));
		Assert.Equal(2, stage.Count("Explosion"));
	}

	[Fact]
	public void TowerCannonTurnsFiresAVolleyAndBurstsIntoCrystals()
	{
		Stage stage = Run("towercannon", 82);
		TowerCannon cannon = stage.Get<TowerCannon>("TowerCannon");
		Assert.Equal(FPDirection.FACING_LEFT, cannon.direction);
		Assert.Equal(6f, stage.Get<FPPlayer>("Player 1").health);
		stage.RunTo(170);
		Assert.Equal(0, stage.Count("TowerCannon"));
		Assert.Equal(4, stage.Count("ItemCrystal"));
		Assert.Equal(5, stage.Count("Debris"));
	}

	[Fact]
	public void TurretusShootsThenFallsAndDropsCrystals()
	{
		Stage stage = Run("turretus", 90);
		Assert.Equal(2, stage.Count("ProjectileBasic"));
		Turretus turret = stage.Get<Turretus>("Turretus");
		stage.RunTo(112);
		Assert.Equal(2f, turret.health);
		stage.RunTo(124);
		Assert.Equal("State_Death", turret.state.Method.Name);
		stage.RunTo(160);
		Assert.Equal(0, stage.Count("Turretus"));
		Assert.Equal(4, stage.Count("ItemCrystal"));
		Assert.Equal(2, stage.Count("Explosion"));
		stage.RunTo(185);
		FPPlayer lilac = stage.Get<FPPlayer>("Player 1");
		Assert.Equal(3, lilac.crystals);
		Assert.Equal(3, lilac.totalCrystals);
		Assert.Equal(1, stage.Count("ItemCrystal"));
	}

	[Fact]
	public void WoodHopperHopsLashesAndDies()
	{
		Stage stage = Run("woodhopper", 20);
		WoodHopper hopper = stage.Get<WoodHopper>("WoodHopper");
		Assert.Equal(-5f, hopper.velocity.x);
		stage.RunTo(100);
		Assert.True(hopper.hbAttack.enabled);
		Assert.Equal(6.5f, stage.Get<FPPlayer>("Player 1").health);
		stage.RunTo(170);
		Assert.Equal(0, stage.Count("WoodHopper"));
		Assert.Equal(2, stage.Count("Explosion"));

		// Frozen as it falls, then killed again: its tongue went with the first kill, and it dies once more.
		stage = StageRun.Load("include enemies-woodhopper.stage\n" + Frozen(164, "292,-554", 181, "370,-745"), 181);
		Assert.Equal("State_Death", stage.Get<WoodHopper>("WoodHopper").state.Method.Name);
	}

	// Hit boxes are given for one facing and mirrored with the object's flipped scale.
	[Fact]
	public void FlippedHitBoxesReachOnlyTheSideTheObjectFaces()
	{
		// A left-facing eye fires at Lilac below-left of it; its laser box is written for the flipped scale.
		Stage stage = StageRun.Load(Lilac + "object Orb prefab\n+FPChildSprite\n+SpriteRenderer\nobject Laser prefab\n+FPChildSprite\n+Animator\n+SpriteRenderer\n"
			+ "object Eye 520 -480\n+Traumagotcha health=5 faction=\"Enemy\" patrolWidth=300 patrolHeight=16 targetCoordinates=[1] targetCoordinates[0]=0,0 childOrb=@Orb,@Orb childLaser=@Laser hbLaser=[1]\n+Animator\n+SpriteRenderer\n", 170);
		Assert.Equal(-1f, stage.Get<Traumagotcha>("Eye").scale.x);
		Assert.Equal(6f, stage.Get<FPPlayer>("Player 1").health);

		// A second player stands right of the hopper, a little farther than Lilac on its left: the tongue
		// lashes left, reaching Lilac and not the player behind.
		string player2 = File.ReadAllLines(Path.Combine(StageRun.StagesDir, "lilac.stage"))[6].Replace("direction=FACING_RIGHT ", "");
		// Player 2 comes first: the last player to start sets the spawn point that Player 1 is put on.
		System.Func<int, string> withPlayer2 = x => "include base.stage\nobject \"Player 2\" " + x + " -568\n" + player2 + "\n+Animator\n+SpriteRenderer\n" + Lilac.Replace("include base.stage\n", "");
		stage = StageRun.Load(withPlayer2(410) + File.ReadAllText(Path.Combine(StageRun.StagesDir, "enemies-woodhopper.stage")).Split("enemies.stage\n")[1].Replace("WoodHopper 340", "WoodHopper 440"), 104);
		Assert.Equal(FPDirection.FACING_LEFT, stage.Get<WoodHopper>("WoodHopper").direction);
		Assert.Equal(6.5f, stage.Get<FPPlayer>("Player 1").health);
		Assert.Equal(7f, stage.Get<FPPlayer>("Player 2").health);

		// A left-facing beam grows leftward from its spawn point: Lilac left of it burns, a player right of it doesn't.
		stage = StageRun.Load(withPlayer2(300) + "include bosses.stage\nspawn 20 Beam ChargeBeam 250 -560 direction=FACING_LEFT speed=10\n", 52);
		Assert.Equal(6f, stage.Get<FPPlayer>("Player 1").health);
		Assert.Equal(7f, stage.Get<FPPlayer>("Player 2").health);

		// Lilac turns left and whips with a clip's forward box: the cannon on her left is hit, the one behind her isn't.
		string cannon = " 260 -568\n+TowerCannon health=10 faction=\"Enemy\" shotsToFire=0 collisionSensors=[14] halfWidth=16 halfHeight=32 terrainCollision=true collisionLayer=512 hbWeakpoint.left=-16 hbWeakpoint.right=16 hbWeakpoint.top=32 hbWeakpoint.bottom=-32 hbWeakpoint.enabled=true debrisSprites=[4]\n+Animator\n+SpriteRenderer\n";
		stage = StageRun.Load(Lilac + "object Ahead" + cannon.Replace("260", "150") + "object Behind" + cannon
			+ "hold left 25\nhold attack 30\nat 33 \"Player 1\" FPPlayer hbAttack.enabled=true hbAttack.left=0 hbAttack.right=48 hbAttack.top=24 hbAttack.bottom=-24\n", 34);
		Assert.Equal(7f, stage.Get<TowerCannon>("Ahead").health);
		Assert.Equal(10f, stage.Get<TowerCannon>("Behind").health);
	}

	[Fact]
	public void MillasShieldTurnsBackACannonShot()
	{
		// The cannon turns toward Milla at frame 50 and fires; her shield is up from frame 5.
		Stage stage = StageRun.Load("include base.stage\ninclude milla.stage\ninclude effects.stage\ninclude enemies.stage\nhold special 5 100\n"
			+ "object TowerCannon 400 -568\n+TowerCannon faction=\"Enemy\" direction=FACING_RIGHT shotVelocityX=7 shotsToFire=3 collisionSensors=[14] halfWidth=16 halfHeight=32 terrainCollision=true collisionLayer=512 debrisSprites=[4]\n+Animator\n+SpriteRenderer\n", 80);
		ProjectileBasic shot = stage.Get<ProjectileBasic>("ProjectileBasic(Clone)");
		Assert.Equal(new Vector2(-7, 0), shot.velocity);
		stage.RunTo(84);
		Assert.Equal(new Vector2(7, 0), shot.velocity);
		Assert.Equal("Player", shot.faction);
		stage.RunTo(100);
		Assert.Equal(7f, stage.Get<FPPlayer>("Player 1").health);
	}

	[Fact]
	public void MeteorRollerFallsOntoItsSpotRollsAndDies()
	{
		Stage stage = Run("meteorroller", 2);
		MeteorRoller meteor = stage.Get<MeteorRoller>("MeteorRoller");
		Assert.Equal(new Vector2(1100, 32), meteor.position);
		Assert.Equal(2, stage.Count("Warning"));
		stage.RunTo(80);
		Assert.Equal(-4f, meteor.groundVel);
		Assert.Equal(1, stage.Count("Warning"));
		stage.RunTo(180);
		Assert.Equal(0, stage.Count("MeteorRoller"));

		// Killed while rolling, frozen as it falls, then killed again: its flames went with the first kill.
		stage = StageRun.Load("include enemies-meteorroller.stage\n" + Frozen(147, "365,-549", 163, "367,-550"), 163);
		Assert.Equal("State_Death", stage.Get<MeteorRoller>("MeteorRoller").state.Method.Name);
	}

	[Fact]
	public void PellerAimsDropsBombVolleysAndDies()
	{
		Stage stage = Run("peller", 98);
		Assert.Equal(6, stage.Count("PellerBomb"));
		// The first bomb of the volley falls (velocity.y < 0), touches the floor and bounces up at 5.
		PellerBomb bomb = stage.Get<PellerBomb>("PellerBomb(Clone)");
		Assert.True(bomb.velocity.y < 0);
		stage.RunTo(99);
		Assert.Equal(5f, bomb.velocity.y);
		Peller peller = stage.Get<Peller>("Peller");
		stage.RunTo(152);
		Assert.Equal(2f, peller.health);
		stage.RunTo(167);
		Assert.Equal("State_Death", peller.state.Method.Name);
		stage.RunTo(210);
		Assert.Equal(0, stage.Count("Peller"));
		Assert.Equal(7, stage.Count("PellerBomb"));

		// A bomb on a player who is still invincible after a hit passes her by.
		stage = StageRun.Load(Lilac + "at 1 \"Player 1\" FPPlayer invincibilityTime=60\nspawn 10 B PellerBomb 200 -568\n", 12);
		Assert.Equal(7f, stage.Get<FPPlayer>("Player 1").health);
		Assert.Equal(2, stage.Count("PellerBomb"));
	}

	[Fact]
	public void JawdropDropsOnThePlayerOpensAndDies()
	{
		Stage stage = Run("jawdrop", 8);
		Jawdrop jaw = stage.Get<Jawdrop>("Jawdrop");
		Assert.True(jaw.hbSpike.enabled);
		Assert.Equal(2, stage.Count("Warning"));
		stage.RunTo(70);
		Assert.Equal(-576f, jaw.position.y);
		Assert.True(jaw.hbAttack.enabled);
		stage.RunTo(200);
		Assert.Equal(0, stage.Count("Jawdrop"));
		Assert.Equal(2, stage.Count("Shade"));
	}

	[Fact]
	public void TraumagotchaPatrolsFiresItsLaserAndDies()
	{
		Stage stage = Run("traumagotcha", 130);
		Traumagotcha eye = stage.Get<Traumagotcha>("Traumagotcha");
		Assert.True(eye.hbLaser[0].enabled);
		Assert.Equal(6f, stage.Get<FPPlayer>("Player 1").health);
		stage.RunTo(163);
		Assert.Equal(2f, eye.health);
		stage.RunTo(178);
		Assert.Equal("State_Death", eye.state.Method.Name);
		stage.RunTo(230);
		Assert.Equal(0, stage.Count("Traumagotcha"));
		Assert.Equal(4, stage.Count("ItemCrystal"));

		// Frozen by a freeze orb as it falls, then killed again by an item box: the lasers that went
		// with the first kill are skipped, and it falls once more.
		stage = StageRun.Load("include enemies-traumagotcha.stage\n" + Frozen(200, "345,-417", 215, "349,-417"), 216);
		eye = stage.Get<Traumagotcha>("Traumagotcha");
		Assert.Equal("State_Death", eye.state.Method.Name);
		Assert.True(eye.health < 0);
	}

	// A freeze orb (as Neera throws it) spawned at frame f and gone the next frame (its clip ends), and an
	// item box put at boxAt at frame k.
	static string Frozen(int f, string at, int k, string boxAt) =>
		"object NeeraFreeze -5000 5000\n+NeeraFreeze faction=\"Player\" freezeTime=180 collisionSensors=[14] halfWidth=8 halfHeight=8 hbTouch.left=-12 hbTouch.right=12 hbTouch.top=12 hbTouch.bottom=-12 hbTouch.enabled=true\n+Animator\n+SpriteRenderer\n"
		+ "object Box -5000 5000\n+ItemBox hbAttack.left=-16 hbAttack.right=16 hbAttack.top=16 hbAttack.bottom=-16 hbAttack.enabled=true\n"
		+ "spawn " + f + " Orb NeeraFreeze " + at.Replace(",", " ") + "\nat " + (f + 1) + " Orb NeeraFreeze animationFinished=true\n"
		+ "at " + k + " Box ItemBox position=" + boxAt + "\n";

	[Fact]
	public void MacerBallBouncesIsReflectedByMillasShieldAndExplodes()
	{
		Stage stage = Run("macerball", 14);
		MacerBall ball = stage.Get<MacerBall>("MacerBall");
		Assert.Equal("Player", ball.faction);
		Assert.Equal(3f, ball.velocity.x);
		stage.RunTo(46);
		Assert.Equal(8.875f, ball.velocity.y);
		stage.RunTo(130);
		Assert.Equal(2, stage.Count("Explosion"));
		Assert.Equal(0, stage.Count("MacerBall"));
	}

	[Fact]
	public void PlantBlockFallsWhenTriggeredAndBreaks()
	{
		Stage stage = Run("plantblock", 4);
		PlantBlock block = stage.Get<PlantBlock>("PlantBlock");
		Assert.True(stage.Get<PlantBlockFallTrigger>("Trigger").active);
		Assert.Equal(-504.9f, block.position.y, 3);
		stage.RunTo(30);
		Assert.Equal(-568f, block.position.y);
		stage.RunTo(34);
		Assert.False(block.GetComponent<BoxCollider2D>().enabled);
		Assert.Equal(5, stage.Count("Glass"));
		Assert.Equal(18, stage.Count("FallingLeaf"));

		// Broken while it falls, it lands still always active, so it can respawn once off screen.
		stage = StageRun.Load(File.ReadAllText(Path.Combine(StageRun.StagesDir, "enemies-plantblock.stage")).Replace("attack 30\nat 33", "attack 10\nat 13").Replace("at 36", "at 16"), 30);
		block = stage.Get<PlantBlock>("PlantBlock");
		Assert.Equal(-568f, block.position.y);
		Assert.Equal(FPActivationMode.ALWAYS_ACTIVE, block.activationMode);
	}

	[Fact]
	public void LargeBellSwingsOnAnExplosionAndReleasesItsItemsOnce()
	{
		Stage stage = Run("largebell", 21);
		LargeBell bell = stage.Get<LargeBell>("LargeBell");
		Assert.Equal(4, stage.Count("ItemCrystal"));
		stage.RunTo(32);
		Assert.Equal(4, stage.Count("ItemPetal"));
		Assert.False(stage.Get<LargeBell>("Petal Bell").containsPetals);
		stage.RunTo(36);
		Assert.Equal(15.2f, Mathf.Abs(bell.angle), 1);
		stage.RunTo(120);
		Assert.True(Mathf.Abs(bell.angle) < 8);
		Assert.Equal(4, stage.Count("ItemCrystal"));
		ItemCrystal crystal = null;
		FPBaseObject obj = null;
		while (FPStage.ForEach(ItemCrystal.classID, ref obj))
			crystal = (ItemCrystal)obj;
		Assert.Null(crystal.state);
		Assert.True(crystal.position.y < -570);
	}

	[Fact]
	public void FPBaseEnemyHitsBlocksAndKills()
	{
		// hbBlock only: the attack is blocked (HitBlock, invincibility), no damage.
		Stage stage = StageRun.Load(Target + "at 1 T Turretus hbWeakpoint.enabled=false hbBlock.left=-16 hbBlock.right=16 hbBlock.top=32 hbBlock.bottom=-32 hbBlock.enabled=true\n" + Attack, 33);
		Turretus t = stage.Get<Turretus>("T");
		Assert.Equal(5f, t.health);
		Assert.Equal(2, stage.Count("HitBlock"));
		Assert.Equal(5f, t.invincibility);
		Assert.Equal(4f, stage.Get<FPPlayer>("Player 1").hitStun);

		// Weakpoint: 3 a hit, 5 frames apart, the second one kills.
		stage = StageRun.Load(Target + Attack, 38);
		t = stage.Get<Turretus>("T");
		Assert.Equal(-1f, t.health);
		Assert.Equal("State_Death", t.state.Method.Name);
		Assert.Equal(3, stage.Count("HitSpark"));
	}

	[Fact]
	public void ItemBoxHitDealsFixedDamageAndKnocksAway()
	{
		Stage stage = StageRun.Load(Target +
			"object Box 230 -560\n+ItemBox velocity=6,0 hbAttack.left=-16 hbAttack.right=16 hbAttack.top=16 hbAttack.bottom=-16 hbAttack.enabled=true\n", 2);
		Turretus t = stage.Get<Turretus>("T");
		Assert.Equal("State_Death", t.state.Method.Name);
		Assert.Equal(-15f, t.health);
		Assert.Equal(-9f, (float)stage.GetValue("T", "Turretus", "deathSpinSpeed"));
	}

	[Fact]
	public void FreezeShotEncasesAnEnemyAndTheKillShattersTheIce()
	{
		Stage stage = Run("freeze", 96);
		Turretus t = stage.Get<Turretus>("Turretus");
		Assert.True(t.frozen && t.iceBlock != null);
		Assert.Equal(180f, t.freezeTimer);
		Assert.Equal(1f, t.health);
		stage.RunTo(131);
		Assert.True(t.frozen);
		stage.RunTo(132);
		Assert.Equal("State_Death", t.state.Method.Name);
		Assert.True(t.cannotBeFrozen && t.iceBlock == null);
		Assert.Equal(9, stage.Count("Glass"));
	}

	[Fact]
	public void WarningFollowsItsParentForItsDurationAndSplashesRiseFromTheSurface()
	{
		Stage stage = StageRun.Load(Lilac + "object Water 0 -650\n+FPWaterSurface\n" +
			"spawn 2 W Warning 0 0 duration=5 snapToParent=true parentObject=@\"Player 1\" parentOffset=0,40\n", 3);
		Assert.Equal(stage.Get<FPPlayer>("Player 1").position + new Vector2(0, 40), stage.Get<Warning>("W").position);
		stage.RunTo(7);
		Assert.Equal(1, stage.Count("Warning"));
		stage.Find("Water").GetComponent<FPWaterSurface>().CreateSplash(300, 24);
		Assert.Equal(7, stage.Count("TinySplash"));
		FPBaseObject obj = null;
		while (FPStage.ForEach(TinySplash.classID, ref obj))
			if (obj.name != "TinySplash")
				Assert.True(obj.position.y == -650 && obj.velocity.y > 0);
	}
}
