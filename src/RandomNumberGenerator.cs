/*
 * Wraps one shared System.Random, which is unseeded at first; Initialize can replace it with a
 * seeded one so the sequence repeats.
 */
using UnityEngine;
using System;

public static class RandomNumberGenerator
{
    static System.Random rnd;
	
	static RandomNumberGenerator()
	{
		Initialize();
	}

	public static void Initialize(int? seed = null)
	{
		if (seed != null)
			rnd = new System.Random(seed.Value);
		else
			rnd = new System.Random();
	}

	public static int Range(int min, int max)
	{
		// max is exclusive, as in System.Random.Next.
		return rnd.Next(min, max);
	}

	public static float Range(float min, float max)
	{
		float num = (float)rnd.NextDouble();

		// Scales [0,1) into [min,max), e.g. 0.25 with 2 and 6 gives 3.
		return (num * (max - min)) + min;
	}
}
