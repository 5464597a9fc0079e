namespace GarveNex.Controls
{
    partial class ctrlCompanies
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.pnlAddCompany = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblCompanyName = new System.Windows.Forms.Label();
            this.txtCompanyName = new System.Windows.Forms.TextBox();
            this.btnAddCompany = new System.Windows.Forms.Button();
            this.flpCompanies = new System.Windows.Forms.FlowLayoutPanel();
            this.pnlAddCompany.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlAddCompany
            // 
            this.pnlAddCompany.Controls.Add(this.btnAddCompany);
            this.pnlAddCompany.Controls.Add(this.txtCompanyName);
            this.pnlAddCompany.Controls.Add(this.lblCompanyName);
            this.pnlAddCompany.Controls.Add(this.lblTitle);
            this.pnlAddCompany.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlAddCompany.Location = new System.Drawing.Point(0, 0);
            this.pnlAddCompany.Name = "pnlAddCompany";
            this.pnlAddCompany.Size = new System.Drawing.Size(841, 70);
            this.pnlAddCompany.TabIndex = 0;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(10, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(95, 20);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Companies";
            // 
            // lblCompanyName
            // 
            this.lblCompanyName.AutoSize = true;
            this.lblCompanyName.Location = new System.Drawing.Point(12, 42);
            this.lblCompanyName.Name = "lblCompanyName";
            this.lblCompanyName.Size = new System.Drawing.Size(150, 13);
            this.lblCompanyName.TabIndex = 1;
            this.lblCompanyName.Text = "Company name (as in Tally)";
            // 
            // txtCompanyName
            // 
            this.txtCompanyName.Location = new System.Drawing.Point(170, 39);
            this.txtCompanyName.Name = "txtCompanyName";
            this.txtCompanyName.Size = new System.Drawing.Size(280, 20);
            this.txtCompanyName.TabIndex = 2;
            // 
            // btnAddCompany
            // 
            this.btnAddCompany.BackColor = System.Drawing.Color.DarkOrange;
            this.btnAddCompany.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAddCompany.ForeColor = System.Drawing.Color.White;
            this.btnAddCompany.Location = new System.Drawing.Point(460, 35);
            this.btnAddCompany.Name = "btnAddCompany";
            this.btnAddCompany.Size = new System.Drawing.Size(110, 28);
            this.btnAddCompany.TabIndex = 3;
            this.btnAddCompany.Text = "Add company";
            this.btnAddCompany.UseVisualStyleBackColor = false;
            this.btnAddCompany.Click += new System.EventHandler(this.btnAddCompany_Click);
            // 
            // flpCompanies
            // 
            this.flpCompanies.AutoScroll = true;
            this.flpCompanies.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpCompanies.Location = new System.Drawing.Point(0, 70);
            this.flpCompanies.Name = "flpCompanies";
            this.flpCompanies.Size = new System.Drawing.Size(841, 388);
            this.flpCompanies.TabIndex = 1;
            // 
            // ctrlCompanies
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.flpCompanies);
            this.Controls.Add(this.pnlAddCompany);
            this.Name = "ctrlCompanies";
            this.Size = new System.Drawing.Size(841, 458);
            this.Load += new System.EventHandler(this.ctrlCompanies_Load);
            this.pnlAddCompany.ResumeLayout(false);
            this.pnlAddCompany.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnlAddCompany;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblCompanyName;
        private System.Windows.Forms.TextBox txtCompanyName;
        private System.Windows.Forms.Button btnAddCompany;
        private System.Windows.Forms.FlowLayoutPanel flpCompanies;
    }
}
