using System;
using System.Collections.Generic;
using UnityEngine;

public class LotteryConsole : MonoBehaviour
{
    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so any index from 0 to Count-1 can be
    /// picked; an empty list throws.
    /// </summary>
    public T Lottery<T>(List<T> items)
    {
        return items[UnityEngine.Random.Range(0, items.Count)];
    }

    /// <summary>
    /// failProbability is a percentage on a 0-100 scale.
    /// </summary>
    public bool CanRun(float failProbability)
    {
        if (failProbability >= 100) {
            return false;
        }

		// The int draw is in 0..99, so 30 fails on 30 of the 100 draws.
		if (UnityEngine.Random.Range(0, 100) < failProbability) {
			return false;
		}
        return true;
    }
}
