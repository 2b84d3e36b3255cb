/*
 * Mirrors the Win32 header control item structure; field order and sizes must match the native
 * layout for marshaling.
 */
using System;
using System.Windows.Forms;

namespace ListViewItemComparer
{
    struct HDITEM
    {
        public UInt32 mask;
        public int cxy;
        public IntPtr pszText;
        public IntPtr hbm;
        public int cchTextMax;
        public int fmt;
        public IntPtr lParam;
        public int iImage;
        public int iOrder;
        public UInt32 type;
        public IntPtr pvFilter;
    };
}
