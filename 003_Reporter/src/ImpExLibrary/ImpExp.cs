/*
 * The settings import tool's side of an import module: the interface it calls, and the tool
 * object handed to each import, which collects the debug messages and the skip flag.
 */
using System;
using System.Collections;
using System.Xml;
using reporterCRMI;

namespace ImpExLibrary
{
    public interface IImpExp
    {
        bool ImportCustomReports(ImpexTool tool, PluginConfig plugin, XmlNode product, string parentId);
        bool ImportFavoriteDefaultReports(ImpexTool tool, PluginConfig plugin, XmlNode product);
        bool ImportScheduledReports(ImpexTool tool, PluginConfig plugin, XmlNode product);
        bool WasSkippedNode();
        int GetError(ref string message);
    }

    public class ImpexTool
    {
        public bool wasSkippedNode;

        public void addDebugMessage(int level, string module, string function, string message)
        {
            throw new NotImplementedException();
        }
    }
}
