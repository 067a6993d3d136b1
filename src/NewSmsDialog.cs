using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TalvoVik
{
    /// <summary>
    /// Writes a new SMS to a contact or a typed number.
    /// </summary>
    public class NewSmsDialog : Form
    {
        public NewSmsDialog(List<MyContactPhoneList> contact_list, MainWin main)
        {
        }
    }
}
