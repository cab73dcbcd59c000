// Stand-in for Microsoft InfoPath, the host program that loads this form. InfoPath is not on
// these machines: this file gives the form code the host types it calls (XmlFormHostItem,
// EventManager, ButtonEvent, XmlEvent, the event arguments, Application) and a small host,
// XmlForm, that opens a form's template XML, creates and starts the form's code as InfoPath does,
// and plays the user's part: clicking a button, changing a field, inserting a row, saving.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.AddIn.Contract.Collections;
using Microsoft.VisualStudio.Tools.Applications.Contract;

namespace System.AddIn.Contract.Collections
{
    // The arguments InfoPath hands to the form's constructor: here, the form being opened.
    public interface IRemoteArgumentArrayContract
    {
        object GetItem(int index);
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Contract
{
    // Marks the class that the host creates and starts.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class EntryPointAttribute : Attribute
    {
        public EntryPointAttribute(int index)
        {
        }
    }
}

namespace Microsoft.Office.InfoPath
{
    public delegate void ClickedEventHandler(object sender, ClickedEventArgs e);

    public delegate void XmlChangedEventHandler(object sender, XmlEventArgs e);

    public class ClickedEventArgs : EventArgs
    {
        private readonly XPathNavigator _source;

        public ClickedEventArgs(XPathNavigator source)
        {
            _source = source;
        }

        // The node the clicked button sits in, a navigator of its own at each call.
        public XPathNavigator Source
        {
            get { return _source.Clone(); }
        }
    }

    public class XmlEventArgs : EventArgs
    {
        private readonly XPathNavigator _site;
        private readonly string _newValue;

        public XmlEventArgs(XPathNavigator site, string newValue)
        {
            _site = site;
            _newValue = newValue;
        }

        // The changed node, a navigator of its own at each call.
        public XPathNavigator Site
        {
            get { return _site.Clone(); }
        }

        public string NewValue
        {
            get { return _newValue; }
        }

        public bool UndoRedo
        {
            get { return false; }
        }
    }

    public class ButtonEvent
    {
        public event ClickedEventHandler Clicked;

        internal void Raise(object sender, XPathNavigator source)
        {
            if (Clicked != null)
                Clicked(sender, new ClickedEventArgs(source));
        }
    }

    public class XmlEvent
    {
        public event XmlChangedEventHandler Changed;

        internal void Raise(object sender, XPathNavigator site, string newValue)
        {
            if (Changed != null)
                Changed(sender, new XmlEventArgs(site, newValue));
        }
    }

    // Events by control name or by XPath; an event is made the first time it is asked for.
    public class EventCollection<T> where T : new()
    {
        private readonly Dictionary<string, T> _events = new Dictionary<string, T>();

        public T this[string name]
        {
            get
            {
                T value;
                if (!_events.TryGetValue(name, out value))
                {
                    value = new T();
                    _events.Add(name, value);
                }
                return value;
            }
        }
    }

    public class EventManager
    {
        private readonly EventCollection<ButtonEvent> _controlEvents = new EventCollection<ButtonEvent>();
        private readonly EventCollection<XmlEvent> _xmlEvents = new EventCollection<XmlEvent>();

        public EventCollection<ButtonEvent> ControlEvents
        {
            get { return _controlEvents; }
        }

        public EventCollection<XmlEvent> XmlEvents
        {
            get { return _xmlEvents; }
        }
    }

    public class Application
    {
    }

    // Base of the form's code: gives it the form's data and the host's objects.
    public abstract class XmlFormHostItem
    {
        private readonly XmlForm _form;

        protected XmlFormHostItem(IRemoteArgumentArrayContract initArgs)
        {
            _form = (XmlForm)initArgs.GetItem(0);
        }

        protected abstract string PrimaryCookie { get; }

        protected virtual void OnStartup()
        {
        }

        protected virtual void FinishInitialization()
        {
        }

        protected virtual void OnShutdown()
        {
        }

        protected object GetHostObject(string type, string cookie)
        {
            if (type == typeof(Application).FullName)
                return _form.Application;
            if (type == typeof(EventManager).FullName)
                return _form.EventManager;
            throw new ArgumentException("No host object " + type);
        }

        public XPathNavigator CreateNavigator()
        {
            return _form.Document.CreateNavigator();
        }

        public XmlNamespaceManager NamespaceManager
        {
            get { return _form.NamespaceManager; }
        }

        internal void Start()
        {
            OnStartup();
            FinishInitialization();
        }
    }

    // An open form: its data, its code and the user's actions on it.
    public class XmlForm : IRemoteArgumentArrayContract
    {
        private readonly XmlDocument _template = new XmlDocument();
        private readonly XmlDocument _document = new XmlDocument();
        private readonly XmlNamespaceManager _namespaceManager;
        private readonly Application _application = new Application();
        private readonly EventManager _eventManager = new EventManager();
        private XmlFormHostItem _code;

        private XmlForm(string templatePath)
        {
            _template.Load(templatePath);
            _document.Load(templatePath);
            _namespaceManager = new XmlNamespaceManager(_document.NameTable);
            _namespaceManager.AddNamespace("my", _document.DocumentElement.NamespaceURI);
        }

        // Opens the template and starts the form's code, the class marked as entry point.
        public static XmlForm Open(string templatePath, string assemblyPath)
        {
            XmlForm form = new XmlForm(templatePath);
            foreach (Type type in Assembly.LoadFrom(assemblyPath).GetTypes())
            {
                if (type.IsDefined(typeof(EntryPointAttribute), false))
                    form._code = (XmlFormHostItem)Activator.CreateInstance(type, new object[] { form });
            }
            if (form._code == null)
                throw new InvalidOperationException(assemblyPath + " has no entry point");
            form._code.Start();
            return form;
        }

        public object GetItem(int index)
        {
            return this;
        }

        public XmlDocument Document
        {
            get { return _document; }
        }

        public XmlNamespaceManager NamespaceManager
        {
            get { return _namespaceManager; }
        }

        public Application Application
        {
            get { return _application; }
        }

        public EventManager EventManager
        {
            get { return _eventManager; }
        }

        public XPathNavigator Select(string xpath)
        {
            XPathNavigator node = _document.CreateNavigator().SelectSingleNode(xpath, _namespaceManager);
            if (node == null)
                throw new ArgumentException("No node " + xpath);
            return node;
        }

        // The user clicks a button that sits in the node at xpath (the form's root if none).
        public void Click(string control, string xpath)
        {
            XPathNavigator source = Select(xpath ?? "/*");
            _eventManager.ControlEvents[control].Raise(this, source);
        }

        // The user types a value into a field.
        public void Change(string xpath, string value)
        {
            XPathNavigator node = Select(xpath);
            node.SetValue(value);
            _eventManager.XmlEvents[PathOf(node)].Raise(this, node, value);
        }

        // The user inserts an item into the list that holds the row at xpath.
        public void Insert(string xpath)
        {
            XPathNavigator row = Select(xpath);
            XPathNavigator emptyRow = _template.CreateNavigator().SelectSingleNode(PathOf(row), _namespaceManager);
            row.MoveToParent();
            row.AppendChild(emptyRow);
        }

        public void Save(string path)
        {
            _document.Save(path);
        }

        // The node's path as events are registered: prefixed names, no positions.
        private static string PathOf(XPathNavigator node)
        {
            StringBuilder path = new StringBuilder();
            XPathNavigator current = node.Clone();
            do
            {
                if (current.NodeType == XPathNodeType.Element)
                    path.Insert(0, "/" + current.Name);
            } while (current.MoveToParent());
            return path.ToString();
        }
    }
}
