/* Stand-in for the phone's coredll: GetDC hands out the X display connection, which is what
   eglGetDisplay takes as its native display here. The connection is opened once. */
#include <X11/Xlib.h>

static Display *display;

void *GetDC(void *hwnd)
{
    (void)hwnd;
    if (display == 0)
    {
        display = XOpenDisplay(0);
    }
    return display;
}
