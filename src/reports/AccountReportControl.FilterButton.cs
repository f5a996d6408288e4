/*
 * Handles the filter click by emptying the transaction grid, then reloading accounts.
 */
using System;
using System.Windows.Forms;

namespace Velnerio.reports
{
    public partial class AccountReportControl : UserControl
    {
        private void BtnFilter_Click(object sender, EventArgs e)
        {
            // Unbinding first empties the grid before the reload.
            dgvTransactions.DataSource = null;
            LoadAccounts();
        }
    }
}
