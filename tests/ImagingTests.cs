/*
 * Checks the imaging helpers on small cases worked by hand: the even-odd test on a U outline, a
 * quarter turn, a reflection and a turned bitmap's size.
 */
using System.Drawing;
using GCraoLib.Media.Imaging;
using Microsoft.WindowsMobile.DirectX;
using Xunit;

public class ImagingTests
{
    [Fact]
    public void InPolygonFollowsTheOutlineIntoANotch()
    {
        // A U shape: a notch cut down from the top between x 10 and 20.
        Point[] u = { new Point(0, 0), new Point(10, 0), new Point(10, 20), new Point(20, 20), new Point(20, 0), new Point(30, 0), new Point(30, 30), new Point(0, 30) };
        Assert.True(Polygon.InPolygon(new Point(5, 10), u));
        // The ray to the right of (15, 10) crosses x 20 and x 30, an even count, so the point is
        // outside.
        Assert.False(Polygon.InPolygon(new Point(15, 10), u));
        Assert.False(Polygon.InPolygon(new Point(40, 10), u));
    }

    [Fact]
    public void RotateTurnsAQuarterAboutTheCentre()
    {
        // Here dx is 10 and dy is 0, with cos 0 and sin 1, which gives (10 + 0, 10 + 10).
        Point[] turned = Polygon.Rotate(new[] { new Point(20, 10) }, new Point(10, 10), System.Math.PI / 2);
        Assert.Equal(new Point(10, 20), turned[0]);
    }

    [Fact]
    public void ReflectKeepsTheTangentPartAndTurnsBackTheRest()
    {
        // along = 2·(0·3 + 2·4)/4 = 4, so (0, 8) − (3, 4) = (−3, 4).
        Vector2 v = Vector.Reflect(new Vector2(3, 4), new Vector2(0, 2));
        Assert.Equal(-3f, v.X, 4);
        Assert.Equal(4f, v.Y, 4);
    }

    [Fact]
    public void RotateImageKeepsTheBitmapAtZeroAndSwapsSidesAtAQuarter()
    {
        Bitmap image = new Bitmap(10, 20);
        Assert.Same(image, Rotator.RotateImageAnyAngle(0, image));
        Bitmap turned = Rotator.RotateImageAnyAngle(System.Math.PI / 2, image);
        // With cos 0 and sin 1, the width is 10·0 + 20·1 and the height is 10·1 + 20·0.
        Assert.Equal(new Size(20, 10), turned.Size);
    }
}
