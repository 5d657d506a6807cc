using UnityEngine;

/// <summary>
/// Holds one recorded step: an input, the action taken for it, and the reward that followed.
/// </summary>
public class WorldModelPoint {
	public double[] inputVector;
	public float[] outputVector;
	public double reward;
	
	public WorldModelPoint(double[] iInputVector, float[] iOutputVector, double iReward)
	{
		inputVector = iInputVector;
		outputVector = iOutputVector;
		reward = iReward;
	}
}
