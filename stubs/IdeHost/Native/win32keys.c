/* Stand-in for the part of Windows (user32, kernel32) that the core's keyboard and timers call and that Mono on Linux
   lacks: thread hooks, the keyboard's state, key names and codes, a window's timers, the clipboard's listeners and viewers. Each
   function only hands its arguments on to the IDE stand-in's keyboard (Keyboard.cs, Keyboard.Timers.cs,
   Keyboard.Clipboard.cs), which does the work; the core's
   assemblies' configs (*.dll.config, copied beside them) point their calls here, and the stand-in gives each function
   its procedure at its start (IdeHost_SetProcedure). Built by IdeHost.csproj. */
#include <stdint.h>

typedef intptr_t (*Procedure)(intptr_t, intptr_t, intptr_t, intptr_t, intptr_t, intptr_t);

static Procedure procedures[32];

void IdeHost_SetProcedure(int index, Procedure procedure) { procedures[index] = procedure; }

/* As the process ends the stand-in takes its procedures back (the runtime frees them while finalizers, such as 063's
   timer window's, still call here): a function then answers 0, as Windows does once the process's windows are gone. */
#define HAND_ON(index, name) \
	intptr_t name(intptr_t a, intptr_t b, intptr_t c, intptr_t d, intptr_t e, intptr_t f) \
	{ \
		Procedure procedure = procedures[index]; \
		return procedure ? procedure(a, b, c, d, e, f) : 0; \
	}

HAND_ON(0, SetWindowsHookEx)
HAND_ON(1, UnhookWindowsHookEx)
HAND_ON(2, CallNextHookEx)
HAND_ON(3, GetCurrentThreadId)
HAND_ON(4, GetAsyncKeyState)
HAND_ON(5, GetKeyState)
HAND_ON(6, GetKeyboardState)
HAND_ON(7, MapVirtualKey)
HAND_ON(8, GetKeyboardLayout)
HAND_ON(9, GetWindowThreadProcessId)
HAND_ON(10, VkKeyScanEx)
HAND_ON(11, ToUnicode)
HAND_ON(12, GetKeyNameText)
HAND_ON(13, GetForegroundWindow)
HAND_ON(14, SetTimer)
HAND_ON(15, KillTimer)
HAND_ON(16, IsWindow)
HAND_ON(17, AddClipboardFormatListener)
HAND_ON(18, RemoveClipboardFormatListener)
HAND_ON(19, SetClipboardViewer)
HAND_ON(20, ChangeClipboardChain)

/* user32's SetWindowPos (063's NativeMethods; 029's feedback and hint windows are placed and shown with it) takes seven
   arguments: its procedure, Keyboard.Windows.cs's, is of a type of its own. */
typedef intptr_t (*WindowPosProcedure)(intptr_t, intptr_t, intptr_t, intptr_t, intptr_t, intptr_t, intptr_t);

static WindowPosProcedure windowPosProcedure;

void IdeHost_SetWindowPosProcedure(WindowPosProcedure procedure) { windowPosProcedure = procedure; }

int SetWindowPos(intptr_t window, intptr_t insertAfter, int x, int y, int width, int height, uint32_t flags)
{
	WindowPosProcedure procedure = windowPosProcedure;
	return procedure ? (int)procedure(window, insertAfter, x, y, width, height, flags) : 0;
}

/* user32's ClientToScreen (029's TextView, for a view with no control): the stand-in's views have no window, for which
   Windows answers FALSE and leaves the point as it is. */
int ClientToScreen(intptr_t window, void* point) { return 0; }

/* kernel32's GetLongPathNameW (063's NativeMethods, as the text buffers open a file by its name): Linux has no short
   names, so a path's long name is the path itself, copied where it fits (else the size it needs, as Windows answers). */
uint32_t GetLongPathNameW(const uint16_t* shortPath, uint16_t* longPath, uint32_t size)
{
	uint32_t length = 0;
	if (shortPath == 0)
		return 0;
	while (shortPath[length])
		length++;
	if (longPath == 0 || size <= length)
		return length + 1;
	for (uint32_t i = 0; i <= length; i++)
		longPath[i] = shortPath[i];
	return length;
}
