/*
 * Defines a rectangle stored by its four edges, convertible from a System.Drawing.Rectangle. Also
 * defines a camera record that keeps eye, centre and up vectors and raises a Dirty flag whenever
 * any of them is set.
 */
using System.Drawing;

namespace Cocos2d
{
    struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
        /// <summary>
        /// Width and Height are derived from the edges. Setting one moves Right or Bottom and keeps
        /// Left and Top, so Left 10 with Width set to 50 gives Right 60.
        /// </summary>
        public int Width
        {
            get
            {
                return Right - Left;
            }
            set
            {
                Right = Left + value;
            }
        }

        public int Height
        {
            get
            {
                return Bottom - Top;
            }
            set
            {
                Bottom = Top + value;
            }
        }

        public RECT(Rectangle rect)
        {
            Left = rect.Left;
            Top = rect.Top;
            Right = rect.Right;
            Bottom = rect.Bottom;
        }

        public RECT(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Right = left + width;
            Bottom = top + height;
        }

        static public implicit operator RECT(Rectangle rect)
        {
            return new RECT(rect);
        }
    }

    class Camera
    {
        float eyeX;
        float eyeY;
        float eyeZ;
        float centerX;
        float centerY;
        float centerZ;
        float upX;
        float upY;
        float upZ;

        /// <summary>
        /// Set by each Set* call and reset only through the Dirty property.
        /// </summary>
        bool dirty;

        /// <summary>
        /// Scales with the window height: a height of 480 gives about 415.0.
        /// </summary>
        public static float ZEye
        {
            get
            {
                return Director.Instance.WindowSize.Height / 1.1566f;
            }
        }

        public bool Dirty
        {
            get { return dirty; }
            set { dirty = value; }
        }

        public void SetEye(float x, float y, float z)
        {
            eyeX = x; eyeY = y; eyeZ = z;
            Dirty = true;
        }

        public void SetCenter(float x, float y, float z)
        {
            centerX = x; centerY = y; centerZ = z;
            Dirty = true;
        }

        public void SetUp(float x, float y, float z)
        {
            upX = x; upY = y; upZ = z;
            Dirty = true;
        }
    }
}
