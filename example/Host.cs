// The engine's part, and no more: builds each scene's objects in code (blank placeholders for
// clips and prefabs), runs the player loop, takes the player's input from standard input and
// prints what the player would see and hear.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Host
{
	private static readonly HashSet<Component> started = new HashSet<Component>();
	private static readonly string[] fireNames = { "Fire_InnerCore", "Fire_OuterCore", "Fire_smoke" };

	public static void Main()
	{
		Load("MainMenu");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Command(line);
		}
	}

	/// <summary>
	/// `wait N` runs N frames with no button held; `hold BUTTON N` runs N frames holding BUTTON;
	/// standing in for the physics, `enter NAME` and `exit NAME` send the rocket the trigger
	/// messages with NAME's Collider, and `hit NAME` a collision with NAME.
	/// </summary>
	public static void Command(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		int frames;
		if (words.Length == 2 && words[0] == "wait" && int.TryParse(words[1], out frames))
		{
			RunFrames(frames);
		}
		else if (words.Length == 3 && words[0] == "hold" && int.TryParse(words[2], out frames))
		{
			Input.heldButtons.Add(words[1]);
			RunFrames(frames);
			Input.heldButtons.Clear();
		}
		else if (words.Length == 2 && (words[0] == "enter" || words[0] == "exit" || words[0] == "hit"))
		{
			GameObject other = GameObject.Find(words[1]);
			if (other == null)
			{
				Console.WriteLine("Not in the scene: " + words[1]);
				return;
			}
			IEnumerable<GameObject> receivers = GameObject.scene.Where(gameObject => gameObject.name == "Rocket");
			if (words[0] == "hit")
			{
				Send(receivers, "OnCollisionEnter", new Collision { gameObject = other });
			}
			else
			{
				Send(receivers, words[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit", other.GetComponent("Collider"));
			}
		}
		else
		{
			Console.WriteLine("Cannot read: " + line);
			return;
		}
		GameObject rocket = GameObject.Find("Rocket");
		string status = "Level " + Application.loadedLevelName;
		if (rocket != null)
		{
			status += " rocket " + rocket.transform.position + " velocity " + rocket.rigidbody?.velocity + " fire";
			foreach (string fireName in fireNames)
			{
				status += " " + ((ParticleEmitter) GameObject.Find(fireName).GetComponent("ParticleEmitter")).emit;
			}
		}
		Console.WriteLine(status);
	}

	/// <summary>
	/// Every object not marked DontDestroyOnLoad is destroyed, then the level's scene is built.
	/// </summary>
	public static void Load(string level)
	{
		GameObject.scene.RemoveAll(gameObject => !gameObject.dontDestroyOnLoad);
		Application.loadedLevelName = level;
		if (level == "MainMenu")
		{
			new GameObject("MainMenu").AddComponent<MainMenuController>();
			return;
		}
		GameController game = new GameObject("GameController").AddComponent<GameController>();
		game.lostInSpaceLabel = new GameObject("Label").AddComponent<GUIText>();
		game.launchSound = Clip("launchSound");
		game.explosionSound = Clip("explosionSound");
		game.lostInSpaceSound = Clip("lostInSpaceSound");
		game.levelClearSound = Clip("levelClearSound");
		GameObject indicator = new GameObject("power_indicator");
		indicator.AddComponent<GUITexture>().pixelInset = new Rect(0f, 0.18f, 0f, 0f);
		indicator.AddComponent<PowerBarController>();
		new GameObject("power_meter");
		GameObject rocket = new GameObject("Rocket");
		rocket.AddComponent<Rigidbody>();
		rocket.AddComponent<RocketController>();
		CollisionController collisions = rocket.AddComponent<CollisionController>();
		collisions.entrySound = Clip("entrySound");
		collisions.exitSound = Clip("exitSound");
		foreach (string fireName in fireNames)
		{
			new GameObject(fireName).AddComponent<ParticleEmitter>();
		}
		AddMoon("Moon_1", new Vector3(-20f, 30f, 0f));
		AddMoon("Moon_2", new Vector3(25f, 60f, 0f));
		foreach (string colliderName in new[] { "Wall", "End", "Start", "Obstacle_1", "Planetoid_1" })
		{
			new GameObject(colliderName).AddComponent<Collider>();
		}
	}

	private static void AddMoon(string name, Vector3 position)
	{
		GameObject moon = new GameObject(name);
		moon.transform.position = position;
		moon.AddComponent<MoonModel>();
		GameObject field = new GameObject(name + "_GravityField");
		field.AddComponent<Collider>();
		field.AddComponent<MoonOutlineModel>().moon = moon;
		field.AddComponent<MoonZoneCollisionController>();
	}

	private static AudioClip Clip(string name)
	{
		return new AudioClip { name = name };
	}

	private static void RunFrames(int count)
	{
		for (int frame = 0; frame < count; frame++)
		{
			Send(GameObject.scene, "FixedUpdate");
			foreach (GameObject gameObject in GameObject.scene)
			{
				Rigidbody body = gameObject.rigidbody;
				if (body != null)
				{
					body.position = body.position + body.velocity * Time.deltaTime;
				}
			}
			Send(GameObject.scene, "Update");
			string level = Application.levelToLoad;
			Application.levelToLoad = null;
			if (level != null)
			{
				Load(level);
			}
		}
	}

	/// <summary>
	/// Calls the message on each live behaviour of the objects, after its Start the first time;
	/// as in the engine, an exception is printed and the rest go on.
	/// </summary>
	private static void Send(IEnumerable<GameObject> receivers, string message, params object[] args)
	{
		foreach (MonoBehaviour behaviour in receivers.SelectMany(receiver => receiver.components.OfType<MonoBehaviour>()).ToList())
		{
			if (!GameObject.scene.Contains(behaviour.gameObject) || !behaviour.gameObject.components.Contains(behaviour))
			{
				continue;
			}
			try
			{
				if (started.Add(behaviour))
				{
					behaviour.GetType().GetMethod("Start")?.Invoke(behaviour, null);
				}
				behaviour.GetType().GetMethod(message)?.Invoke(behaviour, args);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
			}
		}
	}
}
