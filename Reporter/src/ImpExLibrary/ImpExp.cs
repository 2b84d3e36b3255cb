/*
 * The settings import tool's side of an import module: the interface it calls, and the tool
 * object handed to each import, which collects the debug messages and the skip flag.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using reporterCRMI;

namespace ImpExLibrary
{
    public interface IImpExp
    {
        bool ImportCustomReports(ImpexTool impExT, PluginConfig m_plugin, XmlNode m_nodeProduct, string customSep);
        bool ImportFavoriteDefaultReports(ImpexTool impExT, PluginConfig m_plugin, XmlNode m_nodeProduct);
        bool ImportScheduledReports(ImpexTool impExT, PluginConfig m_plugin, XmlNode m_nodeProduct);
        bool WasSkippedNode();
        int GetError(ref string sExtendedInfo);
    }

    public class ImpexTool
    {
        /// <summary>Set by an import module when it skips a node; stays set for the whole run.</summary>
        public bool wasSkippedNode;

        /// <summary>The collected debug messages, one line each, in the order they came.</summary>
        public readonly List<string> DebugMessages = new List<string>();

        public void addDebugMessage(int level, string message, string result, string details)
        {
            string line = message;
            if (result.Length > 0)
            {
                line += " [" + result + "]";
            }
            if (details.Length > 0)
            {
                line += " " + details;
            }
            DebugMessages.Add(line);
        }
    }
}
