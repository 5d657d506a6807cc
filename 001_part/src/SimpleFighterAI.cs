/*
 * Drives a robot fighter each physics step: it keeps the core near a scaled distance from the
 * opponent and now and then swings one random hand toward a random damageable opponent part.
 * OnEnable scales the timings by fighter speed and the distance by the scaling factor. FixedUpdate
 * advances attackTimer and calls PerformActions, which combines GetCoreMovement and
 * GetAttackMovement. attackHand and handMovement persist between steps, so a swing keeps going
 * until attackDuration has passed.
 */
using System;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class SimpleFighterAI : RobotController
{
	private float baseAttackDelay;
	private float baseAttackDuration;
	private float attackDelay;
	private float attackDuration;
	public float attackTimer;
	private object handMovement;
	private object attackHand;
	private readonly float INITIALTARGETDISTANCE;
	private float targetDistance;
	
	public SimpleFighterAI()
	{
		this.baseAttackDelay = 2f;
		this.baseAttackDuration = 0.65f;
		this.INITIALTARGETDISTANCE = 1.4f;
	}
	
	public virtual void Start()
	{
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
		this.attackTimer = 0;
		float speed = this.myFighter.GetSpeed();
		// Faster fighters attack more often and swing for less time: at speed 2, the delay becomes
		// 2 / 2 = 1 and the duration becomes 0.65 / 2 = 0.325.
		this.attackDelay = this.baseAttackDelay / speed;
		this.attackDuration = this.baseAttackDuration / speed;
		float scalingFactor = this.myFighter.getScalingFactor();
		this.targetDistance = this.INITIALTARGETDISTANCE * scalingFactor;
	}
	
	public virtual void OnDisable()
	{
		// Clearing the hand stops a swing in progress from resuming after re-enabling.
		this.attackHand = null;
	}
	
	public virtual void FixedUpdate()
	{
		this.attackTimer += Time.deltaTime;
		this.PerformActions();
	}
	
	public virtual object GetCoreMovement()
	{
		object result = null;
		Vector3 vector = this.opponentCenter.position - this.myCenter.position;
		// Inside the target distance, the result points away from the opponent with length target²
		// / distance, so it grows as they close: at 0.7 with target 1.4 the push is 2.8. Otherwise
		// the whole offset pulls the core toward the opponent.
		if (vector.magnitude <= this.targetDistance)
		{
			result = (-(this.targetDistance * this.targetDistance / vector.magnitude) * vector.normalized);
		}
		else
		{
			result = vector;
		}
		return result;
	}
	
	[DuckTyped]
	public virtual object GetRandomOpponentPart()
	{
		UnityScript.Lang.Array parts = this.opponentFighter.parts;
		object result;
		// Draws parts at random until one has a FighterPart that does not ignore damage, and
		// returns only then.
		for (;;)
		{
			int index = UnityEngine.Random.Range(0, parts.length);
			object component = UnityRuntimeServices.Invoke(parts[index], "GetComponent", new object[] { typeof(FighterPart) }, typeof(MonoBehaviour));
			if (RuntimeServices.ToBool(component))
			{
				if (!RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(component, "ignoreDamage")))
				{
					result = component;
					break;
				}
			}
		}
		return result;
	}
	
	public virtual Vector3 GetAttackMovement(object attackHand)
	{
		object randomOpponentPart = this.GetRandomOpponentPart();
		Vector3 partPosition = (Vector3)UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(randomOpponentPart, "transform"), "position");
		Vector3 handPosition = (Vector3)UnityRuntimeServices.GetProperty(attackHand, "position");
		// The direction is fixed at length 1.732, whatever the distance to the part.
		return (partPosition - handPosition).normalized * 1.732f;
	}
	
	public virtual void PerformActions()
	{
		object coreMovement = this.GetCoreMovement();
		// The timer reset starts each cycle. With delay 2 and duration 0.65, a hand swings from 0
		// to 0.65 and is idle until 2.
		if (this.attackTimer > this.attackDelay)
		{
			// The integer Range excludes its maximum, so this yields 0 or 1, one per hand.
			int side = UnityEngine.Random.Range(0, 2);
			if (side == 1)
			{
				this.attackHand = this.myRightHand;
			}
			else
			{
				this.attackHand = this.myLeftHand;
			}
			// The direction is computed once per swing and then reused every step, even if the
			// opponent moves.
			this.handMovement = this.GetAttackMovement(this.attackHand);
			this.attackTimer = 0;
		}
		else if (this.attackTimer > this.attackDuration)
		{
			this.attackHand = null;
		}
		this.MoveCore((Vector3)coreMovement);
		if (RuntimeServices.ToBool(this.attackHand))
		{
			Debug.DrawRay((Vector3)UnityRuntimeServices.GetProperty(this.attackHand, "position"), (Vector3)this.handMovement);
			object hand = this.attackHand;
			if (!(hand is Transform))
			{
				hand = RuntimeServices.Coerce(hand, typeof(Transform));
			}
			this.MoveHand((Transform)hand, (Vector3)this.handMovement);
		}
	}
}
