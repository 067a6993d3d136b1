using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TalvoVik
{
    // Appointments and tasks.
    public partial class MainWin
    {
        #region *** Agenda ***

        /// <summary>
        /// Lists the appointments under the Calendar header, a day_label per day and an
        /// "event item" link per appointment, then lays the tasks out again below them.
        /// </summary>
        public void UpdateAppointments(MyAppointment[] appointments)
        {
            Panel panel = dayview1.ItemsPanel;
            List<Control> old = new List<Control>();
            foreach (Control c in panel.Controls)
            {
                if (c.Name == "day_label" || c.Name == "event item" || c.Name == "no appointments")
                    old.Add(c);
            }
            foreach (Control c in old)
                c.Dispose();

            Font font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            int x = dayview1.Calendarlabel.Left + 3;
            int y = dayview1.Calendarlabel.Bottom + 6;

            if (appointments.Length == 0)
            {
                LinkLabel none = NewAgendaLink("no appointments", "No appointments", x + 12, y, font);
                none.Click += new EventHandler(no_appointments_Click);
                panel.Controls.Add(none);
            }

            DateTime day = DateTime.MinValue;
            foreach (MyAppointment app in appointments)
            {
                DateTime start = ToDateTime(app.start_time);
                if (start.Date != day)
                {
                    day = start.Date;
                    Label day_label = new Label();
                    day_label.Name = "day_label";
                    day_label.Text = day.ToLongDateString();
                    day_label.Font = new Font(font, FontStyle.Bold);
                    day_label.Location = new Point(x, y);
                    day_label.Size = new Size(200, 14);
                    panel.Controls.Add(day_label);
                    y = day_label.Bottom + 5;
                }

                LinkLabel item = NewAgendaLink("event item", start.ToString("HH:mm") + "  " + app.subject, x + 12, y, font);
                // Dayview paints the item by the MyAppointment in Tag; a click asks for it by OID.
                item.Tag = app;
                item.Click += new EventHandler(appointment_lbl_Click);
                panel.Controls.Add(item);
                y = item.Bottom + 5;
            }

            ShowCheckedTasks();
        }

        public void UpdateTasks(MyTask[] tasks)
        {
            dayview1.task_list.Clear();
            dayview1.task_list.AddRange(tasks);
            ShowCheckedTasks();
        }

        /// <summary>
        /// Opens the task dialog filled in with the task the phone sent for editing.
        /// </summary>
        public void ShowTaskEditDialog(MyTask edit_task)
        {
            // ClientHandler waits in Invoke for this call, so the dialog opens after it returns.
            BeginInvoke(new MethodInvoker(delegate
            {
                NewTaskDialog dialog = new NewTaskDialog(edit_task);
                dialog.ShowDialog(this);
                dialog.Dispose();
            }));
        }

        public void ShowAppointmentEditDialog(MyAppointment edit_appointment)
        {
            BeginInvoke(new MethodInvoker(delegate
            {
                NewAppointmentDialog dialog = new NewAppointmentDialog(edit_appointment);
                dialog.ShowDialog(this);
                dialog.Dispose();
            }));
        }

        /// <summary>
        /// Shows task_list with the filter checked in the Task List menu.
        /// </summary>
        private void ShowCheckedTasks()
        {
            // ShowTaskItems puts the Tasks header under the last control of the panel, so the
            // header must not be that control itself; it adds the header again.
            dayview1.ItemsPanel.Controls.Remove(dayview1.Tasklabel);
            if (dayview1.completedTaskItem.Checked)
                dayview1.completedTaskItem_Click(this, EventArgs.Empty);
            else if (dayview1.allTaskItem.Checked)
                dayview1.allTaskItem_Click(this, EventArgs.Empty);
            else
                dayview1.notCompletedTaskItem_Click(this, EventArgs.Empty);
        }

        private LinkLabel NewAgendaLink(string name, string text, int x, int y, Font font)
        {
            LinkLabel label = new LinkLabel();
            label.Name = name;
            label.Text = text;
            label.Font = font;
            label.Location = new Point(x, y);
            label.Size = new Size(200, 14);
            label.LinkBehavior = LinkBehavior.HoverUnderline;
            label.LinkColor = Color.FromArgb(144, 169, 205);
            return label;
        }

        private void appointment_lbl_Click(object sender, EventArgs e)
        {
            MyAppointment app = (MyAppointment)((Control)sender).Tag;
            PutCommandInQueue(ClientHandler.MD_AGENDA_GET_APPOINTMENT_BY_OID, StructToByteArray(app.OID));
        }

        private void no_appointments_Click(object sender, EventArgs e)
        {
            NewAppointmentDialog dialog = new NewAppointmentDialog();
            dialog.ShowDialog(this);
            dialog.Dispose();
        }

        public static DateTime ToDateTime(SYSTEMTIME time)
        {
            return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
        }

        public static SYSTEMTIME ToSystemTime(DateTime time)
        {
            SYSTEMTIME result = new SYSTEMTIME();
            result.Year = (ushort)time.Year;
            result.Month = (ushort)time.Month;
            result.DayOfWeek = (ushort)time.DayOfWeek;
            result.Day = (ushort)time.Day;
            result.Hour = (ushort)time.Hour;
            result.Minute = (ushort)time.Minute;
            result.Second = (ushort)time.Second;
            return result;
        }

        #endregion
    }
}
