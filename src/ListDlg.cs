/*
 * Shows a comma-separated set of strings as a skinned Centrafuse list screen where the user can
 * edit, add and remove entries and pick one. The constructor splits the input into arrValues.
 * CF_pluginInit loads config and language, builds the list, lays out skin controls through
 * CF_localskinsetup and then fills the list from arrValues. ShowOSK changes arrValues and rebuilds
 * the list, while removal changes the list and rebuilds arrValues from it, so the two stay in the
 * same order. The load and close buttons set DialogResult, and resultData and resultIndex expose
 * the current selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using centrafuse.Plugins;
using centrafuse.Plugins.CFControls;

namespace HelloWorld
{
    public class ListDlg : CFPlugin
    {

        #region Variable Defs

        public static string LogFilePath;

        private skinListbox list;

        /// <summary>
        /// Working copy of the entries. loadValues copies it into the list, and GetResultData
        /// indexes it with the list's selected index, so its order and length must match the list
        /// rows.
        /// </summary>
        private string[] arrValues;

        // plugin info
        private string PluginName;
        private string PluginPath;
        private string PluginPathSkins;
        private string PluginPathLanguages;
        private string PluginPathIcons;

        // config file info
        private string ConfigurationFile;
        private string ConfigSection;
        private string LanguageSection;
        private string LogFile;

        #endregion

        /// <summary>
        /// Empty pieces are dropped, so "a,,b," gives {"a","b"}; surrounding spaces are kept as
        /// part of each entry.
        /// </summary>
        public ListDlg(string strValues)
            : base()
        {
            // split values
            arrValues = strValues.Split(
                new char[] { ',' },
                StringSplitOptions.RemoveEmptyEntries);

            // Fill in the required fields (copy exactly)
            this.CF_pluginName = "LISTDLG";
        }

        #region CF_plugin methods

        /// <summary>
        /// The order matters: the list must exist before CF_localskinsetup passes it to
        /// CF_createListView, and values are loaded only after the list is added to Controls. Any
        /// exception is logged and stops the remaining steps.
        /// </summary>
        public override void CF_pluginInit()
        {
            try
            {
                // register show/hide events
                VisibleChanged += new EventHandler(ListDlg_VisibleChanged);

                // Load configuration xml values
                this.CF_loadConfig(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/Centrafuse/plugins/HelloWorld/config.xml");

                // load skin
                string sSkin = pluginConfig.readPluginField("/APPCONFIG/SKIN");
                // The configured skin is used only if its folder exists; otherwise the screen
                // falls back to "Aura".
                currentSkin = sSkin;
                if (!Directory.Exists("plugins/HelloWorld/Skins/" + sSkin))
                    currentSkin = "Aura";

                // load language
                this.CF_loadLang("plugins/HelloWorld/Languages/" + pluginConfig.readPluginField("/APPCONFIG/APPLANG") + ".xml");

                // moved here for passing the list to CF_localSkincontrolsetup
                list = new skinListbox();
                list.SelectedIndexChanged += new EventHandler(list_SelectedIndexChanged);
                list.ListKeyDown += new KeyEventHandler(list_ListKeyDown);
                list.DoubleClick += new EventHandler(list_DoubleClick);

                // Setup skin controls
                this.CF_localskinsetup();

                // add controls
                Controls.Add(list);

                // load values
                loadValues();

                // Selecting the first row before updateListCount makes the counter read "1/N" from
                // the start.
                list.SelectedIndex = 0;

                // update count
                updateListCount();
            }
            catch (Exception ex) { CFTools.writeError(ex.Message, ex.StackTrace); }
        }



        public override void CF_localskinsetup()
        {
            try
            {
                // Existing controls are cleared first so that repeated calls do not add the same
                // controls twice.
                this.CF_clearControls();

                // load display config
                try { pluginDisplay = int.Parse(pluginConfig.readPluginField("/APPCONFIG/DISPLAY")); }
                catch (Exception) { pluginDisplay = 1; }


                this.CF_initSkin("plugins/HelloWorld/Skins/" + currentSkin + "/skin.xml");


                // CREATE CONTROLS
                this.CF_createListView("LSTMAIN", list);

                // create plugin image images
                CF_loadImages("plugins/HelloWorld/Skins/" + currentSkin + "/SimpleListDlg_off.png", "plugins/HelloWorld/Skins/" + currentSkin + "/SimpleListDlg_down.png");

                // create label
                this.CF_createLabel("LBLTITLE");
                this.CF_createLabel("LBLHEADER");
                this.CF_createLabel("LBLLISTCOUNT");

                // Paging is driven by two handlers: mouse-down starts continuous paging and the
                // click handler, run on release, stops it.
                this.CF_createButton("BTNUP", LanguageReader.getText("APPLANG/BUTTONS/PAGEUP"), new MouseEventHandler(pageup_Click), new MouseEventHandler(pageup_Down));
                this.CF_createButton("BTNDOWN", LanguageReader.getText("APPLANG/BUTTONS/PAGEDOWN"), new MouseEventHandler(pagedown_Click), new MouseEventHandler(pagedown_Down));

                // Back and forward both open the editor on the selected entry, and the button
                // labelled SAVE sets DialogResult to OK.
                this.CF_createButton("BTNBACK", LanguageReader.getText("APPLANG/BUTTONS/BACK"), new MouseEventHandler(back_Click));
                this.CF_createButton("BTNFORWARD", LanguageReader.getText("APPLANG/BUTTONS/FORWARD"), new MouseEventHandler(forward_Click));
                this.CF_createButton("BTNDELETE", LanguageReader.getText("APPLANG/BUTTONS/REMOVE"), new MouseEventHandler(removeBtn_Click));
                this.CF_createButton("BTNADD", LanguageReader.getText("APPLANG/BUTTONS/CREATE"), new MouseEventHandler(addBtn_Click));
                this.CF_createButton("BTNLOAD", LanguageReader.getText("APPLANG/BUTTONS/SAVE"), new MouseEventHandler(load_Click));

                this.CF_createButton("BTNCLOSE", LanguageReader.getText("APPLANG/BUTTONS/CLOSE"), new MouseEventHandler(close_Click));


                this.CF_updateText("LBLTITLE", pluginLang.readPluginField("/APPLANG/LISTDLG/LBLTITLE"));
                this.CF_updateText("LBLHEADER", pluginLang.readPluginField("/APPLANG/LISTDLG/LBLHEADER"));
            }
            catch (Exception ex) { CFTools.writeError(ex.Message, ex.StackTrace); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the selected entry's string, or "" when the selected index lies outside
        /// arrValues.
        /// </summary>
        public string resultData
        {
            get
            {
                return GetResultData();
            }
        }

        /// <summary>
        /// Raw list index, which can be -1 when nothing is selected.
        /// </summary>
        public int resultIndex
        {
            get
            {
                return list.SelectedIndex;
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Rebuilds every row from arrValues, using each string as both display text and value.
        /// Clearing first keeps rows from being duplicated on each reload.
        /// </summary>
        private void loadValues()
        {

            try
            {
                list.ClearList();
                
                for (int i = 0; i < arrValues.Length; i++)
                {
                    string sValue = arrValues[i];
                    this.list.Items.Add(new skinListboxItem(sValue, sValue));
                }

            }
            catch (Exception ex)
            {
                CFTools.writeError(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Opens the edit dialog prefilled with strval and acts only on OK, using the edited text
        /// in sShow. An empty strval appends a new entry. Any other value replaces the first entry
        /// equal to it, so with duplicates only the first is changed. Afterwards the list is
        /// rebuilt and the counter updated.
        /// </summary>
        private void ShowOSK(string strval)
        {
            // edit the entry strval, or add one when it is empty
            try
            {
                string sShow = "";
                string sResult = "";
                if (this.CF_systemDisplayDialog(CF_Dialogs.EDIT, pluginLang.readPluginField("/APPLANG/ListDlg/SAVE"), strval, out sShow, out sResult) == DialogResult.OK)
                {
                    // add new?
                    if (strval == "")
                    {
                        // load
                        string[] arrTemp;
                        // The array is grown by copying. For example, {"a","b"} plus "c" is copied
                        // to a temporary array, reallocated with length 3, and "c" is stored at
                        // index 2.
                        int nArrayCount;
                        nArrayCount = arrValues.Length;
                        arrTemp = new string[nArrayCount];
                        arrValues.CopyTo(arrTemp, 0);
                        arrValues = new string[nArrayCount + 1];
                        arrTemp.CopyTo(arrValues, 0);
                        arrValues[nArrayCount] = sShow;
                    }
                    else
                    {
                        int i = 0;
                        for (i = 0; i < arrValues.Length; i++)
                        {
                            if (arrValues[i] == strval)
                                break;
                        }
                        // When no entry matches, i ends equal to the length and nothing is
                        // changed.
                        if (i < arrValues.Length)
                            arrValues[i] = sShow;
                    }
                        
                    
                    // reload values on list
                    loadValues();
                    
                    // refresh screen
                    this.list.Refresh();
                    
                    // update list count
                    updateListCount();
                }
            }

            catch (Exception ex)
            {
                CFTools.writeError(ex.Message, ex.StackTrace);
            }
        }

        #endregion

        #region Display_Events

        private void list_DoubleClick(object sender, EventArgs e)
        {
        }


        #endregion

        #region edit display_events

        /// <summary>
        /// Shows the 1-based position over the total: index 2 of 5 rows gives "3/5", and an empty
        /// list shows "0/0".
        /// </summary>
        private void updateListCount()
        {
            try
            {
                if (list.Items.Count > 0)
                    this.CF_updateText("LBLLISTCOUNT", (list.SelectedIndex + 1).ToString() + "/" + list.Items.Count);
                else
                    this.CF_updateText("LBLLISTCOUNT", "0/0");
            }
            catch (Exception ex)
            {
                CFTools.writeError(ex.Message, ex.StackTrace);
            }
        }

        private void list_SelectedIndexChanged(object sender, EventArgs e)
        {
            updateListCount();
        }

        /// <summary>
        /// When the screen becomes visible, the list takes focus so key presses reach
        /// list_ListKeyDown.
        /// </summary>
        private void ListDlg_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible == true)
            {
                this.Visible = true;
                list.Focus();
            }
        }

        /// <summary>
        /// Left or Right opens the editor for the selected entry, the same action as the back and
        /// forward buttons.
        /// </summary>
        private void list_ListKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
            {
                skinListboxItem SelectedItem = list.SelectedItem;

                if (SelectedItem != null && list.SelectedIndex != -1 && list.Items.Count > 0)
                {
                    ShowOSK(SelectedItem.Value);

                }
            }
        }


        #endregion

        #region CF_Events

        #region Paging Events

        private void pageup_Down(object sender, MouseEventArgs e)
        {
            list.startPaging(skinListbox.PagingDirection.UP);
        }

        private void pageup_Click(object sender, MouseEventArgs e)
        {
            list.stopPaging();
        }

        private void pagedown_Down(object sender, MouseEventArgs e)
        {
            list.startPaging(skinListbox.PagingDirection.DOWN);
        }

        private void pagedown_Click(object sender, MouseEventArgs e)
        {
            list.stopPaging();
        }
        #endregion

        /// <summary>
        /// OK tells the dialog's owner to accept the current selection.
        /// </summary>
        private void load_Click(object sender, MouseEventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Cancel closes without accepting a selection.
        /// </summary>
        private void close_Click(object sender, MouseEventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void forward_Click(object sender, MouseEventArgs e)
        {
            skinListboxItem SelectedItem = list.SelectedItem;

            if (SelectedItem != null && list.SelectedIndex != -1 && list.Items.Count > 0)
            {
                ShowOSK(SelectedItem.Value);

            }
        }

        private void back_Click(object sender, MouseEventArgs e)
        {
            skinListboxItem SelectedItem = list.SelectedItem;

            if (SelectedItem != null && list.SelectedIndex != -1 && list.Items.Count > 0)
            {
                ShowOSK(SelectedItem.Value);

            }
        }

        private void newBtn_Click(object sender, MouseEventArgs e)
        {
            ShowOSK("");
        }

        private void addBtn_Click(object sender, MouseEventArgs e)
        {
            ShowOSK("");
        }

        /// <summary>
        /// Asks for confirmation, removes the selected row, and then keeps the selection inside the
        /// shortened list. Example: with three rows and index 2 removed, index 2 exceeds the new
        /// last index 1, so the selection moves to 1. With one row left at index 1, 1-1 is not
        /// above 0, so the selection becomes 0. Without a selection, a message dialog is shown
        /// instead.
        /// </summary>
        private void removeBtn_Click(object sender, MouseEventArgs e)
        {
            try
            {
                if (list.SelectedItem != null && list.SelectedIndex != -1 && list.Items.Count > 0)
                {
                    if (this.CF_systemDisplayDialog(CF_Dialogs.MSG_YESNO, pluginLang.readPluginField("/APPLANG/LISTDLG/REMOVE")) == DialogResult.OK)
                    {
                        list.Items.RemoveAt(list.SelectedIndex);

                        // check index
                        if (list.SelectedIndex > list.Items.Count - 1)
                        {
                            if (list.SelectedIndex - 1 > 0)
                                list.SelectedIndex = list.SelectedIndex - 1;
                            else
                                list.SelectedIndex = 0;
                        }

                        // refresh screen
                        this.list.Refresh();

                        // update list count
                        updateListCount();

                        // update values array
                        arrValues = new string[list.Items.Count];

                        // arrValues is rebuilt from the remaining rows in order, so GetResultData
                        // and later reloads match what is shown.
                        for (int i = 0; i < list.Items.Count; i++)
                        {
                            skinListboxItem listItem = (skinListboxItem)list.Items[i];

                            arrValues[i] = listItem.Value;
                        }
                    }
                }
                else
                {
                    this.CF_systemDisplayDialog(CF_Dialogs.MSG, pluginLang.readPluginField("/APPLANG/ListDlg/NOSELECT"));
                }
            }
            catch (Exception ex) { CFTools.writeError(ex.Message, ex.StackTrace); }
        }

        #endregion

        #region Local Functions

        /// <summary>
        /// Array.GetValue throws for -1 or any index past the end. The exception is logged and ""
        /// is returned instead.
        /// </summary>
        private string GetResultData()
        {
            try
            {
                return (string)arrValues.GetValue(list.SelectedIndex);
            }
            catch (Exception ex) { CFTools.writeError(ex.Message, ex.StackTrace); }

            return "";
        }

        #endregion

    }

}
