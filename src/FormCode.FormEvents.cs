/*
 * Handles the Customer Journal form's button clicks and field-change events, and sends edited rows
 * through _businessConnector. The commit button walks every name in _sectionsList. The
 * meeting-notes and active-opportunities sections go to their own methods. Each other section is
 * read row by row, and only rows whose Dirty attribute reads "true" become a GenericBusinessEntity
 * of changed fields, which is then created when RowID is "new" or updated otherwise. The nodes
 * that were sent are remembered, so that after the commit their OldValue attributes can be brought
 * up to the committed value. Many change handlers pass their event to SetDirtyAttribute, toggle
 * buttons hand a FormVariables node to ToggelSection, and the add buttons append a row marked
 * "new" for the next commit to create.
 */
namespace CRMCustomerJournal
{
    using System;
    using System.Xml;
    using System.Windows.Forms;
    using System.Xml.XPath;
    using System.Collections;
    using BusinessConnector;

    public sealed partial class FormCode : Microsoft.Office.InfoPath.XmlFormHostItem
    {
        #region Constants
        #endregion

        #region Form Events
        /// <summary>
        /// The commit runs only when four checks pass in order: the form is online, a customer
        /// account is loaded, FormValidationsCheck returns true, and _fUpdateToCRM is true after
        /// ShowChangeSummary. A failure on one row is caught, reported and recorded in
        /// _fErrorInCommit, and the walk then goes on to the next row. A single click can therefore
        /// leave some rows created or updated and others not.
        /// </summary>
        public void btnCommit_Clicked(object sender, Microsoft.Office.InfoPath.ClickedEventArgs e)
        {
            #region Variable Declarations
            System.Xml.XPath.XPathNavigator xpSection = null;
            System.Xml.XPath.XPathNodeIterator xpItrSection = null;
            String strDirty = String.Empty;
            String strRowID = String.Empty;
            String strSectionName = String.Empty;
            String sReplecementAttribute = String.Empty;
            // Starts true and is cleared by any caught row error. Together with fNoChangesInForm
            // it decides whether the summary message and the OldValue refresh run at the end.
            bool fCommitYesCanceled = true;
            // Stays true until a Dirty row is found or an opportunity or note flag is set. If it
            // is still true at the end, the "no changes" warning is shown instead of the commit
            // summary.
            bool fNoChangesInForm = true;
            String strReturnCode = String.Empty;
            #endregion

            ////check if Form is on line
            if (_fFormOnLine)
            {
                #region check if form is populated
                System.Xml.XPath.XPathNavigator xpNodeCustAcc = this._xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:CustomerAccountID", this._xmlNsManager);
                // An empty CustomerAccountID means no customer has been loaded. Returning here
                // also skips the _fErrorInCommit reset at the end of the method.
                if (xpNodeCustAcc.Value.Length == 0)
                {
                    MessageBox.Show(CRMCustomerJournal.Properties.Resources.FormNotPopulated, CRMCustomerJournal.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                #endregion
                // Validation runs first, then ShowChangeSummary, and only then is _fUpdateToCRM
                // read. Whatever that call leaves in the flag decides whether anything is sent at
                // all.
                if (FormValidationsCheck())
                {
                    ShowChangeSummary();
                    if (_fUpdateToCRM)
                    {
                        #region variable Declarations
                        // Holds clones of every node that went into an attribute collection during
                        // this commit. After the commit they are used to copy each node's current
                        // value into its OldValue attribute. The entries added for a row that
                        // throws are removed again in the catch block.
                        System.Collections.ArrayList arlstOldinfo = new System.Collections.ArrayList();
                        System.Xml.XPath.XPathNavigator xpSec = null;
                        String sEntityName, sFieldName, sType, sOldValue, sValue;
                        GenericBusinessEntityCollection gbec = null;
                        bool fPopulateServiceSummary = false;
                        GenericBusinessEntity gbe = null;
                        System.Xml.XPath.XPathNodeIterator xpNodeItr = null;
                        System.Xml.XPath.XPathNavigator xpNode = null;
                        String[] separator = null;
                        String[] arrayReplecementAttributes = null;
                        String sReplNode = null;
                        System.Xml.XPath.XPathNavigator xpSecCustomer = null;
                        GenericBusinessAttributeCollection gbaAttributes = null;
                        String sNewKey = String.Empty;
                        String sComboKey = String.Empty;
                        GenericBusinessAttribute gba = null;
                        String sAttribName;
                        BusinessConnector.BusinessAttributeDataType businessAttributeDataType = BusinessAttributeDataType.Text;
                        System.Collections.Hashtable htreturn = null;
                        string sKey;
                        String sCommitMessage = String.Empty;
                        #endregion
                        #region Section List iterator for processing fields
                        ////For Each item in list get row wise data from form.
                        foreach (String sectionName in _sectionsList)
                        {
                            #region Commit Current Meetings in Customer Journal
                            // These two sections have their own create and update logic, so
                            // continue skips the generic row walk below for them.
                            if (sectionName.Equals("/my:SecCurrentMeetingNotes"))
                            {
                                this.CreateAndUpdateRecentMeetingNotes("/my:SecCurrentMeetingNotes");
                                continue;
                            }
                            #endregion
                            #region Commit Opportunities in Customer Journal
                            if (sectionName.Equals("/my:SectionOpportunitiesActive"))
                            {
                                this.CreateAndUpdateOpportunities("/my:SectionOpportunitiesActive");
                                continue;
                            }
                            #endregion
                            #region Commit Generic Sections
                            // FORMROOT plus the section name gives the section element, and three
                            // of its attributes drive the walk. ReplecementAttribute lists child
                            // names to back-fill. SectionName is used in error messages and in the
                            // Service Summary check. EntityName names the connector entity passed
                            // to CreateEntity and UpdateEntity.
                            xpSection = this._xpNavigator.SelectSingleNode(FORMROOT + sectionName, this._xmlNsManager);
                            sReplecementAttribute = String.Empty;
                            // The attribute is looked up in the element's own namespace.
                            // MoveToParent puts the navigator back on the section element, so the
                            // GetAttribute and SelectChildren calls that follow read the section
                            // and not the attribute.
                            if (xpSection.MoveToAttribute("ReplecementAttribute", xpSection.NamespaceURI))
                            {
                                sReplecementAttribute = xpSection.Value;
                                xpSection.MoveToParent();
                            }
                            strSectionName = xpSection.GetAttribute("SectionName", xpSection.NamespaceURI);
                            // Each element child of the section is one row, and each row maps to
                            // one entity.
                            xpItrSection = xpSection.SelectChildren(XPathNodeType.Element);
                            xpSec = null;
                            sFieldName = String.Empty;
                            sType = String.Empty;
                            sOldValue = String.Empty;
                            sValue = String.Empty;
                            sEntityName = xpSection.GetAttribute("EntityName", xpSection.NamespaceURI);
                            // gbec and fPopulateServiceSummary are reset for each section. The
                            // flag becomes true only when a row of the "Service Summary" section
                            // is created.
                            gbec = new GenericBusinessEntityCollection();
                            fPopulateServiceSummary = false;
                            /// iterate for each entity in section
                            while (xpItrSection.MoveNext())
                            {
                                #region Iteration of fields in section
                                // Reset for each row, so the back-fill before creation cannot
                                // reuse the id returned for an earlier row.
                                strReturnCode = String.Empty;
                                xpSec = xpItrSection.Current;
                                // GetAttribute returns an empty string when the attribute is
                                // absent, so rows without Dirty are skipped just like rows marked
                                // "false". The comparison is case-insensitive, so "True" also
                                // counts.
                                strDirty = xpSec.GetAttribute("Dirty", xpSec.NamespaceURI);
                                gbe = null;
                                xpNodeItr = null;
                                xpNode = null;
                                // Snapshot of the old-info count, so that a failing row can drop
                                // exactly the entries it added.
                                int iOldInfoCount = arlstOldinfo.Count;
                                try
                                {
                                    // for all the child's with attribute Dirty = true.
                                    if (strDirty.ToLower().Equals("true"))
                                    {
                                        #region nodes Iteration for each entity
                                        fNoChangesInForm = false;
                                        #region Commit replacement attributes
                                        // Back-fill before the entity is built: each listed child
                                        // that is still empty is filled, so it is sent with the
                                        // row. Splitting with RemoveEmptyEntries turns "A;;B;"
                                        // into just A and B.
                                        if (sReplecementAttribute.Length > 0)
                                        {
                                            separator = new String[] { ";" };
                                            arrayReplecementAttributes = sReplecementAttribute.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                                            foreach (String replecementFields in arrayReplecementAttributes)
                                            {
                                                sReplNode = replecementFields;
                                                // When the child is missing, MoveToChild leaves the
                                                // navigator on the row, so unknown names are
                                                // ignored. On success, MoveToParent below returns
                                                // the navigator to the row before the next name.
                                                if (xpSec.MoveToChild(sReplNode, xpSec.NamespaceURI))
                                                {
                                                    switch (xpSec.LocalName.ToLower())
                                                    {
                                                        // An empty business relation id takes
                                                        // FormVariables/BusinessRelationAccountId, and an
                                                        // empty customer account takes
                                                        // FormVariables/CustomerAccountID. Values already
                                                        // present are never overwritten.
                                                        case "businessrelationid":
                                                            if (xpSec.Value.Length == 0)
                                                            {
                                                                xpSecCustomer = this._xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:BusinessRelationAccountId", this._xmlNsManager);
                                                                xpSec.SetValue(xpSecCustomer.Value);
                                                            }
                                                            break;
                                                        case "customeraccount":
                                                            if (xpSec.Value.Length == 0)
                                                            {
                                                                xpSecCustomer = this._xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:CustomerAccountID", this._xmlNsManager);
                                                                xpSec.SetValue(xpSecCustomer.Value);
                                                            }
                                                            break;
                                                        // strReturnCode was reset to empty for this row, so
                                                        // at this stage other listed children stay empty.
                                                        // They are filled by the second pass after
                                                        // CreateEntity returns an id.
                                                        default:
                                                            if (xpSec.Value.Length == 0)
                                                                xpSec.SetValue(strReturnCode);
                                                            break;
                                                    }
                                                    xpSec.MoveToParent();
                                                }
                                                //iterate here on replecenment nodes and commit value from attribute to these fields.
                                            }
                                        }
                                        #endregion
                                        ///iterate on each entity's fields
                                        gbaAttributes = new GenericBusinessAttributeCollection();
                                        // for each entity create collection of node to get data
                                        xpNodeItr = xpSec.SelectChildren(XPathNodeType.Element);
                                        sNewKey = String.Empty;
                                        // The MappingChild attribute on RowID names a sibling that
                                        // acts as the row's key, and that sibling is left out of
                                        // the changed fields below. sNewKey stays empty when RowID
                                        // or the attribute is missing.
                                        if (xpSec.MoveToChild("RowID", xpSec.NamespaceURI))
                                        {
                                            sNewKey = xpSec.GetAttribute("MappingChild", xpSec.NamespaceURI);
                                            xpSec.MoveToParent();
                                        }
                                        while (xpNodeItr.MoveNext())
                                        {
                                            xpNode = xpNodeItr.Current;
                                            sAttribName = xpNode.GetAttribute("Name", xpNode.NamespaceURI);
                                            sType = xpNode.GetAttribute("Type", xpNode.NamespaceURI);
                                            sOldValue = xpNode.GetAttribute("OldValue", xpNode.NamespaceURI);
                                            sValue = xpNode.Value;
                                            // A node is left out when its value equals its
                                            // OldValue, or when it is RowID or the key named by
                                            // MappingChild. MandatoryFK is never left out, so it
                                            // is sent even when unchanged. The value of RowID is
                                            // kept in strRowID to choose between create and
                                            // update.
                                            if ((sOldValue.Equals(sValue) || xpNode.LocalName.Equals("RowID") || xpNode.LocalName.Equals(sNewKey)) && !xpNode.LocalName.Equals("MandatoryFK"))
                                            {
                                                if (xpNode.LocalName.Equals("RowID"))
                                                {
                                                    strRowID = xpNode.Value;
                                                }
                                                continue;
                                            }
                                            // The Type attribute chooses the connector data type.
                                            // Nodes with no Type are not entity fields and are
                                            // skipped. Names that are not recognised map to
                                            // Unknown.
                                            switch (sType.ToLower())
                                            {
                                                case "":
                                                    continue;
                                                case "string":
                                                    businessAttributeDataType = BusinessAttributeDataType.Text;
                                                    break;
                                                case "int32":
                                                    businessAttributeDataType = BusinessAttributeDataType.Integer;
                                                    break;
                                                case "int64":
                                                    businessAttributeDataType = BusinessAttributeDataType.Container;
                                                    break;
                                                case "datetime":
                                                    businessAttributeDataType = BusinessAttributeDataType.DateTime;
                                                    break;
                                                case "double":
                                                    businessAttributeDataType = BusinessAttributeDataType.Decimal;
                                                    break;
                                                case "guid":
                                                    businessAttributeDataType = BusinessAttributeDataType.Guid;
                                                    break;
                                                case "picklist":
                                                    businessAttributeDataType = BusinessAttributeDataType.Picklist;
                                                    break;
                                                case "lookup":
                                                    businessAttributeDataType = BusinessAttributeDataType.Lookup;
                                                    break;
                                                default:
                                                    businessAttributeDataType = BusinessAttributeDataType.Unknown;
                                                    break;
                                            }
                                            gba = null;
                                            if (xpNode.Name.ToLower().Equals("my:rowid"))
                                            {
                                                strRowID = xpNode.Value;
                                            }
                                            else
                                            {
                                                //For each valid node 
                                                arlstOldinfo.Add(xpNode.Clone());
                                                if (businessAttributeDataType == BusinessAttributeDataType.Lookup)
                                                {
                                                    // Lookup values are reverse-mapped. The table named
                                                    // by MapToCombo maps keys to display text, and the
                                                    // first key whose text equals the field value is
                                                    // used: with {"7" → "Retail"}, the value "Retail"
                                                    // gives key "7". With no table or no match, the key
                                                    // stays empty. Hashtable order is not defined, so a
                                                    // display text listed under two keys can resolve to
                                                    // either one.
                                                    sKey = xpNode.GetAttribute("MapToCombo", xpNode.NamespaceURI);
                                                    sComboKey = String.Empty;
                                                    if (_htComboToValuesMapping[sKey] != null)
                                                    {
                                                        htreturn = (System.Collections.Hashtable)_htComboToValuesMapping[sKey];
                                                        foreach (Object objKey in htreturn.Keys)
                                                        {
                                                            sKey = (String)objKey;
                                                            if (htreturn[sKey].ToString().Equals(sValue))
                                                            {
                                                                sComboKey = sKey;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    BusinessConnector.LookupType LookupType = new BusinessConnector.LookupType();
                                                    // The add-service button copies the raw
                                                    // CustomerAccountID into MandatoryFK, and here that
                                                    // value is sent as the lookup Value. Other lookups
                                                    // send the display text as Name and the key found
                                                    // above as Value.
                                                    if (xpNode.LocalName.Equals("MandatoryFK"))
                                                    {
                                                        LookupType.Value = sValue;
                                                    }
                                                    else
                                                    {
                                                        LookupType.Name = sValue;
                                                        LookupType.Value = sComboKey;
                                                    }
                                                    gba = new GenericBusinessAttribute(sAttribName, LookupType);
                                                }
                                                else if (businessAttributeDataType == BusinessAttributeDataType.Picklist)
                                                {
                                                    sKey = xpNode.GetAttribute("MapToCombo", xpNode.NamespaceURI);
                                                    sComboKey = String.Empty;
                                                    // CreditHold is mapped without a table: "1" becomes
                                                    // key "1" named "Yes", and any other value becomes
                                                    // key "0" named "No". Other picklists are
                                                    // reverse-mapped through
                                                    // _htComboToPickListValuesMapping the same way
                                                    // lookups are.
                                                    if (xpNode.LocalName.Equals("CreditHold"))
                                                    {
                                                        if (xpNode.Value.Equals("1"))
                                                        {
                                                            sComboKey = "1";
                                                            sValue = "Yes";
                                                        }
                                                        else
                                                        {
                                                            sComboKey = "0";
                                                            sValue = "No";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (_htComboToPickListValuesMapping[sKey] != null)
                                                        {
                                                            htreturn = (System.Collections.Hashtable)_htComboToPickListValuesMapping[sKey];
                                                            foreach (Object objKey in htreturn.Keys)
                                                            {
                                                                sKey = (String)objKey;
                                                                if (htreturn[sKey].ToString().Equals(sValue))
                                                                {
                                                                    sComboKey = sKey;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    BusinessConnector.PicklistType picklisttype = new BusinessConnector.PicklistType();
                                                    picklisttype.Name = sValue;
                                                    picklisttype.Value = sComboKey;
                                                    gba = new GenericBusinessAttribute(sAttribName, businessAttributeDataType, picklisttype);
                                                }
                                                else
                                                    gba = new GenericBusinessAttribute(sAttribName, businessAttributeDataType, sValue);
                                                gbaAttributes.Add(gba);
                                            }
                                        }
                                        // strRowID holds the RowID read from this row's fields,
                                        // either "new" or an existing record id, and that gives
                                        // the entity its identity for the connector.
                                        gbe = new GenericBusinessEntity(strRowID, gbaAttributes);
                                        #endregion
                                        #region create, retrieve and update entities (Commit)
                                        // "new" is the marker the add buttons write into RowID.
                                        // Any other value is treated as an existing record and
                                        // updated.
                                        if (strRowID.Equals("new"))
                                        {
                                            #region create entity
                                            // The string returned by CreateEntity is written back
                                            // into RowID, so a later commit updates this record
                                            // instead of creating it a second time.
                                            strReturnCode = _businessConnector.CreateEntity(gbe, sEntityName);
                                            if (strSectionName.Equals("Service Summary"))
                                                fPopulateServiceSummary = true;
                                            if (xpSec.MoveToChild("RowID", xpSec.NamespaceURI))
                                            {
                                                xpSec.SetValue(strReturnCode);
                                                xpSec.MoveToParent();
                                            }
                                            // Second back-fill pass: strReturnCode now holds the
                                            // new id. Listed children other than the two account
                                            // names that are still empty receive it, and the
                                            // account names are filled again only if still blank.
                                            if (sReplecementAttribute.Length > 0)
                                            {
                                                separator = new String[] { ";" };
                                                arrayReplecementAttributes = sReplecementAttribute.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                                                foreach (String replecementFields in arrayReplecementAttributes)
                                                {
                                                    sReplNode = replecementFields;
                                                    if (xpSec.MoveToChild(sReplNode, xpSec.NamespaceURI))
                                                    {
                                                        switch (xpSec.LocalName.ToLower())
                                                        {
                                                            case "businessrelationid":
                                                                if (xpSec.Value.Length == 0)
                                                                {
                                                                    xpSecCustomer = this._xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:BusinessRelationAccountId", this._xmlNsManager);
                                                                    xpSec.SetValue(xpSecCustomer.Value);
                                                                }
                                                                break;
                                                            case "customeraccount":
                                                                if (xpSec.Value.Length == 0)
                                                                {
                                                                    xpSecCustomer = this._xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:CustomerAccountID", this._xmlNsManager);
                                                                    xpSec.SetValue(xpSecCustomer.Value);
                                                                }
                                                                break;
                                                            default:
                                                                if (xpSec.Value.Length == 0)
                                                                    xpSec.SetValue(strReturnCode);
                                                                break;
                                                        }
                                                        xpSec.MoveToParent();
                                                    }
                                                    //iterate here on replecenment nodes and commit value from attribute to these fields.
                                                }
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            // The update carries only the changed attributes
                                            // collected above, plus MandatoryFK when the row has
                                            // one.
                                            _businessConnector.UpdateEntity(gbe, sEntityName);
                                        }
                                        #endregion
                                    }
                                }
                                catch (Exception)
                                {
                                    // A row failure marks the whole commit as errored. That later
                                    // skips SetAllSectionsNotDirty and SetFormCommited, and it
                                    // suppresses the summary unless an opportunity or note flag is
                                    // set.
                                    _fErrorInCommit = true;
                                    fCommitYesCanceled = false;
                                    arlstOldinfo.RemoveRange(iOldInfoCount, arlstOldinfo.Count - iOldInfoCount);
                                    MessageBox.Show("Error in Section: " + strSectionName + "\n" + CRMCustomerJournal.Properties.Resources.updateCommitError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                #region Finalization on each Entity final commit
                                // gbe is non-null only for Dirty rows that got as far as building
                                // the entity, including rows whose create or update then threw.
                                if (gbe != null)
                                    gbec.Add(gbe);
                                #endregion
                                #endregion

                            }
                            // Runs once per section, after all of its rows, and only when a
                            // Service Summary row was created.
                            if (fPopulateServiceSummary)
                                PopulateServiceSummary();
                            #endregion
                        }
                        #endregion

                        // Opportunity, opportunity-line and note changes are committed by their
                        // own methods. These flags count them as changes and set
                        // fCommitYesCanceled back to true, even after a row error.
                        if (_fOpportunityModified || _fOpportunityLineModified || _fNewNoteCreated)
                        {
                            fNoChangesInForm = false;
                            fCommitYesCanceled = true;
                        }
                        if (fNoChangesInForm)
                            MessageBox.Show(CRMCustomerJournal.Properties.Resources.NochangesInForm, "Message", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        #region Final processing after commit process, update status messages and change form for not dirty
                        // The summary appears only when something changed and fCommitYesCanceled
                        // is still true. It appends CommitError with a warning icon when
                        // _fErrorInCommit is set, and otherwise a full stop with an information
                        // icon.
                        if (fCommitYesCanceled && !fNoChangesInForm)
                        {
                            sCommitMessage = String.Empty;
                            if (_fErrorInCommit)
                            {
                                sCommitMessage = CRMCustomerJournal.Properties.Resources.CommitError;
                                MessageBox.Show(CRMCustomerJournal.Properties.Resources.DataCommitedToAx + sCommitMessage, "Message", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            else
                            {
                                sCommitMessage = ".";
                                MessageBox.Show(CRMCustomerJournal.Properties.Resources.DataCommitedToAx + sCommitMessage, "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            /// set all fields which are mapped to Old value of fields with the current commit fields.
                            foreach (System.Xml.XPath.XPathNavigator oldNodes in arlstOldinfo)
                            {
                                // Each remembered node's current value is copied into its OldValue
                                // attribute, so the next commit compares against what was just
                                // sent and skips the node unless it is edited again. MandatoryFK
                                // is passed over. MoveToParent returns the clone from the
                                // attribute to its element.
                                sFieldName = oldNodes.LocalName;
                                if (!sFieldName.Equals("MandatoryFK"))
                                {
                                    sValue = oldNodes.Value;
                                    if (oldNodes.MoveToAttribute("OldValue", oldNodes.NamespaceURI))
                                    {
                                        oldNodes.SetValue(sValue);
                                        oldNodes.MoveToParent();
                                    }
                                }
                            }
                        }
                        #endregion
                        #region Final updates for Dirty boolean in form
                        // Only a commit with no caught error clears Dirty across the sections and
                        // marks the form committed. Otherwise the Dirty rows remain for another
                        // attempt.
                        if (!_fErrorInCommit)
                        {
                            this.SetAllSectionsNotDirty();
                            SetFormCommited();
                        }
                        #endregion
                        // The per-commit flags are cleared, so the next click must set
                        // _fUpdateToCRM again.
                        _fUpdateToCRM = false;
                        _fOpportunityLineModified = false;
                        _fOpportunityModified = false;
                        _fNewNoteCreated = false;
                    }
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(CRMCustomerJournal.Properties.Resources.FormOffLine, CRMCustomerJournal.Properties.Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // Runs on every path except the early return for a form with no customer loaded.
            _fErrorInCommit = false;
        }

        /// <summary>
        /// Only an empty UndoRedo check runs here, and SetDirtyAttribute is not called. The commit
        /// handler sends only rows whose Dirty attribute reads "true".
        /// </summary>
        public void GPName_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// Passes the change event to SetDirtyAttribute before an UndoRedo branch that has no
        /// statements.
        /// </summary>
        public void GPCustGroup_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void GPCustCategory_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void GPAddress_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void GPWebSite_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// The contact fields are handled the same way: the event goes to SetDirtyAttribute, and
        /// the UndoRedo branch adds nothing.
        /// </summary>
        public void PCName_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void PCAddress_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void PCBusPhone_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void PCMobPhone_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void PCFax_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void PCPager_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void PCEmail_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// The sales fields are passed to SetDirtyAttribute in the same way.
        /// </summary>
        public void SPMiscChargesevied_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void SPDefaultWarehouse_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void SPTotalDiscount_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// The payment fields are passed to SetDirtyAttribute in the same way.
        /// </summary>
        public void PPTermsOfPayment_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void PPMethodOfPayment_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void PPPaymentSchedule_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void PPCashDiscount_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void PPBankAccNo_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void PPCreditLimit_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// Notes edits are passed to SetDirtyAttribute like the fields above.
        /// </summary>
        public void PmNotes_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void OSActiveDesc_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void OCActiveCloseProb_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// Unlike the description and close-probability handlers above, this handler does not call
        /// SetDirtyAttribute.
        /// </summary>
        public void OSActiveValue_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// The OSRW and OSRL handlers below only run an empty UndoRedo check.
        /// </summary>
        public void OSRWDesc_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void OSRWValue_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void OSRLDesc_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void OSRLValue_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// The RAS activity fields pass their event to SetDirtyAttribute, except RASPurpose below.
        /// </summary>
        public void RASActivityType_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void RASDate_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void RASTime_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void RASOwner_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void RASPriority_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// RASPurpose does not call SetDirtyAttribute, while the other RAS fields above do.
        /// </summary>
        public void RASPurpose_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// The RPS handlers below only run an empty UndoRedo check.
        /// </summary>
        public void RPSDate_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void RPSVoucher_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void RPSAmount_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void RPSCurrency_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void RPSDescription_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// The RSOSActive handlers do not call SetDirtyAttribute, except the one for delivery mode.
        /// </summary>
        public void RSOSActiveDatecreated_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void RSOSActiveName_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void RSOSActiveStatus_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void RSOSActiveDeadline_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void RSOSActiveTotalValue_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void RSOSActiveCurrency_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// Delivery mode is the only RSOSActive field whose event is passed to SetDirtyAttribute.
        /// </summary>
        public void RSOSActivedeliveryMode_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// The RSOSClose handlers below only run an empty UndoRedo check.
        /// </summary>
        public void RSOSCloseDateCreated_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void RSOSCloseName_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void RSOSCloseDelDate_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void RSOSCloseTotalValue_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void RSOSCloseCurrency_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void RSOSCloseDeliveryMode_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// No call to SetDirtyAttribute here or in field1_Changed.
        /// </summary>
        public void CMNotes_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void field1_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// Currency and field32 edits go through SetDirtyAttribute.
        /// </summary>
        public void Currency_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void field32_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// Each toggle button selects a flag node under FormVariables, using a path relative to
        /// _xpNavigator, and hands it to ToggelSection. The node chosen decides what is toggled.
        /// </summary>
        public void btnCustomerDetails_Clicked(object sender, Microsoft.Office.InfoPath.ClickedEventArgs e)
        {

            System.Xml.XPath.XPathNavigator xpTogleShow = this._xpNavigator.SelectSingleNode("my:myFields/my:FormVariables/my:ToggleSectionCustomerDetails", this._xmlNsManager);
            ToggelSection(xpTogleShow);
        }

        public void btnOrderDetails_Clicked(object sender, Microsoft.Office.InfoPath.ClickedEventArgs e)
        {
            System.Xml.XPath.XPathNavigator xpTogleShow = this._xpNavigator.SelectSingleNode("my:myFields/my:FormVariables/my:ToggleSectionOrders", this._xmlNsManager);
            ToggelSection(xpTogleShow);
        }

        /// <summary>
        /// Selects the ToggleSectionOpportunities node.
        /// </summary>
        public void btnQuotationDetails_Clicked(object sender, Microsoft.Office.InfoPath.ClickedEventArgs e)
        {
            System.Xml.XPath.XPathNavigator xpTogleShow = this._xpNavigator.SelectSingleNode("my:myFields/my:FormVariables/my:ToggleSectionOpportunities", this._xmlNsManager);
            ToggelSection(xpTogleShow);
        }

        /// <summary>
        /// Selects the ToggleSectionQuotes node.
        /// </summary>
        public void btnPaymentDetails_Clicked(object sender, Microsoft.Office.InfoPath.ClickedEventArgs e)
        {
            System.Xml.XPath.XPathNavigator xpTogleShow = this._xpNavigator.SelectSingleNode("my:myFields/my:FormVariables/my:ToggleSectionQuotes", this._xmlNsManager);
            ToggelSection(xpTogleShow);
        }

        public void btnServiceDetails_Clicked(object sender, Microsoft.Office.InfoPath.ClickedEventArgs e)
        {
            System.Xml.XPath.XPathNavigator xpTogleShow = this._xpNavigator.SelectSingleNode("my:myFields/my:FormVariables/my:ToggleSectionServiceSummary", this._xmlNsManager);
            ToggelSection(xpTogleShow);
        }

        /// <summary>
        /// Only an empty UndoRedo check, with no call to SetDirtyAttribute.
        /// </summary>
        public void Date_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            if (e.UndoRedo)
            {

            }
        }

        public void btnNotesMain_Clicked(object sender, Microsoft.Office.InfoPath.ClickedEventArgs e)
        {
            System.Xml.XPath.XPathNavigator xpTogleShow = this._xpNavigator.SelectSingleNode("my:myFields/my:FormVariables/my:ToggleSectionNotes", this._xmlNsManager);
            ToggelSection(xpTogleShow);
        }

        public void btnPrevMeetingNotes_Clicked(object sender, Microsoft.Office.InfoPath.ClickedEventArgs e)
        {
            System.Xml.XPath.XPathNavigator xpTogleShow = this._xpNavigator.SelectSingleNode("my:myFields/my:FormVariables/my:TogglePreviousMeetingNotes", this._xmlNsManager);
            ToggelSection(xpTogleShow);
        }

        /// <summary>
        /// Adds an activity row for the next commit to create. If the section is not empty, the
        /// template row stored under "/my:SecActivitySummary" is appended. If it is empty, the
        /// existing last row is filled in place.
        /// </summary>
        public void btnAddActivity_Clicked(object sender, Microsoft.Office.InfoPath.ClickedEventArgs e)
        {
            System.Xml.XPath.XPathNavigator xpSecRowData = this._xpNavigator.SelectSingleNode("my:myFields/my:SecActivitySummary", this._xmlNsManager);
            if (!IsEmpty(xpSecRowData))
                xpSecRowData.AppendChild((System.Xml.XPath.XPathNavigator)_htDynamicSectionToEmptyRowMapping["/my:SecActivitySummary"]);
            DateTime oDate = System.DateTime.Now;
            // ToShortDateString formats the date with the current culture.
            String sDate = oDate.ToShortDateString();
            // Seconds since midnight: 14:05:30 gives 14*3600 + 5*60 + 30 = 50730.
            int iTime = oDate.Hour * 60 * 60 + oDate.Minute * 60 + oDate.Second;
            string sTime = iTime.ToString();
            XPathNodeIterator xpNodeItr = xpSecRowData.SelectChildren(XPathNodeType.Element);
            // The loop stops at index Count − 1, leaving xpSecRowData on the last row, the one
            // just appended. With three rows it stops on the third, at index 2.
            int iNodeCount = xpNodeItr.Count;
            int iNodeIndex = 0;
            while (xpNodeItr.MoveNext())
            {
                xpSecRowData = xpNodeItr.Current;
                if (iNodeIndex == iNodeCount - 1)
                {
                    break;
                }
                iNodeIndex++;
            }
            xpSecRowData.MoveToChild("RowID", xpSecRowData.NamespaceURI);
            // "new" makes the commit handler call CreateEntity for this row.
            xpSecRowData.SetValue("new");
            xpSecRowData.MoveToParent();
            xpSecRowData.MoveToChild("ActivityDate", xpSecRowData.NamespaceURI);
            xpSecRowData.SetValue(sDate);
            xpSecRowData.MoveToParent();
            xpSecRowData.MoveToChild("ActivityTime", xpSecRowData.NamespaceURI);
            xpSecRowData.SetValue(sTime);
            xpSecRowData.MoveToParent();
            // Two MoveToParent calls: the first goes from ActivityTime back to the row, the second
            // from the row to the section, whose Empty attribute is then set to "false".
            xpSecRowData.MoveToParent();
            xpSecRowData.MoveToAttribute("Empty", xpSecRowData.NamespaceURI);
            xpSecRowData.SetValue("false");
        }

        /// <summary>
        /// The delivery fields and the activity fields below all pass their event to
        /// SetDirtyAttribute.
        /// </summary>
        public void DeliveryTerms_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void ModeofDelivery_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void ActivityType_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void ActivityDate_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void ActivityTime_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void ActivityOwner_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void ActivityPriority_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        public void ActivityPurpose_Changed(object sender, Microsoft.Office.InfoPath.XmlEventArgs e)
        {
            SetDirtyAttribute(e);
            if (e.UndoRedo)
            {

            }
        }

        /// <summary>
        /// Same append-and-find-last steps as the activity button, with CleanValuesInNewNode called
        /// on the section before the last row is located.
        /// </summary>
        public void btnAddService_Clicked(object sender, Microsoft.Office.InfoPath.ClickedEventArgs e)
        {
            System.Xml.XPath.XPathNavigator xpSecRowData = this._xpNavigator.SelectSingleNode("my:myFields/my:SecServiceSummary", this._xmlNsManager);
            if (!IsEmpty(xpSecRowData))
                xpSecRowData.AppendChild((System.Xml.XPath.XPathNavigator)_htDynamicSectionToEmptyRowMapping["/my:SecServiceSummary"]);
            CleanValuesInNewNode(xpSecRowData);
            XPathNodeIterator xpNodeItr = xpSecRowData.SelectChildren(XPathNodeType.Element);
            int iNodeCount = xpNodeItr.Count;
            int iNodeIndex = 0;
            while (xpNodeItr.MoveNext())
            {
                xpSecRowData = xpNodeItr.Current;
                if (iNodeIndex == iNodeCount - 1)
                {
                    break;
                }
                iNodeIndex++;
            }
            xpSecRowData.MoveToChild("RowID", xpSecRowData.NamespaceURI);
            xpSecRowData.SetValue("new");
            xpSecRowData.MoveToParent();
            // MandatoryFK receives the loaded customer account. The commit handler always sends
            // MandatoryFK, and when its Type is lookup this raw id becomes the lookup Value.
            System.Xml.XPath.XPathNavigator xpNavigator = this._xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:CustomerAccountID", this._xmlNsManager);
            xpSecRowData.MoveToChild("MandatoryFK", xpSecRowData.NamespaceURI);
            xpSecRowData.SetValue(xpNavigator.Value);
            xpSecRowData.MoveToParent();
            xpSecRowData.MoveToChild("ServiceStatus", xpSecRowData.NamespaceURI);
            // New service rows start with the status "In Progress".
            xpSecRowData.SetValue("In Progress");
            xpSecRowData.MoveToParent();
            // Back up to the section element to set its Empty attribute.
            xpSecRowData.MoveToParent();
            xpSecRowData.MoveToAttribute("Empty", xpSecRowData.NamespaceURI);
            xpSecRowData.SetValue("false");
        }

        #endregion
    }
}
