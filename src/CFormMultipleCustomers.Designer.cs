namespace CRMCustomerJournal
{
    partial class CFormMultipleCustomers
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblRecFound = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colAccountNum = new System.Windows.Forms.ColumnHeader();
            this.colCustCompany = new System.Windows.Forms.ColumnHeader();
            this.lstViewCustomers = new System.Windows.Forms.ListView();
            this.colCustAddress = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lblRecFound
            // 
            this.lblRecFound.AutoSize = true;
            this.lblRecFound.Location = new System.Drawing.Point(11, 29);
            this.lblRecFound.Name = "lblRecFound";
            this.lblRecFound.Size = new System.Drawing.Size(81, 13);
            this.lblRecFound.TabIndex = 0;
            this.lblRecFound.Text = "Records found:";
            // 
            // btnOK
            // 
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(344, 231);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(435, 231);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // colName
            // 
            this.colName.Text = "Account Name";
            this.colName.Width = 100;
            // 
            // colAccountNum
            // 
            this.colAccountNum.Text = "Account Number";
            this.colAccountNum.Width = 100;
            // 
            // colCustCompany
            // 
            this.colCustCompany.Text = "Parent Account";
            this.colCustCompany.Width = 120;
            // 
            // lstViewCustomers
            // 
            this.lstViewCustomers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colAccountNum,
            this.colCustCompany,
            this.colCustAddress});
            this.lstViewCustomers.FullRowSelect = true;
            this.lstViewCustomers.GridLines = true;
            this.lstViewCustomers.Location = new System.Drawing.Point(12, 45);
            this.lstViewCustomers.MultiSelect = false;
            this.lstViewCustomers.Name = "lstViewCustomers";
            this.lstViewCustomers.Size = new System.Drawing.Size(498, 176);
            this.lstViewCustomers.TabIndex = 1;
            this.lstViewCustomers.UseCompatibleStateImageBehavior = false;
            this.lstViewCustomers.View = System.Windows.Forms.View.Details;
            this.lstViewCustomers.SelectedIndexChanged += new System.EventHandler(this.lstViewCustomers_SelectedIndexChanged);
            // 
            // colCustAddress
            // 
            this.colCustAddress.Text = "Category";
            this.colCustAddress.Width = 160;
            // 
            // CFormMultipleCustomers
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(533, 266);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lstViewCustomers);
            this.Controls.Add(this.lblRecFound);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CFormMultipleCustomers";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Multiple Customers Found";
            this.Load += new System.EventHandler(this.CFormMultipleCustomers_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
