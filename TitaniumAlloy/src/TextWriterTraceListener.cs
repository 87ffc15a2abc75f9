/*
 * Trace listener that writes messages to a text file, opened at construction with a StreamWriter
 * on the given path. Write and WriteLine pass text straight to the writer, while Flush and Close
 * run the base behaviour first, then flush or close the writer.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace TitaniumAlloy
{
    /// <summary>
    /// Simple TextWriterTraceListener replacement that works on Windows CE
    /// </summary>
    class TextWriterTraceListener : TraceListener
    {
        private TextWriter tw;

        public TextWriterTraceListener(String path)
        {
            this.tw = new StreamWriter(path);
        }

        public override void Close()
        {
            base.Close();
            if (tw != null)
            {
                tw.Close();
            }
        }

        public override void Flush()
        {
            base.Flush();
            if (tw != null)
            {
                tw.Flush();
            }
        }

        public override void Write(string message)
        {
            tw.Write(message);
        }

        public override void WriteLine(string message)
        {
            tw.WriteLine(message);
        }
    }
}
