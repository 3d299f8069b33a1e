using System;
using System.Runtime.InteropServices;

namespace HelloWorld
{
	/// <summary>
	/// The low-level mouse hook. A message inside the app area goes first to the floating button
	/// (HelloWorld.mouse_hook_delegate); one that the button does not take goes on to the
	/// navigation window, with the point mapped from the app area to that window's own pixels.
	/// </summary>
	public static class MouseHook
	{
		private const int WH_MOUSE_LL = 14;
		private const int WM_LBUTTONDOWN = 0x201;
		private const int WM_LBUTTONUP = 0x202;

		private static float mouse_scale_x = 1f;
		private static float mouse_scale_y = 1f;
		private static Win32.RECT mouse_rect;
		private static IntPtr hook;
		private static IntPtr owner;
		private static IntPtr target;
		private static bool button_down;
		// Held here so the collector keeps the callback while the hook is set.
		private static Win32.LowLevelMouseProc hook_proc = mouse_proc;

		public static void set_mouse_scale(float x, float y)
		{
			mouse_scale_x = x;
			mouse_scale_y = y;
		}

		public static void set_mouse_rect(int left, int top, int width, int height)
		{
			mouse_rect = new Win32.RECT(left, top, left + width, top + height);
		}

		/// <summary>
		/// plugin is the window whose client pixels the rect is in; window receives the messages.
		/// </summary>
		public static void install_hooks(IntPtr plugin, IntPtr window)
		{
			owner = plugin;
			target = window;
			hook = Win32.SetWindowsHookEx(WH_MOUSE_LL, hook_proc, Marshal.GetHINSTANCE(typeof(MouseHook).Module), 0);
		}

		public static void uninstall_hooks()
		{
			Win32.UnhookWindowsHookEx(hook);
			hook = IntPtr.Zero;
		}

		private static IntPtr mouse_proc(int nCode, IntPtr wParam, IntPtr lParam)
		{
			if (nCode >= 0)
			{
				Win32.MSLLHOOKSTRUCT info = (Win32.MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(Win32.MSLLHOOKSTRUCT));
				Win32.POINT pt = info.pt;
				Win32.ScreenToClient(owner, ref pt);
				if (pt.x >= mouse_rect.left && pt.x < mouse_rect.right && pt.y >= mouse_rect.top && pt.y < mouse_rect.bottom)
				{
					int msg = wParam.ToInt32();
					if (HelloWorld.mouse_hook_delegate(msg, pt.x, pt.y) == 0)
					{
						return (IntPtr)1;
					}
					if (msg == WM_LBUTTONDOWN || msg == WM_LBUTTONUP)
					{
						button_down = msg == WM_LBUTTONDOWN;
					}
					int x = (int)((pt.x - mouse_rect.left) / mouse_scale_x);
					int y = (int)((pt.y - mouse_rect.top) / mouse_scale_y);
					// wParam carries MK_LBUTTON while the button is held; lParam is y:x.
					Win32.PostMessage(target, msg, (IntPtr)(button_down ? 1 : 0), (IntPtr)((y << 16) | (x & 0xFFFF)));
					return (IntPtr)1;
				}
			}
			return Win32.CallNextHookEx(hook, nCode, wParam, lParam);
		}
	}
}
