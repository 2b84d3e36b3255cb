/*
 * The XML framework over the shipped files: filters by tab, condition rows, new and removed
 * custom reports, and schedules.
 */
using System;
using LNSSPlugIn;
using reporterCRMI;
using Tests.Support;
using Xunit;

namespace Tests.Framework
{
    /// <summary>
    /// Tests of the XML framework classes over the shipped plug-in data, plug-in config, module
    /// strings and scheduled-reports files. Data and Schedules each build a new Framework on one
    /// file, and Params builds ReportParamsClass from the plug-in config and the module strings.
    /// Tests that change something save it through the framework, then call Data or Schedules again
    /// to check that the change reads back from the file. Each test starts with TestHome.Fresh().
    /// </summary>
    public class FrameworkTests
    {
        const string T01 = "repPlugInLNSS[T01]_VulnerabilitiesByHost";

        static PluginConfig Plugin() { return new PluginConfig("mainPluginLNSS8Id"); }

        static FilterFramework Data()
        {
            // A new Framework is built on every call, so a test that calls Data again after saving
            // gets a framework made from the saved file, not the one that made the change.
            reporterCRMI.Framework framework = new reporterCRMI.Framework();
            framework.SetXMLFileName(Plugin().PluginDataFile);
            return framework.LNSSData;
        }

        static ScheduleSettings Schedules()
        {
            reporterCRMI.Framework framework = new reporterCRMI.Framework();
            framework.SetXMLFileName(Config.ScheduledReportsFile);
            return framework.ScheduleReports;
        }

        static ReportParamsClass Params() { return new ReportParamsClass(Plugin(), new ResStrings(Config.ModuleStringsFile)); }

        [Fact]
        public void CoverPageTakesTabPropertiesFilterPropertiesAndConditionRows()
        {
            TestHome.Fresh();
            Filter filter = Data().FindFilter("filterPlugInLNSS2");

            // The result has two columns per row; these tests read only the second column, at
            // fixed row indices.
            string[,] p = Params().GetParametersValues(filter, "LNSS7_Last7Days");

            // Row 0 holds the name, row 1 the description and row 2 the condition rows joined with
            // OR inside brackets. Row 6 reads "True", row 7 lists the sort fields with their
            // directions, and row 9 holds the top count, 20 here; moving a parameter breaks these
            // indices.
            Assert.Equal("Web server ports", p[0, 1]);
            Assert.Equal("Hosts listening on port 80 or 443 in the last 7 days.", p[1, 1]);
            Assert.Equal("( Port is 80 OR Port is 443 )", p[2, 1]);
            Assert.Equal("True", p[6, 1]);
            Assert.Equal("Host name - Descending, Port - Ascending", p[7, 1]);
            Assert.Equal("20", p[9, 1]);
            // The filter's own tabGeneral description and reportTitle read empty and its tabPeriod
            // has no queries, yet the cover page above still carries a title, a description and
            // conditions.
            filter.SelectTab("tabGeneral");
            Assert.Equal("", filter.GetProperty("description", true));
            Assert.Equal("", filter.GetProperty("reportTitle", false));
            filter.SelectTab("tabPeriod");
            Assert.False(filter.MoveFirstQuery());
        }

        [Fact]
        public void ShippedReportsReachEachKind()
        {
            TestHome.Fresh();
            FilterFramework data = Data();
            // This helper moves to a tool and returns that tool's default filter, which is the
            // shipped report itself.
            Func<string, Filter> report = id => { data.MoveToTool(id); return data.GetDefaultFilter(); };

            // Profile and target are joined with two spaces before AND, and a profile alone keeps
            // a trailing space (see T05 below); the assertions match these exactly.
            Assert.Equal("[Scans].[Profile]='Full Scan'  AND [Scans].[ScanTarget]='LAB'",
                ReportParamsClass.GetProfileTargetSelection(report("repPlugInLNSS[T04]_ScansByProfile")));
            Filter standard = report("repPlugInLNSS[T05]_ChangesAgainstStandard");
            Assert.True(ReportParamsClass.FilterHasCompare(standard));
            Assert.Equal("[Scans].[Profile]='Default' ", ReportParamsClass.GetProfileTargetSelection(standard));
            Filter compare = report("repPlugInLNSS[T28]_NetworkComputerCompare");
            Assert.True(ReportParamsClass.FilterHasCompare(compare));
            // T28 counts as a compare report even though its standard property is empty.
            Assert.Equal("", compare.GetProperty("standard", true));
            Assert.False(ReportParamsClass.FilterHasCompare(report(T01)));
            Assert.Equal("[Deployments].[DeployedOn]", report("repPlugInLNSS[T30]_DeploymentsByDate").GetProperty("alternativeDateField", false));
            // For T02, row 9 of the cover page, the top count, is 10, against 20 for the custom
            // filter in the first test.
            Assert.Equal("10", Params().GetParametersValues(report("repPlugInLNSS[T02]_TopVulnerableHosts"), "LNSS7_Last7Days")[9, 1]);
        }

        [Fact]
        public void AddFilterCopiesTheDefaultUnderANewIdThatSurvivesSaveAndReload()
        {
            TestHome.Fresh();
            string file = Plugin().PluginDataFile;
            FilterFramework data = Data();
            // Before MoveToTool, the default filter has no queryId. After AddFilter, the saved
            // copy is expected to carry T01's "T01".
            Assert.Equal("", data.GetDefaultFilter().GetProperty("queryId", false));
            data.MoveToTool(T01);

            // AddFilter copies the default filter of the current tool, so MoveToTool must be
            // called first.
            Filter added = data.AddFilter("Mine");
            string id = added.GetProperty("id", false);
            // The save goes through the added filter with the plug-in data file's path. The checks
            // below run on a reloaded framework.
            added.SaveFilters(file);

            Assert.StartsWith("filterPlugInLNSS", id);
            // The new id must not reuse any of the shipped custom report ids, filterPlugInLNSS1 to
            // 3.
            Assert.DoesNotContain(id, new[] { "filterPlugInLNSS1", "filterPlugInLNSS2", "filterPlugInLNSS3" });
            data = Data();
            // After the reload, the new report is reached as a tool whose id is "fav" plus the
            // filter id, and that tool's parent is T01.
            data.MoveToTool("fav" + id);
            Assert.Equal(T01, data.GetParentID());
            Filter reloaded = data.FindFilter(id);
            Assert.Equal("Mine", reloaded.GetProperty("name", false));
            Assert.Equal("T01", reloaded.GetProperty("queryId", false));
            reloaded.SelectTab("tabGeneral");
            Assert.Equal("Vulnerabilities by host", reloaded.GetProperty("reportTitle", true));
            // A second AddFilter on the reloaded framework must hand out an id different from the
            // one just saved.
            string second = data.AddFilter("Other").GetProperty("id", false);
            Assert.NotEqual(id, second);
            Assert.StartsWith("filterPlugInLNSS", second);
        }

        [Fact]
        public void RemoveFilterDropsOnlyThatCustomReport()
        {
            TestHome.Fresh();
            FilterFramework data = Data();
            data.MoveToTool("filterPlugInLNSS1");

            // The removal is saved and the file is reloaded before the checks, so the asserts see
            // what was written, not the in-memory state.
            data.RemoveFilter("filterPlugInLNSS1");
            data.SaveFilters(Plugin().PluginDataFile);

            data = Data();
            Assert.Null(data.FindFilter("filterPlugInLNSS1"));
            Assert.NotNull(data.FindFilter("filterPlugInLNSS2"));
            data.MoveToTool(T01);
            Assert.NotNull(data.GetDefaultFilter());
        }

        [Fact]
        public void CreateScheduledReportNodeAppendsAFreshIdAndSavesItsTabs()
        {
            TestHome.Fresh();
            ScheduleSettings schedules = Schedules();

            // The new node is left current, so GetProperty("id") reads its id. With the shipped
            // file that id is sched2, and after a reload the next one is sched3.
            schedules.CreateScheduledReportNode();
            string id = schedules.GetProperty("id");
            Assert.True(schedules.MoveToReport(id));
            schedules.SetProperty("parentID", T01);
            // profile is written after selecting tabGeneral and read back only after selecting the
            // same tab. parentID, written before the tab was selected, still reads back while the
            // tab is selected.
            schedules.SetScheduledWorkingNode("tabGeneral");
            schedules.SetProperty("profile", "Full Scan");
            schedules.SaveConfigFile(Config.ScheduledReportsFile);

            Assert.Equal("sched2", id);
            schedules = Schedules();
            Assert.True(schedules.MoveToReport(id));
            schedules.SetScheduledWorkingNode("tabGeneral");
            Assert.Equal("Full Scan", schedules.GetProperty("profile"));
            Assert.Equal(T01, schedules.GetProperty("parentID"));
            schedules.CreateScheduledReportNode();
            Assert.Equal("sched3", schedules.GetProperty("id"));
        }

        [Fact]
        public void ScheduleReadsItsOwnPropertiesWhateverTabIsLeftSelected()
        {
            TestHome.Fresh();
            ScheduleSettings schedules = Schedules();
            Assert.True(schedules.MoveToReport("sched0"));

            // Both calls on the same schedule must give the same title, so whatever tab the first
            // call leaves selected must not change what the second call reads.
            string[,] first = Params().GetParametersValues(schedules, "Custom", null);
            string[,] second = Params().GetParametersValues(schedules, "Custom", null);

            Assert.Equal("Weekly vulnerabilities", first[0, 1]);
            Assert.Equal("Weekly vulnerabilities", second[0, 1]);
            // Row 3 must equal the start of today minus 6 days, in DateTime's default string form;
            // for a run on the 10th this is the 4th at midnight.
            Assert.Equal(DateTime.Today.AddDays(-6).ToString(), second[3, 1]);
        }
    }
}
