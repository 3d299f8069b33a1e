/*
 * Tests that drive the plug-in's setup dialog and its list dialog without a user. Harness.Script
 * takes alternating pairs of a form test and an action on that form, and it is always called
 * before the dialog is shown. Each test then checks what the dialog returned and what ended up in
 * the stored settings or the config file. The form tests are type checks on the dialog, or
 * Harness.Named for the file browser, keyboard and message boxes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using centrafuse.Plugins.CFControls;
using Xunit;

namespace HelloWorld.Tests
{
	public class SetupTests
	{
		/// <summary>
		/// Form tests for the setup dialog and the list dialog, passed to Harness.Script as the
		/// first half of each pair.
		/// </summary>
		private static readonly Func<Form, bool> IsSetup = form => form is Setup;
		private static readonly Func<Form, bool> IsList = form => form is ListDlg;

		/// <summary>
		/// Searches child controls recursively and takes the first match, so it throws if a form
		/// has no LSTMAIN list.
		/// </summary>
		private static skinListbox List(Form form)
		{
			return (skinListbox)form.Controls.Find("LSTMAIN", true)[0];
		}

		/// <summary>
		/// Sets the list selection before pressing the button, because the button acts on that
		/// selection; an index of -1 clears it.
		/// </summary>
		private static Action<Form> Select(int index, string button)
		{
			return form =>
			{
				List(form).SelectedIndex = index;
				Harness.Press(form, button);
			};
		}

		[Fact]
		public void ConfirmedSettingsAreSavedEncodedAndUsedOnTheNextShow()
		{
			using (Harness host = new Harness())
			{
				HelloWorld plugin = host.Start();
				// The second browse and the second keyboard entry are both cancelled, so "Other"
				// is dropped and the first path and name are the ones saved.
				Harness.Script(
					IsSetup, Harness.Pressing("SLOT1"),
					Harness.Named("FileBrowser"), Harness.Type("/opt/nav/nav.exe"),
					IsSetup, Harness.Pressing("SLOT1"),
					Harness.Named("FileBrowser"), Harness.Pressing("CANCEL"),
					IsSetup, Harness.Pressing("SLOT2"),
					Harness.Named("Keyboard"), Harness.Type("Map & Co"),
					IsSetup, Harness.Pressing("SLOT2"),
					Harness.Named("Keyboard"), (Action<Form>)(form => { form.Controls.Find("TEXT", true)[0].Text = "Other"; Harness.Press(form, "CANCEL"); }),
					IsSetup, Harness.Pressing("SLOT5", "OK"),
					Harness.Named("ResultsNoList"), Harness.Pressing("OK"));
				Assert.Equal(DialogResult.OK, plugin.CF_pluginShowSetup());
				Assert.Equal("/opt/nav/nav.exe", host.Get("_iGO8_EXE_PATH"));
				// An ampersand typed on the keyboard is stored encoded.
				Assert.Equal("Map &amp; Co", host.Get("_iGO8_WND_NAME"));
				Assert.Equal("False", host.Get("_iGO8_FULLSCREEN"));
				plugin.CF_pluginShow();
				Assert.Equal(660, plugin.Height);
			}
		}

		[Fact]
		public void NothingIsSavedUnlessTheOverwriteIsConfirmed()
		{
			using (Harness host = new Harness())
			{
				HelloWorld plugin = host.Start();
				// The file's full text is captured so the test can check that cancelling the
				// overwrite prompt leaves it unchanged.
				string before = File.ReadAllText(host.ConfigFile);
				Harness.Script(
					IsSetup, Harness.Pressing("SLOT5", "OK"),
					Harness.Named("ResultsNoList"), Harness.Pressing("CANCEL"),
					IsSetup, Harness.Pressing("CANCEL"));
				Assert.Equal(DialogResult.Cancel, plugin.CF_pluginShowSetup());
				Assert.Equal(before, File.ReadAllText(host.ConfigFile));
			}
		}

		[Fact]
		public void APanelButtonIsPickedFromTheListByName()
		{
			using (Harness host = new Harness())
			{
				HelloWorld plugin = host.Start();
				string shown = null;
				Harness.Script(
					IsSetup, Harness.Pressing("PAGEFORWARD", "SLOT2"),
					IsList, Select(5, "BTNCLOSE"),
					IsSetup, Harness.Pressing("SLOT1"),
					IsList, Select(3, "BTNLOAD"),
					IsSetup, (Action<Form>)(form => { shown = Harness.Text(form, "SLOT1") + "|" + Harness.Text(form, "SLOT2"); Harness.Press(form, "OK"); }),
					Harness.Named("ResultsNoList"), Harness.Pressing("OK"));
				Assert.Equal(DialogResult.OK, plugin.CF_pluginShowSetup());
				// List index 3 is shown as "Media" and saved as "3". Button 2 stays "None" and is
				// saved as "0", because its list was closed rather than loaded, so selecting index
				// 5 had no effect.
				Assert.Equal("Left button 1" + Environment.NewLine + "Media|Left button 2" + Environment.NewLine + "None", shown);
				Assert.Equal("3", host.Get("_iGO8_LP_BTN1"));
				Assert.Equal("0", host.Get("_iGO8_LP_BTN2"));
			}
		}

		private static ListDlg OpenList(Harness host, string entries)
		{
			host.Start();
			ListDlg dialog = new ListDlg(entries);
			// MainForm is set before CF_pluginInit, because the dialog is initialised against the
			// host form.
			dialog.MainForm = host.Main;
			dialog.CF_pluginInit();
			return dialog;
		}

		[Fact]
		public void EntriesAreAddedAtTheEndAndTheSelectedOneEdited()
		{
			using (Harness host = new Harness())
			{
				ListDlg dialog = OpenList(host, "A,B,C");
				string count = null;
				Harness.Script(
					IsList, Harness.Pressing("BTNADD"),
					Harness.Named("EDIT"), Harness.Type("D"),
					IsList, Select(1, "BTNFORWARD"),
					Harness.Named("EDIT"), Harness.Type("Bee"),
					IsList, (Action<Form>)(form => { count = Harness.Text(form, "LBLLISTCOUNT"); Harness.Press(form, "BTNLOAD"); }));
				Assert.Equal(DialogResult.OK, dialog.ShowDialog());
				// After D is added there are four entries, and selected index 1 is counted from
				// one, giving "2/4".
				Assert.Equal("2/4", count);
				Assert.Equal("Bee", dialog.resultData);
				Assert.Equal(1, dialog.resultIndex);
				// resultData follows the current selection, so selecting index 3 yields the added
				// "D".
				List(dialog).SelectedIndex = 3;
				Assert.Equal("D", dialog.resultData);
			}
		}

		[Fact]
		public void RemovingKeepsTheSelectionInTheListAndNeedsOne()
		{
			using (Harness host = new Harness())
			{
				ListDlg dialog = OpenList(host, "A,B,C");
				string afterMiddle = null;
				Harness.Script(
					IsList, Select(1, "BTNDELETE"),
					Harness.Named("MSG_YESNO"), Harness.Pressing("OK"),
					IsList, (Action<Form>)(form => { afterMiddle = dialog.resultData + " " + Harness.Text(form, "LBLLISTCOUNT"); Harness.Press(form, "BTNDELETE"); }),
					Harness.Named("MSG_YESNO"), Harness.Pressing("OK"),
					IsList, Select(-1, "BTNDELETE"),
					Harness.Named("MSG"), Harness.Pressing("OK"),
					IsList, Harness.Pressing("BTNCLOSE"));
				Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
				// After B at index 1 is removed, the selection stays at index 1, which is now C,
				// out of two entries. The second delete then removes C, leaving only A. The third
				// delete has nothing selected, so it brings up a plain MSG box instead.
				Assert.Equal("C 2/2", afterMiddle);
				List(dialog).SelectedIndex = 0;
				Assert.Equal("A", dialog.resultData);
				Assert.Single(List(dialog).Items);
			}
		}

		private static string LastPage(Harness host, string advanced)
		{
			host.SetHost("/SETTINGS/ADVANCED", advanced);
			string page = null;
			Harness.Script(IsSetup, (Action<Form>)(form =>
			{
				// Four page-forwards end on the right-panel page when advanced settings are off,
				// and on the navigation page when they are on.
				Harness.Pressing("PAGEFORWARD", "PAGEFORWARD", "PAGEFORWARD", "PAGEFORWARD")(form);
				page = Harness.Text(form, "TITLE") + "|" + Harness.Text(form, "SLOT1") + "|" + Harness.Text(form, "SLOT5") + "|" + Harness.Text(form, "SLOT6");
				Harness.Press(form, "CANCEL");
			}));
			host.Plugin.CF_pluginShowSetup();
			// Each slot's label and value sit on separate lines, so newlines become "/" to compare
			// everything as one string.
			return page.Replace(Environment.NewLine, "/");
		}

		[Fact]
		public void TheFourthPageShowsOnlyWithAdvancedSettings()
		{
			using (Harness host = new Harness())
			{
				host.Start();
				Assert.Equal("Right panel buttons|Right button 1/None|/|/", LastPage(host, "False"));
				// The stored value is encoded, but the page shows it decoded as "<on>".
				host.Set("LOGEVENTS", "&lt;on&gt;");
				Assert.Equal("Navigation settings|/|Log events/<on>|Start with the host/False", LastPage(host, "True"));
			}
		}

		[Fact]
		public void ASettingWhoseNodeIsMissingIsNotWritten()
		{
			using (Harness host = new Harness())
			{
				// The key is started with a null value, and the null result below shows it stays
				// absent even after SLOT6 is pressed and the settings are saved.
				host.Start("_iGO8_EXE_ONSTATRTUP", null);
				Harness.Script(
					IsSetup, Harness.Pressing("PAGEFORWARD", "PAGEFORWARD", "PAGEFORWARD", "SLOT5", "SLOT6", "OK"),
					Harness.Named("ResultsNoList"), Harness.Pressing("OK"));
				Assert.Equal(DialogResult.OK, host.Plugin.CF_pluginShowSetup());
				Assert.Equal("True", host.Get("LOGEVENTS"));
				Assert.Null(host.Get("_iGO8_EXE_ONSTATRTUP"));
			}
		}
	}
}
