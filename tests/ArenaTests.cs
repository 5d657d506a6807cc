/*
 * Drives the arena match through Play's scripted clicks and runs, checking state in the static
 * GameState: starting a match from the office, the fight and the camera, the settled result, and
 * the rating, fame, damage and movement rules. Most tests reach the arena through
 * Play.OfficeWithRobot and a click on ArrangeMatch. They then read both fighters from
 * GameState.myRobot and GameState.opponentRobot, so both must be set by the time the arena has
 * loaded. Each assert rests on the steps before it, since state carries across clicks and runs
 * within a test.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The match and its result, and the rules they rest on.</summary>
public class ArenaTests
{
	/// <summary>
	/// Mine and Theirs look the robots up on every use, so they follow whatever GameState holds
	/// after a scene change or a reselection.
	/// </summary>
	static Fighter Mine => GameState.myRobot.GetComponent<Fighter>();

	static Fighter Theirs => GameState.opponentRobot.GetComponent<Fighter>();

	/// <summary>
	/// These tests treat child 1 of a robot as its body, and child 0 as its hand.
	/// </summary>
	static Transform Body(GameObject robot) => robot.transform.GetChild(1);

	/// <summary>
	/// Arena runs one step after the click so the arena's scripts have started before a test calls
	/// ArenaHandler or the fighters.
	/// </summary>
	static ArenaHandler Arena()
	{
		Play.OfficeWithRobot();
		Play.Lines("click ArrangeMatch", "run 1");
		return Play.Script<ArenaHandler>();
	}

	[Fact]
	public void MatchPlacesScaledRobotsThatFightWhileTheCameraFollows()
	{
		Play.OfficeWithRobot();
		Play.Lines("click ArrangeMatch");
		Assert.Equal("Arena", Engine.loadedLevel);
		// A new game starts with 10000, buying the robot leaves 9000, and the match at fame 0
		// costs 1000, leaving 8000.
		Assert.Equal(9000f - 1000f, GameState.cash);
		Assert.Equal(Mine.getScalingFactor(), GameState.myRobot.transform.localScale.x, 4);
		// Each robot is pushed outward by its scale above 1; a factor of 1.5 puts this robot at x
		// = -3.5 and the opponent, with the same factor, at 3.5.
		Assert.Equal(-3f - (Mine.getScalingFactor() - 1f), GameState.myRobot.transform.position.x, 4);
		Assert.Equal(3f + (Theirs.getScalingFactor() - 1f), GameState.opponentRobot.transform.position.x, 4);
		float gap = (Body(GameState.opponentRobot).position - Body(GameState.myRobot).position).magnitude;
		Play.Lines("run 200");
		// After 200 steps the bodies must have closed by more than 2 units, so the fighters move
		// towards each other on their own.
		Assert.True((Body(GameState.opponentRobot).position - Body(GameState.myRobot).position).magnitude < gap - 2f);
		Assert.Equal(Body(GameState.myRobot).position.x, GameObject.Find("Main Camera").transform.position.x, 4);
		// The health slider shows health clamped at 0, because health can go below zero at the end
		// of a fight.
		Assert.Equal(System.Math.Max(0f, Mine.health), Play.Find("MyHealth").GetComponent<Slider>().value);
		Assert.Equal("Transparent", GameObject.Find("Main Camera").GetComponent<UnityEngine.Camera>().replacementShader.name);
	}

	[Fact]
	public void MatchEndsWithAResultAndTheRobotReturnsToTheTeam()
	{
		Play.OfficeWithRobot();
		for (int match = 1; match <= 2; match++)
		{
			Play.Lines("select 0", "click ArrangeMatch");
			float cash = GameState.cash, rating = Mine.rating;
			// RunUntil gives up after 10000 steps and returns whether the panel showed, so a fight
			// that never ends fails here rather than hanging.
			Assert.True(Play.RunUntil(() => Play.Shown("BattleSummaryPanel"), 10000));
			Assert.Equal(0f, Time.timeScale);
			// A win is read from the opponent's health going below zero.
			bool won = Theirs.health < 0;
			Assert.Equal(won ? "You Win!" : "You Lose!", Play.Text("WinLose"));
			// The prize is twice the opponent's match cost on a win and nothing on a loss.
			float prize = won ? (float)OfficeMenu.getMatchCost(Theirs) * 2f : 0f;
			Assert.Equal(cash + prize, GameState.cash);
			// The fame change is worked out from this robot's rating change and the opponent's
			// rating, then halved on a loss.
			float fame = (float)Play.Script<ArenaHandler>().getFameChange(Mine.rating - rating, Theirs.rating) / (won ? 1f : 2f);
			Assert.Equal($"Fame: {fame:F2}\nCash: {prize:F2}", Play.Text("Summary"));
			float day = GameState.day;
			Play.Lines("click EndMatch");
			Assert.Equal("Office", Engine.loadedLevel);
			// Ending the match costs a day and brings the robot back, so the team still holds
			// exactly one robot.
			Assert.Equal(day + 1f, GameState.day);
			Assert.Single(GameState.myTeam);
			Play.Lines("select 0");
			// Wins plus losses must equal the number of matches so far, so each match records
			// exactly one result.
			Assert.Equal(match, Mine.wins + Mine.losses);
			Assert.NotEqual(GameState.DEFAULTELO, Mine.rating);
			Assert.Equal(100f, Mine.health);
		}
		// Two matches, with their days, must leave this robot's fatigue at 0.35.
		Assert.Contains("Fatigue: 0.35", Play.Text("RobotStats"));
	}

	[Fact]
	public void ArrangeMatchNeedsASelectedRobotAndTheCash()
	{
		Play.Start("MainMenu");
		// Without a selected robot the click is refused and the scene stays in the office.
		Play.Lines("click NewGame", "click BuyRobot", "click ArrangeMatch");
		Assert.Equal("Office", Engine.loadedLevel);
		Play.Lines("select 0");
		// With cash equal to the 1000 cost the match is still refused and nothing is charged, so
		// cash must be more than the cost.
		GameState.cash = 1000f;
		Play.Lines("click ArrangeMatch");
		Assert.Equal("Office", Engine.loadedLevel);
		Assert.Equal(1000f, GameState.cash);
	}

	[Fact]
	public void EloAndFameFollowTheRatings()
	{
		ArenaHandler arena = new GameObject("Handler", typeof(ArenaHandler)).GetComponent<ArenaHandler>();
		// This matches the usual Elo expectation: 1 / (1 + 10^((1050 - 1450) / 400)) = 1 / 1.1 ≈
		// 0.909.
		Assert.Equal(0.909f, arena.eloExpected(1450f, 1050f), 3);
		// At equal ratings the expectation is 0.5, so a loss gives -64 and a win gives +64, which
		// is a factor of 128 on the score minus the expectation.
		Assert.Equal(-64f, arena.eloChange(0f, 1050f, 1050f), 3);
		Assert.Equal(64f, arena.eloChange(1f, 1050f, 1050f), 3);
		Assert.Equal(10f, (float)arena.getFameChange(64f, 1050f), 3);
		// The same rating change earns 10 fame against 1050 and 40 against 2100, so doubling the
		// opponent's rating multiplies the fame by four.
		Assert.Equal(40f, (float)arena.getFameChange(64f, 2100f), 3);
	}

	[Fact]
	public void FinishMatchSettlesAWinAndALoss()
	{
		foreach (bool win in new[] { true, false })
		{
			ArenaHandler arena = Arena();
			Mine.rating = Theirs.rating = 1050f;
			GameState.fame = 20f;
			float cash = GameState.cash;
			arena.FinishMatch(win);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(Play.Shown("BattleSummaryPanel"));
			// 1050 ± 64 from the equal-rating case above.
			Assert.Equal(win ? 1114f : 986f, Mine.rating, 3);
			Assert.Equal(win ? 1f : 0f, Mine.wins);
			Assert.Equal(win ? 0f : 1f, Mine.losses);
			// A win adds the 10 fame from above, giving 30; a loss takes off half of 10, giving 20
			// - 5 = 15.
			Assert.Equal(win ? 30f : 15f, GameState.fame, 3);
			// At fame 20 the prize is 2000, twice the opponent's match cost.
			Assert.Equal(win ? cash + 2000f : cash, GameState.cash, 2);
			Assert.Equal(win ? "Fame: 10.00\nCash: 2000.00" : "Fame: -5.00\nCash: 0.00", Play.Text("Summary"));
		}
	}

	[Fact]
	public void TakeDamageIgnoresOwnPartsAndIsAmplifiedByStrengthAndDividedByToughness()
	{
		Arena();
		GameObject myPart = Body(GameState.myRobot).gameObject, theirPart = Body(GameState.opponentRobot).gameObject;
		Mine.toughness = 2f;
		Mine.strength = 1f;
		Mine.fatigue = 1f;
		Theirs.strength = 1f;
		Theirs.fatigue = 1f;
		AudioSource music = GameObject.Find("Main Camera").GetComponent<AudioSource>();
		music.volume = 0.5f;
		Mine.health = 100f;
		// A hit from one of the robot's own parts is ignored.
		Mine.TakeDamage(10f, 1f, myPart);
		Assert.Equal(100f, Mine.health);
		Mine.TakeDamage(10f, 1f, theirPart);
		// With strength 1, toughness 2 and fatigue 1, a 10-point hit takes 2.5 health.
		Assert.Equal(97.5f, Mine.health, 4);
		// The camera's music gets louder by the damage taken divided by 60.
		Assert.Equal(0.5f + 2.5f / 60f, music.volume, 4);
		Theirs.strength = 8f;
		Mine.TakeDamage(10f, 1f, theirPart);
		// Raising the attacker's strength from 1 to 8 raises the same hit from 2.5 to 10.
		Assert.Equal(87.5f, Mine.health, 4);
	}

	[Fact]
	public void FighterPartTurnsLostEnergyIntoDamageUnlessIgnoredOrPaused()
	{
		Arena();
		foreach (GameObject robot in new[] { GameState.myRobot, GameState.opponentRobot })
		{
			// The AIs are switched off so that only the test moves the hand.
			robot.GetComponent<SimpleFighterAI>().enabled = false;
		}
		Play.Lines("run 1");
		Transform hand = GameState.myRobot.transform.GetChild(0), target = Body(GameState.opponentRobot);
		FighterPart part = hand.GetComponent<FighterPart>();
		part.ignoreDamage = true;
		// The parts are called with null collisions, so the ignoreDamage flag and the paused
		// timeScale must each stop the handlers before they read the collision.
		part.OnCollisionEnter(null);
		part.ignoreDamage = false;
		Time.timeScale = 0f;
		part.OnCollisionStay(null);
		part.OnCollisionExit(null);
		Time.timeScale = 1f;
		// Negative damage must not throw and must not stop the real hit that follows.
		part.TakeDamage(-5f, target.gameObject);

		// A zero spring keeps the joint from pulling the hand back before it reaches the target.
		hand.GetComponent<SpringJoint>().spring = 0f;
		// The hand starts 1 unit left of the opponent's body and moves right at 10 units a second,
		// so it hits within a few steps.
		hand.position = target.position - new Vector3(1f, 0f, 0f);
		hand.GetComponent<Rigidbody>().velocity = new Vector3(10f, 0f, 0f);
		Play.RunUntil(() => Theirs.health < 100f, 20);
		Assert.True(Theirs.health < 100f);
		// A single impact must hurt both robots, the one hit and the one whose part struck.
		Assert.True(Mine.health < 100f);
	}

	[Fact]
	public void MovementIsLimitedAndTheCoreKeepsItsDistance()
	{
		Arena();
		SimpleFighterAI ai = GameState.myRobot.GetComponent<SimpleFighterAI>();
		// A vector whose largest absolute component is above 1 is scaled down until that component
		// is 1, keeping its direction: (3, 1.5, 0) is divided by 3 and (0, -4, 2) by 4. A vector
		// already within that limit comes back unchanged.
		Assert.Equal(new Vector3(1f, 0.5f, 0f), ai.LimitMovement(new Vector3(3f, 1.5f, 0f)));
		Assert.Equal(new Vector3(0f, -1f, 0.5f), ai.LimitMovement(new Vector3(0f, -4f, 2f)));
		Assert.Equal(new Vector3(0.5f, -0.2f, 0.1f), ai.LimitMovement(new Vector3(0.5f, -0.2f, 0.1f)));
		// The wanted distance between cores is 1.4 times the robot's scaling factor.
		float distance = 1.4f * Mine.getScalingFactor();
		Body(GameState.opponentRobot).position = Body(GameState.myRobot).position + new Vector3(distance / 2f, 0f, 0f);
		// With the opponent at half the wanted distance along x, the core moves back by twice the
		// distance.
		Assert.Equal(-2f * distance, ((Vector3)ai.GetCoreMovement()).x, 3);
		Body(GameState.opponentRobot).position = Body(GameState.myRobot).position + new Vector3(0f, 0f, distance + 1f);
		// With the opponent further than the wanted distance along z, the core moves towards it by
		// the whole gap.
		Assert.Equal(distance + 1f, ((Vector3)ai.GetCoreMovement()).z, 3);
		Mine.toughness = 4f;
		Assert.Equal(2f, Mine.getScalingFactor());
		Mine.toughness = 9f;
		// Toughness 4 gives a factor of 2, but toughness 9 gives only 2.2, so the factor has an
		// upper bound.
		Assert.Equal(2.2f, Mine.getScalingFactor());
	}
}
