// Stand-in for Microsoft.WindowsMobile.DirectX's Vector2: the members the program calls.
using System;

namespace Microsoft.WindowsMobile.DirectX
{
    public struct Vector2
    {
        public float X;
        public float Y;

        public static readonly Vector2 Empty = new Vector2();

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static bool operator ==(Vector2 a, Vector2 b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Vector2 a, Vector2 b)
        {
            return !(a == b);
        }

        public static Vector2 operator *(Vector2 v, float f)
        {
            return new Vector2(v.X * f, v.Y * f);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X - b.X, a.Y - b.Y);
        }

        public void Add(Vector2 v)
        {
            X += v.X;
            Y += v.Y;
        }

        public void Subtract(Vector2 v)
        {
            X -= v.X;
            Y -= v.Y;
        }

        public float Length()
        {
            return (float)Math.Sqrt(LengthSq());
        }

        public float LengthSq()
        {
            return X * X + Y * Y;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2 && this == (Vector2)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ Y.GetHashCode();
        }
    }
}
