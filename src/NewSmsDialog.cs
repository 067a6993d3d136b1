/*
 * Lets the user pick a contact's mobile number or type a number, write up to 160 characters, and
 * hand the result to MainWin.ProcessSms. The constructor keeps only contacts that have a mobile
 * number. It adds each one to the list and to the combo box in the same pass, so item i of the
 * combo box and entry i of the list describe the same contact.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TalvoVik
{
    /// <summary>
    /// Writes a new SMS to a contact or a typed number.
    /// </summary>
    public class NewSmsDialog : Form
    {
        #region *** Private Members ***

        private MainWin m_main;
        /// <summary>
        /// The contacts with a mobile number, in the order of toCombo's items.
        /// </summary>
        private List<MyContactPhoneList> m_contacts = new List<MyContactPhoneList>();
        private ComboBox toCombo;
        private TextBox messageBox;
        private Label lblCharNum;

        #endregion

        public NewSmsDialog(List<MyContactPhoneList> contact_list, MainWin main)
        {
            m_main = main;
            InitializeComponent();
            if (contact_list != null)
            {
                foreach (MyContactPhoneList contact in contact_list)
                {
                    if (string.IsNullOrEmpty(contact.mobile_phone))
                        continue;
                    m_contacts.Add(contact);
                    toCombo.Items.Add(contact.name + " <" + contact.mobile_phone + ">");
                }
            }
        }

        private void InitializeComponent()
        {
            Label lblTo = new Label();
            lblTo.Text = "To (pick a contact or type a number):";
            lblTo.Location = new Point(8, 10);
            lblTo.AutoSize = true;

            toCombo = new ComboBox();
            toCombo.DropDownStyle = ComboBoxStyle.DropDown;
            toCombo.Location = new Point(8, 28);
            toCombo.Size = new Size(324, 21);

            Label lblText = new Label();
            lblText.Text = "Message:";
            lblText.Location = new Point(8, 58);
            lblText.AutoSize = true;

            lblCharNum = new Label();
            lblCharNum.Text = "160";
            lblCharNum.Location = new Point(292, 58);
            lblCharNum.Size = new Size(40, 16);
            lblCharNum.TextAlign = ContentAlignment.TopRight;

            // 160 characters, as SMSView counts them.
            messageBox = new TextBox();
            messageBox.Multiline = true;
            messageBox.MaxLength = 160;
            messageBox.ScrollBars = ScrollBars.Vertical;
            messageBox.Location = new Point(8, 76);
            messageBox.Size = new Size(324, 90);
            messageBox.TextChanged += delegate { lblCharNum.Text = (160 - messageBox.Text.Length).ToString(); };

            Button btnSend = new Button();
            btnSend.Text = "Send";
            btnSend.Location = new Point(176, 176);
            btnSend.Size = new Size(75, 23);
            btnSend.Click += new EventHandler(btnSend_Click);

            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(257, 176);
            btnCancel.Size = new Size(75, 23);

            Text = "New SMS";
            ClientSize = new Size(340, 208);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { lblTo, toCombo, lblText, lblCharNum, messageBox, btnSend, btnCancel });
        }

        /// <summary>
        /// Sends through MainWin.ProcessSms to the picked contact's mobile number or the typed
        /// number; an empty number or text is refused.
        /// </summary>
        private void btnSend_Click(object sender, EventArgs e)
        {
            MySms sms = default(MySms);
            // The current text is matched against the combo box items, and only an exact match
            // counts as a contact. Any other text, even part of a contact's entry, is sent to as a
            // raw number.
            int index = toCombo.Items.IndexOf(toCombo.Text);
            if (index >= 0)
            {
                sms.phone_num = m_contacts[index].mobile_phone;
                sms.to_name = m_contacts[index].name;
            }
            else
            {
                sms.phone_num = toCombo.Text.Trim();
                sms.to_name = sms.phone_num;
            }
            // A 120-character name is cut to its first 99 characters.
            if (sms.to_name.Length > 99)
            {
                sms.to_name = sms.to_name.Substring(0, 99);
            }
            sms.sms_message = messageBox.Text;

            // The number check comes first, so when both fields are empty the focus goes to the
            // recipient.
            if (sms.phone_num.Length == 0)
            {
                MessageBox.Show(this, "Pick a contact or type a number.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                toCombo.Focus();
                return;
            }
            if (sms.sms_message.Trim().Length == 0)
            {
                MessageBox.Show(this, "Write the message first.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                messageBox.Focus();
                return;
            }
            m_main.ProcessSms(sms);
            // The dialog reports OK only after both checks pass.
            DialogResult = DialogResult.OK;
        }
    }
}
