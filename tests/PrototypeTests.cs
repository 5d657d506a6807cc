/*
 * Plays the 002 prototype scene and calls its classes through the Prototype extern alias, which
 * keeps them apart from the game's own types of the same names. It checks that the learning
 * fighters move and can hurt each other, that arrow keys push the ball, and how ScrollableList
 * lays out its items. It also checks the prototype MLP, UpRight, Functions, and the way damage
 * passes into the brains' rewards.
 */
extern alias Prototype;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The prototype arena of 002, its Test ball and ScrollableList.</summary>
public class PrototypeTests
{
	static Prototype::Fighter FighterNamed(string name) => Play.Find(name).GetComponent<Prototype::Fighter>();

	/// <summary>
	/// reward is read through Play.Field from the brain and unboxed as a double.
	/// </summary>
	static double Reward(string name) => (double)Play.Field(Play.Find(name).GetComponent<Prototype::FighterBrain>(), "reward");

	[Fact]
	public void LearningFightersMoveAndHitsLowerTheirHealth()
	{
		Play.Start("Prototype");
		Transform body = Play.Find("FighterA").transform.GetChild(1), hand = Play.Find("FighterA").transform.GetChild(0);
		Vector3 bodyStart = body.position, handStart = hand.position;
		Play.Lines("run 200");
		Assert.NotEqual(bodyStart, body.position);
		Assert.NotEqual(handStart, hand.position);

		// FighterB's child 2 is the target here; the hand is placed 0.6 to its left and pushed at
		// 10 units a second so it lands within two steps.
		Transform target = Play.Find("FighterB").transform.GetChild(2);
		hand.position = target.position - new Vector3(0.6f, 0f, 0f);
		hand.GetComponent<Rigidbody>().velocity = new Vector3(10f, 0f, 0f);
		Play.Lines("run 2");
		Assert.True(FighterNamed("FighterA").health < 100);
		Assert.True(FighterNamed("FighterB").health < 100);
	}

	[Fact]
	public void ArrowKeysPushTheBall()
	{
		Play.Start("Prototype");
		Transform ball = Play.Find("Ball").transform;
		Vector3 start = ball.position;
		// A key line holds the axis, so 50 steps of Horizontal 1 must move the ball more than a
		// unit along +x, and Vertical -1 must move it along -z.
		Play.Lines("key Horizontal 1", "run 50");
		Assert.True(ball.position.x > start.x + 1f);
		float z = ball.position.z;
		Play.Lines("key Vertical -1", "run 50");
		Assert.True(ball.position.z < z - 1f);
	}

	[Fact]
	public void ScrollableListFillsItsContainerInColumns()
	{
		Play.Start("Prototype");
		RectTransform list = Play.Find("List").GetComponent<RectTransform>();
		// The list holds 10 items. Item 4 is named for (4,2) and spans x -50 to 50 and y 0 to 20.
		// The list is 80 high, and item 9 starts at x -150.
		Assert.Equal(10, list.childCount);
		Assert.Equal("List item at (4,2)", list.GetChild(4).name);
		RectTransform item = (RectTransform)list.GetChild(4);
		Assert.Equal(new[] { -50f, 0f, 50f, 20f }, new[] { item.offsetMin.x, item.offsetMin.y, item.offsetMax.x, item.offsetMax.y });
		Assert.Equal(80f, list.rect.height);
		Assert.Equal(-150f, list.GetChild(9).GetComponent<RectTransform>().offsetMin.x);
	}

	[Fact]
	public void MlpStaysWithinItsRangeAndBackPropagationMovesItsOutputs()
	{
		Prototype::MLP mlp = new Prototype::MLP(3, 3, 2);
		double[] input = { 0.5, -0.5, 0.2 };
		double before = mlp.Update(input)[0];
		for (int i = 0; i < 50; i++)
		{
			mlp.Update(input);
			mlp.BackPropagate(new[] { 0.9f, -0.9f }, 0.1);
		}
		double[] output = mlp.Update(input);
		// Fifty rounds of back-propagation must bring the first output closer to 0.9 than before
		// training.
		Assert.True(System.Math.Abs(output[0] - 0.9) < System.Math.Abs(before - 0.9));
		for (int j = 0; j < 3; j++)
		{
			mlp.wo[j, 0] = 10.0;
			mlp.wi[0, j] = 10.0;
		}
		// Even with weights of 10 and inputs of 5, all outputs must stay within [-1, 1].
		Assert.All(mlp.Update(new[] { 5.0, 5.0, 5.0 }), o => Assert.InRange(o, -1.0, 1.0));
	}

	[Fact]
	public void UpRightHoldsAHeavyStructureAtItsHeight()
	{
		Play.Start("Prototype");
		GameObject heavy = new GameObject("Heavy", typeof(Rigidbody), typeof(SphereCollider));
		heavy.transform.position = new Vector3(0f, 0.5f, 20f);
		heavy.rigidbody.mass = 6f;
		heavy.AddComponent<Prototype::UpRight>();
		// UpRight is added at y 0.5 before the body is raised to 0.6, and after 100 steps the body
		// must be back near 0.5, so UpRight holds the height the body had when it was added.
		heavy.transform.position = new Vector3(0f, 0.6f, 20f);
		Play.Lines("run 100");
		Assert.InRange(heavy.transform.position.y, 0.45f, 0.55f);
	}

	[Fact]
	public void FunctionsMeasureDistanceAndUnpackVectors()
	{
		Assert.Equal(5.0, Prototype::Functions.Distance(new[] { 0.0, 0.0 }, new[] { 3.0, 4.0 }));
		Assert.Equal(new[] { 1.0, 2.0, 3.0 }, Prototype::Functions.Vector3ToArray(new Vector3(1f, 2f, 3f)));
	}

	[Fact]
	public void TakeDamageIgnoresOwnPartsDividesByToughnessAndPassesRewards()
	{
		Play.Start("Prototype");
		Prototype::Fighter a = FighterNamed("FighterA");
		a.toughness = 2f;
		// A hit from FighterA's own hand is ignored.
		a.TakeDamage(4f, 1f, Play.Find("FighterA").transform.GetChild(0).gameObject);
		Assert.Equal(100, a.health);
		double rewardB = Reward("FighterB");
		a.TakeDamage(4f, 1f, Play.Find("FighterB").transform.GetChild(0).gameObject);
		// Damage 4 over toughness 2 takes 2 health.
		Assert.Equal(98, a.health);
		// The attacker's reward grows by the raw damage, 4, not by the health lost, while the
		// fighter that was hit reads a reward of 1.0.
		Assert.Equal(rewardB + 4, Reward("FighterB"), 4);
		Assert.Equal(1.0, Reward("FighterA"));
		Prototype::FighterBrain brain = Play.Find("FighterB").GetComponent<Prototype::FighterBrain>();
		// Even a change of -1000 must leave FighterB's reward at 1.0.
		brain.ChangeReward(-1000f);
		Assert.Equal(1.0, Reward("FighterB"));
	}
}
