// Helpers of the tests: the form as the host opens it, and the user's answers to its dialogs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Office.InfoPath;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CRMCustomerJournal.Tests
{
    internal static class Host
    {
        /// <summary>
        /// Resolved from the test assembly's base directory: one folder up, then into src.
        /// </summary>
        public static readonly string Template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "src", "template.xml");

        /// <summary>
        /// A static constructor runs before the first use of any Host member, so the variable is
        /// set before Open or SetServerName reaches the registry. The new Guid gives each run a
        /// folder of its own.
        /// </summary>
        static Host()
        {
            // The form's registry key lives in a folder of the tests' own, not the machine's.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "crmcj-registry-" + Guid.NewGuid()));
        }

        /// <summary>
        /// Loads the given file, or the template when none is passed, with the form code from the
        /// assembly that holds FormCode.
        /// </summary>
        public static XmlForm Open(string template = null)
        {
            return XmlForm.Open(template ?? Template, typeof(FormCode).Assembly.Location);
        }

        // A message of the form's, as its resources hold it.
        public static string Message(string name)
        {
            // GetString returns null for a name the resources lack, so a misspelt name shows up as
            // a failed comparison rather than an exception.
            return new ResourceManager("CRMCustomerJournal.Properties.Resources", typeof(FormCode).Assembly).GetString(name);
        }

        public static string Value(this XmlForm form, string xpath)
        {
            return form.Select(xpath).Value;
        }

        /// <summary>
        /// XPathNavigator.GetAttribute returns an empty string when the attribute is absent.
        /// Passing the node's own namespace means the form's attributes must share it to be read.
        /// </summary>
        public static string Attribute(this XmlForm form, string xpath, string name)
        {
            XPathNavigator node = form.Select(xpath);
            return node.GetAttribute(name, node.NamespaceURI);
        }

        public static int Count(this XmlForm form, string xpath)
        {
            // Evaluates the path over the whole document with the form's namespace manager so the
            // my: prefix resolves; a path with no match counts 0.
            return form.Document.CreateNavigator().Select(xpath, form.NamespaceManager).Count;
        }

        // Points the form at a CRM server whose records file the test writes in a folder of its own.
        public static void Server(string records)
        {
            // A fresh folder per call keeps one test from seeing another's records. Making it the
            // current directory lets "testserver.xml" be read by its bare name, as EditTests does.
            string folder = Path.Combine(Path.GetTempPath(), "crmcj-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
            File.WriteAllText(Path.Combine(folder, "testserver.xml"), records);
            // The server name written is the records file's name without its extension.
            SetServerName("testserver");
        }

        public static void SetServerName(string name)
        {
            // CreateSubKey opens the key if it exists or creates it, so repeated calls overwrite
            // ServerName.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\CRMCustomerJournal"))
                key.SetValue("ServerName", name);
        }
    }

    // Answers the dialogs that open while it lives, in turn, and keeps what each one said.
    internal sealed class Dialogs : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer ticks through the UI thread's message loop, which a modal dialog
        /// keeps running. Answer therefore reaches the dialog while the form code waits on it.
        /// </summary>
        private readonly Timer _timer = new Timer();
        /// <summary>
        /// Consumed one per dialog, in the order the dialogs are seen.
        /// </summary>
        private readonly Queue<Action<Form>> _answers;
        /// <summary>
        /// One entry per dialog answered or closed, in order; tests index it to check each message.
        /// </summary>
        public readonly List<string> Seen = new List<string>();

        public Dialogs(params Action<Form>[] answers)
        {
            _answers = new Queue<Action<Form>>(answers);
            _timer.Interval = 50;
            _timer.Tick += Answer;
            _timer.Start();
        }

        public static Action<Form> Click(string button)
        {
            // Find throws InvalidOperationException if the dialog has no button with exactly that
            // text.
            return delegate(Form dialog) { Find<Button>(dialog, button).PerformClick(); };
        }

        // Picks the row that shows the text in the dialog's list, then clicks OK.
        public static Action<Form> Pick(string text)
        {
            return delegate(Form dialog)
            {
                // Uses the first ListView found. ListViewItem.Text is the first column; every row
                // showing the text is selected and every other row deselected.
                ListView list = Find<ListView>(dialog, null);
                foreach (ListViewItem item in list.Items)
                    item.Selected = item.Text == text;
                Find<Button>(dialog, "OK").PerformClick();
            };
        }

        private void Answer(object sender, EventArgs e)
        {
            // OpenForms is copied first because answering closes dialogs, which changes the
            // collection during the loop.
            foreach (Form dialog in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
            {
                if (!dialog.Visible)
                    continue;
                // A dialog whose type has a private msgbox_text field reports that text; any other
                // form reports its title.
                FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                string seen = text != null ? (string)text.GetValue(dialog) : dialog.Text;
                // Every cell is appended after a "|", the row's own text included. A row with
                // cells section, attribute, an empty cell and value adds
                // "|section|attribute||value".
                foreach (ListView list in FindAll<ListView>(dialog))
                    foreach (ListViewItem item in list.Items)
                        foreach (ListViewItem.ListViewSubItem sub in item.SubItems)
                            seen += "|" + sub.Text;
                Seen.Add(seen);
                // Once the queue is empty, further dialogs are closed unanswered but still
                // recorded.
                if (_answers.Count > 0)
                    _answers.Dequeue()(dialog);
                else
                    dialog.Close();
            }
        }

        private static T Find<T>(Control parent, string text) where T : Control
        {
            // Returns the first control found depth-first; a null text matches any control of the
            // type.
            foreach (T control in FindAll<T>(parent))
                if (text == null || control.Text == text)
                    return control;
            throw new InvalidOperationException("no " + typeof(T).Name + " " + text);
        }

        private static List<T> FindAll<T>(Control parent) where T : Control
        {
            // Recurses into every child, so controls nested in panels are found too, each parent
            // ahead of its own children.
            List<T> found = new List<T>();
            foreach (Control control in parent.Controls)
            {
                if (control is T)
                    found.Add((T)control);
                found.AddRange(FindAll<T>(control));
            }
            return found;
        }

        public void Dispose()
        {
            // Stops the ticks; any answers still queued are dropped.
            _timer.Dispose();
        }
    }
}
