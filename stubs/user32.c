/* Stand-in for Windows' user32.dll: the window manager is a host this machine lacks.
 * SendMessage is called with list-view and rich-edit messages that Mono's Windows Forms
 * handles itself; the stand-in takes them and answers 0. */
#include <stdint.h>

uintptr_t SendMessage(void *hwnd, uint32_t msg, uintptr_t wparam, intptr_t lparam)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return 0;
}
