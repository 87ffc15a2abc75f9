/*
 * Exercises the program's start-up modes by calling Program.Main with a mode name and its
 * arguments, then checking what each mode leaves behind in the registry, in the device logs or on
 * open forms. Each test starts from Device.Reset() in the constructor. Interactive steps are
 * passed to Ui.Script before the mode runs, and the returned action is called after Run so the
 * scripted steps have finished before the asserts. Work that runs apart from the test thread is
 * awaited by polling with Until.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using TitaniumAlloy;
using Xunit;

namespace Tests
{
    /// <summary>The modes that TitaniumAlloy's first argument picks, run through Program.Main.</summary>
    public class ModeTests
    {
        const string CHome = Device.CHome;

        public ModeTests()
        {
            Device.Reset();
        }

        /// <summary>Waits up to ten seconds for the condition, as the modes' threads and the device's programs run apart.</summary>
        static void Until(Func<bool> done)
        {
            // Polls every 100 ms for at most 100 tries, so about ten seconds. On timeout it
            // returns without throwing, and the assert that follows reports the failure.
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100);
        }

        static string LogHolding(string name, string text)
        {
            // Re-reads the log after the wait, so the returned text is the latest log whether or
            // not it ever held the text.
            Until(() => Device.Log(name).Contains(text));
            return Device.Log(name);
        }

        [Fact]
        public void TASearch_OpensTheBrowserOnTheEncodedQuery_KeepsHistoryNewestFirst()
        {
            // Seeds one older history entry so the test can check that the new query pushes it
            // down to the second slot.
            Registry.SetValue(CHome + @"\TASearch", "history0", "older");
            Action done = Ui.Script(Ui.When("SearchForm", f =>
            {
                Assert.Equal("older", Ui.Field<TitaniumAlloy.ListView>(f, "historyList").Items[0].Name);
                Ui.Field<TextBox>(f, "searchBox").Text = " cafe & bar ";
                Ui.Tap(Ui.Field<Button>(f, "searchButton"));
            }));
            OrganizerTests.Run("TASearch", "Web", "http://search.example/?q=%s&n=%s");
            done();
            // Both %s placeholders take the query, trimmed and form-encoded: " cafe & bar "
            // becomes "cafe+%26+bar".
            Assert.Contains("http://search.example/?q=cafe+%26+bar&n=cafe+%26+bar", LogHolding("browser.log", "search.example"));
            // History keeps the query as typed, spaces included, and the older entry moves from
            // history0 to history1.
            Assert.Equal(" cafe & bar ", Registry.GetValue(CHome + @"\TASearch", "history0", ""));
            Assert.Equal("older", Registry.GetValue(CHome + @"\TASearch", "history1", ""));

            done = Ui.Script(Ui.When("SearchForm", f => { Ui.Menu(f, "menuItem3"); f.Close(); }));
            OrganizerTests.Run("TASearch", "Web", "Search", "http://search.example/?q=%s");
            done();
            // After the history menu command, history0 reads as empty or absent.
            Assert.Equal("", Registry.GetValue(CHome + @"\TASearch", "history0", ""));
        }

        [Fact]
        public void TAContacts1_DialsThePartsJoined()
        {
            OrganizerTests.Run("TAContacts1", "555", "0101");
            // The two arguments are joined with nothing between them, so "555" and "0101" dial
            // "5550101".
            Assert.Contains("5550101", Device.Log("calls.log"));
        }

        [Fact]
        public void TAContacts2_ShowsTheContact_AnUnknownIdShowsItDeleted()
        {
            OrganizerTests.Run("TAContacts2", "101");
            Form card = null;
            // The card is found by its caption among the open forms, and the loop keeps assigning
            // it until a match shows up or the wait times out.
            Until(() => (card = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text.Contains("Rossi"))) != null);
            Assert.NotNull(card);
            // Invoke runs Close on the thread that owns the card's form.
            card.Invoke(new MethodInvoker(card.Close));

            // An unknown numeric id and a non-numeric id both end in the same deleted-contact
            // message, formatted with the id that was passed.
            foreach (string id in new[] { "999", "x" })
            {
                string message = null;
                Action done = Ui.Script(() => (message = Ui.Message()) != null, Ui.Answer("OK"));
                OrganizerTests.Run("TAContacts2", id);
                done();
                Assert.Equal(String.Format(Resources.ContactDeleted, id), message);
            }
        }

        [Fact]
        public void TAWeather_UpdatesThePagesAndSchedulesTheNextRun()
        {
            string weather = CHome + @"\TAWeather";
            Registry.SetValue(weather, "location", "wc:ITXX0067");
            Registry.SetValue(weather, "locationfriendlyname", "Rome, Italy");
            Registry.SetValue(weather, "unit", "C");
            Registry.SetValue(weather, "refreshrate", 3600);
            foreach (string mode in new[] { "TAWeather", "APP_RUN_AT_TIME", "AppRunAtTime" })
            {
                // Pages is cleared before each run, so the wait only ends once this run has
                // written it again.
                Registry.SetValue(weather, "Pages", "");
                OrganizerTests.Run(mode);
                Until(() => (string)Registry.GetValue(weather, "Pages", "") != "");
                Assert.Equal("Page1;Page2;Page3;Page4;Page5;", Registry.GetValue(weather, "Pages", ""));
            }
            Assert.Equal("18° sunny", Registry.GetValue(weather + @"\CondensedPage", "PluginLabel", ""));
            // The pattern accepts 60, 60.0 and so on, with or without a space before the percent
            // sign.
            Assert.Matches(@"^Rain Showers Precipitation: 60(\.0+)? ?%$", (string)Registry.GetValue(weather + @"\Page3", "Description", ""));
            // The os.log entry shows that the next run was scheduled.
            Assert.Contains("CeRunAppAtTime", LogHolding("os.log", "CeRunAppAtTime"));
        }

        [Fact]
        public void Restart_YesRunsTheHelperRestoresPagesAndReboots_NoDoesNothing()
        {
            Registry.SetValue(CHome + @"\TAApps", "Pages", "Page9;");
            Registry.SetValue(CHome + @"\TAApps", "FavAppsPages", "Page1;Page2;");
            // Answering No must leave Pages as seeded and must not reboot.
            Action done = Ui.Script(Ui.Answer("No"));
            OrganizerTests.Run("restart");
            done();
            Assert.Equal("Page9;", Registry.GetValue(CHome + @"\TAApps", "Pages", ""));
            Assert.DoesNotContain("ExitWindowsEx", Device.Log("os.log"));

            done = Ui.Script(Ui.Answer("Yes"));
            OrganizerTests.Run("restart");
            done();
            Assert.Contains("TitaniumAlloy.exe", Device.Log("execution.log"));
            // Answering Yes copies FavAppsPages over Pages. It also starts TitaniumAlloy.exe and
            // calls ExitWindowsEx.
            Assert.Equal("Page1;Page2;", Registry.GetValue(CHome + @"\TAApps", "Pages", ""));
            Assert.Contains("ExitWindowsEx", Device.Log("os.log"));
        }
    }
}
