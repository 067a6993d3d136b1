namespace TalvoVik
{
    partial class MainWin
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.outlookBar1 = new OutlookStyleControls.OutlookBar();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.screenPanel = new System.Windows.Forms.Panel();
            this.deskPicture = new TalvoVik.ScreenPicture();
            this.phoneWindow1 = new TalvoVik.PhoneWindow();
            this.smsView1 = new TalvoVik.SMSView();
            this.dayview1 = new TalvoVik.Dayview();
            this.ceBrowser1 = new TalvoVik.CeBrowser();
            this.installCabWindow1 = new TalvoVik.InstallCabWindow();
            this.infoPanel = new System.Windows.Forms.Panel();
            this.infoLabel = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.connectionStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.titleBarLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.contentPanel.SuspendLayout();
            this.screenPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.deskPicture)).BeginInit();
            this.infoPanel.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // outlookBar1
            // 
            this.outlookBar1.ButtonHeight = 30;
            this.outlookBar1.Dock = System.Windows.Forms.DockStyle.Left;
            this.outlookBar1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.outlookBar1.Location = new System.Drawing.Point(0, 0);
            this.outlookBar1.Name = "outlookBar1";
            this.outlookBar1.Size = new System.Drawing.Size(130, 498);
            this.outlookBar1.TabIndex = 0;
            this.outlookBar1.Buttons.Add(new OutlookStyleControls.OutlookBarButton(this.outlookBar1));
            this.outlookBar1.Buttons.Add(new OutlookStyleControls.OutlookBarButton(this.outlookBar1));
            this.outlookBar1.Buttons.Add(new OutlookStyleControls.OutlookBarButton(this.outlookBar1));
            this.outlookBar1.Buttons.Add(new OutlookStyleControls.OutlookBarButton(this.outlookBar1));
            this.outlookBar1.Buttons.Add(new OutlookStyleControls.OutlookBarButton(this.outlookBar1));
            this.outlookBar1.Buttons.Add(new OutlookStyleControls.OutlookBarButton(this.outlookBar1));
            this.outlookBar1.Buttons.Add(new OutlookStyleControls.OutlookBarButton(this.outlookBar1));
            this.outlookBar1.Buttons.Add(new OutlookStyleControls.OutlookBarButton(this.outlookBar1));
            this.outlookBar1.Buttons[0].Text = "Phone screen";
            this.outlookBar1.Buttons[0].Image = global::TalvoVik.Properties.Resources.screenshot;
            this.outlookBar1.Buttons[1].Text = "Phone";
            this.outlookBar1.Buttons[1].Image = global::TalvoVik.Properties.Resources.phone;
            this.outlookBar1.Buttons[2].Text = "Messages";
            this.outlookBar1.Buttons[2].Image = global::TalvoVik.Properties.Resources.mail_generic;
            this.outlookBar1.Buttons[3].Text = "Agenda";
            this.outlookBar1.Buttons[3].Image = global::TalvoVik.Properties.Resources.korganizer_todo;
            this.outlookBar1.Buttons[4].Text = "Files";
            this.outlookBar1.Buttons[4].Image = global::TalvoVik.Properties.Resources.folder_yellow;
            this.outlookBar1.Buttons[5].Text = "Pictures";
            this.outlookBar1.Buttons[5].Image = global::TalvoVik.Properties.Resources.thumbnail;
            this.outlookBar1.Buttons[6].Text = "Install";
            this.outlookBar1.Buttons[6].Image = global::TalvoVik.Properties.Resources.install;
            this.outlookBar1.Buttons[7].Text = "Information";
            this.outlookBar1.Buttons[7].Image = global::TalvoVik.Properties.Resources.hwinfo;
            this.outlookBar1.ButtonClicked += new OutlookStyleControls.OutlookBarButtonClickEventHandler(this.outlookBar1_ButtonClicked);
            // 
            // contentPanel
            // 
            this.contentPanel.Controls.Add(this.screenPanel);
            this.contentPanel.Controls.Add(this.phoneWindow1);
            this.contentPanel.Controls.Add(this.smsView1);
            this.contentPanel.Controls.Add(this.dayview1);
            this.contentPanel.Controls.Add(this.ceBrowser1);
            this.contentPanel.Controls.Add(this.installCabWindow1);
            this.contentPanel.Controls.Add(this.infoPanel);
            this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentPanel.Location = new System.Drawing.Point(130, 0);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(330, 498);
            this.contentPanel.TabIndex = 1;
            // 
            // screenPanel
            // 
            this.screenPanel.AutoScroll = true;
            this.screenPanel.BackColor = System.Drawing.Color.Black;
            this.screenPanel.Controls.Add(this.deskPicture);
            this.screenPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.screenPanel.Name = "screenPanel";
            this.screenPanel.TabIndex = 0;
            // 
            // deskPicture
            // 
            this.deskPicture.Location = new System.Drawing.Point(0, 0);
            this.deskPicture.Name = "deskPicture";
            this.deskPicture.Size = new System.Drawing.Size(240, 320);
            this.deskPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            this.deskPicture.TabIndex = 0;
            this.deskPicture.TabStop = false;
            // 
            // phoneWindow1
            // 
            this.phoneWindow1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.phoneWindow1.Name = "phoneWindow1";
            this.phoneWindow1.TabIndex = 1;
            // 
            // smsView1
            // 
            this.smsView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.smsView1.Name = "smsView1";
            this.smsView1.TabIndex = 2;
            // 
            // dayview1
            // 
            this.dayview1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dayview1.Name = "dayview1";
            this.dayview1.TabIndex = 3;
            // 
            // ceBrowser1
            // 
            this.ceBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ceBrowser1.Name = "ceBrowser1";
            this.ceBrowser1.TabIndex = 4;
            // 
            // installCabWindow1
            // 
            this.installCabWindow1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.installCabWindow1.Name = "installCabWindow1";
            this.installCabWindow1.TabIndex = 6;
            // 
            // infoPanel
            // 
            this.infoPanel.BackColor = System.Drawing.Color.White;
            this.infoPanel.Controls.Add(this.infoLabel);
            this.infoPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.infoPanel.Name = "infoPanel";
            this.infoPanel.TabIndex = 7;
            // 
            // infoLabel
            // 
            this.infoLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.infoLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Padding = new System.Windows.Forms.Padding(8);
            this.infoLabel.Text = "No phone connected.";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectionStatusLabel,
            this.titleBarLabel});
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.TabIndex = 2;
            // 
            // connectionStatusLabel
            // 
            this.connectionStatusLabel.Name = "connectionStatusLabel";
            this.connectionStatusLabel.Text = "";
            // 
            // titleBarLabel
            // 
            this.titleBarLabel.Name = "titleBarLabel";
            this.titleBarLabel.Spring = true;
            this.titleBarLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // MainWin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 520);
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this.outlookBar1);
            this.Controls.Add(this.statusStrip1);
            this.Icon = global::TalvoVik.Properties.Resources.Icontray;
            this.Name = "MainWin";
            this.Text = "TalvoVik";
            this.Load += new System.EventHandler(this.MainWin_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainWin_FormClosing);
            this.contentPanel.ResumeLayout(false);
            this.screenPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.deskPicture)).EndInit();
            this.infoPanel.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public OutlookStyleControls.OutlookBar outlookBar1;
        private System.Windows.Forms.Panel contentPanel;
        public System.Windows.Forms.Panel screenPanel;
        public System.Windows.Forms.PictureBox deskPicture;
        public PhoneWindow phoneWindow1;
        public SMSView smsView1;
        public Dayview dayview1;
        public CeBrowser ceBrowser1;
        public PicturesView picturesView1;
        public InstallCabWindow installCabWindow1;
        public System.Windows.Forms.Panel infoPanel;
        public System.Windows.Forms.Label infoLabel;
        private System.Windows.Forms.StatusStrip statusStrip1;
        public System.Windows.Forms.ToolStripStatusLabel connectionStatusLabel;
        public System.Windows.Forms.ToolStripStatusLabel titleBarLabel;
    }
}
