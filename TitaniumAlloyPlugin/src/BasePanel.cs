/*
 * Defines panel pages and a base panel that publishes a panel in two places: as XML layout
 * fragments added to or removed from per-resolution .cpr files, and as values under a registry
 * subkey named after the panel. Subclasses fill the layouts array, with one entry per Resolution,
 * and the pages list. Save then uses GetLayouts to pick the portrait and landscape layouts for the
 * primary screen size, rewrites the matching .cpr files, writes the page data and finally pulses
 * the Updated value. Saving with enabled false only strips the layouts from the .cpr files and
 * leaves the registry data in place. File failures in the layout steps are swallowed, while
 * registry write failures in the data and signal steps propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Text;

using Microsoft.Win32;

namespace TitaniumAlloyPlugin
{
    /// <summary>
    /// Holds the four strings one page publishes. UpdateDataSource writes each non-empty one as a
    /// registry value under that page's key and deletes the value when the string is empty.
    /// </summary>
    public abstract class BasePanelPage
    {
        protected string softKeyText;
        protected string softKeyAction;
        protected string clickAction;
        protected string talkAction;
        
        public BasePanelPage(string softKeyText, string softKeyAction, string clickAction, string talkAction)
        {
            this.softKeyText = softKeyText;
            this.softKeyAction = softKeyAction;
            this.clickAction = clickAction;
            this.talkAction = talkAction;
        }

        /// <summary>
        /// A page built this way publishes none of its values, because each empty string makes its
        /// value get deleted from the page key on save.
        /// </summary>
        public BasePanelPage()
        {
            softKeyText = String.Empty;
            softKeyAction = String.Empty;
            clickAction = String.Empty;
            talkAction = String.Empty;
        }
        public string SK2Text
        {
            get { return softKeyText; }
        }
        public string SK2URL
        {
            get { return softKeyAction; }
        }
        public string ActionURL
        {
            get { return clickAction; }
        }
        public string TalkURL
        {
            get { return talkAction; }
        }
    }

    public abstract class BasePanel : ICustomPanel
    {
        /// <summary>
        /// Indexes into layouts, with one slot per supported screen size given as width x height.
        /// Count is not a size; it is the number of slots and is used to size the array.
        /// </summary>
        protected enum Resolution
        {
            R240x320,
            R240x400,
            R320x240,
            R320x320,
            R400x240,
            R480x480,
            R480x640,
            R480x800,
            R640x480,
            R800x480,
            Count
        }

        /// <summary>
        /// Order matters here: the entry at index i is published under subkey Page(i+1).
        /// </summary>
        protected List<BasePanelPage> pages;
        /// <summary>
        /// Holds one layout XML fragment per Resolution. An empty entry means there is no layout
        /// for that size, and such an entry is never appended to a .cpr file.
        /// </summary>
        protected string [] layouts;
        /// <summary>
        /// These are the attribute and element names that GetCPRFileName looks up in the
        /// ExtensibilityXML registry value.
        /// </summary>
        protected readonly string CPRFileName = "CPRFileName";
        protected readonly string Plugins = "Plugins"; // otherwise known as Alloys
        /// <summary>
        /// Used both as the registry subkey under the key path and as the Layout value.
        /// </summary>
        protected string name;
        protected string friendlyName;
        /// <summary>
        /// Base name of the .cpr files that UpdateLayout copies and edits, resolved once in the
        /// constructor.
        /// </summary>
        protected string cprFileName;
        protected string guid; // must be a guid for TitaniumAlloyPlugin container

        public BasePanel(string name, string friendlyName)
        {
            pages = new List<BasePanelPage>();

            this.name = name;
            this.friendlyName = friendlyName;
            guid = Common.RegistryPluginGUID; // does not represent each panel, just the plugin itself since AlloyPlugin is the container

            layouts = new string[(int)Resolution.Count];

            // InitializeLayouts is virtual and runs here, so a subclass override executes before
            // the subclass constructor body and cannot rely on fields that body sets.
            InitializeLayouts();

            cprFileName = GetCPRFileName();
        }

        /// <summary>
        /// Scans the XML in the ExtensibilityXML registry value for the first node named Plugins
        /// and returns its CPRFileName attribute with a trailing .cpr removed, so "Foo.cpr" gives
        /// "Foo". It returns "Titanium" when the value is missing or is not XML (the exception is
        /// swallowed), when no Plugins node exists, or when that node lacks the attribute.
        /// </summary>
        protected string GetCPRFileName()
        {
            string cprName = "Titanium";

            try
            {
                // A missing key makes GetValue return null, and the StringReader constructor then
                // throws; that lands in the catch and keeps the default.
                string alloyPlugins = (string)Microsoft.Win32.Registry.GetValue(
                                                          Common.HKLM + "\\" + Common.TitaniumKeyPath, 
                                                        "ExtensibilityXML", 
                                                        "");

                XmlReaderSettings readerSettings = new XmlReaderSettings();
                StringReader strReader = new StringReader(alloyPlugins);
                XmlReader reader = XmlReader.Create(strReader, readerSettings);

                while ( reader.Read() )
                {
                    if ( reader.Name.Equals(Plugins) )
                    {
                        while ( reader.MoveToNextAttribute() )
                        {
                            if ( reader.Name.Equals(CPRFileName) )
                            {
                                cprName = reader.Value;
                                if ( cprName.EndsWith(".cpr") )
                                {
                                    cprName = cprName.Substring(0, cprName.Length - ".cpr".Length);
                                }
                                // The goto leaves both loops at once. The break below runs only
                                // when the Plugins node had no matching attribute, and it ends the
                                // search with the default.
                                goto done;
                            }
                        }
                        // break out of the loop, we found what we want 
                        break;
                    }
                }
            }
            catch
            {
            }
        done:
            return cprName;
        }

        public string Name
        {
            get { return name; }
        }

        public string FriendlyName
        {
            get { return friendlyName; }
        }

        public virtual void Initialize() { }
        public virtual void Dispose() { }
        public virtual bool HasAddForm() { return false; }
        public virtual bool HasEditForm() { return false; }
        public virtual Form GetAddForm() { return null; }
        public virtual Form GetEditForm() { return null; }
        /// <summary>
        /// By default no resolution is reported as supported; subclasses override this to match the
        /// sizes they fill in layouts.
        /// </summary>
        public virtual bool IsResolutionSupported(int width, int height) { return false; }

        /// <summary>
        /// Starts every slot empty so GetLayouts never hands out null; overrides set the slots they
        /// support.
        /// </summary>
        protected virtual void InitializeLayouts()
        {
            for ( int i = 0; i < layouts.Length; i++ )
            {
                layouts[i] = String.Empty;
            }
        }

        /// <summary>
        /// The layout files and page data are written before SignalPanelUpdate pulses the Updated
        /// value. With enabled false only the layout text is removed, and the registry values under
        /// the panel key stay.
        /// </summary>
        public virtual void Save(bool enabled)
        {
            if ( enabled == true )
            {
                UpdateLayout();
                UpdateDataSource();
                SignalPanelUpdate();
            }
            else
            {
                CleanLayout();
            }
        }

        public virtual void Clean()
        {
            CleanLayout();
        }

        /// <summary>
        /// Removes the portrait layout from the portrait-sized file and the landscape layout from
        /// the swapped size. For example, a 240x320 screen cleans 240x320 with layouts[0] and
        /// 320x240 with layouts[1], and a 320x240 screen reaches the same pairs through the else
        /// branch.
        /// </summary>
        protected virtual void CleanLayout()
        {
            string[] layouts = GetLayouts();

            Rectangle rect = Screen.PrimaryScreen.Bounds;
            if ( rect.Width < rect.Height )
            {
                CleanLayout(rect.Width, rect.Height, layouts[0]);
                CleanLayout(rect.Height, rect.Width, layouts[1]);
            }
            else
            {
                CleanLayout(rect.Width, rect.Height, layouts[1]);
                CleanLayout(rect.Height, rect.Width, layouts[0]);
            }
        }

        /// <summary>
        /// Removes every occurrence of layout from each \windows\ .cpr file of this size named in
        /// the semicolon-separated TitaniumAlloyCPR registry value. A file that is missing or
        /// cannot be read or written is skipped, and the next name is tried.
        /// </summary>
        protected void CleanLayout(int width, int height, string layout)
        {
            string CPRString = String.Empty;
            try
            {
                CPRString = (string)Microsoft.Win32.Registry.GetValue(
                                            Common.HKLM + "\\" + Common.TitaniumKeyPath,
                                            "TitaniumAlloyCPR",
                                            "");
                if (CPRString == null)
                {
                    CPRString = String.Empty;
                }
            }
            catch
            {
                CPRString = String.Empty;
            }

            // An empty or missing value falls back to the single name Titanium. Otherwise Titanium
            // is prepended when the string does not contain it, so "A;B" becomes "Titanium;A;B"
            // and three files are cleaned for each size.
            if ( CPRString.Trim().Equals(String.Empty) )
            {
                CPRString = "Titanium";
            }
            if ( CPRString.IndexOf("Titanium") < 0 )
            {
                CPRString = "Titanium;" + CPRString;
            }

            string[] CPRList = CPRString.Split(new char[]{';'});

            foreach ( string cpr in CPRList )
            {
                StreamReader sr = null;
                StreamWriter sw = null;
                try
                {
                    sr = new StreamReader(@"\windows\" + cpr + "_" + width + "x" + height + ".cpr");
                    string original = sr.ReadToEnd();
                    sr.Close();
                    // The file is rewritten only when the layout text occurs in it. The reader is
                    // already closed, so the same path can be opened for writing.
                    if ( original.IndexOf(layout) >= 0 )
                    {
                        original = original.Replace(layout, "");
                        sw = new StreamWriter(@"\windows\" + cpr + "_" + width + "x" + height + ".cpr");
                        sw.Write(original);
                    }
                }
                catch
                { // catch and ignore
                }
                finally
                {
                    if ( sr != null )
                    {
                        sr.Close();
                    }
                    if ( sw != null )
                    {
                        sw.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Writes 1 and then 0 to the Updated value of the panel key, so the value is left at 0
        /// after each call and only the writes mark the update. Registry errors propagate, and the
        /// key is closed either way.
        /// </summary>
        protected void SignalPanelUpdate()
        {
            RegistryKey panelKey = null;
            try
            {
                panelKey = Registry.LocalMachine.CreateSubKey(Common.TitaniumKeyPath + "\\" + name);
                panelKey.SetValue(Common.Updated, 1);
                panelKey.SetValue(Common.Updated, 0);
            }
            finally
            {
                if ( panelKey != null )
                {
                    panelKey.Close();
                }
            }
        }

        /// <summary>
        /// Returns the layouts for the primary screen's size as [portrait, landscape], mapping both
        /// orientations of a size to the same pair. For example, 240x320 and 320x240 both give
        /// R240x320 then R320x240, and square sizes give the same layout twice. Any size not listed
        /// leaves both entries empty.
        /// </summary>
        protected string [] GetLayouts()
        {
            string[] panelLayouts = { String.Empty, String.Empty }; // portrait/landscape for current resolution
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            if ( bounds.Width == 240 )
            {
                if ( bounds.Height == 320 )
                {
                    panelLayouts[0] = layouts[(int)Resolution.R240x320];
                    panelLayouts[1] = layouts[(int)Resolution.R320x240];
                }
                else if ( bounds.Height == 400 )
                {
                    panelLayouts[0] = layouts[(int)Resolution.R240x400];
                    panelLayouts[1] = layouts[(int)Resolution.R400x240];
                }
            }
            else if ( bounds.Width == 320 )
            {
                if ( bounds.Height == 240 )
                {
                    panelLayouts[1] = layouts[(int)Resolution.R320x240];
                    panelLayouts[0] = layouts[(int)Resolution.R240x320];
                }
                else if ( bounds.Height == 320 )
                {
                    panelLayouts[0] = panelLayouts[1] = layouts[(int)Resolution.R320x320];
                }
            }
            else if ( bounds.Width == 400 )
            {
                if ( bounds.Height == 240 )
                {
                    panelLayouts[1] = layouts[(int)Resolution.R400x240];
                    panelLayouts[0] = layouts[(int)Resolution.R240x400];
                }
            }
            else if ( bounds.Width == 480 )
            {
                if ( bounds.Height == 480 )
                {
                    panelLayouts[0] = panelLayouts[1] = layouts[(int)Resolution.R480x480];
                }
                else if ( bounds.Height == 640 )
                {
                    panelLayouts[0] = layouts[(int)Resolution.R480x640];
                    panelLayouts[1] = layouts[(int)Resolution.R640x480];
                }
                else if ( bounds.Height == 800 )
                {
                    panelLayouts[0] = layouts[(int)Resolution.R480x800];
                    panelLayouts[1] = layouts[(int)Resolution.R800x480];
                }
            }
            else if ( bounds.Width == 640 )
            {
                if ( bounds.Height == 480 )
                {
                    panelLayouts[1] = layouts[(int)Resolution.R640x480];
                    panelLayouts[0] = layouts[(int)Resolution.R480x640];
                }
            }
            else if ( bounds.Width == 800 )
            {
                if ( bounds.Height == 480 )
                {
                    panelLayouts[1] = layouts[(int)Resolution.R800x480];
                    panelLayouts[0] = layouts[(int)Resolution.R480x800];
                }
            }
            return panelLayouts;
        }

        /// <summary>
        /// Pairs files and layouts the same way as CleanLayout. On a square screen such as 480x480,
        /// both calls write the same file with the same layout, and the second call finds the
        /// layout already present and changes nothing.
        /// </summary>
        protected virtual void UpdateLayout()
        {
            string[] layouts = GetLayouts();

            Rectangle rect = Screen.PrimaryScreen.Bounds;
            if ( rect.Width < rect.Height )
            {
                UpdateLayout(rect.Width, rect.Height, layouts[0]);
                UpdateLayout(rect.Height, rect.Width, layouts[1]);
            }
            else
            {
                UpdateLayout(rect.Width, rect.Height, layouts[1]);
                UpdateLayout(rect.Height, rect.Width, layouts[0]);
            }
        }

        // loads ths cpr that's in IMGFS,
        // checks if layout already exists in cpr (from a previously updated and not removed -> reresh page)
        // otherwise append layout to cpr and write it to the appropriate file
        protected void UpdateLayout(int width, int height, string layout)
        {
            StreamReader sr = null;
            try
            {
                // Both files are named base_WIDTHxHEIGHT.cpr, so cprFileName Titanium and 240x320
                // give \IMGFS\Titanium_240x320.cpr as the source and \windows\Titanium_240x320.cpr
                // as the destination.
                string src = @"\IMGFS\" + cprFileName + "_" + width + "x" + height + ".cpr";
                string dst = @"\windows\" + cprFileName + "_" + width + "x" + height + ".cpr";

                // move cpr from IMGFS to the writable directory first
                FileInfo fi = new FileInfo(dst);
                // The copy happens only when the destination's attributes carry the Device flag;
                // otherwise the existing destination file is edited in place. Any exception here,
                // including one from Copy, ends the method without a change.
                if ( (fi.Attributes & FileAttributes.Device) == FileAttributes.Device )
                {
                    System.IO.File.Copy(src, dst);
                }

                fi = new FileInfo(dst);
                // Resetting the attributes to Normal clears any read-only flag so the later write
                // can succeed.
                fi.Attributes = System.IO.FileAttributes.Normal;

                sr = new StreamReader(dst);
                string original = sr.ReadToEnd();
                sr.Close();

                // An empty layout is always found at index 0, so sizes without a layout leave the
                // file untouched, and a layout already present is not added twice.
                if ( original.IndexOf(layout) < 0 )
                {

                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    StringReader strReader = new StringReader(original);
                    XmlReader reader = XmlReader.Create(strReader, readerSettings);

                    XmlTextWriter writer = null;
                    StringWriter rebuilt = new StringWriter();
                    try
                    {
                        // Builds the new content in memory and writes over the file it just read
                        // only once the content is complete.
                        writer = new XmlTextWriter(rebuilt);

                        // Rebuilds the root element, with its attributes and its inner XML followed
                        // by the layout; a declaration, comments or white space before it are
                        // skipped.
                        if ( reader.MoveToContent() == XmlNodeType.Element )
                        {
                            writer.WriteStartElement(reader.Name);
                            writer.WriteAttributes(reader, false);
                            // ReadInnerXml returns the root's children as raw text, so they are
                            // copied unchanged and the layout becomes the root's last child. For
                            // example, <r a="1"><x/></r> plus <y/> gives <r a="1"><x/><y/></r>.
                            String rawInnerXML = reader.ReadInnerXml();
                            writer.WriteRaw(rawInnerXML);
                            writer.WriteRaw(layout);
                            writer.WriteEndElement();
                            writer.Flush();
                            // Only the root element is written, so anything after it in the old
                            // file is dropped as well. ASCII encoding turns any character outside
                            // that range into '?'.
                            File.WriteAllText(dst, rebuilt.ToString(), System.Text.Encoding.ASCII);
                        }

                    }
                    catch ( Exception )
                    {
                    }
                    finally
                    {
                        if ( writer != null )
                        {
                            writer.Close();
                        }
                    }

                }

            }
            catch ( Exception )
            {
            }
            finally
            {
                if ( sr != null )
                {
                    sr.Close();
                }
            }
        }

        /// <summary>
        /// Writes the panel's registry data under its key. Pages lists one name per page, so two
        /// pages give "Page1;Page2;" and no pages give an empty string. The key also gets the
        /// display name, the layout name, the key's own path as DataSource, and the shared GUID.
        /// </summary>
        protected virtual void UpdateDataSource()
        {
            RegistryKey panelKey = null;
            try
            {
                panelKey = Registry.LocalMachine.CreateSubKey(Common.TitaniumKeyPath + "\\" + name);
                
                StringBuilder sb = new StringBuilder();
                for ( int i = 0; i < pages.Count; i++ )
                {
                    sb.Append("Page" + (i + 1) + ";");
                }
                panelKey.SetValue(Common.Pages, sb.ToString());

                panelKey.SetValue(Common.LocName, friendlyName);
                panelKey.SetValue(Common.Layout, name);
                panelKey.SetValue(Common.DataSource, Common.TitaniumKeyPath + "\\" + name);
                panelKey.SetValue(Common.GUID, guid);

                RegistryKey cpKey = null;
                try
                {
                    // The CondensedPage subkey carries the friendly name as PluginLabel.
                    cpKey = panelKey.CreateSubKey(Common.CondensedPage);
                    cpKey.SetValue(Common.PluginLabel, friendlyName);
                }
                finally
                {
                    if ( cpKey != null )
                    {
                        cpKey.Close();
                    }
                }

                // url information
                for ( int i = 0; i < pages.Count; i++ )
                {
                    RegistryKey pageKey = null;
                    try
                    {
                        // Each page gets the subkey Page(i+1), matching the names listed in Pages.
                        pageKey = panelKey.CreateSubKey("Page" + (i + 1));

                        // An empty string deletes the value instead of storing it. The false
                        // argument keeps DeleteValue from throwing when the value is absent.
                        if ( pages[i].SK2Text.Equals(String.Empty) )
                        {
                            pageKey.DeleteValue(Common.SK2Text, false);
                        }
                        else
                        {
                            pageKey.SetValue(Common.SK2Text, pages[i].SK2Text);
                        }
                        if ( pages[i].SK2URL.Equals(String.Empty) )
                        {
                            pageKey.DeleteValue(Common.SK2URL, false);
                        }
                        else
                        {
                            pageKey.SetValue(Common.SK2URL, pages[i].SK2URL);
                        }
                        if ( pages[i].ActionURL.Equals(String.Empty) )
                        {
                            pageKey.DeleteValue(Common.ActionURL, false);
                        }
                        else
                        {
                            pageKey.SetValue(Common.ActionURL, pages[i].ActionURL);
                        }
                        if ( pages[i].TalkURL.Equals(String.Empty) )
                        {
                            pageKey.DeleteValue(Common.TalkURL, false);
                        }
                        else
                        {
                            pageKey.SetValue(Common.TalkURL, pages[i].TalkURL);
                        }
                    }
                    finally
                    {
                        if ( pageKey != null )
                        {
                            pageKey.Close();
                        }
                    }
                }
            }
            finally
            {
                if ( panelKey != null )
                {
                    panelKey.Close();
                }
            }
        }
    }
}
