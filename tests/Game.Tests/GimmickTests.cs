/*
 * Runs stage gimmicks and zone triggers from their stage files through the real frame loop, then
 * checks positions, velocities, states and object counts at chosen frames. Run loads a
 * gimmicks-*.stage file and can advance it to a frame, and Live gathers every live object of one
 * class ID through FPStage.ForEach. Where a test checks a change within a single frame, it reads a
 * value, calls Step once and compares the two. Some checks read static state instead of one
 * object: FPStage's checkpoint fields and FPCamera.stageCamera's bounds and parallax layers.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Stage gimmicks and zone triggers, each through its host/stages/gimmicks-*.stage file.
public class GimmickTests
{
	/// <summary>
	/// With the default frames of 0, or any value below 1, RunTo is skipped and the stage comes
	/// back at whatever frame Load leaves it on.
	/// </summary>
	static Stage Run(string file, int frames = 0)
	{
		Stage stage = Stage.Load(Path.Combine(StageRun.StagesDir, "gimmicks-" + file + ".stage"));
		if (frames > 0)
			stage.RunTo(frames);
		return stage;
	}

	/// <summary>
	/// ForEach moves obj to the next object of the class on each call, starting from null, and
	/// returns false at the end. The cast throws if classID names objects that are not T, so each
	/// caller pairs the class ID with its own type.
	/// </summary>
	static List<T> Live<T>(int classID) where T : FPBaseObject
	{
		var list = new List<T>();
		FPBaseObject obj = null;
		while (FPStage.ForEach(classID, ref obj))
			list.Add((T)obj);
		return list;
	}

	[Fact]
	public void SpringsLaunchUpDownAndSideways()
	{
		Stage stage = Run("spring", 2);
		FPPlayer player = stage.Get<FPPlayer>("Player 1");
		Assert.Equal(new Vector2(0, 12), player.velocity);
		Assert.True(player.state == player.State_InAir && player.currentAnimation == "Spring" && !player.onGround);
		stage.RunTo(14);
		Assert.Equal(-8f, player.velocity.y);
		stage.RunTo(133);
		Assert.Equal(-10f, player.groundVel);
		Assert.Equal(FPDirection.FACING_LEFT, player.direction);
		Assert.True(player.inputLock > 0);
	}

	[Fact]
	public void BoostRampKicksOnceAndBoostRingHoldsItsLaunch()
	{
		Stage stage = Run("boost", 34);
		FPPlayer player = stage.Get<FPPlayer>("Player 1");
		float before = player.groundVel;
		stage.Step();
		// The ramp raises speed to at least 10 and then adds 10. For example, 6 gives 20 and 14
		// gives 24.
		Assert.Equal(Mathf.Max(10, before) + 10, player.groundVel);
		Assert.True(player.state == player.State_Guard && player.guardTime > 0);
		stage.Step();
		// The second step leaves the speed at 20, which shows the ramp adds its kick only on the
		// frame she meets it.
		Assert.Equal(20f, player.groundVel);
		while (player.currentAnimation != "BoostRing")
			stage.Step();
		Assert.Equal(new Vector2(900, -560), player.position);
		// For 19 frames in the ring, velocity holds (12, 0) to three decimals, so no gravity or
		// friction acts while it carries her.
		for (int i = 0; i < 19; i++)
		{
			Assert.Equal(12f, player.velocity.x, 3);
			Assert.Equal(0f, player.velocity.y, 3);
			stage.Step();
		}
		Assert.Equal(3, stage.Count("GuardFlash"));
	}

	[Fact]
	public void BarLiftSinksUnderTheHangingPlayerAndDriftsBack()
	{
		Stage stage = Run("barlift", 100);
		FPPlayer player = stage.Get<FPPlayer>("Player 1");
		BarLift lift = stage.Get<BarLift>("Bar Lift");
		Assert.True(player.state == player.State_Hanging && player.targetGimmick == lift);
		Assert.True(lift.position.y < -440);
		// While hanging she is kept 28 units below the lift. At frame 300 the lift is back at
		// -420, its rest height.
		Assert.Equal(lift.position.y - 28, player.position.y, 3);
		stage.RunTo(300);
		Assert.NotEqual(player.State_Hanging, player.state);
		Assert.Equal(-420f, lift.position.y);
	}

	[Fact]
	public void LeverPullsSwingTheDrawbridgeBetweenItsAngles()
	{
		Stage stage = Run("drawbridge", 95);
		DrawbridgeLever lever = stage.Get<DrawbridgeLever>("Drawbridge Lever");
		Drawbridge bridge = stage.Get<Drawbridge>("Drawbridge");
		// The pulled lever sits between 39 and 40 units below startY. At frame 121 it has returned
		// exactly to startY.
		Assert.True(lever.position.y < lever.startY - 39 && lever.position.y >= lever.startY - 40);
		Assert.Equal(-90f, bridge.angle);
		stage.RunTo(121);
		Assert.Equal(lever.startY, lever.position.y);
		stage.RunTo(170);
		Assert.Equal(0f, bridge.angle);

		// Carried past the end of the bar while her bar timer runs, she lets go of it.
		stage = StageRun.Load("include gimmicks-drawbridge.stage\nat 60 \"Player 1\" FPPlayer barTimer=30 gimmickOffset.x=40\n", 61);
		// The script sets barTimer and pushes gimmickOffset.x to 40 at frame 60, so a single frame
		// decides that she drops.
		Assert.Equal("State_InAir", stage.Get<FPPlayer>("Player 1").state.Method.Name);
	}

	[Fact]
	public void TrainCarriesItsRiderAndRespawnsAtTheOffsetStart()
	{
		Stage stage = Run("train", 120);
		FPPlayer player = stage.Get<FPPlayer>("Player 1");
		MovingTrain train = stage.Get<MovingTrain>("Train");
		float x = player.position.x, tx = train.position.x;
		stage.Step();
		// Rider and train both move 4 in the same step, and currentPlatformVelocity carries that 4
		// as the platform's push.
		Assert.Equal(4f, player.position.x - x, 3);
		Assert.Equal(4f, train.position.x - tx, 3);
		Assert.Equal(-600f, train.position.y);
		Assert.Equal(new Vector2(4, 0), player.currentPlatformVelocity);
		stage.RunTo(245);
		// At frame 245 the train is parked at (100, 999). By frame 300 it is back on the -600
		// track.
		Assert.Equal(new Vector2(100, 999), train.position);
		stage.RunTo(300);
		Assert.Equal(-600f, train.position.y);
	}

	[Fact]
	public void ForceZonesPushLiftAndSplash()
	{
		Stage stage = Run("forces", 30);
		FPPlayer player = stage.Get<FPPlayer>("Player 1");
		float x = player.position.x;
		stage.Step();
		// The zone moves her position by 2 while velocity.x stays 0, so the push is added to
		// position and never to her speed.
		Assert.Equal(2f, player.position.x - x, 3);
		Assert.Equal(0f, player.velocity.x);

		// Updraft: +1 a frame net of gravity, capped at pushSpeed.y.
		float maxVy = float.MinValue;
		while (stage.Frame < 130)
		{
			float vy = player.velocity.y;
			stage.Step();
			// Only airborne frames within 52 units of x = 700 count as inside the updraft.
			bool inWind = Mathf.Abs(player.position.x - 700) < 52 && !player.onGround;
			// The exact +1 is checked only from speeds below 7. From 7 a step lands on or under
			// the cap of 8, which maxVy confirms.
			if (inWind && vy < 7)
				Assert.Equal(vy + 1, player.velocity.y, 3);
			if (inWind)
				maxVy = Mathf.Max(maxVy, player.velocity.y);
		}
		Assert.Equal(8f, maxVy);
		Assert.True(stage.Count("FallingLeaf") > 10);

		// Fountain: +strength a frame against gravity, splashes parented to the player.
		stage.RunTo(192);
		float vy0 = player.velocity.y;
		stage.Step();
		// Net change is +0.625 a frame: the fountain's +1 less gravity's 0.375. For example, -3
		// becomes -2.375.
		Assert.Equal(vy0 + 1 - 0.375f, player.velocity.y, 3);
		TinySplash splash = Live<TinySplash>(TinySplash.classID).Find(s => s.parentObject == player);
		// A splash parented to the player keeps its x at the player's x plus its own xOffset.
		Assert.Equal(player.position.x + splash.xOffset, splash.position.x, 3);
		// An unparented spray past x = 1000 moves by exactly its velocity in one step.
		TinySplash spray = Live<TinySplash>(TinySplash.classID).Find(s => s.parentObject == null && s.position.x > 1000);
		Vector2 sprayPos = spray.position;
		stage.Step();
		Assert.Equal(sprayPos + spray.velocity, spray.position);
	}

	[Fact]
	public void PushBlockMovesWithThePlayerAndFallsOffTheLedge()
	{
		Stage stage = Run("pushblock", 80);
		FPPushBlock crate = stage.Get<FPPushBlock>("Crate");
		FPPlayer player = stage.Get<FPPlayer>("Player 1");
		float cx = crate.position.x, px = player.position.x;
		stage.Step();
		Assert.Equal(1f, crate.position.x - cx, 3);
		Assert.Equal(1f, player.position.x - px, 3);
		// The crate is her wall collider while she pushes, and crate and player each advance 1
		// unit a frame.
		Assert.Same(crate.GetComponent<Collider2D>(), player.colliderWall);
		stage.RunTo(170);
		Assert.False(crate.onGround);
		stage.RunTo(200);
		Assert.True(crate.onGround);
		// Pushed off the ledge, it is airborne at frame 170 and comes to rest on the lower floor
		// at -564 by frame 200.
		Assert.Equal(-564f, crate.position.y);
	}

	[Fact]
	public void PipeCarriesThePlayerRoundAndLaunchesHerOut()
	{
		Stage stage = Run("pipe", 52);
		FPPlayer player = stage.Get<FPPlayer>("Player 1");
		Assert.True(player.state == player.State_Ball);
		Assert.Equal(-568f, player.position.y);
		stage.RunTo(64);
		// At frame 64 she is 100 units, to a whole unit, from (600, -468) while she travels round
		// the pipe.
		Assert.Equal(100f, Vector2.Distance(player.position, new Vector2(600, -472 + 4)), 0);
		while (player.state == player.State_Ball)
			stage.Step();
		Assert.Equal(-18f, player.velocity.x);
		Assert.Equal(FPDirection.FACING_LEFT, player.direction);
		// She leaves the pipe moving left at 18, 200 units above the -568 floor she entered from.
		Assert.Equal(-368f, player.position.y, 0);
		stage.RunTo(100);
		Assert.Equal(5, stage.Count("SmokeBlast"));
	}

	[Fact]
	public void WireTreeSwingsTheAirbornePlayerUntilSheJumps()
	{
		Stage stage = Run("wiretree", 72);
		FPPlayer player = stage.Get<FPPlayer>("Player 1");
		WireTree tree = stage.Get<WireTree>("Wire Tree");
		Assert.True(player.state == player.State_Ball && tree.state.Method.Name == "State_Swing");
		stage.RunTo(78);
		Assert.True(player.position.x > 500);
		stage.RunTo(80);
		// Her jump out of the swing sets velocity.y exactly to jumpStrength. She keeps some
		// rightward speed, above 0 and below 5.3.
		Assert.True(player.state == player.State_InAir && player.velocity.y == player.jumpStrength);
		Assert.True(player.velocity.x > 0 && player.velocity.x < 5.3f);
	}

	[Fact]
	public void FallingLogTopplesIntoAPlatform()
	{
		Stage stage = Run("log", 60);
		FallingLog log = stage.Get<FallingLog>("Log");
		Assert.Equal("Terrain Platform", log.tag);
		// Once it topples, the log's collider is a 160 by 16 platform offset by (80, 40).
		Assert.Equal(new Vector2(160, 16), log.GetComponent<BoxCollider2D>().size);
		Assert.Equal(new Vector2(80, 40), log.GetComponent<BoxCollider2D>().offset);
		stage.RunTo(150);
		// It comes to rest at endAngle 0.
		Assert.Equal(0f, log.angle);
	}

	[Fact]
	public void RollingBallBreaksFellsArmsAndLoopsTheWire()
	{
		Stage stage = Run("ball", 50);
		ProtoPincerBall ball = stage.Get<ProtoPincerBall>("Ball");
		Assert.Equal(0, stage.Count("FPBreakable"));
		// By frame 50 every FPBreakable is gone, and the break left debris and two hit sparks.
		Assert.True(stage.Count("Debris") > 1 && stage.Count("HitSpark") == 2);
		stage.RunTo(80);
		Assert.Equal(0, stage.Count("WireTree"));
		Assert.True(stage.Count("FallingLeaf") > 1);
		Assert.Equal("Terrain Platform", stage.Get<FallingLog>("Log").tag);
		stage.RunTo(130);
		Assert.True(stage.Get<PlantBlockFallTrigger>("Plant Trigger").active);
		Assert.True(FPCamera.stageCamera.targetPlayer.screenShake > 0);
		float top = float.MinValue;
		while (stage.Frame < 300)
		{
			stage.Step();
			top = Mathf.Max(top, ball.position.y);
		}
		// The peak, -248, is 320 above the -568 floor. It is tracked up to frame 300, after which
		// the ball is back on the floor past x = 1400.
		Assert.Equal(-568f + 320, top, 0);
		Assert.True(ball.position.x > 1400 && ball.position.y == -568);
	}

	[Fact]
	public void BridgeSagsUnderTheGroundedPlayerAndRecovers()
	{
		Stage stage = Run("bridge", 110);
		BridgeSpawner bridge = stage.Get<BridgeSpawner>("Bridge");
		// The sag is deepest at plank 5, between -16 and -15. Plank 3 lies between plank 5's depth
		// and -1, and plank 0 stays level, so the dip shrinks toward the end.
		Assert.InRange(bridge.segments[5].yOffset, -16f, -15f);
		Assert.InRange(bridge.segments[3].yOffset, bridge.segments[5].yOffset, -1f);
		Assert.Equal(0f, bridge.segments[0].yOffset, 3);
		stage.RunTo(200);
		foreach (FPChildSprite plank in bridge.segments)
			Assert.Equal(0f, plank.yOffset, 3);
	}

	[Fact]
	public void SpeedGateStartsTheBonusRunAndTagsReturnToThePlayer()
	{
		Stage stage = Run("speedgate", 61);
		FPPlayer player = stage.Get<FPPlayer>("Player 1");
		// At frame 61 the bonus bar reads 99.8 to three decimals.
		Assert.Equal(99.8f, player.bonusBarTimer, 3);
		stage.RunTo(73);
		// Find returns null if no parented tag has a return delay, and the next line then throws.
		SpeedGateTag tag = Live<SpeedGateTag>(SpeedGateTag.classID).Find(t => t.parentObject == player && t.returnDelay > 0);
		Assert.Equal(2f, tag.returnDelay);
		Vector2 dropped = tag.position;
		// During its return delay the dropped tag does not move. By frame 78 it has moved right,
		// back toward her.
		stage.Step();
		Assert.Equal(dropped, tag.position);
		stage.RunTo(78);
		Assert.True(tag.position.x > dropped.x);
		stage.RunTo(101);
		// The gate is still there at frame 101 and gone one step later.
		Assert.Equal(1, stage.Count("SpeedGate"));
		stage.Step();
		Assert.Equal(0, stage.Count("SpeedGate"));
		Assert.True(player.bonusTags > 3);
		Assert.InRange(stage.Count("SpeedGateTag"), 1, 4);
	}

	[Fact]
	public void CheckpointRecordsTheSpotAndPlayerOneRestartsThere()
	{
		Stage stage = Run("checkpoint", 40);
		Assert.False(FPStage.checkpointEnabled);
		stage.RunTo(80);
		Assert.True(FPStage.checkpointEnabled);
		Assert.Equal(new Vector2(400, -568), FPStage.checkpointPos);
		Assert.Equal(3, FPStage.checkpointCrystals);          // the crystals she ran through
		Assert.Equal(2, FPStage.checkpointLives);

		// A stage started from a recorded checkpoint puts Player 1 there with what was recorded.
		FPPlayer p = Run("checkpoint-restart", 2).Get<FPPlayer>("Player 1");
		Assert.Equal(new Vector2(400, -568), p.position);
		Assert.Equal(30, p.crystals);
		Assert.Equal(4, p.lives);
	}

	[Fact]
	public void CameraHotspotLocksAndReleasesTheBounds()
	{
		Stage stage = Run("hotspot", 40);
		FPCamera cam = FPCamera.stageCamera;
		// The hotspot sets new bounds of 300 to 700 with enforcement off. By frame 85 the left
		// bound has eased to within 10 of 300.
		Assert.Equal(300f, cam.newXboundaryL);
		Assert.Equal(700f, cam.newXboundaryR);
		Assert.False(cam.enforceBoundaryL || cam.enforceBoundaryR);
		stage.RunTo(85);
		Assert.InRange(cam.xBoundaryL, 290f, 300f);
		stage.RunTo(100);
		// On release the bounds go back to 0 and 2000, and both sides are enforced again.
		Assert.Equal(0f, cam.newXboundaryL);
		Assert.Equal(2000f, cam.newXboundaryR);
		Assert.True(cam.enforceBoundaryL && cam.enforceBoundaryR);
	}

	[Fact]
	public void ScrollTriggerEasesLayerSpeedAndTheShipCrossesOnce()
	{
		Stage stage = Run("parallax", 39);
		ParallaxLayer[] layers = FPCamera.stageCamera.parallaxLayers;
		Assert.Equal(0f, layers[1].xMoveSpeed);
		stage.Step();
		// Layer 1 eases from 0 to 0.5 to 1 over two frames and then holds 1, while layer 0 keeps
		// 0.
		Assert.Equal(0.5f, layers[1].xMoveSpeed);
		stage.Step();
		Assert.Equal(1f, layers[1].xMoveSpeed);
		stage.RunTo(60);
		Assert.Equal(1f, layers[1].xMoveSpeed);
		Assert.Equal(0f, layers[0].xMoveSpeed);

		BackgroundShip ship = stage.Get<BackgroundShip>("Ship");
		// The ship waits at x = -5000 until it starts. It then appears at y = -200, more than 80
		// units left of the camera's left edge, and moves 6 a frame.
		while (ship.position.x == -5000)
			stage.Step();
		Assert.Equal(-200f, ship.position.y);
		Assert.True(ship.position.x < FPCamera.stageCamera.left - 80);
		float x = ship.position.x;
		stage.Step();
		Assert.Equal(x + 6, ship.position.x);
		stage.RunTo(280);
		Assert.Equal(0, stage.Count("BackgroundShip"));

		// A layer that wraps vertically scrolls by its yMoveSpeed within one tile height below 0.
		stage = StageRun.Load("include gimmicks-parallax.stage\nat 1 Camera FPCamera parallaxLayers[1].wrapY=true parallaxLayers[1].yMoveSpeed=2\n", 10);
		float y = FPCamera.stageCamera.parallaxLayers[1].ypos;
		stage.Step();
		Assert.Equal(y + 2, FPCamera.stageCamera.parallaxLayers[1].ypos, 3);
		// The starting offset lies within one 360-high tile below 0.
		Assert.InRange(y, -360f, 0f);
	}
}
