/*
 * Shows one day's calendar and task entries as a scrolling list of labels under a toolbar.
 * ShowTaskItems builds one link per MyTask in task_list, filtered by the Task List menu, and
 * places them below whatever ItemsPanel already holds. ClearTaskControls must run first, so that
 * each refresh replaces the old task links rather than stacking them. Dayview_Paint then draws
 * markers beside certain entries, found by control Name. Clicking a task link queues a request to
 * MainWin, and the toolbar buttons and the "No tasks" link open the new-item dialogs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TalvoVik
{
    public partial class Dayview : UserControl
    {
        /// <summary>
        /// Source for ShowTaskItems; a status of 1 counts as completed, any other value as not
        /// completed.
        /// </summary>
        public List<MyTask> task_list = new List<MyTask>();

        public Dayview()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Draws the section header: a horizontal gradient from blue-grey to white across the
        /// label, then its caption in white at (1,2).
        /// </summary>
        private void Calendarlabel_Paint(object sender, PaintEventArgs e)
        {

            Rectangle rect = new Rectangle(0, 0, Calendarlabel.Width - 1, Calendarlabel.Height - 1);
            System.Drawing.Drawing2D.LinearGradientBrush br = new System.Drawing.Drawing2D.LinearGradientBrush(rect, Color.FromArgb(127, 157, 185), Color.FromArgb(255, 255, 255), System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
            e.Graphics.FillRectangle(br, rect);
            // The brush is disposed as soon as the fill is done, because a new one is made on
            // every paint.
            br.Dispose();

            e.Graphics.DrawString("Calendar", Calendarlabel.Font, Brushes.White, 1, 2);
        }

        /// <summary>
        /// Draws the same header as Calendarlabel_Paint, using Calendarlabel's size and font, with
        /// the caption "Tasks".
        /// </summary>
        private void Tasklabel_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rect = new Rectangle(0, 0, Calendarlabel.Width - 1, Calendarlabel.Height - 1);
            System.Drawing.Drawing2D.LinearGradientBrush br = new System.Drawing.Drawing2D.LinearGradientBrush(rect, Color.FromArgb(127, 157, 185), Color.FromArgb(255, 255, 255), System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
            e.Graphics.FillRectangle(br, rect);
            br.Dispose();

            e.Graphics.DrawString("Tasks", Calendarlabel.Font, Brushes.White, 1, 2);
        }


        /// <summary>
        /// Hooked to ItemsPanel.Paint. Each marker is drawn on the panel just left of the control
        /// it belongs to, so it is repainted whenever the panel refreshes.
        /// </summary>
        private void Dayview_Paint(object sender, PaintEventArgs e)
        {
            foreach (Control con in ItemsPanel.Controls)
            {
                switch (con.Name)
                {
                    case "day_label":
                        continue;

                    case "event item":
                        // Tag must hold a MyAppointment. Only entries whose IsNext is 1 get the
                        // green marker, 5 px to their left.
                        int is_next = ((MyAppointment)(con.Tag)).IsNext;
                        if (is_next == 1)
                        {
                            using (Bitmap marker = TalvoVik.Properties.Resources.green6)
                                e.Graphics.DrawImage(marker, new Point(con.Left - 5, con.Top + 2));
                            continue;
                        }
                        break;

                    // Empty-list placeholders get a marker 13 px to their left, leaving room for
                    // the 15 px indent they are given.
                    case "no appointments":
                        using (Bitmap marker = TalvoVik.Properties.Resources.empty4)
                            e.Graphics.DrawImage(marker, new Point(con.Left - 13, con.Top + 2));
                        continue;

                    case "no tasks":
                        using (Bitmap marker = TalvoVik.Properties.Resources.empty4)
                            e.Graphics.DrawImage(marker, new Point(con.Left - 13, con.Top + 2));
                        continue;
                    default:
                        continue;
                }

                
               
            }



        }

        private void newtaskButton_Click(object sender, EventArgs e)
        {
            NewTaskDialog dialog = new NewTaskDialog();

            dialog.ShowDialog(this);
            dialog.Dispose();
        }

        private void newappointmentButton_Click(object sender, EventArgs e)
        {
            NewAppointmentDialog dialog = new NewAppointmentDialog();

            dialog.ShowDialog(this);
            dialog.Dispose();
        }

        /// <summary>
        /// Removes every panel control whose Name contains "task": the header once it has been
        /// renamed "task label", each "task item" and "no tasks". The match is case-sensitive.
        /// </summary>
        private void ClearTaskControls()
        {
            // The matches are collected first because removing while indexing would shift the
            // later controls down and skip some of them.
            List<Control> clist = new List<Control>();
            for (int i = 0; i < ItemsPanel.Controls.Count; i++)
            {
                if (ItemsPanel.Controls[i].Name.Contains("task"))
                {
                    clist.Add(ItemsPanel.Controls[i]);
                }
            }
            foreach (Control c in clist)
            {
                ItemsPanel.Controls.Remove(c);
                // The header comes back in ShowTaskItems; the links are made anew there, each
                // with a font of its own, so both are released here.
                if (c != Tasklabel)
                {
                    c.Font.Dispose();
                    c.Dispose();
                }
            }

        }
        /// <summary>
        /// The three filter handlers keep exactly one menu item checked, then rebuild the task
        /// section for that filter.
        /// </summary>
        public void completedTaskItem_Click(object sender, EventArgs e)
        {
            allTaskItem.Checked = false;
            notCompletedTaskItem.Checked = false;
            completedTaskItem.Checked = true;
            ClearTaskControls();
            ShowTaskItems(TaskType.TaskCompleted);
        }

        public void notCompletedTaskItem_Click(object sender, EventArgs e)
        {
            allTaskItem.Checked = false;
            notCompletedTaskItem.Checked = true;
            completedTaskItem.Checked = false;
            ClearTaskControls();
            ShowTaskItems(TaskType.TaskNotCompleted);
        }

        public void allTaskItem_Click(object sender, EventArgs e)
        {
            allTaskItem.Checked = true;
            notCompletedTaskItem.Checked = false;
            completedTaskItem.Checked = false;
            ClearTaskControls();
            ShowTaskItems(TaskType.TaskAll);
        }
        /// <summary>
        /// Precondition: ItemsPanel must hold at least one control, because the header is placed 5
        /// px below the bottom of the last one.
        /// </summary>
        public void ShowTaskItems(TaskType item_type)
        {
            int pos_y =  ItemsPanel.Controls[ItemsPanel.Controls.Count - 1].Bounds.Bottom + 5;
            Tasklabel.Location = new Point(Calendarlabel.Location.X, pos_y);
            // The new name lets ClearTaskControls find and remove the header on the next refresh.
            Tasklabel.Name = "task label";
            ItemsPanel.Controls.Add(Tasklabel);
            

            // The placeholder appears only when task_list itself is empty. If a filter excludes
            // every task, only the header is shown.
            if (task_list.Count == 0)
            {
                LinkLabel label2 = new LinkLabel();
                label2.Location = new Point(Tasklabel.Location.X + 15, Tasklabel.Bottom + 6);
                label2.Width = 200;
                label2.Height = 14;
                label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                label2.LinkBehavior = LinkBehavior.HoverUnderline;
                label2.LinkColor = Color.FromArgb(144, 169, 205);
                
                label2.Name = "no tasks";
                label2.Text = "No tasks";
                label2.Click += new EventHandler(no_tasks_Click);
                
                ItemsPanel.Controls.Add(label2);
                this.Refresh();
                return;
            }
            // Rows are 14 px high with a 5 px gap. For example, a header at y=105 (20 px high, so
            // bottom 125) puts the first task at 131 and the second at 150.
            int y = Tasklabel.Bottom + 6;
            int x = Tasklabel.Location.X + 3;

            for (int i = 0; i < task_list.Count; i++)
            {
              

                if((item_type ==  TaskType.TaskAll))
                {

                }
                else if(item_type ==  TaskType.TaskCompleted)
                {
                    // Completed filter: skips any task whose status is not 1.
                    if(task_list[i].status != 1)
                        continue;
                }
                else if((item_type ==  TaskType.TaskNotCompleted))
                {
                    if(task_list[i].status == 1)
                        continue;
                }
                


                LinkLabel label = new LinkLabel();
                label.Location = new Point(x, y);
                label.Height = 14;
                label.Width = 200;
                label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                label.LinkBehavior = LinkBehavior.HoverUnderline;
                label.LinkColor = Color.FromArgb(144, 169, 205);
                label.Name = "task item";
                label.Click += new EventHandler(task_lbl_Click);

                //check to see if due date is set
                if (task_list[i].duecheked == 1)
                {
                    // When a due date is set, it is appended in parentheses in short date form
                    // after the subject.
                    label.Text = task_list[i].subject + " (" + MainWin.ConvertSystemTimeToDateTime(task_list[i].duedate.Year, task_list[i].duedate.Month, task_list[i].duedate.Day).ToShortDateString() + ")";
                }
                else
                {
                    label.Text = task_list[i].subject;
                }
                // add the task item as a tag, so that when user click the link label 
                // we know which item user has clicked
            
                label.Tag = task_list[i];
                ItemsPanel.Controls.Add(label);
                y = label.Bottom + 5;
            }
            // Forces an immediate repaint so that Dayview_Paint draws markers at the new
            // positions.
            this.Refresh();
        }

        /// <summary>
        /// Requires the control to be hosted in a MainWin. The clicked link's Tag supplies the
        /// MyTask, whose OID is converted to bytes and queued with its length as a
        /// GET_TASK_FOR_EDIT command.
        /// </summary>
        private void task_lbl_Click(object sender, EventArgs e)
        {
            MainWin mw =  this.ParentForm as MainWin;
            LinkLabel lbl = (sender as LinkLabel);

            //get oid of the task
                byte[] temp = mw.StructToByteArray(((MyTask)lbl.Tag).OID);
                int datalen = temp.Length;
                /* send user command with data to the device to notify which task item is selected */
                mw.PutUserCommandInQueue((int)UserCommand.GET_TASK_FOR_EDIT, temp, datalen);
        }

        /// <summary>
        /// Lets the "No tasks" placeholder open the same dialog as the New Task button.
        /// </summary>
        private void no_tasks_Click(object sender, EventArgs e)
        {
            NewTaskDialog dialog = new NewTaskDialog();

            dialog.ShowDialog(this);
            dialog.Dispose();
        }
        

       
    }
}
