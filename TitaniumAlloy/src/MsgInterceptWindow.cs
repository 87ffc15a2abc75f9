/*
 * Receives window messages sent to a message window and raises a matching event for scroll,
 * owner-animate and status messages. Horizontal and vertical scroll share ScrollMsgEvent, and the
 * two custom codes are WM_USER and WM_USER + 1. Messages handled here are not passed on to
 * base.WndProc; every other message is.
 */
using System;
using Microsoft.WindowsCE.Forms;

namespace TitaniumAlloy
{
    /// <summary>
    /// Message window forwarding scroll, animation and status messages as events
    /// </summary>
    internal class MsgInterceptWindow : MessageWindow
    {
        public const int WM_HSCROLL = 276;
        public const int WM_OWNERANIMATE = 1024;
        public const int WM_STATUSMSG = 1025;
        public const int WM_VSCROLL = 277;

        public event EventHandler<MessageEventArgs> OwnerAnimateMsgEvent;
        public event EventHandler<MessageEventArgs> ScrollMsgEvent;
        public event EventHandler<MessageEventArgs> StatusMsgEvent;

        public MsgInterceptWindow()
        {
        }

        protected override void WndProc(ref Message msg)
        {
            MessageEventArgs args = new MessageEventArgs(msg);

            switch (msg.Msg)
            {
                case WM_HSCROLL:
                case WM_VSCROLL:
                    // Events are raised with a null sender, so handlers must take everything they
                    // need from the args.
                    if (ScrollMsgEvent != null)
                        ScrollMsgEvent(null, args);
                    break;
                case WM_OWNERANIMATE:
                    if (OwnerAnimateMsgEvent != null)
                        OwnerAnimateMsgEvent(null, args);
                    break;
                case WM_STATUSMSG:
                    if (StatusMsgEvent != null)
                        StatusMsgEvent(null, args);
                    break;
                default:
                    base.WndProc(ref msg);
                    break;
            }
        }
    }
}
