/*
 * Static numeric helpers that work through dynamic runtime calls, so arguments can be any types
 * that support indexing, a length property and arithmetic. Distance, the Gaussian sampler and the
 * noise routines all work on plain numeric vectors. generateNoise and addNoise split into two
 * steps what generateAndAddNoise does in one pass: perturb each element, then clamp it into [min,
 * max].
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Functions : MonoBehaviour
{

	public virtual void Main()
	{
	}

	public static object[] Vector3ToArray(object vector)
	{
		return new object[] { UnityScript.Lang.UnityRuntimeServices.GetProperty(vector, "x"), UnityScript.Lang.UnityRuntimeServices.GetProperty(vector, "y"), UnityScript.Lang.UnityRuntimeServices.GetProperty(vector, "z") };
	}

	/// <summary>
	/// Euclidean distance over x's length, so y needs at least as many elements. Example: (0,0) to
	/// (3,4) sums to 25 and returns 5.
	/// </summary>
	public static double Distance(UnityScript.Lang.Array x, UnityScript.Lang.Array y)
	{
		double sum = 0;
		
		for (int i = 0; i < x.length; i++)
		{
			double delta = RuntimeServices.UnboxDouble(RuntimeServices.InvokeBinaryOperator("op_Subtraction", x[i], y[i]));
			sum += delta * delta;
		}

		return Mathf.Sqrt((float)sum);
	}

	/// <summary>
	/// Marsaglia polar method: points are drawn in the square [-1,1]² until one lands strictly
	/// inside the unit circle. Only the first of the two normal deviates it yields is returned.
	/// </summary>
	public static double NextGaussianDouble()
	{
		double v1;
		double v2;
		double s;
		while (true)
		{
			v1 = 2f * UnityEngine.Random.value - 1f;
			v2 = 2f * UnityEngine.Random.value - 1f;
			s = v1 * v1 + v2 * v2;
			if (!(s >= 1f))
			{
				break;
			}
		}
		double factor = Mathf.Sqrt((float)(-2 * Mathf.Log((float)s) / s));
		return v1 * factor;
	}

	/// <summary>
	/// Unnormalized bell curve exp(-x²/variance), equal to 1 at x = 0 and falling toward 0 as |x|
	/// grows.
	/// </summary>
	public static float gaussian(object x, object variance)
	{
		return Mathf.Exp(RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.InvokeUnaryOperator("op_UnaryNegation", RuntimeServices.InvokeBinaryOperator("op_Multiply", x, x)), variance)));
	}

	public static float[] generateNoise(object vectorLength, object noiseFactor)
	{
		float[] noise = new float[RuntimeServices.UnboxInt32(vectorLength)];

		for (int i = 0; RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", i, vectorLength)); ++i)
		{
			float x = UnityEngine.Random.Range(-1f, 1f);
			float sign = 2f;
			if (!(x >= 0))
			{
				sign = -2f;
			}
			// With variance 1/noiseFactor this is exp(-x²·noiseFactor), so each value lies in (-2,
			// 2), has the opposite sign to x, and grows with |x| and noiseFactor. Example:
			// noiseFactor 1 and x 0.5 give (0.7788 - 1) * 2 ≈ -0.44.
			noise[i] = (gaussian(x, RuntimeServices.InvokeBinaryOperator("op_Division", 1, noiseFactor)) - 1) * sign;
		}
		return noise;
	}

	public static float[] addNoise(object vector, object noiseVector, object min, object max)
	{
		float[] noisyVector = new float[RuntimeServices.UnboxInt32(UnityScript.Lang.UnityRuntimeServices.GetProperty(vector, "length"))];

		for (int i = 0; RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", i, UnityScript.Lang.UnityRuntimeServices.GetProperty(vector, "length"))); ++i)
		{
			noisyVector[i] = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetSlice(vector, string.Empty, new object[]{i}), RuntimeServices.GetSlice(noiseVector, string.Empty, new object[]{i})));

			// Each sum is clamped into [min, max]; noiseVector must be at least as long as vector.
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", noisyVector[i], max)))
			{
				noisyVector[i] = RuntimeServices.UnboxSingle(max);
			}
			else if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", noisyVector[i], min)))
			{
				noisyVector[i] = RuntimeServices.UnboxSingle(min);
			}
		}
		return noisyVector;
	}

	public static double[] generateAndAddNoise(object vector, object noiseFactor, object min, object max)
	{
		double[] noisyVector = new double[RuntimeServices.UnboxInt32(UnityScript.Lang.UnityRuntimeServices.GetProperty(vector, "length"))];

		for (int i = 0; RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", i, UnityScript.Lang.UnityRuntimeServices.GetProperty(vector, "length"))); ++i)
		{
			float x = UnityEngine.Random.Range(-1f, 1f);
			float sign = 2f;
			if (!(x >= 0))
			{
				sign = -2f;
			}
			// Uses the same per-element noise formula as generateNoise, then adds and clamps at
			// double precision.
			float noise = (gaussian(x, RuntimeServices.InvokeBinaryOperator("op_Division", 1, noiseFactor)) - 1) * sign;

			noisyVector[i] = RuntimeServices.UnboxDouble(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetSlice(vector, string.Empty, new object[] { i }), noise));

			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", noisyVector[i], max)))
			{
				noisyVector[i] = RuntimeServices.UnboxDouble(max);
			}
			else if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", noisyVector[i], min)))
			{
				noisyVector[i] = RuntimeServices.UnboxDouble(min);
			}
		}
		return noisyVector;
	}

	public static void logVector(object vector)
	{
		IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(vector);
		while (enumerator.MoveNext())
		{
			object value = enumerator.Current;
			// Writes one log entry per element.
			Debug.Log(value);
		}
	}

}
