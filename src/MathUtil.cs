/*
 * Linearly remaps x between ranges, e.g. Map(5, 0, 10, 0, 100) gives 50.
 */
using UnityEngine;

// Math helper class
public class MathUtil
{
    public static float Map(float x, float in_min, float in_max, float out_min, float out_max)
    {
        return (x - in_min) * (out_max - out_min) / (in_max - in_min) + out_min;
    }
}
