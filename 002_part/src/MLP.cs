/*
 * A one-hidden-layer network with tanh hidden units and outputs clamped to [-1, 1]. Update runs
 * the forward pass and keeps every layer's activations in the public arrays. BackPropagate then
 * adjusts both weight matrices from those stored activations, so it trains for the input of the
 * most recent Update call.
 */
using UnityEngine;
using System;
 
public class MLP
{
    public int ni;
    public int nh;
    public int no;
 
    public double[] ai;
    public double[] ah;
    public double[] ao;
 
    public double[,] wi;
    public double[,] wo;
 
    public double[,] ci;
    public double[,] co;
	
	private System.Random random = new System.Random();
 
    public MLP(int init_ni, int init_nh, int init_no)
    {
        // The extra input slot is the bias. It holds 1 from PopulateArray because Update only
        // writes the first ni-1 slots.
        ni = init_ni + 1; // +1 for bias node
        nh = init_nh;
        no = init_no;
 
        ai = new double[ni];
        ah = new double[nh];
        ao = new double[no];
		
		PopulateArray(ai, 1f, ni);
		PopulateArray(ah, 1f, nh);
		PopulateArray(ao, 1f, no);
 
        wi = new double[ni,nh];
        wo = new double[nh,no];
 		
		RandomizeWeights();
    }
	
	public double[] Update(double[] input)
	{
		// Reads exactly ni-1 values, so the input must have at least that many.
		for(int i = 0; i < (ni-1); i++)
		{
			ai[i] = input[i];
		}

		for(int j = 0; j < nh; j++)
		{
			double sum = 0.0f;
			for(int i = 0; i < ni; i++)
			{
				sum +=  ai[i] * wi[i,j];
			}
			ah[j] = Sigmoid(sum);
		}
		
		for(int k = 0; k < no; k++)
		{
			double sum = 0.0f;
			for(int j = 0; j < nh; j++)
			{
				sum += ah[j] * wo[j,k];
			}
			// The output is linear but cut at ±1. For example, a sum of 1.7 gives 1 and a sum of
			// -0.3 gives -0.3.
			ao[k] = LimitedLinear(sum);
		}
		
		return ao;
	}
	
	public void BackPropagate(float[] targets, double learningRate)
	{
		double[] errorO = new double[no];
		for(int j = 0; j < no; j++)
		{
			// The output error is used directly, with no derivative factor for the clamp.
			double error = (targets[j] - ao[j]);
			errorO[j] = error;
		}
		
		double[] errorA = new double[nh];
		for(int j = 0; j < nh; j++)
		{
			double error = 0.0f;
			for(int k = 0; k < no; k++)
			{
				error += errorO[k] * wo[j,k];
			}
			// The hidden deltas use wo before it is updated below, so this loop must stay ahead of
			// the weight changes.
			errorA[j] = DSigmoid(ah[j]) * error;
		}
		
		for(int j = 0; j < nh; j++)
		{
			for(int k = 0; k < no; k++)
			{
				double learning = errorO[k] * ah[j];
				wo[j,k] += learningRate * learning;
			}
		}

		for(int i = 0; i < ni; i++)
		{
			for(int j = 0; j < nh; j++)
			{
				double learning = errorA[j] * ai[i];
				wi[i,j] += learningRate * learning;
			}
		}

	}
	
	double LimitedLinear(double x)
	{
		if(x > 1) { return 1; }
		else if(x < -1) { return -1; }
		else { return x; }
	}

	double Sigmoid(double x)
	{
		return Math.Tanh(x);
	}
	
	double DSigmoid(double y)
	{
		// Takes the tanh output y rather than x, because the derivative of tanh is 1 - tanh².
		return 1.0f - y*y;
	}
	
	void RandomizeMatrix( double[,] matrix, int sizeX, int sizeY, double min , double max)
	{
	    for( int i = 0 ; i < sizeX; i++ )
	        {
                for( int j = 0 ; j < sizeY ; j++ )
	            {
		            // Weights start uniform in [min, max), here [-0.2, 0.2).
		            matrix[ i, j ] = random.NextDouble() * ( max - min) + min ;
		        }
	        }
	   }
	
	void RandomizeWeights()
	{
		RandomizeMatrix(wi, ni, nh, -.2, .2);
		RandomizeMatrix(wo, nh, no, -.2, .2);
	}
	
	public void PopulateArray(double[] array, double value, int size)
	{
		for(int i = 0; i < size; i++)
		{
			array[i] = value;
		}
	}

}
