/*
 * What the plug-in tests share: the main window on the test's install folder, clicks on the menu
 * and toolbar it builds, the modal forms answered from a timer, and waits with messages pumped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Reporter.App;
using reporterCRMI;

namespace Tests.Plugin
{
    /// <summary>
    /// Every 100 ms each open modal form goes to the test's answer (true: handled); a message box
    /// it leaves is answered Yes, an evaluation notice OK. Seen: "type: caption: text" of each.
    /// </summary>
    internal sealed class Modals : IDisposable
    {
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        private readonly HashSet<Form> known = new HashSet<Form>();
        private readonly Func<Form, bool> answer;
        internal readonly List<string> Seen = new List<string>();

        internal Modals(Func<Form, bool> answer = null)
        {
            this.answer = answer ?? (form => false);
            timer.Interval = 100;
            timer.Tick += delegate { Answer(); };
            timer.Start();
        }

        private void Answer()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!form.Visible || !form.Modal)
                    continue;
                if (known.Add(form))
                    Seen.Add(form.GetType().Name + ": " + form.Text + ": " + MessageText(form));
                if (answer(form))
                    continue;
                if (form.GetType().Name == "MessageBoxForm")
                    form.DialogResult = DialogResult.Yes;
                else if (form is EvalMessageBox)
                    form.DialogResult = DialogResult.OK;
            }
        }

        private static object MessageText(Form form)
        {
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return text == null ? "" : text.GetValue(form);
        }

        internal bool Saw(string text)
        {
            return Seen.Any(seen => seen.Contains(text));
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }

    internal static class Host
    {
        internal static MainWindow Open()
        {
            MainWindow window = new MainWindow();
            window.Show();
            Application.DoEvents();
            return window;
        }

        /// <summary>Pumps the test thread's messages until done or the time is up.</summary>
        internal static bool Until(Func<bool> done, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>Selects the node and clicks the action in the menu (or toolbar) the window builds for it.</summary>
        internal static void Click(MainWindow window, string nodeId, string action, bool toolbar = false)
        {
            Select(window, nodeId);
            if (!toolbar)
                window.BuildMenu();
            ToolStripItem item = Find(toolbar ? window.toolbar.Items : window.menu.Items, action);
            Assert(item != null, action + " not offered for " + nodeId + ": " + Names(toolbar ? window.toolbar.Items : window.menu.Items));
            item.PerformClick();
        }

        internal static void Select(MainWindow window, string nodeId)
        {
            window.tree.SelectedNode = window.FindNode(nodeId);
            Assert(window.tree.SelectedNode != null, "no node " + nodeId);
        }

        private static ToolStripItem Find(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripItem item in items)
            {
                if (item.Name == name)
                    return item;
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                ToolStripItem found = dropDown == null ? null : Find(dropDown.DropDownItems, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The item names, sub-items in brackets: "A(B,C),D".</summary>
        internal static string Names(ToolStripItemCollection items)
        {
            return String.Join(",", items.Cast<ToolStripItem>().Where(item => !(item is ToolStripSeparator)).Select(item =>
                item.Name + (item is ToolStripDropDownItem && ((ToolStripDropDownItem)item).DropDownItems.Count > 0 ? "(" + Names(((ToolStripDropDownItem)item).DropDownItems) + ")" : "")));
        }

        internal static string Text(string module, string id)
        {
            ResStrings strings = new ResStrings(Config.ModuleStringsFile);
            strings.SetModule(module);
            return strings.GetString(id);
        }

        /// <summary>An attribute of the element at path in a file of the install folder; null when no such element.</summary>
        internal static string Attribute(string file, string path, string name)
        {
            XmlDocument document = new XmlDocument();
            document.Load(System.IO.Path.Combine(Config.InstallFolder, file));
            XmlElement element = (XmlElement)document.SelectSingleNode(path);
            return element == null ? null : element.GetAttribute(name);
        }

        private static void Assert(bool condition, string message)
        {
            if (!condition)
                throw new Xunit.Sdk.XunitException(message);
        }
    }
}
