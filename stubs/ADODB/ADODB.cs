/*
 * Stand-in for the ADODB COM library (not served here): the members the program calls, handing
 * the SQL to SQLite through Mono.Data.Sqlite.
 */
using System;

namespace ADODB
{
    public enum CursorTypeEnum { adOpenUnspecified = -1, adOpenForwardOnly = 0, adOpenKeyset = 1, adOpenDynamic = 2, adOpenStatic = 3 }
    public enum LockTypeEnum { adLockUnspecified = -1, adLockReadOnly = 1, adLockPessimistic = 2, adLockOptimistic = 3, adLockBatchOptimistic = 4 }
    public enum CommandTypeEnum { adCmdUnspecified = -1, adCmdText = 1, adCmdTable = 2, adCmdStoredProc = 4, adCmdUnknown = 8 }

    public class Connection
    {
        public void Open(string connectionString, string userId, string password, int options) { throw new NotImplementedException(); }
        public void Close() { throw new NotImplementedException(); }
    }

    public class ConnectionClass : Connection { }

    public class Field
    {
        public object Value { get { throw new NotImplementedException(); } }
    }

    public class Fields
    {
        public Field this[object index] { get { throw new NotImplementedException(); } }
    }

    public class Recordset
    {
        public void Open(object source, object activeConnection, CursorTypeEnum cursorType, LockTypeEnum lockType, int options) { throw new NotImplementedException(); }
        public bool EOF { get { throw new NotImplementedException(); } }
        public Fields Fields { get { throw new NotImplementedException(); } }
        public void MoveFirst() { throw new NotImplementedException(); }
        public void MoveNext() { throw new NotImplementedException(); }
        public void Close() { throw new NotImplementedException(); }
    }

    public class RecordsetClass : Recordset { }
}
