/*
 * Runs the training scene, where a FighterBrain steers the robot from GameState.myRobot and a
 * ResetStage puts the bodies back every twenty seconds. The tests check the steering, the override
 * from the keys, the reset, the brain's helper calls, and learning in its critic. UpRight keeps
 * the body at its height throughout.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The training arena, and the rules it rests on.</summary>
public class TrainingTests
{
	static FighterBrain Brain => GameState.myRobot.GetComponent<FighterBrain>();

	static Transform Body => GameState.myRobot.transform.GetChild(1);

	[Fact]
	public void BrainSteersTheRobotKeysOverrideItAndTheStageResetsEveryTwentySeconds()
	{
		Play.Start("Training");
		Vector3 start = Body.position;
		Play.Lines("run 300");
		Assert.NotEqual(start, Body.position);
		// UpRight keeps the body at a height of 0.5 while the brain moves it.
		Assert.Equal(0.5f, Body.position.y, 2);
		object decision = Brain.currentOutputVector;
		Play.Lines("run 50");
		// A later decision must be a new output array, not the old one changed in place.
		Assert.NotSame(decision, Brain.currentOutputVector);
		Assert.Equal("Transparent", GameObject.Find("Main Camera").GetComponent<UnityEngine.Camera>().replacementShader.name);

		float x = Body.position.x;
		Play.Lines("key Horizontal 1", "run 100");
		Assert.True(Body.position.x > x + 0.3f);
		// While the key is held, the output is (1, 0) from the keys rather than from the brain.
		Assert.Equal(new[] { 1f, 0f }, Brain.currentOutputVector);
		Play.Lines("key Horizontal 0");

		ResetStage stage = Play.Script<ResetStage>();
		// The reset is detected by ResetStage's timer dropping back below one second, within 1000
		// steps.
		Assert.True(Play.RunUntil(() => stage.timeElapsed < 1f, 1000));
		Assert.True((Body.position - start).magnitude < 0.05f);
		Assert.Equal(new Vector3(-3f, 0.5f, 0f), GameState.myRobot.transform.position);
		Play.Lines("run 1");
		Assert.Equal(0f, Brain.timeElapsed);
	}

	[Fact]
	public void CornerVectorsCountInBaseTwoAndInputsCombineWithOutputs()
	{
		Play.Start("Training");
		double[][] corners = Brain.getCornerVectors(2).Cast<double[]>().ToArray();
		// Corner i counts i in base two with the lowest bit first, each 0 bit as -1 and each 1 bit
		// as 1: 0 gives (-1, -1) and 3 gives (1, 1).
		Assert.Equal(new[] { new[] { -1.0, -1.0 }, new[] { 1.0, -1.0 }, new[] { -1.0, 1.0 }, new[] { 1.0, 1.0 } }, corners);
		// The inputs come first, then the outputs widened from float; 0.3f is not exactly 0.3 as a
		// double, so the comparison uses a tolerance.
		Assert.Equal(new[] { 0.1, 0.2, 0.3, 0.4 }, Brain.combineInputOutput(new[] { 0.1, 0.2 }, new[] { 0.3f, 0.4f }), new ToleranceComparer());
	}

	[Fact]
	public void StageResetForcesADecisionAndRewardsAddUp()
	{
		Play.Start("Training");
		Play.Lines("run 10");
		// stageReset clears the decision, and the next step makes a new one and restarts the
		// brain's timer.
		Brain.stageReset();
		Assert.Null(Brain.currentOutputVector);
		Play.Lines("run 1");
		Assert.Equal(0f, Brain.timeElapsed);
		Assert.NotNull(Brain.currentOutputVector);
		Brain.reward = 1f;
		// ChangeReward adds to the reward: 1 - 0.25 = 0.75.
		Brain.ChangeReward(-0.25f);
		Assert.Equal(0.75f, Brain.reward);
	}

	[Fact]
	public void LearnModelTeachesTheCriticTheDelayedReward()
	{
		Play.Start("Training");
		NeuralField critic = (NeuralField)Play.Field(Brain, "critic");
		double[] input = { 0.1, 0.1 }, output = { 1.0, -1.0 };
		double[] combined = Brain.combineInputOutput(input, output);
		Brain.reward = 0.5f;
		double before = critic.activate(combined)[0];
		for (int i = 0; i < 6; i++)
		{
			Brain.LearnModel(input, output);
		}
		double target = Brain.getDelayedReward();
		// Six rounds of LearnModel must bring the critic's answer for this input and output closer
		// to getDelayedReward.
		Assert.True(System.Math.Abs(critic.activate(combined)[0] - target) < System.Math.Abs(before - target));
	}

	[Fact]
	public void ResetStageRestoresBodiesAfterTwentySecondsAndUpRightHoldsHeight()
	{
		Play.Start("Training");
		ResetStage stage = Play.Script<ResetStage>();
		Vector3 start = Body.position;
		Body.position = start + new Vector3(2f, 0f, 0f);
		Body.GetComponent<Rigidbody>().velocity = new Vector3(1f, 0f, 0f);
		// From 19.95 one step must not reach the twenty-second reset, but from 19.99 it must, so
		// the body is moved back and the timer set to 0.
		stage.timeElapsed = 19.95f;
		Play.Lines("run 1");
		Assert.True((Body.position - start).magnitude > 1f);
		stage.timeElapsed = 19.99f;
		Play.Lines("run 1");
		Assert.Equal(0f, stage.timeElapsed);
		Assert.True((Body.position - start).magnitude < 0.05f);

		UpRight upRight = Body.GetComponent<UpRight>();
		upRight.centerY = 0.5f;
		Body.position = new Vector3(0f, 0.4f, 0f);
		upRight.FixYPosition();
		// With centerY 0.5 and the body at 0.4, FixYPosition sets an upward speed of 7.5.
		Assert.Equal(7.5f, Body.GetComponent<Rigidbody>().velocity.y, 3);
	}

	class ToleranceComparer : System.Collections.Generic.IEqualityComparer<double>
	{
		public bool Equals(double a, double b) => System.Math.Abs(a - b) < 1e-6;

		/// <summary>
		/// Every hash is 0, so hashing never splits values that Equals treats as equal within the
		/// tolerance.
		/// </summary>
		public int GetHashCode(double value) => 0;
	}
}
