/*
 * Where the program's files are: every file resolves from one install folder, the program's own
 * output folder unless the REPORTER_HOME environment variable names another.
 */
using System;
using System.IO;

namespace reporterCRMI
{
    public class Config
    {
        public static string InstallFolder { get { throw new NotImplementedException(); } }
        public static string ModuleStringsFile { get { throw new NotImplementedException(); } }
        public static string ScheduledReportsFile { get { throw new NotImplementedException(); } }
        public static string RegistryConfig { get { throw new NotImplementedException(); } }
        public static string GetReportPackBuild(string reportPack) { throw new NotImplementedException(); }
    }

    /// <summary>One plug-in's files, from the program's list of plug-ins.</summary>
    public class PluginConfig
    {
        public PluginConfig(string pluginId) { }
        public string ConnectionStringFile { get { throw new NotImplementedException(); } }
        public string FilterQueriesFile { get { throw new NotImplementedException(); } }
        public string ImagesFolder { get { throw new NotImplementedException(); } }
        public string LicensingFile { get { throw new NotImplementedException(); } }
        public string ModuleStringsFile { get { throw new NotImplementedException(); } }
        public string PluginConfigFile { get { throw new NotImplementedException(); } }
        public string PluginDataFile { get { throw new NotImplementedException(); } }
        public string PluginFolder { get { throw new NotImplementedException(); } }
        public string PluginQueriesFile { get { throw new NotImplementedException(); } }
        public string ProductName { get { throw new NotImplementedException(); } }
        public string SettingsDTAFile { get { throw new NotImplementedException(); } }
        public string SettingsXMLFile { get { throw new NotImplementedException(); } }
    }
}
