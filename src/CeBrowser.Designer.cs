namespace TalvoVik
{
    partial class CeBrowser
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CeBrowser));
            this.fileListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.fileMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.pathCombo = new System.Windows.Forms.ComboBox();
            this.ButtonTip = new System.Windows.Forms.ToolTip(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStoreButton = new System.Windows.Forms.ToolStripButton();
            this.toolBackButton = new System.Windows.Forms.ToolStripButton();
            this.fileMenu.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // fileListView
            // 
            this.fileListView.AllowDrop = true;
            this.fileListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fileListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.fileListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.fileListView.ContextMenuStrip = this.fileMenu;
            this.fileListView.Location = new System.Drawing.Point(2, 26);
            this.fileListView.Name = "fileListView";
            this.fileListView.ShowItemToolTips = true;
            this.fileListView.Size = new System.Drawing.Size(234, 340);
            this.fileListView.TabIndex = 0;
            this.fileListView.UseCompatibleStateImageBehavior = false;
            this.fileListView.View = System.Windows.Forms.View.Details;
            this.fileListView.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.fileListView_QueryContinueDrag);
            this.fileListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.fileListView_DoubleClick);
            this.fileListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.fileListView_DragDrop);
            this.fileListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.fileListView_DragEnter);
            this.fileListView.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.fileListView_GiveFeedback);
            this.fileListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.fileListView_ItemDrag);
            this.fileListView.DragOver += new System.Windows.Forms.DragEventHandler(this.fileListView_DragOver);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 105;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Size";
            this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader2.Width = 47;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Date";
            this.columnHeader3.Width = 65;
            // 
            // fileMenu
            // 
            this.fileMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteToolStripMenuItem});
            this.fileMenu.Name = "fileMenu";
            this.fileMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.fileMenu.Size = new System.Drawing.Size(106, 26);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(105, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "folder.bmp");
            // 
            // pathCombo
            // 
            this.pathCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pathCombo.FormattingEnabled = true;
            this.pathCombo.Location = new System.Drawing.Point(51, 2);
            this.pathCombo.Name = "pathCombo";
            this.pathCombo.Size = new System.Drawing.Size(140, 21);
            this.pathCombo.TabIndex = 1;
            this.pathCombo.SelectedIndexChanged += new System.EventHandler(this.pathCombo_SelectedIndexChanged);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.toolStoreButton,
            this.toolBackButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(240, 25);
            this.toolStrip1.TabIndex = 11;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(51, 22);
            this.toolStripLabel1.Text = "Location:";
            // 
            // toolStoreButton
            // 
            this.toolStoreButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStoreButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStoreButton.Image = global::TalvoVik.Properties.Resources.storecard;
            this.toolStoreButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStoreButton.Name = "toolStoreButton";
            this.toolStoreButton.Size = new System.Drawing.Size(23, 22);
            this.toolStoreButton.Text = "toolStripButton1";
            this.toolStoreButton.ToolTipText = "Go to Storage Card";
            this.toolStoreButton.Click += new System.EventHandler(this.btnStoreCard_Click);
            // 
            // toolBackButton
            // 
            this.toolBackButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolBackButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolBackButton.Image = global::TalvoVik.Properties.Resources.uparrow;
            this.toolBackButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolBackButton.Name = "toolBackButton";
            this.toolBackButton.Size = new System.Drawing.Size(23, 22);
            this.toolBackButton.Text = "toolStripButton1";
            this.toolBackButton.ToolTipText = "Up One Level";
            this.toolBackButton.Click += new System.EventHandler(this.back_button_Click);
            // 
            // CeBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pathCombo);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.fileListView);
            this.Name = "CeBrowser";
            this.Size = new System.Drawing.Size(240, 369);
            this.Load += new System.EventHandler(this.CeBrowser_Load);
            this.fileMenu.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ComboBox pathCombo;
        private System.Windows.Forms.ToolTip ButtonTip;
        private System.Windows.Forms.ContextMenuStrip fileMenu;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        public System.Windows.Forms.ListView fileListView;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripButton toolStoreButton;
        private System.Windows.Forms.ToolStripButton toolBackButton;
    }
}
