/*
 * The scheduling service's part, for one scheduled report of the scheduled reports file: the
 * plug-in named by the schedule (as Plugins.xml lists it) gives the schedule's data conditions and
 * cover-page parameters, its query is filled with them, and the renderer writes the report.
 *   Reporter.exe schedule <id>    prints the path of the written HTML report
 */
using System;
using System.Reflection;
using AppPlugin;
using reporterCRMI;

namespace Reporter.App
{
    public static class ScheduleCommand
    {
        public static int Run(string scheduleId)
        {
            try
            {
                Framework scheduleFile = new Framework();
                scheduleFile.SetXMLFileName(Config.ScheduledReportsFile);
                ScheduleSettings schedule = scheduleFile.ScheduleReports;
                if (!schedule.MoveToReport(scheduleId))
                {
                    Console.Error.WriteLine("No scheduled report " + scheduleId + " in " + Config.ScheduledReportsFile);
                    return 1;
                }
                string parentId = schedule.GetProperty("parentID");

                PluginConfig pluginConfig = new PluginConfig(schedule.GetProperty("applicationid"));
                AppPlugIn plugin = (AppPlugIn)Assembly.LoadFrom(pluginConfig.AssemblyFile).CreateInstance(pluginConfig.TypeName);

                // The parent report's filter: a custom report's own, or the report's default one.
                Framework data = new Framework();
                data.SetXMLFileName(pluginConfig.PluginDataFile);
                FilterFramework filters = data.LNSSData;
                filters.MoveToTool(parentId);
                Filter filter;
                string queryId, reportFile;
                if (parentId.StartsWith("filter"))
                {
                    filter = filters.FindFilter(parentId);
                    queryId = filter.GetProperty("queryId", false);
                    reportFile = filter.GetProperty("reportFile", false);
                }
                else
                {
                    filter = filters.GetDefaultFilter();
                    Framework config = new Framework();
                    config.SetXMLFileName(pluginConfig.PluginConfigFile);
                    FxTool tool = config.MainTool.FindTool(parentId);
                    queryId = tool.GetProperty("queryId");
                    reportFile = tool.GetProperty("reportFile");
                }

                IEntityPlugin reportParams = plugin.GetReportParams();
                string[] conditions = reportParams.GetDataParam(plugin, schedule, plugin.GetConnectionString(), plugin.GetDatabaseType(), filter);
                if (conditions == null)
                {
                    Console.Error.WriteLine("No data parameters for scheduled report " + scheduleId);
                    return 1;
                }
                string[,] parameters = reportParams.GetParametersValues(schedule, "Custom", filter);
                Console.WriteLine(AppPlugIn.RunReport(plugin, queryId, reportFile, conditions, parameters));
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return 1;
            }
        }
    }
}
