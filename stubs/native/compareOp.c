/*
 * Stand-in for compareOp.Dll, the plug-in's scan-compare library, over SQLite.
 * CompareScans(session1, session2, referenceScanId, five flags) compares, per compare type, the
 * items of each host scanned in session1 with the same host in session2 (or with the standard
 * scan referenceScanId when it is not 0) and writes the differences into [Compares]: an item
 * only in the right scan is 'Added', one only in the left scan 'Removed'. Against a standard
 * scan (the right scan) the change is read from the standard to the host's scan: an item only
 * in the host's scan is 'Added', one only in the standard 'Removed'. The items per compare
 * type come from the database's CompareItems view. The flags are accepted and not used.
 * The database is the Data Source of ConnectionString.txt in this library's own folder.
 * Returns 0 on success, 1 when the database cannot be found or opened, 2 on an SQL error.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <sqlite3.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static const char *compare_sql =
    "WITH a AS (SELECT Scan.ScanId, Scan.HostName FROM Scan JOIN Scans ON Scans.ScansID = Scan.ScansID"
    "           WHERE Scans.Session = ?1),"
    " b AS (SELECT Scan.ScanId, Scan.HostName FROM Scan JOIN Scans ON Scans.ScansID = Scan.ScansID"
    "           WHERE Scans.Session = ?2),"
    " pairs(L, R, H) AS ("
    "   SELECT a.ScanId, ?3, a.HostName FROM a WHERE ?3 <> 0"
    "   UNION ALL SELECT a.ScanId, IFNULL(b.ScanId, 0), a.HostName FROM a LEFT JOIN b ON a.HostName = b.HostName WHERE ?3 = 0"
    "   UNION ALL SELECT 0, b.ScanId, b.HostName FROM b WHERE ?3 = 0 AND b.HostName NOT IN (SELECT HostName FROM a))"
    " INSERT INTO Compares(CompareType, LeftScanId, RightScanId, HostName, Item, ChangeType)"
    " SELECT c.CompareType, p.L, p.R, p.H, c.Item, CASE WHEN ?3 = 0 THEN 'Added' ELSE 'Removed' END FROM pairs p JOIN CompareItems c ON c.ScanId = p.R"
    "   WHERE NOT EXISTS (SELECT 1 FROM CompareItems d WHERE d.ScanId = p.L AND d.CompareType = c.CompareType AND d.Item = c.Item)"
    " UNION ALL"
    " SELECT c.CompareType, p.L, p.R, p.H, c.Item, CASE WHEN ?3 = 0 THEN 'Removed' ELSE 'Added' END FROM pairs p JOIN CompareItems c ON c.ScanId = p.L"
    "   WHERE NOT EXISTS (SELECT 1 FROM CompareItems d WHERE d.ScanId = p.R AND d.CompareType = c.CompareType AND d.Item = c.Item)";

/* Fills path with the database file named by ConnectionString.txt beside this library. */
static int find_database(char *path, size_t size)
{
    Dl_info info;
    char folder[PATH_MAX], line[2 * PATH_MAX];
    char *slash, *source, *end;
    FILE *file;

    if (dladdr((void *)find_database, &info) == 0 || info.dli_fname == NULL)
        return 0;
    snprintf(folder, sizeof folder, "%s", info.dli_fname);
    slash = strrchr(folder, '/');
    if (slash == NULL)
        snprintf(folder, sizeof folder, ".");
    else
        *slash = 0;

    snprintf(line, sizeof line, "%s/ConnectionString.txt", folder);
    file = fopen(line, "r");
    if (file == NULL)
        return 0;
    if (fgets(line, sizeof line, file) == NULL)
        line[0] = 0;
    fclose(file);

    for (source = line; *source; source++)
        if (strncasecmp(source, "Data Source=", 12) == 0)
            break;
    if (*source == 0)
        return 0;
    source += 12;
    end = source + strcspn(source, ";\r\n");
    *end = 0;
    if (source[0] == '/')
        snprintf(path, size, "%s", source);
    else
        snprintf(path, size, "%s/%s", folder, source);
    return 1;
}

int CompareScans(int session1, int session2, int referenceScanId,
                 unsigned char f1, unsigned char f2, unsigned char f3, unsigned char f4, unsigned char f5)
{
    char path[2 * PATH_MAX];
    sqlite3 *db = NULL;
    sqlite3_stmt *statement = NULL;
    int result = 0;

    if (!find_database(path, sizeof path))
        return 1;
    if (sqlite3_open_v2(path, &db, SQLITE_OPEN_READWRITE, NULL) != SQLITE_OK)
    {
        sqlite3_close(db);
        return 1;
    }
    sqlite3_busy_timeout(db, 5000);
    if (sqlite3_prepare_v2(db, compare_sql, -1, &statement, NULL) != SQLITE_OK)
        result = 2;
    else
    {
        sqlite3_bind_int(statement, 1, session1);
        sqlite3_bind_int(statement, 2, session2);
        sqlite3_bind_int(statement, 3, referenceScanId);
        if (sqlite3_step(statement) != SQLITE_DONE)
            result = 2;
    }
    sqlite3_finalize(statement);
    sqlite3_close(db);
    return result;
}
