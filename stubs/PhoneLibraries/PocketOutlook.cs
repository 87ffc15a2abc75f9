// Stand-in for the phone's Microsoft.WindowsMobile.PocketOutlook library: contacts read from the
// device's contact store, \windows\contacts.xml, whose <Contact> elements carry ItemId, the name
// fields, an optional Picture file (beside the store) and the phone numbers as attributes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public enum ContactProperty
    {
        All,
        AssistantTelephoneNumber,
        Business2TelephoneNumber,
        BusinessTelephoneNumber,
        CarTelephoneNumber,
        CompanyTelephoneNumber,
        Home2TelephoneNumber,
        HomeTelephoneNumber,
        MobileTelephoneNumber,
        PagerTelephoneNumber,
        RadioTelephoneNumber
    }

    public class ItemId
    {
        readonly int id;

        public ItemId(int id)
        {
            this.id = id;
        }

        public override string ToString()
        {
            return id.ToString();
        }

        public override bool Equals(object obj)
        {
            return obj is ItemId && ((ItemId)obj).id == id;
        }

        public override int GetHashCode()
        {
            return id;
        }
    }

    public class Contact
    {
        public static readonly string StorePath = "/windows/contacts.xml";

        readonly XmlElement entry;
        Bitmap picture;

        public Contact(ItemId itemId)
        {
            foreach (XmlElement e in Load())
            {
                if (e.GetAttribute("ItemId") == itemId.ToString())
                {
                    entry = e;
                    ItemId = itemId;
                    return;
                }
            }
            throw new ArgumentException("No contact with ItemId " + itemId);
        }

        Contact(XmlElement entry)
        {
            this.entry = entry;
            ItemId = new ItemId(int.Parse(entry.GetAttribute("ItemId")));
        }

        static List<XmlElement> Load()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(StorePath);
            List<XmlElement> list = new List<XmlElement>();
            foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("Contact"))
            {
                list.Add(e);
            }
            return list;
        }

        /// <summary>Every contact in the store, read once.</summary>
        internal static List<Contact> All()
        {
            return Load().ConvertAll(e => new Contact(e));
        }

        public ItemId ItemId { get; private set; }
        public string FirstName { get { return entry.GetAttribute("FirstName"); } }
        public string MiddleName { get { return entry.GetAttribute("MiddleName"); } }
        public string LastName { get { return entry.GetAttribute("LastName"); } }
        public string CompanyName { get { return entry.GetAttribute("CompanyName"); } }

        public Bitmap Picture
        {
            get
            {
                if (picture == null && entry.GetAttribute("Picture").Length > 0)
                {
                    picture = new Bitmap(Path.Combine(Path.GetDirectoryName(StorePath), entry.GetAttribute("Picture")));
                }
                return picture;
            }
        }

        /// <summary>The value of one phone property, empty when the contact has none.</summary>
        internal string this[ContactProperty property]
        {
            get { return entry.GetAttribute(property.ToString()); }
        }

        /// <summary>The phone properties that have a value, in the order of ContactProperty.</summary>
        internal List<ContactProperty> Numbers()
        {
            List<ContactProperty> numbers = new List<ContactProperty>();
            foreach (ContactProperty p in Enum.GetValues(typeof(ContactProperty)))
            {
                if (p != ContactProperty.All && this[p].Length > 0) numbers.Add(p);
            }
            return numbers;
        }

        internal string FileAs
        {
            get { return (FirstName + " " + LastName).Trim().Length > 0 ? (FirstName + " " + LastName).Trim() : CompanyName; }
        }

        /// <summary>Shows the contact's card: its name, company and numbers; OK closes it.</summary>
        public void ShowDialog()
        {
            List<string> rows = new List<string> { FileAs };
            if (CompanyName.Length > 0) rows.Add(CompanyName);
            foreach (ContactProperty p in Numbers()) rows.Add(p + ": " + this[p]);
            ShowList(FileAs, rows);
        }

        /// <summary>
        /// Shows the rows in a list with OK below it, as the phone's contact card and chooser do.
        /// Returns the row highlighted when OK was tapped, or -1.
        /// </summary>
        internal static int ShowList(string title, List<string> rows)
        {
            ListBox list = new ListBox();
            list.Dock = DockStyle.Fill;
            list.Items.AddRange(rows.ToArray());
            Button ok = new Button();
            ok.Text = "OK";
            ok.Dock = DockStyle.Bottom;
            ok.DialogResult = DialogResult.OK;
            using (Form form = new Form())
            {
                form.Text = title;
                form.ClientSize = new Size(480, 536);
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                return form.ShowDialog() == DialogResult.OK ? list.SelectedIndex : -1;
            }
        }
    }
}
