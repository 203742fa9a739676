/*
 * While isActive, moves the indicator's GUI texture up and down between the bounds and publishes
 * its normalized height as currentPower.
 */
using UnityEngine;
using System;

[Serializable]
public class PowerBarController : MonoBehaviour
{
	private bool goingUp;
	private bool goingDown;
	public float speed;
	public float upperBound;
	public float lowerBound;
	public bool isActive;
	public float currentPower;

	public PowerBarController()
	{
		goingUp = true;
		speed = 0.2f;
		upperBound = 0.4f;
		lowerBound = 0.18f;
		isActive = true;
	}

	public virtual void Update()
	{
		if (!isActive)
		{
			return;
		}
		float step = Time.deltaTime * speed;
		Rect pixelInset = guiTexture.pixelInset;
		float x = pixelInset.x;
		float y = pixelInset.y;
		float width = pixelInset.width;
		float height = pixelInset.height;
		// Each frame moves y by deltaTime × speed and flips direction once y passes a bound, so y
		// can overshoot slightly.
		if (goingUp && !(y > upperBound))
		{
			y += step;
			guiTexture.pixelInset = new Rect(x, y, width, height);
			if (y > upperBound)
			{
				goingUp = false;
				goingDown = true;
			}
		}
		if (goingDown && !(y < lowerBound))
		{
			y -= step;
			guiTexture.pixelInset = new Rect(x, y, width, height);
			if (y < lowerBound)
			{
				goingDown = false;
				goingUp = true;
			}
		}
		// Maps y linearly onto 0 to 1; y = 0.29 gives (0.29 − 0.18) / 0.22 = 0.5. Overshoot can
		// push the value just outside that range.
		currentPower = (y - lowerBound) / (upperBound - lowerBound);
	}
}
