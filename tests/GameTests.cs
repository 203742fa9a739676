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
		return (T) GameObject.Find(objectName)?.GetComponent(typeof(T).Name);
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
		Play("wait 2");
		Assert.Equal(0f, rocket.position.z);
	}
}
