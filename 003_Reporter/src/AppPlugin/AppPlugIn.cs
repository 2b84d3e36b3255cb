/*
 * Base of a report-pack plug-in: its files, strings, control, messages from the host, database
 * settings, licence check and the report run.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using CommInterface;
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

    public partial class AppPlugIn : FrameworkPlugin
    {
        public static UserControl AppCtrl;
        protected bool m_bLoading;
        protected Hashtable m_hGeneratedReportPlugins = new Hashtable();
        protected PluginConfig m_plugin;
        protected string m_sConfigFile;
        protected string m_sDataFile;
        protected string m_sDatabaseType;
        protected string m_sMainPluginId;
        public string m_strItemId = "";

        public ResStrings Strings { get { throw new NotImplementedException(); } }

        public void CreateBrowserPlugin() { throw new NotImplementedException(); }
        public UserControl GetPluginControl() { throw new NotImplementedException(); }
        public int OnRequest(IPlugin iPlugin, string name, object[] param) { throw new NotImplementedException(); }
        public string GetConnectionString() { throw new NotImplementedException(); }
        public string GetDatabaseType() { throw new NotImplementedException(); }
        public void RenameNodeOnly(string name) { throw new NotImplementedException(); }
        public bool GetValidLicenseKey() { throw new NotImplementedException(); }
        public bool IsSchedulingServiceRunning() { throw new NotImplementedException(); }

        public virtual int EditScheduledDefaultReportSettings(string scheduleId) { throw new NotImplementedException(); }
        public virtual Bitmap GetIcon(string imageIndex) { throw new NotImplementedException(); }
        public virtual string[] GetInstantParamList(string runCondition, string connectionString, string databaseType, UserControl appCtrl) { throw new NotImplementedException(); }
        public virtual string GetPropertyPageTitle(bool addFilter) { throw new NotImplementedException(); }
        public virtual IEntityPlugin GetReportParams() { throw new NotImplementedException(); }
        public virtual string GetSQLForSubReport(string subReport, string[] conditions) { throw new NotImplementedException(); }
        public virtual string GetSqlString(string queryId, string[] conditions) { throw new NotImplementedException(); }
    }
}
