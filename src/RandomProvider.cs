/*
 * Holds one shared System.Random for game draws. InitSeed builds it from a seed and also passes
 * that seed to RoundManager. Range creates it lazily, and Reset drops it so that the next draw
 * reseeds.
 */
using UnityEngine;
using System;

public static class RandomProvider
{
	static System.Random rnd;

	public static void InitSeed (int _seed = 0)
	{
		RoundManager.Instance.UpdateSeed (_seed);
		rnd = new System.Random (_seed);
	}

	public static int Range (int _min, int _max)
	{
		if (rnd == null) {
			if (!Online.IsOnline || RoundManager.Instance.isAnIA) {
				InitSeed (UnityEngine.Random.Range(0, 100));
			}
			else {
				Debug.LogError ("Need to init random with seed");
			}
		}


		return rnd.Next (_min, _max);
	}

	public static void Reset ()
	{
		rnd = null;
	}

	public static System.Random GetRnd ()
	{
		return rnd;
	}


}
