/*
 * The program's strings by module, a plug-in's connection-string file, its licensing file and
 * image keys, and the named mutex that serialises schedule edits.
 */
using System;
using System.Windows.Forms;

namespace reporterCRMI
{
    public class ResStrings
    {
        public ResStrings(string fileName) { }
        public void SetModule(string module) { throw new NotImplementedException(); }
        public string GetString(string id) { throw new NotImplementedException(); }
        public string GetFormatedString(string id, params string[] args) { throw new NotImplementedException(); }
    }

    public class PluginSettings
    {
        public PluginSettings(string settingsFile, string connectionStringFile) { }
        public string ConnectionString { get { throw new NotImplementedException(); } }
    }

    public class Licensing
    {
        public Licensing(string fileName) { }
        public string LicenseKey { get { throw new NotImplementedException(); } }
    }

    public class PluginImages
    {
        public PluginImages(string settingsFile, string imagesFolder) { }
        public string GetImageFile(string key) { throw new NotImplementedException(); }
    }

    public class MutexClass
    {
        public int createMutex(bool initiallyOwned, string name) { throw new NotImplementedException(); }
        public bool waitMutex(int milliseconds, bool exitContext) { throw new NotImplementedException(); }
        public void releaseMutex() { throw new NotImplementedException(); }
    }

    /// <summary>Finds an open form of this program by its caption.</summary>
    public class FindDialog
    {
        public FindDialog(string caption) { }
        public IWin32Window Search() { throw new NotImplementedException(); }

        public class WindowWrapper : IWin32Window
        {
            public IntPtr Handle { get { throw new NotImplementedException(); } }
        }
    }

    /// <summary>The evaluation message with its purchase link.</summary>
    public class EvalMessageBox : Form
    {
        public EvalMessageBox(string productName, string message, string purchaseUrl, int linkStart, int linkCount) { }
    }
}
