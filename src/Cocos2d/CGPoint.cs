/*
 * A mutable two-float point used for positions and grid cells. Equality compares X and Y exactly.
 * Empty is the origin. Offset moves the point in place, and IsInRange does a rectangular proximity
 * test against another point.
 */
using System;


namespace Cocos2d
{
    /**
    通用的坐标点
     */
    internal struct CGPoint
    {
        private float _x;
        private float _y;

        public CGPoint(float x, float y)
        {
            _x = x;
            _y = y;
        }

        /// <summary>
        /// Exact float comparison, so two points that differ by rounding error count as different.
        /// </summary>
        public static bool operator !=(CGPoint left, CGPoint right)
        {
            return (left.X != right.X || left.Y != right.Y);
        }

        public static bool operator ==(CGPoint left, CGPoint right)
        {
            return (left.X == right.X && left.Y == right.Y);
        }

        // Empty 常量，如果x和y都为0，则是empty
        public static readonly CGPoint Empty = new CGPoint(0f, 0f);

        // 当前坐标点是否为Empty
        public bool IsEmpty
        {
            get
            {
                return (X == 0f && Y == 0f);
            }
        }

        public float X
        {
            get { return _x; }
            set { _x = value; }
        }

        public float Y
        {
            get { return _y; }
            set { _y = value; }
        }

        /**
         判断两个点是否相等
         */
        public override bool Equals(object obj)
        {
            CGPoint pt = (CGPoint)obj;

            return X == pt.X && Y == pt.Y;
        }

        /**
         重载GetHashCode虚接口
         */
        public override int GetHashCode()
        {
            // Each coordinate is truncated before the sum, so (1.7, 2.2) hashes to 1 + 2 = 3.
            // Points that are equal always share a hash, and many distinct points collide.
            return (int)_x + (int)_y;
        }

        /**
         移动点
         */
        public void Offset(float dx, float dy)
        {
            _x += dx;
            _y += dy;
        }

        /**
         坐标点是否在范围内
         */
        public bool IsInRange(float rx, float ry, CGPoint pos)
        {
            float dx = Math.Abs(X - pos.X);
            float dy = Math.Abs(Y - pos.Y);
            // Both tests are strict, so a point exactly rx away on X is out of range. For example,
            // X 10 vs pos.X 13 with rx 3 gives false.
            if (dx < rx && dy < ry)
                return true;
            return false;
        }
    }
}
