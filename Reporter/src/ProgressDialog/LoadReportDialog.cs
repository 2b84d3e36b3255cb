/*
 * A modal progress form with a bar, a text and an optional cancel button. A worker thread drives
 * it through IProgressCallback while it is shown on the UI thread. Every call may come from any
 * thread and at any time: before ShowDialog has created the window the values are kept and shown
 * once it exists, and a close asked for before then ends the dialog as soon as it is shown.
 */
using System;
using System.Drawing;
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
        private Label labelText;
        private ProgressBar progressBar;
        private Button buttonCancel;

        // The wanted state, written by any thread and copied onto the controls on the UI thread.
        private readonly object _Lock = new object();
        private string _Text = "";
        private string _WindowText = "";
        private int _Value = 0;
        private bool _CloseAsked = false;
        private bool _Shown = false;
        private bool _Closed = false;

        public LoadReportDialog(bool showCancel)
        {
            labelText = new Label();
            progressBar = new ProgressBar();
            buttonCancel = new Button();
            SuspendLayout();

            labelText.Location = new Point(12, 12);
            labelText.Size = new Size(336, 32);

            progressBar.Location = new Point(12, 48);
            progressBar.Size = new Size(336, 20);
            progressBar.Minimum = 0;
            progressBar.Maximum = 100;

            buttonCancel.Text = "Cancel";
            buttonCancel.Location = new Point(273, 78);
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Visible = showCancel;

            ClientSize = new Size(360, showCancel ? 110 : 80);
            Controls.Add(labelText);
            Controls.Add(progressBar);
            Controls.Add(buttonCancel);
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
        }

        public void SetText(string text)
        {
            lock (_Lock)
                _Text = text;
            Post();
        }

        public void setWindowText(string text)
        {
            lock (_Lock)
                _WindowText = text;
            Post();
        }

        public void Increment(int val)
        {
            lock (_Lock)
                _Value = Math.Min(100, _Value + val);
            Post();
        }

        public void StepTo(int val)
        {
            lock (_Lock)
                _Value = Math.Max(0, Math.Min(100, val));
            Post();
        }

        /// <summary>The work is over: the bar is filled and the dialog closes.</summary>
        public void End()
        {
            lock (_Lock)
                _Value = 100;
            Close();
        }

        /// <summary>Closes the dialog from any thread, also before it is shown.</summary>
        public new void Close()
        {
            lock (_Lock)
                _CloseAsked = true;
            Post();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            lock (_Lock)
                _Shown = true;
            // Posted, so a close asked for already ends the dialog once its loop runs.
            BeginInvoke(new MethodInvoker(Apply));
        }

        /// <summary>Hands the state to the UI thread once the window exists; until then Load does it.</summary>
        private void Post()
        {
            lock (_Lock)
            {
                if (!_Shown)
                    return;
            }
            try
            {
                if (InvokeRequired)
                    BeginInvoke(new MethodInvoker(Apply));
                else
                    Apply();
            }
            catch (InvalidOperationException)
            {
                // The window is already gone: nothing is left to show.
            }
        }

        private void Apply()
        {
            if (IsDisposed)
                return;
            bool close;
            lock (_Lock)
            {
                labelText.Text = _Text;
                if (_WindowText.Length > 0)
                    Text = _WindowText;
                progressBar.Value = _Value;
                close = _CloseAsked && !_Closed;
                if (close)
                    _Closed = true;
            }
            if (close)
                base.Close();
        }
    }
}
