/*
 * The XML framework over the plug-in's files: one Framework loads one file and hands out the
 * views on it.
 */
using System;
using System.Xml;

namespace reporterCRMI
{
    public class Framework
    {
        public void SetXMLFileName(string fileName) { throw new NotImplementedException(); }
        public FilterFramework LNSSData { get { throw new NotImplementedException(); } }
        public FilterFramework SqlQueries { get { throw new NotImplementedException(); } }
        public FilterQuery LNSSFilterQuery { get { throw new NotImplementedException(); } }
        public FxTool MainTool { get { throw new NotImplementedException(); } }
        public ScheduleSettings ScheduleReports { get { throw new NotImplementedException(); } }
    }

    /// <summary>A cursor on one tool of the data XML and its filters; on the queries file, its SQL.</summary>
    public class FilterFramework
    {
        public void MoveToTool(string toolId) { throw new NotImplementedException(); }
        public string GetParentID() { throw new NotImplementedException(); }
        public Filter GetDefaultFilter() { throw new NotImplementedException(); }
        public Filter FindFilter(string filterId) { throw new NotImplementedException(); }
        public Filter AddFilter(string name) { throw new NotImplementedException(); }
        public void RemoveFilter(string filterId) { throw new NotImplementedException(); }
        public void SaveFilters(string fileName) { throw new NotImplementedException(); }
        public string GetSqlQuery(string queryId, string databaseType) { throw new NotImplementedException(); }
    }

    /// <summary>One filter: its properties, by tab, and its condition rows.</summary>
    public class Filter
    {
        public Filter(XmlDocument document, XmlElement node) { }
        public void SelectTab(string tab) { throw new NotImplementedException(); }
        public string GetProperty(string name, bool inTab) { throw new NotImplementedException(); }
        public void SetProperty(string name, bool inTab, string value) { throw new NotImplementedException(); }
        public bool MoveFirstQuery() { throw new NotImplementedException(); }
        public bool MoveNextQuery() { throw new NotImplementedException(); }
        public string GetQueryProperty(string name) { throw new NotImplementedException(); }
        public void SaveFilters(string fileName) { throw new NotImplementedException(); }
    }

    /// <summary>The filter-condition queries and their conditions, with cursors.</summary>
    public class FilterQuery
    {
        public string GetFirstQuery() { throw new NotImplementedException(); }
        public string GetNextQuery() { throw new NotImplementedException(); }
        public bool MoveToQuery(string queryId) { throw new NotImplementedException(); }
        public string GetQueryProperty(string name) { throw new NotImplementedException(); }
        public string GetFirstCondition() { throw new NotImplementedException(); }
        public string GetNextCondition() { throw new NotImplementedException(); }
        public bool MoveToCondition(string conditionId) { throw new NotImplementedException(); }
        public string GetConditionProperty(string name) { throw new NotImplementedException(); }
    }

    /// <summary>A tool of the config's report tree.</summary>
    public class FxTool
    {
        public FxTool FindTool(string id) { throw new NotImplementedException(); }
        public string GetProperty(string name) { throw new NotImplementedException(); }
        public void SetProperty(string name, string value) { throw new NotImplementedException(); }
        public void SaveConfig(string fileName) { throw new NotImplementedException(); }
    }

    /// <summary>The scheduled reports file: a report cursor, its tabs and condition rows.</summary>
    public class ScheduleSettings
    {
        public bool MoveFirstReport() { throw new NotImplementedException(); }
        public bool MoveNextReport() { throw new NotImplementedException(); }
        public bool GetCurrentReport() { throw new NotImplementedException(); }
        public bool MoveToReport(string id) { throw new NotImplementedException(); }
        public void RemoveReport(string id) { throw new NotImplementedException(); }
        public void CreateScheduledReportNode() { throw new NotImplementedException(); }
        public void SetScheduledWorkingNode(string tab) { throw new NotImplementedException(); }
        public string GetProperty(string name) { throw new NotImplementedException(); }
        public void SetProperty(string name, string value) { throw new NotImplementedException(); }
        public bool MoveFirstQuery() { throw new NotImplementedException(); }
        public bool MoveNextQuery() { throw new NotImplementedException(); }
        public string GetQueryProperty(string name) { throw new NotImplementedException(); }
        public void SaveConfigFile(string fileName) { throw new NotImplementedException(); }
    }
}
