/*
 * Trains a small actor-critic controller that steers the robot's centre toward the world origin.
 * Each FixedUpdate adds a penalty for distance from the origin, decays exploration and applies the
 * current output as a force. Every maxTime seconds, the actor is first trained toward the critic's
 * best corner action for the previous input. Next, the critic is trained on the reward gathered
 * for the previous input-output pair. Then reward is reset and a new output is chosen.
 * WorldModelPoint records feed LearnModel, getDelayedReward and BestOutputNearestNeighbor, which
 * the other methods here do not call.
 */
using System;
using UnityEngine;

[Serializable]
public class WorldModelPoint
{
    public object inputVector;
    public object outputVector;
    public double reward;
    	
    public WorldModelPoint(object iInputVector, object iOutputVector, double iReward)
    {
        inputVector = iInputVector;
        outputVector = iOutputVector;
        reward = iReward;
    }
}

[Serializable]
public class FighterBrain : RobotController
{
    /// <summary>
    /// Distance scale of 25, used to normalise both the inputs and the distance penalty.
    /// </summary>
    private float ARENAMAX;
    private NeuralField brain;
    private int brainOutputSize;
    private int brainInputSize;
    private NeuralField critic;
    private float defaultReward;
    public float reward;
    private double discountFactor;
    private float predictedReward;
    private object currentInputVector;
    public object currentOutputVector;
    public float exploration;
    private float[] currentNoise;
    private int noiseTimeLeft;
    private int noiseDuration;
    private float maxTime;
    public float timeElapsed;
    private int delaySize;
    private UnityScript.Lang.Array worldModel;
    
    public FighterBrain()
    {
        this.ARENAMAX = 25f;
        this.discountFactor = 0.98f;
        this.noiseDuration = 20;
        this.maxTime = 1f;
        this.delaySize = 5;
        this.worldModel = new UnityScript.Lang.Array();
    }
    
    public virtual void Start()
    {
        UnityEngine.Debug.Log("brain reset");
        exploration = 0f;
        reward = defaultReward;
        // Two inputs (the x and z of the vector to the origin) and two outputs (the x and z of the
        // force direction). The critic therefore takes 4 values and returns 1.
        brainInputSize = 2;
        brainOutputSize = 2;
        brain = new NeuralField(brainInputSize, 1f, brainOutputSize);
        UnityEngine.Debug.Log(brain.num_neurons);
        critic = new NeuralField(brainInputSize + brainOutputSize, 0.5f, 1);
        UnityEngine.Debug.Log(critic.num_neurons);
        // Gives PerformActions a vector to use before the first decision is made.
        currentOutputVector = MakeRandomTargets();
    }
    
    public virtual void Update()
    {
    }
    
    public virtual void FixedUpdate()
    {
        this.addDistanceRewards();
        // Decays by 0.00005 per fixed step until it reaches 0.02. Start sets it to 0, so it stays
        // at 0 unless it is set from outside.
        if (this.exploration > 0.02f)
        {
            this.exploration -= 0.00005f;
        }
        this.timeElapsed += Time.deltaTime;
        if (this.timeElapsed > this.maxTime)
        {
            this.timeElapsed = 0;
            // On the first interval, or after stageReset, there is no previous pair, so learning
            // is skipped.
            if (currentInputVector != null)
            {
                // Learning must happen before reward is reset, because it uses the reward gathered
                // during the interval that just ended.
                this.TeachBrain(currentInputVector);
                this.TDCriticLearn(currentInputVector, currentOutputVector);
            }
            reward = defaultReward;
            currentInputVector = GetBrainInputs();
            currentOutputVector = ActivateBrain(currentInputVector);
        }
        // Runs every fixed step with the last chosen output, not only when a decision is made.
        this.PerformActions(currentOutputVector);
    }
    
    public virtual void PerformActions(object movements)
    {
        // Output 0 drives x, output 1 drives z, and y is always 0.
        Vector3 dir = new Vector3(Convert.ToSingle(Boo.Lang.Runtime.RuntimeServices.GetSlice(movements, string.Empty, new object[] {0})), 0, Convert.ToSingle(Boo.Lang.Runtime.RuntimeServices.GetSlice(movements, string.Empty, new object[] {1})));
        myCenter.rigidbody.AddForce(dir * speed);
    }
    
    public virtual void addDistanceRewards()
    {
        Vector3 target = Vector3.zero - myCenter.position;
        Debug.DrawRay(myCenter.position, target, Color.red);
        // The penalty is distance / 25 per second. For example, staying 12.5 units from the origin
        // for one second costs 0.5.
        ChangeReward(-target.magnitude / this.ARENAMAX * Time.deltaTime);
    }
    
    public virtual double[] GetBrainInputs()
    {
        Vector3 target = Vector3.zero - myCenter.position;
        Vector3 velocity = myCenter.rigidbody.velocity;
        Vector3[] inputs = new Vector3[1] {target};
        Vector3[] dynamics = new Vector3[1] {velocity};
        int index = 0;
        double[] allInputs = new double[this.brainInputSize];
        foreach (Vector3 input in inputs)
        {
            // For example, a centre at (5, 0, -10) gives a target of (-5, 0, 10) and inputs [-0.2,
            // 0.4]. Only indices 0 and 1 are written.
            allInputs[index] = input.x / this.ARENAMAX;
            allInputs[index + 1] = input.z / this.ARENAMAX;
            index += 3;
        }
        return allInputs;
    }
    
    public virtual object ActivateBrain(object inputVector)
    {
        object output = null;
        // With probability 1 - exploration, the actor chooses (drawn as a blue ray). Otherwise a
        // random vector is used (a white ray). Both rays are scaled by 5 and last one interval.
        if (UnityEngine.Random.Range(0f, 1f) > exploration)
        {
            output = brain.activate(inputVector);
            Debug.DrawRay(myCenter.position, new Vector3(Convert.ToSingle(Boo.Lang.Runtime.RuntimeServices.GetSlice(output, string.Empty, new object[] {0})) * 5, 0, Convert.ToSingle(Boo.Lang.Runtime.RuntimeServices.GetSlice(output, string.Empty, new object[] {1})) * 5), Color.blue, this.maxTime);
        }
        else
        {
            output = MakeRandomTargets();
            Debug.DrawRay(myCenter.position, new Vector3(Convert.ToSingle(Boo.Lang.Runtime.RuntimeServices.GetSlice(output, string.Empty, new object[] {0})) * 5, 0, Convert.ToSingle(Boo.Lang.Runtime.RuntimeServices.GetSlice(output, string.Empty, new object[] {1})) * 5), Color.white, this.maxTime);
        }
        return output;
    }
    
    public virtual void TDCriticLearn(object inputVector, object outputVector)
    {
        double[] @in = combineInputOutput(inputVector, outputVector);
        // The critic's target is the reward summed over the last interval, with no future term
        // added.
        float target = reward;
        critic.activate(@in);
        critic.learn(new float[] {target}, 1f);
    }
    
    public virtual void TeachBrain(object inputVector)
    {
        // The actor is taught to imitate whichever corner action the critic currently values most.
        object outputVector = bestOutputCritic(inputVector);
        brain.activate(inputVector);
        brain.learn(outputVector, 0.5f);
    }
    
    public virtual object bestOutputCritic(object inputVector)
    {
        object best = null;
        // Starts very low so that the first candidate is always taken.
        float bestV = -100000000;
        // For 2 outputs the candidates are (-1, -1), (1, -1), (-1, 1) and (1, 1).
        UnityScript.Lang.Array possibilities = getCornerVectors(brainOutputSize);
        foreach (object obj in possibilities)
        {
            object candidate = obj;
            if (!(candidate is double[]))
            {
                candidate = Boo.Lang.Runtime.RuntimeServices.Coerce(candidate, typeof(double[]));
            }
            double[] output = (double[])candidate;
            double[] @in = combineInputOutput(inputVector, output);
            double q = critic.activate(@in)[0];
            if (q > bestV)
            {
                bestV = (float)q;
                best = (double[])output.Clone();
            }
        }
        predictedReward = bestV;
        Debug.Log(bestV);
        Debug.DrawRay(myCenter.position, new Vector3((float)((double[])best)[0] * 5, 0, (float)((double[])best)[1] * 5), Color.green, this.maxTime);
        return best;
    }
    
    public virtual double[] combineInputOutput(object inputVector, object outputVector)
    {
        // The layout is all inputs first, then all outputs, matching the critic's input size.
        double[] output = new double[brainInputSize + brainOutputSize];
        for (int i = 0; i < this.brainInputSize; i++)
        {
            output[i] = System.Convert.ToDouble(Boo.Lang.Runtime.RuntimeServices.GetSlice(inputVector, string.Empty, new object[] {i}));
        }
        for (int i = 0; i < this.brainOutputSize; i++)
        {
            output[i + this.brainInputSize] = System.Convert.ToDouble(Boo.Lang.Runtime.RuntimeServices.GetSlice(outputVector, string.Empty, new object[] {i}));
        }
        return output;
    }
    
    public virtual double[] MakeRandomTargets()
    {
        double[] targets = new double[brainOutputSize];
        for (int i = 0; i < brainOutputSize; i++)
        {
            targets[i] = UnityEngine.Random.Range(-1f, 1f);
        }
        return targets;
    }
    
    public virtual UnityScript.Lang.Array getCornerVectors(object vectorSize)
    {
        UnityScript.Lang.Array vectors = new UnityScript.Lang.Array();
        // Counts through every ±1 vector like an odometer: 2 is added to the first digit, and any
        // digit above 1 resets to -1 and carries. For size 2 this pushes 4 vectors, and the loop
        // returns when the last digit overflows.
        double[] curVector = NeuralField.initializeArray(vectorSize, -1f);
        int size = System.Convert.ToInt32(vectorSize);
        while (true)
        {
            vectors.push(curVector.Clone());
            curVector[0] += 2;
            for (int i = 0; (i < size); i++)
            {
                if (curVector[i] <= 1)
                {
                    continue;
                }
                if (i == size - 1)
                {
                    return vectors;
                }
                curVector[i + 1] += 2;
                curVector[i] = -1;
            }
        }
    }
    
    public virtual void ChangeReward(object rewardAmount)
    {
        reward = reward + System.Convert.ToSingle(rewardAmount);
    }
    
    public virtual void stageReset()
    {
        this.reward = this.defaultReward;
        this.worldModel = new UnityScript.Lang.Array();
        this.currentInputVector = null;
        this.currentOutputVector = null;
        // Pushing timeElapsed past maxTime makes the next FixedUpdate choose a fresh action at
        // once. The null input makes it skip learning.
        this.timeElapsed = this.maxTime + 1;
    }
    
    public virtual float getDelayedReward()
    {
        int framesBack = this.delaySize - 1;
        float total = 0;
        // Visits the newest delaySize - 1 points. The newest gets 0.98^4 and older ones get higher
        // weights, down to 0.98^1. The sum is divided by delaySize, so a reward of 1 everywhere
        // gives (0.922 + 0.941 + 0.960 + 0.980) / 5 ≈ 0.761.
        for (int i = this.worldModel.length - 1; i > this.worldModel.length - this.delaySize; i--)
        {
            total = (float)(total + (Convert.ToDouble(UnityScript.Lang.UnityRuntimeServices.GetProperty(worldModel[i], "reward")) * Mathf.Pow((float)this.discountFactor, framesBack)));
            framesBack--;
        }
        return total / this.delaySize;
    }
    
    public virtual void LearnModel(object inputVector, object outputVector)
    {
        WorldModelPoint point = new WorldModelPoint(inputVector, outputVector, reward);
        this.worldModel.push(point);
        // Once more than delaySize points exist, the point delaySize back from the end is trained.
        // With 6 points, that is index 1.
        if (this.worldModel.length > this.delaySize)
        {
            object pointToLearn = this.worldModel[this.worldModel.length - this.delaySize];
            double[] @in = combineInputOutput(UnityScript.Lang.UnityRuntimeServices.GetProperty(pointToLearn, "inputVector"), UnityScript.Lang.UnityRuntimeServices.GetProperty(pointToLearn, "outputVector"));
            float expectedReward = getDelayedReward();
            UnityScript.Lang.UnityRuntimeServices.Invoke(critic, "activate", new object[] {@in}, typeof(MonoBehaviour));
            UnityScript.Lang.UnityRuntimeServices.Invoke(critic, "learn", new object[] {new float[] {expectedReward}, 0.5f}, typeof(MonoBehaviour));
        }
    }
    
    public virtual object BestOutputNearestNeighbor(object inputVector)
    {
        double dist;
        WorldModelPoint best = null;
        foreach (object point in worldModel)
        {
            object pointObj = point;
            if (!(pointObj is WorldModelPoint))
            {
                pointObj = Boo.Lang.Runtime.RuntimeServices.Coerce(pointObj, typeof(WorldModelPoint));
            }
            WorldModelPoint candidate = (WorldModelPoint)pointObj;
            object input = inputVector;
            if (!(input is UnityScript.Lang.Array))
            {
                input = Boo.Lang.Runtime.RuntimeServices.Coerce(input, typeof(UnityScript.Lang.Array));
            }
            object candidateInput = candidate.inputVector;
            if (!(candidateInput is UnityScript.Lang.Array))
            {
                candidateInput = Boo.Lang.Runtime.RuntimeServices.Coerce(candidateInput, typeof(UnityScript.Lang.Array));
            }
            dist = Functions.Distance((UnityScript.Lang.Array)input, (UnityScript.Lang.Array)candidateInput);
            // Among stored points whose Functions.Distance to the input is below 0.2, the one with
            // the highest reward is kept.
            if (dist < 0.2f && (best == null || best.reward < candidate.reward))
            {
                best = candidate;
            }
        }
        // Falls back to a random output when no stored point is close enough.
        return (best == null) ? MakeRandomTargets() : best.outputVector;
    }
}
