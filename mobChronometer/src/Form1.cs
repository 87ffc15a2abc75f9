/*
 * Runs two independent stopwatches on one form. Clicking a timer's panel calls Start_Time or
 * Start_Time2, which either records a start tick and enables its 1 ms UI timer, or stops it and
 * logs the final reading to Form2's list. While a timer runs, each tick redraws its labels through
 * Calculate_time1 or Calculate_time2. Elapsed time is the difference of two GetTimeSinceBoot
 * readings plus the time already on display, so stopping and starting again resumes instead of
 * restarting. A lock image arms a one-shot option that makes the next click also start the other
 * stopwatch.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace mobChronometer
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Time1 is the boot-relative tick at the last start, and durationDelta1 is the time
        /// already displayed at that start.
        /// </summary>
        TimeSpan Time1, TransTime1, duration1, durationDelta1;
        /// <summary>
        /// Zero-padded digits of the last computed reading, which Start_Time parses back when
        /// resuming.
        /// </summary>
        string hh, mm, ss, cc;

        TimeSpan Time2, TransTime2, duration2, durationDelta2;
        string hh2, mm2, ss2, cc2;
        /// <summary>
        /// Created once, so trace entries pile up across every stop until exit.
        /// </summary>
        Form2 f2 = new Form2();
        public Form1()
        {
            InitializeComponent();
            // Image 0 marks a stopped timer, image 1 a running one; the image lists are filled
            // only inside InitializeComponent, so they must be read after it.
            btReset1.Image = imageList1.Images[0];
            btReset2.Image = imageList1.Images[0];
            imglock.Image = imageList2.Images[0];
        }
       
        private void Form1_Load(object sender, EventArgs e)
        {
           
        }

        private void btExit_Click(object sender, EventArgs e)
        {
            // Stops both timers before the forms close, so no Tick handler runs against disposed
            // labels.
            if (timer1.Enabled == true) timer1.Enabled = !timer1.Enabled;
            if (timer2.Enabled == true) timer2.Enabled = !timer2.Enabled;
            f2.Close();
            f2.Dispose();
            this.Close();
          
        }
        void Calculate_time1()
        {
            TransTime1 = GetTimeSinceBoot();
            // For example, a start at 10 s of boot time with 90.25 s carried over, read again at
            // 15 s, gives 95.25 s, shown as 00:01:35.250.
            duration1 = TransTime1 - Time1 + durationDelta1;

            hh = duration1.Hours > 9 ? duration1.Hours.ToString() : "0" + duration1.Hours.ToString();
            mm = duration1.Minutes > 9 ? duration1.Minutes.ToString() : "0" + duration1.Minutes.ToString();
            ss = duration1.Seconds > 9 ? duration1.Seconds.ToString() : "0" + duration1.Seconds.ToString();
            // Pads milliseconds to three digits, so 7 becomes "007".
            cc = duration1.Milliseconds > 99 ? duration1.Milliseconds.ToString() : duration1.Milliseconds > 9 ? "0" + duration1.Milliseconds.ToString() : "00" + duration1.Milliseconds.ToString();
            lblTimerhh1.Text = hh + ":";
            lblTimermm1.Text = mm + ":";
            lblTimerss1.Text = ss + ".";
            lblTimercc1.Text = cc;
        }

        void Calculate_time2()
        {
            TransTime2 = GetTimeSinceBoot();
            duration2 = TransTime2 - Time2 + durationDelta2;

            hh2 = duration2.Hours > 9 ? duration2.Hours.ToString() : "0" + duration2.Hours.ToString();
            mm2 = duration2.Minutes > 9 ? duration2.Minutes.ToString() : "0" + duration2.Minutes.ToString();
            ss2 = duration2.Seconds > 9 ? duration2.Seconds.ToString() : "0" + duration2.Seconds.ToString();
            cc2 = duration2.Milliseconds > 99 ? duration2.Milliseconds.ToString() : duration2.Milliseconds > 9 ? "0" + duration2.Milliseconds.ToString() : "00" + duration2.Milliseconds.ToString();
            lblTimerhh2.Text = hh2 + ":";
            lblTimermm2.Text = mm2 + ":";
            lblTimerss2.Text = ss2 + ".";
            lblTimercc2.Text = cc2;
        }

        void Start_Time()
        {
            if (timer1.Enabled == false)
            {
                // All-zero labels mean a fresh or reset timer; otherwise the strings from the last
                // Calculate_time1 become the carried-over time, e.g. "00", "01", "30", "250"
                // giving 1 min 30.25 s.
                if ((lblTimerhh1.Text.Equals("00:") && lblTimermm1.Text.Equals("00:") && lblTimerss1.Text.Equals("00.")) && lblTimercc1.Text.Equals("000")) durationDelta1 = new TimeSpan(0, 0, 0, 0, 0);
                else durationDelta1 = new TimeSpan(0, int.Parse(hh), int.Parse(mm), int.Parse(ss), int.Parse(cc));
                Time1 = GetTimeSinceBoot();
                timer1.Enabled = true;
                // Reset is disabled while running, because the next tick would overwrite zeroed
                // labels.
                btReset1.Enabled = false;
                btReset1.Image = imageList1.Images[1];
            }
            else
            {
                timer1.Enabled = false;
                // Recalculates once more so the logged value is the stop moment, not the last
                // tick.
                Calculate_time1();
                btReset1.Enabled = true;
                // Inserts at index 0, so the newest entry is on top.
                f2.lstBox.Items.Insert(0, "T1: " + lblTimerhh1.Text + lblTimermm1.Text + lblTimerss1.Text + lblTimercc1.Text);
                btReset1.Image = imageList1.Images[0];
            }
        }

        void Start_Time2()
        {
            if (timer2.Enabled == false)
            {
                if ((lblTimerhh2.Text.Equals("00:") && lblTimermm2.Text.Equals("00:") && lblTimerss2.Text.Equals("00.")) && lblTimercc2.Text.Equals("000")) durationDelta2 = new TimeSpan(0, 0, 0, 0, 0);
                else durationDelta2 = new TimeSpan(0, int.Parse(hh2), int.Parse(mm2), int.Parse(ss2), int.Parse(cc2));
                Time2 = GetTimeSinceBoot();
                timer2.Enabled = true;
                btReset2.Enabled = false;
                btReset2.Image = imageList1.Images[1];
            }
            else
            {
                timer2.Enabled = false;
                Calculate_time2();
                btReset2.Enabled = true;
                f2.lstBox.Items.Insert(0, "T2: " + lblTimerhh2.Text + lblTimermm2.Text + lblTimerss2.Text + lblTimercc2.Text);
                btReset2.Image = imageList1.Images[0];
            }
        }

        static TimeSpan GetTimeSinceBoot()
        {
            // Formatting TickCount as hex and parsing it as Int64 reads the 32-bit value as
            // unsigned, so -1 becomes 4294967295.
            Int64 milliseconds = Convert.ToInt64("0x" + Environment.TickCount.ToString("X"), 16);
            // Splits the count into parts; for example, 90061001 ms gives 1 day, 1 h, 1 min, 1 s,
            // 1 ms.
            int days = (int)(milliseconds / 1000L / (60 * 60 * 24));
            int hours = (int)(milliseconds / 1000L / (60 * 60) - days * 24);
            int minutes = (int)(milliseconds / 1000L / 60 - days * 24 * 60 - hours * 60);
            int seconds = (int)(milliseconds / 1000L - days * 24 * 60 * 60 - hours * 60 * 60 - minutes * 60);
            int millisecondsLeft = (int)(milliseconds - days * 24 * 60 * 60 * 1000 - hours * 60 * 60 * 1000 - minutes * 60 * 1000 - seconds * 1000);
            return new TimeSpan(days, hours, minutes, seconds, millisecondsLeft);
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            Calculate_time1();
        }

        private void timer2_Tick(object sender, EventArgs e)
        {
            Calculate_time2();
        }

        private void lblTimer1_Click(object sender, EventArgs e)
        {
            Start_Time();
            // With the lock armed, the click also starts the other timer if it is idle; the lock
            // is then cleared, so it applies to one click only.
            if (cbLockStart.Checked && !timer2.Enabled) Start_Time2();
            cbLockStart.Checked = false;
            imglock.Image = imageList2.Images[0];
        }

        private void lblTimer2_Click(object sender, EventArgs e)
        {
            Start_Time2();
            if (cbLockStart.Checked && !timer1.Enabled) Start_Time();
            cbLockStart.Checked = false;
            imglock.Image = imageList2.Images[0];
        }

        private void btReset1_Click(object sender, EventArgs e)
        {
            lblTimerhh1.Text = "00:";
            lblTimermm1.Text = "00:";
            lblTimerss1.Text = "00.";
            lblTimercc1.Text = "000";
        }

        private void btReset2_Click(object sender, EventArgs e)
        {
            lblTimerhh2.Text = "00:";
            lblTimermm2.Text = "00:";
            lblTimerss2.Text = "00.";
            lblTimercc2.Text = "000";
        }

        private void btTrace_Click(object sender, EventArgs e)
        {

            f2.Show();


        }

        private void imglock_Click(object sender, EventArgs e)
        {
            // The hidden check box only stores the lock state; the image shows it, with index 1
            // for armed and 0 for off.
            cbLockStart.Checked = !cbLockStart.Checked;
            if (cbLockStart.Checked) imglock.Image = imageList2.Images[1];
            else imglock.Image = imageList2.Images[0];
        }

        private void btAbout_Click(object sender, EventArgs e)
        {


            // Shows a modal dialog and disposes it once it closes.
            Form3 f3 = new Form3();
            f3.ShowDialog();
            f3.Dispose();
        }

     

    }
}
