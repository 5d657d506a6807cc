/*
 * Plays the main menu and the office through Play's scripted clicks, checking the static GameState
 * and the texts shown. It covers starting and leaving a game, buying, selecting, training and
 * selling robots, waiting, game over, and the day, fame, fatigue and price rules. The prices are
 * checked against the advertising money earned from fame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu and the office, and the rules they rest on.</summary>
public class OfficeTests
{
	[Fact]
	public void MainMenuShowsHowToPlayStartsANewGameAndQuits()
	{
		Play.Start("MainMenu");
		Play.Lines("click HowToPlay");
		Assert.True(Play.Shown("HowToPlayPanel"));
		Play.Lines("click HowToPlay");
		Assert.False(Play.Shown("HowToPlayPanel"));
		// Cash and day are set to odd values first so that the check after NewGame shows it resets
		// them: 100 days left and 10000 cash.
		GameState.cash = 5f;
		GameState.day = 40f;
		Play.Lines("click NewGame");
		Assert.Equal("Office", Engine.loadedLevel);
		Assert.Equal("Days Left: 100\nCash: 10000.00\nFame: 0.00", Play.Text("MainStats"));
		Play.Lines("click Exit", "click Quit");
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void TeamIsBoughtSelectedTrainedAndSold()
	{
		Play.Start("MainMenu");
		// Each purchase costs 1000 and half a day, so two leave 8000 cash and 99 days.
		Play.Lines("click NewGame", "click BuyRobot", "click BuyRobot");
		Transform team = Play.Find("TeamPanel").transform;
		Assert.Equal(2, team.childCount);
		Assert.StartsWith("Robot #", team.GetChild(1).GetChild(1).GetComponent<Text>().text);
		Assert.Equal("Days Left: 99\nCash: 8000.00\nFame: 0.00", Play.Text("MainStats"));

		Play.Lines("select 0");
		Fighter fighter = GameState.myRobot.GetComponent<Fighter>();
		// A newly bought robot starts at a rating of 1050 with no wins, no losses and no fatigue.
		Assert.StartsWith("Rating: 1050\nWins: 0\nLosses: 0\n\nFatigue: 0.00", Play.Text("RobotStats"));
		Assert.Equal("Arrange Match (1 Day)\nCost: 1000.00", Play.Text("MatchButtonText"));
		// The training cost is 500 for each point of speed, strength and toughness together.
		string trainCost = ((fighter.speed + fighter.strength + fighter.toughness) * 500f).ToString("F2");
		Assert.Equal("Upgrade Robot (0.5 Days)\nCost: " + trainCost, Play.Text("TrainButtonText"));

		float speed = fighter.speed, strength = fighter.strength, toughness = fighter.toughness;
		// With focus 1, strength must gain more than speed or toughness, by 0.05 to 0.15 within a
		// small tolerance.
		Play.Lines("focus 1", "click TrainRobot");
		Assert.True(fighter.strength - strength > fighter.speed - speed);
		Assert.True(fighter.strength - strength > fighter.toughness - toughness);
		Assert.InRange(fighter.strength - strength, 0.049f, 0.151f);
		Assert.Equal(8000f - float.Parse(trainCost), GameState.cash, 0.01f);

		float cash = GameState.cash;
		// Selling earns 1000 at fame 0 and destroys the robot, so the Unity object tests false
		// afterwards.
		Play.Lines("click SellRobot");
		Assert.Equal(1, team.childCount);
		Assert.Equal(cash + 1000f, GameState.cash);
		Assert.Single(GameState.myTeam);
		Assert.False(fighter);

		float day = GameState.day;
		// Wait adds a day; together with Cheat it adds 11000 cash.
		Play.Lines("click Wait", "click Cheat");
		Assert.Equal(day + 1f, GameState.day);
		Assert.Equal(cash + 11000f, GameState.cash);
		Play.Lines("click Exit");
		Assert.Equal("MainMenu", Engine.loadedLevel);
	}

	[Fact]
	public void TrainingWithoutASelectedRobotAndBuyingWithoutCashChangeNothing()
	{
		Play.Start("MainMenu");
		// Training with no robot selected must not charge, so cash stays at 9000 after the one
		// purchase.
		Play.Lines("click NewGame", "click BuyRobot", "click TrainRobot");
		Assert.Equal(9000f, GameState.cash);
		GameState.cash = 900f;
		// With 900 cash the 1000 robot cannot be bought, and the team keeps one robot.
		Play.Lines("click BuyRobot");
		Assert.Equal(900f, GameState.cash);
		Assert.Single(GameState.myTeam);
	}

	[Fact]
	public void GameOverShowsTheScoreOnceAndContinueHidesIt()
	{
		Play.Start("MainMenu");
		Play.Lines("click NewGame");
		for (int i = 0; i < 99; i++)
		{
			Play.Lines("click Wait");
		}
		Assert.False(Play.Shown("GameOverPanel"));
		// The game ends on the 100th Wait.
		Play.Lines("click Wait");
		Assert.True(Play.Shown("GameOverPanel"));
		Assert.Equal("Score: 0", Play.Text("Score"));
		// Continue hides the panel, and it must stay hidden over the next three steps rather than
		// show again.
		Play.Lines("click Continue", "run 3");
		Assert.False(Play.Shown("GameOverPanel"));
	}

	[Fact]
	public void ChangeDayPaysAdvertisingBeforeFameDecaysAndIgnoresZeroOrNegativeDays()
	{
		Fighter fighter = Play.OfficeWithRobot();
		fighter.fatigue = 1.5f;
		GameState.fame = 10f;
		GameState.cash = 0f;
		float day = GameState.day;
		// Two days at fame 10 pay 350 each, 700 in all, counted before fame drops from 10 to 8;
		// fatigue drops from 1.5 to 1.4.
		GameState.ChangeDay(2f);
		Assert.Equal(700f, GameState.cash);
		Assert.Equal(8f, GameState.fame);
		Assert.Equal(day + 2f, GameState.day);
		Assert.Equal(1.4f, fighter.fatigue, 4);
		// A change of zero or fewer days leaves cash and day as they were.
		GameState.ChangeDay(0f);
		GameState.ChangeDay(-1f);
		Assert.Equal(700f, GameState.cash);
		Assert.Equal(day + 2f, GameState.day);
	}

	[Fact]
	public void FameAndFatigueHaveFloors()
	{
		GameState.fame = 1f;
		// Fame floors at 0 rather than going to -2, and at fame 0 there is no advertising money.
		GameState.ChangeFame(-3f);
		Assert.Equal(0f, GameState.fame);
		Assert.Equal(0f, GameState.getAdvertisingMoney());
		Fighter fighter = Play.OfficeWithRobot();
		fighter.fatigue = 1.1f;
		// From 1.1, ReduceFatigue(0.5) must end at exactly 1.
		fighter.ReduceFatigue(0.5f);
		Assert.Equal(1f, fighter.fatigue);
	}

	[Fact]
	public void PricesAreShownAgainstTheAdvertisingMoneyAndSellingEarnsTheShownPrice()
	{
		Fighter fighter = Play.OfficeWithRobot();
		GameState.fame = 10f;
		OfficeMenu office = Play.Script<OfficeMenu>();
		office.SetAllText();
		float trainCost = (fighter.speed + fighter.strength + fighter.toughness) * 500f;
		// At fame 10 the advertising money is 350 a day, so half-day actions shift by 175 (buy
		// 1000 - 175, sell 1000 + 175, train cost - 175) and one-day actions by 350 (match 1000 -
		// 350, wait earns 350).
		Assert.Equal("Buy Robot (0.5 Days)\nCost: 825.00", Play.Text("BuyButtonText"));
		Assert.Equal("Sell Robot (0.5 Days)\nEarn: 1175.00", Play.Text("SellButtonText"));
		Assert.Equal("Wait (1 Day)\nEarn: 350.00", Play.Text("WaitButtonText"));
		Assert.Equal("Arrange Match (1 Day)\nCost: 650.00", Play.Text("MatchButtonText"));
		Assert.Equal("Upgrade Robot (0.5 Days)\nCost: " + (trainCost - 175f).ToString("F2"), Play.Text("TrainButtonText"));
		float cash = GameState.cash, day = GameState.day;
		Play.Lines("click SellRobot");
		Assert.Equal(cash + 1175f, GameState.cash);
		Assert.Equal(day + 0.5f, GameState.day);
	}
}
