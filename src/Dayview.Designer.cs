namespace TalvoVik
{
    partial class Dayview
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.Label Calendarlabel;
        public System.Windows.Forms.Label Tasklabel;
        private System.Windows.Forms.ToolStripButton newtaskButton;
        private System.Windows.Forms.ToolStripButton newappointmentButton;
        public System.Windows.Forms.ToolStrip AgendaToolBar;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        public System.Windows.Forms.ToolStripMenuItem completedTaskItem;
        public System.Windows.Forms.ToolStripMenuItem notCompletedTaskItem;
        public System.Windows.Forms.ToolStripMenuItem allTaskItem;
        public System.Windows.Forms.Panel ItemsPanel;
    
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Dayview));
            this.Calendarlabel = new System.Windows.Forms.Label();
            this.Tasklabel = new System.Windows.Forms.Label();
            this.AgendaToolBar = new System.Windows.Forms.ToolStrip();
            this.newtaskButton = new System.Windows.Forms.ToolStripButton();
            this.newappointmentButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.completedTaskItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notCompletedTaskItem = new System.Windows.Forms.ToolStripMenuItem();
            this.allTaskItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ItemsPanel = new System.Windows.Forms.Panel();
            this.AgendaToolBar.SuspendLayout();
            this.ItemsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // Calendarlabel
            // 
            this.Calendarlabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Calendarlabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(252)))), ((int)(((byte)(251)))));
            this.Calendarlabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Calendarlabel.Location = new System.Drawing.Point(3, 0);
            this.Calendarlabel.Name = "Calendarlabel";
            this.Calendarlabel.Size = new System.Drawing.Size(227, 20);
            this.Calendarlabel.TabIndex = 0;
            this.Calendarlabel.Text = "Calendar";
            this.Calendarlabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Calendarlabel.Paint += new System.Windows.Forms.PaintEventHandler(this.Calendarlabel_Paint);
            // 
            // Tasklabel
            // 
            this.Tasklabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Tasklabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(252)))), ((int)(((byte)(251)))));
            this.Tasklabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Tasklabel.Location = new System.Drawing.Point(0, 99);
            this.Tasklabel.Name = "Tasklabel";
            this.Tasklabel.Size = new System.Drawing.Size(230, 20);
            this.Tasklabel.TabIndex = 1;
            this.Tasklabel.Text = "Tasks";
            this.Tasklabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Tasklabel.Paint += new System.Windows.Forms.PaintEventHandler(this.Tasklabel_Paint);
            // 
            // AgendaToolBar
            // 
            this.AgendaToolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.AgendaToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newtaskButton,
            this.newappointmentButton,
            this.toolStripDropDownButton1});
            this.AgendaToolBar.Location = new System.Drawing.Point(0, 0);
            this.AgendaToolBar.Name = "AgendaToolBar";
            this.AgendaToolBar.Size = new System.Drawing.Size(240, 25);
            this.AgendaToolBar.TabIndex = 2;
            this.AgendaToolBar.Text = "toolStrip1";
            // 
            // newtaskButton
            // 
            this.newtaskButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.newtaskButton.Image = global::TalvoVik.Properties.Resources.task;
            this.newtaskButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.newtaskButton.Name = "newtaskButton";
            this.newtaskButton.Size = new System.Drawing.Size(23, 22);
            this.newtaskButton.Text = "toolStripButton1";
            this.newtaskButton.ToolTipText = "New Task";
          
            this.newtaskButton.Click += new System.EventHandler(this.newtaskButton_Click);
            // 
            // newappointmentButton
            // 
            this.newappointmentButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.newappointmentButton.Image = global::TalvoVik.Properties.Resources.appointment;
            this.newappointmentButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.newappointmentButton.Name = "newappointmentButton";
            this.newappointmentButton.Size = new System.Drawing.Size(23, 22);
            this.newappointmentButton.Text = "New Appointment";
            this.newappointmentButton.Click += new System.EventHandler(this.newappointmentButton_Click);
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.completedTaskItem,
            this.notCompletedTaskItem,
            this.allTaskItem});
            this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
            this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Size = new System.Drawing.Size(65, 22);
            this.toolStripDropDownButton1.Text = "Task List:";
            // 
            // completedTaskItem
            // 
            this.completedTaskItem.CheckOnClick = true;
            this.completedTaskItem.Name = "completedTaskItem";
            this.completedTaskItem.Size = new System.Drawing.Size(142, 22);
            this.completedTaskItem.Text = "Completed";
            this.completedTaskItem.Click += new System.EventHandler(this.completedTaskItem_Click);
            // 
            // notCompletedTaskItem
            // 
            this.notCompletedTaskItem.Checked = true;
            this.notCompletedTaskItem.CheckOnClick = true;
            this.notCompletedTaskItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.notCompletedTaskItem.Name = "notCompletedTaskItem";
            this.notCompletedTaskItem.Size = new System.Drawing.Size(142, 22);
            this.notCompletedTaskItem.Text = "NotCompleted";
            this.notCompletedTaskItem.Click += new System.EventHandler(this.notCompletedTaskItem_Click);
            // 
            // allTaskItem
            // 
            this.allTaskItem.CheckOnClick = true;
            this.allTaskItem.Name = "allTaskItem";
            this.allTaskItem.Size = new System.Drawing.Size(142, 22);
            this.allTaskItem.Text = "All";
            this.allTaskItem.Click += new System.EventHandler(this.allTaskItem_Click);
            // 
            // ItemsPanel
            // 
            this.ItemsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ItemsPanel.AutoScroll = true;

          
 
            this.ItemsPanel.Controls.Add(this.Calendarlabel);
            this.ItemsPanel.Controls.Add(this.Tasklabel);
            this.ItemsPanel.Location = new System.Drawing.Point(4, 34);
            this.ItemsPanel.Name = "ItemsPanel";
            this.ItemsPanel.Size = new System.Drawing.Size(233, 332);
            this.ItemsPanel.TabIndex = 3;
            this.ItemsPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.Dayview_Paint);
            // 
            // Dayview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.ItemsPanel);
            this.Controls.Add(this.AgendaToolBar);
            this.Name = "Dayview";
            this.Size = new System.Drawing.Size(240, 369);
            this.AgendaToolBar.ResumeLayout(false);
            this.AgendaToolBar.PerformLayout();
            this.ItemsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion


    }
}
