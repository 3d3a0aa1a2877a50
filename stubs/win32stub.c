/* Stand-in for the Windows calls of VideoWin32 and of Tao's SimpleOpenGlControl (user32, gdi32,
   kernel32, opengl32), answered over Xlib and GLX so that the Windows Forms backend runs under Mono
   on X11. It is not Windows: a device context is the control's X window, a rendering context is a
   GLX context made on that window, and the display mode is one remembered mode that starts at the
   X screen's size; changing it does not resize the X screen. */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <GL/glx.h>
#include <dlfcn.h>
#include <strings.h>

#define PFD_DOUBLEBUFFER 1
#define LOGPIXELSX 88
#define LOGPIXELSY 90
#define ENUM_CURRENT_SETTINGS -1
#define CDS_TEST 2

typedef struct {
    short nSize, nVersion;
    int dwFlags;
} PIXELFORMATDESCRIPTOR;

/* The ANSI DEVMODE of VideoWin32, 156 bytes. */
typedef struct {
    char dmDeviceName[32];
    short dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    int dmFields;
    short dmOrientation, dmPaperSize, dmPaperLength, dmPaperWidth, dmScale, dmCopies,
          dmDefaultSource, dmPrintQuality, dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
    char dmFormName[32];
    short dmLogPixels, dmBitsPerPel;
    int dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency, dmICMMethod, dmICMIntent,
        dmMediaType, dmDitherType, dmReserved1, dmReserved2, dmPanningWidth, dmPanningHeight;
} DEVMODE;

static Display *display;
static int modeWidth, modeHeight;

static Display *getDisplay (void) {
    if (!display) {
        display = XOpenDisplay (NULL);
        modeWidth = DisplayWidth (display, DefaultScreen (display));
        modeHeight = DisplayHeight (display, DefaultScreen (display));
    }
    return display;
}

/* An X window keeps the visual it was made with, so that visual is the only pixel format it has. */
static XVisualInfo *windowVisual (Window window) {
    XWindowAttributes attributes;
    XVisualInfo wanted;
    int count;
    if (!XGetWindowAttributes (getDisplay (), window, &attributes))
        return NULL;
    wanted.visualid = XVisualIDFromVisual (attributes.visual);
    return XGetVisualInfo (display, VisualIDMask, &wanted, &count);
}

int EnumDisplaySettings (const char *deviceName, int modeNum, DEVMODE *devMode) {
    if (modeNum != ENUM_CURRENT_SETTINGS && modeNum != 0)
        return 0;
    getDisplay ();
    devMode->dmPelsWidth = modeWidth;
    devMode->dmPelsHeight = modeHeight;
    devMode->dmBitsPerPel = DefaultDepth (display, DefaultScreen (display));
    return 1;
}

int ChangeDisplaySettings (DEVMODE *devMode, int flags) {
    if (!(flags & CDS_TEST)) {
        getDisplay ();
        modeWidth = devMode->dmPelsWidth;
        modeHeight = devMode->dmPelsHeight;
    }
    return 0;
}

void *GetDC (Window window) {
    return (void *)window;
}

int ReleaseDC (Window window, Window deviceContext) {
    return 1;
}

int ChoosePixelFormat (Window deviceContext, PIXELFORMATDESCRIPTOR *pfd) {
    XVisualInfo *visual = windowVisual (deviceContext);
    int gl = 0, doubleBuffer = 0, format = 0;
    if (visual) {
        glXGetConfig (display, visual, GLX_USE_GL, &gl);
        glXGetConfig (display, visual, GLX_DOUBLEBUFFER, &doubleBuffer);
        if (gl && (doubleBuffer || !(pfd->dwFlags & PFD_DOUBLEBUFFER)))
            format = (int)visual->visualid;
        XFree (visual);
    }
    return format;
}

int SetPixelFormat (Window deviceContext, int format, PIXELFORMATDESCRIPTOR *pfd) {
    XVisualInfo *visual = windowVisual (deviceContext);
    int set = visual && (int)visual->visualid == format;
    if (visual)
        XFree (visual);
    return set;
}

int GetDeviceCaps (Window deviceContext, int index) {
    int screen = DefaultScreen (getDisplay ());
    if (index == LOGPIXELSX)
        return (int)(DisplayWidth (display, screen) * 25.4 / DisplayWidthMM (display, screen) + 0.5);
    if (index == LOGPIXELSY)
        return (int)(DisplayHeight (display, screen) * 25.4 / DisplayHeightMM (display, screen) + 0.5);
    return 0;
}

int SwapBuffers (Window deviceContext) {
    glXSwapBuffers (getDisplay (), deviceContext);
    return 1;
}

void *LoadLibrary (const char *name) {
    return dlopen (strcasecmp (name, "opengl32.dll") ? name : "libGL.so.1", RTLD_LAZY);
}

/* Linux trims nothing on request. */
int SetProcessWorkingSetSize (void *process, int minimum, int maximum) {
    return 1;
}

GLXContext wglCreateContext (Window deviceContext) {
    XVisualInfo *visual = windowVisual (deviceContext);
    GLXContext context = NULL;
    if (visual) {
        context = glXCreateContext (display, visual, NULL, True);
        XFree (visual);
    }
    return context;
}

int wglMakeCurrent (Window deviceContext, GLXContext context) {
    return glXMakeCurrent (getDisplay (), context ? deviceContext : None, context);
}

int wglDeleteContext (GLXContext context) {
    glXDestroyContext (getDisplay (), context);
    return 1;
}

/* There are no WGL extensions here, so every name is unknown. */
void *wglGetProcAddress (const char *name) {
    return NULL;
}
