/*
 * Drives Form1 as a user would, reaching its private controls by field name through Ui.Field and
 * tapping them with Ui.Tap or PerformClick, then checks the time labels, the two WinForms timers
 * and the trace list. The rows panel6 and panel8 start and stop timer 1 and timer 2. Each test
 * builds its own Form1, so no state carries over between tests.
 */
using Thread = System.Threading.Thread;
using System.Windows.Forms;
using mobChronometer;
using Xunit;

namespace Tests
{
    public class ChronometerTests
    {
        /// <summary>
        /// Joins the four label texts of timer n; the tests treat 00:00:00.000 as the zero reading,
        /// so the separators come from the labels themselves.
        /// </summary>
        static string Shown(Form1 form, string n)
        {
            return Ui.Field<Label>(form, "lblTimerhh" + n).Text + Ui.Field<Label>(form, "lblTimermm" + n).Text
                + Ui.Field<Label>(form, "lblTimerss" + n).Text + Ui.Field<Label>(form, "lblTimercc" + n).Text;
        }

        static ListBox Trace(Form1 form)
        {
            // The trace window is Form1's f2 field, so its list can be read without showing the
            // window.
            return Ui.Field<Form2>(form, "f2").lstBox;
        }

        [Fact]
        public void Timer1_StopPutsTimeAtTopOfTrace_AndStartResumes()
        {
            using (Form1 form = new Form1())
            {
                Panel row = Ui.Field<Panel>(form, "panel6");
                Ui.Tap(row);
                // Lets time pass between start and stop, so the stopped reading differs from zero,
                // as the next assertion requires.
                Thread.Sleep(30);
                Ui.Tap(row);
                string first = Shown(form, "1");
                Assert.NotEqual("00:00:00.000", first);
                // The newest stop sits at index 0 with the T1: prefix.
                Assert.Equal("T1: " + first, Trace(form).Items[0]);

                Ui.Tap(row);
                Thread.Sleep(30);
                Ui.Tap(row);
                // Ordinal comparison of equal-width digit strings orders them by time, e.g.
                // 00:00:00.062 after 00:00:00.031, so this shows the second run went on from the
                // first reading instead of restarting at zero.
                Assert.True(string.CompareOrdinal(Shown(form, "1"), first) > 0);
                Assert.Equal("T1: " + Shown(form, "1"), Trace(form).Items[0]);
                // The earlier entry has moved down to index 1.
                Assert.Equal("T1: " + first, Trace(form).Items[1]);
            }
        }

        [Fact]
        public void Timer2_StopPutsT2InTrace()
        {
            using (Form1 form = new Form1())
            {
                Panel row = Ui.Field<Panel>(form, "panel8");
                Ui.Tap(row);
                Thread.Sleep(20);
                Ui.Tap(row);
                Assert.Equal("T2: " + Shown(form, "2"), Trace(form).Items[0]);
                // Stopping timer 2 leaves timer 1 at zero.
                Assert.Equal("00:00:00.000", Shown(form, "1"));
            }
        }

        [Fact]
        public void Reset_ClearsStoppedTimer_AndIsOffWhileRunning()
        {
            using (Form1 form = new Form1())
            {
                Panel row = Ui.Field<Panel>(form, "panel6");
                PictureBox reset = Ui.Field<PictureBox>(form, "btReset1");
                Ui.Tap(row);
                // Reset is disabled while timer 1 runs and becomes enabled once it stops.
                Assert.False(reset.Enabled);
                Thread.Sleep(20);
                Ui.Tap(row);
                Assert.True(reset.Enabled);
                Ui.Tap(reset);
                Assert.Equal("00:00:00.000", Shown(form, "1"));
            }
        }

        [Fact]
        public void Lock_StartsBothTimersWithOneTap_ThenClears()
        {
            using (Form1 form = new Form1())
            {
                Ui.Tap(Ui.Field<PictureBox>(form, "imglock"));
                // One tap on the lock checks cbLockStart.
                Assert.True(Ui.Field<CheckBox>(form, "cbLockStart").Checked);
                Ui.Tap(Ui.Field<Panel>(form, "panel8"));
                // A tap on the second row then starts both timers and clears the lock box.
                Assert.True(Ui.Field<System.Windows.Forms.Timer>(form, "timer1").Enabled);
                Assert.True(Ui.Field<System.Windows.Forms.Timer>(form, "timer2").Enabled);
                Assert.False(Ui.Field<CheckBox>(form, "cbLockStart").Checked);

                Ui.Tap(Ui.Field<Panel>(form, "panel6"));
                // Afterwards the first row stops timer 1 alone, and timer 2 keeps running.
                Assert.False(Ui.Field<System.Windows.Forms.Timer>(form, "timer1").Enabled);
                Assert.True(Ui.Field<System.Windows.Forms.Timer>(form, "timer2").Enabled);
            }
        }

        [Fact]
        public void Trace_ShowsTheSameWindowWithItsEntries()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                Form2 trace = Ui.Field<Form2>(form, "f2");
                trace.lstBox.Items.Insert(0, "T1: 00:00:01.000");
                Ui.Field<Button>(form, "btTrace").PerformClick();
                Assert.True(trace.Visible);
                // Close goes through Form2's OnClosing, which hides the window instead of
                // disposing it, so the second click shows the same instance with its entry still
                // there.
                trace.Close();
                Assert.False(trace.Visible);
                Assert.False(trace.IsDisposed);
                Ui.Field<Button>(form, "btTrace").PerformClick();
                Assert.True(trace.Visible);
                Assert.Equal("T1: 00:00:01.000", trace.lstBox.Items[0]);
            }
        }

        [Fact]
        public void About_IsShownModally()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                Form shown = null;
                bool modal = false;
                // ShowDialog blocks inside PerformClick, so this WinForms timer, which ticks on
                // the dialog's message loop, finds the Form3 among the open forms, records Modal
                // and closes it so that the click can return.
                System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
                closer.Interval = 100;
                closer.Tick += delegate
                {
                    closer.Stop();
                    foreach (Form open in Application.OpenForms)
                        if (open is Form3) shown = open;
                    modal = shown.Modal;
                    shown.Close();
                };
                closer.Start();
                Ui.Field<Button>(form, "btAbout").PerformClick();
                Assert.NotNull(shown);
                Assert.True(modal);
                Assert.True(shown.IsDisposed);
            }
        }

        [Fact]
        public void Exit_StopsTimersAndCloses()
        {
            // No using block here: the exit button is expected to dispose the form, which the last
            // assertion checks.
            Form1 form = new Form1();
            form.Show();
            Ui.Tap(Ui.Field<Panel>(form, "panel6"));
            Ui.Tap(Ui.Field<Panel>(form, "panel8"));
            Ui.Field<Button>(form, "btExit").PerformClick();
            Assert.False(Ui.Field<System.Windows.Forms.Timer>(form, "timer1").Enabled);
            Assert.False(Ui.Field<System.Windows.Forms.Timer>(form, "timer2").Enabled);
            Assert.True(form.IsDisposed);
        }
    }
}
