/*
 * Form that searches cities for a query on a worker thread and lets the user pick one for a
 * WeatherPanel. The constructor builds a hidden city list, shows an instruction label, switches to
 * the wait cursor and starts FindCityThread. That thread calls WeatherPanel.FindCity, then uses
 * Invoke to either show a not-found message or hide the label, show the list and enable Select,
 * and finally to restore the cursor. Select copies the chosen item's Name and PanelName into the
 * panel's LocationFriendlyName and Location; Cancel closes without touching the panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TitaniumAlloy
{
    class TAWeatherFindCityForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Label label1;
        private PanelList cityList;

        private string queryText;
        private WeatherPanel weatherPanel;
        /// <summary>
        /// Cursor saved before the search so RestoreCursor can put it back.
        /// </summary>
        private System.Windows.Forms.Cursor previousCursor;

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
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Enabled = false;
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
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(480, 536);
            this.label1.Text = "label1";
            // 
            // TAWeatherFindCityForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 536);
            this.Controls.Add(this.label1);
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "TAWeatherFindCityForm";
            this.Text = "TAWeatherFindCityForm";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="queryText"></param>
        /// <param name="weatherPanel"></param>
        public TAWeatherFindCityForm(String queryText, WeatherPanel weatherPanel)
        {
            this.queryText = queryText;
            
            this.weatherPanel = weatherPanel;

            // Runs before InitializeComponent, so cityList is added to Controls ahead of label1;
            // both are docked to fill the form, and the list stays hidden until results arrive.
            InitializePanelList();
            InitializeComponent();
            InitializeText();

            this.previousCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();
            // The search runs off the UI thread so the form stays responsive while FindCity works;
            // the label, list visibility and cursor changes it causes go through Invoke.
            System.Threading.Thread t1 = new System.Threading.Thread(FindCityThread);
            t1.Start();
        }
        /// <summary>
        /// Invoke method to hide the instruction label
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SetLabelInvisible(object sender, EventArgs e)
        {
            label1.Visible = false;
        }

        /// <summary>
        /// Invoke method to show the city list and enable the Select menu option
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SetListVisible(object sender, EventArgs e)
        {
            this.cityList.Visible = true;
            // Select starts disabled in InitializeComponent and is enabled only here, after at
            // least one city was found.
            this.menuItem1.Enabled = true;
        }    

        /// <summary>
        /// Invoke method to notify user that the city was not found
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void UpdateLabelText(object sender, EventArgs e)
        {
            // Formats the not-found resource string with the query text the form was opened with.
            label1.Text = String.Format(Resources.WeatherPanelFindCityCityNotFound, queryText);
        }

        /// <summary>
        /// Invoke method to restore the cursor that was shown before the search
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void RestoreCursor(object sender, EventArgs e)
        {
            Cursor.Hide();
            Cursor.Current = this.previousCursor;
            this.previousCursor = null;
        }

        /// <summary>
        /// Look up matching cities and fill the list
        /// </summary>
        private void FindCityThread()
        {
            // Each dictionary key is passed as an item's first argument and each value as its
            // displayed name; an empty result keeps the list hidden and Select disabled.
            Dictionary<String, String> cities = this.weatherPanel.FindCity(queryText);

            if (cities.Count <= 0)
            {
                label1.Invoke(new EventHandler(UpdateLabelText));
            }
            else
            {
                Dictionary<String, String>.Enumerator enumerator = cities.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    this.cityList.Items.Add(new PanelItem(enumerator.Current.Key, enumerator.Current.Value, 
                        0, Guid.Empty, "", ""));
                }
                // cities found
                label1.Invoke(new EventHandler(SetLabelInvisible));
                cityList.Invoke(new EventHandler(SetListVisible));
            }
            // Runs on both branches, so the wait cursor set in the constructor is put back once
            // FindCity has returned.
            this.Invoke(new EventHandler(RestoreCursor));
        }

        /// <summary>
        /// Dynamically initialize panel list
        /// </summary>
        private void InitializePanelList()
        {
            this.SuspendLayout();

            cityList = new PanelList();

            this.cityList.Location = new System.Drawing.Point(0, 0);
            this.cityList.Name = "cityList";
            this.cityList.Size = new System.Drawing.Size(480, 536);
            this.cityList.Dock = DockStyle.Fill;
            this.cityList.TabIndex = 0;
            this.cityList.Visible = false;

            this.cityList.MouseDown += new MouseEventHandler(cityList_MouseDown);
            this.cityList.MouseMove += new MouseEventHandler(cityList_MouseMove);
            this.cityList.MouseUp += new MouseEventHandler(cityList_MouseUp);

            this.Controls.Add(this.cityList);
            this.ResumeLayout(false);
        }

        private void cityList_MouseUp(object sender, MouseEventArgs e)
        {
            cityList.HandleMouseUp(e.X, e.Y);
        }

        private void cityList_MouseMove(object sender, MouseEventArgs e)
        {
            cityList.HandleMouseMove(e.X, e.Y);
        }

        private void cityList_MouseDown(object sender, MouseEventArgs e)
        {
            // Taps pass false: this list sets no delete icons and has no delete hit area.
            cityList.HandleMouseDown(e.X, e.Y, false);
        }

        /// <summary>
        /// Initialize text fields from resources
        /// </summary>
        private void InitializeText()
        {
            label1.Text = Resources.WeatherPanelFindCityInstruction;
            menuItem1.Text = Resources.SelectMenuItem;
            menuItem2.Text = Resources.CancelMenuItem;
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            // Cancel closes without changing the weather panel.
            Close();
        }

        /// <summary>
        /// Store the selected city on the weather panel, if one was selected, and close.
        /// </summary>
        private void menuItem1_Click(object sender, EventArgs e)
        {
            // Without a selection the form still closes and the panel keeps its previous location.
            if (cityList.HasSelectedItem())
            {
                PanelItem selectedItem = (PanelItem)cityList.SelectedItem;

                this.weatherPanel.LocationFriendlyName = selectedItem.Name;
                this.weatherPanel.Location = selectedItem.PanelName;
            }
            Close();
        }
    }
}
