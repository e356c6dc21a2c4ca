/* Stand-in for Windows' user32.dll and gdi32.dll DPI calls, over Xlib: the screen's device context
   is the X display, and its pixels per inch come from its size in pixels and in millimetres. */
#include <X11/Xlib.h>

#define LOGPIXELSX 88
#define LOGPIXELSY 90

int SetProcessDPIAware(void) { return 1; }

void *GetWindowDC(void *hwnd) { return XOpenDisplay(NULL); }

int ReleaseDC(void *hwnd, void *hdc) { XCloseDisplay(hdc); return 1; }

int GetDeviceCaps(void *hdc, int index)
{
    Display *d = hdc;
    int s = DefaultScreen(d);
    if (index == LOGPIXELSX) return (int)(DisplayWidth(d, s) * 25.4 / DisplayWidthMM(d, s) + 0.5);
    if (index == LOGPIXELSY) return (int)(DisplayHeight(d, s) * 25.4 / DisplayHeightMM(d, s) + 0.5);
    return 0;
}
