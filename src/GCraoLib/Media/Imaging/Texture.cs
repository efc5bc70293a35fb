using System.Drawing;

namespace GCraoLib.Media.Imaging
{
    public static class Texture
    {
        /// <summary>
        /// The colour t of the way from one colour to the other: 0 gives from, 1 gives to.
        /// </summary>
        public static Color Gradient(Color from, Color to, float t)
        {
            return Color.FromArgb(
                (int)(from.A + (to.A - from.A) * t),
                (int)(from.R + (to.R - from.R) * t),
                (int)(from.G + (to.G - from.G) * t),
                (int)(from.B + (to.B - from.B) * t));
        }
    }
}
