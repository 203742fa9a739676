/*
 * Links a gravity field object to the moon that pulls the rocket.
 */
using UnityEngine;
using System;

[Serializable]
public class MoonOutlineModel : MonoBehaviour
{
	public GameObject moon;
}
