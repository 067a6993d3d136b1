using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TalvoVik
{
    /// <summary>
    /// Shows an image from an image list at the left of a combo box's edit area. The image is a
    /// small PictureBox laid over the combo (same parent, in front of it) that follows the combo
    /// when it moves, resizes or changes parent. On Windows the edit's left margin is widened so
    /// the text starts after the image.
    /// </summary>
    public class TextBoxMarginCustomise
    {
        #region Imports
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        private const int EM_SETMARGINS = 0xD3;
        private const int EC_LEFTMARGIN = 0x1;
        #endregion

        #region Class Members
        private ImageList imageList;
        private int icon;
        private ComboBox combo;
        private PictureBox picture = new PictureBox();
        #endregion

        #region Properties
        /// <summary>
        /// The images to pick from
        /// </summary>
        public ImageList ImageList
        {
            get { return imageList; }
            set { imageList = value; UpdateImage(); }
        }

        /// <summary>
        /// Index in ImageList of the image shown
        /// </summary>
        public int Icon
        {
            get { return icon; }
            set { icon = value; UpdateImage(); }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Shows the image over the left of the combo's edit area from now on.
        /// </summary>
        public void Attach(ComboBox comboBox)
        {
            combo = comboBox;
            picture.SizeMode = PictureBoxSizeMode.CenterImage;
            picture.BackColor = combo.BackColor;
            UpdateImage();

            combo.Move += new EventHandler(combo_Changed);
            combo.Resize += new EventHandler(combo_Changed);
            combo.ParentChanged += new EventHandler(combo_Changed);
            combo.VisibleChanged += new EventHandler(combo_Changed);
            combo.HandleCreated += new EventHandler(combo_HandleCreated);

            Place();
            if (combo.IsHandleCreated)
                SetTextMargin();
        }
        #endregion

        #region Helpers
        private void combo_Changed(object sender, EventArgs e)
        {
            Place();
        }

        private void combo_HandleCreated(object sender, EventArgs e)
        {
            SetTextMargin();
        }

        private void UpdateImage()
        {
            if (imageList != null && icon >= 0 && icon < imageList.Images.Count)
                picture.Image = imageList.Images[icon];
            else
                picture.Image = null;
        }

        /// <summary>
        /// Puts the picture in the combo's parent, 3 pixels in from the combo's left edge and
        /// vertically centred on it.
        /// </summary>
        private void Place()
        {
            if (combo == null)
                return;

            if (picture.Parent != combo.Parent)
            {
                if (picture.Parent != null)
                    picture.Parent.Controls.Remove(picture);
                if (combo.Parent != null)
                    combo.Parent.Controls.Add(picture);
            }

            Size size = imageList != null ? imageList.ImageSize : new Size(16, 16);
            int height = Math.Min(size.Height, Math.Max(combo.Height - 4, 0));
            picture.Bounds = new Rectangle(combo.Left + 3, combo.Top + (combo.Height - height) / 2,
                size.Width, height);
            picture.Visible = combo.Visible;
            picture.BringToFront();
        }

        /// <summary>
        /// Moves the start of the text right of the image. Only the Win32 combo has a separate
        /// edit window for this; elsewhere the picture simply covers the left of the text.
        /// </summary>
        private void SetTextMargin()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;

            try
            {
                IntPtr edit = FindWindowEx(combo.Handle, IntPtr.Zero, "Edit", null);
                if (edit == IntPtr.Zero)
                    return;

                int width = (imageList != null ? imageList.ImageSize.Width : 16) + 2;
                SendMessage(edit, EM_SETMARGINS, (IntPtr)EC_LEFTMARGIN, (IntPtr)width);
            }
            catch (Exception)
            {
                // No margin: the picture still shows, over the first characters.
            }
        }
        #endregion
    }
}
