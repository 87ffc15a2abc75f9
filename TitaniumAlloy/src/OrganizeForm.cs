/*
 * Lists the home-screen panels named in the registry and lets the user remove, add, edit and
 * choose the home panel, then writes the result back when the form closes. The constructor builds
 * the built-in panel objects, loads third-party ICustomPanel types from assemblies listed in the
 * registry, and picks icon sizes by screen DPI. Initialize then reads the panel order from the
 * stored XML and fills panelList with PanelItem entries. Selection and Edit handlers find the
 * ICustomPanel whose Name matches the selected item's PanelName in one of the two lists. The
 * homeGuid field is shared by Initialize, the mouse handler and Save, which runs only when the
 * user answers Yes on closing.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Collections.Generic;

using TitaniumAlloyPlugin;

namespace TitaniumAlloy
{
    internal class OrganizeForm : Form
    {
        /// <summary>
        /// Called only from Save, after the registry values are written, with the class ID passed
        /// by reference; its return value is ignored.
        /// </summary>
        [DllImport("aygshell.dll")]
        private static extern int SHOnPluginDataChange(ref Guid pclsidPlugin);

        /// <summary>
        /// XML text from the ExtensibilityXML value, or from DefaultXML when that yields no order;
        /// Save parses it again and replaces only the Order attribute, so the rest of the document
        /// is written back as read.
        /// </summary>
        private string extensibilityXML;
        /// <summary>
        /// Guid.Empty until set from HomePluginGuid, from the first ordered plugin when none is
        /// stored, or by the user in the mouse handler; Save stores it wrapped in braces.
        /// </summary>
        private Guid homeGuid;

        /// <summary>
        /// The four built-in panels, created in a fixed order by InitializeMyPanels.
        /// </summary>
        private List<ICustomPanel> myPanels;
        /// <summary>
        /// Instances of third-party panel types; stays empty when the registry keys are missing or
        /// no assembly yields a match.
        /// </summary>
        private List<ICustomPanel> customPanels;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds PanelItem entries; the order of its Items is the order Save writes.
        /// </summary>
        private PanelList panelList;
        private MainMenu mainMenu;
        private MenuItem editMenuItem;
        private MenuItem menuItem2;
        private ContextMenu contextMenu;
        private MenuItem menuItem3;
        private MenuItem menuItem4;
        private MenuItem menuItem5;
        private MenuItem menuItem1;
        private MenuItem menuItem6;

        /// <summary>
        /// Both properties return the list objects themselves, so a caller that changes a returned
        /// list changes this form's list.
        /// </summary>
        public List<ICustomPanel> CustomPanels
        {
            get{ return customPanels; }
        }

        public List<ICustomPanel> MyPanels
        {
            get { return myPanels; }
        }

        public OrganizeForm()
        {
            // Creates the menu items before InitializeText sets their text; the panel lists are
            // built before Initialize, and Initialize runs last, once handlers are attached and
            // icons are assigned.
            InitializeComponent();
            InitializeText();

            InitializeMyPanels();
            InitializeCustomPanels();
            
            panelList.MouseDown += new MouseEventHandler(panelList_MouseDown);
            panelList.MouseUp += new MouseEventHandler(panelList_MouseUp);
            panelList.MouseMove += new MouseEventHandler(panelList_MouseMove);

            panelList.SelectedIndexChanged += new EventHandler(panelList_SelectedIndexChanged);

            // Vertical DPI picks the icon set: STANDARD_DPI uses the _96 images, 192 uses _192,
            // and any other value, such as 131, falls to _128.
            if ( Common.GetDeviceCaps(IntPtr.Zero, Common.LOGPIXELSY) == Common.STANDARD_DPI )
            {
                panelList.DeleteIcon = Resources.Delete_96;
                panelList.DeleteHighlightIcon = Resources.DeleteHighlight_96;
                panelList.HomeIcon = Resources.Home_96;
                panelList.HomePanelIcon = Resources.HomePlugin_96;
                panelList.HomeHighlightIcon = Resources.HomeHighlight_96;
            }
            else if( Common.GetDeviceCaps( IntPtr.Zero, Common.LOGPIXELSY ) == 192 )
            {
                panelList.DeleteIcon = Resources.Delete_192;
                panelList.DeleteHighlightIcon = Resources.DeleteHighlight_192;
                panelList.HomeIcon = Resources.Home_192;
                panelList.HomePanelIcon = Resources.HomePlugin_192;
                panelList.HomeHighlightIcon = Resources.HomeHighlight_192;
            }
            else
            {
                panelList.DeleteIcon = Resources.Delete_128;
                panelList.DeleteHighlightIcon = Resources.DeleteHighlight_128;
                panelList.HomeIcon = Resources.Home_128;
                panelList.HomePanelIcon = Resources.HomePlugin_128;
                panelList.HomeHighlightIcon = Resources.HomeHighlight_128;
            }

            Initialize();
        }

        /// <summary>
        /// Replaces the designer placeholder captions with resource strings; Edit stays disabled
        /// from InitializeComponent until a selection enables it.
        /// </summary>
        private void InitializeText()
        {
            editMenuItem.Text = Resources.EditMenuItem;
            menuItem1.Text = Resources.AboutMenuItem;
            menuItem2.Text = Resources.MenuMenuItem;
            menuItem5.Text = Resources.AddPanelMenuItem;
            menuItem6.Text = Resources.ExitMenuItem;
        }

        /// <summary>
        /// Each panel is initialized before it is added; there is no try here, so an exception from
        /// a constructor or Initialize propagates out of the form's constructor.
        /// </summary>
        private void InitializeMyPanels()
        {
            myPanels = new List<ICustomPanel>();

            SearchPanel searchPanel = new SearchPanel();
            searchPanel.Initialize();
            myPanels.Add(searchPanel);

            ContactsPanel contactsPanel = new ContactsPanel();
            contactsPanel.Initialize();
            myPanels.Add(contactsPanel);

            WeatherPanel weatherPanel = new WeatherPanel();
            weatherPanel.Initialize();
            myPanels.Add(weatherPanel);

            AppsPanel appsPanel = new AppsPanel();
            appsPanel.Initialize();
            myPanels.Add(appsPanel);
        }

        /// <summary>
        /// Each value under the ThirdPartyPlugins subkey holds a DLL path. If either key is
        /// missing, OpenSubKey returns null, the next dereference throws, and the outer catch
        /// leaves customPanels empty.
        /// </summary>
        private void InitializeCustomPanels()
        {
            customPanels = new List<ICustomPanel>();
            
            RegistryKey rk1 = null;
            RegistryKey rk2 = null;

            try
            {
                rk1 = Registry.LocalMachine.OpenSubKey(Common.TitaniumKeyPath);
                rk2 = rk1.OpenSubKey(Common.ThirdPartyPlugins);

                string[] names = rk2.GetValueNames();
                foreach (string s in names)
                {
                    // The catch wraps a whole assembly, so a failure on one DLL or one of its
                    // types skips the rest of that assembly and the loop moves to the next value.
                    try
                    {
                        string dll = (string)rk2.GetValue(s);
                        Assembly assembly = Assembly.LoadFrom(dll);

                        Type[] types = assembly.GetTypes();
                        foreach (Type type in types)
                        {
                            // A type qualifies when it is public, not abstract, its base type is
                            // not Form, and it lists an interface whose full name is
                            // TitaniumAlloyPlugin.ICustomPanel; the match is by name string, not
                            // by type identity.
                            if (type.IsPublic)
                            {
                                if ((type.IsAbstract == false) && 
                                    (!type.BaseType.FullName.Equals("System.Windows.Forms.Form")))
                                {
                                    Type[] interfaces = type.GetInterfaces();

                                    foreach (Type iface in interfaces)
                                    {
                                        if (iface.FullName.Equals(
                                            "TitaniumAlloyPlugin.ICustomPanel"))
                                        {
                                            // Resolves the same type again by its name and creates
                                            // it through Activator.CreateInstance, which needs a
                                            // public parameterless constructor.
                                            ICustomPanel panel =
                                                (ICustomPanel)Activator.CreateInstance(
                                                assembly.GetType(type.ToString()));
                                            panel.Initialize();
                                            customPanels.Add(panel);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Closes the subkey before its parent; either may be null if opening failed.
                if (rk2 != null)
                {
                    rk2.Close();
                }

                if (rk1 != null)
                {
                    rk1.Close();
                }
            }
        }

        /// <summary>
        /// Enables Edit only when the matching panel's HasEditForm returns true. Items that
        /// IsMicrosoftPlugin accepts always disable it. If no panel name matches, the menu keeps
        /// whatever state the previous selection left, and an exception from Name or HasEditForm
        /// disables it.
        /// </summary>
        private void panelList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!panelList.HasSelectedItem())
            {
                return;
            }

            if (Common.IsMyPlugin((PanelItem)panelList.SelectedItem))
            {
                PanelItem item = (PanelItem)panelList.SelectedItem;

                for (int i = 0; i < myPanels.Count; i++)
                {
                    try
                    {
                        ICustomPanel panel = myPanels[i];
                        if (panel.Name.Equals(item.PanelName))
                        {
                            editMenuItem.Enabled = panel.HasEditForm();
                            return;
                        }
                    }
                    catch
                    {
                        editMenuItem.Enabled = false;
                        return;
                    }
                }
            }
            else if (Common.IsMicrosoftPlugin((PanelItem)panelList.SelectedItem))
            {
                editMenuItem.Enabled = false;
            }
            else
            {
                PanelItem item = (PanelItem)panelList.SelectedItem;
                
                for (int i = 0; i < customPanels.Count; i++)
                {
                    try
                    {
                        ICustomPanel panel = customPanels[i];
                        if (panel.Name.Equals(item.PanelName))
                        {
                            editMenuItem.Enabled = panel.HasEditForm();
                            break;
                        }
                    }
                    catch
                    {
                        editMenuItem.Enabled = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads forward to the first node named Common.Plugins and returns its Common.Order
        /// attribute, or an empty string when the attribute or element is absent; for an Order of
        /// "a;b;" the result is "a;b;". Malformed or null input throws, which the callers in
        /// Initialize catch and log.
        /// </summary>
        private string GetOrder(string xml)
        {
            string tmp = "";

            XmlReaderSettings readerSetting = new XmlReaderSettings();
            StringReader sr = new StringReader(xml);
            XmlReader reader = XmlReader.Create(sr, readerSetting);

            while (reader.Read())
            {
                if (reader.Name.Equals(Common.Plugins))
                {
                    while (reader.MoveToNextAttribute())
                    {
                        if (reader.Name.Equals(Common.Order))
                        {
                            tmp = reader.Value;
                            break;
                        }
                    }
                    // Stops at the first matching element whether or not it had the attribute, so
                    // a later element with that name is never read.
                    break;
                }
            }
            return tmp;
        }

        /// <summary>
        /// Fills panelList from the stored order and writes back the KnownPlugins and
        /// TitaniumAlloyCPR values. Progress and stack traces go to ta.log beside the executable,
        /// and the listener is closed in the finally.
        /// </summary>
        private void Initialize()
        {
            string codebase = Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location);
            TextWriterTraceListener twt = new TextWriterTraceListener(
                Path.Combine(codebase, "ta.log"));

            // Semicolon-separated names of every plugin ever seen in an order; names are appended
            // but never removed, and the list is written back after the loop.
            string knownPlugins = string.Empty;
            
            RegistryKey rk = null;

            try
            {
                rk = Registry.LocalMachine.OpenSubKey(Common.TitaniumKeyPath);
                knownPlugins = (string)rk.GetValue(Common.KnownPlugins);
                if (knownPlugins == null)
                {
                    knownPlugins = string.Empty;
                }
            }
            catch
            {
            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                    rk = null;
                }
            }
            
            try
            {
                twt.WriteLine("Initialize");

                string tmp = string.Empty;

                this.extensibilityXML = (string)Registry.GetValue(Common.HKLM + "\\" +
                    Common.TitaniumKeyPath, "ExtensibilityXML", "");

                twt.WriteLine("exXML: " + this.extensibilityXML);

                string fav = (string)Registry.GetValue(Common.HKLM + "\\" + 
                    Common.TitaniumKeyPath, "HomePluginGuid", "");

                // A stored home GUID is used as is; when absent, the first ordered plugin becomes
                // home further below.
                if ((fav != null) && (!fav.Equals(string.Empty)))
                {
                    homeGuid = new Guid(fav);
                }

                twt.WriteLine("fav: " + fav);

                try
                {
                    tmp = GetOrder(this.extensibilityXML);
                }
                catch (Exception ex)
                {
                    twt.WriteLine("something is wrong with the exXML");
                    twt.WriteLine(ex.StackTrace);
                }

                // An empty order means parsing failed or no Order attribute was found; the
                // DefaultXML value is then tried and also becomes extensibilityXML, so Save later
                // edits that document.
                if (tmp.Equals(string.Empty))
                {
                    try
                    {
                        // fall back: look for the default XML
                        extensibilityXML = (string)Registry.GetValue(Common.HKLM + "\\" +
                            Common.TitaniumKeyPath, "DefaultXML", "");
                        tmp = GetOrder(this.extensibilityXML);
                    }
                    catch (Exception ex)
                    {
                        twt.WriteLine("xml fall back also failed");
                        twt.WriteLine(ex.StackTrace);
                    }
                }

                // Prepends CPRFileName to the TitaniumAlloyCPR list unless it already occurs as a
                // substring; with "x.cpr" and "y.cpr;" the result is "x.cpr;y.cpr;". The value is
                // written back whenever CPRFileName is not null, even if unchanged.
                try
                {
                    // get the CPR file name from the CPRFile registry value
                    string CPRFileName = (string)Registry.GetValue(Common.HKLM + "\\" +
                        Common.TitaniumKeyPath, Common.CPRFile, "");

                    string titaniumAlloyCPR = (string)Registry.GetValue(Common.HKLM + "\\" +
                        Common.TitaniumKeyPath, Common.TitaniumAlloyCPR, "");

                    if (titaniumAlloyCPR == null)
                    {
                        titaniumAlloyCPR = "";
                    }

                    if (CPRFileName != null)
                    {
                        if (titaniumAlloyCPR.IndexOf(CPRFileName) < 0)
                        {
                            titaniumAlloyCPR = CPRFileName + ";" + titaniumAlloyCPR;
                        }
                        Registry.SetValue(Common.HKLM + "\\" +
                            Common.TitaniumKeyPath, Common.TitaniumAlloyCPR, titaniumAlloyCPR);
                    }
                }
                catch (Exception ex)
                {
                    twt.WriteLine("CPRFileName retrieval failed");
                    twt.WriteLine(ex.StackTrace);
                }

                panelList.Items.Clear();

                twt.WriteLine("Adding existing panels to the list");
                // Counts only added items, so disabled plugins leave no gap in the indexes.
                int index = 0;

                // The trailing separator yields an empty last element, e.g. "A;B;" splits into
                // "A", "B" and "", which the Length check skips.
                string[] tmps = tmp.Split(';');

                for( int i = 0; i < tmps.Length; i++ )
                {
                    try
                    {
                        if( tmps[i].Length == 0 )
                        {
                            continue;
                        }

                        twt.WriteLine("plugin: " + tmps[i]);

                        // Checks with the separator appended; knownPlugins "A;" and name "B" give
                        // "A;B;".
                        if (knownPlugins.IndexOf(tmps[i] + ";") < 0)
                        {
                            knownPlugins = knownPlugins + tmps[i] + ";";
                        }

                        string name = string.Empty;
                        // A plugin subkey without a GUID gets a new random one each time
                        // Initialize runs, so it cannot equal a HomePluginGuid saved on an earlier
                        // run.
                        string g = (string)Registry.GetValue(Common.HKLM + "\\" +
                            Common.TitaniumKeyPath + "\\" + tmps[i], "GUID", "");
                        Guid guid;
                        if (g.Equals(string.Empty))
                        {
                            guid = Guid.NewGuid();
                        }
                        else
                        {
                            guid = new Guid(g);
                        }

                        // plugins flagged as disabled are not added to the list
                        int initiallyDisabled = (int)Registry.GetValue(Common.HKLM + "\\" +
                            Common.TitaniumKeyPath + "\\" + tmps[i], "Disabled", 0);
                        
                        // The temporary PanelItem exists only for classification; the friendly
                        // name comes from the parallel name arrays at the same index and stays
                        // empty when no name matches.
                        if (Common.IsMicrosoftPlugin(
                            new PanelItem(tmps[i], tmps[i], 0, guid, "", "")))
                        {
                            twt.WriteLine("microsoft plugin");

                            for (int j = 0; j < Common.DefaultPluginNames.Length; j++)
                            {
                                if (tmps[i].Equals(Common.DefaultPluginNames[j]))
                                {
                                    name = Common.DefaultPluginFriendlyNames[j];
                                    break;
                                }
                            }
                        }
                        else if (Common.IsMyPlugin(
                            new PanelItem(tmps[i], tmps[i], 0, guid, "", "")))
                        {
                            twt.WriteLine("my plugin");

                            for (int j = 0; j < Common.TitaniumAlloyPluginNames.Length; j++)
                            {
                                if (tmps[i].Equals(Common.TitaniumAlloyPluginNames[j]))
                                {
                                    name = Common.TitaniumAlloyPluginFriendlyNames[j];
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Third-party panels take their display name from the LocName value in
                            // their own subkey.
                            twt.WriteLine("3rd party plugin");
                            name = (string)Registry.GetValue(Common.HKLM + "\\" +
                                Common.TitaniumKeyPath + "\\" + tmps[i],
                                Common.LocName, "");
                        }

                        // Tested before the Disabled check, so when no home GUID is stored the
                        // first ordered plugin becomes home even if it is disabled.
                        if( ( i == 0 ) && ( fav.Equals( string.Empty ) ) )
                        {
                            homeGuid = guid;
                        }

                        // Disabled plugins are still recorded in knownPlugins but are not listed,
                        // so the Order that Save builds from the list leaves them out.
                        if (initiallyDisabled == 0)
                        {
                            twt.WriteLine("adding to list");
                            // Arguments are the panel name, display name, list index, GUID, the
                            // plugin's registry subkey path, and the name again.
                            panelList.Items.Add(
                                new PanelItem(tmps[i], name, index,
                                    guid, Common.TitaniumKeyPath + "\\" + tmps[i], tmps[i]));
                            index++;
                        }
                    }
                    catch(Exception ex)
                    {
                        // One failing entry is logged and skipped; the remaining entries are still
                        // processed.
                        twt.WriteLine("Error adding:\r\n" + ex.StackTrace);
                    }
                }

                try
                {
                    // Opened writable; if the key cannot be opened or written, the update is
                    // silently dropped.
                    rk = Registry.LocalMachine.OpenSubKey(Common.TitaniumKeyPath, true);
                    rk.SetValue(Common.KnownPlugins, knownPlugins);
                }
                catch
                {
                }
                finally
                {
                    if (rk != null)
                    {
                        rk.Close();
                        rk = null;
                    }
                }

                twt.WriteLine("set listview favorite");
                // Marks the home item only after the list is filled, then redraws from the top.
                panelList.SetFavorite(homeGuid);

                twt.WriteLine("refresh listview");
                panelList.Refresh(0);
            }
            catch (Exception ex)
            {
                twt.WriteLine(ex.StackTrace);
            }
            finally
            {
                twt.Close();
            }
        }

        private void panelList_MouseMove(object sender, MouseEventArgs e)
        {
            panelList.HandleMouseMove(e.X, e.Y);
        }

        private void panelList_MouseUp(object sender, MouseEventArgs e)
        {
            panelList.HandleMouseUp(e.X, e.Y);
        }

        /// <summary>
        /// Splits each row into three horizontal zones: x up to twice the delete icon width is the
        /// delete zone, x from the client width minus twice the home icon width is the home zone,
        /// and the rest goes to the list with true. With 32-pixel icons and a 480-pixel client,
        /// these are 0–64, 416 and up, and 65–415.
        /// </summary>
        private void panelList_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.X > (panelList.DeleteIcon.Width * 2))
            {
                int x = panelList.ClientSize.Width - (panelList.HomeIcon.Width * 2);

                if (e.X < x)
                {
                    panelList.HandleMouseDown(e.X, e.Y, true);
                }
                else // home panel toggle
                {
                    // The click selects the row first; only items that IsMicrosoftPlugin accepts
                    // can become home, and the prompt defaults to No.
                    if (panelList.HasSelectedItem())
                    {
                        panelList.HandleMouseDown(e.X, e.Y, false);

                        PanelItem item = (PanelItem)panelList.SelectedItem;

                        if (Common.IsMicrosoftPlugin(item))
                        {
                        if (!item.Guid.Equals(this.homeGuid))
                        {
                            DialogResult dr = MessageBox.Show(
                                string.Format(Resources.SetFavoritePanelFormatString,
                                item.Name),
                                Resources.Confirmation,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button2);

                            if (dr == DialogResult.Yes)
                            {
                                this.homeGuid = item.Guid;
                                panelList.SetFavorite(this.homeGuid);
                                panelList.Refresh();
                            }
                        }
                        }
                    }
                }
            }
            else
            {
                // The delete zone also selects the row first; removal only changes the list, and
                // the registry is updated later by Save.
                panelList.HandleMouseDown(e.X, e.Y, false);

                if (panelList.HasSelectedItem())
                {
                    PanelItem item = (PanelItem)panelList.SelectedItem;
                    
                    // The current home panel cannot be removed from the list.
                    if ( item.Guid.Equals(this.homeGuid) )
                    {
                        // don't remove the home panel
                        return;
                    }

                    DialogResult dr = MessageBox.Show(
                        string.Format(Resources.RemoveConfirmationFormatString, item.Name),
                        Resources.RemovePanel, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                    if (dr == DialogResult.Yes)
                    {
                        panelList.Items.Remove(item);
                        panelList.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// True when the Enabled value is nonzero; a missing value reads as 0, giving false.
        /// </summary>
        private bool IsTitaniumEnabled()
        {
            int enabled = (int)Registry.GetValue(Common.HKLM + "\\" +
                Common.TitaniumKeyPath, Common.Enabled, 0);
            if (enabled != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the order, re-enables panels, lets each panel save its own state, stores the XML
        /// and home GUID, and then notifies the shell. It runs from the Closing handler, so the form
        /// closes afterwards even when a step fails.
        /// </summary>
        private void Save()
        {
            // No XML declaration is written, so the stored string begins with the root element.
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings writerSetting = new XmlWriterSettings();
            writerSetting.OmitXmlDeclaration = true;
            XmlWriter writer = XmlWriter.Create(sb, writerSetting);

            StringBuilder order = new StringBuilder();

            // Each listed item's PanelName followed by ";", e.g. items A and B give "A;B;", the
            // format Initialize splits.
            for (int i = 0; i < panelList.Items.Count; i++)
            {
                order.Append(((PanelItem)panelList.Items[i]).PanelName + ";");
            }

            string orderString = order.ToString();

            XmlDocument doc = new XmlDocument();
            
            try
            {
                doc.LoadXml(this.extensibilityXML);
            }
            catch (XmlException)
            {
                // An unreadable document leaves doc empty, so no Plugins node is found below.
            }

            // Accepts Plugins either nested under Plugin or as the root element. If neither is
            // found, or it has no Order attribute, nothing is written.
            XmlNode node = doc.SelectSingleNode("Plugin/Plugins");
            if (node == null)
            {
                node = doc.SelectSingleNode("Plugins");
            }
            if (node == null || node.Attributes["Order"] == null)
            {
                MessageBox.Show(Resources.UnableToSave);
                return;
            }
            node.Attributes["Order"].Value = orderString;
            doc.Save(writer);

            string fixedString = sb.ToString();

            try
            {
                // The name is searched in the whole XML string, not only in the Order attribute.
                if (fixedString.IndexOf(Common.WelcomeCenterPluginName) >= 0)
                {
                    // re-enable the welcome center plugin
                    Registry.SetValue(Common.HKLM + "\\" + Common.TitaniumKeyPath +
                        "\\" + Common.WelcomeCenterPluginName, "Disabled", 0);
                }

                if (fixedString.IndexOf(Common.WindowsLivePluginName) >= 0)
                {
                    // re-enable the windows live plugin
                    Registry.SetValue(Common.HKLM + "\\" + Common.TitaniumKeyPath +
                        "\\" + Common.WindowsLivePluginName, "Disabled", 0);
                }

                try
                {
                    // A panel gets Save(true) when its name followed by ";" appears in the new XML
                    // and Save(false) otherwise; a failing panel is skipped without stopping the
                    // others.
                    foreach (ICustomPanel panel in myPanels)
                    {
                        try
                        {
                            if (fixedString.IndexOf(panel.Name + ";") >= 0)
                            {
                                panel.Save(true);
                            }
                            else
                            {
                                panel.Save(false);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    foreach (ICustomPanel panel in customPanels)
                    {
                        try
                        {
                            if (fixedString.IndexOf(panel.Name + ";") >= 0)
                            {
                                panel.Save(true);
                            }
                            else
                            {
                                panel.Save(false);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }

                // The XML and home GUID are written only after every panel's Save has run.
                Registry.SetValue(Common.HKLM + "\\" + Common.TitaniumKeyPath,
                    "ExtensibilityXML", fixedString);

                // Guid's default string form has no braces, so they are added here around it.
                Registry.SetValue(Common.HKLM + "\\" + Common.TitaniumKeyPath,
                    "HomePluginGuid", "{" + this.homeGuid + "}");

                // The shell is notified only when the Enabled value is nonzero; a wait cursor is
                // shown during the call and the previous cursor is restored.
                if (IsTitaniumEnabled())
                {
                    Guid guid = new Guid("{E9267CAB-02EE-4f37-8216-6BF6A8FF5A71}");

                    Cursor current = Cursor.Current;

                    Cursor.Current = Cursors.WaitCursor;
                    Cursor.Show();
                    SHOnPluginDataChange(ref guid);
                    Cursor.Hide();
                    Cursor.Current = current;
                }
            }
            catch (Exception)
            {
                // A failure in any registry write or the shell call shows one message; Closing is
                // not cancelled, so the form still closes.
                MessageBox.Show(Resources.FailedToUpdateHomeScreen, "", MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void menuItem5_Click(object sender, EventArgs e)
        {
            // This form is passed to AddPanelForm; ShowForm refreshes the selected row when it
            // returns.
            ShowForm(new AddPanelForm(this));
        }

        private void OrganizeForm_Activated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Exact, case-sensitive match on PanelName among the listed items; the scan continues
        /// after a match.
        /// </summary>
        public bool IsPluginActive(String name)
        {
            bool rv = false;

            for (int i = 0; i < panelList.Items.Count; i++)
            {
                if (name.Equals(((PanelItem)panelList.Items[i]).PanelName))
                {
                    rv = true;
                }
            }

            return rv;
        }

        /// <summary>
        /// Appends the item with index equal to the count before the add, then redraws from that
        /// row; a malformed guid string makes the Guid constructor throw before anything is added.
        /// </summary>
        public void AddPanel(string name, string friendlyName,
            string guid, string dataSource, string layout)
        {
            panelList.Items.Add(new PanelItem(name, friendlyName,
                panelList.Items.Count, new Guid(guid), dataSource,
                layout));
            panelList.Refresh(panelList.Items.Count - 1);
        }

        /// <summary>
        /// Uses the same name lookup as the selection handler; items that IsMicrosoftPlugin accepts
        /// have no edit form.
        /// </summary>
        private void editMenuItem_Click(object sender, EventArgs e)
        {
            if (!panelList.HasSelectedItem())
            {
                return;
            }
            
            PanelItem item = (PanelItem)panelList.SelectedItem;
            
            if (Common.IsMicrosoftPlugin(item))
            {
                return;
            }
            else if (Common.IsMyPlugin(item))
            {
                foreach (ICustomPanel panel in myPanels)
                {
                    try
                    {
                        if (panel.Name.Equals(item.PanelName))
                        {
                            if (panel.HasEditForm())
                            {
                                ShowForm(panel.GetEditForm());
                            }
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
            }
            else
            {
                foreach (ICustomPanel panel in customPanels)
                {
                    try
                    {
                        if (panel.Name.Equals(item.PanelName))
                        {
                            if (panel.HasEditForm())
                            {
                                ShowForm(panel.GetEditForm());
                            }
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
            }
        }

        private void ShowForm(Form form)
        {
            Common.ShowForm(this, form);
            // Redraws from the selected row after Common.ShowForm returns.
            panelList.Refresh(panelList.SelectedIndex);
        }

        private void OrganizeForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Yes saves and closes, No closes without saving, Cancel keeps the form open; Cancel
            // is the default button.
            DialogResult dr = MessageBox.Show(Resources.SaveChanges,
                Resources.Confirmation, MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);

            if (dr == DialogResult.Yes)
            {
                Save();
            }
            else if (dr == DialogResult.Cancel)
            {
                e.Cancel = true;
            }
        }

        private void menuItem6_Click(object sender, EventArgs e)
        {
            // Goes through Close so the Closing prompt runs.
            this.Close();
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            Common.ShowForm(this, new AboutForm());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout at 192 DPI scaling; the placeholder captions are replaced by
        /// InitializeText.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu = new MainMenu();
            this.editMenuItem = new MenuItem();
            this.menuItem2 = new MenuItem();
            this.menuItem5 = new MenuItem();
            this.menuItem1 = new MenuItem();
            this.menuItem6 = new MenuItem();
            this.contextMenu = new ContextMenu();
            this.menuItem3 = new MenuItem();
            this.menuItem4 = new MenuItem();
            this.panelList = new PanelList();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.editMenuItem);
            this.mainMenu.MenuItems.Add(this.menuItem2);
            // 
            // editMenuItem
            // 
            this.editMenuItem.Enabled = false;
            this.editMenuItem.Text = "edit text";
            this.editMenuItem.Click += new EventHandler(this.editMenuItem_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.menuItem5);
            this.menuItem2.MenuItems.Add(this.menuItem1);
            this.menuItem2.MenuItems.Add(this.menuItem6);
            this.menuItem2.Text = "sk2text";
            // 
            // menuItem5
            // 
            this.menuItem5.Text = "add panel text";
            this.menuItem5.Click += new EventHandler(this.menuItem5_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "about text";
            this.menuItem1.Click += new EventHandler(this.menuItem1_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "exit text";
            this.menuItem6.Click += new EventHandler(this.menuItem6_Click);
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.Add(this.menuItem3);
            this.contextMenu.MenuItems.Add(this.menuItem4);
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "Move";
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "Disable";
            // 
            // panelList
            // 
            this.panelList.Dock = DockStyle.Fill;
            this.panelList.Location = new System.Drawing.Point(0, 0);
            this.panelList.Name = "panelList";
            this.panelList.Size = new System.Drawing.Size(480, 536);
            this.panelList.TabIndex = 0;
            this.panelList.Text = "Panels";
            // 
            // OrganizeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 536);
            this.Controls.Add(this.panelList);
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu;
            this.MinimizeBox = false;
            this.Name = "OrganizeForm";
            this.Text = "Home Screen Customizer";
            this.Activated += new EventHandler(this.OrganizeForm_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OrganizeForm_Closing);
            this.ResumeLayout(false);
        }
    }
}
