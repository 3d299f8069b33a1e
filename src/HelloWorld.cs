/*
 * A plugin control for the host application that starts and exits an external program whose
 * executable path and window name come from the plugin's config.xml, and places a draggable
 * floating button plus optional left, right and bottom panels of shortcut buttons around it. The
 * constructor makes sure the config file exists. CF_pluginInit then loads settings, reconciles the
 * skin and language with the host, and builds the button catalogue, and ScalePlugin computes the
 * control and program rectangles from the skin. A mouse-hook callback drives the floating button,
 * while clicks on the panel icons arrive through MouseUp. Layout flags and the button position are
 * written back by igo8_save_settings and re-read by ScalePlugin, so every change must be saved
 * before the layout is recomputed.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using centrafuse.Plugins;

namespace HelloWorld
{
	public partial class HelloWorld : CFPlugin
	{
		/// <summary>
		/// Standard Win32 mouse message codes (mouse move, left button down, left button up),
		/// compared against the msg argument of igo8_mouse_handler.
		/// </summary>
		private const int WM_MOUSEMOVE = 0x200;
		private const int WM_LBUTTONDOWN = 0x201;
		private const int WM_LBUTTONUP = 0x202;

		/// <summary>
		/// Host setting identifiers passed to CF_getConfigSetting, so LoadSettings can compare the
		/// host's skin and language with the plugin's own config.
		/// </summary>
		private const CF_ConfigSettings SettingSkin = (CF_ConfigSettings)3;
		private const CF_ConfigSettings SettingLanguage = (CF_ConfigSettings)25;

		/// <summary>
		/// Host actions sent through CF_systemCommand or stored in the panel catalogue; ActionNone
		/// marks a catalogue slot that has no icon and cannot be clicked.
		/// </summary>
		private const CF_Actions ActionMainMenu = (CF_Actions)1;
		private const CF_Actions ActionMedia = (CF_Actions)2;
		private const CF_Actions ActionRadio = (CF_Actions)3;
		private const CF_Actions ActionDvd = (CF_Actions)5;
		private const CF_Actions ActionBtn1 = (CF_Actions)11;
		private const CF_Actions ActionStandby = (CF_Actions)100;
		private const CF_Actions ActionButtonClick = (CF_Actions)105;
		private const CF_Actions ActionSettings = (CF_Actions)108;
		private const CF_Actions ActionShutdown = (CF_Actions)110;
		private const CF_Actions ActionPhone = (CF_Actions)115;
		private const CF_Actions ActionGeneric = (CF_Actions)119;
		private const CF_Actions ActionMusic = (CF_Actions)128;
		private const CF_Actions ActionVideos = (CF_Actions)129;
		private const CF_Actions ActionPhotos = (CF_Actions)130;
		private const CF_Actions ActionIpod = (CF_Actions)131;
		private const CF_Actions ActionWebLink = (CF_Actions)996;
		private const CF_Actions ActionNone = (CF_Actions)999;

		/// <summary>
		/// Static, so it is shared by every instance; each constructor overwrites it with the same
		/// path.
		/// </summary>
		public static string LogFilePath;
		/// <summary>
		/// Both delegates are created in the constructor and bound to this instance's
		/// igo8_mouse_handler and igo8_thread.
		/// </summary>
		public static mouse_handler_delegate mouse_hook_delegate;
		public static ThreadStart igo8_thread_delegate;
		/// <summary>
		/// Press length in milliseconds that separates a short press of the floating button from a
		/// long press.
		/// </summary>
		private static double c_igo8_presstime = 1000d;
		/// <summary>
		/// Height of the bottom panel in unscaled skin pixels; ScalePlugin multiplies it by
		/// igo8_skin_sf_y.
		/// </summary>
		private static int c_igo8_bp_height = 85;

		private string PluginName;
		private string PluginPath;
		private string PluginPathSkins;
		private string PluginPathLanguages;
		private string PluginPathIcons;
		private string ConfigurationFile;
		private string ConfigSection;
		private string LanguageSection;
		private string LogFile;
		private int ImageFolderIndex;
		private int ImageEmptyIndex;
		private string language;
		/// <summary>
		/// True only when both the executable path and the window name read in igo8_init are
		/// non-empty.
		/// </summary>
		private bool igo8_config_ok;
		/// <summary>
		/// Cleared by igo8_init and igo8_exited; CF_pluginShow calls igo8_start only while it is
		/// false.
		/// </summary>
		private bool igo8_start_fl;
		/// <summary>
		/// Set by ScalePlugin each time the rectangles are recomputed; igo8_prepare_bb sizes the
		/// back buffer from igo8_skin_rect.
		/// </summary>
		private bool igo8_prepare_bb_fl;
		private IntPtr _Handle;
		private IntPtr window;
		private Graphics g;
		private Graphics bb;
		private bool igo8_fullscreen;
		private bool igo8_lp_show;
		private bool igo8_rp_show;
		private bool igo8_bp_show;
		/// <summary>
		/// Skin width and height ratios copied from the skin reader; every skin coordinate is
		/// multiplied by these.
		/// </summary>
		private double igo8_skin_sf_x;
		private double igo8_skin_sf_y;
		/// <summary>
		/// igo8_skin_rect is the control's own area; igo8_app_rect is what remains after the
		/// visible panels are removed in windowed mode.
		/// </summary>
		private Win32.RECT igo8_skin_rect;
		private Win32.RECT igo8_app_rect;
		/// <summary>
		/// Divisors for calc_scale_factor; while either is 0 the mouse scale stays at 1.
		/// </summary>
		private int igo8_dx;
		private int igo8_dy;
		private float igo8_scale_x;
		private float igo8_scale_y;
		private Thread oThread;
		private string igo8_exe_path;
		private string igo8_wnd_name;
		private Bitmap igo8_bitmap;
		private Bitmap igo8_lp_bitmap;
		private Bitmap igo8_rp_bitmap;
		private Bitmap igo8_bb_bitmap;
		/// <summary>
		/// Top-left of the floating button in control pixels; igo8_button_dx and igo8_button_dy
		/// hold the unscaled bitmap size.
		/// </summary>
		private int igo8_button_x;
		private int igo8_button_y;
		private int igo8_button_dx;
		private int igo8_button_dy;
		/// <summary>
		/// Point where the left button went down, used to tell a drag from a click.
		/// </summary>
		private int igo8_press_x;
		private int igo8_press_y;
		private bool igo8_button_pressed;
		/// <summary>
		/// Set when a press has turned into a drag, so the release that follows triggers no action.
		/// </summary>
		private bool igo8_button_ignore;
		private int igo8_debug_ctr;
		private Process igo8_process;
		private DateTime igo8_btn_down_time;
		private DateTime igo8_btn_up_time;
		/// <summary>
		/// Catalogue of assignable panel buttons, indexed by the numbers stored in the _iGO8_LP_BTN
		/// and _iGO8_RP_BTN config fields.
		/// </summary>
		private c_igo8_panel_button[] igo8_buttons_var;
		/// <summary>
		/// The eight panel slots: indexes 0 to 3 are the left panel and 4 to 7 the right panel.
		/// </summary>
		private c_igo8_button[] igo8_buttons;

		/// <summary>
		/// Sets paths and initial flags, hooks up the key and mouse events, and finally creates the
		/// config file if needed. AddConfigXml is called last because it relies on ConfigFilePath,
		/// which needs PluginPath to be set.
		/// </summary>
		public HelloWorld()
		{
			PluginName = "HelloWorld";
			PluginPath = "plugins/" + PluginName + "/";
			PluginPathSkins = PluginPath + "Skins/";
			PluginPathLanguages = PluginPath + "Languages/";
			PluginPathIcons = PluginPath + "Icons/";
			ConfigurationFile = "config.xml";
			ConfigSection = "/APPCONFIG/";
			LanguageSection = "/APPLANG/HELLOWORLD/";
			LogFile = "helloworld.log";
			ImageFolderIndex = 0;
			ImageEmptyIndex = 1;

			// The log file lives under the local application-data folder, in the same plugin
			// folder as the config file.
			LogFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Centrafuse/plugins/";
			LogFilePath = LogFilePath + PluginName + "/" + LogFile;

			igo8_bp_show = false;
			igo8_rp_show = false;
			igo8_lp_show = false;
			igo8_bb_bitmap = null;
			bb = null;
			g = null;
			igo8_prepare_bb_fl = false;
			// Bound here because both handlers are instance methods, while the fields that hold
			// them are static.
			igo8_thread_delegate = new ThreadStart(igo8_thread);
			mouse_hook_delegate = new mouse_handler_delegate(igo8_mouse_handler);
			igo8_start_fl = false;
			igo8_config_ok = false;
			igo8_dy = 0;
			igo8_dx = 0;
			igo8_scale_y = 1f;
			igo8_scale_x = 1f;
			igo8_button_y = 0;
			igo8_button_x = 0;
			igo8_button_ignore = false;
			igo8_button_pressed = false;
			igo8_fullscreen = true;
			igo8_debug_ctr = 0;

			// Host plugin flags: no audio pause, a GUI plugin that offers both settings pages.
			CF_pluginPauseAudioFlag = false;
			CF_pluginName = "HELLOWORLD";
			this.CF_pluginIsGUI = true;
			this.CF_pluginHasSettings = true;
			this.CF_pluginHasBasicSettings = true;
			this.MouseUp += new MouseEventHandler(HelloWorld_MouseUp);
			this.KeyDown += new KeyEventHandler(HelloWorld_KeyDown);

			AddConfigXml();
		}

		/// <summary>
		/// Built on every read from the local application-data folder and PluginPath, e.g.
		/// .../plugins/HelloWorld/config.xml.
		/// </summary>
		private string ConfigFilePath
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Centrafuse/" + PluginPath + ConfigurationFile; }
		}

		/// <summary>
		/// Loads the file, replaces one node's text with the HTML-encoded value and saves it. A
		/// node path that matches nothing makes SelectSingleNode return null, which throws before
		/// the save.
		/// </summary>
		private static void WriteConfigField(string configPath, string node, string value)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(configPath);
			doc.SelectSingleNode(node).InnerText = HttpUtility.HtmlEncode(value);
			doc.Save(configPath);
		}

		/// <summary>
		/// Reconciles the skin and language stored in the plugin config with the host's settings,
		/// reloads the config after each write so pluginConfig reflects the file, then loads the
		/// language file and rebuilds the controls.
		/// </summary>
		public void LoadSettings()
		{
			string configPath = ConfigFilePath;
			base.CF_loadConfig(configPath);

			WriteLog("startup");
			WriteLog("Loaded settings");

			// Names are compared case-insensitively after trimming. If they differ, the host's
			// skin is adopted when its folder exists; otherwise the stored skin is kept when its
			// folder exists, and only when neither exists is the fallback name written.
			if (base.CF_getConfigSetting(SettingSkin).Trim().ToUpper() != pluginConfig.readPluginField("/APPCONFIG/SKIN").Trim().ToUpper())
			{
				if (Directory.Exists(PluginPathSkins + base.CF_getConfigSetting(SettingSkin)))
				{
					WriteConfigField(configPath, "/APPCONFIG/SKIN", base.CF_getConfigSetting(SettingSkin));
				}
				else if (!Directory.Exists(PluginPathSkins + pluginConfig.readPluginField("/APPCONFIG/SKIN")))
				{
					// Neither the host's skin folder nor the stored one exists, so the fixed
					// fallback skin name is stored.
					WriteConfigField(configPath, "/APPCONFIG/SKIN", "Onyx WS Night");
				}
				// Reloaded even when nothing was written, so pluginConfig always matches the file
				// on disk.
				base.CF_loadConfig(configPath);
			}
			else if (!Directory.Exists(PluginPathSkins + pluginConfig.readPluginField("/APPCONFIG/SKIN")))
			{
				WriteConfigField(configPath, "/APPCONFIG/SKIN", "Onyx WS Night");
				base.CF_loadConfig(configPath);
			}

			// Read back after the reloads, so currentSkin is always the value actually saved.
			currentSkin = pluginConfig.readPluginField("/APPCONFIG/SKIN");

			// Same reconciliation as for the skin, except that a language counts as present when
			// its .xml file exists, and "English" is the fallback.
			if (base.CF_getConfigSetting(SettingLanguage).Trim().ToUpper() != pluginConfig.readPluginField("/APPCONFIG/APPLANG").Trim().ToUpper())
			{
				if (File.Exists(PluginPathLanguages + base.CF_getConfigSetting(SettingLanguage) + ".xml"))
				{
					WriteConfigField(configPath, "/APPCONFIG/APPLANG", base.CF_getConfigSetting(SettingLanguage));
				}
				else if (!File.Exists(PluginPathLanguages + pluginConfig.readPluginField("/APPCONFIG/APPLANG") + ".xml"))
				{
					WriteConfigField(configPath, "/APPCONFIG/APPLANG", "English");
				}
				base.CF_loadConfig(configPath);
			}
			else if (!File.Exists(PluginPathLanguages + pluginConfig.readPluginField("/APPCONFIG/APPLANG") + ".xml"))
			{
				WriteConfigField(configPath, "/APPCONFIG/APPLANG", "English");
				base.CF_loadConfig(configPath);
			}

			// Loaded only after reconciliation, so the file read is the one whose existence was
			// just checked or written as the fallback.
			base.CF_loadLang(PluginPathLanguages + pluginConfig.readPluginField("/APPCONFIG/APPLANG") + ".xml");

			CF_pluginDisplayName = "iGO8";
			// Rebuilds the controls with the final skin; this also runs ScalePlugin.
			CF_localskinsetup();
		}

		/// <summary>
		/// Runs LoadSettings before igo8_init because igo8_init reads currentSkin and the language
		/// strings. Any exception is logged and initialisation stops at that point.
		/// </summary>
		public override void CF_pluginInit()
		{
			try
			{
				LoadSettings();
				igo8_init();
				WriteLog("CF_pluginInit");
				// Compared upper-cased, so any casing of "true" starts the program here; otherwise
				// the first CF_pluginShow starts it.
				if (pluginConfig.readPluginField("/APPCONFIG/_iGO8_EXE_ONSTATRTUP").ToUpper() == "TRUE")
				{
					igo8_start();
				}
			}
			catch (Exception ex)
			{
				CFTools.writeError(ex.ToString());
			}
		}

		/// <summary>
		/// Recreates the skin, images and BTN1 from scratch each time it is called, then recomputes
		/// the layout.
		/// </summary>
		public override void CF_localskinsetup()
		{
			WriteLog("CF_localskinsetup");
			try
			{
				// Clearing first keeps repeated calls from LoadSettings from adding BTN1 again.
				base.CF_clearControls();
				string skinPath = PluginPathSkins + currentSkin;
				base.CF_initSkin(skinPath + "/skin.xml");
				base.CF_loadImages(skinPath + "/HelloWorld_off.png", skinPath + "/HelloWorld_down.png");
				base.CF_createButton("BTN1", TranslateText("BTN1"), new MouseEventHandler(BTN1_Click));
				ScalePlugin();
			}
			catch (Exception ex)
			{
				CFTools.writeError(ex.ToString());
			}
		}

		public override void CF_pluginClose()
		{
			WriteLog("CF_pluginClose");
			// The thread exists only once igo8_start has run (first show, or init with start-up on).
			if (oThread != null)
			{
				oThread.Abort();
				// Abort only asks; the wait makes sure the worker has stopped drawing.
				if (oThread.IsAlive)
				{
					oThread.Join();
				}
			}
			// Position and panel flags are written before Dispose so they persist to the next
			// session.
			igo8_save_settings();
			this.Dispose();
		}

		/// <summary>
		/// When no panel is visible, the bottom panel is switched on and fullscreen is entered,
		/// which saves and rescales; otherwise only the layout is recomputed.
		/// </summary>
		public override void CF_pluginShow()
		{
			WriteLog("CF_pluginShow");
			this.Visible = true;
			if (!igo8_lp_show && !igo8_rp_show && !igo8_bp_show)
			{
				igo8_bp_show = true;
				igo8_toggle_fullscreen(true);
			}
			else
			{
				ScalePlugin();
			}
			if (!igo8_start_fl)
			{
				igo8_start();
			}
		}

		/// <summary>
		/// Writes the new language and skin only when their file or folder exists, then lets
		/// LoadSettings reconcile them with the host again.
		/// </summary>
		public override void CF_pluginUpdateLanguageSkin(string lang, string skin)
		{
			WriteLog("CF_pluginUpdateLanguageSkin");
			language = lang;
			string configPath = ConfigFilePath;
			if (File.Exists(PluginPathLanguages + lang + ".xml"))
			{
				WriteConfigField(configPath, "/APPCONFIG/APPLANG", language);
			}
			if (Directory.Exists(PluginPathSkins + skin))
			{
				WriteConfigField(configPath, "/APPCONFIG/SKIN", skin);
			}
			LoadSettings();
		}

		public override DialogResult CF_pluginShowSetup()
		{
			WriteLog("CF_pluginShowSetup");
			// Cancel is returned if anything throws before the dialog returns.
			DialogResult result = DialogResult.Cancel;
			try
			{
				Setup setup = new Setup();
				setup.MainForm = base.MainForm;
				setup.setupSection();
				result = setup.ShowDialog();
				// Settings are reloaded only when the dialog was confirmed.
				if (result == DialogResult.OK)
				{
					LoadSettings();
				}
				setup.Dispose();
			}
			catch (Exception ex)
			{
				CFTools.writeError(ex.ToString());
			}
			return result;
		}

		public override void CF_pluginPause()
		{
			WriteLog("CF_pluginPause");
		}

		public override void CF_pluginResume()
		{
			WriteLog("CF_pluginResume");
		}

		/// <summary>
		/// Commands are only logged; none is acted on.
		/// </summary>
		public override void CF_pluginCommand(string command, string param1, string param2)
		{
			WriteLog("HelloWorld: CF_pluginCommand: " + command + " " + param1 + ", " + param2);
		}

		public override string CF_pluginData(string command, string param)
		{
			WriteLog("HelloWorld: CF_pluginData: " + command + " " + param);
			// Returns an empty string for every command.
			return "";
		}

		/// <summary>
		/// Hook callback for mouse messages routed through mouse_hook_delegate. Returning 0 means
		/// the message was consumed by the floating button; 1 lets it pass on. Outside fullscreen
		/// the button is not active, so every message passes.
		/// </summary>
		public int igo8_mouse_handler(int msg, int x, int y)
		{
			if (!igo8_fullscreen)
			{
				return 1;
			}

			// Once the button is pressed, every message is handled by the button wherever the
			// pointer is, so a drag can leave the button's rectangle.
			bool wasPressed = igo8_button_pressed;
			if (!wasPressed)
			{
				// Hit test against the scaled button: with igo8_button_x 100, a width of 64 and a
				// ratio of 1.5, x from 100 to 196 is inside; anything outside passes through with
				// 1.
				if (x < igo8_button_x
					|| y < igo8_button_y
					|| x > (int)(igo8_button_dx * igo8_skin_sf_x) + igo8_button_x
					|| y > (int)(igo8_button_dy * igo8_skin_sf_y) + igo8_button_y)
				{
					return 1;
				}
			}

			switch (msg)
			{
				case WM_MOUSEMOVE:
					if (wasPressed)
					{
						// A move of more than 2 pixels from the press point turns the press into a
						// drag, so the following release neither opens the main menu nor toggles
						// the panels.
						if (Math.Abs(igo8_press_x - x) > 2 || Math.Abs(igo8_press_y - y) > 2)
						{
							igo8_button_ignore = true;
						}
						// Centres the button under the pointer: width 64 at ratio 1.5 gives a half
						// width of 48, so x 300 puts igo8_button_x at 252; if the app rectangle's
						// right edge is 280, the centre 300 is past it, so x is clamped to 232.
						int halfWidth = (int)(igo8_button_dx * 0.5 * igo8_skin_sf_x);
						int halfHeight = (int)(igo8_button_dy * 0.5 * igo8_skin_sf_y);
						igo8_button_x = x - halfWidth;
						igo8_button_y = y - halfHeight;
						if (igo8_button_x + halfWidth > igo8_app_rect.right)
						{
							igo8_button_x = igo8_app_rect.right - halfWidth;
						}
						if (igo8_button_y + halfHeight > igo8_app_rect.bottom)
						{
							igo8_button_y = igo8_app_rect.bottom - halfHeight;
						}
					}
					// Moves inside the button are consumed even when it is not pressed.
					return 0;

				case WM_LBUTTONDOWN:
					// The press time is stored so the release can tell a short press from a long
					// one, and the press point so a move can tell a drag.
					igo8_btn_down_time = DateTime.Now;
					igo8_press_x = x;
					igo8_press_y = y;
					igo8_button_pressed = true;
					igo8_button_ignore = false;
					return 0;

				case WM_LBUTTONUP:
					// A release only acts when the press was not turned into a drag; it then
					// clears the press state before acting.
					igo8_btn_up_time = DateTime.Now;
					if (igo8_button_pressed && !igo8_button_ignore)
					{
						TimeSpan pressDuration = igo8_btn_up_time - igo8_btn_down_time;
						base.CF_systemCommand(ActionButtonClick);
						igo8_button_pressed = false;
						igo8_button_ignore = false;
						// With the 1000 ms threshold, a 1200 ms press leaves fullscreen, while a
						// 300 ms press opens the main menu.
						if (pressDuration.TotalMilliseconds > c_igo8_presstime)
						{
							igo8_toggle_fullscreen(false);
						}
						else
						{
							base.CF_systemCommand(ActionMainMenu);
						}
						return 0;
					}
					// After a drag or a stray release the state is reset and the message passes
					// on.
					igo8_button_pressed = false;
					return 1;
			}
			// Any other message inside the button passes on.
			return 1;
		}

		/// <summary>
		/// Reads LOGEVENTS on every call. A missing config or a value that is not "true" or "false"
		/// makes bool.Parse throw, and the message is silently dropped.
		/// </summary>
		private void WriteLog(string msg)
		{
			try
			{
				if (bool.Parse(pluginConfig.readPluginField("/APPCONFIG/LOGEVENTS")))
				{
					CFTools.writeModuleLog(msg, LogFilePath);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Creates the plugin data folder and writes the whole default config when the file is
		/// missing or has no _iGO8_PANEL_VARIANT_N node. If loading an existing file throws, the
		/// outer catch logs it and nothing is written.
		/// </summary>
		private void AddConfigXml()
		{
			try
			{
				string configPath = ConfigFilePath;
				string pluginDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Centrafuse/plugins/" + PluginName;
				if (!Directory.Exists(pluginDataPath))
				{
					Directory.CreateDirectory(pluginDataPath);
				}

				bool writeDefaults = false;
				if (!File.Exists(configPath))
				{
					writeDefaults = true;
				}
				else
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(configPath);
					try
					{
						// A missing node makes SelectSingleNode return null, so reading InnerText
						// throws and the inner catch marks the file for rewriting.
						if (doc.SelectSingleNode("/APPCONFIG/_iGO8_PANEL_VARIANT_N").InnerText == null)
						{
							writeDefaults = true;
						}
					}
					catch (Exception)
					{
						writeDefaults = true;
					}
				}

				if (writeDefaults)
				{
					// The whole file is replaced, so any values it held before are lost.
					new FileStream(configPath, FileMode.Create, FileAccess.Write, FileShare.Write).Close();
					StreamWriter writer = new StreamWriter(configPath, false, Encoding.ASCII);
					writer.Write(
						"<APPCONFIG>\r\n" +
						"    <SKIN>Aura</SKIN>\r\n" +
						"    <APPLANG>English</APPLANG>\r\n" +
						"    <LOGEVENTS>False</LOGEVENTS>\r\n" +
						"    <_iGO8_EXE_PATH> </_iGO8_EXE_PATH>\r\n" +
						"    <_iGO8_EXE_ONSTATRTUP>False</_iGO8_EXE_ONSTATRTUP>\r\n" +
						"    <_iGO8_WND_NAME> </_iGO8_WND_NAME>\r\n" +
						"    <_iGO8_FULLSCREEN>True</_iGO8_FULLSCREEN>\r\n" +
						"    <_iGO8_BUTTON_X>0</_iGO8_BUTTON_X>\r\n" +
						"    <_iGO8_BUTTON_Y>0</_iGO8_BUTTON_Y>\r\n" +
						"    <_iGO8_PANEL_VARIANT_N>15</_iGO8_PANEL_VARIANT_N>\r\n" +
						"    <_iGO8_LP_SHOW>True</_iGO8_LP_SHOW>\r\n" +
						"    <_iGO8_RP_SHOW>True</_iGO8_RP_SHOW>\r\n" +
						"    <_iGO8_BP_SHOW>True</_iGO8_BP_SHOW>\r\n" +
						"    <_iGO8_LP_BTN1>0</_iGO8_LP_BTN1>\r\n" +
						"    <_iGO8_LP_BTN2>0</_iGO8_LP_BTN2>\r\n" +
						"    <_iGO8_LP_BTN3>0</_iGO8_LP_BTN3>\r\n" +
						"    <_iGO8_LP_BTN4>0</_iGO8_LP_BTN4>\r\n" +
						"    <_iGO8_RP_BTN1>0</_iGO8_RP_BTN1>\r\n" +
						"    <_iGO8_RP_BTN2>0</_iGO8_RP_BTN2>\r\n" +
						"    <_iGO8_RP_BTN3>0</_iGO8_RP_BTN3>\r\n" +
						"    <_iGO8_RP_BTN4>0</_iGO8_RP_BTN4>\r\n" +
						"</APPCONFIG>\r\n");
					writer.Close();
				}
			}
			catch (Exception ex)
			{
				CFTools.writeError(ex.Message, ex.StackTrace);
			}
		}

		/// <summary>
		/// Looks the key up under LanguageSection. An empty result returns the key itself, and a
		/// literal backslash-n in the translation becomes a real newline.
		/// </summary>
		private string TranslateText(string text)
		{
			string translated = pluginLang.readPluginField(LanguageSection + text);
			if (translated == "")
			{
				return text;
			}
			return translated.Replace("\\n", "\n");
		}

		/// <summary>
		/// Reads the layout flags from the config and computes the control and program rectangles,
		/// then the eight panel button rectangles. It expects igo8_init to have created
		/// igo8_buttons, igo8_buttons_var and the panel bitmaps; any exception is only logged.
		/// </summary>
		private void ScalePlugin()
		{
			WriteLog("ScalePlugin");
			try
			{
				// The flags come from pluginConfig, which is why igo8_toggle_fullscreen saves
				// before calling this.
				igo8_fullscreen = Convert.ToBoolean(pluginConfig.readPluginField("APPCONFIG/_iGO8_FULLSCREEN"));
				igo8_lp_show = Convert.ToBoolean(pluginConfig.readPluginField("APPCONFIG/_iGO8_LP_SHOW"));
				igo8_rp_show = Convert.ToBoolean(pluginConfig.readPluginField("APPCONFIG/_iGO8_RP_SHOW"));
				igo8_bp_show = Convert.ToBoolean(pluginConfig.readPluginField("APPCONFIG/_iGO8_BP_SHOW"));

				string skinFile = PluginPathSkins + currentSkin + "/skin.xml";
				igo8_skin_sf_x = pluginSkinReader.skinWidthRatio;
				igo8_skin_sf_y = pluginSkinReader.skinHeightRatio;

				int skinWidth = 0;
				int skinHeight = 0;
				// Without a skin.xml both sizes stay 0, so both rectangles become empty.
				if (File.Exists(skinFile))
				{
					XmlDocument skinDoc = new XmlDocument();
					skinDoc.Load(skinFile);
					skinWidth = Convert.ToInt32(skinDoc.SelectSingleNode("/SKIN/APPCONFIG/WIDTH").InnerText);
					skinHeight = Convert.ToInt32(skinDoc.SelectSingleNode("/SKIN/APPCONFIG/HEIGHT").InnerText);
				}

				igo8_skin_rect.left = 0;
				igo8_skin_rect.top = 0;
				igo8_skin_rect.right = (int)(igo8_skin_sf_x * skinWidth);
				igo8_skin_rect.bottom = (int)(igo8_skin_sf_y * skinHeight);
				igo8_app_rect = igo8_skin_rect;

				// Panels only take space in windowed mode. E.g. a skin width of 800 at ratio 1.25
				// gives right 1000; 80-pixel side panels move left to 100 and right to 900, and
				// the bottom panel removes (int)(85 × ratio_y) from both bottoms.
				if (!igo8_fullscreen)
				{
					if (igo8_lp_show)
					{
						igo8_app_rect.left = (int)(igo8_lp_bitmap.Width * igo8_skin_sf_x) + igo8_app_rect.left;
					}
					if (igo8_rp_show)
					{
						igo8_app_rect.right = igo8_app_rect.right - (int)(igo8_rp_bitmap.Width * igo8_skin_sf_x);
					}
					if (igo8_bp_show)
					{
						igo8_app_rect.bottom = igo8_app_rect.bottom - (int)(igo8_skin_sf_y * c_igo8_bp_height);
						igo8_skin_rect.bottom = igo8_skin_rect.bottom - (int)(igo8_skin_sf_y * c_igo8_bp_height);
					}
				}
				// The control keeps the full skin width but is shortened by the bottom panel.
				base.SetBounds(0, 0, igo8_skin_rect.right, igo8_skin_rect.bottom, BoundsSpecified.All);

				// Hands the new app rectangle to the mouse hook before the back buffer is flagged
				// for rebuilding.
				calc_scale_factor();
				igo8_prepare_bb_fl = true;

				// Each slot's catalogue index comes from the config; an index with no catalogue
				// entry makes the loop below throw.
				igo8_buttons[0].index = Convert.ToInt32(pluginConfig.readPluginField("APPCONFIG/_iGO8_LP_BTN1"));
				igo8_buttons[1].index = Convert.ToInt32(pluginConfig.readPluginField("APPCONFIG/_iGO8_LP_BTN2"));
				igo8_buttons[2].index = Convert.ToInt32(pluginConfig.readPluginField("APPCONFIG/_iGO8_LP_BTN3"));
				igo8_buttons[3].index = Convert.ToInt32(pluginConfig.readPluginField("APPCONFIG/_iGO8_LP_BTN4"));
				igo8_buttons[4].index = Convert.ToInt32(pluginConfig.readPluginField("APPCONFIG/_iGO8_RP_BTN1"));
				igo8_buttons[5].index = Convert.ToInt32(pluginConfig.readPluginField("APPCONFIG/_iGO8_RP_BTN2"));
				igo8_buttons[6].index = Convert.ToInt32(pluginConfig.readPluginField("APPCONFIG/_iGO8_RP_BTN3"));
				igo8_buttons[7].index = Convert.ToInt32(pluginConfig.readPluginField("APPCONFIG/_iGO8_RP_BTN4"));

				// Button positions are read from different skin nodes depending on whether the
				// bottom panel is shown.
				string leftPrefix;
				string rightPrefix;
				if (igo8_bp_show)
				{
					leftPrefix = "LB_";
					rightPrefix = "RB_";
				}
				else
				{
					leftPrefix = "LB_WBP_";
					rightPrefix = "RB_WBP_";
				}

				// i below 4 uses the left prefix, the rest the right one; e.g. i = 5 reads RB_2
				// (or RB_WBP_2) X and Y.
				for (int i = 0; i < 8; i++)
				{
					string prefix = i < 4 ? leftPrefix : rightPrefix;
					int number = i % 4 + 1;
					int buttonX = int.Parse(pluginSkinReader.readPluginField("/SKIN/HELLOWORLD/BUTTONS/" + prefix + number.ToString() + "/X"));
					int buttonY = int.Parse(pluginSkinReader.readPluginField("/SKIN/HELLOWORLD/BUTTONS/" + prefix + number.ToString() + "/Y"));
					int index = igo8_buttons[i].index;
					Bitmap icon = igo8_buttons_var[index].bitmap;
					// Slots whose catalogue entry has no bitmap get a zero rectangle, which the
					// strict comparisons in igo8_mouse_panel_handler never match.
					if (icon != null)
					{
						igo8_buttons[i].pos = new Win32.RECT(
							(int)(igo8_skin_sf_x * buttonX),
							(int)(igo8_skin_sf_y * buttonY),
							(int)((icon.Width + buttonX) * igo8_skin_sf_x),
							(int)((icon.Height + buttonY) * igo8_skin_sf_y));
					}
					else
					{
						igo8_buttons[i].pos = new Win32.RECT(0, 0, 0, 0);
					}
				}
			}
			catch (Exception ex)
			{
				CFTools.writeError(ex.ToString());
			}
		}

		/// <summary>
		/// Sends the BTN1 action to the host; failures are logged.
		/// </summary>
		private void BTN1_Click(object sender, MouseEventArgs e)
		{
			WriteLog("BTN1 clicked.");
			try
			{
				base.CF_systemCommand(ActionBtn1);
			}
			catch (Exception ex)
			{
				CFTools.writeError(ex.ToString());
			}
		}

		private void HelloWorld_CF_Event_powerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
		{
		}

		/// <summary>
		/// Marks every key as handled, so no key press is passed on by this control.
		/// </summary>
		private void HelloWorld_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;
		}

		/// <summary>
		/// Panel clicks are handled on release, through igo8_mouse_panel_handler.
		/// </summary>
		private void HelloWorld_MouseUp(object sender, MouseEventArgs e)
		{
			igo8_mouse_panel_handler(e.X, e.Y);
		}

		/// <summary>
		/// The first slot whose rectangle strictly contains the point and whose catalogue entry has
		/// an action gets a click sound, then its action runs; points on an edge never match.
		/// </summary>
		private void igo8_mouse_panel_handler(int x, int y)
		{
			for (int i = 0; i < 8; i++)
			{
				c_igo8_button button = igo8_buttons[i];
				int index = button.index;
				Win32.RECT pos = button.pos;
				if (x > pos.left && y > pos.top && x < pos.right && y < pos.bottom && igo8_buttons_var[index].action != ActionNone)
				{
					base.CF_systemCommand(ActionButtonClick);
					igo8_process_panel_button(index);
					return;
				}
			}
		}

		/// <summary>
		/// Builds the eight empty slots and the catalogue, reads the program path, window name and
		/// button position, and loads the button, panel and icon bitmaps from the current skin. It
		/// must run after LoadSettings.
		/// </summary>
		private void igo8_init()
		{
			string iconPath = "Skins/" + currentSkin + "/icons/";
			string skinPath = PluginPathSkins + currentSkin + "/";

			igo8_buttons = new c_igo8_button[8];
			for (int i = 0; i < 8; i++)
			{
				igo8_buttons[i] = new c_igo8_button(0, new Win32.RECT(0, 0, 0, 0));
			}

			// Only entries 0 to 14 are filled; index 0 is the empty entry with no icon.
			igo8_buttons_var = new c_igo8_panel_button[100];
			igo8_buttons_var[0] = new c_igo8_panel_button("", ActionNone, "");
			igo8_buttons_var[1] = new c_igo8_panel_button("", ActionMainMenu, skinPath + "button_1.png");
			igo8_buttons_var[2] = new c_igo8_panel_button("", ActionPhone, iconPath + "phone.png");
			igo8_buttons_var[3] = new c_igo8_panel_button("", ActionMedia, iconPath + "media.png");
			igo8_buttons_var[4] = new c_igo8_panel_button("", ActionMusic, iconPath + "music.png");
			igo8_buttons_var[5] = new c_igo8_panel_button("", ActionDvd, iconPath + "dvd.png");
			igo8_buttons_var[6] = new c_igo8_panel_button("", ActionVideos, iconPath + "videos.png");
			igo8_buttons_var[7] = new c_igo8_panel_button("", ActionPhotos, iconPath + "photos.png");
			igo8_buttons_var[8] = new c_igo8_panel_button("", ActionRadio, iconPath + "radio.png");
			igo8_buttons_var[9] = new c_igo8_panel_button("", ActionShutdown, iconPath + "shutdown.png");
			igo8_buttons_var[10] = new c_igo8_panel_button("", ActionGeneric, iconPath + "generic.png");
			igo8_buttons_var[11] = new c_igo8_panel_button("", ActionIpod, iconPath + "ipod.png");
			igo8_buttons_var[12] = new c_igo8_panel_button("", ActionWebLink, iconPath + "weblink.png");
			igo8_buttons_var[13] = new c_igo8_panel_button("", ActionSettings, iconPath + "settings.png");
			igo8_buttons_var[14] = new c_igo8_panel_button("", ActionStandby, iconPath + "standby.png");

			// Entry i - 1 is named from VARi in the language file, so VAR1 names the empty entry
			// 0; the default count of 15 covers entries 0 to 14.
			int variantCount = Convert.ToInt32(pluginConfig.readPluginField("/APPCONFIG/_iGO8_PANEL_VARIANT_N"));
			for (int i = 1; i <= variantCount; i++)
			{
				igo8_buttons_var[i - 1].name = pluginLang.readPluginField("/APPLANG/PANNEL_BUTONS/VAR" + i.ToString());
			}

			igo8_exe_path = pluginConfig.readPluginField("/APPCONFIG/_iGO8_EXE_PATH");
			igo8_wnd_name = pluginConfig.readPluginField("/APPCONFIG/_iGO8_WND_NAME");
			igo8_config_ok = igo8_exe_path.Length != 0 && igo8_wnd_name.Length != 0;
			igo8_start_fl = false;

			igo8_button_x = Convert.ToInt32(pluginConfig.readPluginField("APPCONFIG/_iGO8_BUTTON_X"));
			igo8_button_y = Convert.ToInt32(pluginConfig.readPluginField("APPCONFIG/_iGO8_BUTTON_Y"));

			// The floating button's size is taken from this bitmap, and the hit test in
			// igo8_mouse_handler scales it by the skin ratios.
			igo8_bitmap = new Bitmap(skinPath + "button_1_trs.png");
			igo8_button_dx = igo8_bitmap.Width;
			igo8_button_dy = igo8_bitmap.Height;
			igo8_lp_bitmap = new Bitmap(skinPath + "l_panel.png");
			igo8_rp_bitmap = new Bitmap(skinPath + "r_panel.png");

			// Bitmaps are loaded for the 15 filled entries; the ActionNone entry gets null.
			for (int i = 0; i < 15; i++)
			{
				c_igo8_panel_button panelButton = igo8_buttons_var[i];
				if (panelButton.action != ActionNone)
				{
					igo8_buttons_var[i].bitmap = new Bitmap(panelButton.icon);
				}
				else
				{
					igo8_buttons_var[i].bitmap = null;
				}
			}

			igo8_fullscreen = Convert.ToBoolean(pluginConfig.readPluginField("APPCONFIG/_iGO8_FULLSCREEN"));
		}

		/// <summary>
		/// Disposes the previous window graphics, back buffer and its bitmap, then creates new ones
		/// at igo8_skin_rect's size. A zero width or height makes the Bitmap constructor throw.
		/// </summary>
		private void igo8_prepare_bb()
		{
			if (bb != null)
			{
				bb.Flush();
			}
			if (g != null)
			{
				g.Flush();
			}
			if (igo8_bb_bitmap != null)
			{
				igo8_bb_bitmap.Dispose();
			}
			if (bb != null)
			{
				bb.Dispose();
			}
			if (g != null)
			{
				g.Dispose();
			}
			bb = null;
			igo8_bb_bitmap = null;

			g = Graphics.FromHwnd(this.Handle);
			g.SmoothingMode = SmoothingMode.HighQuality;
			igo8_bb_bitmap = new Bitmap(igo8_skin_rect.right, igo8_skin_rect.bottom, PixelFormat.Format32bppArgb);
			bb = Graphics.FromImage(igo8_bb_bitmap);
			bb.SmoothingMode = SmoothingMode.HighQuality;
		}

		/// <summary>
		/// Writes the button position, fullscreen flag and panel flags to the config file, then
		/// reloads it so later readPluginField calls see the new values. A missing node throws
		/// before anything is saved.
		/// </summary>
		private void igo8_save_settings()
		{
			string configPath = ConfigFilePath;
			XmlDocument doc = new XmlDocument();
			doc.Load(configPath);
			doc.SelectSingleNode("APPCONFIG/_iGO8_BUTTON_X").InnerText = HttpUtility.HtmlEncode(igo8_button_x.ToString());
			doc.SelectSingleNode("APPCONFIG/_iGO8_BUTTON_Y").InnerText = HttpUtility.HtmlEncode(igo8_button_y.ToString());
			doc.SelectSingleNode("APPCONFIG/_iGO8_FULLSCREEN").InnerText = HttpUtility.HtmlEncode(igo8_fullscreen.ToString());
			doc.SelectSingleNode("APPCONFIG/_iGO8_LP_SHOW").InnerText = HttpUtility.HtmlEncode(igo8_lp_show.ToString());
			doc.SelectSingleNode("APPCONFIG/_iGO8_RP_SHOW").InnerText = HttpUtility.HtmlEncode(igo8_rp_show.ToString());
			doc.SelectSingleNode("APPCONFIG/_iGO8_BP_SHOW").InnerText = HttpUtility.HtmlEncode(igo8_bp_show.ToString());
			doc.Save(configPath);
			base.CF_loadConfig(configPath);
		}

		/// <summary>
		/// Handles the program's exit: clears the start flag so the next show starts it again,
		/// saves the layout, removes the mouse hooks, stops the worker thread and releases the
		/// drawing objects.
		/// </summary>
		private void igo8_exited(object sender, EventArgs e)
		{
			igo8_start_fl = false;
			igo8_save_settings();
			MouseHook.uninstall_hooks();
			oThread.Abort();
			// Waited for, so the thread is not drawing with what is disposed next. An unstarted
			// thread (the program exited during igo8_start) is not alive and needs no wait.
			if (oThread.IsAlive)
			{
				oThread.Join();
			}
			if (igo8_bb_bitmap != null)
			{
				igo8_bb_bitmap.Dispose();
			}
			if (bb != null)
			{
				bb.Dispose();
			}
			if (g != null)
			{
				g.Dispose();
			}
			// Cleared so the next start's igo8_prepare_bb does not touch the disposed objects.
			bb = null;
			g = null;
			igo8_bb_bitmap = null;
			// Returns the host to its main menu once the program is gone.
			base.CF_systemCommand(ActionMainMenu);
		}

		/// <summary>
		/// Scale is the app rectangle's size over igo8_dx and igo8_dy; e.g. an 800-pixel-wide app
		/// rectangle over an igo8_dx of 640 gives 1.25. Both values are passed to MouseHook with
		/// the rectangle's origin and size.
		/// </summary>
		private void calc_scale_factor()
		{
			if (igo8_dx != 0 && igo8_dy != 0)
			{
				igo8_scale_x = (float)(igo8_app_rect.right - igo8_app_rect.left) / igo8_dx;
				igo8_scale_y = (float)(igo8_app_rect.bottom - igo8_app_rect.top) / igo8_dy;
			}
			else
			{
				igo8_scale_y = 1f;
				igo8_scale_x = 1f;
			}
			MouseHook.set_mouse_scale(igo8_scale_x, igo8_scale_y);
			MouseHook.set_mouse_rect(igo8_app_rect.left, igo8_app_rect.top, igo8_app_rect.right - igo8_app_rect.left, igo8_app_rect.bottom - igo8_app_rect.top);
		}

		/// <summary>
		/// Saves first, because ScalePlugin reads the fullscreen flag back from the config.
		/// </summary>
		private void igo8_toggle_fullscreen(bool fs)
		{
			igo8_fullscreen = fs;
			igo8_save_settings();
			ScalePlugin();
		}

		/// <summary>
		/// Signature of the mouse-hook callback: message code and coordinates in, 0 for consumed or
		/// 1 to pass the message on.
		/// </summary>
		public delegate int mouse_handler_delegate(int msg, int x, int y);
	}
}
