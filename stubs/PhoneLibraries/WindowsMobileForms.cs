// Stand-in for the phone's Microsoft.WindowsMobile.Forms library: the contact chooser. It lists the
// device's contacts (ChooseContactOnly) or the numbers of SelectedContact that have a value
// (ChoosePropertyOnly); OK takes the highlighted entry.
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.WindowsMobile.PocketOutlook;

namespace Microsoft.WindowsMobile.Forms
{
    public class ChooseContactDialog
    {
        /// <summary>
        /// HideNew and RequiredProperties are never read in this stub, so every contact in the
        /// store is listed, unlike the phone's dialog, which limits the list to contacts holding
        /// the required properties.
        /// </summary>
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
            List<string> rows;
            if (ChoosePropertyOnly)
            {
                properties = SelectedContact.Numbers();
                rows = properties.ConvertAll(p => p + ": " + SelectedContact[p]);
            }
            else
            {
                contacts = Contact.All();
                rows = contacts.ConvertAll(c => c.FileAs);
            }
            int picked = Contact.ShowList(ChoosePropertyOnly ? SelectedContact.FileAs : "Contacts", rows);
            if (picked < 0)
            {
                return DialogResult.Cancel;
            }
            if (ChoosePropertyOnly)
            {
                SelectedProperty = properties[picked];
                SelectedPropertyValue = SelectedContact[SelectedProperty];
            }
            else
            {
                SelectedContact = contacts[picked];
            }
            return DialogResult.OK;
        }
    }
}
