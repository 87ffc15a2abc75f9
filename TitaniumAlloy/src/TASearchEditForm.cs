/*
 * Edits the list of search providers shown by a SearchPanel. In add mode the panel is cleared and
 * the list starts from the providers stored in the registry's SearchProviders subkey. In edit mode
 * the list starts from the panel's current pages. The user can add, edit, remove, exclude or reset
 * providers. Add, edit and remove reload the registry arrays so that a later Reset shows the
 * registry's current state. Whenever the form closes, the Closing handler clears the SearchPanel
 * and refills it from the list in list order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.WindowsCE.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace TitaniumAlloy
{
    /// <summary>
    /// TASearchEditForm.
    /// </summary>
    internal class TASearchEditForm : System.Windows.Forms.Form
    {
        #region Fields
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Label label1;
        private PanelList panelList1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItem7;

        // Search Providers
        private string[] searchProviderNames;
        /// <summary>
        /// Parallel to searchProviderNames: the URL at index i belongs to the name at index i. Both
        /// are null after a failed load.
        /// </summary>
        private string[] searchProviderURLs;

        private bool editMode;      // else add mode
        /// <summary>
        /// Read in edit mode to fill the list, and rewritten by the Closing handler.
        /// </summary>
        private SearchPanel searchPanel;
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
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panelList1 = new PanelList();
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
            this.menuItem2.MenuItems.Add(this.menuItem4);
            this.menuItem2.MenuItems.Add(this.menuItem5);
            this.menuItem2.MenuItems.Add(this.menuItem6);
            this.menuItem2.MenuItems.Add(this.menuItem7);
            this.menuItem2.MenuItems.Add(this.menuItem3);
            this.menuItem2.Text = "sk2text";
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "add provider text";
            this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Text = "edit text";
            this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "remove text";
            this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Text = "-";
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "reset text";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(480, 51);
            this.label1.Text = "instruction text";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.Highlight;
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Location = new System.Drawing.Point(0, 51);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(480, 2);
            this.label2.Text = "label2";
            // 
            // panelList1
            // 
            this.panelList1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelList1.Location = new System.Drawing.Point(0, 153);
            this.panelList1.Name = "panelList1";
            this.panelList1.Size = new System.Drawing.Size(480, 383);
            this.panelList1.TabIndex = 1;
            this.panelList1.Text = "panelList1";
            // 
            // TASearchEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 536);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panelList1);
            this.Controls.Add(this.label1);
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "TASearchEditForm";
            this.Text = "Home Screen Customizer";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TASearchEditForm_Closing);
            this.Resize += new System.EventHandler(this.TASearchEditForm_Resize);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TASearchEditForm(bool editMode, SearchPanel searchPanel)
        {
            this.editMode = editMode;
            this.searchPanel = searchPanel;
            this.searchProviderNames = null;
            this.searchProviderURLs = null;

            InitializeComponent();
            InitializeText();

            if (!editMode)
            {
                // On add mode, we don't display the active providers so set them as inactive now.
                searchPanel.Clear();
            }

            this.panelList1.MouseDown += new MouseEventHandler(this.panelList1_MouseDown);
            this.panelList1.MouseUp += new MouseEventHandler(this.panelList1_MouseUp);
            this.panelList1.MouseMove += new MouseEventHandler(this.panelList1_MouseMove);
            // A newly generated Guid matches none of the items here, because they all carry
            // Guid.Empty.
            this.panelList1.SetFavorite(Guid.NewGuid());

            // Chooses the delete icons by the vertical DPI: one set for STANDARD_DPI, one for 192,
            // and the 128 set for any other value. The chosen icon's width also sets the size of
            // the delete tap zone.
            if (Common.GetDeviceCaps(System.IntPtr.Zero, Common.LOGPIXELSY) == Common.STANDARD_DPI)
            {
                this.panelList1.DeleteIcon = Resources.Delete_96;
                this.panelList1.DeleteHighlightIcon = Resources.DeleteHighlight_96;
            }
            else if (Common.GetDeviceCaps(System.IntPtr.Zero, Common.LOGPIXELSY) == 192)
            {
                this.panelList1.DeleteIcon = Resources.Delete_192;
                this.panelList1.DeleteHighlightIcon = Resources.DeleteHighlight_192;
            }
            else
            {
                this.panelList1.DeleteIcon = Resources.Delete_128;
                this.panelList1.DeleteHighlightIcon = Resources.DeleteHighlight_128;
            }

            // Must run before ResetSearchProviders, which builds the list from the arrays filled
            // here.
            LoadSearchProviders();
            
            if (editMode)
            {
                // Use the controls in search panel to initialize this panel.
                List<SearchPanelPage> pages = searchPanel.GetPagesCollection();
                for (int i = 0; i < pages.Count; i++)
                {
                    // Each item stores the URL as its PanelName and the display text as its Name.
                    // The Closing handler writes them back in that pairing.
                    this.panelList1.Items.Add(new PanelItem(pages[i].SearchURL, pages[i].DisplayText, 0, Guid.Empty, "", ""));
                }
            }
            else
            {
                ResetSearchProviders();
            }

            LayoutControls();
        }

        private void ResetSearchProviders()
        {
            this.panelList1.Items.Clear();
            // If loading failed and the arrays are null, Reset leaves the list empty.
            if (this.searchProviderNames != null)
            {
                for (int i = 0; i < this.searchProviderNames.Length; i++)
                {
                    this.panelList1.Items.Add(new PanelItem(this.searchProviderURLs[i], this.searchProviderNames[i], 0, Guid.Empty, "", ""));
                }
            }
            panelList1.Refresh(0);
        }

        private void LoadSearchProviders()
        {
            RegistryKey subkey = null;
            try
            {
                // CreateSubKey opens the key or creates it if it is missing. Each value name is a
                // display name, and its data is that provider's URL.
                subkey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Common.TitaniumKeyPath + "\\" + Common.TitaniumAlloyPluginNames[(int)PluginsIndex.Search] + "\\SearchProviders");
                this.searchProviderNames = subkey.GetValueNames();
                this.searchProviderURLs = new string[this.searchProviderNames.Length];
                for (int i = 0; i < this.searchProviderNames.Length; i++)
                {
                    // A value that is not a string makes this cast throw. The catch then resets
                    // both arrays to null.
                    this.searchProviderURLs[i] = (string)subkey.GetValue(this.searchProviderNames[i]);
                }
            }
            catch
            {
                this.searchProviderNames = null;
                this.searchProviderURLs = null;
            }
            finally
            {
                if (subkey != null)
                {
                    subkey.Close();
                }
            }
        }
        #endregion

        #region Constructor and Overridden Methods
        /// <summary>
        /// Initialize text for display.
        /// </summary>
        private void InitializeText()
        {
            this.menuItem1.Text = Resources.SaveMenuItem;
            this.menuItem4.Text = Resources.AddSearchProviderMenuItem;
            this.menuItem2.Text = Resources.MenuMenuItem;
            this.menuItem3.Text = Resources.ResetMenuItem;
            this.menuItem5.Text = Resources.EditMenuItem;
            this.menuItem6.Text = Resources.RemoveMenuItem;
            this.label1.Text = Resources.TASearchEditFormInstruction;
        }
        #endregion

        #region Event Handlers
        private void panelList1_MouseMove(object sender, MouseEventArgs e)
        {
            this.panelList1.HandleMouseMove(e.X, e.Y);
        }

        private void panelList1_MouseUp(object sender, MouseEventArgs e)
        {
            this.panelList1.HandleMouseUp(e.X, e.Y);
        }

        private void panelList1_MouseDown(object sender, MouseEventArgs e)
        {
            // Taps up to twice the width of the delete icon drawn at this DPI from the left edge
            // count as the delete button.
            if (e.X > this.panelList1.DeleteIcon.Width * 2)
            {
                // Clicking on the name of the panel.
                this.panelList1.HandleMouseDown(e.X, e.Y, true);
            }
            else
            {
                // Clicking on the delete button.
                this.panelList1.HandleMouseDown(e.X, e.Y, false);
                // The selection is whatever HandleMouseDown just picked at the tap position.
                if (this.panelList1.HasSelectedItem())
                {
                    PanelItem panelItem = (PanelItem)this.panelList1.SelectedItem;

                    DialogResult dr = MessageBox.Show(string.Format(Resources.ExcludeConfirmationFormatString, panelItem.Name),
                              Resources.ExcludeSearchProvider, MessageBoxButtons.YesNo,
                              MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                    if (dr == DialogResult.Yes)
                    {
                        // Removes the provider from this list only. The registry entry stays, so
                        // Reset brings it back.
                        this.panelList1.Items.Remove(panelItem);
                        this.panelList1.Refresh();
                    }
                }
            }
        }

        private void TASearchEditForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Add all in search panel collection.
            searchPanel.Clear();
            // Runs on every close, including through Save. The panel ends up with the list's pages
            // in their current order.
            for (int i = 0; i < this.panelList1.Items.Count; i++)
            {
                PanelItem pi = (PanelItem)this.panelList1.Items[i];
                searchPanel.AddPage(pi.Name, pi.PanelName);
            }
        }

        private void menuItem1_Click(object sender, System.EventArgs e)
        {
            // Save selected
            Close();
        }

        private void menuItem3_Click(object sender, System.EventArgs e)
        {
            // Reset
            ResetSearchProviders();
        }
        #endregion

        #region Support Methods

        private void TASearchEditForm_Resize(object sender, System.EventArgs e)
        {
            LayoutControls();
        }

        /// <summary>
        /// Layout controls based upon window size (may change when SIP is set).
        /// </summary>
        private void LayoutControls()
        {
            // The total width and height of the work area screen
            Rectangle bounds = Screen.PrimaryScreen.WorkingArea;

            // Get size of instruction text for multi-line display
            Graphics g = this.CreateGraphics();
            Size size = Common.MeasureStringEx(g, label1.Text, label1.Font, bounds);
            g.Dispose();

            label1.Height = size.Height;
            label2.Top = label1.Top + label1.Height;
            panelList1.Top = label2.Top + label2.Height;
            // The list fills the space that is left. For example, with a 588-pixel work area and a
            // 60-pixel label1, the list starts at 62 and is 526 pixels tall minus the menu height.
            panelList1.Height = bounds.Height - panelList1.Top - SystemInformation.MenuHeight;
            label1.Width = bounds.Width;
            label2.Width = bounds.Width;
            panelList1.Width = bounds.Width;
        }
        #endregion

        private void menuItem4_Click(object sender, EventArgs e)
        {
            // Opens in add mode with an empty display name and an empty URL.
            TASearchEditProviderForm f = new TASearchEditProviderForm(true, "", "");
            Common.ShowForm(this, f);
            if (f.Saved())
            {
                // Reloads the registry arrays after Saved() reports true, so that a later Reset
                // reflects the current registry contents.
                this.LoadSearchProviders();
                this.panelList1.Items.Add(new PanelItem(f.GetSearchURL(), f.GetDisplayName(), 0, Guid.Empty, "", ""));
                this.panelList1.Refresh(0);
            }
        }

        private void menuItem5_Click(object sender, EventArgs e)
        {
            if (!this.panelList1.HasSelectedItem())
            {
                return;
            }
            // The index is taken before removal so that the edited item can go back into the same
            // position.
            int i = this.panelList1.SelectedIndex;
            PanelItem pi = (PanelItem)this.panelList1.SelectedItem;
            TASearchEditProviderForm f = new TASearchEditProviderForm(false, pi.Name, pi.PanelName);
            Common.ShowForm(this, f);
            if (f.Saved())
            {
                this.LoadSearchProviders();
                this.panelList1.Items.Remove(pi);
                // Insert at the old index is valid even for the last item, because after the
                // removal that index equals Count and the item is appended.
                this.panelList1.Items.Insert(i, new PanelItem(f.GetSearchURL(), f.GetDisplayName(), 0, Guid.Empty, "", ""));
                this.panelList1.Refresh(0);
            }
        }

        private void menuItem6_Click(object sender, EventArgs e)
        {
            if (!this.panelList1.HasSelectedItem())
            {
                return;
            }
            PanelItem pi = (PanelItem)this.panelList1.SelectedItem;

            DialogResult dr = MessageBox.Show(string.Format(Resources.RemoveConfirmationFormatString, pi.Name),
                      Resources.Confirmation, MessageBoxButtons.YesNo,
                      MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (dr == DialogResult.Yes)
            {
                RegistryKey subkey = null;
                try
                {
                    subkey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Common.TitaniumKeyPath + "\\" + Common.TitaniumAlloyPluginNames[(int)PluginsIndex.Search] + "\\SearchProviders");
                    // Deletes by display name. Passing false means a provider that has no registry
                    // value causes no exception.
                    subkey.DeleteValue(pi.Name, false);
                }
                catch
                {
                }
                finally
                {
                    if (subkey != null)
                    {
                        subkey.Close();
                    }
                }
                // The item is removed from the list even if the registry delete failed.
                this.panelList1.Items.Remove(pi);
                this.panelList1.Refresh(0);
                LoadSearchProviders();
            }
        }
    }
}
