/*
 * Loads the first level as soon as the Jump button is held.
 */
using UnityEngine;
using System;

[Serializable]
public class MainMenuController : MonoBehaviour
{
	public virtual void Update()
	{
		if (Input.GetButton("Jump"))
		{
			Application.LoadLevel("Level_1");
		}
	}
}
