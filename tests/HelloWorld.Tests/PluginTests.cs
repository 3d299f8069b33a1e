using System.IO;
using System.Windows.Forms;
using Xunit;

namespace HelloWorld.Tests
{
	public class PluginTests
	{
		[Fact]
		public void StartUpWritesTheDefaultsAndLoadsSkinAndLanguage()
		{
			using (Harness host = new Harness())
			{
				HelloWorld plugin = host.Start();
				Assert.Equal("Aura", host.Get("SKIN"));
				Assert.Equal("English", host.Get("APPLANG"));
				Assert.Equal("False", host.Get("_iGO8_EXE_ONSTATRTUP"));
				Control button = plugin.Controls.Find("BTN1", false)[0];
				Assert.Equal("Hello", button.Text);
				Assert.Equal(448, button.Left);

				host.Main.Show();
				plugin.CF_pluginShow();
				((Button)button).PerformClick();
				Assert.Equal("CF_systemCommand 11", host.Output.ToString().Trim());
				Assert.Equal(new System.Drawing.Rectangle(0, 0, 1024, 768), plugin.Bounds);
				// The default executable path, one space, is tried and its failure logged.
				Assert.Contains("Win32Exception", host.Errors.ToString());
				plugin.CF_pluginClose();
			}
		}

		[Fact]
		public void SkinAndLanguageFollowTheHostOnlyWhereThePluginHasThem()
		{
			using (Harness host = new Harness())
			{
				Directory.CreateDirectory("plugins/HelloWorld/Skins/Night");
				try
				{
					HelloWorld plugin = host.Start();
					// Neither the host's skin and language nor the stored ones exist: the defaults.
					host.SetHost("/SETTINGS/SETTING[@ID='3']", "Missing");
					host.SetHost("/SETTINGS/SETTING[@ID='25']", "German");
					host.Set("SKIN", "Gone");
					host.Set("APPLANG", "Klingon");
					plugin.LoadSettings();
					Assert.Equal("Onyx WS Night", host.Get("SKIN"));
					Assert.Equal("English", host.Get("APPLANG"));

					// A new skin is taken where it has a folder, a language where it has a file.
					plugin.CF_pluginUpdateLanguageSkin("German", "Night");
					Assert.Equal("Night", host.Get("SKIN"));
					Assert.Equal("English", host.Get("APPLANG"));

					// The host's own skin wins where the plug-in has it.
					host.SetHost("/SETTINGS/SETTING[@ID='3']", "Aura");
					plugin.LoadSettings();
					Assert.Equal("Aura", host.Get("SKIN"));
				}
				finally
				{
					Directory.Delete("plugins/HelloWorld/Skins/Night");
				}
			}
		}

		[Fact]
		public void EventsAreLoggedOnlyWhenLogEventsIsTrue()
		{
			using (Harness host = new Harness())
			{
				host.Start();
				Assert.False(File.Exists(HelloWorld.LogFilePath));
			}
			using (Harness host = new Harness())
			{
				HelloWorld plugin = host.Start("LOGEVENTS", "True");
				plugin.CF_pluginCommand("GO", "a", "b");
				Assert.Equal("", plugin.CF_pluginData("ASK", "c"));
				string log = File.ReadAllText(HelloWorld.LogFilePath);
				Assert.Contains("CF_pluginInit", log);
				Assert.Contains("HelloWorld: CF_pluginCommand: GO a, b", log);
				Assert.Contains("HelloWorld: CF_pluginData: ASK c", log);
			}
		}
	}
}
