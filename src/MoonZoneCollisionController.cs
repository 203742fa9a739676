/*
 * Does nothing each frame, because its Update is empty.
 */
using UnityEngine;
using System;

[Serializable]
public class MoonZoneCollisionController : MonoBehaviour
{
	public virtual void Update()
	{
	}
}
