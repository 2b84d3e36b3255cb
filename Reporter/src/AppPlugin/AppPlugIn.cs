/*
 * Base of a report-pack plug-in: its files, strings, control, messages from the host, database
 * settings, licence check and the report run.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CommInterface;
using GfiLogging;
using reporterCRMI;

namespace AppPlugin
{
    /// <summary>A plug-in's run-parameter object, as the host calls it.</summary>
    public interface IEntityPlugin
    {
        UserControl PluginControl { get; }
        string[,] GetParametersValues(Filter filter, string runCondition);
        string[,] GetParametersValues(ScheduleSettings schedule, string runCondition, Filter filter);
        string[] GetDataParam(AppPlugIn plugin, Filter filter);
        string[] GetDataParam(AppPlugIn plugin, ScheduleSettings schedule, string connectionString, string databaseType, Filter filter);
    }

    public abstract partial class AppPlugIn : FrameworkPlugin
    {
        /// <summary>The host's control: the special wizards run on its thread (set by the host).</summary>
        public static UserControl AppCtrl;
        protected bool m_bLoading;
        protected Hashtable m_hGeneratedReportPlugins = new Hashtable();
        protected PluginConfig m_plugin;
        protected string m_sConfigFile;
        protected string m_sDataFile;
        protected string m_sDatabaseType;
        protected string m_sMainPluginId;
        /// <summary>Id of the host's selected node; the host sets it through OnRequest("SelectNode").</summary>
        public string m_strItemId = "";

        private ResStrings m_strings;
        private UserControl m_browser;

        /// <summary>The licence library's key check: 0 for a valid key.</summary>
        [DllImport("modlop.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int GetData([MarshalAs(UnmanagedType.LPWStr)] string dataParam);

        [DllImport("modlop.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int ProcessData([MarshalAs(UnmanagedType.LPWStr)] string dataParam, out int days);

        [DllImport("modlop.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int ProcessDataEx([MarshalAs(UnmanagedType.LPWStr)] string dataParam, out int nEval, out int p_nDays, out int p_nIps, out int p_nEdition);

        /// <summary>The program's strings (Strings.xml of the install folder) with the plug-in's
        /// (its sort field names for the wizard's sort page).</summary>
        public ResStrings Strings { get { return m_strings ?? (m_strings = new ResStrings(Config.ModuleStringsFile, m_plugin.ModuleStringsFile)); } }

        /// <summary>The scheduling service writes its process id to this file while it runs.</summary>
        public static string SchedulerPidFile { get { return Path.Combine(Config.InstallFolder, "Scheduler.pid"); } }

        /// <summary>
        /// Builds the plug-in's control (it shows the product name) and takes the database type
        /// from the connection string.
        /// </summary>
        public void CreateBrowserPlugin()
        {
            m_sDatabaseType = GetDatabaseType();
            m_browser = new UserControl();
            m_browser.Dock = DockStyle.Fill;
            Label title = new Label();
            title.Text = m_plugin.ProductName;
            title.Dock = DockStyle.Top;
            title.Height = 30;
            title.Font = new Font(title.Font, FontStyle.Bold);
            m_browser.Controls.Add(title);
        }

        public UserControl GetPluginControl()
        {
            return m_browser;
        }

        /// <summary>
        /// Messages from the host. "SelectNode" (param[0]: the node id) makes that node the item
        /// the menus and actions work on. Returns 0 when handled, -1 for an unknown message.
        /// </summary>
        public int OnRequest(IPlugin iPlugin, string name, object[] param)
        {
            if (name == "SelectNode")
            {
                m_strItemId = (string)param[0];
                return 0;
            }
            GFILog.LogEntry(GFILogType.Warning, "Unknown request " + name);
            return -1;
        }

        public string GetConnectionString()
        {
            return new PluginSettings(m_plugin.SettingsDTAFile, m_plugin.ConnectionStringFile).ConnectionString;
        }

        /// <summary>"DB_MSACCESS" for a Jet provider, "DB_MSSQLSERVER" for SQLOLEDB, else "".</summary>
        public string GetDatabaseType()
        {
            string connection = GetConnectionString().ToUpperInvariant();
            if (connection.Contains("MICROSOFT.JET.OLEDB"))
                return "DB_MSACCESS";
            if (connection.Contains("SQLOLEDB"))
                return "DB_MSSQLSERVER";
            return "";
        }

        /// <summary>Asks the host to give the selected node a new text.</summary>
        public void RenameNodeOnly(string name)
        {
            _Framework.SendRequest(this, "MainApp", "RenameNode", false, m_strItemId, name);
        }

        /// <summary>
        /// The key of the plug-in's licensing file must be present and pass the licence library's
        /// check; otherwise the invalid-key message is shown and false returned.
        /// </summary>
        public bool GetValidLicenseKey()
        {
            if (IsLicenseKeyValid())
                return true;
            ResStrings strings = new ResStrings(Config.ModuleStringsFile);
            strings.SetModule("MessageBoxes");
            MessageBox.Show(strings.GetString("IDS_InvalidKey"), m_plugin.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        /// <summary>
        /// GetValidLicenseKey's check without its message: a key that the licence library passes
        /// (GetData 0), or an evaluation key with days left (ProcessDataEx's maximum less
        /// ProcessData's days, as the plug-in's GetDataEx.GetRemainingDays counts them).
        /// </summary>
        public bool IsLicenseKeyValid()
        {
            string key = new Licensing(m_plugin.LicensingFile).LicenseKey;
            if (key != null && key.Trim().Length > 0)
            {
                try
                {
                    int days, evaluation, maxDays, ips, edition;
                    if (GetData(key) == 0)
                        return true;
                    ProcessData(key, out days);
                    ProcessDataEx(key, out evaluation, out maxDays, out ips, out edition);
                    if (maxDays - days > 0)
                        return true;
                }
                catch (Exception ex)
                {
                    GFILog.LogEntry(GFILogType.Error, "Licence check failed: " + ex.Message);
                }
            }
            GFILog.LogEntry(GFILogType.Error, "No valid licence key in " + m_plugin.LicensingFile);
            return false;
        }

        /// <summary>True while the process named in SchedulerPidFile runs.</summary>
        public bool IsSchedulingServiceRunning()
        {
            try
            {
                Process.GetProcessById(Int32.Parse(File.ReadAllText(SchedulerPidFile).Trim()));
                return true;
            }
            catch (Exception ex)
            {
                GFILog.LogEntry(GFILogType.Error, "The scheduling service is not running: " + ex.Message);
                return false;
            }
        }

        public abstract int EditScheduledDefaultReportSettings(string scheduleId);
        public abstract Bitmap GetIcon(string imageIndex);
        public abstract string[] GetInstantParamList(string runCondition, string connectionString, string databaseType, UserControl appCtrl);
        public abstract string GetPropertyPageTitle(bool addFilter);
        public abstract IEntityPlugin GetReportParams();
        public abstract string GetSQLForSubReport(string subReport, string[] conditions);
        public abstract string GetSqlString(string queryId, string[] conditions);
    }
}
