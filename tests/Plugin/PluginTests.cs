/*
 * The plug-in in the main window: its control and evaluation notice, menus and toolbars by node
 * kind, favourites, custom reports and their deletion, scheduled reports behind the named mutex.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using AppPlugin;
using CommInterface;
using LNSSPlugIn;
using Reporter.App;
using Reporter.CustomReports;
using Tests.Support;
using Xunit;

namespace Tests.Plugin
{
    /// <summary>
    /// Every test starts from TestHome.Fresh() and opens the main window inside a Modals scope; the
    /// nested usings dispose the window before the Modals.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// Tree node ids of the plug-in's reports; of these, T28 and T30 are the ones the menu test
        /// expects to offer no last-scan run.
        /// </summary>
        private const string T01 = "repPlugInLNSS[T01]_VulnerabilitiesByHost";
        private const string T02 = "repPlugInLNSS[T02]_TopVulnerableHosts";
        private const string T03 = "repPlugInLNSS[T03]_OpenPortsByHost";
        private const string T28 = "repPlugInLNSS[T28]_NetworkComputerCompare";
        private const string T30 = "repPlugInLNSS[T30]_DeploymentsByDate";
        private const string Filter1 = "filterPlugInLNSS1";   // favourite; sched1 runs it
        /// <summary>
        /// Not a favourite at the start: its node offers Custom:AddtoFavoritesList, unlike Filter1.
        /// </summary>
        private const string Filter2 = "filterPlugInLNSS2";

        /// <summary>
        /// Reads a non-public instance or static field of PlugInClass by reflection, first writing
        /// value when one is given; for a static field, plugin may be null, as in the evaluation
        /// test.
        /// </summary>
        private static object Field(object plugin, string name, object value = null)
        {
            FieldInfo field = typeof(PlugInClass).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            // A null value means read only, so this helper cannot set a field to null.
            if (value != null)
                field.SetValue(plugin, value);
            return field.GetValue(plugin);
        }

        [Fact]
        public void Control_ShownWithTheEvaluationNoticeOnce()
        {
            TestHome.Fresh();
            // The static field loaded outlives a single test in the process; it is set to false so
            // that this window's opening counts as the first.
            Field(null, "loaded", false);
            using (Modals modals = new Modals())
            using (MainWindow window = Host.Open())
            {
                // The evaluation notice is shown while the window opens, not later.
                Assert.Single(modals.Seen, seen => seen.StartsWith("EvalMessageBox"));
                Assert.NotNull(((IPlugin)window.plugin).PluginControl);
                // The condition never holds, so this only lets the window run until Host.Until
                // gives up; a second notice shown in that time would fail the next assert.
                Host.Until(() => false, 1);
                Assert.Single(modals.Seen, seen => seen.StartsWith("EvalMessageBox"));
                // The plug-in's control sits in the main window, so its form is the window itself.
                Assert.Same(window, AppPlugIn.AppCtrl.FindForm());
            }
        }

        [Fact]
        public void MenusAndToolbars_FollowTheNodeKindAndTheExclusionLists()
        {
            TestHome.Fresh();
            // Menu names nest a submenu's items in parentheses after its name; toolbar names are
            // one flat list without the Run and New groups.
            const string run = "Default:Run(Default:RunForLastScan,Default:RunForLast7Days,Default:RunForLast30Days,Default:RunForCustomDate)";
            const string tbRun = "TbDefault:RunForLastScan,TbDefault:RunForLast7Days,TbDefault:RunForLast30Days,TbDefault:RunForCustomDate";
            // One row per node: the node id to select, the menu it must build and the toolbar it
            // must build; empty strings mean no items.
            string[,] expected =
            {
                { T01, run + ",Default:AddToFavoritesList,Default:New(Default:NewCustomReport,Default:NewScheduledReport)",
                  tbRun + ",TbDefault:AddToFavoritesList,TbDefault:NewCustomReport,TbDefault:NewScheduledReport" },
                { Filter2, "Custom:Run,Custom:Edit,Custom:Delete,Custom:AddtoFavoritesList,Custom:New(Custom:NewScheduledReport)",
                  "TbCustom:Run,TbCustom:Edit,TbCustom:Delete,TbCustom:AddToFavoritesList,TbCustom:NewScheduledReport" },
                { "fav" + T03, run + ",Default:RemoveFromFavoritesList", tbRun + ",TbDefault:RemoveFromFavoritesList" },
                { "fav" + Filter1, "Custom:Run,Custom:RemoveFromFavoritesList", "TbCustom:Run,TbCustom:RemoveFromFavoritesList" },
                { "sched0", "EditSchedule", "" },
                { "Favorites", "", "" },
            };
            using (Modals modals = new Modals())
            using (MainWindow window = Host.Open())
            {
                // T28 is made a favourite first, so that its favourite node exists for the loop
                // over reports without a last-scan run.
                Host.Click(window, T28, "Default:AddToFavoritesList");
                // The favourite node may appear only after the click returns, so the tree is
                // polled.
                Assert.True(Host.Until(() => window.FindNode("fav" + T28) != null));
                for (int i = 0; i < expected.GetLength(0); i++)
                {
                    Host.Select(window, expected[i, 0]);
                    // The menu and toolbar are rebuilt after each selection, since they are
                    // checked for the node now selected.
                    window.BuildMenu();
                    Assert.Equal(expected[i, 1], Host.Names(window.menu.Items));
                    Assert.Equal(expected[i, 2], Host.Names(window.toolbar.Items));
                }
                // Reports without a last scan run: T28 and T30 (and a favourite of T28).
                foreach (string id in new[] { T28, T30, "fav" + T28 })
                {
                    Host.Select(window, id);
                    window.BuildMenu();
                    // Both the menu and the toolbar must leave out the last-scan run, while still
                    // keeping the other run periods.
                    Assert.DoesNotContain("RunForLastScan", Host.Names(window.menu.Items));
                    Assert.DoesNotContain("RunForLastScan", Host.Names(window.toolbar.Items));
                    Assert.Contains("RunForLast7Days", Host.Names(window.toolbar.Items));
                }
            }
        }

        [Theory]
        [InlineData(T02, "PluginConfig.xml", "Configuration/ToolsTree/tool[@id='" + T02 + "']", "Default:AddToFavoritesList", "TbDefault:RemoveFromFavoritesList")]
        [InlineData(Filter2, "PluginData.xml", "//filter[@id='" + Filter2 + "']", "Custom:AddtoFavoritesList", "TbCustom:RemoveFromFavoritesList")]
        public void Favourite_AddedOnce_ThenRemoved(string id, string file, string path, string add, string remove)
        {
            TestHome.Fresh();
            using (Modals modals = new Modals())
            using (MainWindow window = Host.Open())
            {
                // Tools keep their favourite flag in PluginConfig.xml and filters keep theirs in
                // PluginData.xml; adding one sets the flag to "1".
                Host.Click(window, id, add);
                Assert.True(Host.Until(() => window.FindNode("fav" + id) != null));
                Assert.Equal("1", Host.Attribute("LNSSPlugIn/" + file, path, "favorite"));

                // A second add of the same item is refused with the already-favourite message, and
                // the tree still holds exactly one favourite node for it.
                Host.Click(window, id, add);
                Assert.True(Host.Until(() => modals.Saw(Host.Text("MessageBoxes", "IDS_AlreadyFavorite"))));
                Assert.Single(window.tree.Nodes.Find("fav" + id, true));

                // The last argument is true for the toolbar's Tb actions, as
                // NewScheduledReport_WrittenAndListed shows.
                Host.Click(window, "fav" + id, remove, true);
                Assert.True(Host.Until(() => window.FindNode("fav" + id) == null));
                // Removal writes the flag back as "0" instead of dropping the attribute.
                Assert.Equal("0", Host.Attribute("LNSSPlugIn/" + file, path, "favorite"));
            }
        }

        [Fact]
        public void DeleteCustomReport_RefusedWithoutAValidLicence()
        {
            TestHome.Fresh();
            using (Modals modals = new Modals())
            using (MainWindow window = Host.Open())
            {
                // A fresh install folder has no valid key, so deletion stops at the licence
                // message and neither the tree node nor the filter in PluginData.xml goes away.
                Host.Click(window, Filter1, "Custom:Delete");
                Assert.True(modals.Saw(Host.Text("MessageBoxes", "IDS_InvalidKey")));
                Assert.NotNull(window.FindNode(Filter1));
                Assert.NotNull(Host.Attribute("LNSSPlugIn/PluginData.xml", "//filter[@id='" + Filter1 + "']", "id"));
            }
        }

        [Fact]
        public void DeleteCustomReport_BehindTheLicenceCheck_RemovesTheFilterItsSchedulesAndFavourite()
        {
            TestHome.Fresh();
            // Two consecutive schedules of the custom report: sched1 and its copy sched2.
            XmlDocument schedules = new XmlDocument();
            // sched1 is copied as sched2, so the deletion has to remove every schedule of the
            // filter and not only the first one found.
            schedules.Load(reporterCRMI.Config.ScheduledReportsFile);
            XmlElement copy = (XmlElement)schedules.SelectSingleNode("//report[@id='sched1']").CloneNode(true);
            copy.SetAttribute("id", "sched2");
            schedules.SelectSingleNode("//Reports").AppendChild(copy);
            schedules.Save(reporterCRMI.Config.ScheduledReportsFile);
            using (Modals modals = new Modals())
            using (MainWindow window = Host.Open())
            {
                // What EventOnAction_DeleteCustomReport does once the licence and the user agree.
                Host.Select(window, Filter1);
                // These are the fields DeleteReportThread uses: the progress dialog, the mutex and
                // a control that has already been created.
                PlugInClass plugin = (PlugInClass)window.plugin;
                ProgressDialog.LoadReportDialog progress = new ProgressDialog.LoadReportDialog(true);
                Field(plugin, "m_LoadReportDialog", progress);
                Field(plugin, "mut", new reporterCRMI.MutexClass());
                UserControl ctrl = new UserControl();
                ctrl.CreateControl();
                Field(plugin, "ctrl", ctrl);
                // The private DeleteReportThread is invoked by reflection on its own thread, while
                // the test thread shows the progress dialog.
                Thread worker = new Thread(() => typeof(PlugInClass).GetMethod("DeleteReportThread", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, null));
                worker.Start();
                // ShowDialog runs a modal loop on the test thread until the progress dialog
                // closes; only after that is the worker awaited.
                progress.ShowDialog();
                Assert.True(Host.Until(() => !worker.IsAlive));

                Assert.Null(window.FindNode(Filter1));
                Assert.Null(window.FindNode("fav" + Filter1));
                Assert.Null(window.FindNode("sched1"));
                Assert.Null(window.FindNode("sched2"));
                // sched0 belongs to T01 (see EditedSchedule_WrittenAndRenamedInTheTree), so it
                // must survive the deletion of Filter1.
                Assert.NotNull(window.FindNode("sched0"));
                Assert.Null(Host.Attribute("LNSSPlugIn/PluginData.xml", "//filter[@id='" + Filter1 + "']", "id"));
                Assert.Null(Host.Attribute("ScheduledReports.xml", "//report[@id='sched1']", "id"));
                Assert.Null(Host.Attribute("ScheduledReports.xml", "//report[@id='sched2']", "id"));
                Assert.NotNull(Host.Attribute("ScheduledReports.xml", "//report[@id='sched0']", "id"));
            }
        }
    
        /// <summary>
        /// A Modals answer that finishes any CustomReportsWizard under the given name and leaves
        /// other forms untouched.
        /// </summary>
        private static Action<Form> Wizard(string name)
        {
            return form => { if (form is CustomReportsWizard) Host.Finish(form, name); };
        }

        [Fact]
        public void NewCustomReport_AddedUnderItsReport_ThenRenamedByItsEdit()
        {
            TestHome.Fresh();
            // sortPage stays null until the wizard's sort page has been seen.
            string name = "Ports seen lately", sortPage = null;
            Action<Form> answer = form =>
            {
                if (!(form is CustomReportsWizard))
                    return;
                ((Button)form.Controls.Find("buttonNext", true)[0]).PerformClick();
                ComboBox sortFields = (ComboBox)form.Controls.Find("cbSortField", true)[0];
                // The ?? keeps the record made the first time the wizard is answered, so a later
                // answer cannot overwrite it.
                sortPage = sortPage ?? String.Join(",", sortFields.Items.Cast<object>()) + "|" + sortFields.Text;
                Host.Finish(form, name);
            };
            using (Modals modals = new Modals(answer))
            using (MainWindow window = Host.Open())
            {
                Host.Click(window, T03, "Default:NewCustomReport");
                // The sort page names the report's sort fields, the filter's own chosen.
                Assert.Equal("Host name,Protocol|Host name", sortPage);
                TreeNode report = window.FindNode(T03);
                // The new custom report is the second child of T03, after the filter it already
                // had.
                Assert.Equal(2, report.Nodes.Count);
                string id = report.Nodes[1].Name;
                Assert.StartsWith("filterPlugInLNSS", id);
                Assert.Equal(name, report.Nodes[1].Text);
                Assert.Equal(name, Host.Attribute("LNSSPlugIn/PluginData.xml", "//filter[@id='" + id + "']", "name"));

                // The answer lambda captures the variable name, so the edit wizard is finished
                // under this new name.
                name = "Recent ports";
                // Edit goes through the toolbar, hence true.
                Host.Click(window, id, "TbCustom:Edit", true);
                Assert.Equal(name, window.FindNode(id).Text);
                Assert.Equal(name, Host.Attribute("LNSSPlugIn/PluginData.xml", "//filter[@id='" + id + "']", "name"));
            }
        }

        [Theory]
        [InlineData(T01, "Default:NewScheduledReport")]
        [InlineData(Filter1, "TbCustom:NewScheduledReport")]
        public void NewScheduledReport_WrittenAndListed(string id, string action)
        {
            TestHome.Fresh();
            using (Modals modals = new Modals(Wizard("Nightly run")))
            using (MainWindow window = Host.Open())
            {
                // A fresh install folder has two schedules, sched0 and sched1, so the new one is
                // the third child, at index 2.
                TreeNode scheduled = window.FindNode("ScheduledReports");
                Host.Click(window, id, action, action.StartsWith("Tb"));
                Assert.True(Host.Until(() => scheduled.Nodes.Count == 3));
                Assert.Equal("Nightly run", scheduled.Nodes[2].Text);
                // parentID ties the schedule to the report or custom report it runs.
                Assert.Equal(id, Host.Attribute("ScheduledReports.xml", "//report[@id='" + scheduled.Nodes[2].Name + "']", "parentID"));
            }
        }

        [Fact]
        public void EditedSchedule_WrittenAndRenamedInTheTree()
        {
            TestHome.Fresh();
            using (Modals modals = new Modals(Wizard("Weekly run")))
            using (MainWindow window = Host.Open())
            {
                Host.Click(window, "sched0", "EditSchedule");
                // The file and the tree may both change after the click returns, so each is
                // polled.
                Assert.True(Host.Until(() => Host.Attribute("ScheduledReports.xml", "//report[@id='sched0']", "name") == "Weekly run"));
                Assert.True(Host.Until(() => window.FindNode("sched0").Text == "Weekly run"));
                // Editing renames the schedule but keeps it attached to T01.
                Assert.Equal(T01, Host.Attribute("ScheduledReports.xml", "//report[@id='sched0']", "parentID"));
            }
        }

        [Fact]
        public void SecondHolderOfTheMutex_ClosesTheWizardWithTheForcedCloseMessage()
        {
            TestHome.Fresh();
            // held tells the answer that the holder owns the mutex; done lets the holder release
            // it.
            ManualResetEvent held = new ManualResetEvent(false), done = new ManualResetEvent(false);
            // The holder thread takes the named global mutex and keeps it until done is set, so
            // the plug-in finds it already held.
            Thread holder = new Thread(() =>
            {
                Mutex mutex = new Mutex(false, "Global\\My.Mutex.Test");
                mutex.WaitOne();
                held.Set();
                done.WaitOne();
                mutex.ReleaseMutex();
            });
            // The first time the wizard is shown, the holder is started and the wizard is finished
            // only once the mutex is held; the IsAlive check keeps a second answer from starting
            // the thread again.
            Action<Form> answer = form =>
            {
                if (!(form is CustomReportsWizard))
                    return;
                if (!holder.IsAlive)
                {
                    holder.Start();
                    held.WaitOne();
                }
                Host.Finish(form, "Never saved");
            };
            using (Modals modals = new Modals(answer))
            using (MainWindow window = Host.Open())
            {
                try
                {
                    Host.Click(window, T01, "TbDefault:NewScheduledReport", true);
                    // With the mutex held elsewhere, the wizard closes with the forced-close
                    // message; the tree still lists two schedules and nothing is written under
                    // "Never saved".
                    Assert.True(Host.Until(() => modals.Saw(Host.Text("Wizards", "IDS_MSGTHREAD_DIALOGRES_ABORT")), 40));
                    Assert.Equal(2, window.FindNode("ScheduledReports").Nodes.Count);
                    Assert.Null(Host.Attribute("ScheduledReports.xml", "//report[@name='Never saved']", "id"));
                }
                finally
                {
                    // Set in finally so the holder releases the mutex and ends even when an assert
                    // fails.
                    done.Set();
                }
            }
        }
}
}
