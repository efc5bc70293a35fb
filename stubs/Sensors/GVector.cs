// Stand-in for the phone's tilt sensor library: a reading in m/s² on each axis.
using System;

namespace Sensors
{
    public struct GVector
    {
        public double X;
        public double Y;
        public double Z;

        public GVector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double Length
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }
    }
}
