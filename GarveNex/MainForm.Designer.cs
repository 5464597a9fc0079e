namespace GarveNex
{
    partial class MainForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblUser = new System.Windows.Forms.Label();
            this.flpMenu = new System.Windows.Forms.FlowLayoutPanel();
            this.linkDashboard = new System.Windows.Forms.LinkLabel();
            this.linkCompanies = new System.Windows.Forms.LinkLabel();
            this.linkSettings = new System.Windows.Forms.LinkLabel();
            this.linkSyncStatus = new System.Windows.Forms.LinkLabel();
            this.linkPaymentConfirmation = new System.Windows.Forms.LinkLabel();
            this.linkLogs = new System.Windows.Forms.LinkLabel();
            this.linkSignIn = new System.Windows.Forms.LinkLabel();
            this.pnlHeader.SuspendLayout();
            this.flpMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlHeader.BackColor = System.Drawing.Color.DarkSlateGray;
            this.pnlHeader.Controls.Add(this.flpMenu);
            this.pnlHeader.Controls.Add(this.lblUser);
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(900, 70);
            this.pnlHeader.TabIndex = 0;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = System.Drawing.Color.White;
            this.lblTitle.Location = new System.Drawing.Point(12, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(240, 24);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "ElmeRen Tally Connector";
            // 
            // lblUser
            // 
            this.lblUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblUser.ForeColor = System.Drawing.Color.White;
            this.lblUser.Location = new System.Drawing.Point(588, 12);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(300, 18);
            this.lblUser.TabIndex = 1;
            this.lblUser.Text = "Not signed in";
            this.lblUser.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // flpMenu
            // 
            this.flpMenu.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.flpMenu.Controls.Add(this.linkDashboard);
            this.flpMenu.Controls.Add(this.linkCompanies);
            this.flpMenu.Controls.Add(this.linkSettings);
            this.flpMenu.Controls.Add(this.linkSyncStatus);
            this.flpMenu.Controls.Add(this.linkPaymentConfirmation);
            this.flpMenu.Controls.Add(this.linkLogs);
            this.flpMenu.Controls.Add(this.linkSignIn);
            this.flpMenu.Location = new System.Drawing.Point(12, 40);
            this.flpMenu.Name = "flpMenu";
            this.flpMenu.Size = new System.Drawing.Size(876, 26);
            this.flpMenu.TabIndex = 2;
            this.flpMenu.WrapContents = false;
            // 
            // linkDashboard
            // 
            this.linkDashboard.AutoSize = true;
            this.linkDashboard.LinkColor = System.Drawing.Color.White;
            this.linkDashboard.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            this.linkDashboard.Name = "linkDashboard";
            this.linkDashboard.TabIndex = 0;
            this.linkDashboard.TabStop = false;
            this.linkDashboard.Text = "Dashboard";
            this.linkDashboard.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkDashboard_LinkClicked);
            // 
            // linkCompanies
            // 
            this.linkCompanies.AutoSize = true;
            this.linkCompanies.LinkColor = System.Drawing.Color.White;
            this.linkCompanies.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            this.linkCompanies.Name = "linkCompanies";
            this.linkCompanies.TabIndex = 1;
            this.linkCompanies.TabStop = false;
            this.linkCompanies.Text = "Companies";
            this.linkCompanies.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkCompanies_LinkClicked);
            // 
            // linkSettings
            // 
            this.linkSettings.AutoSize = true;
            this.linkSettings.LinkColor = System.Drawing.Color.White;
            this.linkSettings.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            this.linkSettings.Name = "linkSettings";
            this.linkSettings.TabIndex = 2;
            this.linkSettings.TabStop = false;
            this.linkSettings.Text = "Settings";
            this.linkSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSettings_LinkClicked);
            // 
            // linkSyncStatus
            // 
            this.linkSyncStatus.AutoSize = true;
            this.linkSyncStatus.LinkColor = System.Drawing.Color.White;
            this.linkSyncStatus.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            this.linkSyncStatus.Name = "linkSyncStatus";
            this.linkSyncStatus.TabIndex = 3;
            this.linkSyncStatus.TabStop = false;
            this.linkSyncStatus.Text = "Sync status";
            this.linkSyncStatus.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSyncStatus_LinkClicked);
            // 
            // linkPaymentConfirmation
            // 
            this.linkPaymentConfirmation.AutoSize = true;
            this.linkPaymentConfirmation.LinkColor = System.Drawing.Color.White;
            this.linkPaymentConfirmation.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            this.linkPaymentConfirmation.Name = "linkPaymentConfirmation";
            this.linkPaymentConfirmation.TabIndex = 4;
            this.linkPaymentConfirmation.TabStop = false;
            this.linkPaymentConfirmation.Text = "Payment confirmation";
            this.linkPaymentConfirmation.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkPaymentConfirmation_LinkClicked);
            // 
            // linkLogs
            // 
            this.linkLogs.AutoSize = true;
            this.linkLogs.LinkColor = System.Drawing.Color.White;
            this.linkLogs.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            this.linkLogs.Name = "linkLogs";
            this.linkLogs.TabIndex = 5;
            this.linkLogs.TabStop = false;
            this.linkLogs.Text = "Logs";
            this.linkLogs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLogs_LinkClicked);
            // 
            // linkSignIn
            // 
            this.linkSignIn.AutoSize = true;
            this.linkSignIn.LinkColor = System.Drawing.Color.Gold;
            this.linkSignIn.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            this.linkSignIn.Name = "linkSignIn";
            this.linkSignIn.TabIndex = 6;
            this.linkSignIn.TabStop = false;
            this.linkSignIn.Text = "Sign in";
            this.linkSignIn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSignIn_LinkClicked);
            // 
            // MainForm
            // 
            // No scaling: the header must stay exactly as tall as the 70 px top padding the screens set.
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(900, 620);
            this.Controls.Add(this.pnlHeader);
            this.MinimumSize = new System.Drawing.Size(760, 520);
            this.Name = "MainForm";
            this.Padding = new System.Windows.Forms.Padding(0, 70, 0, 0);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ElmeRen Tally Connector";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.flpMenu.ResumeLayout(false);
            this.flpMenu.PerformLayout();
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblUser;
        private System.Windows.Forms.FlowLayoutPanel flpMenu;
        private System.Windows.Forms.LinkLabel linkDashboard;
        private System.Windows.Forms.LinkLabel linkCompanies;
        private System.Windows.Forms.LinkLabel linkSettings;
        private System.Windows.Forms.LinkLabel linkSyncStatus;
        private System.Windows.Forms.LinkLabel linkPaymentConfirmation;
        private System.Windows.Forms.LinkLabel linkLogs;
        private System.Windows.Forms.LinkLabel linkSignIn;
    }
}
