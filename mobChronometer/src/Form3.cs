/*
 * Builds the about window in code: a bold, centred label with the usage text fills the client
 * area, and an OK button runs along the bottom. The button's DialogResult ends a ShowDialog call
 * when clicked, and AcceptButton lets Enter do the same.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace mobChronometer
{
    /// <summary>
    /// The modal about dialog; Form1 shows it with ShowDialog and disposes it afterwards.
    /// </summary>
    public class Form3 : Form
    {
        public Form3()
        {
            Label lblAbout = new Label();
            lblAbout.Dock = DockStyle.Fill;
            lblAbout.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            lblAbout.Text = "mobChronometer\r\n\r\nTwo timers: tap a row to start or stop it, the reset picture clears a stopped timer, the lock starts both with one tap.";
            lblAbout.TextAlign = ContentAlignment.MiddleCenter;

            Button btOk = new Button();
            btOk.BackColor = Color.GreenYellow;
            btOk.Dock = DockStyle.Bottom;
            btOk.Size = new Size(240, 31);
            btOk.Text = "OK";
            btOk.DialogResult = DialogResult.OK;

            // The Fill label is added before the Bottom button; WinForms docks from the end of the
            // collection, so the button takes its strip first and the label fills the rest.
            Controls.Add(lblAbout);
            Controls.Add(btOk);
            AcceptButton = btOk;
            ClientSize = new Size(240, 320);
            Name = "Form3";
            Text = "About";
        }
    }
}
