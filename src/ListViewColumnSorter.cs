using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;

namespace TalvoVik
{
    /// <summary>
    /// How the values of a list column are compared.
    /// </summary>
    public enum SortColumnTypes
    {
        /// <summary>Case-insensitive text.</summary>
        StringType,
        /// <summary>Numbers; text that does not parse is compared as text.</summary>
        NumberType,
        /// <summary>Dates; text that does not parse is compared as text.</summary>
        DateType,
        /// <summary>
        /// Items whose Tag is true (folders and "..") before files, ".." first of all, then the
        /// file browser's columns: Name as case-insensitive text, Size by unit (B, K, M) and
        /// number, Date as month/day/year.
        /// </summary>
        FileBrowserType
    }

    /// <summary>
    /// Sorts a ListView by the clicked column. It sets itself as the list's ListViewItemSorter and
    /// handles its ColumnClick: a click on the sorted column reverses the order, a click on
    /// another column sorts by that column ascending.
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        #region Class Members
        private ListView listView;
        private hitColumnHeaderCollection columnHeaders = new hitColumnHeaderCollection();
        private int sortColumn = 0;
        private SortOrder order = SortOrder.None;
        #endregion

        #region Constructors
        /// <summary>
        /// Attaches the sorter to lv. types gives the sort type of each column from the first;
        /// columns past the end of the array use the last type given, or StringType when the array
        /// is empty. With sortNow the list is sorted by the first column ascending at once;
        /// otherwise Order stays None, which leaves the items unsorted until Order is set or a
        /// column is clicked.
        /// </summary>
        public ListViewColumnSorter(ref ListView lv, bool sortNow, SortColumnTypes[] types)
        {
            listView = lv;

            if (types != null)
                foreach (SortColumnTypes type in types)
                    columnHeaders.Add(new hitColumnHeader(type));

            if (sortNow)
                order = SortOrder.Ascending;

            listView.ListViewItemSorter = this;
            listView.ColumnClick += new ColumnClickEventHandler(listView_ColumnClick);

            if (sortNow)
                listView.Sort();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Index of the column the items are sorted by
        /// </summary>
        public int SortColumn
        {
            get { return sortColumn; }
            set { sortColumn = value; }
        }

        /// <summary>
        /// Sort direction. None makes every pair compare equal.
        /// </summary>
        public SortOrder Order
        {
            get { return order; }
            set { order = value; }
        }
        #endregion

        #region Event Handlers
        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column == sortColumn)
            {
                order = (order == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
            }
            else
            {
                sortColumn = e.Column;
                order = SortOrder.Ascending;
            }

            listView.Sort();
        }
        #endregion

        #region IComparer Members
        /// <summary>
        /// Compares two ListViewItems by the sort column. Descending reverses the result, except
        /// that for FileBrowserType ".." and folders stay before files.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (order == SortOrder.None)
                return 0;

            ListViewItem itemX = (ListViewItem)x;
            ListViewItem itemY = (ListViewItem)y;
            int sign = (order == SortOrder.Descending) ? -1 : 1;
            string textX = GetColumnText(itemX);
            string textY = GetColumnText(itemY);

            switch (GetSortType())
            {
                case SortColumnTypes.FileBrowserType:
                    {
                        bool upX = itemX.Text == "..";
                        bool upY = itemY.Text == "..";
                        if (upX != upY)
                            return upX ? -1 : 1;

                        bool folderX = IsFolder(itemX);
                        bool folderY = IsFolder(itemY);
                        if (folderX != folderY)
                            return folderX ? -1 : 1;

                        if (sortColumn == 1)
                            return sign * CompareFileSize(textX, textY);
                        if (sortColumn == 2)
                            return sign * CompareFileDate(textX, textY);
                        return sign * CompareText(textX, textY);
                    }

                case SortColumnTypes.NumberType:
                    {
                        double numberX, numberY;
                        if (double.TryParse(textX, NumberStyles.Any, CultureInfo.CurrentCulture, out numberX) &&
                            double.TryParse(textY, NumberStyles.Any, CultureInfo.CurrentCulture, out numberY))
                            return sign * numberX.CompareTo(numberY);

                        return sign * CompareText(textX, textY);
                    }

                case SortColumnTypes.DateType:
                    {
                        DateTime dateX, dateY;
                        if (DateTime.TryParse(textX, out dateX) && DateTime.TryParse(textY, out dateY))
                            return sign * dateX.CompareTo(dateY);

                        return sign * CompareText(textX, textY);
                    }

                default:
                    return sign * CompareText(textX, textY);
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// The sort type of the sort column; past the given types the last one applies.
        /// </summary>
        private SortColumnTypes GetSortType()
        {
            if (columnHeaders.Count == 0)
                return SortColumnTypes.StringType;

            if (sortColumn < columnHeaders.Count)
                return columnHeaders[sortColumn].SortType;

            return columnHeaders[columnHeaders.Count - 1].SortType;
        }

        /// <summary>
        /// The item's text in the sort column; empty when the item has no such sub-item, as
        /// folders have only a name.
        /// </summary>
        private string GetColumnText(ListViewItem item)
        {
            if (sortColumn < item.SubItems.Count)
                return item.SubItems[sortColumn].Text;

            return string.Empty;
        }

        private static bool IsFolder(ListViewItem item)
        {
            return (item.Tag is bool) && (bool)item.Tag;
        }

        /// <summary>
        /// Compares sizes as CeBrowser writes them ("900B", "1.5K", "2.29M"): by unit, then by
        /// number; text that does not parse is compared as text.
        /// </summary>
        private static int CompareFileSize(string x, string y)
        {
            double numberX, numberY;
            int unitX = (x.Length > 0) ? "BKM".IndexOf(x[x.Length - 1]) : -1;
            int unitY = (y.Length > 0) ? "BKM".IndexOf(y[y.Length - 1]) : -1;
            if (unitX < 0 || unitY < 0 ||
                !double.TryParse(x.Substring(0, x.Length - 1), NumberStyles.Float, CultureInfo.CurrentCulture, out numberX) ||
                !double.TryParse(y.Substring(0, y.Length - 1), NumberStyles.Float, CultureInfo.CurrentCulture, out numberY))
                return CompareText(x, y);

            return (unitX != unitY) ? unitX.CompareTo(unitY) : numberX.CompareTo(numberY);
        }

        /// <summary>
        /// Compares dates as CeBrowser writes them (month/day/year); text that does not parse is
        /// compared as text.
        /// </summary>
        private static int CompareFileDate(string x, string y)
        {
            DateTime dateX, dateY;
            if (DateTime.TryParseExact(x, "M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateX) &&
                DateTime.TryParseExact(y, "M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateY))
                return dateX.CompareTo(dateY);

            return CompareText(x, y);
        }

        private static int CompareText(string x, string y)
        {
            return string.Compare(x, y, StringComparison.CurrentCultureIgnoreCase);
        }
        #endregion
    }
}
