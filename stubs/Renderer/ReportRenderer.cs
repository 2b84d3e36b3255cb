/*
 * Stand-in for the report renderer (the report engine and its viewer are not served here). It
 * reads the report file's layout, plain XML: <report title=".." fields="A;B"> with one
 * <subreport query=".." fields=".."/> per sub-report; asks the plug-in for each sub-report's SQL
 * (GetSQLForSubReport with the report's conditions) and runs it; and writes the cover-page
 * parameters, the report's rows and each sub-report's rows as one plain HTML file under Reports/
 * of the install folder. A top-N layout names the parameter holding its top count
 * (topCount="Pm-TopCount"): its rows stop there, as the report engine's do.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using AppPlugin;
using reporterCRMI;

namespace Renderer
{
    public static class ReportRenderer
    {
        /// <summary>Writes the report and returns the path of its HTML file.</summary>
        public static string Render(AppPlugIn plugin, string reportFile, string[,] parameters, ADODB.Recordset rows, string[] conditions)
        {
            XmlDocument layout = new XmlDocument();
            layout.Load(reportFile);
            XmlElement report = layout.DocumentElement;

            StringBuilder html = new StringBuilder();
            string title = Encode(report.GetAttribute("title"));
            html.Append("<html><head><meta charset=\"utf-8\"><title>" + title + "</title></head><body>\n<h1>" + title + "</h1>\n");
            string topCountParameter = report.GetAttribute("topCount");
            int topCount = Int32.MaxValue;
            html.Append("<table id=\"parameters\">\n");
            if (parameters != null)
                for (int i = 0; i < parameters.GetLength(0); i++)
                {
                    html.Append("<tr><th>" + Encode(parameters[i, 0]) + "</th><td>" + Encode(parameters[i, 1]) + "</td></tr>\n");
                    if (topCountParameter.Length > 0 && parameters[i, 0] == topCountParameter)
                        topCount = Int32.Parse(parameters[i, 1]);
                }
            html.Append("</table>\n");
            Table(html, "rows", report.GetAttribute("fields"), rows, topCount);

            foreach (XmlElement sub in report.SelectNodes("subreport"))
            {
                string query = sub.GetAttribute("query");
                ADODB.Recordset subRows = AppPlugIn.OpenRows(plugin, plugin.GetSQLForSubReport(query, conditions));
                html.Append("<h2>" + Encode(query) + "</h2>\n");
                Table(html, query, sub.GetAttribute("fields"), subRows, Int32.MaxValue);
                subRows.Close();
            }
            html.Append("</body></html>\n");

            string folder = Path.Combine(Config.InstallFolder, "Reports");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, Path.GetFileNameWithoutExtension(reportFile) + "-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".html");
            File.WriteAllText(path, html.ToString());
            return path;
        }

        private static void Table(StringBuilder html, string id, string fieldList, ADODB.Recordset rows, int most)
        {
            string[] fields = fieldList.Split(';');
            html.Append("<table id=\"" + Encode(id) + "\">\n<tr>");
            foreach (string field in fields)
                html.Append("<th>" + Encode(field) + "</th>");
            html.Append("</tr>\n");
            rows.MoveFirst();
            for (int n = 0; !rows.EOF && n < most; n++)
            {
                html.Append("<tr>");
                foreach (string field in fields)
                    html.Append("<td>" + Encode(Convert.ToString(rows.Fields[field].Value)) + "</td>");
                html.Append("</tr>\n");
                rows.MoveNext();
            }
            html.Append("</table>\n");
        }

        private static string Encode(string text)
        {
            return WebUtility.HtmlEncode(text == null ? "" : text);
        }
    }
}
