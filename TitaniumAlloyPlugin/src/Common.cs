/*
 * Holds the registry locations and value names shared by the panel code. These are the root hive
 * name and the key path under which each panel gets a subkey named after it, plus the names of the
 * values and subkeys written there. It also holds the one GUID string that every panel publishes
 * as its GUID value.
 */
namespace TitaniumAlloyPlugin
{
    public class Common
    {
        public static readonly string HKLM = "HKEY_LOCAL_MACHINE";
        public static readonly string TitaniumKeyPath = @"Software\Microsoft\CHome";
        // plugins are Titanium Alloys
        public static readonly string ThirdPartyPlugins = "TitaniumAlloyPlugins";
        public static readonly string CondensedPage = "CondensedPage";
        public static readonly string PluginLabel = "PluginLabel";
        public static readonly string LocName = "LocName";
        public static readonly string Updated = "Updated";
        public static readonly string Pages = "Pages";
        public static readonly string Layout = "Layout";
        public static readonly string GUID = "GUID";
        public static readonly string DataSource = "DataSource";
        public static readonly string ActionURL = "ActionURL";
        public static readonly string SK2Text = "SK2Text";
        public static readonly string SK2URL = "SK2URL";
        public static readonly string TalkURL = "TalkURL";
        public static readonly string RegistryPluginGUID = "{F0A1B246-6E64-40cd-8E15-347D29FF6F18}";
    }
}
