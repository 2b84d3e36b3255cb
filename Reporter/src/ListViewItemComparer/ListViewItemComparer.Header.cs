/*
 * Shows a sort image on one column header through the Win32 header control of the list: the
 * header item's format is read (HDM_GETITEM), the image flag set with the image index or cleared,
 * and the item written back (HDM_SETITEM). SortList passes 1 for ascending, 2 for descending and
 * 3 to take the image away; the images are those of the image list SetHeaderImageList attached.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ListViewItemComparer
{
	internal partial class ListViewItemComparer
	{
		public static void SetHeaderImage(ColumnHeader column, int imageIndex)
		{
			const int LVM_FIRST = 0x1000;
			const int LVM_GETHEADER = LVM_FIRST + 31;
			const int HDM_FIRST = 0x1200;
			const int HDM_GETITEM = HDM_FIRST + 11;
			const int HDM_SETITEM = HDM_FIRST + 12;
			const uint HDI_FORMAT = 0x0004;
			const uint HDI_IMAGE = 0x0020;
			const int HDF_IMAGE = 0x0800;
			const int HDF_BITMAP_ON_RIGHT = 0x1000;
			const int ResetImage = 3;

			IntPtr hdr = SendMessage(column.ListView.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);

			HDITEM item = new HDITEM();
			item.mask = HDI_FORMAT | HDI_IMAGE;
			IntPtr pItem = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(HDITEM)));
			try
			{
				Marshal.StructureToPtr(item, pItem, false);
				SendMessage(hdr, HDM_GETITEM, new IntPtr(column.Index), pItem);
				item = (HDITEM)Marshal.PtrToStructure(pItem, typeof(HDITEM));

				item.mask = HDI_FORMAT | HDI_IMAGE;
				if (imageIndex == ResetImage)
				{
					item.fmt &= ~(HDF_IMAGE | HDF_BITMAP_ON_RIGHT);
				}
				else
				{
					item.fmt |= HDF_IMAGE | HDF_BITMAP_ON_RIGHT;
					item.iImage = imageIndex;
				}
				Marshal.StructureToPtr(item, pItem, true);
				SendMessage(hdr, HDM_SETITEM, new IntPtr(column.Index), pItem);
			}
			finally
			{
				Marshal.FreeHGlobal(pItem);
			}
		}
	}
}
