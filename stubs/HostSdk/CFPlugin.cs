// Stand-in for the host SDK's plug-in form: the host creates it, sets MainForm and calls the
// CF_plugin* methods. Skin controls are real controls placed from /SKIN/<CF_pluginName>/<name>.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using centrafuse.Plugins.CFControls;

namespace centrafuse.Plugins
{
	public class CFPlugin : CFBase
	{
		public string CF_pluginName;
		public string CF_pluginDisplayName;
		public bool CF_pluginIsGUI;
		public bool CF_pluginHasSettings;
		public bool CF_pluginHasBasicSettings;
		public bool CF_pluginPauseAudioFlag;
		public string currentSkin;
		public int pluginDisplay;
		public SkinReader pluginSkinReader;
		private List<Control> skinControls = new List<Control>();

		public CFPlugin()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
		}

		public virtual void CF_pluginInit() { }
		public virtual void CF_localskinsetup() { }
		public virtual void CF_pluginShow() { }
		public virtual void CF_pluginClose() { }
		public virtual DialogResult CF_pluginShowSetup() { return DialogResult.Cancel; }
		public virtual void CF_pluginUpdateLanguageSkin(string lang, string skin) { }
		public virtual void CF_pluginPause() { }
		public virtual void CF_pluginResume() { }
		public virtual void CF_pluginCommand(string command, string param1, string param2) { }
		public virtual string CF_pluginData(string command, string param) { return ""; }

		public void CF_initSkin(string path)
		{
			pluginSkinReader = new SkinReader(path, MainForm);
		}

		/// <summary>The off image is the form's background, which takes its scaled size.</summary>
		public void CF_loadImages(string offImage, string downImage)
		{
			BackgroundImage = new Bitmap(offImage);
			BackgroundImageLayout = ImageLayout.Stretch;
			ClientSize = new Size((int)(BackgroundImage.Width * pluginSkinReader.skinWidthRatio), (int)(BackgroundImage.Height * pluginSkinReader.skinHeightRatio));
		}

		public string CF_getConfigSetting(CF_ConfigSettings setting)
		{
			return hostSetting("/SETTINGS/SETTING[@ID='" + (int)setting + "']");
		}

		public void CF_clearControls()
		{
			foreach (Control control in skinControls)
			{
				Controls.Remove(control);
			}
			skinControls.Clear();
		}

		public void CF_createButton(string name, string text, MouseEventHandler click)
		{
			CF_createButton(name, text, click, null);
		}

		public void CF_createButton(string name, string text, MouseEventHandler click, MouseEventHandler down)
		{
			Button button = new Button();
			button.Text = text;
			button.Click += delegate { click(button, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)); };
			if (down != null)
			{
				button.MouseDown += down;
			}
			place(name, button);
		}

		public void CF_createLabel(string name)
		{
			Label label = new Label();
			label.BackColor = Color.Transparent;
			place(name, label);
		}

		public void CF_createListView(string name, skinListbox list)
		{
			place(name, list);
		}

		/// <summary>Prints the action that the host would carry out.</summary>
		public void CF_systemCommand(CF_Actions action)
		{
			Console.WriteLine("CF_systemCommand " + (int)action);
		}

		private void place(string name, Control control)
		{
			string entry = "/SKIN/" + CF_pluginName + "/" + name + "/";
			control.Name = name;
			control.SetBounds(
				(int)(Convert.ToInt32(pluginSkinReader.readPluginField(entry + "X")) * pluginSkinReader.skinWidthRatio),
				(int)(Convert.ToInt32(pluginSkinReader.readPluginField(entry + "Y")) * pluginSkinReader.skinHeightRatio),
				(int)(Convert.ToInt32(pluginSkinReader.readPluginField(entry + "WIDTH")) * pluginSkinReader.skinWidthRatio),
				(int)(Convert.ToInt32(pluginSkinReader.readPluginField(entry + "HEIGHT")) * pluginSkinReader.skinHeightRatio));
			Controls.Add(control);
			control.BringToFront();
			skinControls.Add(control);
		}
	}
}
