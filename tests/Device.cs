using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Microsoft.Win32;

namespace Tests
{
    /// <summary>
    /// The device stand-in for the tests: the seed's storage laid by stubs/device/lay and its
    /// registry imported into this run's own MONO_REGISTRY_PATH, anew for each test that asks.
    /// </summary>
    static class Device
    {
        /// <summary>
        /// Four folders up from the folder of the test assembly.
        /// </summary>
        public static readonly string Repo = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Device).Assembly.Location), "../../../.."));
        public const string CHome = @"HKEY_LOCAL_MACHINE\Software\Microsoft\CHome";
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "ta-test-device");

        static Device()
        {
            // Deleting the previous run's registry folder makes every run start from an empty
            // registry; the variable is set before any Registry call in this class.
            if (Directory.Exists(Root + "-registry")) Directory.Delete(Root + "-registry", true);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Root + "-registry");
            Environment.SetEnvironmentVariable("PATH", Repo + "/stubs/device/bin:" + Environment.GetEnvironmentVariable("PATH"));
            // The weather service stand-in answers as the HTTP proxy, as the start command sets it.
            Process weather = Process.Start(new ProcessStartInfo("mono", "\"" + Repo + "/stubs/WeatherService/bin/Debug/net48/WeatherService.exe\" 0 " + Process.GetCurrentProcess().Id)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // ReadLine waits until the service prints the port it took, which it does on its first
            // output line.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + weather.StandardOutput.ReadLine().Trim() + "/");
        }

        public static void Reset()
        {
            // Waits for the storage script to finish before the registry is rebuilt.
            Process lay = Process.Start(new ProcessStartInfo("bash", "\"" + Repo + "/stubs/device/lay\" \"" + Root + "\"") { UseShellExecute = false });
            lay.WaitForExit();
            foreach (string top in new[] { "Software", "Security" })
            {
                // With false, a missing key is not an error, so the first Reset on an empty
                // registry goes through.
                Registry.LocalMachine.DeleteSubKeyTree(top, false);
            }
            // An empty key stands for LocalMachine itself, so the folders directly under
            // LocalMachine become the top keys.
            Import(Path.Combine(Repo, "stubs/device/registry/LocalMachine"), "");
        }

        /// <summary>
        /// Maps each folder to a registry key and recurses into its subfolders, e.g.
        /// registry/LocalMachine/Software/Microsoft becomes Software\Microsoft. A values.xml in a
        /// folder gives that key's values: type int is stored as an integer and anything else as a
        /// string.
        /// </summary>
        static void Import(string dir, string key)
        {
            string values = Path.Combine(dir, "values.xml");
            if (File.Exists(values))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(values);
                using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(key))
                {
                    foreach (XmlElement v in doc.DocumentElement.ChildNodes)
                    {
                        if (v.GetAttribute("type") == "int") rk.SetValue(v.GetAttribute("name"), int.Parse(v.InnerText));
                        else rk.SetValue(v.GetAttribute("name"), v.InnerText);
                    }
                }
            }
            foreach (string sub in Directory.GetDirectories(dir))
            {
                Import(sub, key.Length == 0 ? Path.GetFileName(sub) : key + "\\" + Path.GetFileName(sub));
            }
        }

        public static string Log(string name)
        {
            string path = "/windows/Logs/" + name;
            // A missing log reads as empty, so checks on it fail by assertion instead of throwing.
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }
}
