/* Stand-in for Windows' user32.dll: the window manager is a host this machine lacks.
 * SendMessage is called with a list view's LVM_SETIMAGELIST and a rich edit's WM_VSCROLL; Mono's
 * Windows Forms controls get no Win32 messages, so the stand-in takes them and answers 0. */
#include <stdint.h>

uintptr_t SendMessage(void *hwnd, uint32_t msg, uintptr_t wparam, intptr_t lparam)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return 0;
}
