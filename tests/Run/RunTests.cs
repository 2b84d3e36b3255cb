/*
 * Report runs as the main window's Run makes them once the licence check has passed: LoadReport
 * on the window's plug-in (the check itself refuses here, see the last test). The plug-in's
 * special wizards are answered from a timer; the rows and cover page are read back from the
 * HTML the renderer stand-in writes. Sample sessions (database.sql, days before the build):
 * 101 Default/OFFICE 38, 102 Full Scan/LAB 35, 103 D/OFFICE 25, 104 F/web01 20, 105 D/LAB 16,
 * 106 F/LAB 12, 107 D/OFFICE 9, 108 F/web01 5, 109 D/OFFICE 4, 110 F/LAB 3, 111 D/LAB 1,
 * 112 D/OFFICE 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Reporter.App;
using Reporter.CustomReports;
using reporterCRMI;
using Tests.Plugin;
using Tests.Support;
using Xunit;

namespace Tests.Run
{
    public class RunTests
    {
        private const string T01 = "repPlugInLNSS[T01]_VulnerabilitiesByHost", T03 = "repPlugInLNSS[T03]_OpenPortsByHost",
            T04 = "repPlugInLNSS[T04]_ScansByProfile", T05 = "repPlugInLNSS[T05]_ChangesAgainstStandard",
            T28 = "repPlugInLNSS[T28]_NetworkComputerCompare";
        private Modals modals;
        private MainWindow window;
        /// <summary>What the timer does with each modal form other than a message box.</summary>
        private Action<Form> answer = form => { };

        /// <summary>
        /// The test on a fresh install folder, with the main window open on the test's thread; after
        /// 90 s every modal form is cancelled, so no test hangs.
        /// </summary>
        private void Test(Action test)
        {
            TestHome.Fresh();
            DateTime end = DateTime.Now.AddSeconds(90);
            using (modals = new Modals(form =>
            {
                if (DateTime.Now < end)
                    answer(form);
                else
                    form.DialogResult = DialogResult.Cancel;
            }))
            using (window = Host.Open())
                test();
        }

        /// <summary>Runs the report; the HTML written, or null when no report was written.</summary>
        private string Run(string id, string runCondition)
        {
            window.reportFile.Text = "";
            window.plugin.LoadReport(id, runCondition);
            return window.reportFile.Text.Length == 0 ? null : File.ReadAllText(window.reportFile.Text);
        }

        /// <summary>Answers each page of the plug-in's special wizard: fill, then the button.</summary>
        private void Wizard(Action<Form> fill, string button = "buttonNext")
        {
            answer = form =>
            {
                if (!(form is CustomReportsWizard))
                    return;
                try
                {
                    fill(form);
                    Find<Button>(form, button).PerformClick();
                }
                catch (Exception)
                {
                    // Thrown out of the timer it would end the wizard's modal loop and leave the run waiting.
                    form.DialogResult = DialogResult.Cancel;
                }
            };
        }

        /// <summary>The profile and target page, and the standard scan of the compare page when shown.</summary>
        private void PickScans(string profile, string target, string standardScanId = null)
        {
            Wizard(form =>
            {
                ComboBox profiles = Find<ComboBox>(form, "cmbProfiles");
                if (profiles != null && profiles.Visible)
                {
                    profiles.SelectedItem = profile;
                    CheckedListBox targets = Find<CheckedListBox>(form, "chklbTargets");
                    targets.SetItemChecked(targets.Items.IndexOf(target), true);
                }
                ListView standard = Find<ListView>(form, "lvStandard");
                if (standard != null && standard.Visible && standardScanId != null)
                    standard.Items.Cast<ListViewItem>().First(item => item.SubItems[3].Text == standardScanId).Selected = true;
            });
        }

        private static T Find<T>(Control root, string name) where T : Control
        {
            return root.Controls.Find(name, true).OfType<T>().FirstOrDefault();
        }

        /// <summary>The rows of a table of the report: column name to text.</summary>
        private static List<Dictionary<string, string>> Rows(string html, string table)
        {
            string body = Regex.Match(html, "<table id=\"" + Regex.Escape(table) + "\">(.*?)</table>", RegexOptions.Singleline).Groups[1].Value;
            List<string[]> rows = Regex.Matches(body, "<tr>(.*?)</tr>").Cast<Match>().Select(row =>
                Regex.Matches(row.Groups[1].Value, "<t[hd]>(.*?)</t[hd]>").Cast<Match>().Select(cell => WebUtility.HtmlDecode(cell.Groups[1].Value)).ToArray()).ToList();
            return rows.Skip(1).Select(row => Enumerable.Range(0, row.Length).ToDictionary(i => rows[0][i], i => row[i])).ToList();
        }

        private static Dictionary<string, string> Cover(string html)
        {
            return Regex.Matches(html, "<tr><th>(.*?)</th><td>(.*?)</td></tr>").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        }

        /// <summary>The sessions of the rows, by their scans' CreatedOn.</summary>
        private static string Sessions(List<Dictionary<string, string>> rows)
        {
            Dictionary<string, string> session = Query("SELECT [Session], [CreatedOn] FROM [Scans]", "CreatedOn", "Session")
                .ToDictionary(scan => scan[0], scan => scan[1]);
            return String.Join(" ", rows.Select(row => session[row["CreatedOn"]]).Distinct().OrderBy(s => s));
        }

        /// <summary>What the action prints, to the console's output and error.</summary>
        private static string Printed(Action action)
        {
            StringWriter printed = new StringWriter();
            TextWriter output = Console.Out, error = Console.Error;
            Console.SetOut(printed);
            Console.SetError(printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(output);
                Console.SetError(error);
            }
            return printed.ToString();
        }

        private static List<string[]> Query(string sql, params string[] fields)
        {
            ADODB.ConnectionClass connection = new ADODB.ConnectionClass();
            connection.Open(new PluginSettings(null, new PluginConfig("mainPluginLNSS8Id").ConnectionStringFile).ConnectionString, "", "", 0);
            ADODB.Recordset rs = new ADODB.Recordset();
            rs.Open(sql, connection, ADODB.CursorTypeEnum.adOpenDynamic, ADODB.LockTypeEnum.adLockOptimistic, (int)ADODB.CommandTypeEnum.adCmdText);
            List<string[]> rows = new List<string[]>();
            for (rs.MoveFirst(); !rs.EOF; rs.MoveNext())
                rows.Add(fields.Select(field => Convert.ToString(rs.Fields[field].Value)).ToArray());
            rs.Close();
            return rows;
        }

        /// <summary>Sets attributes of an element of a file of the plug-in's folder (or the install folder).</summary>
        private static void Edit(string file, string path, params string[] attributes)
        {
            XmlDocument document = new XmlDocument();
            document.Load(file);
            XmlElement element = (XmlElement)document.SelectSingleNode(path);
            for (int i = 0; i < attributes.Length; i += 2)
                element.SetAttribute(attributes[i], attributes[i + 1]);
            document.Save(file);
        }

        private static string DataFile { get { return new PluginConfig("mainPluginLNSS8Id").PluginDataFile; } }

        private static string Filter(string id)
        {
            return "//*[@id='" + id + "' or (../@toolId='" + id + "' and name()='defaultFilter')]";
        }

        [Fact]
        public void EachRunCondition_SelectsExactlyItsScans_AndTheSubReportGetsTheSameConditions()
        {
            Test(() =>
            {
                Wizard(form =>
                {
                    Find<RadioButton>(form, "rbRange").Checked = true;
                    Find<DateTimePicker>(form, "dtFirst").Value = DateTime.Today.AddDays(-26);
                    Find<DateTimePicker>(form, "dtLast").Value = DateTime.Today.AddDays(-15);
                });
                string[][] runs =
                {
                    new[] { T01, "LNSS7_LastScan", "112" },
                    new[] { T01, "LNSS7_Last7Days", "108 109 110 111 112" },
                    new[] { T01, "LNSS7_Last30Days", "103 104 105 106 107 108 109 110 111 112" },
                    new[] { T01, "LNSS_CustomDate", "103 104 105" },
                    // Its own condition row (severity High) and period (last 7 days).
                    new[] { "filterPlugInLNSS1", "Custom", "109 112" },
                };
                List<Dictionary<string, string>> rows = null;
                foreach (string[] run in runs)
                {
                    string html = Run(run[0], run[1]);
                    rows = Rows(html, "rows");
                    Assert.True(run[2] == Sessions(rows), run[1] + ": " + Sessions(rows));
                    // The sub-report counts the findings of the same scans, by severity.
                    Assert.Equal(rows.GroupBy(row => row["Severity"]).OrderBy(g => g.Key).Select(g => g.Key + "=" + g.Count()),
                        Rows(html, "T01_Sub").Select(row => row["Severity"] + "=" + row["Findings"]));
                }
                Assert.All(rows, row => Assert.Equal("High", row["Severity"]));
            });
        }

        [Fact]
        public void SortReport_OrdersItsRowsAsItsFilterSays()
        {
            Test(() =>
            {
                List<Dictionary<string, string>> rows = Rows(Run(T03, "LNSS7_LastScan"), "rows");
                Assert.Equal(rows.OrderBy(row => row["HostName"], StringComparer.Ordinal).ThenBy(row => Int32.Parse(row["Port"])), rows);
                Assert.True(rows.Select(row => row["HostName"]).Distinct().Count() > 3);

                Edit(DataFile, Filter(T03) + "/tabGeneral", "sortDirection", "Descending", "innerSortDirection", "Descending");
                rows = Rows(Run(T03, "LNSS7_LastScan"), "rows");
                Assert.Equal(rows.OrderByDescending(row => row["HostName"], StringComparer.Ordinal).ThenByDescending(row => Int32.Parse(row["Port"])), rows);
            });
        }

        [Fact]
        public void CustomReport_AppliesItsOwnConditionRowsPeriodAndScanSelection()
        {
            Test(() =>
            {
                // Ports 80 or 443, sorted by host descending, in the last 7 days: web01's scan of session 108.
                List<Dictionary<string, string>> rows = Rows(Run("filterPlugInLNSS2", "Custom"), "rows");
                Assert.Equal("108", Sessions(rows));
                Assert.Equal(new[] { "80", "443" }, rows.Select(row => row["Port"]));

                Edit(DataFile, Filter("filterPlugInLNSS2") + "/tabPeriod", "selectedType", "4");
                Edit(DataFile, Filter("filterPlugInLNSS2") + "/tabScanSelection", "useLastScan", "False", "scanSession", "104,106,108");
                rows = Rows(Run("filterPlugInLNSS2", "Custom"), "rows");
                Assert.Equal("104 108", Sessions(rows));
                Assert.All(rows, row => Assert.Contains(row["Port"], new[] { "80", "443" }));
            });
        }

        [Fact]
        public void ProfileTargetReport_KeepsOnlyTheProfileAndTargetChosen()
        {
            Test(() =>
            {
                PickScans("Full Scan", "LAB");
                List<Dictionary<string, string>> rows = Rows(Run(T04, "LNSS7_Last30Days"), "rows");
                Assert.Equal(new[] { "110", "106" }, rows.Select(row => row["Session"]));
                Assert.All(rows, row => Assert.Equal("Full Scan/LAB", row["Profile"] + "/" + row["ScanTarget"]));
            });
        }

        [Fact]
        public void MissingProfileTargetOrScan_GivesItsMessage()
        {
            Test(() =>
            {
                // A scan of the custom report's selection is gone: its message, then the report of
                // the scans still there.
                Edit(DataFile, Filter("filterPlugInLNSS2") + "/tabPeriod", "selectedType", "4");
                Edit(DataFile, Filter("filterPlugInLNSS2") + "/tabScanSelection", "useLastScan", "False", "scanSession", "104,999");
                Assert.Equal("104", Sessions(Rows(Run("filterPlugInLNSS2", "Custom"), "rows")));
                Assert.True(modals.Saw("The scan 999 is no longer in the database."));

                // A profile or target gone (its wizard offers only those in the database): the custom
                // report's own conditions, as LoadReport asks for them after the wizard.
                reporterCRMI.Framework data = new reporterCRMI.Framework();
                data.SetXMLFileName(DataFile);
                data.LNSSData.MoveToTool(T04);
                reporterCRMI.Filter filter = data.LNSSData.FindFilter("filterPlugInLNSS3");
                filter.SelectTab("tabGeneral");
                filter.SetProperty("profile", true, "Gone");
                window.plugin.GetReportParams().GetDataParam(window.plugin, filter);
                Assert.True(modals.Saw("The profile Gone is no longer in the database."));
                filter.SelectTab("tabGeneral");
                filter.SetProperty("profile", true, "Default");
                filter.SetProperty("scanTarget", true, "NOWHERE");
                window.plugin.GetReportParams().GetDataParam(window.plugin, filter);
                Assert.True(modals.Saw("The target NOWHERE is no longer in the database."));
            });
        }

        [Fact]
        public void CoverPage_DatesPerPeriodType_FiltersSortAndTopCount()
        {
            Test(() =>
            {
                DateTime today = DateTime.Today;
                Dictionary<string, string> cover = Cover(Run("filterPlugInLNSS2", "Custom"));
                Assert.Equal("( Port is 80 OR Port is 443 )", cover["CP_RepFilters"]);
                Assert.Equal("Host name - Descending, Port - Ascending", cover["CP_Sort"]);
                Assert.Equal("20", cover["Pm-TopCount"]);
                Assert.Equal("10", Cover(Run("repPlugInLNSS[T02]_TopVulnerableHosts", "LNSS7_LastScan"))["Pm-TopCount"]);
                // A top-N report lists its top count of rows; other reports are not cut.
                Edit(DataFile, Filter("repPlugInLNSS[T02]_TopVulnerableHosts") + "/tabGeneral", "topCount", "3");
                string html = Run("repPlugInLNSS[T02]_TopVulnerableHosts", "LNSS7_Last30Days");
                Assert.Equal("3", Cover(html)["Pm-TopCount"]);
                Assert.Equal(3, Rows(html, "rows").Count);
                html = Run(T01, "LNSS7_Last30Days");
                Assert.True(Rows(html, "rows").Count > Int32.Parse(Cover(html)["Pm-TopCount"]));
                string lastScan = Query("SELECT [CreatedOn] FROM [Scans] WHERE [Session]=112", "CreatedOn")[0][0];
                cover = Cover(Run(T01, "LNSS7_LastScan"));
                Assert.Equal(new[] { lastScan, lastScan, "True" }, new[] { cover["CP_DateFrom"], cover["CP_DateTo"], cover["CP_LastScan"] });
                cover = Cover(Run(T01, "LNSS7_Last30Days"));
                Assert.Equal(new[] { today.AddDays(-29).ToString(), today.AddSeconds(86399).ToString() }, new[] { cover["CP_DateFrom"], cover["CP_DateTo"] });

                // A custom report's own period, per period type: from, to.
                string[][] periods =
                {
                    new[] { "selectedType", "0", "relativeVal", "1", today.AddDays(-1).ToString(), today.AddDays(-1).AddSeconds(86399).ToString() },
                    new[] { "selectedType", "1", "dayDate", "46000", new DateTime(2025, 12, 9).ToString(), new DateTime(2025, 12, 9, 23, 59, 59).ToString() },
                    new[] { "selectedType", "2", "monthMonth", "1", "monthYear", "2024", new DateTime(2024, 2, 1).ToString(), new DateTime(2024, 2, 29, 23, 59, 59).ToString() },
                    new[] { "selectedType", "3", "rangeFirst", "46000", "rangeLast", "46010.5", new DateTime(2025, 12, 9).ToString(), new DateTime(2025, 12, 19, 12, 0, 0).ToString() },
                };
                foreach (string[] period in periods)
                {
                    Edit(DataFile, Filter("filterPlugInLNSS2") + "/tabPeriod", period.Take(period.Length - 2).ToArray());
                    cover = Cover(Run("filterPlugInLNSS2", "Custom"));
                    Assert.Equal(period.Skip(period.Length - 2), new[] { cover["CP_DateFrom"], cover["CP_DateTo"] });
                }
            });
        }

        [Fact]
        public void ScheduledRun_OfAReportAndOfACustomReport_WritesItsReport()
        {
            Test(() =>
            {
                // A schedule of the compare report: the compares are made in scheduled mode.
                string schedules = Config.ScheduledReportsFile;
                Edit(schedules, "//report[@id='sched0']/tabGeneral", "profile", "Default", "scanTarget", "OFFICE");
                XmlDocument document = new XmlDocument();
                document.Load(schedules);
                XmlElement compare = (XmlElement)document.SelectSingleNode("//report[@id='sched0']").CloneNode(true);
                compare.SetAttribute("id", "sched2");
                compare.SetAttribute("parentID", T28);
                document.SelectSingleNode("//Reports").AppendChild(compare);
                document.Save(schedules);

                Dictionary<string, string[]> expected = new Dictionary<string, string[]>
                {
                    // The schedule's own title, period (last 7 days) and profile/target.
                    { "sched0", new[] { "Weekly vulnerabilities", "", "109 112" } },
                    // Its custom report's title, condition rows and period.
                    { "sched1", new[] { "High severity vulnerabilities", "Severity is High", "109 112" } },
                    { "sched2", new[] { "Weekly vulnerabilities", "", "112" } },
                };
                foreach (KeyValuePair<string, string[]> schedule in expected)
                {
                    // Behind the licence check, as the schedule command runs it once the check has passed.
                    reporterCRMI.Framework file = new reporterCRMI.Framework();
                    file.SetXMLFileName(schedules);
                    Assert.True(file.ScheduleReports.MoveToReport(schedule.Key));
                    string html = File.ReadAllText(Printed(() => Assert.Equal(0, ScheduleCommand.RunSchedule(file.ScheduleReports, window.plugin))).Trim());
                    Dictionary<string, string> cover = Cover(html);
                    Assert.Equal(schedule.Value.Take(2), new[] { cover["CP_RepTitle"], cover["CP_RepFilters"] });
                    Assert.Equal(DateTime.Today.AddDays(-6).ToString(), cover["CP_DateFrom"]);
                    Assert.Equal(schedule.Value[2], Sessions(Rows(html, "rows")));
                }

                // The schedule's chosen scans: 112 alone leaves nothing to compare, though session 11 (109 renumbered) is part of its number.
                Query("UPDATE [Scans] SET [Session]=11 WHERE [Session]=109");
                Edit(schedules, "//report[@id='sched2']/tabScanSelection", "scanSession", "112");
                int before = Query("SELECT * FROM [Compares]", "ComparesId").Count;
                reporterCRMI.Framework again = new reporterCRMI.Framework();
                again.SetXMLFileName(schedules);
                Assert.True(again.ScheduleReports.MoveToReport("sched2"));
                Printed(() => ScheduleCommand.RunSchedule(again.ScheduleReports, window.plugin));
                Assert.Equal(before, Query("SELECT * FROM [Compares]", "ComparesId").Count);
            });
        }

        [Fact]
        public void CompareRun_FillsComparesFromTwoScans_AndTheReportShowsThem()
        {
            Test(() =>
            {
                // Default/OFFICE in the last 7 days: sessions 109 and 112, compared host by host.
                PickScans("Default", "OFFICE");
                List<Dictionary<string, string>> rows = Rows(Run(T28, "LNSS7_Last7Days"), "rows");
                List<string[]> compares = Query("SELECT * FROM [Compares] WHERE [CompareType] IN (1,2,6,7,15,28)", "HostName", "Item", "ChangeType", "LeftScanId", "RightScanId");
                Assert.Equal(compares.Select(c => String.Join("|", c)).OrderBy(c => c), rows.Select(r => String.Join("|", r["HostName"], r["Item"], r["ChangeType"], r["LeftScanId"], r["RightScanId"])).OrderBy(r => r));
                Assert.Contains("srv-files|OS: Windows Server 2003 SP1|Added|123|487", compares.Select(c => String.Join("|", c)));
                Assert.Contains("pc-dave|Office 2003|Added|0|489", compares.Select(c => String.Join("|", c)));

                // With a standard scan (pc-alice's of session 101): each Default scan of the period against it.
                int before = Query("SELECT * FROM [Compares]", "ComparesId").Count;
                PickScans("Default", "OFFICE", "15");
                rows = Rows(Run(T05, "LNSS7_Last7Days"), "rows");
                Assert.Equal(Query("SELECT * FROM [Compares] WHERE [RightScanId]=15 AND [CompareType] IN (1,2,15,28)", "ComparesId").Count, rows.Count);
                Assert.True(Query("SELECT * FROM [Compares]", "ComparesId").Count > before);
                Assert.All(rows, row => Assert.Equal("15", row["RightScanId"]));
                Assert.Equal("109 111 112", Sessions(rows));
                // Read from the standard to the host's scan: the hotfix since installed is added, the Guest account since gone removed.
                Assert.Contains(rows, row => row["HostName"] == "pc-alice" && row["Item"] == "KB921883" && row["ChangeType"] == "Added");
                Assert.Contains(rows, row => row["HostName"] == "pc-alice" && row["Item"] == "Guest" && row["ChangeType"] == "Removed");

                // Chosen scans: 112 alone leaves nothing to compare, though session 11 (109 renumbered) is part of its number.
                Query("UPDATE [Scans] SET [Session]=11 WHERE [Session]=109");
                Edit(DataFile, Filter(T28) + "/tabScanSelection", "scanSession", "112");
                before = Query("SELECT * FROM [Compares]", "ComparesId").Count;
                PickScans("Default", "OFFICE");
                Run(T28, "LNSS7_Last7Days");
                Assert.Equal(before, Query("SELECT * FROM [Compares]", "ComparesId").Count);
            });
        }

        [Fact]
        public void CancelledSpecialWizard_AbandonsTheRun()
        {
            Test(() =>
            {
                Wizard(form => { }, "buttonCancel");
                Assert.Null(Run(T04, "LNSS7_Last30Days"));
                Assert.Null(Run(T28, "LNSS7_Last30Days"));
                Assert.Null(Run(T01, "LNSS_CustomDate"));
                Assert.Equal(3, modals.Seen.Count(seen => seen.StartsWith("CustomReportsWizard")));
                Assert.Empty(Query("SELECT * FROM [Compares]", "ComparesId"));

                // A special wizard whose save fails (its data file cannot be written) abandons the run too.
                string data = DataFile, saved = File.ReadAllText(data);
                PickScans("Full Scan", "LAB");
                Action<Form> pick = answer;
                answer = form =>
                {
                    if (File.Exists(data))
                    {
                        File.Delete(data);
                        Directory.CreateDirectory(data);
                    }
                    pick(form);
                };
                Assert.Null(Run(T04, "LNSS7_Last30Days"));
                Directory.Delete(data);
                File.WriteAllText(data, saved);
            });
        }

        [Fact]
        public void RunFromTheMainWindowAndTheScheduleCommand_EndAtTheLicenceRefusal()
        {
            Test(() =>
            {
                Host.Click(window, T01, "Default:RunForLastScan");
                Assert.True(Host.Until(() => modals.Saw(Host.Text("MessageBoxes", "IDS_InvalidKey"))));
                Assert.Equal("", window.reportFile.Text);

                // The command prints the refusal, ends with 1 and writes no report and no Scheduler.pid.
                int seen = modals.Seen.Count;
                Assert.Equal(Host.Text("MessageBoxes", "IDS_InvalidKey"), Printed(() => Assert.Equal(1, ScheduleCommand.Run("sched0"))).Trim());
                Assert.Equal(seen, modals.Seen.Count);
                Assert.False(Directory.Exists(Path.Combine(Config.InstallFolder, "Reports")));
                Assert.False(File.Exists(AppPlugin.AppPlugIn.SchedulerPidFile));
            });
        }
    }
}
