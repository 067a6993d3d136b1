using System.Windows.Forms;

namespace TalvoVik
{
}
