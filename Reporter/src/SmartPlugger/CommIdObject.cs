/*
 * The id prefixes of the plug-in's report nodes: built-in reports and custom reports.
 */
namespace SmartPlugger
{
    public class CommIdObject
    {
        public string DefaultPluginId { get { return "repPlugIn"; } }
        public string FilterPluginId { get { return "filterPlugIn"; } }
    }
}
