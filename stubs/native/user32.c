/*
 * Stand-in for the Windows user32 entry points the program declares (Mono's Windows Forms has
 * none). It does nothing harmful: the hook handle it gives is never called, windows have no text,
 * and every query answers zero.
 */
#include <stdint.h>

typedef intptr_t HANDLE;

HANDLE SetWindowsHookEx(int idHook, void *proc, HANDLE module, int threadId) { return 1; }
int CallNextHookEx(HANDLE hook, int code, HANDLE wParam, HANDLE lParam) { return 0; }
int UnhookWindowsHookEx(HANDLE hook) { return 1; }

int GetWindowText(HANDLE window, char *text, int maxCount)
{
    if (text != 0 && maxCount > 0)
        text[0] = 0;
    return 0;
}
int GetWindowTextLength(HANDLE window) { return 0; }
HANDLE GetParent(HANDLE window) { return 0; }
HANDLE GetWindow(HANDLE window, unsigned int command) { return 0; }
HANDLE SendMessage(HANDLE window, unsigned int message, HANDLE wParam, HANDLE lParam) { return 0; }

HANDLE SendMessageTimeout(HANDLE window, unsigned int message, HANDLE wParam, HANDLE lParam,
                          unsigned int flags, unsigned int timeout, HANDLE *result)
{
    if (result != 0)
        *result = 0;
    return 0;
}

/* Each name gets its own number, as on Windows (from 0xC000). */
unsigned int RegisterWindowMessage(const char *name)
{
    unsigned int hash = 0;
    while (name != 0 && *name)
        hash = hash * 31 + (unsigned char)*name++;
    return 0xC000 + hash % 0x4000;
}
