/*
 * Lets the player's input axes override the FighterBrain output on the same object at each physics
 * step.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MoveRobot : MonoBehaviour
{

	public FighterBrain robotBrain;

	public virtual void Start()
	{
		robotBrain = (FighterBrain)gameObject.GetComponent(typeof(FighterBrain));
	}

	public virtual void Update()
	{
	}

	public virtual void FixedUpdate()
	{
		float xaxis = Input.GetAxis("Horizontal");
		float yaxis = Input.GetAxis("Vertical");
		// When both axes are zero, the brain's own output stands.
		if (xaxis != 0 || yaxis != 0)
		{
			robotBrain.currentOutputVector = new float[] { xaxis, yaxis };
		}
	}


	public virtual void Main()
	{
	}
}
