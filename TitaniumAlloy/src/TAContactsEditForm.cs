/*
 * Form for editing the contacts of a ContactsPanel, shown as a PanelList with a delete icon area
 * at the left of each row. When editMode is true the constructor fills the list from the panel. A
 * tap in the icon area asks to exclude a contact and removes it from both the list and the panel
 * at once, and Add runs two Pocket Outlook pickers and appends the choice to both. The Save item
 * only closes the form; the Closing handler then rebuilds the panel's contacts in the order the
 * list holds them. LayoutControls stacks the instruction label, a thin highlight bar and the list
 * down the screen's working area, at construction and on resize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.WindowsMobile.Forms;
using Microsoft.WindowsMobile.PocketOutlook;

namespace TitaniumAlloy
{
    class TAContactsEditForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem saveMenuItem;
        private System.Windows.Forms.MenuItem addMenuItem;
        private PanelList contactsList;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// When true, the constructor loads the panel's existing contacts into the list; when false
        /// the list starts empty.
        /// </summary>
        private bool editMode;
        /// <summary>
        /// Panel being edited; the delete and add paths change it immediately, and Closing rebuilds
        /// it from the list.
        /// </summary>
        private ContactsPanel contactsPanel;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.saveMenuItem = new System.Windows.Forms.MenuItem();
            this.addMenuItem = new System.Windows.Forms.MenuItem();
            this.contactsList = new TitaniumAlloy.PanelList();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.saveMenuItem);
            this.mainMenu1.MenuItems.Add(this.addMenuItem);
            // 
            // saveMenuItem
            // 
            this.saveMenuItem.Text = "sk1text";
            this.saveMenuItem.Click += new System.EventHandler(this.saveMenuItem_Click);
            // 
            // addMenuItem
            // 
            this.addMenuItem.Text = "sk2text";
            this.addMenuItem.Click += new System.EventHandler(this.addMenuItem_Click);
            // 
            // contactsList
            // 
            this.contactsList.Location = new System.Drawing.Point(0, 117);
            this.contactsList.Name = "contactsList";
            this.contactsList.Size = new System.Drawing.Size(480, 419);
            this.contactsList.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.Highlight;
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Location = new System.Drawing.Point(0, 51);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(480, 2);
            this.label2.Text = "label2";
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(480, 51);
            this.label1.Text = "instruction text";
            // 
            // TAContactsEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 536);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.contactsList);
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "TAContactsEditForm";
            this.Text = "TAContactsEditForm";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TAContactsEditForm_Closing);
            this.Resize += new System.EventHandler(this.TAContactsEditForm_Resize);
            this.ResumeLayout(false);

        }
        #endregion

        #region Constructor, Methods and Event Handlers
        /// <summary>
        /// Allow the "ContactsEdit" Settings form to open existing or new instances.
        /// Can be used to edit existing settings as well as to create new ones.
        /// </summary>
        /// <param name="editMode">Whether Settings called to edit existing ContactsPanel</param>
        /// <param name="contactsPanel">Contacts panel object</param>
        public TAContactsEditForm(bool editMode, ContactsPanel contactsPanel)
        {
            this.editMode = editMode;
            this.contactsPanel = contactsPanel;
            // Must run before the lines below, since it creates contactsList and label1, which
            // they use.
            InitializeComponent();

            // Replaces the placeholder soft-key and label texts set by InitializeComponent with
            // resource strings.
            InitializeText();

            this.contactsList.MouseDown += new System.Windows.Forms.MouseEventHandler(contactsList_MouseDown);
            this.contactsList.MouseMove += new System.Windows.Forms.MouseEventHandler(contactsList_MouseMove);
            this.contactsList.MouseUp += new System.Windows.Forms.MouseEventHandler(contactsList_MouseUp);

            this.contactsList.SetFavorite(Guid.NewGuid());

            // The icon set is chosen from the screen's vertical DPI: exactly Common.STANDARD_DPI
            // picks the _96 images, exactly 192 the _192 images, and any other value, such as 131,
            // the _128 images. The chosen icon's width also sets the delete hit area in
            // contactsList_MouseDown.
            int dpi = Common.GetDeviceCaps(IntPtr.Zero, Common.LOGPIXELSY);
            if (dpi == Common.STANDARD_DPI)
            {
                this.contactsList.DeleteIcon = Resources.Delete_96;
                this.contactsList.DeleteHighlightIcon = Resources.DeleteHighlight_96;
            }
            else if (dpi == 192)
            {
                this.contactsList.DeleteIcon = Resources.Delete_192;
                this.contactsList.DeleteHighlightIcon = Resources.DeleteHighlight_192;
            }
            else
            {
                this.contactsList.DeleteIcon = Resources.Delete_128;
                this.contactsList.DeleteHighlightIcon = Resources.DeleteHighlight_128;
            }

            if (editMode)
            {
                List<ContactsPanelPage> contacts = contactsPanel.GetContactsCollection();
                for (int i = 0; i < contacts.Count; i++)
                {
                    // Existing entries keep the panel's ItemId and ContactName and get Guid.Empty,
                    // while DoAdd gives new entries Guid.NewGuid(); Closing later matches list
                    // items back to the panel by this id.
                    contactsList.Items.Add(new PanelItem(contacts[i].ItemId, contacts[i].ContactName, 0, Guid.Empty, "", ""));
                }
            }

            // Lays out the controls now that label1 holds its final text, whose measured height
            // positions everything below it.
            LayoutControls();
        }

        /// <summary>
        /// Initialize text fields from resources
        /// </summary>
        private void InitializeText()
        {
            addMenuItem.Text = Resources.AddMenuItem;
            saveMenuItem.Text = Resources.SaveMenuItem;
            label1.Text = Resources.TAContactsEditFormInstruction;
        }

        #region PanelList Handlers

        /// <summary>
        /// On MouseUp end dragging items
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contactsList_MouseUp(object sender, MouseEventArgs e)
        {
            contactsList.HandleMouseUp(e.X, e.Y);
        }

        /// <summary>
        /// Drag items on MouseMove
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contactsList_MouseMove(object sender, MouseEventArgs e)
        {
            contactsList.HandleMouseMove(e.X, e.Y);
        }

        /// <summary>
        /// Excludes locations on MouseDown over delete icon or selects & ends edit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contactsList_MouseDown(object sender, MouseEventArgs e)
        {
            // The hit test uses twice the width of the icon loaded for this DPI. Taps left of that
            // bound go to the delete path.
            if (e.X > (contactsList.DeleteIcon.Width * 2)) // mouse down not over delete icon
            {
                // For example, with a 48-pixel-wide delete icon the bound is 96, so a tap at x =
                // 97 or more comes here and a tap at x = 96 or less takes the delete path.
                contactsList.HandleMouseDown(e.X, e.Y, true);
            }
            else
            {
                contactsList.HandleMouseDown(e.X, e.Y, false);
                // The tap first goes to HandleMouseDown with false, and the confirmation only
                // follows if the list then reports a selected item; the Yes/No box defaults to No,
                // and answering No leaves both list and panel unchanged.
                if (contactsList.HasSelectedItem())
                {
                    PanelItem selectedItem = (PanelItem)contactsList.SelectedItem;

                    DialogResult results = MessageBox.Show(String.Format(Resources.ExcludeConfirmationFormatString,
                        selectedItem.Name), Resources.Confirmation, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                    if (results == DialogResult.Yes)
                    {
                        contactsList.Items.Remove(selectedItem);
                        contactsList.Refresh();

                        // The panel is changed at once, not at close, and is keyed by the item's
                        // PanelName, the same value Closing compares with each contact's ItemId.
                        this.contactsPanel.RemoveContact(selectedItem.PanelName);
                    }
                }
            }
        }

        #endregion

        #region Menu Handlers
        private void addMenuItem_Click(object sender, EventArgs e)
        {
            DoAdd();
        }

        /// <summary>
        /// Let the user pick a contact and one of its properties, then add it to the panel and the list
        /// </summary>
        private void DoAdd()
        {
            // The first dialog picks only a contact, with the new-contact option hidden; the
            // second, seeded with that contact, picks one of its properties. Cancelling either
            // dialog adds nothing.
            ChooseContactDialog chooseContactDialog = new ChooseContactDialog();
            chooseContactDialog.HideNew = true;
            chooseContactDialog.RequiredProperties = new ContactProperty[] { ContactProperty.All };
            chooseContactDialog.ChooseContactOnly = true;

            if (DialogResult.OK == chooseContactDialog.ShowDialog())
            {
                Contact selectedContact = chooseContactDialog.SelectedContact;

                ChooseContactDialog chooseContactPropertyDialog = new ChooseContactDialog();
                chooseContactPropertyDialog.SelectedContact = selectedContact;
                chooseContactPropertyDialog.ChoosePropertyOnly = true;
                chooseContactPropertyDialog.RequiredProperties = new ContactProperty[] { ContactProperty.All };

                if (DialogResult.OK == chooseContactPropertyDialog.ShowDialog())
                {
                    // The id is the contact's ItemId as a string and the label comes from
                    // GetDisplayName for the chosen property; the property value is stored on the
                    // panel only, not on the list item.
                    this.contactsPanel.AddContact(selectedContact.ItemId.ToString(),
                        ContactsPanel.GetDisplayName(selectedContact, chooseContactPropertyDialog.SelectedProperty),
                        chooseContactPropertyDialog.SelectedPropertyValue);
                    contactsList.Items.Add(new PanelItem(selectedContact.ItemId.ToString(),
                        ContactsPanel.GetDisplayName(selectedContact, chooseContactPropertyDialog.SelectedProperty),
                        0, Guid.NewGuid(), "", ""));
                    contactsList.Refresh(0);
                }
            }
        }

        private void saveMenuItem_Click(object sender, EventArgs e)
        {
            // Saving happens in TAContactsEditForm_Closing, which runs on this Close and on any
            // other way the form closes.
            Close();
        }

        /// <summary>
        /// Rebuild the panel's contacts in the order they are shown in the list
        /// </summary>
        private void TAContactsEditForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Read before Clear, because the loop below looks up each list item's stored name and
            // phone in it.
            List<ContactsPanelPage> origContacts = this.contactsPanel.GetContactsCollection();
            contactsPanel.Clear();
            // Walks the list in display order, so the panel ends up in that order: a list showing
            // B then A over original contacts A, B yields B, A. A list item whose id matches no
            // remaining original contact is skipped.
            foreach (PanelItem pi in this.contactsList.Items)
            {
                ContactsPanelPage match = null;
                for (int i = 0; i < origContacts.Count; i++)
                {
                    if (pi.PanelName.Equals(origContacts[i].ItemId))
                    {
                        match = origContacts[i];
                        break;
                    }
                }
                if (match != null)
                {
                    this.contactsPanel.AddContact(match.ItemId, match.ContactName, match.Phone);
                    // Removing the used entry makes two list items with the same id take two
                    // different original entries in turn, rather than both copying the first.
                    origContacts.Remove(match);
                }
            }
        }

        #endregion

        /// <summary>
        /// Lays out all the controls, either called when the form is resized or when initialized
        /// </summary>
        private void TAContactsEditForm_Resize(object sender, EventArgs e)
        {
            LayoutControls();
        }

        private void LayoutControls()
        {
            // The Graphics object is needed only to measure label1's text against the working area
            // and is disposed right after.
            Graphics graphics = this.CreateGraphics();
            Rectangle w = Screen.PrimaryScreen.WorkingArea;

            label1.Height = Common.MeasureStringEx(graphics, label1.Text, label1.Font, w).Height;
            graphics.Dispose();
            label2.Top = label1.Top + label1.Height;
            contactsList.Top = label2.Top + label2.Height;
            // The list fills the height left between the highlight bar and the soft-key menu; for
            // example, with a 588-pixel working area, the list's top at 100 and a 52-pixel menu
            // height, the list is 588 - 100 - 52 = 436 pixels high.
            contactsList.Height = w.Height - contactsList.Top - SystemInformation.MenuHeight;

            // Widths follow the screen's working area, not the form's client size.
            label1.Width = w.Width;
            label2.Width = w.Width;
            contactsList.Width = w.Width;
        }

        #endregion

    }
}
