/*
 * Loads effect, decoration, companion and HUD stage files, steps them to chosen frames, and checks
 * positions, spawn counts, animation states and when objects switch off. Stage.Count includes the
 * switched-off templates kept far away, which is why a lone spawned effect counts 2 and drops to 1
 * when it ends, while Live filters ForEach down to switched-on objects. Several tests read private
 * fields through Stage.GetValue by object name, component and field path, and they derive expected
 * values from the same formulas the objects move by, traced frame by frame.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Effects, decorations, companions and HUD signs, each run from its stage file (host/stages/fx-*, decor).
public class EffectTests
{
	/// <summary>
	/// Loads the named file from the stages directory and runs it to the given frame.
	/// </summary>
	static Stage Load(string file, int frame)
	{
		Stage stage = Stage.Load(Path.Combine(StageRun.StagesDir, file));
		stage.RunTo(frame);
		return stage;
	}

	// The spawned (switched-on) objects of a type; the templates far away are switched off.
	static List<T> Live<T>() where T : FPBaseObject
	{
		var list = new List<T>();
		FPBaseObject obj = null;
		// The type id is looked up by T's class name, so T must be named exactly as its registered
		// type.
		while (FPStage.ForEach(FPStage.FindObjectType(typeof(T).Name), ref obj))
			if (obj.gameObject.activeSelf) list.Add((T)obj);
		return list;
	}

	static float Dist(Vector2 a, Vector2 b) => (a - b).magnitude;

	[Fact]
	public void OneShotEffectsMoveUntilTheirClipEnds()
	{
		Stage stage = Load("fx-oneshot.stage", 11);
		string[] types = { "HitSpark", "HitBlock", "GuardFlash", "ShieldHit", "Dust", "Explosion", "BoostExplosion", "Heart" };
		// At frame 11 each type has its spawned effect plus its template; by frame 23 every
		// spawned one has ended and only templates remain.
		Assert.All(types, t => Assert.Equal(2, stage.Count(t)));
		FPPlayer player = stage.Get<FPPlayer>("Player 1");
		Assert.Equal(player.position, stage.Get<GuardFlash>("Flash1").position);
		Assert.Equal(player.position, stage.Get<ShieldHit>("Shield1").position);
		Assert.Equal(new Vector2(385, -560), stage.Get<Dust>("Dust1").position);   // 400 - 1.5 a frame, floored
		Assert.Equal(-490f, stage.Get<Heart>("Heart1").position.y);
		FPChildSprite[] puffs = stage.Get<Explosion>("Boom1").childParticles;
		var p0 = new Vector2(puffs[0].xOffset, puffs[0].yOffset);
		var p1 = new Vector2(puffs[1].xOffset, puffs[1].yOffset);
		// Explosion puffs sit 80 from the centre and the first two offsets are perpendicular (dot
		// product 0).
		Assert.Equal(80f, p0.magnitude, 3);
		Assert.Equal(0f, Vector2.Dot(p0, p1), 1);
		// The puff's transform is its offset added to the explosion's x of 600, then floored.
		Assert.Equal(Mathf.Floor(600 + p0.x), puffs[0].transform.position.x);          // the puff rides on the explosion

		stage.RunTo(23);
		Assert.All(types, t => Assert.Equal(1, stage.Count(t)));
		Assert.Equal(8f * 14, new Vector2(puffs[0].xOffset, puffs[0].yOffset).magnitude, 3);   // stopped at frame 16
	}

	[Fact]
	public void DebrisShardsAndParticlesLandFadeAndGo()
	{
		Stage stage = Load("fx-debris.stage", 2);
		Debris fused = stage.Get<Debris>("Fused");
		stage.RunTo(12);
		// Find returns null once the fused debris is gone, and a SmokeBlast appears at its height
		// rather than on the ground.
		Assert.True(stage.Find("Fused") == null);              // 10-frame fuse: a SmokeBlast in mid-air
		Assert.Contains(Live<SmokeBlast>(), s => s.position.y == fused.position.y);
		stage.RunTo(26);
		Assert.Equal(0.5f, stage.Get<IceFloor>("Ice").scale.y, 3);      // holds to 20, gone after 30
		Assert.Equal(0.7f, stage.Get<IceFloor>("Ice").scale.x, 3);
		Assert.Equal(1200f - 2 * 25, stage.Get<BoostFlameTrail>("Trail").position.x);
		Debris chunk = stage.Get<Debris>("Chunk");
		Glass shard = stage.Get<Glass>("Shard");
		// Steps until both pieces switch off; the chunk must still be falling below -580, leaving
		// a SmokeBlast where it ended, and the shard leaves a Dust.
		while (chunk.gameObject.activeSelf || shard.gameObject.activeSelf)
			stage.Step();
		Assert.True(chunk.velocity.y < 0 && chunk.position.y < -580);
		Assert.Contains(Live<SmokeBlast>(), s => s.position == chunk.position);
		Assert.Contains(Live<Dust>(), d => d.position == shard.position);
		Assert.Equal(6f, stage.Get<Shade>("Spirit").velocity.x);          // flying after its 25-frame rise

		stage.RunTo(60);
		FallingLeaf leaf = stage.Get<FallingLeaf>("Leaf");
		Assert.Equal(0.05f, leaf.GetComponent<SpriteRenderer>().color.a, 3);
		Assert.Equal(-1.9f, leaf.floatingSpeed.y, 2);                      // eased from +4 by 0.1 a frame
		Assert.True(Live<ShadeTrail>().Count > 5);
		stage.RunTo(61);
		Assert.False(leaf.gameObject.activeSelf);
		Assert.Empty(Live<IceFloor>());
		Assert.Empty(Live<BoostFlameTrail>());
		stage.RunTo(120);
		Assert.True(stage.Find("Spirit") == null);                      // left the camera range
	}

	[Fact]
	public void BushFlowerFireflyAndIceBlockReact()
	{
		Stage stage = Load("decor.stage", 1);
		FPPlayer player = stage.Get<FPPlayer>("Player 1");
		// Read private fields each call, so the loops below see the value after every step.
		float Intensity() => (float)stage.GetValue("Bush", "Bush", "angleIntensity");
		float Spin() => (float)stage.GetValue("Flower", "SpinningFlower", "spinSpeed");
		// Waits for the player to brush the bush; the intensity taken is the player's speed, and
		// six leaves fall.
		while (Intensity() == 0)
			stage.Step();
		Assert.Equal(Mathf.Abs(player.groundVel), Intensity(), 3);
		Assert.Equal(6, stage.Count("FallingLeaf"));
		// Intensity drops 0.25 a frame, so it reaches zero after ceil(intensity / 0.25) frames;
		// for example 6 takes 24 frames, and one step later the bush angle is back to 0.
		int shaken = stage.Frame, swayFrames = (int)Mathf.Ceil(Intensity() / 0.25f);
		while (Intensity() > 0)
			stage.Step();
		Assert.Equal(shaken + swayFrames, stage.Frame);
		stage.Step();
		Assert.Equal(0f, stage.Get<Bush>("Bush").angle);

		float spin = Spin();
		// Steps until spinSpeed jumps by more than 0.1 in one frame, keeping the value before the
		// touch; the jump is 1 plus half of |vx| + |vy|.
		while (Spin() <= spin + 0.1f) { spin = Spin(); stage.Step(); }
		Assert.Equal(spin + 1 + 0.5f * (Mathf.Abs(player.velocity.x) + Mathf.Abs(player.velocity.y)), Spin(), 2);

		stage.RunTo(100);
		// Start phases are |cos| of each start coordinate times 360; radii are |sin| times 160
		// plus 100 across and times 100 plus 100 up; 98 steps add 98 and 49 degrees.
		Vector2 start = new Vector2(400, -400);
		// It runs from frame 2 (the camera's view is known from then): 98 steps of 1 and 0.5 degrees.
		float ox = Mathf.Abs(Mathf.Cos(start.x)) * 360 + 98, oy = Mathf.Abs(Mathf.Cos(start.y)) * 360 + 49;
		Vector2 expected = start + new Vector2(Mathf.Cos(Mathf.Deg2Rad * ox) * (Mathf.Abs(Mathf.Sin(start.x)) * 160 + 100),
			Mathf.Sin(Mathf.Deg2Rad * oy) * (Mathf.Abs(Mathf.Sin(start.y)) * 100 + 100));
		Assert.True(Dist(expected, stage.Get<Firefly>("Firefly").position) < 0.1f);
	}

	[Fact]
	public void IceBlockInViewSparklesEvery16FramesAlternatingSmall()
	{
		// The camera's view is known from frame 2, so the block counts from then.
		Stage stage = Load("decor.stage", 16);
		Assert.Empty(Live<Sparkle>());
		stage.RunTo(17);
		// The first sparkle lies within 32√2 of the block at (300, -500), a corner's distance of a
		// 64 by 64 square, and plays the full clip; the next one plays the small clip.
		Sparkle first = Assert.Single(Live<Sparkle>());
		Assert.True(Dist(first.position, new Vector2(300, -500)) <= 32 * Mathf.Sqrt(2));
		Assert.True(first.animator.GetCurrentAnimatorStateInfo(0).IsName("Sparkle"));
		stage.RunTo(33);
		Assert.Equal(2, Live<Sparkle>().Count);
		Assert.Single(Live<Sparkle>(), s => s.animator.GetCurrentAnimatorStateInfo(0).IsName("SparkleSmall"));
	}

	[Fact]
	public void StarOrbAndSpinAccompanyThePlayerWhileTheirCauseLasts()
	{
		Stage stage = Load("fx-orbit.stage", 20);
		FPPlayer carol = stage.Get<FPPlayer>("Player 1");
		InvincibilityStar star = stage.Get<InvincibilityStar>("Star");
		Assert.Equal(40f, Dist(star.position, carol.position + new Vector2(0, -4)), 2);
		Assert.Equal(190f, star.rotation);                                    // 10 degrees a frame
		stage.RunTo(50);
		Assert.True(stage.Find("Falling") == null);                           // knocked off: radius below -200
		Assert.True(star.gameObject.activeSelf);
		ShieldOrb orb = stage.Get<ShieldOrb>("Orb");
		// The orb stays within 5 of the player's position plus (40, 16).
		Assert.True(Dist(orb.position, carol.position + new Vector2(40, 16)) <= 5);

		stage.RunTo(60);
		CarolSpin spin = Assert.Single(Live<CarolSpin>());                    // Carol warps to her disc, Rolling
		Assert.Same(carol, spin.parentObject);
		// The spin effect sits on the player's floored position.
		Assert.Equal(new Vector2(Mathf.Floor(carol.position.x), Mathf.Floor(carol.position.y)), spin.position);
		int bursts = Live<WhiteBurst>().Count;
		stage.RunTo(100);                                                     // shieldHealth 0 at frame 100
		Assert.False(orb.gameObject.activeSelf);
		// When the orb goes, a WhiteBurst appears at its last position.
		Assert.Contains(Live<WhiteBurst>(), w => w.position == orb.position);
		stage.RunTo(102);                                                     // invincibility ran out
		Assert.Equal(0f, carol.invincibilityTime);
		Assert.False(star.gameObject.activeSelf);
		Assert.NotEqual("Rolling", carol.currentAnimation);
		Assert.Empty(Live<CarolSpin>());
	}

	[Fact]
	public void ASecondShieldOrbOfOnePlayerBurstsAfterTheSpawnPhase()
	{
		// Two orbs of one player are spawned at frame 2 and both are still live at frame 30; the
		// burst happens on the next step.
		Stage stage = StageRun.Load(StageRun.Lilac + "include fx-templates.stage\nat 2 \"Player 1\" FPPlayer shieldHealth=3\n" +
			"spawn 2 A ShieldOrb 200 -560 parentObject=@\"Player 1\"\nspawn 2 B ShieldOrb 200 -560 parentObject=@\"Player 1\"\n", 30);
		Assert.Equal(2, Live<ShieldOrb>().Count);
		ShieldOrb a = stage.Get<ShieldOrb>("A");
		stage.Step();
		// The first orb to update sees the other and bursts; the survivor then finds no other live orb.
		Assert.Same(stage.Get<ShieldOrb>("B"), Assert.Single(Live<ShieldOrb>()));
		Assert.Equal(a.position, Assert.Single(Live<WhiteBurst>()).position);
	}

	[Fact]
	public void LinePulseGrowsIntoARingOfHoveringCrystals()
	{
		Stage stage = Load("fx-pulse.stage", 21);
		LinePulse pulse = stage.Get<LinePulse>("Pulse");
		// Nine line points with the last on the first close a ring of eight segments.
		Assert.Equal(120f, pulse.xRadius);
		LineRenderer line = pulse.GetComponent<LineRenderer>();
		Assert.Equal(9, line.positionCount);
		Assert.Equal(114f, ((Vector2)line.GetPosition(3)).magnitude, 3);    // drawn before the radius grows
		Assert.True(Vector3.Distance(line.GetPosition(0), line.GetPosition(8)) < 0.001f);      // closed ring
		Assert.Empty(Live<ItemCrystal>());
		stage.Step();
		// One step later the pulse is off and four crystals appear, each with a WhiteBurst, 120
		// from the centre (500, -300); the first is 20 degrees from straight up, x by sine and y
		// by cosine, and stays put afterwards.
		Assert.False(pulse.gameObject.activeSelf);
		List<ItemCrystal> crystals = Live<ItemCrystal>();
		Assert.Equal(4, crystals.Count);
		Assert.Equal(4, Live<WhiteBurst>().Count);
		Assert.All(crystals, c => Assert.Equal(120f, Dist(c.position, new Vector2(500, -300)), 2));
		Assert.All(crystals, c => Assert.True(c.state == c.State_ReleasedInAir));
		Assert.Equal(new Vector2(500 + Mathf.Sin(20 * Mathf.Deg2Rad) * 120, -300 + Mathf.Cos(20 * Mathf.Deg2Rad) * 120), crystals[0].position);
		Vector2 at = crystals[0].position;
		stage.RunTo(30);
		Assert.Equal(at, crystals[0].position);
	}

	[Fact]
	public void LinePulseLeftOfTheStageIsDroppedWithoutCrystals()
	{
		Stage stage = Load("fx-pulse.stage", 2);
		// A pulse created at x -10 does not survive one step, and all four crystals come from the
		// stage's own pulse.
		FPStage.CreateStageObject(LinePulse.classID, -10, -300);
		stage.Step();
		Assert.Single(Live<LinePulse>());
		stage.RunTo(30);
		Assert.Equal(4, Live<ItemCrystal>().Count);                          // only the one at (500, -300)
	}

	[Fact]
	public void LabelSignsBannersAndCounterPopRunTheirCourse()
	{
		Stage stage = Load("fx-hud.stage", 1);
		string Text() => (string)stage.GetValue("Label", "ItemLabel", "textMesh.text");
		// The label keeps its name's length padded with spaces, showing a random capital where the
		// next letter is being revealed.
		Assert.Equal(3, Text().Length);
		Assert.Equal("  ", Text().Substring(1));                             // one more letter a frame
		Assert.InRange(Text()[0], 'A', 'Z');
		stage.RunTo(8);                                                       // letter 3 starts at frame 3, 5 frames random
		Assert.Equal(stage.Get<ItemLabel>("Label").itemName, Text());
		Assert.Equal("ReadySign", stage.Get<SpriteRenderer>("Sign").sprite.name);
		BossAlertBar bar = Assert.Single(Live<BossAlertBar>());              // Player 1 stands in the alert zone
		BossAlertText text = Assert.Single(Live<BossAlertText>());
		// Bar and alert text start at x 0 and 320 on row -64.
		Assert.Equal(new Vector2(0, -64), bar.position);
		Assert.Equal(new Vector2(320, -64), text.position);

		stage.RunTo(39);                                                      // Go() at frame 10
		Assert.Equal("GoSign", stage.Get<SpriteRenderer>("Sign").sprite.name);
		Assert.Equal(344f, stage.Find("Sign").transform.position.x);
		stage.RunTo(42);
		CrystalBonus pop = stage.Get<CrystalBonus>("Bonus");
		Assert.Equal(-63f, pop.position.y);                                   // still for its duration 40, then rises
		// At frame 42 the bonus has risen 1 from -64 and faded to alpha 0.95.
		Assert.Equal(0.95f, pop.GetComponent<SpriteRenderer>().color.a, 3);
		stage.RunTo(59);
		Assert.True(stage.Find("Sign") == null);
		stage.RunTo(62);
		Assert.False(pop.gameObject.activeSelf);
		stage.RunTo(87);
		Assert.Equal(370f, text.position.x);                                  // slides from its 86th frame
		Assert.Equal(0f, bar.position.x);
		stage.RunTo(102);
		Assert.False(text.gameObject.activeSelf);
		Assert.Equal(50f, bar.position.x);                                    // slides from its 101st frame
		stage.RunTo(115);
		Assert.False(bar.gameObject.activeSelf);
		// References are kept before they are destroyed; Unity's == reports destroyed objects as
		// null, so at frame 121 both the label and its text are gone.
		GameObject label = stage.Find("Label"), shown = stage.Get<ItemLabel>("Label").itemText;
		stage.RunTo(120);
		Assert.True(label != null);
		stage.RunTo(121);
		Assert.True(label == null && shown == null);
	}
}
