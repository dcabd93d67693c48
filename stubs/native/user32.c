/* Stand-in for the user32 hook calls of Windows. Mono's WinForms windows are not Win32 windows,
 * so no hook procedure is ever called: a hook is accepted, handed a handle, and released. */
#include <stdint.h>

#define MAX_HOOKS 64

static void *s_hooks[MAX_HOOKS];

void *SetWindowsHookEx(int idHook, void *proc, void *module, uint32_t threadId)
{
    int i;
    (void)idHook; (void)module; (void)threadId;
    if (proc == 0) return 0;
    for (i = 0; i < MAX_HOOKS; i++) {
        if (s_hooks[i] == 0) {
            s_hooks[i] = proc;
            return (void *)(intptr_t)(i + 1);
        }
    }
    return 0;
}

int UnhookWindowsHookEx(void *hook)
{
    intptr_t i = (intptr_t)hook - 1;
    if (i < 0 || i >= MAX_HOOKS || s_hooks[i] == 0) return 0;
    s_hooks[i] = 0;
    return 1;
}

intptr_t CallNextHookEx(void *hook, int code, uintptr_t wParam, intptr_t lParam)
{
    (void)hook; (void)code; (void)wParam; (void)lParam;
    return 0;
}

/* No Win32 window exists to move: the call fails, as it does on Windows for an unknown window. */
int SetWindowPos(void *window, void *insertAfter, int x, int y, int cx, int cy, unsigned flags)
{
    (void)window; (void)insertAfter; (void)x; (void)y; (void)cx; (void)cy; (void)flags;
    return 0;
}
