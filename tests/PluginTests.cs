/*
 * Checks the example plug-in against the cpr layout files and the registry. Saving with true adds
 * its layout to both resolution files and writes its pages, saving with false removes it, and the
 * file name follows ExtensibilityXML. The plug-in is loaded by reflection rather than referenced.
 * The constructor resets Device first because xUnit builds a new instance for each test.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using TitaniumAlloyPlugin;
using Xunit;

namespace Tests
{
    /// <summary>The library's BasePanel, through its example plug-in loaded as the organizer loads it.</summary>
    public class PluginTests
    {
        const string CHome = Device.CHome;

        public PluginTests()
        {
            Device.Reset();
        }

        static ICustomPanel Example()
        {
            Assembly plugin = Assembly.LoadFrom("/windows/TitaniumAlloyExamplePanel.dll");
            // If the type name is not found, GetType returns null and CreateInstance throws,
            // failing the test.
            return (ICustomPanel)Activator.CreateInstance(plugin.GetType("TitaniumAlloyExample.ExamplePanel"));
        }

        [Fact]
        public void Save_AddsLayoutAndPages_SaveFalseRemovesTheLayout_CprNameFromExtensibilityXml()
        {
            ICustomPanel panel = Example();
            panel.Initialize();
            panel.Save(true);
            Assert.Contains("<Layout Name=\"TAExample\" Resolution=\"480x800\">", File.ReadAllText("/windows/Titanium_480x800.cpr"));
            Assert.StartsWith("<Titanium Resolution=\"480x800\">", File.ReadAllText("/windows/Titanium_480x800.cpr"));
            Assert.Contains("<Layout Name=\"CClock\"", File.ReadAllText("/windows/Titanium_480x800.cpr"));
            Assert.Contains("<Layout Name=\"TAExample\" Resolution=\"800x480\">", File.ReadAllText("/windows/Titanium_800x480.cpr"));
            Assert.Equal("Page1;", Registry.GetValue(CHome + @"\TAExample", "Pages", ""));
            Assert.Equal("http://example.org/", Registry.GetValue(CHome + @"\TAExample\Page1", "ActionURL", ""));
            // The default of 1 makes a missing Updated value fail rather than pass as 0.
            Assert.Equal(0, Registry.GetValue(CHome + @"\TAExample", "Updated", 1));

            panel.Save(false);
            Assert.DoesNotContain("TAExample", File.ReadAllText("/windows/Titanium_480x800.cpr"));
            Assert.DoesNotContain("TAExample", File.ReadAllText("/windows/Titanium_800x480.cpr"));

            // The seed file goes under /IMGFS with an XML declaration in front, but the checks
            // read /windows, so the save must carry the base layout across.
            File.WriteAllText("/IMGFS/Other_480x800.cpr", "<?xml version=\"1.0\"?>\n" + File.ReadAllText("/IMGFS/Titanium_480x800.cpr"));
            Registry.SetValue(CHome, "ExtensibilityXML", "<Plugins Order=\"CClock;\" CPRFileName=\"Other.cpr\" />");
            Example().Save(true);
            Assert.Contains("TAExample", File.ReadAllText("/windows/Other_480x800.cpr"));
            Assert.Contains("<Layout Name=\"CClock\"", File.ReadAllText("/windows/Other_480x800.cpr"));
        }
    }
}
