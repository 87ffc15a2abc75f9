/*
 * Holds the search plugin's pages, each a display text, a search URL and an icon path, and keeps
 * them in step with the registry. Initialize reads each page's action string and splits it into
 * text and URL. UpdateDataSource writes the pages back as Page1 to PageN, with action strings in
 * that same form. Pages can also be added from code; the panel hands out TASearchEditForm for
 * adding and editing, and loads per-resolution layouts from CPR files beside the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Resources;
using System.Windows.Forms;

using TitaniumAlloyPlugin;

namespace TitaniumAlloy
{
    class SearchPanel : BasePanel
    {
        private const string DisplayText = "DisplayText";
        private const string SearchURL = "SearchURL";
        private const string SearchImage = "SearchImage";


        public SearchPanel()
            : base(Common.TitaniumAlloyPluginNames[(int)PluginsIndex.Search], Common.TitaniumAlloyPluginFriendlyNames[(int)PluginsIndex.Search])
        {
        }


        /// <summary>
        /// Empties the in-memory page list without touching the registry.
        /// </summary>
        public void Clear()
        {
            this.pages.Clear();
        }

        /// <summary>
        /// Rebuilds the page list from the registry: the Pages value holds subkey names separated
        /// by ';', and each named subkey's ActionURL is parsed. Any exception, such as a missing
        /// Pages value or subkey, ends loading silently and keeps the pages read so far.
        /// </summary>
        public override void Initialize()
        {
            this.pages.Clear();

            RegistryKey pageKey = null;
            try
            {
                pageKey = Registry.LocalMachine.CreateSubKey(Common.TitaniumKeyPath + "\\" + Common.TitaniumAlloyPluginNames[(int)PluginsIndex.Search]);
                string pageNames = (string)pageKey.GetValue(Common.Pages);

                string[] pageNamesArray = pageNames.Split(new char[] { ';' });
                foreach (string pageName in pageNamesArray)
                {
                    if (!pageName.Trim().Equals(string.Empty))
                    {
                        RegistryKey pageSubKey = pageKey.OpenSubKey(pageName);
                        string actionURL = (string)pageSubKey.GetValue(Common.ActionURL);
                        pageSubKey.Close();

                        // Extract text from action url.
                        actionURL = actionURL.Substring(actionURL.IndexOf(";") + 1); // Remove exe part

                        // The step above drops everything up to the first ';'. When there is no
                        // ';', IndexOf returns -1 and the whole string is kept.
                        int spacePos = actionURL.IndexOf(" "); // Remove command part
                        int spaceSpacePos = actionURL.LastIndexOf(" ");

                        // Entries without two spaces are skipped. The display text, which may
                        // hold spaces, is whatever lies between the first and the last space;
                        // everything after the last space goes to the URL.
                        if (spacePos >= 0 && spaceSpacePos > spacePos)
                        {
                            // For 'TASearch My Engine site/q=', spacePos is 8 and spaceSpacePos
                            // 18, giving ' My Engine' and ' site/q=' before trimming.
                            string displayText = actionURL.Substring(spacePos, spaceSpacePos - spacePos);
                            string searchURL = actionURL.Substring(spaceSpacePos);

                            this.pages.Add(new SearchPanelPage(displayText.Trim(), searchURL.Trim(), this.GetSearchImage()));
                        }
                    }
                }
            }
            catch  // Registry could not be created.
            {
            }
            finally
            {
                if (null != pageKey)
                {
                    pageKey.Close();
                }
            }
        }

        public override bool HasAddForm()
        {
            return true;
        }

        public override bool HasEditForm()
        {
            return true;
        }

        /// <summary>
        /// TASearchEditForm gets false when adding and true when editing.
        /// </summary>
        public override System.Windows.Forms.Form GetAddForm()
        {
            return new TASearchEditForm(false, this);
        }

        public override System.Windows.Forms.Form GetEditForm()
        {
            return new TASearchEditForm(true, this);
        }

        public override bool IsResolutionSupported(int width, int height)
        {
            return true;
        }

        /// <summary>
        /// Picks the 96 image when the screen's vertical DPI equals Common.STANDARD_DPI and the 192
        /// image at any other DPI; the file lies in an Images folder beside the assembly.
        /// </summary>
        private string GetSearchImage()
        {
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            string imageName;
            if (Common.GetDeviceCaps(IntPtr.Zero, Common.LOGPIXELSY) == Common.STANDARD_DPI)
            {
                imageName = ("Search_96.png");
            }
            else
            {
                imageName = ("Search_192.png");
            }

            return Path.Combine(path, "Images" + Path.DirectorySeparatorChar + imageName);
        }

        /// <summary>
        /// Trims both strings as Initialize does; only the in-memory list changes here.
        /// </summary>
        public void AddPage(string displayText, string searchURL)
        {
            this.pages.Add(new SearchPanelPage(displayText.Trim(), searchURL.Trim(), this.GetSearchImage()));
        }

        /// <summary>
        /// Copies the pages into a typed list; a page that is not a SearchPanelPage makes the cast
        /// throw.
        /// </summary>
        public List<SearchPanelPage> GetPagesCollection()
        {
            List<SearchPanelPage> page = new List<SearchPanelPage>(pages.Count);

            for (int i = 0; i < this.pages.Count; i++)
            {
                page.Add((SearchPanelPage)pages[i]);
            }

            return page;
        }

        /// <summary>
        /// Runs after the base update and writes one subkey per page, numbered from 1 in list
        /// order. Registry errors are not caught here and reach the caller, though each key is
        /// closed first.
        /// </summary>
        protected override void UpdateDataSource()
        {
            string inpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            base.UpdateDataSource();
            for (int i = 0; i < this.pages.Count; i++)
            {
                RegistryKey pageKey = null;

                try
                {
                    // Create the key, always and write to it.
                    pageKey = Registry.LocalMachine.CreateSubKey(Common.TitaniumKeyPath + "\\" + base.name + "\\Page" + (i + 1));

                    {
                        pageKey.SetValue(DisplayText, ((SearchPanelPage)pages[i]).DisplayText);
                        pageKey.SetValue(SearchURL, ((SearchPanelPage)pages[i]).SearchURL);
                        pageKey.SetValue(SearchImage, ((SearchPanelPage)pages[i]).SearchImage);

                        // ActionURL and SK2URL get the same string: the exe path, ';TASearch ',
                        // the display text, a space and the URL. Initialize splits this at the
                        // first ';' and at the first and last spaces, so a URL containing a space
                        // would split differently.
                        pageKey.SetValue(Common.ActionURL, Path.Combine(inpath, "TitaniumAlloy.exe") + ";TASearch " + ((SearchPanelPage)pages[i]).DisplayText + " " + ((SearchPanelPage)pages[i]).SearchURL);
                        pageKey.SetValue(Common.SK2URL, Path.Combine(inpath, "TitaniumAlloy.exe") + ";TASearch " + ((SearchPanelPage)pages[i]).DisplayText + " " + ((SearchPanelPage)pages[i]).SearchURL);
                    }
                }
                finally
                {
                    if (pageKey != null)
                    {
                        pageKey.Close();
                    }
                }
            }
        }

        protected override void InitializeLayouts()
        {
            base.InitializeLayouts();

            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // For each resolution index i, the file CPR/TASearchi.cpr, if present, supplies the
            // whole of layouts[i]; indices without a file keep what the base set.
            for (int i = 0; i < (int)Resolution.Count; i++)
            {
                if (File.Exists(Path.Combine(path, "CPR" + Path.DirectorySeparatorChar + "TASearch" + i + ".cpr")))
                {
                    StreamReader layout = null;
                    try
                    {
                        layout = new StreamReader(Path.Combine(path, "CPR" + Path.DirectorySeparatorChar + "TASearch" + i + ".cpr"));
                        layouts[i] = layout.ReadToEnd();
                    }
                    finally
                    {
                        if (layout != null)
                        {
                            layout.Close();
                        }
                    }
                }
            }
        }
    }
}
