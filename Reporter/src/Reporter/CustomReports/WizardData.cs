/*
 * Holds the wizard's shared state that pages pass between them: report identity and files, filter,
 * query, schedule and application settings. Most members are plain storage. Setting DataFileName
 * or ScheduleFileName loads an XML file through a new Framework and keeps its filter or schedule
 * settings. Reading FilterFramework for non-report wizard types first moves it to the current
 * report, and in EditScheduleReport it resolves the report id from the schedule. That path needs
 * ScheduleId and the schedule file set beforehand. Type is read when DataFileName is set, so
 * changing Type later neither reloads nor drops the loaded framework.
 */
using System;
using System.Drawing;
using reporterCRMI;
using GfiLogging;

namespace Reporter.CustomReports
{
    /// <summary>
    /// Selects the wizard flow; DataFileName and FilterFramework treat NewReport and EditReport
    /// differently from every other value.
    /// </summary>
    public enum WizardType
    {
        NewReport = 0,
        EditReport,
        NewScheduleGeneralReport,
        NewScheduleCustomReport,
        EditScheduleReport,
        CustomDateSpecify,
        CustomProfileTargetSpecify,
        CustomCompareSpecify
    }

    public class WizardData
    {
        private WizardType _Type;
        /// <summary>
        /// String fields start empty, so Length checks such as the one on _ReportId in
        /// FilterFramework work before any value is set; _ReportIconIndex and _QueryId start as
        /// null instead.
        /// </summary>
        private string _FilterId = "";
        private FilterFramework _FilterFramework = null;
        private FilterQuery _FilterQuery = null;
        private string _ReportId = "";
        private string _ReportName = "";
        private string _ReportTitle = "";
        private string _ReportDescription = "";
        private Image _ReportIcon = null;
        private string _ReportIconIndex = null;
        private string _DataFileName = "";
        private string _DatabaseConnectionString = "";
        private string _ReportParentId = "";
        private string _ReportFile = "";
        private string _ReportFileSQL = "";
        private Filter _UseFilter = null;
        private string _QueryId = null;
        private ScheduleSettings _ScheduleSettings = null;
        private string _ScheduleId = "";
        private string _ScheduleFileName = "";
        private string _ApplicationName = "";
        private string _ApplicationId = "";

        public WizardData(WizardType type)
        {
            _Type = type;
        }

        public WizardData(WizardType type, string filterId)
        {
            _Type = type;
            _FilterId = filterId;
        }

        /// <summary>
        /// Looks up the entry for ScheduleId in the loaded schedule settings and copies its
        /// reportid property into _ReportId. When no schedule entry matches, it logs an error and
        /// returns false.
        /// </summary>
        private bool GetReportId()
        {
            if (ScheduleSettings.MoveToReport(ScheduleId))
            {
                // Move to the report info.
                _ReportId = ScheduleSettings.GetProperty("reportid");
                return true;
            }
            else
            {
                GFILog.LogEntry( GFILogType.Error, "The scheduled report has not been found in the xml file. Canceling wizard." );
                return false;
            }
        }

        /**
         * Public functions.
         **/
        public WizardType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public string FilterId
        {
            get { return _FilterId; }
            set { _FilterId = value; }
        }

        /// <summary>
        /// Alarms and Operation center tabs, do not use this property!.
        /// </summary>
        public FilterFramework FilterFramework
        {
            get 
            {
                // For every type except NewReport and EditReport, the framework is moved to the
                // entry for _ReportId before it is returned; report wizards get it unchanged.
                if( this.Type != WizardType.NewReport && this.Type != WizardType.EditReport )
                {
                    // Only an EditScheduleReport with schedule settings loaded and no report id
                    // yet resolves the id from the schedule; if that lookup fails, the getter
                    // returns null instead of the framework.
                    if ( _ReportId.Length == 0 && _ScheduleSettings != null && this.Type == WizardType.EditScheduleReport )
                    {
                        if (!GetReportId())
                            return null;
                    }

                    _FilterFramework.MoveToTool(_ReportId);
                }

                return _FilterFramework; 
            }
            set { _FilterFramework = value; }
        }

        public FilterQuery FilterQuery
        {
            get { return _FilterQuery; }
            set { _FilterQuery = value; }
        }

        public string ReportId
        {
            get { return _ReportId; }
            set { _ReportId = value; }
        }

        public string ReportName
        {
            get { return _ReportName; }
            set { _ReportName = value; }
        }

        public string ReportTitle
        {
            get { return _ReportTitle; }
            set { _ReportTitle = value; }
        }

        public string ReportDescription
        {
            get { return _ReportDescription; }
            set { _ReportDescription = value; }
        }

        public Image ReportIcon
        {
            get { return _ReportIcon; }
            set { _ReportIcon = value; }
        }

        public string ReportIconIndex
        {
            get { return _ReportIconIndex; }
            set { _ReportIconIndex = value; }
        }

        public string DataFileName
        {
            get { return _DataFileName; }
            set 
            {
                // Both branches store the name, but only non-report types also load the file and
                // replace _FilterFramework with its LNSSData, overwriting any framework assigned
                // directly.
                if (this.Type == WizardType.NewReport || this.Type == WizardType.EditReport)
                    _DataFileName = value;
                else
                {
                    _DataFileName = value;
                    Framework framework = new Framework();
                    framework.SetXMLFileName( _DataFileName );
                    _FilterFramework = framework.LNSSData;
                }
            }
        }

        public string DatabaseConnectionString
        {
            get { return _DatabaseConnectionString; }
            set { _DatabaseConnectionString = value; }
        }

        public string ReportParentId
        {
            get { return _ReportParentId; }
            set { _ReportParentId = value; }
        }

        public string ReportFile
        {
            get { return _ReportFile; }
            set { _ReportFile = value; }
        }

        public string ReportFileSQL
        {
            get { return _ReportFileSQL; }
            set { _ReportFileSQL = value; }
        }

        public Filter UseFilter
        {
            get { return _UseFilter; }
            set { _UseFilter = value; }
        }

        public string QueryId
        {
            get { return _QueryId; }
            set { _QueryId = value; }
        }

        public string ScheduleFileName
        {
            get { return _ScheduleFileName; }
            set 
            { 
                try
                {
                    // The name is stored before loading, so it stays set even when loading throws;
                    // the error is logged and the exception is passed on to the caller.
                    _ScheduleFileName = value;
                    Framework framework = new Framework();
                    framework.SetXMLFileName( _ScheduleFileName );
                    // Replaces any ScheduleSettings assigned earlier; GetReportId reads the report
                    // id from these settings.
                    _ScheduleSettings = framework.ScheduleReports;
                }
                catch( Exception ex )
                {
                    GFILog.LogEntry( GFILogType.Error, ex.Message );
                    throw ex;
                }
            }
        }

        public string ScheduleId
        {
            get { return _ScheduleId; }
            set { _ScheduleId = value; }
        }

        public ScheduleSettings ScheduleSettings
        {
            get { return _ScheduleSettings; }
            set { _ScheduleSettings = value; }
        }

        public string ApplicationName
        {
            get { return _ApplicationName; }
            set { _ApplicationName = value; }
        }

        public string ApplicationId
        {
            get { return _ApplicationId; }
            set { _ApplicationId = value; }
        }
    }
}
