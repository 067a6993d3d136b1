using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace OutlookStyleControls
{
    /// <summary>
    /// Handler for OutlookBar.ButtonClicked.
    /// </summary>
    public delegate void OutlookBarButtonClickEventHandler(object sender, OutlookBarButtonClickEventArgs e);

    /// <summary>
    /// The button that was selected and its position in the bar.
    /// </summary>
    public class OutlookBarButtonClickEventArgs : EventArgs
    {
        #region Class Members
        private OutlookBarButton button;
        private int index;
        #endregion

        #region Constructors
        public OutlookBarButtonClickEventArgs(OutlookBarButton button, int index)
        {
            this.button = button;
            this.index = index;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The selected button
        /// </summary>
        public OutlookBarButton Button
        {
            get { return button; }
        }

        /// <summary>
        /// Index of the selected button in OutlookBar.Buttons, 0 being the top one
        /// </summary>
        public int Index
        {
            get { return index; }
        }
        #endregion
    }

    /// <summary>
    /// The buttons of an OutlookBar, top to bottom.
    /// </summary>
    public class OutlookBarButtonCollection : System.Collections.CollectionBase
    {
        #region Class Members
        private OutlookBar owner;
        #endregion

        #region Constructors
        public OutlookBarButtonCollection(OutlookBar owner)
        {
            this.owner = owner;
        }
        #endregion

        /// <summary>
        /// Appends the button under the others and makes the bar its parent, so it takes the
        /// bar's height, width, font and colours.
        /// </summary>
        public OutlookBarButton Add(OutlookBarButton button)
        {
            button.Parent = owner;
            List.Add(button);
            owner.Invalidate();
            return button;
        }

        /// <summary>
        /// Gets the button at the specified index. An out-of-range index throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public OutlookBarButton this[int index]
        {
            get { return (OutlookBarButton)List[index]; }
        }

        /// <summary>
        /// Returns the index of the button, or -1 when it is not in the bar.
        /// </summary>
        public int IndexOf(OutlookBarButton button)
        {
            return List.IndexOf(button);
        }
    }

    /// <summary>
    /// A vertical bar of buttons in the style of the Outlook navigation pane. One button is
    /// selected at a time; selecting one raises ButtonClicked.
    /// </summary>
    public class OutlookBar : Control
    {
        #region Class Members
        private OutlookBarButtonCollection buttons;
        private OutlookBarButton selectedButton = null;
        private OutlookBarButton hoveringButton = null;
        private int buttonHeight = 30;

        private Color gradientButtonNormalLight = Color.FromArgb(227, 239, 255);
        private Color gradientButtonNormalDark = Color.FromArgb(135, 173, 228);
        private Color gradientButtonHoverLight = Color.FromArgb(255, 255, 220);
        private Color gradientButtonHoverDark = Color.FromArgb(247, 192, 91);
        private Color gradientButtonSelectedLight = Color.FromArgb(251, 230, 148);
        private Color gradientButtonSelectedDark = Color.FromArgb(238, 149, 21);
        #endregion

        #region Events
        /// <summary>
        /// Raised when a button becomes selected, by a click or by SelectButton.
        /// </summary>
        public event OutlookBarButtonClickEventHandler ButtonClicked;
        #endregion

        #region Constructors
        public OutlookBar()
        {
            buttons = new OutlookBarButtonCollection(this);
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The buttons, painted from the top in this order
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Data")]
        [Description("The buttons of the bar")]
        public OutlookBarButtonCollection Buttons
        {
            get { return buttons; }
        }

        /// <summary>
        /// The selected button, null until one is selected
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public OutlookBarButton SelectedButton
        {
            get { return selectedButton; }
        }

        /// <summary>
        /// Height of every button
        /// </summary>
        [Category("Appearance")]
        [Description("Height of every button")]
        [DefaultValue(30)]
        public int ButtonHeight
        {
            get { return buttonHeight; }
            set
            {
                buttonHeight = value;
                Invalidate();
            }
        }

        [Category("Appearance")]
        [Description("Top colour of a button that is neither selected nor hovered")]
        public Color GradientButtonNormalLight
        {
            get { return gradientButtonNormalLight; }
            set { gradientButtonNormalLight = value; Invalidate(); }
        }

        [Category("Appearance")]
        [Description("Bottom colour of a button that is neither selected nor hovered")]
        public Color GradientButtonNormalDark
        {
            get { return gradientButtonNormalDark; }
            set { gradientButtonNormalDark = value; Invalidate(); }
        }

        [Category("Appearance")]
        [Description("Top colour of the button under the mouse")]
        public Color GradientButtonHoverLight
        {
            get { return gradientButtonHoverLight; }
            set { gradientButtonHoverLight = value; Invalidate(); }
        }

        [Category("Appearance")]
        [Description("Bottom colour of the button under the mouse")]
        public Color GradientButtonHoverDark
        {
            get { return gradientButtonHoverDark; }
            set { gradientButtonHoverDark = value; Invalidate(); }
        }

        [Category("Appearance")]
        [Description("Top colour of the selected button")]
        public Color GradientButtonSelectedLight
        {
            get { return gradientButtonSelectedLight; }
            set { gradientButtonSelectedLight = value; Invalidate(); }
        }

        [Category("Appearance")]
        [Description("Bottom colour of the selected button")]
        public Color GradientButtonSelectedDark
        {
            get { return gradientButtonSelectedDark; }
            set { gradientButtonSelectedDark = value; Invalidate(); }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Selects the button at index exactly as a click on it would: a disabled button is left
        /// alone and raises nothing, an enabled one becomes selected and ButtonClicked is raised.
        /// </summary>
        public void SelectButton(int index)
        {
            OutlookBarButton button = buttons[index];

            if (!button.Enabled)
                return;

            selectedButton = button;
            Invalidate();
            OnButtonClicked(new OutlookBarButtonClickEventArgs(button, index));
        }
        #endregion

        #region Overrides and Helpers
        protected virtual void OnButtonClicked(OutlookBarButtonClickEventArgs e)
        {
            if (ButtonClicked != null)
                ButtonClicked(this, e);
        }

        /// <summary>
        /// Index of the button under the point y, or -1 below the last button.
        /// </summary>
        private int HitTest(int y)
        {
            if (y < 0 || buttonHeight <= 0)
                return -1;

            int index = y / buttonHeight;
            return index < buttons.Count ? index : -1;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            for (int i = 0; i < buttons.Count; i++)
            {
                OutlookBarButton button = buttons[i];
                button.PaintButton(e.Graphics, 1, i * buttonHeight,
                    button == selectedButton, button == hoveringButton);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            int index = HitTest(e.Y);
            OutlookBarButton button = index >= 0 ? buttons[index] : null;
            if (button != hoveringButton)
            {
                hoveringButton = button;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (hoveringButton != null)
            {
                hoveringButton = null;
                Invalidate();
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            if (e.Button != MouseButtons.Left)
                return;

            int index = HitTest(e.Y);
            if (index >= 0)
                SelectButton(index);
        }
        #endregion
    }
}
