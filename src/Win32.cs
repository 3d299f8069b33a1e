/*
 * Declares the user32 calls and the structs they fill. The plug-in uses them to find the
 * navigation window, copy its picture and hook the mouse, then to send clicks on to that window.
 * The structs keep C#'s default sequential layout, so their fields must stay in the order Windows
 * writes them.
 */
using System;
using System.Runtime.InteropServices;

namespace HelloWorld
{
	/// <summary>
	/// The user32 declarations that start, draw and hook the navigation program.
	/// </summary>
	public class Win32
	{
		/// <summary>
		/// Holds edges, not a size: a window 800 wide at left 100 has right 900, and callers take
		/// right minus left for the width.
		/// </summary>
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;

			public RECT(int left, int top, int right, int bottom)
			{
				this.left = left;
				this.top = top;
				this.right = right;
				this.bottom = bottom;
			}
		}

		public struct POINT
		{
			public int x;
			public int y;
		}

		/// <summary>
		/// This is the block that a low-level mouse hook's lParam points to. Only pt is read from
		/// it, and pt is in screen pixels.
		/// </summary>
		public struct MSLLHOOKSTRUCT
		{
			public POINT pt;
			public int mouseData;
			public int flags;
			public int time;
			public IntPtr dwExtraInfo;
		}

		public delegate IntPtr LowLevelMouseProc(int nCode, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll")]
		public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

		/// <summary>
		/// nFlags 0 copies the whole window, frame included, which matches a bitmap sized from
		/// GetWindowRect.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool PrintWindow(IntPtr hWnd, IntPtr hdcBlt, uint nFlags);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr SetWindowsHookEx(int idHook, LowLevelMouseProc lpfn, IntPtr hMod, uint dwThreadId);

		[DllImport("user32.dll")]
		public static extern bool UnhookWindowsHookEx(IntPtr hhk);

		[DllImport("user32.dll")]
		public static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern bool ScreenToClient(IntPtr hWnd, ref POINT lpPoint);

		/// <summary>
		/// Queues the message and returns at once, so the hook callback never waits on the
		/// navigation window.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern bool PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
	}
}
