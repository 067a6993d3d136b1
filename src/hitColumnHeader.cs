/*
 * Holds the sort type and text alignment of one list view column. The sort-type-only constructor
 * defaults alignment to Left, and both are also exposed as settable properties.
 */
using System.ComponentModel;

namespace TalvoVik
{
    public class hitColumnHeader
    {
        #region Constructors

        /// <summary>
        /// Leaves the sort type at the SortColumnTypes value 0 and the alignment at Left, since
        /// Left is 0.
        /// </summary>
        public hitColumnHeader()
        {
        }

        public hitColumnHeader(SortColumnTypes SortType)
        {
            _SortType = SortType;
            _Alignment = System.Windows.Forms.HorizontalAlignment.Left;
        }

        public hitColumnHeader(SortColumnTypes SortType, System.Windows.Forms.HorizontalAlignment Alignment)
        {
            _SortType = SortType;
            _Alignment = Alignment;
        }
        #endregion

        #region Properties

        private SortColumnTypes _SortType;
        [Description("Set the sort type of the column.")]
        public SortColumnTypes SortType
        {
            get { return _SortType;}
            set { _SortType = value;}
        }

        private System.Windows.Forms.HorizontalAlignment _Alignment;
        [Description("Set the alignment of the column.")]
        public System.Windows.Forms.HorizontalAlignment Alignment
        {
            get { return _Alignment;}
            set { _Alignment = value;}
        }
        #endregion
    }
}
