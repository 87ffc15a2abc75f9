/*
 * Manages the favourite-programs panel: it keeps a list of shortcut paths as pages, loads that
 * list from the registry, writes it back, and supplies the add and edit forms. Initialize rebuilds
 * the list from the FavAppsPageN subkeys of Software\Microsoft\CHome\TAApps. Clear and AddProgram
 * change the list in memory only. UpdateDataSource writes the panel's settings key: four program
 * slots per FavAppsPage with launch and switch actions, an instruction page when the list is
 * empty, two RecentAppsPage sections, and an icon per program. It also copies three helper
 * binaries into the Windows folder, and InitializeLayouts loads the per-resolution layout files.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using TitaniumAlloyPlugin;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace TitaniumAlloy
{
    class AppsPanel : BasePanel
    {
        /// <summary>
        /// Total recent-apps slots. Only the recent-apps loop in UpdateDataSource reads it, and
        /// with four slots per page it yields RecentAppsPage1 and RecentAppsPage2. The favourites
        /// list has no such cap.
        /// </summary>
        private const int MAX_PROGRAMS = 8;
        /// <summary>
        /// Slots per favourites or recent-apps page; program i takes slot i % PROGRAMS_PER_PAGE + 1
        /// of its page, which numbers its ProgramURL and ProgramIcon values.
        /// </summary>
        private const int PROGRAMS_PER_PAGE = 4;

        /// <summary>
        /// Takes the panel's key name and display name from the Common tables at the Apps index.
        /// </summary>
        public AppsPanel()
            : base(Common.TitaniumAlloyPluginNames[(int)TitaniumAlloy.PluginsIndex.Apps], Common.TitaniumAlloyPluginFriendlyNames[(int)TitaniumAlloy.PluginsIndex.Apps])
        {
            // do nothing
        }

        /// <summary>
        /// Empties the in-memory list only; the registry keeps the old pages until UpdateDataSource
        /// rewrites them.
        /// </summary>
        public void Clear()
        {
            pages.Clear();
        }

        /// <summary>
        /// Appends with no count or duplicate check, so a path's position alone sets its page and
        /// slot: the fifth program added goes to FavAppsPage2, slot 1.
        /// </summary>
        public void AddProgram(string path)
        {
            pages.Add(new AppsPanelPage(path));
        }

        /// <summary>
        /// Copies into a new typed list, so adding or removing entries in the result leaves the
        /// panel's pages unchanged; the cast expects every page to be an AppsPanelPage.
        /// </summary>
        public List<AppsPanelPage> GetPagesCollection()
        {
            List<AppsPanelPage> result = new List<AppsPanelPage>(pages.Count);
            for (int i = 0; i < pages.Count; ++i)
                result.Add((AppsPanelPage)pages[i]);
            return result;
        }

        #region Win32
        /// <summary>
        /// Writes the shortcut's icon to outputPath; UpdateDataSource does not read the returned
        /// value and marks the slot done after the call.
        /// </summary>
        [DllImport("NativeUtility.dll")]
        static extern uint SaveShortcutIcon(
            // Name of the shortcut file, including its absolute path.
            string programPath,
            // Absolute path of the output file.
            string outputPath);
        #endregion

        /// <summary>
        /// Rebuilds the list in page order, then slot order, so programs come back in the order
        /// UpdateDataSource wrote them. SubKeyCount and ValueCount only bound the loops; each loop
        /// stops at the first missing FavAppsPage or ProgramURL, because page keys also hold action
        /// and icon values. With two programs on page 1 the key has seven values, but reading ends
        /// at ProgramURL3.
        /// </summary>
        public override void Initialize()
        {
            pages.Clear();

            RegistryKey rkey = null;
            RegistryKey rkeyio = null;
            try
            {
                // CreateSubKey opens the key or creates it empty, so a first run yields an empty
                // list rather than a null key.
                rkey = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\CHome\TAApps");
                for (int i = 1; i <= rkey.SubKeyCount; i++)
                {
                    // The previous page key is closed first; the last one opened is closed in
                    // finally.
                    if (rkeyio != null) rkeyio.Close();
                    rkeyio = rkey.OpenSubKey("FavAppsPage" + i);

                    if (rkeyio == null)
                        break;

                    for (int j = 1; j <= rkeyio.ValueCount; j++)
                    {
                        string currentApp = (string)rkeyio.GetValue("ProgramURL" + j);

                        if (currentApp == null)
                            break;

                        AddProgram(currentApp);
                    }
                }
            }
            finally
            {
                if (rkeyio != null) rkeyio.Close();
                if (rkey != null) rkey.Close();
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

        public override bool IsResolutionSupported(int width, int height)
        {
            return true;
        }

        public override Form GetAddForm()
        {
            return new TAAppsEditForm(this);
        }

        public override Form GetEditForm()
        {
            return new TAAppsEditForm(this);
        }

        /// <summary>
        /// After the base save, a disabled panel loses its Enabled value; passing false means a
        /// missing value raises no error.
        /// </summary>
        public override void Save(bool enabled)
        {
            base.Save(enabled);

            if (!enabled)
            {
                RegistryKey rkey = null;
                try
                {
                    rkey = Registry.LocalMachine.CreateSubKey(Common.TitaniumKeyPath + "\\" + name);
                    rkey.DeleteValue("Enabled", false);
                }
                finally
                {
                    if (rkey != null) rkey.Close();
                }
            }
        }
        /// <summary>
        /// An exception anywhere in the main registry block is swallowed and skips the registry
        /// steps after it. The three file copies still run, each in its own try, so one failed copy
        /// does not stop the next.
        /// </summary>
        protected override void UpdateDataSource()
        {
            string baseDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string sysDirectory = Common.GetSpecialFolder(Common.SpecialFolders.CSIDL_WINDOWS);

            RegistryKey rkey = null;
            RegistryKey rkeyio = null;
            try
            {
                rkey = Registry.LocalMachine.CreateSubKey(Common.TitaniumKeyPath + "\\" + name);
                rkey.SetValue(Common.LocName, friendlyName);
                rkey.SetValue(Common.Layout, name);
                rkey.SetValue(Common.DataSource, Common.TitaniumKeyPath + "\\" + name);
                rkey.SetValue(Common.GUID, guid);
                rkey.SetValue(Common.Enabled, 1);

                // Since this app panel is shown in idle mode, set the default label
                // except when the panel has no pages (that means no favorites)
                rkeyio = rkey.CreateSubKey(Common.CondensedPage);
                rkeyio.SetValue(Common.PluginLabel, friendlyName);
                rkeyio.Close();

                // Adds one FavAppsPageN; entry per started group of four: 5 programs give
                // ceil(5/4) = 2, so "FavAppsPage1;FavAppsPage2;". With 0 programs only the
                // instruction page is listed. The same string goes to both list values.
                StringBuilder favAppsPageList = new StringBuilder();
                int FavAppsPagesNeeded;
                for (FavAppsPagesNeeded = 1; FavAppsPagesNeeded <= Math.Ceiling(pages.Count / (double)PROGRAMS_PER_PAGE); FavAppsPagesNeeded++)
                    favAppsPageList.Append("FavAppsPage" + FavAppsPagesNeeded + ";");
                if (pages.Count == 0)
                    favAppsPageList.Append("FavAppsInstructionPage;");
                rkey.SetValue("FavApps" + Common.Pages, favAppsPageList.ToString());
                rkey.SetValue(Common.Pages, favAppsPageList.ToString());

                string programsDirectory = Common.GetSpecialFolder(Common.SpecialFolders.CSIDL_PROGRAMS);
                // if we have no favorites, display an instruction page
                if (pages.Count == 0)
                {
                    rkeyio = rkey.CreateSubKey("FavAppsInstructionPage");
                    rkeyio.SetValue("Instruction", Resources.FavAppsInstruction);
                    // The tap and the soft key both run this assembly itself.
                    rkeyio.SetValue(Common.ActionURL, Assembly.GetExecutingAssembly().Location);
                    rkeyio.SetValue(Common.SK2Text, Resources.EditMenuItem);
                    rkeyio.SetValue(Common.SK2URL, Assembly.GetExecutingAssembly().Location);
                    rkeyio.Close();
                }

                // Runs over whole pages, so the trailing empty slots of the last page are cleared:
                // with 5 programs i runs 0 to 7, i = 4 fills FavAppsPage2 slot 1, and i = 5 to 7
                // delete slots 2 to 4 there.
                for (int i = 0; i < Math.Ceiling(pages.Count / (double)PROGRAMS_PER_PAGE) * PROGRAMS_PER_PAGE; i++)
                {
                    rkeyio = null;
                    try
                    {
                        int currentPage = i / PROGRAMS_PER_PAGE + 1;
                        // Every slot on a page rewrites the same page-level actions; the launch
                        // action carries the zero-based page index and this page's key path after
                        // the semicolon.
                        rkeyio = rkey.CreateSubKey("FavAppsPage" + currentPage);
                        //  FavAppsPage: Launch Program Section
                        rkeyio.SetValue(Common.ActionURL, Path.Combine(sysDirectory, @"TALaunchHelper.exe") + ";" + (currentPage - 1) + " Software\\Microsoft\\CHome\\" + name + "\\FavAppsPage" + currentPage);
                        //  RecentAppsPage: Switch to recentAppsPage
                        rkeyio.SetValue(Common.SK2URL, Path.Combine(baseDirectory, @"TASwitchHelper.exe") + ";recent " + (currentPage - 1));
                        rkeyio.SetValue(Common.SK2Text, Resources.Recent);

                        if (i < pages.Count)
                        {
                            AppsPanelPage app = (AppsPanelPage)pages[i];
                            // The slot is 1 to 4 within its page: i = 6 gives slot 3 on page 2.
                            rkeyio.SetValue("ProgramURL" + (i % PROGRAMS_PER_PAGE + 1), app.FilePath);
                            RegistryKey rkeyshortcut = null;
                            bool shortcutProcessed = false;
                            try
                            {
                                // Looks up the Start-menu entry by the path relative to the
                                // Programs folder; the + 1 skips the separator. A FilePath outside
                                // that folder (Substring throws) or a missing Start entry
                                // (rkeyshortcut null) leaves shortcutProcessed false, and only
                                // this slot's icon is cleared below.
                                string relativePath = app.FilePath.Substring(programsDirectory.Length + 1);
                                rkeyshortcut = Registry.LocalMachine.OpenSubKey(@"Security\Shell\StartInfo\Start\" + relativePath);

                                string icon = (string)rkeyshortcut.GetValue("Icon");
                                if (icon != null)
                                {
                                    // Apps that make use of a .ico file get processed this way
                                    rkeyio.SetValue("ProgramIcon" + (i % PROGRAMS_PER_PAGE + 1), icon);
                                    shortcutProcessed = true;
                                }
                                else
                                {
                                    // Alternatively we extract the icon to an imagefile
                                    string iconsDirectory = Path.Combine(baseDirectory, @"TAApps");
                                    Directory.CreateDirectory(iconsDirectory);
                                    // Extracted icons are named after the shortcut's path within the
                                    // Programs folder, so shortcuts of the same name in different
                                    // folders keep their own PNG.
                                    icon = Path.Combine(iconsDirectory, Path.ChangeExtension(relativePath.Replace(Path.DirectorySeparatorChar, '_'), ".png"));
                                    // For a relative path Games\Solitaire.lnk, the icon file is
                                    // TAApps\Games_Solitaire.png under the assembly folder.
                                    SaveShortcutIcon(app.FilePath, icon);
                                    rkeyio.SetValue("ProgramIcon" + (i % PROGRAMS_PER_PAGE + 1), icon);
                                    shortcutProcessed = true;
                                }
                            }
                            catch (Exception)
                            {
                            }
                            finally
                            {
                                if (rkeyshortcut != null) rkeyshortcut.Close();
                            }

                            if (!shortcutProcessed)
                                rkeyio.DeleteValue("ProgramIcon" + (i % PROGRAMS_PER_PAGE + 1), false);
                        }
                        else
                        {
                            rkeyio.DeleteValue("ProgramURL" + (i % PROGRAMS_PER_PAGE + 1), false);
                            rkeyio.DeleteValue("ProgramIcon" + (i % PROGRAMS_PER_PAGE + 1), false);
                        }
                    }
                    finally
                    {
                        if (rkeyio != null) rkeyio.Close();
                    }
                }

                int enabled = 0;
                enabled = (int)rkey.GetValue(Common.Enabled, 0);
                // Seeds RecentAppsPages with only the instruction page when no list is stored yet
                // or Enabled reads 0; otherwise the stored list is left as it is.
                if ((rkey.GetValue("RecentApps" + Common.Pages) == null) || (enabled == 0))
                {
                    rkey.SetValue("RecentApps" + Common.Pages, "RecentAppsInstructionPage;");
                    //Add recentAppsInstructionPage Section
                    rkeyio = rkey.CreateSubKey("RecentAppsInstructionPage");
                    rkeyio.SetValue("Instruction", Resources.RecentAppsInstruction);
                    // The tap and the soft key both run this assembly with ";restart" appended.
                    rkeyio.SetValue(Common.ActionURL, Assembly.GetExecutingAssembly().Location + ";restart");
                    rkeyio.SetValue(Common.SK2Text, Resources.Restart);
                    rkeyio.SetValue(Common.SK2URL, Assembly.GetExecutingAssembly().Location + ";restart");
                    rkeyio.Close();
                }

                // Create the sections for TARecentApps
                for (int i = 0; i < MAX_PROGRAMS; i += PROGRAMS_PER_PAGE)
                {
                    rkeyio = null;
                    try
                    {
                        int currentPage = i / PROGRAMS_PER_PAGE + 1;
                        rkeyio = rkey.CreateSubKey("RecentAppsPage" + currentPage);
                        rkeyio.SetValue(Common.ActionURL, Path.Combine(sysDirectory, @"TALaunchHelper.exe") + ";" + (currentPage - 1) + " Software\\Microsoft\\CHome\\" + name + "\\RecentAppsPage" + currentPage);
                        //  FavAppsPage: Switch to favAppsPage
                        rkeyio.SetValue(Common.SK2URL, Path.Combine(baseDirectory, @"TASwitchHelper.exe") + ";fav " + (currentPage - 1));
                        rkeyio.SetValue(Common.SK2Text, Resources.Favorites);
                    }
                    finally
                    {
                        if (rkeyio != null) rkeyio.Close();
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (rkeyio != null) rkeyio.Close();
                if (rkey != null) rkey.Close();
            }

            try
            {
                // Helpers are copied to the Windows folder, overwriting older copies. The launch
                // actions above point at the TALaunchHelper.exe copy there, while
                // TASwitchHelper.exe is referenced in the assembly folder.
                File.Copy(Path.Combine(baseDirectory, "ulacky.dll"), Path.Combine(sysDirectory, "ulacky.dll"), true);
            }
            catch
            {
            }

            try
            {
                File.Copy(Path.Combine(baseDirectory, "TALaunchHelper.exe"), Path.Combine(sysDirectory, "TALaunchHelper.exe"), true);
            }
            catch
            {
            }

            try
            {
                File.Copy(Path.Combine(baseDirectory, "TARecordExecution.exe"), Path.Combine(sysDirectory, "TARecordExecution.exe"), true);
            }
            catch
            {
            }
        }
        /// <summary>
        /// After the base layouts, each resolution index whose file exists, such as CPR\TAApps0.cpr
        /// for index 0, gets that file's whole text as its layout. Indexes without a file keep what
        /// the base set.
        /// </summary>
        protected override void InitializeLayouts()
        {
            base.InitializeLayouts();

            string baseDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            for (int i = 0; i < (int)Resolution.Count; i++)
            {
                if (File.Exists(Path.Combine(baseDirectory, "CPR" + Path.DirectorySeparatorChar + "TAApps" + i.ToString() + ".cpr")))
                {
                    StreamReader sr = null;
                    try
                    {
                        sr = new StreamReader(Path.Combine(baseDirectory, "CPR" + Path.DirectorySeparatorChar + "TAApps" + i.ToString() + ".cpr"));
                        layouts[i] = sr.ReadToEnd();
                    }
                    finally
                    {
                        if (sr != null) sr.Close();
                    }
                }
            }
        }
    }
}
