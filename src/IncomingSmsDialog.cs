/*
 * Shows one arrived SMS in a small tool window with the sender, the text and two buttons. The
 * constructor keeps the message and the main window in fields because Reply needs both after
 * construction. Reply closes this window and then passes the sender's number to
 * MainWin.ShowSmsThread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalvoVik
{
    /// <summary>
    /// The non-modal notice of a newly arrived SMS: who sent what, with Reply, which opens the
    /// messages panel on the sender's thread.
    /// </summary>
    public class IncomingSmsDialog : Form
    {
        #region *** Private Members ***

        private MainWin m_main;
        private NEW_SMS_ARRIVAL m_sms;

        #endregion

        public IncomingSmsDialog(NEW_SMS_ARRIVAL smsData, MainWin main)
        {
            m_main = main;
            m_sms = smsData;

            Label lblFrom = new Label();
            // The name is shown only when it is present and differs from the number. A name "Ann"
            // with the number "555" gives "Ann (555)", while an empty name, or a name equal to the
            // number, gives just the number.
            lblFrom.Text = string.IsNullOrEmpty(smsData.from_name) || smsData.from_name == smsData.from_phone
                ? smsData.from_phone : smsData.from_name + " (" + smsData.from_phone + ")";
            lblFrom.Font = new Font(Font, FontStyle.Bold);
            lblFrom.Location = new Point(8, 8);
            lblFrom.Size = new Size(264, 16);

            TextBox msgText = new TextBox();
            msgText.Text = smsData.msgtext;
            msgText.Multiline = true;
            msgText.ReadOnly = true;
            // The text is read-only and out of the tab order, so keyboard focus lands on the
            // buttons.
            msgText.TabStop = false;
            msgText.ScrollBars = ScrollBars.Vertical;
            msgText.Location = new Point(8, 28);
            msgText.Size = new Size(264, 70);

            Button btnReply = new Button();
            btnReply.Text = "Reply";
            btnReply.Location = new Point(116, 106);
            btnReply.Size = new Size(75, 23);
            btnReply.Click += new EventHandler(btnReply_Click);

            Button btnClose = new Button();
            btnClose.Text = "Close";
            btnClose.Location = new Point(197, 106);
            btnClose.Size = new Size(75, 23);
            btnClose.Click += delegate { Close(); };

            Text = "New SMS";
            ClientSize = new Size(280, 137);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            // Enter replies and Escape closes.
            AcceptButton = btnReply;
            CancelButton = btnClose;
            Controls.AddRange(new Control[] { lblFrom, msgText, btnReply, btnClose });
        }

        private void btnReply_Click(object sender, EventArgs e)
        {
            Close();
            m_main.ShowSmsThread(m_sms.from_phone);
        }
    }
}
