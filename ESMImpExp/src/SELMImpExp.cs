/*
 * Merges reports from an exported settings node into the local report files. ImportCustomReports
 * copies custom report filters under their parent tools in the plug-in data file, renaming
 * clashing ids and recording each rename in shared state. ImportScheduledReports later reads that
 * state to point schedules at the renamed reports, so on one instance it must run after
 * ImportCustomReports. ImportFavoriteDefaultReports only sets a favorite flag in the plug-in
 * config file. Each import saves its target file only if its loop finishes, and stores a negative
 * error code that GetError reads back.
 */
using System;
using ImpExLibrary;
using System.Xml;
using reporterCRMI;
using GfiLogging;


namespace ESMImpExp
{
    public class SELMImpExp : IImpExp
    {

        /// <summary>
        /// Semicolon-terminated list of the filter ids already in the data file, for example
        /// "filter1;filter2;", searched by GetFilterId and extended with each id it hands out.
        /// </summary>
        string m_sCustomIds;
        /// <summary>
        /// Semicolon-terminated list of the toolId values of the tools in the data file, that is,
        /// the parents a custom report can be imported under.
        /// </summary>
        string m_sDefIds;
        /// <summary>
        /// Separator passed in to ImportCustomReports, used to join an old filter id and its
        /// numeric suffix in m_alChangedCustomReps.
        /// </summary>
        string c_CustomSep;

        /// <summary>
        /// Stays 0 and empty until SetError runs; only SetError assigns these two fields, so a
        /// later successful import leaves an earlier error in place.
        /// </summary>
        int m_iErrorCode = 0;
        string m_sExtendedInfo = "";
        /// <summary>
        /// Entries of the form oldId + separator + suffix, added by GetFilterId and read by
        /// CheckReportId to map a schedule's parent to a renamed custom report.
        /// </summary>
        System.Collections.ArrayList m_alChangedCustomReps = new System.Collections.ArrayList();
        /// <summary>
        /// Semicolon-terminated list of the schedule ids in the schedule file, extended by
        /// GetScheduleId with each id it hands out.
        /// </summary>
        string m_sSchedIds = "";
        /// <summary>
        /// Reset at the start of each import, so WasSkippedNode reports only on the most recent
        /// import call.
        /// </summary>
        bool wasNodeSkipped = false;


        public SELMImpExp()
        {
        }

        public bool ImportCustomReports
        (
            ImpexTool impExT
            , PluginConfig m_plugin
            , XmlNode m_nodeProduct
            , string customSep
        )
        {
            GFILog.LogEntry(GFILogType.log, "Importing custom reports...");
            // The separator must be stored before any GetFilterId call, because CheckReportId
            // later splits the recorded entries on it.
            c_CustomSep = customSep;
            wasNodeSkipped = false;

            try
            {
                // The installed build is looked up by the export's parent node name without its
                // "_EXPORT" ending. A missing attribute or a build that is not a plain integer
                // throws, and the catch below reports error -17.
                string sFileBuildNumber = m_nodeProduct.Attributes["build"].Value;
                string sRP = m_nodeProduct.ParentNode.Attributes["name"].Value.Replace("_EXPORT", "");
                string sActualBuildNumber = Config.GetReportPackBuild(sRP);

                // Refuses exports from a newer build, for example a file build of 120 against an
                // installed 118, before anything is loaded or written.
                if (int.Parse(sActualBuildNumber) < int.Parse(sFileBuildNumber))
                {
                    GFILog.LogEntry(GFILogType.log, "The Report Pack nodes in the xml file to be imported were created with a newer RP build then the currently installed one. Settings for this RP will not be imported.");
                    SetError(-17, "Export nodes were created with a newer RP build.");
                    return false;
                }

                // Each custom report arrives as a filter element whose toolId attribute names the
                // tool it belongs under.
                XmlNodeList nodes = m_nodeProduct.SelectNodes("Category[@name='CustomReports']/filter");

                //start importing the filter nodes
                XmlElement newel;
                XmlDocument xmlDoc = new XmlDocument(); ;
                xmlDoc.Load(m_plugin.PluginDataFile); ;
                XmlNodeList filterNodes = xmlDoc.SelectNodes("Configuration/Tools/tool/Filters/filter");

                // Both id lists are rebuilt from the target file on every call, so clash checks
                // reflect its current content. The rename list is cleared here, so only renames
                // from this run reach a later ImportScheduledReports.
                m_sCustomIds = "";
                m_alChangedCustomReps.Clear();
                foreach (XmlNode el in filterNodes)
                {
                    m_sCustomIds += el.Attributes["id"].Value + ";";
                }

                XmlNodeList toolNodes = xmlDoc.SelectNodes("Configuration/Tools/tool");
                m_sDefIds = "";
                foreach (XmlNode el in toolNodes)
                {
                    m_sDefIds += el.Attributes["toolId"].Value + ";";
                }
                string sPathXt = "Configuration/Tools/tool[@toolId='{0}']/Filters";
                XmlNode filtersNode;

                // The id list ends with ";", so the split also yields one trailing empty string.
                string[] defIdsArr = m_sDefIds.Split(";".ToCharArray());

                foreach (XmlNode node in nodes)
                {
                    string id = node.Attributes.GetNamedItem("id").Value;
                    string name = node.Attributes.GetNamedItem("name").Value;

                    //check if toolId exists in target file
                    bool isParentId = false;
                    // A report whose toolId is not among the target's tools has nowhere to go. It
                    // is logged and skipped, and the loop continues with the next report.
                    foreach (string sRepParentId in defIdsArr)
                    {
                        if (sRepParentId == node.Attributes.GetNamedItem("toolId").Value)
                        {
                            isParentId = true;
                        }
                    }
                    if (!isParentId)
                    {
                        GFILog.LogEntry(GFILogType.log, "Custom report <" + id + ">'s parent <" + node.Attributes["toolId"].Value + "> has not been found. Report will be not imported.");
                        wasNodeSkipped = true;
                        impExT.wasSkippedNode = true;
                        impExT.addDebugMessage(2, "Unable to find parent report for the custom report <" + node.Attributes["name"].Value + ">. Report will be skipped.", "", "");
                        continue;
                    }

                    //get the parent node where to import it
                    filtersNode = xmlDoc.SelectSingleNode(String.Format(sPathXt, node.Attributes.GetNamedItem("toolId").Value));
                    // The element is created in the target document and the attributes are copied
                    // one by one, because the source node belongs to a different XmlDocument.
                    newel = xmlDoc.CreateElement("filter");

                    GFILog.LogEntry(GFILogType.log, "Custom report <" + id + ">");

                    //import all attributes
                    foreach (XmlAttribute att in node.Attributes)
                    {
                        newel.SetAttribute(att.Name, att.Value);
                    }

                    //remove toolId attribute
                    newel.Attributes.RemoveNamedItem("toolId");

                    // if filter id from the custom report already exists in the target file,
                    // a new Id is generated and the custom report is imported under the new Id
                    // otherwise because of the same filter Id, the custom reports would be merged, which is not desirable
                    string sSuffix = "";
                    // The suffix is filled only when the id is renamed. An empty return means
                    // GetFilterId failed and set error -16. Returning here skips the Save, so
                    // nothing from this run is written.
                    string sFilterId = GetFilterId(id, ref sSuffix);
                    if (sFilterId.Length == 0)
                    {
                        return false;
                    }
                    if (sFilterId != id)
                    {
                        newel.SetAttribute("id", sFilterId);
                        GFILog.LogEntry(GFILogType.log, "FilterId changed to <" + sFilterId + ">");
                        // A rename also changes the visible name. For example, "Sales" renamed
                        // with suffix "1" becomes "Sales_1".
                        name = name + "_" + sSuffix;
                        newel.SetAttribute("name", name);
                        GFILog.LogEntry(GFILogType.log, "Name changed to <" + name + ">");
                    }

                    // The child content is copied as markup text and parsed again into the target
                    // document. The attributes set above stay as they are.
                    newel.InnerXml = node.InnerXml;
                    filtersNode.AppendChild(newel);
                    impExT.addDebugMessage(2, "Importing custom report <" + node.Attributes["name"].Value + ">.", "success", "");
                }

                // All appended filters are written in one save. An earlier return or exception
                // leaves the data file unchanged.
                xmlDoc.Save(m_plugin.PluginDataFile);

                if (wasNodeSkipped)
                {
                    GFILog.LogEntry(GFILogType.log, "Custom reports imported successfully, but a some reports were skipped.");
                }
                else
                {
                    GFILog.LogEntry(GFILogType.log, "Custom reports imported successfully.");
                }

                return true;
            }
            catch (Exception ex)
            {
                GFILog.LogEntry(GFILogType.error, ex.Message);
                SetError(-17, ex.Message);
                return false;
            }
        }


        public bool ImportFavoriteDefaultReports
        (
            ImpexTool impExT
            , PluginConfig m_plugin
            , XmlNode m_nodeProduct
        )
        {
            wasNodeSkipped = false;

            try
            {
                GFILog.LogEntry(GFILogType.log, "Importing favorite default reports...");
                // Favorites are only flags on existing tools in the plug-in config file (not the
                // data file). No elements are added.
                XmlNodeList nodes = m_nodeProduct.SelectNodes("Category[@name='FavoriteDefaultReports']/DefaultReport");
                XmlAttributeCollection atts;

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(m_plugin.PluginConfigFile);

                string sPathXt = "Configuration/ToolsTree/tool[@id='{0}']";
                XmlNode toolsNode;
                XmlAttributeCollection prevAtts;

                foreach (XmlNode node in nodes)
                {
                    atts = node.Attributes;

                    //check if toolId exists in target file
                    //get the parent node where to import it
                    toolsNode = xmlDoc.SelectSingleNode(String.Format(sPathXt, atts.GetNamedItem("id").Value));

                    // A tool that is missing from the target's ToolsTree is logged and skipped,
                    // and the other favorites are still applied.
                    if (toolsNode == null)
                    {
                        GFILog.LogEntry(GFILogType.log, "Favorite default report <" + atts.GetNamedItem("id").Value + "> was not found!");
                        wasNodeSkipped = true;
                        impExT.wasSkippedNode = true;
                        impExT.addDebugMessage(2, "Unable to find parent report for the favorite report <" + atts.GetNamedItem("name").Value + ">. Report will be skipped.", "", "");
                        continue;
                    }
                    GFILog.LogEntry(GFILogType.log, "Favorite default report <" + atts.GetNamedItem("id").Value + ">");

                    prevAtts = toolsNode.Attributes;

                    // Works the same whether the tool already has the attribute or not. The flag
                    // always ends as "1", and importing the same favorite twice changes nothing.
                    if (prevAtts.GetNamedItem("favorite") == null)
                    {
                        XmlAttribute newAtt = xmlDoc.CreateAttribute("favorite");
                        newAtt.Value = "1";
                        prevAtts.Append(newAtt);
                    }
                    else
                    {
                        prevAtts.GetNamedItem("favorite").Value = "1";
                    }
                    impExT.addDebugMessage(2, "Importing favorite report <" + atts.GetNamedItem("name").Value + ">.", "success", "");
                }

                // Saved only after every favorite is processed. An exception reports error -19 and
                // writes nothing.
                xmlDoc.Save(m_plugin.PluginConfigFile);

                if (wasNodeSkipped)
                {
                    GFILog.LogEntry(GFILogType.log, "Favorite default reports imported successfully, but some favorite reports were skipped.");
                }
                else
                {
                    GFILog.LogEntry(GFILogType.log, "Favorite default reports imported successfully.");
                }

                return true;
            }
            catch (Exception ex)
            {
                GFILog.LogEntry(GFILogType.error, ex.Message);
                SetError(-19, ex.Message);
                return false;
            }
        }


        public bool ImportScheduledReports
        (
            ImpexTool impExT
            , PluginConfig m_plugin
            , XmlNode m_nodeProduct
        )
        {
            wasNodeSkipped = false;
            try
            {
                GFILog.LogEntry(GFILogType.log, "Importing scheduled reports...");
                XmlNodeList nodes = m_nodeProduct.SelectNodes("Category[@name='ScheduledReports']/report");

                // The data file is read only here. It is used to check that a parent report exists
                // and to find the new name of a renamed custom report, so it should already hold
                // what ImportCustomReports saved.
                XmlDocument xmlDocFile = new XmlDocument();
                xmlDocFile.Load(m_plugin.PluginDataFile);
                XmlNodeList customReportNodes = xmlDocFile.SelectNodes("Configuration/Tools/tool/Filters/filter");
                XmlNodeList defaultReportNodes = xmlDocFile.SelectNodes("Configuration/Tools/tool");

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(Config.ScheduledReportsFile);
                XmlNode reportsNode = xmlDoc.SelectSingleNode("Configuration/Reports");
                XmlElement newel;

                // Existing schedule ids are collected so that GetScheduleId can avoid them.
                m_sSchedIds = "";
                XmlNodeList reportNodes = xmlDoc.SelectNodes("Configuration/Reports/report");
                foreach (XmlNode el in reportNodes)
                {
                    m_sSchedIds += el.Attributes.GetNamedItem("id").Value + ";";
                }

                //iterate through source ids

                foreach (XmlNode node in nodes)
                {
                    string schedId = node.Attributes.GetNamedItem("id").Value;
                    string parentId = node.Attributes.GetNamedItem("parentID").Value;

                    newel = xmlDoc.CreateElement("report");

                    GFILog.LogEntry(GFILogType.log, "Scheduled report <" + schedId + ">");

                    //import all attributes
                    foreach (XmlAttribute att in node.Attributes)
                    {
                        newel.SetAttribute(att.Name, att.Value);
                    }

                    //check SchedId
                    string sSchedId = GetScheduleId(schedId);
                    if (sSchedId.Length == 0)
                    {
                        return false;
                    }
                    if (sSchedId != schedId)
                    {
                        newel.SetAttribute("id", sSchedId);
                        GFILog.LogEntry(GFILogType.log, "SchedId changed to <" + sSchedId + ">");
                    }

                    //check for changed parent id
                    string sChParentId = CheckReportId(parentId);
                    if (sChParentId.Length == 0)
                    {
                        return false;
                    }
                    if (sChParentId != parentId)
                    {
                        newel.SetAttribute("parentID", sChParentId);
                        GFILog.LogEntry(GFILogType.log, "ParentId changed to <" + sChParentId + ">");

                        //change report name
                        XmlNode xnRepName = xmlDocFile.SelectSingleNode("Configuration/Tools/tool/Filters/filter[@id='" + sChParentId + "']");
                        string sNewNameVal = xnRepName.Attributes["name"].Value;
                        newel.SetAttribute("reportname", sNewNameVal);
                    }


                    // check if there really exist a report with the given parentId
                    bool isParentId = false;
                    // The parent id's form decides the lookup. An id beginning with "filter" is
                    // looked for among the custom filters, and any other id among the tool ids.
                    if (sChParentId.StartsWith("filter"))
                    {
                        //it is a custom report, check only custom report nodes
                        foreach (XmlNode el in customReportNodes)
                        {
                            if (el.Attributes["id"].Value == sChParentId)
                            {
                                isParentId = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        //it is a default report, check only default report nodes
                        foreach (XmlNode el in defaultReportNodes)
                        {
                            if (el.Attributes["toolId"].Value == sChParentId)
                            {
                                isParentId = true;
                                break;
                            }
                        }
                    }

                    // A schedule whose parent is in neither list is logged and skipped. The id
                    // that GetScheduleId reserved for it stays in m_sSchedIds.
                    if (!isParentId)
                    {
                        GFILog.LogEntry(GFILogType.log, "A scheduled report's parent report with id <" + sChParentId + "> could not be found. Scheduled report will be not imported.");
                        wasNodeSkipped = true;
                        impExT.wasSkippedNode = true;
                        impExT.addDebugMessage(2, "Unable to find parent report for scheduled report <" + sChParentId + ">. Skipping report.", "", "");
                        continue;
                    }

                    //check if the scheduled report already has been imported to avoid same names
                    string refNodeText = newel.Attributes["name"].Value;
                    bool b_hasConflict = true;
                    int i = 1;
                    string refNodeText2 = refNodeText;
                    while (b_hasConflict)
                    {
                        b_hasConflict = false;
                        foreach (XmlNode xn in reportNodes)
                        {
                            if (xn.Attributes["name"].Value == refNodeText)
                            {
                                refNodeText = refNodeText2 + "(" + i.ToString() + ")";
                                b_hasConflict = true;
                                i++;
                            }
                        }
                    }

                    newel.Attributes["name"].Value = refNodeText;

                    newel.InnerXml = node.InnerXml;

                    //get the parent node where to import it
                    reportsNode.AppendChild(newel);
                    impExT.addDebugMessage(2, "Importing scheduled report <" + newel.Attributes["name"].Value + ">.", "success", "");
                }


                // The schedule file is saved once, after all reports are handled. An exception
                // reports error -15 and writes nothing.
                xmlDoc.Save(Config.ScheduledReportsFile);

                if (wasNodeSkipped)
                {
                    GFILog.LogEntry(GFILogType.log, "Scheduled reports imported successfully, but some scheduled reports were skipped.");
                }
                else
                {
                    GFILog.LogEntry(GFILogType.log, "Scheduled reports imported successfully.");
                }

                return true;
            }
            catch (Exception ex)
            {
                GFILog.LogEntry(GFILogType.error, ex.Message);
                SetError(-15, ex.Message);
                return false;
            }
        }

        public bool ImportAdditionalSettings(ImpexTool impExT, PluginConfig m_plugin, XmlNode m_nodeProduct, string m_sRPId, object[] extraParams) //IMPEX20100805
        {
            // Returns success without reading or changing anything.
            return true;
        }

        /// 
        /// check if there are skipped import nodes
        /// 
        public bool WasSkippedNode()
        {
            // Reflects only the last import call on this instance, since each import resets the
            // flag first.
            return wasNodeSkipped;
        }

        /// 
        /// export ESM-speciifc things here (this function is called at the end of Export() method
        /// XML export document and impExTool reference are being passed for the actual export
        /// g_plugin contains the profile configuration and m_nodeProduct represents the current
        /// export category node
        /// For parameters reference see Export() method
        /// 
        public bool ExportAdditionalSettings
        (
            System.Xml.XmlDocument m_expdoc //IMPEX20100812
            , ImpexTool impExT
            , PluginConfig m_plugin
            , XmlNode m_nodeProduct
            , string m_sRPId
            , object[] extraParams //IMPEX20100805
        )
        {
            // Returns success without adding anything to the export document.
            return true;
        }

        ///
        ///Get extended info about an export/import error
        /// 
        public int GetError(ref string sExtendedInfo)
        {
            // Returns the last code set by SetError (-13 to -19 in this class) with its message,
            // or 0 and "" if none was set.
            sExtendedInfo = m_sExtendedInfo;
            return m_iErrorCode;
        }

        /// <summary>
        /// Scans the renames recorded in this run, finds an entry that begins with the id followed
        /// by the separator, and drops the separator to build the new id. For example,
        /// "filter1"+sep+"1" gives "filter11". With no match, the id is returned unchanged.
        /// </summary>
        string CheckReportId(string sCurrReportId)
        {
            try
            {
                foreach (string sRepId in m_alChangedCustomReps)
                {
                    if (sRepId.StartsWith(sCurrReportId + c_CustomSep))
                    {
                        return sRepId.Replace(c_CustomSep, "");
                    }
                }
                return sCurrReportId;
            }
            catch (Exception ex)
            {
                GFILog.LogEntry(GFILogType.error, ex.Message);
                SetError(-14, ex.Message);
                // An empty string tells the caller the lookup failed, and error -14 is set.
                return "";
            }
        }

        /// <summary>
        /// Returns the incoming id when no schedules exist or the id is not taken. Otherwise it
        /// tries "sched0", "sched1", and so on, and takes the first free one.
        /// </summary>
        string GetScheduleId(string sSchedId)
        {
            try
            {
                if (m_sSchedIds.Length == 0)
                {
                    return sSchedId;
                }
                //check if exists, if not return currentid
                if (m_sSchedIds.IndexOf(sSchedId + ";") == -1)
                {
                    m_sSchedIds += sSchedId + ";";
                    return sSchedId;
                }

                //find a new filter id
                //brute force, start with 0 every time; not performance crucial now (?)
                int i = -1;
                // For example, with the list "sched0;sched1;" and an incoming "sched1", the loop
                // tries sched0 and sched1 and settles on "sched2".
                do
                {
                    i++;
                    sSchedId = "sched" + i.ToString();
                } while (m_sSchedIds.IndexOf(sSchedId + ";") > -1);

                // Adding the new id to the list stops a later schedule in the same import from
                // receiving it too.
                m_sSchedIds += sSchedId + ";";

                return sSchedId;
            }
            catch (Exception ex)
            {
                GFILog.LogEntry(GFILogType.error, ex.Message);
                SetError(-13, ex.Message);
                return "";
            }
        }

        internal void SetError(int iErrorCode, string sExtendedInfo)
        {
            m_iErrorCode = iErrorCode;
            m_sExtendedInfo = sExtendedInfo;
        }

        /// <summary>
        /// Keeps a free id as it is. A taken id gets the lowest numeric suffix that gives a free
        /// id. For example, with "filter1;filter10;" taken, "filter1" becomes "filter11" and the
        /// suffix is "1".
        /// </summary>
        string GetFilterId(string sFilterId, ref string sSuffix)
        {
            try
            {
                if (m_sCustomIds.Length == 0)
                {
                    return sFilterId;
                }
                //check if exists, if not return currentid
                if (m_sCustomIds.IndexOf(sFilterId + ";") == -1)
                {
                    m_sCustomIds += sFilterId + ";";
                    return sFilterId;
                }

                //find a new filter id
                //brute force, start with 0 every time; not performance crucial now (fro sure?)
                string sFilterIdOld = sFilterId;
                int i = -1;
                do
                {
                    i++;
                    sFilterId = sFilterIdOld + i.ToString();
                } while (m_sCustomIds.IndexOf(sFilterId + ";") > -1);

                // Records the old id with its suffix, joined by the separator, so that
                // CheckReportId can rebuild the new id for scheduled reports.
                m_alChangedCustomReps.Add(sFilterIdOld + c_CustomSep + i.ToString());
                m_sCustomIds += sFilterId + ";";
                sSuffix = i.ToString();

                return sFilterId;
            }
            catch (Exception ex)
            {
                GFILog.LogEntry(GFILogType.error, ex.Message);
                SetError(-16, ex.Message);
                // An empty string tells ImportCustomReports to stop without saving, and error -16
                // is set.
                return "";
            }
        }

    }
}
