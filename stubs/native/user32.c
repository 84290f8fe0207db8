/* Stand-in for the Windows window calls (User32.dll) that AppNativeMethods and OSHelper import.
 * There are no Windows windows here: each call does nothing and answers as Windows would for a
 * window that is not there. BOOL is a 4-byte int. */
#include <stddef.h>

int SetForegroundWindow(void *hWnd) { return hWnd != NULL; }

int ShowWindowAsync(void *hWnd, int cmdShow) { return hWnd != NULL; }

int AllowSetForegroundWindow(int dwProcessId) { return 1; }

/* Returns whether the window was disabled before; none ever is. */
int EnableWindow(void *hWnd, int bEnable) { return 0; }

void *GetForegroundWindow(void) { return NULL; }
