/*
 * Declares P/Invoke entry points into libEGL.so.1 and the tokens they take. EGL expects a display
 * to be got and initialized, a config chosen, then a window surface and a context created and made
 * current before any GL call. SwapBuffers runs once per frame, and the surface, context and
 * display are released in reverse order.
 */
using System;
using System.Runtime.InteropServices;

namespace Cocos2d
{
    /// <summary>
    /// Bindings of the EGL functions that the Director calls.
    /// </summary>
    static class egl
    {
        const string Library = "libEGL.so.1";

        /// <summary>
        /// Attribute lists passed as int[] are name/value pairs closed by EGL_NONE, e.g. {
        /// EGL_CONTEXT_CLIENT_VERSION, 1, EGL_NONE }; without the closing token EGL reads past the
        /// array.
        /// </summary>
        public const int EGL_NONE = 0x3038;
        public const int EGL_RED_SIZE = 0x3024;
        public const int EGL_GREEN_SIZE = 0x3023;
        public const int EGL_BLUE_SIZE = 0x3022;
        public const int EGL_SURFACE_TYPE = 0x3033;
        /// <summary>
        /// These are bit values, not attribute names: they go in the value slot after
        /// EGL_SURFACE_TYPE or EGL_RENDERABLE_TYPE.
        /// </summary>
        public const int EGL_WINDOW_BIT = 0x0004;
        public const int EGL_RENDERABLE_TYPE = 0x3040;
        public const int EGL_OPENGL_ES_BIT = 0x0001;
        public const int EGL_CONTEXT_CLIENT_VERSION = 0x3098;

        [DllImport(Library, EntryPoint = "eglGetDisplay")]
        public static extern IntPtr GetDisplay(IntPtr displayId);

        [DllImport(Library, EntryPoint = "eglInitialize")]
        public static extern bool Initialize(IntPtr display, out int major, out int minor);

        /// <summary>
        /// Fills at most configSize entries of configs and reports how many matched in numConfig; a
        /// true result with numConfig 0 means no config fits.
        /// </summary>
        [DllImport(Library, EntryPoint = "eglChooseConfig")]
        public static extern bool ChooseConfig(IntPtr display, int[] attribList, IntPtr[] configs, int configSize, out int numConfig);

        [DllImport(Library, EntryPoint = "eglCreateWindowSurface")]
        public static extern IntPtr CreateWindowSurface(IntPtr display, IntPtr config, IntPtr window, int[] attribList);

        [DllImport(Library, EntryPoint = "eglCreateContext")]
        public static extern IntPtr CreateContext(IntPtr display, IntPtr config, IntPtr shareContext, int[] attribList);

        [DllImport(Library, EntryPoint = "eglMakeCurrent")]
        public static extern bool MakeCurrent(IntPtr display, IntPtr draw, IntPtr read, IntPtr context);

        [DllImport(Library, EntryPoint = "eglSwapBuffers")]
        public static extern bool SwapBuffers(IntPtr display, IntPtr surface);

        [DllImport(Library, EntryPoint = "eglDestroySurface")]
        public static extern bool DestroySurface(IntPtr display, IntPtr surface);

        [DllImport(Library, EntryPoint = "eglDestroyContext")]
        public static extern bool DestroyContext(IntPtr display, IntPtr context);

        [DllImport(Library, EntryPoint = "eglTerminate")]
        public static extern bool Terminate(IntPtr display);

        [DllImport(Library, EntryPoint = "eglGetError")]
        public static extern int GetError();
    }
}
