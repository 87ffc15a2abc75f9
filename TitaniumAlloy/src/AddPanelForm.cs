/*
 * Builds a pick list of panels that are not yet active on the taskbar being customized and hands
 * the chosen one back to the organizer form. The constructor fills the list from five sources in a
 * fixed order: the TitaniumAlloy plugins (only when the resolution check and the registry write
 * both succeed), the default plugins, the organizer's custom panels that support the current
 * screen size, the known panels that have a registry subkey, and the panels named in the
 * semicolon-separated registry value. Each item gets the next value of a running counter. The Add
 * menu item or the Enter key passes the selected item's details to the organizer, may show that
 * plugin's own add form, and then closes this form. Cancel also closes it, and so does losing
 * activation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using TitaniumAlloyPlugin;

namespace TitaniumAlloy
{
    internal class AddPanelForm : System.Windows.Forms.Form
    {
        #region Fields
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private MultiSelectList panelList;

        /// <summary>
        /// Set once in the constructor, which uses it to skip active plugins and to read the plugin
        /// lists; AddSelectedPanel uses it to receive the chosen panel.
        /// </summary>
        private OrganizeForm parentForm;
        #endregion

        #region Constructor and Overridden Methods
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.panelList = new MultiSelectList();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "sk1text";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "sk2text";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // panelList
            // 
            this.panelList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelList.Location = new System.Drawing.Point(0, 0);
            this.panelList.Name = "panelList";
            this.panelList.Size = new System.Drawing.Size(480, 536);
            this.panelList.TabIndex = 0;
            this.panelList.Text = "selectList1";
            // 
            // AddPanelForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 536);
            this.Controls.Add(this.panelList);
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "AddPanelForm";
            this.Text = "AddPanelForm";
            this.Deactivate += new System.EventHandler(this.AddPanelForm_Deactivate);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// When clicking the add button this form is brought up with available panels to add to 
        /// the taskbar we are currently customizing.
        /// </summary>
        /// <param name="parentForm">The main organizer form for this program.  We need this
        /// to determine which panels are active already and to send back the selected panel
        /// to add to the new taskbar.</param>
        public AddPanelForm(OrganizeForm parentForm)
        {
            // Shared by all five sources, so items are numbered 0, 1, 2… in the order they are
            // added, whatever source they come from.
            int itemCounter = 0;
            // InitializeText must run after InitializeComponent, because it sets text on menu
            // items that InitializeComponent creates.
            InitializeComponent();
            InitializeText();
            this.panelList.MouseUp += new MouseEventHandler(this.panelList_MouseUp);
            this.panelList.KeyDown += new KeyEventHandler(panelList_KeyDown);

            this.parentForm = parentForm;

            // Because of the short-circuit, the width and height are written to the registry only
            // when the resolution is supported. If that write fails, the whole TitaniumAlloy
            // plugin group is left out.
            if (Common.IsResolutionSupported() && WriteDeviceResolution())
            {
                for (int i = 0; i < Common.TitaniumAlloyPluginNames.Length; i++)
                {
                    // The name, friendly-name and Guid arrays are read with the same index i, so
                    // they must stay in step.
                    if (!parentForm.IsPluginActive(Common.TitaniumAlloyPluginNames[i]))
                    {
                        PanelItem panelItem = new PanelItem(
                           Common.TitaniumAlloyPluginNames[i],
                           Common.TitaniumAlloyPluginFriendlyNames[i],
                           itemCounter,
                           new Guid(Common.TitaniumAlloyPluginGuid[i]),
                           Common.TitaniumKeyPath + "\\" + Common.TitaniumAlloyPluginNames[i],
                           Common.TitaniumAlloyPluginNames[i]);
                        panelList.Items.Add(panelItem);
                        itemCounter++;
                    }
                }
            }

            // Unlike the first group, default plugins are listed without any resolution check.
            for (int i = 0; i < Common.DefaultPluginNames.Length; i++)
            {
                if (!parentForm.IsPluginActive(Common.DefaultPluginNames[i]))
                {
                    PanelItem panelItem = new PanelItem(
                       Common.DefaultPluginNames[i],
                       Common.DefaultPluginFriendlyNames[i],
                       itemCounter,
                       new Guid(Common.DefaultPluginGuid[i]),
                       Common.TitaniumKeyPath + "\\" + Common.DefaultPluginNames[i],
                       Common.DefaultPluginNames[i]);
                    panelList.Items.Add(panelItem);
                    itemCounter++;
                }
            }

            List<ICustomPanel> panels = parentForm.CustomPanels;
            foreach (ICustomPanel panel in panels)
            {
                // Any exception from a plugin's members skips only that panel and keeps the rest
                // of the loop running.
                try
                {
                    if (!parentForm.IsPluginActive(panel.Name))
                    {
                        // The raw bounds are passed here. WriteDeviceResolution swaps them into
                        // width ≤ height before it stores them.
                        Rectangle r = Screen.PrimaryScreen.Bounds;
                        if (panel.IsResolutionSupported(r.Width, r.Height))
                        {
                            // Every custom panel gets the same RegistryPluginGUID. The panel name
                            // tells them apart.
                            PanelItem panelItem = new PanelItem(
                               panel.Name,
                               panel.FriendlyName,
                               itemCounter,
                               new Guid(Common.RegistryPluginGUID),
                               Common.TitaniumKeyPath + "\\" + panel.Name,
                               panel.Name);
                            panelList.Items.Add(panelItem);
                            itemCounter++;
                        }
                    }
                }
                catch
                {
                }
            }

            // Inbox Shortcuts Plugin is special.  Since it doesn't load assemblies, 
            // we need to hard code these (in the known assembly list).
            for (int i = 0; i < Common.KnownPanels.Length; i++)
            {
                string panelName = Common.KnownPanels[i];

                bool found = false;
                // A known panel that is already active is skipped before the custom-panel and
                // registry checks.
                if (!parentForm.IsPluginActive(panelName))
                {
                    // Check if this panel is in the custom panel list, 
                    foreach (ICustomPanel panel in panels)
                    {
                        try
                        {
                            // A match means the custom-panel loop above has already handled this
                            // name, so the registry check is skipped.
                            if (panelName.Equals(panel.Name))
                            {
                                found = true;
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }

                    if (!found)
                    {
                        // Check whether it is registered.
                        RegistryKey titaniumKey = null;
                        RegistryKey panelKey = null;
                        try
                        {
                            // If the TitaniumAlloy key is absent, titaniumKey is null. The next
                            // call then throws, and the catch skips this panel.
                            titaniumKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Common.TitaniumKeyPath);
                            panelKey = titaniumKey.OpenSubKey(panelName);
                            // OpenSubKey returns null for a missing subkey, so only registered
                            // known panels are listed.
                            if (panelKey != null)
                            {
                                PanelItem panelItem = new PanelItem(
                                    panelName,  // panel name is same as dll name for these
                                    Common.KnownPanelFriendlyNames[i],
                                    itemCounter,
                                    new Guid(Common.RegistryPluginGUID),
                                    Common.TitaniumKeyPath + "\\" + panelName,
                                    panelName); // layout is same as dll name for these
                                panelList.Items.Add(panelItem);
                                itemCounter++;
                            }
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // Both keys are closed here whether the lookup succeeded, found
                            // nothing, or threw.
                            if (panelKey != null)
                            {
                                panelKey.Close();
                                panelKey = null;
                            }
                            if (titaniumKey != null)
                            {
                                titaniumKey.Close();
                                titaniumKey = null;
                            }
                        }
                    }
                }
            }

            // Now do registered panels.  Registered panels are not known until we read the Known Registry value
            {
                RegistryKey titaniumKey = null;
                try
                {
                    titaniumKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Common.TitaniumKeyPath);
                    // If the value is missing, panelsString is null and Split throws. The outer
                    // catch then skips every registered panel, but the Refresh below still runs.
                    string panelsString = (string)titaniumKey.GetValue(Common.KnownPlugins);
                    string[] panels2 = panelsString.Split(';');
                    foreach (string s in panels2)
                    {
                        try
                        {
                            // Ignore if he's already in the list.  Can happen when registry is edited because
                            // there is nothing checking for duplicates.
                            bool found = false;
                            // The check covers items from all earlier sources and earlier entries
                            // in this same value. For "A;B;A", A is added once.
                            foreach (PanelItem p in panelList.Items)
                            {
                                if (p.PanelName.Equals(s))
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (found || parentForm.IsPluginActive(s))
                            {
                                continue;
                            }

                            // If the subkey is missing, panelKey is null and GetValue throws. The
                            // catch skips this entry without advancing itemCounter.
                            using (RegistryKey panelKey = titaniumKey.OpenSubKey(s))
                            {
                                PanelItem panelItem = new PanelItem(
                                    s,
                                    (string)panelKey.GetValue(Common.LocName),
                                    itemCounter,
                                    new Guid((string)panelKey.GetValue(Common.GUID)),
                                    Common.TitaniumKeyPath + "\\" + s,
                                    (string)panelKey.GetValue(Common.Layout));
                                panelList.Items.Add(panelItem);
                            }
                            // The counter advances only after a successful Add, so the numbering
                            // has no gaps.
                            itemCounter++;
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    if (titaniumKey != null)
                    {
                        titaniumKey.Close();
                    }
                }
                // Sits outside the try, so it runs after all items are added even when reading the
                // registry failed.
                panelList.Refresh(0);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Initialize text for display.
        /// </summary>
        private void InitializeText()
        {
            menuItem1.Text = Resources.AddMenuItem;
            menuItem2.Text = Resources.CancelMenuItem;
        }

        void panelList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                this.AddSelectedPanel();
            }
        }

        private void panelList_MouseUp(object sender, MouseEventArgs e)
        {
            // Passes the tap position to the list, which decides which item it hits.
            this.panelList.HandleMouseUp(e.X, e.Y);
        }

        /// <summary>
        /// Event handler.
        /// </summary>
        private void menuItem2_Click(object sender, System.EventArgs e)
        {
            // Closes without sending anything to the organizer.
            Close();
        }
        /// <summary>
        /// Event handler.
        /// </summary>
        private void menuItem1_Click(object sender, System.EventArgs e)
        {
            this.AddSelectedPanel();
        }

        /// <summary>
        /// Either the user has double clicked on a panel and clicked the add button and we 
        /// must add the selected panel to the parent form for insertion.
        /// </summary>
        private void AddSelectedPanel()
        {
            // Runs from both the Add menu item and the Enter key.
            if (panelList.HasSelectedItem())
            {
                PanelItem panelItem = (PanelItem)panelList.SelectedItem;
                string panelName = panelItem.PanelName;
                // PanelItem.Name holds the friendly name given as the constructor's second
                // argument. PanelName holds the first.
                string friendlyName = panelItem.Name;
                string guid = panelItem.Guid.ToString();
                string dataSource = panelItem.DataSource;
                string layout = panelItem.Layout;
                // The organizer receives the panel before any plugin add form is shown.
                this.parentForm.AddPanel(panelName, friendlyName, guid, dataSource, layout);

                // Plugins that pass IsMyPlugin are looked up in MyPanels. All others, except
                // Microsoft plugins, are looked up in CustomPanels.
                if (Common.IsMyPlugin(panelItem))
                {
                    List<ICustomPanel> panels = this.parentForm.MyPanels;
                    foreach (ICustomPanel panel in panels)
                    {
                        try
                        {
                            // The loop does not break, so every panel with this name that has an
                            // add form shows it in turn.
                            if (panel.Name.Equals(panelName) && panel.HasAddForm())
                            {
                                Common.ShowForm(this, panel.GetAddForm());
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                else if (!Common.IsMicrosoftPlugin(panelItem))    // Add Form for Microsoft Plugins bring up apps which is not what we want to do.
                {
                    List<ICustomPanel> panels = this.parentForm.CustomPanels;
                    foreach (ICustomPanel panel in panels)
                    {
                        try
                        {
                            if (panel.Name.Equals(panelName) && panel.HasAddForm())
                            {
                                Common.ShowForm(this, panel.GetAddForm());
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                // Closes only after a panel was added. With no selection, the warning below leaves
                // the form open.
                Close();
            }
            else
            {
                MessageBox.Show(Resources.PleaseSelectAPanel, "", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        private void AddPanelForm_Deactivate(object sender, EventArgs e)
        {
            // Any loss of activation closes the form and discards the selection.
            Close();
        }
        #endregion

        #region Support Methods
        /// <summary>
        /// For plugins to use
        /// </summary>
        private bool WriteDeviceResolution()
        {
            // Stores the primary screen size under the TitaniumAlloy key as two DWORD values. The
            // method comment says these are for plugins to use.
            bool success = false;
            Rectangle r = Screen.PrimaryScreen.Bounds;
            int w = r.Width;
            int h = r.Height;
            // Stores the screen in portrait terms. For example, bounds of 640×480 are written as
            // width 480 and height 640.
            if (w > h)
            {
                int temp = w;
                w = h;
                h = temp;
            }
            try
            {
                // SetValue takes a full key name, so the root name is joined to the TitaniumAlloy
                // key path.
                Registry.SetValue(Common.HKLM + "\\" + Common.TitaniumKeyPath,
                                "TitaniumAlloyScreenWidth",
                                w,
                                RegistryValueKind.DWord);
                Registry.SetValue(Common.HKLM + "\\" + Common.TitaniumKeyPath,
                                "TitaniumAlloyScreenHeight",
                                h,
                                RegistryValueKind.DWord);
                success = true;
            }
            catch
            {
                // Any failure returns false, which makes the constructor leave out the
                // TitaniumAlloy plugin group.
                success = false;
            }
            return success;
        }
        #endregion
    }
}
