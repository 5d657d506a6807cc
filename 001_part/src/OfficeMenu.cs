/*
 * Runs the office screen between fights, where the player spends the shared GameState cash and
 * days on their robot team. Start rebuilds one selector button per robot in GameState.myTeam and
 * clears the selection. Each action (match, buy, sell, train, wait) checks cash against an
 * advertising-discounted price, changes GameState, then calls SetAllText so every label shows the
 * new totals. ArrangeMatch builds a scaled opponent and loads the Arena scene. Update ends the run
 * once the day count reaches 100.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class OfficeMenu : MonoBehaviour
{
	/// <summary>
	/// Base price of a robot, used for buy and sell labels and transactions.
	/// </summary>
	private readonly float ROBOTCOST = 1000f;

	public GameObject robotSelectorButtonPrefab;

	public GameObject robotPrefab;

	public Material myRobotColor;

	public Material opponentRobotColor;

	public GameObject teamPanel;

	public GameObject robotStats;

	public GameObject mainStats;

	public GameObject trainingFocusPanel;

	public GameObject matchButtonText;

	public GameObject buyButtonText;

	public GameObject sellButtonText;

	public GameObject trainButtonText;

	public GameObject waitButtonText;

	public GameObject gameOverPanel;

	/// <summary>
	/// Button last passed to SelectTeamMember; SellRobot and TrainRobot do nothing while it is
	/// null.
	/// </summary>
	private GameObject selectedRobotButton;

	public virtual void NewGame()
	{
		GameState.cash = 10000;
		GameState.fame = 0;
	}

	public virtual void Start()
	{
		foreach (object robot in GameState.myTeam)
		{
			AddTeamMemberToPanel(robot);
		}
		GameState.myRobot = null;
		selectedRobotButton = null;
		Time.timeScale = 1f;
		SetAllText();
	}

	public virtual void Update()
	{
		// Fires once, as soon as day is 100 or more; setting gameOver stops the panel from being
		// reset each frame.
		if (!GameState.gameOver && !(GameState.day < 100f))
		{
			GameState.gameOver = true;
			gameOverPanel.SetActive(true);
			Transform scoreTransform = gameOverPanel.transform.FindChild("Score");
			RuntimeServices.SetProperty(scoreTransform.GetComponent("Text"), "text", $"Score: {GameState.fame}");
		}
	}

	/// <summary>
	/// The new button's RobotSelector stores the robot, and its second child's Text shows the
	/// Fighter's robotName.
	/// </summary>
	public virtual void AddTeamMemberToPanel(object robot)
	{
		GameObject button = (GameObject)Instantiate(robotSelectorButtonPrefab, Vector3.zero, Quaternion.identity);
		RuntimeServices.SetProperty(button.GetComponent("RobotSelector"), "robot", robot);
		button.transform.SetParent(teamPanel.transform);
		// Robots are handled as untyped objects here, so components are fetched through runtime
		// dynamic calls.
		object fighter = UnityRuntimeServices.Invoke(robot, "GetComponent", new object[1] { "Fighter" }, typeof(MonoBehaviour));
		RuntimeServices.SetProperty(button.transform.GetChild(1).GetComponent("Text"), "text", UnityRuntimeServices.GetProperty(fighter, "robotName"));
		button.SetActive(true);
	}

	public virtual void SetAllText()
	{
		SetMainStats();
		UpdateAllRobotText(GameState.myRobot);
		SetBuyCostText();
		SetSellEarnText();
		SetWaitEarnText();
	}

	public virtual void SetMainStats()
	{
		Component component = mainStats.GetComponent("Text");
		RuntimeServices.SetProperty(component, "text", $"Days Left: {100f - GameState.day}\nCash: {GameState.cash.ToString("F2")}\nFame: {GameState.fame.ToString("F2")}");
	}

	/// <summary>
	/// With a null robot both costs stay null, so the match and train buttons show their labels
	/// without a cost line.
	/// </summary>
	public virtual void UpdateAllRobotText(object robot)
	{
		SetRobotStatsPanel(robot);
		object fighter = null;
		object matchCost = null;
		object trainCost = null;
		if (RuntimeServices.ToBool(robot))
		{
			fighter = UnityRuntimeServices.Invoke(robot, "GetComponent", new object[1] { typeof(Fighter) }, typeof(MonoBehaviour));
			matchCost = getMatchCost(fighter);
			trainCost = getTrainCost(fighter);
		}
		SetMatchCostText(matchCost);
		SetTrainCostText(trainCost);
	}

	public virtual void SetRobotStatsPanel(object robot)
	{
		Component component = robotStats.GetComponent("Text");
		if (RuntimeServices.ToBool(robot))
		{
			object fighter = UnityRuntimeServices.Invoke(robot, "GetComponent", new object[1] { "Fighter" }, typeof(MonoBehaviour));
			// Fatigue is shown as its stored value minus 1; rating has no decimals and the three
			// stats have two.
			RuntimeServices.SetProperty(component, "text", string.Format("Rating: {0}\nWins: {1}\nLosses: {2}\n\nFatigue: {3}\n\nSpeed: {4}\nStrength: {5}\nToughness: {6}", UnityRuntimeServices.Invoke(UnityRuntimeServices.GetProperty(fighter, "rating"), "ToString", new object[1] { "F0" }, typeof(MonoBehaviour)), UnityRuntimeServices.GetProperty(fighter, "wins"), UnityRuntimeServices.GetProperty(fighter, "losses"), UnityRuntimeServices.Invoke(RuntimeServices.InvokeBinaryOperator("op_Subtraction", UnityRuntimeServices.GetProperty(fighter, "fatigue"), 1f), "ToString", new object[1] { "F2" }, typeof(MonoBehaviour)), UnityRuntimeServices.Invoke(UnityRuntimeServices.GetProperty(fighter, "speed"), "ToString", new object[1] { "F2" }, typeof(MonoBehaviour)), UnityRuntimeServices.Invoke(UnityRuntimeServices.GetProperty(fighter, "strength"), "ToString", new object[1] { "F2" }, typeof(MonoBehaviour)), UnityRuntimeServices.Invoke(UnityRuntimeServices.GetProperty(fighter, "toughness"), "ToString", new object[1] { "F2" }, typeof(MonoBehaviour))));
		}
		else
		{
			RuntimeServices.SetProperty(component, "text", string.Empty);
		}
	}

	public virtual void SetMatchCostText(object cost)
	{
		Component component = matchButtonText.GetComponent("Text");
		if (RuntimeServices.EqualityOperator(cost, null))
		{
			RuntimeServices.SetProperty(component, "text", "Arrange Match (1 Day)");
			return;
		}
		// Shown cost is the match cost minus one day of advertising money, the same amount
		// ArrangeMatch compares cash against.
		cost = RuntimeServices.InvokeBinaryOperator("op_Subtraction", cost, GameState.getAdvertisingMoney() * 1f);
		RuntimeServices.SetProperty(component, "text", string.Format("Arrange Match (1 Day)\nCost: {0}", UnityRuntimeServices.Invoke(cost, "ToString", new object[1] { "F2" }, typeof(MonoBehaviour))));
	}

	public virtual void SetTrainCostText(object cost)
	{
		Component component = trainButtonText.GetComponent("Text");
		if (RuntimeServices.EqualityOperator(cost, null))
		{
			RuntimeServices.SetProperty(component, "text", "Upgrade Robot (0.5 Days)");
			return;
		}
		// Training is discounted by half a day of advertising money, matching TrainRobot's
		// affordability check.
		cost = RuntimeServices.InvokeBinaryOperator("op_Subtraction", cost, GameState.getAdvertisingMoney() * 0.5f);
		RuntimeServices.SetProperty(component, "text", string.Format("Upgrade Robot (0.5 Days)\nCost: {0}", UnityRuntimeServices.Invoke(cost, "ToString", new object[1] { "F2" }, typeof(MonoBehaviour))));
	}

	public virtual void SetBuyCostText()
	{
		Component component = buyButtonText.GetComponent("Text");
		// With advertising money of 200 the label reads 900.00, which is 1000 minus 100.
		float cost = ROBOTCOST - GameState.getAdvertisingMoney() * 0.5f;
		RuntimeServices.SetProperty(component, "text", $"Buy Robot (0.5 Days)\nCost: {cost.ToString("F2")}");
	}

	public virtual void SetSellEarnText()
	{
		Component component = sellButtonText.GetComponent("Text");
		float earn = ROBOTCOST + GameState.getAdvertisingMoney() * 0.5f;
		RuntimeServices.SetProperty(component, "text", $"Sell Robot (0.5 Days)\nEarn: {earn.ToString("F2")}");
	}

	public virtual void SetWaitEarnText()
	{
		Component component = waitButtonText.GetComponent("Text");
		float earn = GameState.getAdvertisingMoney() * 1f;
		RuntimeServices.SetProperty(component, "text", $"Wait (1 Day)\nEarn: {earn.ToString("F2")}");
	}

	/// <summary>
	/// The selection is recorded even when the toggle is being switched off, but myRobot and the
	/// labels change only when it is on.
	/// </summary>
	public virtual void SelectTeamMember(GameObject selectedButton)
	{
		selectedRobotButton = selectedButton;
		Component component = selectedButton.GetComponent("Toggle");
		if (RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(component, "isOn")))
		{
			object robot = UnityRuntimeServices.GetProperty(selectedButton.GetComponent("RobotSelector"), "robot");
			object robotObject = robot;
			if (!(robot is GameObject))
			{
				// The stored robot is coerced when it is not already a GameObject, so myRobot
				// always holds a GameObject.
				robotObject = RuntimeServices.Coerce(robotObject, typeof(GameObject));
			}
			GameState.myRobot = (GameObject)robotObject;
			UpdateAllRobotText(robot);
		}
	}

	public virtual GameObject NewRobot(object powerLevel)
	{
		return MakeNewRobot(powerLevel);
	}

	public virtual GameObject NewRobot()
	{
		return MakeNewRobot(1f);
	}

	/// <summary>
	/// The robot is kept across scene loads and left inactive until a scene enables it.
	/// </summary>
	public virtual GameObject MakeNewRobot(object powerLevel)
	{
		GameObject robot = (GameObject)Instantiate(robotPrefab, new Vector3(0f, 0.5f, 0f), Quaternion.identity);
		DontDestroyOnLoad(robot);
		robot.SetActive(false);
		Fighter fighter = (Fighter)robot.GetComponent(typeof(Fighter));
		// Each stat is powerLevel plus a random offset within plus or minus 20 percent of it; at
		// power 1 each lands between 0.8 and 1.2.
		fighter.speed = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", powerLevel, UnityRuntimeServices.Invoke(typeof(UnityEngine.Random), "Range", new object[2]
		{
			RuntimeServices.InvokeBinaryOperator("op_Multiply", -0.2f, powerLevel),
			RuntimeServices.InvokeBinaryOperator("op_Multiply", 0.2f, powerLevel)
		}, typeof(MonoBehaviour))));
		fighter.strength = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", powerLevel, UnityRuntimeServices.Invoke(typeof(UnityEngine.Random), "Range", new object[2]
		{
			RuntimeServices.InvokeBinaryOperator("op_Multiply", -0.2f, powerLevel),
			RuntimeServices.InvokeBinaryOperator("op_Multiply", 0.2f, powerLevel)
		}, typeof(MonoBehaviour))));
		fighter.toughness = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", powerLevel, UnityRuntimeServices.Invoke(typeof(UnityEngine.Random), "Range", new object[2]
		{
			RuntimeServices.InvokeBinaryOperator("op_Multiply", -0.2f, powerLevel),
			RuntimeServices.InvokeBinaryOperator("op_Multiply", 0.2f, powerLevel)
		}, typeof(MonoBehaviour))));
		return robot;
	}

	public virtual void ArrangeMatch()
	{
		if (GameState.myRobot != null)
		{
			// Nothing happens without a selected robot or when cash does not exceed the discounted
			// cost.
			Fighter fighter = (Fighter)GameState.myRobot.GetComponent(typeof(Fighter));
			object matchCost = getMatchCost(fighter);
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", GameState.cash, RuntimeServices.InvokeBinaryOperator("op_Subtraction", matchCost, GameState.getAdvertisingMoney() * 1f))))
			{
				// The full match cost is taken from cash, not the discounted amount used in the
				// check.
				GameState.cash = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", GameState.cash, matchCost));
				// Adding 5 to both counts damps early records: 10 wins and 0 losses gives 15/5 =
				// 3, while a new robot gives 1.
				float winRatio = (fighter.wins + 5f) / (fighter.losses + 5f);
				// The opponent is rated at the player's rating times the win ratio, plus or minus
				// up to 40.
				float opponentRating = fighter.rating * winRatio + UnityEngine.Random.Range(-40f, 40f);
				float ratingScale = opponentRating / GameState.DEFAULTELO;
				// Power level is the square of the rating relative to DEFAULTELO, so an opponent
				// at twice that rating gets stats near 4.
				GameObject opponent = NewRobot(ratingScale * ratingScale);
				Fighter opponentFighter = (Fighter)opponent.GetComponent(typeof(Fighter));
				opponentFighter.rating = opponentRating;
				opponentFighter.ChangeColor(opponentRobotColor);
				GameState.opponentRobot = opponent;
				// The opponent is handed to the Arena scene through GameState, which is read after
				// the load.
				Application.LoadLevel("Arena");
			}
		}
	}

	public virtual void BuyRobot()
	{
		// Affordability uses the discounted price, while the amount removed from cash is the full
		// ROBOTCOST.
		if (!(GameState.cash < ROBOTCOST - GameState.getAdvertisingMoney() * 0.5f))
		{
			GameState.ChangeDay(0.5f);
			GameState.cash -= ROBOTCOST;
			GameObject robot = NewRobot();
			((Fighter)robot.GetComponent(typeof(Fighter))).ChangeColor(myRobotColor);
			// Adding to myTeam keeps the robot in the team list that Start rebuilds the panel from
			// after each scene load.
			GameState.myTeam.push(robot);
			AddTeamMemberToPanel(robot);
			SetAllText();
		}
	}

	public virtual void SellRobot()
	{
		if (selectedRobotButton != null)
		{
			// The robot leaves the team list before it and its button are destroyed; myRobot is
			// then cleared so no label reads a destroyed object.
			GameState.myTeam.remove(GameState.myRobot);
			UnityEngine.Object.Destroy(GameState.myRobot);
			UnityEngine.Object.Destroy(selectedRobotButton);
			GameState.myRobot = null;
			GameState.cash += ROBOTCOST;
			GameState.ChangeDay(0.5f);
			SetAllText();
		}
	}

	public virtual void TrainRobot()
	{
		if (selectedRobotButton != null && GameState.myRobot != null)
		{
			Fighter fighter = (Fighter)GameState.myRobot.GetComponent(typeof(Fighter));
			object trainCost = getTrainCost(fighter);
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThanOrEqual", GameState.cash, RuntimeServices.InvokeBinaryOperator("op_Subtraction", trainCost, GameState.getAdvertisingMoney() * 0.5f))))
			{
				GameState.cash = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", GameState.cash, trainCost));
				GameState.ChangeDay(0.5f);
				int trainingFocus = GetTrainingFocus();
				// With no focus toggle on, each stat gains 0 to 0.1; a chosen focus gains 0.05 to
				// 0.15 while the other two gain 0 to 0.05.
				switch (trainingFocus)
				{
				case -1:
					fighter.speed += UnityEngine.Random.Range(0f, 0.1f);
					fighter.strength += UnityEngine.Random.Range(0f, 0.1f);
					fighter.toughness += UnityEngine.Random.Range(0f, 0.1f);
					break;
				case 0:
					fighter.speed += UnityEngine.Random.Range(0.05f, 0.15f);
					fighter.strength += UnityEngine.Random.Range(0f, 0.05f);
					fighter.toughness += UnityEngine.Random.Range(0f, 0.05f);
					break;
				case 1:
					fighter.speed += UnityEngine.Random.Range(0f, 0.05f);
					fighter.strength += UnityEngine.Random.Range(0.05f, 0.15f);
					fighter.toughness += UnityEngine.Random.Range(0f, 0.05f);
					break;
				case 2:
					fighter.speed += UnityEngine.Random.Range(0f, 0.05f);
					fighter.strength += UnityEngine.Random.Range(0f, 0.05f);
					fighter.toughness += UnityEngine.Random.Range(0.05f, 0.15f);
					break;
				}
				SetAllText();
			}
		}
	}

	public virtual void Wait()
	{
		GameState.ChangeDay(1f);
		SetAllText();
	}

	public virtual void Continue()
	{
		// Hides the game-over panel; gameOver stays true, so Update does not show it again.
		gameOverPanel.SetActive(false);
	}

	public virtual void Exit()
	{
		Application.LoadLevel("MainMenu");
	}

	public virtual void Cheat()
	{
		GameState.cash += 10000f;
		SetAllText();
	}

	[Boo.Lang.DuckTyped]
	public static object getMatchCost(object fighter)
	{
		// Match cost is 1000 times the square of rating over DEFAULTELO: a robot at that rating
		// costs 1000, one at double costs 4000.
		object ratio = RuntimeServices.InvokeBinaryOperator("op_Division", UnityRuntimeServices.GetProperty(fighter, "rating"), GameState.DEFAULTELO);
		return RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.InvokeBinaryOperator("op_Multiply", ratio, ratio), 1000f);
	}

	[Boo.Lang.DuckTyped]
	public static object getTrainCost(object fighter)
	{
		// Training costs 500 per point of summed stats; a new robot with stats near 1 costs about
		// 1500.
		object totalStats = RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(fighter, "speed"), UnityRuntimeServices.GetProperty(fighter, "strength")), UnityRuntimeServices.GetProperty(fighter, "toughness"));
		return RuntimeServices.InvokeBinaryOperator("op_Multiply", totalStats, 500f);
	}

	public virtual int GetTrainingFocus()
	{
		// Returns the index of the first child whose Toggle is on, mapping 0 to speed, 1 to
		// strength and 2 to toughness in TrainRobot.
		for (int i = 0; i < trainingFocusPanel.transform.childCount; i++)
		{
			Transform child = trainingFocusPanel.transform.GetChild(i);
			if (RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(child.GetComponent("Toggle"), "isOn")))
			{
				return i;
			}
		}
		return -1;
	}
}
