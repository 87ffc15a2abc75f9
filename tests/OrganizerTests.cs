/*
 * Drives the organizer form and the program's start-up path through their real forms, menus and
 * mouse and key input, then checks the registry and the layout files under /windows that saving
 * writes. Tests either open an OrganizeForm directly through Organizer or start the whole program
 * through Run, which reaches the non-public Program.Main by reflection. Dialogs and follow-up
 * forms are scripted with Ui.Script before the action that raises them, and the returned action is
 * called afterwards to finish the script. The saved panel order is read back by Order from the
 * Order attribute of ExtensibilityXML. Every test starts from Device.Reset().
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using TitaniumAlloy;
using Common = TitaniumAlloy.Common;
using Xunit;

namespace Tests
{
    /// <summary>The organizer and its modes, driven through the forms that Program creates.</summary>
    public class OrganizerTests
    {
        const string CHome = Device.CHome;

        public OrganizerTests()
        {
            Device.Reset();
        }

        internal static void Run(params string[] args)
        {
            // Main is static and non-public, so it can only be reached by reflection. A null args
            // array here runs the default start-up, which shows the tutorial or the organizer.
            MethodInfo main = typeof(OrganizeForm).Assembly.GetType("TitaniumAlloy.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            // Reflection wraps anything Main throws in TargetInvocationException; rethrowing the
            // inner exception lets asserts and errors from the program surface directly.
            try { main.Invoke(null, new object[] { args }); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        static OrganizeForm Organizer()
        {
            // The form is shown without Application.Run, so its events are handled while the test
            // drives it directly.
            OrganizeForm form = new OrganizeForm();
            form.Show();
            return form;
        }

        static PanelList List(Form form)
        {
            return Ui.Field<PanelList>(form, "panelList");
        }

        static List<string> Names(PanelList list)
        {
            List<string> names = new List<string>();
            // Reads the internal panel name of each row, not the display name, so asserts do not
            // depend on localized text.
            foreach (ListItem item in list.Items) names.Add(((PanelItem)item).PanelName);
            return names;
        }

        static string Order()
        {
            string xml = (string)Registry.GetValue(CHome, "ExtensibilityXML", "");
            // The offset 7 is the length of Order=" (the equals sign and the quote included), so
            // start lands on the first character of the value. For Order="CClock;CPhone;" the
            // method returns "CClock;CPhone;".
            int start = xml.IndexOf("Order=\"") + 7;
            return xml.Substring(start, xml.IndexOf('"', start) - start);
        }

        static void CloseAnswering(Form form, string answer)
        {
            // The answer is armed before Close because closing the organizer asks whether to save,
            // and that prompt would block otherwise.
            Action done = Ui.Script(Ui.Answer(answer));
            form.Close();
            done();
        }

        [Fact]
        public void Tutorial_NextWalksTheTips_ThenLaterStartsOpenTheOrganizer()
        {
            List<string> tips = new List<string>();
            Action done = Ui.Script(
                Ui.When("InitialTipForm", f => { tips.Add(Ui.Field<Label>(f, "labelTip").Text); Ui.Menu(f, "nextMenuItem"); }),
                Ui.When("InitialTipForm", f =>
                {
                    tips.Add(Ui.Field<Label>(f, "labelTip").Text);
                    Assert.True(List(f).Visible);
                    // On this tip the panel list is visible and holds three rows, and the next
                    // steps hold and drag within it.
                    Assert.Equal(3, List(f).Items.Count);
                    // Pressing row 1 and waiting 400 ms before releasing counts as a hold; the
                    // release happens in a later step.
                    Ui.Mouse(List(f), "Down", 50, Ui.Row(List(f), 1));
                }),
                Ui.Wait(400),
                Ui.When("InitialTipForm", f => { Ui.Mouse(List(f), "Up", 50, Ui.Row(List(f), 1)); tips.Add(Ui.Field<Label>(f, "labelTip").Text); Ui.Menu(f, "nextMenuItem"); }),
                Ui.When("InitialTipForm", f => { tips.Add(Ui.Field<Label>(f, "labelTip").Text); Ui.Mouse(List(f), "Down", 50, Ui.Row(List(f), 1)); }),
                Ui.Wait(400),
                Ui.When("InitialTipForm", f =>
                {
                    // Moving past row 2 while held drags the item there before release, and the
                    // tutorial only then offers the next tip.
                    Ui.Mouse(List(f), "Move", 50, Ui.Row(List(f), 2) + 30);
                    Ui.Mouse(List(f), "Up", 50, Ui.Row(List(f), 2) + 30);
                    tips.Add(Ui.Field<Label>(f, "labelTip").Text);
                    Ui.Menu(f, "nextMenuItem");
                }),
                Ui.When("OrganizeForm", f => f.Close()),
                Ui.Answer("No"));
            Run();
            done();
            // Exactly five tips must be seen, in order, one per scripted step.
            Assert.Equal(new[] { Resources.TutorialTip1, Resources.TutorialTip2, Resources.TutorialTip3, Resources.TutorialTip4, Resources.TutorialTip5 }, tips);
            // Finishing the tutorial records the skip flag, so the second Run below goes straight
            // to the organizer with no tip form.
            Assert.Equal(1, Registry.GetValue(CHome, "SkipTitaniumAlloyTutorial", 0));

            done = Ui.Script(Ui.When("OrganizeForm", f => f.Close()), Ui.Answer("No"));
            Run();
            done();
        }

        [Fact]
        public void Tutorial_SkipRecordsItAndOpensTheOrganizer()
        {
            bool organizer = false;
            Action done = Ui.Script(
                Ui.When("InitialTipForm", f => Ui.Menu(f, "skipMenuItem")),
                Ui.When("OrganizeForm", f => { organizer = true; f.Close(); }),
                Ui.Answer("No"));
            Run();
            done();
            Assert.True(organizer);
            Assert.Equal(1, Registry.GetValue(CHome, "SkipTitaniumAlloyTutorial", 0));
        }

        [Fact]
        public void List_FollowsTheSavedOrder_MarksHome_AndRecordsWhatItSaw()
        {
            // A saved order lists which panels show and in what order, and the first panel becomes
            // home.
            Registry.SetValue(CHome, "ExtensibilityXML", "<Plugins Order=\"CClock;CPhone;TASearch;\" />");
            OrganizeForm form = Organizer();
            Assert.Equal(new[] { "CClock", "CPhone", "TASearch" }, Names(List(form)));
            Assert.Equal(new[] { Resources.ClockFriendlyName, Resources.PhoneFriendlyName, Resources.SearchFriendlyName },
                new[] { List(form).Items[0].Name, List(form).Items[1].Name, List(form).Items[2].Name });
            Assert.Equal(((PanelItem)List(form).Items[0]).Guid, Ui.Field<Guid>(form, "homeGuid"));
            // Opening the organizer records the panel names it found and the layout file prefix it
            // uses.
            Assert.Equal("CClock;CPhone;TASearch;", Registry.GetValue(CHome, "TitaniumAlloyKnownPlugins", ""));
            Assert.Equal("Titanium;", Registry.GetValue(CHome, "TitaniumAlloyCPR", ""));
            CloseAnswering(form, "No");

            // Text that does not parse as XML falls back to the default list, which starts with
            // CWelcomeCenter.
            Registry.SetValue(CHome, "ExtensibilityXML", "not xml");
            form = Organizer();
            Assert.Equal("CWelcomeCenter", Names(List(form))[0]);
            CloseAnswering(form, "No");
        }

        [Fact]
        public void Reorder_ByHoldAndDrag_AndByEnterAndArrows()
        {
            OrganizeForm form = Organizer();
            PanelList list = List(form);
            // Holding row 0 for 400 ms picks up CWelcomeCenter, and dropping it 40 pixels into row
            // 1 swaps it with CHomeFavs.
            Ui.Mouse(list, "Down", 100, Ui.Row(list, 0));
            Ui.Pump(400);
            Ui.Mouse(list, "Move", 100, Ui.Row(list, 1) + 40);
            Ui.Mouse(list, "Up", 100, Ui.Row(list, 1) + 40);
            Assert.Equal(new[] { "CHomeFavs", "CWelcomeCenter", "CPhone" }, Names(list).GetRange(0, 3));

            // A hold below the last row carries nothing.
            Ui.Mouse(list, "Down", 100, Ui.Row(list, list.Items.Count) + 20);
            Ui.Pump(400);
            Ui.Mouse(list, "Move", 100, Ui.Row(list, 0));
            Ui.Mouse(list, "Up", 100, Ui.Row(list, 0));
            Assert.Equal(new[] { "CHomeFavs", "CWelcomeCenter", "CPhone" }, Names(list).GetRange(0, 3));

            // Enter picks up the selected item and a second Enter drops it; two Downs move it two
            // rows. From CHomeFavs, CWelcomeCenter, CPhone, CClock, CWelcomeCenter moves from
            // index 1 to index 3.
            Ui.Key(list, Keys.Enter);
            Ui.Key(list, Keys.Down);
            Ui.Key(list, Keys.Down);
            Ui.Key(list, Keys.Enter);
            Assert.Equal(new[] { "CHomeFavs", "CPhone", "CClock", "CWelcomeCenter" }, Names(list).GetRange(0, 4));
            CloseAnswering(form, "No");
        }

        [Fact]
        public void Remove_AsksAndDeletes_ButNeverTheHomePanel()
        {
            OrganizeForm form = Organizer();
            PanelList list = List(form);
            // x = 5 hits the delete area at the row's left edge. Row 0 is home, so no prompt is
            // armed and the row stays.
            Ui.Press(list, 5, Ui.Row(list, 0));
            Assert.Equal("CWelcomeCenter", Names(list)[0]);

            Action done = Ui.Script(Ui.Answer("No"));
            // A non-home row asks first: No keeps CHomeFavs and Yes removes it.
            Ui.Press(list, 5, Ui.Row(list, 1));
            done();
            Assert.Equal("CHomeFavs", Names(list)[1]);

            done = Ui.Script(Ui.Answer("Yes"));
            Ui.Press(list, 5, Ui.Row(list, 1));
            done();
            Assert.DoesNotContain("CHomeFavs", Names(list));
            CloseAnswering(form, "No");
        }

        [Fact]
        public void Home_IsSetOnAMicrosoftPanelAfterConfirming()
        {
            Registry.SetValue(CHome, "ExtensibilityXML", "<Plugins Order=\"CClock;TASearch;CPhone;\" />");
            OrganizeForm form = Organizer();
            PanelList list = List(form);
            // The home toggle sits at the row's right edge.
            int home = list.ClientSize.Width - 5;

            // Row 1 is TASearch, and the home panel does not move to it; no prompt is armed
            // because none is expected.
            Ui.Press(list, home, Ui.Row(list, 1));
            Assert.Equal(((PanelItem)list.Items[0]).Guid, Ui.Field<Guid>(form, "homeGuid"));

            Action done = Ui.Script(Ui.Answer("Yes"));
            // Row 2 is CPhone: after confirming Yes, the home guid becomes that row's guid.
            Ui.Press(list, home, Ui.Row(list, 2));
            done();
            Assert.Equal(((PanelItem)list.Items[2]).Guid, Ui.Field<Guid>(form, "homeGuid"));
            CloseAnswering(form, "No");
        }

        [Fact]
        public void AddPanel_ListsInactivePanels_AddsTheSelectionAndOpensItsAddForm()
        {
            OrganizeForm form = Organizer();
            List<string> offered = new List<string>();
            bool addForm = false;
            Action done = Ui.Script(
                Ui.When("AddPanelForm", f =>
                {
                    MultiSelectList choices = Ui.Field<MultiSelectList>(f, "panelList");
                    foreach (ListItem item in choices.Items) offered.Add(((PanelItem)item).PanelName);
                    choices.SelectedIndex = offered.IndexOf("TASearch");
                    // menuItem1 adds the selection to the organizer and then opens that panel's
                    // edit form.
                    Ui.Menu(f, "menuItem1");
                }),
                Ui.When("TASearchEditForm", f => { addForm = true; f.Close(); }));
            Ui.Menu(form, "menuItem5");
            done();
            // Only panels not already on the list are offered, so the listed CClock is missing
            // while the plug-in TAExample appears.
            Assert.Contains("TAContacts", offered);
            Assert.Contains("CWindowsLive", offered);
            Assert.Contains("TAExample", offered);
            Assert.DoesNotContain("CClock", offered);
            Assert.True(addForm);
            // The added panel is appended as the last row.
            Assert.Equal("TASearch", Names(List(form))[List(form).Items.Count - 1]);
            CloseAnswering(form, "No");
        }

        [Fact]
        public void AddPanel_WithNothingSelected_Warns()
        {
            OrganizeForm form = Organizer();
            string warning = null;
            Action done = Ui.Script(
                Ui.When("AddPanelForm", f => { Ui.Field<MultiSelectList>(f, "panelList").Items.Clear(); Ui.Menu(f, "menuItem1"); }),
                () => (warning = Ui.Message()) != null,
                Ui.Answer("OK"),
                Ui.When("AddPanelForm", f => f.Close()));
            Ui.Menu(form, "menuItem5");
            done();
            Assert.Equal(Resources.PleaseSelectAPanel, warning);
            CloseAnswering(form, "No");
        }

        [Fact]
        public void Edit_IsEnabledForPanelsWithAnEditForm_AndOpensIt()
        {
            Registry.SetValue(CHome, "ExtensibilityXML", "<Plugins Order=\"CClock;TAWeather;TAExample;\" />");
            OrganizeForm form = Organizer();
            PanelList list = List(form);
            MenuItem edit = Ui.Field<MenuItem>(form, "editMenuItem");

            // CClock has no edit form, so Edit is disabled; TAWeather and TAExample both enable
            // it.
            Ui.Press(list, 100, Ui.Row(list, 0));
            Assert.False(edit.Enabled);
            Ui.Press(list, 100, Ui.Row(list, 1));
            Assert.True(edit.Enabled);
            bool opened = false;
            Action done = Ui.Script(Ui.When("TAWeatherEditForm", f => { opened = true; f.Close(); }));
            edit.PerformClick();
            done();
            Assert.True(opened);

            Ui.Press(list, 100, Ui.Row(list, 2));
            Assert.True(edit.Enabled);
            CloseAnswering(form, "No");
        }

        [Fact]
        public void Exit_Yes_SavesOrderHomeAndPanels_NoLeavesAll_CancelStays()
        {
            OrganizeForm form = Organizer();
            // Cancel on the exit prompt keeps the organizer open.
            Action done = Ui.Script(Ui.Answer("Cancel"));
            Ui.Menu(form, "menuItem6");
            done();
            Assert.True(form.Visible);

            // No closes without saving: the added TASearch stays out of the saved order and no
            // layout file is written.
            done = Ui.Script(Ui.Answer("No"));
            Ui.Press(List(form), 100, Ui.Row(List(form), 0));
            form.AddPanel("TASearch", "Search", Common.RegistryPluginGUID, "", "TASearch");
            Ui.Menu(form, "menuItem6");
            done();
            Assert.DoesNotContain("TASearch", Order());
            Assert.False(File.Exists("/windows/Titanium_480x800.cpr"));

            form = Organizer();
            form.AddPanel("TASearch", "Search", Common.RegistryPluginGUID, "", "TASearch");
            ((SearchPanel)form.MyPanels[0]).AddPage("Web", "http://search.example/?q=%s");
            done = Ui.Script(Ui.Answer("Yes"));
            Ui.Menu(form, "menuItem6");
            done();
            // The saved order is the default list with the new panel appended after CMusic.
            Assert.EndsWith("CMusic;TASearch;", Order());
            // Braces are stripped from the default guid and put back, and both sides are
            // lowercased, so "{ABC}" and "abc" forms compare equal.
            Assert.Equal("{" + Common.DefaultPluginGuid[0].ToLower().Trim('{', '}') + "}", ((string)Registry.GetValue(CHome, "HomePluginGuid", "")).ToLower());
            Assert.Equal("Page1;", Registry.GetValue(CHome + @"\TASearch", "Pages", ""));
            // Saving writes one layout section per panel into each of the two resolution files.
            Assert.Contains("<Layout Name=\"TASearch\" Resolution=\"480x800\">", File.ReadAllText("/windows/Titanium_480x800.cpr"));
            Assert.Contains("<Layout Name=\"TASearch\" Resolution=\"800x480\">", File.ReadAllText("/windows/Titanium_800x480.cpr"));
            Assert.DoesNotContain("TAWeather", File.ReadAllText("/windows/Titanium_480x800.cpr"));
            Assert.Contains("SHOnPluginDataChange", Device.Log("os.log"));

            // With both XML sources empty, saving cannot build the order and reports UnableToSave
            // after the Yes answer.
            Registry.SetValue(CHome, "ExtensibilityXML", "");
            Registry.SetValue(CHome, "DefaultXML", "");
            form = Organizer();
            string message = null;
            done = Ui.Script(Ui.Answer("Yes"), () => (message = Ui.Message()) != null, Ui.Answer("OK"));
            Ui.Menu(form, "menuItem6");
            done();
            Assert.Equal(Resources.UnableToSave, message);
        }

        [Fact]
        public void PluginPanel_IsAddedAndSavedLikeTheBuiltInOnes()
        {
            OrganizeForm form = Organizer();
            // Plug-in panels are loaded with the form and listed in CustomPanels, apart from the
            // built-in ones.
            Assert.Contains(form.CustomPanels, p => p.Name == "TAExample");
            form.AddPanel("TAExample", "Example Note", Common.RegistryPluginGUID, "", "TAExample");
            Action done = Ui.Script(Ui.Answer("Yes"));
            Ui.Menu(form, "menuItem6");
            done();
            Assert.Equal("Page1;", Registry.GetValue(CHome + @"\TAExample", "Pages", ""));
            Assert.Contains("<Layout Name=\"TAExample\"", File.ReadAllText("/windows/Titanium_480x800.cpr"));
        }

        [Fact]
        public void CleanUpFiles_RemovesTheFourPanelsLayouts()
        {
            // Save(true) on fresh panels writes their layout sections into the files, which the
            // command then strips.
            new SearchPanel().Save(true);
            new AppsPanel().Save(true);
            Registry.SetValue(CHome, "TitaniumAlloyCPR", "Titanium;");
            Assert.Contains("TAApps", File.ReadAllText("/windows/Titanium_480x800.cpr"));
            Run("cleanupfiles");
            Assert.DoesNotContain("TASearch", File.ReadAllText("/windows/Titanium_480x800.cpr"));
            Assert.DoesNotContain("TAApps", File.ReadAllText("/windows/Titanium_800x480.cpr"));
            // Sections of other panels, here CClock, survive the cleanup.
            Assert.Contains("CClock", File.ReadAllText("/windows/Titanium_800x480.cpr"));
        }

        [Fact]
        public void About_OpensFromTheMenu()
        {
            OrganizeForm form = Organizer();
            bool about = false;
            Action done = Ui.Script(Ui.When("AboutForm", f => { about = true; f.Close(); }));
            // On the organizer, menuItem1 opens About; on the add form the same field name adds
            // the selection.
            Ui.Menu(form, "menuItem1");
            done();
            Assert.True(about);
            CloseAnswering(form, "No");
        }
    }
}
