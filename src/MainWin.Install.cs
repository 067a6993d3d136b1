using System;

namespace TalvoVik
{
    // Favourites sent to the phone.
    public partial class MainWin
    {
        public void ProcessUrlLinkShortcut(URLLINK url)
        {
        }
    }
}
