/*
 * Holds a native Windows device-context handle for EGL, either taken as given or fetched for a
 * form's window through coredll GetDC; Default wraps the whole-screen DC.
 */
using System;
using System.Runtime.InteropServices;

namespace Cocos2d
{
	struct EGLNativeDisplayType
	{
		// Windows native
        internal IntPtr Pointer;
        
        public EGLNativeDisplayType(IntPtr hdc)
		{
			Pointer = hdc;
		}

		public EGLNativeDisplayType(System.Windows.Forms.Form form)
		{
			Pointer = GetDC(form.Handle);
		}

		[DllImport("coredll")]
		extern static IntPtr GetDC(IntPtr hwnd);

		static IntPtr myHdc = GetDC(IntPtr.Zero);
		public static readonly EGLNativeDisplayType Default = new EGLNativeDisplayType(myHdc);
	}
}
