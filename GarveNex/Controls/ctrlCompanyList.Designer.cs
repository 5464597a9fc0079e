namespace GarveNex.Controls
{
    partial class ctrlCompanyList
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnSyncNow = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.chkIsActive = new System.Windows.Forms.CheckBox();
            this.txtProductFilter = new System.Windows.Forms.TextBox();
            this.lblProductFilter = new System.Windows.Forms.Label();
            this.chkStock = new System.Windows.Forms.CheckBox();
            this.chkCustomerOutstanding = new System.Windows.Forms.CheckBox();
            this.chkCustomerPayments = new System.Windows.Forms.CheckBox();
            this.chkCustomerOrder = new System.Windows.Forms.CheckBox();
            this.chkCustomerInvoice = new System.Windows.Forms.CheckBox();
            this.chkCustomerMaster = new System.Windows.Forms.CheckBox();
            this.chkProductMaster = new System.Windows.Forms.CheckBox();
            this.lblCompanyName = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.btnSyncNow);
            this.panel1.Controls.Add(this.btnSave);
            this.panel1.Controls.Add(this.chkIsActive);
            this.panel1.Controls.Add(this.txtProductFilter);
            this.panel1.Controls.Add(this.lblProductFilter);
            this.panel1.Controls.Add(this.chkStock);
            this.panel1.Controls.Add(this.chkCustomerOutstanding);
            this.panel1.Controls.Add(this.chkCustomerPayments);
            this.panel1.Controls.Add(this.chkCustomerOrder);
            this.panel1.Controls.Add(this.chkCustomerInvoice);
            this.panel1.Controls.Add(this.chkCustomerMaster);
            this.panel1.Controls.Add(this.chkProductMaster);
            this.panel1.Controls.Add(this.lblCompanyName);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(591, 243);
            this.panel1.TabIndex = 0;
            // 
            // btnSyncNow
            // 
            this.btnSyncNow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSyncNow.BackColor = System.Drawing.Color.DarkOrange;
            this.btnSyncNow.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSyncNow.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.btnSyncNow.ForeColor = System.Drawing.Color.White;
            this.btnSyncNow.Location = new System.Drawing.Point(379, 197);
            this.btnSyncNow.Name = "btnSyncNow";
            this.btnSyncNow.Size = new System.Drawing.Size(92, 33);
            this.btnSyncNow.TabIndex = 15;
            this.btnSyncNow.Text = "Sync Now";
            this.btnSyncNow.UseVisualStyleBackColor = false;
            this.btnSyncNow.Click += new System.EventHandler(this.btnSyncNow_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.BackColor = System.Drawing.Color.SteelBlue;
            this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSave.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.btnSave.ForeColor = System.Drawing.Color.White;
            this.btnSave.Location = new System.Drawing.Point(482, 197);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(92, 33);
            this.btnSave.TabIndex = 14;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // chkIsActive
            // 
            this.chkIsActive.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkIsActive.AutoSize = true;
            this.chkIsActive.BackColor = System.Drawing.Color.Transparent;
            this.chkIsActive.Checked = true;
            this.chkIsActive.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIsActive.ForeColor = System.Drawing.Color.Green;
            this.chkIsActive.Location = new System.Drawing.Point(469, 28);
            this.chkIsActive.Name = "chkIsActive";
            this.chkIsActive.Size = new System.Drawing.Size(56, 17);
            this.chkIsActive.TabIndex = 10;
            this.chkIsActive.Text = "Active";
            this.chkIsActive.UseVisualStyleBackColor = false;
            this.chkIsActive.Click += new System.EventHandler(this.chkIsActive_Click);
            // 
            // txtProductFilter
            // 
            this.txtProductFilter.Enabled = false;
            this.txtProductFilter.Location = new System.Drawing.Point(124, 153);
            this.txtProductFilter.Name = "txtProductFilter";
            this.txtProductFilter.Size = new System.Drawing.Size(401, 20);
            this.txtProductFilter.TabIndex = 9;
            // 
            // lblProductFilter
            // 
            this.lblProductFilter.AutoSize = true;
            this.lblProductFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProductFilter.Location = new System.Drawing.Point(32, 154);
            this.lblProductFilter.Name = "lblProductFilter";
            this.lblProductFilter.Size = new System.Drawing.Size(86, 16);
            this.lblProductFilter.TabIndex = 8;
            this.lblProductFilter.Text = "Product Filter";
            // 
            // chkStock
            // 
            this.chkStock.AutoSize = true;
            this.chkStock.Checked = true;
            this.chkStock.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkStock.Location = new System.Drawing.Point(297, 110);
            this.chkStock.Name = "chkStock";
            this.chkStock.Size = new System.Drawing.Size(54, 17);
            this.chkStock.TabIndex = 7;
            this.chkStock.Text = "Stock";
            this.chkStock.UseVisualStyleBackColor = true;
            // 
            // chkCustomerOutstanding
            // 
            this.chkCustomerOutstanding.AutoSize = true;
            this.chkCustomerOutstanding.Checked = true;
            this.chkCustomerOutstanding.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkCustomerOutstanding.Location = new System.Drawing.Point(162, 110);
            this.chkCustomerOutstanding.Name = "chkCustomerOutstanding";
            this.chkCustomerOutstanding.Size = new System.Drawing.Size(130, 17);
            this.chkCustomerOutstanding.TabIndex = 6;
            this.chkCustomerOutstanding.Text = "Customer Outstanding";
            this.chkCustomerOutstanding.UseVisualStyleBackColor = true;
            // 
            // chkCustomerPayments
            // 
            this.chkCustomerPayments.AutoSize = true;
            this.chkCustomerPayments.Checked = true;
            this.chkCustomerPayments.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkCustomerPayments.Location = new System.Drawing.Point(35, 110);
            this.chkCustomerPayments.Name = "chkCustomerPayments";
            this.chkCustomerPayments.Size = new System.Drawing.Size(114, 17);
            this.chkCustomerPayments.TabIndex = 5;
            this.chkCustomerPayments.Text = "Customer Payment";
            this.chkCustomerPayments.UseVisualStyleBackColor = true;
            // 
            // chkCustomerOrder
            // 
            this.chkCustomerOrder.AutoSize = true;
            this.chkCustomerOrder.Checked = true;
            this.chkCustomerOrder.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkCustomerOrder.Location = new System.Drawing.Point(426, 68);
            this.chkCustomerOrder.Name = "chkCustomerOrder";
            this.chkCustomerOrder.Size = new System.Drawing.Size(99, 17);
            this.chkCustomerOrder.TabIndex = 4;
            this.chkCustomerOrder.Text = "Customer Order";
            this.chkCustomerOrder.UseVisualStyleBackColor = true;
            // 
            // chkCustomerInvoice
            // 
            this.chkCustomerInvoice.AutoSize = true;
            this.chkCustomerInvoice.Checked = true;
            this.chkCustomerInvoice.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkCustomerInvoice.Enabled = false;
            this.chkCustomerInvoice.Location = new System.Drawing.Point(297, 68);
            this.chkCustomerInvoice.Name = "chkCustomerInvoice";
            this.chkCustomerInvoice.Size = new System.Drawing.Size(108, 17);
            this.chkCustomerInvoice.TabIndex = 3;
            this.chkCustomerInvoice.Text = "Customer Invoice";
            this.chkCustomerInvoice.UseVisualStyleBackColor = true;
            // 
            // chkCustomerMaster
            // 
            this.chkCustomerMaster.AutoSize = true;
            this.chkCustomerMaster.Checked = true;
            this.chkCustomerMaster.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkCustomerMaster.Enabled = false;
            this.chkCustomerMaster.Location = new System.Drawing.Point(162, 68);
            this.chkCustomerMaster.Name = "chkCustomerMaster";
            this.chkCustomerMaster.Size = new System.Drawing.Size(105, 17);
            this.chkCustomerMaster.TabIndex = 2;
            this.chkCustomerMaster.Text = "Customer Master";
            this.chkCustomerMaster.UseVisualStyleBackColor = true;
            // 
            // chkProductMaster
            // 
            this.chkProductMaster.AutoSize = true;
            this.chkProductMaster.Checked = true;
            this.chkProductMaster.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkProductMaster.Enabled = false;
            this.chkProductMaster.Location = new System.Drawing.Point(35, 68);
            this.chkProductMaster.Name = "chkProductMaster";
            this.chkProductMaster.Size = new System.Drawing.Size(98, 17);
            this.chkProductMaster.TabIndex = 1;
            this.chkProductMaster.Text = "Product Master";
            this.chkProductMaster.UseVisualStyleBackColor = true;
            // 
            // lblCompanyName
            // 
            this.lblCompanyName.AutoSize = true;
            this.lblCompanyName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCompanyName.Location = new System.Drawing.Point(31, 24);
            this.lblCompanyName.Name = "lblCompanyName";
            this.lblCompanyName.Size = new System.Drawing.Size(129, 20);
            this.lblCompanyName.TabIndex = 0;
            this.lblCompanyName.Text = "CompanyName";
            // 
            // ctrlCompanyList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panel1);
            this.Name = "ctrlCompanyList";
            this.Size = new System.Drawing.Size(591, 243);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox chkStock;
        private System.Windows.Forms.CheckBox chkCustomerOutstanding;
        private System.Windows.Forms.CheckBox chkCustomerPayments;
        private System.Windows.Forms.CheckBox chkCustomerOrder;
        private System.Windows.Forms.CheckBox chkCustomerInvoice;
        private System.Windows.Forms.CheckBox chkCustomerMaster;
        private System.Windows.Forms.CheckBox chkProductMaster;
        private System.Windows.Forms.Label lblCompanyName;
        private System.Windows.Forms.TextBox txtProductFilter;
        private System.Windows.Forms.Label lblProductFilter;
        private System.Windows.Forms.CheckBox chkIsActive;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnSyncNow;
    }
}
