/*
 * Runs each level as a string-named state machine. Start moves straight to LaunchingRocket, Jump
 * launches the rocket and enters Travelling, and rocket events forwarded by CollisionController
 * choose LostInSpace, ShipLanded or ShipCrashed. Those three count down stateTimer in Update and
 * then reload the level or load the next one, while Fire1 restarts from the first level in any
 * state. SetState runs the previous state's exit action before the new state's entry action. It
 * also owns the launch, the label text, the fire particles and the persistent music object.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class GameController : MonoBehaviour
{
	private string GameState_Start;
	private string GameState_LaunchingRocket;
	private string GameState_Travelling;
	private string GameState_LostInSpace;
	private string GameState_ShipLanded;
	private string GameState_ShipCrashed;
	private string GameState_RestartingLevel;
	private string GameState_RestartingGame;
	private string GameState_NextLevel;
	private string currentState;
	private GameObject thePowerIndicator;
	private GameObject thePowerMeter;
	private object thePowerController;
	/// <summary>
	/// The launch acceleration is minimumLaunchPower plus currentPower times launchPowerMultiplier;
	/// see SetState.
	/// </summary>
	public float minimumLaunchPower;
	public float launchPowerMultiplier;
	public AudioClip launchSound;
	private GameObject theRocket;
	private object theRocketController;
	private Rigidbody theRocketBody;
	public GUIText lostInSpaceLabel;
	private float stateTimer;
	public float lostInSpaceDuration;
	public float shipLandedDuration;
	public float shipCrashedDuration;
	private string firstLevel;
	private ParticleEmitter fireInnerCore;
	private ParticleEmitter fireOuterCore;
	private ParticleEmitter fireSmoke;
	private GameObject musicContainer;
	public AudioClip explosionSound;
	public AudioClip lostInSpaceSound;
	public AudioClip levelClearSound;

	public GameController()
	{
		GameState_Start = "Start";
		GameState_LaunchingRocket = "LaunchingRocket";
		GameState_Travelling = "Travelling";
		GameState_LostInSpace = "LostInSpace";
		GameState_ShipLanded = "ShipLanded";
		GameState_ShipCrashed = "GameState_ShipCrashed";
		GameState_RestartingLevel = "RestartingLevel";
		GameState_RestartingGame = "RestartingGame";
		GameState_NextLevel = "NextLevel";
		currentState = "<none>";
		minimumLaunchPower = 100f;
		launchPowerMultiplier = 10f;
		lostInSpaceDuration = 2.4f;
		shipLandedDuration = 3f;
		shipCrashedDuration = 5f;
		firstLevel = "Level_1";
	}

	public virtual void Start()
	{
		object commonStuffPrefab = Resources.Load("CommonStuff");
		Debug.Log(RuntimeServices.op_Addition("commonStuffPrefab is ", commonStuffPrefab));
		thePowerIndicator = GameObject.Find("power_indicator");
		thePowerMeter = GameObject.Find("power_meter");
		theRocket = GameObject.Find("Rocket");
		theRocketController = theRocket.GetComponent("RocketController");
		theRocketBody = (Rigidbody) theRocket.GetComponent("Rigidbody");
		thePowerController = thePowerIndicator.GetComponent("PowerBarController");
		fireInnerCore = (ParticleEmitter) GameObject.Find("Fire_InnerCore").GetComponent("ParticleEmitter");
		fireOuterCore = (ParticleEmitter) GameObject.Find("Fire_OuterCore").GetComponent("ParticleEmitter");
		fireSmoke = (ParticleEmitter) GameObject.Find("Fire_smoke").GetComponent("ParticleEmitter");
		musicContainer = GameObject.Find("MusicContainer");
		// The created object survives level loads through DontDestroyOnLoad and is found by name
		// afterwards, so the music carries on across levels.
		if (musicContainer == null || musicContainer.GetInstanceID() == 0)
		{
			UnityEngine.Object musicContainerPrefab = Resources.Load("MusicContainer");
			musicContainer = (GameObject) Instantiate(musicContainerPrefab, transform.position, transform.rotation);
			musicContainer.name = "MusicContainer";
			DontDestroyOnLoad(musicContainer);
		}
		SetState(GameState_Start);
	}

	public virtual void Update()
	{
		// Fire1 is checked before the per-state branches, so it overrides every state, including a
		// running countdown.
		if (Input.GetButton("Fire1"))
		{
			SetState(GameState_RestartingGame);
		}
		else if (currentState == GameState_LaunchingRocket)
		{
			if (Input.GetButton("Jump"))
			{
				SetState(GameState_Travelling);
			}
		}
		else if (currentState == GameState_LostInSpace)
		{
			stateTimer -= Time.deltaTime;
			// The state changes on the first frame the timer reaches or passes zero; for example,
			// LostInSpace ends after about 2.4 s of frames.
			if (!(stateTimer > 0.0f))
			{
				SetState(GameState_RestartingLevel);
			}
		}
		else if (currentState == GameState_ShipCrashed)
		{
			stateTimer -= Time.deltaTime;
			if (!(stateTimer > 0.0f))
			{
				SetState(GameState_RestartingLevel);
			}
		}
		else if (currentState == GameState_ShipLanded)
		{
			stateTimer -= Time.deltaTime;
			if (!(stateTimer > 0.0f))
			{
				SetState(GameState_NextLevel);
			}
		}
	}

	public virtual void SetState(string newState)
	{
		// previousState drives the exit actions below. currentState is set first so that nested
		// SetState calls, as in the Start branch, see the new state.
		string previousState = currentState;
		Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("SetState: ", currentState), " --> "), newState));
		currentState = newState;
		// Any exit from LaunchingRocket fires the launch, including a Fire1 restart. The bar is
		// frozen and its power is turned into an acceleration; power 0.5 gives 100 + 0.5 × 10 =
		// 105. The bar objects are then destroyed and the references cleared.
		if (previousState == GameState_LaunchingRocket)
		{
			SetLabelText(string.Empty);
			RuntimeServices.SetProperty(thePowerController, "isActive", false);
			object currentPower = RuntimeServices.GetProperty(thePowerController, "currentPower");
			object launchAcceleration = RuntimeServices.InvokeBinaryOperator("op_Addition", minimumLaunchPower, RuntimeServices.InvokeBinaryOperator("op_Multiply", currentPower, launchPowerMultiplier));
			UnityRuntimeServices.Invoke(theRocketController, "LaunchWithAcceleration", new object[] { launchAcceleration }, typeof(MonoBehaviour));
			Destroy(thePowerIndicator);
			Destroy(thePowerMeter);
			thePowerIndicator = null;
			thePowerMeter = null;
			thePowerController = null;
			PlaySound(launchSound);
		}
		else if (previousState == GameState_ShipCrashed)
		{
			// Stops the fire particles that were started on entering ShipCrashed.
			SetFireState(false);
		}
		if (newState == GameState_Start)
		{
			Debug.Log(RuntimeServices.op_Addition("Starting level: ", Application.loadedLevelName));
			SetLabelText(string.Empty);
			// Start is a pass-through: with previousState equal to Start, this nested call runs no
			// launch and only shows the launch instructions.
			SetState(GameState_LaunchingRocket);
		}
		else if (newState == GameState_LaunchingRocket)
		{
			SetLabelText("Press 'Space' to launch.\n\nPress and hold 'Space' to latch\nonto a green gravity field,\nthen release to let go of it.\n\nTry to reach the big planet!");
		}
		else if (newState == GameState_Travelling)
		{
			// Turns on the rocket controller's isActive flag once the launch has happened.
			RuntimeServices.SetProperty(theRocketController, "isActive", true);
		}
		else if (newState == GameState_LostInSpace)
		{
			SetLabelText("Lost in Space!");
			stateTimer = lostInSpaceDuration;
			PlaySound(lostInSpaceSound);
		}
		else if (newState == GameState_ShipLanded)
		{
			SetLabelText("Your ship has landed.");
			stateTimer = shipLandedDuration;
			PlaySound(levelClearSound);
			// Removing the controllers and the rigidbody stops FixZ, the moon's pull and further
			// physics, so the landed ship stays put.
			Destroy(theRocket.GetComponent("RocketController"));
			Destroy(theRocket.GetComponent("CollisionController"));
			Destroy(theRocket.rigidbody);
		}
		else if (newState == GameState_ShipCrashed)
		{
			PlaySound(explosionSound);
			SetLabelText("BOOM!!!  Your ship exploded.");
			stateTimer = shipCrashedDuration;
			SetFireState(true);
		}
		else if (newState == GameState_RestartingLevel)
		{
			// Reloading the current level rebuilds the scene, so every object, including the power
			// bar, starts over.
			Application.LoadLevel(Application.loadedLevelName);
		}
		else if (newState == GameState_RestartingGame)
		{
			// Destroying the music object makes the first level's Start create a new one, which
			// restarts the music.
			Destroy(musicContainer);
			musicContainer = null;
			Application.LoadLevel(firstLevel);
		}
		else if (newState == GameState_NextLevel)
		{
			// Levels 1 to 4 advance by one and Level_5 wraps to Level_1. Any other level name
			// leaves this null, so no level loads.
			object nextLevelName = null;
			if (Application.loadedLevelName == "Level_1")
			{
				nextLevelName = "Level_2";
			}
			else if (Application.loadedLevelName == "Level_2")
			{
				nextLevelName = "Level_3";
			}
			else if (Application.loadedLevelName == "Level_3")
			{
				nextLevelName = "Level_4";
			}
			else if (Application.loadedLevelName == "Level_4")
			{
				nextLevelName = "Level_5";
			}
			else if (Application.loadedLevelName == "Level_5")
			{
				nextLevelName = "Level_1";
			}
			Debug.Log(RuntimeServices.InvokeBinaryOperator("op_Addition", "nextLevelName = ", nextLevelName));
			if (!RuntimeServices.EqualityOperator(nextLevelName, null))
			{
				Debug.Log(RuntimeServices.InvokeBinaryOperator("op_Addition", "loading level: ", nextLevelName));
				UnityRuntimeServices.Invoke(typeof(Application), "LoadLevel", new object[] { nextLevelName }, typeof(MonoBehaviour));
			}
		}
	}

	public virtual void SetLabelText(string text)
	{
		lostInSpaceLabel.text = text;
	}

	public virtual void SetFireState(bool enabled)
	{
		fireInnerCore.emit = enabled;
		fireOuterCore.emit = enabled;
		fireSmoke.emit = enabled;
	}

	/// <summary>
	/// Triggers count only while Travelling, so touching Wall or End before launch or after landing
	/// changes nothing.
	/// </summary>
	public virtual void OnRocketTriggerEnter(string gameObjectName)
	{
		if (currentState == GameState_Travelling)
		{
			if (gameObjectName == "Wall")
			{
				SetState(GameState_LostInSpace);
			}
			else if (gameObjectName == "End")
			{
				SetState(GameState_ShipLanded);
			}
		}
	}

	public virtual void OnRocketTriggerExit(string gameObjectName)
	{
	}

	public virtual void OnRocketCollisionEnter(string gameObjectName)
	{
		if (currentState == GameState_Travelling)
		{
			if (gameObjectName == "End")
			{
				SetState(GameState_ShipLanded);
			}
			else if (gameObjectName.Contains("Obstacle") || gameObjectName.Contains("Planetoid") || gameObjectName == "Start")
			{
				SetState(GameState_ShipCrashed);
			}
		}
	}

	public virtual void PlaySound(AudioClip theAudioClip)
	{
		// Each clip plays once at the controller's position, so several sounds can overlap.
		AudioSource.PlayClipAtPoint(theAudioClip, transform.position);
	}
}
