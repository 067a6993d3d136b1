using System;
using System.Windows.Forms;

namespace TalvoVik
{
    // Thumbnails of the phone's pictures.
    public partial class MainWin
    {
        /// <summary>
        /// Called each time a panel is shown by its outlook button.
        /// </summary>
        private void OnPanelShown(int index)
        {
        }

        public void ProcessGetPathThumbnails(string path)
        {
        }

        public void UpdateThumbnailsPic(BMP_THUMBNAIL[] thumbs_array, IMG_FOLDER[] folder_array)
        {
        }
    }
}
