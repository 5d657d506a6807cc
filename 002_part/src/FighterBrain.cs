/*
 * Learns movement by reward on every physics step. The previous input and action are stored in a
 * world model together with the reward gathered since that action. The network is then trained
 * toward the best-rewarded stored action near that input, plus Gaussian noise. After that, a new
 * observation is read, passed through the MLP, and applied as forces to the center and both hands.
 * Rewards build up between steps through ChangeReward. Some come from GetBrainInputs and some from
 * Fighter.TakeDamage on either fighter. Each step starts again from defaultReward.
 */
using UnityEngine;
using System.Collections.Generic;

public class FighterBrain : MonoBehaviour 
{		
	private Transform myRightHand;
	private Transform myLeftHand;
	private Transform myCenter;
	private Transform opponentRightHand;
	private Transform opponentLeftHand;
	private Transform opponentCenter;
	
	private MLP brain;
	private int brainOutputSize;
	private int brainInputSize;
	private double reward;
	/// <summary>
	/// A step with no penalties or hits is recorded with reward 5. ChangeReward never lets it drop
	/// below 1.
	/// </summary>
	private double defaultReward = 5;
	
	private float speed = 5f;
	
	private double[] currentInputVector;
	private float[] currentOutputVector;
	private List<WorldModelPoint> worldModel = new List<WorldModelPoint>();
	
	/// <summary>
	/// Scale of the Gaussian noise added to training targets. It falls by 0.0001 per step until it
	/// is no longer above 0.02, which takes about 4800 steps.
	/// </summary>
	private float exploration = .5f;
	
    void Start()
    {
		//Set the parts of this fighter
		SetMyParts(transform);
		
		//Find the parts of the opponent
		SetOpponentParts();
		
		//Initialize the brain
        brainOutputSize = 9;
        brainInputSize = 3;
        brain = new MLP(brainInputSize, 3, brainOutputSize);
		
		reward = defaultReward;
    }
    void Update()
    {
    }
	
	void FixedUpdate()
	{	
		//Drop the oldest point if the world model has gotten too big
		Debug.Log(worldModel.Count);
		// The check runs before LearnModel adds a point, so the list stays at about 1000 points,
		// briefly reaching 1001.
		if(worldModel.Count > 1000) { worldModel.RemoveAt(0); }
		
		//Learn based on the last reward and previous output
		if(currentInputVector != null)
		{
			LearnModel(currentInputVector, currentOutputVector);
			// This must come before ActivateBrain below. BackPropagate uses the activations left
			// by the last MLP.Update, which at this point belong to currentInputVector.
			TeachBrain(currentInputVector);
		}
		
		//Get current observations and use the brain to get and perform action 
		reward = defaultReward;
		if(exploration > .02) { exploration -= .0001f; }
		currentInputVector = GetBrainInputs();
		currentOutputVector = ActivateBrain(currentInputVector);
		PerformActions(currentOutputVector);

	}
	
	double[] GetBrainInputs()
	{						
		//The vectors to all my parts 
		Vector3 myCenterVector = Vector3.zero - myCenter.position;
		Vector3 opponentCenterVector = opponentCenter.position - myCenter.position;
		Vector3 opponentRightVector = opponentRightHand.position - myCenter.position;
		Vector3 opponentLeftVector = opponentLeftHand.position - myCenter.position;
		Vector3 myRightVector = myRightHand.position - myCenter.position;
		Vector3 myLeftVector = myLeftHand.position - myCenter.position;
	
		//If we are going away from the center give a negative reward
		ChangeReward(-myCenterVector.magnitude/20);		
		
		//Add all the vector data to the brain
		Vector3[] vectors = {myCenterVector};
		// Only the vector to the world origin is packed, three doubles each, so the three-element
		// input array is filled exactly.
		double[] brainInputs = new double[brainInputSize];
		int i = 0;
		foreach(Vector3 vector in vectors)
		{
			Functions.Vector3ToArray(vector).CopyTo(brainInputs, i);
			i += 3;
		}
		
		return brainInputs;
	}
	
	float[] ActivateBrain(double[] inputVector)
	{
		double[] brainOutputs = brain.Update(inputVector);
		
		// MLP.Update returns its own output array. Copying into a new array keeps stored
		// world-model outputs from changing on later updates.
		float[] outputVector = new float[brainOutputSize];
		for(int i = 0; i < brainOutputSize; i++)
		{
			outputVector[i] = (float)brainOutputs[i];
		}
		
		return outputVector;
	}
	
	void PerformActions(float[] movements)
	{
		// The nine outputs are three force vectors for center, right hand and left hand. Each
		// component lies in [-1, 1], so with speed 5 each force component is at most 5.
		Vector3 centerMovement = new Vector3(movements[0],movements[1],movements[2]);
		Vector3 rightMovement = new Vector3(movements[3],movements[4],movements[5]);
		Vector3 leftMovement = new Vector3(movements[6],movements[7],movements[8]);
		Debug.Log(centerMovement);
		myCenter.rigidbody.AddForce(centerMovement*speed);
		MoveHand(myRightHand, rightMovement*speed);
		MoveHand(myLeftHand, leftMovement*speed);
	}	
	
	void LearnModel(double[] inputVector, float[] outputVector)
	{		
		Debug.Log(reward);
		
		WorldModelPoint currentModelPoint = new WorldModelPoint(inputVector, outputVector, reward);
		worldModel.Add(currentModelPoint);
	}
	
	void TeachBrain(double[] inputVector)
	{
		float[] bestOutput = BestOutputNearestNeighbor(inputVector);
		float[] target = new float[brainOutputSize];
		for(int i = 0; i < brainOutputSize; i++) 
		{ 
			// Noise is added on top of the chosen output, so even a stored best action is explored
			// around.
			target[i] = bestOutput[i] + (float)Functions.NextGaussianDouble()*exploration; 
		}
		brain.BackPropagate(target, .02);
	}
	
	float[] BestOutputNearestNeighbor(double[] inputVector)
	{
		double distance;
		int test = 0;
		WorldModelPoint bestModelPoint = null;
		foreach(WorldModelPoint testPoint in worldModel)
		{
			test++;
			distance = Functions.Distance(inputVector, testPoint.inputVector);
			// Only points within distance 0.2 of the input count. Among them the highest reward
			// wins, and on a tie the earliest stored point is kept.
			if(distance < .2)
			{			
				if(bestModelPoint == null || bestModelPoint.reward < testPoint.reward)
				{
					bestModelPoint = testPoint;
				}
			}
		}
		Debug.Log(test);
		if(bestModelPoint != null)
		{
			return bestModelPoint.outputVector;
		}
		else
		{
			return MakeRandomTargets();
		}
	}
	
	float[] MakeRandomTargets()
	{
		float[] randomTargets = new float[brainOutputSize];
		
		for(int i = 0; i < brainOutputSize; i++)
		{			
			randomTargets[i] = UnityEngine.Random.Range(-1.0f,1.0f);
		}
		
		return randomTargets;
	}
	
	public void ChangeReward(float rewardAmount)
	{
		reward += rewardAmount;
		// Floor of 1: a step with heavy penalties records reward 1 rather than a negative value.
		if(reward < 1.0f) { reward = 1.0f; }
	}
	
	void MoveHand(Transform hand, Vector3 forceVector)
	{
		hand.rigidbody.AddForce(forceVector);
		// The equal opposite force on the center makes a hand push against the body rather than
		// adding net force.
		myCenter.rigidbody.AddForce(-forceVector);
	}
	
	void SetMyParts(Transform node)
	{
		if(node.tag == "fighterRightHand") { myRightHand = node; }
		else if(node.tag == "fighterLeftHand") { myLeftHand = node; }
		else if(node.tag == "fighterCenter") { myCenter = node; }
		// Walks the whole hierarchy below the fighter, so a tagged part at any depth is found. A
		// later match of the same tag overwrites an earlier one.
		foreach(Transform child in node)
		{
			SetMyParts(child);
		}
	}
	
	GameObject FindOtherPart(string tag, Transform myPart)
	{
        GameObject[] otherFighterParts = GameObject.FindGameObjectsWithTag(tag);
        foreach(GameObject otherFighterPart in otherFighterParts)
        {
            if(myPart.gameObject != otherFighterPart) { return otherFighterPart; }    
        }
		return null;
    }
	
	void SetOpponentParts()
	{
		// SetMyParts must run first, since each search excludes this fighter's own part. If no
		// other object has the tag, .transform on null throws.
		opponentRightHand = FindOtherPart("fighterRightHand", myRightHand).transform;
		opponentLeftHand = FindOtherPart("fighterLeftHand", myLeftHand).transform;
		opponentCenter = FindOtherPart("fighterCenter", myCenter).transform;
	}
}
