/*
 * Pins the rocket to the z = 0 plane every frame and physics step, and applies the single launch
 * force that GameController requests.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;

[Serializable]
[RequireComponent(typeof(Rigidbody))]
public class RocketController : MonoBehaviour
{
	public float rocketMass;
	public Vector3 direction;
	private bool isActive;
	private GameObject gameControllerGameObject;
	private object gameController;

	public RocketController()
	{
		rocketMass = 4f;
		direction = Vector3.up;
	}

	public virtual void Start()
	{
		gameControllerGameObject = GameObject.Find("GameController");
		gameController = gameControllerGameObject.GetComponent("GameController");
	}

	public virtual void FixedUpdate()
	{
		FixZ();
	}

	public virtual void Update()
	{
		FixZ();
	}

	public virtual void FixZ()
	{
		Vector3 position = rigidbody.position;
		position.z = 0;
		// MovePosition keeps x and y and pins only depth, so the rocket moves in 2D.
		rigidbody.MovePosition(position);
	}

	public virtual void LaunchWithAcceleration(float acceleration)
	{
		// The force is the local direction times mass times acceleration; acceleration 105 with
		// mass 4 and direction up gives (0, 420, 0) in local space.
		Vector3 force = direction * rocketMass * acceleration;
		Debug.Log(RuntimeServices.op_Addition("Launching rocket with force: ", force));
		rigidbody.AddRelativeForce(force);
	}
}
