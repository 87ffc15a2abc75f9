/*
 * Lets the user pick one program from the Programs special folder and appends it to a list owned
 * by the caller. The constructor walks the folder tree recursively and keeps only .lnk and .exe
 * files. It leaves out files already in the caller's list and any file named "icon.lnk". Each file
 * is inserted in name order, so the list stays sorted as it is built. Select adds the highlighted
 * item to the caller's list, and both menu items close the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace TitaniumAlloy
{
    class TAAppsSelectAppForm : Form
    {
        PanelList appsList;
        /// <summary>
        /// The caller's own list object. Items added by menuItem1_Click are visible to the caller
        /// after the form closes.
        /// </summary>
        List<ListItem> chosenApps;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;

        public TAAppsSelectAppForm(List<ListItem> chosenApps)
        {
            InitializePanelList();
            InitializeComponent();
            InitializeText();
            // Must be assigned before PopulatePanelList, which reads it to leave out apps that are
            // already chosen.
            this.chosenApps = chosenApps;
            PopulatePanelList(Common.GetSpecialFolder(Common.SpecialFolders.CSIDL_PROGRAMS));
        }

        private void InitializeText()
        {
            this.menuItem1.Text = Resources.SelectMenuItem;
            this.menuItem2.Text = Resources.CancelMenuItem;
        }

        private void InitializePanelList()
        {
            this.SuspendLayout();
            this.appsList = new PanelList();
            this.appsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.appsList.Location = new System.Drawing.Point(0, 0);
            this.appsList.Name = "appsList";
            this.appsList.Size = new System.Drawing.Size(480, 536);
            this.appsList.TabIndex = 0;
            this.appsList.MouseDown += new MouseEventHandler(appsList_MouseDown);
            this.appsList.MouseMove += new MouseEventHandler(appsList_MouseMove);
            this.appsList.MouseUp += new MouseEventHandler(appsList_MouseUp);
            this.Controls.Add(appsList);
            this.ResumeLayout(false);
        }

        private void PopulatePanelList(string directory)
        {
            foreach (string file in Directory.GetFiles(directory))
            {
                bool found = false;
                // Lowercasing makes the extension test case-insensitive, so "App.LNK" also
                // matches.
                if (file.ToLower().EndsWith(".lnk") || file.ToLower().EndsWith(".exe"))
                {
                    // This test compares the exact file name and is case-sensitive.
                    if (!Path.GetFileName(file).Equals("icon.lnk"))  // Hide this icon for Windows Mobile 5.0
                    {
                        foreach (PanelItem pi in chosenApps)
                        {
                            // Compares full paths, because each item's PanelName holds the file's
                            // full path.
                            if (pi.PanelName.Equals(file))
                            {
                                found = true;
                            }
                        }
                        if (!found)
                        {
                            bool inserted = false;
                            string appName = Path.GetFileNameWithoutExtension(file);
                            // Insertion sort on display names. With [Calc, Word], "Notes" goes in
                            // at index 1, in front of the first name that compares greater. A name
                            // equal to one already listed goes after it.
                            for (int i = 0; i < appsList.Items.Count; i++)
                            {
                                if (appsList.Items[i].Name.CompareTo(appName) > 0)
                                {
                                    appsList.Items.Insert(i, new PanelItem(file, appName, 0, Guid.Empty, "", ""));
                                    inserted = true;
                                    break;
                                }
                            }
                            if (!inserted)
                            {
                                // Appended when no listed name compares greater, which includes
                                // the first item added.
                                appsList.Items.Add(new PanelItem(file, appName, 0, Guid.Empty, "", ""));
                            }
                        }
                    }
                }
            }
            // Subfolders are searched after the files in the current folder. Because each insert
            // sorts against the whole list, the final order is by name across all folders.
            foreach (string d in Directory.GetDirectories(directory))
            {
                PopulatePanelList(d);
            }
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            if (this.appsList.HasSelectedItem())
            {
                // With no selection, nothing is added, but the form still closes.
                chosenApps.Add(this.appsList.SelectedItem);
            }
            Close();
        }

        private void appsList_MouseMove(object sender, MouseEventArgs e)
        {
            this.appsList.HandleMouseMove(e.X, e.Y);
        }

        private void appsList_MouseUp(object sender, MouseEventArgs e)
        {
            this.appsList.HandleMouseUp(e.X, e.Y);
        }

        private void appsList_MouseDown(object sender, MouseEventArgs e)
        {
            this.appsList.HandleMouseDown(e.X, e.Y, false);
        }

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
            // TAAppsSelectAppForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 536);
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "TAAppsSelectAppForm";
            this.Text = "TAAppsSelectAppForm";
            this.ResumeLayout(false);
        }
    }
}
