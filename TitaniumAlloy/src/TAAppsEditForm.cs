/*
 * Lets the user edit the list of app pages kept by an AppsPanel, up to MAX_APPS entries. The
 * constructor fills a PanelList from the panel's pages. A press in the left delete column removes
 * that item, and Add opens a selection form that adds to the same item collection. Add stays
 * disabled while the list holds MAX_APPS or more. Closing the form writes the list back to the
 * panel through Save, replacing what it held.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TitaniumAlloy
{
    internal class TAAppsEditForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Add is disabled once the list holds this many entries and is enabled again after a
        /// deletion.
        /// </summary>
        private const int MAX_APPS = 8;

        private AppsPanel appsPanel;
        private PanelList appsList;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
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
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(480, 65);
            this.label1.Text = "instruction text";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.Highlight;
            this.label2.Location = new System.Drawing.Point(0, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(480, 2);
            this.label2.Text = "label2";
            // 
            // TAAppsEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 536);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "TAAppsEditForm";
            this.Text = "TAAppsEditForm";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TAAppsEditForm_Closing);
            this.Resize += new System.EventHandler(this.TAAppsEditForm_Resize);
            this.ResumeLayout(false);
        }
        #endregion

        public TAAppsEditForm(AppsPanel appsPanel)
        {
            // The list is created and added to Controls before InitializeComponent, then
            // InitializeText sets the texts. LayoutControls comes after that because it measures
            // label1's final text.
            InitializePanelList();
            InitializeComponent();
            InitializeText();
            this.appsPanel = appsPanel;
            LayoutControls();

            foreach (AppsPanelPage page in appsPanel.GetPagesCollection())
            {
                // PanelName keeps the full file path for Save, and the shown name is the file name
                // without its extension, so \Windows\calc.lnk shows as calc.
                appsList.Items.Add(new PanelItem(page.FilePath, System.IO.Path.GetFileNameWithoutExtension(page.FilePath), 0, Guid.Empty, "", ""));
            }

            if (appsList.Items.Count >= MAX_APPS)
                this.menuItem2.Enabled = false;
        }

        private void InitializeText()
        {
            // Overwrites the designer texts with strings from Resources.
            this.menuItem1.Text = Resources.SaveMenuItem;
            this.menuItem2.Text = Resources.AddMenuItem;
            this.label1.Text = Resources.TAAppsEditFormInstruction;
        }

        private void InitializePanelList()
        {
            this.SuspendLayout();

            this.appsList = new PanelList();
            this.appsList.Location = new Point(0, 0);
            this.appsList.Name = "appsList";
            this.appsList.Size = new Size(480, 536);
            this.appsList.TabIndex = 0;
            this.appsList.MouseDown += new MouseEventHandler(appsList_MouseDown);
            this.appsList.MouseMove += new MouseEventHandler(appsList_MouseMove);
            this.appsList.MouseUp += new MouseEventHandler(appsList_MouseUp);
            appsList.SetFavorite(Guid.NewGuid());

            // choose the delete icons by the vertical DPI (LOGPIXELSY)
            if (Common.GetDeviceCaps(IntPtr.Zero, Common.LOGPIXELSY) == Common.STANDARD_DPI)
            {
                appsList.DeleteIcon = Resources.Delete_96;
                appsList.DeleteHighlightIcon = Resources.DeleteHighlight_96;
            }
            else if (Common.GetDeviceCaps(IntPtr.Zero, Common.LOGPIXELSY) == 192)
            {
                appsList.DeleteIcon = Resources.Delete_192;
                appsList.DeleteHighlightIcon = Resources.DeleteHighlight_192;
            }
            else
            {
                appsList.DeleteIcon = Resources.Delete_128;
                appsList.DeleteHighlightIcon = Resources.DeleteHighlight_128;
            }

            this.Controls.Add(appsList);
            this.ResumeLayout(false);
        }
        private void appsList_MouseUp(object sender, MouseEventArgs e)
        {
            this.appsList.HandleMouseUp(e.X, e.Y);
        }

        private void appsList_MouseMove(object sender, MouseEventArgs e)
        {
            this.appsList.HandleMouseMove(e.X, e.Y);
        }

        private void appsList_MouseDown(object sender, MouseEventArgs e)
        {
            // Presses to the right of twice the delete icon width are ordinary presses. With a
            // 32-pixel icon, x = 70 is ordinary and x = 40 falls in the delete column.
            if (e.X > appsList.DeleteIcon.Width * 2)
            {
                this.appsList.HandleMouseDown(e.X, e.Y, true);
                return;
            }

            // In the delete column the press is passed to the list with false. If the list then
            // reports a selected item, that item is removed at once and Add is enabled again,
            // since the count dropped.
            this.appsList.HandleMouseDown(e.X, e.Y, false);

            if (appsList.HasSelectedItem())
            {
                PanelItem item = (PanelItem)appsList.SelectedItem;
                appsList.Items.Remove(item);
                appsList.Refresh();

                this.menuItem2.Enabled = true;
            }
        }

        private void TAAppsEditForm_Resize(object sender, EventArgs e)
        {
            LayoutControls();
        }

        private void LayoutControls()
        {
            Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;

            // label1 is sized to its measured text, so a long instruction pushes the separator and
            // the list further down.
            Graphics grfx = this.CreateGraphics();
            Size stringSize = Common.MeasureStringEx(grfx, label1.Text, label1.Font, workingArea);
            grfx.Dispose();
            label1.Height = stringSize.Height;

            label2.Top = label1.Top + label1.Height;
            appsList.Top = label2.Top + label2.Height;
            // The list fills what is left above the menu bar. With a working height of 588, list
            // top 62 and menu height 52, it gets 474 pixels.
            appsList.Height = workingArea.Height - appsList.Top - SystemInformation.MenuHeight;

            label1.Width = workingArea.Width;
            label2.Width = workingArea.Width;
            appsList.Width = workingArea.Width;
        }

        private void Save()
        {
            // The panel is cleared, then AddProgram runs for each item in list order, so the panel
            // receives the list's paths in the order shown.
            appsPanel.Clear();

            foreach (PanelItem item in appsList.Items)
            {
                appsPanel.AddProgram(item.PanelName);
            }
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            Save();
            // Close raises Closing, which calls Save again, so Save runs twice on this path;
            // closing any other way saves once.
            this.Close();
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            // The selection form changes appsList.Items directly, so the list is refreshed and the
            // count is checked again afterwards.
            Common.ShowForm(this, new TAAppsSelectAppForm(appsList.Items));
            appsList.Refresh(0);

            if (appsList.Items.Count >= MAX_APPS)
                this.menuItem2.Enabled = false;
        }

        private void TAAppsEditForm_Closing(object sender, CancelEventArgs e)
        {
            Save();
        }
    }
}
