using System;
using System.Windows.Forms;

namespace TalvoVik
{
    // Thumbnails of the phone's pictures.
    public partial class MainWin
    {
        /// <summary>
        /// Set once the pictures panel has asked the phone for its first folder.
        /// </summary>
        private bool pictures_loaded;

        /// <summary>
        /// Called each time a panel is shown by its outlook button. The pictures button (5) loads
        /// the view's current folder the first time it is shown with a phone connected; without
        /// one the request would be dropped and the view would wait with the bar disabled.
        /// </summary>
        private void OnPanelShown(int index)
        {
            if (index != 5)
                return;
            pic_tab_cliked = true;
            if (pictures_loaded || !connected)
                return;
            pictures_loaded = true;
            ProcessGetPathThumbnails(picturesView1.current_folder);
            picturesView1.thumbsLoading = true;
            picturesView1.EnableLoadingInfoPic(true);
        }

        /// <summary>
        /// Asks the phone for the folders and thumbnails of a device folder. The payload is an
        /// IMG_FOLDER: the path as a fixed 260-character Unicode string. The phone answers with
        /// MD_PICTURES_THUMBNAIL_LIST, which ends in UpdateThumbnailsPic.
        /// </summary>
        public void ProcessGetPathThumbnails(string path)
        {
            IMG_FOLDER folder = new IMG_FOLDER();
            folder.folder_name = path;
            PutCommandInQueue(ClientHandler.MD_PICTURES_GET_THUMBNAIL_PATH, StructToByteArray(folder));
        }

        /// <summary>
        /// Fills the pictures list: "..", except at the root, and the folders first (Tag true),
        /// then the pictures with their thumbnails (Tag false); then ends the loading state.
        /// </summary>
        public void UpdateThumbnailsPic(BMP_THUMBNAIL[] thumbs_array, IMG_FOLDER[] folder_array)
        {
            PicturesView view = picturesView1;
            view.ThumbListView.BeginUpdate();
            view.ThumbListView.Items.Clear();
            view.ThumbImageList.Images.Clear();
            view.ThumbImageList.Images.Add(Properties.Resources.Folderthumb);

            if (view.current_folder != @"\")
                view.ThumbListView.Items.Add(new ListViewItem("..", 0)).Tag = true;
            foreach (IMG_FOLDER folder in folder_array)
                view.ThumbListView.Items.Add(new ListViewItem(folder.folder_name, 0)).Tag = true;
            foreach (BMP_THUMBNAIL thumb in thumbs_array)
            {
                view.ThumbImageList.Images.Add(thumb.thumbnail_bmp);
                view.ThumbListView.Items.Add(new ListViewItem(thumb.filename, view.ThumbImageList.Images.Count - 1)).Tag = false;
            }
            view.ThumbListView.EndUpdate();

            view.thumbsLoading = false;
            view.EnableLoadingInfoPic(false);
        }
    }
}
