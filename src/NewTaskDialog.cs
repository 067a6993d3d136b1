using System;
using System.Windows.Forms;

namespace TalvoVik
{
    public class NewTaskDialog : Form
    {
    }
}
