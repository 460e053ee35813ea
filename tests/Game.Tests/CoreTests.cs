/*
 * Exercises the stage engine's core by loading stage scripts with Stage.Load or StageRun.Load and
 * stepping frames. It covers a full drop, run, jump and landing on the start stage, load errors
 * that name the bad field or type, the per-type registry with its reuse of destroyed objects,
 * ForEach over a changing set, camera-range activation, game speed, and the FPCollision hitbox,
 * solid-box and terrain checks. Each test loads its own stage before it calls the static FPStage
 * and FPCollision members.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class CoreTests
{
	[Fact]
	public void StartStageDropsRunsJumpsAndLands()
	{
		Stage stage = Stage.Load(Path.Combine(StageRun.StagesDir, "start.stage"));
		FPPlayer player = stage.Get<FPPlayer>("Player 1");
		// Each flag can only be set once the one before it is true, so the final assertion proves
		// the four phases happened in this order.
		bool stood = false, reachedTopSpeed = false, jumped = false, landedAgain = false;
		float xBefore = 0;
		for (int frame = 1; frame <= stage.Frames; frame++)
		{
			// Sampled before the step, so the take-off frame is the one where the player was
			// grounded before it and airborne after it.
			bool wasOnGround = player.onGround;
			stage.Step();
			if (player.onGround && player.state == player.State_Ground)
				stood = true;
			// Requires rightward movement at exactly topSpeed, not just a groundVel value.
			if (stood && player.groundVel == player.topSpeed && player.position.x > xBefore)
				reachedTopSpeed = true;
			if (reachedTopSpeed && wasOnGround && !player.onGround)
			{
				// On the take-off frame the vertical velocity must be exactly jumpStrength.
				Assert.Equal(player.jumpStrength, player.velocity.y);
				jumped = true;
			}
			if (jumped && player.onGround && player.state == player.State_Ground)
				landedAgain = true;
			// Updated after all the checks so the next frame compares against this frame's
			// position.
			xBefore = player.position.x;
		}
		Assert.True(stood && reachedTopSpeed && jumped && landedAgain);
	}

	[Fact]
	public void UnknownFieldOrTypeStopsTheLoadNamingIt()
	{
		// A bad name must stop the load with a StageException whose message contains that name.
		var field = Assert.Throws<StageException>(() => StageRun.Load("object A\n+FPStage noSuchField=1\n"));
		Assert.Contains("noSuchField", field.Message);
		var type = Assert.Throws<StageException>(() => StageRun.Load("object A\n+NoSuchType\n"));
		Assert.Contains("NoSuchType", type.Message);
	}

	[Fact]
	public void RegistryKeepsOneIdPerTypeAndReusesDestroyedPoolObjects()
	{
		Stage stage = StageRun.Load(StageRun.Lilac + "object Dust2 -5000 5000\n+Dust\n+Animator\n+SpriteRenderer\n", 2);
		int id = FPStage.FindObjectType("Dust");
		Assert.True(id > 0);
		Assert.Equal(id, Dust.classID);
		// A name with no registered type gives -1, and creating with -1 or 0 gives null, so 0 is
		// not a usable id.
		Assert.Equal(-1, FPStage.FindObjectType("Spring"));
		Assert.Null(FPStage.CreateStageObject(-1, 0, 0));
		Assert.Null(FPStage.CreateStageObject(0, 0, 0));
		Assert.Equal(2, stage.Count("Dust"));

		// The new object and its transform both take the given position, and it gets an Animator.
		Dust first = (Dust)FPStage.CreateStageObject(id, 10, -20);
		Assert.Equal(new Vector2(10, -20), first.position);
		Assert.Equal(-20f, first.transform.position.y);
		Assert.NotNull(first.animator);
		Assert.Equal(3, stage.Count("Dust"));

		// The second destroy changes nothing: the count drops by one only, and the object is
		// switched off rather than removed.
		FPStage.DestroyStageObject(first);
		FPStage.DestroyStageObject(first);
		Assert.Equal(2, stage.Count("Dust"));
		Assert.False(first.gameObject.activeSelf);

		// The next create of the same type hands back the switched-off instance and switches it on
		// again.
		Dust again = (Dust)FPStage.CreateStageObject(id, 30, -40);
		Assert.Same(first, again);
		Assert.True(again.gameObject.activeSelf);
		Assert.Equal(3, stage.Count("Dust"));
	}

	[Fact]
	public void ForEachVisitsEveryLiveObjectOnceWhileTheyAreDestroyed()
	{
		StageRun.Load(StageRun.Lilac, 2);
		var spawned = new List<FPBaseObject>();
		for (int i = 0; i < 3; i++)
			spawned.Add(FPStage.CreateStageObject(Dust.classID, i, 0));

		var visited = new List<FPBaseObject>();
		FPBaseObject obj = null;
		while (FPStage.ForEach(Dust.classID, ref obj))
		{
			visited.Add(obj);
			FPStage.DestroyStageObject(obj);
			// Destroying each visited object and creating a new one mid-loop must not stop ForEach
			// or make it repeat an object; the five visits are all distinct.
			if (visited.Count == 1)
				FPStage.CreateStageObject(Dust.classID, 99, 0);
		}
		Assert.Equal(5, visited.Count);
		Assert.Equal(visited.Count, new HashSet<FPBaseObject>(visited).Count);
		// When iteration ends, obj is back to null and a further call returns false, as does any
		// call with id -1.
		Assert.Null(obj);
		Assert.False(FPStage.ForEach(Dust.classID, ref obj));
		Assert.False(FPStage.ForEach(-1, ref obj));
	}

	[Fact]
	public void ObjectsOutsideTheCameraRangeStopUntilItComesBack()
	{
		// Far is 1900 units along with a 40 by 40 activation range and is switched off after load;
		// Always ignores the camera.
		Stage stage = StageRun.Load(StageRun.Lilac +
			"object Far 1900 -560\n+Dust activationMode=XY_RANGE activationRange=40,40\n+Animator\n" +
			"object Always 1900 -560\n+Dust activationMode=ALWAYS_ACTIVE\n+Animator\n", 3);
		Assert.True(FPStage.objectsRegistered);
		Assert.False(stage.Find("Far").activeSelf);
		Assert.True(stage.Find("Always").activeSelf);
		Assert.Equal(3, stage.Count("Dust"));

		// Putting Far 20 beyond the camera's right edge, inside its 40 range, switches it back on
		// after one step.
		stage.Get<Dust>("Far").position.x = FPCamera.stageCamera.right + 20;
		stage.Step();
		Assert.True(stage.Find("Far").activeSelf);
	}

	[Fact]
	public void GameSpeedAndPauseScaleTheClock()
	{
		// deltaTime follows the game speed, and is 0 while paused whatever speed is set.
		StageRun.Load(StageRun.Lilac, 1);
		Assert.Equal(1f, FPStage.deltaTime);
		FPStage.SetGameSpeed(0.25f);
		Assert.Equal(0.25f, FPStage.deltaTime);
		FPStage.state = FPStageState.STATE_PAUSED;
		FPStage.SetGameSpeed(1f);
		Assert.Equal(0f, FPStage.deltaTime);
	}

	/// <summary>
	/// Builds an enabled box from its edges, with top above bottom.
	/// </summary>
	static FPHitBox Box(float left, float top, float right, float bottom) =>
		new FPHitBox { left = left, top = top, right = right, bottom = bottom, enabled = true };

	[Fact]
	public void HitboxChecksHonourRotationAndEnabled()
	{
		Stage stage = StageRun.Load(StageRun.Lilac + "object A 0 0\n+Dust\nobject B 0 0\n+Dust\n");
		Dust a = stage.Get<Dust>("A"), b = stage.Get<Dust>("B");
		a.position = new Vector2(0, 0);
		b.position = new Vector2(12, 12);
		// The 40 by 4 bar misses the square at (12, 12) unrotated; turned 45 degrees it reaches
		// that diagonal, about 17 from the centre and within its half-length of 20.
		FPHitBox thin = Box(-20, 2, 20, -2);
		FPHitBox square = Box(-2, 2, 2, -2);
		Assert.False(FPCollision.CheckOOBB(a, thin, b, square));
		a.angle = 45;
		Assert.True(FPCollision.CheckOOBB(a, thin, b, square));
		Assert.True(FPCollision.CheckOOBB(b, square, a, thin));
		// CheckAABB ignores the angle, so the rotated bar still misses; a disabled box never hits.
		Assert.False(FPCollision.CheckAABB(a, thin, b, square));
		FPHitBox off = square;
		off.enabled = false;
		Assert.False(FPCollision.CheckOOBB(a, thin, b, off));
	}

	[Fact]
	public void SolidBoxPushesOtherOutOfTheNearestSide()
	{
		Stage stage = StageRun.Load(StageRun.Lilac + "object A 0 0\n+Dust\nobject B 0 0\n+Dust\n");
		Dust solid = stage.Get<Dust>("A"), other = stage.Get<Dust>("B");
		solid.position = new Vector2(0, 0);
		// Block is 20 by 20 round the origin, body is 4 by 4. At y 11 the body's bottom (9) is
		// inside the block's top (10), so it is pushed to y 12 and side 1 is returned; left, right
		// and bottom give 2, 3 and 4, and no overlap gives 0.
		FPHitBox block = Box(-10, 10, 10, -10), body = Box(-2, 2, 2, -2);
		other.position = new Vector2(0, 11);
		Assert.Equal(1, FPCollision.SolidAABB(solid, block, other, body));
		Assert.Equal(12f, other.position.y);
		other.position = new Vector2(-11, 0);
		Assert.Equal(2, FPCollision.SolidAABB(solid, block, other, body));
		Assert.Equal(-12f, other.position.x);
		other.position = new Vector2(11, 0);
		Assert.Equal(3, FPCollision.SolidAABB(solid, block, other, body));
		other.position = new Vector2(0, -11);
		Assert.Equal(4, FPCollision.SolidAABB(solid, block, other, body));
		other.position = new Vector2(0, 30);
		Assert.Equal(0, FPCollision.SolidAABB(solid, block, other, body));
	}

	[Fact]
	public void TerrainChecksFindTaggedTerrainOnly()
	{
		// A circle of 12 at y -590 hits terrain but at -570 does not; Post is only an untagged
		// BoxCollider2D, so the circle over it finds nothing.
		Stage stage = StageRun.Load(StageRun.Lilac + "object A 500 -590\n+Dust\nobject Post 800 -560\n+BoxCollider2D size=20,20\n", 1);
		Dust a = stage.Get<Dust>("A");
		Assert.True(FPCollision.CheckTerrainCircle(a, 12));
		a.position = new Vector2(500, -570);
		Assert.False(FPCollision.CheckTerrainCircle(a, 12));
		a.position = new Vector2(800, -560);
		Assert.False(FPCollision.CheckTerrainCircle(a, 12));
		a.position = new Vector2(500, -560);
		Assert.False(FPCollision.CheckTerrainOOBB(a, Box(-4, 4, 4, -4)));
		// Only the rotated box with its 50-unit arm reaches terrain, so the terrain box check
		// applies the object's angle.
		a.angle = -90;
		Assert.True(FPCollision.CheckTerrainOOBB(a, Box(-4, 4, 50, -4)));
	}
}
