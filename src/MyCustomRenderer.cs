using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace TalvoVik
{
    /// <summary>
    /// Class that represents a custom renderer.
    /// Note that it inherits from ToolStripProfessionalRenderer
    /// </summary>
    public class MyCustomRenderer : ToolStripProfessionalRenderer
    {
    

        /// <summary>Initializes a new instance of the MyCustomRenderer class.</summary>
        public MyCustomRenderer()
            : base(new MyCustomColorTable())
        {
        }

       

        /// <summary>
        /// Left empty so that the professional renderer's border line is not drawn.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
     
        /// <summary>Represents a custom color table.</summary>
        public class MyCustomColorTable : ProfessionalColorTable
        {
            /// <summary>
            /// Initializes a new instance of the MyCustomColorTable class.
            /// </summary>
            public MyCustomColorTable()
            {
            }
            /// <summary>
            /// The starting background color of a ToolStrip.
            /// </summary>
            public override Color ToolStripGradientBegin
            {
                get
                {
                   // Begin and end share this tint, with white in the middle, so the strip is
                   // lightest at its centre.
                   return Color.FromArgb(236, 243, 246);
                }
            }
            public override Color ToolStripGradientMiddle
            {
                get
                {
                    return Color.White;
                }
            }
            public override Color ToolStripGradientEnd
            {
                get
                {
                    return Color.FromArgb(236, 243, 246);
                }
            }
        }

    }




}
