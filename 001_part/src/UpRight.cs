/*
 * Holds a rigidbody at the height it had at Start by overwriting its vertical velocity each
 * physics step in proportion to the height error, leaving horizontal velocity alone. TotalMass is
 * a recursive helper that sums the masses of gravity-affected rigidbodies over a root and
 * everything it enumerates.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class UpRight : MonoBehaviour
{
	public float centerY;
	public float upMagnitude;
	public float totalMass;
	
	public virtual void Start()
	{
		// Setting this in Start overrides any value set in the inspector.
		this.upMagnitude = 75f;
		this.InitializeVariables();
	}
	
	public virtual void Update()
	{
	}
	
	public virtual void InitializeVariables()
	{
		this.centerY = this.transform.position.y;
	}
	
	public virtual void FixedUpdate()
	{
		this.FixYPosition();
	}
	
	public virtual void FixYPosition()
	{
		Vector3 velocity = this.rigidbody.velocity;
		// Acts like a stiff spring: 0.1 below centerY gives an upward velocity of 0.1 × 75 = 7.5.
		velocity.y = (this.centerY - this.transform.position.y) * this.upMagnitude;
		this.rigidbody.velocity = velocity;
	}
	
	public virtual double TotalMass(object root)
	{
		float childMass = 0;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(root);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			childMass = (float)(childMass + this.TotalMass(current));
		}
		float ownMass = 0;
		// Only rigidbodies that use gravity add their own mass; the others still pass on their
		// children's sum.
		if (RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(root, "rigidbody")))
		{
			if (RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(root, "rigidbody"), "useGravity")))
			{
				ownMass = RuntimeServices.UnboxSingle(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(root, "rigidbody"), "mass"));
			}
		}
		return childMass + ownMass;
	}
}
