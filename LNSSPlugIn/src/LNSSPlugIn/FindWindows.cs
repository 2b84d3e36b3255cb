/*
 * Window searches the licence hook makes: they search this program's own open forms and return
 * the window handle found, IntPtr.Zero when there is none.
 */
using System;
using System.Windows.Forms;

namespace LNSSPlugIn
{
    /// <summary>The product combo box (accessible name: the selection text) of the form with the parent caption.</summary>
    public class FindCustomCombo
    {
        private readonly string selection;
        private readonly string parentCaption;

        public FindCustomCombo(string selection, string parentCaption)
        {
            this.selection = selection;
            this.parentCaption = parentCaption;
        }

        public IntPtr Search()
        {
            return Search(parentCaption, typeof(ComboBox), selection);
        }

        /// <summary>The first control of the type (and accessible name, when one is given) on an
        /// open form with the caption.</summary>
        internal static IntPtr Search(string caption, Type type, string accessibleName)
        {
            foreach (Form form in Application.OpenForms)
                if (form.Text == caption)
                {
                    Control control = Find(form, type, accessibleName);
                    if (control != null)
                        return control.Handle;
                }
            return IntPtr.Zero;
        }

        private static Control Find(Control parent, Type type, string accessibleName)
        {
            foreach (Control child in parent.Controls)
            {
                if (type.IsInstanceOfType(child) && (accessibleName == null || child.AccessibleName == accessibleName))
                    return child;
                Control found = Find(child, type, accessibleName);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    /// <summary>The browser control of the form with the caption.</summary>
    public class FindInternetExplorer
    {
        private readonly string caption;

        public FindInternetExplorer(string caption)
        {
            this.caption = caption;
        }

        public IntPtr Search()
        {
            return FindCustomCombo.Search(caption, typeof(WebBrowser), null);
        }
    }
}
