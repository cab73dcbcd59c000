using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using System.Xml.XPath;
using BusinessConnector;
using Microsoft.Office.InfoPath;

namespace CRMCustomerJournal
{
    /// <summary>
    ///CFormMultipleCustomers Dialog to display list of multiple customer found for particualar Email ID *********************************
    /// </summary>
    public partial class CFormMultipleCustomers : Form
    {
        /// <summary>
        /// Set only by Initialize. The double click and Cancel handlers write AccountID through it,
        /// so Initialize must run before the dialog is shown or those handlers throw.
        /// </summary>
        FormCode _parentForm = null;//Holds the reference of parent form.
        Label lblRecFound;
        Button btnOK;
        Button btnCancel;
        private Hashtable _htComboToValuesMapping = null;// hash table contains mapping for combo id to values.
        ColumnHeader colName;
        ColumnHeader colAccountNum;
        ColumnHeader colCustCompany;
        ListView lstViewCustomers;
        ColumnHeader colCustAddress;

        /// <summary>  
        /// Creates the dialog and hooks up the list view double click.
        /// </summary>  
        public CFormMultipleCustomers()///CFormMultipleCustomers Default constructor.
        {
           
            //To create the form initially.
            InitializeComponent();

            //To handle the double click event on list view.
            lstViewCustomers.DoubleClick += new EventHandler(lstViewCustomers_DoubleClick);
        }
        /// <summary>  
        /// This method handle the Double Click event on list view
        /// </summary>  
        void lstViewCustomers_DoubleClick(object sender, EventArgs e)
        {

            // Stays empty when no sub item is tagged with the account id, so the parent then gets
            // the same empty value as on Cancel.
            string strCustomerID = string.Empty; //to hold the id of row having following attribute.
            //To ignore a double click where no row is selected.
            if (lstViewCustomers.SelectedItems.Count == 0)
                return;
            // Only the first selected row is read, even if several are selected.
            ListViewItem lstViewItem = lstViewCustomers.SelectedItems[0];
            //To get the Customer ID
            foreach (ListViewItem.ListViewSubItem lstViewSubItem in lstViewItem.SubItems)
            {
                // Column 0's attribute name is kept on the item's Tag (see FillListView), not on
                // SubItems[0].Tag, so only later columns can match here.
                if (lstViewSubItem.Tag != null)
                {

                    // The column is found by the attribute name in Tag, not by position, and case
                    // is ignored.
                    if (lstViewSubItem.Tag.ToString().ToLower() == "accountid".ToLower())
                    {
                        strCustomerID = lstViewSubItem.Text;
                        break;
                    }
                }
            }

            //To Bind the paramets in the parent Form.
            _parentForm.AccountID =  strCustomerID;
            // AccountID is set before Close so the parent can read it once the dialog has closed.
            Close();
        }

        /// <summary>  
        /// This method is to Initialize the form with parameters.
        /// </summary>  
        public void Initialize(GenericBusinessEntityCollection objBEC, FormCode objParent,Hashtable htComboToValuesMapping)
        {

            //To hold the References.
            _parentForm = objParent;
            _htComboToValuesMapping = htComboToValuesMapping;

            //To fill up the list view.
            FillListView(objBEC);
        }
       
        /// <summary>  
        /// This method is to fill the List View with the retrived values.
        /// </summary>  
        private void FillListView(GenericBusinessEntityCollection objBEC)
        {
            // Both values are reassigned for every column, so nothing carries over from the
            // previous column or row.
            string strAttributeValue = string.Empty;
            string strAttributeName = string.Empty;

            //To start the loop for each row.
            foreach (BusinessConnector.GenericBusinessEntity objBE in objBEC)
            {
                //To Create the list view item.
                ListViewItem lvItem = new ListViewItem();

                //To get number of column.
                int intCount = objBE.collection.Count;

                //To star the loop for number of column.
                for (int j = 0; j < intCount; j++)
                {
                    //Get the attribute name
                    strAttributeName = objBE.collection[j].Attribute;
                 
                    //Get the data type of attribute
                    BusinessConnector.BusinessAttributeDataType attrType = objBE.collection[j].Type;

                    //if lookup then get name
                    if (attrType == BusinessConnector.BusinessAttributeDataType.Lookup)
                    {
                        // Lookup and picklist values are shown by their Name. Any other value goes
                        // through ToString, so a null Value throws.
                        strAttributeValue = ((BusinessConnector.LookupType)objBE.collection[j].Value).Name;
                    }
                    //if picklist then get name
                    else if (attrType == BusinessConnector.BusinessAttributeDataType.Picklist)
                    {
                        strAttributeValue = ((BusinessConnector.PicklistType)objBE.collection[j].Value).Name;
                    }
                    //else convert to string
                    else
                        strAttributeValue = objBE.collection[j].Value.ToString();

                    //if first column then simply insert entry in list
                    if (j == 0)
                    {
                        // The attribute name rides in Tag so the double click handler can find the
                        // account id column by name.
                        lvItem.Tag = strAttributeName;
                        lvItem.Text =   strAttributeValue;
                    }
                    else
                    {
                        //create new item for SubItem and and content and set the tag property
                        ListViewItem.ListViewSubItem lvSubItemName = new ListViewItem.ListViewSubItem();
                        lvSubItemName.Text =  strAttributeValue;
                        lvSubItemName.Tag = strAttributeName;

                        //to Add the SubItem
                        lvItem.SubItems.Add(lvSubItemName);
                    }
                }

                //Finally to add the item to the list.
                lstViewCustomers.Items.Add(lvItem);
            }
        }
        /// <summary>  
        /// This method handle the OK button click.
        /// </summary>  
        private void btnOK_Click(object sender, EventArgs e)
        {
            //OK behaves the same as a double click on the list.
            lstViewCustomers_DoubleClick(sender, e);
        }

        /// <summary>  
        /// This method is to handle the selectd item change, if number of selcted item change then enable/disable the dialod button accordingly.
        /// </summary>  
        private void lstViewCustomers_SelectedIndexChanged(object sender, EventArgs e)
        {
            //if no item selcted the disable button.
            if (lstViewCustomers.SelectedItems.Count > 0) btnOK.Enabled = true; else btnOK.Enabled = false;
        }

        /// <summary>  
        /// This method handle the cancel button.
        /// </summary>  
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // An empty AccountID tells the parent that no customer was chosen.
            _parentForm.AccountID = string.Empty;
            Close();
        }

        /// <summary>  
        /// This method handle the forms load event.
        /// </summary>  
        private void CFormMultipleCustomers_Load(object sender, EventArgs e)
        {
          
        }
    }
}
