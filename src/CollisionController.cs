/*
 * Tracks which moon gravity fields the rocket is inside and, while Jump is held, pulls the rocket
 * toward that field's moon on each physics step. Trigger enter and exit events add or remove
 * fields in an instance-ID-keyed list and then recompute the current moon. Every collision and
 * trigger event is also forwarded by name to the GameController component found in Start. Start
 * must run before any event, because the forwarding and the field list depend on it.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class CollisionController : MonoBehaviour
{
	private GameObject currentMoon;
	private object currentMoonModel;
	public AudioClip entrySound;
	public AudioClip exitSound;
	private bool wasRocketFiring;
	private GameObject gameControllerGameObject;
	private object gameController;
	/// <summary>
	/// Keyed by GetInstanceID so the same field can be removed on exit; SortedList.Add throws if
	/// the key is already present.
	/// </summary>
	private SortedList currentGravityFields;

	public virtual void Start()
	{
		currentGravityFields = new SortedList();
		currentMoon = null;
		currentMoonModel = null;
		gameControllerGameObject = GameObject.Find("GameController");
		gameController = gameControllerGameObject.GetComponent("GameController");
	}

	public virtual void OnCollisionEnter(Collision theCollision)
	{
		UnityRuntimeServices.Invoke(gameController, "OnRocketCollisionEnter", new object[] { theCollision.gameObject.name }, typeof(MonoBehaviour));
	}

	public virtual bool IsMoon(GameObject gameObject)
	{
		if (gameObject != null)
		{
			string objectName = gameObject.name;
			// A trigger counts only if its name both starts with "Moon" and contains
			// "GravityField"; other triggers are still forwarded to the GameController but never
			// tracked.
			return objectName == null ? false : objectName.StartsWith("Moon") && objectName.Contains("GravityField");
		}
		return false;
	}

	public virtual void OnTriggerEnter(Collider myTrigger)
	{
		if (IsMoon(myTrigger.gameObject))
		{
			currentGravityFields.Add(myTrigger.gameObject.GetInstanceID(), myTrigger.gameObject);
			UpdateCurrentMoon();
		}
		UnityRuntimeServices.Invoke(gameController, "OnRocketTriggerEnter", new object[] { myTrigger.gameObject.name }, typeof(MonoBehaviour));
	}

	public virtual void UpdateCurrentMoon()
	{
		GameObject previousMoon = currentMoon;
		if (currentGravityFields.Count == 0)
		{
			if (previousMoon != null)
			{
				currentMoon = null;
				currentMoonModel = null;
			}
		}
		else
		{
			// With overlapping fields, index 0 is the field with the smallest instance ID, so that
			// field's moon wins whatever the order of entry.
			object gravityField = currentGravityFields.GetByIndex(0);
			object moon = RuntimeServices.GetProperty(RuntimeServices.Invoke(gravityField, "GetComponent", new object[] { "MoonOutlineModel" }), "moon");
			// The moon and its MoonModel are looked up again only when the chosen moon changes.
			if (!RuntimeServices.EqualityOperator(moon, previousMoon))
			{
				currentMoon = (GameObject) RuntimeServices.Coerce(moon, typeof(GameObject));
				currentMoonModel = currentMoon.GetComponent("MoonModel");
			}
		}
	}

	public virtual void OnTriggerExit(Collider myTrigger)
	{
		if (IsMoon(myTrigger.gameObject))
		{
			currentGravityFields.Remove(myTrigger.gameObject.GetInstanceID());
			UpdateCurrentMoon();
		}
		UnityRuntimeServices.Invoke(gameController, "OnRocketTriggerExit", new object[] { myTrigger.gameObject.name }, typeof(MonoBehaviour));
	}

	[DuckTyped]
	public virtual object FixedUpdate()
	{
		if (currentMoon != null)
		{
			if (Input.GetButton("Jump"))
			{
				// The entry sound plays only on the first step Jump is held, since wasRocketFiring
				// holds the previous step's button state.
				if (!wasRocketFiring)
				{
					UnityRuntimeServices.Invoke(gameController, "PlaySound", new object[] { entrySound }, typeof(MonoBehaviour));
				}
				Vector3 direction = currentMoon.transform.position - transform.position;
				direction.Normalize();
				// The force is the unit direction times the moon's gravity times deltaTime; with
				// gravity 3000 and a 0.02 s step that is 60 units toward the moon.
				rigidbody.AddForce((Vector3) RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.InvokeBinaryOperator("op_Multiply", direction, RuntimeServices.GetProperty(currentMoonModel, "gravity")), Time.deltaTime));
			}
			else if (wasRocketFiring)
			{
				UnityRuntimeServices.Invoke(gameController, "PlaySound", new object[] { exitSound }, typeof(MonoBehaviour));
			}
			wasRocketFiring = Input.GetButton("Jump");
		}
		else
		{
			// Resetting the flag outside any field means that holding Jump while entering a field
			// plays the entry sound.
			wasRocketFiring = false;
		}
		return null;
	}
}
