/*
 * Shows thumbnails of one picture folder on a connected device and lets the user browse folders,
 * open pictures in a viewer, delete files, drag files out, and drop PC files in to copy them to
 * the device. Every navigation path works the same way: it updates current_folder, clears the
 * list, asks the parent MainWin for that folder's thumbnails through ProcessGetPathThumbnails,
 * sets thumbsLoading and shows the loading overlay. Each list item's Tag holds a bool, true for a
 * folder and false for a file. Copy events from the shared copy dialog reach the UI through
 * Invoke. ListViewNF is the list control, with double buffering and one notify message filtered
 * out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;
using System.Windows.Forms;


namespace TalvoVik
{
    public class PicturesView : UserControl
    {
        /// <summary>
        /// Main window, read by EnableLoadingInfoPic for pic_tab_cliked and the outlook bar
        /// buttons, so it must be set before that method first runs. Other handlers reach the same
        /// window through ParentForm instead.
        /// </summary>
        public MainWin m;

        /// <summary>
        /// Device path of the shown folder, always ending in a backslash, with "\" as the root.
        /// File paths are built by appending an item's text, and folder names are appended together
        /// with a trailing backslash.
        /// </summary>
        public string current_folder = string.Empty;
        /// <summary>
        /// Starts true; the toolbar handlers return early while it is set, and nothing in this
        /// class clears it.
        /// </summary>
        public bool thumbsLoading = true;
        public ImageList ThumbImageList;
        /// <summary>
        /// One copy dialog is created with the control and reused for every copy: it is shown and
        /// hidden, not recreated.
        /// </summary>
        CeCopyDialog copy_dlg = new CeCopyDialog();
        private TextBoxMarginCustomise pathComboIcon;

        /// <summary>
        /// These three delegates match ShowCopyDialog, HideDialog and UpdateProgress so they can be
        /// passed to Control.Invoke.
        /// </summary>
        public delegate void HideDialogDelegate();

        public delegate void ShowDialogDelegate();

        public delegate void UpdateProgressDelegate(string filename, string source_folder, string dest_folder, uint filesize, uint bytes_copied);

        /// <summary>
        /// InitializeComponent must run first because every later line uses designer controls. The
        /// field m is assigned just before the first EnableLoadingInfoPic call, which reads it.
        /// </summary>
        public PicturesView(MainWin mwin)
        {
            InitializeComponent();
            // Copy events from the dialog's copier drive ShowCopyDialog, UpdateProgress and
            // HideDialog below.
            copy_dlg.ce_copy.OnDataCopying += new CeCopy.OnCopyEventHandler(ce_copy_OnDataCopying);
            ThumbImageList = new ImageList();
            ThumbImageList.ImageSize = new Size(ClientHandler.THUMBPIC_WIDTH, ClientHandler.THUMBPIC_HEIGHT);
            ThumbImageList.ColorDepth = ColorDepth.Depth32Bit;
               ThumbListView.LargeImageList = ThumbImageList;
               // The folder string and the first combo entry are the same text, so
               // pathCombo_SelectedIndexChanged sees no change for this entry.
               current_folder = "\\My Documents\\My Pictures\\";
            pathCombo.Items.Add(@"\My Documents\My Pictures\");
            pathCombo.SelectedIndex = 0;
            // Attaches image 0 of imageList1 (keyed "folder.bmp") as an icon on the path combo.
            pathComboIcon = new TextBoxMarginCustomise();
            pathComboIcon.ImageList = imageList1;
            pathComboIcon.Icon = 0;
            pathComboIcon.Attach(pathCombo);

            m = mwin;
            EnableLoadingInfoPic(true);
        }

        /// <summary>
        /// Maps the three copy events onto dialog updates; any other event value is ignored. Invoke
        /// runs each delegate on the control's thread and blocks until it returns, so progress
        /// updates are applied in the order they arrive.
        /// </summary>
        void ce_copy_OnDataCopying(object o, CeFileCopyArg e)
        {
            switch (e.copy_event)
            {

                case CeCopyEvent.CopyStart:
                    ShowDialogDelegate InvokeShowCopyDialog = new ShowDialogDelegate(ShowCopyDialog);
                    this.Invoke(InvokeShowCopyDialog);
                    break;
                case CeCopyEvent.CopyInProgress:
                    UpdateProgressDelegate InvokeUpdateProgress = new UpdateProgressDelegate(UpdateProgress);
                    // The argument array follows the parameter order of UpdateProgressDelegate,
                    // and the values keep their uint types to match it.
                    this.Invoke(InvokeUpdateProgress, new Object[] {  e.filename, 
                                                                                  e.source_folder_path, 
                                                                                  e.dest_folder_path, 
                                                                                  e.filesize, 
                                                                                  e.bytes_copied} );
                    
                    break;
                case CeCopyEvent.CopyEnd:
                    HideDialogDelegate InvokeHideCopyDialog = new HideDialogDelegate(HideDialog);
                    this.Invoke(InvokeHideCopyDialog);
                    break;

            }
        }


        /// <summary>
        /// Shown modeless with this control as owner, so copying and its progress events carry on
        /// while it is open.
        /// </summary>
        public void ShowCopyDialog()
        {
            copy_dlg.Show(this);
        }

        public void UpdateProgress(string filename, string source_folder_path, string dest_folder_path, uint filesize, uint bytes_copied)
        {
            // Multiplying before dividing keeps the integer division from dropping to zero: 300 of
            // 1200 bytes gives 100 * 300 / 1200 = 25, while 300 / 1200 alone is 0. The product is
            // taken in 64 bits, as 100 times more than about 42 MB overflows 32; a zero-byte file
            // reports 100, which avoids dividing by zero.
            int per = filesize == 0 ? 100 : (int)(100UL * bytes_copied / filesize);
            copy_dlg.progressBar1.Value = per;
            copy_dlg.lblFileName.Text = filename;
            // Only the last segment of each path is shown, for example "C:\Photos\Trip" becomes
            // "Trip".
            copy_dlg.lblFromTo.Text = "From '" + Path.GetFileName(source_folder_path) + "' to '" + Path.GetFileName(dest_folder_path) + "'";
        }

        /// <summary>
        /// Resets the progress fields so the next copy starts from zero, then reloads the current
        /// folder so newly copied files appear in the list.
        /// </summary>
        public void HideDialog()
        {
            copy_dlg.progressBar1.Value = 0;
            copy_dlg.lblFileName.Text = "";
            copy_dlg.lblFromTo.Text = "";
            copy_dlg.Hide();

            MainWin mwin = this.ParentForm as MainWin;
            ThumbListView.Items.Clear();
            mwin.ProcessGetPathThumbnails(current_folder);
            thumbsLoading = true;
            EnableLoadingInfoPic(true);
        }

        /// <summary>
        /// Goes up one level; ignored while thumbnails load or at the root. For "\My Documents\My
        /// Pictures\" the trailing backslash is dropped, the last "\" is at index 13, and
        /// everything after it is removed, giving "\My Documents\". For "\Storage Card\" the last
        /// "\" is at index 0, giving "\".
        /// </summary>
        private void back_button_Click(object sender, EventArgs e)
        {
            if (thumbsLoading)
                return;
            if (current_folder == @"\")
                return;
            current_folder = current_folder.Remove(current_folder.Length - 1);
            int index = current_folder.LastIndexOf(@"\");
            current_folder = current_folder.Remove(index + 1, current_folder.Length - index - 1);
            ThumbListView.Items.Clear();
            MainWin mwin = this.ParentForm as MainWin;
            mwin.ProcessGetPathThumbnails(current_folder);
            pathCombo.Text = current_folder;
            thumbsLoading = true;
            EnableLoadingInfoPic(true);
        }

        /// <summary>
        /// True hides the list and shows the loading label, animation and Cancel button. It
        /// disables outlook bar buttons 0 to 4, 6 and 7 only when m.pic_tab_cliked is set. False
        /// reverses the controls and re-enables those buttons unconditionally; button 5 is never
        /// touched.
        /// </summary>
        public void EnableLoadingInfoPic(bool enabled)
        {
            if (enabled)
            {
                ThumbListView.Visible = false;
                LoadingLabel.Visible = true;
                LoadingPicBox.Visible = true;
                btnCancel.Visible = true;
                if (m.pic_tab_cliked)
                {
                    m.outlookBar1.Buttons[0].Enabled = false;
                    m.outlookBar1.Buttons[1].Enabled = false;
                    m.outlookBar1.Buttons[2].Enabled = false;
                    m.outlookBar1.Buttons[3].Enabled = false;
                    m.outlookBar1.Buttons[4].Enabled = false;
                    m.outlookBar1.Buttons[6].Enabled = false;
                    m.outlookBar1.Buttons[7].Enabled = false;
                }
                
            }
            else
            {
                ThumbListView.Visible = true;
                LoadingLabel.Visible = false;
                LoadingPicBox.Visible = false;
                btnCancel.Visible = false;

                m.outlookBar1.Buttons[0].Enabled = true;
                m.outlookBar1.Buttons[1].Enabled = true;
                m.outlookBar1.Buttons[2].Enabled = true;
                m.outlookBar1.Buttons[3].Enabled = true;
                m.outlookBar1.Buttons[4].Enabled = true;
                m.outlookBar1.Buttons[6].Enabled = true;
                m.outlookBar1.Buttons[7].Enabled = true;
            }
        }

        /// <summary>
        /// Left double-click on a folder navigates into it, or up for the ".." item, using the same
        /// trimming as back_button_Click. On a file it opens the picture viewer. The (bool) casts
        /// need every item's Tag to be a bool.
        /// </summary>
        private void ThumbListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (ThumbListView.SelectedItems.Count != 0)
                {
                    ListViewItem item = ThumbListView.SelectedItems[0];
                    if ((bool)item.Tag == true)
                    {
                        ThumbListView.Items.Clear();
                        if (item.Text != "..")
                        {
                            current_folder = current_folder + item.Text + "\\";
                        }
                        else
                        {
                            current_folder = current_folder.Remove(current_folder.Length - 1);
                            int index = current_folder.LastIndexOf(@"\");
                            current_folder = current_folder.Remove(index + 1, current_folder.Length - index - 1);
                        }

                        MainWin mwin = this.ParentForm as MainWin;
                        mwin.ProcessGetPathThumbnails(current_folder);
                        pathCombo.Text = current_folder;
                        // The handler is detached while the folder is added to the combo history,
                        // so changing the list cannot start a second load through
                        // pathCombo_SelectedIndexChanged. Each folder is added only once.
                        pathCombo.SelectedIndexChanged -= new EventHandler(pathCombo_SelectedIndexChanged);
                        if (pathCombo.Items.IndexOf(current_folder) == -1)
                            pathCombo.Items.Add(current_folder);
                        pathCombo.SelectedIndexChanged += new EventHandler(pathCombo_SelectedIndexChanged);

                        thumbsLoading = true;
                        EnableLoadingInfoPic(true);
                    }
                    else
                    {
                        // The viewer gets the full device path, the file name, and the names of
                        // all file items in list order for stepping between pictures.
                        string fileName = current_folder + item.Text;
                        PictureShowDialog psd = new PictureShowDialog();
                        psd._filename = fileName;
                        psd._pic_file_name = item.Text;
                        List<string> pic_names_array = new List<string>();

                        for (int i = 0; i < ThumbListView.Items.Count; i++)
                        {
                            if ((bool)ThumbListView.Items[i].Tag == false)
                                pic_names_array.Add(ThumbListView.Items[i].Text);
                        }
                        psd.pic_names_array = pic_names_array;
                        // Converts a list index to a position among files alone. With 3 folders,
                        // the file at index 5 becomes 2. This holds only when every folder item
                        // comes before the files.
                        psd.current_pic_index = item.Index - CountFolderItems();
                        psd.ShowDialog();
                        // A form shown with ShowDialog is not disposed on close, so it is disposed
                        // here.
                        psd.Dispose();
                    }
                }
            }
        }

        int CountFolderItems()
        {
            int f_count=0;

            foreach (ListViewItem item in ThumbListView.Items)
                if ((bool)item.Tag == true)
                    f_count++;

            return f_count;
        }

        /// <summary>
        /// Kept in a field so ThumbListView_QueryContinueDrag can update the same object during the
        /// drag.
        /// </summary>
        ShellDataObject dataObj;
        /// <summary>
        /// Starts a drag of the selected files as full device paths; folders are left out, and a
        /// selection of only folders starts no drag. DoDragDrop does not return until the drop ends
        /// or is cancelled.
        /// </summary>
        private void ThumbListView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            List<string> selectedFiles = new List<string>();
            foreach (ListViewItem item in ThumbListView.SelectedItems)
                if ((bool)item.Tag == false) // only copies out files, not folders
                    selectedFiles.Add(current_folder + item.Text);

            if (selectedFiles.Count == 0)
                return;
            
            dataObj = new ShellDataObject();
            dataObj.SetData(DataFormats.FileDrop, selectedFiles.ToArray());
            dataObj.SetData("InShellDragLoop", 1);
            ThumbListView.DoDragDrop(dataObj, DragDropEffects.Copy | DragDropEffects.Move);
        }

        /// <summary>
        /// A KeyState of 0 means every mouse button and modifier key has been released, so the drop
        /// goes ahead. The "InShellDragLoop" value is reset on the shared data object and a wait
        /// cursor is shown.
        /// </summary>
        private void ThumbListView_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.KeyState == 0)
            {
                dataObj.SetData("InShellDragLoop", 0);
                e.Action = DragAction.Drop;
                Cursor.Current = Cursors.WaitCursor;
            }
            else
                e.Action = DragAction.Continue;
        }

        /// <summary>
        /// Shows a cross cursor only while the target offers a move.
        /// </summary>
        private void ThumbListView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (e.Effect == DragDropEffects.Move)
            {
                Cursor.Current = Cursors.Cross;
            }
        }

        /// <summary>
        /// Every drag is treated as a copy. Clearing the selection matters because
        /// ThumbListView_DragDrop adds the first selected item's name to the destination, so with
        /// nothing selected the drop goes into current_folder.
        /// </summary>
        private void ThumbListView_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;

            foreach (ListViewItem item in ThumbListView.Items)
            {
                if (item.Selected == true)
                    item.Selected = false;
            }
        }


        /// <summary>
        /// Centres the loading controls in the control: a 240-pixel width and the 90-pixel label
        /// give x = 75. The animation sits 35 pixels below the vertical centre and Cancel 15 above
        /// it.
        /// </summary>
        private void PicturesView_Resize(object sender, EventArgs e)
        {
            int loading_label_x = (this.Width - LoadingLabel.Width) / 2;
            int pic_loc_x = (this.Width - LoadingPicBox.Width) / 2;
            int btncancel_loc_x = (this.Width - btnCancel.Width) / 2;
            int loading_label_y = (this.Height - LoadingLabel.Height) / 2;
            int pic_loc_y = (this.Height - LoadingPicBox.Height) / 2;

            LoadingLabel.Location = new Point(loading_label_x, loading_label_y);
            LoadingPicBox.Location = new Point(pic_loc_x, pic_loc_y + 35);
            btnCancel.Location = new Point(btncancel_loc_x, pic_loc_y - 15);
        }

        private void pathCombo_SelectionChangeCommitted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Context menu version of the double-click file branch: folders are ignored and the same
        /// name list and index are passed to the viewer.
        /// </summary>
        private void viewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ThumbListView.SelectedItems.Count == 0)
                return;

            ListViewItem item = ThumbListView.SelectedItems[0];
            if ((bool)item.Tag == true) // folders can't be viewed
                return;
            string fileName = current_folder + item.Text;
            PictureShowDialog psd = new PictureShowDialog();
            psd._filename = fileName;
            psd._pic_file_name = item.Text;
            List<string> pic_names_array = new List<string>();

          for (int i = 0; i < ThumbListView.Items.Count; i++)
            {
                if ((bool)ThumbListView.Items[i].Tag == false)
                    pic_names_array.Add(ThumbListView.Items[i].Text);
            }
            psd.pic_names_array = pic_names_array;
            psd.current_pic_index = item.Index - CountFolderItems();
            psd.ShowDialog();
            psd.Dispose();
        }

        /// <summary>
        /// After confirmation, deletes each selected file on the device and removes its item;
        /// selected folders are skipped.
        /// </summary>
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ThumbListView.SelectedItems.Count == 0)
                return;

            if (MessageBoxEx.Show(this, "Are you sure you want to delete selected item(s)", "mDesktop",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                foreach (ListViewItem item in ThumbListView.SelectedItems)
                {
                    if ((bool)item.Tag == false) // item is file not a folder
                    {
                        CeCopy.CeDeleteFile(current_folder + item.Text);
                        ThumbListView.Items.Remove(item);
                    }
                }
            }
        }

        /// <summary>
        /// Drops whose data object is this control's own ShellDataObject are ignored, so dragging
        /// thumbnails onto their own list does nothing. Only FileDrop data that is a string array
        /// is accepted.
        /// </summary>
        private void ThumbListView_DragDrop(object sender, DragEventArgs e)
        {
            string data = e.Data.GetType().ToString();
            if (data == "TalvoVik.ShellDataObject")
                return;
            /* Attempting to copy data from PC to mDesktop */
            if ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
            {
                Array FileDropDataArray = e.Data.GetData(DataFormats.FileDrop) as Array;
                string[] files = FileDropDataArray as string[];
                if (files == null)
                    return;

                string dest_path;
                // With a selected item, its name is appended to current_folder with no trailing
                // backslash; otherwise current_folder is the target.
                if (ThumbListView.SelectedItems.Count > 0)
                    dest_path = current_folder + ThumbListView.SelectedItems[0].Text;
                else
                    dest_path = current_folder;
                // Device paths start with "\", so one such path abandons the whole drop before
                // anything is copied.
                foreach (string file in files)
                    if (file.StartsWith(@"\"))
                        return; // can't copy device to device 
               
                copy_dlg.CopyItemsToDevice(files, dest_path);

            }
        }

        private void pathCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ParentForm is null while the constructor runs, which skips the load triggered by
            // setting SelectedIndex there. The other handlers set current_folder and then
            // pathCombo.Text, which selects a matching entry; that folder is already loading.
            if (ParentForm != null && pathCombo.SelectedItem.ToString() != current_folder)
            {
                ThumbListView.Items.Clear();
                current_folder = pathCombo.SelectedItem.ToString();
                MainWin mwin = this.ParentForm as MainWin;
                mwin.ProcessGetPathThumbnails(current_folder);
                thumbsLoading = true;
                EnableLoadingInfoPic(true);
            }
        }

        /// <summary>
        /// Jumps to the fixed storage card root. Setting pathCombo.Text after current_folder keeps
        /// the combo handler from loading the folder a second time.
        /// </summary>
        private void btnStoreCard_Click(object sender, EventArgs e)
        {
            if (thumbsLoading)
                return;
            current_folder = @"\Storage Card\";
            ThumbListView.Items.Clear();
            MainWin mwin = this.ParentForm as MainWin;
              mwin.ProcessGetPathThumbnails(current_folder);
              pathCombo.Text = current_folder;
            thumbsLoading = true;
            EnableLoadingInfoPic(true);

        }

        private void btnMyPictures_Click(object sender, EventArgs e)
        {
            if (thumbsLoading)
                return;
            current_folder = @"\My Documents\My Pictures\";
            ThumbListView.Items.Clear();
            MainWin mwin = this.ParentForm as MainWin;
            mwin.ProcessGetPathThumbnails(current_folder);
            pathCombo.Text = current_folder;
            thumbsLoading = true;
            EnableLoadingInfoPic(true);
        }

        /// <summary>
        /// Reloads the same folder; the combo text is rewritten, and current_folder stays
        /// unchanged.
        /// </summary>
        private void refresh_button_Click(object sender, EventArgs e)
        {
            if (thumbsLoading)
                return;
            ThumbListView.Items.Clear();
            MainWin mwin = this.ParentForm as MainWin;
            mwin.ProcessGetPathThumbnails(current_folder);
            pathCombo.Text = current_folder;
            thumbsLoading = true;
            EnableLoadingInfoPic(true);
        }

        /// <summary>
        /// Starts the device client at MainWin.mDesktopClientInstallPath with the "cancel_img_load"
        /// argument. A nonzero result means the process was created. This handler neither clears
        /// thumbsLoading nor hides the overlay.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            PROCESS_INFORMATION pi;
            pi = new PROCESS_INFORMATION();
            STARTUPINFO si;
            si = new STARTUPINFO();

            
            if (MainWin.CeCreateProcess(MainWin.mDesktopClientInstallPath, "cancel_img_load", IntPtr.Zero, IntPtr.Zero, 0, 0, IntPtr.Zero, IntPtr.Zero, ref si, out pi) != 0)
            {
                // Nothing here waits on the started client, so its process and thread handles
                // (device handles) are closed at once.
                CeCopy.CeCloseHandle(pi.hProcess);
                CeCopy.CeCloseHandle(pi.hThread);
            }
        }


        #region My Code
        /// <summary>
        /// Platform invoke declaration for the Win32 SendMessage function.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        static extern uint SendMessage(IntPtr hWnd, uint Msg, uint wParam, IntPtr lParam);
    
        #endregion

        /// <summary>
        /// Disposes the designer container, which owns the tooltip, imageList1 and the context
        /// menu, and then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Public so code outside this control can fill the thumbnail list.
        /// </summary>
        public ListViewNF ThumbListView;
        private System.Windows.Forms.ComboBox pathCombo;
        private System.Windows.Forms.ToolTip ButtonTip;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label LoadingLabel;
        private System.Windows.Forms.PictureBox LoadingPicBox;
        private System.Windows.Forms.ContextMenuStrip ThumbContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripButton toolStripButton3;
        private System.Windows.Forms.ToolStripButton toolStripButton4;

        /// <summary>
        /// Builds the designer controls. The list starts hidden, accepts drops, carries the View
        /// and Delete context menu, and has its drag and double-click handlers attached; the
        /// toolbar buttons map to storage card, My Pictures, refresh and up one level.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PicturesView));
            this.pathCombo = new System.Windows.Forms.ComboBox();
            this.ButtonTip = new System.Windows.Forms.ToolTip(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.LoadingLabel = new System.Windows.Forms.Label();
            this.ThumbContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnCancel = new System.Windows.Forms.Button();
            this.LoadingPicBox = new System.Windows.Forms.PictureBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.ThumbListView = new ListViewNF();
            this.ThumbContextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LoadingPicBox)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pathCombo
            // 
            this.pathCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pathCombo.DisplayMember = "Text";
            this.pathCombo.FormattingEnabled = true;
            this.pathCombo.Location = new System.Drawing.Point(48, 2);
            this.pathCombo.Name = "pathCombo";
            this.pathCombo.Size = new System.Drawing.Size(144, 21);
            this.pathCombo.TabIndex = 4;
            this.pathCombo.SelectedIndexChanged += new System.EventHandler(this.pathCombo_SelectedIndexChanged);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "folder.bmp");
            // 
            // LoadingLabel
            // 
            this.LoadingLabel.AutoSize = true;
            this.LoadingLabel.Location = new System.Drawing.Point(68, 180);
            this.LoadingLabel.Name = "LoadingLabel";
            this.LoadingLabel.Size = new System.Drawing.Size(90, 13);
            this.LoadingLabel.TabIndex = 7;
            this.LoadingLabel.Text = "Loading images...";
            // 
            // ThumbContextMenuStrip
            // 
            this.ThumbContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.ThumbContextMenuStrip.Name = "ThumbContextMenuStrip";
            this.ThumbContextMenuStrip.Size = new System.Drawing.Size(106, 48);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(105, 22);
            this.viewToolStripMenuItem.Text = "View";
            this.viewToolStripMenuItem.Click += new System.EventHandler(this.viewToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(105, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(84, 157);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(58, 20);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // LoadingPicBox
            // 
            this.LoadingPicBox.Image = global::TalvoVik.Properties.Resources.i_animated_loading_32_2;
            this.LoadingPicBox.Location = new System.Drawing.Point(91, 201);
            this.LoadingPicBox.Name = "LoadingPicBox";
            this.LoadingPicBox.Size = new System.Drawing.Size(42, 39);
            this.LoadingPicBox.TabIndex = 8;
            this.LoadingPicBox.TabStop = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripButton3,
            this.toolStripButton4});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(240, 25);
            this.toolStrip1.TabIndex = 13;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = global::TalvoVik.Properties.Resources.storecard;
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton1.Text = "toolStripButton1";
            this.toolStripButton1.ToolTipText = "Go To Storage Card";
            this.toolStripButton1.Click += new System.EventHandler(this.btnStoreCard_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = global::TalvoVik.Properties.Resources.thumbnail;
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton2.Text = "toolStripButton2";
            this.toolStripButton2.ToolTipText = "Go To My Pictures";
            this.toolStripButton2.Click += new System.EventHandler(this.btnMyPictures_Click);
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton3.Image = global::TalvoVik.Properties.Resources.refresh;
            this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton3.Text = "Refresh pictures";
            this.toolStripButton3.Click += new System.EventHandler(this.refresh_button_Click);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton4.Image = global::TalvoVik.Properties.Resources.uparrow;
            this.toolStripButton4.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton4.Text = "toolStripButton4";
            this.toolStripButton4.ToolTipText = "Up one level";
            this.toolStripButton4.Click += new System.EventHandler(this.back_button_Click);
            // 
            // ThumbListView
            // 
            this.ThumbListView.AllowDrop = true;
            this.ThumbListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ThumbListView.ContextMenuStrip = this.ThumbContextMenuStrip;
            this.ThumbListView.Location = new System.Drawing.Point(3, 26);
            this.ThumbListView.Name = "ThumbListView";
            this.ThumbListView.Size = new System.Drawing.Size(234, 340);
            this.ThumbListView.TabIndex = 0;
            this.ThumbListView.UseCompatibleStateImageBehavior = false;
            this.ThumbListView.Visible = false;
            this.ThumbListView.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.ThumbListView_QueryContinueDrag);
            this.ThumbListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ThumbListView_MouseDoubleClick);
            this.ThumbListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.ThumbListView_DragDrop);
            this.ThumbListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.ThumbListView_DragEnter);
            this.ThumbListView.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.ThumbListView_GiveFeedback);
            this.ThumbListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.ThumbListView_ItemDrag);
            // 
            // PicturesView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pathCombo);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.LoadingPicBox);
            this.Controls.Add(this.LoadingLabel);
            this.Controls.Add(this.ThumbListView);
            this.Name = "PicturesView";
            this.Size = new System.Drawing.Size(240, 369);
            this.Resize += new System.EventHandler(this.PicturesView_Resize);
            this.ThumbContextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.LoadingPicBox)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }

    // added class to restrict sending reflective notification message  
    public class ListViewNF : System.Windows.Forms.ListView
    {
        /// <summary>
        /// Double buffering and painting only in WM_PAINT reduce flicker as thumbnails arrive.
        /// EnableNotifyMessage is needed for OnNotifyMessage to be called.
        /// </summary>
        public ListViewNF() : base()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint |
                                    ControlStyles.OptimizedDoubleBuffer |
                                    ControlStyles.EnableNotifyMessage, true);
        }

        /// <summary>
        /// Passes every notified message to the base handler except message 0x14.
        /// </summary>
        protected override void OnNotifyMessage(Message m)
        {
            //Filter out the WM_ERASEBKGND message
            if (m.Msg != 0x14)
            {
                base.OnNotifyMessage(m);
            }
        }
    }

}
