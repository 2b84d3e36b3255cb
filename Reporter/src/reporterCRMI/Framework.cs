/*
 * The XML framework over the plug-in's files: one Framework loads one file and hands out the
 * views on it. Every view works on the loaded document in memory; a Save writes it back.
 *
 * Formats (element and attribute names are those the callers read):
 *  data file     Configuration/Tools/tool[@toolId]: a defaultFilter element (the report's own
 *                settings) and Filters/filter[@id] (the custom reports). A filter's own
 *                properties are its attributes; a tab is a child element named by the tab
 *                (tabGeneral, tabPeriod, ...) whose attributes are the tab's properties; a
 *                condition row is a query element in a tab: attributes name, stringcondition,
 *                operator, lbracket, rbracket, perscan, and the row's value as its text.
 *  queries file  Queries/query[@id]/sql[@databaseType] (the SQL text).
 *  filter queries FilterQueries/query[@id] (attributes ImageIndex, isExclusive, stdValues,
 *                stdValuesRO) / condition[@id] (attributes TestSQL, TestScanSQL, MSSqlCondition,
 *                Description, ValidationMethod).
 *  config file   Configuration/ToolsTree/tool[@id] with the tool's properties as attributes.
 *  schedule file Configuration/Reports/report[@id]: the schedule's own properties as
 *                attributes, its tabs and condition rows as in a filter.
 * A property that is not there reads as "". A favourite node's id is "fav" + the id of the
 * report or custom report it stands for; lookups by id accept either.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace reporterCRMI
{
    public class Framework
    {
        private XmlDocument document;
        private FilterFramework filterFramework;
        private FilterQuery filterQuery;
        private FxTool mainTool;
        private ScheduleSettings scheduleSettings;

        /// <summary>Loads the file; a missing or malformed file throws here.</summary>
        public void SetXMLFileName(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            document = doc;
            filterFramework = null;
            filterQuery = null;
            mainTool = null;
            scheduleSettings = null;
        }

        public FilterFramework LNSSData
        {
            get
            {
                if (filterFramework == null)
                    filterFramework = new FilterFramework(Loaded());
                return filterFramework;
            }
        }

        public FilterFramework SqlQueries { get { return LNSSData; } }

        public FilterQuery LNSSFilterQuery
        {
            get
            {
                if (filterQuery == null)
                    filterQuery = new FilterQuery(Loaded());
                return filterQuery;
            }
        }

        public FxTool MainTool
        {
            get
            {
                if (mainTool == null)
                    mainTool = new FxTool(Loaded(), null);
                return mainTool;
            }
        }

        public ScheduleSettings ScheduleReports
        {
            get
            {
                if (scheduleSettings == null)
                    scheduleSettings = new ScheduleSettings(Loaded());
                return scheduleSettings;
            }
        }

        private XmlDocument Loaded()
        {
            if (document == null)
                throw new InvalidOperationException("SetXMLFileName has not loaded a file.");
            return document;
        }

        /// <summary>The id a favourite node stands for: its id without the "fav" prefix.</summary>
        internal static string Unfav(string id)
        {
            if (id != null && id.StartsWith("fav"))
                return id.Substring(3);
            return id;
        }

        /// <summary>The elements at path whose attribute has the value (compared as text, not XPath).</summary>
        internal static XmlElement Find(XmlNode root, string path, string attribute, string value)
        {
            foreach (XmlNode node in root.SelectNodes(path))
            {
                XmlElement el = node as XmlElement;
                if (el != null && el.GetAttribute(attribute) == value)
                    return el;
            }
            return null;
        }

        /// <summary>prefix + one more than the largest number that follows prefix in the ids at path.</summary>
        internal static string NewId(XmlNode root, string path, string attribute, string prefix)
        {
            long max = -1;
            foreach (XmlNode node in root.SelectNodes(path))
            {
                string id = ((XmlElement)node).GetAttribute(attribute);
                long n;
                if (id.StartsWith(prefix) && long.TryParse(id.Substring(prefix.Length), out n) && n > max)
                    max = n;
            }
            return prefix + (max + 1).ToString();
        }

        internal static XmlElement Child(XmlElement parent, string name)
        {
            return parent == null ? null : parent[name];
        }

        internal static string Attribute(XmlElement el, string name)
        {
            return el == null ? "" : el.GetAttribute(name);
        }

        /// <summary>The child element named name, made when it is missing.</summary>
        internal static XmlElement MakeChild(XmlElement parent, string name)
        {
            XmlElement child = parent[name];
            if (child == null)
                child = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            return child;
        }
    }

    /// <summary>A cursor on one tool of the data XML and its filters; on the queries file, its SQL.</summary>
    public class FilterFramework
    {
        public const string FilterIdPrefix = "filterPlugInLNSS";
        private const string ToolsPath = "Configuration/Tools/tool";
        private const string FiltersPath = "Configuration/Tools/tool/Filters/filter";
        private readonly XmlDocument document;
        private XmlElement tool;

        public FilterFramework(XmlDocument document)
        {
            this.document = document;
        }

        /// <summary>Positions on the report's tool, or on the tool that holds the custom report;
        /// an unknown id leaves no tool.</summary>
        public void MoveToTool(string toolId)
        {
            string id = Framework.Unfav(toolId);
            tool = Framework.Find(document, ToolsPath, "toolId", id);
            if (tool == null)
            {
                XmlElement filter = Framework.Find(document, FiltersPath, "id", id);
                if (filter != null)
                    tool = (XmlElement)filter.ParentNode.ParentNode;
            }
        }

        /// <summary>The id of the current tool (the report a custom report belongs to).</summary>
        public string GetParentID()
        {
            return Framework.Attribute(tool, "toolId");
        }

        /// <summary>The current report's own settings; with no current report an empty filter
        /// (the schedule wizards ask it of a framework that no MoveToTool has positioned).</summary>
        public Filter GetDefaultFilter()
        {
            return new Filter(document, Framework.Child(tool, "defaultFilter"));
        }

        /// <summary>The custom report with this id, of any tool; null when there is none.</summary>
        public Filter FindFilter(string filterId)
        {
            XmlElement node = Framework.Find(document, FiltersPath, "id", Framework.Unfav(filterId));
            return node == null ? null : new Filter(document, node);
        }

        /// <summary>Adds a custom report to the current tool: a copy of the default filter with a
        /// new id and the name given.</summary>
        public Filter AddFilter(string name)
        {
            XmlElement source = Framework.Child(tool, "defaultFilter");
            if (source == null)
                throw new InvalidOperationException("No report with a default filter is selected.");
            XmlElement filter = document.CreateElement("filter");
            foreach (XmlAttribute attribute in source.Attributes)
                filter.SetAttribute(attribute.Name, attribute.Value);
            foreach (XmlNode child in source.ChildNodes)
                filter.AppendChild(child.CloneNode(true));
            filter.SetAttribute("id", Framework.NewId(document, FiltersPath, "id", FilterIdPrefix));
            filter.SetAttribute("name", name);
            filter.SetAttribute("favorite", "0");
            Framework.MakeChild(tool, "Filters").AppendChild(filter);
            return new Filter(document, filter);
        }

        public void RemoveFilter(string filterId)
        {
            XmlElement node = Framework.Find(document, FiltersPath, "id", Framework.Unfav(filterId));
            if (node != null)
                node.ParentNode.RemoveChild(node);
        }

        public void SaveFilters(string fileName)
        {
            document.Save(fileName);
        }

        /// <summary>The SQL of the query for the database type, else its first SQL; null for an
        /// unknown query.</summary>
        public string GetSqlQuery(string queryId, string databaseType)
        {
            XmlElement query = Framework.Find(document, "Queries/query", "id", queryId);
            if (query == null)
                return null;
            XmlElement sql = Framework.Find(query, "sql", "databaseType", databaseType);
            if (sql == null)
                sql = query["sql"];
            return sql == null ? null : sql.InnerText;
        }
    }

    /// <summary>Condition rows (query elements) of one element, with a cursor.</summary>
    internal class QueryRows
    {
        private readonly List<XmlElement> rows = new List<XmlElement>();
        private int index;

        public bool MoveFirst(XmlElement parent)
        {
            rows.Clear();
            if (parent != null)
                foreach (XmlNode node in parent.SelectNodes("query"))
                    rows.Add((XmlElement)node);
            index = 0;
            return index < rows.Count;
        }

        public bool MoveNext()
        {
            index++;
            return index < rows.Count;
        }

        public XmlElement Current { get { return index < rows.Count ? rows[index] : null; } }

        /// <summary>null or "" is the row's value, any other name one of its attributes.</summary>
        public string Get(string name)
        {
            XmlElement row = Current;
            if (row == null)
                return "";
            return (name == null || name.Length == 0) ? row.InnerText : row.GetAttribute(name);
        }
    }

    /// <summary>One filter: its properties, by tab, and its condition rows.</summary>
    public class Filter
    {
        private readonly XmlElement node;
        private string tabName;
        private readonly QueryRows rows = new QueryRows();

        /// <summary>(null, null) gives an empty filter: every property reads "".</summary>
        public Filter(XmlDocument document, XmlElement node)
        {
            this.node = node;
        }

        public void SelectTab(string tab)
        {
            tabName = tab;
        }

        /// <summary>inTab: the selected tab's property; otherwise the filter's own.</summary>
        public string GetProperty(string name, bool inTab)
        {
            return Framework.Attribute(inTab ? Tab() : node, name);
        }

        public void SetProperty(string name, bool inTab, string value)
        {
            XmlElement el = inTab ? SelectedTab() : Node();
            el.SetAttribute(name, value == null ? "" : value);
        }

        /// <summary>Goes to the first condition row of the selected tab; false when it has none.</summary>
        public bool MoveFirstQuery()
        {
            return rows.MoveFirst(Tab());
        }

        public bool MoveNextQuery()
        {
            return rows.MoveNext();
        }

        public string GetQueryProperty(string name)
        {
            return rows.Get(name);
        }

        /// <summary>Removes every condition row of the selected tab.</summary>
        public void RemoveQueries()
        {
            XmlElement tab = Tab();
            if (tab != null)
                foreach (XmlNode row in tab.SelectNodes("query"))
                    tab.RemoveChild(row);
            rows.MoveFirst(null);
        }

        /// <summary>Appends a condition row with the value to the selected tab and makes it the
        /// current row.</summary>
        public void AddQuery(string value)
        {
            XmlElement tab = SelectedTab();
            XmlElement row = (XmlElement)tab.AppendChild(tab.OwnerDocument.CreateElement("query"));
            row.InnerText = value == null ? "" : value;
            rows.MoveFirst(tab);
            while (rows.Current != row)
                rows.MoveNext();
        }

        /// <summary>Sets a property of the current condition row (null or "" its value).</summary>
        public void SetQueryProperty(string name, string value)
        {
            XmlElement row = rows.Current;
            if (row == null)
                throw new InvalidOperationException("No current condition row.");
            if (name == null || name.Length == 0)
                row.InnerText = value == null ? "" : value;
            else
                row.SetAttribute(name, value == null ? "" : value);
        }

        /// <summary>Writes the whole document that holds this filter.</summary>
        public void SaveFilters(string fileName)
        {
            Node().OwnerDocument.Save(fileName);
        }

        private XmlElement Tab()
        {
            return tabName == null ? null : Framework.Child(node, tabName);
        }

        private XmlElement Node()
        {
            if (node == null)
                throw new InvalidOperationException("The filter has no node.");
            return node;
        }

        /// <summary>The selected tab, made when the filter does not have it yet.</summary>
        private XmlElement SelectedTab()
        {
            if (tabName == null)
                throw new InvalidOperationException("No tab is selected.");
            return Framework.MakeChild(Node(), tabName);
        }
    }

    /// <summary>The filter-condition queries and their conditions, with cursors.</summary>
    public class FilterQuery
    {
        private readonly List<XmlElement> queries = new List<XmlElement>();
        private readonly List<XmlElement> conditions = new List<XmlElement>();
        private int query = -1;
        private int condition = -1;

        public FilterQuery(XmlDocument document)
        {
            foreach (XmlNode node in document.SelectNodes("FilterQueries/query"))
                queries.Add((XmlElement)node);
        }

        /// <summary>The id of the first query, or null when there is none.</summary>
        public string GetFirstQuery()
        {
            return SetQuery(0);
        }

        public string GetNextQuery()
        {
            return SetQuery(query + 1);
        }

        public bool MoveToQuery(string queryId)
        {
            for (int i = 0; i < queries.Count; i++)
                if (queries[i].GetAttribute("id") == queryId)
                    return SetQuery(i) != null;
            SetQuery(queries.Count);
            return false;
        }

        public string GetQueryProperty(string name)
        {
            return Framework.Attribute(query >= 0 && query < queries.Count ? queries[query] : null, name);
        }

        /// <summary>The id of the current query's first condition, or null when there is none.</summary>
        public string GetFirstCondition()
        {
            return SetCondition(0);
        }

        public string GetNextCondition()
        {
            return SetCondition(condition + 1);
        }

        public bool MoveToCondition(string conditionId)
        {
            for (int i = 0; i < conditions.Count; i++)
                if (conditions[i].GetAttribute("id") == conditionId)
                    return SetCondition(i) != null;
            SetCondition(conditions.Count);
            return false;
        }

        public string GetConditionProperty(string name)
        {
            return Framework.Attribute(condition >= 0 && condition < conditions.Count ? conditions[condition] : null, name);
        }

        private string SetQuery(int i)
        {
            query = Math.Min(i, queries.Count);
            conditions.Clear();
            condition = 0;
            if (query == queries.Count)
                return null;
            foreach (XmlNode node in queries[query].SelectNodes("condition"))
                conditions.Add((XmlElement)node);
            return queries[query].GetAttribute("id");
        }

        private string SetCondition(int i)
        {
            condition = Math.Min(i, conditions.Count);
            return condition == conditions.Count ? null : conditions[condition].GetAttribute("id");
        }
    }

    /// <summary>A tool of the config's report tree; MainTool (no tool) finds them.</summary>
    public class FxTool
    {
        private readonly XmlDocument document;
        private readonly XmlElement node;

        public FxTool(XmlDocument document, XmlElement node)
        {
            this.document = document;
            this.node = node;
        }

        /// <summary>The tool with this id; null when there is none.</summary>
        public FxTool FindTool(string id)
        {
            XmlElement tool = Framework.Find(document, "Configuration/ToolsTree/tool", "id", Framework.Unfav(id));
            return tool == null ? null : new FxTool(document, tool);
        }

        public string GetProperty(string name)
        {
            return Framework.Attribute(node, name);
        }

        public void SetProperty(string name, string value)
        {
            node.SetAttribute(name, value == null ? "" : value);
        }

        public void SaveConfig(string fileName)
        {
            document.Save(fileName);
        }
    }

    /// <summary>The scheduled reports file: a report cursor, its tabs and condition rows.</summary>
    public class ScheduleSettings
    {
        private const string ReportsPath = "Configuration/Reports/report";
        private readonly XmlDocument document;
        private XmlElement report;
        private string tabName;
        private readonly QueryRows rows = new QueryRows();

        public ScheduleSettings(XmlDocument document)
        {
            this.document = document;
        }

        public bool MoveFirstReport()
        {
            XmlNode reports = document.SelectSingleNode("Configuration/Reports");
            return SetReport(reports == null ? null : NextReport(reports.FirstChild));
        }

        public bool MoveNextReport()
        {
            return SetReport(report == null ? null : NextReport(report.NextSibling));
        }

        /// <summary>Whether the cursor is on a report; after RemoveReport it is on the one that
        /// followed the removed report.</summary>
        public bool GetCurrentReport()
        {
            return SetReport(report);
        }

        public bool MoveToReport(string id)
        {
            return SetReport(Framework.Find(document, ReportsPath, "id", id));
        }

        public void RemoveReport(string id)
        {
            XmlElement node = Framework.Find(document, ReportsPath, "id", id);
            if (node == null)
                return;
            if (node == report)
                SetReport(NextReport(node.NextSibling));
            node.ParentNode.RemoveChild(node);
        }

        /// <summary>Appends a report with a new id ("sched" + number) and makes it current.</summary>
        public void CreateScheduledReportNode()
        {
            XmlElement root = document.DocumentElement;
            if (root == null)
                root = (XmlElement)document.AppendChild(document.CreateElement("Configuration"));
            XmlElement node = document.CreateElement("report");
            node.SetAttribute("id", Framework.NewId(document, ReportsPath, "id", "sched"));
            Framework.MakeChild(root, "Reports").AppendChild(node);
            SetReport(node);
        }

        /// <summary>A tab of the current report; null or "" the report itself.</summary>
        public void SetScheduledWorkingNode(string tab)
        {
            tabName = (tab == null || tab.Length == 0) ? null : tab;
        }

        /// <summary>The working tab's property; when the tab lacks it, the report's own.</summary>
        public string GetProperty(string name)
        {
            XmlElement tab = tabName == null ? null : Framework.Child(report, tabName);
            if (tab != null && tab.HasAttribute(name))
                return tab.GetAttribute(name);
            return Framework.Attribute(report, name);
        }

        public void SetProperty(string name, string value)
        {
            if (report == null)
                throw new InvalidOperationException("No current scheduled report.");
            XmlElement el = tabName == null ? report : Framework.MakeChild(report, tabName);
            el.SetAttribute(name, value == null ? "" : value);
        }

        /// <summary>The condition rows of the current report's tabGeneral.</summary>
        public bool MoveFirstQuery()
        {
            return rows.MoveFirst(Framework.Child(report, "tabGeneral"));
        }

        public bool MoveNextQuery()
        {
            return rows.MoveNext();
        }

        public string GetQueryProperty(string name)
        {
            return rows.Get(name);
        }

        public void SaveConfigFile(string fileName)
        {
            document.Save(fileName);
        }

        private static XmlElement NextReport(XmlNode node)
        {
            while (node != null && !(node is XmlElement && node.Name == "report"))
                node = node.NextSibling;
            return (XmlElement)node;
        }

        /// <summary>Makes the report current (the working node is the report itself).</summary>
        private bool SetReport(XmlElement node)
        {
            report = node;
            tabName = null;
            return report != null;
        }
    }
}
