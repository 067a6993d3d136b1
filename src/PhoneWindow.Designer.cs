namespace TalvoVik
{
    partial class PhoneWindow
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.dialPanel = new System.Windows.Forms.Panel();
            this.numberLabel = new System.Windows.Forms.Label();
            this.numberTextBox = new System.Windows.Forms.TextBox();
            this.dialButton = new System.Windows.Forms.Button();
            this.contactsListView = new System.Windows.Forms.ListView();
            this.nameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.kindColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.numberColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.dialPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // dialPanel
            // 
            this.dialPanel.Controls.Add(this.numberLabel);
            this.dialPanel.Controls.Add(this.numberTextBox);
            this.dialPanel.Controls.Add(this.dialButton);
            this.dialPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.dialPanel.Location = new System.Drawing.Point(0, 0);
            this.dialPanel.Name = "dialPanel";
            this.dialPanel.Size = new System.Drawing.Size(330, 36);
            this.dialPanel.TabIndex = 0;
            // 
            // numberLabel
            // 
            this.numberLabel.AutoSize = true;
            this.numberLabel.Location = new System.Drawing.Point(6, 11);
            this.numberLabel.Name = "numberLabel";
            this.numberLabel.Text = "Number:";
            // 
            // numberTextBox
            // 
            this.numberTextBox.Location = new System.Drawing.Point(62, 7);
            this.numberTextBox.Name = "numberTextBox";
            this.numberTextBox.Size = new System.Drawing.Size(170, 20);
            this.numberTextBox.TabIndex = 1;
            // 
            // dialButton
            // 
            this.dialButton.Location = new System.Drawing.Point(240, 5);
            this.dialButton.Name = "dialButton";
            this.dialButton.Size = new System.Drawing.Size(75, 25);
            this.dialButton.TabIndex = 2;
            this.dialButton.Text = "Dial";
            this.dialButton.Click += new System.EventHandler(this.dialButton_Click);
            // 
            // contactsListView
            // 
            this.contactsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameColumnHeader,
            this.kindColumnHeader,
            this.numberColumnHeader});
            this.contactsListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contactsListView.FullRowSelect = true;
            this.contactsListView.HideSelection = false;
            this.contactsListView.MultiSelect = false;
            this.contactsListView.Name = "contactsListView";
            this.contactsListView.TabIndex = 3;
            this.contactsListView.UseCompatibleStateImageBehavior = false;
            this.contactsListView.View = System.Windows.Forms.View.Details;
            this.contactsListView.SelectedIndexChanged += new System.EventHandler(this.contactsListView_SelectedIndexChanged);
            // 
            // nameColumnHeader
            // 
            this.nameColumnHeader.Text = "Name";
            this.nameColumnHeader.Width = 130;
            // 
            // kindColumnHeader
            // 
            this.kindColumnHeader.Text = "Phone";
            this.kindColumnHeader.Width = 60;
            // 
            // numberColumnHeader
            // 
            this.numberColumnHeader.Text = "Number";
            this.numberColumnHeader.Width = 120;
            // 
            // PhoneWindow
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.contactsListView);
            this.Controls.Add(this.dialPanel);
            this.Name = "PhoneWindow";
            this.Size = new System.Drawing.Size(330, 400);
            this.dialPanel.ResumeLayout(false);
            this.dialPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel dialPanel;
        private System.Windows.Forms.Label numberLabel;
        public System.Windows.Forms.TextBox numberTextBox;
        public System.Windows.Forms.Button dialButton;
        public System.Windows.Forms.ListView contactsListView;
        private System.Windows.Forms.ColumnHeader nameColumnHeader;
        private System.Windows.Forms.ColumnHeader kindColumnHeader;
        private System.Windows.Forms.ColumnHeader numberColumnHeader;
    }
}
