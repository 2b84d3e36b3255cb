/*
 * Window searches the licence hook makes: they search this program's own open forms.
 */
using System;
using System.Windows.Forms;

namespace LNSSPlugIn
{
    public class FindCustomCombo
    {
        public FindCustomCombo(string parentCaption, string selection) { }
        public IntPtr Search() { throw new NotImplementedException(); }
    }

    public class FindInternetExplorer
    {
        public FindInternetExplorer(string caption) { }
        public IntPtr Search() { throw new NotImplementedException(); }
    }
}
