/*
 * Squared distance between points, skipping the square root when comparing distances.
 */
using UnityEngine;

namespace Ralrenix
{
    public static class VectorExtensions
    {
        public static float SqrDistance(this Vector3 a, Vector3 b)
        {
            return (a - b).sqrMagnitude;
        }
    }
}
