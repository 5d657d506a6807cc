/*
 * Makes the camera follow the player's robot along x and z, at a distance and height scaled by the
 * robot's Fighter scaling factor, keeping the height set at start.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MoveCamera : MonoBehaviour
{

	public Transform followPart;

	private float initialOffsetZ = -5f;

	private float initialOffsetY = 6f;

	private float offsetZ = -5f;

	public virtual void Start()
	{
		// GameState.myRobot must be set before this scene starts; the followed part is its second
		// child. Example: scale 2 gives a z offset of -10 and a height of 12.
		followPart = GameState.myRobot.transform.GetChild(1);
		float scale = ((Fighter)GameState.myRobot.GetComponent(typeof(Fighter))).getScalingFactor();
		offsetZ = initialOffsetZ * scale;
		float offsetY = initialOffsetY * scale;
		Vector3 vector = transform.position;
		vector.y = offsetY;
		transform.position = vector;
	}

	/// <summary>
	/// LateUpdate runs after this frame's movement, so the camera tracks settled positions.
	/// </summary>
	public virtual void LateUpdate()
	{
		float newx = followPart.position.x;
		Vector3 vector = transform.position;
		vector.x = newx;
		transform.position = vector;
		float newz = (followPart.position.z + offsetZ);
		vector = transform.position;
		vector.z = newz;
		transform.position = vector;
	}


	public virtual void Main()
	{
	}
}
