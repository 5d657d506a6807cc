/*
 * Small math helpers for the fighter brain: Vector3 to array conversion, Euclidean distance, and a
 * standard normal sample.
 */
using UnityEngine;
using System;

public static class Functions
{
	public static double[] Vector3ToArray(Vector3 vector)
	{
		return new double[3] {vector.x, vector.y, vector.z};
	}
	
	//Get the distance between the vectors
	public static double Distance(double[] x, double[] y)
	{
	    double distance = 0;
		double distDimension;
	    // The loop runs over x's length, so y must be at least as long.
	    for(int i = 0; i< x.Length; i++)
	    {
	        distDimension = x[i] - y[i];
	        distance += distDimension * distDimension;
	    }
	    return Math.Sqrt(distance);
	}
	
	public static double NextGaussianDouble()
	{
	    double u, v, S;
		      
	    // Marsaglia's polar method: random points in the square are rejected until one falls
	    // strictly inside the unit circle, then scaled to a normal value with mean 0 and deviation
	    // 1.
	    do
	    {
	        u = 2.0 * UnityEngine.Random.value - 1.0;
	        v = 2.0 * UnityEngine.Random.value - 1.0;
	        S = u * u + v * v;
	    }
		while (S >= 1.0);
		
	    double scale = Math.Sqrt(-2.0d * Math.Log(S) / S);
		
	    return u * scale;
	}
}
