/*
 * Entry point that chooses what to run from the first command-line argument. With no arguments it
 * opens the tutorial form, or the organize form when a registry flag says to skip the tutorial.
 * Other arguments clean up panel files, open a search, dial a number, show a contact or refresh
 * weather on a background thread. Another restarts the device after restoring a registry value. An
 * unrecognised first argument exits without doing anything.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace TitaniumAlloy
{
    static class Program
    {
        /// <summary>
        /// Flag value passed to ExitWindowsEx to request a reboot.
        /// </summary>
        private const int EWX_REBOOT = 2;
        /// <summary>
        /// Main sets this before starting the thread that shows the contact, because a ThreadStart
        /// takes no arguments.
        /// </summary>
        static Microsoft.WindowsMobile.PocketOutlook.Contact contact;

        // Reboots the phone using PInvoke
        [DllImport("aygshell.dll")]
        static extern bool ExitWindowsEx(int uFlags, int dwReserved);

        [DllImport("ulacky.dll")]
        static extern uint PopulatePages(string appPath);
        
        [MTAThread]
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                // check whether we should skipping the tutorial form
                bool skipTutorial = false;
                try
                {
                    // Any non-zero value skips the tutorial, and a missing value yields the
                    // default 0. A missing key makes GetValue return null, so the cast throws and
                    // the catch falls back to showing the tutorial.
                    int skipTutorialInt = (int)Microsoft.Win32.Registry.GetValue(Common.HKLM + "\\" + Common.TitaniumKeyPath, Common.SkipTitaniumAlloyTutorial, 0);
                    if (skipTutorialInt != 0)
                        skipTutorial = true;
                }
                catch
                {
                    // if exception occured (e.g. registry does not exist)
                    // tutorial should be shown
                    skipTutorial = false;
                }

                if (skipTutorial)
                {
                    Application.Run(new OrganizeForm());
                }
                else
                {
                    Application.Run(new InitialTipForm());
                }    
            }
            else
            {
                if (args[0].Equals("cleanupfiles"))
                {
                    // The previous cursor is saved and restored around the cleanup, so the wait
                    // cursor shows only while the files are removed.
                    Cursor currentCursor = Cursor.Current;

                    Cursor.Current = Cursors.WaitCursor;
                    Cursor.Show();
                    CleanUpFiles();
                    Cursor.Hide();

                    Cursor.Current = currentCursor;
                }
                else if (args[0].Equals("TASearch"))
                {
                    // A search needs a name, which may span several arguments, and the URL as the
                    // last one; fewer exits without showing anything.
                    if (args.Length >= 3)
                    {
                        // Example: TASearch a b u gives the name "a b" and u as the final
                        // argument. The count args.Length - 2 leaves out both the command and the
                        // final argument.
                        Application.Run(new SearchForm(string.Join(" ", args, 1, args.Length - 2), args[args.Length - 1]));
                    }
                }
                else if (args[0].Equals("TAContacts1"))
                {
                    try
                    {
                        if (args.Length >= 2)
                        {
                            Microsoft.WindowsMobile.Telephony.Phone phone = new Microsoft.WindowsMobile.Telephony.Phone();
                            string s = string.Empty;
                            // Every argument after the command is joined with no separator, so
                            // TAContacts1 12 34 dials 1234. Any failure, including one from Talk,
                            // is swallowed.
                            for(int i=1; i<args.Length; i++)
                            {
                                s += args[i];
                            }

                            phone.Talk(s);
                        }
                    }
                    catch
                    {
                    }
                }
                else if (args[0].Equals("TAContacts2"))
                {
                    // Exactly one item id is accepted. A non-numeric id, or a contact that cannot
                    // be loaded, shows the ContactDeleted message with that id.
                    if (args.Length == 2)
                    {
                        try
                        {
                            contact = new Microsoft.WindowsMobile.PocketOutlook.Contact(new Microsoft.WindowsMobile.PocketOutlook.ItemId(Int32.Parse(args[1])));
                            Thread thread = new Thread(new ThreadStart(ShowContactThread));
                            thread.Start();
                        }
                        catch
                        {
                            MessageBox.Show(String.Format(Resources.ContactDeleted, args[1]));
                        }
                    }
                }
                else if (args[0].Equals("TAWeather") || args[0].Equals("APP_RUN_AT_TIME") || args[0].Equals("AppRunAtTime"))
                {
                    try
                    {
                        // The catch covers only creating and starting the thread; the update
                        // itself runs on that thread, outside this try.
                        Thread thread = new Thread(new ThreadStart(UpdateWeatherThread));
                        thread.Start();
                    }
                    catch
                    {
                        MessageBox.Show(Resources.FailedToUpdateWeatherData);
                    }
                }
                else if(args[0].Equals("restart"))
                {
                    // No is the default button, so the restart runs only on an explicit Yes.
                    DialogResult result = MessageBox.Show(Resources.RestartPrompt, Resources.Confirmation, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                    if (result == DialogResult.Yes)
                    {
                        string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                        Process p = new Process();
                        // The helper gets this assembly's full path as its only argument.
                        p.StartInfo = new ProcessStartInfo(Path.Combine(path, "TARecordExecution.exe"), Assembly.GetExecutingAssembly().Location);
                        p.Start();
                        // The restart goes on whether or not the helper has exited within these
                        // polls.
                        for (int i = 0; i < 12; i++)
                        {
                            // wait until process ends or wait at most 6 seconds
                            if (p.HasExited) break;
                            Thread.Sleep(500);
                        }
                        // restore CHome\TAApps 'Pages' value to the one in 'FavAppsPages'
                        RegistryKey CHomeKey = null;
                        try
                        {
                            CHomeKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\CHome\\TAApps", true);
                            // Pages is overwritten only when FavAppsPages exists; otherwise it
                            // keeps its current value.
                            string pages = ((string)CHomeKey.GetValue("FavAppsPages"));
                            if (pages != null)
                            {
                                CHomeKey.SetValue("Pages", pages);
                            }
                        }
                        finally
                        {
                            CHomeKey.Close();
                        }
                        // Flushing writes the registry change out before ExitWindowsEx reboots the
                        // device.
                        Registry.LocalMachine.Flush();
                        ExitWindowsEx(EWX_REBOOT, 0);
                    }
                }
            }
        }

        private static void UpdateWeatherThread()
        {
            // Runs on its own thread, calling Initialize before UpdateWeather.
            WeatherPanel weather = new WeatherPanel();
            weather.Initialize();
            weather.UpdateWeather();
        }

        private static void ShowContactThread()
        {
            // Reads the static contact that Main assigned before starting this thread.
            if (contact != null) contact.ShowDialog();
        }

        private static void CleanUpFiles()
        {
            // Each panel's Clean runs in turn on the calling thread: search, weather, contacts,
            // then apps.
            SearchPanel search = new SearchPanel();
            search.Clean();

            WeatherPanel weather = new WeatherPanel();
            weather.Clean();

            ContactsPanel contacts = new ContactsPanel();
            contacts.Clean();

            AppsPanel apps = new AppsPanel();
            apps.Clean();
        }        
    }
}
