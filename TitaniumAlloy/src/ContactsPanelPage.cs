/*
 * Holds one contact's id, name and phone number as a panel page, and builds its tap and soft-key
 * actions, which run TitaniumAlloy.exe from the assembly's own folder.
 */
using System;
using System.IO;
using System.Reflection;
using TitaniumAlloyPlugin;

namespace TitaniumAlloy
{
    internal class ContactsPanelPage : BasePanelPage
    {
        /// <summary>
        /// clickAction appends the id after "TAContacts2 " and softKeyAction the phone after
        /// "TAContacts1 "; changing ItemId or Phone later does not rebuild them.
        /// </summary>
        public ContactsPanelPage(String id, String name, String phone)
        {
            this.contactName = name;
            this.itemId = id;
            this.phone = phone;

            string baseDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            clickAction = Path.Combine(baseDirectory, "TitaniumAlloy.exe") + ";TAContacts2 " + id;
            softKeyText = Resources.Call;
            softKeyAction = Path.Combine(baseDirectory, "TitaniumAlloy.exe") + ";TAContacts1 " + phone;
        }

        String contactName;
        String itemId;
        String phone;

        public string ContactName
        {
            get { return contactName; }
            set { contactName = value; }
        }

        public string ItemId
        {
            get { return itemId; }
            set { itemId = value; }
        }

        public string Phone
        {
            get { return phone; }
            set { phone = value; }
        }
    }
}
