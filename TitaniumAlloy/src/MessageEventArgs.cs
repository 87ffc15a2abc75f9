/*
 * Carries one window Message as event data, readable through Msg and fixed at construction.
 */
using System;
using Microsoft.WindowsCE.Forms;

namespace TitaniumAlloy
{
    class MessageEventArgs : EventArgs
    {
        Message smsg;

        public MessageEventArgs(Message msg)
        {
            smsg = msg;
        }

        public Message Msg
        {
            get { return smsg; }
        }
    }
}
