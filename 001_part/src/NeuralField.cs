/*
 * Approximates a function with a radial-basis network. The constructor lays neurons on a regular
 * grid spanning -1 to 1 in each input dimension and gives each neuron a row of random output
 * weights and a Gaussian width equal to the resolution. activate weights each neuron's row by a
 * Gaussian of the input's distance to its center, then divides by the summed weights. It stores
 * the contributions, their total and the result in fields. learn reads those stored values, so it
 * must follow an activate call on the same input; the rest are dynamically typed vector and matrix
 * helpers.
 */
using UnityEngine;

[System.Serializable]
public class NeuralField
{
    public int input_length;
    public int num_neurons;
    public int output_length;
    /// <summary>
    /// Gaussian weight of each neuron from the latest activate. It starts at 1 for every neuron.
    /// </summary>
    public double[] neuron_contributions;
    public double[] output_vector;
    /// <summary>
    /// Sum of neuron_contributions from the latest activate. It is 0 until activate runs, and learn
    /// divides by it.
    /// </summary>
    public double total_contribution;
    /// <summary>
    /// Holds the UnityScript Array of double[] grid points built by setup_neurons, read through
    /// GetSlice.
    /// </summary>
    public object neuron_centers;
    /// <summary>
    /// Holds num_neurons rows, each a double[] of output_length weights that learn changes in
    /// place.
    /// </summary>
    public object neuron_outputs;
    public double[] neuron_variances;
    
    public NeuralField(object init_ni, object resolution, object init_no)
    {
        input_length = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(init_ni);
        output_length = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(init_no);
        // This local has the same name as the field and hides it until it is stored two lines
        // down; its count fixes num_neurons.
        UnityScript.Lang.Array neuron_centers = this.setup_neurons(input_length, resolution);
        num_neurons = neuron_centers.length;
        this.neuron_centers = neuron_centers;
        // The fill of 1 is replaced at once by randomizeOutputs, so here it only sets the matrix
        // shape.
        this.neuron_outputs = this.initializeMatrix(num_neurons, output_length, 1f);
        this.randomizeOutputs();
        // Every neuron gets the same width, 1 times resolution, which gaussian uses as its
        // divisor.
        this.neuron_variances = NeuralField.initializeArray(num_neurons, Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Multiply", 1f, resolution));
        this.neuron_contributions = NeuralField.initializeArray(num_neurons, 1.0f);
        this.total_contribution = 0;
        this.output_vector = NeuralField.initializeArray(output_length, 0f);
    }
    
    public virtual double[] activate(object input_vec)
    {
        double[] new_output_vector = NeuralField.initializeArray(this.output_length, 0f);
        for (int i = 0; i < this.num_neurons; i++) {
            // GetSlice with the field name indexes this.neuron_centers, and the resulting
            // contribution is kept for learn.
            this.neuron_contributions[i] = this.contribution(input_vec, Boo.Lang.Runtime.RuntimeServices.GetSlice(this, "neuron_centers", new object[]{ i }), this.neuron_variances[i]);
            for (int o = 0; o < this.output_length; o++) {
                object neuron_output = Boo.Lang.Runtime.RuntimeServices.GetSlice(Boo.Lang.Runtime.RuntimeServices.GetSlice(this, "neuron_outputs", new object[]{ i }), string.Empty, new object[]{ o });
                // Adds this neuron's weight for output o, scaled by its contribution, to the
                // running sum.
                new_output_vector[o] = Boo.Lang.Runtime.RuntimeServices.UnboxDouble(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", new_output_vector[o], Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Multiply", neuron_output, this.neuron_contributions[i])));
            }
        }
        // Dividing by the total turns the sum into a weighted average of neuron rows. For example,
        // contributions 0.6 and 0.2 with weights 1 and -1 give (0.6 - 0.2) / 0.8 = 0.5.
        this.total_contribution = this.sum(this.neuron_contributions);
        for (int o = 0; o < this.output_length; o++) {
            new_output_vector[o] = new_output_vector[o] / this.total_contribution;
        }
        this.output_vector = new_output_vector;
        return this.output_vector;
    }
    
    public virtual void learn(object target_vec, object learning_rate)
    {
        // The error is taken against output_vector from the last activate, so the target must
        // belong to that same input.
        double[] error_vec = this.vector_subtract(target_vec, this.output_vector);
        for (int i = 0; i < this.num_neurons; i++) {
            // w is the neuron's share of the last output. The shares sum to 1, so neurons nearest
            // the input move most.
            double w = this.neuron_contributions[i] / this.total_contribution;
            for (int j = 0; j < this.output_length; j++) {
                object neuron_output = Boo.Lang.Runtime.RuntimeServices.GetSlice(Boo.Lang.Runtime.RuntimeServices.GetSlice(this, "neuron_outputs", new object[]{ i }), string.Empty, new object[]{ j });
                object step = Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Multiply", error_vec[j], Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Multiply", learning_rate, w));
                // Writes into the row object held by neuron_outputs, so the next activate sees the
                // new weight.
                Boo.Lang.Runtime.RuntimeServices.SetSlice(Boo.Lang.Runtime.RuntimeServices.GetSlice(this, "neuron_outputs", new object[]{ i }), string.Empty, new object[]{ j, Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", neuron_output, step) });
            }
        }
    }
    
    public virtual void randomizeOutputs()
    {
        this.randomizeMatrix(this.neuron_outputs, -1f, 1f);
    }
    
    public virtual double[] vector_subtract(object vec_a, object vec_b)
    {
        // The length comes from vec_a, so vec_b needs at least that many elements; the same holds
        // for vector_add.
        double[] new_vec = new double[Boo.Lang.Runtime.RuntimeServices.UnboxInt32(UnityScript.Lang.UnityRuntimeServices.GetProperty(vec_a, "length"))];
        for (int i = 0; i < Boo.Lang.Runtime.RuntimeServices.UnboxInt32(UnityScript.Lang.UnityRuntimeServices.GetProperty(vec_a, "length")); i++) {
            new_vec[i] = Boo.Lang.Runtime.RuntimeServices.UnboxDouble(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Subtraction", Boo.Lang.Runtime.RuntimeServices.GetSlice(vec_a, string.Empty, new object[]{ i }), Boo.Lang.Runtime.RuntimeServices.GetSlice(vec_b, string.Empty, new object[]{ i })));
        }
        return new_vec;
    }
    
    public virtual double[] vector_add(object vec_a, object vec_b)
    {
        double[] new_vec = new double[Boo.Lang.Runtime.RuntimeServices.UnboxInt32(UnityScript.Lang.UnityRuntimeServices.GetProperty(vec_a, "length"))];
        for (int i = 0; i < Boo.Lang.Runtime.RuntimeServices.UnboxInt32(UnityScript.Lang.UnityRuntimeServices.GetProperty(vec_a, "length")); i++) {
            new_vec[i] = Boo.Lang.Runtime.RuntimeServices.UnboxDouble(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", Boo.Lang.Runtime.RuntimeServices.GetSlice(vec_a, string.Empty, new object[]{ i }), Boo.Lang.Runtime.RuntimeServices.GetSlice(vec_b, string.Empty, new object[]{ i })));
        }
        return new_vec;
    }
    
    public virtual double[] vector_multiply(object vec_a, object scalar)
    {
        double[] new_vec = new double[Boo.Lang.Runtime.RuntimeServices.UnboxInt32(UnityScript.Lang.UnityRuntimeServices.GetProperty(vec_a, "length"))];
        for (int i = 0; i < Boo.Lang.Runtime.RuntimeServices.UnboxInt32(UnityScript.Lang.UnityRuntimeServices.GetProperty(vec_a, "length")); i++) {
            new_vec[i] = Boo.Lang.Runtime.RuntimeServices.UnboxDouble(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Multiply", Boo.Lang.Runtime.RuntimeServices.GetSlice(vec_a, string.Empty, new object[]{ i }), scalar));
        }
        return new_vec;
    }
    
    public virtual double[] vector_divide(object vec_a, object scalar)
    {
        double[] new_vec = new double[Boo.Lang.Runtime.RuntimeServices.UnboxInt32(UnityScript.Lang.UnityRuntimeServices.GetProperty(vec_a, "length"))];
        for (int i = 0; i < Boo.Lang.Runtime.RuntimeServices.UnboxInt32(UnityScript.Lang.UnityRuntimeServices.GetProperty(vec_a, "length")); i++) {
            new_vec[i] = Boo.Lang.Runtime.RuntimeServices.UnboxDouble(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Division", Boo.Lang.Runtime.RuntimeServices.GetSlice(vec_a, string.Empty, new object[]{ i }), scalar));
        }
        return new_vec;
    }
    
    /// <summary>
    /// Euclidean length, summed in float, so large or many elements lose double precision.
    /// </summary>
    public virtual float norm(object vector)
    {
        float norm = 0;
        for (int i = 0; i < Boo.Lang.Runtime.RuntimeServices.UnboxInt32(UnityScript.Lang.UnityRuntimeServices.GetProperty(vector, "length")); i++) {
            object element = Boo.Lang.Runtime.RuntimeServices.GetSlice(vector, string.Empty, new object[]{ i });
            norm = Boo.Lang.Runtime.RuntimeServices.UnboxSingle(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", norm, Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Multiply", element, element)));
        }
        return Mathf.Sqrt(norm);
    }
    
    public virtual float sum(object vector)
    {
        float sum = 0;
        for (int i = 0; i < Boo.Lang.Runtime.RuntimeServices.UnboxInt32(UnityScript.Lang.UnityRuntimeServices.GetProperty(vector, "length")); i++) {
            sum = Boo.Lang.Runtime.RuntimeServices.UnboxSingle(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", sum, Boo.Lang.Runtime.RuntimeServices.GetSlice(vector, string.Empty, new object[]{ i })));
        }
        return sum;
    }
    
    /// <summary>
    /// Counts through the grid like an odometer: component 0 steps by resolution, and each
    /// component that passes 1 resets to -1 and carries into the next. For example, one input with
    /// resolution 0.5 yields -1, -0.5, 0, 0.5 and 1, then stops at 1.5. Two inputs with resolution
    /// 1 yield 3 × 3 = 9 centers.
    /// </summary>
    public virtual UnityScript.Lang.Array setup_neurons(object input_length, object resolution)
    {
        UnityScript.Lang.Array neuron_centers = new UnityScript.Lang.Array();
        double[] new_vec = NeuralField.initializeArray(input_length, -1f);
        while (true) {
            // A clone is pushed because new_vec keeps changing in place after this point.
            neuron_centers.push(new_vec.Clone());
            new_vec[0] = Boo.Lang.Runtime.RuntimeServices.UnboxDouble(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", new_vec[0], resolution));
            for (int i = 0; Boo.Lang.Runtime.RuntimeServices.ToBool(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_LessThan", i, input_length)); i++) {
                // Components still within range need no carry.
                if (new_vec[i] <= 1f) {
                    continue;
                }
                // An overflow in the last component means every grid point has been pushed.
                if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(i, Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Subtraction", input_length, 1))) {
                    return neuron_centers;
                }
                // The carry is applied before the loop reaches i + 1, so a carry that overflows
                // again is handled in the same pass.
                new_vec[i + 1] = Boo.Lang.Runtime.RuntimeServices.UnboxDouble(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", new_vec[i + 1], resolution));
                new_vec[i] = -1f;
            }
        }
    }
    
    public virtual float contribution(object input, object neuron_center, object variance)
    {
        return this.gaussian(this.distance(input, neuron_center), variance);
    }
    
    public virtual float distance(object vec_a, object vec_b)
    {
        float sum = 0;
        for (int i = 0; i < Boo.Lang.Runtime.RuntimeServices.UnboxInt32(UnityScript.Lang.UnityRuntimeServices.GetProperty(vec_a, "length")); i++) {
            sum = sum + Mathf.Pow(Boo.Lang.Runtime.RuntimeServices.UnboxSingle(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Subtraction", Boo.Lang.Runtime.RuntimeServices.GetSlice(vec_a, string.Empty, new object[]{ i }), Boo.Lang.Runtime.RuntimeServices.GetSlice(vec_b, string.Empty, new object[]{ i }))), 2f);
        }
        return Mathf.Sqrt(sum);
    }
    
    /// <summary>
    /// Returns exp(-x² / variance). This gives 1 at distance 0, and for example exp(-0.5) ≈ 0.61 at
    /// distance 0.5 with variance 0.5.
    /// </summary>
    public virtual float gaussian(object x, object variance)
    {
        object ratio = Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Division", Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Multiply", x, x), variance);
        return Mathf.Exp(Boo.Lang.Runtime.RuntimeServices.UnboxSingle(Boo.Lang.Runtime.RuntimeServices.InvokeUnaryOperator("op_UnaryNegation", ratio)));
    }
    
    /// <summary>
    /// Both arguments are boxed. size sets the length and fill is unboxed as a double for every
    /// slot.
    /// </summary>
    public static double[] initializeArray(object size, object fill)
    {
        double[] list = new double[Boo.Lang.Runtime.RuntimeServices.UnboxInt32(size)];
        for (int i = 0; Boo.Lang.Runtime.RuntimeServices.ToBool(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_LessThan", i, size)); i++) {
            list[i] = Boo.Lang.Runtime.RuntimeServices.UnboxDouble(fill);
        }
        return list;
    }
    
    public virtual UnityScript.Lang.Array initializeMatrix(object sizeX, object sizeY, object fill)
    {
        UnityScript.Lang.Array matrix = new UnityScript.Lang.Array();
        for (int i = 0; Boo.Lang.Runtime.RuntimeServices.ToBool(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_LessThan", i, sizeX)); i++) {
            // Each row is a separate double[], so a change to one row does not alter the others.
            matrix.push(NeuralField.initializeArray(sizeY, fill));
        }
        return matrix;
    }
    
    /// <summary>
    /// Replaces every element of each row with a value from UnityEngine.Random.Range between min
    /// and max, keeping the shape of m.
    /// </summary>
    public virtual void randomizeMatrix(object m, object min, object max)
    {
        for (int i = 0; i < Boo.Lang.Runtime.RuntimeServices.UnboxInt32(UnityScript.Lang.UnityRuntimeServices.GetProperty(m, "length")); i++) {
            object row = Boo.Lang.Runtime.RuntimeServices.GetSlice(m, string.Empty, new object[]{ i });
            for (int j = 0; j < Boo.Lang.Runtime.RuntimeServices.UnboxInt32(UnityScript.Lang.UnityRuntimeServices.GetProperty(row, "length")); j++) {
                object value = UnityScript.Lang.UnityRuntimeServices.Invoke(typeof(UnityEngine.Random), "Range", new object[]{ min, max }, typeof(MonoBehaviour));
                Boo.Lang.Runtime.RuntimeServices.SetSlice(Boo.Lang.Runtime.RuntimeServices.GetSlice(m, string.Empty, new object[]{ i }), string.Empty, new object[]{ j, value });
            }
        }
    }
}
