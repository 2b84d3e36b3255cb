/*
 * Stand-in for the ADODB COM library (not served here): the members the program calls, handing
 * the SQL to SQLite through Mono.Data.Sqlite. The SQL runs unchanged; the Access functions it
 * calls (Int, DatePart, CDbl, and LIKE with Jet's bracket patterns) are registered as SQLite
 * functions. Date columns (declared DATETIME) hold OLE Automation date numbers and read back as
 * DateTime. Errors come out as COMException, as from ADO.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace ADODB
{
    public enum CursorTypeEnum { adOpenUnspecified = -1, adOpenForwardOnly = 0, adOpenKeyset = 1, adOpenDynamic = 2, adOpenStatic = 3 }
    public enum LockTypeEnum { adLockUnspecified = -1, adLockReadOnly = 1, adLockPessimistic = 2, adLockOptimistic = 3, adLockBatchOptimistic = 4 }
    public enum CommandTypeEnum { adCmdUnspecified = -1, adCmdText = 1, adCmdTable = 2, adCmdStoredProc = 4, adCmdUnknown = 8 }

    public class Connection
    {
        // ADO's HRESULTs: errors in the command text, and "item not found in the collection".
        internal const int E_ERRORSINCOMMAND = unchecked((int)0x80040E14);
        internal const int E_ITEMNOTFOUND = unchecked((int)0x800A0CC1);
        internal const int E_BOFOREOF = unchecked((int)0x800A0BCD);

        internal SqliteConnection sqlite;

        static Connection()
        {
            SqliteFunction.RegisterFunction(typeof(AccessInt));
            SqliteFunction.RegisterFunction(typeof(AccessDatePart));
            SqliteFunction.RegisterFunction(typeof(AccessCDbl));
            SqliteFunction.RegisterFunction(typeof(JetLike));
        }

        /// <summary>Opens the file named by the connection string's Data Source.</summary>
        public void Open(string connectionString, string userId, string password, int options)
        {
            string file = null;
            foreach (string part in (connectionString ?? "").Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    file = part.Substring(eq + 1).Trim();
            }
            if (file == null || file.Length == 0)
                throw new COMException("The connection string names no Data Source: " + connectionString, E_ERRORSINCOMMAND);
            try
            {
                sqlite = new SqliteConnection("Data Source=" + file + ";FailIfMissing=True");
                sqlite.Open();
            }
            catch (SqliteException ex)
            {
                throw new COMException("Could not open the database '" + file + "': " + ex.Message, E_ERRORSINCOMMAND);
            }
        }

        public void Close()
        {
            if (sqlite != null)
                sqlite.Close();
            sqlite = null;
        }
    }

    public class ConnectionClass : Connection { }

    public class Field
    {
        private readonly Recordset owner;
        private readonly int index;

        internal Field(Recordset owner, int index)
        {
            this.owner = owner;
            this.index = index;
        }

        public object Value { get { return owner.CurrentRow()[index]; } }
    }

    public class Fields
    {
        private readonly Recordset owner;

        internal Fields(Recordset owner)
        {
            this.owner = owner;
        }

        /// <summary>The field of the current row named index (any case).</summary>
        public Field this[object index]
        {
            get
            {
                int i;
                if (!owner.columns.TryGetValue(Convert.ToString(index), out i))
                    throw new COMException("Item cannot be found in the collection corresponding to the requested name or ordinal.", Connection.E_ITEMNOTFOUND);
                return new Field(owner, i);
            }
        }
    }

    /// <summary>
    /// Reads every row of the query when opened, so MoveFirst can start over. MoveFirst on an
    /// empty recordset leaves EOF true without an error, as the callers test EOF after it.
    /// </summary>
    public class Recordset
    {
        internal Dictionary<string, int> columns = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private List<object[]> rows = new List<object[]>();
        private int position;

        public void Open(object source, object activeConnection, CursorTypeEnum cursorType, LockTypeEnum lockType, int options)
        {
            Connection connection = activeConnection as Connection;
            if (connection == null || connection.sqlite == null)
                throw new COMException("The connection cannot be used to perform this operation. It is either closed or invalid in this context.", Connection.E_ERRORSINCOMMAND);
            columns.Clear();
            rows.Clear();
            position = 0;
            try
            {
                using (SqliteCommand command = connection.sqlite.CreateCommand())
                {
                    command.CommandText = (string)source;
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                            if (!columns.ContainsKey(reader.GetName(i)))
                                columns.Add(reader.GetName(i), i);
                        while (reader.Read())
                        {
                            object[] row = new object[reader.FieldCount];
                            for (int i = 0; i < row.Length; i++)
                                row[i] = ReadValue(reader, i);
                            rows.Add(row);
                        }
                    }
                }
            }
            catch (SqliteException ex)
            {
                string message = ex.Message.StartsWith("SQLite error") ? ex.Message.Substring(12).Trim() : ex.Message;
                throw new COMException(message + " (in: " + source + ")", Connection.E_ERRORSINCOMMAND);
            }
        }

        /// <summary>
        /// DBNull for NULL; DateTime for a column declared as a date; int for a whole number that
        /// fits (long otherwise); double for a real; string for text.
        /// </summary>
        private static object ReadValue(SqliteDataReader reader, int i)
        {
            if (reader.IsDBNull(i))
                return DBNull.Value;
            string declared = (reader.GetDataTypeName(i) ?? "").ToUpperInvariant();
            if (declared.Contains("DATE") || declared.Contains("TIME"))
                return DateTime.FromOADate(reader.GetDouble(i));
            Type type = reader.GetFieldType(i);
            if (type == typeof(long) || type == typeof(int) || type == typeof(short) || type == typeof(byte))
            {
                long value = Convert.ToInt64(reader.GetValue(i));
                if (value >= int.MinValue && value <= int.MaxValue)
                    return (int)value;
                return value;
            }
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
                return reader.GetDouble(i);
            return reader.GetValue(i);
        }

        public bool EOF { get { return position >= rows.Count; } }

        public Fields Fields { get { return new Fields(this); } }

        internal object[] CurrentRow()
        {
            if (EOF)
                throw new COMException("Either BOF or EOF is True, or the current record has been deleted. Requested operation requires a current record.", Connection.E_BOFOREOF);
            return rows[position];
        }

        public void MoveFirst()
        {
            position = 0;
        }

        public void MoveNext()
        {
            if (EOF)
                throw new COMException("Either BOF or EOF is True, or the current record has been deleted. Requested operation requires a current record.", Connection.E_BOFOREOF);
            position++;
        }

        public void Close()
        {
            rows.Clear();
            columns.Clear();
            position = 0;
        }
    }

    public class RecordsetClass : Recordset { }

    /// <summary>Converts an SQLite argument (OLE date number or date text) to a DateTime.</summary>
    internal static class AccessValues
    {
        internal static bool IsNull(object value)
        {
            return value == null || value is DBNull;
        }

        internal static DateTime ToDate(object value)
        {
            if (value is string)
            {
                double number;
                if (double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return DateTime.FromOADate(number);
                return DateTime.Parse(((string)value).Trim('#'), CultureInfo.InvariantCulture);
            }
            return DateTime.FromOADate(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Access Int(x): the largest whole number not above x.</summary>
    [SqliteFunction(Name = "int", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class AccessInt : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (AccessValues.IsNull(args[0]))
                return null;
            return Math.Floor(Convert.ToDouble(args[0], CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Access CDbl(x).</summary>
    [SqliteFunction(Name = "cdbl", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class AccessCDbl : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (AccessValues.IsNull(args[0]))
                return null;
            return Convert.ToDouble(args[0], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Access DatePart(interval, date): "yyyy" year, "q" quarter, "m" month, "y" day of year,
    /// "d" day, "w" weekday (Sunday 1), "ww" week of year, "h" hour, "n" minute, "s" second.
    /// </summary>
    [SqliteFunction(Name = "datepart", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal class AccessDatePart : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (AccessValues.IsNull(args[1]))
                return null;
            DateTime date = AccessValues.ToDate(args[1]);
            switch (Convert.ToString(args[0]).ToLowerInvariant())
            {
                case "yyyy": return date.Year;
                case "q": return (date.Month + 2) / 3;
                case "m": return date.Month;
                case "y": return date.DayOfYear;
                case "d": return date.Day;
                case "w": return (int)date.DayOfWeek + 1;
                case "ww": return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                case "h": return date.Hour;
                case "n": return date.Minute;
                case "s": return date.Second;
            }
            throw new ArgumentException("Invalid procedure call: datepart interval " + args[0]);
        }
    }

    /// <summary>
    /// x LIKE pattern as Jet through ADO matches it: % any text, _ one character, [abc] and [!abc]
    /// character lists (so the program's escapes [%], [*], [[] match those characters), ignoring case.
    /// </summary>
    [SqliteFunction(Name = "like", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal class JetLike : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (AccessValues.IsNull(args[0]) || AccessValues.IsNull(args[1]))
                return null;
            string pattern = Convert.ToString(args[0], CultureInfo.InvariantCulture);
            StringBuilder regex = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                int close = c == '[' ? pattern.IndexOf(']', i + 2) : -1;
                if (c == '%')
                    regex.Append(".*");
                else if (c == '_')
                    regex.Append('.');
                else if (close > 0)
                {
                    string list = pattern.Substring(i + 1, close - i - 1);
                    bool negate = list.StartsWith("!") && list.Length > 1;
                    if (negate)
                        list = list.Substring(1);
                    regex.Append(negate ? "[^" : "[").Append(list.Replace("\\", "\\\\").Replace("^", "\\^").Replace("[", "\\[").Replace("]", "\\]")).Append(']');
                    i = close;
                }
                else
                    regex.Append(Regex.Escape(c.ToString()));
            }
            regex.Append('$');
            string value = Convert.ToString(args[1], CultureInfo.InvariantCulture);
            return Regex.IsMatch(value, regex.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline) ? 1 : 0;
        }
    }
}
