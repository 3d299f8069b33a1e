// Stand-in for the host SDK's settings form: a title, eight setting slots, OK, Cancel and page
// back/forward. The plug-in fills ButtonHandler, ButtonText and ButtonValue in readConfig.
using System;
using System.Windows.Forms;

namespace centrafuse.Plugins
{
	public class CFSetup : CFBase
	{
		public int totalpages;
		public int currentpage;
		public SettingsClickHandler[] ButtonHandler = new SettingsClickHandler[8];
		public string[] ButtonText = new string[8];
		public string[] ButtonValue = new string[8];
		public event EventHandler CFSetup_ok;
		public event EventHandler CFSetup_cancel;
		private Button[] slots = new Button[8];

		public CFSetup()
		{
			Text = "Setup";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new System.Drawing.Size(640, 420);
		}

		public bool CF_showAdvancedSettings
		{
			get { return hostSetting("/SETTINGS/ADVANCED").ToUpper() == "TRUE"; }
		}

		public virtual void readConfig() { }

		public void buildSetup()
		{
			Label title = new Label();
			title.Name = "TITLE";
			title.SetBounds(10, 10, 620, 30);
			Controls.Add(title);
			// Slots 1 to 4 in the left column, 5 to 8 in the right.
			for (int i = 0; i < 8; i++)
			{
				int slot = i;
				slots[i] = addButton("SLOT" + (i + 1), 10 + i / 4 * 315, 50 + i % 4 * 75, 305, 65, delegate { press(slot); });
				// A value is shown as it is: an & in it is no mnemonic.
				slots[i].UseMnemonic = false;
			}
			addButton("PAGEBACK", 10, 360, 100, 50, delegate { turn(-1); }).Text = "<";
			addButton("PAGEFORWARD", 120, 360, 100, 50, delegate { turn(1); }).Text = ">";
			addButton("OK", 420, 360, 100, 50, delegate { if (CFSetup_ok != null) CFSetup_ok(this, EventArgs.Empty); });
			addButton("CANCEL", 530, 360, 100, 50, delegate { if (CFSetup_cancel != null) CFSetup_cancel(this, EventArgs.Empty); });
		}

		public void loadSetupPage()
		{
			readConfig();
			for (int i = 0; i < 8; i++)
			{
				showSlot(i);
				slots[i].Enabled = ButtonHandler[i] != null;
			}
		}

		public void CF_updateButtonText(string name, string text)
		{
			CF_updateText(name, text);
		}

		/// <summary>A True/False slot flips and passes the new bool; any other passes its index.</summary>
		private void press(int slot)
		{
			object value = slot;
			bool state;
			if (bool.TryParse(ButtonValue[slot], out state))
			{
				value = !state;
				ButtonValue[slot] = value.ToString();
			}
			ButtonHandler[slot](ref value);
			showSlot(slot);
		}

		private void showSlot(int slot)
		{
			slots[slot].Text = ButtonText[slot] + Environment.NewLine + ButtonValue[slot];
		}

		private void turn(int step)
		{
			currentpage = Math.Max(1, Math.Min(totalpages, currentpage + step));
			loadSetupPage();
		}

		private Button addButton(string name, int x, int y, int width, int height, EventHandler click)
		{
			Button button = new Button();
			button.Name = name;
			button.SetBounds(x, y, width, height);
			button.Click += click;
			Controls.Add(button);
			return button;
		}
	}
}
