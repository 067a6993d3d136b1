using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace TalvoVik
{
    /// <summary>
    /// Drag data for files dragged out of the device lists. The FileDrop data holds device paths
    /// such as "\My Documents\x.jpg"; the drag source keeps "InShellDragLoop" at 1 while dragging
    /// and sets it to 0 at the drop. Once it is 0, asking for FileDrop copies the files from the
    /// device into a fresh temporary folder and answers with the local paths, so the drop target
    /// gets real files. The copy is done once; later requests get the same paths.
    /// </summary>
    public class ShellDataObject : DataObject
    {
        #region Class Members
        /// <summary>
        /// How long a drop waits for the copy to end.
        /// </summary>
        private static readonly TimeSpan CopyTimeout = TimeSpan.FromMinutes(30);

        private bool copyDone = false;
        private string[] localPaths = null;
        private ManualResetEvent copyEnded;
        #endregion

        #region Overrides
        public override object GetData(string format)
        {
            return GetData(format, true);
        }

        /// <summary>
        /// FileDrop after the drop gives the local copies; everything else, and FileDrop while
        /// dragging, gives the data that was set.
        /// </summary>
        public override object GetData(string format, bool autoConvert)
        {
            if (format == DataFormats.FileDrop && !InDragLoop())
            {
                if (!copyDone)
                {
                    copyDone = true;
                    localPaths = CopyToTemp(base.GetData(DataFormats.FileDrop, autoConvert) as string[]);
                }
                return localPaths;
            }

            return base.GetData(format, autoConvert);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// True unless "InShellDragLoop" has been set to 0.
        /// </summary>
        private bool InDragLoop()
        {
            object flag = base.GetData("InShellDragLoop", false);
            return !(flag is int && (int)flag == 0);
        }

        /// <summary>
        /// Copies the device paths into a new folder under the temporary path and returns the
        /// local path of each one, or null when there is nothing to copy or the copy does not end
        /// within CopyTimeout.
        /// </summary>
        private string[] CopyToTemp(string[] devicePaths)
        {
            if (devicePaths == null || devicePaths.Length == 0)
                return null;

            string tempFolder = Path.Combine(Path.GetTempPath(), "TalvoVik_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempFolder);

            string[] paths = new string[devicePaths.Length];
            for (int i = 0; i < devicePaths.Length; i++)
                paths[i] = Path.Combine(tempFolder, DeviceFileName(devicePaths[i]));

            copyEnded = new ManualResetEvent(false);
            CeCopyDialog copyDialog = new CeCopyDialog();
            copyDialog.ce_copy.OnDataCopying += new CeCopy.OnCopyEventHandler(ce_copy_OnDataCopying);
            copyDialog.CopyItemsFromDevice(devicePaths, tempFolder);

            // CeCopy copies on a BackgroundWorker and raises CopyEnd from it when done.
            bool ended = copyEnded.WaitOne(CopyTimeout, false);
            if (!ended)
                return null;

            copyDialog.ce_copy.OnDataCopying -= new CeCopy.OnCopyEventHandler(ce_copy_OnDataCopying);
            copyDialog.Dispose();
            copyEnded.Close();
            return paths;
        }

        private void ce_copy_OnDataCopying(object o, CeFileCopyArg e)
        {
            if (e.copy_event == CeCopyEvent.CopyEnd)
                copyEnded.Set();
        }

        /// <summary>
        /// The last part of a device path, which always uses "\" whatever the desktop's separator.
        /// </summary>
        private static string DeviceFileName(string devicePath)
        {
            string path = devicePath.TrimEnd('\\');
            return path.Substring(path.LastIndexOf('\\') + 1);
        }
        #endregion
    }
}
