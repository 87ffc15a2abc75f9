/*
 * Implements a search dialog with a box and a list of recent searches, which is kept in ten
 * registry values named history0 to history9 under the TASearch key. The constructor loads the
 * non-blank values into historyList. A typed search or a tapped history entry fills the current
 * engine's URL template, starts a process with the resulting URL, moves that query to the top of
 * the list, writes the list back to the registry and closes the form. The form also closes
 * whenever it loses focus.
 */
namespace TitaniumAlloy {
    
    /// <summary>
    /// SearchForm
    /// </summary>
    internal class SearchForm : System.Windows.Forms.Form {
        
        private string engine;
        
        private string searchURL;
        
        /// <summary>
        /// Maps each engine menu item to its query URL template; item_Click reads it to switch
        /// engines.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Windows.Forms.MenuItem, string> searchEngines;
        
        private System.ComponentModel.IContainer components;
        
        private System.Windows.Forms.MainMenu mainMenu1;
        
        private System.Windows.Forms.TextBox searchBox;
        
        private System.Windows.Forms.Button searchButton;
        
        private System.Windows.Forms.Label engineLabel;
        
        private System.Windows.Forms.Label historyLabel;
        
        private ListView historyList;
        
        private System.Windows.Forms.MenuItem menuItem2;
        
        private System.Windows.Forms.MenuItem menuItem3;
        
        private System.Windows.Forms.MenuItem menuItem4;
        
        private System.Windows.Forms.MenuItem menuItem5;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="engine">string engine</param>
        /// <param name="searchURL">string searchURL</param>
        public SearchForm(string engine, string searchURL) {
            this.engine = engine;
            this.searchURL = searchURL;
            this.searchEngines = new System.Collections.Generic.Dictionary<System.Windows.Forms.MenuItem, string>();
            // InitializeComponent creates the controls, so it must run before InitializeText and
            // the engineLabel assignment, which would otherwise touch null fields.
            this.InitializeComponent();
            this.InitializeText();
            Common.SetButtonTheme(searchButton);
            this.engineLabel.Text = engine;
            this.historyList.Items.Clear();
            for (int i=0; i < 10; i++) { 
               string temp = (string)Microsoft.Win32.Registry.GetValue(Common.HKLM + "\\" + Common.TitaniumKeyPath + "\\TASearch", "history" + i, "");
               // Values cleared by menuItem3_Click are empty strings, so this skips them along
               // with missing values, which come back as the "" default.
               if (temp != null && temp.Trim().Length > 0) {
                  this.historyList.Items.Add(new ListItem(temp.Trim(), 0));
               }
            }
            this.historyList.Refresh(0);
        }
        
        /// <summary>
        /// The child window is created after base.OnLoad because it is parented to this.Handle. It
        /// has zero size and is created from the window class named by Common.WC_SIPPREF.
        /// </summary>
        protected override void OnLoad(System.EventArgs e) {
            base.OnLoad(e);
            Common.SHInitExtraControls();
            Common.CreateWindowEx(0, Common.WC_SIPPREF, "", Common.WS_CHILD, 0, 0, 0, 0, this.Handle, System.IntPtr.Zero, System.IntPtr.Zero, System.IntPtr.Zero);
        }
        
        private void InitializeText() {
            this.menuItem2.Text = Resources.MenuMenuItem;
            this.menuItem3.Text = Resources.ClearHistoryMenuItem;
            this.menuItem5.Text = Resources.ExitMenuItem;
            this.searchButton.Text = Resources.Search;
            this.historyLabel.Text = Resources.RecentSearches;
            this.Text = Resources.Search;
        }
        
        private void item_Click(object sender, System.EventArgs e) {
            // The clicked item's own text becomes the engine label, and its dictionary entry
            // becomes the new URL template.
            this.SwitchSearchEngine(((System.Windows.Forms.MenuItem)(sender)).Text, this.searchEngines[((System.Windows.Forms.MenuItem)(sender))]);
        }
        
        private void DoSearch(string query) {
            // Every "%s" in the template becomes the trimmed, URL-encoded query; for example, "
            // red fox " with "q=%s" gives "q=red+fox".
            string url = this.searchURL.Replace("%s", System.Web.HttpUtility.UrlEncode(query.Trim()));
            System.Diagnostics.Process.Start(":MSPIE", url);
        }
        
        private void SwitchSearchEngine(string engineName, string queryURL) {
            this.engineLabel.Text = engineName;
            this.searchURL = queryURL;
        }
        
        /// <summary>
        /// Writes one value per list item by position, so the top item lands in history0. Values at
        /// indexes past the list's end are left untouched.
        /// </summary>
        private void SaveHistory() {
            for (int i=0; i < this.historyList.Items.Count; i++) {
                Microsoft.Win32.Registry.SetValue(Common.HKLM + "\\" + Common.TitaniumKeyPath + "\\TASearch", "history" + i, this.historyList.Items[i].Name);
            }
        }
        
        private void searchForm_Resize(object sender, System.EventArgs e) {
            // Each control keeps its left offset as a matching right margin; with Width 480 and
            // Left 4 the width becomes 472.
            this.searchBox.Width = this.Width - this.searchBox.Left * 2;
            this.searchButton.Width = this.searchBox.Width;
            this.engineLabel.Width = this.Width - this.engineLabel.Left * 2;
            this.historyLabel.Width = this.Width - this.historyLabel.Left * 2;
            this.historyList.Width = this.Width - this.historyList.Left * 2;
            // The list stretches from its top edge to the bottom of the form.
            this.historyList.Height = this.Height - this.historyList.Top;
        }
        
        private void searchButton_Click(object sender, System.EventArgs e) {
            this.DoSearch();
        }
        
        private void DoSearch() {
            string query = this.searchBox.Text;
            this.DoSearch(query);
            // An existing entry equal to the query is moved to the front instead of being
            // duplicated. Only a query not found in the list is inserted as a new entry.
            bool exists = false;
            for (int i=0; i < this.historyList.Items.Count; i++) {
                ListItem item = this.historyList.Items[i];
                if (item.Name.Equals(query)) {
                    exists = true;
                    this.historyList.Items.Remove(item);
                    this.historyList.Items.Insert(0, item);
                }
            }
            if (!(exists)) {
                this.historyList.Items.Insert(0, new ListItem(query, 0));
            }
            // The reordered list is written out before closing, so the next SearchForm loads it in
            // this order.
            this.SaveHistory();
            this.Close();
        }
        
        /// <summary>
        /// Losing activation dismisses the form, so switching away acts like cancelling.
        /// </summary>
        private void searchForm_Deactivate(object sender, System.EventArgs e) {
            this.Close();
        }
        
        private void historyList_ItemActivate(object sender, System.EventArgs e) {
            // Activation can fire with nothing selected; in that case no search, reorder or close
            // happens.
            if (this.historyList.HasSelectedItem()) {
                this.DoSearch(this.historyList.SelectedItem.Name);
                ListItem item = this.historyList.SelectedItem;
                this.historyList.Items.Remove(item);
                this.historyList.Items.Insert(0, item);
                this.SaveHistory();
                this.Close();
            }
        }
        
        private void historyList_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
            this.historyList.HandleMouseUp(e.X, e.Y);
        }
        
        private void historyList_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
            this.historyList.HandleMouseDown(e.X, e.Y);
        }
        
        private void historyList_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
            this.historyList.HandleMouseMove(e.X, e.Y);
        }
        
        private void menuItem3_Click(object sender, System.EventArgs e) {
            // Blanks all ten slots rather than deleting them; the constructor treats blank values
            // as absent.
            for (int i=0; i < 10; i++) { 
                Microsoft.Win32.Registry.SetValue(Common.HKLM + "\\" + Common.TitaniumKeyPath + "\\TASearch", "history" + i, "");
            }
            this.historyList.Items.Clear();
            this.historyList.Refresh(0);
        }

        private void menuItem5_Click(object sender, System.EventArgs e) {
            this.Close();
        }

        private void searchBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            // Pressing Return in the box runs the same path as the Search button.
            if (e.KeyCode == System.Windows.Forms.Keys.Return) {
                this.DoSearch();
            }
        }
        
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// The placeholder Text values set here are replaced by InitializeText with resource
        /// strings right after this method returns.
        /// </summary>
        private void InitializeComponent() {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.searchBox = new System.Windows.Forms.TextBox();
            this.searchButton = new System.Windows.Forms.Button();
            this.engineLabel = new System.Windows.Forms.Label();
            this.historyLabel = new System.Windows.Forms.Label();
            this.historyList = new ListView();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.menuItem3);
            this.menuItem2.MenuItems.Add(this.menuItem4);
            this.menuItem2.MenuItems.Add(this.menuItem5);
            this.menuItem2.Text = "sk1text";
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "clear history text";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "-";
            // 
            // menuItem5
            // 
            this.menuItem5.Text = "exit test";
            this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
            // 
            // searchBox
            // 
            this.searchBox.Location = new System.Drawing.Point(4, 43);
            this.searchBox.Name = "searchBox";
            this.searchBox.Size = new System.Drawing.Size(473, 41);
            this.searchBox.TabIndex = 0;
            this.searchBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.searchBox_KeyDown);
            // 
            // searchButton
            // 
            this.searchButton.Location = new System.Drawing.Point(4, 90);
            this.searchButton.Name = "searchButton";
            this.searchButton.Size = new System.Drawing.Size(473, 60);
            this.searchButton.TabIndex = 1;
            this.searchButton.Text = "search text";
            this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
            // 
            // engineLabel
            // 
            this.engineLabel.Location = new System.Drawing.Point(4, 4);
            this.engineLabel.Name = "engineLabel";
            this.engineLabel.Size = new System.Drawing.Size(473, 36);
            this.engineLabel.Text = "engineLabel";
            // 
            // historyLabel
            // 
            this.historyLabel.Location = new System.Drawing.Point(4, 165);
            this.historyLabel.Name = "historyLabel";
            this.historyLabel.Size = new System.Drawing.Size(473, 35);
            this.historyLabel.Text = "recent search text";
            // 
            // historyList
            // 
            this.historyList.Location = new System.Drawing.Point(4, 203);
            this.historyList.Name = "historyList";
            this.historyList.Size = new System.Drawing.Size(473, 327);
            this.historyList.TabIndex = 4;
            this.historyList.Text = "Recent Searches";
            this.historyList.MouseMove += new System.Windows.Forms.MouseEventHandler(this.historyList_MouseMove);
            this.historyList.ItemActivate += new System.EventHandler(this.historyList_ItemActivate);
            this.historyList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.historyList_MouseDown);
            this.historyList.MouseUp += new System.Windows.Forms.MouseEventHandler(this.historyList_MouseUp);
            // 
            // SearchForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 536);
            this.Controls.Add(this.searchButton);
            this.Controls.Add(this.searchBox);
            this.Controls.Add(this.engineLabel);
            this.Controls.Add(this.historyLabel);
            this.Controls.Add(this.historyList);
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "SearchForm";
            this.Text = "Search";
            this.Deactivate += new System.EventHandler(this.searchForm_Deactivate);
            this.Resize += new System.EventHandler(this.searchForm_Resize);
            this.ResumeLayout(false);
        }
    }
}
