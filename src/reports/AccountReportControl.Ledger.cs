/*
 * Fetches one account's ledger for the picked period and shows it in the transaction grid with its
 * opening, period and closing debit and credit totals. The PDF and Excel exports get the same
 * figures.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Velnerio.data;

namespace Velnerio.reports
{
    // The account report: the ledger (models.AccountLedger) on screen and in the PDF and Excel exports.
    public partial class AccountReportControl
    {
        /// <summary>
        /// The last ledger loaded; null until an account has been loaded once, and it keeps that
        /// earlier ledger when a later load finds no account selected.
        /// </summary>
        private models.Ledger current;

        private void LoadAccounts()
        {
            // The dates are taken before the account check, so they follow the pickers even when
            // the method returns early.
            StartDate1 = DateOnly.FromDateTime(dtpStartDate.Value.Date);
            EndDate1 = DateOnly.FromDateTime(dtpEndDate.Value.Date);
            if (!(cmbAccount.SelectedItem is financial_accounts account)) return;
            AccountName = account.account_name;
            AccountType = account.account_type;
            AccountID = account.account_id;
            using (var conn = new SQLiteConnection("Data Source=" + models.GetDBpath()))
            {
                conn.Open();
                // A null company id falls back to 1.
                current = models.AccountLedger(conn, CompanyID ?? 1, account.account_id, StartDate1, EndDate1);
            }
            BindTransactionGrid(current.Lines, current.OpeningDebit, current.OpeningCredit, current.Debit, current.Credit, current.ClosingDebit, current.ClosingCredit);
            lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
            lblDateRange.Text = $"Date Range from {StartDate1:dd/MM/yyyy} to {EndDate1:dd/MM/yyyy} ";
        }

        private void BtnExportPDF_Click(object sender, EventArgs e)
        {
            // Each export reloads first, so the file follows the current pickers rather than what
            // the grid last showed.
            LoadAccounts();
            if (current != null)
                GeneratePdfReport(current.Lines, StartDate1, EndDate1, current.OpeningDebit, current.OpeningCredit, current.Debit, current.Credit, current.ClosingDebit, current.ClosingCredit);
        }

        private void BtnExportExcel_Click(object sender, EventArgs e)
        {
            LoadAccounts();
            if (current != null)
                GenerateExcelReport(current.Lines, StartDate1, EndDate1, current.OpeningDebit, current.OpeningCredit, current.Debit, current.Credit, current.ClosingDebit, current.ClosingCredit);
        }
    }
}
