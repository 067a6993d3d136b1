namespace TalvoVik
{
    partial class SMSView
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SMSView));
            this.panel1 = new System.Windows.Forms.Panel();
            this.sendingSMSLabel = new System.Windows.Forms.Label();
            this.sendingSMSPic = new System.Windows.Forms.PictureBox();
            this.btnCall = new System.Windows.Forms.Button();
            this.lblCharNum = new System.Windows.Forms.Label();
            this.btnReply = new System.Windows.Forms.Button();
            this.inputBox = new System.Windows.Forms.RichTextBox();
            this.chatBox = new System.Windows.Forms.RichTextBox();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.SMSListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.smsToolStrip = new System.Windows.Forms.ToolStrip();
            this.FolderCombo = new System.Windows.Forms.ToolStripComboBox();
            this.btn_NewSMS = new System.Windows.Forms.ToolStripButton();
            this.btn_RefreshMsgs = new System.Windows.Forms.ToolStripButton();
            this.chatButtonDropDown = new System.Windows.Forms.ToolStripDropDownButton();
            this.showEntireChatToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sendingSMSPic)).BeginInit();
            this.smsToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.sendingSMSLabel);
            this.panel1.Controls.Add(this.sendingSMSPic);
            this.panel1.Controls.Add(this.btnCall);
            this.panel1.Controls.Add(this.lblCharNum);
            this.panel1.Controls.Add(this.btnReply);
            this.panel1.Controls.Add(this.inputBox);
            this.panel1.Controls.Add(this.chatBox);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 159);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(473, 210);
            this.panel1.TabIndex = 1;
            // 
            // sendingSMSLabel
            // 
            this.sendingSMSLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.sendingSMSLabel.AutoSize = true;
            this.sendingSMSLabel.Location = new System.Drawing.Point(177, 186);
            this.sendingSMSLabel.Name = "sendingSMSLabel";
            this.sendingSMSLabel.Size = new System.Drawing.Size(75, 13);
            this.sendingSMSLabel.TabIndex = 15;
            this.sendingSMSLabel.Text = "sending msg...";
            this.sendingSMSLabel.Visible = false;
            // 
            // sendingSMSPic
            // 
            this.sendingSMSPic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.sendingSMSPic.Image = global::TalvoVik.Properties.Resources.i_animated_loading_32_2;
            this.sendingSMSPic.Location = new System.Drawing.Point(159, 183);
            this.sendingSMSPic.Name = "sendingSMSPic";
            this.sendingSMSPic.Size = new System.Drawing.Size(19, 19);
            this.sendingSMSPic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.sendingSMSPic.TabIndex = 14;
            this.sendingSMSPic.TabStop = false;
            this.sendingSMSPic.Visible = false;
            // 
            // btnCall
            // 
            this.btnCall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCall.Location = new System.Drawing.Point(63, 182);
            this.btnCall.Name = "btnCall";
            this.btnCall.Size = new System.Drawing.Size(89, 20);
            this.btnCall.TabIndex = 13;
            this.btnCall.Text = "Call this person";
            this.btnCall.UseVisualStyleBackColor = true;
            this.btnCall.Click += new System.EventHandler(this.btnCall_Click);
            // 
            // lblCharNum
            // 
            this.lblCharNum.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCharNum.BackColor = System.Drawing.SystemColors.Window;
            this.lblCharNum.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblCharNum.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCharNum.Location = new System.Drawing.Point(442, 186);
            this.lblCharNum.Name = "lblCharNum";
            this.lblCharNum.Size = new System.Drawing.Size(28, 16);
            this.lblCharNum.TabIndex = 12;
            this.lblCharNum.Text = "160";
            // 
            // btnReply
            // 
            this.btnReply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnReply.Enabled = false;
            this.btnReply.Location = new System.Drawing.Point(3, 182);
            this.btnReply.Name = "btnReply";
            this.btnReply.Size = new System.Drawing.Size(54, 20);
            this.btnReply.TabIndex = 2;
            this.btnReply.Text = "Send";
            this.btnReply.UseVisualStyleBackColor = true;
            this.btnReply.Click += new System.EventHandler(this.btnReply_Click);
            // 
            // inputBox
            // 
            this.inputBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.inputBox.Location = new System.Drawing.Point(1, 124);
            this.inputBox.MaxLength = 160;
            this.inputBox.Name = "inputBox";
            this.inputBox.Size = new System.Drawing.Size(470, 52);
            this.inputBox.TabIndex = 1;
            this.inputBox.Text = "";
            this.inputBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.inputBox_KeyDown);
            this.inputBox.TextChanged += new System.EventHandler(this.inputBox_TextChanged);
            // 
            // chatBox
            // 
            this.chatBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chatBox.BackColor = System.Drawing.Color.White;
            this.chatBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.chatBox.Location = new System.Drawing.Point(1, 3);
            this.chatBox.Name = "chatBox";
            this.chatBox.ReadOnly = true;
            this.chatBox.Size = new System.Drawing.Size(470, 117);
            this.chatBox.TabIndex = 0;
            this.chatBox.Text = "";
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter2.Location = new System.Drawing.Point(0, 155);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(473, 4);
            this.splitter2.TabIndex = 6;
            this.splitter2.TabStop = false;
            // 
            // SMSListView
            // 
            this.SMSListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.SMSListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SMSListView.FullRowSelect = true;
            this.SMSListView.HideSelection = false;
            this.SMSListView.Location = new System.Drawing.Point(0, 25);
            this.SMSListView.MultiSelect = false;
            this.SMSListView.Name = "SMSListView";
            this.SMSListView.Size = new System.Drawing.Size(473, 130);
            this.SMSListView.TabIndex = 7;
            this.SMSListView.UseCompatibleStateImageBehavior = false;
            this.SMSListView.View = System.Windows.Forms.View.Details;
            this.SMSListView.SelectedIndexChanged += new System.EventHandler(this.SMSListView_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "From";
            this.columnHeader1.Width = 85;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Text";
            this.columnHeader2.Width = 152;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Time";
            this.columnHeader3.Width = 101;
            // 
            // smsToolStrip
            // 
            this.smsToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.smsToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FolderCombo,
            this.btn_NewSMS,
            this.btn_RefreshMsgs,
            this.chatButtonDropDown});
            this.smsToolStrip.Location = new System.Drawing.Point(0, 0);
            this.smsToolStrip.Name = "smsToolStrip";
            this.smsToolStrip.Size = new System.Drawing.Size(473, 25);
            this.smsToolStrip.TabIndex = 8;
            this.smsToolStrip.Text = "toolStrip1";
            // 
            // FolderCombo
            // 
            this.FolderCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FolderCombo.Items.AddRange(new object[] {
            "Deleted Items",
            "Drafts",
            "Inbox",
            "Outbox",
            "Sent Items"});
            this.FolderCombo.Name = "FolderCombo";
            this.FolderCombo.Size = new System.Drawing.Size(121, 25);
            this.FolderCombo.SelectedIndexChanged += new System.EventHandler(this.FolderCombo_SelectedIndexChanged);
            // 
            // btn_NewSMS
            // 
            this.btn_NewSMS.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_NewSMS.Image = global::TalvoVik.Properties.Resources.mail_generic;
            this.btn_NewSMS.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_NewSMS.Name = "btn_NewSMS";
            this.btn_NewSMS.Size = new System.Drawing.Size(23, 22);
            this.btn_NewSMS.Text = "toolStripButton1";
            this.btn_NewSMS.ToolTipText = "New SMS";
            this.btn_NewSMS.Click += new System.EventHandler(this.btnNewSms_Click);
            // 
            // btn_RefreshMsgs
            // 
            this.btn_RefreshMsgs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_RefreshMsgs.Image = global::TalvoVik.Properties.Resources.refresh;
            this.btn_RefreshMsgs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_RefreshMsgs.Name = "btn_RefreshMsgs";
            this.btn_RefreshMsgs.Size = new System.Drawing.Size(23, 22);
            this.btn_RefreshMsgs.Text = "Refresh Messages";
            this.btn_RefreshMsgs.Click += new System.EventHandler(this.btn_RefreshMsgs_Click);
            // 
            // chatButtonDropDown
            // 
            this.chatButtonDropDown.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.chatButtonDropDown.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showEntireChatToolStripMenuItem});
            this.chatButtonDropDown.Image = ((System.Drawing.Image)(resources.GetObject("chatButtonDropDown.Image")));
            this.chatButtonDropDown.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.chatButtonDropDown.Name = "chatButtonDropDown";
            this.chatButtonDropDown.Size = new System.Drawing.Size(59, 22);
            this.chatButtonDropDown.Text = "Chat";
            this.chatButtonDropDown.ToolTipText = "Chat Options";
            // 
            // showEntireChatToolStripMenuItem
            // 
            this.showEntireChatToolStripMenuItem.CheckOnClick = true;
            this.showEntireChatToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.showEntireChatToolStripMenuItem.Name = "showEntireChatToolStripMenuItem";
            this.showEntireChatToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
            this.showEntireChatToolStripMenuItem.Text = "Show entire chat";
            this.showEntireChatToolStripMenuItem.CheckedChanged += new System.EventHandler(this.showEntireChatToolStripMenuItem_CheckedChanged);
            // 
            // SMSView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.SMSListView);
            this.Controls.Add(this.splitter2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.smsToolStrip);
            this.Name = "SMSView";
            this.Size = new System.Drawing.Size(473, 369);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sendingSMSPic)).EndInit();
            this.smsToolStrip.ResumeLayout(false);
            this.smsToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Splitter splitter2;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.RichTextBox chatBox;
        private System.Windows.Forms.RichTextBox inputBox;
        public System.Windows.Forms.ListView SMSListView;
        private System.Windows.Forms.Button btnReply;
        private System.Windows.Forms.ToolStrip smsToolStrip;
        private System.Windows.Forms.ToolStripButton btn_NewSMS;
        private System.Windows.Forms.Label lblCharNum;
        private System.Windows.Forms.ToolStripButton btn_RefreshMsgs;
        public System.Windows.Forms.ToolStripComboBox FolderCombo;
        private System.Windows.Forms.Button btnCall;
        public System.Windows.Forms.PictureBox sendingSMSPic;
        public System.Windows.Forms.Label sendingSMSLabel;
        private System.Windows.Forms.ToolStripDropDownButton chatButtonDropDown;
        private System.Windows.Forms.ToolStripMenuItem showEntireChatToolStripMenuItem;
    }
}
