using System;
using System.Windows.Forms;

namespace TalvoVik
{
    // Appointments and tasks.
    public partial class MainWin
    {
        public void UpdateAppointments(MyAppointment[] appointments)
        {
        }

        public void UpdateTasks(MyTask[] tasks)
        {
        }

        public void ShowTaskEditDialog(MyTask edit_task)
        {
        }

        public void ShowAppointmentEditDialog(MyAppointment edit_appointment)
        {
        }
    }
}
