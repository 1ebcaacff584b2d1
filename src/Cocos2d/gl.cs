/*
 * Declares P/Invoke entry points into the OpenGL ES 1.1 common library with the enum values they
 * take, and adds float[] overloads of the three array-pointer calls. Those overloads copy each
 * array into one of three unmanaged buffers kept across calls, one per array kind, and hand GL the
 * buffer's address. GL reads that memory only when drawing, so pointers are set and then drawn
 * before the same kind is set again.
 */
using System;
using System.Runtime.InteropServices;

namespace Cocos2d
{
    /// <summary>
    /// Bindings of the OpenGL ES 1.1 functions that the engine calls.
    /// </summary>
    static class gl
    {
        const string Library = "libGLESv1_CM.so.1";

        /// <summary>
        /// Typed form of a capability, taken only by the Disable overload below, which casts it to
        /// the uint the native call expects.
        /// </summary>
        public enum Cap : uint
        {
            LINE_SMOOTH = 0x0B20
        }

        public const uint GL_POINTS = 0x0000;
        public const uint GL_LINES = 0x0001;
        public const uint GL_LINE_LOOP = 0x0002;
        public const uint GL_LINE_STRIP = 0x0003;
        public const uint GL_TRIANGLE_STRIP = 0x0005;
        public const uint GL_TRIANGLE_FAN = 0x0006;
        public const uint GL_UNSIGNED_BYTE = 0x1401;
        public const uint GL_UNSIGNED_SHORT = 0x1403;
        public const uint GL_FLOAT = 0x1406;
        public const uint GL_MODELVIEW = 0x1700;
        public const uint GL_PROJECTION = 0x1701;
        public const uint GL_RGBA = 0x1908;
        public const uint GL_TEXTURE_2D = 0x0DE1;
        public const uint GL_BLEND = 0x0BE2;
        public const uint GL_DEPTH_TEST = 0x0B71;
        public const uint GL_SRC_ALPHA = 0x0302;
        public const uint GL_ONE_MINUS_SRC_ALPHA = 0x0303;
        public const uint GL_COLOR_BUFFER_BIT = 0x4000;
        public const uint GL_VERTEX_ARRAY = 0x8074;
        public const uint GL_COLOR_ARRAY = 0x8076;
        public const uint GL_TEXTURE_COORD_ARRAY = 0x8078;
        public const uint GL_TEXTURE_MAG_FILTER = 0x2800;
        public const uint GL_TEXTURE_MIN_FILTER = 0x2801;
        public const uint GL_TEXTURE_WRAP_S = 0x2802;
        public const uint GL_TEXTURE_WRAP_T = 0x2803;
        /// <summary>
        /// These two are int rather than uint because they are passed as the param argument of
        /// TexParameteri.
        /// </summary>
        public const int GL_LINEAR = 0x2601;
        public const int GL_CLAMP_TO_EDGE = 0x812F;

        [DllImport(Library, EntryPoint = "glPushMatrix")]
        public static extern void PushMatrix();

        [DllImport(Library, EntryPoint = "glPopMatrix")]
        public static extern void PopMatrix();

        [DllImport(Library, EntryPoint = "glLoadIdentity")]
        public static extern void LoadIdentity();

        [DllImport(Library, EntryPoint = "glMatrixMode")]
        public static extern void MatrixMode(uint mode);

        /// <summary>
        /// Multiplies the current matrix of the mode chosen by MatrixMode, so a fresh projection
        /// needs LoadIdentity first.
        /// </summary>
        [DllImport(Library, EntryPoint = "glOrthof")]
        public static extern void Orthof(float left, float right, float bottom, float top, float zNear, float zFar);

        [DllImport(Library, EntryPoint = "glViewport")]
        public static extern void Viewport(int x, int y, int width, int height);

        [DllImport(Library, EntryPoint = "glTranslatef")]
        public static extern void Translatef(float x, float y, float z);

        [DllImport(Library, EntryPoint = "glRotatef")]
        public static extern void Rotatef(float angle, float x, float y, float z);

        [DllImport(Library, EntryPoint = "glScalef")]
        public static extern void Scalef(float x, float y, float z);

        [DllImport(Library, EntryPoint = "glColor4f")]
        public static extern void Color4f(float red, float green, float blue, float alpha);

        [DllImport(Library, EntryPoint = "glClearColor")]
        public static extern void ClearColor(float red, float green, float blue, float alpha);

        [DllImport(Library, EntryPoint = "glClear")]
        public static extern void Clear(uint mask);

        [DllImport(Library, EntryPoint = "glEnable")]
        public static extern void Enable(uint cap);

        [DllImport(Library, EntryPoint = "glDisable")]
        public static extern void Disable(uint cap);

        public static void Disable(Cap cap)
        {
            Disable((uint)cap);
        }

        [DllImport(Library, EntryPoint = "glBlendFunc")]
        public static extern void BlendFunc(uint sfactor, uint dfactor);

        [DllImport(Library, EntryPoint = "glEnableClientState")]
        public static extern void EnableClientState(uint array);

        [DllImport(Library, EntryPoint = "glDisableClientState")]
        public static extern void DisableClientState(uint array);

        [DllImport(Library, EntryPoint = "glVertexPointer")]
        public static extern void VertexPointer(int size, uint type, int stride, IntPtr pointer);

        [DllImport(Library, EntryPoint = "glTexCoordPointer")]
        public static extern void TexCoordPointer(int size, uint type, int stride, IntPtr pointer);

        [DllImport(Library, EntryPoint = "glColorPointer")]
        public static extern void ColorPointer(int size, uint type, int stride, IntPtr pointer);

        /// <summary>
        /// GL reads the array when it draws, so the floats are copied to memory that does not move.
        /// </summary>
        public static void VertexPointer(int size, uint type, int stride, float[] data)
        {
            // Slot 0 holds vertices, and TexCoordPointer and ColorPointer use slots 1 and 2, so
            // the three arrays never share memory and can be bound together for one draw.
            VertexPointer(size, type, stride, Pin(0, data));
        }

        public static void TexCoordPointer(int size, uint type, int stride, float[] data)
        {
            TexCoordPointer(size, type, stride, Pin(1, data));
        }

        public static void ColorPointer(int size, uint type, int stride, float[] data)
        {
            ColorPointer(size, type, stride, Pin(2, data));
        }

        [DllImport(Library, EntryPoint = "glDrawArrays")]
        public static extern void DrawArrays(uint mode, int first, int count);

        /// <summary>
        /// indices is a raw address here; no managed overload copies it, so the caller keeps that
        /// memory alive for the call.
        /// </summary>
        [DllImport(Library, EntryPoint = "glDrawElements")]
        public static extern void DrawElements(uint mode, int count, uint type, IntPtr indices);

        [DllImport(Library, EntryPoint = "glPointSize")]
        public static extern void PointSize(float size);

        [DllImport(Library, EntryPoint = "glLineWidth")]
        public static extern void LineWidth(float width);

        /// <summary>
        /// GenTextures writes n new names into the array, which must hold at least n entries;
        /// DeleteTextures reads n names from it.
        /// </summary>
        [DllImport(Library, EntryPoint = "glGenTextures")]
        public static extern void GenTextures(int n, uint[] textures);

        [DllImport(Library, EntryPoint = "glDeleteTextures")]
        public static extern void DeleteTextures(int n, uint[] textures);

        [DllImport(Library, EntryPoint = "glBindTexture")]
        public static extern void BindTexture(uint target, uint texture);

        [DllImport(Library, EntryPoint = "glTexParameteri")]
        public static extern void TexParameteri(uint target, uint pname, int param);

        /// <summary>
        /// GL copies pixels before TexImage2D returns, so a managed array pinned only for the call
        /// is enough. ReadPixels fills the array instead, which must hold width*height*4 bytes for
        /// RGBA unsigned bytes.
        /// </summary>
        [DllImport(Library, EntryPoint = "glTexImage2D")]
        public static extern void TexImage2D(uint target, int level, int internalformat, int width, int height, int border, uint format, uint type, byte[] pixels);

        [DllImport(Library, EntryPoint = "glReadPixels")]
        public static extern void ReadPixels(int x, int y, int width, int height, uint format, uint type, byte[] pixels);

        // One buffer each for vertices, texture coordinates and colours, grown when needed.
        static IntPtr[] buffers = new IntPtr[3];
        /// <summary>
        /// Byte size of each buffer, 0 until its first allocation; it is compared with the needed
        /// size to decide whether to reallocate.
        /// </summary>
        static int[] bufferSizes = new int[3];

        /// <summary>
        /// Buffers only grow: a request no larger than the current size reuses the memory, and a
        /// larger one frees it and allocates the new size. For example, 8 floats need 32 bytes;
        /// with 24 allocated, the old block is freed and 32 allocated, and a later 6-float array
        /// reuses those 32 bytes. An address returned earlier for this slot stops being valid once
        /// a reallocation happens.
        /// </summary>
        static IntPtr Pin(int nBuffer, float[] data)
        {
            int size = data.Length * sizeof(float);
            if (bufferSizes[nBuffer] < size)
            {
                if (buffers[nBuffer] != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffers[nBuffer]);
                }
                buffers[nBuffer] = Marshal.AllocHGlobal(size);
                bufferSizes[nBuffer] = size;
            }
            // Marshal.Copy counts floats, not bytes, so data.Length is passed here while size
            // above is in bytes; an empty array copies nothing.
            Marshal.Copy(data, 0, buffers[nBuffer], data.Length);
            return buffers[nBuffer];
        }
    }
}
