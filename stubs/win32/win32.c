/* Stands in for the Windows API (user32.dll / kernel32.dll) functions the project calls, under Mono on Linux. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* The window functions ask the managed window system (Win32Stub.WindowSystem), which registers this callback. */
enum { OP_GETCLIENTRECT = 1, OP_CLIENTTOSCREEN, OP_SCREENTOCLIENT, OP_FINDWINDOWEX, OP_GETDC, OP_RELEASEDC,
	OP_INVALIDATERECT, OP_UPDATEWINDOW, OP_POSTMESSAGE, OP_GETFOCUS, OP_SETFOCUS, OP_ISWINDOWVISIBLE, OP_GETCURSORPOS };

typedef intptr_t (*window_callback)(int op, intptr_t hwnd, intptr_t a, intptr_t b, intptr_t c);
static window_callback callback;

void Win32StubSetCallback(window_callback fn) { callback = fn; }

/* With no window system registered every call fails, as Windows fails for a bad handle. */
static intptr_t call(int op, intptr_t hwnd, intptr_t a, intptr_t b, intptr_t c)
{
	return callback ? callback(op, hwnd, a, b, c) : 0;
}

#define SM_TABLETPC 0x56

/* The tablet device's stand-in is the setting TABLET_PC=1. */
int GetSystemMetrics(int index)
{
	const char *tablet = getenv("TABLET_PC");
	return index == SM_TABLETPC && tablet && strcmp(tablet, "1") == 0;
}

/* As LicensedApp.SYSTEM_INFO declares it: two ushorts, seven uints, two ushorts (32 bytes). */
typedef struct {
	uint16_t wProcessorArchitecture, wReserved;
	uint32_t dwPageSize, lpMinimumApplicationAddress, lpMaximumApplicationAddress, dwActiveProcessorMask,
		dwNumberOfProcessors, dwProcessorType, dwAllocationGranularity;
	uint16_t wProcessorLevel, wProcessorRevision;
} SYSTEM_INFO;

void GetSystemInfo(SYSTEM_INFO *si)
{
	char line[256];
	int family = 0, model = 0, stepping = 0;
	long n = sysconf(_SC_NPROCESSORS_ONLN);
	FILE *f = fopen("/proc/cpuinfo", "r");

	/* Level and revision as Windows gives them for x86: CPU family, and model << 8 | stepping. */
	while (f && fgets(line, sizeof line, f) && strncmp(line, "flags", 5) != 0) {
		sscanf(line, "cpu family : %d", &family);
		sscanf(line, "model : %d", &model);
		sscanf(line, "stepping : %d", &stepping);
	}
	if (f)
		fclose(f);
	memset(si, 0, sizeof *si);
#if defined(__x86_64__)
	si->wProcessorArchitecture = 9;		/* PROCESSOR_ARCHITECTURE_AMD64 */
	si->dwProcessorType = 8664;		/* PROCESSOR_AMD_X8664 */
#elif defined(__i386__)
	si->wProcessorArchitecture = 0;		/* PROCESSOR_ARCHITECTURE_INTEL */
	si->dwProcessorType = 586;		/* PROCESSOR_INTEL_PENTIUM */
#elif defined(__aarch64__)
	si->wProcessorArchitecture = 12;	/* PROCESSOR_ARCHITECTURE_ARM64 */
#endif
	si->dwPageSize = (uint32_t)sysconf(_SC_PAGESIZE);
	si->dwAllocationGranularity = 65536;
	si->dwNumberOfProcessors = (uint32_t)n;
	si->dwActiveProcessorMask = n >= 32 ? 0xFFFFFFFFu : (1u << n) - 1;
	si->wProcessorLevel = (uint16_t)family;
	si->wProcessorRevision = (uint16_t)(model << 8 | stepping);
}

int GetClientRect(intptr_t hwnd, int *rect) { return (int)call(OP_GETCLIENTRECT, hwnd, (intptr_t)rect, 0, 0); }
int ClientToScreen(intptr_t hwnd, int *point) { return (int)call(OP_CLIENTTOSCREEN, hwnd, (intptr_t)point, 0, 0); }
int ScreenToClient(intptr_t hwnd, int *point) { return (int)call(OP_SCREENTOCLIENT, hwnd, (intptr_t)point, 0, 0); }

/* Window handles are X11 window ids, which fit the int the callers declare. */
int FindWindowEx(int parent, int childAfter, const char *className, const char *windowName)
{
	return (int)call(OP_FINDWINDOWEX, parent, childAfter, (intptr_t)className, (intptr_t)windowName);
}

intptr_t GetDC(intptr_t hwnd) { return call(OP_GETDC, hwnd, 0, 0, 0); }
int ReleaseDC(intptr_t hwnd, intptr_t hdc) { return (int)call(OP_RELEASEDC, hwnd, hdc, 0, 0); }

/* rect may be NULL: the whole client area. */
int InvalidateRect(intptr_t hwnd, const int *rect, int erase) { return (int)call(OP_INVALIDATERECT, hwnd, (intptr_t)rect, erase, 0); }
int UpdateWindow(intptr_t hwnd) { return (int)call(OP_UPDATEWINDOW, hwnd, 0, 0, 0); }
intptr_t PostMessage(intptr_t hwnd, int msg, int wParam, int lParam) { return call(OP_POSTMESSAGE, hwnd, msg, wParam, lParam); }
intptr_t GetFocus(void) { return call(OP_GETFOCUS, 0, 0, 0, 0); }
int SetFocus(intptr_t hwnd) { return (int)call(OP_SETFOCUS, hwnd, 0, 0, 0); }
int IsWindowVisible(intptr_t hwnd) { return (int)call(OP_ISWINDOWVISIBLE, hwnd, 0, 0, 0); }
int GetCursorPos(int *point) { return (int)call(OP_GETCURSORPOS, 0, (intptr_t)point, 0, 0); }
