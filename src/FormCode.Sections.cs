/*
 * Reads and writes the InfoPath form's XML through _xpNavigator. It builds the list of section
 * paths, caches empty-row templates for dynamic sections, fills combo box and pick list entries
 * and master/detail sections from BusinessConnector results, and turns dirty rows into a change
 * summary. PopulateSectionList must run first, because ShowChangeSummary, SetAllSectionsNotDirty
 * and PopulateMappingTableForDynamicSections walk the paths it collects. PopulateMasterSection and
 * PopulateSubSection append copies of the templates stored by
 * PopulateMappingTableForDynamicSections. Loaded values are written together with an OldValue
 * attribute, which ShowChangeSummary later compares to detect edits.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml.Xsl;
using Microsoft.Office.InfoPath;
using Microsoft.Win32;
using BusinessConnector;

namespace CRMCustomerJournal
{
	public partial class FormCode
    {
        /// <summary>
        /// Walks every listed section except the current meeting notes and collects two kinds of
        /// change. The first is field edits on existing dirty rows, kept as SummarySection entries.
        /// The second is whole dirty rows whose RowID is "new" or empty, grouped per section in
        /// NewlyAddedRow entries. If either kind is found it opens CSummaryForm modally; otherwise
        /// it sets _fUpdateToCRM directly. Dirty product sub-rows never appear in the summary; they
        /// only set _fUpdateToCRM.
        /// </summary>
        private void ShowChangeSummary()
        {
            // SummarySection values for edited fields of existing rows, in document order.
            ArrayList arrSummaryChanges = new ArrayList();
            // Keyed by the section's SectionName attribute; each value holds one label list plus a
            // list of value lists, one value list per new row.
            Hashtable newlyAddedRows = new Hashtable();

                string name = string.Empty;
                string newValue = string.Empty;
                string secname = string.Empty;
                string oldValue = string.Empty;
                string strRowID = string.Empty;
                string strIsdirty = string.Empty;
                XPathNavigator xpnSection = null;
                XPathNodeIterator xpniRows = null;

            foreach (string sec in _sectionsList)
            {
                //don't show changes to the Notes, we are anyway creating new notes
                if (sec.Equals("/my:SecCurrentMeetingNotes"))
                    continue;

                // Paths in _sectionsList begin with "/", so FORMROOT + sec addresses the section
                // element directly; SectionName is the label shown in the summary, not the element
                // name.
                xpnSection = _xpNavigator.SelectSingleNode(FORMROOT + sec, _xmlNsManager);
                secname = xpnSection.GetAttribute("SectionName", xpnSection.NamespaceURI);

                xpniRows = xpnSection.SelectChildren(XPathNodeType.Element);

                XPathNavigator xpnRows = null;
              
                while(xpniRows.MoveNext())
                {
                    xpnRows = xpniRows.Current;
                    // RowID is read from the row's child and the navigator is moved back, because
                    // the Dirty attribute below must be read from the row itself. If a row has no
                    // RowID child, strRowID keeps the value read for the previous row.
                    if (xpnRows.MoveToChild("RowID", xpnRows.NamespaceURI))
                    {
                        strRowID = xpnRows.Value;
                        xpnRows.MoveToParent();
                    }

                    // GetAttribute returns an empty string when Dirty is missing, so such rows
                    // fail both "true" tests and are skipped.
                    strIsdirty = xpnRows.GetAttribute("Dirty", xpnRows.NamespaceURI);

                  
                    XPathNodeIterator xpniFields = null;
                    XPathNavigator xpnField = null;

                    try
                    {
                        // Existing rows are those with a RowID that is neither "new" nor empty;
                        // Dirty is compared case-insensitively, so "True" also counts.
                        if (strIsdirty.ToLower().Equals("true") && !strRowID.Equals("new") && !strRowID.Equals(""))
                        {
                            xpniFields = xpnRows.SelectChildren(XPathNodeType.Element);
                            while (xpniFields.MoveNext())
                            {
                                xpnField = xpniFields.Current;

                                // MandatoryFK carries the lookup key written by
                                // PopulateMasterSection rather than a displayed value, so it is
                                // not summarised.
                                if (xpnField.LocalName.Equals("MandatoryFK"))
                                    continue;
                                // A product sub-section is not listed field by field; one dirty
                                // child row is enough to mark the form for update.
                                // Convert.ToBoolean throws on a missing or non-boolean Dirty
                                // attribute, which lands in the catch below and reports the
                                // section.
                                if (xpnField.LocalName.Equals("SubSectionProducts"))
                                {
                                    XPathNodeIterator xpnChildSec = xpnField.SelectChildren(XPathNodeType.Element);
                                    while (xpnChildSec.MoveNext())
                                    {
                                        if(Convert.ToBoolean(xpnChildSec.Current.GetAttribute("Dirty", xpnChildSec.Current.NamespaceURI)))
                                        {
                                            _fUpdateToCRM = true;
                                            break;
                                        }
                                    }
                                    
                                    continue;
                                }



                                // OldValue holds the value PopulateMasterSection loaded, so a
                                // difference means the field was edited; the Name attribute
                                // supplies the business attribute name used as the label.
                                newValue = xpnField.Value;
                                name = xpnField.GetAttribute("Name", xpnField.NamespaceURI);
                                oldValue = xpnField.GetAttribute("OldValue", xpnField.NamespaceURI);
                                if (!newValue.Equals(oldValue) && !xpnField.LocalName.Equals("RowID"))
                                {
                                    // SummarySection is assigned field by field without new, so it
                                    // is a struct and each Add stores a boxed copy.
                                    SummarySection objChange;
                                    objChange.Name = name;
                                    // CreditHold is shown as Yes/No regardless of the stored old
                                    // value: a new value of "1" is reported as No to Yes, anything
                                    // else as Yes to No.
                                    if (xpnField.LocalName.Equals("CreditHold"))
                                    {
                                        if (xpnField.Value.Equals("1"))
                                        {
                                            newValue = "Yes";
                                            oldValue = "No";
                                        }
                                        else
                                        {
                                            newValue = "No";
                                            oldValue = "Yes";
                                        }
                                    }
                                    objChange.NewValue = newValue;
                                    objChange.OldValue = oldValue;
                                    objChange.SectionName = secname;
                                    arrSummaryChanges.Add(objChange);
                                    oldValue = string.Empty;
                                }
                            }
                        }
                        else
                        {
                            // RowID "new" is what PopulateMappingTableForDynamicSections writes
                            // into sub-section templates, so rows appended from those templates
                            // are reported here as added rows.
                            if ((strRowID.Equals("new") || strRowID.Equals("")) && strIsdirty.ToLower().Equals("true"))
                            {
                                xpniFields = xpnRows.SelectChildren(XPathNodeType.Element);
                                ArrayList arrNewHeader = new ArrayList();
                                ArrayList arrValues = new ArrayList();
                                while (xpniFields.MoveNext())
                                {
                                    xpnField = xpniFields.Current;

                                    if (xpnField.LocalName.Equals("SubSectionProducts"))
                                    {
                                        XPathNodeIterator xpnChildSec = xpnField.SelectChildren(XPathNodeType.Element);
                                        while (xpnChildSec.MoveNext())
                                        {
                                            if (Convert.ToBoolean(xpnChildSec.Current.GetAttribute("Dirty", xpnChildSec.Current.NamespaceURI)))
                                            {
                                                _fUpdateToCRM = true;
                                                break;
                                            }
                                        }
                                        continue;
                                    }
                                    newValue = xpnField.Value;
                                    name = xpnField.GetAttribute("Name", xpnField.NamespaceURI);
                                    // Labels are gathered only for the first new row of a section,
                                    // so later rows must list their fields in the same order for
                                    // the values to line up under them. Any field whose Name is
                                    // recid in any letter case is left out of both lists.
                                    if (newlyAddedRows[secname] == null)
                                    {
                                        if (!name.ToLower().Equals("recid"))
                                        {
                                            arrNewHeader.Add(name);
                                            arrValues.Add(newValue);
                                        }

                                    }
                                    else
                                    {
                                        if (!name.ToLower().Equals("recid"))
                                            arrValues.Add(newValue);
                                    }
                                }

                                // NewlyAddedRow is a struct, so reading it from the Hashtable
                                // yields an unboxed copy. ListValues is a shared ArrayList
                                // reference, so the Add reaches the stored list, and the
                                // write-back keeps the entry in step.
                                if (newlyAddedRows[secname] == null)
                                {
                                    NewlyAddedRow newRows;
                                    newRows.ListLabels = arrNewHeader;
                                    newRows.ListValues = new ArrayList();
                                    newRows.ListValues.Add(arrValues);
                                    newlyAddedRows.Add(secname, newRows);
                                }
                                else
                                {
                                    NewlyAddedRow newRows = (NewlyAddedRow)newlyAddedRows[secname];
                                    newRows.ListValues.Add(arrValues);
                                    newlyAddedRows[secname] = newRows;
                                }
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        // A failure affects only the current row; the loop goes on with the next
                        // row and section.
                        MessageBox.Show("Error in Section: " + secname + "\n" + err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            // When neither list has entries, the form is marked for update without a dialog;
            // otherwise the summary form receives both tables and this form.
            if ((newlyAddedRows.Count > 0) || (arrSummaryChanges.Count > 0))
            {
                CSummaryForm frmSummaryForm = new CSummaryForm();
                frmSummaryForm.Initialize(newlyAddedRows, arrSummaryChanges, this);

                frmSummaryForm.ShowDialog();
            }
            else _fUpdateToCRM = true;
        }

        /// <summary>
        /// Treats a section as empty when it holds at most one row and that row's RowID is "0" or
        /// empty; two or more rows always count as not empty. Count works on a copy of the
        /// iterator, so the MoveNext below still starts at the first row.
        /// </summary>
        private bool IsEmpty(XPathNavigator xpnSection)
        {
            bool fIsEmpty = false;

            XPathNodeIterator xpniRows = xpnSection.SelectChildren(XPathNodeType.Element);
            if (xpniRows.Count > 1)
            {
                fIsEmpty = false;
            }
            else
            {
                xpniRows.MoveNext();
                XPathNavigator xpnRID = xpniRows.Current;
                // If the row has no RowID child, the navigator stays on the row and the row's
                // whole text is compared instead.
                xpnRID.MoveToChild("RowID", xpnRID.NamespaceURI);
                if (xpnRID.Value.Equals("0") || xpnRID.Value.Equals(""))
                {
                    fIsEmpty = true;
                }
                else
                {
                    fIsEmpty = false;
                }
                xpnRID.MoveToParent();
            }
            return fIsEmpty;
        }

        /// <summary>
        /// Reads the ServerName string from the HKLM key named in the resources, caches it in
        /// _ServerName and returns it. A missing key leaves key null, so GetValue throws. That and
        /// any other failure, such as a non-string value, is swallowed and leaves the result empty.
        /// </summary>
        private string GetServerName()
        {
            RegistryKey key = null;
            string servername = string.Empty;

            try
            {

                key = Registry.LocalMachine.OpenSubKey(Properties.Resources.RegistryPath);
                servername = (string)key.GetValue("ServerName", string.Empty);
            }
            catch
            {
            }

            // The key is closed outside the try, so it is released whether or not the read
            // succeeded.
            if (key != null)
                key.Close();

            _ServerName = servername;
            return servername;
        }

        /// <summary>
        /// Uses the same registry key as GetServerName; a missing Count value defaults to "20". Any
        /// failure returns an empty string, which makes Convert.ToInt32 in PopulateComboBoxFields
        /// throw inside its own try, so that list stays empty.
        /// </summary>
        private string GetProductCount()
        {
            RegistryKey key = null;
            string ProductCount = string.Empty;

            try
            {

                key = Registry.LocalMachine.OpenSubKey(Properties.Resources.RegistryPath);
                ProductCount = (string)key.GetValue("Count", "20");
            }
            catch
            {
            }

            if (key != null)
                key.Close();

            _ProductCount = ProductCount;
            return _ProductCount;
        }

        /// <summary>
        /// Clears only the first element under SecCurrentMeetingNotes; further siblings keep their
        /// values. The path has no leading slash, so it is resolved relative to the current
        /// position of _xpNavigator.
        /// </summary>
        private void ClearCurrentNotesNodes()
        {
            XPathNavigator xpnCurrentNotes = _xpNavigator.SelectSingleNode("my:myFields/my:SecCurrentMeetingNotes", _xmlNsManager);
            XPathNodeIterator xpnNotes = xpnCurrentNotes.SelectChildren(XPathNodeType.Element);
            if (xpnNotes.MoveNext())
            {
                xpnNotes.Current.SetValue(string.Empty);
            }
        }

        /// <summary>
        /// Posts the meeting notes as an annotation on the account whose id is in
        /// FormVariables/CustomerAccountID, with date, subject, venue and attendees as header lines
        /// above the note body. _fNewNoteCreated records the outcome. When the notes are blank or
        /// whitespace the method returns before touching the flag, so its earlier value stays.
        /// </summary>
        private void CreateAndUpdateRecentMeetingNotes(string strSection)
        {
            if (_strNotes.Trim().Length == 0)
                return;

            Annotation objAnnotation = new Annotation();
            objAnnotation.EntityName = "account";
            objAnnotation.EntityId = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:CustomerAccountID", _xmlNsManager).Value;
            objAnnotation.NoteText = "Date:" + _strMeetingDate + "\nSubject:" + _strMeetingSubject + "\nVenue:" + _strMeetingVenue + "\nAttendees:" + _strMeetingAttendees + "\n\n" + _strNotes;
            objAnnotation.Subject = _strMeetingSubject;

            try
            {
                // On an exception the error is shown and the flag set false; the flag becomes true
                // only after CallMethod returns normally.
                _businessConnector.CallMethod(null, "createNote", objAnnotation);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.ErroInNote + "\n" + e.Message, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                _fNewNoteCreated = false;
                return;
            }

            _fNewNoteCreated = true;
        }

        /// <summary>
        /// Resets Dirty to "false" on every row of every listed section, and on each product row
        /// that has a RowID child inside a row's SubSectionProducts. Elements without a Dirty
        /// attribute are left unchanged. Each move on an iterator's Current is undone with
        /// MoveToParent, so the iterator continues from the node it handed out.
        /// </summary>
        private void SetAllSectionsNotDirty()
        {
            XPathNavigator xpnSection = null;
            XPathNodeIterator xpniSecHeader = null;
            foreach (string str in _sectionsList)
            {
                xpnSection = _xpNavigator.SelectSingleNode(FORMROOT + str, _xmlNsManager);
                xpniSecHeader = xpnSection.SelectChildren(XPathNodeType.Element);

                XPathNavigator xpnSecHeader = null;
                while (xpniSecHeader.MoveNext())
                {
                    xpnSecHeader = xpniSecHeader.Current;
                    // MoveToChild moves the row navigator into the sub-section; the MoveToParent
                    // after the inner loop returns it to the row before the row's own Dirty
                    // attribute is set.
                    if (xpnSecHeader.MoveToChild("SubSectionProducts", xpnSecHeader.NamespaceURI))
                    {
                        XPathNodeIterator xpniProductSub = xpnSecHeader.SelectChildren(XPathNodeType.Element);
                        while (xpniProductSub.MoveNext())
                        {
                            // RowID serves only as a test that the element is a product row; the
                            // navigator goes straight back to the row before Dirty is looked up.
                            if (xpniProductSub.Current.MoveToChild("RowID", xpniProductSub.Current.NamespaceURI))
                            {
                                xpniProductSub.Current.MoveToParent();
                                if (xpniProductSub.Current.MoveToAttribute("Dirty", xpniProductSub.Current.NamespaceURI))
                                {
                                    xpniProductSub.Current.SetValue("false");
                                    xpniProductSub.Current.MoveToParent();
                                }
                            }
                        }
                        xpnSecHeader.MoveToParent();
                    }

                    if (xpnSecHeader.MoveToAttribute("Dirty", xpnSecHeader.NamespaceURI))
                    {
                        xpnSecHeader.SetValue("false");
                        xpnSecHeader.MoveToParent();
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when _fFormOnLine is set and rebuilds each list under ComboBoxBindingGroup
        /// from BusinessConnector. Old entries are removed, every retrieved entity is written into
        /// the my:Values template, and a copy is appended. _htComboToValuesMapping gets, per list
        /// element name, a table from entity id to name. Each entity's attribute 0 is used as the
        /// value and attribute 1 as the name, so each list's FetchXml must return attributes in
        /// that order.
        /// </summary>
        private void PopulateComboBoxFields()
        {
            if (_fFormOnLine)
            {
                XPathNavigator xpNavComboBinding = _xpNavigator.SelectSingleNode("my:myFields/my:ComboBoxBindingGroup", _xmlNsManager);
                XPathNodeIterator xpniListData = xpNavComboBinding.SelectChildren(XPathNodeType.Element);
                XPathNavigator xpnSubList = null;
                string strFetchXml = string.Empty;
                string strEntityName = string.Empty;

                _htComboToValuesMapping.Clear();

                while (xpniListData.MoveNext())
                {
                    xpnSubList = xpniListData.Current;
                    // The Values element is captured before the children are deleted; it then
                    // serves as the template whose attributes are rewritten for every entity.
                    XPathNavigator xpnValues = xpnSubList.SelectSingleNode("my:Values", _xmlNsManager);


                    // Deleting a node invalidates the iterator, so the child list is selected
                    // again after each delete until none remain.
                    XPathNodeIterator xpniValueSubList = xpnSubList.SelectChildren(XPathNodeType.Element);
                    while (xpniValueSubList.MoveNext())
                    {
                        xpniValueSubList.Current.DeleteSelf();
                        xpniValueSubList = xpnSubList.SelectChildren(XPathNodeType.Element);
                    }

                    xpnSubList = xpniListData.Current;
                    strFetchXml = xpnSubList.GetAttribute("FetchXml", xpnSubList.NamespaceURI);
                    strEntityName = xpnSubList.GetAttribute("EntityName", xpnSubList.NamespaceURI);

                    GenericBusinessEntityCollection objListEntities = new GenericBusinessEntityCollection();
                    try
                    {
                        // Product and unit lists are fetched with the page size from
                        // GetProductCount; the others use the connector's default call. A failed
                        // fetch is shown and leaves objListEntities as the empty collection
                        // created above, so that list ends with no entries but still gets an empty
                        // mapping.
                        if (xpnSubList.LocalName.Equals("ProductCombo") || xpnSubList.LocalName.Equals("UnitCombo"))
                        {
                            int pagesize = Convert.ToInt32(GetProductCount());
                            objListEntities = _businessConnector.RetrieveAllEntities(strEntityName, strFetchXml, pagesize);
                        }
                        else
                            objListEntities = _businessConnector.RetrieveAllEntities(strEntityName, strFetchXml);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Entity Name: " + strEntityName + "\n" + Properties.Resources.ErrorInLogoff + "\n" + e.Message, Properties.Resources.Information, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }


                    Hashtable htValPair = new Hashtable();
                    foreach (GenericBusinessEntity objEntity in objListEntities)
                    {

                        string Name = string.Empty;
                        string Display = string.Empty;
                        // For a lookup attribute, the lookup's Value goes into Name and its Name
                        // into LookupDisplayString. For other types Display stays empty, so
                        // LookupDisplayString is cleared. Without a Name attribute on the
                        // template, the mapping records empty names.
                        if (xpnValues.MoveToAttribute("Name", xpnValues.NamespaceURI))
                        {
                            if (objEntity.collection[1].Type == BusinessAttributeDataType.Lookup)
                            {
                                Name = ((BusinessConnector.LookupType)objEntity.collection[1].Value).Value;
                                Display = ((BusinessConnector.LookupType)objEntity.collection[1].Value).Name;
                            }
                            else
                                Name = objEntity.collection[1].Value.ToString();
                            xpnValues.SetValue(Name);

                            // sets the value to come into the text part in the control
                            xpnValues.MoveToParent();
                            if (xpnValues.MoveToAttribute("LookupDisplayString", xpnValues.NamespaceURI))
                            {
                                xpnValues.SetValue(Display);
                                xpnValues.MoveToParent();
                            }

                        }
                        if (xpnValues.MoveToAttribute("Value", xpnValues.NamespaceURI))
                        {
                            xpnValues.SetValue(objEntity.collection[0].Value.ToString());
                            xpnValues.MoveToParent();
                        }
                        // AppendChild adds a copy of the template's current XML, so each entry
                        // keeps the attributes set in this pass while the template is reused for
                        // the next entity.
                        xpnSubList.AppendChild(xpnValues);
                        // If two entities share an id, the first name is kept.
                        if (htValPair[objEntity.collection[0].Value.ToString()] == null)
                            htValPair.Add(objEntity.collection[0].Value.ToString(), Name);
                    }

                    // Keyed by the qualified element name; two list elements with the same name
                    // would make Add throw.
                    _htComboToValuesMapping.Add(xpnSubList.Name, htValPair);
                }
            }
        }

        /// <summary>
        /// Rebuilds _htComboToValuesMapping from the entries already in the form, with no server
        /// call and regardless of _fFormOnLine: each child's Value attribute maps to its Name
        /// attribute. Unlike the populate path, Hashtable.Add throws here if two entries of one
        /// list share a Value.
        /// </summary>
        private void RepopulateComboBoxFields()
        {
            XPathNavigator xpNavComboBinding = _xpNavigator.SelectSingleNode("my:myFields/my:ComboBoxBindingGroup", _xmlNsManager);
            XPathNodeIterator xpniListData = xpNavComboBinding.SelectChildren(XPathNodeType.Element);
            XPathNavigator xpnSubList = null;

            _htComboToValuesMapping.Clear();

            while (xpniListData.MoveNext())
            {
                xpnSubList = xpniListData.Current;
                XPathNavigator xpnValues = xpnSubList.SelectSingleNode("my:Values", _xmlNsManager);

                XPathNodeIterator xpniValueSubList = xpnSubList.SelectChildren(XPathNodeType.Element);
                Hashtable htValPair = new Hashtable();
                while (xpniValueSubList.MoveNext())
                {
                    XPathNavigator xpnValuePair = xpniValueSubList.Current;
                    // Attributes are looked up in the namespace of the Values element. The
                    // navigator is moved back to the element after each read, so the next
                    // attribute and the next MoveNext start from it.
                    xpnValuePair.MoveToAttribute("Name", xpnValues.NamespaceURI);
                    string strName = xpnValuePair.Value;

                    xpnValuePair.MoveToParent();
                    xpnValuePair.MoveToAttribute("Value", xpnValues.NamespaceURI);
                    string strValue = xpnValuePair.Value;

                    htValPair.Add(strValue, strName);
                    xpnValuePair.MoveToParent();
                }

                xpnSubList = xpniListData.Current;
                _htComboToValuesMapping.Add(xpnSubList.Name, htValPair);
            }
        }

        /// <summary>
        /// Picklist counterpart of PopulateComboBoxFields for PickListBindingGroup. Options come
        /// from RetrievePicklistOptions for the list's EntityName and AttributeName, and each
        /// PicklistType's Name and Value are written into the Values template before a copy is
        /// appended. _htComboToPickListValuesMapping maps option value to name, keeping the first
        /// name on duplicates.
        /// </summary>
        private void PopulatePickListFields()
        {
            if (_fFormOnLine)
            {
                XPathNavigator xpNavPickListBinding = _xpNavigator.SelectSingleNode("my:myFields/my:PickListBindingGroup", _xmlNsManager);
                XPathNodeIterator xpniListData = xpNavPickListBinding.SelectChildren(XPathNodeType.Element);
                XPathNavigator xpnSubList = null;

                _htComboToPickListValuesMapping.Clear();

                string strAttrName = string.Empty;
                string strEntityName = string.Empty;

                while (xpniListData.MoveNext())
                {
                    xpnSubList = xpniListData.Current;
                    XPathNavigator xpnValues = xpnSubList.SelectSingleNode("my:Values", _xmlNsManager);

                    // remove existing values
                    XPathNodeIterator xpniValueSubList = xpnSubList.SelectChildren(XPathNodeType.Element);
                    while (xpniValueSubList.MoveNext())
                    {
                        xpniValueSubList.Current.DeleteSelf();
                        xpniValueSubList = xpnSubList.SelectChildren(XPathNodeType.Element);
                    }


                    xpnSubList = xpniListData.Current;
                    strAttrName = xpnSubList.GetAttribute("AttributeName", xpnSubList.NamespaceURI);
                    strEntityName = xpnSubList.GetAttribute("EntityName", xpnSubList.NamespaceURI);

                    // retrieve the values
                    ArrayList arrOptions = new ArrayList();
                    try
                    {
                        arrOptions = _businessConnector.RetrievePicklistOptions(strEntityName, strAttrName);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(strAttrName + ":" + strEntityName + "\n" + e.Message);
                        // On failure the list has already been cleared; continue skips it, so it
                        // gets no entry in the mapping at all.
                        continue;
                    }

                    Hashtable htValPair = new Hashtable();
                    // The foreach casts every element of the returned ArrayList to PicklistType.
                    foreach (PicklistType objPickList in arrOptions)
                    {
                        if (xpnValues.MoveToAttribute("Name", xpnValues.NamespaceURI))
                        {
                            xpnValues.SetValue(objPickList.Name);
                            xpnValues.MoveToParent();
                        }
                        if (xpnValues.MoveToAttribute("Value", xpnValues.NamespaceURI))
                        {
                            xpnValues.SetValue(objPickList.Value);
                            xpnValues.MoveToParent();
                        }
                        xpnSubList.AppendChild(xpnValues);
                        if (htValPair[objPickList.Value] == null)
                            htValPair.Add(objPickList.Value, objPickList.Name);
                    }

                    _htComboToPickListValuesMapping.Add(xpnSubList.Name, htValPair);
                }
            }
        }

        /// <summary>
        /// Appends "/" plus the qualified name of each top-level element under FORMROOT to
        /// _sectionsList, skipping the listed non-section fields and groups. The leading slash lets
        /// callers build paths as FORMROOT + entry and matches literals such as
        /// "/my:SecCurrentMeetingNotes". Entries are appended, not replaced, so a second call lists
        /// every section twice.
        /// </summary>
        private void PopulateSectionList()
        {
            XPathNavigator xpnFormRoot = _xpNavigator.SelectSingleNode(FORMROOT, _xmlNsManager);
            XPathNodeIterator xpniSections = xpnFormRoot.SelectChildren(XPathNodeType.Element);
            string strName = string.Empty;
            while (xpniSections.MoveNext())
            {
                strName = xpniSections.Current.LocalName;
                // dirty hack to eliminate additional fields like title text and edit text and the field group
                if (!strName.Equals("txtAccountName") && !strName.Equals("fEditFields") && !strName.Equals("ComboBoxBindingGroup") && !strName.Equals("group1") && !strName.Equals("group2") && !strName.Equals("group3") && !strName.Equals("field1"))
                {
                    _sectionsList.Add("/" + xpniSections.Current.Name);
                }
            }
        }

        /// <summary>
        /// Fills _htDynamicSectionToEmptyRowMapping with row templates. Each section marked
        /// Dynamic="true" maps to its first row, and each of the three fixed parent sections maps
        /// to a navigator on its first row. Each paired child sub-section maps to a navigator on
        /// its first child row. PopulateMasterSection and PopulateSubSection append these to add
        /// rows, so this must run before them.
        /// </summary>
        private void PopulateMappingTableForDynamicSections()
        {
            XPathNavigator xpnSection = null;
            string strSecAttr = string.Empty;
            XPathNodeIterator xpniSecNodes = null;
            XPathNavigator xpnSecNode = null;
            XPathNodeIterator xpniParent = null;
            XPathNavigator xpnParent = null;

            // go through sections
            foreach (string str in _sectionsList)
            {
                xpnSection = _xpNavigator.SelectSingleNode(FORMROOT + str, _xmlNsManager);
                strSecAttr = xpnSection.GetAttribute("Dynamic", xpnSection.NamespaceURI);
                if (strSecAttr.ToLower().Equals("true"))
                {
                    xpniSecNodes = xpnSection.SelectChildren(XPathNodeType.Element);
                    if (xpniSecNodes.MoveNext())
                    {
                        xpnSecNode = xpniSecNodes.Current;
                    }
                    // If a dynamic section has no rows, xpnSecNode keeps the previous section's
                    // row, or null.
                    _htDynamicSectionToEmptyRowMapping.Add(str, xpnSecNode);
                }
            }

            // The three lists are parallel by index: parent section path, sub-section path inside
            // its rows, and the element name of a sub-section row. For example, index 0 pairs
            // SectionOpportunitiesActive with SubSectionProducts and its FieldsProduct rows.
            ArrayList arrParent = new ArrayList();
            ArrayList arrChild = new ArrayList();
            ArrayList arrChildRows = new ArrayList();

            arrParent.Add("/my:SectionOpportunitiesActive");
            arrParent.Add("/my:SectionQuote");
            arrParent.Add("/my:SecActiveQuotations");
            arrChild.Add("/my:SubSectionProducts");
            arrChild.Add("/my:SubSectionQuoteProduct");
            arrChild.Add("/my:SecQuotationLines");
            arrChildRows.Add("FieldsProduct");
            arrChildRows.Add("FieldsSubSectionProduct");
            arrChildRows.Add("FieldsQuotationLines");

            // expensive call, but for one time some performance hits are ok
            // go through dynamic sections
            int iCount = arrParent.Count;
            string strSecName = string.Empty;
            for (int iIndex = 0; iIndex < iCount; iIndex++)
            {
                xpnSection = _xpNavigator.SelectSingleNode(FORMROOT + arrParent[iIndex].ToString(), _xmlNsManager);
                xpniParent = xpnSection.SelectChildren(XPathNodeType.Element);
                if (xpniParent.MoveNext())
                {
                    // Clone gives an independent navigator on the parent's first row, so walking
                    // its children does not disturb xpniParent; it points at the same node, not a
                    // copy.
                    xpnParent = xpniParent.Current.Clone();

                    xpniSecNodes = xpnParent.SelectChildren(XPathNodeType.Element);
                    while (xpniSecNodes.MoveNext())
                    {
                        strSecName = "/" + xpniSecNodes.Current.Name;
                        // Child paths are compared in the "/" plus qualified name form used in
                        // arrChild.
                        if (strSecName.Equals(arrChild[iIndex].ToString()))
                        {
                            XPathNodeIterator xpniRows = xpniSecNodes.Current.SelectChildren(arrChildRows[iIndex].ToString(), xpniSecNodes.Current.NamespaceURI);
                            if (xpniRows.MoveNext())
                            {
                                XPathNavigator xpnRow = xpniRows.Current.Clone();
                                xpnRow.MoveToChild("RowID", xpnRow.NamespaceURI);
                                // The clone is a navigator on that node, so "new" is written into
                                // the RowID of the sub-section's first row in the form itself.
                                // Rows later appended from this template start with RowID "new".
                                xpnRow.SetValue("new");
                                xpnRow.MoveToParent();

                                // The null check keeps an entry already present, for instance one
                                // added by the Dynamic loop, instead of making Add throw.
                                if (_htDynamicSectionToEmptyRowMapping[arrChild[iIndex].ToString()] == null)
                                    _htDynamicSectionToEmptyRowMapping.Add(arrChild[iIndex].ToString(), xpnRow);
                            }
                        }
                        else
                        {
                            if (xpniSecNodes.Current.LocalName.Equals("RowID"))
                                continue;
                        }
                    }
                }
                // Hashtable.Add throws ArgumentException if the parent path is already a key, for
                // example when the parent section is also marked Dynamic. If the parent has no
                // rows, xpnParent still holds the previous value.
                _htDynamicSectionToEmptyRowMapping.Add(arrParent[iIndex].ToString(), xpnParent);

            }
        }

        /// <summary>
        /// Fills numbered placeholders in the template: the n-th FetchXMLReplAttributes replaces
        /// every ConditionN, OperatorN and ValueN with its strCondition, strOperator and
        /// strCondtionValue. With two entries, Condition1/Operator1/Value1 come from the first and
        /// Condition2/Operator2/Value2 from the second. Replacement is plain text, so "Condition1"
        /// also matches the start of "Condition10" during the first pass. On any exception the
        /// message is shown and the text replaced so far is returned.
        /// </summary>
        private string GenerateFetchXml(string strEntityName, string strFetchXmlTemplate, ArrayList aListReplacementAttr)
        {
            string strGeneratedFetchXml = strFetchXmlTemplate;
            try
            {
                int i = 1;
                string condition = string.Empty;
                string op = string.Empty;
                string value = string.Empty;
                foreach (FetchXMLReplAttributes strTemp in aListReplacementAttr)
                {
                    condition = "Condition" + i;
                    op = "Operator" + i;
                    value = "Value" + i;

                    strGeneratedFetchXml = strGeneratedFetchXml.Replace(condition, strTemp.strCondition).Replace(op, strTemp.strOperator).Replace(value, strTemp.strCondtionValue);
                    i++;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return strGeneratedFetchXml;
        }

        /// <summary>
        /// Rebuilds a dynamic section from aListMasterSlave. Every existing row is removed, one
        /// copy of the section's empty-row template is appended and cleared, and each MasterSlave
        /// item then fills one row, appending further template copies as needed. Fields are filled
        /// by position: the k-th element child of a row takes the k-th attribute of the item's
        /// first Master entity. The element named by the SubSection attribute is skipped and filled
        /// from the item's Slave collection by PopulateSubSection. Any failure, including an empty
        /// list reaching index 0, is reported with the section path and stops the filling.
        /// </summary>
        private void PopulateMasterSection(ArrayList aListMasterSlave, string strSectionRoot, string strSectionChild)
        {
            try
            {
                XPathNavigator xpnSectionRoot = _xpNavigator.SelectSingleNode(FORMROOT + strSectionRoot, _xmlNsManager);
                // SubSection holds the local name of the nested sub-section element inside each
                // row.
                string strSubSectionName = xpnSectionRoot.GetAttribute("SubSection", xpnSectionRoot.NamespaceURI);


                XPathNodeIterator xpnSectionChildren = xpnSectionRoot.SelectChildren(XPathNodeType.Element);
                int iFormRowCount = aListMasterSlave.Count;

                XPathNavigator xpnRow = null;
                XPathNodeIterator xpniRowChild = null;

                // remove existing rows
                while (xpnSectionChildren.MoveNext())
                {
                    xpnSectionChildren.Current.DeleteSelf();
                    xpnSectionChildren = xpnSectionRoot.SelectChildren(XPathNodeType.Element);
                }


                // AppendChild adds a copy of the template's XML, so the cached entry can be
                // appended again for later rows.
                xpnSectionRoot.AppendChild((XPathNavigator)_htDynamicSectionToEmptyRowMapping[strSectionRoot]);
                xpnSectionChildren = xpnSectionRoot.SelectChildren(XPathNodeType.Element);

                // counting the number of rows currently in the form
                while (xpnSectionChildren.MoveNext())
                {
                    xpnRow = xpnSectionChildren.Current;
                    xpniRowChild = xpnRow.SelectChildren(XPathNodeType.Element);

                    // emptying the fields
                    while (xpniRowChild.MoveNext())
                    {
                        // Inside the sub-section, fields two levels down (sub-section row, then
                        // its fields) are cleared; other fields are cleared directly.
                        if (xpniRowChild.Current.LocalName.Equals(strSubSectionName))
                        {
                            XPathNodeIterator xpniTemp = xpniRowChild.Current.SelectChildren(XPathNodeType.All);
                            while (xpniTemp.MoveNext())
                            {
                                XPathNodeIterator xpniTemp2 = xpniTemp.Current.SelectChildren(XPathNodeType.Element);
                                while (xpniTemp2.MoveNext())
                                {
                                    xpniTemp2.Current.SetValue(string.Empty);
                                }
                            }
                        }
                        else
                            xpniRowChild.Current.SetValue(string.Empty);
                    }
                }

                // get the count of existing rows
                int iExtraRowCount = xpnSectionRoot.SelectChildren(XPathNodeType.Element).Count;

                // The row count above is taken after clearing, normally the single template copy.
                // Only the first item's Master is tested; if it is empty, no row is filled.
                if (((MasterSlave)aListMasterSlave[0]).Master.Count > 0)
                {
                    for (int i = 0; i < iFormRowCount; i++)
                    {
                        XPathNodeIterator xpniRoot = xpnSectionRoot.SelectChildren(XPathNodeType.Element);

                        // check if the number of rows in the form is less than the
                        // number of rows required to be displayed, if yes then add a blank row
                        if ((i != 0) && ((iFormRowCount - iExtraRowCount) > 0) && (i >= iExtraRowCount))
                        {
                            // A row is added for each item beyond the rows already present, never
                            // for item 0. With one existing row and three items, item 0 uses that
                            // row and items 1 and 2 each append a template copy, giving three
                            // rows.
                            xpnSectionRoot.AppendChild((XPathNavigator)_htDynamicSectionToEmptyRowMapping[strSectionRoot]);
                        }

                        // populate the dynamic section 
                        xpniRoot = xpnSectionRoot.SelectChildren(XPathNodeType.Element);
                        // The iterator is advanced i + 1 times, so it stops on row i counted from
                        // zero.
                        xpniRoot.MoveNext();
                        for (int j = 0; j < i; j++)
                        {
                            xpniRoot.MoveNext();
                        }
                        xpnRow = xpniRoot.Current;
                        XPathNodeIterator xpniParent = xpnRow.SelectChildren(XPathNodeType.Element);


                        // The field count comes from the item's first Master entity; only that
                        // entity, objMasterRow[0], is read below.
                        int iSlaveCount = ((MasterSlave)aListMasterSlave[i]).Master[0].collection.Count;
                        XPathNavigator xpnField = null;

                        GenericBusinessEntityCollection objMasterRow = ((MasterSlave)aListMasterSlave[i]).Master;
                        for (int iChildAttrCount = 0; iChildAttrCount < iSlaveCount; iChildAttrCount++)
                        {
                            xpniParent.MoveNext();
                            xpnField = xpniParent.Current;
                            if (xpnField.LocalName.Equals(strSubSectionName))
                            {
                                // Decrementing keeps the attribute index in place, so the
                                // sub-section element consumes no attribute and the next field
                                // element takes it. The master row number is passed 1-based.
                                iChildAttrCount--;
                                PopulateSubSection(((MasterSlave)aListMasterSlave[i]).Slave, strSubSectionName, strSectionRoot, (i + 1));
                            }
                            else
                            {
                                // new code for data type
                                BusinessAttributeDataType type = objMasterRow[0].collection[iChildAttrCount].Type;
                                string strValue = string.Empty;
                                if (type == BusinessAttributeDataType.Picklist)
                                {
                                    PicklistType objPickList = (PicklistType)objMasterRow[0].collection[iChildAttrCount].Value;
                                    strValue = objPickList.Name;
                                }
                                else if (type == BusinessAttributeDataType.Lookup)
                                {
                                    LookupType objLookup = (LookupType)objMasterRow[0].collection[iChildAttrCount].Value;
                                    // MandatoryFK receives the lookup's key value; other lookup
                                    // fields receive its display name.
                                    if (xpnField.LocalName.Equals("MandatoryFK"))
                                        strValue = objLookup.Value;
                                    else
                                        strValue = objLookup.Name;
                                }
                                else
                                {
                                    if (objMasterRow[0].collection[iChildAttrCount].Value != null)
                                        strValue = (objMasterRow[0].collection[iChildAttrCount].Value).ToString();
                                }


                                if (strValue != null)
                                {
                                    // show dates as short dates, leaving empty ones empty
                                    if (type == BusinessAttributeDataType.DateTime && strValue.Length > 0)
                                    {
                                        // Convert.ToDateTime parses with the current culture and
                                        // ToShortDateString formats the same way, so a stored date
                                        // and time is shown as the date only.
                                        strValue = Convert.ToDateTime(strValue).ToShortDateString();
                                    }
                                    xpnField.SetValue(strValue);
                                }
                                else
                                    xpnField.SetValue(string.Empty);
                                // OldValue gets the same text as the field, so a freshly loaded
                                // row shows no differences in ShowChangeSummary until a value is
                                // edited.
                                if (xpnField.MoveToAttribute("OldValue", xpnField.NamespaceURI))
                                {
                                    if (strValue != null)
                                        xpnField.SetValue(strValue);
                                    else
                                        xpnField.SetValue(string.Empty);
                                    xpnField.MoveToParent();
                                }
                                // Type receives the business data type name only for non-empty
                                // values, so an empty field keeps whatever Type the template
                                // carried.
                                xpnField.MoveToAttribute("Type", xpnField.NamespaceURI);

                                if (strValue != null)
                                {
                                    if (strValue.Length > 0)
                                        xpnField.SetValue(objMasterRow[0].collection[iChildAttrCount].Type.ToString());
                                }

                                xpnField.MoveToParent();

                                // Name receives the business attribute name, which
                                // ShowChangeSummary uses as the change label.
                                xpnField.MoveToAttribute("Name", xpnField.NamespaceURI);
                                xpnField.SetValue((objMasterRow[0].collection[iChildAttrCount].Attribute).ToString());
                                xpnField.MoveToParent();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(strSectionRoot + "\n" + e.Message);
            }
        }

        /// <summary>
        /// Fills the sub-section named strSectionChild inside row iMasterRowNumber (1-based) of the
        /// master section, one child entity per sub-row. It uses the same positional field mapping
        /// as PopulateMasterSection but has no date formatting and no nested sub-sections. Extra
        /// sub-rows come from the template stored under "/my:" plus the sub-section name. If the
        /// row has no such child element, nothing is written.
        /// </summary>
        private void PopulateSubSection(GenericBusinessEntityCollection objChild, string strSectionChild, string strSectionMaster, int iMasterRowNumber)
        {
            XPathNavigator xpnMasterSection = _xpNavigator.SelectSingleNode(FORMROOT + strSectionMaster, _xmlNsManager);
            XPathNodeIterator xpniChildSections = xpnMasterSection.SelectChildren(XPathNodeType.Element);
            XPathNavigator xpnChildSection = null;
            XPathNavigator xpnRow = null;

            int iCount = 0;

            // place the incoming node
            while (xpniChildSections.MoveNext())
            {
                // iCount is compared before it is incremented, so the loop stops on the n-th row.
                // For row 2, the first MoveNext compares 0 with 1, and the second compares 1 with
                // 1 and breaks.
                if (iCount++ == iMasterRowNumber - 1)
                {
                    break;
                }
            }
            xpnChildSection = xpniChildSections.Current;
            // MoveToChild looks for the local name in the row's namespace and moves the iterator's
            // Current into the sub-section; the iterator is not used afterwards.
            if (!xpnChildSection.MoveToChild(strSectionChild, xpniChildSections.Current.NamespaceURI))
            {
                xpnChildSection = null;
            }
            else
            {
                int iChildCount = objChild.Count;
                int iExtraRowCount = xpnChildSection.SelectChildren(XPathNodeType.Element).Count;
                for (int i = 0; i < iChildCount; i++)
                {
                    XPathNodeIterator xpniChildSec = xpnChildSection.SelectChildren(XPathNodeType.Element);

                    // check if the number of rows in the form is less than the
                    // number of rows required to be displayed, if yes then add a blank row
                    if (i != 0 && (iChildCount - iExtraRowCount) > 0 && i >= iExtraRowCount)
                    {
                        // Same rule as for master rows: each item beyond the sub-rows already
                        // present appends a template copy, and item 0 never does.
                        xpnChildSection.AppendChild((XPathNavigator)_htDynamicSectionToEmptyRowMapping["/my:" + strSectionChild]);
                    }

                    // populate the dynamic section 
                    xpniChildSec = xpnChildSection.SelectChildren(XPathNodeType.Element);
                    // Advancing i + 1 times lands on sub-row i counted from zero.
                    xpniChildSec.MoveNext();
                    for (int j = 0; j < i; j++)
                    {
                        xpniChildSec.MoveNext();
                    }
                    xpnRow = xpniChildSec.Current;
                    XPathNodeIterator xpniRowChild = xpnRow.SelectChildren(XPathNodeType.Element);
                    int iAttrCount = objChild[i].collection.Count;
                    XPathNavigator xpnField = null;
                    for (int iChildAttrCount = 0; iChildAttrCount < iAttrCount; iChildAttrCount++)
                    {
                        xpniRowChild.MoveNext();
                        xpnField = xpniRowChild.Current;

                        // new code for data type
                        BusinessAttributeDataType type = objChild[i].collection[iChildAttrCount].Type;
                        string strValue = string.Empty;
                        if (type == BusinessAttributeDataType.Picklist)
                        {
                            PicklistType objPickList = (PicklistType)objChild[i].collection[iChildAttrCount].Value;
                            strValue = objPickList.Name;
                        }
                        else if (type == BusinessAttributeDataType.Lookup)
                        {
                            LookupType objLookup = (LookupType)objChild[i].collection[iChildAttrCount].Value;
                            // As in master rows, MandatoryFK takes the lookup key and other lookup
                            // fields take the display name.
                            if (xpnField.LocalName.Equals("MandatoryFK"))
                                strValue = objLookup.Value;
                            else
                                strValue = objLookup.Name;
                        }
                        else
                        {
                            if (objChild[i].collection[iChildAttrCount].Value != null)
                                strValue = (objChild[i].collection[iChildAttrCount].Value).ToString();
                        }

                        if (strValue != null)
                            xpnField.SetValue(strValue);
                        else
                            xpnField.SetValue(string.Empty);
                        // OldValue mirrors the loaded value, as for master rows.
                        if (xpnField.MoveToAttribute("OldValue", xpnField.NamespaceURI))
                        {
                            if (strValue != null)
                                xpnField.SetValue(strValue);
                            else
                                xpnField.SetValue(string.Empty);
                            xpnField.MoveToParent();
                        }
                        // Type is written only for non-empty values, while Name always receives
                        // the attribute name.
                        xpnField.MoveToAttribute("Type", xpnField.NamespaceURI);

                        if (strValue != null)
                        {
                            if (strValue.Length > 0)
                                xpnField.SetValue(objChild[i].collection[iChildAttrCount].Type.ToString());
                        }

                        xpnField.MoveToParent();
                        xpnField.MoveToAttribute("Name", xpnField.NamespaceURI);
                        xpnField.SetValue((objChild[i].collection[iChildAttrCount].Attribute).ToString());
                        xpnField.MoveToParent();
                    }
                }
            }
        }
    }
}
