/*
 * Tests the agenda view through a Phone harness. Each test pushes appointment or task structs as
 * packets, waits on the UI thread with Ui.WaitFor and Ui.Run, and then reads dayview1's panel or
 * the packets the desktop sends back. Panel items are found by their Name and ordered by Top, so
 * the assertions check the order on screen. Every date falls in the same month, so the grouping by
 * day depends only on the day argument.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TalvoVik.Tests
{
    public class AgendaTests
    {
        static SYSTEMTIME Time(int day, int hour)
        {
            // Whole hours with zero minutes, so items show times such as "09:00".
            return MainWin.ToSystemTime(new DateTime(2030, 5, day, hour, 0, 0));
        }

        static MyTask Task(int oid, string subject, int status)
        {
            // Leaves duecheked at 0 and duedate zeroed, so these tasks have no due date.
            return new MyTask { OID = oid, subject = subject, status = status };
        }

        /// <summary>Texts of the panel's controls with that name, top to bottom.</summary>
        static string[] Items(Phone phone, string name)
        {
            // WinForms controls must be read on their owning thread, which is why this runs
            // through Ui.Run; sorting by Top turns panel order into visual order.
            return Ui.Run(() => phone.Win.dayview1.ItemsPanel.Controls.Cast<Control>()
                .Where(c => c.Name == name).OrderBy(c => c.Top).Select(c => c.Text).ToArray());
        }

        /// <summary>Sends two tasks, one completed, and waits for the shown one.</summary>
        static void SendTasks(Phone phone)
        {
            phone.SendStructs(ClientHandler.MD_AGENDA_TASKS, Task(7, "Pay rent", 0), Task(8, "Buy milk", 1));
            // Waits until both tasks are stored, even though the default filter shows only the
            // status 0 one.
            Assert.True(Ui.WaitFor(() => phone.Win.dayview1.task_list.Count == 2));
        }

        [Fact]
        public void AppointmentsAndTasksFillThePanelByDay()
        {
            using (var phone = new Phone())
            {
                // Three appointments over two days: the test expects two day labels and the events
                // in start order. The IsNext flag on one of them does not change its item text.
                phone.SendStructs(ClientHandler.MD_AGENDA_APPOINTMENTS,
                    new MyAppointment { OID = 1, subject = "Dentist", start_time = Time(3, 9), end_time = Time(3, 10) },
                    new MyAppointment { OID = 2, subject = "Gym", start_time = Time(3, 18), end_time = Time(3, 19), IsNext = 1 },
                    new MyAppointment { OID = 3, subject = "Trip", start_time = Time(4, 7), end_time = Time(4, 20) });
                SendTasks(phone);
                Assert.True(Ui.WaitFor(() => Items(phone, "event item").Length == 3));
                Assert.Equal(new[] { "09:00  Dentist", "18:00  Gym", "07:00  Trip" }, Items(phone, "event item"));
                Assert.Equal(2, Items(phone, "day_label").Length);
                Assert.Equal(new[] { "Pay rent" }, Items(phone, "task item"));
                Ui.Run(() =>
                {
                    var panel = phone.Win.dayview1.ItemsPanel;
                    // Each event item's Tag holds its MyAppointment, and the task label must sit
                    // below the last event.
                    var trip = panel.Controls.Cast<Control>().Single(c => c.Text.EndsWith("Trip"));
                    Assert.Equal(3, ((MyAppointment)trip.Tag).OID);
                    Assert.True(phone.Win.dayview1.Tasklabel.Top > trip.Bottom);
                });
            }
        }

        [Fact]
        public void TaskFilterShowsCompletedOrNotCompleted()
        {
            using (var phone = new Phone())
            {
                SendTasks(phone);
                // The filter menu items are clicked directly; each click redraws the task items
                // and leaves the appointments alone.
                Ui.Run(() => phone.Win.dayview1.completedTaskItem.PerformClick());
                Assert.Equal(new[] { "Buy milk" }, Items(phone, "task item"));
                Ui.Run(() => phone.Win.dayview1.notCompletedTaskItem.PerformClick());
                Assert.Equal(new[] { "Pay rent" }, Items(phone, "task item"));
            }
        }

        [Fact]
        public void ClickingATaskAsksThePhoneForItByOid()
        {
            using (var phone = new Phone())
            {
                SendTasks(phone);
                Ui.Run(() =>
                {
                    var item = phone.Win.dayview1.ItemsPanel.Controls["task item"];
                    // The item has no PerformClick and OnClick is protected, so reflection raises
                    // its Click event.
                    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(item, new object[] { EventArgs.Empty });
                });
                // The request's data is the task's OID as a 4-byte int in BitConverter byte order.
                Assert.Equal(7, BitConverter.ToInt32(phone.Expect(ClientHandler.MD_AGENDA_GET_TASK_BY_OID), 0));
            }
        }

        /// <summary>Fills the open task dialog's subject and due date and clicks its OK.</summary>
        static MyTask SaveTaskDialog(Phone phone, string subject)
        {
            // The dialog is opened by a path outside this helper, so the test polls OpenForms
            // until it appears.
            Assert.True(Ui.WaitFor(() => Application.OpenForms.OfType<NewTaskDialog>().Any()));
            Ui.Run(() =>
            {
                var dialog = Application.OpenForms.OfType<NewTaskDialog>().Single();
                dialog.Controls["subjectBox"].Text = subject;
                ((CheckBox)dialog.Controls["dueCheck"]).Checked = true;
                ((DateTimePicker)dialog.Controls["duePicker"]).Value = new DateTime(2030, 5, 6);
                ((Button)dialog.Controls["okButton"]).PerformClick();
            });
            // New and edited tasks both go out as MD_AGENDA_NEWTASK, and only the OID tells them
            // apart.
            return Phone.FromBytes<MyTask>(phone.Expect(ClientHandler.MD_AGENDA_NEWTASK));
        }

        [Fact]
        public void NewTaskFromTheToolbarGoesOutWithoutOid()
        {
            using (var phone = new Phone())
            {
                Assert.True(Ui.WaitFor(() => phone.Win.ConnectedState));
                // ShowDialog blocks, so the toolbar button is clicked after Ui.Run returns.
                Ui.Run(() => phone.Win.BeginInvoke(new Action(() => phone.Win.dayview1.AgendaToolBar.Items[0].PerformClick())));
                var task = SaveTaskDialog(phone, "Water plants");
                Assert.Equal(0, task.OID);
                Assert.Equal("Water plants", task.subject);
                Assert.Equal(1, task.duecheked);
                Assert.Equal(6, task.duedate.Day);
            }
        }

        [Fact]
        public void EditedTaskGoesOutWithItsOid()
        {
            using (var phone = new Phone())
            {
                // A single-task packet opens the dialog filled in, and the status of 1 is kept
                // through the edit.
                phone.SendStructs(ClientHandler.MD_AGENDA_SINGLE_TASK, Task(8, "Buy milk", 1));
                var task = SaveTaskDialog(phone, "Buy oat milk");
                Assert.Equal(8, task.OID);
                Assert.Equal(1, task.status);
                Assert.Equal("Buy oat milk", task.subject);
            }
        }
    }
}
