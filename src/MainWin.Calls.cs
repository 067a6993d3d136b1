using System;
using System.Windows.Forms;

namespace TalvoVik
{
    // Contacts, dialling and the call dialogs.
    public partial class MainWin
    {
        public void UpdateContactList(MyContactPhoneList[] input)
        {
        }

        public void ProcessDial(string number)
        {
        }

        public void ShowIncomingCallDlg(CALLER_ID cid)
        {
        }

        public void HideIncomingCallDlg()
        {
        }

        public void ShowOutgoingCallDlg(CALLER_ID cid)
        {
        }

        public void HideOutgoingCallDlg()
        {
        }

        public void ShowTalkingDlg(CALLER_ID cid)
        {
        }

        public void HideTalkingDlg(STOP_TALKING_INFO close_info)
        {
        }

        public void ActiveCallCountChanged(CALL_COUNT_CHANGED call_count_info)
        {
        }

        public void OnHoldActivated(Int32 hold_enabled)
        {
        }

        public void OnSpeakerphoneActivated(Int32 speakerphone_enabled)
        {
        }
    }
}
