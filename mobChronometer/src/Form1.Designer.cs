namespace mobChronometer
{
    partial class Form1 : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox cbLockStart;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button btExit;
        private System.Windows.Forms.Button btAbout;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer timer2;
        private System.Windows.Forms.Label lblTimerhh1;
        private System.Windows.Forms.Label lblTimermm1;
        private System.Windows.Forms.Label lblTimerss1;
        private System.Windows.Forms.Label lblTimercc1;
        private System.Windows.Forms.Label lblTimercc2;
        private System.Windows.Forms.Label lblTimerss2;
        private System.Windows.Forms.Label lblTimermm2;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.Label lblTimerhh2;
        private System.Windows.Forms.PictureBox btReset1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.PictureBox btReset2;
        private System.Windows.Forms.Button btTrace;
        private System.Windows.Forms.PictureBox imglock;
        private System.Windows.Forms.ImageList imageList2;
        private System.Windows.Forms.PictureBox pictureBox1;
        


        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.cbLockStart = new System.Windows.Forms.CheckBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.imglock = new System.Windows.Forms.PictureBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel7 = new System.Windows.Forms.Panel();
            this.panel8 = new System.Windows.Forms.Panel();
            this.btReset2 = new System.Windows.Forms.PictureBox();
            this.lblTimercc2 = new System.Windows.Forms.Label();
            this.lblTimerss2 = new System.Windows.Forms.Label();
            this.lblTimermm2 = new System.Windows.Forms.Label();
            this.lblTimerhh2 = new System.Windows.Forms.Label();
            this.panel6 = new System.Windows.Forms.Panel();
            this.btReset1 = new System.Windows.Forms.PictureBox();
            this.lblTimercc1 = new System.Windows.Forms.Label();
            this.lblTimerss1 = new System.Windows.Forms.Label();
            this.lblTimermm1 = new System.Windows.Forms.Label();
            this.lblTimerhh1 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.btTrace = new System.Windows.Forms.Button();
            this.btExit = new System.Windows.Forms.Button();
            this.btAbout = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer();
            this.timer2 = new System.Windows.Forms.Timer();
            this.imageList1 = new System.Windows.Forms.ImageList();
            this.imageList2 = new System.Windows.Forms.ImageList();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel7.SuspendLayout();
            this.panel8.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 37);
            
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(85, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(79, 19);
            
            this.cbLockStart.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.cbLockStart.Location = new System.Drawing.Point(0, 0);
            this.cbLockStart.Name = "cbLockStart";
            this.cbLockStart.Size = new System.Drawing.Size(59, 37);
            this.cbLockStart.TabIndex = 0;
            this.cbLockStart.Text = "Lock Start";
            this.cbLockStart.Visible = false;
            
            this.panel2.Controls.Add(this.panel5);
            this.panel2.Controls.Add(this.panel4);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 37);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(240, 283);
            
            this.panel5.Controls.Add(this.cbLockStart);
            this.panel5.Controls.Add(this.imglock);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(0, 157);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(240, 126);
            
            this.imglock.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.imglock.Location = new System.Drawing.Point(85, 16);
            this.imglock.Name = "imglock";
            this.imglock.Size = new System.Drawing.Size(64, 64);
            this.imglock.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imglock.Click += new System.EventHandler(this.imglock_Click);
            
            this.panel4.Controls.Add(this.panel7);
            this.panel4.Controls.Add(this.panel6);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(240, 157);
            
            this.panel7.Controls.Add(this.panel8);
            this.panel7.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel7.Location = new System.Drawing.Point(0, 79);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(240, 78);
            
            this.panel8.Controls.Add(this.btReset2);
            this.panel8.Controls.Add(this.lblTimercc2);
            this.panel8.Controls.Add(this.lblTimerss2);
            this.panel8.Controls.Add(this.lblTimermm2);
            this.panel8.Controls.Add(this.lblTimerhh2);
            this.panel8.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel8.Location = new System.Drawing.Point(0, 0);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(240, 78);
            this.panel8.Click += new System.EventHandler(this.lblTimer2_Click);
            // btReset2
            // 
            this.btReset2.Location = new System.Drawing.Point(6, 13);
            this.btReset2.Name = "btReset2";
            this.btReset2.Size = new System.Drawing.Size(31, 51);
            this.btReset2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.btReset2.Click += new System.EventHandler(this.btReset2_Click);
            // 
            // lblTimercc2
            // 
            this.lblTimercc2.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
            this.lblTimercc2.Location = new System.Drawing.Point(176, 15);
            this.lblTimercc2.Name = "lblTimercc2";
            this.lblTimercc2.Size = new System.Drawing.Size(54, 49);
            this.lblTimercc2.Text = "000";
            // 
            // lblTimerss2
            // 
            this.lblTimerss2.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
            this.lblTimerss2.Location = new System.Drawing.Point(130, 15);
            this.lblTimerss2.Name = "lblTimerss2";
            this.lblTimerss2.Size = new System.Drawing.Size(57, 49);
            this.lblTimerss2.Text = "00.";
            // 
            // lblTimermm2
            // 
            this.lblTimermm2.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
            this.lblTimermm2.Location = new System.Drawing.Point(85, 15);
            this.lblTimermm2.Name = "lblTimermm2";
            this.lblTimermm2.Size = new System.Drawing.Size(57, 49);
            this.lblTimermm2.Text = "00:";
            // 
            // lblTimerhh2
            // 
            this.lblTimerhh2.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
            this.lblTimerhh2.Location = new System.Drawing.Point(37, 15);
            this.lblTimerhh2.Name = "lblTimerhh2";
            this.lblTimerhh2.Size = new System.Drawing.Size(57, 49);
            this.lblTimerhh2.Text = "00:";
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.btReset1);
            this.panel6.Controls.Add(this.lblTimercc1);
            this.panel6.Controls.Add(this.lblTimerss1);
            this.panel6.Controls.Add(this.lblTimermm1);
            this.panel6.Controls.Add(this.lblTimerhh1);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel6.Location = new System.Drawing.Point(0, 0);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(240, 78);
            this.panel6.Click += new System.EventHandler(this.lblTimer1_Click);
            // btReset1
            // 
            this.btReset1.Location = new System.Drawing.Point(6, 12);
            this.btReset1.Name = "btReset1";
            this.btReset1.Size = new System.Drawing.Size(31, 51);
            this.btReset1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.btReset1.Click += new System.EventHandler(this.btReset1_Click);
            // 
            // lblTimercc1
            // 
            this.lblTimercc1.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
            this.lblTimercc1.Location = new System.Drawing.Point(176, 15);
            this.lblTimercc1.Name = "lblTimercc1";
            this.lblTimercc1.Size = new System.Drawing.Size(54, 49);
            this.lblTimercc1.Text = "000";
            // 
            // lblTimerss1
            // 
            this.lblTimerss1.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
            this.lblTimerss1.Location = new System.Drawing.Point(130, 15);
            this.lblTimerss1.Name = "lblTimerss1";
            this.lblTimerss1.Size = new System.Drawing.Size(57, 49);
            this.lblTimerss1.Text = "00.";
            // 
            // lblTimermm1
            // 
            this.lblTimermm1.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
            this.lblTimermm1.Location = new System.Drawing.Point(85, 15);
            this.lblTimermm1.Name = "lblTimermm1";
            this.lblTimermm1.Size = new System.Drawing.Size(57, 49);
            this.lblTimermm1.Text = "00:";
            // 
            // lblTimerhh1
            // 
            this.lblTimerhh1.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
            this.lblTimerhh1.Location = new System.Drawing.Point(37, 15);
            this.lblTimerhh1.Name = "lblTimerhh1";
            this.lblTimerhh1.Size = new System.Drawing.Size(57, 49);
            this.lblTimerhh1.Text = "00:";
            
            this.panel3.Controls.Add(this.btTrace);
            this.panel3.Controls.Add(this.btExit);
            this.panel3.Controls.Add(this.btAbout);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 289);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(240, 31);
            
            this.btTrace.BackColor = System.Drawing.Color.GreenYellow;
            this.btTrace.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btTrace.Location = new System.Drawing.Point(80, 0);
            this.btTrace.Name = "btTrace";
            this.btTrace.Size = new System.Drawing.Size(80, 31);
            this.btTrace.TabIndex = 2;
            this.btTrace.Text = "Trace";
            this.btTrace.Click += new System.EventHandler(this.btTrace_Click);
            
            this.btExit.BackColor = System.Drawing.Color.GreenYellow;
            this.btExit.Dock = System.Windows.Forms.DockStyle.Right;
            this.btExit.Location = new System.Drawing.Point(160, 0);
            this.btExit.Name = "btExit";
            this.btExit.Size = new System.Drawing.Size(80, 31);
            this.btExit.TabIndex = 1;
            this.btExit.Text = "Exit";
            this.btExit.Click += new System.EventHandler(this.btExit_Click);
            
            this.btAbout.BackColor = System.Drawing.Color.GreenYellow;
            this.btAbout.Dock = System.Windows.Forms.DockStyle.Left;
            this.btAbout.Location = new System.Drawing.Point(0, 0);
            this.btAbout.Name = "btAbout";
            this.btAbout.Size = new System.Drawing.Size(80, 31);
            this.btAbout.TabIndex = 0;
            this.btAbout.Text = "About";
            this.btAbout.Click += new System.EventHandler(this.btAbout_Click);
            
            this.timer1.Interval = 1;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            
            this.timer2.Interval = 1;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            
            this.imageList1.ImageSize = new System.Drawing.Size(256, 256);
            this.imageList1.Images.Clear();
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            
            this.imageList2.ImageSize = new System.Drawing.Size(128, 128);
            this.imageList2.Images.Clear();
            this.imageList2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imageList2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            
            
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "Form1";
            this.Text = "Form1";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.Form1_Load);
            
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
