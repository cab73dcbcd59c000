/*
 * Searches CRM for an account and fills the InfoPath form from the results, switches the CRM
 * connection on and off, and appends empty rows to repeating sections. The search handler builds
 * fetch conditions, runs them through GenerateFetchXml and _businessConnector.RetrieveAllEntities,
 * and narrows the result to one account row. It then passes that row, and the account's primary
 * contact, to PopulateFormSection, which maps entity attributes onto section rows by position. The
 * methods share the form navigator and namespace manager, the template-row table
 * _htDynamicSectionToEmptyRowMapping and _strAccountRowID. The connect branch of btnSave_Clicked
 * creates _businessConnector, so it must run before a search can reach CRM.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Office.InfoPath;
using BusinessConnector;
using System.Collections;

namespace CRMCustomerJournal
{
    public sealed partial class FormCode : Microsoft.Office.InfoPath.XmlFormHostItem
    {
        #region Member Declarations


        #endregion

        #region Private Methods

        /// <summary>
        /// Writes an entity collection into a section: entity i fills the i-th child row, and
        /// attribute j fills the j-th child element of that row. The match is by position only, so
        /// attribute order must follow element order. Any exception is shown with the section name
        /// and is not rethrown, so the caller carries on with the next section.
        /// </summary>
        private void PopulateFormSection(string strSecName, GenericBusinessEntityCollection objEntityCol)
        {
            try
            {
                String strSubSection = String.Empty;
                String strLinkAttribute = String.Empty;
                // strSecName starts with a slash, such as "/my:SecGeneralProfile", so it is
                // appended straight to FORMROOT. The same string is the key into the template-row
                // table.
                System.Xml.XPath.XPathNavigator xpSection = _xpNavigator.SelectSingleNode(FORMROOT + strSecName, _xmlNsManager);
                System.Xml.XPath.XPathNavigator xpRow = null;
                XPathNodeIterator xpItrForm = xpSection.SelectChildren(XPathNodeType.Element);
                int iEntityRows = objEntityCol.Count;
                // If the Dynamic attribute is missing, GetAttribute returns an empty string and
                // the else branch reuses the existing rows.
                String strDynamic = xpSection.GetAttribute("Dynamic", xpSection.NamespaceURI);
                XPathNavigator xpDynamicTempRow = null;
                XPathNodeIterator xpDynamicTempItr = null;

                //delete old values
                if (strDynamic.ToLower().Equals("true"))
                {
                    // DeleteSelf invalidates the iterator, so the children are selected again
                    // after each deletion; the loop ends when the section has no element children
                    // left.
                    while (xpItrForm.MoveNext() == true)
                    {
                        xpItrForm.Current.DeleteSelf();
                        xpItrForm = xpSection.SelectChildren(XPathNodeType.Element);
                    }
                    // A dynamic section is rebuilt from one fresh copy of its template row, whose
                    // values CleanValuesInNewNode then clears.
                    xpSection.AppendChild((XPathNavigator)_htDynamicSectionToEmptyRowMapping[strSecName]);
                    CleanValuesInNewNode(xpSection);
                }
                else
                {
                    // Only the first existing row is blanked; any later rows in a non-dynamic
                    // section keep their old values.
                    if (xpItrForm.MoveNext() == true)
                        xpDynamicTempRow = xpItrForm.Current;

                    xpDynamicTempItr = xpDynamicTempRow.SelectChildren(XPathNodeType.Element);

                    while (xpDynamicTempItr.MoveNext() == true)
                        xpDynamicTempItr.Current.SetValue(String.Empty);
                }

                // Counts rows after the reset; for a dynamic section this is 1.
                int iInitialSecRows = xpSection.SelectChildren(XPathNodeType.Element).Count;
                strSubSection = xpSection.GetAttribute("SubSection", xpSection.NamespaceURI);
                strLinkAttribute = xpSection.GetAttribute("LinkAttribute", xpSection.NamespaceURI);

                String strEntityName= xpSection.GetAttribute("EntityName", xpSection.NamespaceURI);

                // Extra template rows are appended only when there are more entities than rows.
                // For example, with 3 entities and 1 initial row, i=0 uses the existing row and
                // i=1 and i=2 each append one row, giving 3 rows in all.
                for (int i = 0; i < iEntityRows; i++)
                {
                    XPathNodeIterator xpItrFormMain = xpSection.SelectChildren(XPathNodeType.Element);
                    if (i != 0)
                    {
                        if (iEntityRows - iInitialSecRows > 0)
                        {
                            if (i >= iInitialSecRows)
                            {
                                xpSection.AppendChild((XPathNavigator)_htDynamicSectionToEmptyRowMapping[strSecName]);
                                CleanValuesInNewNode(xpSection);
                            }
                        }
                    }

                    // Selected again so that a row just appended is visible; one MoveNext plus i
                    // more places the iterator on the zero-based i-th row.
                    xpItrFormMain = xpSection.SelectChildren(XPathNodeType.Element);
                    xpItrFormMain.MoveNext();

                    for (int p = 0; p < i; p++)
                    {
                        xpItrFormMain.MoveNext();
                    }
                    xpRow = xpItrFormMain.Current;

                    System.Xml.XPath.XPathNodeIterator xpItrRow = xpRow.SelectChildren(XPathNodeType.Element);
                    // The entity's attribute count, not the row's element count, sets how many
                    // elements are visited.
                    int iRowSubElements = objEntityCol[i].collection.Count;
                    System.Xml.XPath.XPathNavigator xpCurElement = null;
                    String strLinkValue = String.Empty;

                    for (int j = 0; j < iRowSubElements; j++)
                    {
                        xpItrRow.MoveNext();
                        xpCurElement = xpItrRow.Current;
                        
                        // The iterator has already advanced, so skipping here also skips attribute
                        // j; the sub-section element and that attribute are left unwritten.
                        if (xpCurElement.LocalName.Equals(strSubSection))
                            continue;

                        BusinessAttributeDataType typeAttrType = objEntityCol[i].collection[j].Type;
                        string strValue = string.Empty;

                        // Picklists write their display Name, except CreditHold, which gets "1"
                        // when the picklist Value is "true" in any letter case and "0" otherwise.
                        if (typeAttrType == BusinessAttributeDataType.Picklist)
                        {
                            PicklistType picklist = (PicklistType)objEntityCol[i].collection[j].Value;
                            if (xpCurElement.LocalName.Equals("CreditHold"))
                            {
                                if (picklist.Value.ToLower().Equals("true"))
                                    strValue = "1";
                                else
                                    strValue = "0";
                            }
                            else
                                strValue = picklist.Name;
                        }
                        else if (typeAttrType == BusinessAttributeDataType.Lookup)
                        {
                            // Lookups write their display Name, except MandatoryFK, which gets the
                            // lookup Value instead.
                            LookupType lkup = (LookupType)objEntityCol[i].collection[j].Value;
                            
                            if (xpCurElement.LocalName.Equals("MandatoryFK"))
                                strValue = lkup.Value;
                            else
                                strValue = lkup.Name;
                        }
                        else
                        {
                            // A null value leaves strValue as an empty string, so the element is
                            // cleared.
                            if (objEntityCol[i].collection[j].Value != null)
                                strValue = objEntityCol[i].collection[j].Value.ToString();
                        }

                        if (strValue != null)
                        {
                            // Dates are parsed again and written as a short date in the current
                            // culture; empty strings are skipped because they would not parse.
                            if (typeAttrType == BusinessAttributeDataType.Date && strValue.Length > 0)
                            {
                                strValue = Convert.ToDateTime(strValue).ToShortDateString();
                            }
                            xpCurElement.SetValue(strValue);
                        }
                        else
                            xpCurElement.SetValue(string.Empty);

                        if (xpCurElement.LocalName.Equals(strLinkAttribute))
                            strLinkValue = strValue;

                        // When the element has an OldValue attribute, it receives the same value,
                        // so the new value also becomes the baseline. MoveToParent puts the
                        // navigator back on the element before the next attribute move.
                        if (xpCurElement.MoveToAttribute("OldValue", xpCurElement.NamespaceURI) == true)
                        {
                            if (strValue != null)
                                xpCurElement.SetValue(strValue);
                            else
                                xpCurElement.SetValue(string.Empty);
                            xpCurElement.MoveToParent();
                        }
                        // Each row element is expected to have Type and Name attributes. The
                        // navigator goes to each attribute, writes it and returns to the element.
                        // Type is written only for non-empty values, so an empty value keeps the
                        // earlier Type.
                        xpCurElement.MoveToAttribute("Type", xpCurElement.NamespaceURI);
                        if (strValue != null)
                        {
                            if (strValue.Length > 0)
                                xpCurElement.SetValue(objEntityCol[i].collection[j].Type.ToString());
                        }
                        xpCurElement.MoveToParent();
                        xpCurElement.MoveToAttribute("Name", xpCurElement.NamespaceURI);
                        xpCurElement.SetValue(objEntityCol[i].collection[j].Attribute.ToString());
                        xpCurElement.MoveToParent();
                    }
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(strSecName + "\n" + exp.Message);
            }

        }


        /// <summary>
        /// Marks the parent of the changed node as changed by setting that parent's Dirty attribute
        /// to "true".
        /// </summary>
        private void SetDirtyAttribute(XmlEventArgs e)
        {
            System.Xml.XPath.XPathNavigator curNode = e.Site;

            if (curNode.MoveToParent() == true)
            {
                // After the move to the attribute, the first MoveToParent returns to the parent
                // element and the second goes up to the grandparent.
                curNode.MoveToAttribute("Dirty", curNode.NamespaceURI);
                curNode.InnerXml = "true";
                curNode.MoveToParent();
                curNode.MoveToParent();
            }
        }

        /// <summary>
        /// Sets FormCommited on the form root to "true", but only if the attribute already exists;
        /// otherwise nothing changes.
        /// </summary>
        private void SetFormCommited()
        {
            System.Xml.XPath.XPathNavigator xpForm = _xpNavigator.SelectSingleNode(FORMROOT, _xmlNsManager);
            if (xpForm.MoveToAttribute("FormCommited", xpForm.NamespaceURI) == true)
            {
                xpForm.SetValue("true");
                xpForm.MoveToParent();
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Write-only. btnSearch_Clicked reads the backing field after the multiple-customer dialog
        /// closes and stops the search if it is still empty.
        /// </summary>
        public string AccountID
        {
            set
            {
                _strAccountRowID = value;                
            }
        }

        /// <summary>
        /// Write-only setter for _fUpdateToCRM; nothing in this file reads it.
        /// </summary>
        public bool UpdateChanges
        {
            set
            {
                _fUpdateToCRM = value;
            }
        }

        #endregion

        #region Events Raised For Button Handling

        /// <summary>
        /// Finds active accounts whose name contains the search text and fills the form from one
        /// chosen account. It then fills its primary contact and the sections loaded by the
        /// Populate methods, and finally records the account ID and marks all sections clean.
        /// </summary>
        public void btnSearch_Clicked(object sender, Microsoft.Office.InfoPath.ClickedEventArgs e)
        {
            bool proceed = true;
            System.Xml.XPath.XPathNavigator xpFormNode = null;

            xpFormNode = _xpNavigator.SelectSingleNode(FORMROOT, _xmlNsManager);
            string filled = xpFormNode.GetAttribute("fFormFilled", xpFormNode.NamespaceURI);
            // fFormFilled is set once a search finishes, so every later search asks before
            // overwriting; Cancel stops the handler.
            if (filled.ToLower().Equals("true"))
            {
                //Form filled already
                DialogResult drRes = MessageBox.Show(Properties.Resources.FormFilledAlready, Properties.Resources.Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                if (drRes == DialogResult.OK)
                    proceed = true;
                else
                    proceed = false;
            }

            if (proceed)
            {  
                // Set before the form is rewritten in code. This handler does not reset it.
                _fSupressEventHandlers = true;

                //Now make the call to AX to populate the form
                //Make the call using the fetchxml
                String strFetchXmlMain = xpFormNode.GetAttribute("RootFetchXml", xpFormNode.NamespaceURI);


                // Declared without new and assigned field by field, so this is a value type. Each
                // ArrayList.Add boxes a copy, which lets the same variable be refilled for the
                // next condition.
                FetchXMLReplAttributes fetchXmlAtr;

                string strSearchString = _xpNavigator.SelectSingleNode(FORMROOT + "/my:txtAccountName", _xmlNsManager).Value;
                fetchXmlAtr.strCondition = "name";
                // Wraps the typed text for a contains match; for example, "cont" becomes "%cont%"
                // under the like operator.
                fetchXmlAtr.strCondtionValue = "%" + strSearchString + "%";
                fetchXmlAtr.strOperator = "like";

                ArrayList arrFetch = new ArrayList();
                arrFetch.Add(fetchXmlAtr);

                fetchXmlAtr.strCondition = "statecode";
                fetchXmlAtr.strCondtionValue = "Active";
                fetchXmlAtr.strOperator = "eq";
                arrFetch.Add(fetchXmlAtr);

                // Joins the root template from the RootFetchXml attribute with both conditions
                // (name like, statecode eq Active) for the account entity.
                String strFetchFinal = GenerateFetchXml("account", strFetchXmlMain, arrFetch);

                GenericBusinessEntityCollection objCustRows = new GenericBusinessEntityCollection();

                try
                {
                    // A failed query shows an error and leaves the form unchanged.
                    objCustRows = _businessConnector.RetrieveAllEntities("account", strFetchFinal);
                }
                catch (Exception exp)
                {
                    MessageBox.Show("Entity Name: account" + "\n" + Properties.Resources.ErrorInLogoff + "\n" + exp.Message, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
                if (objCustRows.Count == 0)
                {
                    MessageBox.Show(Properties.Resources.NoRecordFound, Properties.Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                else
                {
                    GenericBusinessEntity objRow = null;
                    // With several matches, the user picks one in a dialog, which gets this form
                    // and the combo-value table. The chosen ID is then looked for in every
                    // attribute value of every row.
                    if (objCustRows.Count > 1)
                    {
                        CFormMultipleCustomers objMul = new CFormMultipleCustomers();
                        objMul.Initialize(objCustRows, this, _htComboToValuesMapping);

                        objMul.ShowDialog();

                        if (_strAccountRowID.Length == 0)
                            return;

                        bool boolEntityFound = false;

                        foreach (GenericBusinessEntity tmpRow in objCustRows)
                        {
                            foreach (GenericBusinessAttribute tmpAttr in tmpRow.collection)
                            {
                                if (tmpAttr.Value != null && tmpAttr.Value.ToString().Equals(_strAccountRowID))
                                {
                                    objRow = tmpRow;
                                    boolEntityFound = true;
                                    break;
                                }
                                if (boolEntityFound)
                                {
                                    break;
                                }
                            }
                        }

                        // The collection is narrowed to the chosen row so that later code can read
                        // index 0.
                        objCustRows.Clear();
                        objCustRows.Add(objRow);
                    }
                    else
                    {
                        // With one match, the accountid attribute (name matched in any letter
                        // case) supplies the ID stored later in CustomerAccountID.
                        objRow = objCustRows[0];
                        //Select the parent ID from the 0th Record (if any), since that needs to be the ID that is shown in form..
                        foreach (GenericBusinessAttribute tmpAttr in objRow.collection)
                        {
                            if (tmpAttr.Attribute.ToLower().Equals("accountid"))
                            {
                                _strAccountRowID = tmpAttr.Value.ToString();
                            }
                        }
                    }
                    // xpFormNode moves down onto the Empty attribute of SecGeneralProfile here; it
                    // is selected again before its next use.
                    if (objCustRows.Count > 0)
                    {
                        //Set the section Empty field to false
                        if (xpFormNode.MoveToChild("SecGeneralProfile", xpFormNode.NamespaceURI))
                            if (xpFormNode.MoveToAttribute("Empty", xpFormNode.NamespaceURI))
                                xpFormNode.SetValue("false");
                    }
                    else
                    {
                        if (xpFormNode.MoveToChild("SecGeneralProfile", xpFormNode.NamespaceURI))
                            if (xpFormNode.MoveToAttribute("Empty", xpFormNode.NamespaceURI))
                                xpFormNode.SetValue("true");
                    }

                    //Populate the form with the customer values coming in from the AX?
                    _xpNavigator.SelectSingleNode(FORMROOT + "/my:txtAccountName", _xmlNsManager).SetValue(objCustRows[0].collection[0].Value.ToString());

                    PopulateFormSection("/my:SecGeneralProfile", objCustRows);

                    //Populate the form
                    xpFormNode = _xpNavigator.SelectSingleNode("my:myFields/my:SecPrimaryContact", _xmlNsManager);
                    strFetchXmlMain = xpFormNode.GetAttribute("FetchXml", xpFormNode.NamespaceURI);

                    String strEntityName = xpFormNode.GetAttribute("EntityName", xpFormNode.NamespaceURI);

                    _PrimaryContactId = string.Empty;
                    // A lookup-typed primarycontactid gives its Value (the key); any other type is
                    // turned into a string.
                    foreach (GenericBusinessAttribute tmpAttr in objRow.collection)
                    {
                        if (tmpAttr.Attribute.ToLower().Equals("primarycontactid"))
                        {
                            if (tmpAttr.Type== BusinessAttributeDataType.Lookup)
                                _PrimaryContactId = ((LookupType)tmpAttr.Value).Value;
                            else
                                _PrimaryContactId = tmpAttr.Value.ToString();
                            break;
                        }
                    }

                    GenericBusinessEntityCollection objContactRows = new GenericBusinessEntityCollection();
                    // With no contact ID, the section is marked Empty and the collection stays
                    // empty.
                    if (_PrimaryContactId.Length > 0)
                    {
                        fetchXmlAtr.strCondition = "contactid";
                        fetchXmlAtr.strCondtionValue = _PrimaryContactId;
                        fetchXmlAtr.strOperator = "eq";

                        arrFetch.Clear();
                        arrFetch.Add(fetchXmlAtr);

                        strFetchFinal = GenerateFetchXml(strEntityName, strFetchXmlMain, arrFetch);


                        try
                        {
                            objContactRows = _businessConnector.RetrieveAllEntities(strEntityName, strFetchFinal);
                        }
                        catch (Exception exp)
                        {
                            MessageBox.Show("Entity Name: " + strEntityName + "\n" + Properties.Resources.ErrorInLogoff + "\n" + exp.Message, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return;
                        }
                        if (objContactRows.Count > 0)
                        {
                            //Set the section Empty field to false
                            if (xpFormNode.MoveToAttribute("Empty", xpFormNode.NamespaceURI))
                                xpFormNode.SetValue("false");
                        }
                    }
                    else
                    {
                        if (xpFormNode.MoveToAttribute("Empty", xpFormNode.NamespaceURI))
                            xpFormNode.SetValue("true");
                    }

                    // With an empty collection, PopulateFormSection only resets the section's rows
                    // and fills nothing.
                    if (objContactRows != null)
                    {
                        PopulateFormSection("/my:SecPrimaryContact", objContactRows);
                    }

                    // The remaining sections are filled from the current account; COUNT is passed
                    // to the methods that take a count.
                    PopulatePreviousMeetingNotes();
                    PopulateOrders();
                    PopulateQuotes();
                    PopulateOpportunities();
                    PopulateRecentWins(COUNT);
                    PopulateRecentLosses(COUNT);
                    PopulateServiceSummary();
                    PopulateClosedServiceSummary(COUNT);
                    PopulateActivities(COUNT);

                    //Make the form filled
                    xpFormNode = _xpNavigator.SelectSingleNode(FORMROOT, _xmlNsManager);
                    // Marks the form as filled so that the next search asks for confirmation
                    // first.
                    xpFormNode.MoveToAttribute("fFormFilled", xpFormNode.NamespaceURI);
                    xpFormNode.SetValue("true");

                    //Make all the sections clean
                    SetAllSectionsNotDirty();

                    //Clear out the Current Meeting Notes section
                    ClearCurrentMeetingNotes();

                    //Put the account ID
                    xpFormNode = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:CustomerAccountID", _xmlNsManager);
                    // Stores the chosen account ID in the form variables; _strBusRelAccountNum is
                    // not set in this file.
                    xpFormNode.SetValue(_strAccountRowID);

                    //Put the BusinessRelationAccountNumber
                    xpFormNode = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:BusinessRelationAccountId", _xmlNsManager);
                    xpFormNode.SetValue(_strBusRelAccountNum);

                    SetAllSectionsNotDirty();
                }
            }
        }

        /// <summary>
        /// Switches the CRM connection according to the ButtonLogin caption. "Connect to CRM" (any
        /// letter case) creates and initializes the connector, sets LoggedOn, changes the caption
        /// to "Work Offline" and loads the combo and picklist values. Any other caption goes
        /// offline and disposes the connector.
        /// </summary>
        public void btnSave_Clicked(object sender, Microsoft.Office.InfoPath.ClickedEventArgs e)
        {
            string loggedOn = string.Empty;
            System.Xml.XPath.XPathNavigator xpFormVariables = _xpNavigator.SelectSingleNode("my:myFields/my:FormVariables", _xmlNsManager);
            if (xpFormVariables.MoveToAttribute("LoggedOn", xpFormVariables.NamespaceURI) == true)
            {
                loggedOn = xpFormVariables.Value;
                xpFormVariables.MoveToParent();
            }
            System.Xml.XPath.XPathNavigator objLogin = _xpNavigator.SelectSingleNode("my:myFields/my:FormVariables/my:ButtonLogin", _xmlNsManager);
            // objLogin stays on the ButtonCaption attribute, so the later SetValue calls change
            // the caption and not the element.
            objLogin.MoveToAttribute("ButtonCaption", objLogin.NamespaceURI);
            string btnCaption = objLogin.Value;

            //Business Connector Login
            try
            {
                if (btnCaption.ToLower().Equals("connect to crm"))
                {
                    _businessConnector = new GenericBusinessConnector();

                    _businessConnector.Initialize(GetServerName());

                    // LoggedOn and _fFormOnLine are set only if the LoggedOn attribute exists.
                    if (xpFormVariables.MoveToAttribute("LoggedOn", xpFormVariables.NamespaceURI) == true)
                    {
                        xpFormVariables.SetValue("true");
                        _fFormOnLine = true;
                        xpFormVariables.MoveToParent();
                    }
                    objLogin.SetValue("Work Offline");


                    PopulateComboBoxFields();
                    PopulatePickListFields();




                }
                else
                {
                    _fFormOnLine = false;
                    objLogin.SetValue("Connect To CRM");
                    if (xpFormVariables.MoveToAttribute("LoggedOn", xpFormVariables.NamespaceURI) == true)
                    {
                        xpFormVariables.SetValue("false");
                        xpFormVariables.MoveToParent();
                    }
                    try
                    {
                        // A dispose error is reported, but the form stays in its offline state.
                        _businessConnector.Dispose();
                    }
                    catch (Exception exp)
                    {
                        MessageBox.Show(Properties.Resources.ErrorInLogoff + "\n" + exp.Message,
                                            Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while connecting or loading lists puts the form back in its offline
                // state before the error is shown.
                _fFormOnLine = false;
                objLogin.SetValue("Connect To CRM");
                if (xpFormVariables.MoveToAttribute("LoggedOn", xpFormVariables.NamespaceURI) == true)
                {
                    xpFormVariables.SetValue("false");
                    xpFormVariables.MoveToParent();
                }
                MessageBox.Show(Properties.Resources.AXConnectionError, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        public void txtAccountName_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo == true)
            {
            }
        }

        /// <summary>
        /// Each Add button appends its section's template row from the same table
        /// PopulateFormSection uses, keyed by the slash-led section path; unlike
        /// PopulateFormSection, these handlers do not call CleanValuesInNewNode.
        /// </summary>
        public void btnOSActiveAdd_Clicked(object sender, Microsoft.Office.InfoPath.ClickedEventArgs e)
        {

            System.Xml.XPath.XPathNavigator xpSection = _xpNavigator.SelectSingleNode("my:myFields/my:SecQuotationsActive", _xmlNsManager);

            xpSection.AppendChild((XPathNavigator)_htDynamicSectionToEmptyRowMapping["/my:SecQuotationsActive"]);
        }

        public void btnRASAdd_Clicked(object sender, Microsoft.Office.InfoPath.ClickedEventArgs e)
        {

            System.Xml.XPath.XPathNavigator xpSection = _xpNavigator.SelectSingleNode("my:myFields/my:SecRecentActivitySummary", _xmlNsManager);

            xpSection.AppendChild((XPathNavigator)_htDynamicSectionToEmptyRowMapping["/my:SecRecentActivitySummary"]);
        }

        public void btnRPSAdd_Clicked(object sender, Microsoft.Office.InfoPath.ClickedEventArgs e)
        {

            System.Xml.XPath.XPathNavigator xpSection = _xpNavigator.SelectSingleNode("my:myFields/my:SecRecentPaymentSummary", _xmlNsManager);

            xpSection.AppendChild((XPathNavigator)_htDynamicSectionToEmptyRowMapping["/my:SecRecentPaymentSummary"]);
        }
        #endregion
    }
}
