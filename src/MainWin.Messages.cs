using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TalvoVik
{
    // Messages: folders, sending and the new-SMS notice.
    public partial class MainWin
    {
        #region *** Private Members ***

        /// <summary>
        /// Set when the phone's Inbox and Sent Items have come; threads are built only from both.
        /// </summary>
        private bool sms_inbox_in, sms_sent_in;

        #endregion

        /// <summary>
        /// Fills the folder list of smsView1 that folder_type names ("Inbox", "Sent", "Drafts",
        /// "Outbox", "Deleted"); "All" refills every list, each message by its folder_name.
        /// </summary>
        public void UpdateSMSView(MAPI_MSG[] msg_array, String folder_type)
        {
            List<MAPI_MSG> messages = new List<MAPI_MSG>(msg_array);
            switch (folder_type)
            {
                case "Inbox":
                    smsView1.InboxMsgList = messages;
                    sms_inbox_in = true;
                    break;
                case "Sent":
                    smsView1.SentMsgList = messages;
                    sms_sent_in = true;
                    break;
                case "Drafts":
                    smsView1.DraftsMsgList = messages;
                    break;
                case "Outbox":
                    smsView1.OutboxMsgList = messages;
                    break;
                case "Deleted":
                    smsView1.DeletedMsgList = messages;
                    break;
                case "All":
                    smsView1.InboxMsgList = new List<MAPI_MSG>();
                    smsView1.SentMsgList = new List<MAPI_MSG>();
                    smsView1.DraftsMsgList = new List<MAPI_MSG>();
                    smsView1.OutboxMsgList = new List<MAPI_MSG>();
                    smsView1.DeletedMsgList = new List<MAPI_MSG>();
                    foreach (MAPI_MSG msg in messages)
                    {
                        List<MAPI_MSG> list = SmsFolderList(msg.folder_name);
                        if (list != null)
                            list.Add(msg);
                    }
                    sms_inbox_in = sms_sent_in = true;
                    break;
            }
            RedrawSmsView();
        }

        /// <summary>
        /// Puts a new or changed message into the list of its folder_name, in place of any
        /// message with the same oid (in whatever folder it was), and redraws.
        /// </summary>
        public void UpdateMapiSingleMsg(MAPI_MSG notifyMsg)
        {
            foreach (List<MAPI_MSG> folder in new List<MAPI_MSG>[] { smsView1.InboxMsgList, smsView1.SentMsgList,
                smsView1.DraftsMsgList, smsView1.OutboxMsgList, smsView1.DeletedMsgList })
            {
                folder.RemoveAll(m => m.oid == notifyMsg.oid);
            }
            List<MAPI_MSG> list = SmsFolderList(notifyMsg.folder_name);
            if (list != null)
                list.Add(notifyMsg);
            RedrawSmsView();
        }

        /// <summary>
        /// Asks the phone to send sms (MD_SMS_SENDSMS); its MD_SMS_SENDSMS_REPLY ends the sending.
        /// </summary>
        public void ProcessSms(MySms sms)
        {
            if (!connected)
            {
                UpdateSmsResult(false);
                return;
            }
            smsSending = true;
            smsView1.sendingSMSLabel.Visible = true;
            smsView1.sendingSMSPic.Visible = true;
            PutCommandInQueue(ClientHandler.MD_SMS_SENDSMS, StructToByteArray(sms));
        }

        /// <summary>
        /// Hides the sending signs and tells on the status line whether the SMS went.
        /// </summary>
        public void UpdateSmsResult(Boolean smssent)
        {
            smsView1.sendingSMSLabel.Visible = false;
            smsView1.sendingSMSPic.Visible = false;
            connectionStatusLabel.Text = smssent ? "SMS sent" : "The SMS was not sent";
        }

        public void ShowIncomingSMSDlg(NEW_SMS_ARRIVAL smsData)
        {
            new IncomingSmsDialog(smsData, this).Show(this);
        }

        /// <summary>
        /// Opens the messages panel on the Inbox thread of from_phone, ready for a reply.
        /// </summary>
        public void ShowSmsThread(string from_phone)
        {
            PressButton(2);
            smsView1.ShowReplyEvent();
            SelectSmsThread(delegate(string key)
            {
                return smsView1.threaded_sms_dict[key].Exists(m => m.from_phone == from_phone);
            });
            Activate();
        }

        /// <summary>
        /// The list of smsView1 for a message's folder_name, or null for another folder.
        /// </summary>
        private List<MAPI_MSG> SmsFolderList(string folder_name)
        {
            switch (folder_name)
            {
                case "Inbox": return smsView1.InboxMsgList;
                case "Sent Items": return smsView1.SentMsgList;
                case "Drafts": return smsView1.DraftsMsgList;
                case "Outbox": return smsView1.OutboxMsgList;
                case "Deleted Items": return smsView1.DeletedMsgList;
            }
            return null;
        }

        /// <summary>
        /// Once Inbox and Sent Items are in, rebuilds the threads and redraws the folder shown
        /// (the Inbox when none is chosen yet), keeping the selected thread selected, so a reply
        /// being typed still goes to its thread when another message comes.
        /// </summary>
        private void RedrawSmsView()
        {
            if (!sms_inbox_in || !sms_sent_in)
                return;
            string selected = null;
            if (smsView1.SMSListView.SelectedItems.Count > 0)
                selected = smsView1.SMSListView.SelectedItems[0].Tag as string;
            if (smsView1.FolderCombo.SelectedItem == null)
                smsView1.FolderCombo.SelectedIndex = 2; // Inbox
            smsView1.CreateThreadedSms();
            if (selected != null)
                SelectSmsThread(delegate(string key) { return key == selected; });
        }

        /// <summary>
        /// Selects the first Inbox thread row whose key matches, if another row is selected.
        /// </summary>
        private void SelectSmsThread(Predicate<string> match)
        {
            foreach (ListViewItem item in smsView1.SMSListView.Items)
            {
                if (item.Tag is string && match((string)item.Tag))
                {
                    if (!item.Selected)
                    {
                        smsView1.SMSListView.SelectedItems.Clear();
                        item.Selected = true;
                        item.EnsureVisible();
                    }
                    return;
                }
            }
        }
    }
}
