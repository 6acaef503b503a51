/*
 * Picks a key at random with a probability proportional to its integer weight. From wraps a
 * dictionary, which is kept by reference, so later edits to that dictionary affect the next
 * TakeOne.
 */
using System;
using System.Collections.Generic;

public static class WeightedRandomizer
{
    public static WeightedRandomizer<R> From<R>(Dictionary<R, int> spawnRate)
    {
        return new WeightedRandomizer<R>(spawnRate);
    }
}

public class WeightedRandomizer<T>
{
    /// <summary>
    /// Static per closed generic type, so every randomizer of that T shares it.
    /// </summary>
    private static Random _random = new Random();
    private Dictionary<T, int> _weights;

    public WeightedRandomizer(Dictionary<T, int> weights)
    {
        _weights = weights;
    }

    public T TakeOne()
    {
        List<KeyValuePair<T, int>> weights = Sort(_weights);

        int total = 0;

        foreach (KeyValuePair<T, int> pair in _weights)
        {
            total += pair.Value;
        }

        // Weights A=1 and B=3 give a total of 4. A value of 0 picks A; a value of 2 fails A, drops
        // to 1 and then picks B.
        int value = _random.Next(0, total);
        foreach (var pair in weights)
        {
            if (value < pair.Value)
                return pair.Key;

            value -= pair.Value;
        }

        // Reached when every weight is zero.
        return weights[weights.Count - 1].Key;
    }

    private List<KeyValuePair<T, int>> Sort(Dictionary<T, int> weights)
    {
        var arr = new List<KeyValuePair<T, int>>(weights);

        arr.Sort((KeyValuePair<T, int> firstPair, KeyValuePair<T, int> nextPair) =>
        {
            return firstPair.Value.CompareTo(nextPair.Value);
        });

        return arr;
    }
}
