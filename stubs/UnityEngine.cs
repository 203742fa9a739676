// Stand-in for the Unity engine, which is the game's host and is not rebuilt here: only the
// members the game's scripts call, plus the scene list, the held buttons and the level to load
// that the host in example/ reads and sets.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class Object
	{
		private static int lastInstanceID;
		private readonly int instanceID = ++lastInstanceID;
		public bool dontDestroyOnLoad;

		public string name { get; set; }

		public int GetInstanceID()
		{
			return instanceID;
		}

		/// <summary>
		/// Destroy removes the object at once here, unlike Unity, which delays destruction until
		/// after the current Update loop.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj is GameObject gameObject)
			{
				GameObject.scene.Remove(gameObject);
			}
			else if (obj is Component component)
			{
				component.gameObject.components.Remove(component);
			}
		}

		/// <summary>
		/// This gives a new empty GameObject that copies none of the original's components, unlike
		/// Unity, which clones them.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject clone = new GameObject(original.name + "(Clone)");
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			target.dontDestroyOnLoad = true;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform => gameObject.transform;
		public Rigidbody rigidbody => gameObject.rigidbody;
		public GUITexture guiTexture => GetComponent("GUITexture") as GUITexture;

		public Component GetComponent(string type)
		{
			return gameObject.GetComponent(type);
		}
	}

	public class GameObject : Object
	{
		public static readonly List<GameObject> scene = new List<GameObject>();
		public readonly List<Component> components = new List<Component>();
		public readonly Transform transform = new Transform();

		public Rigidbody rigidbody => GetComponent("Rigidbody") as Rigidbody;

		public GameObject(string name)
		{
			this.name = name;
			scene.Add(this);
		}

		public Component GetComponent(string type)
		{
			return components.Find(component => component.GetType().Name == type);
		}

		public static GameObject Find(string name)
		{
			return scene.Find(gameObject => gameObject.name == name);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}
	}

	public class MonoBehaviour : Component
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class RequireComponentAttribute : Attribute
	{
		/// <summary>
		/// The argument is ignored here. Unity adds the required component when the script is
		/// added.
		/// </summary>
		public RequireComponentAttribute(Type requiredComponent)
		{
		}
	}

	public class Transform
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 up => new Vector3(0f, 1f, 0f);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

		public void Normalize()
		{
			float magnitude = (float) Math.Sqrt(x * x + y * y + z * z);
			this = magnitude > 0f ? this * (1f / magnitude) : new Vector3();
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Quaternion
	{
		public static Quaternion identity => new Quaternion();
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	/// <summary>
	/// Unit mass and no rotation: a force changes the velocity by force * Time.deltaTime, and the
	/// host moves the body by its velocity each physics step.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;

		public Vector3 position
		{
			get => transform.position;
			set => transform.position = value;
		}

		public void MovePosition(Vector3 position)
		{
			this.position = position;
		}

		public void AddForce(Vector3 force)
		{
			velocity = velocity + force * Time.deltaTime;
		}

		/// <summary>
		/// The force is applied in world space here, unlike Unity, which applies it in the body's
		/// local coordinates.
		/// </summary>
		public void AddRelativeForce(Vector3 force)
		{
			AddForce(force);
		}
	}

	/// <summary>
	/// Shows its text by printing it whenever it changes.
	/// </summary>
	public class GUIText : Component
	{
		private string shownText;

		public string text
		{
			get => shownText;
			set
			{
				if (value != shownText)
				{
					Console.WriteLine("Label: " + value);
				}
				shownText = value;
			}
		}
	}

	public class GUITexture : Component
	{
		public Rect pixelInset;
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
	}

	public class Collider : Component
	{
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			if (clip != null)
			{
				Console.WriteLine("Sound: " + clip.name);
			}
		}
	}

	public static class Resources
	{
		/// <summary>
		/// No assets exist: a blank placeholder named after the path, not in the scene.
		/// </summary>
		public static Object Load(string path)
		{
			// Unity returns null when no asset exists at the path. This stub never returns null.
			GameObject placeholder = new GameObject(path);
			GameObject.scene.Remove(placeholder);
			return placeholder;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Input
	{
		public static readonly HashSet<string> heldButtons = new HashSet<string>();

		public static bool GetButton(string buttonName)
		{
			return heldButtons.Contains(buttonName);
		}
	}

	public static class Time
	{
		public static float deltaTime = 0.02f;
	}

	public static class Application
	{
		public static string loadedLevelName;
		public static string levelToLoad;

		/// <summary>
		/// The host loads the level after the current frame.
		/// </summary>
		public static void LoadLevel(string name)
		{
			levelToLoad = name;
		}
	}
}
