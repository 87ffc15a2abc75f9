/*
 * Opens each built-in panel's editor the way the organizer does, plays a script of user steps
 * against the forms it opens, then saves the panel and checks the registry values and files it
 * wrote. A script is a list of Func<bool> steps, built with Ui.When or by hand; the hand-built
 * ones return false while their form is missing or not yet in the awaited state. Forms, controls
 * and menu items are named by their field names, and every test starts from a freshly laid device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using TitaniumAlloy;
using Xunit;

namespace Tests
{
    /// <summary>The built-in panels' editors, shown as the organizer shows them, and what saving them writes.</summary>
    public class EditorTests
    {
        const string CHome = Device.CHome;

        /// <summary>
        /// xUnit creates a new instance for each test, so this Reset gives every test its own fresh
        /// storage and registry.
        /// </summary>
        public EditorTests()
        {
            Device.Reset();
        }

        static PanelList List(Form form, string name)
        {
            return Ui.Field<PanelList>(form, name);
        }

        static List<string> Names(PanelList list)
        {
            List<string> names = new List<string>();
            foreach (ListItem item in list.Items) names.Add(item.Name);
            return names;
        }

        /// <summary>Taps the delete zone of the row that shows that item.</summary>
        static void TapDelete(PanelList list, int index)
        {
            Ui.Press(list, 5, Ui.Row(list, index));
        }

        /// <summary>
        /// done runs only after ShowForm returns.
        /// </summary>
        static void Show(Form form, Action done)
        {
            Common.ShowForm(new Form(), form);
            done();
        }

        /// <summary>
        /// Fills the provider form's name and address boxes, then saves the form.
        /// </summary>
        static Action<Form> Provider(string name, string url)
        {
            return f =>
            {
                Ui.Field<TextBox>(f, "textBox1").Text = name;
                Ui.Field<TextBox>(f, "textBox2").Text = url;
                Ui.Menu(f, "saveMenuItem");
            };
        }

        /// <summary>Picks the entry holding that text in the phone's chooser dialog and taps OK.</summary>
        static Func<bool> Choose(string text)
        {
            // Selects the last row whose text holds the given text, then clicks the form's
            // buttons; the chooser stub's only button is OK. If no row matches, none is selected
            // and the stub reports Cancel.
            return Ui.When("Form", f =>
            {
                ListBox list = null;
                foreach (Control c in f.Controls) if (c is ListBox) list = (ListBox)c;
                for (int i = 0; i < list.Items.Count; i++) if (list.Items[i].ToString().Contains(text)) list.SelectedIndex = i;
                foreach (Control c in f.Controls) if (c is Button) ((Button)c).PerformClick();
            });
        }

        [Fact]
        public void Search_AddEditExcludeResetRemove_SavesTASearchActions()
        {
            string providers = CHome + @"\TASearch\SearchProviders";
            // A provider present before the editor opens; the script removes it later.
            Registry.SetValue(providers, "Web", "http://search.example/?q=%s");
            SearchPanel panel = new SearchPanel();
            panel.Initialize();
            List<string> afterExclude = null, afterReset = null;
            // The script adds a provider with a blank name and one named Wiki, edits Wiki's
            // address, taps the delete zone of the top row and confirms, records the names, uses
            // menuItem3 and records them again, removes Web after a Yes, and saves.
            Show(panel.GetAddForm(), Ui.Script(
                Ui.When("TASearchEditForm", f => Ui.Menu(f, "menuItem4")),
                Ui.When("TASearchEditProviderForm", Provider(" ", "http://blank.example/")),
                Ui.When("TASearchEditForm", f => Ui.Menu(f, "menuItem4")),
                Ui.When("TASearchEditProviderForm", Provider("Wiki", "http://wiki.example/?s=%s")),
                Ui.When("TASearchEditForm", f => { List(f, "panelList1").SelectedIndex = Names(List(f, "panelList1")).IndexOf("Wiki"); Ui.Menu(f, "menuItem5"); }),
                Ui.When("TASearchEditProviderForm", Provider("Wiki", "http://wiki.example/w?search=%s")),
                Ui.When("TASearchEditForm", f => Ui.Press(List(f, "panelList1"), 5, 10)),
                Ui.Answer("Yes"),
                Ui.When("TASearchEditForm", f => { afterExclude = Names(List(f, "panelList1")); Ui.Menu(f, "menuItem3"); afterReset = Names(List(f, "panelList1")); }),
                Ui.When("TASearchEditForm", f => { List(f, "panelList1").SelectedIndex = Names(List(f, "panelList1")).IndexOf("Web"); Ui.Menu(f, "menuItem6"); }),
                Ui.Answer("Yes"),
                Ui.When("TASearchEditForm", f => Ui.Menu(f, "menuItem1"))));

            // One name remains after the delete; after menuItem3 there are two again.
            Assert.Single(afterExclude);
            Assert.Equal(2, afterReset.Count);
            // Registry.GetValue with a null default gives null for an absent value, so the
            // blank-named provider was not stored and Web is gone.
            Assert.Null(Registry.GetValue(providers, " ", null));
            Assert.Null(Registry.GetValue(providers, "Web", null));
            Assert.Equal("http://wiki.example/w?search=%s", Registry.GetValue(providers, "Wiki", ""));
            panel.Save(true);
            // Save(true) writes the page list as names, each ended by a semicolon.
            Assert.Equal("Page1;", Registry.GetValue(CHome + @"\TASearch", "Pages", ""));
            // The action runs the main program with the provider's name and its edited address.
            Assert.EndsWith("TitaniumAlloy.exe;TASearch Wiki http://wiki.example/w?search=%s", (string)Registry.GetValue(CHome + @"\TASearch\Page1", "ActionURL", ""));
        }
    
        [Fact]
        public void Contacts_AddByContactThenNumber_Remove_SavesCallPagesAndPictures()
        {
            // Adds three contacts, each by picking a contact and then one of its numbers, deletes
            // the third row after a Yes, and saves; the two left become Page1 and Page2.
            ContactsPanel panel = new ContactsPanel();
            panel.Initialize();
            Show(panel.GetEditForm(), Ui.Script(
                Ui.When("TAContactsEditForm", f => Ui.Menu(f, "addMenuItem")),
                Choose("Rossi"),
                Choose("MobileTelephoneNumber"),
                Ui.When("TAContactsEditForm", f => Ui.Menu(f, "addMenuItem")),
                Choose("Taxi"),
                Choose("CompanyTelephoneNumber"),
                Ui.When("TAContactsEditForm", f => Ui.Menu(f, "addMenuItem")),
                Choose("Smith"),
                Choose("BusinessTelephoneNumber"),
                Ui.When("TAContactsEditForm", f => TapDelete(List(f, "contactsList"), 2)),
                Ui.Answer("Yes"),
                Ui.When("TAContactsEditForm", f => Ui.Menu(f, "saveMenuItem"))));

            panel.Save(true);
            Assert.Equal("Page1;Page2;", Registry.GetValue(CHome + @"\TAContacts", "Pages", ""));
            string page1 = CHome + @"\TAContacts\Page1", page2 = CHome + @"\TAContacts\Page2";
            // The display text is the contact's full name followed by the kind of number.
            Assert.Equal("Anna Rossi Mobile", Registry.GetValue(page1, "DisplayText", ""));
            Assert.Equal(Resources.Call, Registry.GetValue(page1, "SK2Text", ""));
            // The second soft key dials the chosen number through the main program, while the
            // page's action goes to TAContacts2 with an argument of its own.
            Assert.EndsWith("TitaniumAlloy.exe;TAContacts1 +39 333 1234567", (string)Registry.GetValue(page1, "SK2URL", ""));
            Assert.EndsWith("TitaniumAlloy.exe;TAContacts2 101", (string)Registry.GetValue(page1, "ActionURL", ""));
            byte[] png = File.ReadAllBytes((string)Registry.GetValue(page1, "ContactImage", ""));
            // The first four bytes match the PNG signature, so the contact's picture was written
            // out as a PNG file.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });
            // Page 2 points at the stock contacts icon instead of a file of its own.
            Assert.Equal("/windows/start_icon_contacts.png", Registry.GetValue(page2, "ContactImage", ""));
        }
    
        [Fact]
        public void Weather_FindACity_UnknownNameSaysNotFound_UnitAndRateSaved()
        {
            WeatherPanel panel = new WeatherPanel();
            panel.Initialize();
            string notFound = null, location = null;
            // Types the name kept in the form's Tag and taps the find button.
            Action<Form> find = f => { Ui.Field<TextBox>(f, "textBox1").Text = f.Tag as string; Ui.Tap(Ui.Field<Button>(f, "button1")); };
            Show(panel.GetEditForm(), Ui.Script(
                Ui.When("TAWeatherEditForm", f => { f.Tag = "atlantis"; find(f); }),
                () =>
                {
                    Form f = Ui.Open("TAWeatherFindCityForm");
                    // Waits until the label starts with the not-found text up to its first
                    // apostrophe; the full text, with the name filled in, is checked at the end.
                    if (f == null || !Ui.Field<Label>(f, "label1").Text.StartsWith(Resources.WeatherPanelFindCityCityNotFound.Split('\'')[0])) return false;
                    notFound = Ui.Field<Label>(f, "label1").Text;
                    Ui.Menu(f, "menuItem2");
                    return true;
                },
                Ui.When("TAWeatherEditForm", f => { f.Tag = "PORTLAND"; find(f); }),
                () =>
                {
                    Form f = Ui.Open("TAWeatherFindCityForm");
                    // Waits until the list is visible; two cities match, and the test picks
                    // Portland, OR in whichever row it appears.
                    if (f == null || !Ui.Field<PanelList>(f, "cityList").Visible) return false;
                    PanelList cities = Ui.Field<PanelList>(f, "cityList");
                    Assert.Equal(2, cities.Items.Count);
                    cities.SelectedIndex = cities.Items[0].Name == "Portland, OR" ? 0 : 1;
                    Ui.Menu(f, "menuItem1");
                    return true;
                },
                Ui.When("TAWeatherEditForm", f =>
                {
                    location = Ui.Field<Label>(f, "label1").Text;
                    // The assertions below show that this tap gives unit C and that index 2 of the
                    // rate box gives 7200.
                    Ui.Tap(Ui.Field<CheckBox>(f, "checkBox1"));
                    Ui.Field<ComboBox>(f, "comboBox1").SelectedIndex = 2;
                    Ui.Menu(f, "menuItem1");
                })));

            Assert.Equal(String.Format(Resources.WeatherPanelFindCityCityNotFound, "atlantis"), notFound);
            Assert.Equal(Resources.LocationLabel + " Portland, OR", location);
            panel.Save(true);
            string weather = CHome + @"\TAWeather";
            Assert.Equal("wc:USOR0275", Registry.GetValue(weather, "location", ""));
            Assert.Equal("C", Registry.GetValue(weather, "unit", ""));
            // Assert.Equal compares boxed values here, so the rate must be stored as an integer,
            // not as a string.
            Assert.Equal(7200, Registry.GetValue(weather, "refreshrate", 0));
            Assert.Equal(Resources.UpdateWeatherInstruction, Registry.GetValue(weather + @"\Page1", "Instruction", ""));
            // Saving also schedules a timed run, and the CeRunAppAtTime call appears in the
            // device's os.log.
            Assert.Contains("CeRunAppAtTime", Device.Log("os.log"));

            panel.UpdateWeather();
            Assert.Equal("Page1;Page2;Page3;Page4;Page5;", Registry.GetValue(weather, "Pages", ""));
            // The condensed label shows the current temperature in Celsius followed by the sky
            // text.
            Assert.Equal("6° cloudy", Registry.GetValue(weather + @"\CondensedPage", "PluginLabel", ""));
        }
    
        [Fact]
        public void Apps_PickSortedProgramsUpToEight_Remove_SavesPagesWithIcons()
        {
            // Five game shortcuts go into the Start menu folder; only Game1 to Game4 get a
            // StartInfo key, so Game5 has none.
            string programs = "/windows/Start Menu/Programs/";
            for (int i = 1; i <= 5; i++)
            {
                File.WriteAllText(programs + "Game" + i + ".lnk", "17#\"/windows/solitaire.exe\"");
                if (i < 5) Registry.LocalMachine.CreateSubKey(@"Security\Shell\StartInfo\Start\Game" + i + ".lnk").Close();
            }
            AppsPanel panel = new AppsPanel();
            panel.Initialize();
            List<string> offered = null;
            // menuItem2 opens the program picker; choose selects one program by name there and
            // confirms, recording the offered names the first time it runs.
            Func<bool> pick = Ui.When("TAAppsEditForm", f => Ui.Menu(f, "menuItem2"));
            Func<string, Func<bool>> choose = name => Ui.When("TAAppsSelectAppForm", f =>
            {
                PanelList list = List(f, "appsList");
                if (offered == null) offered = Names(list);
                list.SelectedIndex = Names(list).IndexOf(name);
                Ui.Menu(f, "menuItem1");
            });
            bool full = false, freed = false;
            int drawn = 0;
            List<Func<bool>> steps = new List<Func<bool>>();
            foreach (string name in new[] { "Notes", "Calculator", "Game1", "Game2", "Game3", "Game4", "Game5", "Solitaire" })
            {
                steps.Add(pick);
                steps.Add(choose(name));
                // Right after Game1, the third pick, the list reports how many rows it has drawn.
                if (name == "Game1") steps.Add(Ui.When("TAAppsEditForm", f => drawn = (int)Ui.Call(List(f, "appsList"), "get_DrawCount")));
            }
            steps.Add(Ui.When("TAAppsEditForm", f =>
            {
                // With eight programs picked, menuItem2 is disabled; deleting the third row
                // (Game1) enables it again.
                full = !Ui.Field<MenuItem>(f, "menuItem2").Enabled;
                TapDelete(List(f, "appsList"), 2);
                freed = Ui.Field<MenuItem>(f, "menuItem2").Enabled;
                Ui.Menu(f, "menuItem1");
            }));
            Show(panel.GetEditForm(), Ui.Script(steps.ToArray()));

            // The picker offers the programs sorted by name, including Tasks, which is never
            // picked.
            Assert.Equal(new[] { "Calculator", "Game1", "Game2", "Game3", "Game4", "Game5", "Notes", "Solitaire", "Tasks" }, offered);
            Assert.Equal(3, drawn);
            Assert.True(full);
            Assert.True(freed);
            panel.Save(true);
            string apps = CHome + @"\TAApps";
            // Seven programs remain, four to a page: Notes, Calculator, Game2 and Game3 on page 1,
            // Game4, Game5 and Solitaire on page 2, so ProgramURL3 of page 2 is Solitaire and
            // there is no ProgramURL4.
            Assert.Equal("FavAppsPage1;FavAppsPage2;", Registry.GetValue(apps, "FavAppsPages", ""));
            Assert.Equal(programs + "Notes.lnk", Registry.GetValue(apps + @"\FavAppsPage1", "ProgramURL1", ""));
            Assert.Equal(programs + "Game2.lnk", Registry.GetValue(apps + @"\FavAppsPage1", "ProgramURL3", ""));
            // Calculator's icon is a reference into calc.exe rather than a file.
            Assert.Equal("/windows/calc.exe,-101", Registry.GetValue(apps + @"\FavAppsPage1", "ProgramIcon2", ""));
            byte[] png = File.ReadAllBytes((string)Registry.GetValue(apps + @"\FavAppsPage1", "ProgramIcon1", ""));
            // This is the second byte of the PNG signature, so Notes' icon was written out as a
            // PNG file.
            Assert.Equal((byte)'P', png[1]);
            // Game5, the shortcut without a StartInfo key, sits at ProgramIcon2 of page 2 and gets
            // no icon value.
            Assert.Null(Registry.GetValue(apps + @"\FavAppsPage2", "ProgramIcon2", null));
            Assert.Equal(programs + "Solitaire.lnk", Registry.GetValue(apps + @"\FavAppsPage2", "ProgramURL3", ""));
            Assert.Null(Registry.GetValue(apps + @"\FavAppsPage2", "ProgramURL4", null));
        }
    }
}
