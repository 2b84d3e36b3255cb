/*
 * The settings import: the tool's run of the sample export, then SELMImpExp's rules on inline
 * exports. Every test works on a fresh copy of the shipped files.
 */
using System;
using System.IO;
using System.Xml;
using ESMImpExp;
using ImpExLibrary;
using reporterCRMI;
using Reporter.App;
using Tests.Support;
using Xunit;

namespace Tests.Import
{
    /// <summary>
    /// Tests of the settings import. One test runs the import command on the shipped sample export
    /// and checks its console output and the files it writes; the rest call SELMImpExp's import
    /// methods on exports built inline. ExportXml wraps categories in an Export document whose
    /// Product build is the first report pack's installed build plus an offset, and Product returns
    /// that Product node. Select reads one element back from a written file. RunTool runs the
    /// command with the console captured and returns what it printed, with the return code in rc.
    /// </summary>
    public class ImportTests
    {
        const string T01 = "repPlugInLNSS[T01]_VulnerabilitiesByHost";
        const string T03 = "repPlugInLNSS[T03]_OpenPortsByHost";

        static string Pack()
        {
            XmlDocument packs = new XmlDocument();
            packs.Load(Path.Combine(Config.InstallFolder, "ReportPacks.xml"));
            // Only the first pack element is read; its name becomes the export's ReportPack name
            // with "_EXPORT" appended.
            return ((XmlElement)packs.SelectSingleNode("ReportPacks/pack")).GetAttribute("name");
        }

        static string ExportXml(int buildOffset, string categories)
        {
            string pack = Pack();
            // The installed build is parsed as an integer so an offset can shift it: 0 matches the
            // installed build, and 1 makes the export one build newer, so a build of 100 becomes
            // 101.
            int build = int.Parse(Config.GetReportPackBuild(pack)) + buildOffset;
            // The pack name, product id and build go in as attributes, and categories is inserted
            // inside Product as raw XML.
            return "<Export><ReportPack name='" + pack + "_EXPORT'><Product id='mainPluginLNSS8Id' build='" + build + "'>"
                + categories + "</Product></ReportPack></Export>";
        }

        static XmlNode Product(string categories)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ExportXml(0, categories));
            return doc.SelectSingleNode("Export/ReportPack/Product");
        }

        static XmlElement Select(string file, string xpath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            return (XmlElement)doc.SelectSingleNode(xpath);
        }

        static string RunTool(string exportFile, out int rc)
        {
            TextWriter stdout = Console.Out;
            StringWriter output = new StringWriter();
            // Console output goes to the StringWriter for the run, so the test can search it for
            // the progress and error lines.
            Console.SetOut(output);
            try
            {
                rc = ImportCommand.Run(exportFile);
            }
            finally
            {
                // Restoring in finally keeps a run that throws from leaving Console.Out pointed at
                // this writer for the tests that follow.
                Console.SetOut(stdout);
            }
            return output.ToString();
        }

        [Fact]
        public void SampleExportImportsCustomReportFavouriteAndScheduleFollowingTheRename()
        {
            string home = TestHome.Fresh();
            PluginConfig plugin = new PluginConfig("mainPluginLNSS8Id");
            // The shipped data is checked to hold filterPlugInLNSS1 before the run. The imported
            // report is expected under filterPlugInLNSS10 with "_0" added to its name, as a
            // clashing id is handled in the next test.
            Assert.NotNull(Select(plugin.PluginDataFile, "Configuration/Tools/tool/Filters/filter[@id='filterPlugInLNSS1']"));

            int rc;
            string output = RunTool(Path.Combine(home, "SampleExport.xml"), out rc);

            Assert.Equal(0, rc);
            Assert.Contains("Importing custom report <Medium severity vulnerabilities>. [success]", output);
            // The tool prints GetError with its error code; here it is 0, while the refused import
            // below prints -17.
            Assert.Contains("GetError: 0", output);
            XmlElement report = Select(plugin.PluginDataFile,
                "Configuration/Tools/tool[@toolId='" + T01 + "']/Filters/filter[@id='filterPlugInLNSS10']");
            Assert.Equal("Medium severity vulnerabilities_0", report.GetAttribute("name"));
            // The copy sits under its tool's Filters element and no longer carries a toolId
            // attribute.
            Assert.False(report.HasAttribute("toolId"));
            Assert.NotNull(report.SelectSingleNode("tabGeneral/query[.='Medium']"));
            Assert.Equal("1", Select(plugin.PluginConfigFile, "Configuration/ToolsTree/tool[@id='repPlugInLNSS[T02]_TopVulnerableHosts']").GetAttribute("favorite"));
            XmlElement schedule = Select(Config.ScheduledReportsFile, "Configuration/Reports/report[@name='Weekly medium severity vulnerabilities']");
            // The imported schedule gets the next free id, and its parentID and reportname follow
            // the renamed report.
            Assert.Equal("sched2", schedule.GetAttribute("id"));
            Assert.Equal("filterPlugInLNSS10", schedule.GetAttribute("parentID"));
            Assert.Equal("Medium severity vulnerabilities_0", schedule.GetAttribute("reportname"));
        }

        [Fact]
        public void CustomReportsAreCopiedUnderTheirToolsAndAClashingIdIsRenamed()
        {
            TestHome.Fresh();
            PluginConfig plugin = new PluginConfig("mainPluginLNSS8Id");
            SELMImpExp impExp = new SELMImpExp();

            // One call covers three cases: a new id under T03, copied with its child element;
            // filterPlugInLNSS1, which clashes with a shipped report; and filterPlugInLNSS10,
            // which is free before the import.
            Assert.True(impExp.ImportCustomReports(new ImpexTool(), plugin, Product("<Category name='CustomReports'>"
                + "<filter id='filterPlugInLNSSNew' name='New' toolId='" + T03 + "'><tabGeneral topCount='5' /></filter>"
                + "<filter id='filterPlugInLNSS1' name='Clash' toolId='" + T01 + "' />"
                + "<filter id='filterPlugInLNSS10' name='Ten' toolId='" + T01 + "' /></Category>"), "|"));

            XmlElement added = Select(plugin.PluginDataFile, "Configuration/Tools/tool[@toolId='" + T03 + "']/Filters/filter[@id='filterPlugInLNSSNew']");
            Assert.Equal("New", added.GetAttribute("name"));
            Assert.NotNull(added.SelectSingleNode("tabGeneral[@topCount='5']"));
            string renamed = "Configuration/Tools/tool[@toolId='" + T01 + "']/Filters/filter[@id='{0}']";
            // In both renames the new id is the old one with a 0 appended: filterPlugInLNSS1
            // becomes filterPlugInLNSS10 and filterPlugInLNSS10 becomes filterPlugInLNSS100, each
            // name gaining "_0".
            Assert.Equal("Clash_0", Select(plugin.PluginDataFile, String.Format(renamed, "filterPlugInLNSS10")).GetAttribute("name"));
            // The id handed to the renamed report is taken for the reports after it.
            Assert.Equal("Ten_0", Select(plugin.PluginDataFile, String.Format(renamed, "filterPlugInLNSS100")).GetAttribute("name"));
            // Both parent tools exist, so no report is skipped.
            Assert.False(impExp.WasSkippedNode());
        }

        [Fact]
        public void FavouriteFlagsAreSetOnExistingTools()
        {
            TestHome.Fresh();
            PluginConfig plugin = new PluginConfig("mainPluginLNSS8Id");
            XmlDocument config = new XmlDocument();
            config.Load(plugin.PluginConfigFile);
            ((XmlElement)config.SelectSingleNode("Configuration/ToolsTree/tool[@id='" + T01 + "']")).SetAttribute("favorite", "0");
            ((XmlElement)config.SelectSingleNode("Configuration/ToolsTree/tool[@id='" + T03 + "']")).RemoveAttribute("favorite");
            // T01 starts with favorite set to "0" and T03 with no favorite attribute, so the
            // import is checked both overwriting a value and adding a missing one.
            config.Save(plugin.PluginConfigFile);

            Assert.True(new SELMImpExp().ImportFavoriteDefaultReports(new ImpexTool(), plugin, Product("<Category name='FavoriteDefaultReports'>"
                + "<DefaultReport id='" + T01 + "' name='a' /><DefaultReport id='" + T03 + "' name='b' /></Category>")));

            Assert.Equal("1", Select(plugin.PluginConfigFile, "Configuration/ToolsTree/tool[@id='" + T01 + "']").GetAttribute("favorite"));
            Assert.Equal("1", Select(plugin.PluginConfigFile, "Configuration/ToolsTree/tool[@id='" + T03 + "']").GetAttribute("favorite"));
        }

        [Fact]
        public void ScheduleIdsAreMadeUniqueAndClashingNamesNumbered()
        {
            TestHome.Fresh();
            // The existing file already holds sched1 named "Daily" and sched2 named "Daily(1)". An
            // incoming "Daily" therefore needs the next number, and an incoming sched1 needs a new
            // id.
            File.WriteAllText(Config.ScheduledReportsFile, "<Configuration><Reports>"
                + "<report id='sched1' name='Daily' parentID='" + T01 + "' /><report id='sched2' name='Daily(1)' parentID='" + T01 + "' />"
                + "</Reports></Configuration>");

            Assert.True(new SELMImpExp().ImportScheduledReports(new ImpexTool(), new PluginConfig("mainPluginLNSS8Id"), Product("<Category name='ScheduledReports'>"
                + "<report id='sched0' name='Daily' parentID='" + T01 + "' /><report id='sched1' name='Weekly' parentID='" + T01 + "' /></Category>")));

            XmlDocument schedules = new XmlDocument();
            schedules.Load(Config.ScheduledReportsFile);
            XmlNodeList reports = schedules.SelectNodes("Configuration/Reports/report");
            // The two existing reports stay first, and the imported ones are appended in export
            // order.
            Assert.Equal(4, reports.Count);
            // sched0 is free and kept, so the clashing sched1 gets the first id free after it.
            Assert.Equal("sched0", reports[2].Attributes["id"].Value);
            // "Daily" and "Daily(1)" are taken, so the incoming "Daily" becomes "Daily(2)".
            Assert.Equal("Daily(2)", reports[2].Attributes["name"].Value);
            Assert.Equal("sched3", reports[3].Attributes["id"].Value);
            Assert.Equal("Weekly", reports[3].Attributes["name"].Value);
        }

        [Fact]
        public void ExportFromANewerBuildIsRefusedAndNothingWritten()
        {
            string home = TestHome.Fresh();
            PluginConfig plugin = new PluginConfig("mainPluginLNSS8Id");
            string[] files = { plugin.PluginDataFile, plugin.PluginConfigFile, Config.ScheduledReportsFile };
            // Every file the import could write is read before the run and compared as text
            // afterwards.
            string[] before = Array.ConvertAll(files, File.ReadAllText);
            string export = Path.Combine(home, "Newer.xml");
            // With offset 1 the export claims a build one newer than the installed one. Each of
            // the three categories holds one entry, so a write to any of the three files would
            // show.
            File.WriteAllText(export, ExportXml(1, "<Category name='CustomReports'><filter id='filterPlugInLNSSNew' name='New' toolId='" + T01 + "' /></Category>"
                + "<Category name='FavoriteDefaultReports'><DefaultReport id='" + T03 + "' name='b' /></Category>"
                + "<Category name='ScheduledReports'><report id='schedNew' name='New' parentID='" + T01 + "' /></Category>"));

            int rc;
            string output = RunTool(export, out rc);

            // A newer build makes the tool return 1 and print error -17.
            Assert.Equal(1, rc);
            Assert.Contains("GetError: -17", output);
            Assert.Equal(before, Array.ConvertAll(files, File.ReadAllText));
        }

        [Fact]
        public void ReportsWithoutTheirParentAreSkipped()
        {
            TestHome.Fresh();
            PluginConfig plugin = new PluginConfig("mainPluginLNSS8Id");
            SELMImpExp impExp = new SELMImpExp();
            ImpexTool tool = new ImpexTool();
            XmlNode product = Product("<Category name='CustomReports'>"
                + "<filter id='filterPlugInLNSSOrphan' name='Orphan' toolId='repPlugInLNSS[T99]_Missing' />"
                + "<filter id='filterPlugInLNSSNew' name='New' toolId='" + T01 + "' /></Category>"
                + "<Category name='ScheduledReports'><report id='schedOrphan' name='Orphan' parentID='filterPlugInLNSSMissing' /></Category>");

            // A custom report whose parent tool is missing is dropped, and the call still returns
            // true. The skip is reported through WasSkippedNode, and the other report is still
            // imported.
            Assert.True(impExp.ImportCustomReports(tool, plugin, product, "|"));
            Assert.True(impExp.WasSkippedNode());
            Assert.Null(Select(plugin.PluginDataFile, "Configuration/Tools/tool/Filters/filter[@id='filterPlugInLNSSOrphan']"));
            Assert.NotNull(Select(plugin.PluginDataFile, "Configuration/Tools/tool/Filters/filter[@id='filterPlugInLNSSNew']"));

            // The schedule whose parentID names no report is dropped too, and the skip also shows
            // in the ImpexTool's wasSkippedNode field.
            Assert.True(impExp.ImportScheduledReports(tool, plugin, product));
            Assert.True(impExp.WasSkippedNode());
            Assert.True(tool.wasSkippedNode);
            Assert.Null(Select(Config.ScheduledReportsFile, "Configuration/Reports/report[@id='schedOrphan']"));
        }
    }
}
