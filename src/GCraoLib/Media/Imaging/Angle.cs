using System;
using Microsoft.WindowsMobile.DirectX;

namespace GCraoLib.Media.Imaging
{
    /// <summary>
    /// Angles in radians, measured from the positive X axis.
    /// </summary>
    public static class Angle
    {
        public const double HalfPI = Math.PI / 2;
        public const double TwoPI = Math.PI * 2;

        public static Vector2 ToVector(double radians)
        {
            return new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
        }

        public static double FromVector(Vector2 v)
        {
            return Math.Atan2(v.Y, v.X);
        }
    }
}
