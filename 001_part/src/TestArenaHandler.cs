/*
 * Registers the inspector-assigned robots in GameState during Awake, with left as the player's
 * robot and right as the opponent.
 */
using System;
using UnityEngine;

[Serializable]
public class TestArenaHandler : MonoBehaviour
{
	public GameObject leftRobot;
	public GameObject rightRobot;
	
	public virtual void Start()
	{
	}
	
	public virtual void Awake()
	{
		GameState.myRobot = this.leftRobot;
		GameState.opponentRobot = this.rightRobot;
	}
	
	public virtual void Update()
	{
	}
}
