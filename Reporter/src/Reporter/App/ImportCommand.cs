/*
 * The settings import tool's part (short example): loads the import module ESMImpExp.dll beside
 * Reporter.exe, reads an export file and, for each product node, runs the three imports in order on
 * one module instance, then prints the collected debug messages, WasSkippedNode and GetError.
 * Export file: Export/ReportPack[@name='<pack>_EXPORT']/Product[@id='<plug-in id>'][@build], each
 * product holding Category nodes CustomReports, FavoriteDefaultReports and ScheduledReports.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using ImpExLibrary;
using reporterCRMI;

namespace Reporter.App
{
    public static class ImportCommand
    {
        /// <summary>Joins a renamed custom report's old id and its suffix; no id holds it.</summary>
        const string CustomSep = "|";

        public static int Run(string exportFile)
        {
            Assembly module = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ESMImpExp.dll"));
            IImpExp impExp = null;
            foreach (Type type in module.GetTypes())
            {
                if (typeof(IImpExp).IsAssignableFrom(type) && type.IsClass)
                {
                    impExp = (IImpExp)Activator.CreateInstance(type);
                    break;
                }
            }

            XmlDocument export = new XmlDocument();
            export.Load(exportFile);
            ImpexTool tool = new ImpexTool();
            bool ok = true;
            foreach (XmlElement product in export.SelectNodes("Export/ReportPack/Product"))
            {
                Console.WriteLine("Importing " + ((XmlElement)product.ParentNode).GetAttribute("name") + " product "
                    + product.GetAttribute("id") + " (build " + product.GetAttribute("build") + ")");
                PluginConfig plugin = new PluginConfig(product.GetAttribute("id"));
                // The schedules read the renames the custom report import records, and a refused
                // export stops before anything of it is written.
                ok = impExp.ImportCustomReports(tool, plugin, product, CustomSep)
                    && impExp.ImportFavoriteDefaultReports(tool, plugin, product)
                    && impExp.ImportScheduledReports(tool, plugin, product)
                    && ok;
            }

            foreach (string message in tool.DebugMessages)
            {
                Console.WriteLine("  " + message);
            }
            string info = "";
            int error = impExp.GetError(ref info);
            Console.WriteLine("WasSkippedNode: " + impExp.WasSkippedNode() + " (any import: " + tool.wasSkippedNode + ")");
            Console.WriteLine("GetError: " + error + (info.Length > 0 ? " " + info : ""));
            return ok && error == 0 ? 0 : 1;
        }
    }
}
