/*
 * Browses a connected mobile device's file system over RAPI, showing one folder at a time in a
 * details list view with shell icons, and copies files dropped onto it from the desktop to the
 * device through a copy dialog. The field current_folder holds the device folder being shown, and
 * navigation keeps it ending in a backslash. Each refresh clears the list and then calls
 * GetFileListFromDevice with current_folder plus "*.*"; the listing adds ".." based on
 * current_folder, so it must be set first. Every list item's Tag is a bool, true for folders and
 * "..", which double-click, drag-over and delete all test. Copy start, progress and end events
 * from the dialog's copier are run on the UI thread with Invoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using TalvoVik.Properties;

namespace TalvoVik
{
    public partial class CeBrowser : UserControl
    {
   
        #region Imports

            /// <summary>
            /// Picks small or large shell icons. Every call shown passes Small.
            /// </summary>
            private enum IconSize
            {
                Small,
                Large
            }

            #region WinCE

                /// <summary>
                /// Used once, to attach the system image list to the list view.
                /// </summary>
                [DllImport("user32.dll")]
                private static extern uint SendMessage(IntPtr hWnd, uint Msg, uint wParam, IntPtr lParam);

                /// <summary>
                /// With SHGFI_SYSICONINDEX this returns the system image list handle and fills
                /// iIcon with the entry's index in that list.
                /// </summary>
                [DllImport("shell32.dll")]
                public extern static IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

                /// <summary>
                /// Turns the two-part FILETIME into calendar fields for FormatDate.
                /// </summary>
                [DllImport("Kernel32.dll", SetLastError = true)]
                static extern bool FileTimeToSystemTime(ref FILETIME lpFileTime, out SYSTEMTIME lpSystemTime);


                /// <summary>
                /// Marshal.SizeOf of this struct is passed as cbSizeFileInfo, so the field order
                /// and the fixed string lengths must stay as they are.
                /// </summary>
                [StructLayout(LayoutKind.Sequential)]
                public struct SHFILEINFO
                {
                    public IntPtr hIcon;
                    public int iIcon;
                    public uint dwAttributes;

                    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
                    public string szDisplayName;
                    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
                    public string szTypeName;
                }

                /// <summary>
                /// Layout of each record in the array returned by CeFindAllFiles.
                /// GetFileListFromDevice steps from record to record by Marshal.SizeOf of this
                /// struct, so it must match the native record size exactly.
                /// </summary>
                [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
                public struct CE_FIND_DATA
                {
                    public int dwFileAttributes;
                    public FILETIME ftCreationTime;
                    public FILETIME ftLastAccessTime;
                    public FILETIME ftLastWriteTime;
                    public UInt32 nFileSizeHigh;
                    public UInt32 nFileSizeLow;
                    public UInt32 dwOID;

                    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
                    public string cFileName;
                }

                /// <summary>
                /// A 64-bit time value split into low and high 32-bit halves.
                /// </summary>
                [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
                public struct FILETIME
                {
                    public uint dwLowDateTime;
                    public uint dwHighDateTime;
                }

                /// <summary>
                /// Filled by FileTimeToSystemTime. FormatDate reads only Month, Day and Year.
                /// </summary>
                [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
                struct SYSTEMTIME
                {
                    public ushort Year;
                    public ushort Month;
                    public ushort DayOfWeek;
                    public ushort Day;
                    public ushort Hour;
                    public ushort Minute;
                    public ushort Second;
                    public ushort MilliSecond;
                }

            /// <summary>
            /// These SHGFI flags are ORed together in GetSystemImageListHandle and GetImageIndex.
            /// SHGFI_USEFILEATTRIBUTES makes the shell use the attributes passed in rather than
            /// look for a real file, so device-only names still get icons by their extension.
            /// </summary>
            private const uint SHGFI_ICON = 0x000000100;
            private const uint SHGFI_SYSICONINDEX = 0x4000;
            private const uint SHGFI_SMALLICON = 0x000000001;
            private const uint SHGFI_LARGEICON = 0x000000000;
            private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
            private const int FILE_ATTRIBUTE_NORMAL = 0x00000080;
            /// <summary>
            /// Also tested against dwFileAttributes of the device records, to tell folders from
            /// files.
            /// </summary>
            private const int FILE_ATTRIBUTE_DIRECTORY = 0x00000010;

            /// <summary>
            /// Select which CE_FIND_DATA fields CeFindAllFiles fills in; all four are combined in
            /// GetFileListFromDevice.
            /// </summary>
            public const int FAF_ATTRIBUTES = 0x00000001;
            public const int FAF_NAME = 0x00000080;
            public const int FAF_SIZE_LOW = 0x00000020;
            public const int FAF_LASTWRITE_TIME = 0x00000008;


            /// <summary>
            /// Sets the count and a pointer to a RAPI-allocated array of CE_FIND_DATA records,
            /// which must be released with CeRapiFreeBuffer.
            /// </summary>
            [DllImport("rapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            internal static extern int CeFindAllFiles(string szPath, int dwFlags, ref int lpdwFoundCount, ref IntPtr ppFindDataArray);

            [DllImport("rapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            internal static extern int CeRapiFreeBuffer(IntPtr buffer);

            #endregion

            #endregion

            #region Members
            /// <summary>
            /// The data object of the drag that started from this list. It is created in
            /// fileListView_ItemDrag and updated in fileListView_QueryContinueDrag.
            /// </summary>
            private ShellDataObject dataObj;
            /// <summary>
            /// One dialog is reused for every copy; its ce_copy events drive the show, progress and
            /// hide steps.
            /// </summary>
            private CeCopyDialog copy_dlg;
            private TextBoxMarginCustomise pathComboIcon;
            private ListViewColumnSorter lvwColumnSorter;
            #endregion

            public string current_folder;
            private string win_mobile_root = "\\";

            #region CeBrowser
            /// <summary>
            /// InitializeComponent must run first, because the image list swap and the sorter both
            /// need fileListView. The copy event is subscribed once here, for the control's
            /// lifetime.
            /// </summary>
            public CeBrowser()
            {
                InitializeComponent();

                // Once the list view holds the system image list, the indices from GetImageIndex
                // point at the right shell icons.
                SetSmallSystemImageList();

                // Shows entry 0 of imageList1 inside the path combo.
                pathComboIcon = new TextBoxMarginCustomise();
                pathComboIcon.ImageList = imageList1;
                pathComboIcon.Icon = 0;
                pathComboIcon.Attach(pathCombo);
                lvwColumnSorter = new ListViewColumnSorter(ref fileListView, false, new SortColumnTypes[1] { SortColumnTypes.FileBrowserType });
                lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
                copy_dlg = new CeCopyDialog();
                copy_dlg.ce_copy.OnDataCopying += new CeCopy.OnCopyEventHandler(ce_copy_OnDataCopying);
            }
            #endregion

            #region Delegate ( CeFileCopy )

            /// <summary>
            /// Invoke blocks until the delegate has run on the UI thread, so each dialog update is
            /// complete before the copier goes on.
            /// </summary>
            void ce_copy_OnDataCopying(object o, CeFileCopyArg e)
            {
                switch (e.copy_event)
                {
                    case CeCopyEvent.CopyStart:
                        ShowDialogDelegate show_dlg = new ShowDialogDelegate(ShowCopyDialog);
                        this.Invoke(show_dlg);
                    break;

                    case CeCopyEvent.CopyInProgress:
                        UpdateProgressDelegate copying = new UpdateProgressDelegate(UpdateProgress);
                        // The argument order must match UpdateProgressDelegate.
                        this.Invoke(copying, new object[] { e.filename, e.source_folder_path, e.dest_folder_path, e.filesize, e.bytes_copied });
                    break;

                    case CeCopyEvent.CopyEnd:
                        HideDialogDelegate hide_dlg = new HideDialogDelegate(HideDialog);
                        this.Invoke(hide_dlg);
                        break;
                }
            }
        #endregion

            #region Control Events and handlers
                /// <summary>
                /// If application has successfully connected to device via ActiveSync then retrieve contents of \
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void CeBrowser_Load(object sender, EventArgs e)
                {
                    // Starts at the device root; the path is also added as the first history entry
                    // in the combo.
                    current_folder = win_mobile_root;

                    GetFileListFromDevice(current_folder + "*.*");
                    pathCombo.Text = current_folder;
                    pathCombo.Items.Add(current_folder);
                }

                /// <summary>
                /// Doubleclick within the listview control, this will load the new directory contents
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void fileListView_DoubleClick(object sender, MouseEventArgs e)
                {
                    // Only a left double-click navigates.
                    if (e.Button != MouseButtons.Left)
                        return;

                    if (fileListView.SelectedItems.Count == 0)
                        return;

                    ListViewItem item = fileListView.SelectedItems[0];

                    // Only folders and ".." (Tag true) navigate; double-clicking a file does
                    // nothing.
                    if ((bool)item.Tag == true)
                    {

                        fileListView.Items.Clear();
                        // Going into a folder appends its name, e.g. "\Windows\" + "Fonts" gives
                        // "\Windows\Fonts\".
                        if(item.Text != "..")
                            current_folder += item.Text + @"\";
                        else
                        {
                            // Going up drops the trailing backslash, then everything after the
                            // last backslash. For example, "\Windows\Fonts\" becomes
                            // "\Windows\Fonts", the last backslash is at index 8, and Remove(9, 5)
                            // leaves "\Windows\".
                            current_folder = current_folder.Remove(current_folder.Length - 1);

                            int ind = current_folder.LastIndexOf(@"\");
                            current_folder = current_folder.Remove(ind + 1, current_folder.Length - ind - 1);
                        }
                        GetFileListFromDevice(current_folder + "*.*");
                        pathCombo.Text = current_folder;
                        // Each folder enters the combo history once.
                        if (pathCombo.Items.IndexOf(current_folder) == -1)
                            pathCombo.Items.Add(current_folder);
                    }
                }

                private void back_button_Click(object sender, EventArgs e)
                {
                    // At the root there is no parent, so the button does nothing.
                    if (current_folder == @"\")
                        return;

                    //Removed Trailing "\" character
                    current_folder = current_folder.Remove(current_folder.Length-1);

                    //Find the second to the last "\" and remove all after it
                    int ind = current_folder.LastIndexOf(@"\");
                    // Same trim as the ".." case, e.g. "\Storage Card\" becomes "\". Unlike a
                    // double-click, this path is not added to the combo history.
                    current_folder = current_folder.Remove(ind +1, current_folder.Length - ind -1);

                    fileListView.Items.Clear();
                    GetFileListFromDevice(current_folder + "*.*");
                    pathCombo.Text = current_folder;
                }

                /// <summary>
                /// Handles comboboxitemcollection event
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void pathCombo_SelectedIndexChanged(object sender, EventArgs e)
                {
                    // GetFileListFromDevice only appends, so the old entries are removed first.
                    fileListView.Items.Clear();
                    // current_folder is set first: the listing adds ".." by it.
                    current_folder = pathCombo.Text;
                    GetFileListFromDevice(pathCombo.Text + "*.*");
                }
            #endregion

            #region Listview events and handlers

                /// <summary>
                ///  Occurs when user clicks mouse button onto the listview.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void fileListView_ItemDrag(object sender, ItemDragEventArgs e)
                {
                    // Full device paths are built for each selected item. They start with a
                    // backslash, which is how fileListView_DragDrop recognises a drop that came
                    // from the device.
                    List<string> file_list = new List<string>();

                    foreach (ListViewItem item in fileListView.SelectedItems)
                        file_list.Add(current_folder + item.Text);

                    dataObj = new ShellDataObject();
                    dataObj.SetData(DataFormats.FileDrop, file_list.ToArray());
                    // Set to 1 for the drag and reset to 0 in fileListView_QueryContinueDrag when
                    // the drop happens.
                    dataObj.SetData("InShellDragLoop", 1);
                    // DoDragDrop returns only when the drag ends.
                    fileListView.DoDragDrop(dataObj, DragDropEffects.Move | DragDropEffects.Copy);    // Begin drag and drop
                }

                /// <summary>
                ///  In c# a listviewitem when moused over gets highlighted and setting the items selection to false has no effect.
                ///  This function ensures that no item is selected when mouseenter occurs so that a drop will occur instead of a 
                ///  listview do_doubleclick when user drops onto a folder item
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void fileListView_DragEnter(object sender, DragEventArgs e)
                {
                    // Entering the list always offers Copy. Clearing the selection means a drop
                    // target folder is chosen only by the highlight fileListView_DragOver makes.
                    e.Effect = System.Windows.Forms.DragDropEffects.Copy;

                    foreach (ListViewItem item in fileListView.Items)
                    {
                        if (item.Selected == true)
                            item.Selected = false;
                    }
                }

                /// <summary>
                /// Whenever a drop occurs it triggers this event, we want to make sure that the object that we retrieve
                /// is not a ShellDataObject which for god knows what reason WinForms decides is a good idea to trigger this func.
                /// When a legitimate file is dropped onto the form it will be a dataobject 
                /// that contains the cliboard list of file names, which is used in the call to CopyItemsToDevice. 
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void fileListView_DragDrop(object sender, DragEventArgs e)
                {
                    // A drop of this control's own ShellDataObject is ignored. The test compares
                    // the full type name as text, so renaming the class or its namespace would
                    // stop it matching.
                    string data_type = e.Data.GetType().ToString();
                    if (data_type == "TalvoVik.ShellDataObject")
                        return;

                    if ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
                    {
                        Array data = e.Data.GetData(DataFormats.FileDrop)as Array;
                        string[] file_arr = data as string[];
                        string dest_folder_path;
                        // Only files can be copied; a drop of other data, such as text, is ignored.
                        if (file_arr == null)
                            return;

                        // A folder highlighted by fileListView_DragOver is the target, with no
                        // trailing backslash (e.g. "\Windows\Fonts"); otherwise the files go to
                        // the current folder.
                        if (fileListView.SelectedItems.Count > 0)
                            dest_folder_path = current_folder + fileListView.SelectedItems[0].Text;
                        else
                            dest_folder_path = current_folder;

                        /* If File Started with a "\" it is a folder drop from the mobile device
                         * Let the normal listview.drag occur */
                        foreach (string file in file_arr)
                        {
                            // A path starting with a backslash is a device path, and one such path
                            // cancels the whole drop.
                            if (file.StartsWith(@"\"))
                                return;
                        }

                        // The copy runs in the dialog; progress comes back through
                        // ce_copy_OnDataCopying.
                        copy_dlg.CopyItemsToDevice(file_arr, dest_folder_path);
                    }
                }

                /// <summary>
                /// The folder that fileListView_DragOver highlighted last, kept so it can be
                /// unselected when the pointer moves off it.
                /// </summary>
                private ListViewItem last_selected_item = null;

                /// <summary>
                /// Handles mousehover event, highlights the item that the mouse is over if it is a 
                /// directory, since you wouldn't be able too see it due to the intricacies of c#
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void fileListView_DragOver(object sender, DragEventArgs e)
                {
                    // Drag events give screen coordinates, which GetItemAt cannot use directly.
                    Point point = fileListView.PointToClient(new Point(e.X, e.Y));
                    ListViewItem item = fileListView.GetItemAt(point.X, point.Y);

                    fileListView.Focus();
                    // When the pointer leaves the highlighted folder, or moves to empty space,
                    // that folder is unselected, so a drop there goes to the current folder.
                    if (last_selected_item != null && last_selected_item != item)
                        last_selected_item.Selected = false;

                    // Only folders are highlighted; a file under the pointer leaves nothing
                    // selected.
                    if (item != null && (bool)item.Tag == true)
                    {

                            item.Selected = true;
                            item.Focused = true;
                            last_selected_item = item;
                    }
                }

            #endregion

            #region ContextMenu Strip Function members
                private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
                {
                    if (fileListView.SelectedItems.Count == 0)
                        return;

                    // The list is cleared and reloaded only if the user confirms.
                    if (MessageBoxEx.Show(this, "Are you sure you want to delete selected item(s)", "mDesktop", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
                    {
                        foreach (ListViewItem item in fileListView.SelectedItems)
                        {
                            // Folders go through DeleteDirectory and files through CeDeleteFile,
                            // each with the path current_folder plus the item name.
                            if ((bool)item.Tag == true)
                                CeCopy.DeleteDirectory(current_folder + item.Text);
                            else
                                CeCopy.CeDeleteFile(current_folder + item.Text);
                        }

                        // Reloaded so the deleted entries disappear from the list.
                        fileListView.Items.Clear();
                        GetFileListFromDevice(current_folder + "*.*");
                    }
                }
            #endregion

            #region Drag and Drop tool members
                private void fileListView_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
                {
                    // A KeyState of 0 means no mouse button or modifier key is held, so the drag
                    // is ended with a drop.
                    if (e.KeyState == 0)
                    {
                        dataObj.SetData("InShellDragLoop", 0);
                        e.Action = DragAction.Drop;
                        Cursor.Current = Cursors.WaitCursor;
                    }
                    else
                        e.Action = DragAction.Continue;
                }

                private void fileListView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
                {
                    // Only the Move effect changes the cursor.
                    if (e.Effect == DragDropEffects.Move)
                        Cursor.Current = Cursors.Cross;
                }
             
            #endregion

            #region RAPI Dll imported functions

            /// <summary>
            /// cDirectory is a search pattern such as "\Windows\*.*". Items are appended without
            /// clearing, so every caller clears the list first. The ".." entry depends on
            /// current_folder, not on cDirectory.
            /// </summary>
            public string[] GetFileListFromDevice(string cDirectory)
            {
                this.Cursor = Cursors.WaitCursor;
                IntPtr retPtr = new IntPtr(0);
                int nCount = 0;

                // Requests attributes, name, last-write time and the low 32 bits of the size for
                // each entry.
                CeFindAllFiles(cDirectory, (FAF_ATTRIBUTES | FAF_NAME | FAF_LASTWRITE_TIME | FAF_SIZE_LOW), ref nCount, ref retPtr);

                if (nCount > 0)
                {
                    ArrayList lst = new ArrayList();
                    int nItems = nCount;
                    IntPtr ptr = retPtr;

                    // ".." is added before the entries, and Sort at the end puts the list in
                    // order.
                    if (current_folder != "\\")
                        fileListView.Items.Add("..", GetImageIndex("..", IconSize.Small, true)).Tag = true;
                    
                    for (; nItems > 0; nItems--)
                    {
                        // Reads the record at the current position in the native array.
                        CE_FIND_DATA fd = (CE_FIND_DATA)Marshal.PtrToStructure(ptr, typeof(CE_FIND_DATA));
                        int nIconIndex;

                        //if folder
                        if ((fd.dwFileAttributes & FILE_ATTRIBUTE_DIRECTORY) == FILE_ATTRIBUTE_DIRECTORY)
                        {
                            nIconIndex = GetImageIndex(fd.cFileName, IconSize.Small, true);
                            // Folder rows get no size or date columns.
                            ListViewItem f = fileListView.Items.Add(fd.cFileName, nIconIndex);
                            f.Tag = true;
                        }
                        else //else a file
                        {
                            nIconIndex = GetImageIndex(fd.cFileName, IconSize.Small, false);
                            ListViewItem f = fileListView.Items.Add(new ListViewItem(new string[] { fd.cFileName, FormatFileSize(fd.nFileSizeLow), FormatDate(fd.ftLastWriteTime) }, nIconIndex));
                            f.Tag = false;
                        }
                        // Moves to the next record by the managed struct size; with the Unicode
                        // layout this has to equal the native record size.
                        ptr = new IntPtr(ptr.ToInt64() + Marshal.SizeOf(fd));
                    }

                    // The whole array is freed once, after every record has been read.
                    CeRapiFreeBuffer(retPtr);
                    this.Cursor = Cursors.Arrow;
                    
                    fileListView.Sort();
                    return lst.ToArray(typeof(string)) as string[];
                }
                
                //this will display .. when directory is empty
                if (current_folder != "\\")
                {
                    // An empty folder still shows ".." so the user can go up.
                    fileListView.Items.Add("..", GetImageIndex("..", IconSize.Small, true)).Tag = true;
                }

                // The buffer is released on this path as well.
                CeRapiFreeBuffer(retPtr);
                this.Cursor = Cursors.Arrow;
                //else return a 0 length string array
                return new string[0];
            }

            /// <summary>
            /// Toggles a file size according to its total size; i.e. convert 1024 to 1k
            /// </summary>
            /// <param name="size"></param>
            /// <returns></returns>
            private string FormatFileSize(uint size)
            {
                // Picks a unit by size. For example, 500 gives "500B", 1536 gives 1.5 and "1.5K",
                // and 3145728 gives 3 and "3M"; the ".##" format drops trailing zeros and any
                // leading zero.
                string file_size = null;
                float fl_size = 0;

                if (size > 1048576) //megabytes
                {
                    fl_size = size / 1048576.0F;
                    file_size = fl_size.ToString(".##") + "M";
                }
                else if (1024 < size && size <= 1048576)    //kilobytes
                {
                    fl_size = size / 1024.0F;
                    file_size = fl_size.ToString(".##") + "K";
                }
                else if (size <= 1024)
                {
                    fl_size = (float)size;
                    file_size = fl_size.ToString() + "B";
                }
                return file_size;
            }

            /// <summary>
            /// Formats the date in Month/Day/Year style
            /// </summary>
            /// <param name="win32_date"></param>
            /// <returns></returns>
            private string FormatDate(FILETIME win32_date)
            {
                string file_date = null;
                SYSTEMTIME sys_time = new SYSTEMTIME();

                // No time-zone conversion is done here; the fields come straight from the
                // FILETIME.
                FileTimeToSystemTime(ref win32_date, out sys_time);

                // Month, day and year are joined with slashes and are not zero-padded.
                file_date = sys_time.Month + "/" + sys_time.Day + "/" + sys_time.Year;

                return file_date;
            }
            #endregion

            #region ShellOps

            /// <summary>
            /// Gets the small system image list and sends its handle to the list view with message
            /// 4099 and wParam 1, returning SendMessage's result unchanged.
            /// </summary>
            public uint SetSmallSystemImageList()
        {
            IntPtr hSysImgList = GetSystemImageListHandle(IconSize.Small);
            return SendMessage(fileListView.Handle, 4099, 1, hSysImgList);
        }

            private IntPtr GetSystemImageListHandle(IconSize size)
            {
                uint flags = SHGFI_SYSICONINDEX | SHGFI_USEFILEATTRIBUTES;

                if (size == IconSize.Small)
                    flags |= SHGFI_SMALLICON;
                else flags |= SHGFI_LARGEICON; 

                SHFILEINFO shFileInfo = new SHFILEINFO();
                uint cbFileInfo = (uint)Marshal.SizeOf(shFileInfo.GetType());

                // Because of SHGFI_USEFILEATTRIBUTES, the path only has to look like a path; the
                // call returns the image list handle.
                return SHGetFileInfo(@"c:\", FILE_ATTRIBUTE_NORMAL, ref shFileInfo, cbFileInfo, flags);
            }

            /// <summary>
            /// Returns the entry's index in the system image list, which is the list the
            /// constructor gave the list view. The folder attribute yields a folder icon, so ".."
            /// gets one too; files get an icon by extension.
            /// </summary>
            private int GetImageIndex(string file, IconSize size, bool isDirectory)
            {
                uint flags = SHGFI_SYSICONINDEX | SHGFI_USEFILEATTRIBUTES;

                if (size == IconSize.Small)
                    flags |= SHGFI_SMALLICON;
                else flags |= SHGFI_LARGEICON; 

                uint attributes;
                if (isDirectory == false)
                    attributes = FILE_ATTRIBUTE_NORMAL;
                else attributes = FILE_ATTRIBUTE_DIRECTORY;

                SHFILEINFO shFileInfo = new SHFILEINFO();

                SHGetFileInfo(file, attributes, ref shFileInfo, (uint)Marshal.SizeOf(shFileInfo), flags);

                return shFileInfo.iIcon;
            }
            #endregion

            #region Delegate Copy Functions
                /// <summary>
                /// Signatures passed to Invoke by ce_copy_OnDataCopying.
                /// </summary>
                public delegate void ShowDialogDelegate();
                public delegate void UpdateProgressDelegate(string filename, string source_folder, string dest_folder, uint filesize, uint bytes_copied);
                public delegate void HideDialogDelegate();


                /// <summary>
                /// Shows the copy dialog
                /// </summary>
                public void ShowCopyDialog()
                {
                    copy_dlg.Show(this);
                }

                /// <summary>
                /// Update copy dialog file progress bar
                /// </summary>
                /// <param name="filename">file name</param>
                /// <param name="source_folder_path"></param>
                /// <param name="dest_folder_path"></param>
                /// <param name="filesize">file size</param>
                /// <param name="bytes_copied">number of bytes copied</param>
                public void UpdateProgress(string filename, string source_folder_path, string dest_folder_path, uint filesize, uint bytes_copied)
                {
                    // Percent done, using 64-bit math so 100 times bytes_copied cannot overflow a
                    // uint. For example, 1024 of 4096 bytes gives 25. A zero-length file counts as
                    // 100.
                    int copy_percent = filesize == 0 ? 100 : (int)(100UL * bytes_copied / filesize);

                    copy_dlg.progressBar1.Value = copy_percent;
                    copy_dlg.lblFileName.Text = filename;
                    // Shows only the last folder name of each side, e.g. "\Windows\Fonts" gives
                    // "Fonts".
                    copy_dlg.lblFromTo.Text = "From '" + Path.GetFileName(source_folder_path) + "' to '" + dest_folder_path.Substring(dest_folder_path.LastIndexOf('\\') + 1) + "'";
                }

                /// <summary>
                /// Hides copy dialog
                /// </summary>
                public void HideDialog()
                {
                    // Resets the dialog for the next copy, then reloads the list so the copied
                    // files show up.
                    copy_dlg.progressBar1.Value = 0;
                    copy_dlg.lblFileName.Text = "";
                    copy_dlg.lblFromTo.Text = "";
                    copy_dlg.Hide();

                    fileListView.Items.Clear();
                    GetFileListFromDevice(current_folder + "*.*");
                }

                #endregion

                #region Tool Strip Event handling

                private void btnStoreCard_Click(object sender, EventArgs e)
                {
                    // Jumps straight to this device path. It is not added to the combo history.
                    current_folder = "\\Storage Card\\";
                    fileListView.Items.Clear();
                    GetFileListFromDevice(current_folder + "*.*");

                    pathCombo.Text = current_folder;
                }

                #endregion
    }
}
