/*
 * Stand-in for user32 on Linux, built into libuser32.so beside the assemblies, where Mono finds
 * "user32.dll". It answers the functions that HelloWorld.Win32 declares so that the plug-in's code
 * runs: a window handle for any non-empty name, a fixed window size, a hook handle, and success
 * for the rest. It draws nothing, hooks nothing and sends no message.
 */
#include <stdint.h>

typedef struct { int32_t left, top, right, bottom; } RECT;

void *FindWindowW(const uint16_t *class_name, const uint16_t *window_name)
{
	return window_name != 0 && window_name[0] != 0 ? (void *)0x1000 : 0;
}

int32_t GetWindowRect(void *window, RECT *rect)
{
	rect->left = 0;
	rect->top = 0;
	rect->right = 800;
	rect->bottom = 480;
	return 1;
}

int32_t PrintWindow(void *window, void *hdc, uint32_t flags)
{
	return 1;
}

void *SetWindowsHookExW(int32_t id, void *proc, void *module, uint32_t thread)
{
	return (void *)0x2000;
}

int32_t UnhookWindowsHookEx(void *hook)
{
	return 1;
}

intptr_t CallNextHookEx(void *hook, int32_t code, intptr_t wparam, intptr_t lparam)
{
	return 0;
}

int32_t ScreenToClient(void *window, void *point)
{
	return 1;
}

int32_t PostMessageW(void *window, uint32_t msg, intptr_t wparam, intptr_t lparam)
{
	return 1;
}
