/*
 * The report run: the plug-in's run conditions and, for a custom report, its own conditions
 * fill the report's query; its rows and cover-page parameters go to the renderer, and the host is
 * told where the report was written.
 */
using System;
using System.IO;
using GfiLogging;
using reporterCRMI;

namespace AppPlugin
{
    public partial class AppPlugIn
    {
        /// <summary>
        /// Runs a report ("rep...") or a custom report ("filter...") for a run condition
        /// (LNSS7_LastScan, LNSS7_Last7Days, LNSS7_Last30Days, LNSS_CustomDate or Custom). A null
        /// parameter list from the plug-in (a cancelled wizard, an error) abandons the run. On
        /// success the host gets "ReportReady" with the path of the written report.
        /// </summary>
        public void LoadReport(string id, string runCondition)
        {
            try
            {
                GFILog.LogEntry(GFILogType.Message, "LoadReport " + id + " for " + runCondition);
                // GetInstantParamList reads the report from the selected item.
                m_strItemId = id;
                string connectionString = GetConnectionString();
                string[] conditions = GetInstantParamList(runCondition, connectionString, GetDatabaseType(), AppCtrl);
                if (conditions == null)
                {
                    GFILog.LogEntry(GFILogType.Message, "The run of " + id + " was abandoned.");
                    return;
                }

                // Read after the plug-in's wizards, which save what they were given to the data file.
                string queryId, reportFile;
                Filter filter = FindReport(m_plugin, id, out queryId, out reportFile);
                IEntityPlugin reportParams = GetReportParams();
                if (id.StartsWith("filter"))
                {
                    string[] own = reportParams.GetDataParam(this, filter);
                    if (own == null)
                    {
                        GFILog.LogEntry(GFILogType.Error, "No data parameters for " + id + "; the run was abandoned.");
                        return;
                    }
                    conditions = JoinConditions(conditions, own);
                }

                string path = RunReport(this, queryId, reportFile, conditions, reportParams.GetParametersValues(filter, runCondition));
                GFILog.LogEntry(GFILogType.Message, "Report " + id + " written to " + path);
                _Framework.SendRequest(this, "MainApp", "ReportReady", false, path);
            }
            catch (Exception ex)
            {
                GFILog.LogEntry(GFILogType.Error, "LoadReport " + id + ": " + ex);
            }
        }

        /// <summary>
        /// The filter, query id and report file of a report ("rep...": its default filter and its
        /// config entry) or of a custom report ("filter...": its own).
        /// </summary>
        public static Filter FindReport(PluginConfig plugin, string id, out string queryId, out string reportFile)
        {
            Framework data = new Framework();
            data.SetXMLFileName(plugin.PluginDataFile);
            FilterFramework filters = data.LNSSData;
            filters.MoveToTool(id);
            if (id.StartsWith("filter"))
            {
                Filter filter = filters.FindFilter(id);
                queryId = filter.GetProperty("queryId", false);
                reportFile = filter.GetProperty("reportFile", false);
                return filter;
            }
            Framework config = new Framework();
            config.SetXMLFileName(plugin.PluginConfigFile);
            FxTool tool = config.MainTool.FindTool(id);
            queryId = tool.GetProperty("queryId");
            reportFile = tool.GetProperty("reportFile");
            return filters.GetDefaultFilter();
        }

        /// <summary>
        /// A custom report's own conditions join the run's: both where conditions apply; its own
        /// sort, compare and compare start replace the run's where it has them.
        /// </summary>
        private static string[] JoinConditions(string[] run, string[] own)
        {
            string[] joined = (string[])run.Clone();
            if (own[0] != null && own[0].Trim().Length > 0)
                joined[0] = (run[0] != null && run[0].Trim().Length > 0) ? run[0] + " AND " + own[0] : own[0];
            for (int i = 1; i < joined.Length && i < own.Length; i++)
                if (own[i] != null && own[i].Trim().Length > 0)
                    joined[i] = own[i];
            return joined;
        }

        /// <summary>
        /// Fills the report's query with the conditions, runs it on the plug-in's database and
        /// hands the rows to the renderer; returns the path of the written report.
        /// </summary>
        public static string RunReport(AppPlugIn plugin, string queryId, string reportFile, string[] conditions, string[,] parameters)
        {
            string sql = plugin.GetSqlString(queryId, conditions);
            GFILog.LogEntry(GFILogType.Message, "Report query " + queryId + ": " + sql);
            ADODB.Recordset rows = OpenRows(plugin, sql);
            try
            {
                return Renderer.ReportRenderer.Render(plugin, Path.Combine(Path.Combine(plugin.m_plugin.PluginFolder, "Reports"), reportFile), parameters, rows, conditions);
            }
            finally
            {
                rows.Close();
            }
        }

        /// <summary>The rows of a query on the plug-in's database; the recordset holds them once opened.</summary>
        public static ADODB.Recordset OpenRows(AppPlugIn plugin, string sql)
        {
            ADODB.ConnectionClass conn = new ADODB.ConnectionClass();
            conn.Open(plugin.GetConnectionString(), "", "", 0);
            try
            {
                ADODB.Recordset rows = new ADODB.Recordset();
                rows.Open(sql, conn, ADODB.CursorTypeEnum.adOpenDynamic, ADODB.LockTypeEnum.adLockOptimistic, (int)ADODB.CommandTypeEnum.adCmdText);
                return rows;
            }
            finally
            {
                conn.Close();
            }
        }
    }
}
