/*
 * Turns physical impacts into fighter damage. On first contact a part records the combined kinetic
 * energy of itself and the other body, keyed by the other object's instance id. On each stay and
 * exit step, the drop from that stored value is charged to the owning Fighter. Energy gains are
 * ignored, and nothing is recorded or charged while ignoreDamage is set or time is paused. The
 * owning Fighter is found once in Start by searching down from the collider's root transform.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class FighterPart : MonoBehaviour
{

	public bool ignoreDamage = false;

	public float damageMultiplier = 1f;

	public Fighter fighter;

	public float initialMass;

	/// <summary>
	/// Maps an instance id to the last total energy seen for that contact; enter and stay overwrite
	/// the entry, exit only reads it.
	/// </summary>
	private Hash kineticEnergyDict = new Hash();

	public virtual void Start()
	{
		Transform root = collider.transform.root;
		fighter = FindFighter(root);
	}

	public virtual void Update()
	{
	}

	public virtual void ScaleMass(object scalar)
	{
		// Scales from initialMass rather than the current mass, so repeated calls do not compound.
		rigidbody.mass = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Multiply", initialMass, scalar));
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		if (ignoreDamage || Time.timeScale == 0)
		{
			return;
		}
		int id = collision.gameObject.GetInstanceID();
		kineticEnergyDict[id] = getTotalKineticEnergy(collision.rigidbody);
	}

	public virtual void OnCollisionStay(Collision collision)
	{
		if (ignoreDamage || Time.timeScale == 0)
		{
			return;
		}
		float newEnergy = getTotalKineticEnergy(collision.rigidbody);
		int id = collision.gameObject.GetInstanceID();
		// A missing entry falls back to newEnergy, which gives zero damage. Example: 18 stored and
		// 10 now charges 8, and 10 becomes the new baseline.
		float delta = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", kineticEnergyDict[id] ?? newEnergy, newEnergy));
		TakeDamage(delta, collision.gameObject);
		kineticEnergyDict[id] = newEnergy;
	}

	public virtual void OnCollisionExit(Collision collision)
	{
		if (ignoreDamage || Time.timeScale == 0)
		{
			return;
		}
		float newEnergy = getTotalKineticEnergy(collision.rigidbody);
		int id = collision.gameObject.GetInstanceID();
		float delta = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", kineticEnergyDict[id] ?? newEnergy, newEnergy));
		TakeDamage(delta, collision.gameObject);
	}

	public virtual void TakeDamage(float kineticEnergyLoss, GameObject otherObject)
	{
		if (kineticEnergyLoss > 0)
		{
			fighter.TakeDamage(kineticEnergyLoss, damageMultiplier, otherObject);
		}
	}

	/// <summary>
	/// Searches depth-first: the node itself wins, then each child subtree in order; it yields null
	/// when no node has a Fighter.
	/// </summary>
	public virtual Fighter FindFighter(Transform node)
	{
		Fighter mainFighter = (Fighter)node.GetComponent(typeof(Fighter));
		if (mainFighter)
		{
			return mainFighter;
		}
		foreach (Transform child in node)
		{
			Fighter childFighter = FindFighter(child);
			if (childFighter != null)
			{
				return childFighter;
			}
		}
		return mainFighter;
	}

	public virtual float getKineticEnergy(Rigidbody aRigidbody)
	{
		// Mass times squared speed, with no one-half factor; mass 2 at speed 3 gives 18.
		return aRigidbody.mass * Mathf.Pow(aRigidbody.velocity.magnitude, 2);
	}

	public virtual float getTotalKineticEnergy(Rigidbody otherRigidbody)
	{
		float ownEnergy = getKineticEnergy(rigidbody);
		float otherEnergy = 0;
		if (otherRigidbody)
		{
			otherEnergy = getKineticEnergy(otherRigidbody);
		}
		return ownEnergy + otherEnergy;
	}

	public virtual void Main()
	{
	}
}
