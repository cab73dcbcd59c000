/*
 * Declares shared state for an InfoPath form's code class: a string constant naming a prefixed XML
 * element, a count constant, a long value and two event handler slots.
 */
namespace CRMCustomerJournal {
    using System;
    using System.Xml.XPath;
    using System.Windows.Forms;
    using Microsoft.Office.InfoPath;
    using System.DirectoryServices;
    using System.Web.Services;
    using BusinessConnector;
    
    
    [Microsoft.VisualStudio.Tools.Applications.Contract.EntryPointAttribute(0)]
    public sealed partial class FormCode : XmlFormHostItem {
        
        private const string FORMROOT = "my:myFields";
        
        private const int COUNT = 5;
        
        /// <summary>
        /// Starts at 0 until assigned.
        /// </summary>
        private long _iRefRecId;
        
        /// <summary>
        /// Null until a handler is assigned.
        /// </summary>
        private EventHandler _firstHandler;
        
        private EventHandler _secondHandler;

    }
}
