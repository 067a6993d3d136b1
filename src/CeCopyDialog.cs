/*
 * Forwards copy requests to one CeCopy instance and shows progress for them. IsBusy reports
 * whether either of its two copy threads is running. Cancel asks both threads to stop and raises a
 * public flag.
 */
using System;
using System.Windows.Forms;

namespace TalvoVik
{
    public partial class CeCopyDialog : Form
    {
        public CeCopy ce_copy;
        /// <summary>
        /// Set only by the Cancel button and never cleared here, so pollers see it for the rest of
        /// the dialog's life.
        /// </summary>
        public bool CancellationPending;

        public CeCopyDialog()
        {
            InitializeComponent();
            ce_copy = new CeCopy();
        }

        public void CopyItemsToDevice(string[] source_items, string dest)
        {
            ce_copy.CopyToDevice(source_items, dest);
        }

        public void CopyItemsFromDevice(string[] source_items, string dest)
        {
            ce_copy.CopyFromDevice(source_items, dest, true);
        }

        public bool IsBusy()
        {
            return (ce_copy.CopyFromDeviceThread.IsBusy || ce_copy.CopyToDeviceThread.IsBusy);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            ce_copy.CopyToDeviceThread.CancelAsync();
            ce_copy.CopyFromDeviceThread.CancelAsync();
            CancellationPending = true;
        }
    }
}
