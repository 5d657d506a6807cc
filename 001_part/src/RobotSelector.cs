/*
 * Holds the robot GameObject a team button stands for, set and read by OfficeMenu.
 */
using System;
using UnityEngine;

[Serializable]
public class RobotSelector : MonoBehaviour
{
	public GameObject robot;

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}
}
