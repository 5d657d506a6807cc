/*
 * Snapshots where every active physics object starts in the scene and puts them back on a fixed
 * interval. Start records each active GameObject that has a rigidbody, keeping the object with its
 * starting position and rotation. FixedUpdate adds up time, and once more than 20 seconds have
 * passed it tells any FighterBrain on the object to reset. It then restores the saved pose, zeroes
 * velocity and restarts the timer.
 */
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ResetStage : MonoBehaviour
{
	/// <summary>
	/// Each entry is a Hash of "object" and "initial", where initial holds "pos" and "rot".
	/// </summary>
	private UnityScript.Lang.Array initialPositions = new UnityScript.Lang.Array();

	private float maxTime = 20f;

	public float timeElapsed;

	public virtual void Start()
	{
		GameObject[] objects = (GameObject[])FindObjectsOfType(typeof(GameObject));
		foreach (GameObject sceneObject in objects)
		{
			// Only active objects with a rigidbody are recorded, so static scenery is never moved
			// back.
			if (sceneObject.activeInHierarchy && sceneObject.rigidbody)
			{
				Vector3 position = sceneObject.transform.position;
				Quaternion rotation = sceneObject.transform.rotation;
				Hash initial = new Hash();
				initial.Add("pos", position);
				initial.Add("rot", rotation);
				Hash entry = new Hash();
				entry.Add("object", sceneObject);
				entry.Add("initial", initial);
				initialPositions.push(entry);
			}
		}
	}

	public virtual void Update()
	{
	}

	public virtual void FixedUpdate()
	{
		// Inside FixedUpdate, Time.deltaTime gives the fixed step, so this counts simulated time.
		timeElapsed += Time.deltaTime;
		// The reset happens on the first step where the total goes past 20 seconds, not at exactly
		// 20.
		if (!(timeElapsed <= maxTime))
		{
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(initialPositions);
			while (enumerator.MoveNext())
			{
				object entry = enumerator.Current;
				object target = RuntimeServices.GetSlice(entry, string.Empty, new object[1] { "object" });
				object brain = UnityRuntimeServices.Invoke(target, "GetComponent", new object[1] { typeof(FighterBrain) }, typeof(MonoBehaviour));
				if (!RuntimeServices.EqualityOperator(brain, null))
				{
					// The brain is reset before the body is moved back.
					UnityRuntimeServices.Invoke(brain, "stageReset", new object[0], typeof(MonoBehaviour));
				}
				if (RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(target, "rigidbody")))
				{
					object initial = RuntimeServices.GetSlice(entry, string.Empty, new object[1] { "initial" });
					object pos = RuntimeServices.GetSlice(initial, string.Empty, new object[1] { "pos" });
					object positionTransform = UnityRuntimeServices.GetProperty(target, "transform");
					RuntimeServices.SetProperty(positionTransform, "position", pos);
					// Each write through the dynamic transform or rigidbody reference is pushed
					// back to the object.
					UnityRuntimeServices.PropagateValueTypeChanges(new UnityRuntimeServices.ValueTypeChange[1]
					{
						new UnityRuntimeServices.MemberValueTypeChange(target, "transform", positionTransform)
					});
					object rot = RuntimeServices.GetSlice(initial, string.Empty, new object[1] { "rot" });
					object rotationTransform = UnityRuntimeServices.GetProperty(target, "transform");
					RuntimeServices.SetProperty(rotationTransform, "rotation", rot);
					UnityRuntimeServices.PropagateValueTypeChanges(new UnityRuntimeServices.ValueTypeChange[1]
					{
						new UnityRuntimeServices.MemberValueTypeChange(target, "transform", rotationTransform)
					});
					object body = UnityRuntimeServices.GetProperty(target, "rigidbody");
					// Clearing velocity stops a restored body from carrying its old motion into
					// the next round.
					RuntimeServices.SetProperty(body, "velocity", Vector3.zero);
					UnityRuntimeServices.PropagateValueTypeChanges(new UnityRuntimeServices.ValueTypeChange[1]
					{
						new UnityRuntimeServices.MemberValueTypeChange(target, "rigidbody", body)
					});
				}
			}
			// Overshoot is discarded, so each interval starts again from zero.
			timeElapsed = 0;
		}
	}
}
