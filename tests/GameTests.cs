/*
 * Drives the host through its text commands and checks the game against what it prints and against
 * the state of scene objects. Each test loads a level with Host.Load, then sends commands through
 * Play and asserts on the returned text, on labels and on component fields. Launch runs one frame
 * and then holds Jump for a frame, which fires the rocket. The scene, held buttons and pending
 * level live in statics, so the tests share that state and run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The host's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	/// <summary>
	/// Runs the commands through the host and returns what it printed.
	/// </summary>
	private static string Play(params string[] commands)
	{
		// Each call replaces the console writer, so the returned text covers only these commands
		// and not earlier loads or calls.
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		foreach (string command in commands)
		{
			Host.Command(command);
		}
		return output.ToString();
	}

	private static T Find<T>(string objectName) where T : Component
	{
		// The component is looked up by T's simple class name. The object must be in the scene, or
		// the GetComponent call throws on null.
		return (T) GameObject.Find(objectName).GetComponent(typeof(T).Name);
	}

	private static void Launch(string level = "Level_1")
	{
		Host.Load(level);
		Play("wait 1", "hold Jump 1");
	}

	private static int Count(string output, string line)
	{
		// Splitting on the line gives one more piece than there are occurrences. For example, "a X
		// b X" split on "X" gives 3 pieces, so the count is 2.
		return output.Split(line).Length - 1;
	}

	private static string Label => Find<GameController>("GameController").lostInSpaceLabel.text;

	[Fact]
	public void JumpInTheMainMenuLoadsTheFirstLevel()
	{
		Host.Load("MainMenu");
		Play("hold Jump 1");
		Assert.Equal("Level_1", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("GameController"));
	}

	[Fact]
	public void LevelStartsWithInstructionsAndOneMusicContainer()
	{
		Host.Load("Level_1");
		string output = Play("wait 1");
		Assert.Contains("SetState: Start --> LaunchingRocket", output);
		Assert.StartsWith("Press 'Space' to launch.", Label);
		Host.Load("Level_1");
		Play("wait 1");
		Assert.Single(GameObject.scene, gameObject => gameObject.name == "MusicContainer");
	}

	[Fact]
	public void PowerMeterSweepsBetweenItsBounds()
	{
		Host.Load("Level_1");
		GUITexture indicator = Find<GUITexture>("power_indicator");
		PowerBarController power = Find<PowerBarController>("power_indicator");
		float[] heights = new float[120];
		for (int frame = 0; frame < heights.Length; frame++)
		{
			Play("wait 1");
			heights[frame] = indicator.pixelInset.y;
			// The inset height maps to power as y = 0.18 + 0.22 * power, so power 0 is 0.18 and
			// power 1 is 0.40. The first frame's 0.184 is a power of about 0.018.
			Assert.Equal((heights[frame] - 0.18f) / 0.22f, power.currentPower, 4);
		}
		int top = Array.IndexOf(heights, heights.Max());
		int bottom = Array.IndexOf(heights, heights.Min());
		Assert.Equal(0.184f, heights[0], 4);
		Assert.InRange(heights[top], 0.396f, 0.404f);
		Assert.InRange(heights[bottom], 0.176f, 0.18f);
		for (int frame = 1; frame < heights.Length; frame++)
		{
			float rise = heights[frame] - heights[frame - 1];
			// The height must rise up to the peak, fall down to the trough, and rise again after
			// it.
			Assert.True(frame <= top || frame > bottom ? rise >= 0f : rise <= 0f, "frame " + frame);
		}
		Assert.True(top < bottom && heights.Last() > heights[bottom]);
	}

	[Fact]
	public void JumpLaunchesTheRocketWithTheMetersPower()
	{
		Host.Load("Level_1");
		Play("wait 10");
		float power = Find<PowerBarController>("power_indicator").currentPower;
		string output = Play("hold Jump 1");
		// With power 0.5 the force is (100 + 5) * 4 = 420. One frame of AddForce then gives a
		// velocity of 420 * 0.02 = 8.4. The string matches because Vector3 prints one decimal.
		Vector3 force = Vector3.up * ((100f + 10f * power) * 4f);
		Assert.Contains("Launching rocket with force: " + force, output);
		Assert.Contains("Sound: launchSound", output);
		Assert.Equal(force.y * Time.deltaTime, Find<Rigidbody>("Rocket").velocity.y, 4);
		Assert.Null(GameObject.Find("power_indicator"));
		Assert.Null(GameObject.Find("power_meter"));
		Assert.Equal("", Label);
	}

	[Fact]
	public void RocketIsHeldOnTheZeroPlane()
	{
		Host.Load("Level_1");
		Rigidbody rocket = Find<Rigidbody>("Rocket");
		rocket.position = new Vector3(1f, 2f, 5f);
		rocket.velocity = new Vector3(0f, 0f, 3f);
		// Starting at z = 5 and moving along z, the rocket must still be at z = 0 after two
		// frames.
		Play("wait 2");
		Assert.Equal(0f, rocket.position.z);
	}

	[Fact]
	public void JumpInAGravityFieldPullsTowardTheMoonOfTheLowestField()
	{
		Launch();
		Rigidbody rocket = Find<Rigidbody>("Rocket");
		Play("enter Moon_2_GravityField", "enter Moon_1_GravityField");
		Vector3 toMoon = GameObject.Find("Moon_1").transform.position - rocket.position;
		toMoon.Normalize();
		Vector3 before = rocket.velocity;
		string output = Play("hold Jump 1");
		// One frame's pull is 3000 * 0.02 * 0.02 = 1.2 along the unit vector to Moon_1, even
		// though Moon_2's field was entered first.
		Vector3 pull = toMoon * (3000f * 0.02f * Time.deltaTime);
		Assert.Equal(pull.x, rocket.velocity.x - before.x, 4);
		Assert.Equal(pull.y, rocket.velocity.y - before.y, 4);
		output += Play("hold Jump 2", "wait 2");
		Assert.Equal(1, Count(output, "Sound: entrySound"));
		Assert.Equal(1, Count(output, "Sound: exitSound"));
		Play("exit Moon_1_GravityField", "exit Moon_2_GravityField");
		before = rocket.velocity;
		// With both fields left, holding Jump must change nothing, neither by a pull nor by a
		// second launch.
		Play("hold Jump 2");
		Assert.Equal(before, rocket.velocity);
	}

	[Fact]
	public void WallLosesTheShipAndReloadsTheLevel()
	{
		Launch("Level_3");
		GameObject game = GameObject.Find("GameController");
		string output = Play("enter Wall");
		Assert.Equal("Lost in Space!", Label);
		Assert.Contains("Sound: lostInSpaceSound", output);
		// The controller survives 115 frames and is replaced within 125, so the reload waits
		// between 116 and 125 frames.
		Play("wait 115");
		Assert.Same(game, GameObject.Find("GameController"));
		Play("wait 10");
		Assert.NotSame(game, GameObject.Find("GameController"));
		Assert.Equal("Level_3", Application.loadedLevelName);
	}

	[Fact]
	public void HittingAnObstacleCrashesAndReloadsTheLevel()
	{
		foreach (string obstacle in new[] { "Obstacle_1", "Planetoid_1", "Start" })
		{
			Launch();
			string output = Play("hit " + obstacle);
			Assert.Contains("Sound: explosionSound", output);
			Assert.Equal("BOOM!!!  Your ship exploded.", Label);
			Assert.Contains("fire True True True", output);
		}
		GameObject game = GameObject.Find("GameController");
		ParticleEmitter smoke = Find<ParticleEmitter>("Fire_smoke");
		// The reload comes after more than 245 frames and no more than 255. Load only removes
		// objects, so the old emitter's emit turning false means the smoke was switched off during
		// the wait.
		Play("wait 245");
		Assert.Same(game, GameObject.Find("GameController"));
		Play("wait 10");
		Assert.NotSame(game, GameObject.Find("GameController"));
		Assert.False(smoke.emit);
	}

	[Fact]
	public void LandingStopsTheShipAndLoadsTheNextLevel()
	{
		Launch();
		string output = Play("enter End");
		Assert.Equal("Your ship has landed.", Label);
		Assert.Contains("Sound: levelClearSound", output);
		GameObject rocket = GameObject.Find("Rocket");
		Assert.Null(rocket.GetComponent("RocketController"));
		Assert.Null(rocket.rigidbody);
		Vector3 landed = rocket.transform.position;
		// Removing the controller and body must leave the ship where it landed until the next
		// level loads, within 160 frames.
		Play("wait 140");
		Assert.Equal(landed, rocket.transform.position);
		Play("wait 20");
		Assert.Equal("Level_2", Application.loadedLevelName);
		foreach (string next in new[] { "Level_3", "Level_4", "Level_5", "Level_1" })
		{
			// A hit on End also lands the ship. The levels advance in order, and Level_5 wraps
			// back to Level_1.
			Play("wait 1", "hold Jump 1", "hit End", "wait 160");
			Assert.Equal(next, Application.loadedLevelName);
		}
	}

	[Fact]
	public void Fire1RestartsTheGameWithNewMusic()
	{
		Host.Load("Level_2");
		Play("wait 1");
		GameObject music = GameObject.Find("MusicContainer");
		Play("hold Fire1 1");
		Assert.Equal("Level_1", Application.loadedLevelName);
		Assert.DoesNotContain(music, GameObject.scene);
		Play("wait 1");
		Assert.Single(GameObject.scene, gameObject => gameObject.name == "MusicContainer");
	}

	[Fact]
	public void TriggersAndHitsCountOnlyWhileTravellingAndOnlyForTargets()
	{
		Host.Load("Level_1");
		Play("wait 1");
		// Events before launch, an enter on an obstacle, a hit on the wall, and anything after
		// landing must cause no state change. Only entering End counts.
		string ignored = Play("enter Wall", "hit Obstacle_1", "hit End");
		Play("hold Jump 1");
		ignored += Play("enter Obstacle_1", "hit Wall");
		Play("enter End");
		ignored += Play("hit Obstacle_1", "enter Wall", "enter End");
		Assert.DoesNotContain("SetState", ignored);
		Assert.Equal("Your ship has landed.", Label);
	}
}
