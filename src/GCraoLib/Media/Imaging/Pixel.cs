/*
 * Distances between two vectors: DistanceSq takes the squared length of their difference, and
 * DistanceExact takes its square root.
 */
using System;
using Microsoft.WindowsMobile.DirectX;

namespace GCraoLib.Media.Imaging
{
    public static class Pixel
    {
        public static float DistanceExact(Vector2 a, Vector2 b)
        {
            return (float)Math.Sqrt(DistanceSq(a, b));
        }

        public static float DistanceSq(Vector2 a, Vector2 b)
        {
            return (a - b).LengthSq();
        }
    }
}
