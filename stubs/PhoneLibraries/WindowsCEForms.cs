// Stand-in for the phone's Microsoft.WindowsCE.Forms library: a window message and the hidden
// message-only window. Nothing on this machine sends the phone's gesture messages to it.
using System;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;
    }

    public class MessageWindow : IDisposable
    {
        static int lastHandle = 0x10000;
        readonly IntPtr hwnd = new IntPtr(System.Threading.Interlocked.Increment(ref lastHandle));

        public IntPtr Hwnd
        {
            get { return hwnd; }
        }

        protected virtual void WndProc(ref Message m)
        {
        }

        public void Dispose()
        {
        }
    }
}
