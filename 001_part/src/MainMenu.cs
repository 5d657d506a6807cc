/*
 * Main-menu button handlers: start a new game, toggle the how-to-play panel, or quit.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MainMenu : MonoBehaviour
{

	public GameObject howToPlayPanel;

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void NewGame()
	{
		// GameState is static and survives scene loads, so every field is reset here before the
		// Office scene loads; a new game starts with 10000 cash.
		GameState.day = 0;
		GameState.cash = 10000f;
		GameState.fame = 0;
		GameState.gameOver = false;
		GameState.myRobot = null;
		GameState.opponentRobot = null;
		GameState.myTeam = new UnityScript.Lang.Array();
		Application.LoadLevel("Office");
	}

	public virtual void HowToPlay()
	{
		if (howToPlayPanel.active)
		{
			howToPlayPanel.SetActive(false);
		}
		else
		{
			howToPlayPanel.SetActive(true);
		}
	}

	public virtual void Quit()
	{
		Application.Quit();
	}

	public virtual void Main()
	{
	}
}
