using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalvoVik
{
    // The phone's screen, remote input, status and applications.
    public partial class MainWin
    {
        public void UpdateDeskPic(Bitmap picture)
        {
        }

        public void UpdateTitleBar(TITLE_BAR_INFO title_data)
        {
        }

        public void UpdateSystemInfo(MD_SYSTEM_INFO sys_info)
        {
        }

        public void UpdateDevInfo(DEV_INFO input)
        {
        }

        public void CreateMLinkTabs(MLINK_APP[] apps_array)
        {
        }

        public void OnConnectOk()
        {
        }
    }
}
