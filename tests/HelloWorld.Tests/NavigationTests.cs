using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace HelloWorld.Tests
{
	public class NavigationTests
	{
		/// <summary>
		/// Windows message numbers for WM_MOUSEMOVE, WM_LBUTTONDOWN and WM_LBUTTONUP.
		/// </summary>
		private const int Move = 0x200, Down = 0x201, Up = 0x202;

		private static int Mouse(int msg, int x, int y)
		{
			return HelloWorld.mouse_hook_delegate(msg, x, y);
		}

		/// <summary>
		/// Runs the form's protected OnMouseUp by reflection, as a released left button at x,y
		/// would, with no real window input.
		/// </summary>
		private static void Click(HelloWorld plugin, int x, int y)
		{
			typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		private static string[] Commands(Harness host)
		{
			return host.Output.ToString().Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
		}

		private static HelloWorld StartProgram(Harness host)
		{
			HelloWorld plugin = host.Start("_iGO8_EXE_PATH", Path.Combine(Harness.Folder, "NavProgram.exe"), "_iGO8_WND_NAME", "Navigation");
			plugin.CF_pluginShow();
			Assert.False(((Process)Harness.Field(plugin, "igo8_process")).HasExited);
			Assert.True(((Thread)Harness.Field(plugin, "oThread")).IsAlive, host.Errors.ToString());
			// A drag moves the floating button, so a save shows in the config.
			Mouse(Down, 10, 10);
			Mouse(Move, 300, 200);
			Mouse(Up, 300, 200);
			return plugin;
		}

		[Fact]
		public void TheProgramsExitSavesUnhooksAndReturnsToTheMainMenu()
		{
			using (Harness host = new Harness())
			{
				HelloWorld plugin = StartProgram(host);
				((Process)Harness.Field(plugin, "igo8_process")).Kill();
				// Killing the program stands in for it exiting. After the kill the test needs
				// action 1 printed, the dragged x of 260 saved, the hook handle cleared and the
				// drawing thread ended.
				Assert.True(host.WaitFor("CF_systemCommand 1"));
				Assert.Equal("260", host.Get("_iGO8_BUTTON_X"));
				Assert.Equal(System.IntPtr.Zero, Harness.Field(typeof(MouseHook), "hook"));
				// The thread must end within two seconds.
				Assert.True(((Thread)Harness.Field(plugin, "oThread")).Join(2000));
				// Nothing disposed is kept for the next start's igo8_prepare_bb.
				Assert.Null(Harness.Field(plugin, "bb"));

				// The next show starts it again, and the new thread builds a new back buffer.
				host.Output.GetStringBuilder().Clear();
				plugin.CF_pluginShow();
				Thread.Sleep(500);
				// The thread must still be alive after the pause. igo8_thread's catch sits outside
				// its loop, so any exception would have ended it.
				Assert.True(((Thread)Harness.Field(plugin, "oThread")).IsAlive, host.Errors.ToString());
				((Process)Harness.Field(plugin, "igo8_process")).Kill();
				Assert.True(host.WaitFor("CF_systemCommand 1"));
			}
		}

		[Fact]
		public void ClosingThePluginStopsTheDrawingAndSaves()
		{
			using (Harness host = new Harness())
			{
				HelloWorld plugin = StartProgram(host);
				Thread drawing = (Thread)Harness.Field(plugin, "oThread");
				Process program = (Process)Harness.Field(plugin, "igo8_process");
				// Closing must stop the drawing thread within two seconds and save the dragged y
				// of 160.
				plugin.CF_pluginClose();
				Assert.True(drawing.Join(2000));
				Assert.Equal("160", host.Get("_iGO8_BUTTON_Y"));
				// The exit handler must be done before the next test takes the console and the config.
				program.Kill();
				Assert.True(host.WaitFor("CF_systemCommand 1"));
			}
			using (Harness host = new Harness())
			{
				// Closed before it was ever shown.
				HelloWorld plugin = host.Start();
				// Close must also work when no program or thread was ever started, and it leaves
				// the form disposed.
				plugin.CF_pluginClose();
				Assert.True(plugin.IsDisposed);
			}
		}

		[Fact]
		public void TheProgramStartsAtInitOnlyWhenSetToStartWithTheHost()
		{
			using (Harness host = new Harness())
			{
				// Starting the default config path would fail with a Win32Exception, which
				// igo8_start's catch writes into host.Errors. Its absence shows that init made no
				// attempt to start.
				host.Start();
				Assert.DoesNotContain("Win32Exception", host.Errors.ToString());
			}
			using (Harness host = new Harness())
			{
				// With _iGO8_EXE_ONSTATRTUP set, init tries the start and that failure appears.
				host.Start("_iGO8_EXE_ONSTATRTUP", "True");
				Assert.Contains("Win32Exception", host.Errors.ToString());
			}
		}

		[Fact]
		public void APanelClickSendsTheVariantsActionInsideTheEdgesOnly()
		{
			using (Harness host = new Harness())
			{
				// Panels are turned on and the first left slot is set to variant 2, whose action
				// prints as 115.
				HelloWorld plugin = host.Start("_iGO8_FULLSCREEN", "False", "_iGO8_LP_BTN1", "2");
				plugin.CF_pluginShow();
				// LB_1 at 10,20 with an 80x80 icon, scaled by 1.28: 12,25 to 115,128, edges out.
				Click(plugin, 12, 26);
				Click(plugin, 115, 26);
				Click(plugin, 13, 160);
				Assert.DoesNotContain("CF_systemCommand 105", Commands(host));
				// Only this click is inside on both axes. It is the one that prints 105 followed
				// by the variant's 115.
				Click(plugin, 114, 127);
				Assert.Equal(new[] { "CF_systemCommand 105", "CF_systemCommand 115" }, Commands(host));
			}
		}

		[Fact]
		public void AShortPressOnTheFloatingButtonOpensTheMainMenu()
		{
			using (Harness host = new Harness())
			{
				host.Start().CF_pluginShow();
				// A down and an up within two pixels count as a press. Each message is taken, and
				// the up prints 105 then 1.
				Assert.Equal(0, Mouse(Down, 40, 40));
				// A slip of two pixels is no drag.
				Assert.Equal(0, Mouse(Move, 42, 38));
				Assert.Equal(0, Mouse(Up, 42, 38));
				Assert.Equal(new[] { "CF_systemCommand 105", "CF_systemCommand 1" }, Commands(host));
			}
		}

		[Fact]
		public void ALongPressShowsThePanels()
		{
			using (Harness host = new Harness())
			{
				HelloWorld plugin = host.Start();
				plugin.CF_pluginShow();
				Mouse(Down, 40, 40);
				// Held for over a second before release, the up prints only 105 and turns
				// _iGO8_FULLSCREEN off in the config. It also leaves the form 660 high above the
				// bottom panel. Afterwards a press at the old button spot is no longer taken.
				Thread.Sleep(1100);
				Assert.Equal(0, Mouse(Up, 40, 40));
				Assert.Equal(new[] { "CF_systemCommand 105" }, Commands(host));
				Assert.Equal("False", host.Get("_iGO8_FULLSCREEN"));
				Assert.Equal(660, plugin.Height);
				Assert.Equal(1, Mouse(Down, 40, 40));
			}
		}

		[Fact]
		public void ADragMovesTheButtonWithinTheAppAreaAndOpensNothing()
		{
			using (Harness host = new Harness())
			{
				HelloWorld plugin = host.Start();
				plugin.CF_pluginShow();
				Mouse(Down, 40, 40);
				// The button is moved while the button is still down, and the move is taken.
				Assert.Equal(0, Mouse(Move, 500, 400));
				// Centred under the pointer: half of 64 scaled by 1.28 is 40.
				Assert.Equal(460, Harness.Field(plugin, "igo8_button_x"));
				Assert.Equal(360, Harness.Field(plugin, "igo8_button_y"));
				// The pointer counts as at most 1024,768, so the corner stops at 1024 minus 40 and
				// 768 minus 40, which is 984 and 728, with half the button past the edge. The up
				// is passed on, and a drag prints no command.
				Mouse(Move, 2000, 2000);
				Assert.Equal(984, Harness.Field(plugin, "igo8_button_x"));
				Assert.Equal(728, Harness.Field(plugin, "igo8_button_y"));
				Assert.Equal(1, Mouse(Up, 2000, 2000));
				Assert.Empty(Commands(host));
			}
		}

		[Fact]
		public void TheFloatingButtonTakesPressesOnItsEdgesAndNoneOutsideIt()
		{
			using (Harness host = new Harness())
			{
				host.Start().CF_pluginShow();
				// 64 pixels scaled by 1.28 cover 0 to 81, both edges in.
				Assert.Equal(0, Mouse(Down, 81, 81));
				Assert.Equal(0, Mouse(Up, 81, 81));
				// One pixel past the covered 0 to 81 on either axis, a press is not taken.
				Assert.Equal(1, Mouse(Down, 82, 10));
				Assert.Equal(1, Mouse(Down, 10, 82));
			}
		}

		[Fact]
		public void ScalePluginFitsTheAppAreaToTheShownPanels()
		{
			using (Harness host = new Harness())
			{
				HelloWorld plugin = host.Start();
				plugin.CF_pluginShow();
				// In fullscreen the app area is the host's whole 1024 by 768 client area.
				Assert.Equal(new Win32.RECT(0, 0, 1024, 768), Harness.Field(typeof(MouseHook), "mouse_rect"));
				Assert.Equal(768, plugin.Height);
			}
			using (Harness host = new Harness())
			{
				// With panels on, the left edge is 100 times 1.28, which is 128, and the right
				// edge is 1024 minus 128, which is 896.
				HelloWorld plugin = host.Start("_iGO8_FULLSCREEN", "False");
				plugin.CF_pluginShow();
				// 100-pixel panels and the 85-pixel bottom panel, scaled by 1.28.
				Assert.Equal(new Win32.RECT(128, 0, 896, 660), Harness.Field(typeof(MouseHook), "mouse_rect"));
				Assert.Equal(660, plugin.Height);
			}
			using (Harness host = new Harness())
			{
				HelloWorld plugin = host.Start("_iGO8_FULLSCREEN", "False", "_iGO8_RP_SHOW", "False", "_iGO8_BP_SHOW", "False", "_iGO8_LP_BTN1", "2");
				plugin.CF_pluginShow();
				// With only the left panel shown, the area runs from 128 to the right and bottom
				// edges. LB_WBP_1's y of 30 times 1.28 is 38.4, cut to 38.
				Assert.Equal(new Win32.RECT(128, 0, 1024, 768), Harness.Field(typeof(MouseHook), "mouse_rect"));
				// Without the bottom panel the buttons take the LB_WBP_ places: LB_WBP_1 is at y 30.
				Assert.Equal(38, ((c_igo8_button[])Harness.Field(plugin, "igo8_buttons"))[0].pos.top);
			}
		}
	}
}
