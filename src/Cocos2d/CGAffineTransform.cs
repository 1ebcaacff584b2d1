using System;

namespace Cocos2d
{
    /// <summary>
    /// A 2D affine matrix that maps (x, y) to (a*x + c*y + tx, b*x + d*y + ty).
    /// </summary>
    internal struct CGAffineTransform
    {
        public float a, b, c, d;
        public float tx, ty;

        public CGAffineTransform(float a, float b, float c, float d, float tx, float ty)
        {
            this.a = a;
            this.b = b;
            this.c = c;
            this.d = d;
            this.tx = tx;
            this.ty = ty;
        }

        public static CGAffineTransform AffineTransformIdentify
        {
            get { return new CGAffineTransform(1, 0, 0, 1, 0, 0); }
        }

        public static CGAffineTransform Translate(float x, float y)
        {
            return new CGAffineTransform(1, 0, 0, 1, x, y);
        }

        /// <summary>
        /// Turns clockwise by the given degrees, the way a node's Rotation turns it.
        /// </summary>
        public static CGAffineTransform Rotate(float degrees)
        {
            double radians = -degrees * Math.PI / 180.0;
            float cos = (float)Math.Cos(radians);
            float sin = (float)Math.Sin(radians);
            return new CGAffineTransform(cos, sin, -sin, cos, 0, 0);
        }

        public static CGAffineTransform Scale(float sx, float sy)
        {
            return new CGAffineTransform(sx, 0, 0, sy, 0, 0);
        }

        /// <summary>
        /// The result applies this transform first and then the other one.
        /// </summary>
        public CGAffineTransform Concat(CGAffineTransform t)
        {
            return new CGAffineTransform(a * t.a + b * t.c, a * t.b + b * t.d,
                                         c * t.a + d * t.c, c * t.b + d * t.d,
                                         tx * t.a + ty * t.c + t.tx, tx * t.b + ty * t.d + t.ty);
        }

        public CGAffineTransform Invert()
        {
            float det = a * d - b * c;
            return new CGAffineTransform(d / det, -b / det, -c / det, a / det,
                                         (c * ty - d * tx) / det, (b * tx - a * ty) / det);
        }

        public CGPoint ApplyPoint(CGPoint point)
        {
            return new CGPoint(a * point.X + c * point.Y + tx, b * point.X + d * point.Y + ty);
        }
    }
}
