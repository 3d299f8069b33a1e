/*
 * Builds a paged settings screen on the Centrafuse setup base class that edits keys under
 * /APPCONFIG in a per-user config file and saves them only on confirmation. The constructor works
 * out the config path and loads the config and language file twice: once through the base class
 * and once into two private XmlDocuments. It also turns a count and the VAR entries of the
 * language file into a name array plus a comma-joined list. readConfig fills eight button slots
 * for the current page and wires each slot to a click handler. The handlers change only the
 * in-memory configxml and the slot text until the OK handler's confirmation dialog returns OK.
 */
using System;
using System.Web;
using centrafuse.Plugins;
using System.Xml;
using System.Windows.Forms;

namespace HelloWorld
{
    public class Setup : centrafuse.Plugins.CFSetup
    {
        //*Abstract* Variables
        private string PluginName;
        /// <summary>
        /// Base folder of the plugin relative to the working directory; the language path and the
        /// per-user config path are both built from it.
        /// </summary>
        private string PluginPath;
        private string PluginPathSkins;
        private string PluginPathLanguages;
        private string PluginPathIcons;
        private string ConfigurationFile;
        private string ConfigSection;
        private string LanguageSection;
        private string LanguageControlSection;
        private string LogFile;
        //**********************************

        private string configfilepath;
        /// <summary>
        /// Private copy of the config file; every handler edits this document, and
        /// section1_CFSetup_ok writes it back to configfilepath.
        /// </summary>
        XmlDocument configxml;
        /// <summary>
        /// Private copy of the current language file, loaded in the constructor and saved again
        /// next to the config on OK.
        /// </summary>
        XmlDocument languagexml;

        //Data for first list box
        string igo8_btn_list;
        /// <summary>
        /// Panel button names by zero-based position: slot i-1 holds language entry VARi, and slots
        /// past the configured count stay null.
        /// </summary>
        string[] igo8_buttons_names_list;

        //Other Variables

        public static string LogFilePath;

        //Buildable Controls

        private centrafuse.Plugins.CFControls.skinListbox LSTMAIN;

        /// <summary>
        /// The order here matters: paths first, then the event wiring, then the config load before
        /// the language load, because the language file name is read from the loaded config.
        /// </summary>
        public Setup()
        {
            //*Abstract* These are all required variables to use the abstract setup class
            PluginPath = "plugins" + "/" + "HelloWorld" + "/";
            PluginPathLanguages = PluginPath + "Languages" + "/";
            ConfigurationFile = "config.xml";
            ConfigSection = "/APPCONFIG/";
            LanguageSection = "/APPLANG/SETUP/";
            LanguageControlSection = "/APPLANG/HELLOWORLD/";
            //***********************************************************

            totalpages = 3;  // Used if you have more than one page in your setup
            // Advanced mode adds a fourth page, which readConfig serves as case 3.
            if (CF_showAdvancedSettings) totalpages = 4;
            currentpage = 1;


            // Hooks the base class OK and Cancel events to the save and discard handlers before
            // any data is loaded.
            buildControls();

            // The per-user config lives under
            // LocalApplicationData/Centrafuse/plugins/HelloWorld/config.xml; it is loaded here and
            // saved to on OK.
            configfilepath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + "Centrafuse/" + PluginPath + ConfigurationFile;


            // The next line reads APPLANG through pluginConfig to pick the language file, so the
            // config is loaded first.
            CF_loadConfig(configfilepath);

            // The language file is named after the APPLANG value, so for a value of "English" it
            // loads plugins/HelloWorld/Languages/English.xml relative to the working directory.
            CF_loadLang(PluginPathLanguages + pluginConfig.readPluginField("/APPCONFIG/APPLANG") + ".xml");

            configxml = new XmlDocument();
            languagexml = new XmlDocument();
            // Loads the same config file a second time into an XmlDocument that the setup handlers
            // edit directly; Load throws if the file is missing, and nothing in the constructor
            // catches it.
            configxml.Load(configfilepath);
            languagexml.Load(PluginPathLanguages + pluginConfig.readPluginField("/APPCONFIG/APPLANG") + ".xml");


            //Building data for select button dialogs
            igo8_btn_list = "";
            // The array has a fixed size of 100, so the configured count must stay within 100 for
            // the loop below to fit.
            igo8_buttons_names_list = new string[100];
            // No try block surrounds this, so a missing _iGO8_PANEL_VARIANT_N node or non-numeric
            // text throws out of the constructor.
            int count = Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_PANEL_VARIANT_N").InnerText);
            for (int i=1;i<=count; i++)
            {
                // The loop runs from 1 to count so that it matches the VAR1, VAR2 ... language
                // keys, while the array stays zero-based.
                igo8_buttons_names_list[i-1] = pluginLang.readPluginField("/APPLANG/PANNEL_BUTONS/VAR" + i);
                igo8_btn_list = igo8_btn_list + igo8_buttons_names_list[i-1];
                // A comma goes only between entries; with count 3 and names A, B, C the list
                // becomes "A,B,C", and with count 0 it stays empty.
                if(i < count)
                    igo8_btn_list += ",";
            }
        }


        /// <summary>
        /// Builds the base setup layout, loads the current page, then relabels the OK and Cancel
        /// buttons and sets the title from the language files.
        /// </summary>
        public void setupSection()
        {
            buildSetup();
            loadSetupPage();

            // The button captions come from LanguageReader, while the title on the next lines
            // comes from the plugin's own language file.
            CF_updateButtonText("OK", LanguageReader.getText("APPLANG/BUTTONS/SAVE"));
            CF_updateButtonText("CANCEL", LanguageReader.getText("APPLANG/BUTTONS/CANCEL"));

            CF_updateText("TITLE", pluginLang.readPluginField("/APPLANG/SETUP/TITLE"));
        }

        #region SETUP
        /// <summary>
        /// This is what will fill out the settings for one page
        /// </summary>

        public override void readConfig()
        {
            // Index of the next button slot to fill; each block below writes handler, text and
            // value for one slot and then advances it.
            int setButton;
            try
            {
                // Each page writes its slots in order starting from SetupButton.One, so a slot's
                // position on screen is set by the order of the blocks.
                setButton = SetupButton.One;

                // currentpage starts at 1, so page 1 maps to case 0 and page 4 to case 3.
                switch (currentpage-1/*<----We substracting one cause'll count this block of code as a total pages, and it's index 
                                            is from 1) */)
                {
                    // First page: executable path, window name, two blank slots, then the
                    // fullscreen toggle and the three panel show toggles.
                    case 0:
                        
                        CF_updateText("TITLE", pluginLang.readPluginField("/APPLANG/SETUP/TITLE"));
                        
                        // Both branches fill the same eight slots with the same handlers, so on
                        // this page the advanced flag changes nothing.
                        if (CF_showAdvancedSettings)
                        {

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_iGO8_exe_path);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_EXE");
                            // readConfigValue HTML-decodes the stored text and gives an empty
                            // string if the node is missing, so a missing key shows blank instead
                            // of throwing.
                            ButtonValue[setButton] = readConfigValue("/APPCONFIG/_iGO8_EXE_PATH");
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(SetIgo8WindowName);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_WND_TXT");
                            ButtonValue[setButton] = readConfigValue("/APPCONFIG/_iGO8_WND_NAME");
                            setButton++;

                            // A null handler with empty text and value leaves a blank slot, which
                            // pushes the toggles down to slots five to eight.
                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_Fullscreen);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_FULLSCREEN_TXT");
                            // Unlike readConfigValue, this reads InnerText without decoding, and a
                            // missing node throws a NullReferenceException that the catch at the
                            // end logs; the slots after it are then not filled.
                            ButtonValue[setButton] = configxml.SelectSingleNode("/APPCONFIG/_iGO8_FULLSCREEN").InnerText;
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_show_LP);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_LP_BOOL_TXT");
                            ButtonValue[setButton] = configxml.SelectSingleNode("/APPCONFIG/_iGO8_LP_SHOW").InnerText;
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_show_RP);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_RP_BOOL_TXT");
                            ButtonValue[setButton] = configxml.SelectSingleNode("/APPCONFIG/_iGO8_RP_SHOW").InnerText;
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_show_BP);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_BP_BOOL_TXT");
                            ButtonValue[setButton] = configxml.SelectSingleNode("/APPCONFIG/_iGO8_BP_SHOW").InnerText;
                            setButton++;

                        }
                        else
                        {
                            ButtonHandler[setButton] = new SettingsClickHandler(Set_iGO8_exe_path);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_EXE");
                            ButtonValue[setButton] = readConfigValue("/APPCONFIG/_iGO8_EXE_PATH");
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(SetIgo8WindowName);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_WND_TXT");
                            ButtonValue[setButton] = readConfigValue("/APPCONFIG/_iGO8_WND_NAME");
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_Fullscreen);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_FULLSCREEN_TXT");
                            ButtonValue[setButton] = configxml.SelectSingleNode("/APPCONFIG/_iGO8_FULLSCREEN").InnerText;
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_show_LP);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_LP_BOOL_TXT");
                            ButtonValue[setButton] = configxml.SelectSingleNode("/APPCONFIG/_iGO8_LP_SHOW").InnerText;
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_show_RP);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_RP_BOOL_TXT");
                            ButtonValue[setButton] = configxml.SelectSingleNode("/APPCONFIG/_iGO8_RP_SHOW").InnerText;
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_show_BP);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_BP_BOOL_TXT");
                            ButtonValue[setButton] = configxml.SelectSingleNode("/APPCONFIG/_iGO8_BP_SHOW").InnerText;
                            setButton++;
                        }

                        break;

                    // Second page, with the title set from its own header text: the four left
                    // panel button choices followed by four blank slots.
                    case 1:
                        CF_updateText("TITLE", pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_LP_SETUP_HEADER_TXT"));
                        if (CF_showAdvancedSettings)
                        {

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_LP_BTN1);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_LP_BT1_TXT");
                            // The config stores a zero-based position, and GetButtonByIndex turns
                            // it into a name; a stored "2" shows igo8_buttons_names_list[2], the
                            // text of language entry VAR3.
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_LP_BTN1").InnerText));
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_LP_BTN2);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_LP_BT2_TXT");
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_LP_BTN2").InnerText));
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_LP_BTN3);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_LP_BT3_TXT");
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_LP_BTN3").InnerText));
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_LP_BTN4);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_LP_BT4_TXT");
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_LP_BTN4").InnerText));
                            setButton++;

                            // Four blank slots fill out the eight-slot page after the four panel
                            // choices.
                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;
                        }
                        else
                        {
                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_LP_BTN1);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_LP_BT1_TXT");
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_LP_BTN1").InnerText));
                            setButton++;


                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_LP_BTN2);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_LP_BT2_TXT");
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_LP_BTN2").InnerText));
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_LP_BTN3);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_LP_BT3_TXT");
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_LP_BTN3").InnerText));
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_LP_BTN4);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_LP_BT4_TXT");
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_LP_BTN4").InnerText));
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;
                        }
                        break;

                    // Third page, the same layout as the second but for the right panel keys
                    // _iGO8_RP_BTN1 to _iGO8_RP_BTN4.
                    case 2:
                        CF_updateText("TITLE", pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_RP_SETUP_HEADER_TXT"));
                        if (CF_showAdvancedSettings)
                        {
                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_RP_BTN1);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_RP_BT1_TXT");
                            // The same position-to-name lookup as on the second page; a position
                            // at or past the configured count maps to a null array entry.
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_RP_BTN1").InnerText));
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_RP_BTN2);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_RP_BT2_TXT");
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_RP_BTN2").InnerText));
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_RP_BTN3);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_RP_BT3_TXT");
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_RP_BTN3").InnerText));
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_RP_BTN4);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_RP_BT4_TXT");
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_RP_BTN4").InnerText));
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;
                        }
                        else
                        {
                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_RP_BTN1);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_RP_BT1_TXT");
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_RP_BTN1").InnerText));
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_RP_BTN2);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_RP_BT2_TXT");
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_RP_BTN2").InnerText));
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_RP_BTN3);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_RP_BT3_TXT");
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_RP_BTN3").InnerText));
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_RP_BTN4);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_RP_BT4_TXT");
                            ButtonValue[setButton] = GetButtonByIndex(Convert.ToInt32(configxml.SelectSingleNode("/APPCONFIG/_iGO8_RP_BTN4").InnerText));
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;
                        }
                        break;
                    // Fourth page, which exists only when the constructor set totalpages to 4,
                    // meaning advanced settings are on.
                    case 3:
                        CF_updateText("TITLE", pluginLang.readPluginField("/APPLANG/SETUP/TITLE"));
                        // Without advanced settings this case writes no slots at all.
                        if (CF_showAdvancedSettings)
                        {
                            // Four blank slots come first, so the two settings on this page land
                            // in slots five and six; only six slots are written on this page.
                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = null;
                            ButtonText[setButton] = "";
                            ButtonValue[setButton] = "";
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(SetLogEvents);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/LOGEVENTS");
                            ButtonValue[setButton] = readConfigValue("/APPCONFIG/LOGEVENTS");
                            setButton++;

                            ButtonHandler[setButton] = new SettingsClickHandler(Set_Igo8_run_onstartup);
                            ButtonText[setButton] = pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_STARTUP_TXT");
                            // The key is read here exactly as Set_Igo8_run_onstartup writes it, so
                            // the two spellings must stay the same.
                            ButtonValue[setButton] = readConfigValue("/APPCONFIG/_iGO8_EXE_ONSTATRTUP");
                            setButton++;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure while building a page is logged, and the slots after the failing one
                // keep whatever they held before.
                CFTools.writeError(e.Message, e.StackTrace);
            }
        }

        

        #endregion

        /// <summary>
        /// Reads a config value and reverses the HtmlEncode that updateConfig applies; for example,
        /// a stored "A &amp;amp; B" comes back as "A &amp; B".
        /// </summary>
        private string readConfigValue(string xpath)
        {

            // A missing node gives an empty string rather than an exception.
            if (configxml.SelectSingleNode(xpath) != null)
            {
                return HttpUtility.HtmlDecode(configxml.SelectSingleNode(xpath).InnerText);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Writes an HTML-encoded value into an existing config node; if the node is missing, the
        /// call silently does nothing, so new keys are never created.
        /// </summary>
        private void updateConfig(string xpath, string xvalue)
        {
            if (configxml.SelectSingleNode(xpath) != null)
            {
                configxml.SelectSingleNode(xpath).InnerText = HttpUtility.HtmlEncode(xvalue);
            }
        }

        /// <summary>
        /// Connects the base class OK and Cancel events; the constructor calls it once, so the
        /// handlers are attached a single time.
        /// </summary>
        private void buildControls()
        {
            CFSetup_ok += new System.EventHandler(section1_CFSetup_ok);
            CFSetup_cancel += new System.EventHandler(section1_CFSetup_cancel);
        }

        /// <summary>
        /// Asks for confirmation and, only if the dialog returns OK, writes both XML documents to
        /// disk and closes the setup with OK.
        /// </summary>
        private void section1_CFSetup_ok(object sender, System.EventArgs e)
        {
            string title;
            string result;
            object obj;

            try
            {
                // If the confirmation returns anything other than OK, nothing is saved and
                // DialogResult is left unchanged.
                if(CF_systemDisplayDialog(CF_Dialogs.ResultsNoList,LanguageReader.getText("APPLANG/SETUP/OVERWRITETEXT"),null, null, out title, out result, out obj, null, true, true, true, true, false, false, 1)==DialogResult.OK)
                {
                    // This is the only place the edited configxml reaches disk; all the handlers
                    // before this change only the in-memory document.
                    configxml.Save(configfilepath);
                    // The language file is saved under the APPLANG value in configxml; no handler
                    // in this class changes that key, so it is the same name the constructor
                    // loaded.
                    languagexml.Save(PluginPathLanguages + configxml.SelectSingleNode("/APPCONFIG/APPLANG").InnerText + ".xml");
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                // A failed save is logged, and DialogResult then stays unset.
                CFTools.writeError(ex.Message,ex.StackTrace );
            }
        }

        /// <summary>
        /// Nothing is saved here, so the in-memory edits to configxml never reach the file.
        /// </summary>
        private void section1_CFSetup_cancel(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Maps a stored zero-based position to its panel button name; valid positions are 0 to 99,
        /// and positions at or past the configured count give null.
        /// </summary>
        private string GetButtonByIndex(int index)
        {
            // A position outside 0 to 99 throws IndexOutOfRangeException, which readConfig's catch
            // logs.
            return igo8_buttons_names_list[index];
        }
        //Click handler
        private void Set_iGO8_exe_path(ref object value)
        {
            // These out variables receive the dialog results; only result is used, and it holds
            // the chosen file path.
            object passer;
            string result;
            string btnres;

            try
            {
                // The handler's value is cast to int and used as the slot index, so the file
                // browser starts from the path the slot currently shows.
                DialogResult dialogResult = CF_systemDisplayDialog(
                    CF_Dialogs.FileBrowser,
                    pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_EXE"),
                    ButtonValue[(int)value],
                    null,
                    out result,
                    out btnres,
                    out passer,
                    null,
                    true,
                    true,
                    true,
                    true,
                    false,
                    false,
                    1);
                // As with the window name, only a confirmed choice replaces the stored path;
                // cancelling keeps the old one.
                if (dialogResult == DialogResult.OK)
                {
                    // This writes the node directly rather than through updateConfig, so a missing
                    // _iGO8_EXE_PATH node throws and is logged instead of being ignored; the
                    // config keeps the encoded path, while the slot shows it plain.
                    configxml.SelectSingleNode("APPCONFIG/_iGO8_EXE_PATH").InnerText = HttpUtility.HtmlEncode(result);
                    // Updating the slot value shows the new path at once, without waiting for
                    // readConfig to run again.
                    ButtonValue[(int)value] = result;
                }
            }
            catch (Exception e)
            {
                CFTools.writeError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Stores the value's string form as the log setting; if the node is missing, updateConfig
        /// ignores the change.
        /// </summary>
        private void SetLogEvents(ref object value)
        {
            updateConfig("/APPCONFIG/LOGEVENTS", value.ToString());
        }

        /// <summary>
        /// Stores the value's string form under the same key that page four reads for its last
        /// slot.
        /// </summary>
        private void Set_Igo8_run_onstartup(ref object value)
        {
            updateConfig("/APPCONFIG/_iGO8_EXE_ONSTATRTUP", value.ToString());
        }

        /// <summary>
        /// Edits the window name with the on-screen keyboard, following the same pattern as
        /// Set_iGO8_exe_path.
        /// </summary>
        private void SetIgo8WindowName(ref object value)
        {
            object passer;
            string result;
            string btnres;

            try
            {
                // The keyboard starts with the current slot text, and the cast value gives the
                // slot index.
                DialogResult dialogResult = CF_systemDisplayDialog(
                    CF_Dialogs.Keyboard,
                    pluginLang.readPluginField("/APPLANG/SETUP/_iGO8_WND_TXT"),
                    ButtonValue[(int)value],
                    null,
                    out result,
                    out btnres,
                    out passer,
                    null, 
                    true, 
                    true, 
                    true, 
                    true, 
                    false,
                    false,
                    1);
                if (dialogResult == DialogResult.OK)
                {
                    // The node is written directly, so a missing _iGO8_WND_NAME throws and goes to
                    // the log; the text is HTML-encoded here and decoded again by readConfigValue
                    // on page one.
                    configxml.SelectSingleNode("/APPCONFIG/_iGO8_WND_NAME").InnerText = HttpUtility.HtmlEncode(result);
                    ButtonValue[(int)value] = result;
                }
            }
            catch (Exception e)
            {
                CFTools.writeError(e.Message, e.StackTrace);
            }
        }

        
        /// <summary>
        /// Toggle handler: stores the value's string form, which page one later reads back raw with
        /// no decoding.
        /// </summary>
        private void Set_Igo8_Fullscreen(ref object value)
        {
            updateConfig("/APPCONFIG/_iGO8_FULLSCREEN", value.ToString());
        }

        /// <summary>
        /// Same as the fullscreen toggle, but for the left panel show flag.
        /// </summary>
        private void Set_Igo8_show_LP(ref object value)
        {
            updateConfig("/APPCONFIG/_iGO8_LP_SHOW", value.ToString());
        }

        /// <summary>
        /// Same as the fullscreen toggle, but for the right panel show flag.
        /// </summary>
        private void Set_Igo8_show_RP(ref object value)
        {
            updateConfig("/APPCONFIG/_iGO8_RP_SHOW", value.ToString());
        }

        /// <summary>
        /// Same as the fullscreen toggle, but for the bottom panel show flag.
        /// </summary>
        private void Set_Igo8_show_BP(ref object value)
        {
            updateConfig("/APPCONFIG/_iGO8_BP_SHOW", value.ToString());
        }


        /// <summary>
        /// Lets the user choose a name from the comma-joined panel button list and stores the
        /// chosen position for left panel button one.
        /// </summary>
        private void Set_Igo8_LP_BTN1(ref object value)
        {
            try
            {
                // The list dialog gets the same comma-joined string the constructor built, so its
                // entries follow the order of VAR1 to VARn.
                ListDlg listDlg = new ListDlg(igo8_btn_list);
                listDlg.MainForm = MainForm;
                listDlg.CF_pluginInit();

                if (listDlg.ShowDialog() == DialogResult.OK)
                {
                    // The slot shows the chosen name at once, while the config stores only the
                    // position.
                    ButtonValue[(int)value] = listDlg.resultData;
                    // readConfig passes this number straight to GetButtonByIndex, so resultIndex
                    // must be a zero-based position in the name list for the name to read back
                    // correctly.
                    updateConfig("/APPCONFIG/_iGO8_LP_BTN1", listDlg.resultIndex.ToString());
                }
                // Dispose runs whatever the result, but an exception from ShowDialog skips it and
                // goes to the log.
                listDlg.Dispose();
            }
            catch (Exception e)
            {
                CFTools.writeError(e.Message, e.StackTrace);
            }
        }


        /// <summary>
        /// Same steps as Set_Igo8_LP_BTN1, but stores the position under _iGO8_LP_BTN2.
        /// </summary>
        private void Set_Igo8_LP_BTN2(ref object value)
        {
            try
            {
                ListDlg listDlg = new ListDlg(igo8_btn_list);
                listDlg.MainForm = MainForm;
                listDlg.CF_pluginInit();

                if (listDlg.ShowDialog() == DialogResult.OK)
                {
                    ButtonValue[(int)value] = listDlg.resultData;
                    // The key must match the one page two reads for its second slot.
                    updateConfig("/APPCONFIG/_iGO8_LP_BTN2", listDlg.resultIndex.ToString());
                }

                listDlg.Dispose();
            }
            catch (Exception e)
            {
                CFTools.writeError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Same steps as Set_Igo8_LP_BTN1, but stores the position under _iGO8_LP_BTN3.
        /// </summary>
        private void Set_Igo8_LP_BTN3(ref object value)
        {
            try
            {
                ListDlg listDlg = new ListDlg(igo8_btn_list);
                listDlg.MainForm = MainForm;
                listDlg.CF_pluginInit();

                if (listDlg.ShowDialog() == DialogResult.OK)
                {
                    ButtonValue[(int)value] = listDlg.resultData;
                    updateConfig("/APPCONFIG/_iGO8_LP_BTN3", listDlg.resultIndex.ToString());
                }

                listDlg.Dispose();

                
            }
            catch (Exception e)
            {
                CFTools.writeError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Same steps as Set_Igo8_LP_BTN1, but stores the position under _iGO8_LP_BTN4.
        /// </summary>
        private void Set_Igo8_LP_BTN4(ref object value)
        {
            try
            {
                ListDlg listDlg = new ListDlg(igo8_btn_list);
                listDlg.MainForm = MainForm;
                listDlg.CF_pluginInit();

                if (listDlg.ShowDialog() == DialogResult.OK)
                {
                    ButtonValue[(int)value] = listDlg.resultData;
                    updateConfig("/APPCONFIG/_iGO8_LP_BTN4", listDlg.resultIndex.ToString());
                }

                listDlg.Dispose();
            }
            catch (Exception e)
            {
                CFTools.writeError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Right panel counterpart of Set_Igo8_LP_BTN1; page three reads the stored position back
        /// from _iGO8_RP_BTN1.
        /// </summary>
        private void Set_Igo8_RP_BTN1(ref object value)
        {
            try
            {
                ListDlg listDlg = new ListDlg(igo8_btn_list);
                listDlg.MainForm = MainForm;
                listDlg.CF_pluginInit();

                if (listDlg.ShowDialog() == DialogResult.OK)
                {
                    ButtonValue[(int)value] = listDlg.resultData;
                    updateConfig("/APPCONFIG/_iGO8_RP_BTN1", listDlg.resultIndex.ToString());
                }

                listDlg.Dispose();
            }
            catch (Exception e)
            {
                CFTools.writeError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Right panel button two, following the same choose-then-store-position steps.
        /// </summary>
        private void Set_Igo8_RP_BTN2(ref object value)
        {
            try
            {
                ListDlg listDlg = new ListDlg(igo8_btn_list);
                listDlg.MainForm = MainForm;
                listDlg.CF_pluginInit();

                if (listDlg.ShowDialog() == DialogResult.OK)
                {
                    ButtonValue[(int)value] = listDlg.resultData;
                    updateConfig("/APPCONFIG/_iGO8_RP_BTN2", listDlg.resultIndex.ToString());
                }

                listDlg.Dispose();
            }
            catch (Exception e)
            {
                CFTools.writeError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Right panel button three, following the same choose-then-store-position steps.
        /// </summary>
        private void Set_Igo8_RP_BTN3(ref object value)
        {
            try
            {
                ListDlg listDlg = new ListDlg(igo8_btn_list);
                listDlg.MainForm = MainForm;
                listDlg.CF_pluginInit();

                if (listDlg.ShowDialog() == DialogResult.OK)
                {
                    ButtonValue[(int)value] = listDlg.resultData;
                    updateConfig("/APPCONFIG/_iGO8_RP_BTN3", listDlg.resultIndex.ToString());
                }

                listDlg.Dispose();
            }
            catch (Exception e)
            {
                CFTools.writeError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Right panel button four, the last of the eight list-choice handlers; it writes
        /// _iGO8_RP_BTN4 only when the dialog returns OK.
        /// </summary>
        private void Set_Igo8_RP_BTN4(ref object value)
        {
            try
            {
                ListDlg listDlg = new ListDlg(igo8_btn_list);
                listDlg.MainForm = MainForm;
                listDlg.CF_pluginInit();

                if (listDlg.ShowDialog() == DialogResult.OK)
                {
                    ButtonValue[(int)value] = listDlg.resultData;
                    updateConfig("/APPCONFIG/_iGO8_RP_BTN4", listDlg.resultIndex.ToString());
                }

                // Disposing here frees the list dialog after each use, since every click builds a
                // new one.
                listDlg.Dispose();
            }
            catch (Exception e)
            {
                CFTools.writeError(e.Message, e.StackTrace);
            }
        }
    }
}
