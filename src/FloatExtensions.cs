/*
 * Sums the list, then divides by Count; an empty list returns the untouched sum, 0.
 */
using System.Collections.Generic;

public static class FloatExtensions
{
    public static float Average(this List<float> list)
    {
        float sum = 0f;
        for (int i = 0; i < list.Count; i++)
        {
            sum += list[i];
        }
        return list.Count > 0 ? sum / list.Count : sum;
    }
}
