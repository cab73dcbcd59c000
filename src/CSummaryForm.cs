/*
 * A dialog that lists the field changes detected on a filled-out form, and any newly added subform
 * rows, and then records the user's yes or no on the parent FormCode's UpdateChanges flag. The
 * caller builds the form and calls Initialize with the changes and the new rows before showing it.
 * Initialize stores the parent reference first, because the Yes, No and Disposed handlers all
 * write the flag through it. Changed fields fill the designer-built list, while each new-row
 * section gets its own panel stacked vertically inside pnlContainer.
 */
namespace CRMCustomerJournal
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Collections;
    using Microsoft.Office.InfoPath;
    using System.Xml.XPath;
    
    
    
    /// <summary>
    /// This class handles all user interaction once a form is filled out and users are linked to an existing customer account.
    /// </summary>
    public class CSummaryForm : Form
    {
        private System.Windows.Forms.Label lblSummary;
        private System.Windows.Forms.ListView lstUpdateSummary;
        private System.Windows.Forms.Label lblCommit;
        private System.Windows.Forms.Button btnYes;
        private System.Windows.Forms.Button btnNo;
        private System.Windows.Forms.ColumnHeader colSection;
        private System.Windows.Forms.ColumnHeader colField;
        private System.Windows.Forms.ColumnHeader colOldVal;
        private System.Windows.Forms.ColumnHeader colNewVal;
        private System.Windows.Forms.Label lblNewRows;
        private System.Windows.Forms.Panel pnlContainer;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Reference to parent form
        /// </summary>
        private FormCode _parentForm = null;
		public CSummaryForm()
		{		
			InitializeComponent();
			// Disposal also writes to the parent's flag, so Initialize must have set _parentForm
			// before the form is disposed.
			this.Disposed += new EventHandler(CSummaryForm_Disposed);
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CSummaryForm));
            this.lblSummary = new System.Windows.Forms.Label();
            this.lstUpdateSummary = new System.Windows.Forms.ListView();
            this.colSection = new System.Windows.Forms.ColumnHeader();
            this.colField = new System.Windows.Forms.ColumnHeader();
            this.colOldVal = new System.Windows.Forms.ColumnHeader();
            this.colNewVal = new System.Windows.Forms.ColumnHeader();
            this.lblCommit = new System.Windows.Forms.Label();
            this.btnYes = new System.Windows.Forms.Button();
            this.btnNo = new System.Windows.Forms.Button();
            this.lblNewRows = new System.Windows.Forms.Label();
            this.pnlContainer = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // lblSummary
            // 
            resources.ApplyResources(this.lblSummary, "lblSummary");
            this.lblSummary.Name = "lblSummary";
            // 
            // lstUpdateSummary
            // 
            this.lstUpdateSummary.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colSection,
            this.colField,
            this.colOldVal,
            this.colNewVal});
            this.lstUpdateSummary.GridLines = true;
            resources.ApplyResources(this.lstUpdateSummary, "lstUpdateSummary");
            this.lstUpdateSummary.Name = "lstUpdateSummary";
            this.lstUpdateSummary.UseCompatibleStateImageBehavior = false;
            this.lstUpdateSummary.View = System.Windows.Forms.View.Details;
            // 
            // colSection
            // 
            resources.ApplyResources(this.colSection, "colSection");
            // 
            // colField
            // 
            resources.ApplyResources(this.colField, "colField");
            // 
            // colOldVal
            // 
            resources.ApplyResources(this.colOldVal, "colOldVal");
            // 
            // colNewVal
            // 
            resources.ApplyResources(this.colNewVal, "colNewVal");
            // 
            // lblCommit
            // 
            resources.ApplyResources(this.lblCommit, "lblCommit");
            this.lblCommit.Name = "lblCommit";
            // 
            // btnYes
            // 
            resources.ApplyResources(this.btnYes, "btnYes");
            this.btnYes.Name = "btnYes";
            this.btnYes.UseVisualStyleBackColor = true;
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            // 
            // btnNo
            // 
            resources.ApplyResources(this.btnNo, "btnNo");
            this.btnNo.Name = "btnNo";
            this.btnNo.UseVisualStyleBackColor = true;
            this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
            // 
            // lblNewRows
            // 
            resources.ApplyResources(this.lblNewRows, "lblNewRows");
            this.lblNewRows.Name = "lblNewRows";
            // 
            // pnlContainer
            // 
            resources.ApplyResources(this.pnlContainer, "pnlContainer");
            this.pnlContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlContainer.Name = "pnlContainer";
            // 
            // CSummaryForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlContainer);
            this.Controls.Add(this.lblNewRows);
            this.Controls.Add(this.btnNo);
            this.Controls.Add(this.btnYes);
            this.Controls.Add(this.lblCommit);
            this.Controls.Add(this.lstUpdateSummary);
            this.Controls.Add(this.lblSummary);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CSummaryForm";
            this.Load += new System.EventHandler(this.CSummaryForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

		private void CSummaryForm_Disposed(object sender, EventArgs e)
		{
			// Writes false, the same value the No button writes.
			_parentForm.UpdateChanges = false;
		}
    	
        /// <summary>
        /// Pass data to be displayed and give a ref to the parent form
        /// </summary>
        /// <param name="htNewRows">Details for each subform</param>
        /// <param name="ListUpdatedData">List of changes detected</param>
        /// <param name="objParent">Reference to parent form</param>
        /// <returns>none</returns>
        /// <expecions>none</expecions>
        public void Initialize(Hashtable htNewRows, ArrayList ListUpdatedData, FormCode objParent)
		{
            _parentForm = objParent;
			//check if there are any updates, if so, fill up the data
			FillUpdatedSummary(ListUpdatedData);
			// Runs after the parent is stored. It only appends controls, so a second call adds
			// further panels below the ones already there.
			FillNewRowsDetails(htNewRows);
		}

        /// <summary>
        /// Fill up the listview with values that were changed, and their section names
        /// </summary>
        /// <param name="ListUpdatedData">List filled with updated values</param>
        /// <returns>none</returns>
        /// <expecions>none</expecions>
        private void FillUpdatedSummary(ArrayList ListUpdatedData)
		{
			ListViewItem viewItem;
			// Each element is cast to SummarySection, so an element of any other type throws
			// InvalidCastException. Each element becomes one row whose text and sub-items follow
			// the column order: section, field, old value, new value.
			foreach (FormCode.SummarySection summarySelection in ListUpdatedData)
			{
				viewItem = new ListViewItem();
				viewItem.Text = summarySelection.SectionName;
				viewItem.SubItems.Add(summarySelection.Name);
				viewItem.SubItems.Add(summarySelection.OldValue);
				viewItem.SubItems.Add(summarySelection.NewValue);
				lstUpdateSummary.Items.Add(viewItem);

			}

		}
        /// <summary>
        /// Add list views to the panel to display new rows details
        /// </summary>
        /// <param name="htNewRows">Hashtable holding details for every subform</param>
        /// <returns>none</returns>
        /// <expecions>none</expecions>
        private void FillNewRowsDetails(Hashtable htNewRows)
		{
			FormCode.NewlyAddedRow objNewRow;
			ListView lstNewRow;
			Label lblSectionName;
			ListViewItem viewItem;
			
			int iDecrement;
			Panel contPanel;
			int iLocation,iCount;

			// Each key is one section and is shown as the label text. Hashtable enumeration order
			// is unspecified, so the sections may not appear in the order they were added.
			foreach(string strKey in htNewRows.Keys)
			{
				objNewRow = (FormCode.NewlyAddedRow)htNewRows[strKey];				
				lstNewRow = new ListView();
				lblSectionName= new Label();
				lblSectionName.Text = strKey;
				
				foreach(string strLabel in objNewRow.ListLabels)
				{
					lstNewRow.Columns.Add(strLabel);
				}

				foreach(ArrayList arrNewRow in objNewRow.ListValues)
				{
					viewItem = new ListViewItem();					
					// The first value becomes the item text and the rest become sub-items, matched
					// by position to the ListLabels columns.
					for(int i=0;i<arrNewRow.Count;i++)
					{
						if(i==0)
							viewItem.Text = arrNewRow[i].ToString();
						else
							viewItem.SubItems.Add(arrNewRow[i].ToString());
					}					
					lstNewRow.Items.Add(viewItem);
				}
				iLocation=0;
				contPanel = new Panel();
				
				//add layout specifications to the panel
				contPanel.Size = new System.Drawing.Size(this.pnlContainer.Width-2,this.pnlContainer.Height-10);
				contPanel.Visible = true;
				
				
				//add layout specifications to the controls and add them to the panel
				contPanel.Controls.Add(lblSectionName);
				// Controls[0] is the label, because it was added first. With a label height of 23,
				// the list below it starts at y = 33.
				contPanel.Controls[0].Location = new System.Drawing.Point(10,iLocation+10);
				iLocation+=contPanel.Controls[0].Height+10;

				
				lstNewRow.GridLines = true;
				// The list is 70 pixels tall per new row, so three rows give 210 pixels and an
				// empty ListValues gives a height of zero.
				lstNewRow.Size = new System.Drawing.Size(contPanel.Width - 20, objNewRow.ListValues.Count * 70);
				lstNewRow.View = View.Details;
				lstNewRow.Visible=true;
				lstNewRow.Scrollable = true;
				contPanel.Controls.Add(lstNewRow);
				contPanel.Controls[1].Location = new System.Drawing.Point(10,iLocation);
				
				//get the number of subforms in the panel
				iDecrement=0;
				iCount=0;
				// Adds up the heights of the panels already stacked and counts them. Every section
				// panel is pnlContainer.Height - 10 tall, so with two earlier panels the new one
				// starts at y = 2 × (Height - 10).
				foreach(Control objControl in this.pnlContainer.Controls)
				{
					iCount+=objControl.Height;
					iDecrement++;
				}
				
				//add the panel and put it in places
				this.pnlContainer.Controls.Add(contPanel);
				// Controls.Add appends at the end, so index iDecrement (the previous count)
				// addresses the panel just added.
				this.pnlContainer.Controls[iDecrement].Location = new System.Drawing.Point(1,iCount);
			}// end foreach

		}//end FillNewRowsDetails

        #region EventHandlers

        private void btnYes_Click(object sender, EventArgs e)
        {
            // Close follows the write, so the flag is already set when the form shuts.
            _parentForm.UpdateChanges = true;
			Close();
        }

        private void btnNo_Click(object sender, EventArgs e)
        {
            _parentForm.UpdateChanges = false;
			Close();
        }

		#endregion
        #region Layout related

        private void CSummaryForm_Load(object sender, EventArgs e)
        {
            
        }	
		#endregion
	}
}
