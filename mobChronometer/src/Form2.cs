using System;
using System.Drawing;
using System.Windows.Forms;

namespace mobChronometer
{
    /// <summary>
    /// The trace window: the stopped times, newest first. Form1 creates it once and fills
    /// lstBox, so leaving the window hides it and keeps its entries for the next showing.
    /// </summary>
    public class Form2 : Form
    {
        public ListBox lstBox;
        private Button btBack;

        public Form2()
        {
            lstBox = new ListBox();
            lstBox.Dock = DockStyle.Fill;
            lstBox.Font = new Font("Tahoma", 12F, FontStyle.Bold);
            lstBox.Name = "lstBox";

            btBack = new Button();
            btBack.BackColor = Color.GreenYellow;
            btBack.Dock = DockStyle.Bottom;
            btBack.Size = new Size(240, 31);
            btBack.Text = "Back";
            btBack.Click += new EventHandler(btBack_Click);

            Controls.Add(lstBox);
            Controls.Add(btBack);
            ClientSize = new Size(240, 320);
            Name = "Form2";
            Text = "Trace";
            WindowState = FormWindowState.Maximized;
        }

        private void btBack_Click(object sender, EventArgs e)
        {
            Hide();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closing by the user only hides the window; Form1 disposes it on exit.
            e.Cancel = true;
            Hide();
            base.OnClosing(e);
        }
    }
}
