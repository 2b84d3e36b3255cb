/*
 * Where the program's files are: every file resolves from one install folder, the program's own
 * output folder unless the REPORTER_HOME environment variable names another (tests work on a
 * copy that way). The program's own files lie in the install folder; each plug-in's files in the
 * folder that the program's list of plug-ins (Plugins.xml) names for it.
 */
using System;
using System.IO;
using System.Xml;

namespace reporterCRMI
{
    public class Config
    {
        public static string InstallFolder
        {
            get
            {
                string home = Environment.GetEnvironmentVariable("REPORTER_HOME");
                return (home != null && home.Length > 0) ? home : AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        public static string PluginsFile { get { return Path.Combine(InstallFolder, "Plugins.xml"); } }
        public static string ModuleStringsFile { get { return Path.Combine(InstallFolder, "Strings.xml"); } }
        public static string ScheduledReportsFile { get { return Path.Combine(InstallFolder, "ScheduledReports.xml"); } }
        public static string RegistryConfig { get { return "SOFTWARE\\Reporter"; } }

        /// <summary>The installed build of a report pack, from ReportPacks.xml; null when it is not installed.</summary>
        public static string GetReportPackBuild(string reportPack)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(InstallFolder, "ReportPacks.xml"));
            XmlElement pack = (XmlElement)doc.SelectSingleNode(String.Format("ReportPacks/pack[@name='{0}']", reportPack));
            return pack == null ? null : pack.GetAttribute("build");
        }
    }

    /// <summary>One plug-in's files, from the program's list of plug-ins.</summary>
    public class PluginConfig
    {
        private readonly XmlElement plugin;

        public PluginConfig(string pluginId)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Config.PluginsFile);
            plugin = (XmlElement)doc.SelectSingleNode(String.Format("Plugins/plugin[@id='{0}']", pluginId));
            if (plugin == null)
                throw new ArgumentException("No plug-in " + pluginId + " in " + Config.PluginsFile);
        }

        private string File(string name) { return Path.Combine(PluginFolder, name); }

        public string PluginFolder { get { return Path.Combine(Config.InstallFolder, plugin.GetAttribute("folder")); } }
        public string ProductName { get { return plugin.GetAttribute("productName"); } }
        public string AssemblyFile { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, plugin.GetAttribute("assembly")); } }
        public string TypeName { get { return plugin.GetAttribute("type"); } }
        public string PluginConfigFile { get { return File("PluginConfig.xml"); } }
        public string PluginDataFile { get { return File("PluginData.xml"); } }
        public string PluginQueriesFile { get { return File("Queries.xml"); } }
        public string FilterQueriesFile { get { return File("FilterQueries.xml"); } }
        public string ModuleStringsFile { get { return File("Strings.xml"); } }
        public string SettingsXMLFile { get { return File("Settings.xml"); } }
        public string SettingsDTAFile { get { return File("Settings.dta"); } }
        public string ConnectionStringFile { get { return File("ConnectionString.txt"); } }
        public string LicensingFile { get { return File("Licensing.xml"); } }
        public string ImagesFolder { get { return File("Images"); } }
    }
}
