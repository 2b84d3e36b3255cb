-- Sample report database (SQLite), built into out/LNSSPlugIn/Reports.db by the build.
-- Dates are OLE Automation date numbers (days since 1899-12-30), declared DATETIME, written
-- relative to the day the database is built, so last scan / last 7 days / last 30 days always
-- select different scans. Text compares ignore case, as in Access.
-- Scan ids are those the plug-in's evaluation check accepts.

CREATE TABLE Scans(ScansID INTEGER PRIMARY KEY, Session INTEGER, Profile TEXT COLLATE NOCASE,
    ScanTarget TEXT COLLATE NOCASE, CreatedOn DATETIME);
CREATE TABLE Scan(ScanId INTEGER PRIMARY KEY, ScansID INTEGER, HostName TEXT COLLATE NOCASE,
    IPAddress TEXT COLLATE NOCASE, OS TEXT COLLATE NOCASE);
CREATE TABLE Vulnerabilities(VulnerabilityId INTEGER PRIMARY KEY, ScanId INTEGER,
    Name TEXT COLLATE NOCASE, Severity TEXT COLLATE NOCASE, Category TEXT COLLATE NOCASE);
CREATE TABLE OpenPorts(OpenPortId INTEGER PRIMARY KEY, ScanId INTEGER, Port INTEGER,
    Protocol TEXT COLLATE NOCASE, Service TEXT COLLATE NOCASE);
CREATE TABLE Deployments(DeploymentId INTEGER PRIMARY KEY, ScanId INTEGER,
    PatchName TEXT COLLATE NOCASE, DeployedOn DATETIME, Status TEXT COLLATE NOCASE);
-- Differences written by compareOp.Dll: Item only in the right scan is 'Added', only in the
-- left scan 'Removed'. Left is the scan of the first session; right the same host in the second
-- session, or the standard scan.
CREATE TABLE Compares(ComparesId INTEGER PRIMARY KEY, CompareType INTEGER, LeftScanId INTEGER,
    RightScanId INTEGER, HostName TEXT COLLATE NOCASE, Item TEXT COLLATE NOCASE,
    ChangeType TEXT COLLATE NOCASE);
-- Items of the compare types that have no table of their own (users 2, groups 3, services 6,
-- shares 7, hotfixes 15, missing hotfixes 24, applications 28, ...).
CREATE TABLE ScanItems(ScanItemId INTEGER PRIMARY KEY, ScanId INTEGER, CompareType INTEGER,
    Item TEXT COLLATE NOCASE);
-- Every item the compare reads, per scan and compare type (1 general, 4 TCP ports, 5 UDP ports,
-- 30 vulnerability level, the rest from ScanItems).
CREATE VIEW CompareItems AS
    SELECT ScanId, 1 AS CompareType, 'OS: ' || OS AS Item FROM Scan
    UNION ALL SELECT ScanId, 1, 'IP address: ' || IPAddress FROM Scan
    UNION ALL SELECT ScanId, 4, Port || '/' || Service FROM OpenPorts WHERE Protocol = 'TCP'
    UNION ALL SELECT ScanId, 5, Port || '/' || Service FROM OpenPorts WHERE Protocol = 'UDP'
    UNION ALL SELECT ScanId, 30, Name || ' (' || Severity || ')' FROM Vulnerabilities
    UNION ALL SELECT ScanId, CompareType, Item FROM ScanItems;

-- Sessions: days before the build day and time of day.
CREATE TEMP TABLE S(ScansID, Session, Profile, ScanTarget, DaysAgo, TimeOfDay);
INSERT INTO S VALUES
 (1, 101, 'Default', 'OFFICE', 38, 0.40),
 (2, 102, 'Full Scan', 'LAB', 35, 0.45),
 (3, 103, 'Default', 'OFFICE', 25, 0.40),
 (4, 104, 'Full Scan', 'web01.example.test', 20, 0.60),
 (5, 105, 'Default', 'LAB', 16, 0.50),
 (6, 106, 'Full Scan', 'LAB', 12, 0.45),
 (7, 107, 'Default', 'OFFICE', 9, 0.40),
 (8, 108, 'Full Scan', 'web01.example.test', 5, 0.60),
 (9, 109, 'Default', 'OFFICE', 4, 0.40),
 (10, 110, 'Full Scan', 'LAB', 3, 0.45),
 (11, 111, 'Default', 'LAB', 1, 0.50),
 (12, 112, 'Default', 'OFFICE', 0, 0.05);
INSERT INTO Scans SELECT ScansID, Session, Profile, ScanTarget,
    julianday('now', 'localtime', 'start of day') - 2415018.5 - DaysAgo + TimeOfDay FROM S;

INSERT INTO Scan VALUES
 (15, 1, 'pc-alice', '192.0.2.11', 'Windows XP SP2'),
 (20, 1, 'pc-bob', '192.0.2.12', 'Windows XP SP2'),
 (21, 1, 'srv-files', '192.0.2.2', 'Windows Server 2003'),
 (23, 2, 'lab-01', '198.51.100.21', 'Windows 2000 SP4'),
 (36, 2, 'lab-02', '198.51.100.22', 'Windows 2000 SP4'),
 (40, 3, 'pc-alice', '192.0.2.11', 'Windows XP SP2'),
 (41, 3, 'pc-bob', '192.0.2.12', 'Windows XP SP2'),
 (42, 3, 'srv-files', '192.0.2.2', 'Windows Server 2003'),
 (43, 4, 'web01', '203.0.113.80', 'Windows Server 2003'),
 (56, 5, 'lab-01', '198.51.100.21', 'Windows 2000 SP4'),
 (60, 5, 'lab-02', '198.51.100.22', 'Windows 2000 SP4'),
 (61, 5, 'lab-03', '198.51.100.23', 'Windows XP SP2'),
 (62, 6, 'lab-01', '198.51.100.21', 'Windows 2000 SP4'),
 (63, 6, 'lab-02', '198.51.100.22', 'Windows 2000 SP4'),
 (77, 6, 'lab-03', '198.51.100.23', 'Windows XP SP2'),
 (81, 7, 'pc-alice', '192.0.2.11', 'Windows XP SP3'),
 (82, 7, 'pc-bob', '192.0.2.12', 'Windows XP SP2'),
 (83, 7, 'srv-files', '192.0.2.2', 'Windows Server 2003'),
 (84, 8, 'web01', '203.0.113.80', 'Windows Server 2003 SP1'),
 (118, 9, 'pc-alice', '192.0.2.11', 'Windows XP SP3'),
 (122, 9, 'pc-bob', '192.0.2.12', 'Windows XP SP3'),
 (123, 9, 'srv-files', '192.0.2.2', 'Windows Server 2003'),
 (124, 9, 'pc-carol', '192.0.2.13', 'Windows XP SP3'),
 (125, 10, 'lab-01', '198.51.100.21', 'Windows 2000 SP4'),
 (477, 10, 'lab-02', '198.51.100.22', 'Windows XP SP3'),
 (480, 10, 'lab-03', '198.51.100.23', 'Windows XP SP3'),
 (481, 11, 'lab-01', '198.51.100.21', 'Windows 2000 SP4'),
 (482, 11, 'lab-02', '198.51.100.22', 'Windows XP SP3'),
 (483, 11, 'lab-03', '198.51.100.23', 'Windows XP SP3'),
 (484, 11, 'lab-04', '198.51.100.24', 'Windows XP SP3'),
 (485, 12, 'pc-alice', '192.0.2.11', 'Windows XP SP3'),
 (486, 12, 'pc-bob', '192.0.2.12', 'Windows XP SP3'),
 (487, 12, 'srv-files', '192.0.2.2', 'Windows Server 2003 SP1'),
 (488, 12, 'pc-carol', '192.0.2.13', 'Windows XP SP3'),
 (489, 12, 'pc-dave', '192.0.2.14', 'Windows XP SP3'),
 (490, 12, 'printer-01', '192.0.2.50', 'Embedded');

-- Findings per host, present in the sessions FromSession..ToSession.
CREATE TEMP TABLE V(Host, Name, Severity, Category, FromSession, ToSession);
INSERT INTO V VALUES
 ('pc-%', 'Guest account''s password is blank', 'High', 'Accounts', 101, 107),
 ('pc-%', 'Autorun is enabled', 'Low', 'Registry', 101, 112),
 ('pc-alice', 'Remote registry access allowed', 'Medium', 'Registry', 103, 112),
 ('pc-bob', 'Missing critical hotfix MS06-040', 'High', 'Hotfixes', 101, 109),
 ('srv-%', 'Null session enumeration', 'High', 'NetBIOS', 101, 112),
 ('srv-%', 'Anonymous FTP login', 'Medium', 'FTP', 103, 109),
 ('lab-%', 'Telnet service running', 'Medium', 'Services', 102, 111),
 ('lab-0_', 'Weak password policy', 'Low', 'Policies', 105, 111),
 ('web%', 'Directory listing enabled', 'Medium', 'CGI', 104, 108),
 ('web%', 'Outdated web server banner', 'Low', 'Information', 104, 108),
 ('printer-%', 'SNMP public community', 'High', 'Miscellaneous', 112, 112);
INSERT INTO Vulnerabilities(ScanId, Name, Severity, Category)
    SELECT Scan.ScanId, V.Name, V.Severity, V.Category FROM Scan
    JOIN Scans ON Scans.ScansID = Scan.ScansID
    JOIN V ON Scan.HostName LIKE V.Host AND Scans.Session BETWEEN V.FromSession AND V.ToSession
    ORDER BY Scan.ScanId, V.rowid;

CREATE TEMP TABLE P(Host, Port, Protocol, Service, FromSession, ToSession);
INSERT INTO P VALUES
 ('%', 135, 'TCP', 'epmap', 101, 112),
 ('%', 137, 'UDP', 'netbios-ns', 101, 112),
 ('pc-%', 3389, 'TCP', 'ms-wbt-server', 107, 112),
 ('srv-%', 445, 'TCP', 'microsoft-ds', 101, 112),
 ('srv-%', 21, 'TCP', 'ftp', 101, 109),
 ('lab-%', 23, 'TCP', 'telnet', 102, 111),
 ('lab-%', 161, 'UDP', 'snmp', 106, 111),
 ('web%', 80, 'TCP', 'http', 104, 108),
 ('web%', 443, 'TCP', 'https', 108, 108),
 ('printer-%', 9100, 'TCP', 'jetdirect', 112, 112);
INSERT INTO OpenPorts(ScanId, Port, Protocol, Service)
    SELECT Scan.ScanId, P.Port, P.Protocol, P.Service FROM Scan
    JOIN Scans ON Scans.ScansID = Scan.ScansID
    JOIN P ON Scan.HostName LIKE P.Host AND Scans.Session BETWEEN P.FromSession AND P.ToSession
    ORDER BY Scan.ScanId, P.Port;

CREATE TEMP TABLE I(Host, CompareType, Item, FromSession, ToSession);
INSERT INTO I VALUES
 ('%', 2, 'Administrator', 101, 112),
 ('pc-%', 2, 'Guest', 101, 107),
 ('pc-alice', 2, 'alice', 101, 112),
 ('pc-bob', 2, 'bob', 101, 112),
 ('srv-%', 2, 'backup', 103, 112),
 ('%', 3, 'Administrators', 101, 112),
 ('srv-%', 3, 'Backup Operators', 101, 112),
 ('%', 6, 'Server', 101, 112),
 ('lab-%', 6, 'Telnet', 102, 111),
 ('srv-%', 6, 'FTP Publishing', 101, 109),
 ('srv-%', 7, 'C$', 101, 112),
 ('srv-%', 7, 'public', 103, 112),
 ('pc-%', 15, 'KB921883', 103, 112),
 ('pc-%', 15, 'KB958644', 109, 112),
 ('pc-bob', 24, 'KB921883', 101, 109),
 ('pc-%', 28, 'Office 2003', 101, 112),
 ('pc-alice', 28, 'Media Player 11', 107, 112);
INSERT INTO ScanItems(ScanId, CompareType, Item)
    SELECT Scan.ScanId, I.CompareType, I.Item FROM Scan
    JOIN Scans ON Scans.ScansID = Scan.ScansID
    JOIN I ON Scan.HostName LIKE I.Host AND Scans.Session BETWEEN I.FromSession AND I.ToSession
    ORDER BY Scan.ScanId, I.rowid;

-- Patches deployed a few hours after some scans.
CREATE TEMP TABLE D(Host, PatchName, Status, FromSession, ToSession);
INSERT INTO D VALUES
 ('pc-%', 'KB921883', 'Installed', 103, 103),
 ('pc-bob', 'KB921883', 'Failed', 107, 107),
 ('pc-%', 'KB958644', 'Installed', 109, 109),
 ('srv-%', 'Server 2003 SP1', 'Installed', 112, 112),
 ('lab-%', 'KB923191', 'Installed', 105, 105),
 ('lab-0_', 'KB923191', 'Pending', 111, 111),
 ('web%', 'Server 2003 SP1', 'Installed', 104, 104);
INSERT INTO Deployments(ScanId, PatchName, DeployedOn, Status)
    SELECT Scan.ScanId, D.PatchName, Scans.CreatedOn + 0.125, D.Status FROM Scan
    JOIN Scans ON Scans.ScansID = Scan.ScansID
    JOIN D ON Scan.HostName LIKE D.Host AND Scans.Session BETWEEN D.FromSession AND D.ToSession
    ORDER BY Scan.ScanId, D.rowid;
