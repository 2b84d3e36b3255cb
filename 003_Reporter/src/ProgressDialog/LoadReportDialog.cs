/*
 * A modal progress form with a bar, a text and an optional cancel button. A worker thread drives
 * it through IProgressCallback while it is shown on the UI thread.
 */
using System;
using System.Windows.Forms;

namespace ProgressDialog
{
    public interface IProgressCallback
    {
        void SetText(string text);
        void setWindowText(string text);
        void Increment(int val);
        void StepTo(int val);
        void End();
    }

    public class LoadReportDialog : Form, IProgressCallback
    {
        public LoadReportDialog(bool showCancel)
        {
        }

        public void SetText(string text) { throw new NotImplementedException(); }
        public void setWindowText(string text) { throw new NotImplementedException(); }
        public void Increment(int val) { throw new NotImplementedException(); }
        public void StepTo(int val) { throw new NotImplementedException(); }
        public void End() { throw new NotImplementedException(); }
    }
}
