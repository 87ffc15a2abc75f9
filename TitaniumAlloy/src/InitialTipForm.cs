/*
 * Walks the user through a short tutorial on a sample three-item panel list, then opens
 * OrganizeForm. The current step is known from which tip resource labelTip shows, together with
 * two practice flags. Next moves from tip 1 to tip 2 and from tip 3 to tip 4. A tap-and-hold on
 * the list moves from tip 2 to tip 3, and moving the middle item out of place moves from tip 4 to
 * tip 5. Next on any other tip, or Skip at any time, stores the skip value in the registry and
 * opens OrganizeForm. Each tip change is followed by LayoutControls, so the list sits just below
 * the resized tip.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace TitaniumAlloy
{
    internal class InitialTipForm : Form
    {
        /// <summary>
        /// True from construction until the first tap-and-hold; while true, pointer input is
        /// forwarded to the list and a TapAndHold event advances to tip 3.
        /// </summary>
        private bool practiceTapAndHold;
        /// <summary>
        /// Set only when Next leaves tip 3, and cleared once the middle item has been moved; while
        /// true, pointer input is forwarded so the user can drag items.
        /// </summary>
        private bool practiceReordering;

        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem skipMenuItem;
        private Label labelTip;
        private Label labelHeading;
        private Label label1;
        private TutorialPanelList panelList;
        private MenuItem nextMenuItem;

        public InitialTipForm()
        {
            InitializeComponent();
            
            // Set localized text
            InitializeText();

            labelHeading.Text = Resources.TutorialHeading;
            labelTip.Text = Resources.TutorialTip1;
            // The list is filled and wired here but stays hidden until Next is pressed on tip 1.
            ResetPanelList();
            panelList.Visible = false;
            practiceTapAndHold = true;
            LayoutControls();
        }


        private void InitializeText()
        {
            this.nextMenuItem.Text = Resources.NextMenuItem;
            this.skipMenuItem.Text = Resources.SkipMenuItem;
        }

        /// <summary>
        /// Puts the sample list back into its starting state: three items with index 1 selected,
        /// not in move mode, and interactive. It runs from the constructor and again before tip 4,
        /// so the reordering practice always starts from the original order.
        /// </summary>
        private void ResetPanelList()
        {
            // Any DPI other than exactly the standard value gets the larger icon pair.
            int dpi = Common.GetDeviceCaps(System.IntPtr.Zero, Common.LOGPIXELSY);
            if (dpi == Common.STANDARD_DPI)
            {
                panelList.DeleteIcon = Resources.Delete_96;
                panelList.DeleteHighlightIcon = Resources.DeleteHighlight_96;
            }
            else
            {
                panelList.DeleteIcon = Resources.Delete_192;
                panelList.DeleteHighlightIcon = Resources.DeleteHighlight_192;
            }

            // Detaching before attaching means the second call does not subscribe each handler
            // twice, which would forward every pointer event to the list twice.
            panelList.MouseDown -= this.panelList_MouseDown;
            panelList.MouseMove -= this.panelList_MouseMove;
            panelList.MouseUp -= this.panelList_MouseUp;
            panelList.TapAndHold -= this.panelList_TapAndHold;
            panelList.MouseDown += this.panelList_MouseDown;
            panelList.MouseMove += this.panelList_MouseMove;
            panelList.MouseUp += this.panelList_MouseUp;
            panelList.TapAndHold += this.panelList_TapAndHold;


            panelList.Items.Clear();
            panelList.Items.Add(new PanelItem("", Resources.VoicemailFriendlyName, 0, Guid.Empty, "", ""));
            panelList.Items.Add(new PanelItem("", Resources.ClockFriendlyName, 0, Guid.Empty, "", ""));
            panelList.Items.Add(new PanelItem("", Resources.TextFriendlyName, 0, Guid.Empty, "", ""));
            // Selecting index 1 matters because the reordering check in panelList_MouseUp looks at
            // whichever item sits at index 1.
            panelList.Refresh(1);
            panelList.ClearMoveMode();
            panelList.StaticMode = false;
            panelList.Enabled = true;
        }

        /// <summary>
        /// Fires once: after the first tap-and-hold, the flag is cleared and the list is frozen
        /// (static and disabled), so later holds do nothing until ResetPanelList runs.
        /// </summary>
        private void panelList_TapAndHold(object sender, EventArgs e)
        {
            if (practiceTapAndHold)
            {
                this.SuspendLayout();
                practiceTapAndHold = false;
                labelTip.Text = Resources.TutorialTip3;
                panelList.StaticMode = true;
                panelList.Enabled = false;
                LayoutControls();
                nextMenuItem.Enabled = true;
                labelTip.Update();
                this.ResumeLayout(false);
            }
        }

        /// <summary>
        /// Only mouse-up can finish the reordering step, because the new order is known only after
        /// the list has handled the release.
        /// </summary>
        private void panelList_MouseUp(object sender, MouseEventArgs e)
        {
            if (practiceTapAndHold || practiceReordering)
            {
                panelList.HandleMouseUp(e.X, e.Y);

                if (practiceReordering)
                {
                    // The step counts as done as soon as the clock item is no longer at index 1,
                    // whichever way it or a neighbour was moved.
                    if (!panelList.Items[1].Name.Equals(Resources.ClockFriendlyName))
                    {
                        this.SuspendLayout();
                        practiceReordering = false;
                        labelTip.Text = Resources.TutorialTip5;
                        panelList.ClearMoveMode();
                        LayoutControls();
                        nextMenuItem.Enabled = true;
                        labelTip.Update();
                        this.ResumeLayout(false);
                    }
                }
            }
        }

        /// <summary>
        /// Move and down events are passed to the list only during a practice step; otherwise the
        /// list ignores touches.
        /// </summary>
        private void panelList_MouseMove(object sender, MouseEventArgs e)
        {
            if (practiceTapAndHold || practiceReordering)
            {
                panelList.HandleMouseMove(e.X, e.Y);
            }
        }

        private void panelList_MouseDown(object sender, MouseEventArgs e)
        {
            if (practiceTapAndHold || practiceReordering)
            {
                panelList.HandleMouseDown(e.X, e.Y, true);
            }
        }

        private void skipMenuItem_Click(object sender, EventArgs e)
        {
            Skip();
        }

        /// <summary>
        /// Shared end of the tutorial for both the Skip menu and the last Next press.
        /// </summary>
        private void Skip()
        {
            try
            {
                // Any registry failure is swallowed, so the tutorial still moves on to
                // OrganizeForm.
                Registry.SetValue(Common.HKLM + "\\" + Common.TitaniumKeyPath, Common.SkipTitaniumAlloyTutorial, 1);
            }
            catch
            {
                // Key does not exist
            }

            label1.Visible = false;
            labelTip.Visible = false;
            labelHeading.Visible = false;
            panelList.Visible = false;
            // The title moves to the organize dialog while it is open modally, and it is put back
            // just before this form closes.
            string title = this.Text;
            OrganizeForm of = new OrganizeForm();
            this.Text = "";
            of.Text = title;
            of.ShowDialog();
            this.Text = title;
            Close();
        }

        private void InitialTipForm_Resize(object sender, EventArgs e)
        {
            LayoutControls();
        }

        /// <summary>
        /// Sizes the tip label to fit its current text within the screen working area, then gives
        /// the list all the height that remains below it, minus the menu bar. For example, with the
        /// tip at top 48 measuring 71, the list starts at 119; with a 588-pixel working area and a
        /// 52-pixel menu, it gets 417.
        /// </summary>
        private void LayoutControls()
        {
            // Get the visible form dimensions - not the physical screen dimensions.
            Rectangle r = Screen.PrimaryScreen.WorkingArea;

            Graphics g = this.CreateGraphics();

            // The Graphics is created only to measure text and is disposed straight after.
            Size sizeForTip = Common.MeasureStringEx(g, labelTip.Text, labelTip.Font, r);
            g.Dispose();

            // Set new height
            labelTip.Height = sizeForTip.Height;
            panelList.Top = labelTip.Top + labelTip.Height;
            panelList.Height = r.Height - panelList.Top - SystemInformation.MenuHeight;

            // Set shared control width
            label1.Width = r.Width;
            labelTip.Width = r.Width;
            labelHeading.Width = r.Width;
            panelList.Width = r.Width;
        }

        private void nextMenuItem_Click(object sender, EventArgs e)
        {
            // The branch is chosen by comparing the shown text with the tip resources, so each tip
            // resource must be distinct.
            if (labelTip.Text.Equals(Resources.TutorialTip1))
            {
                this.SuspendLayout();
                labelTip.Text = Resources.TutorialTip2;
                LayoutControls();
                panelList.Visible = true;
                nextMenuItem.Enabled = false;
                labelTip.Update();
                this.ResumeLayout(false);
            }
            else if (labelTip.Text.Equals(Resources.TutorialTip3))
            {
                this.SuspendLayout();
                labelTip.Text = Resources.TutorialTip4;
                ResetPanelList();
                LayoutControls();
                nextMenuItem.Enabled = false;
                practiceReordering = true;
                labelTip.Update();
                this.ResumeLayout(false);
            }
            else
            {
                // Reached from tip 5, or from tip 2 or tip 4 if Next were enabled there.
                Skip();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls at a 480-wide, 192-DPI design size that AutoScaleMode.Dpi rescales.
        /// The menu texts set here are replaced by InitializeText, and the sizes are replaced by
        /// LayoutControls.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.skipMenuItem = new MenuItem();
            this.nextMenuItem = new MenuItem();
            this.labelTip = new Label();
            this.labelHeading = new Label();
            this.label1 = new Label();
            this.panelList = new TutorialPanelList();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.skipMenuItem);
            this.mainMenu1.MenuItems.Add(this.nextMenuItem);
            // 
            // skipMenuItem
            // 
            this.skipMenuItem.Text = "sk1text";
            this.skipMenuItem.Click += new EventHandler(this.skipMenuItem_Click);
            // 
            // nextMenuItem
            // 
            this.nextMenuItem.Text = "sk2text";
            this.nextMenuItem.Click += new EventHandler(this.nextMenuItem_Click);
            // 
            // labelTip
            // 
            this.labelTip.BackColor = Color.White;
            this.labelTip.Location = new Point(0, 48);
            this.labelTip.Name = "labelTip";
            this.labelTip.Size = new Size(480, 71);
            this.labelTip.Text = "instruction text";
            // 
            // labelHeading
            // 
            this.labelHeading.BackColor = Color.White;
            this.labelHeading.Dock = DockStyle.Top;
            this.labelHeading.Location = new Point(0, 0);
            this.labelHeading.Name = "labelHeading";
            this.labelHeading.Size = new Size(480, 40);
            this.labelHeading.Text = "heading text";
            // 
            // label1
            // 
            this.label1.BackColor = SystemColors.Highlight;
            this.label1.Location = new Point(0, 40);
            this.label1.Name = "label1";
            this.label1.Size = new Size(480, 2);
            // 
            // panelList
            // 
            this.panelList.Location = new Point(0, 221);
            this.panelList.Name = "panelList";
            this.panelList.Size = new Size(480, 283);
            this.panelList.TabIndex = 3;
            // 
            // InitialTipForm
            // 
            this.AutoScaleDimensions = new SizeF(192F, 192F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(480, 536);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelHeading);
            this.Controls.Add(this.labelTip);
            this.Controls.Add(this.panelList);
            this.Location = new Point(0, 52);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "InitialTipForm";
            this.Text = "Home Screen Customizer";
            this.Resize += new EventHandler(this.InitialTipForm_Resize);
            this.ResumeLayout(false);
        }
    }
}
