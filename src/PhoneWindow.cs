using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TalvoVik
{
    /// <summary>
    /// The phone panel: the contacts and a number to dial.
    /// </summary>
    public partial class PhoneWindow : UserControl
    {
        public List<MyContactPhoneList> contact_list = new List<MyContactPhoneList>();

        public PhoneWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lists contact_list, one row for each number of a contact (a contact without numbers
        /// gets one row with its name only).
        /// </summary>
        public void ShowContacts()
        {
            contactsListView.BeginUpdate();
            contactsListView.Items.Clear();
            foreach (MyContactPhoneList contact in contact_list)
            {
                int rows = contactsListView.Items.Count;
                AddNumber(contact.name, "Mobile", contact.mobile_phone);
                AddNumber(contact.name, "Home", contact.home_phone);
                AddNumber(contact.name, "Work", contact.work_phone);
                if (rows == contactsListView.Items.Count)
                    contactsListView.Items.Add(new ListViewItem(new string[] { contact.name, "", "" }));
            }
            contactsListView.EndUpdate();
        }

        private void AddNumber(string name, string kind, string number)
        {
            if (!string.IsNullOrEmpty(number))
                contactsListView.Items.Add(new ListViewItem(new string[] { name, kind, number }));
        }

        /// <summary>
        /// Choosing a contact's number puts it in the number box.
        /// </summary>
        private void contactsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (contactsListView.SelectedItems.Count > 0)
                numberTextBox.Text = contactsListView.SelectedItems[0].SubItems[2].Text;
        }

        private void dialButton_Click(object sender, EventArgs e)
        {
            MainWin parent_form = this.ParentForm as MainWin;
            if (parent_form != null)
                parent_form.ProcessDial(numberTextBox.Text);
        }
    }
}
