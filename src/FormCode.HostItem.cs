/*
 * Code-behind for an InfoPath form that shows customer data and sends edits to CRM. At start-up,
 * OnStartup fetches the Application and EventManager host objects. FinishInitialization then runs
 * InternalStartup and only after that raises Startup. The handlers share the form's XPath
 * navigator and namespace manager, so both must be assigned before the first event fires; they
 * start out null. Field-change handlers either do nothing or pass the change to SetDirtyAttribute.
 * Buttons append blank rows from stored templates, check a requested row count of 0 to 20 before
 * filling a summary, or open the selected record in the CRM web client.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using BusinessConnector;
using Microsoft.Office.InfoPath;
using CRMCustomerJournal.Properties;

namespace CRMCustomerJournal
{
    public sealed partial class FormCode : XmlFormHostItem
    {
        #region Variables
        /// <summary>
        /// Null until OnStartup fetches it from the host, so nothing may use it during
        /// construction.
        /// </summary>
        internal Microsoft.Office.InfoPath.Application Application;
        internal Microsoft.Office.InfoPath.EventManager EventManager;
        private ArrayList _sectionsList = new ArrayList();
        //The InfoPath XPath navigator
        private XPathNavigator _xpNavigator = null;
        /// <summary>
        /// Resolves the "my" prefix used in every XPath query below; each SelectSingleNode call
        /// needs it to be set.
        /// </summary>
        private XmlNamespaceManager _xmlNsManager = null;
        //The Business Connector
        private GenericBusinessConnector _businessConnector = null;
        /// <summary>
        /// Maps a repeating-section path such as "/my:SecActiveQuotations" to a navigator over a
        /// blank row. The add-row buttons copy that node into the form, so keys must match the
        /// strings used there exactly, including the leading slash.
        /// </summary>
        private Hashtable _htDynamicSectionToEmptyRowMapping = new Hashtable();
        /// <summary>
        /// Maps a combo name such as "my:UnitCombo" to a Hashtable. For that key,
        /// ProductName_Changed looks up a product name and gets a unit id back.
        /// </summary>
        private Hashtable _htComboToValuesMapping = new Hashtable();
        private Hashtable _htComboToPickListValuesMapping = new Hashtable();
        private Hashtable _htSummaryStaticSectionTable = new Hashtable();
        private Hashtable _htSummaryDynamicSectionTable = new Hashtable();
        private Hashtable _htOldValues = new Hashtable();
        private string _strAccountRowID = string.Empty;
        private string _strMeetingSubject = string.Empty;
        private string _strMeetingAttendees = string.Empty;
        private string _ServerName = string.Empty;
        private string _ProductCount = string.Empty;
        private string _strMeetingVenue = string.Empty;
        private string _strMeetingDate = string.Empty;
        //Set by the change summary: write the changes to CRM
        private bool _fUpdateToCRM = true;
        private bool _fFormOnLine = true;
        private bool _fSupressEventHandlers = false;
        private bool _fErrorInCommit = false;
        private bool _fOpportunityModified = false;
        private bool _fNewNoteCreated = false;
        private bool _fOpportunityLineModified = false;
        private bool _fOppLineAdded = false;
        //Reference table ID for CRM
        private int _iRefTableId = 77;
        //Typeid if values is Note in CRM
        private string _strTypeId = "Note";
        //The Notes field.
        private string _strNotes = string.Empty;
        //The business relations account number
        private string _strBusRelAccountNum = string.Empty;
        //Current Contact in customer
        private string _PrimaryContactId = string.Empty;
        #endregion

        #region Host Item Support

        /// <summary>
        /// Only forwards the add-in arguments to the base class; every field here gets its value
        /// from its initializer.
        /// </summary>
        [DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public FormCode(System.AddIn.Contract.Collections.IRemoteArgumentArrayContract initArgs)
            : base(initArgs)
        {
        }

        /// <summary>
        /// Fixed cookie string handed to the XmlFormHostItem base; it does not depend on any
        /// instance state.
        /// </summary>
        [DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override string PrimaryCookie
        {
            get
            {
                return "XmlForm";
            }
        }

        /// <summary>
        /// Raised at the end of FinishInitialization, after InternalStartup, so subscribers run on
        /// a form that is already initialized.
        /// </summary>
        public event EventHandler Startup;

        /// <summary>
        /// Raised from OnShutdown before the base shutdown runs, so subscribers still run while the
        /// base host item is active.
        /// </summary>
        public event EventHandler Shutdown;

        [DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnStartup()
        {
            // The base start-up runs first, and then both host objects are fetched. A host object
            // of another type makes the cast throw InvalidCastException.
            base.OnStartup();
            Application = (Microsoft.Office.InfoPath.Application)base.GetHostObject("Microsoft.Office.InfoPath.Application", "Application");
            EventManager = (Microsoft.Office.InfoPath.EventManager)base.GetHostObject("Microsoft.Office.InfoPath.EventManager", "EventManager");
        }

        [DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void FinishInitialization()
        {
            base.FinishInitialization();
            // Must come before Startup is raised so that the set-up done by InternalStartup is in
            // place when subscribers run.
            InternalStartup();
            if (Startup != null)
            {
                Startup(this, EventArgs.Empty);
            }
        }

        [DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            if (Shutdown != null)
            {
                Shutdown(this, EventArgs.Empty);
            }
            // Called after the Shutdown event so that subscribers run before the base shutdown.
            base.OnShutdown();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// An empty handler means edits to this field are never passed to SetDirtyAttribute. The
        /// other empty handlers in this region behave the same way.
        /// </summary>
        public void FieldsQuotations_Changed(object sender, XmlEventArgs e)
        {
        }

        public void btnQuotation_Clicked(object sender, ClickedEventArgs e)
        {
            // SelectSingleNode yields null when the section is absent, and AppendChild would then
            // throw.
            XPathNavigator xpQuotations = _xpNavigator.SelectSingleNode("my:myFields/my:SecActiveQuotations", _xmlNsManager);
            // AppendChild inserts a copy of the template node, so the stored blank row stays in
            // the table and each click adds one more empty quotation.
            xpQuotations.AppendChild((XPathNavigator)_htDynamicSectionToEmptyRowMapping["/my:SecActiveQuotations"]);
        }

        public void btnQuotLine_Clicked(object sender, ClickedEventArgs e)
        {
            // SelectSingleNode returns only the first matching node, so a new line always goes
            // under the first quotation, whichever quotation the user is viewing.
            XPathNavigator xpQuotationLines = _xpNavigator.SelectSingleNode("my:myFields/my:SecActiveQuotations/my:FieldsQuotations/my:SecQuotationLines", _xmlNsManager);
            xpQuotationLines.AppendChild((XPathNavigator)_htDynamicSectionToEmptyRowMapping["/my:SecQuotationLines"]);
        }

        public void GPInvAccountNum_Changed(object sender, XmlEventArgs e)
        {
        }

        public void Invoiceto_Changed(object sender, XmlEventArgs e)
        {
            // Same single call as every other tracked field; SetDirtyAttribute gets the whole
            // event, which includes the changed node and its old and new values.
            SetDirtyAttribute(e);
        }

        public void TotalActiveOrders_Changed(object sender, XmlEventArgs e)
        {
        }

        public void OrderNo_Changed(object sender, XmlEventArgs e)
        {
        }

        public void ActiveQuotationDiscount_Changed(object sender, XmlEventArgs e)
        {
        }

        public void ActiveQuotationExpiryDate_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void ActiveQuotationSalesResponsible_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void ActiveQuotationWinProb_Changed(object sender, XmlEventArgs e)
        {
        }

        public void QutationWonCurrency_Changed(object sender, XmlEventArgs e)
        {
        }

        public void QutationWonResonForWin_Changed(object sender, XmlEventArgs e)
        {
        }

        public void QutationWonSalesPerson_Changed(object sender, XmlEventArgs e)
        {
        }

        public void QutationWonOrderMargin_Changed(object sender, XmlEventArgs e)
        {
        }

        public void QutationLoseCurrency_Changed(object sender, XmlEventArgs e)
        {
        }

        public void CustomerBalance_Changed(object sender, XmlEventArgs e)
        {
        }

        public void RemainingCreditBalance_Changed(object sender, XmlEventArgs e)
        {
        }

        public void PaymentCurrency_Changed(object sender, XmlEventArgs e)
        {
        }

        public void ServiceClosedAggrement_Changed(object sender, XmlEventArgs e)
        {
        }

        public void ServiceClosedOrderNo_Changed(object sender, XmlEventArgs e)
        {
        }

        public void ServiceClosedStartDate_Changed(object sender, XmlEventArgs e)
        {
        }

        public void ServiceClosedEndDate_Changed(object sender, XmlEventArgs e)
        {
        }

        public void ServiceClosedResponsible_Changed(object sender, XmlEventArgs e)
        {
        }

        //Shows the requested number of closed services (0 to 20)
        public void btnSearchClosedServices_Clicked(object sender, ClickedEventArgs e)
        {
            // The requested count lives in a form-variable node; if that node is missing, xpCount
            // is null and the NullReferenceException lands in the catch below.
            XPathNavigator xpCount = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:ClosedServiceCount", _xmlNsManager);
            try
            {
                // Convert.ToInt32 throws FormatException on text such as "abc" or "" and returns 0
                // for a null string. Both throws are caught below and shown as an invalid count.
                int iCount = Convert.ToInt32(xpCount.Value);
                // Example: "5" calls PopulateClosedServiceSummary(5); "25" or "-1" fails the range
                // check and shows the warning; "0" passes and asks for zero rows.
                if (xpCount.Value.Length != 0 && iCount <= 20 && iCount >= 0)
                {
                    PopulateClosedServiceSummary(iCount);
                }
                else
                {
                    MessageBox.Show(Resources.EnteredCountIsInvalid, Resources.Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception)
            {
                // Also catches any exception thrown inside PopulateClosedServiceSummary, so a
                // failed load is reported as an invalid count. The OK/Cancel choice is not read.
                MessageBox.Show(Resources.EnteredCountIsInvalid, Resources.Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
            }
        }

        //Toggles the label of the edit button
        public void btnEdit_Clicked(object sender, ClickedEventArgs e)
        {
            string strLabel = string.Empty;
            XPathNavigator xpLabel = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:EditbuttonLabel", _xmlNsManager);
            // A missing label node leaves xpLabel null, and nothing here catches the error that
            // follows.
            strLabel = xpLabel.Value;
            // The comparison ignores case, so "Edit" or "EDIT" becomes "Read-only". Any other
            // value, including "Read-only" or an empty string, becomes "Edit".
            if (strLabel.ToLower().Equals("edit"))
            {
                xpLabel.SetValue("Read-only");
            }
            else
            {
                xpLabel.SetValue("Edit");
            }
        }

        public void GPFields_Address1_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void Territory_Changed(object sender, XmlEventArgs e)
        {
        }

        public void AnnualRevenue_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void MobilePhone_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void FieldsShippingInfo_Address1_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void FieldsShippingInfo_City_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void FieldsShippingInfo_State_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void FieldsShippingInfo_PostalCode_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void FieldsShippingInfo_Country_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void ShippingMethod_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void FreightTerms_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void Topic_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void EstimatedRevenue_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void Contact_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void EstimatedCloseDate_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void Probability_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void Priority_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        //Shows the requested number of recent wins (0 to 20)
        public void btnShowRecentWins_Clicked(object sender, ClickedEventArgs e)
        {
            // Same check as the closed-services button: the text must parse to a number from 0 to
            // 20 or the warning is shown. Errors inside PopulateRecentWins are also caught and
            // shown as the same warning.
            XPathNavigator xpCount = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:NoOfWins", _xmlNsManager);
            try
            {
                int iCount = Convert.ToInt32(xpCount.Value);
                if (xpCount.Value.Length != 0 && iCount <= 20 && iCount >= 0)
                {
                    PopulateRecentWins(iCount);
                }
                else
                {
                    MessageBox.Show(Resources.EnteredCountIsInvalid, Resources.Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception)
            {
                MessageBox.Show(Resources.EnteredCountIsInvalid, Resources.Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
            }
        }

        //Shows the requested number of recent losses (0 to 20)
        public void btnShoeRecentLoses_Clicked(object sender, ClickedEventArgs e)
        {
            // Reads the NoOfLoses variable; validation and error handling match the recent-wins
            // button.
            XPathNavigator xpCount = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:NoOfLoses", _xmlNsManager);
            try
            {
                int iCount = Convert.ToInt32(xpCount.Value);
                if (xpCount.Value.Length != 0 && iCount <= 20 && iCount >= 0)
                {
                    PopulateRecentLosses(iCount);
                }
                else
                {
                    MessageBox.Show(Resources.EnteredCountIsInvalid, Resources.Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception)
            {
                MessageBox.Show(Resources.EnteredCountIsInvalid, Resources.Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
            }
        }

        //Shows the requested number of activities (0 to 20)
        public void btnShowActivities_Clicked(object sender, ClickedEventArgs e)
        {
            // Reads ActivitiesCount; a value from 0 to 20 is passed to PopulateActivities, and
            // anything else shows the warning.
            XPathNavigator xpCount = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:ActivitiesCount", _xmlNsManager);
            try
            {
                int iCount = Convert.ToInt32(xpCount.Value);
                if (xpCount.Value.Length != 0 && iCount <= 20 && iCount >= 0)
                {
                    PopulateActivities(iCount);
                }
                else
                {
                    MessageBox.Show(Resources.EnteredCountIsInvalid, Resources.Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception)
            {
                MessageBox.Show(Resources.EnteredCountIsInvalid, Resources.Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
            }
        }

        public void btnViewActiveOrderDetails_Clicked(object sender, ClickedEventArgs e)
        {
            // e.Source is the repeating row whose button was clicked; LaunchCRMClient receives it
            // with the CRM entity name that opens that row's record.
            LaunchCRMClient(e.Source, "salesorder");
        }

        public void btnViewActiveServices_Clicked(object sender, ClickedEventArgs e)
        {
            LaunchCRMClient(e.Source, "incident");
        }

        public void btnViewClosedServices_Clicked(object sender, ClickedEventArgs e)
        {
            LaunchCRMClient(e.Source, "incident");
        }

        //Opens the selected activity in the CRM web client
        public void btnViewActivitiesSummary_Clicked(object sender, ClickedEventArgs e)
        {
            Guid activityId;
            XPathNavigator xpRow = e.Source;
            // Looks for a RowID child in the row's own namespace; with no such child, the click
            // does nothing.
            if (xpRow.MoveToChild("RowID", xpRow.NamespaceURI))
            {
                // Rows created in the form hold "new" or an empty id and have no CRM record yet,
                // so only the warning is shown. Matching "new" ignores case.
                if (xpRow.Value.ToLower().Equals("new") || xpRow.Value.ToLower().Equals(""))
                {
                    MessageBox.Show(Resources.CanNotLaunchCRMForNewRow, Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    // Puts the navigator back on the row element after the child check.
                    xpRow.MoveToParent();
                }
                else
                {
                    // The id must be GUID text; new Guid throws FormatException otherwise, and
                    // this method has no handler for that.
                    activityId = new Guid(xpRow.Value);
                    xpRow.MoveToParent();
                    string strPage = "activities/";
                    // Without an ActivityType child, the page stays "activities/" and no edit page
                    // is added.
                    if (xpRow.MoveToChild("ActivityType", xpRow.NamespaceURI))
                    {
                        // EscapeDataString percent-encodes the type, so a space becomes "%20" and
                        // no character can change the URL's structure.
                        strPage = strPage + Uri.EscapeDataString(xpRow.Value) + "/edit.aspx";
                        xpRow.MoveToParent();
                    }
                    string strUrl = string.Empty;
                    if (_ServerName.StartsWith("http://") || _ServerName.StartsWith("https://"))
                    {
                        strUrl = _ServerName;
                    }
                    else
                    {
                        strUrl = "http://" + _ServerName;
                    }
                    strUrl = string.Concat(strUrl, "/", strPage, "?id={", activityId.ToString(), "}");
                    try
                    {
                        // A failure to start the browser is swallowed, so the click then has no
                        // visible effect.
                        Process.Start("iexplore", strUrl);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public void btnViewQuote_Clicked(object sender, ClickedEventArgs e)
        {
            LaunchCRMClient(e.Source, "quote");
        }

        public void btnViewLoses_Clicked(object sender, ClickedEventArgs e)
        {
            LaunchCRMClient(e.Source, "opportunity");
        }

        public void btnViewRecentWins_Clicked(object sender, ClickedEventArgs e)
        {
            LaunchCRMClient(e.Source, "opportunity");
        }

        public void btnViewActiveOpportunities_Clicked(object sender, ClickedEventArgs e)
        {
            LaunchCRMClient(e.Source, "opportunity");
        }

        public void btnViewInvoicedOrders_Clicked(object sender, ClickedEventArgs e)
        {
            LaunchCRMClient(e.Source, "invoice");
        }

        //Fills the unit of the product line from the selected product
        public void ProductName_Changed(object sender, XmlEventArgs e)
        {
            // The field is marked before the unit is filled in, so the product change counts as an
            // edit even if no unit is found.
            SetDirtyAttribute(e);
            // e.Site starts on the ProductName node; the code below moves it to the row and back.
            XPathNavigator xpSite = e.Site;
            if (e.NewValue.Length > 0)
            {
                // Product name to unit id table stored under the combo key; the new product name
                // is the lookup key.
                Hashtable htProductUnits = (Hashtable)_htComboToValuesMapping["my:UnitCombo"];
                object unitId = htProductUnits[e.NewValue];
                // An unknown product leaves the Unit field unchanged. MoveToParent steps from
                // ProductName up to its row.
                if (unitId != null && xpSite.MoveToParent())
                {
                    XPathNavigator xpUnitCombo = _xpNavigator.SelectSingleNode("/my:myFields/my:ComboBoxBindingGroup/my:UnitCombo", _xmlNsManager);
                    XPathNodeIterator unitIterator = xpUnitCombo.SelectChildren(XPathNodeType.Element);
                    XPathNavigator xpUnit = null;
                    string strUnit = string.Empty;
                    // Scans the unit combo's entries for one whose Name attribute equals the unit
                    // id, then takes that entry's LookupDisplayString as the text to show.
                    while (unitIterator.MoveNext())
                    {
                        xpUnit = unitIterator.Current;
                        if (xpUnit.MoveToAttribute("Name", xpUnit.NamespaceURI))
                        {
                            // MoveToParent is needed on both paths because MoveToAttribute moved
                            // the navigator off the element; the next iteration starts from there.
                            if (xpUnit.Value.Equals(unitId.ToString()))
                            {
                                xpUnit.MoveToParent();
                                strUnit = xpUnit.GetAttribute("LookupDisplayString", xpUnit.NamespaceURI);
                                break;
                            }
                            xpUnit.MoveToParent();
                        }
                    }
                    // If no entry matched, strUnit is still empty and the Unit field is cleared.
                    xpSite.MoveToChild("Unit", xpSite.NamespaceURI);
                    xpSite.SetValue(strUnit);
                    xpSite.MoveToParent();
                    // Returns the navigator to ProductName so that e.Site ends on the node it
                    // started from.
                    xpSite.MoveToChild("ProductName", xpSite.NamespaceURI);
                }
            }
            else
            {
                // Clearing the product also clears its unit, then the navigator goes back to
                // ProductName as on the other path.
                xpSite.MoveToParent();
                xpSite.MoveToChild("Unit", xpSite.NamespaceURI);
                xpSite.SetValue(string.Empty);
                xpSite.MoveToParent();
                xpSite.MoveToChild("ProductName", xpSite.NamespaceURI);
            }
        }

        public void ProductQuote_Changed(object sender, XmlEventArgs e)
        {
        }

        public void ProductQuantity_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void Unit_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void ManualDiscount_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void CreditHold_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void Regarding_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void FieldsServiceSummaryClosed_Owner_Changed(object sender, XmlEventArgs e)
        {
        }

        public void Status_Changed(object sender, XmlEventArgs e)
        {
        }

        public void ClosedPriority_Changed(object sender, XmlEventArgs e)
        {
        }

        public void Competitor_Changed(object sender, XmlEventArgs e)
        {
        }

        public void DescriptionLose_Changed(object sender, XmlEventArgs e)
        {
        }

        public void Description_Changed(object sender, XmlEventArgs e)
        {
        }

        public void MainPhone_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void PriceListOpp_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void Website_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void Ownership_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        public void FieldsServiceSummary_Owner_Changed(object sender, XmlEventArgs e)
        {
            SetDirtyAttribute(e);
        }

        #endregion

        #region Struct Declarations

        //Allows to set up the information required for fetch xml.
        //This is a struct object
        private struct FetchXMLReplAttributes
        {
            public string strCondition;
            public string strOperator;
            public string strCondtionValue;
        }

        //This strucure is used to keep track of individual rows added to a SOM(Repeating) group
        public struct NewlyAddedRow
        {
            //sets each label into an array
            public ArrayList ListLabels;
            //sets each value in the list into an array
            public ArrayList ListValues;
        }

        //A structure to hold the old value and new value pair.
        private struct OldNewPair
        {
            public string OldValue;
            public string NewValue;
        }

        /// <summary>
        /// One change-summary entry: the section and field name with the before and after values,
        /// all held as strings.
        /// </summary>
        public struct SummarySection
        {
            public string SectionName;
            public string Name;
            public string OldValue;
            public string NewValue;
        }

        //Struct to hold the master ans slave details.
        private struct MasterSlave
        {
            public GenericBusinessEntityCollection Master;
            public GenericBusinessEntityCollection Slave;
        }

        #endregion
    }
}
