// A report run behind the licence check (which refuses here: no licence key ships), as the main
// window's Run makes it once the check has passed: the plug-in's LoadReport. With a schedule id
// alone, the scheduled run as `Reporter.exe schedule <id>` makes it once the check has passed.
// Prints the path of the HTML report written (the host's "ReportReady"). A run that opens a
// wizard needs a display you can click on. Usage (from the repository, on a copy of out/):
//   rm -rf /tmp/reporter && cp -r out /tmp/reporter && REPORTER_HOME=/tmp/reporter DISPLAY=:99 csharp -r:System.Windows.Forms \
//     -r:/tmp/reporter/Reporter.exe -r:/tmp/reporter/LNSSPlugIn.dll -s tests/Run/RunReport.csx \
//     "repPlugInLNSS[T01]_VulnerabilitiesByHost" LNSS7_Last7Days      (or: ... RunReport.csx sched0)
// The wizards' resources name System.Resources.Extensions 4.0.0.0; Reporter.exe.config redirects
// that to the shipped version, the script shell does not.
System.AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("System.Resources.Extensions,") ? System.Reflection.Assembly.LoadFrom(System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("REPORTER_HOME"), "System.Resources.Extensions.dll")) : null;
class Host : CommInterface.IFramework
{
    public void AddSubnodes(CommInterface.IPlugin plugin, string parentId, string pluginId, string name, string id, string image, string selectedImage, bool hasChildren, bool expand) { }
    public void DeleteNode(string id) { }
    public object SendRequest(object sender, string target, string message, bool wait, params object[] param)
    {
        if (message == "ReportReady")
            System.Console.WriteLine(param[0]);
        return null;
    }
}
AppPlugin.AppPlugIn.AppCtrl = new System.Windows.Forms.UserControl();
AppPlugin.AppPlugIn.AppCtrl.CreateControl();
var plugin = new LNSSPlugIn.PlugInClass();
plugin._Framework = new Host();
var schedules = new reporterCRMI.Framework();
schedules.SetXMLFileName(reporterCRMI.Config.ScheduledReportsFile);
if (Args.Length == 2)
    plugin.LoadReport(Args[0], Args[1]);
if (Args.Length == 1 && schedules.ScheduleReports.MoveToReport(Args[0]))
    Reporter.App.ScheduleCommand.RunSchedule(schedules.ScheduleReports, plugin);
