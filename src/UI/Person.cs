/*
 * Loads a character's bitmap from the resources and draws it rotated about a given center, with
 * pure white drawn as transparent.
 */
using System;
using ITCrowdGame.Properties;
using GCraoLib.Media.Imaging;
using System.Drawing.Imaging;
using System.Drawing;

namespace ITCrowdGame.UI
{
    public class Person : IDisposable
    {
        protected Bitmap _image;
        protected ImageAttributes _attributes;

        public Person(Charater charater)
        {
            // The resource name is the enum value's ToString text.
            _image = (Bitmap)Resources.ResourceManager.GetObject(charater.ToString());
            _attributes = new ImageAttributes();
            // A key range of white to white makes only pure white pixels transparent.
            _attributes.SetColorKey(Color.White, Color.White);
        }

        public void DrawRotated(double AngleInRadian, Point Center, Graphics Graphic)
        {
            Bitmap temp = Rotator.RotateImageAnyAngle(AngleInRadian, _image);
            // Centers the rotated bitmap on Center: a 40×60 result at (100, 100) is drawn at (80,
            // 70).
            Graphic.DrawImage(temp, new Rectangle(Center.X - temp.Width/2, Center.Y - temp.Height/2, temp.Width, temp.Height), 0, 0, temp.Width, temp.Height, GraphicsUnit.Pixel, _attributes);
            if (AngleInRadian != 0)
            {
                // Only bitmaps rotated by a nonzero angle are disposed here; _image stays owned by
                // this Person.
                temp.Dispose();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the bitmap and the ImageAttributes.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (_image != null) _image.Dispose();
            if (_attributes != null) _attributes.Dispose();
        }

        #endregion
    }
}
