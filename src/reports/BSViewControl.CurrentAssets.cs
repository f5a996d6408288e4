/*
 * Builds the current-assets rows of a balance-sheet view for one company. It reads accounts, TDS
 * transactions, payments and receipts from a SQLite database and totals the activity dated after
 * the end date up to today. GetCurrentAssets does all the querying on one open connection and
 * returns one CreditorDto per current-asset account. The partial class also carries the control's
 * Dispose override, which releases its designer components.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using System.Data.SQLite;
using Guna.UI2.WinForms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using ZXing;

namespace Velnerio.reports
{
    public partial class BSViewControl : UserControl
    {
        /// <summary>
        /// Whole lists are loaded and then filtered and summed in memory with LINQ; the account
        /// list is fetched three times, once for the asset filter and once for each join.
        /// </summary>
        public List<CreditorDto> GetCurrentAssets(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);

            models model = new models();
            string dbPath = models.GetDBpath();
            // The using block closes the connection when the method returns, including after an
            // exception.
            using (var connection = new SQLiteConnection($"Data Source={dbPath}"))
            {
                connection.Open();
                // Lists are loaded with the control's CompanyID, or 1 when it is null, while every
                // filter below also compares against the Companyid argument.
                int companyid_new = CompanyID ?? 1;


                var AssentAccounts = model.FinancialList(connection, companyid_new)
                    .Where(account => account.account_type == "Current Assets" && account.companyid == Companyid)
                    .ToList();
                // Keeps TDS of type TDS Receipt or TDS from Income, dated from the day after
                // EndDate2 through today inclusive, and sums it into one total per account_id.
                var TdsTransactions = model.TdsTransactionListById(connection, companyid_new)
                    .Where(tds => (tds.TransactionDate >= EndDate2.AddDays(1)) && tds.TransactionDate <= today && tds.companyid == Companyid && (tds.TransactionType == "TDS Receipt" || tds.TransactionType == "TDS from Income"))
                    .GroupBy(tds => tds.account_id)
                    .Select(g => new { AccountId = g.Key, TotalAmount = g.Sum(t => t.Amount) })
                    .ToList();

                // The payment's account_id is converted to int so it can match account_id; only
                // payments whose account is a current asset are kept, then amount_paid is summed
                // per account.
                var Payments = model.PaymentListById(companyid_new, connection)
                    .Join(model.FinancialList(connection, companyid_new),
                          payment => Convert.ToInt32(payment.account_id),
                          account => account.account_id,
                          (payment, account) => new { payment, account })
                    .Where(a => (a.account.account_type == "Current Assets") && (a.payment.payment_date >= EndDate2.AddDays(1)) && (a.payment.payment_date <= today) && a.payment.companyid == Companyid && a.account.companyid == Companyid)
                    .GroupBy(a => a.account.account_id, a => a.payment)
                    .Select(g => new { AccountId = g.Key, TotalAmount = g.Sum(p => p.amount_paid) })
                    .ToList();

                // Receipts hold the account id in accountname, which is converted the same way
                // before the join.
                var receipts = model.ReceiptsListById(companyid_new, connection)
                    .Join(model.FinancialList(connection, companyid_new),
                          receipt => Convert.ToInt32(receipt.accountname),
                          account => account.account_id,
                          (receipt, account) => new { receipt, account })
                    .Where(a => (a.account.account_type == "Current Assets") && (a.receipt.date >= EndDate2.AddDays(1)) && (a.receipt.date <= today) && a.receipt.companyid == Companyid && a.account.companyid == Companyid)
                    .GroupBy(a => a.account.account_id, a => a.receipt)
                    .Select(g => new { AccountId = g.Key, TotalAmount = g.Sum(r => r.amount_paid) })
                    .ToList();

                // Each GroupJoin with DefaultIfEmpty is a left join, so accounts with no activity
                // still appear; each source holds at most one total per account, so every asset
                // account yields one row. The anonymous wrappers nest one level per join, hence
                // the a.a.a chains. Example: receipts 500, TDS 50 and payments 200 give AmountDue
                // 550 and AmountPaid 200; an account with none of these gives 0 and 0.
                var CurrentAssets = AssentAccounts.GroupJoin(
                    TdsTransactions,
                    asset => asset.account_id,
                    tds => tds.AccountId,
                    (asset, tdsGroup) => new { asset, tdsGroup })
                    .SelectMany(a => a.tdsGroup.DefaultIfEmpty(), (a, tg) => new { a, tg })
                    .GroupJoin(
                    Payments,
                    a => a.a.asset.account_id,
                    payment => payment.AccountId,
                    (a, paymentsGroup) => new { a, paymentsGroup })
                    .SelectMany(a => a.paymentsGroup.DefaultIfEmpty(), (a, pg) => new { a, pg })
                    .GroupJoin(
                    receipts,
                    a => a.a.a.a.asset.account_id,
                    receipt => receipt.AccountId,
                    (a, receiptsGroup) => new { a, receiptsGroup })
                    .SelectMany(a => a.receiptsGroup.DefaultIfEmpty(), (a, receipt) => new CreditorDto
                    {
                        AccountName = a.a.a.a.a.asset.account_name,
                        AmountPaid = a.a.pg?.TotalAmount ?? 0,
                        AmountDue = (receipt?.TotalAmount ?? 0) + (a.a.a.a.tg?.TotalAmount ?? 0)
                    }).ToList();

                return CurrentAssets;
            }
        }


        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose, not from a finalizer;
            // the base call then frees the control itself.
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
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
        }

        #endregion
    }
}
