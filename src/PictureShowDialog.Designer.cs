using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TalvoVik
{
    public partial class PictureShowDialog
    {
        #region Class Attributes
        private System.ComponentModel.IContainer components;

        PictureBox pictureBox;
        private ToolStrip ButtonBar;
        private ToolStripButton previousBtn;
        private ToolStripButton nextBtn;
        #endregion

        #region Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Load starts the first copy, so _filename and _pic_file_name must be set before the form
        /// is shown. Resize keeps the button bar placed.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PictureShowDialog));
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.ButtonBar = new System.Windows.Forms.ToolStrip();
            this.previousBtn = new System.Windows.Forms.ToolStripButton();
            this.nextBtn = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.ButtonBar.SuspendLayout();
            this.SuspendLayout();

            //---------------------------------------------------------------------------------------------------------------
            //
            // Add PictureBox
            // 
            //--------------------------------------------------------------------------------------------------------------- 
            this.pictureBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right));
            this.pictureBox.Location = new System.Drawing.Point(2, 11);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(279, 255);
            this.pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox.TabIndex = 0;
            this.pictureBox.TabStop = false;
            this.pictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_Paint);

            //---------------------------------------------------------------------------------------------------------------
            //
            // Add ToolStip for prev/next buttons
            // 
            //---------------------------------------------------------------------------------------------------------------
            this.ButtonBar.BackColor = Color.FromArgb(238, 242, 251);
            this.ButtonBar.Dock = DockStyle.None;
            this.ButtonBar.GripStyle = ToolStripGripStyle.Hidden;
            this.ButtonBar.Items.AddRange(new ToolStripItem[] { previousBtn, nextBtn });
            this.ButtonBar.Location = new System.Drawing.Point(111, 270);
            this.ButtonBar.Name = "ButtonBar";
            this.ButtonBar.RenderMode = ToolStripRenderMode.System;
            this.ButtonBar.Size = new System.Drawing.Size(49, 25);
            this.ButtonBar.TabIndex = 1;
            this.ButtonBar.Text = "toolStrip1";

            //---------------------------------------------------------------------------------------------------------------
            //
            // Add Previous button
            // 
            //---------------------------------------------------------------------------------------------------------------
            this.previousBtn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.previousBtn.Image = global::TalvoVik.Properties.Resources.leftarrow;
            this.previousBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.previousBtn.Name = "previousBtn";
            this.previousBtn.Size = new System.Drawing.Size(23, 22);
            this.previousBtn.Text = "toolStripButton1";
            this.previousBtn.ToolTipText = "Previous Image";
            this.previousBtn.Click += new System.EventHandler(this.previousBtn_Click);

            //---------------------------------------------------------------------------------------------------------------
            //
            // Add Next button
            // 
            //---------------------------------------------------------------------------------------------------------------
            this.nextBtn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.nextBtn.Image = global::TalvoVik.Properties.Resources.rightarrow;
            this.nextBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.nextBtn.Name = "nextBtn";
            this.nextBtn.Size = new System.Drawing.Size(23, 22);
            this.nextBtn.Text = "toolStripButton2";
            this.nextBtn.ToolTipText = "Next Image";
            this.nextBtn.Click += new System.EventHandler(this.nextBtn_Click);

            // 
            // PictureShowDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(238, 242, 251);
            this.ClientSize = new Size(283, 294);
            this.Controls.Add(this.ButtonBar);
            this.Controls.Add(this.pictureBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PictureShowDialog";
            this.ShowInTaskbar = false;
            this.Text = "Pictures";
            this.Load += new EventHandler(this.PictureShowDialog_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PictureShowDialog_FormClosed);
            this.Resize += new System.EventHandler(this.PictureShowDialog_Resize);
            this.StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ButtonBar.ResumeLayout(false);
            this.ButtonBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
