using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TalvoVik
{
    /// <summary>
    /// The phone panel: the contacts and a number to dial.
    /// </summary>
    public class PhoneWindow : UserControl
    {
        public List<MyContactPhoneList> contact_list = new List<MyContactPhoneList>();
    }
}
