/*
 * Copies files and whole folder trees between the desktop and a connected device, using RAPI calls
 * from rapi.dll for the device side and kernel32 calls for the local side. CopyToDevice and
 * CopyFromDevice hand a ThreadCopyParam to one of two BackgroundWorkers, whose DoWork walks each
 * source item, recursing into folders and streaming files in 100,000-byte chunks. Listeners get
 * progress through OnDataCopying: a CopyStart event, one CopyInProgress event per written chunk,
 * and a CopyEnd event, all raised on the worker thread. A from-device copy can also start a
 * separate thread running ShowInternalCopyDialog, which polls private fields that the copy loop
 * updates and sends cancellation back through CopyingCanceled. DeleteDirectory is a separate
 * static helper that empties and removes a device folder.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using System.Management;

using System.IO.Ports;

using System.Net.Sockets;
using System.Net.NetworkInformation;
using WFMessageBox = System.Windows.Forms.MessageBox;

namespace TalvoVik
{
    /// <summary>
    /// Holds one worker per direction, so a to-device copy and a from-device copy can run at the
    /// same time. A second request in the same direction is dropped while that direction's worker
    /// is busy.
    /// </summary>
    public class CeCopy
    {

        /// <summary>
        /// Win32 attribute, access and creation-disposition values, passed unchanged to both the
        /// kernel32 and the RAPI file calls below.
        /// </summary>
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        private const uint FILE_ATTRIBUTE_TEMPORARY = 0x00000100;
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint CREATE_NEW = 1;
        private const uint CREATE_ALWAYS = 2;
        private const uint OPEN_EXISTING = 3;
        /// <summary>
        /// Handle value the create and find calls return on failure; the code below compares
        /// handles against new IntPtr(-1).
        /// </summary>
        private const int INVALID_HANDLE_VALUE = -1;
        private const int ERROR_ALREADY_EXISTS = 183;
        /// <summary>
        /// Last-error code for a directory search that has passed its final entry; DeleteDirectory
        /// uses it to tell a finished search from a failed one.
        /// </summary>
        private const int ERROR_NO_MORE_FILES = 18;
        /// <summary>
        /// Character counts of the inline name buffers in the find-data structs.
        /// </summary>
        public const int MAX_PATH = 260;
        public const int MAX_ALTERNATE = 14;

        public delegate void OnCopyEventHandler(object o, CeFileCopyArg e);

        /// <summary>
        /// Raised through OnDataCopy from inside the copy worker, so handlers run off the UI thread
        /// and must marshal any control access themselves.
        /// </summary>
        public event OnCopyEventHandler OnDataCopying;

        #region Imports
        // CeCreateFile
        [DllImport("rapi.dll", CharSet = CharSet.Unicode)]
        public static extern System.IntPtr CeCreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, System.IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, System.IntPtr hTemplateFile);

        // CeReadFile
        [DllImport("rapi.dll", CharSet = CharSet.Unicode)]
        public static extern int CeReadFile(System.IntPtr hFile, Byte[] lpBuffer, UInt32 nNumberOfbytesToRead, out UInt32 lpNumberOfbytesRead, UInt32 lpOverlapped);

        // CeWriteFile
        [DllImport("rapi.dll", CharSet = CharSet.Unicode)]
        public static extern int CeWriteFile(System.IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint nNumberOfBytesWritten, uint lpOverlapped);

        // CeCreateDirectory
        [DllImport("rapi.dll", CharSet = CharSet.Unicode)]
        public static extern int CeCreateDirectory(string lpPathName, IntPtr lpSecurityAttributes);

        // CreateDirectory
        [DllImport("kernel32.dll")]
        public static extern int CreateDirectory(string
            lpPathName, IntPtr lpSecurityAttributes);

        //DeleteFile
        [DllImport("kernel32.dll", CharSet=CharSet.Unicode)]
        public static extern int DeleteFile(string lpFileName);

        //CeSizeFile
        [DllImport("rapi.dll")]
        public static extern UInt32 CeGetFileSize(IntPtr hFile, out UInt32 lpFileSizeHigh);

        // CeCloseHandle
        [DllImport("rapi.dll")]
        public static extern int CeCloseHandle(System.IntPtr hObject);

        // CeGetLastError
        [DllImport("rapi.dll")]
        public static extern int CeGetLastError();

        // GetLastError
        [DllImport("kernel32.dll")]
        public static extern int GetLastError();
        // CloseHandle
        [DllImport("kernel32.dll")]
        public static extern int CloseHandle(System.IntPtr hObject);

        // GetFileSize
        [DllImport("kernel32.dll")]
        public static extern uint GetFileSize(System.IntPtr hFile, out uint lpFileSizeHigh);
        
        // CreateFile
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern System.IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, uint SecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, int hTemplateFile);

        // ReadFile
        [DllImport("kernel32.dll")]
        static extern Int32 ReadFile(IntPtr hFile, Byte[] lpBuffer, UInt32 nNumberOfBytesToRead, out UInt32 lpNumberOfBytesRead, IntPtr lpOverlapped);

        // WriteFile
        [DllImport("kernel32.dll")]
        static extern int WriteFile(System.IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, System.IntPtr lpOverlapped);
        #endregion              


        /// <summary>
        /// Managed mirror of the RAPI CE_FIND_DATA record that CeFindFirstFile and CeFindNextFile
        /// fill. Sequential layout maps the fields byte for byte, so their order and sizes must
        /// stay as they are. cFileName is an inline buffer of MAX_PATH Unicode characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CE_FIND_DATA
        {
            public int dwFileAttributes;
            public FILETIME ftCreationTime;
            public FILETIME ftLastAccessTime;
            public FILETIME ftLastWriteTime;
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
            public uint dwOID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string cFileName;
        }

        /// <summary>
        /// Managed mirror of the Win32 WIN32_FIND_DATA record used by the local FindFirstFile and
        /// FindNextFile. Unlike CE_FIND_DATA, it has two reserved words where dwOID is and ends
        /// with the short alternate name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WIN32_FIND_DATA
        {
            public int dwFileAttributes;
            public FILETIME ftCreationTime;
            public FILETIME ftLastAccessTime;
            public FILETIME ftLastWriteTime;
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
            public uint dwReserved0;
            public uint dwReserved1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_ALTERNATE)]
            public string cAlternate;
        }

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindFirstFile(string lpFileName, out WIN32_FIND_DATA lpFindFileData);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern int FindNextFile(IntPtr hFindFile, out WIN32_FIND_DATA lpFindFileData);

        [DllImport("kernel32.dll")]
        public static extern int FindClose(IntPtr hFindFile);

        [DllImport("rapi.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr CeFindFirstFile(string lpFileName, out CE_FIND_DATA lpFindFileData);

        [DllImport("rapi.dll")]
        public static extern int CeFindNextFile(IntPtr handle, out CE_FIND_DATA lpFindFileData);

        [DllImport("rapi.dll")]
        public static extern int CeFindClose(IntPtr hFindFile);

        [DllImport("rapi.dll", CharSet = CharSet.Unicode)]
        public static extern int CeSetFileAttributes(string lpPathName, uint dwAttributes);
        [DllImport("rapi.dll", CharSet = CharSet.Unicode)]
        public static extern int CeDeleteFile(string lpPathName);
        [DllImport("rapi.dll", CharSet = CharSet.Unicode)]
        public static extern int CeRemoveDirectory(string lpPathName);

        /// <summary>
        /// The two 32-bit halves of a file time, laid out like the native FILETIME so that both
        /// find structs keep their native size.
        /// </summary>
        public struct FILETIME
        {
            public uint dwLowDateTime;
            public uint dwHighDateTime;
        }


        /// <summary>
        /// Deletes a device folder tree depth first. Each file is reset to normal attributes and
        /// deleted, each subfolder is handled by a recursive call, and then the emptied folder
        /// itself is reset and removed. Returns 0 when it finishes, or the RAPI last-error code
        /// when a file or this folder can't be reset or deleted. path must be a device path with no
        /// trailing backslash, because "\\*.*" and "\\" plus each entry name are appended to it.
        /// </summary>
        public static int DeleteDirectory(string path)
        {
             System.IntPtr handle;
             String tmpPathName = string.Empty;

            // Find the first file
            string tmpStr = path + "\\*.*";
            CE_FIND_DATA findData = new CE_FIND_DATA();
                handle = CeFindFirstFile(tmpStr, out findData);
            if (handle.ToInt32() != INVALID_HANDLE_VALUE)
            {
                do
                {
                    // Skips every entry whose name starts with a dot. This covers the "." and ".."
                    // entries that the search returns for the folder itself and its parent.
                    if (findData.cFileName[0] != '.')
                    {

                        // Build up our file path using the passed in
                        //  [path] and the file/foldername we just found:
                        tmpPathName = path + "\\" + findData.cFileName;

                        // A subfolder is emptied and removed by recursion before the search moves
                        // on to the next entry of this folder.
                        if ((findData.dwFileAttributes & FILE_ATTRIBUTE_DIRECTORY) == FILE_ATTRIBUTE_DIRECTORY)
                        {
                            // Is the entry a directory?
                            DeleteDirectory(tmpPathName);
                        }
                        else
                        {
                            // Else it must be a file.  Set the file attributes 
                            //  so we can delete it.
                            if (0 == CeSetFileAttributes(tmpPathName, FILE_ATTRIBUTE_NORMAL))
                            {
                                // The search handle is closed before the error is returned, so the
                                // open search isn't left behind.
                                int iSetError = CeGetLastError();
                                CeFindClose(handle);
                                return iSetError;
                            }

                            // Delete the file
                            if (0 == CeDeleteFile(tmpPathName))
                            {
                                // Same early exit as for the attribute call: close the search,
                                // then report the delete error.
                                int iDeleteError = CeGetLastError();
                                CeFindClose(handle);
                                return iDeleteError;
                            }
                        }
                    }

                    // Find the next entry until done
                }
                while (1 == CeFindNextFile(handle, out findData));

                // Close our find handle
                CeFindClose(handle);

                // Find out why we stopped file searching
                int iGetLastError = CeGetLastError();
                // A search that stops for any reason other than running out of entries is reported
                // as that error, and the folder stays in place.
                if (iGetLastError != ERROR_NO_MORE_FILES)
                {
                    return iGetLastError;
                }

                // Otherwise, no error deleting files, so remove the original dir
                // Set the file attributes of the directory first
                if (0 == CeSetFileAttributes(path, FILE_ATTRIBUTE_NORMAL))
                {
                    return CeGetLastError();
                }

                // Remove the directory
                if(0 == CeRemoveDirectory(path)) {
                    return CeGetLastError();
                }
            }
            else if (CeGetLastError() == ERROR_NO_MORE_FILES)
            {
                // A first search that finds nothing means the folder is already empty, so it is
                // removed directly. This path returns 0 whatever CeRemoveDirectory reports.
                CeRemoveDirectory(path);
            }

        return 0;
    }		// End of DeleteDirectory()

    /// <summary>
    /// Each worker runs CopyItemsToDevice or CopyItemsFromDevice and receives a ThreadCopyParam as
    /// its argument.
    /// </summary>
    public BackgroundWorker CopyToDeviceThread = new BackgroundWorker();
    public BackgroundWorker CopyFromDeviceThread = new BackgroundWorker();

    /// <summary>
    /// Carries one copy job to the worker thread: the items to copy, the folder each item's name is
    /// appended to, and whether the from-device copy shows its own progress dialog.
    /// </summary>
    public class ThreadCopyParam
    {
        public String[] source_items;
        public String dest;
        public bool showInternalCopyDlg;
        public ThreadCopyParam(String[] source, String _dest, bool _showInternalCopyDlg)
        {
            source_items = source;
            dest = _dest;
            showInternalCopyDlg = _showInternalCopyDlg;
        }
    }

    public CeCopy()
    {
        CopyToDeviceThread.DoWork += new DoWorkEventHandler(CopyToDeviceThread_DoWork);
        CopyFromDeviceThread.DoWork += new DoWorkEventHandler(CopyFromDeviceThread_DoWork);
        // Both workers accept CancelAsync; the internal copy dialog stops the from-device copy
        // through CopyingCanceled as well.
        CopyToDeviceThread.WorkerSupportsCancellation = true; 
        CopyFromDeviceThread.WorkerSupportsCancellation = true;
    }

    /// <summary>
    /// DoWork runs on a thread-pool thread, so the whole copy, including every OnDataCopying event,
    /// happens off the UI thread.
    /// </summary>
    void CopyToDeviceThread_DoWork(object sender, DoWorkEventArgs e)
    {
        CopyItemsToDevice(e.Argument);
    }

    void CopyFromDeviceThread_DoWork(object sender, DoWorkEventArgs e)
    {
        CopyItemsFromDevice(e.Argument);
    }

    /// <summary>
    /// Starts an asynchronous copy of local files and folders into the device folder dest and
    /// returns at once. While a to-device copy is still running the call does nothing, so the new
    /// request is lost, not queued. This direction never shows the internal dialog.
    /// </summary>
    public void CopyToDevice(String[] source_items, String dest)
    {
     
        if (CopyToDeviceThread.IsBusy)
        {
            return;
        }
        ThreadCopyParam param = new ThreadCopyParam(source_items, dest, false);
        CopyToDeviceThread.RunWorkerAsync(param);
    }

    /// <summary>
    /// Counterpart of CopyToDevice for device items copied into a local folder. showInternalDlg
    /// makes the worker open CeCopyDialog on a thread of its own. A call made while the worker is
    /// busy is also ignored.
    /// </summary>
    public void CopyFromDevice(String[] source_items, String dest, bool showInternalDlg)
    {
        if (CopyFromDeviceThread.IsBusy)
        {
            return;
        }
        ThreadCopyParam param = new ThreadCopyParam(source_items, dest, showInternalDlg);
        CopyFromDeviceThread.RunWorkerAsync(param);
    }

    /// <summary>
    /// Runs on the to-device worker. It raises CopyStart, copies each item to dest plus the item's
    /// file name (as a folder or as a file, chosen by IsItemDirectory), and raises CopyEnd even
    /// after a cancel. Example: the item "C:\\Data\\a.txt" with dest "\\Temp" lands at
    /// "\\Temp\\a.txt".
    /// </summary>
    private void CopyItemsToDevice(object param)
    {

        // param must be a ThreadCopyParam. Any other argument makes the as-cast yield null, and
        // the next line then throws.
        ThreadCopyParam copyparams = param as ThreadCopyParam;

        String[] source_items = copyparams.source_items;
        String dest = copyparams.dest;


        OnDataCopy(new CeFileCopyArg(CeCopyEvent.CopyStart, null, null, null, 0, 0,0));

        for (int i = 0; i < source_items.Length; ++i)
        {
            if (IsItemDirectory(source_items[i]))
            {
                XCopyFolderToDevice(source_items[i], dest + "\\" + System.IO.Path.GetFileName(source_items[i]));
            }
            else
            {
                CopyFileToDevice(Convert.ToString(source_items[i]), dest + "\\" + System.IO.Path.GetFileName(source_items[i]));
            }
            if (CopyToDeviceThread.CancellationPending)
            {
                break;
            }
        }

        OnDataCopy(new CeFileCopyArg(CeCopyEvent.CopyEnd, null, null, null, 0, 0,0));
    }

    /// <summary>
    /// Runs on the from-device worker. It clears the shared cancel and close flags, raises
    /// CopyStart, optionally starts the dialog thread, and copies each device item into dest. At
    /// the end it raises CopyEnd and sets CloseCopyDialog, which ends the dialog thread's loop.
    /// Either the dialog's cancel or CancelAsync stops the item loop.
    /// </summary>
    private void CopyItemsFromDevice(object param)
    {

        ThreadCopyParam copyparams = param as ThreadCopyParam;

        String[] source_items = copyparams.source_items;
        String dest = copyparams.dest;
        // A cancel or a dialog close from an earlier run must not end this one.
        CopyingCanceled = false;
        CloseCopyDialog = false;

        OnDataCopy(new CeFileCopyArg(CeCopyEvent.CopyStart, null, null, null, 0, 0, 0));
        // The dialog gets a separate thread, which creates it and pumps its messages, while this
        // worker thread keeps copying.
        if (copyparams.showInternalCopyDlg)
        {
            System.Threading.Thread th = new System.Threading.Thread(new System.Threading.ThreadStart(ShowInternalCopyDialog));
            th.Start();
        }

        for (int i = 0; i < source_items.Length; ++i)
        {
            // The name is cut at the last "\" of the device path: Path.GetFileName splits only at
            // the desktop's separator, which is "/" under Mono.
            string name = source_items[i].Substring(source_items[i].LastIndexOf('\\') + 1);
            if (IsItemDirectory(source_items[i]))
            {
                XCopyFolderFromDevice(source_items[i], dest + "\\" + name);
            }
            else
            {
                CopyFileFromDevice(Convert.ToString(source_items[i]), dest + "\\" + name);
            }

            if (CopyingCanceled || CopyFromDeviceThread.CancellationPending)
            {
                break;
            }
        }

        OnDataCopy(new CeFileCopyArg(CeCopyEvent.CopyEnd, null, null, null, 0, 0, 0));
        // This runs only after CopyEnd. Until then the dialog thread keeps polling, so the method
        // must reach this line for the dialog to close.
        CloseCopyDialog = true;
    }

    /// <summary>
    /// Progress of the current from-device file. CopyFileFromDevice writes these fields on the
    /// worker thread, and the dialog thread reads them on every pass.
    /// </summary>
    private uint copyBytesLeft = 0;
    private uint copyBytesCopied = 0;
    /// <summary>
    /// Set true by CopyItemsFromDevice when it finishes; the dialog thread's loop exits on it.
    /// </summary>
    private bool CloseCopyDialog = false;
    /// <summary>
    /// Runs on the thread that CopyItemsFromDevice starts. It shows CeCopyDialog and then loops
    /// until CloseCopyDialog becomes true. Each pass calls Application.DoEvents to process the
    /// dialog's messages and copies the shared progress fields into the labels and the bar.
    /// </summary>
    public void ShowInternalCopyDialog()
    {
        CeCopyDialog dlg = new CeCopyDialog();
        dlg.progressBar1.Style = ProgressBarStyle.Blocks;
        dlg.lblFileName.Text = "Copying files";
        dlg.Show();
        while(!CloseCopyDialog) 
        {
            Application.DoEvents();
            dlg.lblFileName.Text = copyFileName;
            dlg.lblFromTo.Text = "From '" + System.IO.Path.GetFileName(copySourceFolderPath) + "' to '" + System.IO.Path.GetFileName(copyDestFolderPath) + "'";
            // Percentage of the current file. For example, 250,000 bytes copied of a
            // 1,000,000-byte file gives 0.25 * 100 = 25. Before the first chunk of the first copy
            // the fields hold 0 and 1, which gives 0.
            int pre_progress = (int)(((float)(copyBytesCopied)/(float)copyFileSize)*100);
            dlg.progressBar1.Value = pre_progress;

            // The dialog's cancel is passed on through CopyingCanceled, which both the item loop
            // and the chunk loop test. The dialog itself stays open until the worker sets
            // CloseCopyDialog.
            if (dlg.CancellationPending)
            {
                CopyingCanceled = true;
            }
        }
        dlg.Hide();
    }

    /// <summary>
    /// Set by the dialog thread and cleared at the start of each from-device run; only the
    /// from-device loops read it.
    /// </summary>
    private bool CopyingCanceled = false;
    /// <summary>
    /// Tells folders from files by the attribute bits that a find on the path itself returns. A
    /// path starting with "\\" is checked on the device through RAPI; anything else, such as
    /// "C:\\Data", is looked up locally. The find handle only serves to fill the record and is
    /// closed straight away.
    /// </summary>
    private bool IsItemDirectory(String copy_item)
    {
        if (copy_item.StartsWith("\\"))
        {
            // Device directory
            CE_FIND_DATA fileData = new CE_FIND_DATA();
                System.IntPtr fileHandle = CeFindFirstFile(copy_item, out fileData);
            CeFindClose(fileHandle);
            if ((fileData.dwFileAttributes & FILE_ATTRIBUTE_DIRECTORY) == FILE_ATTRIBUTE_DIRECTORY)
            {
                return true;
            }
            return false;
         
        }
        else
        {
            // Local directory
            WIN32_FIND_DATA fileData = new WIN32_FIND_DATA();

            System.IntPtr fileHandle = FindFirstFile(copy_item, out fileData);
            FindClose(fileHandle);

            if ((fileData.dwFileAttributes & FILE_ATTRIBUTE_DIRECTORY) == FILE_ATTRIBUTE_DIRECTORY)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Streams one local file to a device path in 100,000-byte chunks. An existing destination is
    /// deleted and recreated, and each written chunk raises a CopyInProgress event with the running
    /// totals. A failed write shows a message box and ends only this file, keeping what was already
    /// written. If either file can't be opened, the method returns with no event and no message.
    /// Example: a 250,000-byte file is read as 100,000, 100,000 and 50,000 bytes, reporting
    /// 150,000, 50,000 and 0 bytes left; the next read returns 0 bytes and ends the loop.
    /// </summary>
    private void CopyFileToDevice(String source_file, String dest_file)
    {
        System.IntPtr dest_file_handle, source_file_handle;
        int BUFFER_SIZE = (100*1000);

        
            source_file_handle = CreateFile(source_file, GENERIC_READ, 0, 0, OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL, 0);

            if (source_file_handle != new IntPtr(INVALID_HANDLE_VALUE))
            {
                
                // The delete's result is ignored, so it doesn't matter if the destination doesn't
                // exist yet.
                CeDeleteFile(dest_file);
                dest_file_handle = CeCreateFile(dest_file, GENERIC_WRITE, 0, IntPtr.Zero, CREATE_ALWAYS, FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);

                if (dest_file_handle != new IntPtr(INVALID_HANDLE_VALUE))
                {
                    uint nToCopy, nNumberOfBytesRead, nNumberOfBytesWritten;
                    Byte[] buffer = new Byte[BUFFER_SIZE];
                    uint nFileSizeHigh = 0;
                    // This size is the total in every progress event for this file.
                    nToCopy = GetFileSize(source_file_handle, out nFileSizeHigh);

                    String filename = System.IO.Path.GetFileName(source_file);
                    String source_folderpath = System.IO.Path.GetDirectoryName(source_file);

                    // The device path is cut at its last "\", which Path.GetDirectoryName doesn't
                    // take for a separator under Mono.
                    String dest_folderpath = dest_file.Substring(0, dest_file.LastIndexOf('\\')).TrimEnd('\\');
                    uint bytes_copied = 0;
                    // The loop ends when a read fails or returns zero bytes at end of file, or when a
                    // write fails.
                    while ((ReadFile(source_file_handle, buffer, (uint)buffer.Length, out nNumberOfBytesRead, IntPtr.Zero) > 0) && (nNumberOfBytesRead > 0))
                        {
                            if (CeWriteFile(dest_file_handle, buffer, nNumberOfBytesRead, out nNumberOfBytesWritten, 0) == 0)
                            {
                                WFMessageBox.Show("Copying " + filename + " to the device failed (error " + CeGetLastError() + ").", "mDesktop", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                            }
                            bytes_copied += nNumberOfBytesWritten;
                            OnDataCopy(new CeFileCopyArg(CeCopyEvent.CopyInProgress, filename, source_folderpath, dest_folderpath, nToCopy, nToCopy - bytes_copied, bytes_copied));
                            // A cancel stops after the current chunk; the partial device file is
                            // closed and kept.
                            if (CopyToDeviceThread.CancellationPending)
                            {
                                break;
                            }
                        }
                    CeCloseHandle(dest_file_handle);
                }
                CloseHandle(source_file_handle);
            }
    }

    /// <summary>
    /// Mirror of CopyFileToDevice that reads from the device and writes locally. Besides raising
    /// the events, each chunk also updates the fields that ShowInternalCopyDialog polls. After
    /// every chunk it checks both the dialog's cancel flag and the worker's cancellation.
    /// </summary>
    private void CopyFileFromDevice(String source_file, String dest_file)
    {
        IntPtr dest_file_handle, source_file_handle;
        int BUFFER_SIZE = (100*1000);

       
            source_file_handle = CeCreateFile(source_file, GENERIC_READ, 0, IntPtr.Zero, OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);
            if (source_file_handle != new IntPtr(INVALID_HANDLE_VALUE))
            {
                
                DeleteFile(dest_file);
                dest_file_handle = CreateFile(dest_file, GENERIC_WRITE, 0, 0, CREATE_ALWAYS, FILE_ATTRIBUTE_NORMAL, 0);
                if (dest_file_handle != new IntPtr(INVALID_HANDLE_VALUE))
                {

                    uint nToCopy, nNumberOfBytesRead, nNumberOfBytesWritten;
                    byte[] buffer = new byte[BUFFER_SIZE];
                    uint nFileSizeHigh = 0;
                    nToCopy = CeGetFileSize(source_file_handle, out nFileSizeHigh);

                    String filename = System.IO.Path.GetFileName(source_file);

                    String source_folderpath = System.IO.Path.GetDirectoryName(source_file);

                    // The local destination is a desktop path, so Path.GetDirectoryName splits it
                    // correctly.
                    String dest_folderpath = System.IO.Path.GetDirectoryName(dest_file);
                    uint bytes_copied = 0;
                    while ((CeReadFile(source_file_handle, buffer, (uint)buffer.Length, out nNumberOfBytesRead, 0) > 0) && (nNumberOfBytesRead > 0))
                    {
                        if (WriteFile(dest_file_handle, buffer, nNumberOfBytesRead, out nNumberOfBytesWritten, IntPtr.Zero) == 0)
                        {
                            WFMessageBox.Show("Copying " + filename + " from the device failed (error " + GetLastError() + ").", "mDesktop", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                        bytes_copied += nNumberOfBytesWritten;
                        OnDataCopy(new CeFileCopyArg(CeCopyEvent.CopyInProgress, filename, source_folderpath, dest_folderpath, nToCopy, nToCopy - bytes_copied, bytes_copied));

                        copyFileName = filename;
                        copySourceFolderPath = source_folderpath;
                        // The dialog's "to" label shows the file name of this value, which is the
                        // whole string, so the label reads "Desktop computer" rather than the real
                        // local folder.
                        copyDestFolderPath = "Desktop computer";
                        copyFileSize = nToCopy;
                        copyBytesLeft = nToCopy - bytes_copied;
                        copyBytesCopied = bytes_copied;

                        if (CopyingCanceled || CopyFromDeviceThread.CancellationPending)
                        {
                          break;
                        }
                    }
                    CloseHandle(dest_file_handle);     
                }
                CeCloseHandle(source_file_handle);
            }

    }

    /// <summary>
    /// Also shared with the dialog thread. copyFileSize starts at 1, so the dialog's first
    /// percentage divides by a nonzero size.
    /// </summary>
    private String copyFileName = "";
    private String copySourceFolderPath = "";
    private String copyDestFolderPath = "";
    private uint copyFileSize = 1;

    /// <summary>
    /// Copies a local folder tree to the device depth first. It creates dest_folder on the device,
    /// then enumerates source_folder\\*.*, recursing into each subfolder whose name doesn't start
    /// with a dot and copying every file with CopyFileToDevice. A failed create doesn't stop the
    /// walk, so copying into an existing device folder still proceeds. If the source can't be
    /// enumerated, the method returns after the create.
    /// </summary>
    private void XCopyFolderToDevice(String source_folder, String dest_folder)
    {
        IntPtr findHandle;
        String strDir;
        String file_to_copy_from;
        String file_to_copy_to;
        int FindNextFileReturnVal = 1;

        strDir = source_folder;
        strDir += @"\*.*";

       
        int devcreatedir = CeCreateDirectory(dest_folder, new IntPtr());
        if (devcreatedir == 0)
        {
            int lastError = CeGetLastError();
        }

        WIN32_FIND_DATA findData;
        findHandle = FindFirstFile(strDir, out findData);

        if (findHandle == new IntPtr(INVALID_HANDLE_VALUE))
        {
            return;
        }

        do
        {
            // The dot test applies only to folders, skipping "." and ".."; files whose names start
            // with a dot are still copied.
            if ((findData.dwFileAttributes & FILE_ATTRIBUTE_DIRECTORY) == FILE_ATTRIBUTE_DIRECTORY)
            {
                if (findData.cFileName[0] != '.')
                {
                    file_to_copy_from = source_folder+"\\"+findData.cFileName;
                    file_to_copy_to = dest_folder+"\\"+findData.cFileName;

                    XCopyFolderToDevice(file_to_copy_from, file_to_copy_to);
                }
            }
            else
            {
                file_to_copy_from = source_folder+"\\"+findData.cFileName;
                file_to_copy_to = dest_folder+"\\"+findData.cFileName;

                CopyFileToDevice(file_to_copy_from, file_to_copy_to);
            }

            // The walk ends when FindNextFile returns anything but 1, which includes running out
            // of entries.
            FindNextFileReturnVal = FindNextFile(findHandle, out findData);
        }
        while (1 == FindNextFileReturnVal);
        FindClose(findHandle);

    }
    /// <summary>
    /// The same depth-first walk in the other direction. It creates the local folder with
    /// CreateDirectory, enumerates the device folder through RAPI, and copies files with
    /// CopyFileFromDevice. A failed create is likewise not fatal.
    /// </summary>
    private void XCopyFolderFromDevice(String source_folder, String dest_folder)
    {
        IntPtr findHandle;
        String strDir;
        String file_to_copy_from;
        String file_to_copy_to;
        int FindNextFileReturnVal = 1;

        strDir = source_folder;
        strDir += @"\*.*";


        int createdir = CreateDirectory(dest_folder, IntPtr.Zero);
        if (createdir == 0)
        {
            int lastError = GetLastError();
        }

        CE_FIND_DATA findData;
        findHandle = CeFindFirstFile(strDir, out findData);

        if (findHandle == new IntPtr(INVALID_HANDLE_VALUE))
        {
            return;
        }

        do
        {
            if ((findData.dwFileAttributes & FILE_ATTRIBUTE_DIRECTORY) == FILE_ATTRIBUTE_DIRECTORY)
            {
                if (findData.cFileName[0] != '.')
                {
                    file_to_copy_from = source_folder + "\\" + findData.cFileName;
                    file_to_copy_to = dest_folder + "\\" + findData.cFileName;

                    XCopyFolderFromDevice(file_to_copy_from, file_to_copy_to);
                }
            }
            else
            {
                file_to_copy_from = source_folder + "\\" + findData.cFileName;
                file_to_copy_to = dest_folder + "\\" + findData.cFileName;

                CopyFileFromDevice(file_to_copy_from, file_to_copy_to);
            }

            FindNextFileReturnVal = CeFindNextFile(findHandle, out findData);
        }
        while (1 == FindNextFileReturnVal);
        CeFindClose(findHandle);

    }

    /// <summary>
    /// Raises OnDataCopying on the calling thread, which for every call in this class is a copy
    /// worker. The event is skipped when it has no subscribers.
    /// </summary>
    protected void OnDataCopy(CeFileCopyArg arg)
    {
        if (OnDataCopying != null)
        {
            OnDataCopying(this, arg);
        }
    }
}


/// <summary>
/// Payload of OnDataCopying. CopyStart and CopyEnd carry null names and zero sizes. CopyInProgress
/// carries the current file name, its source and destination folders, the file size, and the bytes
/// left and copied after the latest chunk, so bytes_left plus bytes_copied equals filesize.
/// </summary>
public class CeFileCopyArg : EventArgs
{
    public CeCopyEvent copy_event;
    public uint filesize;
    public uint bytes_left;
    public uint bytes_copied;
    public String filename;
    public String source_folder_path;
    public String dest_folder_path;
    public CeFileCopyArg(CeCopyEvent _copy_event, String _filename, String _source_folder_path, String _dest_folder_path, uint _filesize, uint _bytes_left, uint _bytes_copied)
    {
        copy_event = _copy_event;
        filename = _filename;
        source_folder_path = _source_folder_path;
        dest_folder_path = _dest_folder_path;
        filesize = _filesize;
        bytes_left = _bytes_left;
        bytes_copied = _bytes_copied;
    }
}
}
