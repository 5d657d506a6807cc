/*
 * Calls the 001 library classes directly, with no scene. MLP and NeuralField must reduce their
 * error towards a target after learning. Functions' distance, gaussian and noise helpers must give
 * the expected values and stay inside their bounds.
 */
using System.Linq;
using Xunit;

/// <summary>The library calls of 001 (MLP, NeuralField, Functions).</summary>
public class LibraryTests
{
	static double Error(double[] output, double target) => System.Math.Abs(output[0] - target);

	[Fact]
	public void MlpOutputFunctionsGiveTheirKindsAndLearnMovesTowardsTheTarget()
	{
		double[] input = { 0.5, -0.25 };
		foreach (string name in new[] { "sigmoid", "limitedLinear", "linear" })
		{
			MLP mlp = new MLP(2, 4, 1, name);
			double before = Error(mlp.activate(input), 0.3);
			for (int i = 0; i < 20; i++)
			{
				// activate runs before each learn, because learn uses the outputs of the last
				// activation.
				mlp.activate(input);
				mlp.learn(new[] { 0.3 }, 0.1f);
			}
			Assert.True(Error(mlp.activate(input), 0.3) < before, name);
		}
		MLP bounded = new MLP(2, 4, 1, "sigmoid");
		MLP linear = new MLP(2, 4, 1, "linear");
		// With two inputs, wi takes three rows; the test replaces both weight matrices with large
		// values to drive the output far from zero.
		bounded.wo = bounded.initializeMatrix(4, 1, 5f);
		linear.wo = linear.initializeMatrix(4, 1, 5f);
		bounded.wi = bounded.initializeMatrix(3, 4, 1f);
		linear.wi = linear.initializeMatrix(3, 4, 1f);
		// Sigmoid output must stay within [-1, 1] under large weights, while linear output is not
		// bounded.
		Assert.InRange(bounded.activate(new[] { 1.0, 1.0 })[0], -1.0, 1.0);
		Assert.True(linear.activate(new[] { 1.0, 1.0 })[0] > 10.0);
		// The name is built fresh from characters, so the output function must be chosen by the
		// string's value rather than by its identity.
		MLP named = new MLP(2, 4, 1, new string("sigmoid".ToCharArray()));
		named.wo = named.initializeMatrix(4, 1, 5f);
		named.wi = named.initializeMatrix(3, 4, 20f);
		// Weights this large saturate the sigmoid output at 1.
		Assert.Equal(1.0, named.activate(new[] { 1.0, 1.0 })[0], 5);
	}

	[Fact]
	public void NeuralFieldCoversItsGridAndLearnsTowardsTheTarget()
	{
		NeuralField field = new NeuralField(2, 0.5f, 1);
		// Two dimensions with five points each give 5 × 5 = 25 neurons.
		Assert.Equal(25, field.num_neurons);
		double[] input = { 0.2, -0.4 };
		double before = Error(field.activate(input), 0.8);
		field.learn(new[] { 0.8f }, 0.5f);
		Assert.True(Error(field.activate(input), 0.8) < before);
	}

	[Fact]
	public void FunctionsMeasureAndBoundTheirNoise()
	{
		Assert.Equal(5.0, Functions.Distance(new UnityScript.Lang.Array(new[] { 0.0, 0.0 }), new UnityScript.Lang.Array(new[] { 3.0, 4.0 })), 5);
		Assert.Equal(1f, Functions.gaussian(0f, 1f));
		// gaussian(x, 1) gives exp(-x²): 1 at 0 and exp(-0.25) at 0.5.
		Assert.Equal(System.Math.Exp(-0.25), Functions.gaussian(0.5f, 1f), 5);
		for (int i = 0; i < 50; i++)
		{
			// The bounds are checked over 50 rounds because the noise is random; noise of scale 1
			// must never leave [-2, 2].
			Assert.All(Functions.generateNoise(4, 1f), n => Assert.InRange(n, -2f, 2f));
			Assert.All(Functions.addNoise(new[] { 0.9f, -0.9f }, new[] { 1f, -1f }, -1f, 1f), n => Assert.InRange(n, -1f, 1f));
			Assert.All(Functions.generateAndAddNoise(new[] { 0.9, -0.9 }, 5f, -1f, 1f), n => Assert.InRange(n, -1.0, 1.0));
		}
		// 0.9 + 1 is clamped to 1 and -0.9 - 1 to -1.
		Assert.Equal(new[] { 1f, -1f }, Functions.addNoise(new[] { 0.9f, -0.9f }, new[] { 1f, -1f }, -1f, 1f));
	}
}
