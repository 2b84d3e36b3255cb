/*
 * What a plug-in and its host program say to each other: the plug-in's actions (context menu and
 * toolbar), the plug-in interface the host calls, and the host's side the plug-in calls.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace CommInterface
{
    public delegate void EventOnAction(object sender);

    public enum MenuType { context, toolbar }

    public class ActionItem
    {
        public string Name { get { throw new NotImplementedException(); } }
        public ActionsCollection SubActions { get { throw new NotImplementedException(); } }
    }

    public class ActionsCollection
    {
        public ActionItem Add(string name, string text, bool enabled) { throw new NotImplementedException(); }
        public ActionItem Add(string name, string text, bool enabled, EventOnAction action) { throw new NotImplementedException(); }
        public ActionItem Add(string name, string text, bool enabled, Bitmap image, EventOnAction action) { throw new NotImplementedException(); }
    }

    public interface IPlugin
    {
        void Initialize();
        int OnRequest(IPlugin iPlugin, string name, object[] param);
        ActionsCollection ContextMenuActions { get; }
        ActionsCollection ToolbarActions { get; }
        Bitmap Icon { get; }
        UserControl PluginControl { get; }
    }

    /// <summary>The host program's side, as a plug-in calls it.</summary>
    public interface IFramework
    {
        void AddSubnodes(IPlugin plugin, string parentId, string pluginId, string name, string id, string image, string selectedImage, bool hasChildren, bool expand);
        void DeleteNode(string id);
        object SendRequest(object sender, string target, string message, bool wait, params object[] param);
    }

    /// <summary>A plug-in as the host sees it: _Framework is the host that loaded it.</summary>
    public class FrameworkPlugin
    {
        public IFramework _Framework;
    }
}
