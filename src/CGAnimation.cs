using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace TalvoVik
{
    /// <summary>
    /// The animations a CGAnimation can show.
    /// </summary>
    public enum CGAVIFileType
    {
        [CGDescription(typeof(CGAVIFileType), "CopyFile")]
        CopyFile
    }

    /// <summary>
    /// Reads strings from the resources embedded for a type.
    /// </summary>
    public class CGResource
    {
        /// <summary>
        /// Returns the string named key from the resources of type (the resource set named after
        /// type's full name in its assembly), or key itself when there is no such resource set or
        /// string.
        /// </summary>
        public static string GetString(Type type, string key)
        {
            try
            {
                ResourceManager manager = new ResourceManager(type.FullName, type.Assembly);
                string value = manager.GetString(key);
                return value != null ? value : key;
            }
            catch (MissingManifestResourceException)
            {
                return key;
            }
        }
    }

    /// <summary>
    /// Copy animation: a sheet of paper flies from one folder to another while the control is
    /// visible.
    /// </summary>
    public class CGAnimation : Control
    {
        #region Class Members
        private const int FrameCount = 20;
        private CGAVIFileType aviFileType = CGAVIFileType.CopyFile;
        private Timer timer = new Timer();
        private int frame = 0;
        #endregion

        #region Constructors
        public CGAnimation()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            timer.Interval = 60;
            timer.Tick += new EventHandler(timer_Tick);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The animation shown
        /// </summary>
        public CGAVIFileType AVIFileType
        {
            get { return aviFileType; }
            set { aviFileType = value; Invalidate(); }
        }
        #endregion

        #region Overrides and Helpers
        private void timer_Tick(object sender, EventArgs e)
        {
            frame = (frame + 1) % FrameCount;
            Invalidate();
        }

        /// <summary>
        /// The timer runs only while the control is actually shown.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            frame = 0;
            timer.Enabled = Visible;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int folderWidth = 32, folderHeight = 24;
            int top = (Height - folderHeight) / 2;
            int right = Width - folderWidth - 4;

            // The two folders
            DrawFolder(g, new Rectangle(4, top, folderWidth, folderHeight));
            DrawFolder(g, new Rectangle(right, top, folderWidth, folderHeight));

            // The sheet travels from the left folder to the right one along an arc.
            float t = frame / (float)(FrameCount - 1);
            int x = 4 + folderWidth / 2 + (int)(t * (right - 4));
            int y = top - (int)(Math.Sin(t * Math.PI) * top) + 2;
            Rectangle sheet = new Rectangle(x - 6, y, 12, 16);
            g.FillRectangle(Brushes.White, sheet);
            g.DrawRectangle(Pens.Gray, sheet);
        }

        private static void DrawFolder(Graphics g, Rectangle r)
        {
            g.FillRectangle(Brushes.Goldenrod, r.X, r.Y - 4, r.Width / 2, 5);
            g.FillRectangle(Brushes.Gold, r);
            g.DrawRectangle(Pens.DarkGoldenrod, r);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
        #endregion
    }
}
