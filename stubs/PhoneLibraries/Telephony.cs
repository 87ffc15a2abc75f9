// Stand-in for the phone's Microsoft.WindowsMobile.Telephony library: the dialler records each
// number it is asked to call in the device's call log, \windows\Logs\calls.log.
using System;
using System.IO;

namespace Microsoft.WindowsMobile.Telephony
{
    public class Phone
    {
        public static readonly string CallLog = "/windows/Logs/calls.log";

        public void Talk(string number)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CallLog));
            File.AppendAllText(CallLog, number + "\n");
        }
    }
}
