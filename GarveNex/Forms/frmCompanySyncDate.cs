using GarveNex.Utils;
using System;
using System.Windows.Forms;

namespace GarveNex.Forms
{
    /// <summary>
    /// Asks for the period and options of a manual sync (ctrlCompanyList's Sync Now). The public
    /// fields are the arguments of SyncTallyData.ManualSyncData and are set only on OK.
    /// </summary>
    public partial class frmCompanySyncDate : Form
    {
        public DateTime _syncStartDateTime;
        public DateTime _syncEndDateTime;
        public bool _isResyncMaster;
        public bool _isRepostSalesOrders;

        public frmCompanySyncDate()
        {
            InitializeComponent();
            // The period defaults to today so far.
            dtpStartDate.Value = DateTime.Today;
            dtpEndDate.Value = DateTime.Now;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (dtpStartDate.Value > dtpEndDate.Value)
            {
                MessagePopup.ShowWarning("The start date must not be after the end date");
                return;
            }

            _syncStartDateTime = dtpStartDate.Value;
            _syncEndDateTime = dtpEndDate.Value;
            _isResyncMaster = chkResyncMaster.Checked;
            _isRepostSalesOrders = chkRepostSalesOrders.Checked;

            DialogResult = DialogResult.OK;
        }
    }
}
