/*
 * The custom and scheduled report wizard driven through its own Next button on a shown form, on
 * the shipped files and sample database: what each wizard type writes, the page sequence the scan
 * choice gives, a refused entry, and sorting the past scans. WizardData is built as the plug-in
 * builds it for each type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using LNSSPlugIn;
using reporterCRMI;
using Reporter.CustomReports;
using Tests.Support;
using Xunit;

namespace Tests.Wizard
{
    /// <summary>
    /// Each test starts with TestHome.Fresh, so files one wizard run writes are never seen by
    /// another test. Forms are shown modeless and driven by clicks and DoEvents on the test thread.
    /// </summary>
    public class WizardTests
    {
        /// <summary>
        /// The bracketed code in each tool id is what a saved filter carries as queryId, as the
        /// first test checks with "T01".
        /// </summary>
        const string T01 = "repPlugInLNSS[T01]_VulnerabilitiesByHost";
        const string T02 = "repPlugInLNSS[T02]_TopVulnerableHosts";
        const string T03 = "repPlugInLNSS[T03]_OpenPortsByHost";
        const string T04 = "repPlugInLNSS[T04]_ScansByProfile";
        const string T05 = "repPlugInLNSS[T05]_ChangesAgainstStandard";
        const string T28 = "repPlugInLNSS[T28]_NetworkComputerCompare";
        /// <summary>
        /// Culture without user overrides, used only to turn OLE Automation dates into the text the
        /// tests compare with stored attributes.
        /// </summary>
        static readonly CultureInfo enUS = new CultureInfo("en-US", false);

        static PluginConfig Plugin() { return new PluginConfig("mainPluginLNSS8Id"); }

        /// <summary>The wizard data the plug-in hands the wizard for this type and report, custom report or schedule.</summary>
        static WizardData Data(WizardType type, string id, string scheduleId = "")
        {
            PluginConfig plugin = Plugin();
            reporterCRMI.Framework data = new reporterCRMI.Framework();
            data.SetXMLFileName(plugin.PluginDataFile);
            FilterFramework filters = data.LNSSData;
            // Runs before GetParentID is read. That value is used both to find the tool for a
            // filter id and, when editing, as ReportId.
            filters.MoveToTool(id);
            reporterCRMI.Framework queries = new reporterCRMI.Framework();
            queries.SetXMLFileName(plugin.FilterQueriesFile);
            reporterCRMI.Framework config = new reporterCRMI.Framework();
            config.SetXMLFileName(plugin.PluginConfigFile);
            // An id starting with "filter" is resolved to its parent report tool, so name, icon,
            // query and report files come from that report. Any other id is looked up directly.
            FxTool tool = config.MainTool.FindTool(id.StartsWith("filter") ? filters.GetParentID() : id);

            // Only EditReport passes the id to the constructor; the other types receive it through
            // ReportId below.
            WizardData d = type == WizardType.EditReport ? new WizardData(type, id) : new WizardData(type);
            d.FilterFramework = filters;
            d.FilterQuery = queries.LNSSFilterQuery;
            d.DatabaseConnectionString = new PluginSettings(null, plugin.ConnectionStringFile).ConnectionString;
            // When editing, ReportId is the parent report's id, while the filter's own id went
            // into the constructor.
            d.ReportId = type == WizardType.EditReport ? filters.GetParentID() : id;
            d.ReportName = tool.GetProperty("name");
            d.ReportDescription = tool.GetProperty("description");
            // imageIndex holds a file name inside the images folder; it is used for the bitmap and
            // again, as text, for ReportIconIndex.
            d.ReportIcon = new Bitmap(Path.Combine(plugin.ImagesFolder, tool.GetProperty("imageIndex")));
            d.ReportIconIndex = tool.GetProperty("imageIndex");
            d.ReportParentId = tool.GetProperty("parentId");
            d.QueryId = tool.GetProperty("queryId");
            d.ReportFile = tool.GetProperty("reportFile");
            d.ReportFileSQL = tool.GetProperty("reportFileSQL");
            d.ApplicationId = "mainPluginLNSS8Id";
            d.ApplicationName = plugin.ProductName;
            d.ScheduleId = scheduleId;
            // Only the three schedule types get the scheduled reports file; every other type
            // leaves ScheduleFileName unset.
            if (type == WizardType.NewScheduleGeneralReport || type == WizardType.NewScheduleCustomReport || type == WizardType.EditScheduleReport)
                d.ScheduleFileName = Config.ScheduledReportsFile;
            d.DataFileName = plugin.PluginDataFile;
            // Relies on the numeric order of WizardType: CustomDateSpecify and every value after
            // it start from the tool's default filter. The date, profile and compare tests read
            // that filter back under defaultFilter.
            if (type >= WizardType.CustomDateSpecify)
                d.UseFilter = d.FilterFramework.GetDefaultFilter();
            return d;
        }

        static CustomReportsWizard Open(WizardData d)
        {
            // The Wizards module is selected before the wizard is built from these strings.
            ResStrings strings = new ResStrings(Config.ModuleStringsFile);
            strings.SetModule("Wizards");
            CustomReportsWizard wizard = new CustomReportsWizard(strings, d);
            // The schedule is saved into data fetched anew, as the plug-in's callback gives it.
            wizard.passControl = delegate { return Data(d.Type, d.ReportId, d.ScheduleId); };
            // Ends any modal loop left open, so a test fails instead of hanging.
            Timer watchdog = new Timer();
            // After 30 seconds every open form is closed, the wizard included. A test blocked in a
            // modal loop then continues and fails its assertions.
            watchdog.Interval = 30000;
            watchdog.Tick += delegate { foreach (Form form in OpenForms()) form.Close(); };
            watchdog.Start();
            // The watchdog lives only as long as the wizard, so a test that closes its wizard
            // leaves no timer behind.
            wizard.Disposed += delegate { watchdog.Dispose(); };
            // Shown modeless so the test thread keeps control; DoEvents lets the first page load
            // before Page reads it.
            wizard.Show();
            Application.DoEvents();
            return wizard;
        }

        /// <summary>
        /// Searches the whole control tree and takes the first match. A missing name throws and
        /// fails the test.
        /// </summary>
        static T Get<T>(Control root, string name) where T : Control { return (T)root.Controls.Find(name, true)[0]; }

        /// <summary>
        /// Takes the first child of panelClient as the active page, so that panel is expected to
        /// hold only the current page.
        /// </summary>
        static string Page(Form wizard) { return Get<Panel>(wizard, "panelClient").Controls[0].Name; }

        static void Next(Form wizard)
        {
            // PerformClick runs the handler synchronously; DoEvents then processes pending
            // messages before the caller reads the page.
            Get<Button>(wizard, "buttonNext").PerformClick();
            Application.DoEvents();
        }

        /// <summary>Enters what a page needs to be left (the first profile, target, standard
        /// and past scan; a name), chooses scan on the scan page, and clicks Next until the last
        /// page; gives the pages passed.</summary>
        static List<string> Walk(Form wizard, string scan, string last = "FinishPage")
        {
            List<string> pages = new List<string>();
            // The loop ends only by returning at last. If last never appears, the NotEqual check
            // or the watchdog stops the test.
            for (string page = Page(wizard); ; page = Page(wizard))
            {
                pages.Add(page);
                if (page == "ScanPropsPage")
                {
                    // A profile already chosen, as in an edited filter, is kept; the first one is
                    // taken only when none is selected.
                    ComboBox profiles = Get<ComboBox>(wizard, "cmbProfiles");
                    if (profiles.SelectedIndex == -1)
                        profiles.SelectedIndex = 0;
                    // The first target is always checked, whatever the page loaded with.
                    Get<CheckedListBox>(wizard, "chklbTargets").SetItemChecked(0, true);
                }
                else if (page == "SelectCompareItems" && Get<ListView>(wizard, "lvStandard").Enabled)
                    Get<ListView>(wizard, "lvStandard").Items[0].Selected = true;
                else if (page == "SelectScanPage" && scan != null)
                    Get<RadioButton>(wizard, scan).Checked = true;
                else if (page == "PastScanSelectPage" && Get<ListView>(wizard, "lvScans").SelectedItems.Count == 0)
                    Get<ListView>(wizard, "lvScans").Items[0].Selected = true;
                else if (page == "NamePage" && Get<TextBox>(wizard, "txtName").Text.Length == 0)
                    Get<TextBox>(wizard, "txtName").Text = "Wizard test";
                // last is recorded but Next is not clicked on it, so the caller can set that
                // page's controls. For example, Walk(wizard, "rbPastScan", "PastScanSelectPage")
                // returns with the scan list showing.
                if (page == last)
                    return pages;
                Next(wizard);
                // A page that refuses to be left keeps Page unchanged and fails here, which is why
                // EmptyNameIsRefused clicks Next itself.
                Assert.NotEqual(page, Page(wizard));
            }
        }

        /// <summary>Closes the forms a modal loop opens while the UI thread is in it; gives their captions.</summary>
        static List<string> Answer(Action<Form> answer, Action run)
        {
            List<string> captions = new List<string>();
            // A WinForms timer ticks on the UI thread, so it fires only while run is blocked
            // inside a modal loop that pumps messages.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form form in OpenForms())
                    if (form.Modal && !(form is ProgressDialog.LoadReportDialog))
                    {
                        // A form still open on the next tick is recorded and answered again, so
                        // answer should close it. Otherwise its caption repeats every 100 ms.
                        captions.Add(form.Text);
                        answer(form);
                    }
            };
            timer.Start();
            try { run(); }
            finally { timer.Dispose(); }
            return captions;
        }

        static List<Form> OpenForms()
        {
            // Copies Application.OpenForms into a list so callers can close forms without changing
            // the collection they are iterating.
            List<Form> forms = new List<Form>();
            foreach (Form form in Application.OpenForms)
                forms.Add(form);
            return forms;
        }

        static XmlElement Node(string file, string xpath)
        {
            // The file is loaded anew on each call, so it shows what the wizard has just saved. A
            // missing node gives null, and the caller's next member access throws.
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            return (XmlElement)doc.SelectSingleNode(xpath);
        }

        /// <summary>
        /// XPath of a saved filter with this id under any tool.
        /// </summary>
        static string Filter(string id) { return "Configuration/Tools/tool/Filters/filter[@id='" + id + "']"; }

        /// <summary>
        /// XPath of the default filter of the tool with this toolId.
        /// </summary>
        static string Default(string tool) { return "Configuration/Tools/tool[@toolId='" + tool + "']/defaultFilter"; }

        /// <summary>
        /// An OLE Automation date counts days, with the time of day as the fraction. Midnight gives
        /// a whole number, and 12:00 adds .5.
        /// </summary>
        static string Oa(DateTime date) { return date.ToOADate().ToString(enUS); }

        [Fact]
        public void NewCustomReportSavesFilterThePlugInRuns()
        {
            // The wizard picks the second past scan and adds one condition through its dialog. The
            // test then checks the saved filter and the parameters the plug-in builds from it.
            TestHome.Fresh();
            WizardData d = Data(WizardType.NewReport, T01);
            CustomReportsWizard wizard = Open(d);
            Walk(wizard, "rbPastScan", "PastScanSelectPage");
            // Choosing item 1 instead of the default first shows that the chosen scan is the one
            // saved.
            Get<ListView>(wizard, "lvScans").Items[1].Selected = true;
            // Column 3 holds the value later expected as scanSession.
            string session = Get<ListView>(wizard, "lvScans").Items[1].SubItems[3].Text;
            Walk(wizard, null, "FilterConditionsPage");
            // btnAdd opens the condition dialog modally. Answer fills in the value and presses OK
            // from a timer tick while the click is still blocked.
            Answer(delegate (Form dialog)
            {
                Get<TextBox>(dialog, "edValue").Text = "pc-alice";
                Get<Button>(dialog, "btnOk").PerformClick();
            }, delegate { Get<Button>(wizard, "btnAdd").PerformClick(); });
            // Walk stops on FinishPage; the extra Next is the finishing click.
            Walk(wizard, null);
            Next(wizard);

            Assert.Equal(DialogResult.OK, wizard.DialogResult);
            // d.FilterId is read only after the wizard has finished with the same WizardData.
            XmlElement filter = Node(Plugin().PluginDataFile, Filter(d.FilterId));
            Assert.Equal("Wizard test", filter.GetAttribute("name"));
            Assert.Equal("T01", filter.GetAttribute("queryId"));
            Assert.Equal("report.bmp", filter.GetAttribute("imageIndex"));
            // A latest-scan schedule also expects 4. A range gives 3, a single day 1 and the
            // edited relative schedule 0.
            Assert.Equal("4", filter.SelectSingleNode("tabPeriod/@selectedType").Value);
            Assert.Equal(session, filter.SelectSingleNode("tabScanSelection/@scanSession").Value);
            XmlElement row = (XmlElement)filter.SelectSingleNode("tabGeneral/query");
            // Fields are joined as name|condition|operator|value; the first row's operator is
            // empty, hence the double bar.
            Assert.Equal("Host name|is||pc-alice", row.GetAttribute("name") + "|" + row.GetAttribute("stringcondition") + "|" + row.GetAttribute("operator") + "|" + row.InnerText);
            // The filter is reloaded through Data in edit mode, so the parameters come from the
            // file as saved, not from the wizard's memory.
            string[,] p = new ReportParamsClass(Plugin(), new ResStrings(Config.ModuleStringsFile))
                .GetParametersValues(Data(WizardType.EditReport, d.FilterId).FilterFramework.FindFilter(d.FilterId), "Custom");
            Assert.Equal("Vulnerabilities by host", p[0, 1]);
            Assert.Equal("Host name is pc-alice", p[2, 1].Trim());
            // Only equality of these two rows is checked, not their text.
            Assert.Equal(p[3, 1], p[4, 1]);
        }

        [Fact]
        public void EditedCustomReportKeepsItsRowsAndTakesARange()
        {
            // The edit loads a saved filter, switches it to a date range and renames it. Its rows
            // must come back unchanged.
            TestHome.Fresh();
            // Saved without an inner sort field, though its report has them: the sort page still loads.
            XmlDocument data = new XmlDocument();
            data.Load(Plugin().PluginDataFile);
            ((XmlElement)data.SelectSingleNode(Filter("filterPlugInLNSS2") + "/tabGeneral")).RemoveAttribute("innerSortFields");
            data.Save(Plugin().PluginDataFile);
            CustomReportsWizard wizard = Open(Data(WizardType.EditReport, "filterPlugInLNSS2"));
            Walk(wizard, "rbTimeRange", "DateTimeSelectPage");
            Get<RadioButton>(wizard, "rbRange").Checked = true;
            Get<DateTimePicker>(wizard, "dtFirst").Value = new DateTime(2026, 11, 2);
            Get<DateTimePicker>(wizard, "dtLast").Value = new DateTime(2026, 11, 9);
            Walk(wizard, null, "NamePage");
            // The name page starts with the saved filter's name.
            Assert.Equal("Web server ports", Get<TextBox>(wizard, "txtName").Text);
            Get<TextBox>(wizard, "txtName").Text = "Web ports";
            Walk(wizard, null);
            Next(wizard);

            Assert.Equal(DialogResult.OK, wizard.DialogResult);
            XmlElement filter = Node(Plugin().PluginDataFile, Filter("filterPlugInLNSS2"));
            Assert.Equal("Web ports", filter.GetAttribute("name"));
            Assert.Equal("3", filter.SelectSingleNode("tabPeriod/@selectedType").Value);
            Assert.Equal(Oa(new DateTime(2026, 11, 2)), filter.SelectSingleNode("tabPeriod/@rangeFirst").Value);
            // The last day is stored at 23:59:59, which is a fraction of about 0.99999 past that
            // day's whole number, while the first day stays at midnight.
            Assert.Equal(Oa(new DateTime(2026, 11, 9, 23, 59, 59)), filter.SelectSingleNode("tabPeriod/@rangeLast").Value);
            // Each row as loaded: brackets, per-scan flag, link, value.
            Assert.Equal("1 0 False  80|0 1 False OR 443", String.Join("|", Rows(filter)));
        }

        static IEnumerable<string> Rows(XmlElement filter)
        {
            // Fields are joined with single spaces in the order lbracket, rbracket, perscan,
            // operator, value. An empty operator leaves two spaces, as in "1 0 False  80".
            foreach (XmlElement row in filter.SelectNodes("tabGeneral/query"))
                yield return String.Join(" ", row.GetAttribute("lbracket"), row.GetAttribute("rbracket"), row.GetAttribute("perscan"), row.GetAttribute("operator"), row.InnerText);
        }

        [Fact]
        public void NewScheduleOfAReportWritesTheScheduleTheSchedulerRuns()
        {
            TestHome.Fresh();
            CustomReportsWizard wizard = Open(Data(WizardType.NewScheduleGeneralReport, T01));
            List<string> pages = Walk(wizard, "rbLatestScan", "ScheduledTimePage");
            Get<ComboBox>(wizard, "cbRecurrence").SelectedItem = "Weekly";
            // The second Walk starts by re-adding ScheduledTimePage. GetRange(1, 3) drops it and
            // keeps AdvancedPage, NamePage and FinishPage, giving the six pages asserted.
            pages.AddRange(Walk(wizard, null).GetRange(1, 3));
            Next(wizard);

            Assert.Equal(DialogResult.OK, wizard.DialogResult);
            Assert.Equal("WelcomePage SelectScanPage ScheduledTimePage AdvancedPage NamePage FinishPage", String.Join(" ", pages));
            XmlElement report = Node(Config.ScheduledReportsFile, "Configuration/Reports/report[@name='Wizard test']");
            Assert.Equal(T01, report.GetAttribute("parentID"));
            Assert.Equal("Weekly|True|Vulnerabilities by host|mainPluginLNSS8Id", report.GetAttribute("recurrence") + "|" + report.GetAttribute("enabled")
                + "|" + report.GetAttribute("reportTitle") + "|" + report.GetAttribute("applicationid"));
            Assert.Equal("4", report.SelectSingleNode("tabPeriod/@selectedType").Value);
            Assert.Equal("True", report.SelectSingleNode("tabScanSelection/@useLastScan").Value);
            // ParseExact throws unless runAt has the yyyy-MM-dd HH:mm form, which is the whole
            // check; the time itself is not compared.
            DateTime.ParseExact(report.GetAttribute("runAt"), "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void NewScheduleOfACustomReportNamesItsParent()
        {
            TestHome.Fresh();
            CustomReportsWizard wizard = Open(Data(WizardType.NewScheduleCustomReport, "filterPlugInLNSS1"));
            // A schedule of a saved filter has no scan or period pages.
            Assert.Equal("WelcomePage ScheduledTimePage AdvancedPage NamePage FinishPage", String.Join(" ", Walk(wizard, null)));
            Next(wizard);

            Assert.Equal(DialogResult.OK, wizard.DialogResult);
            XmlElement report = Node(Config.ScheduledReportsFile, "Configuration/Reports/report[@name='Wizard test']");
            // parentID is the filter's id, not the id of its report tool.
            Assert.Equal("filterPlugInLNSS1", report.GetAttribute("parentID"));
            Assert.Equal("High severity vulnerabilities", report.GetAttribute("reportTitle"));
        }

        [Fact]
        public void EditedScheduleStartsFromItsSettings()
        {
            TestHome.Fresh();
            CustomReportsWizard wizard = Open(Data(WizardType.EditScheduleReport, T01, "sched0"));
            Walk(wizard, null, "DateTimeSelectPage");
            // Index 2 comes from sched0's saved settings, since Walk changes nothing on this page.
            Assert.Equal(2, Get<ComboBox>(wizard, "cbRelative").SelectedIndex);
            Walk(wizard, null, "AdvancedPage");
            Get<CheckBox>(wizard, "chkEnabled").Checked = false;
            Walk(wizard, null, "NamePage");
            Assert.Equal("Weekly vulnerabilities", Get<TextBox>(wizard, "txtName").Text);
            Walk(wizard, null);
            Next(wizard);

            Assert.Equal(DialogResult.OK, wizard.DialogResult);
            XmlElement report = Node(Config.ScheduledReportsFile, "Configuration/Reports/report[@id='sched0']");
            Assert.Equal("False|Weekly vulnerabilities|" + T01, report.GetAttribute("enabled") + "|" + report.GetAttribute("name") + "|" + report.GetAttribute("parentID"));
            // selectedType 0 and relativeVal 2 show the relative choice read on the period page
            // was kept through the edit.
            Assert.Equal("0 2", report.SelectSingleNode("tabPeriod/@selectedType").Value + " " + report.SelectSingleNode("tabPeriod/@relativeVal").Value);
        }

        [Fact]
        public void DateWizardSavesTheDayIntoTheRunFilter()
        {
            TestHome.Fresh();
            CustomReportsWizard wizard = Open(Data(WizardType.CustomDateSpecify, T01));
            // The date wizard starts on its date page, so one Next finishes it.
            Get<RadioButton>(wizard, "rbDay").Checked = true;
            Get<DateTimePicker>(wizard, "dtDay").Value = new DateTime(2026, 12, 9, 15, 0, 0);
            Next(wizard);

            Assert.Equal(DialogResult.OK, wizard.DialogResult);
            XmlElement period = (XmlElement)Node(Plugin().PluginDataFile, Default(T01)).SelectSingleNode("tabPeriod");
            // The 15:00 time of day is dropped: the stored value is the whole-number day.
            Assert.Equal("1|" + Oa(new DateTime(2026, 12, 9)), period.GetAttribute("selectedType") + "|" + period.GetAttribute("dayDate"));
        }

        [Fact]
        public void ProfileWizardSavesProfileAndTarget()
        {
            TestHome.Fresh();
            CustomReportsWizard wizard = Open(Data(WizardType.CustomProfileTargetSpecify, T04));
            Walk(wizard, null, "ScanPropsPage");
            // The displayed profile text and first target must equal the attribute text saved into
            // the default filter.
            string chosen = Get<ComboBox>(wizard, "cmbProfiles").Text + "|" + Get<CheckedListBox>(wizard, "chklbTargets").Items[0];
            Next(wizard);

            Assert.Equal(DialogResult.OK, wizard.DialogResult);
            XmlElement general = (XmlElement)Node(Plugin().PluginDataFile, Default(T04)).SelectSingleNode("tabGeneral");
            Assert.Equal(chosen, general.GetAttribute("profile") + "|" + general.GetAttribute("scanTarget"));
        }

        [Fact]
        public void CompareWizardSavesSectionsAndProfile()
        {
            TestHome.Fresh();
            CustomReportsWizard wizard = Open(Data(WizardType.CustomCompareSpecify, T28));
            Walk(wizard, null, "SelectCompareItems");
            // The assertion below takes the first compare item to be the ctUsers section.
            Get<CheckedListBox>(wizard, "chklbCompareItems").SetItemChecked(0, false);
            Next(wizard);

            Assert.Equal(DialogResult.OK, wizard.DialogResult);
            XmlElement filter = Node(Plugin().PluginDataFile, Default(T28));
            Assert.DoesNotContain("ctUsers", filter.SelectSingleNode("tabCompare/@compareSections").Value);
            // A profile is saved because Walk chose one on ScanPropsPage before reaching this
            // page.
            Assert.NotEqual("", filter.SelectSingleNode("tabGeneral/@profile").Value);
        }

        /// <summary>
        /// The rows show which pages each tool adds and which the scan choice adds. T05 and T28 add
        /// ScanPropsPage and SelectCompareItems, T04 only ScanPropsPage, T03 SortPage and T02
        /// TopCountPage. A past scan then adds PastScanSelectPage, a time range DateTimeSelectPage,
        /// and the latest scan neither.
        /// </summary>
        [Theory]
        [InlineData(T05, "rbPastScan", "WelcomePage ScanPropsPage SelectCompareItems SelectScanPage PastScanSelectPage FilterConditionsPage NamePage FinishPage")]
        [InlineData(T28, "rbTimeRange", "WelcomePage ScanPropsPage SelectCompareItems SelectScanPage DateTimeSelectPage FilterConditionsPage NamePage FinishPage")]
        [InlineData(T04, "rbPastScan", "WelcomePage ScanPropsPage SelectScanPage PastScanSelectPage FilterConditionsPage NamePage FinishPage")]
        [InlineData(T03, "rbLatestScan", "WelcomePage SortPage SelectScanPage FilterConditionsPage NamePage FinishPage")]
        [InlineData(T02, "rbTimeRange", "WelcomePage TopCountPage SelectScanPage DateTimeSelectPage FilterConditionsPage NamePage FinishPage")]
        [InlineData(T02, "rbLatestScan", "WelcomePage TopCountPage SelectScanPage FilterConditionsPage NamePage FinishPage")]
        public void ScanChoiceRebuildsThePages(string report, string scan, string pages)
        {
            TestHome.Fresh();
            CustomReportsWizard wizard = Open(Data(WizardType.NewReport, report));
            Assert.Equal(pages, String.Join(" ", Walk(wizard, scan)));
            // Closed without finishing; nothing saved is checked.
            wizard.Close();
        }

        [Fact]
        public void CompareReportCannotTakeTheLatestScanAlone()
        {
            TestHome.Fresh();
            CustomReportsWizard wizard = Open(Data(WizardType.NewReport, T28));
            Walk(wizard, null, "SelectScanPage");
            // The compare report T28 cannot offer the latest scan on its own; the button stays
            // disabled.
            Assert.False(Get<RadioButton>(wizard, "rbLatestScan").Enabled);
            wizard.Close();
        }

        [Fact]
        public void EmptyNameIsRefused()
        {
            TestHome.Fresh();
            CustomReportsWizard wizard = Open(Data(WizardType.NewScheduleCustomReport, "filterPlugInLNSS1"));
            // Walk would fill in an empty name, so it stops before NamePage. The plain Next then
            // reaches that page with the name left empty.
            Walk(wizard, null, "AdvancedPage");
            Next(wizard);
            // The second Next blocks in a message box; Answer closes it and records its caption.
            List<string> shown = Answer(delegate (Form box) { box.Close(); }, delegate { Next(wizard); });

            Assert.Equal(new[] { "Report Wizard" }, shown);
            // After the refusal the wizard stays on the name page.
            Assert.Equal("NamePage", Page(wizard));
            wizard.Close();
        }

        [Fact]
        public void PastScansSortByDateAndByTextBothWays()
        {
            TestHome.Fresh();
            CustomReportsWizard wizard = Open(Data(WizardType.NewReport, T01));
            Walk(wizard, "rbPastScan", "PastScanSelectPage");
            ListView scans = Get<ListView>(wizard, "lvScans");
            // OnColumnClick is protected, so it is called through reflection to raise ColumnClick
            // as a header click would.
            MethodInfo click = typeof(ListView).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (int column in new[] { 0, 2 })
                foreach (int order in new[] { 1, -1 })
                {
                    // Each column is clicked twice: the first click is expected to sort ascending,
                    // the second descending.
                    click.Invoke(scans, new object[] { new ColumnClickEventArgs(column) });
                    for (int i = 1; i < scans.Items.Count; i++)
                    {
                        string a = scans.Items[i - 1].SubItems[column].Text, b = scans.Items[i].SubItems[column].Text;
                        // Column 0 is parsed as dates in the current culture; column 2 is compared
                        // as text with culture-sensitive String.Compare.
                        int cmp = column == 0 ? DateTime.Compare(DateTime.Parse(a), DateTime.Parse(b)) : String.Compare(a, b);
                        // With order 1 no pair may decrease, and with -1 none may increase; equal
                        // neighbours pass both.
                        Assert.True(cmp * order <= 0, a + " / " + b);
                    }
                }
            wizard.Close();
        }
    }
}
