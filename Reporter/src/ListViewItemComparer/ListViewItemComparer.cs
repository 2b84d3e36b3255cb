/*
 * Sorts ListView rows by one column and sets column header images through Win32 messages. Cells
 * are compared as dates when both parse and as text otherwise. SortList first resets every
 * column's header image, then installs a new comparer for the chosen column and order, sorts, and
 * marks the sorted column. SetHeaderImageList must attach the image list to the header control for
 * those images to show.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections;

namespace ListViewItemComparer
{
	 
	// ListViewItemComparer class based on IComparer
	internal partial class ListViewItemComparer : IComparer
	{
		/// <summary>
		/// The column index must exist in every row, since both the date path and the text path
		/// read SubItems with it.
		/// </summary>
		private int m_nColumn;
		private SortOrder order = SortOrder.Ascending;
		
		public ListViewItemComparer()
		{
			m_nColumn = 0;
		}

		public ListViewItemComparer( int p_nColumn, SortOrder order)
		{
			m_nColumn = p_nColumn;
			this.order = order;
		}

		public int Compare( object x, object y)
		{
            int returnVal;
                // Try to parse the two objects into DateTime objects.
                try
                {
                    // If either cell fails to parse, control drops to the text comparison, so a
                    // date cell and a non-date cell are compared as text.
                    DateTime firstDate =
                        DateTime.Parse(((ListViewItem)x).SubItems[m_nColumn].Text);
                    DateTime secondDate =
                        DateTime.Parse(((ListViewItem)y).SubItems[m_nColumn].Text);
                    returnVal = DateTime.Compare(firstDate, secondDate);
                }
                // If neither compared object has a valid date format, compare
                // as a string.
                catch
                {
                    // Compare the two items as a string.
                returnVal = String.Compare(((ListViewItem)x).SubItems[m_nColumn].Text,
                        ((ListViewItem)y).SubItems[m_nColumn].Text);
                }
                // Negation reverses the order, so a comparison result of 1 becomes -1 under
                // Descending.
                if (order == SortOrder.Descending)
                    returnVal *= -1;
                return returnVal;	
				}
        #region ListViewHelper Class
        [DllImport("USER32.DLL")]
        public static extern IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

        public static void SetHeaderImageList(ListView lv, ImageList il)
        {
            const int LVM_FIRST = 0x1000;
            const int LVM_GETHEADER = LVM_FIRST + 31;
            const int HDM_FIRST = 0x1200;
            const int HDM_SETIMAGELIST = HDM_FIRST + 8;

            // Gets the ListView's header control handle; the image list is then sent to that
            // header, not to the list itself.
            IntPtr hdr = SendMessage(lv.Handle, LVM_GETHEADER, new IntPtr(0), new IntPtr(0));

            SendMessage(hdr, HDM_SETIMAGELIST, new IntPtr(0), il.Handle);
        }

        public static void SortList(ListView lv, int columnIdx, SortOrder order)
        {
            for (int i = 0; i < lv.Columns.Count; i++)
                SetHeaderImage(lv.Columns[i], 3);

            lv.ListViewItemSorter = new ListViewItemComparer(columnIdx, order);
            lv.Sort();
            if (order == SortOrder.Ascending)
                SetHeaderImage(lv.Columns[columnIdx], 1);
            else
                SetHeaderImage(lv.Columns[columnIdx], 2);
        }
        #endregion
    }	
}
