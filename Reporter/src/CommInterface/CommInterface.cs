/*
 * What a plug-in and its host program say to each other: the plug-in's actions (context menu and
 * toolbar), the plug-in interface the host calls, and the host's side the plug-in calls.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CommInterface
{
    /// <summary>An action's handler; sender is the ActionItem chosen.</summary>
    public delegate void EventOnAction(object sender);

    public enum MenuType { context, toolbar }

    /// <summary>
    /// One menu entry or toolbar button of a plug-in. BeginGroup is the flag the plug-in passes
    /// third: the host puts a separator before the item. Action is null for an item that only
    /// opens its SubActions.
    /// </summary>
    public class ActionItem
    {
        private readonly ActionsCollection subActions = new ActionsCollection();

        public ActionItem(string name, string text, bool beginGroup, Bitmap image, EventOnAction action)
        {
            Name = name;
            Text = text;
            BeginGroup = beginGroup;
            Image = image;
            Action = action;
        }

        public string Name { get; private set; }
        public string Text { get; private set; }
        public bool BeginGroup { get; private set; }
        public Bitmap Image { get; private set; }
        public EventOnAction Action { get; private set; }
        public ActionsCollection SubActions { get { return subActions; } }

        /// <summary>Runs the handler with this item as sender, as the host does on a click.</summary>
        public void Invoke()
        {
            if (Action != null)
                Action(this);
        }
    }

    public class ActionsCollection : List<ActionItem>
    {
        public ActionItem Add(string name, string text, bool beginGroup)
        {
            return Add(name, text, beginGroup, null, null);
        }

        public ActionItem Add(string name, string text, bool beginGroup, EventOnAction action)
        {
            return Add(name, text, beginGroup, null, action);
        }

        public ActionItem Add(string name, string text, bool beginGroup, Bitmap image, EventOnAction action)
        {
            ActionItem item = new ActionItem(name, text, beginGroup, image, action);
            Add(item);
            return item;
        }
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

    /// <summary>
    /// The host program's side, as a plug-in calls it. SendRequest messages: see MainWindow
    /// (AddFavoriteReport, RemoveFavoriteReport, RefreshNodeBefore, RefreshNodeAfter,
    /// UpdateToolbar, AddNewScheduledReport, RefreshScheduledList, RenameNode).
    /// </summary>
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
