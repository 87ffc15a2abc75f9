/*
 * Checks the built-in panels on their own, away from the organizer form: how the contacts panel
 * builds a display name from a contact and one phone property, and whether each panel's Save(true)
 * writes settings that a new instance reads back through Initialize. Each round trip saves from
 * one instance and loads into a separate one, so only what went through the registry can match.
 * Every test starts from Device.Reset().
 */
using System.Collections.Generic;
using Microsoft.Win32;
using Microsoft.WindowsMobile.PocketOutlook;
using TitaniumAlloy;
using Xunit;

namespace Tests
{
    /// <summary>The built-in panels' own rules: display names and the registry round trip of each panel.</summary>
    public class PanelTests
    {
        public PanelTests()
        {
            Device.Reset();
        }

        static Contact Contact(int id)
        {
            // Builds a contact from its numeric id; ids 101 to 103 are the contacts these tests
            // use.
            return new Contact(new ItemId(id));
        }

        [Fact]
        public void GetDisplayName_NameCompanyAndPhoneSuffix()
        {
            // The phone property adds a suffix to the name: a mobile number gives " Mobile".
            Assert.Equal("Anna Rossi Mobile", ContactsPanel.GetDisplayName(Contact(101), ContactProperty.MobileTelephoneNumber));
            Assert.Equal("John Smith - Contoso", ContactsPanel.GetDisplayName(Contact(102), ContactProperty.All));
            // For contact 103 a company phone adds " Company", while All adds no suffix.
            Assert.Equal("Fabrikam Taxi Company", ContactsPanel.GetDisplayName(Contact(103), ContactProperty.CompanyTelephoneNumber));
            Assert.Equal("Fabrikam Taxi", ContactsPanel.GetDisplayName(Contact(103), ContactProperty.All));
        }

        [Fact]
        public void SearchPanel_InitializeReadsBackSavedPages()
        {
            SearchPanel saved = new SearchPanel();
            saved.AddPage("Web", "http://search.example/?q=%s");
            // The second page's URL holds a query string with &, to show it survives the round
            // trip unchanged.
            saved.AddPage("Wiki Search", "http://wiki.example/w?search=%s&go=1");
            saved.Save(true);

            SearchPanel loaded = new SearchPanel();
            loaded.Initialize();
            List<SearchPanelPage> pages = loaded.GetPagesCollection();
            Assert.Equal(2, pages.Count);
            Assert.Equal("Wiki Search", pages[1].DisplayText);
            Assert.Equal("http://wiki.example/w?search=%s&go=1", pages[1].SearchURL);
        }

        [Fact]
        public void ContactsPanel_InitializeReadsBackSavedPages()
        {
            ContactsPanel saved = new ContactsPanel();
            saved.AddContact("102", "John - Contoso Business", "425 555 0102");
            saved.AddContact("103", "Fabrikam Taxi Company", "0800 555 0103");
            saved.Save(true);

            ContactsPanel loaded = new ContactsPanel();
            loaded.Initialize();
            List<ContactsPanelPage> pages = loaded.GetContactsCollection();
            Assert.Equal(2, pages.Count);
            // Pages come back in the order they were added, with id, name and phone each kept as
            // text.
            Assert.Equal("103", pages[1].ItemId);
            Assert.Equal("Fabrikam Taxi Company", pages[1].ContactName);
            Assert.Equal("0800 555 0103", pages[1].Phone);
        }

        [Fact]
        public void WeatherPanel_InitializeReadsBackSavedSettings()
        {
            WeatherPanel saved = new WeatherPanel();
            // Initialize runs before the settings are set, so Save writes the values set here over
            // whatever Initialize loaded.
            saved.Initialize();
            saved.Location = "ITXX0067";
            saved.LocationFriendlyName = "Rome, Italy";
            saved.Unit = "C";
            saved.RefreshRate = 3600;
            saved.Save(true);

            WeatherPanel loaded = new WeatherPanel();
            loaded.Initialize();
            Assert.Equal("ITXX0067", loaded.Location);
            Assert.Equal("Rome, Italy", loaded.LocationFriendlyName);
            Assert.Equal("C", loaded.Unit);
            Assert.Equal(3600, loaded.RefreshRate);
        }

        [Fact]
        public void AppsPanel_InitializeReadsBackSavedPrograms()
        {
            AppsPanel saved = new AppsPanel();
            for (int i = 0; i < 5; i++)
            {
                // Even indexes add Calculator and odd ones Tasks, so duplicates are kept: index 3
                // is Tasks and index 4 is Calculator.
                saved.AddProgram(i % 2 == 0 ? "/windows/Start Menu/Programs/Calculator.lnk" : "/windows/Start Menu/Programs/Tasks.lnk");
            }
            saved.Save(true);

            AppsPanel loaded = new AppsPanel();
            loaded.Initialize();
            List<AppsPanelPage> pages = loaded.GetPagesCollection();
            Assert.Equal(5, pages.Count);
            Assert.Equal("/windows/Start Menu/Programs/Tasks.lnk", pages[3].FilePath);
            Assert.Equal("/windows/Start Menu/Programs/Calculator.lnk", pages[4].FilePath);
        }
    }
}
