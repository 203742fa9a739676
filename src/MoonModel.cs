/*
 * Holds a moon's pull strength, which CollisionController reads when pulling the rocket.
 */
using UnityEngine;
using System;

[Serializable]
public class MoonModel : MonoBehaviour
{
	public float gravity;

	public MoonModel()
	{
		gravity = 3000f;
	}
}
