/*
 * The sample database with the run conditions the plug-in builds, and the profiles and targets
 * the scan properties page lists from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LNSSPlugIn;
using Reporter.CustomReports;
using reporterCRMI;
using Xunit;

namespace Tests.Database
{
    /// <summary>
    /// Tests that run the plug-in's scan-selection conditions against the sample database, and that
    /// check the scan properties page fills its profile and target lists from it. ConnectionString
    /// gets the connection string through PluginSettings. Open runs SQL text on a new connection,
    /// Column turns the result into one string per row, and Sessions turns a WHERE condition into
    /// the comma-separated sessions it matches. Each test calls Support.TestHome.Fresh() before
    /// anything else.
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>The plug-in's connection string, as the program reads it from its file.</summary>
        private static string ConnectionString()
        {
            return new PluginSettings(null, new PluginConfig("mainPluginLNSS8Id").ConnectionStringFile).ConnectionString;
        }

        private static ADODB.Recordset Open(string sql)
        {
            ADODB.ConnectionClass conn = new ADODB.ConnectionClass();
            conn.Open(ConnectionString(), "", "", 0);
            ADODB.Recordset rs = new ADODB.Recordset();
            // The SQL is passed as command text, and the recordset is opened with a dynamic cursor
            // so Column can walk it with MoveFirst and MoveNext.
            rs.Open(sql, conn, ADODB.CursorTypeEnum.adOpenDynamic, ADODB.LockTypeEnum.adLockOptimistic, (int)ADODB.CommandTypeEnum.adCmdText);
            return rs;
        }

        /// <summary>Each row's fields, joined with spaces.</summary>
        private static List<string> Column(string sql, params string[] fields)
        {
            List<string> values = new List<string>();
            ADODB.Recordset rs = Open(sql);
            rs.MoveFirst();
            while (!rs.EOF)
            {
                List<string> row = new List<string>();
                foreach (string field in fields)
                    row.Add(rs.Fields[field].Value.ToString());
                values.Add(string.Join(" ", row));
                rs.MoveNext();
            }
            return values;
        }

        private static string Sessions(string condition)
        {
            // The condition is pasted into the WHERE clause as SQL text and the result is ordered
            // by session, so the expected strings list sessions in ascending order, such as
            // "108,109,110".
            return string.Join(",", Column("SELECT [Session] FROM [Scans] WHERE " + condition + " ORDER BY [Session]", "Session"));
        }

        [Fact]
        public void LastScanLast7AndLast30DaysSelectExactlyThoseScans()
        {
            Support.TestHome.Fresh();
            // The latest-scan condition is expected to name a single session, 112, the newest in
            // the sample database.
            Assert.Equal("([Scans].[Session]='112')", ReportParamsClass.GetLastScanSelection(ConnectionString()));
            // The date conditions are checked by the scans they select rather than by their text:
            // the true call must pick five sessions (108 to 112) and the false call ten (103 to
            // 112).
            Assert.Equal("108,109,110,111,112", Sessions(ReportParamsClass.GetLastDaysSelection(true, "DB_MSACCESS", "[Scans].[CreatedOn]")));
            Assert.Equal("103,104,105,106,107,108,109,110,111,112", Sessions(ReportParamsClass.GetLastDaysSelection(false, "DB_MSACCESS", "[Scans].[CreatedOn]")));
        }

        [Fact]
        public void ScanPropsPageListsTheProfilesAndTheTargetsOfTheChosenProfile()
        {
            Support.TestHome.Fresh();
            ScanPropsPage page = new ScanPropsPage();
            page.Data = new WizardData(WizardType.NewReport);
            page.Data.DatabaseConnectionString = ConnectionString();
            // Data and its connection string are set before InitializePage, which is expected to
            // return 1.
            Assert.Equal(1, page.InitializePage());

            // Both lists are private fields, so they are read by reflection; renaming cmbProfiles
            // or chklbTargets breaks this test only when it runs.
            ComboBox profiles = (ComboBox)typeof(ScanPropsPage).GetField("cmbProfiles", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page);
            CheckedListBox targets = (CheckedListBox)typeof(ScanPropsPage).GetField("chklbTargets", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page);
            // The items are sorted before comparing, so the order in which the page adds them does
            // not matter.
            Assert.Equal(new[] { "Default", "Full Scan" }, profiles.Items.Cast<string>().OrderBy(p => p).ToArray());
            // Changing the selection to Full Scan is expected to fill the targets list with that
            // profile's two targets.
            profiles.SelectedIndex = profiles.Items.IndexOf("Full Scan");
            Assert.Equal(new[] { "LAB", "web01.example.test" }, targets.Items.Cast<string>().OrderBy(t => t).ToArray());
        }
    }
}

