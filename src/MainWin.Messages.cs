using System;
using System.Windows.Forms;

namespace TalvoVik
{
    // Messages: folders, sending and the new-SMS notice.
    public partial class MainWin
    {
        public void UpdateSMSView(MAPI_MSG[] msg_array, String folder_type)
        {
        }

        public void UpdateMapiSingleMsg(MAPI_MSG notifyMsg)
        {
        }

        public void ProcessSms(MySms sms)
        {
        }

        public void UpdateSmsResult(Boolean smssent)
        {
        }

        public void ShowIncomingSMSDlg(NEW_SMS_ARRIVAL smsData)
        {
        }
    }
}
