using System;
using System.Drawing;

namespace GCraoLib.Media.Imaging
{
    public static class Rotator
    {
        /// <summary>
        /// Returns the image turned by the angle (clockwise on screen, as Polygon.Rotate) on a
        /// bitmap large enough to hold it, with white corners; at angle 0, the same bitmap.
        /// </summary>
        public static Bitmap RotateImageAnyAngle(double radians, Bitmap image)
        {
            if (radians == 0)
                return image;
            double cos = Math.Abs(Math.Cos(radians)), sin = Math.Abs(Math.Sin(radians));
            Bitmap res = new Bitmap((int)Math.Round(image.Width * cos + image.Height * sin), (int)Math.Round(image.Width * sin + image.Height * cos));
            using (Graphics g = Graphics.FromImage(res))
            {
                g.Clear(Color.White);
                g.TranslateTransform(res.Width / 2f, res.Height / 2f);
                g.RotateTransform((float)(radians * 180 / Math.PI));
                g.DrawImage(image, -image.Width / 2f, -image.Height / 2f, image.Width, image.Height);
            }
            return res;
        }
    }
}
