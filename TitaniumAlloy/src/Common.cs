using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace TitaniumAlloy
{
    class Common
    {
#region CONSTANTS
        
        private const int MAX_PATH = 260;

        /// <summary>
        /// GetDeviceCaps index of the screen's vertical DPI, and the DPI of a standard screen.
        /// </summary>
        public const int LOGPIXELSY = 90;
        public const int STANDARD_DPI = 96;

        /// <summary>
        /// Negative indexes select the style words for GetWindowLong and SetWindowLong.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int GWL_EXSTYLE = -20;
        private const int BS_THEME = 0x00008000;
        private const int WS_EX_LAYERED = 0x00080000;

        /// <summary>
        /// The fields are laid out sequentially to match the native two-part 64-bit structure, low
        /// part first.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct FILETIME
        {
            public uint DateTimeLow;
            public uint DateTimeHigh;
        };

        /// <summary>
        /// Eight 16-bit fields in this order match the native SYSTEMTIME layout, so the order must
        /// not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEMTIME
        {
            public short wYear;
            public short wMonth;
            public short wDayOfWeek;
            public short wDay;
            public short wHour;
            public short wMinute;
            public short wSecond;
            public short wMilliseconds;
        };

        /// <summary>
        /// Sequential layout keeps the four edges in the left, top, right, bottom order that
        /// DrawText expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)] //Determines how the object will be arranged in memory.
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        };

        /// <summary>
        /// These values are passed straight to SHGetSpecialFolderPath as the folder identifier.
        /// </summary>
        public enum SpecialFolders : int
        {
            CSIDL_WINDOWS = 0x0024,
            CSIDL_PROGRAMS = 0x0002,
        }

        [DllImport("Coredll.dll", EntryPoint = "SHGetSpecialFolderPath")]
        private static extern int SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder lpszPath, int nFolder, int fCreate);

        [DllImport("coredll.dll")]
        public static extern Int32 GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool FileTimeToSystemTime(ref FILETIME lpFileTime, out SYSTEMTIME lpSystemTime);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool CeRunAppAtTime(string pwszAppName, ref SYSTEMTIME lpTime);

        [DllImport("coredll")]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("coredll.dll")]
        public static extern int DrawText(IntPtr hdc, string lpStr, int nCount, ref RECT lpRect, int wFormat);

        /// <summary>
        /// These flags are combined with OR in MeasureStringEx.
        /// </summary>
        public static int DT_CALCRECT = 0x00000400;
        public static int DT_WORDBREAK = 0x00000010;

        public static readonly string WC_SIPPREF = "SIPPREF";


        [DllImport("coredll.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("coredll.dll", SetLastError=true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

#endregion

        /// <summary>
        /// This array, defaultPluginFriendlyNames and defaultPluginGuid are parallel and are
        /// matched by index. Adding, removing or reordering an entry in one of them means doing the
        /// same in the other two, or names and GUIDs will belong to the wrong panel.
        /// </summary>
        static string[] defaultPluginNames = new string[]{ 
                        "CWelcomeCenter", 
                        "CWindowsLive",
                        "CHomeFavs",
                        "CPhone",
                        "CVoicemail",
                        "CClock",
                        "CText",
                        "CEmail",
                        "CAppointments",
                        "CMyPhotos",
                        "CMusic"
                };

        static string[] defaultPluginFriendlyNames = new string[]{
                        Resources.GettingStartedFriendlyName,
                        Resources.WindowsLiveFriendlyName,
                        Resources.FavoritesFriendlyName,
                        Resources.PhoneFriendlyName,
                        Resources.VoicemailFriendlyName,
                        Resources.ClockFriendlyName,
                        Resources.TextFriendlyName,
                        Resources.EmailFriendlyName,
                        Resources.CalendarFriendlyName,
                        Resources.PicturesFriendlyName,
                        Resources.MusicFriendlyName
                };

        static string[] defaultPluginGuid = new string[]{
                    "{97343B9B-5BB5-474d-98AA-E4CD2DD0A873}",
                    "{AB650274-9A5A-458b-893F-6FB601437979}", 
                    "{3238D733-D47B-4732-9A8F-CD5A8D9A65ED}", 
                    "{EBB3B89E-B3E5-46e2-BFAF-F55FBCA98BA1}", 
                    "{A29AD55D-EE3C-4721-9A4C-9A720D70CA33}", 
                    "{892B90CB-9806-427e-8BED-F45C6A9E576B}", 
                    "{3FD3C828-753F-48f9-BEA9-6201F64B5F58}", 
                    "{52CD6A6E-9404-4e1c-82DB-CD715B884017}", 
                    "{D7B35490-A4B2-4ef4-BF8D-332C4979F14E}", 
                    "{4F612B1A-E470-4b31-9386-AC396AEDAAF9}", 
                    "{06BC7E69-CE13-4028-9454-C27A32F56197}"
                };

        /// <summary>
        /// This array is parallel by index with titaniumAlloyPluginFriendlyNames and
        /// titaniumAlloyPluginGuid, so all three must keep the same length and order.
        /// </summary>
        static string[] titaniumAlloyPluginNames = new string[]{ 
                        "TASearch",
                        "TAContacts",
                        "TAWeather",
                        "TAApps"
                };

        static string[] titaniumAlloyPluginFriendlyNames = new string[]{
                        Resources.SearchFriendlyName,
                        Resources.ContactsFriendlyName,
                        Resources.WeatherFriendlyName,
                        Resources.AppsFriendlyName,
                };

        /// <summary>
        /// All four bundled panels share one GUID, the same value as RegistryPluginGUID, so the
        /// GUID alone cannot tell them apart. The panel name is what identifies each one.
        /// </summary>
        static string[] titaniumAlloyPluginGuid = new string[] {
                    "{F0A1B246-6E64-40cd-8E15-347D29FF6F18}",
                    "{F0A1B246-6E64-40cd-8E15-347D29FF6F18}",
                    "{F0A1B246-6E64-40cd-8E15-347D29FF6F18}",
                    "{F0A1B246-6E64-40cd-8E15-347D29FF6F18}"
                };

        /// <summary>
        /// This array is parallel by index with knownPanelFriendlyNames. Two entries map to the
        /// same "twitter" label, so a friendly name does not identify a single panel.
        /// </summary>
        static string[] knownPanels = new string[]{ 
                        "ArteseaTwitter",
                        "CTwitter",
                        "CComm",
                        "ATFavePeople",
                        "CGames",
                        "CLauncher",
                        "CQuickNotes",
                        "CS2P",
                        "CSettings",
                        "CVolume",
                        "CAnalogClock",
                        "TitaniumWeather",
                        "Taskanium"
                };

        static string[] knownPanelFriendlyNames = new string[]{
                        "twitter",
                        "twitter",
                        "comm manager",
                        "favorite people",
                        "games",
                        "launcher",
                        "quick notes",
                        "cs2p",
                        "settings",
                        "volume",
                        "analog clock",
                        "weather",
                        "taskanium"
                };

        public static readonly string WindowsLivePluginName = "CWindowsLive";
        public static readonly string WelcomeCenterPluginName = "CWelcomeCenter";
        public static readonly string HKLM = "HKEY_LOCAL_MACHINE";
        public static readonly string TitaniumKeyPath = @"Software\Microsoft\CHome";
        public static readonly string ThirdPartyPlugins = "TitaniumAlloyPlugins";
        public static readonly string TitaniumAlloyCPR = "TitaniumAlloyCPR";
        public static readonly string KnownPlugins = "TitaniumAlloyKnownPlugins";
        public static readonly string SkipTitaniumAlloyTutorial = "SkipTitaniumAlloyTutorial";
        public static readonly string Enabled = "Enabled";
        public static readonly string CPRFile = "CPRFile";
        public static readonly string CondensedPage = "CondensedPage";
        public static readonly string PluginLabel = "PluginLabel";
        public static readonly string Name = "Name";
        public static readonly string LocName = "LocName";
        public static readonly string Updated = "Updated";
        public static readonly string Pages = "Pages";
        public static readonly string Layout = "Layout";
        public static readonly string GUID = "GUID";
        public static readonly string DataSource = "DataSource";
        /// <summary>
        /// This is a format string, so string.Format with 3 produces "Page3".
        /// </summary>
        public static readonly string PageFormat = "Page{0}";
        public static readonly string ActionURL = "ActionURL";
        public static readonly string SK2Text = "SK2Text";
        public static readonly string SK2URL = "SK2URL";
        public static readonly string TalkURL = "TalkURL";
        public static readonly string CustomPlugin = "CustomPlugin";
        public static readonly string Plugins = "Plugins";
        public static readonly string Plugin = "Plugin";
        public static readonly string Order = "Order";
        public static readonly string CPRFileName = "CPRFileName";
        /// <summary>
        /// This GUID is the same value as every entry in titaniumAlloyPluginGuid.
        /// </summary>
        public static readonly string RegistryPluginGUID = "{F0A1B246-6E64-40cd-8E15-347D29FF6F18}";

        public static readonly uint WS_CHILD = 0x40000000;

        /// <summary>
        /// The arrays are handed out directly rather than copied, so callers must treat them as
        /// read-only to keep the parallel arrays aligned.
        /// </summary>
        public static string[] DefaultPluginNames
        {
            get { return defaultPluginNames; }
        }
        
        public static string[] DefaultPluginFriendlyNames
        {
            get { return defaultPluginFriendlyNames; }
        }

        public static string[] DefaultPluginGuid
        {
            get { return defaultPluginGuid; }
        }

        public static string[] TitaniumAlloyPluginNames
        {
            get { return titaniumAlloyPluginNames; }
        }

        public static string[] TitaniumAlloyPluginFriendlyNames
        {
            get { return titaniumAlloyPluginFriendlyNames; }
        }

        public static string[] TitaniumAlloyPluginGuid
        {
            get { return titaniumAlloyPluginGuid; }
        }

        public static string[] KnownPanels
        {
            get { return knownPanels; }
        }


        /// <summary>
        /// This returns the same array object every time, so any changes a caller makes to it are
        /// seen by all other users.
        /// </summary>
        public static string[] KnownPanelFriendlyNames
        {
            get { return knownPanelFriendlyNames; }
        }

        /// <summary>
        /// Method to check whether the specified plugin is a plugin bundled with TA
        /// </summary>
        /// <param name="li">Plugin to check</param>
        /// <returns>True if this is a plugin bundled with TA, False otherwise</returns>
        public static bool IsMyPlugin(PanelItem li)
        {
            // The comparison is ordinal and case-sensitive, so the names must match exactly. A
            // null PanelName throws here.
            for (int i = 0; i < TitaniumAlloyPluginNames.Length; ++i)
                if (li.PanelName.Equals(TitaniumAlloyPluginNames[i]))
                    return true;
            return false;
        }

        /// <summary>
        /// Method to check whether the specified plugin is an EXISTING 
        /// Microsoft UIX plugin
        /// </summary>
        /// <param name="li">Plugin to check</param>
        /// <returns>True if this is a Microsoft UIX plugin, False otherwise</returns>
        public static bool IsMicrosoftPlugin(PanelItem li)
        {
            // Only exact, case-sensitive matches against the built-in names count as Microsoft
            // panels.
            for (int i = 0; i < DefaultPluginNames.Length; ++i)
                if (li.PanelName.Equals(DefaultPluginNames[i]))
                    return true;
            return false;
        }

        /// <summary>
        /// Method to check whether the Screen resolution is currently supported
        /// </summary>
        /// <returns>true if currently running at supported resolution, false otherwise</returns>
        public static bool IsResolutionSupported()
        {
            Rectangle rect = Screen.PrimaryScreen.Bounds;

            // Only these exact pixel sizes are accepted. Portrait and landscape are listed as
            // separate entries, so each orientation must appear in this list to be supported.
            if ((rect.Width == 240 && rect.Height == 320) ||
                (rect.Width == 240 && rect.Height == 400) ||
                (rect.Width == 320 && rect.Height == 240) ||
                (rect.Width == 320 && rect.Height == 320) ||
                (rect.Width == 400 && rect.Height == 240) ||
                (rect.Width == 480 && rect.Height == 480) ||
                (rect.Width == 480 && rect.Height == 640) ||
                (rect.Width == 480 && rect.Height == 800) ||
                (rect.Width == 640 && rect.Height == 480) ||
                (rect.Width == 800 && rect.Height == 480))
                    return true;
            return false;
        }

        /// <summary>
        /// Method to show a Form as Dialog with Parent Text
        /// </summary>
        /// <param name="parentForm">Parent Form for the dialog to be displayed</param>
        /// <param name="childForm">Form to be shown</param>
        public static void ShowForm(Form parentForm, Form childForm)
        {
            string parentText = parentForm.Text;
            // The parent's title is moved onto the child, so while the modal dialog is open only
            // the child shows it.
            parentForm.Text = "";
            childForm.Text = parentText;
            childForm.ShowDialog();
            // ShowDialog blocks until the child closes, so the parent gets its title back only
            // after the dialog is dismissed.
            parentForm.Text = parentText;
        }

        /// <summary>
        /// Method to get Special Folder
        /// </summary>
        /// <param name="specialFolder">Special Folder which is required</param>
        /// <returns>Special Folder String</returns>
        public static string GetSpecialFolder(SpecialFolders specialFolder)
        {

            // The buffer holds up to MAX_PATH characters, which is the limit the native call
            // writes into.
            StringBuilder path = new StringBuilder(MAX_PATH);
            // A return value of zero means failure. In that case an exception is thrown instead of
            // returning an empty path.
            if (SHGetSpecialFolderPath(IntPtr.Zero, path, (int)specialFolder, 0) == 0)
            {
                throw new Exception("Error getting Windows path.");
            }
            return path.ToString();
        }

        /// <summary>
        /// Method to schedule any application to run after specified seconds
        /// </summary>
        /// <param name="app">Application as string</param>
        /// <param name="secondsFromNow">Seconds after which the application needs to run</param>
        public static void ScheduleApp(string app, int secondsFromNow)
        {
            // The run time is absolute, not relative. For example, calling this at 10:59:00 with
            // secondsFromNow of 90 schedules the launch for 11:00:30 on the same day.
            DateTime dt = DateTime.Now.AddSeconds(secondsFromNow);
            dt = dt.ToLocalTime();
            SYSTEMTIME st = new SYSTEMTIME();
            st.wDay = (short)dt.Day;
            // DayOfWeek counts from Sunday as 0, which is the same numbering SYSTEMTIME uses, so
            // the cast keeps the value unchanged.
            st.wDayOfWeek = (short)dt.DayOfWeek;
            st.wHour = (short)dt.Hour;
            st.wMilliseconds = (short)dt.Millisecond;
            st.wMinute = (short)dt.Minute;
            st.wMonth = (short)dt.Month;
            st.wSecond = (short)dt.Second;
            st.wYear = (short)dt.Year;
            // The Boolean result is ignored, so a failed schedule goes unnoticed by callers.
            Common.CeRunAppAtTime(app, ref st);
        }

        /// <summary>
        /// Method to get the size of the String to draw
        /// </summary>
        /// <param name="gr">Graphics object</param>
        /// <param name="text">String to draw</param>
        /// <param name="font">Font for the string</param>
        /// <param name="rect">Rectangle in which the string would be drawn</param>
        /// <returns>Size of the draw string</returns>
        public static Size MeasureStringEx(Graphics gr, string text, Font font, Rectangle rect)
        {
            //Create a RECT struct to store the rectangle bound
            //of the string. 
            Common.RECT rectDraw = new Common.RECT();
            rectDraw.left = rect.Left;
            rectDraw.right = rect.Right;
            rectDraw.bottom = rect.Bottom;
            rectDraw.right = rect.Right;

            //Get the font handle
            IntPtr handle = font.ToHfont();
            IntPtr h = gr.GetHdc();
            IntPtr mOld = SelectObject(h, handle);
            int flags = Common.DT_CALCRECT | Common.DT_WORDBREAK;
            // With DT_CALCRECT, DrawText draws nothing and only updates rectDraw. DT_WORDBREAK
            // wraps the text at the given width, so the bottom edge moves down to fit every
            // wrapped line.
            DrawText(h, text, text.Length, ref rectDraw, flags);
            //release the device context.
            SelectObject(h, mOld);
            gr.ReleaseHdc(h);

            // The size comes from the rectangle DrawText adjusted. For example, left 10, right
            // 110, top 0 and bottom 42 give a Size of 100 by 42.
            return new Size(rectDraw.right - rectDraw.left, rectDraw.bottom - rectDraw.top);

        }


        /// <summary>
        /// Method to set the button theme, i.e. Whether to use the PushButton Theme or not
        /// </summary>
        /// <param name="button">Button for which the theme needs to be applied</param>
        public static void SetButtonTheme(Button button)
        {
            RegistryKey rk = null;
            try
            {
                // Retrieve the path for the theme image to be used by the button
                rk = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Today\PushButton");
                // If the PushButton key is missing, the button keeps its default look.
                if (rk != null)
                {
                    string themeImage = (string)rk.GetValue("PushButtonNormalThemeImage");
                    // The theme is applied only when the configured image file really exists on
                    // the device. Otherwise the button would be themed with no image to draw.
                    if (themeImage != null && File.Exists(themeImage))
                    {
                        // Set the button theme by modifying the window style
                        int windowStyle = GetWindowLong(button.Handle, GWL_STYLE);
                        SetWindowLong(button.Handle, GWL_STYLE, windowStyle | BS_THEME);

                        int extWindowStyle = GetWindowLong(button.Handle, GWL_EXSTYLE);
                        // WS_EX_LAYERED is added in the extended style, which is a separate word
                        // from the normal style and needs its own read and write.
                        SetWindowLong(button.Handle, GWL_EXSTYLE, extWindowStyle | WS_EX_LAYERED);

                        // Invalidate the button so that the change will take place
                        button.Invalidate();
                    }
                }
            }
            catch { }
            finally
            {
                // The registry key is closed on every path, including when an exception was
                // swallowed above.
                if (rk != null)
                {
                    rk.Close();
                    rk = null;
                }
            }
        }


        [DllImport("aygshell.dll")]
        public static extern int SHInitExtraControls();

        [DllImport("coredll.dll")]
        public static extern IntPtr CreateWindowEx(
        uint dwExStyle, //The extended window style of the window being created.
        string lpClassName, //Pointer to a null-terminated string or is an atom that identifies the class name making up the character set of the string.
        string lpWindowName, //Pointer to a null-terminated character string that defines the name of the window in which plug in contents will be displayed to the user.
        uint dwStyle, //Window style of the plug-in view.
        int x, //Horizontal position of the window.
        int y, //Vertical position of the window.
        int nWidth, //Width, in device units, of the window.
        int nHeight, //Height, in device units, of the window.
        IntPtr hWndParent,//Handle to the parent window of the plug-in view window.
        IntPtr hMenu, //Handle to a menu that will be associated with the plug-in view window.
        IntPtr hInstance, //Handle to the module instance to be associated with the window.
        IntPtr lpParam); //Pointer to a value to be passed to the window through the CREATESTRUCT structure 
    }

    /// <summary>
    /// Index of each bundled panel in Common.TitaniumAlloyPluginNames.
    /// </summary>
    enum PluginsIndex
    {
        Search,
        Contacts,
        Weather,
        Apps
    }
}
