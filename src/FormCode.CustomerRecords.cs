/*
 * Fills sections of the form's XML data with records belonging to the account held in
 * _strAccountRowID. Most methods read a FetchXml query and an entity name from attributes on a
 * section node, add filter conditions through GenerateFetchXml, fetch the records with
 * _businessConnector.RetrieveAllEntities, and write them back with PopulateFormSection or
 * PopulateMasterSection. Quotes and opportunities run a second query for each parent record to get
 * its line items, then pair each parent with its lines as a MasterSlave entry. Recent wins and
 * losses instead merge each parent's attributes into its child rows and fill one flat list. On any
 * retrieval error a method shows a message box and returns at once, so sections it would have
 * filled later stay unfilled. FormValidationsCheck copies the meeting fields into instance fields
 * and checks that they are complete whenever notes have been typed.
 */
using System;
using System.Xml.XPath;
using Microsoft.Office.InfoPath;
using System.Collections;
using BusinessConnector;
using System.Windows.Forms;

namespace CRMCustomerJournal
{
    public sealed partial class FormCode
    {
        /// <summary>
        /// function to populate orders sections(Active and Invoiced Orders)
        /// </summary>
        private void PopulateOrders()
        {
            //get the values for fetchXmlandEntityName
            XPathNavigator xpNavigator = _xpNavigator.SelectSingleNode("my:myFields/my:SecOrderSummaryActive", _xmlNsManager);
            // The query text and the entity name are stored as attributes on the section node
            // itself, so changing the form template changes what is fetched without any change
            // here.
            string strFetchXml = xpNavigator.GetAttribute("FetchXml", xpNavigator.NamespaceURI);
            string strEntityName = xpNavigator.GetAttribute("EntityName", xpNavigator.NamespaceURI);

            // This variable is declared without new and then has its fields assigned one by one,
            // which compiles only for a struct. Each ArrayList.Add therefore boxes a separate
            // copy, so reusing the variable for the next condition leaves the entries already
            // added unchanged.
            FetchXMLReplAttributes strFetchXMLAttr;
            ArrayList fetchXMLsettings = new ArrayList();
            strFetchXMLAttr.strCondition = "customerid";
            strFetchXMLAttr.strCondtionValue = _strAccountRowID;
            strFetchXMLAttr.strOperator = "eq";
            // The first condition limits the query to the current account, matched on customerid.
            fetchXMLsettings.Add(strFetchXMLAttr);
            // The same variable is overwritten for the second condition. The first entry keeps
            // "customerid" because the earlier Add stored a copy.
            strFetchXMLAttr.strCondition = "statecode";
            strFetchXMLAttr.strCondtionValue = "Active";
            strFetchXMLAttr.strOperator = "eq";
            fetchXMLsettings.Add(strFetchXMLAttr);
            // GenerateFetchXml combines the template query, the entity name and the conditions in
            // the list into the query that is actually sent.
            string modifiedFetchXml = GenerateFetchXml(strEntityName, strFetchXml, fetchXMLsettings);

            //call business conn function using _businessConnector
            GenericBusinessEntityCollection businessEntities = new GenericBusinessEntityCollection();
            // Holds at most COUNT records for display. The full result stays in businessEntities
            // so that its total count can still be shown.
            GenericBusinessEntityCollection limitActiveBusinessEntities = new GenericBusinessEntityCollection();

            try
            {
                // Gets every matching record. The limit is applied afterwards in memory, because
                // the total is also needed.
                businessEntities = _businessConnector.RetrieveAllEntities(strEntityName, modifiedFetchXml);

                //int count for iterating only 5 records
                int count = 0;
                // adding first five records to limitActiveBusinessEntities
                foreach (GenericBusinessEntity businessEntity in businessEntities)
                {
                    // The post-increment compares before adding one. If COUNT were 3, records at
                    // count 0, 1 and 2 are added, and the fourth record sees 3 and stops the loop,
                    // so exactly the first COUNT records are kept.
                    if (count++ >= COUNT)
                        break;
                    limitActiveBusinessEntities.Add(businessEntity);
                }
            }
            catch (Exception ex)
            {
                // The message shows the entity name, a resource text and the exception message.
                // The method then returns, so the invoiced orders section below is not filled.
                System.Windows.Forms.MessageBox.Show("Entity Name: " + strEntityName + "\n" + CRMCustomerJournal.Properties.Resources.ErrorInLogoff + "\n" + ex.Message, CRMCustomerJournal.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (limitActiveBusinessEntities != null)
            {
                // TotalActiveOrders gets the full number of records retrieved, not the trimmed
                // count. With 12 matches and COUNT of 5, the total reads 12 while only 5 rows are
                // shown.
                _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:TotalActiveOrders", _xmlNsManager).SetValue(businessEntities.Count.ToString());
                PopulateFormSection("/my:SecOrderSummaryActive", limitActiveBusinessEntities);
            }

            // The invoiced section repeats the same steps using the query and entity name stored
            // on its own section node.
            xpNavigator = _xpNavigator.SelectSingleNode("my:myFields/my:SecOrdersInvoiced", _xmlNsManager);
            strFetchXml = xpNavigator.GetAttribute("FetchXml", xpNavigator.NamespaceURI);
            strEntityName = xpNavigator.GetAttribute("EntityName", xpNavigator.NamespaceURI);

            // The list is cleared so that the active-orders conditions are not carried into this
            // query. The two entries below are then built in the same order as before.
            fetchXMLsettings.Clear();
            strFetchXMLAttr.strCondition = "customerid";
            strFetchXMLAttr.strCondtionValue = _strAccountRowID;
            strFetchXMLAttr.strOperator = "eq";
            fetchXMLsettings.Add(strFetchXMLAttr);
            strFetchXMLAttr.strCondition = "statecode";
            strFetchXMLAttr.strCondtionValue = "Active";
            strFetchXMLAttr.strOperator = "eq";
            fetchXMLsettings.Add(strFetchXMLAttr);
            modifiedFetchXml = GenerateFetchXml(strEntityName, strFetchXml, fetchXMLsettings);

            //call business conn function using _businessConnector
            GenericBusinessEntityCollection busiEntitiesInvoiced = new GenericBusinessEntityCollection();
            // Holds the first COUNT invoiced records for display, just as
            // limitActiveBusinessEntities does for active ones.
            GenericBusinessEntityCollection limitInvoicedBusinessEntities = new GenericBusinessEntityCollection();

            try
            {
                // As with active orders, all matches are retrieved so their total can be shown
                // before the list is trimmed.
                busiEntitiesInvoiced = _businessConnector.RetrieveAllEntities(strEntityName, modifiedFetchXml);

                //int count for iterating only 5 records
                int count = 0;
                // adding first five records to limitInvoicedBusinessEntities
                foreach (GenericBusinessEntity businessEntity in busiEntitiesInvoiced)
                {
                    // The same post-increment limit as above: the loop stops once COUNT records
                    // have been added.
                    if (count++ >= COUNT)
                        break;
                    limitInvoicedBusinessEntities.Add(businessEntity);
                }
            }
            catch (Exception ex)
            {
                // An error here is reported the same way. Active orders have already been written
                // by this point, so only the invoiced section is affected.
                System.Windows.Forms.MessageBox.Show("Entity Name: " + strEntityName + "\n" + CRMCustomerJournal.Properties.Resources.ErrorInLogoff + "\n" + ex.Message, CRMCustomerJournal.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (limitInvoicedBusinessEntities != null)
            {
                // TotalInvoicedOrders is set from the untrimmed result count, while the section
                // gets only the trimmed list.
                _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:TotalInvoicedOrders", _xmlNsManager).SetValue(busiEntitiesInvoiced.Count.ToString());
                PopulateFormSection("/my:SecOrdersInvoiced", limitInvoicedBusinessEntities);
            }
        }

        /// <summary>
        /// function to retrieve the quote records and details
        /// </summary>
        private void PopulateQuotes()
        {
            //get the values for fetchXmlandEntityName
            XPathNavigator xpNavigator = _xpNavigator.SelectSingleNode("my:myFields/my:SectionQuote", _xmlNsManager);
            // Quote headers are fetched first. Their line items are fetched later with a query
            // stored on the product subsection node.
            string strFetchXml = xpNavigator.GetAttribute("FetchXml", xpNavigator.NamespaceURI);
            string strEntityName = xpNavigator.GetAttribute("EntityName", xpNavigator.NamespaceURI);

            //get the modified fetchxml
            FetchXMLReplAttributes strFetchXMLAttr;
            // Conditions on customer and statecode restrict the header query to this account's
            // quotes that are in the Active state.
            ArrayList fetchXMLsettings = new ArrayList();
            strFetchXMLAttr.strCondition = "customerid";
            strFetchXMLAttr.strCondtionValue = _strAccountRowID;
            strFetchXMLAttr.strOperator = "eq";
            fetchXMLsettings.Add(strFetchXMLAttr);
            strFetchXMLAttr.strCondition = "statecode";
            strFetchXMLAttr.strOperator = "eq";
            strFetchXMLAttr.strCondtionValue = "Active";
            fetchXMLsettings.Add(strFetchXMLAttr);
            string modifiedFetchXml = GenerateFetchXml(strEntityName, strFetchXml, fetchXMLsettings);

            //call business conn function using _businessConnector
            GenericBusinessEntityCollection businessEntities = new GenericBusinessEntityCollection();
            // Starts as null and is set either in the empty-result branch or by each line-item
            // query inside the loop.
            GenericBusinessEntityCollection businessEntitiesChild = null;
            XPathNavigator subSectionnavigator;

            try
            {
                // No record limit is passed here, so every matching quote header comes back.
                businessEntities = _businessConnector.RetrieveAllEntities(strEntityName, modifiedFetchXml); 
            }
            catch (Exception ex)
            {
                // If the header query fails, no quote section is filled at all.
                System.Windows.Forms.MessageBox.Show("Entity Name: " + strEntityName + "\n" + CRMCustomerJournal.Properties.Resources.ErrorInLogoff + "\n" + ex.Message, CRMCustomerJournal.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //If nothing found then populating the headers with the same memory reference
                subSectionnavigator = _xpNavigator.SelectSingleNode("/my:myFields/my:SectionQuote/my:FieldsQuote/my:SubSectionQuoteProduct", _xmlNsManager);
                // From this point strFetchXml and strEntityName describe the line-item query, not
                // the header query. The loop below depends on this swap.
                strFetchXml = subSectionnavigator.GetAttribute("FetchXml", subSectionnavigator.NamespaceURI);
                strEntityName = subSectionnavigator.GetAttribute("EntityName", subSectionnavigator.NamespaceURI);

                // strQuoteID is declared outside the loop. If a header has no quoteid attribute,
                // the search finds nothing and the value from the previous header is used, or the
                // empty string for the first header.
                string strQuoteID = string.Empty;
                ArrayList masterSlaveCollection = new ArrayList();

                // With no quote headers, one pair with an empty master and an empty slave is added
                // and the section is filled right away, so the headers still render with no rows.
                if (businessEntities.Count == 0)
                {
                    MasterSlave masterSlave;
                    masterSlave.Master = new GenericBusinessEntityCollection();
                    masterSlave.Slave = new GenericBusinessEntityCollection();
                    masterSlaveCollection.Add(masterSlave);
                    //initialise for the same memory reference
                    businessEntitiesChild = new GenericBusinessEntityCollection();

                    // The second path is the product subsection inside each quote block.
                    // PopulateMasterSection receives both the master and the subsection paths for
                    // every entry in the list.
                    PopulateMasterSection(masterSlaveCollection, "/my:SectionQuote", "/my:SectionQuote/my:FieldsQuote/my:SubSectionQuoteProduct");

                }
                // Each quote header is handled in turn: its ID is found, its lines are fetched,
                // and it is kept only if it has lines.
                foreach (GenericBusinessEntity rootBusinessEntity in businessEntities)
                {
                    foreach (GenericBusinessAttribute rootBusinessAttr in rootBusinessEntity.collection)
                    {
                        // The attribute name is lowercased before the comparison, so "QuoteId" and
                        // "QUOTEID" both match.
                        if (rootBusinessAttr.Attribute.ToLower().Equals("quoteid"))
                        {
                            strQuoteID = rootBusinessAttr.Value.ToString();
                            break;
                        }
                    }

                    // The line-item query uses a single condition that matches the current
                    // header's quoteid.
                    strFetchXMLAttr.strCondition = "quoteid";
                    strFetchXMLAttr.strCondtionValue = strQuoteID;
                    strFetchXMLAttr.strOperator = "eq";
                    // The list is cleared before each use, so conditions from the header query or
                    // from the previous quote never reach this query.
                    fetchXMLsettings.Clear();
                    fetchXMLsettings.Add(strFetchXMLAttr);
                    modifiedFetchXml = GenerateFetchXml(strEntityName, strFetchXml, fetchXMLsettings);
                    try
                    {
                        // One query is sent per quote header, so ten headers mean ten line-item
                        // requests.
                        businessEntitiesChild = _businessConnector.RetrieveAllEntities(strEntityName, modifiedFetchXml);
                    }
                    catch (Exception ex)
                    {
                        // If a single line-item query fails, the method returns before
                        // PopulateMasterSection runs, and the whole quote section is left unfilled
                        // for this call.
                        System.Windows.Forms.MessageBox.Show("Entity Name: " + strEntityName + "\n" + CRMCustomerJournal.Properties.Resources.ErrorInLogoff + "\n" + ex.Message, CRMCustomerJournal.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    //if atleast one record found then proceeding ahead
                    if (businessEntitiesChild.Count > 0)
                    {
                        // Each kept quote gets its own one-element master collection, which pairs
                        // it with exactly its own line items.
                        GenericBusinessEntityCollection businessEntitiesMaster = new GenericBusinessEntityCollection();
                        businessEntitiesMaster.Add(rootBusinessEntity);
                        MasterSlave masterSlave;
                        masterSlave.Master = businessEntitiesMaster;
                        masterSlave.Slave = businessEntitiesChild;
                        masterSlaveCollection.Add(masterSlave);
                    }
                }

                //if no quote has lines then showing the section empty
                if (masterSlaveCollection.Count == 0)
                    masterSlaveCollection.Add(new MasterSlave { Master = new GenericBusinessEntityCollection() });
                // If there were headers but none had lines, the list now holds one entry with an
                // empty master. Slave is left at its default, null, because the object initializer
                // above sets only Master.
                if (masterSlaveCollection.Count > 0)
                    PopulateMasterSection(masterSlaveCollection, "/my:SectionQuote", "/my:SectionQuote/my:FieldsQuote/my:SubSectionQuoteProduct");

        }

        /// <summary>
        /// function to populate the opportunities records with products in them
        /// </summary>
        private void PopulateOpportunities()
        {
            //get the values for fetchXmlandEntityName
            XPathNavigator xpNavigator = _xpNavigator.SelectSingleNode("my:myFields/my:SectionOpportunitiesActive", _xmlNsManager);
            // Opportunities follow the same master and detail pattern as quotes, with products as
            // the detail rows.
            string strFetchXml = xpNavigator.GetAttribute("FetchXml", xpNavigator.NamespaceURI);
            string strEntityName = xpNavigator.GetAttribute("EntityName", xpNavigator.NamespaceURI);

            //get the modified fetchxml
            FetchXMLReplAttributes strFetchXMLAttr;
            // The conditions select this account's opportunities in the Open state. Quotes use
            // Active instead.
            ArrayList fetchXMLsettings = new ArrayList();
            strFetchXMLAttr.strCondition = "customerid";
            strFetchXMLAttr.strCondtionValue = _strAccountRowID;
            strFetchXMLAttr.strOperator = "eq";
            fetchXMLsettings.Add(strFetchXMLAttr);
            strFetchXMLAttr.strCondition = "statecode";
            strFetchXMLAttr.strOperator = "eq";
            strFetchXMLAttr.strCondtionValue = "Open";
            fetchXMLsettings.Add(strFetchXMLAttr);
            string modifiedFetchXml = GenerateFetchXml(strEntityName, strFetchXml, fetchXMLsettings);

            //call business conn function using _businessConnector
            GenericBusinessEntityCollection businessEntities = new GenericBusinessEntityCollection();
            // Starts as null and is set either in the empty-result branch or by each product query
            // inside the loop.
            GenericBusinessEntityCollection businessEntitiesChild = null;
            XPathNavigator subSectionnavigator;

            try
            {
                // Every open opportunity for the account is retrieved, with no record limit.
                businessEntities = _businessConnector.RetrieveAllEntities(strEntityName, modifiedFetchXml);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Entity Name: " + strEntityName + "\n" + CRMCustomerJournal.Properties.Resources.ErrorInLogoff + "\n" + ex.Message, CRMCustomerJournal.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

                // This XPath begins with /my:myFields, while the quote version begins with
                // /my:SectionQuote. The same full path is passed again to PopulateMasterSection
                // below.
                subSectionnavigator = _xpNavigator.SelectSingleNode("/my:myFields/my:SectionOpportunitiesActive/my:FieldsActiveOpportunities/my:SubSectionProducts", _xmlNsManager);
                strFetchXml = subSectionnavigator.GetAttribute("FetchXml", subSectionnavigator.NamespaceURI);
                strEntityName = subSectionnavigator.GetAttribute("EntityName", subSectionnavigator.NamespaceURI);

                string strOpportunityID = string.Empty;
                ArrayList masterSlaveCollection = new ArrayList();

                // With no opportunities, one pair with empty collections is added and shown, so
                // the section headers still appear.
                if (businessEntities.Count == 0)
                {
                    MasterSlave masterSlave;
                    masterSlave.Master = new GenericBusinessEntityCollection();
                    masterSlave.Slave = new GenericBusinessEntityCollection();
                    masterSlaveCollection.Add(masterSlave);
                    //initialise for the same memory reference
                    businessEntitiesChild = new GenericBusinessEntityCollection();
                    PopulateMasterSection(masterSlaveCollection, "/my:SectionOpportunitiesActive", "/my:myFields/my:SectionOpportunitiesActive/my:FieldsActiveOpportunities/my:SubSectionProducts");
                }
                // Each opportunity's ID is found by a name search that ignores case. As with
                // quotes, the previous ID carries over if an entity has no opportunityid
                // attribute.
                foreach (GenericBusinessEntity rootBusinessEntity in businessEntities)
                {
                    foreach (GenericBusinessAttribute rootBusinessAttr in rootBusinessEntity.collection)
                    {
                        if (rootBusinessAttr.Attribute.ToLower().Equals("opportunityid"))
                        {
                            strOpportunityID = rootBusinessAttr.Value.ToString();
                            break;
                        }
                    }

                    // The product query is filtered only by the current opportunity's ID.
                    strFetchXMLAttr.strCondition = "opportunityid";
                    strFetchXMLAttr.strCondtionValue = strOpportunityID;
                    strFetchXMLAttr.strOperator = "eq";
                    fetchXMLsettings.Clear();
                    fetchXMLsettings.Add(strFetchXMLAttr);
                    modifiedFetchXml = GenerateFetchXml(strEntityName, strFetchXml, fetchXMLsettings);
                    try
                    {
                        // One product query is sent per open opportunity.
                        businessEntitiesChild = _businessConnector.RetrieveAllEntities(strEntityName, modifiedFetchXml);
                    }
                    catch (Exception ex)
                    {
                        // A failure here ends the method before the section is written.
                        System.Windows.Forms.MessageBox.Show("Entity Name: " + strEntityName + "\n" + CRMCustomerJournal.Properties.Resources.ErrorInLogoff + "\n" + ex.Message, CRMCustomerJournal.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    //if atleast one record found then proceeding ahead
                    if (businessEntitiesChild.Count > 0)
                    {
                        // Only opportunities that have at least one product line are added, each
                        // as its own one-element master paired with its product rows.
                        GenericBusinessEntityCollection businessEntitiesMaster = new GenericBusinessEntityCollection();
                        businessEntitiesMaster.Add(rootBusinessEntity);
                        MasterSlave masterSlave;
                        masterSlave.Master = businessEntitiesMaster;
                        masterSlave.Slave = businessEntitiesChild;
                        masterSlaveCollection.Add(masterSlave);
                    }
                }

                //if no opportunity has lines then showing the section empty
                if (masterSlaveCollection.Count == 0)
                    masterSlaveCollection.Add(new MasterSlave { Master = new GenericBusinessEntityCollection() });
                // If no opportunity had products, the fallback entry above has an empty master and
                // a null slave.
                if (masterSlaveCollection.Count > 0)
                    PopulateMasterSection(masterSlaveCollection, "/my:SectionOpportunitiesActive", "/my:myFields/my:SectionOpportunitiesActive/my:FieldsActiveOpportunities/my:SubSectionProducts");
        }

        /// <summary>
        /// function to populate recentwins sections
        /// </summary>
        private void PopulateRecentWins(int iCount)
        {
            // The parent query is written inline here instead of being read from a node attribute.
            // It returns name, statuscode and opportunityid, newest first by createdon, and has
            // two numbered placeholder conditions.
            string strFetchXml = string.Empty;
            string strEntityName = "opportunity";
            strFetchXml = @"<entity name=""opportunity"">
                                <attribute name=""name"" /> 
                                <attribute name=""statuscode"" /> 
                                <attribute name=""opportunityid""/>
                                <order attribute=""createdon"" descending=""true"" />
                                <filter type=""and"">
                                    <condition attribute=""Condition1"" operator=""Operator1"" value=""Value1""/>
                                    <condition attribute=""Condition2"" operator=""Operator2"" value=""Value2""/>
                                </filter>
                              </entity>";
            //get the modified fetchxml
            FetchXMLReplAttributes strFetchXMLAttr;
            // Two settings are added, one for each placeholder condition: Won state first, then
            // the current account.
            ArrayList fetchXMLsettings = new ArrayList();
            strFetchXMLAttr.strCondition = "statecode";
            strFetchXMLAttr.strOperator = "eq";
            strFetchXMLAttr.strCondtionValue = "Won";
            fetchXMLsettings.Add(strFetchXMLAttr);
            strFetchXMLAttr.strCondition = "customerid";
            strFetchXMLAttr.strCondtionValue = _strAccountRowID;
            strFetchXMLAttr.strOperator = "eq";
            fetchXMLsettings.Add(strFetchXMLAttr);
            // The inline query and the two conditions are turned into the query that is sent for
            // the parent opportunities.
            string modifiedFetchXml = GenerateFetchXml(strEntityName, strFetchXml, fetchXMLsettings);

            //call business conn function using _businessConnector
            GenericBusinessEntityCollection businessEntities = new GenericBusinessEntityCollection();
            try
            {
                // The overload with iCount is used, so the caller's count is passed along with the
                // parent query.
                businessEntities = _businessConnector.RetrieveAllEntities(strEntityName, modifiedFetchXml, iCount);
            }
            catch (Exception ex)
            {
                // If the parent query fails, nothing is written to the won section.
                System.Windows.Forms.MessageBox.Show("Entity Name: " + strEntityName + " \n" + CRMCustomerJournal.Properties.Resources.ErrorInLogoff + "\n" + ex.Message, CRMCustomerJournal.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The subsection node is looked up again on every pass of the loop below, though its
            // path never changes.
            XPathNavigator subSectionnavigator = null;

            string strEntityNameChild = string.Empty;
            string strOpportunityID = string.Empty;

            // Child rows from every won opportunity are collected here into one flat list for a
            // single PopulateFormSection call.
            GenericBusinessEntityCollection businessEntitiesChildFiltered = new GenericBusinessEntityCollection();
            GenericBusinessEntityCollection businessEntitiesChild;
            foreach (GenericBusinessEntity businessEntity in businessEntities)
            {
                // The ID is read by position, the third attribute of the returned entity, not by
                // name. It depends on the attribute order of what RetrieveAllEntities returns.
                strOpportunityID = businessEntity.collection[2].Value.ToString();

                // The child query and its entity name come from the won section node, while the
                // parent query above was inline.
                subSectionnavigator = _xpNavigator.SelectSingleNode("my:myFields/my:SecOpportunitiesWon", _xmlNsManager);
                strFetchXml = subSectionnavigator.GetAttribute("FetchXml", subSectionnavigator.NamespaceURI);
                strEntityNameChild = subSectionnavigator.GetAttribute("EntityName", subSectionnavigator.NamespaceURI);

                // The child conditions are opportunityid first, then customerid. The list is
                // cleared first so the parent conditions are removed.
                strFetchXMLAttr.strCondition = "opportunityid";
                strFetchXMLAttr.strCondtionValue = strOpportunityID;
                strFetchXMLAttr.strOperator = "eq";
                fetchXMLsettings.Clear();
                fetchXMLsettings.Add(strFetchXMLAttr);
                // The second child condition also restricts the rows to the current account.
                strFetchXMLAttr.strCondition = "customerid";
                strFetchXMLAttr.strCondtionValue = _strAccountRowID;
                strFetchXMLAttr.strOperator = "eq";
                fetchXMLsettings.Add(strFetchXMLAttr);
                modifiedFetchXml = GenerateFetchXml(strEntityNameChild, strFetchXml, fetchXMLsettings);
                // A new collection is made on each pass. It is replaced at once by the retrieval
                // result whenever that call succeeds.
                businessEntitiesChild = new GenericBusinessEntityCollection();
                try
                {
                    // The child query is sent once per won opportunity and has no limit.
                    businessEntitiesChild = _businessConnector.RetrieveAllEntities(strEntityNameChild, modifiedFetchXml);
                }
                catch (Exception ex)
                {
                    // A failure on any child query returns before PopulateFormSection, so won
                    // opportunities already gathered are not shown either.
                    System.Windows.Forms.MessageBox.Show("Entity Name: " + strEntityNameChild + "\n" + CRMCustomerJournal.Properties.Resources.ErrorInLogoff + "\n" + ex.Message, CRMCustomerJournal.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Every attribute of the parent opportunity is appended to each of its child rows.
                // Each row then carries the opportunity's name, status and ID along with its own
                // fields.
                foreach (GenericBusinessEntity businessEntityChild in businessEntitiesChild)
                {
                    //adding root attributes to the child
                    foreach (GenericBusinessAttribute businessAttr in businessEntity.collection)
                    {
                        businessEntityChild.collection.Add(businessAttr);
                    }
                    // Child rows are added in the order of their parent opportunity, and parents
                    // come newest first by createdon.
                    businessEntitiesChildFiltered.Add(businessEntityChild);
                }
            }

            // An opportunity with no child rows adds nothing here, so it does not appear in the
            // section.
            PopulateFormSection("/my:SecOpportunitiesWon", businessEntitiesChildFiltered);
        }

        /// <summary>
        /// function to populate the Recentlost records
        /// </summary>
        private void PopulateRecentLosses(int iCount)
        {
            // The inline parent query is the same as the one for recent wins. Only the state value
            // set below differs.
            string strFetchXml = string.Empty;
            string strEntityName = "opportunity";
            strFetchXml = @"<entity name=""opportunity"">
                                <attribute name=""name"" /> 
                                <attribute name=""statuscode"" /> 
                                <attribute name=""opportunityid""/>
                                <order attribute=""createdon"" descending=""true"" />
                                <filter type=""and"">
                                    <condition attribute=""Condition1"" operator=""Operator1"" value=""Value1""/>
                                    <condition attribute=""Condition2"" operator=""Operator2"" value=""Value2""/>
                                </filter>
                              </entity>";

            //get the modified fetchxml
            FetchXMLReplAttributes strFetchXMLAttr;
            ArrayList fetchXMLsettings = new ArrayList();
            strFetchXMLAttr.strCondition = "statecode";
            strFetchXMLAttr.strOperator = "eq";
            // Selects opportunities in the Lost state. The second setting then limits them to the
            // current account.
            strFetchXMLAttr.strCondtionValue = "Lost";
            fetchXMLsettings.Add(strFetchXMLAttr);
            strFetchXMLAttr.strCondition = "customerid";
            strFetchXMLAttr.strCondtionValue = _strAccountRowID;
            strFetchXMLAttr.strOperator = "eq";
            fetchXMLsettings.Add(strFetchXMLAttr);
            string modifiedFetchXml = GenerateFetchXml(strEntityName, strFetchXml, fetchXMLsettings);

            //call business conn function using _businessConnector
            GenericBusinessEntityCollection businessEntities = new GenericBusinessEntityCollection();
            try
            {
                // The caller's iCount is passed to the overload, as for recent wins.
                businessEntities = _businessConnector.RetrieveAllEntities(strEntityName, modifiedFetchXml, iCount);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Entity Name: " + strEntityName + " \n" + CRMCustomerJournal.Properties.Resources.ErrorInLogoff + "\n" + ex.Message, CRMCustomerJournal.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            XPathNavigator subSectionnavigator = null;

            string strEntityNameChild = string.Empty;
            string strOpportunityID = string.Empty;

            GenericBusinessEntityCollection businessEntitiesChildFiltered = new GenericBusinessEntityCollection();
            GenericBusinessEntityCollection businessEntitiesChild;
            foreach (GenericBusinessEntity businessEntity in businessEntities)
            {
                // The ID is again read from the third attribute by position, so this depends on
                // the attribute order of the returned entity.
                strOpportunityID = businessEntity.collection[2].Value.ToString();

                subSectionnavigator = _xpNavigator.SelectSingleNode("my:myFields/my:SecOpportunitiesLoses", _xmlNsManager);
                strFetchXml = subSectionnavigator.GetAttribute("FetchXml", subSectionnavigator.NamespaceURI);
                strEntityNameChild = subSectionnavigator.GetAttribute("EntityName", subSectionnavigator.NamespaceURI);

                // Unlike recent wins, the child query here gets only the opportunityid condition,
                // with no customerid condition.
                strFetchXMLAttr.strCondition = "opportunityid";
                strFetchXMLAttr.strCondtionValue = strOpportunityID;
                strFetchXMLAttr.strOperator = "eq";
                fetchXMLsettings.Clear();
                fetchXMLsettings.Add(strFetchXMLAttr);
                // The child query and its entity name come from the losses section node read just
                // above.
                modifiedFetchXml = GenerateFetchXml(strEntityNameChild, strFetchXml, fetchXMLsettings);
                businessEntitiesChild = new GenericBusinessEntityCollection();
                try
                {
                    businessEntitiesChild = _businessConnector.RetrieveAllEntities(strEntityNameChild, modifiedFetchXml);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Entity Name: " + strEntityNameChild + "\n" + CRMCustomerJournal.Properties.Resources.ErrorInLogoff + "\n" + ex.Message, CRMCustomerJournal.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Each child row gets the parent's attributes appended and is added to the flat
                // list, just as for recent wins.
                foreach (GenericBusinessEntity businessEntityChild in businessEntitiesChild)
                {
                    //adding root attributes to the child
                    foreach (GenericBusinessAttribute businessAttr in businessEntity.collection)
                    {
                        businessEntityChild.collection.Add(businessAttr);
                    }
                    businessEntitiesChildFiltered.Add(businessEntityChild);
                }
            }

            // All gathered child rows are written at once. Opportunities with no child rows add
            // nothing to the section.
            PopulateFormSection("/my:SecOpportunitiesLoses", businessEntitiesChildFiltered);
        }

        /// <summary>
        /// function to populate Service Summary(Active Cases)
        /// </summary>
        private void PopulateServiceSummary()
        {
            //get the values for fetchXmlandEntityName
            XPathNavigator xpNavigator = _xpNavigator.SelectSingleNode("my:myFields/my:SecServiceSummary", _xmlNsManager);
            // Active cases for the account: the query and the entity name come from the service
            // summary node.
            string strFetchXml = xpNavigator.GetAttribute("FetchXml", xpNavigator.NamespaceURI);
            string strEntityName = xpNavigator.GetAttribute("EntityName", xpNavigator.NamespaceURI);

            //get the modified fetchxml
            FetchXMLReplAttributes strFetchXMLAttr;
            ArrayList fetchXMLsettings = new ArrayList();
            strFetchXMLAttr.strCondition = "customerid";
            strFetchXMLAttr.strCondtionValue = _strAccountRowID;
            strFetchXMLAttr.strOperator = "eq";
            fetchXMLsettings.Add(strFetchXMLAttr);
            // The second condition keeps only records whose statecode is Active.
            strFetchXMLAttr.strCondition = "statecode";
            strFetchXMLAttr.strCondtionValue = "Active";
            strFetchXMLAttr.strOperator = "eq";
            fetchXMLsettings.Add(strFetchXMLAttr);
            string modifiedFetchXml = GenerateFetchXml(strEntityName, strFetchXml, fetchXMLsettings);

            //call business conn function using _businessConnector
            GenericBusinessEntityCollection businessEntities = new GenericBusinessEntityCollection();
            try
            {
                // COUNT is passed as the third argument here. The other methods that use this
                // overload pass a count given by their caller.
                businessEntities = _businessConnector.RetrieveAllEntities(strEntityName, modifiedFetchXml, COUNT);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Entity Name: " + strEntityName + "\n" + CRMCustomerJournal.Properties.Resources.ErrorInLogoff + "\n" + ex.Message, CRMCustomerJournal.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // After the section is filled, SetSectionEmptyStatus receives the section node and the
            // number of records, presumably so the form can mark the section when it has none.
            if (businessEntities != null)
                PopulateFormSection("/my:SecServiceSummary", businessEntities);
            SetSectionEmptyStatus(xpNavigator, businessEntities.Count);
        }

        /// <summary>
        /// function to populate activities
        /// </summary>
        private void PopulateActivities(int iCount)
        {
            //get the values for fetchXmlandEntityName
            XPathNavigator xpNavigator = _xpNavigator.SelectSingleNode("my:myFields/my:SecActivitySummary", _xmlNsManager);
            // Activities are fetched with the query and entity name stored on the activity summary
            // node.
            string strFetchXml = xpNavigator.GetAttribute("FetchXml", xpNavigator.NamespaceURI);
            string strEntityName = xpNavigator.GetAttribute("EntityName", xpNavigator.NamespaceURI);

            //get the modified fetchxml
            FetchXMLReplAttributes strFetchXMLAttr;
            ArrayList fetchXMLsettings = new ArrayList();
            // Only one condition is used, and it matches regardingobjectid instead of customerid,
            // so activities are tied to the account through what they are regarding.
            strFetchXMLAttr.strCondition = "regardingobjectid";
            strFetchXMLAttr.strCondtionValue = _strAccountRowID;
            strFetchXMLAttr.strOperator = "eq";
            fetchXMLsettings.Add(strFetchXMLAttr);
            string modifiedFetchXml = GenerateFetchXml(strEntityName, strFetchXml, fetchXMLsettings);

            //call business conn function using _businessConnector
            GenericBusinessEntityCollection businessEntities = new GenericBusinessEntityCollection();

            try
            {
                // The caller's iCount is passed to the overload with a count.
                businessEntities = _businessConnector.RetrieveAllEntities(strEntityName, modifiedFetchXml, iCount);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Entity Name: " + strEntityName + "\n" + CRMCustomerJournal.Properties.Resources.ErrorInLogoff + "\n" + ex.Message, CRMCustomerJournal.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Unlike the service summary, no empty-status update follows the fill.
            if (businessEntities != null)
                PopulateFormSection("/my:SecActivitySummary", businessEntities);
        }

        /// <summary>
        /// function to implement the form validations
        /// </summary>
        private bool FormValidationsCheck()
        {
            // The result is true unless notes exist and at least one meeting field is empty.
            bool bStatus = true;
            XPathNavigator xpNavCurrentMeeting = _xpNavigator.SelectSingleNode("my:myFields/my:SecCurrentMeetingNotes/my:ChildrenCurrentMeetingNotes/my:CMNotes", _xmlNsManager);
            // The notes text is stored in an instance field, not a local, so it stays available to
            // other members of the class after this call returns.
            _strNotes = xpNavCurrentMeeting.Value;
            // The meeting fields are checked only when notes have been entered. With empty notes
            // the method returns true and none of the meeting fields are read.
            if (_strNotes.Length > 0)
            {
                XPathNavigator xpNav = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:MeetingSubject", _xmlNsManager);
                _strMeetingSubject = xpNav.Value;

                xpNavCurrentMeeting = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:Attendees", _xmlNsManager);
                _strMeetingAttendees = xpNavCurrentMeeting.Value;

                xpNavCurrentMeeting = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:MeetingVenue", _xmlNsManager);
                _strMeetingVenue = xpNavCurrentMeeting.Value;

                xpNavCurrentMeeting = _xpNavigator.SelectSingleNode("/my:myFields/my:FormVariables/my:Date", _xmlNsManager);
                _strMeetingDate = xpNavCurrentMeeting.Value;

                // All four fields must be non-empty. For example, notes "x" with an empty venue
                // shows the error and returns false, while every captured value stays stored in
                // its field.
                if (_strMeetingSubject.Length == 0 || _strMeetingAttendees.Length == 0 || _strMeetingVenue.Length == 0
                    || _strMeetingDate.Length == 0)
                {
                    // The text comes from the NotesFieldsMissing resource and is shown once,
                    // however many fields are empty.
                    System.Windows.Forms.MessageBox.Show(CRMCustomerJournal.Properties.Resources.NotesFieldsMissing, CRMCustomerJournal.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    bStatus = false;
                }
            }
            // A false result tells the caller to stop. The message box has already been shown by
            // this point.
            return bStatus;
        }


        /// <summary>
        /// function to populate the Closed Service Summary
        /// </summary>
        private void PopulateClosedServiceSummary(int iSummaryCount)
        {
            //Populate Closed Earlier Service Summary
            XPathNavigator xpNavigator = _xpNavigator.SelectSingleNode("my:myFields/my:SecServiceSummaryClosed", _xmlNsManager);
            // Resolved cases use the query and entity name stored on the closed service summary
            // node.
            string strFetchXml = xpNavigator.GetAttribute("FetchXml", xpNavigator.NamespaceURI);
            string strEntityName = xpNavigator.GetAttribute("EntityName", xpNavigator.NamespaceURI);

            //Earlier Service Summary(Closed)

            FetchXMLReplAttributes strFetchXMLAttr;
            ArrayList fetchXMLsettings = new ArrayList();
            strFetchXMLAttr.strCondition = "customerid";
            strFetchXMLAttr.strCondtionValue = _strAccountRowID;
            strFetchXMLAttr.strOperator = "eq";
            fetchXMLsettings.Add(strFetchXMLAttr);
            // The second condition selects records whose statecode is Resolved. The active summary
            // uses Active.
            strFetchXMLAttr.strCondition = "statecode";
            strFetchXMLAttr.strCondtionValue = "Resolved";
            strFetchXMLAttr.strOperator = "eq";
            fetchXMLsettings.Add(strFetchXMLAttr);
            string modifiedFetchXml = GenerateFetchXml(strEntityName, strFetchXml, fetchXMLsettings);

            //call business conn function using _businessConnector
            GenericBusinessEntityCollection businessEntities = new GenericBusinessEntityCollection();
            try
            {
                // iSummaryCount is passed from the caller to the overload with a count.
                businessEntities = _businessConnector.RetrieveAllEntities(strEntityName, modifiedFetchXml, iSummaryCount);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Entity Name: " + strEntityName + "\n" + CRMCustomerJournal.Properties.Resources.ErrorInLogoff + "\n" + ex.Message, CRMCustomerJournal.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The section is filled with the returned records. This method does not call
            // SetSectionEmptyStatus.
            if (businessEntities != null)
                PopulateFormSection("/my:SecServiceSummaryClosed", businessEntities);
        }

        
    }
}
