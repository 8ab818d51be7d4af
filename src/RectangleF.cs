using Microsoft.Xna.Framework;

namespace WindowsGame1
{
    /// <summary>
    /// Rectangle with float position and size. A class, so a form's Rect can be changed in place
    /// through its property.
    /// </summary>
    public class RectangleF
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public bool Contains(Point point)
        {
            return point.X >= X && point.X < X + Width && point.Y >= Y && point.Y < Y + Height;
        }
    }
}
