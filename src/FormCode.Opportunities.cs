/*
 * Saves the opportunity rows of a form section and their product lines through _businessConnector,
 * and holds small helpers for section visibility, clearing meeting fields, loading previous
 * meeting notes and opening a record in a browser. CreateAndUpdateOpportunities walks each row and
 * looks only at rows whose Dirty attribute is true. For those rows it sends the fields whose text
 * differs from their OldValue attribute, creating or updating the record, writing any new id back
 * into RowID and then syncing OldValue. If no row threw, a second pass hands each row's
 * SubSectionProducts element to CreateAndUpdateOpportunityLines, which reads the parent's RowID as
 * the opportunity id, so the two passes must run in that order. Both passes report outcomes
 * through the shared flags _fErrorInCommit, _fOpportunityModified, _fOpportunityLineModified and
 * _fOppLineAdded.
 */
using System;
using System.Diagnostics;
using System.Xml.XPath;
using Microsoft.Office.InfoPath;
using System.Windows.Forms;
using System.Resources;
using System.Collections;

namespace CRMCustomerJournal
{
    /// <summary>
    /// Represents the FormCode for this InfoPath form template.
    /// </summary>
    public partial class FormCode
    {
        /// <summary>
        /// Sets a section element's Empty attribute to "false" when iCount is above zero and to
        /// "true" for zero or any negative count. When the attribute is absent nothing is written.
        /// When it is found, the caller's navigator is left on that attribute, because no
        /// MoveToParent follows.
        /// </summary>
        private void SetSectionEmptyStatus(XPathNavigator xpnCurrentSection, int iCount)
        {
            if (iCount > 0)
            {
                if (xpnCurrentSection.MoveToAttribute("Empty", xpnCurrentSection.NamespaceURI))
                    xpnCurrentSection.SetValue("false");
            }
            else
            {
                if (xpnCurrentSection.MoveToAttribute("Empty", xpnCurrentSection.NamespaceURI))
                    xpnCurrentSection.SetValue("true");
            }
        }

        /// <summary>
        /// Clears the field values of the last element child of xpnSection and keeps its RowID and
        /// its SubSectionProducts subtree untouched.
        /// </summary>
        private void CleanValuesInNewNode(XPathNavigator xpnSection)
        {
            // The loop visits every element child and keeps only the last one. For rows r1, r2 and
            // r3 the node cleared is r3. The section must have at least one element child for the
            // next step to have a node to work on.
            XPathNodeIterator xpniQuoteNodes = xpnSection.SelectChildren(XPathNodeType.Element);
            XPathNavigator xpnNodeToClean = null;
            while (xpniQuoteNodes.MoveNext())
                xpnNodeToClean = xpniQuoteNodes.Current;

            xpniQuoteNodes = xpnNodeToClean.SelectChildren(XPathNodeType.Element);
            while (xpniQuoteNodes.MoveNext())
            {
                // RowID and SubSectionProducts are passed over by the empty branch. Every other
                // child element has its content replaced with an empty string through SetValue.
                if (xpniQuoteNodes.Current.LocalName.Equals("RowID") || xpniQuoteNodes.Current.LocalName.Equals("SubSectionProducts"))
                { }
                else
                    xpniQuoteNodes.Current.SetValue(string.Empty);
            }
        }

        /// <summary>
        /// Commits every row of the section named strSectionName, then, only if that pass had rows
        /// and none of them threw, commits the product lines under each row. Errors are shown per
        /// row in a message box and do not stop the loop.
        /// </summary>
        private void CreateAndUpdateOpportunities(string strSectionName)
        {
           
            bool fForSuccess = false;
            bool fErrorInSection = false;
            // The section element sits under FORMROOT. Its SectionName, EntityName and
            // ReplecementAttribute attributes configure the whole pass, and its element children
            // are the rows.
            XPathNavigator xpnSectionData = _xpNavigator.SelectSingleNode(FORMROOT + strSectionName, _xmlNsManager);
            XPathNodeIterator xpiNodeItr = xpnSectionData.SelectChildren(XPathNodeType.Element);
            string strSectionDisplayName = xpnSectionData.GetAttribute("SectionName", xpnSectionData.NamespaceURI);
            XPathNavigator xpnAttributes = null;
            string strAttrName = string.Empty;
            string strAttrType = string.Empty;
            string strDirty = string.Empty;
            // strRowID starts as "new" and is overwritten only when a row has a RowID child, so a
            // row without one keeps whatever value the variable already holds.
            string strRowID = "new";
            string strAttrValue = string.Empty;
            string strCorrespondingAttrName = string.Empty;
            string strOldValue = string.Empty;
            string strEntityName = xpnSectionData.GetAttribute("EntityName", xpnSectionData.NamespaceURI);
           // ReplecementAttribute holds a semicolon-separated list of child names to fill in on
           // newly created rows. MoveToParent returns from the attribute to the section element.
           if (xpnSectionData.MoveToAttribute("ReplecementAttribute", xpnSectionData.NamespaceURI))
            {  
                strCorrespondingAttrName = xpnSectionData.Value;
               xpnSectionData.MoveToParent();
            }

            // Saving Opportunity Related Information into CRM.
            ArrayList arlOperations = new ArrayList();
            while (xpiNodeItr.MoveNext())
            {
                xpnAttributes = xpiNodeItr.Current;
                arlOperations.Clear();
                // GetAttribute returns an empty string when Dirty is missing. Convert.ToBoolean
                // accepts "true" or "false" in any case and throws FormatException for any other
                // text, which lands in the catch below. Each row must therefore carry Dirty as
                // true or false.
                strDirty = xpnAttributes.GetAttribute("Dirty", xpnAttributes.NamespaceURI);
                if (xpnAttributes.MoveToChild("RowID", xpnAttributes.NamespaceURI))
                {
                    strRowID = xpnAttributes.Value;
                    xpnAttributes.MoveToParent();
                }


                try
                {
                    if (Convert.ToBoolean(strDirty))
                    {
                        BusinessConnector.GenericBusinessAttributeCollection gbac = new BusinessConnector.GenericBusinessAttributeCollection();
                        XPathNodeIterator xpnItrAttributes = xpnAttributes.SelectChildren(XPathNodeType.Element);
                        XPathNavigator xpnAttribute = null;
                        string strMappingParent = string.Empty;
                        // The RowID element's MappingChild attribute names one sibling field. That
                        // field is never sent, the same as RowID itself.
                        if (xpnAttributes.MoveToChild("RowID", xpnAttributes.NamespaceURI))
                        {
                            strMappingParent = xpnAttributes.GetAttribute("MappingChild", xpnAttributes.NamespaceURI);
                            xpnAttributes.MoveToParent();
                        }
                        while (xpnItrAttributes.MoveNext())
                        {
                            xpnAttribute = xpnItrAttributes.Current;
                            // SubSectionProducts holds the product lines, which are saved in the
                            // second pass and are not fields of this record.
                            if (xpnAttribute.LocalName.Equals("SubSectionProducts"))
                            { }
                            else
                            {
                                strAttrName = xpnAttribute.GetAttribute("Name", xpnAttribute.NamespaceURI);
                                strAttrType = xpnAttribute.GetAttribute("Type", xpnAttribute.NamespaceURI);
                                strOldValue = xpnAttribute.GetAttribute("OldValue", xpnAttribute.NamespaceURI);
                                strAttrValue = xpnAttribute.Value;

                                // A field is skipped when its OldValue equals its current text,
                                // when it is RowID, or when it is the MappingChild field.
                                // MandatoryFK is always sent. Example: OldValue "5" with value "5"
                                // skips the field, and OldValue "5" with value "7" sends it. A
                                // field with no OldValue reads as "", so an empty field without
                                // that attribute is skipped too.
                                if ((strOldValue.Equals(strAttrValue) || xpnAttribute.LocalName.Equals("RowID") || xpnAttribute.LocalName.Equals(strMappingParent))
                                    && !xpnAttribute.LocalName.Equals("MandatoryFK"))
                                {
                                    if (xpnAttribute.LocalName.Equals("RowID"))
                                    {
                                        strRowID = xpnAttribute.Value;
                                    }
                                }
                                else
                                {
                                    BusinessConnector.BusinessAttributeDataType attrType = BusinessConnector.BusinessAttributeDataType.String;
                                    // Type is compared in lower case, so "Int32" and "int32" both
                                    // match. Unrecognised type names map to Unknown.
                                    switch (strAttrType.ToLower())
                                    {
                                        // An empty Type skips the field: continue moves straight
                                        // to the next field before the clone is added to
                                        // arlOperations or to gbac, so this field's OldValue is
                                        // never synced.
                                        case "":
                                            continue;
                                        case "string":
                                            attrType = BusinessConnector.BusinessAttributeDataType.String;
                                            break;
                                        case "int32":
                                            attrType = BusinessConnector.BusinessAttributeDataType.Int32;
                                            break;
                                        case "int64":
                                            attrType = BusinessConnector.BusinessAttributeDataType.Int64;
                                            break;
                                        case "datetime":
                                            attrType = BusinessConnector.BusinessAttributeDataType.DateTime;
                                            break;
                                        case "double":
                                            attrType = BusinessConnector.BusinessAttributeDataType.Double;
                                            break;
                                        case "guid":
                                            attrType = BusinessConnector.BusinessAttributeDataType.Guid;
                                            break;
                                        case "picklist":
                                            attrType = BusinessConnector.BusinessAttributeDataType.Picklist;
                                            break;
                                        case "lookup":
                                            attrType = BusinessConnector.BusinessAttributeDataType.Lookup;
                                            break;
                                        default:
                                            attrType = BusinessConnector.BusinessAttributeDataType.Unknown;
                                            break;
                                    }
                                    BusinessConnector.GenericBusinessAttribute gba = null;
                                    // Compares the prefixed name in lower case, so an element such
                                    // as my:rowid, which differs from RowID only in case, is also
                                    // taken as the row key and is not sent.
                                    if (xpnAttribute.Name.ToLower().Equals("my:rowid"))
                                        strRowID = xpnAttribute.Value;
                                    else
                                    {
                                        // Clone gives a navigator that stays on this field on its
                                        // own, separate from the iterator, so the later OldValue
                                        // sync can reach it.
                                        arlOperations.Add(xpnAttribute.Clone());
                                        if (attrType == BusinessConnector.BusinessAttributeDataType.Lookup)
                                        {
                                            // MapToCombo names an entry of
                                            // _htComboToValuesMapping, which is a Hashtable of key
                                            // to display value. The loop finds the first key whose
                                            // value text equals the field text. Example: field
                                            // text "Gold" with the entry {"k7": "Gold"} gives
                                            // strLookUpName "k7". With no entry, or no match, it
                                            // stays empty.
                                            string strMapToCombo = xpnAttribute.GetAttribute("MapToCombo", xpnAttribute.NamespaceURI);
                                            string strLookUpName = string.Empty;
                                            if (_htComboToValuesMapping[strMapToCombo] != null)
                                            {
                                                Hashtable htDetails = (Hashtable)_htComboToValuesMapping[strMapToCombo];
                                                foreach (string key in htDetails.Keys)
                                                {
                                                    if (htDetails[key].ToString().Equals(strAttrValue))
                                                    {
                                                        strLookUpName = key;
                                                        break;
                                                    }
                                                }
                                            }

                                            BusinessConnector.LookupType crmLookupType = new BusinessConnector.LookupType();
                                            // For MandatoryFK the raw field text becomes the
                                            // lookup Value and the attribute name is forced to
                                            // "accountid", whatever the Name attribute held. Other
                                            // lookups send the displayed text as Name and the
                                            // matched key as Value.
                                            if (xpnAttribute.LocalName.Equals("MandatoryFK"))
                                            {
                                                crmLookupType.Value = strAttrValue;
                                                strAttrName = "accountid";
                                            }
                                            else
                                            {

                                                crmLookupType.Name = strAttrValue;
                                                crmLookupType.Value = strLookUpName;
                                            }
                                            gba = new BusinessConnector.GenericBusinessAttribute(strAttrName, crmLookupType);
                                        }
                                        else
                                        {
                                            // A picklist is sent by its displayed Name with an
                                            // empty Value. All remaining types, Unknown included,
                                            // send the field text unchanged.
                                            if (attrType == BusinessConnector.BusinessAttributeDataType.Picklist)
                                            {
                                                BusinessConnector.PicklistType plType = new BusinessConnector.PicklistType();
                                                plType.Value = string.Empty;
                                                plType.Name = strAttrValue;
                                                gba = new BusinessConnector.GenericBusinessAttribute(strAttrName, attrType, plType);
                                            }
                                           else
                                                gba = new BusinessConnector.GenericBusinessAttribute(strAttrName, attrType, strAttrValue);
                                        }
                                        gbac.Add(gba);
                                    }
                                }
                            }
                        }
                        // A RowID of "new" or empty means the row has no stored record yet, so it
                        // is created. Any other value is taken as the existing record's id and
                        // updated.
                        BusinessConnector.GenericBusinessEntity gbe = new BusinessConnector.GenericBusinessEntity(strRowID, gbac);
                        if (strRowID.Equals("new") || strRowID.Equals(""))
                        {
                            string strGUIDForNewEntity = string.Empty;
                            // CreateEntity returns the new id, which is written into the row's
                            // RowID. A later commit then updates the record instead of creating it
                            // again, and the line pass reads that id as the parent.
                            strGUIDForNewEntity = _businessConnector.CreateEntity(gbe, strEntityName);
                            fForSuccess = true;

                            if (xpnAttributes.MoveToChild("RowID", xpnAttributes.NamespaceURI))
                            {
                                xpnAttributes.SetValue(strGUIDForNewEntity);
                                xpnAttributes.MoveToParent();
                            }

                            // Following section fills the replacement attributes of new rows with the corresponding GUID's.
                            if (strCorrespondingAttrName.Length > 0)
                            {
                                // Example: "BusinessRelationID;OwnerRef;" splits into two names,
                                // because empty entries are dropped. Each named child that is
                                // still empty is filled: businessrelationid from
                                // FormVariables/BusinessRelationAccountId, customeraccount from
                                // FormVariables/CustomerAccountID, and any other name from the new
                                // id. The switch ignores case, but MoveToChild needs the exact
                                // name.
                                string[] strArr = new string[] { ";" };
                                string[] strAttrSplitted = strCorrespondingAttrName.Split(strArr, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string attributes in strAttrSplitted)
                                {
                                    if (xpnAttributes.MoveToChild(attributes, xpnAttributes.NamespaceURI))
                                    {
                                        switch (xpnAttributes.LocalName.ToLower())
                                        {
                                            case "businessrelationid":
                                                if (!(xpnAttributes.Value.Length > 0))
                                                {
                                                    XPathNavigator xpnBusRelAccID = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:BusinessRelationAccountId", _xmlNsManager);
                                                    xpnAttributes.SetValue(xpnBusRelAccID.Value);
                                                }
                                                break;
                                            case "customeraccount":
                                                if (!(xpnAttributes.Value.Length > 0))
                                                {
                                                    XPathNavigator xpnCustAcc = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:CustomerAccountID", _xmlNsManager);
                                                    xpnAttributes.SetValue(xpnCustAcc.Value);
                                                }
                                                break;
                                            default:
                                                if (!(xpnAttributes.Value.Length > 0))
                                                    xpnAttributes.SetValue(strGUIDForNewEntity);
                                                break;
                                        }
                                        xpnAttributes.MoveToParent();
                                    }
                                }
                            }
                            _fOpportunityModified = true;
                        }
                        else
                        {
                            _businessConnector.UpdateEntity(gbe, strEntityName);
                            fForSuccess = true;
                            _fOpportunityModified = true;
                        }
                    }

                    // Runs only after the create or update call has returned without throwing.
                    // Each sent field except MandatoryFK gets its OldValue set to its current
                    // text, so the next commit sees it as unchanged. For a row that is not dirty
                    // the list is empty and nothing changes.
                    foreach (XPathNavigator xpnNavigator in arlOperations)
                    {
                        strAttrName = xpnNavigator.LocalName;
                        if (!strAttrName.Equals("MandatoryFK"))
                        {
                            strAttrValue = xpnNavigator.Value;
                            if (xpnNavigator.MoveToAttribute("OldValue", xpnNavigator.NamespaceURI))
                            {
                                xpnNavigator.SetValue(strAttrValue);
                                xpnNavigator.MoveToParent();
                            }
                        }
                    }
                    // fForSuccess is true after any row that did not throw, rows that were not
                    // dirty included.
                    fForSuccess = true;
                }
                catch (Exception)
                {
                    // The failure is shown for this row and the loop goes on. fErrorInSection
                    // stays true for the rest of the call, which blocks the line pass even if
                    // later rows save. _fOpportunityModified is reset to false even when earlier
                    // rows set it.
                    fForSuccess = false;
                    fErrorInSection = true;
                    _fErrorInCommit = true;
                    _fOpportunityModified = false;
                    MessageBox.Show("Error in Section: " + strSectionDisplayName + "\n" + Properties.Resources.updateCommitError, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            /* Now save Opportunity Line information */
            if (fForSuccess && !fErrorInSection)
            {
                // The section is selected afresh from the root and read after the first pass wrote
                // new ids into RowID, so every parent row carries its id by the time its lines are
                // saved.
                XPathNavigator xpnNewSectionData = _xpNavigator.SelectSingleNode(FORMROOT + strSectionName, _xmlNsManager);
                XPathNodeIterator xpnOpportunities = xpnNewSectionData.SelectChildren(XPathNodeType.Element);
                // Both flags are reset before the line pass. _fOppLineAdded becomes true when any
                // products section created at least one new line.
                _fOpportunityLineModified = false;
                _fOppLineAdded = false;
                while (xpnOpportunities.MoveNext())
                {
                    XPathNavigator xpnOpportunity = xpnOpportunities.Current;
                    XPathNodeIterator xpnCell = xpnOpportunity.SelectChildren(XPathNodeType.Element);
                    while (xpnCell.MoveNext())
                    {
                        if (xpnCell.Current.LocalName.Equals("SubSectionProducts"))
                            if (CreateAndUpdateOpportunityLines(xpnCell.Current))
                                _fOppLineAdded = true;
                    }
                }
                // PopulateOpportunities is called only when a line was created, not after updates
                // alone.
                if (_fOppLineAdded)
                    PopulateOpportunities();
            }

        }

        /// <summary>
        /// Saves the product line rows under one SubSectionProducts element. It uses the same Dirty
        /// test, field filter, type mapping and OldValue sync as the opportunity pass, and returns
        /// true when at least one new line was created.
        /// </summary>
        private bool CreateAndUpdateOpportunityLines(XPathNavigator xpnProducts)
        {
            XPathNavigator xpnSectionData = xpnProducts;
            XPathNodeIterator xpiNodeItr = xpnSectionData.SelectChildren(XPathNodeType.Element);
            string strSectionDisplayName = xpnSectionData.GetAttribute("SectionName", xpnSectionData.NamespaceURI);
            XPathNavigator xpnAttributes = null;
            string strAttrName = string.Empty;
            string strAttrType = string.Empty;
            string strDirty = string.Empty;
            string strRowID = "new";
            string strAttrValue = string.Empty;
            string strOldValue = string.Empty;
            string strEntityName = xpnSectionData.GetAttribute("EntityName", xpnSectionData.NamespaceURI);
            // The parent opportunity id is read once from the RowID sibling of the products
            // element. Because this runs after the opportunity pass, a newly created parent
            // already holds its new id here.
            string strOpportunityID = xpnSectionData.SelectSingleNode("../my:RowID", _xmlNsManager).Value;
            ArrayList arlOperations = new ArrayList();
            bool fLineAdded = false;
            while (xpiNodeItr.MoveNext())
            {
                xpnAttributes = xpiNodeItr.Current;
                arlOperations.Clear();
                strDirty = xpnAttributes.GetAttribute("Dirty", xpnAttributes.NamespaceURI);
                if (xpnAttributes.MoveToChild("RowID", xpnAttributes.NamespaceURI))
                {
                    strRowID = xpnAttributes.Value;
                    xpnAttributes.MoveToParent();
                }

                try
                {
                    // The same Dirty rule applies: the text must be true or false, and a row that
                    // is not dirty is neither sent nor synced.
                    if (Convert.ToBoolean(strDirty))
                    {
                        BusinessConnector.GenericBusinessAttributeCollection gbac = new BusinessConnector.GenericBusinessAttributeCollection();
                        XPathNodeIterator xpnItrAttributes = xpnAttributes.SelectChildren(XPathNodeType.Element);
                        XPathNavigator xpnAttribute = null;
                        string strMappingParent = string.Empty;
                        if (xpnAttributes.MoveToChild("RowID", xpnAttributes.NamespaceURI))
                        {
                            strMappingParent = xpnAttributes.GetAttribute("MappingChild", xpnAttributes.NamespaceURI);
                            xpnAttributes.MoveToParent();
                        }
                        while (xpnItrAttributes.MoveNext())
                        {
                            xpnAttribute = xpnItrAttributes.Current;
                            strAttrName = xpnAttribute.GetAttribute("Name", xpnAttribute.NamespaceURI);
                            strAttrType = xpnAttribute.GetAttribute("Type", xpnAttribute.NamespaceURI);
                            strOldValue = xpnAttribute.GetAttribute("OldValue", xpnAttribute.NamespaceURI);
                            strAttrValue = xpnAttribute.Value;

                            // The same skip rule as the opportunity pass: unchanged fields, RowID
                            // and the MappingChild field are left out, and MandatoryFK is always
                            // sent.
                            if ((strOldValue.Equals(strAttrValue) || xpnAttribute.LocalName.Equals("RowID") || xpnAttribute.LocalName.Equals(strMappingParent))
                                && !xpnAttribute.LocalName.Equals("MandatoryFK"))
                            {
                                if (xpnAttribute.LocalName.Equals("RowID"))
                                {
                                    strRowID = xpnAttribute.Value;
                                }
                            }
                            else
                            {
                                BusinessConnector.BusinessAttributeDataType attrType = BusinessConnector.BusinessAttributeDataType.String;
                                switch (strAttrType.ToLower())
                                {
                                    case "":
                                        // An empty Type skips the field before it is cloned or
                                        // sent, so its OldValue is never synced.
                                        continue;
                                    case "string":
                                        attrType = BusinessConnector.BusinessAttributeDataType.String;
                                        break;
                                    case "int32":
                                        attrType = BusinessConnector.BusinessAttributeDataType.Int32;
                                        break;
                                    case "int64":
                                        attrType = BusinessConnector.BusinessAttributeDataType.Int64;
                                        break;
                                    case "datetime":
                                        attrType = BusinessConnector.BusinessAttributeDataType.DateTime;
                                        break;
                                    case "double":
                                        attrType = BusinessConnector.BusinessAttributeDataType.Double;
                                        break;
                                    case "guid":
                                        attrType = BusinessConnector.BusinessAttributeDataType.Guid;
                                        break;
                                    case "picklist":
                                        attrType = BusinessConnector.BusinessAttributeDataType.Picklist;
                                        break;
                                    case "lookup":
                                        attrType = BusinessConnector.BusinessAttributeDataType.Lookup;
                                        break;
                                    default:
                                        attrType = BusinessConnector.BusinessAttributeDataType.Unknown;
                                        break;
                                }
                                BusinessConnector.GenericBusinessAttribute gba = null;
                                if (xpnAttribute.Name.ToLower().Equals("my:rowid"))
                                    strRowID = xpnAttribute.Value;
                                else
                                {
                                    arlOperations.Add(xpnAttribute.Clone());
                                    if (attrType == BusinessConnector.BusinessAttributeDataType.Lookup)
                                    {
                                        // A Unit lookup is resolved from the product rather than
                                        // from the combo table. The sibling ProductName text is
                                        // read, and the navigator then moves back to Unit so it
                                        // ends on the field being processed.
                                        if (xpnAttribute.LocalName.Equals("Unit"))
                                        {
                                            xpnAttribute.MoveToParent();
                                            xpnAttribute.MoveToChild("ProductName", xpnAttribute.NamespaceURI);
                                            string strProdDName = xpnAttribute.Value;
                                            xpnAttribute.MoveToParent();
                                            xpnAttribute.MoveToChild("Unit", xpnAttribute.NamespaceURI);
                                            XPathNavigator xpnQUnitCombo = _xpNavigator.SelectSingleNode("/my:myFields/my:ComboBoxBindingGroup/my:UnitCombo", _xmlNsManager);
                                            XPathNodeIterator xpnUnitComboItr = xpnQUnitCombo.SelectChildren(XPathNodeType.Element);
                                            XPathNavigator xpnComboValue = null;
                                            string strUnitID = string.Empty;
                                            BusinessConnector.LookupType blkup = new BusinessConnector.LookupType();
                                            // An entry counts only if it has a LookupDisplayString
                                            // attribute and its Value attribute equals the product
                                            // name. MoveToAttribute leaves the navigator on that
                                            // attribute, so MoveToParent is needed before Value
                                            // and Name can be read, and again before the next
                                            // entry.
                                            while (xpnUnitComboItr.MoveNext())
                                            {
                                                xpnComboValue = xpnUnitComboItr.Current;
                                                string strProdLUN = xpnComboValue.GetAttribute("Value", xpnComboValue.NamespaceURI);
                                                if (xpnComboValue.MoveToAttribute("LookupDisplayString", xpnComboValue.NamespaceURI))
                                                {
                                                    if (strProdDName.Equals(strProdLUN))
                                                    {
                                                        xpnComboValue.MoveToParent();
                                                        // A match sets blkup.Name from the entry's Value
                                                        // attribute and blkup.Value from its Name attribute.
                                                        // With no match, blkup is sent with neither one set.
                                                        blkup.Name = xpnComboValue.GetAttribute("Value", xpnComboValue.NamespaceURI);
                                                        blkup.Value = xpnComboValue.GetAttribute("Name", xpnComboValue.NamespaceURI);
                                                        break;
                                                    }
                                                    else
                                                        xpnComboValue.MoveToParent();
                                                }
                                            }

                                            gba = new BusinessConnector.GenericBusinessAttribute(strAttrName, blkup);
                                        }
                                        else
                                        {
                                            // Other lookups use the same search as the opportunity
                                            // pass: the first key in the MapToCombo table whose
                                            // value text equals the field text.
                                            string strMapToCombo = xpnAttribute.GetAttribute("MapToCombo", xpnAttribute.NamespaceURI);
                                            string strLookUpName = string.Empty;
                                            if (_htComboToValuesMapping[strMapToCombo] != null)
                                            {
                                                Hashtable htDetails = (Hashtable)_htComboToValuesMapping[strMapToCombo];
                                                foreach (string key in htDetails.Keys)
                                                {
                                                    if (htDetails[key].ToString().Equals(strAttrValue))
                                                    {
                                                        strLookUpName = key;
                                                        break;
                                                    }
                                                }
                                            }

                                            BusinessConnector.LookupType crmLookupType = new BusinessConnector.LookupType();
                                            // Unlike the opportunity pass, MandatoryFK keeps the
                                            // attribute name taken from its Name attribute. Only
                                            // its raw text is used as the lookup Value.
                                            if (xpnAttribute.LocalName.Equals("MandatoryFK"))
                                            {
                                                crmLookupType.Value = strAttrValue;
                                            }
                                            else
                                            {
                                                crmLookupType.Name = strAttrValue;
                                                crmLookupType.Value = strLookUpName;
                                            }
                                            gba = new BusinessConnector.GenericBusinessAttribute(strAttrName, crmLookupType);
                                        }
                                    }
                                    else
                                    {
                                        if (attrType == BusinessConnector.BusinessAttributeDataType.Picklist)
                                        {
                                            BusinessConnector.PicklistType plType = new BusinessConnector.PicklistType();
                                            plType.Value = string.Empty;
                                            plType.Name = strAttrValue;
                                            gba = new BusinessConnector.GenericBusinessAttribute(strAttrName, attrType, plType);
                                        }
                                        else
                                            gba = new BusinessConnector.GenericBusinessAttribute(strAttrName, attrType, strAttrValue);
                                    }
                                    gbac.Add(gba);
                                }
                            }
                        }
                        BusinessConnector.GenericBusinessEntity gbe = new BusinessConnector.GenericBusinessEntity(strRowID, gbac);
                        // A new line gets an "opportunityid" lookup pointing at strOpportunityID,
                        // added to the collection gbe was built from, before CreateEntity is
                        // called. Updates do not send the parent again.
                        if (strRowID.Equals("new") || strRowID.Equals(""))
                        {
                            string strGUIDForNewEntity = string.Empty;
                            BusinessConnector.LookupType lkpOpportunity = new BusinessConnector.LookupType();
                            lkpOpportunity.Value = strOpportunityID;
                            gbac.Add(new BusinessConnector.GenericBusinessAttribute("opportunityid", lkpOpportunity));
                            strGUIDForNewEntity = _businessConnector.CreateEntity(gbe, strEntityName);
                            // fLineAdded stays true once any line in this section has been
                            // created, even if a later line fails.
                            fLineAdded = true;
                            if (xpnAttributes.MoveToChild("RowID", xpnAttributes.NamespaceURI))
                            {
                                xpnAttributes.SetValue(strGUIDForNewEntity);
                                xpnAttributes.MoveToParent();
                            }
                            _fOpportunityLineModified = true;
                        }
                        else
                        {
                            _businessConnector.UpdateEntity(gbe, strEntityName);
                            _fOpportunityLineModified = true;
                        }
                        // Each sent field except MandatoryFK gets its OldValue set to its current
                        // text, but only after the create or update call returned.
                        foreach (XPathNavigator xpnNavigator in arlOperations)
                        {
                            strAttrName = xpnNavigator.LocalName;
                            if (!strAttrName.Equals("MandatoryFK"))
                            {
                                strAttrValue = xpnNavigator.Value;
                                if (xpnNavigator.MoveToAttribute("OldValue", xpnNavigator.NamespaceURI))
                                {
                                    xpnNavigator.SetValue(strAttrValue);
                                    xpnNavigator.MoveToParent();
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // A failing line is shown in a message box and the loop moves on to the next
                    // line. The method still returns fLineAdded for the lines created before the
                    // failure.
                    _fErrorInCommit = true;
                    _fOpportunityLineModified = false;
                    MessageBox.Show("Error in Section: " + strSectionDisplayName + "\n" + Properties.Resources.updateCommitError, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            return fLineAdded;
        }

        /// <summary>
        /// Maps an entity name, compared in lower case, to a relative page path used by
        /// LaunchCRMClient, and returns an empty string for any name not listed. Several names
        /// share one page: all five fiscal calendar kinds map to the same quota dialog, and
        /// "incident" and "case" give the same page.
        /// </summary>
        private static string GetPartOfURL(string entityDName)
        {			switch (entityDName.ToLower())			{				case "account":					return "sfa/accts/edit.aspx";				case "address":					return "sfa/customeraddress/edit.aspx";				case "list":					return "ma/lists/edit.aspx";				case "campaign":					return "ma/camps/edit.aspx";				case "bulkoperation":					return "ma/bulkoperations/edit.aspx";				case "service":					return "sm/services/edit.aspx";				case "campaignresponse":					return "ma/campaignresponse/edit.aspx";				case "campaignactivity":					return "ma/campaignactivity/edit.aspx";				case "equipment":					return "sm/resources/edit.aspx";				case "resourcegroup":					return "sm/resourcegroups/edit.aspx";				case "resourcespec":					return "sm/resourcespecs/edit.aspx";				case "site":					return "sm/sites/edit.aspx";				case "servicerestrictioncalendarrule":					return "sm/workplans/dialogs/serviceavailability.aspx";				case "occurrencecalendarrule":					return "sm/workplans/dialogs/occurrence.aspx";				case "recurrencecalendarrule":					return "sm/workplans/dialogs/recurrencerule.aspx";				case "occurringworkshift":					return "sm/workplans/dialogs/timesheet.aspx";				case "calendar":					return "tools/availabilitytemplateeditor/edit.aspx";				case "contact":					return "sfa/conts/edit.aspx";				case "customeraddress":					return "sfa/customeraddress/edit.aspx";				case "opportunity":					return "sfa/opps/edit.aspx";				case "opportunityproduct":					return "sfa/opportunityproduct/edit.aspx";				case "customeropportunityrole":					return "sfa/customeropportunityrole/edit.aspx";				case "lead":					return "sfa/leads/edit.aspx";                case "annotation":					return "notes/edit.aspx";				case "quote":					return "sfa/quotes/edit.aspx";				case "quotedetail":					return "sfa/quotedetail/edit.aspx";				case "salesorder":					return "sfa/salesorder/edit.aspx";				case "salesorderdetail":					return "sfa/salesorderdetail/edit.aspx";				case "invoice":					return "sfa/invoice/edit.aspx";				case "invoicedetail":					return "sfa/invoicedetail/edit.aspx";				case "systemuser":					return "biz/users/edit.aspx";				case "team":					return "biz/teams/edit.aspx";				case "businessunit":					return "biz/business/edit.aspx";				case "incident":					return "cs/cases/edit.aspx";				case "competitor":					return "sfa/comps/edit.aspx";				case "documentindex":					return "cs/articles/viewer/default.aspx";				case "kbarticle":					return "cs/articles/edit_article.aspx";				case "kbarticlecomment":					return "cs/articles/comment/edit.aspx";				case "kbarticletemplate":					return "tools/kbtemplateeditor/kbtemplateeditor.aspx";				case "template":					return "tools/emailtemplateeditor/emailtemplateeditor.aspx";				case "subject":					return "cs/subjs/edit_subj.aspx";				case "businessunitnewsarticle":					return "tools/newseditor/edit.aspx";				case "activitymimeattachment":					return "activities/attachment/edit.aspx";				case "task":					return "activities/task/edit.aspx";				case "fax":					return "activities/fax/edit.aspx";				case "phonecall":					return "activities/phone/edit.aspx";				case "email":					return "activities/email/edit.aspx";				case "letter":					return "activities/letter/edit.aspx";				case "appointment":					return "activities/appointment/edit.aspx";				case "serviceappointment":					return "activities/serviceappointment/edit.aspx";				case "contract":					return "cs/contracts/edit.aspx";				case "contractdetail":					return "cs/contractdetails/edit.aspx";				case "contracttemplate":					return "tools/contracttypemanager/edit.aspx";				case "salesliterature":					return "sfa/saleslit/edit.aspx";				case "salesliteratureitem":					return "sfa/saleslit/attachment_edit.aspx";				case "product":					return "products/product/edit.aspx";				case "productpricelevel":					return "products/productpricelevel/edit.aspx";				case "role":					return "biz/roles/edit.aspx";				case "savedquery":					return "tools/vieweditor/viewmanager.aspx";				case "pricelevel":					return "products/pricelevel/edit.aspx";				case "uomschedule":					return "products/uomschedule/edit.aspx";				case "uom":					return "products/uom/edit.aspx";				case "discounttype":					return "products/discounttype/edit.aspx";				case "discount":					return "products/discounttypeitem/edit.aspx";				case "queue":					return "tools/queuingmanager/edit.aspx";				case "opportunityclose":					return "sfa/opps/closeopp.aspx";				case "orderclose":					return "sfa/salesorder/cancelorder.aspx";				case "quoteclose":					return "sfa/quotes/closequote.aspx";				case "customerrelationship":					return "sfa/customerrelationships/edit.aspx";				case "incidentresolution":					return "cs/cases/closecase.aspx";				case "territory":					return "biz/territories/edit.aspx";				case "relationshiprole":					return "tools/relationshiproleeditor/edit.aspx";				case "report":					return "crmreports/viewer/viewer.aspx";				case "timeoffcalendarrule":					return "sm/workplans/dialogs/timeoff.aspx";				case "holidaycalendarrule":					return "sm/workplans/dialogs/holiday.aspx";				case "recurringworkshift":					return "sm/workplans/edit.aspx";				case "notworkingworkshift":					return "sm/workplans/edit.aspx";				case "fixedmonthlyfiscalcalendar":					return "_grid/cmds/dlg_addquota.aspx";				case "monthlyfiscalcalendar":					return "_grid/cmds/dlg_addquota.aspx";				case "quarterlyfiscalcalendar":					return "_grid/cmds/dlg_addquota.aspx";				case "semiannualfiscalcalendar":					return "_grid/cmds/dlg_addquota.aspx";				case "annualfiscalcalendar":					return "_grid/cmds/dlg_addquota.aspx";				case "userquery":					return "advancedfind/advfind.aspx";				case "appofflinefilter":					return "tools/offlinedata/offlinefilter.aspx";				case "displaystring":					return "tools/systemcustomization/displaystrings/edit.aspx";				case "activityscheduling":					return "sm/activityscheduling/schedulingdialog.aspx";                case "case":					return "cs/cases/edit.aspx";				default:                    return string.Empty;			} 		}

        /// <summary>
        /// Opens the stored record behind a row in a browser, built from _ServerName, the page path
        /// for EntityName and the row's RowID.
        /// </summary>
        private void LaunchCRMClient(XPathNavigator xpnSource, string EntityName)
        {
            // Nothing happens unless xpnSource has a RowID child.
            if (xpnSource.MoveToChild("RowID", xpnSource.NamespaceURI))
            {
                // A RowID of "new", in any case, or an empty one means the record does not exist
                // yet, so a warning is shown instead.
                if (xpnSource.Value.ToLower().Equals("new") || xpnSource.Value.ToLower().Equals(""))
                {
                    MessageBox.Show(Properties.Resources.CanNotLaunchCRMForNewRow, Properties.Resources.Warning, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
                else
                {
                    // The RowID text must parse as a GUID for the constructor to succeed.
                    Guid guidLookupID = new Guid(xpnSource.Value);
                    string strPath = GetPartOfURL(EntityName);
                    string strURLToSpawn = string.Empty;
                    if (_ServerName.StartsWith("http://") || _ServerName.StartsWith("https://"))
                        strURLToSpawn = _ServerName;
                    else
                        strURLToSpawn = "http://" + _ServerName;
                    strURLToSpawn = strURLToSpawn + "/" + strPath + "?id={" + guidLookupID.ToString() + "}";
                    try
                    {
                        Process.Start("iexplore", strURLToSpawn);
                    }
                    catch (Exception)
                    {
                    } // The job is to launch IE as is.
                    // Any error invokes web page not available hence exception is not required
                }
                // Returns from RowID to the row element, so the caller's navigator ends where it
                // started.
                xpnSource.MoveToParent();
            }
        }

        /// <summary>
        /// Empties the meeting subject, venue and attendees form variables and the current notes
        /// field. Each of the four paths must exist, because the SelectSingleNode result is used
        /// directly.
        /// </summary>
        private void ClearCurrentMeetingNotes()
        {
            XPathNavigator xpn = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:MeetingSubject", _xmlNsManager);
            xpn.SetValue(string.Empty);
            xpn = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:MeetingVenue", _xmlNsManager);
            xpn.SetValue(string.Empty);
            xpn = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:Attendees", _xmlNsManager);
            xpn.SetValue(string.Empty);
            xpn = _xpNavigator.SelectSingleNode("/my:myFields/my:SecCurrentMeetingNotes/my:ChildrenCurrentMeetingNotes/my:CMNotes", _xmlNsManager);
            xpn.SetValue(string.Empty);
        }

        /// <summary>
        /// Flips a section's Visible attribute between "true" and "false" and copies the matching
        /// caption into ButtonCaptionDisplay: ButtonCaptionUnhide when hiding and ButtonCaptionHide
        /// when showing. The caller's own navigator is moved while this runs.
        /// </summary>
        private void ToggelSection(XPathNavigator xpnSection)
        {
            string strButCaption = string.Empty;
            if (xpnSection.MoveToAttribute("Visible", xpnSection.NamespaceURI))
            {
                // Only "true", in any case, counts as visible. Any other value, an empty one
                // included, is switched to "true".
                if (xpnSection.Value.ToLower().Equals("true"))
                {
                    xpnSection.SetValue("false");
                    // MoveToParent from the Visible attribute lands on the section element itself,
                    // where the caption attributes are read and written.
                    if (xpnSection.MoveToParent())
                    {
                        strButCaption = xpnSection.GetAttribute("ButtonCaptionUnhide", xpnSection.NamespaceURI);
                        if (xpnSection.MoveToAttribute("ButtonCaptionDisplay", xpnSection.NamespaceURI))
                        {
                            xpnSection.SetValue(strButCaption);
                        }
                    }
                }
                else
                {
                    xpnSection.SetValue("true");
                    if (xpnSection.MoveToParent())
                    {
                        strButCaption = xpnSection.GetAttribute("ButtonCaptionHide", xpnSection.NamespaceURI);
                        if (xpnSection.MoveToAttribute("ButtonCaptionDisplay", xpnSection.NamespaceURI))
                        {
                            xpnSection.SetValue(strButCaption);
                        }
                    }
                }
                // When ButtonCaptionDisplay was found, this moves back from that attribute to the
                // section element.
                xpnSection.MoveToParent();
            }
        }

        /// <summary>
        /// Loads the notes linked to the current account and shows them in SecPreviousMeetingNotes
        /// as one combined text.
        /// </summary>
        private void PopulatePreviousMeetingNotes()
        {
            // The path has no leading slash, so it is evaluated from wherever _xpNavigator
            // currently points. The section supplies the FetchXml template and the EntityName.
            XPathNavigator xpnPrevMeetingNotes = _xpNavigator.SelectSingleNode("my:myFields/my:SecPreviousMeetingNotes", _xmlNsManager);
            string strFetchXml = xpnPrevMeetingNotes.GetAttribute("FetchXml", xpnPrevMeetingNotes.NamespaceURI);
            string strEntityName = xpnPrevMeetingNotes.GetAttribute("EntityName", xpnPrevMeetingNotes.NamespaceURI);
            FetchXMLReplAttributes fxmlReplAttributes;
            ArrayList alReplecementAttributes = new ArrayList();
            // FetchXMLReplAttributes is used without new and then has its fields assigned, so it
            // is a value type. The ArrayList receives a boxed copy carrying the single condition
            // objectid eq _strAccountRowID.
            fxmlReplAttributes.strCondition = "objectid";
            fxmlReplAttributes.strCondtionValue = _strAccountRowID;
            fxmlReplAttributes.strOperator = "eq";
            alReplecementAttributes.Add(fxmlReplAttributes);
            string strFetchXMLToSend = GenerateFetchXml(strEntityName, strFetchXml, alReplecementAttributes);
            BusinessConnector.GenericBusinessEntityCollection gbecPreviousMeetingNotes = new BusinessConnector.GenericBusinessEntityCollection();
            BusinessConnector.GenericBusinessEntityCollection gbecEntities = new BusinessConnector.GenericBusinessEntityCollection();
            try
            {
                // COUNT is passed to the retrieval call and also caps the loop below.
                gbecEntities = _businessConnector.RetrieveAllEntities(strEntityName, strFetchXMLToSend, COUNT);
                if (gbecEntities.Count > 0)
                {

                    // The first entity is reused as the one record handed to the form, and its
                    // first attribute will hold the combined text.
                    BusinessConnector.GenericBusinessEntity gbe = gbecEntities[0];
                    string strAppended = string.Empty;
                    int iCount = 0;
                    foreach (BusinessConnector.GenericBusinessEntity gbEntity in gbecEntities)
                    {
                        // Example: with COUNT 2 and notes "a", "b" and "c", the counter reads 0, 1
                        // and 2, so the third check breaks. The text becomes
                        // "\na\n----…\nb\n----…", with each note preceded by a newline and
                        // followed by a dashed line.
                        if (iCount++ == COUNT)
                        {
                            break;
                        }
                        strAppended = strAppended + "\n" + gbEntity.collection[0].Value.ToString();
                        strAppended = strAppended + "\n--------------------------------------------------";
                    }
                    // The overwrite comes after the loop, so the first entity's own note was read
                    // in the first iteration before its value is replaced.
                    gbe.collection[0].Value = strAppended;
                    gbecPreviousMeetingNotes.Add(gbe);
                }
            }
            catch (Exception ex)
            {
                // On any failure the message shows the entity name, a resource text and the
                // exception message. The method returns without touching the form section.
                MessageBox.Show("Entity Name: " + strEntityName + "\n" + Properties.Resources.ErrorInLogoff + "\n" + ex.Message, Properties.Resources.Error,
                MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // When no notes are found, an empty collection is passed on to PopulateFormSection.
            if (gbecPreviousMeetingNotes != null)
                PopulateFormSection("/my:SecPreviousMeetingNotes", gbecPreviousMeetingNotes);
        }
    }
}
