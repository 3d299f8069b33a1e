// Stand-in for the host program's plug-in SDK (namespace centrafuse.Plugins). The host can't be had,
// so this holds only the members that the plug-in calls, doing their work plainly on Windows Forms.
// The host's own settings are read from host.xml, its texts from Languages/English.xml, both in the
// working folder.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace centrafuse.Plugins
{
	public enum CF_Actions { }

	public enum CF_ConfigSettings { }

	public enum CF_Dialogs { ResultsNoList, FileBrowser, Keyboard, EDIT, MSG_YESNO, MSG }

	public delegate void SettingsClickHandler(ref object value);

	public static class SetupButton
	{
		public const int One = 0;
	}

	/// <summary>An XML file read by XPath, white space kept; a missing node reads as "".</summary>
	public class ConfigReader
	{
		private XmlDocument doc = new XmlDocument();

		public ConfigReader(string path)
		{
			doc.PreserveWhitespace = true;
			doc.Load(path);
		}

		public string readPluginField(string xpath)
		{
			XmlNode node = doc.SelectSingleNode(xpath);
			return node == null ? "" : node.InnerText;
		}
	}

	/// <summary>A skin file, with the host window's size over the skin's size.</summary>
	public class SkinReader : ConfigReader
	{
		public double skinWidthRatio = 1d;
		public double skinHeightRatio = 1d;

		public SkinReader(string path, Form host)
			: base(path)
		{
			if (host != null)
			{
				skinWidthRatio = host.ClientSize.Width / Convert.ToDouble(readPluginField("/SKIN/APPCONFIG/WIDTH"));
				skinHeightRatio = host.ClientSize.Height / Convert.ToDouble(readPluginField("/SKIN/APPCONFIG/HEIGHT"));
			}
		}
	}

	public static class CFTools
	{
		public static void writeError(string message)
		{
			Console.Error.WriteLine(message);
		}

		public static void writeError(string message, string stackTrace)
		{
			Console.Error.WriteLine(message + Environment.NewLine + stackTrace);
		}

		public static void writeModuleLog(string message, string file)
		{
			File.AppendAllText(file, message + Environment.NewLine);
		}
	}

	public static class LanguageReader
	{
		public static string getText(string xpath)
		{
			return new ConfigReader("Languages/English.xml").readPluginField(xpath);
		}
	}

	/// <summary>What the host's plug-in and setup forms share.</summary>
	public class CFBase : Form
	{
		public Form MainForm;
		public ConfigReader pluginConfig;
		public ConfigReader pluginLang;

		internal static string hostSetting(string xpath)
		{
			return new ConfigReader("host.xml").readPluginField(xpath);
		}

		public void CF_loadConfig(string path)
		{
			pluginConfig = new ConfigReader(path);
		}

		public void CF_loadLang(string path)
		{
			pluginLang = new ConfigReader(path);
		}

		public void CF_updateText(string name, string text)
		{
			foreach (Control control in Controls.Find(name, true))
			{
				control.Text = text;
			}
		}

		public DialogResult CF_systemDisplayDialog(CF_Dialogs dialog, string text)
		{
			string result;
			string button;
			return CF_systemDisplayDialog(dialog, text, null, out result, out button);
		}

		public DialogResult CF_systemDisplayDialog(CF_Dialogs dialog, string text, string value, out string result, out string button)
		{
			object data;
			return CF_systemDisplayDialog(dialog, text, value, null, out result, out button, out data, null, true, true, true, true, false, false, 1);
		}

		/// <summary>
		/// A small modal dialog: the message, a text box prefilled with value for the dialogs that
		/// take text, OK and Cancel. result is the text on OK and null otherwise.
		/// </summary>
		public DialogResult CF_systemDisplayDialog(CF_Dialogs dialog, string text, string value, string param, out string result, out string button, out object data, object param2, bool b1, bool b2, bool b3, bool b4, bool b5, bool b6, int n)
		{
			using (Form form = new Form())
			{
				form.Name = dialog.ToString();
				form.Text = dialog.ToString();
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterScreen;
				form.ClientSize = new Size(420, 140);
				Label label = new Label();
				label.Text = text;
				label.SetBounds(10, 10, 400, 40);
				TextBox box = new TextBox();
				box.Name = "TEXT";
				box.Text = value;
				box.SetBounds(10, 55, 400, 25);
				box.Visible = dialog == CF_Dialogs.Keyboard || dialog == CF_Dialogs.EDIT || dialog == CF_Dialogs.FileBrowser;
				Button ok = new Button();
				ok.Name = "OK";
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.SetBounds(220, 95, 90, 35);
				Button cancel = new Button();
				cancel.Name = "CANCEL";
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				cancel.SetBounds(320, 95, 90, 35);
				form.Controls.AddRange(new Control[] { label, box, ok, cancel });
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				DialogResult answer = form.ShowDialog();
				result = answer == DialogResult.OK ? box.Text : null;
				button = answer.ToString();
				data = null;
				return answer;
			}
		}
	}
}
