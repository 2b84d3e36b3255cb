/*
 * The scheduling service's part, for one scheduled report of the scheduled reports file: the
 * plug-in named by the schedule (as Plugins.xml lists it) gives the schedule's data conditions and
 * cover-page parameters, its query is filled with them, and the renderer writes the report. It
 * first makes the licence check of the window's Run.
 *   Reporter.exe schedule <id>    prints the path of the written HTML report, or the refusal
 */
using System;
using System.Diagnostics;
using System.IO;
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
                PluginConfig pluginConfig = new PluginConfig(schedule.GetProperty("applicationid"));
                AppPlugIn plugin = (AppPlugIn)Assembly.LoadFrom(pluginConfig.AssemblyFile).CreateInstance(pluginConfig.TypeName);

                // The licence check of the window's Run; a command prints its refusal.
                if (!plugin.IsLicenseKeyValid())
                {
                    plugin.Strings.SetModule("MessageBoxes");
                    Console.Error.WriteLine(plugin.Strings.GetString("IDS_InvalidKey"));
                    return 1;
                }
                return RunSchedule(schedule, plugin);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return 1;
            }
        }

        /// <summary>The run, once the licence check has passed, of the schedule the cursor is on.</summary>
        public static int RunSchedule(ScheduleSettings schedule, AppPlugIn plugin)
        {
            // While it runs, the scheduling service is seen as running (AppPlugIn.IsSchedulingServiceRunning).
            File.WriteAllText(AppPlugIn.SchedulerPidFile, Process.GetCurrentProcess().Id.ToString());
            try
            {
                string scheduleId = schedule.GetProperty("id");
                string parentId = schedule.GetProperty("parentID");
                PluginConfig pluginConfig = new PluginConfig(schedule.GetProperty("applicationid"));

                // The parent report's filter: a custom report's own, or the report's default one.
                string queryId, reportFile;
                Filter filter = AppPlugIn.FindReport(pluginConfig, parentId, out queryId, out reportFile);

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
            finally
            {
                File.Delete(AppPlugIn.SchedulerPidFile);
            }
        }
    }
}
