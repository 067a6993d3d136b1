using System;
using System.Windows.Forms;

namespace TalvoVik
{
    // Contacts, dialling and the call dialogs.
    public partial class MainWin
    {
        private IncomingCallDialog incomingCallDlg;
        private OutgoingCallDialog outgoingCallDlg;
        private TalkingDialog talkingDlg;

        public void UpdateContactList(MyContactPhoneList[] input)
        {
            phoneWindow1.contact_list.Clear();
            phoneWindow1.contact_list.AddRange(input);
            phoneWindow1.ShowContacts();
        }

        /// <summary>
        /// Asks the phone to call number: MD_CALL_NUMBER carries a CALLER_ID whose number is the
        /// number and whose name is empty. An empty number is not dialled.
        /// </summary>
        public void ProcessDial(string number)
        {
            if (number == null || number.Trim().Length == 0)
                return;
            CALLER_ID cid = new CALLER_ID();
            cid.name = "";
            cid.number = number.Trim();
            PutCommandInQueue(ClientHandler.MD_CALL_NUMBER, StructToByteArray(cid));
        }

        public void ShowIncomingCallDlg(CALLER_ID cid)
        {
            HideIncomingCallDlg();
            incomingCallDlg = new IncomingCallDialog(this, cid);
            incomingCallDlg.Show(this);
        }

        public void HideIncomingCallDlg()
        {
            CloseDialog(ref incomingCallDlg);
        }

        public void ShowOutgoingCallDlg(CALLER_ID cid)
        {
            HideOutgoingCallDlg();
            outgoingCallDlg = new OutgoingCallDialog(this, cid);
            outgoingCallDlg.Show(this);
        }

        public void HideOutgoingCallDlg()
        {
            CloseDialog(ref outgoingCallDlg);
        }

        /// <summary>
        /// Opens the talking dialog, or shows the new caller in the open one (the phone sends
        /// MD_PHONE_START_TALKING again when another line becomes the active call).
        /// </summary>
        public void ShowTalkingDlg(CALLER_ID cid)
        {
            if (talkingDlg != null && !talkingDlg.IsDisposed)
            {
                talkingDlg.SetCaller(cid);
                return;
            }
            talkingDlg = new TalkingDialog(this, cid);
            talkingDlg.Show(this);
        }

        /// <summary>
        /// Closes the talking dialog and tells in the status line whom the call was with and
        /// how long it lasted.
        /// </summary>
        public void HideTalkingDlg(STOP_TALKING_INFO close_info)
        {
            CloseDialog(ref talkingDlg);
            string who = string.IsNullOrEmpty(close_info.name) ? close_info.number : close_info.name;
            connectionStatusLabel.Text = string.Format("Call with {0} ended, {1}:{2:00}", who,
                close_info.duration / 60, close_info.duration % 60);
        }

        public void ActiveCallCountChanged(CALL_COUNT_CHANGED call_count_info)
        {
            if (talkingDlg != null && !talkingDlg.IsDisposed)
                talkingDlg.SetLines(call_count_info);
        }

        public void OnHoldActivated(Int32 hold_enabled)
        {
            if (talkingDlg != null && !talkingDlg.IsDisposed)
                talkingDlg.holdCheckBox.Checked = hold_enabled != 0;
        }

        public void OnSpeakerphoneActivated(Int32 speakerphone_enabled)
        {
            if (talkingDlg != null && !talkingDlg.IsDisposed)
                talkingDlg.speakerCheckBox.Checked = speakerphone_enabled != 0;
        }

        private static void CloseDialog<T>(ref T dialog) where T : Form
        {
            if (dialog != null && !dialog.IsDisposed)
                dialog.Close();
            dialog = null;
        }
    }
}
