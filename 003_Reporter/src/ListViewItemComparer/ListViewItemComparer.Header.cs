using System;
using System.Windows.Forms;

namespace ListViewItemComparer
{
    internal partial class ListViewItemComparer
    {
        public static void SetHeaderImage(ColumnHeader column, int imageIndex) { throw new NotImplementedException(); }
    }
}
