/*
 * The program's strings by module, a plug-in's connection-string file, its licensing file and
 * image keys, and the named mutex that serialises schedule edits.
 *
 * Formats: strings  <Strings><module name=".."><string id="..">text</string></module></Strings>
 *          settings <Settings><image key=".." file=".."/></Settings> (file names in the images folder)
 *          licence  <Licensing><key>..</key></Licensing>
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace reporterCRMI
{
    /// <summary>Strings by module: SetModule, then GetString. A missing file throws in the
    /// constructor; a missing module or key reads "". With several files, their modules are
    /// read as one file's (a module name found in two files reads the first's).</summary>
    public class ResStrings
    {
        private readonly XmlDocument document = new XmlDocument();
        private XmlElement module;

        public ResStrings(params string[] fileNames)
        {
            document.Load(fileNames[0]);
            for (int i = 1; i < fileNames.Length; i++)
            {
                XmlDocument more = new XmlDocument();
                more.Load(fileNames[i]);
                foreach (XmlNode moreModule in more.SelectNodes("Strings/module"))
                    document.DocumentElement.AppendChild(document.ImportNode(moreModule, true));
            }
        }

        public void SetModule(string moduleName)
        {
            module = Framework.Find(document, "Strings/module", "name", moduleName);
        }

        public string GetString(string id)
        {
            XmlElement text = module == null ? null : Framework.Find(module, "string", "id", id);
            return text == null ? "" : text.InnerText;
        }

        /// <summary>The string with {0}, {1}, ... replaced by the arguments in order.</summary>
        public string GetFormatedString(string id, params string[] args)
        {
            string text = GetString(id);
            for (int i = 0; i < args.Length; i++)
                text = text.Replace("{" + i + "}", args[i]);
            return text;
        }
    }

    public class PluginSettings
    {
        private readonly string connectionStringFile;

        /// <summary>settingsFile (Settings.dta) holds nothing this program reads; it may be null.</summary>
        public PluginSettings(string settingsFile, string connectionStringFile)
        {
            this.connectionStringFile = connectionStringFile;
        }

        /// <summary>The first line of the connection-string file, its relative Data Source made
        /// absolute against the file's folder; "" when the file is missing.</summary>
        public string ConnectionString
        {
            get
            {
                if (!File.Exists(connectionStringFile))
                    return "";
                string line = "";
                foreach (string l in File.ReadAllLines(connectionStringFile))
                    if (l.Trim().Length > 0)
                    {
                        line = l.Trim();
                        break;
                    }
                string[] parts = line.Split(';');
                for (int i = 0; i < parts.Length; i++)
                {
                    int eq = parts[i].IndexOf('=');
                    if (eq < 0 || parts[i].Substring(0, eq).Trim().ToLowerInvariant() != "data source")
                        continue;
                    string source = parts[i].Substring(eq + 1).Trim();
                    if (!Path.IsPathRooted(source))
                        parts[i] = parts[i].Substring(0, eq + 1) + Path.Combine(Path.GetDirectoryName(Path.GetFullPath(connectionStringFile)), source);
                }
                return String.Join(";", parts);
            }
        }
    }

    public class Licensing
    {
        private readonly string fileName;

        public Licensing(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>The key of the licensing file; "" when it holds none or is missing.</summary>
        public string LicenseKey
        {
            get
            {
                if (!File.Exists(fileName))
                    return "";
                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);
                XmlNode key = doc.SelectSingleNode("Licensing/key");
                return key == null ? "" : key.InnerText.Trim();
            }
        }
    }

    public class PluginImages
    {
        private readonly XmlDocument document = new XmlDocument();
        private readonly string imagesFolder;

        public PluginImages(string settingsFile, string imagesFolder)
        {
            document.Load(settingsFile);
            this.imagesFolder = imagesFolder;
        }

        /// <summary>The path of the image file for the key; null for an unknown key.</summary>
        public string GetImageFile(string key)
        {
            XmlElement image = Framework.Find(document, "Settings/image", "key", key);
            return image == null ? null : Path.Combine(imagesFolder, image.GetAttribute("file"));
        }
    }

    /// <summary>A named mutex, waited for and released on the thread that created it.</summary>
    public class MutexClass
    {
        private Mutex mutex;

        /// <summary>1 when the mutex object was created or opened, 0 otherwise.</summary>
        public int createMutex(bool initiallyOwned, string name)
        {
            try
            {
                mutex = new Mutex(initiallyOwned, name);
                return 1;
            }
            catch (Exception ex)
            {
                GfiLogging.GFILog.LogEntry(GfiLogging.GFILogType.Error, "Mutex " + name + ": " + ex.Message);
                return 0;
            }
        }

        /// <summary>True when the mutex is owned within the time (also when its last owner
        /// ended without releasing it).</summary>
        public bool waitMutex(int milliseconds, bool exitContext)
        {
            try
            {
                return mutex.WaitOne(milliseconds, exitContext);
            }
            catch (AbandonedMutexException)
            {
                return true;
            }
        }

        public void releaseMutex()
        {
            mutex.ReleaseMutex();
        }
    }

    /// <summary>Finds an open form of this program by its caption.</summary>
    public class FindDialog
    {
        private readonly string caption;

        public FindDialog(string caption)
        {
            this.caption = caption;
        }

        /// <summary>The first open form with the caption; a wrapper of a null handle when none.</summary>
        public IWin32Window Search()
        {
            foreach (Form form in Application.OpenForms)
                if (form.Text == caption)
                    return new WindowWrapper(form.Handle);
            return new WindowWrapper(IntPtr.Zero);
        }

        public class WindowWrapper : IWin32Window
        {
            private readonly IntPtr handle;

            public WindowWrapper(IntPtr handle)
            {
                this.handle = handle;
            }

            public IntPtr Handle { get { return handle; } }
        }
    }

    /// <summary>The evaluation message with its purchase link.</summary>
    public class EvalMessageBox : Form
    {
        public EvalMessageBox(string productName, string message, string purchaseUrl, int linkStart, int linkCount)
        {
            Text = productName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(360, 130);

            LinkLabel label = new LinkLabel();
            label.Text = message;
            label.LinkArea = new LinkArea(linkStart, linkCount);
            label.Location = new Point(12, 12);
            label.Size = new Size(336, 70);
            label.LinkClicked += delegate { Process.Start(purchaseUrl); };

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(273, 95);

            Controls.Add(label);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
