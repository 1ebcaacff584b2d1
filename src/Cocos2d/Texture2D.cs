using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Cocos2d
{
    /// <summary>
    /// An image uploaded as a GL texture. The texture is padded to powers of two; MaxS and MaxT
    /// are the parts of it that the image fills.
    /// </summary>
    class Texture2D
    {
        public Texture2D(Bitmap bitmap)
        {
            Width = bitmap.Width;
            Height = bitmap.Height;
            int potWidth = NextPowerOfTwo(Width);
            int potHeight = NextPowerOfTwo(Height);
            MaxS = (float)Width / potWidth;
            MaxT = (float)Height / potHeight;

            // GDI+ gives BGRA rows from the top; GL takes RGBA, here with row 0 at t = 0.
            byte[] pixels = new byte[potWidth * potHeight * 4];
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] row = new byte[Width * 4];
            for (int y = 0; y < Height; y++)
            {
                System.Runtime.InteropServices.Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row, 0, row.Length);
                int offset = y * potWidth * 4;
                for (int x = 0; x < row.Length; x += 4)
                {
                    pixels[offset + x] = row[x + 2];
                    pixels[offset + x + 1] = row[x + 1];
                    pixels[offset + x + 2] = row[x];
                    pixels[offset + x + 3] = row[x + 3];
                }
            }
            bitmap.UnlockBits(data);

            uint[] names = new uint[1];
            gl.GenTextures(1, names);
            Name = names[0];
            gl.BindTexture(gl.GL_TEXTURE_2D, Name);
            gl.TexParameteri(gl.GL_TEXTURE_2D, gl.GL_TEXTURE_MIN_FILTER, gl.GL_LINEAR);
            gl.TexParameteri(gl.GL_TEXTURE_2D, gl.GL_TEXTURE_MAG_FILTER, gl.GL_LINEAR);
            gl.TexParameteri(gl.GL_TEXTURE_2D, gl.GL_TEXTURE_WRAP_S, gl.GL_CLAMP_TO_EDGE);
            gl.TexParameteri(gl.GL_TEXTURE_2D, gl.GL_TEXTURE_WRAP_T, gl.GL_CLAMP_TO_EDGE);
            gl.TexImage2D(gl.GL_TEXTURE_2D, 0, (int)gl.GL_RGBA, potWidth, potHeight, 0, gl.GL_RGBA, gl.GL_UNSIGNED_BYTE, pixels);
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public uint Name { get; private set; }

        public float MaxS { get; private set; }

        public float MaxT { get; private set; }

        /// <summary>
        /// Draws the image at its own size with its lower left corner at the point.
        /// </summary>
        public void DrawAtPoint(CGPoint point)
        {
            float[] vertices = { point.X, point.Y, point.X + Width, point.Y,
                                 point.X, point.Y + Height, point.X + Width, point.Y + Height };
            float[] coordinates = { 0, MaxT, MaxS, MaxT, 0, 0, MaxS, 0 };

            gl.BindTexture(gl.GL_TEXTURE_2D, Name);
            gl.VertexPointer(2, gl.GL_FLOAT, 0, vertices);
            gl.TexCoordPointer(2, gl.GL_FLOAT, 0, coordinates);
            gl.DrawArrays(gl.GL_TRIANGLE_STRIP, 0, 4);
        }

        public void Release()
        {
            if (Name != 0)
            {
                gl.DeleteTextures(1, new uint[] { Name });
                Name = 0;
            }
        }

        static int NextPowerOfTwo(int n)
        {
            int pot = 1;
            while (pot < n)
            {
                pot *= 2;
            }
            return pot;
        }
    }

    /// <summary>
    /// Loads images from the folder of the program and keeps one texture per path until it is
    /// released.
    /// </summary>
    class TextureManager
    {
        static TextureManager instance = new TextureManager();

        Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        private TextureManager()
        {
            BasePath = AppDomain.CurrentDomain.BaseDirectory;
            if (!BasePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                BasePath += Path.DirectorySeparatorChar;
            }
        }

        public static TextureManager Instance
        {
            get { return instance; }
        }

        public string BasePath { get; private set; }

        /// <summary>
        /// Paths are relative to BasePath and may use '\' as the separator.
        /// </summary>
        public Texture2D Load(string path)
        {
            Texture2D texture;
            if (!textures.TryGetValue(path, out texture))
            {
                string file = BasePath + path.Replace('\\', Path.DirectorySeparatorChar);
                using (Bitmap bitmap = new Bitmap(file))
                {
                    texture = new Texture2D(bitmap);
                }
                textures[path] = texture;
            }
            return texture;
        }

        /// <summary>
        /// Frees the GL texture; the next Load of its path reads the file again. Releasing it a
        /// second time does nothing.
        /// </summary>
        public void Release(Texture2D texture)
        {
            foreach (KeyValuePair<string, Texture2D> pair in textures)
            {
                if (pair.Value == texture)
                {
                    textures.Remove(pair.Key);
                    texture.Release();
                    return;
                }
            }
        }
    }
}
