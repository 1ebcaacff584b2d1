namespace Cocos2d
{
    /// <summary>
    /// A width and a height in points.
    /// </summary>
    internal struct CGSize
    {
        public float Width;
        public float Height;

        public CGSize(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// A rectangle from its lower left corner (X, Y) and its size.
    /// </summary>
    internal struct CGRect
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        public CGRect(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// The left and bottom edges are inside, the right and top edges are not.
        /// </summary>
        public bool ContainPoint(CGPoint point)
        {
            return point.X >= X && point.X < X + Width && point.Y >= Y && point.Y < Y + Height;
        }
    }
}
