/*
 * The sample database through the ADODB stand-in, with the conditions the plug-in builds, and
 * the compareOp stand-in filling [Compares].
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Linq;
using System.Windows.Forms;
using LNSSPlugIn;
using Reporter.CustomReports;
using reporterCRMI;
using Xunit;

namespace Tests.Database
{
    public class DatabaseTests
    {
        /// <summary>The plug-in's connection string, as the program reads it from its file.</summary>
        private static string ConnectionString(string home)
        {
            return new PluginSettings(null, new PluginConfig("mainPluginLNSS8Id").ConnectionStringFile).ConnectionString;
        }

        private static ADODB.Recordset Open(string home, string sql)
        {
            ADODB.ConnectionClass conn = new ADODB.ConnectionClass();
            conn.Open(ConnectionString(home), "", "", 0);
            ADODB.Recordset rs = new ADODB.Recordset();
            rs.Open(sql, conn, ADODB.CursorTypeEnum.adOpenDynamic, ADODB.LockTypeEnum.adLockOptimistic, 1);
            return rs;
        }

        /// <summary>Each row's fields, joined with spaces.</summary>
        private static List<string> Column(string home, string sql, params string[] fields)
        {
            List<string> values = new List<string>();
            ADODB.Recordset rs = Open(home, sql);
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

        private static string Sessions(string home, string condition)
        {
            return string.Join(",", Column(home, "SELECT [Session] FROM [Scans] WHERE " + condition + " ORDER BY [Session]", "Session"));
        }

        [Fact]
        public void LastScanLast7AndLast30DaysSelectExactlyThoseScans()
        {
            string home = Support.TestHome.Fresh();
            Assert.Equal("([Scans].[Session]='112')", ReportParamsClass.GetLastScanSelection(ConnectionString(home)));
            Assert.Equal("108,109,110,111,112", Sessions(home, ReportParamsClass.GetLastDaysSelection(true, "DB_MSACCESS", "[Scans].[CreatedOn]")));
            Assert.Equal("103,104,105,106,107,108,109,110,111,112", Sessions(home, ReportParamsClass.GetLastDaysSelection(false, "DB_MSACCESS", "[Scans].[CreatedOn]")));
        }

        [Fact]
        public void ScanPropsPageListsTheProfilesAndTheTargetsOfTheChosenProfile()
        {
            string home = Support.TestHome.Fresh();
            ScanPropsPage page = new ScanPropsPage();
            page.Data = new WizardData(WizardType.NewReport);
            page.Data.DatabaseConnectionString = ConnectionString(home);
            Assert.Equal(1, page.InitializePage());

            ComboBox profiles = (ComboBox)typeof(ScanPropsPage).GetField("cmbProfiles", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page);
            CheckedListBox targets = (CheckedListBox)typeof(ScanPropsPage).GetField("chklbTargets", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page);
            Assert.Equal(new[] { "Default", "Full Scan" }, profiles.Items.Cast<string>().OrderBy(p => p).ToArray());
            profiles.SelectedIndex = profiles.Items.IndexOf("Full Scan");
            Assert.Equal(new[] { "LAB", "web01.example.test" }, targets.Items.Cast<string>().OrderBy(t => t).ToArray());
        }

        [Fact]
        public void DatePartMonthAndYearMatchTheStoredDates()
        {
            string home = Support.TestHome.Fresh();
            ADODB.Recordset rs = Open(home, "SELECT [Session], [CreatedOn], datepart(\"m\", [CreatedOn]) AS [M], datepart(\"yyyy\", [CreatedOn]) AS [Y] FROM [Scans] ORDER BY [Session]");
            Dictionary<int, DateTime> dates = new Dictionary<int, DateTime>();
            for (rs.MoveFirst(); !rs.EOF; rs.MoveNext())
            {
                DateTime createdOn = (DateTime)rs.Fields["CreatedOn"].Value;
                Assert.Equal(createdOn.Month, rs.Fields["M"].Value);
                Assert.Equal(createdOn.Year, rs.Fields["Y"].Value);
                dates.Add((int)rs.Fields["Session"].Value, createdOn);
            }
            Assert.Equal(12, dates.Count);

            // The month condition as the plug-in writes it: a double-quoted interval, an OLE date number.
            DateTime month = dates[101];
            string oa = month.ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture);
            List<int> expected = new List<int>();
            foreach (KeyValuePair<int, DateTime> scan in dates)
                if (scan.Value.Month == month.Month && scan.Value.Year == month.Year)
                    expected.Add(scan.Key);
            Assert.Equal(string.Join(",", expected), Sessions(home, "(datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", " + oa + ")) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = datepart(\"yyyy\", " + oa + "))"));
        }

        [Fact]
        public void TextValuesMatchAsInAccess()
        {
            string home = Support.TestHome.Fresh();
            // A quote doubled in the literal; case is ignored.
            Assert.Equal(6, Column(home, "SELECT [Name] FROM [Vulnerabilities] WHERE [Name]='GUEST account''s password is blank'", "Name").Count);
            // LIKE with Jet's % and the bracket escapes the plug-in writes ([%], [[], [!...]).
            Assert.Equal(6, Column(home, "SELECT [Name] FROM [Vulnerabilities] WHERE [Name] LIKE '%account''s%'", "Name").Count);
            Assert.Empty(Column(home, "SELECT [Name] FROM [Vulnerabilities] WHERE [Name] LIKE '%[%]%'", "Name"));
            Assert.Equal(new[] { "printer-01" }, Column(home, "SELECT [HostName] FROM [Scan] WHERE [HostName] LIKE 'p[!c]%'", "HostName").ToArray());
        }

        [Fact]
        public void FieldValuesHaveTheColumnTypes()
        {
            string home = Support.TestHome.Fresh();
            ADODB.Recordset rs = Open(home, "SELECT [Scans].*, CDbl([CreatedOn]) AS [DblDate] FROM [Scans] WHERE [Session]='112'");
            rs.MoveFirst();
            Assert.IsType<DateTime>(rs.Fields["CreatedOn"].Value);
            Assert.Equal(112, rs.Fields["session"].Value);
            Assert.Equal("Default", rs.Fields["Profile"].Value);
            Assert.Equal(((DateTime)rs.Fields["CreatedOn"].Value).ToOADate(), (double)rs.Fields["DblDate"].Value, 6);

            rs = Open(home, "SELECT MAX([ComparesId]) AS [MaxComparesID] FROM [Compares]");
            rs.MoveFirst();
            Assert.Equal(DBNull.Value, rs.Fields["MaxComparesID"].Value);
        }

        [Fact]
        public void ErrorsAreRaisedAsADODoes()
        {
            string home = Support.TestHome.Fresh();
            Assert.Throws<COMException>(() => Open(home, "SELECT [NoSuchColumn] FROM [Scans]"));
            Assert.Throws<COMException>(() => Open(home, "SELEC [Session] FROM [Scans]"));

            ADODB.Recordset rs = Open(home, "SELECT * FROM [Scans] WHERE [Profile]='none'");
            rs.MoveFirst();
            Assert.True(rs.EOF);
            Assert.Throws<COMException>(() => rs.Fields["Session"].Value);
            Assert.Throws<COMException>(() => Open(home, "SELECT * FROM [Scans]").Fields["NoSuchField"]);
        }
    }
}

