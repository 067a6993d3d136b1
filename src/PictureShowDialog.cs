/*
 * Shows one device picture by first copying it into the temp folder, with previous and next
 * navigation over pic_names_array. Load starts the copy of _filename. When CeCopy reports CopyEnd,
 * the handler marshals to UpdateImage, which loads the temp file and clears loadingImage. While
 * that flag is set, the picture box paints a loading message and navigation clicks are ignored.
 * Navigation disposes the current image, deletes its temp copy, swaps the file name in _filename
 * and starts a new copy. Closing the dialog releases the image and deletes its temp file. Callers
 * set the public fields before showing the dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TalvoVik
{
    public partial class PictureShowDialog : Form
    {
        /// <summary>
        /// Full device path of the shown picture; navigation keeps everything up to the last
        /// backslash and replaces only the file name.
        /// </summary>
        public string _filename;
        /// <summary>
        /// Bare file name: it is used for the title and to rebuild the temp copy's path as the temp
        /// folder plus this name.
        /// </summary>
        public string _pic_file_name;
        /// <summary>
        /// Position of the shown picture within pic_names_array.
        /// </summary>
        public int current_pic_index;
        /// <summary>
        /// True until the first CopyEnd, and again from each navigation click until the next
        /// CopyEnd.
        /// </summary>
        private bool loadingImage = true;
        private CeCopy ce_copy = new CeCopy();
        public List<string> pic_names_array;

        public delegate void UpdateCopiedImage(string copied_image_path);

        public PictureShowDialog()
        {
            InitializeComponent();
            // Subscribed once, so every copy started by this dialog reports here.
            ce_copy.OnDataCopying += new CeCopy.OnCopyEventHandler(ce_copy_OnDataCopying);
        }

        private void ce_copy_OnDataCopying(object o, CeFileCopyArg e)
        {
            string pic_temp_filename;

            switch (e.copy_event)
            {
                case CeCopyEvent.CopyStart:
                    break;
                case CeCopyEvent.CopyInProgress:
                    break;
                case CeCopyEvent.CopyEnd:
                    // The temp path is rebuilt from _pic_file_name, which the click handlers
                    // update before starting each copy.
                    pic_temp_filename = Path.GetTempPath() + _pic_file_name;
                    UpdateCopiedImage del = new UpdateCopiedImage(this.UpdateImage);
                    // Invoke runs UpdateImage on the thread that owns the form, so the picture box
                    // is only touched there.
                    this.Invoke(del, new object[] { pic_temp_filename });
                    break;
                default:
                    break;
            }
        }

        private void UpdateImage(string pic_temp_filename)
        {
            loadingImage = false;
            // Image.FromFile keeps the file locked until the image is disposed, which is why every
            // delete happens after Dispose.
            pictureBox.Image = Image.FromFile(pic_temp_filename);
        }
        
        private void PictureShowDialog_Load(object sender, EventArgs e)
        {
            Text = _pic_file_name + " - mDesktop";

            string[] images = {_filename};
            string temp_folder = Path.GetTempPath();
            // GetTempPath ends with a directory separator; this strips it before passing the
            // folder as the copy destination.
            temp_folder = temp_folder.Remove(temp_folder.Length - 1);
            ce_copy.CopyFromDevice(images, temp_folder, false);

            // Centres the toolbar against the outer form width and pins it to the bottom of the
            // client area: a width of 299 and a bar of 49 give x 125.
            int x = (this.Width - ButtonBar.Width) / 2;
            ButtonBar.Location = new Point(x, this.ClientSize.Height - ButtonBar.Height);
            ButtonBar.Renderer = new MyCustomRenderer();
        }
        
        private void PictureShowDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // With no image loaded there is nothing to release, and no temp file is deleted.
            if (pictureBox.Image != null)
            {
                pictureBox.Image.Dispose();
                File.Delete(Path.GetTempPath() + _pic_file_name);
            }
        }
        
        private void pictureBox_Paint(object sender, PaintEventArgs e)
        {
            base.OnPaint(e);

            if (loadingImage)
            {
                string loadingString = "Loading image...";
                SolidBrush gray_brush = new SolidBrush(SystemColors.ControlText);

                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;

                Rectangle loadingStringRect = e.ClipRectangle;
                // Shifts the clip rectangle down by half the spare height: a 255-high area with
                // 13-high text moves down 121, centring the text vertically.
                loadingStringRect.Offset(0, (int)(e.ClipRectangle.Height - e.Graphics.MeasureString(loadingString, this.Font).Height) / 2);
                e.Graphics.DrawString(loadingString, this.Font, gray_brush, loadingStringRect, format);
                gray_brush.Dispose();
                format.Dispose();
            }
        }
        
        private void PictureShowDialog_Resize(object sender, EventArgs e)
        {
            // Repeats the placement done in Load so the bar follows the form as it is resized.
            int x = (this.Width - ButtonBar.Width) / 2;
            ButtonBar.Location = new Point(x, this.ClientSize.Height - ButtonBar.Height);            
        }
        
        private void previousBtn_Click(object sender, EventArgs e)
        {
            // Ignores clicks until the current copy has finished and its image is shown.
            if (loadingImage)
                return;

            int in_filter_index = GetPreviousImageFromThumbListview(current_pic_index);
            // -1 at the first picture; navigation does not wrap around.
            if (in_filter_index == -1)
                return;

            // Releases the old image, deletes its temp copy and repaints with the loading text
            // before the next copy starts. The flag also blocks further clicks until CopyEnd.
            pictureBox.Image.Dispose();
            File.Delete(Path.GetTempPath() + _pic_file_name);
            pictureBox.Image = null;
            loadingImage = true;
            pictureBox.Refresh();

            _pic_file_name = pic_names_array[in_filter_index];
            current_pic_index = in_filter_index;
            Text = _pic_file_name + " - mDesktop";
            
            // copy image from device again
            string[] images = { _filename };
            int lslash_index = _filename.LastIndexOf('\\');
            // Cuts after the last backslash and appends the new name, so \Pics\a.jpg with b.jpg
            // next becomes \Pics\b.jpg.
            _filename = _filename.Remove(lslash_index + 1, _filename.Length - lslash_index - 1);
            _filename += _pic_file_name;
            images[0] = _filename;
            string dest = Path.GetTempPath();
            dest = dest.Remove(dest.Length - 1);
            ce_copy.CopyFromDevice(images, dest, false);
        }

        /// <summary>
        /// Mirrors previousBtn_Click, but moves to the following index.
        /// </summary>
        private void nextBtn_Click(object sender, EventArgs e)
        {
            if (loadingImage)
                return;
            
            int in_filter_index = GetNextImageFromThumbListview(current_pic_index);
            if (in_filter_index == -1)
                return;

            pictureBox.Image.Dispose();
            File.Delete(Path.GetTempPath() + _pic_file_name);
            pictureBox.Image = null;
            loadingImage = true;
            pictureBox.Refresh();

            _pic_file_name = pic_names_array[in_filter_index];
            current_pic_index = in_filter_index;
            Text = _pic_file_name + " - mDesktop";

            // copy image from device again
            string[] images = { _filename };
            int lslash_index = _filename.LastIndexOf('\\');
            _filename = _filename.Remove(lslash_index + 1, _filename.Length - lslash_index - 1);
            _filename += _pic_file_name;
            images[0] = _filename;
            string dest = Path.GetTempPath();
            dest = dest.Remove(dest.Length - 1);
            ce_copy.CopyFromDevice(images, dest, false);
        }

        /// <summary>
        /// Returns the next index while it stays inside pic_names_array, else -1: with 3 names,
        /// index 2 yields -1.
        /// </summary>
        private int GetNextImageFromThumbListview(int current_index)
        {
            if (current_index + 1 < pic_names_array.Count)
            {
                return current_index + 1;
            }
            else
                return -1;
        }

        /// <summary>
        /// Returns the previous index unless it would be negative, in which case -1.
        /// </summary>
        private int GetPreviousImageFromThumbListview(int current_index)
        {
            if (current_index - 1 >= 0)
            {
                return current_index - 1;
            }
            else
                return -1;
        }
    }
}
