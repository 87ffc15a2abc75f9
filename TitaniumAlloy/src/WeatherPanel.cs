/*
 * Fetches current conditions and forecasts from the MSN weather service as XML and keeps them as
 * panel pages. Page 0 holds the current reading plus today's low, high and precipitation; pages 1
 * to 4 hold the other forecast entries in feed order. Initialize reads location, unit and refresh
 * rate from the plugin's registry key and resets the list to one empty page. UpdateWeather
 * replaces the list and saves only when a full forecast was parsed. UpdateDataSource writes the
 * settings, the condensed label, and a PageN subkey per page, or an instruction page when no
 * forecast is loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using System.Reflection;
using System.Runtime.InteropServices;
using TitaniumAlloyPlugin;
using System.IO;

namespace TitaniumAlloy
{
    class WeatherPanel : BasePanel
    {
        public WeatherPanel()
            : base(Common.TitaniumAlloyPluginNames[(int)TitaniumAlloy.PluginsIndex.Weather], Common.TitaniumAlloyPluginFriendlyNames[(int)TitaniumAlloy.PluginsIndex.Weather])
        {
            // do nothing
        }

        #region Win32
        /// <summary>
        /// Both return a language identifier; SetDefaultUnit falls back to the system one when the
        /// user one reads 0.
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern ushort GetUserDefaultUILanguage();

        [DllImport("coredll.dll")]
        private static extern ushort GetSystemDefaultUILanguage();
        #endregion

        /// <summary>
        /// Sent unescaped as weadegreetype. Initialize takes it from the registry or, when that
        /// value is absent or empty, picks it from the UI language.
        /// </summary>
        private string unit = "F";
        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        public int RefreshRate
        {
            get { return refreshRate; }
            set { refreshRate = value; }
        }

        /// <summary>
        /// int.MaxValue means no refresh: UpdateWeather then schedules nothing, and Initialize uses
        /// it when no refreshrate value is stored.
        /// </summary>
        private int refreshRate = int.MaxValue;
        private string location = Resources.WeatherPanelDefaultCityCode;
        public string Location
        {
            get { return location; }
            set { location = value; }
        }

        private string locationFriendlyName = Resources.WeatherPanelDefaultCity;
        public string LocationFriendlyName
        {
            get { return locationFriendlyName; }
            set { locationFriendlyName = value; }
        }

        /// <summary>
        /// Placeholders are location code, culture and degree type "F" or "C"; values are inserted
        /// without URL escaping, except the search text, which FindCity escapes.
        /// </summary>
        private const string dataUrlFormat = "http://weather.service.msn.com/data.aspx?wealocations={0}&culture={1}&weadegreetype={2}";
        /// <summary>
        /// The culture is {1} though it comes second in the query; FindCity passes the escaped
        /// search text as {0}.
        /// </summary>
        private const string findUrlFormat = "http://weather.service.msn.com/find.aspx?outputview=search&culture={1}&weasearchstr={0}";

        /// <summary>
        /// Maps each returned location code to its display name. Any failure ends the search
        /// quietly with the entries collected so far: an empty result if loading fails. A repeated
        /// code makes Dictionary.Add throw, so the entries after it are dropped.
        /// </summary>
        public Dictionary<string, string> FindCity(string query)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            try
            {
                string uri = string.Format(findUrlFormat, Uri.EscapeDataString(query), Resources.WeatherPanelLocale);
                XmlDocument doc = new XmlDocument();
                doc.Load(uri);
                XmlNodeList nodes = doc.DocumentElement.SelectNodes("weather");
                foreach (XmlNode node in nodes)
                {
                    result.Add(node.Attributes["weatherlocationcode"].Value, node.Attributes["weatherlocationname"].Value);
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Builds the new pages separately and swaps them in only when four forecast days other
        /// than the current one were parsed. A network, XML or number error leaves the old pages
        /// and registry as they were. The scheduling at the end runs even when the update failed.
        /// </summary>
        public void UpdateWeather()
        {
            try
            {
                string uri = string.Format(dataUrlFormat, location, Resources.WeatherPanelLocale, unit);
                WeatherPanelPage page0 = new WeatherPanelPage();
                // This local array hides the panel's pages field, so the field is reached as
                // this.pages below.
                WeatherPanelPage[] pages = new WeatherPanelPage[4];
                string observationtime = string.Empty;

                for (int i = 0; i < pages.Length; i++)
                {
                    pages[i] = new WeatherPanelPage();
                }

                XmlDocument doc = new XmlDocument();
                doc.Load(uri);
                // If several current nodes exist the last wins; with none, observationtime stays
                // empty and page0 keeps its defaults.
                XmlNodeList nodes = doc.DocumentElement.SelectNodes("weather/current");
                foreach (XmlNode node in nodes)
                {
                    observationtime = node.Attributes["date"].Value;
                    page0.Temperature = int.Parse(node.Attributes["temperature"].Value);
                    page0.Description = node.Attributes["skytext"].Value;
                    page0.DayOfTheWeek = node.Attributes["day"].Value;
                    page0.ConditionCode = int.Parse(node.Attributes["skycode"].Value);
                }

                nodes = doc.DocumentElement.SelectNodes("weather/forecast");
                int n = 0;
                foreach (XmlNode node in nodes)
                {
                    string dateString = node.Attributes["date"].Value;
                    // The forecast dated like the observation supplies today's range on page0, and
                    // every other entry fills the next forecast page. With five entries where the
                    // first matches, n reaches 4 and the pages are replaced. If none matches, the
                    // first four fill the pages and page0 gets no range.
                    if (dateString.Equals(observationtime))
                    {
                        page0.Low = int.Parse(node.Attributes["low"].Value);
                        page0.High = int.Parse(node.Attributes["high"].Value);
                        page0.Precipitation = int.Parse(node.Attributes["precip"].Value);
                    }
                    else
                    {
                        // Forecast pages have no current reading, so Temperature takes the day's
                        // low.
                        pages[n].Temperature = pages[n].Low = int.Parse(node.Attributes["low"].Value);
                        pages[n].High = int.Parse(node.Attributes["high"].Value);
                        pages[n].Description = node.Attributes["skytextday"].Value;
                        string date = node.Attributes["date"].Value;
                        // Dates in year-month-day form, split on '-', are shown after the day name
                        // in the device's short date format; any other form shows the day name
                        // alone. A three-part date with a non-numeric part throws and aborts the
                        // whole update.
                        string[] datebreakdown = date.Split(new char[] { '-' });
                        if (datebreakdown.Length == 3)
                        {
                            DateTime dt = new DateTime(int.Parse(datebreakdown[0]), int.Parse(datebreakdown[1]), int.Parse(datebreakdown[2]));
                            pages[n].DayOfTheWeek = node.Attributes["day"].Value + "  " + dt.ToShortDateString();
                        }
                        else
                        {
                            pages[n].DayOfTheWeek = node.Attributes["day"].Value;
                        }
                        pages[n].ConditionCode = int.Parse(node.Attributes["skycodeday"].Value);
                        pages[n].Precipitation = int.Parse(node.Attributes["precip"].Value);
                        ++n;
                        if (n >= pages.Length)
                            break;
                    }
                }

                if (n == pages.Length)
                {
                    this.pages.Clear();
                    this.pages.Add(page0);
                    for (int i = 0; i < pages.Length; i++)
                    {
                        this.pages.Add(pages[i]);
                    }
                    Save(true);
                }

            }
            catch
            {
            }

            // A stored refresh rate reschedules this assembly after every attempt, whether or not
            // the update succeeded.
            if (refreshRate != int.MaxValue)
            {
                Common.ScheduleApp(Assembly.GetExecutingAssembly().Location, refreshRate);
            }
        }

        /// <summary>
        /// Only UI language 1033 selects Fahrenheit; every other value, including 0 from both
        /// calls, selects Celsius.
        /// </summary>
        private void SetDefaultUnit()
        {
            int lang = WeatherPanel.GetUserDefaultUILanguage();
            if (lang == 0)
            {
                lang = WeatherPanel.GetSystemDefaultUILanguage();
            }
            if (lang == 1033)
            {
                // en-US
                unit = "F";
            }
            else
            {
                unit = "C"; // default to C for any locales that have not been determined when localizing
            }
        }

        private const string DisplayText = "DisplayText";
        private const string ContactImage = "ContactImage";
        /// <summary>
        /// Resets to one empty current page, so pages.Count stays 1 until UpdateWeather succeeds,
        /// and UpdateDataSource writes the instruction page meanwhile. An empty location discards
        /// the stored name, and an empty name resets the location, so a stored code without a name
        /// yields the default city. Values read before a failing step are kept.
        /// </summary>
        public override void Initialize()
        {
            pages.Clear();
            //  Default Page

            WeatherPanelPage page0 = new WeatherPanelPage();
            pages.Add(page0);

            RegistryKey rkey = null;
            try
            {
                rkey = Registry.LocalMachine.CreateSubKey(Common.TitaniumKeyPath + "\\" + Common.TitaniumAlloyPluginNames[(int)TitaniumAlloy.PluginsIndex.Weather]);

                location = (string)rkey.GetValue("location");
                locationFriendlyName = (string)rkey.GetValue("locationfriendlyname");
                if (location == null || location.Equals(string.Empty))
                {
                    location = Resources.WeatherPanelDefaultCityCode;
                    locationFriendlyName = null;
                }
                if (locationFriendlyName == null || locationFriendlyName.Equals(string.Empty))
                {
                    location = Resources.WeatherPanelDefaultCityCode;
                    locationFriendlyName = Resources.WeatherPanelDefaultCity;
                }

                unit = (string)rkey.GetValue("unit");
                if (unit == null || unit.Equals(string.Empty))
                {
                    SetDefaultUnit();
                }

                // GetValue returns int.MaxValue when refreshrate is absent; a value of another
                // type fails the cast and lands in the catch, with the earlier fields already set.
                refreshRate = (int)rkey.GetValue("refreshrate", int.MaxValue);
            }
            catch
            {
                //  Weather initialization error - the field defaults remain in use
            }
            finally
            {
                if (rkey != null)
                    rkey.Close();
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

        public override Form GetAddForm()
        {
            return new TAWeatherEditForm(this);
        }

        public override Form GetEditForm()
        {
            return new TAWeatherEditForm(this);
        }

        public override bool IsResolutionSupported(int width, int height)
        {
            return true;
        }

        //  The underlying registry structure of weatherPlugin
        protected override void UpdateDataSource()
        {
            string baseDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            base.UpdateDataSource();

            // The condensed label is set only when forecasts are loaded: Temperature 72 and
            // Description "Sunny" give "72° sunny".
            if (pages.Count > 1)
            {
                RegistryKey rkey = null;
                try
                {
                    rkey = Registry.LocalMachine.CreateSubKey(Common.TitaniumKeyPath + "\\" + name + "\\" + Common.CondensedPage);

                    WeatherPanelPage page0 = (WeatherPanelPage)pages[0];
                    rkey.SetValue(Common.PluginLabel, page0.Temperature.ToString() + "° " + page0.Description.ToLower());
                }
                finally
                {
                    if (rkey != null) rkey.Close();
                }
            }

            RegistryKey rkeyconfig = null;
            try
            {

                //  Important, Since the FriendlyName field is shared among the sections I chose to add in an additional location for quickly retrieving settings  //

                rkeyconfig = Registry.LocalMachine.CreateSubKey(Common.TitaniumKeyPath + "\\" + Common.TitaniumAlloyPluginNames[(int)TitaniumAlloy.PluginsIndex.Weather]);
                // Settings go to the same key that Initialize reads, so the next Initialize
                // restores them.
                rkeyconfig.SetValue("location", location);
                rkeyconfig.SetValue("locationfriendlyname", locationFriendlyName);    //  Used in Editing Form. FriendlyName is not available since it is not specific to weather
                rkeyconfig.SetValue("unit", unit);    //  Used in Editing Form
                rkeyconfig.SetValue("refreshrate", refreshRate);

                // Called on every save with refreshRate as stored, int.MaxValue included.
                Common.ScheduleApp(Assembly.GetExecutingAssembly().Location, refreshRate);
            
                if (pages.Count <= 1)    //  Wipe previous page information if no forecast was retrieved
                {
                    RegistryKey rkeyio = null;
                    try
                    {
                        rkeyio = rkeyconfig.CreateSubKey("Page1");
                        rkeyio.SetValue("Instruction", Resources.UpdateWeatherInstruction);
                        rkeyio.DeleteValue("Image", false);
                        rkeyio.DeleteValue("Temperature", false);
                        rkeyio.DeleteValue("TodayLow", false);
                        rkeyio.DeleteValue("TodayHigh", false);
                        rkeyio.DeleteValue("ForecastLow", false);
                        rkeyio.DeleteValue("ForecastHigh", false);
                        rkeyio.DeleteValue("Description", false);
                        rkeyio.DeleteValue("DayOfWeek", false);
                        rkeyio.DeleteValue("ConditionCode", false);
                        // Scheduled again with 30, after the call above. The return inside try
                        // still runs the inner and outer finally blocks, closing both keys.
                        Common.ScheduleApp(Assembly.GetExecutingAssembly().Location, 30);
                        return;
                    }
                    finally
                    {
                        if (rkeyio != null) rkeyio.Close();
                    }
                }

                // Page1 holds the current conditions and Page2 to Page5 the forecast days. Every
                // value is rewritten, and Instruction is emptied so the no-forecast text
                // disappears.
                for (int i = 0; i < pages.Count; i++)
                {
                    RegistryKey rkeyio = null;
                    try
                    {
                        WeatherPanelPage page = (WeatherPanelPage)pages[i];

                        rkeyio = rkeyconfig.CreateSubKey("Page" + (i + 1));
                        rkeyio.SetValue("Instruction", "");
                        // Condition codes pick an image by two-digit name: 5 gives 05.png, 32
                        // gives 32.png.
                        rkeyio.SetValue("Image", Path.Combine(baseDirectory, @"Images\Weather\" + page.ConditionCode.ToString("D2") + @".png"));

                        if (i != 0)
                        {
                            rkeyio.SetValue("TodayLow", "");
                            rkeyio.SetValue("TodayHigh", "");
                            rkeyio.SetValue("ForecastLow", String.Format(Resources.WeatherPanelDayLowFormat, Resources.WeatherPanelDayLowText, page.Low + "°"));
                            rkeyio.SetValue("ForecastHigh", String.Format(Resources.WeatherPanelDayHighFormat, Resources.WeatherPanelDayHighText, page.High + "°"));
                            // Precipitation is divided by 100.0 before formatting, so 40 is passed
                            // as 0.4. Forecast pages always show it, while Page1 shows it only
                            // when nonzero.
                            rkeyio.SetValue("Description", page.Description + " " + String.Format(Resources.WeatherPanelPrecipitationFormat, page.Precipitation / 100.0, Resources.WeatherPanelPrecipitationText));
                            rkeyio.SetValue("Temperature", "");
                            rkeyio.SetValue("DayOfWeek", page.DayOfTheWeek);
                        }
                        else
                        {
                            rkeyio.SetValue("TodayLow", String.Format(Resources.WeatherPanelDayLowFormat, Resources.WeatherPanelDayLowText, page.Low + "°"));
                            rkeyio.SetValue("TodayHigh", String.Format(Resources.WeatherPanelDayHighFormat, Resources.WeatherPanelDayHighText, page.High + "°"));
                            rkeyio.SetValue("ForecastLow", "");
                            rkeyio.SetValue("ForecastHigh", "");
                            string precipText = "";
                            if (page.Precipitation != 0)
                                precipText = " " + String.Format(Resources.WeatherPanelPrecipitationFormat, page.Precipitation / 100.0, Resources.WeatherPanelPrecipitationText);
                            rkeyio.SetValue("Description", page.Description + precipText);
                            rkeyio.SetValue("Temperature", page.Temperature + "°");
                            // Page1's day line shows the local time of this save, not the feed's
                            // observation time.
                            rkeyio.SetValue("DayOfWeek", String.Format(Resources.WeatherPanelObservationTimeFormat, Resources.WeatherPanelObservationTimeText, DateTime.Now.ToShortTimeString()));
                        }
                        // Stored as a number value, unlike the text values above.
                        rkeyio.SetValue("ConditionCode", page.ConditionCode);
                    }
                    finally
                    {
                        if (rkeyio != null) rkeyio.Close();
                    }
                }
            }
            finally
            {
                if (rkeyconfig != null) rkeyconfig.Close();
            }
        }

        /// <summary>
        /// Starts from the base layouts; each resolution index whose file exists, such as
        /// CPR\TAWeather0.cpr for index 0, gets that file's whole text instead.
        /// </summary>
        protected override void InitializeLayouts()
        {
            base.InitializeLayouts();

            string baseDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            for (int i = 0; i < (int)Resolution.Count; i++)
            {

                if (File.Exists(Path.Combine(baseDirectory, "CPR" + Path.DirectorySeparatorChar + "TAWeather" + i.ToString() + ".cpr")))
                {
                    StreamReader sr = null;
                    try
                    {
                        sr = new StreamReader(Path.Combine(baseDirectory, "CPR" + Path.DirectorySeparatorChar + "TAWeather" + i.ToString() + ".cpr"));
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
