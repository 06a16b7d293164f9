/* Stand-in for the user32 calls of _galdaZo under Mono (no Windows window manager here).
   Mono maps user32.dll to this library through the <dllmap> in the program's App.config. */
#include <stddef.h>

/* No other panel is ever open: FindWindow finds no window. */
void *FindWindow(const void *className, const void *windowName) { return NULL; }
void *FindWindowW(const void *className, const void *windowName) { return NULL; }

/* Window long values are kept per window and index, as the window manager would keep them. */
#define SLOTS 64
static struct { void *hwnd; int index; int value; } longs[SLOTS];

static int find(void *hwnd, int index)
{
    for (int i = 0; i < SLOTS; i++)
        if (longs[i].hwnd == hwnd && longs[i].index == index) return i;
    return -1;
}

int GetWindowLong(void *hwnd, int index)
{
    int i = find(hwnd, index);
    return i < 0 ? 0 : longs[i].value;
}

int SetWindowLong(void *hwnd, int index, int value)
{
    int i = find(hwnd, index), old = 0;
    if (i < 0) { i = find(NULL, 0); if (i < 0) i = 0; longs[i].hwnd = hwnd; longs[i].index = index; }
    else old = longs[i].value;
    longs[i].value = value;
    return old;
}
