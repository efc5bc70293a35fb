using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.WindowsMobile.DirectX;

namespace GCraoLib.Media.Imaging
{
    /// <summary>
    /// A closed outline, as a list of its points.
    /// </summary>
    public class Polygon : List<Point>
    {
        public Point MostLeftPoint
        {
            get { return Extreme(delegate(Point a, Point b) { return a.X < b.X; }); }
        }

        public Point MostRightPoint
        {
            get { return Extreme(delegate(Point a, Point b) { return a.X > b.X; }); }
        }

        public Point LowestPoint
        {
            get { return Extreme(delegate(Point a, Point b) { return a.Y < b.Y; }); }
        }

        public Point HighestPoint
        {
            get { return Extreme(delegate(Point a, Point b) { return a.Y > b.Y; }); }
        }

        /// <summary>
        /// The first point that no other point beats.
        /// </summary>
        private Point Extreme(Func<Point, Point, bool> beats)
        {
            Point best = this[0];
            foreach (Point p in this)
                if (beats(p, best))
                    best = p;
            return best;
        }

        public Point[] Shift(Vector2 offset)
        {
            Point[] res = ToArray();
            for (int i = 0; i < res.Length; i++)
                res[i].Offset((int)offset.X, (int)offset.Y);
            return res;
        }

        /// <summary>
        /// Turns the points about center; with Y growing downward a positive angle turns clockwise
        /// on screen.
        /// </summary>
        public static Point[] Rotate(Point[] points, Point center, double radians)
        {
            double cos = Math.Cos(radians), sin = Math.Sin(radians);
            Point[] res = new Point[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                int dx = points[i].X - center.X, dy = points[i].Y - center.Y;
                res[i] = new Point(center.X + (int)Math.Round(dx * cos - dy * sin), center.Y + (int)Math.Round(dx * sin + dy * cos));
            }
            return res;
        }

        /// <summary>
        /// Even-odd rule: a ray from the point crosses the outline an odd number of times when the
        /// point is inside.
        /// </summary>
        public static bool InPolygon(Point point, Point[] outline)
        {
            bool inside = false;
            for (int i = 0, j = outline.Length - 1; i < outline.Length; j = i++)
            {
                if ((outline[i].Y > point.Y) != (outline[j].Y > point.Y)
                    && point.X < (outline[j].X - outline[i].X) * (double)(point.Y - outline[i].Y) / (outline[j].Y - outline[i].Y) + outline[i].X)
                    inside = !inside;
            }
            return inside;
        }
    }
}
