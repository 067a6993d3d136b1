using System;

namespace TalvoVik
{
    // Favourites sent to the phone.
    public partial class MainWin
    {
        /// <summary>
        /// Queues the link and its title for the phone, which adds them to its favourites.
        /// </summary>
        public void ProcessUrlLinkShortcut(URLLINK url)
        {
            PutCommandInQueue(ClientHandler.MD_ADD_URL_LINK_TO_FAVORITES, StructToByteArray(url));
        }
    }
}
