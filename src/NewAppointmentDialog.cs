/*
 * Builds a small form for an appointment's subject, location, start and end, either blank with a
 * default one-hour slot or filled from an existing MyAppointment. The edit constructor runs the
 * blank one first, so every control exists before the appointment is copied in. It keeps the
 * appointment's OID in a field that stays 0 for a new appointment. OK refuses an empty subject,
 * packs the trimmed texts and both times (through MainWin.ToSystemTime) into a MyAppointment, and
 * queues its bytes on the MainWin found through the owner chain.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalvoVik
{
    /// <summary>
    /// Writes a new appointment, or edits one the phone sent, and sends it to the phone as
    /// MD_AGENDA_NEWAPPOINTMENT: OID 0 for a new appointment, its own OID for an edit.
    /// </summary>
    public class NewAppointmentDialog : Form
    {
        private TextBox subjectBox;
        private TextBox locationBox;
        private DateTimePicker startPicker;
        private DateTimePicker endPicker;
        private Button okButton;
        private Button cancelButton;
        /// <summary>
        /// This stays 0 unless the edit constructor set it, and it is sent back as the
        /// appointment's OID.
        /// </summary>
        private int oid;

        public NewAppointmentDialog()
        {
            Text = "New Appointment";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 180);

            subjectBox = new TextBox();
            subjectBox.Name = "subjectBox";
            // The subject and location of MyAppointment hold 127 characters each.
            subjectBox.MaxLength = 127;
            locationBox = new TextBox();
            locationBox.Name = "locationBox";
            locationBox.MaxLength = 127;

            // The next full hour, one hour long.
            DateTime start = DateTime.Today.AddHours(DateTime.Now.Hour + 1);
            // Adding Now.Hour + 1 hours to midnight rounds up to the next full hour. At 14:35 the
            // start is 15:00 and the end 16:00, and at 23:10 the start rolls over to 00:00 the
            // next day.
            startPicker = NewPicker("startPicker", start);
            endPicker = NewPicker("endPicker", start.AddHours(1));

            string[] captions = { "Subject:", "Location:", "Start:", "End:" };
            Control[] fields = { subjectBox, locationBox, startPicker, endPicker };
            // Row i puts its caption at y = 15 + 30i and its field 3 pixels higher, so the rows
            // sit at 15, 45, 75 and 105. The captions and fields must stay in the same order.
            for (int i = 0; i < fields.Length; i++)
            {
                Label label = new Label();
                label.Text = captions[i];
                label.SetBounds(10, 15 + i * 30, 60, 20);
                fields[i].SetBounds(75, 12 + i * 30, 235, 20);
                Controls.Add(label);
                Controls.Add(fields[i]);
            }

            okButton = new Button();
            okButton.Name = "okButton";
            okButton.Text = "OK";
            okButton.SetBounds(154, 145, 75, 25);
            okButton.Click += new EventHandler(okButton_Click);
            cancelButton = new Button();
            cancelButton.Text = "Cancel";
            // Cancel closes through its DialogResult alone and sends nothing.
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(235, 145, 75, 25);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// The dialog filled in with an appointment to edit.
        /// </summary>
        public NewAppointmentDialog(MyAppointment appointment) : this()
        {
            Text = "Edit Appointment";
            oid = appointment.OID;
            subjectBox.Text = appointment.subject;
            locationBox.Text = appointment.location;
            startPicker.Value = MainWin.ToDateTime(appointment.start_time);
            endPicker.Value = MainWin.ToDateTime(appointment.end_time);
        }

        private static DateTimePicker NewPicker(string name, DateTime value)
        {
            DateTimePicker picker = new DateTimePicker();
            picker.Name = name;
            picker.Format = DateTimePickerFormat.Custom;
            picker.CustomFormat = "ddd dd MMM yyyy  HH:mm";
            picker.Value = value;
            return picker;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // A blank or all-space subject keeps the dialog open with nothing queued.
            if (subjectBox.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "Please enter a subject for the appointment.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            MyAppointment appointment = new MyAppointment();
            appointment.OID = oid;
            appointment.subject = subjectBox.Text.Trim();
            appointment.location = locationBox.Text.Trim();
            appointment.start_time = MainWin.ToSystemTime(startPicker.Value);
            appointment.end_time = MainWin.ToSystemTime(endPicker.Value);

            // FindMainWin starts at this dialog's owner, so the dialog must be shown owned by
            // MainWin or by a form that MainWin owns.
            MainWin main = NewTaskDialog.FindMainWin(this);
            main.PutCommandInQueue(ClientHandler.MD_AGENDA_NEWAPPOINTMENT, main.StructToByteArray(appointment));
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
