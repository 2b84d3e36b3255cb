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
            foreach (Form form in Application.OpenForms)
                if (form.Text == parentCaption)
                {
                    Control combo = Find(form, typeof(ComboBox), selection);
                    if (combo != null)
                        return combo.Handle;
                }
            return IntPtr.Zero;
        }

        /// <summary>First control of the type (and accessible name, when one is given) under parent.</summary>
        internal static Control Find(Control parent, Type type, string accessibleName)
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
            foreach (Form form in Application.OpenForms)
                if (form.Text == caption)
                {
                    Control browser = FindCustomCombo.Find(form, typeof(WebBrowser), null);
                    if (browser != null)
                        return browser.Handle;
                }
            return IntPtr.Zero;
        }
    }
}
