/*
 * The program's main window and the plug-in's host: loads the plug-in named in Plugins.xml and
 * shows its report tree (reports with their custom reports, favourites, scheduled reports), its
 * control, the context menu and toolbar the plug-in gives for the selected node, and the path of
 * the last report written in its status bar. It does what the plug-in asks of its host
 * (IFramework): nodes added, deleted, renamed, and the SendRequest messages.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using AppPlugin;
using CommInterface;
using reporterCRMI;

[assembly: InternalsVisibleTo("Tests")]

namespace Reporter.App
{
    public class MainWindow : Form, IFramework
    {
        internal readonly TreeView tree = new TreeView();
        internal readonly ToolStrip toolbar = new ToolStrip();
        internal readonly ContextMenuStrip menu = new ContextMenuStrip();
        internal readonly ToolStripStatusLabel reportFile = new ToolStripStatusLabel();
        internal readonly AppPlugIn plugin;
        private readonly ImageList images = new ImageList();
        private readonly PluginConfig pluginConfig;
        private readonly string pluginId;
        private readonly SplitContainer split = new SplitContainer();
        private TreeNode reports, favorites, scheduled;

        public MainWindow()
        {
            XmlDocument plugins = new XmlDocument();
            plugins.Load(Config.PluginsFile);
            pluginId = ((XmlElement)plugins.SelectSingleNode("Plugins/plugin")).GetAttribute("id");
            pluginConfig = new PluginConfig(pluginId);
            ResStrings strings = new ResStrings(Config.ModuleStringsFile);
            strings.SetModule("LoadReport");
            Text = strings.GetString("IDS_RepCenter");
            Size = new Size(1000, 640);

            plugin = (AppPlugIn)Activator.CreateInstance(Assembly.LoadFrom(pluginConfig.AssemblyFile).GetType(pluginConfig.TypeName, true));
            plugin._Framework = this;
            ((IPlugin)plugin).Initialize();

            split.Dock = DockStyle.Fill;
            split.FixedPanel = FixedPanel.Panel1;
            tree.Dock = DockStyle.Fill;
            tree.ImageList = images;
            tree.HideSelection = false;
            tree.AfterSelect += delegate { SelectItem(); BuildToolbar(); };
            tree.NodeMouseClick += TreeNodeMouseClick;
            split.Panel1.Controls.Add(tree);
            StatusStrip status = new StatusStrip();
            status.Items.Add(reportFile);
            Controls.Add(split);
            Controls.Add(toolbar);
            Controls.Add(status);
            LoadTree();

            // The plug-in tells the host nothing after a schedule's edit, and its wizard may close
            // after EditScheduledDefaultReportSettings returns: the schedules are read again when
            // their file is written (a half-written file waits for the write that ends it).
            FileSystemWatcher schedulesFile = new FileSystemWatcher(Path.GetDirectoryName(Config.ScheduledReportsFile), Path.GetFileName(Config.ScheduledReportsFile));
            schedulesFile.Changed += delegate
            {
                try
                {
                    BeginInvoke(new MethodInvoker(delegate { try { LoadSchedules(); } catch (XmlException) { } }));
                }
                catch (InvalidOperationException)
                {
                    // The window has closed.
                }
            };
            schedulesFile.EnableRaisingEvents = true;
            Disposed += delegate { schedulesFile.Dispose(); };
        }

        /// <summary>The plug-in's control, asked for once the window opens (the plug-in may show a notice over it).</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            split.SplitterDistance = 320;
            UserControl control = ((IPlugin)plugin).PluginControl;
            split.Panel2.Controls.Add(control);
            AppPlugIn.AppCtrl = control;
        }

        private void LoadTree()
        {
            reports = AddNode(tree.Nodes, pluginId, pluginConfig.ProductName, PluginIcon("plugin.bmp"));
            favorites = AddNode(tree.Nodes, "Favorites", "Favourites", PluginIcon("report.bmp"));
            scheduled = AddNode(tree.Nodes, "ScheduledReports", "Scheduled reports", "report.bmp");

            // Reports: the config's tools, under their parent (the plug-in's node or a tool listed before them).
            XmlDocument doc = new XmlDocument();
            doc.Load(pluginConfig.PluginConfigFile);
            foreach (XmlElement tool in doc.SelectNodes("Configuration/ToolsTree/tool"))
            {
                TreeNode parent = FindNode(tool.GetAttribute("parentId")) ?? reports;
                string image = ImageFile(tool.GetAttribute("imageIndex"));
                AddNode(parent.Nodes, tool.GetAttribute("id"), tool.GetAttribute("name"), image);
                if (tool.GetAttribute("favorite") == "1")
                    AddNode(favorites.Nodes, "fav" + tool.GetAttribute("id"), tool.GetAttribute("name"), image);
            }

            // Custom reports: the data file's filters, under their report.
            doc.Load(pluginConfig.PluginDataFile);
            foreach (XmlElement filter in doc.SelectNodes("Configuration/Tools/tool/Filters/filter"))
            {
                string id = filter.GetAttribute("id");
                TreeNode report = FindNode(((XmlElement)filter.ParentNode.ParentNode).GetAttribute("toolId"));
                if (!id.StartsWith("filter") || report == null)
                    continue;
                AddNode(report.Nodes, id, filter.GetAttribute("name"), report.ImageKey);
                if (filter.GetAttribute("favorite") == "1")
                    AddNode(favorites.Nodes, "fav" + id, filter.GetAttribute("name"), report.ImageKey);
            }
            LoadSchedules();
            reports.Expand();
            favorites.Expand();
        }

        private void LoadSchedules()
        {
            scheduled.Nodes.Clear();
            Framework framework = new Framework();
            framework.SetXMLFileName(Config.ScheduledReportsFile);
            ScheduleSettings schedules = framework.ScheduleReports;
            for (bool found = schedules.MoveFirstReport(); found; found = schedules.MoveNextReport())
                AddNode(scheduled.Nodes, schedules.GetProperty("id"), schedules.GetProperty("name"), scheduled.ImageKey);
            scheduled.Expand();
        }

        private TreeNode AddNode(TreeNodeCollection nodes, string id, string text, string imageKey)
        {
            return nodes.Add(id, text, imageKey, imageKey);
        }

        internal TreeNode FindNode(string id)
        {
            TreeNode[] found = tree.Nodes.Find(id, true);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>The image list's key for an image file, a path or a name in the plug-in's images folder.</summary>
        private string ImageFile(string file)
        {
            if (file == null || file.Length == 0)
                return "";
            file = Path.Combine(pluginConfig.ImagesFolder, file);
            if (!images.Images.ContainsKey(file))
                images.Images.Add(file, new Bitmap(file));
            return file;
        }

        /// <summary>The image list's key for one of the plug-in's icons.</summary>
        private string PluginIcon(string name)
        {
            images.Images.Add(name, plugin.GetIcon(name));
            return name;
        }

        /// <summary>Tells the plug-in which node its menus and actions work on.</summary>
        private void SelectItem()
        {
            ((IPlugin)plugin).OnRequest((IPlugin)plugin, "SelectNode", new object[] { tree.SelectedNode == null ? "" : tree.SelectedNode.Name });
        }

        private void TreeNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            tree.SelectedNode = e.Node;
            BuildMenu();
            if (menu.Items.Count > 0)
                menu.Show(tree, e.Location);
        }

        /// <summary>The selected node's context menu: the plug-in's actions; Edit for a scheduled report.</summary>
        internal void BuildMenu()
        {
            SelectItem();
            menu.Items.Clear();
            AddItems(((IPlugin)plugin).ContextMenuActions, menu.Items, false);
            TreeNode node = tree.SelectedNode;
            if (node != null && node.Parent == scheduled)
            {
                ResStrings strings = new ResStrings(Config.ModuleStringsFile);
                strings.SetModule("ContextMenus");
                menu.Items.Add(strings.GetString("IDS_Edit"), null, delegate { plugin.EditScheduledDefaultReportSettings(node.Name); }).Name = "EditSchedule";
            }
        }

        internal void BuildToolbar()
        {
            SelectItem();
            toolbar.Items.Clear();
            AddItems(((IPlugin)plugin).ToolbarActions, toolbar.Items, true);
        }

        /// <summary>Menu items or buttons for actions; sub-actions become a sub-menu; a click runs the action.</summary>
        private void AddItems(ActionsCollection actions, ToolStripItemCollection items, bool buttons)
        {
            foreach (ActionItem action in actions)
            {
                if (action.BeginGroup && items.Count > 0)
                    items.Add(new ToolStripSeparator());
                ToolStripItem item;
                if (action.SubActions.Count > 0)
                {
                    ToolStripDropDownItem dropDown = buttons ? (ToolStripDropDownItem)new ToolStripDropDownButton(action.Text, action.Image) : new ToolStripMenuItem(action.Text, action.Image);
                    AddItems(action.SubActions, dropDown.DropDownItems, false);
                    item = dropDown;
                }
                else
                {
                    item = buttons ? (ToolStripItem)new ToolStripButton(action.Text, action.Image) : new ToolStripMenuItem(action.Text, action.Image);
                    ActionItem clicked = action;
                    item.Click += delegate { clicked.Invoke(); };
                }
                item.Name = action.Name;
                items.Add(item);
            }
        }

        /// <summary>Runs work on the window's thread (the plug-in calls from its worker threads too).</summary>
        private void OnWindowThread(MethodInvoker work)
        {
            if (InvokeRequired)
                Invoke(work);
            else
                work();
        }

        public void AddSubnodes(IPlugin plugin, string parentId, string pluginId, string name, string id, string image, string selectedImage, bool hasChildren, bool expand)
        {
            OnWindowThread(delegate
            {
                TreeNode parent = FindNode(parentId);
                AddNode(parent.Nodes, id, name, ImageFile(image));
                if (expand)
                    parent.Expand();
            });
        }

        public void DeleteNode(string id)
        {
            OnWindowThread(delegate
            {
                TreeNode node = FindNode(id);
                if (node != null)
                    node.Remove();
            });
        }

        /// <summary>
        /// The plug-in's messages: AddFavoriteReport (plug-in, name, id, image, selected image,
        /// plug-in id), RemoveFavoriteReport (id, plug-in id), RenameNode (id, name),
        /// RefreshNodeBefore/RefreshNodeAfter (around a report run), UpdateToolbar,
        /// AddNewScheduledReport and RefreshScheduledList (the scheduled reports are read again),
        /// ReportReady (path of the report written: shown in the status bar).
        /// </summary>
        public object SendRequest(object sender, string target, string message, bool wait, params object[] param)
        {
            OnWindowThread(delegate
            {
                switch (message)
                {
                    case "AddFavoriteReport":
                        AddNode(favorites.Nodes, (string)param[2], (string)param[1], ImageFile((string)param[3]));
                        break;
                    case "RemoveFavoriteReport":
                        TreeNode favorite = FindNode((string)param[0]);
                        if (favorite != null && favorite.Parent == favorites)
                            favorite.Remove();
                        break;
                    case "RenameNode":
                        FindNode((string)param[0]).Text = (string)param[1];
                        break;
                    case "RefreshNodeBefore":
                        UseWaitCursor = true;
                        break;
                    case "RefreshNodeAfter":
                        UseWaitCursor = false;
                        break;
                    case "UpdateToolbar":
                        BuildToolbar();
                        break;
                    case "ReportReady":
                        reportFile.Text = (string)param[0];
                        break;
                    case "AddNewScheduledReport":
                    case "RefreshScheduledList":
                        LoadSchedules();
                        break;
                    default:
                        GfiLogging.GFILog.LogEntry(GfiLogging.GFILogType.Warning, "Unknown request " + target + ":" + message);
                        break;
                }
            });
            return null;
        }
    }
}
