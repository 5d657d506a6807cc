/*
 * A feed-forward neural network with one hidden layer of tanh units, trained one example at a time
 * by backpropagation. activate stores each layer's values in ai, ah and ao, and learn reads those
 * stored values, so learn must follow an activate call on the same input. The weight matrices wi
 * (inputs by hidden) and wo (hidden by outputs) are arrays of double rows, read and written
 * through dynamic slicing, and start uniform in [-2, 2]. The output layer uses a function chosen
 * by name at construction, paired with its derivative written in terms of the output value.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MLP
{
	public delegate float FloatFunction(object x);

	public delegate object ObjectFunction(object x);

	public delegate int IntFunction(object x);

	public int ni;

	public int nh;

	public int no;

	public double[] ai;

	public double[] ah;

	public double[] ao;

	public object wi;

	public object wo;

	public object outputFunction;

	public object outputDerivative;

	public MLP(object init_ni, object init_nh, object init_no, object init_outputFunction)
	{
		// One extra input acts as a bias: its activation stays at the initial 1 because activate
		// only overwrites the first ni - 1 slots. The hidden layer has no bias unit.
		ni = RuntimeServices.UnboxInt32(RuntimeServices.InvokeBinaryOperator("op_Addition", init_ni, 1));
		nh = RuntimeServices.UnboxInt32(init_nh);
		no = RuntimeServices.UnboxInt32(init_no);

		ai = initializeArray(ni, 1f);
		ah = initializeArray(nh, 1f);
		ao = initializeArray(no, 1f);

		wi = initializeMatrix(ni, nh, 0f);
		wo = initializeMatrix(nh, no, 0f);

		randomizeWeights();

		// Each name pairs an output function with its derivative. "sigmoid" is tanh with 1 - y².
		// "limitedLinear" is wideSigmoid, tanh(x/2), with (1 - y²)/2, not the limitedLinear
		// method. "linear" is the identity with a constant 1.
		if (object.Equals(init_outputFunction, "sigmoid"))
		{
			outputFunction = new FloatFunction(this.sigmoid);
			outputDerivative = new ObjectFunction(this.dsigmoid);
		}
		if (object.Equals(init_outputFunction, "limitedLinear"))
		{
			outputFunction = new FloatFunction(this.wideSigmoid);
			outputDerivative = new ObjectFunction(this.dWideSigmoid);
		}
		else if (object.Equals(init_outputFunction, "linear"))
		{
			outputFunction = new ObjectFunction(linear);
			outputDerivative = new IntFunction(dlinear);
		}
	}

	public virtual double[] activate(object input)
	{
		for (int i = 0; i < ni - 1; i++)
		{
			ai[i] = RuntimeServices.UnboxDouble(RuntimeServices.GetSlice(input, string.Empty, new object[] { i }));
		}

		object sum = null;

		for (int j = 0; j < nh; j++)
		{
			sum = 0f;
			for (int i = 0; i < ni; i++)
			{
				sum = RuntimeServices.InvokeBinaryOperator("op_Addition", sum, RuntimeServices.InvokeBinaryOperator("op_Multiply", ai[i], RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "wi", new object[] { i }), string.Empty, new object[] { j })));
			}
			ah[j] = sigmoid(sum);
		}
		for (int k = 0; k < no; k++)
		{
			sum = 0f;
			for (int j = 0; j < nh; j++)
			{
				sum = RuntimeServices.InvokeBinaryOperator("op_Addition", sum, RuntimeServices.InvokeBinaryOperator("op_Multiply", ah[j], RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "wo", new object[] { j }), string.Empty, new object[] { k })));
			}
			ao[k] = RuntimeServices.UnboxDouble(RuntimeServices.InvokeCallable(outputFunction, new object[] { sum }));
		}
		
		// Returns the ao field itself, so a caller's reference sees its values replaced by the
		// next activate.
		return ao;
	}

	public virtual void learn(object targets, object learningRate)
	{
		double error;
		double change;
		int j;
		int k;
		int i;
		double[] output_deltas = new double[no];

		for (k = 0; k < no; k++)
		{
			// Each output delta is the derivative at the output times (target - output). Example,
			// tanh output 0.2 with target 0.5: error 0.3, derivative 0.96, delta 0.288. With
			// hidden activation 0.5 and learningRate 0.1, that wo entry grows by 0.0144.
			error = RuntimeServices.UnboxDouble(RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetSlice(targets, string.Empty, new object[] { k }), ao[k]));
			output_deltas[k] = RuntimeServices.UnboxDouble(RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.InvokeCallable(outputDerivative, new object[] { ao[k] }), error));
		}

		double[] hidden_deltas = new double[nh];

		// Hidden deltas are computed before wo changes, so errors flow back through the weights
		// that produced the output; moving the updates above this loop would mix old and new
		// weights.
		for (j = 0; j < nh; j++)
		{
			error = 0f;
			for (k = 0; k < no; k++)
			{
				error = RuntimeServices.UnboxDouble(RuntimeServices.InvokeBinaryOperator("op_Addition", error, RuntimeServices.InvokeBinaryOperator("op_Multiply", output_deltas[k], RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "wo", new object[] { j }), string.Empty, new object[] { k }))));
			}
			hidden_deltas[j] = RuntimeServices.UnboxDouble(RuntimeServices.InvokeBinaryOperator("op_Multiply", dsigmoid(ah[j]), error));
		}

		for (j = 0; j < nh; j++)
		{
			for (k = 0; k < no; k++)
			{
				change = output_deltas[k] * ah[j];
				RuntimeServices.SetSlice(RuntimeServices.GetSlice(this, "wo", new object[] { j }), string.Empty, new object[] { k, RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "wo", new object[] { j }), string.Empty, new object[] { k }), RuntimeServices.InvokeBinaryOperator("op_Multiply", learningRate, change)) });
			}
		}

		// The bias row i = ni - 1 is updated too, since its activation is 1.
		for (i = 0; i < ni; i++)
		{
			for (j = 0; j < nh; j++)
			{
				change = hidden_deltas[j] * ai[i];
				RuntimeServices.SetSlice(RuntimeServices.GetSlice(this, "wi", new object[] { i }), string.Empty, new object[] { j, RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "wi", new object[] { i }), string.Empty, new object[] { j }), RuntimeServices.InvokeBinaryOperator("op_Multiply", learningRate, change)) });
			}
		}
	}

	public virtual void randomizeWeights()
	{
		randomizeMatrix(wi, -2f, 2f);
		randomizeMatrix(wo, -2f, 2f);
	}

	public virtual object linear(object x)
	{
		return x;
	}

	public virtual object limitedLinear(object x)
	{
		if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", x, 1f)))
		{
			return 1f;
		}
		if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", x, -1f)))
		{
			return -1f;
		}
		return x;
	}

	public virtual int dlinear(object x)
	{
		return 1;
	}

	public virtual float tanh(object x)
	{
		// Equals tanh(x), written via exp(2x). Very large x drives exp to infinity and the result
		// to 1, very negative x gives -1, and x = 0 gives 0.
		return 1 - 2 / (Mathf.Exp(RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Multiply", 2, x))) + 1);
	}

	public virtual float wideSigmoid(object x)
	{
		return tanh(RuntimeServices.InvokeBinaryOperator("op_Division", x, 2f));
	}

	[Boo.Lang.DuckTyped]
	public virtual object dWideSigmoid(object y)
	{
		// The derivative of tanh(x/2) expressed through its output y: (1 - y²)/2.
		return RuntimeServices.InvokeBinaryOperator("op_Subtraction", 0.5f, RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.InvokeBinaryOperator("op_Multiply", y, y), 2f));
	}

	public virtual float sigmoid(object x)
	{
		return tanh(x);
	}

	[Boo.Lang.DuckTyped]
	public virtual object dsigmoid(object y)
	{
		return RuntimeServices.InvokeBinaryOperator("op_Subtraction", 1f, RuntimeServices.InvokeBinaryOperator("op_Multiply", y, y));
	}

	public virtual double[] initializeArray(object size, object fill)
	{
		double[] a = new double[RuntimeServices.UnboxInt32(size)];
		for (int i = 0; RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", i, size)); i++)
		{
			a[i] = RuntimeServices.UnboxDouble(fill);
		}
		return a;
	}

	public virtual UnityScript.Lang.Array initializeMatrix(object sizeX, object sizeY, object fill)
	{
		UnityScript.Lang.Array m = new UnityScript.Lang.Array();
		for (int i = 0; RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", i, sizeX)); i++)
		{
			m.push(initializeArray(sizeY, fill));
		}
		return m;
	}

	public virtual void randomizeMatrix(object m, object min, object max)
	{
		for (int i = 0; RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", i, UnityScript.Lang.UnityRuntimeServices.GetProperty(m, "length"))); i++)
		{
			for (int j = 0; RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", j, UnityScript.Lang.UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(m, string.Empty, new object[] { i }), "length"))); j++)
			{
				// UnityEngine.Random.Range is resolved at run time from min and max; with float
				// bounds it draws from [min, max].
				RuntimeServices.SetSlice(RuntimeServices.GetSlice(m, string.Empty, new object[] { i }), string.Empty, new object[] { j, UnityScript.Lang.UnityRuntimeServices.Invoke(typeof(UnityEngine.Random), "Range", new object[] { min, max }, typeof(MonoBehaviour)) });
			}
		}
	}

	public virtual void Main()
	{
	}
}
