/*
 * Represents one button of an OutlookBar and paints it. The button holds an image, text, hint, tag
 * and enabled state, while its size, font and gradient colours come from the parent bar. Setting
 * Image or Text invalidates the parent so the change is repainted. PaintButton first fills a
 * gradient chosen from the enabled, selected and hover states, then draws the text and image at
 * fixed left offsets.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace OutlookStyleControls
{
    /// <summary>
    /// Class that represents a single button in an OutlookBar
    /// </summary>
    public class OutlookBarButton
    {
        #region Class Members
        protected Image image = null;
        private bool enabled = true;
        protected string hint;
        protected object tag = null;
        /// <summary>
        /// Supplies button height, width, font and gradient colours; the Image and Text setters
        /// call Invalidate on it.
        /// </summary>
        protected OutlookBar parent = null;
        protected string text = null;
        protected int height = 0;
        #endregion

        #region Properties
        /// <summary>
        /// Indicates wether the button is enabled or not
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Behavior")]
        [Description("Indicates wether the button is enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// The image that will be displayed on the button
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Data")]
        [Description("The image that will be displayed on the button")]
        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                // Asks the owning bar to repaint so the new image appears.
                parent.Invalidate();
            }
        }

        /// <summary>
        /// Tooltip text
        /// </summary>
        [Description("Tooltip text")]
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Hint
        {
            get { return hint; }
            set { hint = value; }
        }

        /// <summary>
        /// User-defined data to be associated with the button
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Appearance")]
        [Description("User-defined data to be associated with the button")]
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        #endregion

        #region Constructors
        public OutlookBarButton()
        {
            // The parameterless constructor creates a separate bar, so Height, Width and painting
            // read that bar's settings until Parent is reassigned.
            parent = new OutlookBar();
            // Text starts empty rather than null, which the length check in PaintButton relies on.
            text = "";
        }

        public OutlookBarButton(OutlookBar parent)
        {
            this.parent = parent;
            text = "";
        }
        #endregion

        #region Internal Properties and Methods
        internal OutlookBar Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The text that will be displayed on the button
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Appearance")]
        [Description("The text that will be displayed on the button")]
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                parent.Invalidate();
            }
        }

        /// <summary>
        /// Follows the parent's ButtonHeight; 30 is used only when no parent is set.
        /// </summary>
        public int Height
        {
            get
            {
                if (parent != null)
                    return parent.ButtonHeight;

                return 30;
            }
        }

        /// <summary>
        /// Two pixels narrower than the parent, so a 150-pixel bar gives 148-pixel buttons; 60 when
        /// there is no parent.
        /// </summary>
        public int Width
        {
            get
            {
                if (parent != null)
                    return parent.Width - 2;

                return 60;
            }
        }
        #endregion

        /// <summary>
        /// The gradient rectangle always starts at x 0, and text and image use fixed left offsets,
        /// so in practice only y moves the drawing.
        /// </summary>
        public void PaintButton(Graphics graphics, int x, int y, bool IsSelected, bool IsHovering)
        {
            Brush buttonBrush;

            Rectangle rectGradient = new Rectangle(0, y, Width, Height);
            if (enabled)
            {
                // Selected buttons use the selected colours, swapped while hovered so the vertical
                // gradient flips; unselected buttons use the hover or normal pairs.
                if (IsSelected)
                {
                    if (IsHovering)
                        buttonBrush = new LinearGradientBrush(rectGradient,
                            parent.GradientButtonSelectedDark,
                            parent.GradientButtonSelectedLight, 90);
                    else
                        buttonBrush = new LinearGradientBrush(rectGradient,
                            parent.GradientButtonSelectedLight,
                            parent.GradientButtonSelectedDark, 90);
                }
                else
                {
                    if (IsHovering)
                        buttonBrush = new LinearGradientBrush(rectGradient,
                            parent.GradientButtonHoverLight,
                            parent.GradientButtonHoverDark, 90);
                    else
                        buttonBrush = new LinearGradientBrush(rectGradient,
                            parent.GradientButtonNormalLight,
                            parent.GradientButtonNormalDark, 90);
                }
            }
            else
            {
                // A disabled button ignores selection and hover and always gets the normal
                // gradient.
                buttonBrush = new LinearGradientBrush(rectGradient,
                    parent.GradientButtonNormalLight,
                    parent.GradientButtonNormalDark, 90);
            }

            graphics.FillRectangle(buttonBrush, x, y, Width, Height);
            // A new brush is created on every paint, so it is released right after the fill.
            buttonBrush.Dispose();

            // Draw The Button Text
            if (text.Length > 0)
                graphics.DrawString(Text, parent.Font, System.Drawing.Brushes.Black, 36f, y + Height / 2 - parent.Font.Height / 2);

            // Draw The Button Image
            if (image != null)
            {
                // Centres the image on x 18 and vertically in the button: a 16x16 image on a
                // 30-high button at y 60 is drawn at (10, 67).
                graphics.DrawImage(image, 18 - image.Width / 2, y + Height / 2 - image.Height / 2, image.Width, image.Height);
            }
        }
    }
}
