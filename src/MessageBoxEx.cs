using System.Windows.Forms;

namespace TalvoVik
{
    /// <summary>
    /// Message boxes shown over their owner window.
    /// </summary>
    public static class MessageBoxEx
    {
        #region Public Methods
        /// <summary>
        /// Shows a modal message box owned by owner and returns the button the user chose.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
        #endregion
    }
}
