using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using centrafuse.Plugins;

namespace HelloWorld
{
	public partial class HelloWorld
	{
		/// <summary>
		/// Starts the navigation program, waits up to ten seconds for its window, scales to that
		/// window's size, hooks the mouse and starts the drawing thread. A failed start is logged.
		/// </summary>
		private void igo8_start()
		{
			oThread = new Thread(igo8_thread_delegate);
			if (!igo8_config_ok)
			{
				return;
			}
			try
			{
				igo8_process = new Process();
				igo8_process.StartInfo.FileName = igo8_exe_path;
				igo8_process.EnableRaisingEvents = true;
				igo8_process.Exited += new EventHandler(igo8_exited);
				igo8_process.Start();

				window = IntPtr.Zero;
				for (int i = 0; i < 100 && window == IntPtr.Zero; i++)
				{
					window = Win32.FindWindow(null, igo8_wnd_name);
					if (window == IntPtr.Zero)
					{
						Thread.Sleep(100);
					}
				}
				Win32.RECT rect;
				Win32.GetWindowRect(window, out rect);
				igo8_dx = rect.right - rect.left;
				igo8_dy = rect.bottom - rect.top;
				ScalePlugin();

				_Handle = this.Handle;
				MouseHook.install_hooks(_Handle, window);
				oThread.Start();
				igo8_start_fl = true;
			}
			catch (Exception ex)
			{
				CFTools.writeError(ex.ToString());
			}
		}

		/// <summary>
		/// The drawing loop: the navigation window in igo8_app_rect, then the side panels and their
		/// buttons, or in fullscreen the floating button, drawn to the back buffer and put on g.
		/// </summary>
		private void igo8_thread()
		{
			try
			{
				while (true)
				{
					if (igo8_prepare_bb_fl)
					{
						igo8_prepare_bb_fl = false;
						igo8_prepare_bb();
					}
					bb.Clear(Color.Black);
					if (igo8_dx != 0 && igo8_dy != 0)
					{
						using (Bitmap screen = new Bitmap(igo8_dx, igo8_dy))
						{
							using (Graphics sg = Graphics.FromImage(screen))
							{
								IntPtr hdc = sg.GetHdc();
								Win32.PrintWindow(window, hdc, 0);
								sg.ReleaseHdc(hdc);
							}
							bb.DrawImage(screen, igo8_app_rect.left, igo8_app_rect.top, igo8_app_rect.right - igo8_app_rect.left, igo8_app_rect.bottom - igo8_app_rect.top);
						}
					}
					if (!igo8_fullscreen)
					{
						if (igo8_lp_show)
						{
							bb.DrawImage(igo8_lp_bitmap, 0, 0, igo8_app_rect.left, igo8_skin_rect.bottom);
						}
						if (igo8_rp_show)
						{
							bb.DrawImage(igo8_rp_bitmap, igo8_app_rect.right, 0, igo8_skin_rect.right - igo8_app_rect.right, igo8_skin_rect.bottom);
						}
						for (int i = 0; i < 8; i++)
						{
							Bitmap icon = igo8_buttons_var[igo8_buttons[i].index].bitmap;
							Win32.RECT pos = igo8_buttons[i].pos;
							if (icon != null)
							{
								bb.DrawImage(icon, pos.left, pos.top, pos.right - pos.left, pos.bottom - pos.top);
							}
						}
					}
					else
					{
						bb.DrawImage(igo8_bitmap, igo8_button_x, igo8_button_y, (int)(igo8_button_dx * igo8_skin_sf_x), (int)(igo8_button_dy * igo8_skin_sf_y));
					}
					g.DrawImage(igo8_bb_bitmap, 0, 0);
					Thread.Sleep(40);
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				CFTools.writeError(ex.ToString());
			}
		}

		private void igo8_process_panel_button(int index)
		{
			base.CF_systemCommand(igo8_buttons_var[index].action);
		}
	}
}
