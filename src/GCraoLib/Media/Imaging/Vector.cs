using Microsoft.WindowsMobile.DirectX;

namespace GCraoLib.Media.Imaging
{
    public static class Vector
    {
        /// <summary>
        /// Mirrors v across the line along axis: the part along axis stays, the rest turns back.
        /// </summary>
        public static Vector2 Reflect(Vector2 v, Vector2 axis)
        {
            float along = 2 * (v.X * axis.X + v.Y * axis.Y) / axis.LengthSq();
            return axis * along - v;
        }
    }
}
