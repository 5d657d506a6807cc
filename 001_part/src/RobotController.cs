/*
 * Drives a physics-based fighter by applying forces to its tagged body parts. Awake walks this
 * object's transform hierarchy to find its own hands, center and Fighter component, and OnEnable
 * then reads speed and mass factor from that Fighter. SetOpponentParts finds the other fighter's
 * matching parts by tag in the scene. The move methods pass their input through LimitMovement
 * before adding forces.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class RobotController : MonoBehaviour
{
	protected Transform myRightHand;

	protected Transform myLeftHand;

	protected Transform myCenter;

	protected Transform opponentRightHand;

	protected Transform opponentLeftHand;

	protected Transform opponentCenter;

	protected Fighter myFighter;

	protected Fighter opponentFighter;

	protected float speed;

	protected float massMultiplier;

	public virtual void Awake()
	{
		SetMyParts(transform);
	}

	public virtual void OnEnable()
	{
		speed = myFighter.GetSpeed();
		massMultiplier = myFighter.getMassFactor();
	}

	public virtual void MoveCore(Vector3 forceVector)
	{
		Vector3 vector = LimitMovement(forceVector);
		// The core gets a third of the hand multiplier (5 versus 15).
		myCenter.rigidbody.AddForce(vector * (5f * speed * massMultiplier));
	}

	public virtual void MoveHand(Transform hand, Vector3 forceVector)
	{
		Vector3 vector = LimitMovement(forceVector);
		float force = 15f * speed * massMultiplier;
		hand.rigidbody.AddForce(vector * force);
		// An equal and opposite force goes to the center, so pushing a hand recoils the body.
		myCenter.rigidbody.AddForce(-vector * force);
	}

	/// <summary>
	/// Depth-first over every descendant; if two nodes share a tag, the last one visited overwrites
	/// the field.
	/// </summary>
	public virtual void SetMyParts(Transform node)
	{
		if (node.tag == "fighterRightHand")
		{
			myRightHand = node;
		}
		else if (node.tag == "fighterLeftHand")
		{
			myLeftHand = node;
		}
		else if (node.tag == "fighterCenter")
		{
			myCenter = node;
		}
		else if (node.tag == "fighter")
		{
			myFighter = (Fighter)node.GetComponent(typeof(Fighter));
		}
		System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(node);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is Transform))
			{
				current = RuntimeServices.Coerce(current, typeof(Transform));
			}
			Transform child = (Transform)current;
			SetMyParts(child);
			UnityRuntimeServices.Update(enumerator, child);
		}
	}

	public virtual Transform FindOtherPart(object tag, Transform myPart)
	{
		object tagName = tag;
		if (!(tag is string))
		{
			tagName = RuntimeServices.Coerce(tagName, typeof(string));
		}
		// Returns the first object with the tag that is not myPart itself, or null if there is
		// none.
		foreach (GameObject part in GameObject.FindGameObjectsWithTag((string)tagName))
		{
			if (myPart.gameObject != part)
			{
				return part.transform;
			}
		}
		return null;
	}

	public virtual void SetOpponentParts()
	{
		opponentRightHand = FindOtherPart("fighterRightHand", myRightHand);
		opponentLeftHand = FindOtherPart("fighterLeftHand", myLeftHand);
		opponentCenter = FindOtherPart("fighterCenter", myCenter);
		Transform opponent = FindOtherPart("fighter", this.transform);
		if (opponent)
		{
			opponentFighter = (Fighter)opponent.GetComponent(typeof(Fighter));
		}
	}

	/// <summary>
	/// Each axis outside [-1, 1] scales the whole vector by that axis's absolute value, so
	/// direction is kept: (3, 0.5, 0) becomes (1, 0.1667, 0).
	/// </summary>
	public virtual Vector3 LimitMovement(Vector3 movement)
	{
		Vector3 vector = movement;
		if (vector.x > 1f || !(vector.x >= -1f))
		{
			vector /= Mathf.Abs(vector.x);
		}
		if (vector.y > 1f || !(vector.y >= -1f))
		{
			vector /= Mathf.Abs(vector.y);
		}
		if (vector.z > 1f || !(vector.z >= -1f))
		{
			vector /= Mathf.Abs(vector.z);
		}
		return vector;
	}

	public virtual void Main()
	{
	}
}
