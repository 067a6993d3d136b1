/*
 * Builds a form for a task's subject, an optional due date and a completed flag, either blank or
 * filled from an existing MyTask. The edit constructor runs the blank one first, takes the task's
 * OID and maps its 1/0 flags onto the check boxes. The due date picker is enabled only while its
 * box is checked. OK refuses an empty subject, turns the controls back into a MyTask and queues
 * its bytes on the MainWin reached through the owner chain; the appointment dialog uses the same
 * FindMainWin.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalvoVik
{
    /// <summary>
    /// Writes a new task, or edits one the phone sent, and sends it to the phone as
    /// MD_AGENDA_NEWTASK: OID 0 for a new task, the task's own OID for an edit.
    /// </summary>
    public class NewTaskDialog : Form
    {
        private TextBox subjectBox;
        private CheckBox dueCheck;
        private DateTimePicker duePicker;
        private CheckBox completedCheck;
        private Button okButton;
        private Button cancelButton;
        /// <summary>
        /// This stays 0 unless the edit constructor set it, and it is sent back as the task's OID.
        /// </summary>
        private int oid;

        public NewTaskDialog()
        {
            Text = "New Task";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 150);

            Label subjectLabel = new Label();
            subjectLabel.Text = "Subject:";
            subjectLabel.SetBounds(10, 15, 60, 20);
            subjectBox = new TextBox();
            subjectBox.Name = "subjectBox";
            subjectBox.SetBounds(75, 12, 215, 20);
            // MyTask.subject holds 127 characters.
            subjectBox.MaxLength = 127;

            dueCheck = new CheckBox();
            dueCheck.Name = "dueCheck";
            dueCheck.Text = "Due:";
            dueCheck.SetBounds(10, 45, 60, 20);
            dueCheck.CheckedChanged += new EventHandler(dueCheck_CheckedChanged);
            duePicker = new DateTimePicker();
            duePicker.Name = "duePicker";
            duePicker.Format = DateTimePickerFormat.Short;
            // The picker starts disabled to match the unchecked box, and dueCheck_CheckedChanged
            // keeps the two in step.
            duePicker.Enabled = false;
            duePicker.SetBounds(75, 42, 130, 20);

            completedCheck = new CheckBox();
            completedCheck.Name = "completedCheck";
            completedCheck.Text = "Completed";
            completedCheck.SetBounds(10, 75, 150, 20);

            okButton = new Button();
            okButton.Name = "okButton";
            okButton.Text = "OK";
            okButton.SetBounds(134, 115, 75, 25);
            okButton.Click += new EventHandler(okButton_Click);
            cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(215, 115, 75, 25);

            Controls.AddRange(new Control[] { subjectLabel, subjectBox, dueCheck, duePicker, completedCheck, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// The dialog filled in with a task to edit.
        /// </summary>
        public NewTaskDialog(MyTask task) : this()
        {
            Text = "Edit Task";
            oid = task.OID;
            subjectBox.Text = task.subject;
            // Checking the box raises CheckedChanged, which enables the picker before it receives
            // the due date. That date is rebuilt from the year, month and day alone.
            dueCheck.Checked = task.duecheked == 1;
            if (task.duecheked == 1)
                duePicker.Value = MainWin.ConvertSystemTimeToDateTime(task.duedate.Year, task.duedate.Month, task.duedate.Day);
            // Any status other than 1 shows as not completed.
            completedCheck.Checked = task.status == 1;
        }

        private void dueCheck_CheckedChanged(object sender, EventArgs e)
        {
            duePicker.Enabled = dueCheck.Checked;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (subjectBox.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "Please enter a subject for the task.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            MyTask task = new MyTask();
            task.OID = oid;
            task.subject = subjectBox.Text.Trim();
            task.status = completedCheck.Checked ? 1 : 0;
            // With the box unchecked, the due date is left at its default and only the 0 flag
            // marks it unused. With the box checked, .Date sends midnight of the picked day.
            task.duecheked = dueCheck.Checked ? 1 : 0;
            if (dueCheck.Checked)
                task.duedate = MainWin.ToSystemTime(duePicker.Value.Date);

            MainWin main = FindMainWin(this);
            main.PutCommandInQueue(ClientHandler.MD_AGENDA_NEWTASK, main.StructToByteArray(task));
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The main window up the owner chain of a dialog.
        /// </summary>
        public static MainWin FindMainWin(Form dialog)
        {
            Form form = dialog.Owner;
            // The walk starts at the owner, not at the dialog itself, so a dialog owned by a form
            // that MainWin owns takes two steps. If no MainWin is on the chain, the loop runs out
            // at null and null is returned.
            while (form != null && !(form is MainWin))
                form = form.Owner;
            return form as MainWin;
        }
    }
}
