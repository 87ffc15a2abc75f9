// Stand-in for the phone's Microsoft.WindowsMobile.Forms library: the contact chooser. It lists the
// device's contacts (ChooseContactOnly) or the numbers of SelectedContact that have a value
// (ChoosePropertyOnly); OK takes the highlighted entry.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsMobile.PocketOutlook;

namespace Microsoft.WindowsMobile.Forms
{
    public class ChooseContactDialog
    {
        public bool HideNew { get; set; }
        public ContactProperty[] RequiredProperties { get; set; }
        public bool ChooseContactOnly { get; set; }
        public bool ChoosePropertyOnly { get; set; }
        public Contact SelectedContact { get; set; }
        public ContactProperty SelectedProperty { get; private set; }
        public string SelectedPropertyValue { get; private set; }

        public DialogResult ShowDialog()
        {
            List<Contact> contacts = null;
            List<ContactProperty> properties = null;
            ListBox list = new ListBox();
            list.Dock = DockStyle.Fill;
            if (ChoosePropertyOnly)
            {
                properties = SelectedContact.Numbers();
                foreach (ContactProperty p in properties) list.Items.Add(p + ": " + SelectedContact[p]);
            }
            else
            {
                contacts = Contact.All();
                foreach (Contact c in contacts) list.Items.Add(c.FileAs);
            }
            Button ok = new Button();
            ok.Text = "OK";
            ok.Dock = DockStyle.Bottom;
            ok.DialogResult = DialogResult.OK;
            using (Form form = new Form())
            {
                form.Text = ChoosePropertyOnly ? SelectedContact.FileAs : "Contacts";
                form.ClientSize = new Size(480, 536);
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                DialogResult result = form.ShowDialog();
                if (result != DialogResult.OK || list.SelectedIndex < 0)
                {
                    return DialogResult.Cancel;
                }
                if (ChoosePropertyOnly)
                {
                    SelectedProperty = properties[list.SelectedIndex];
                    SelectedPropertyValue = SelectedContact[SelectedProperty];
                }
                else
                {
                    SelectedContact = contacts[list.SelectedIndex];
                }
                return DialogResult.OK;
            }
        }
    }
}
