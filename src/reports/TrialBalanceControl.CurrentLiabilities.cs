/*
 * Builds one summary row per current-liability account for a trial balance report. It loads
 * accounts, TDS transactions, payments and receipts over one open SQLite connection. It sums the
 * transactions per account for the days after the period end up to today. It then left-joins those
 * sums onto the accounts, adding each account's balance as of the period end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using Velnerio.data;


namespace Velnerio.reports
{
    public partial class TrialBalanceControl : UserControl
    {
        /// <summary>
        /// The lists are loaded for finalCompanyId, but each row is kept only if its companyid
        /// equals the Companyid argument. Transactions are counted from the day after EndDate2
        /// through today inclusive. For example, with EndDate2 of March 31 and today April 10, the
        /// window is April 1 to April 10.
        /// </summary>
        public List<data.CreditorDto> GetCurrentLiabilities(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // Taken once, so all three transaction filters share the same upper bound.
            var today = DateOnly.FromDateTime(DateTime.Today);
            var models = new data.models();
            var dbPath = data.models.GetDBpath();
            // The using block disposes the connection only after finalData is fully built, because
            // the select calls OutstandingAt on it.
            using (var connection = new SQLiteConnection($"Data Source={dbPath}"))
            {
                connection.Open();
                // Falls back to company 1 when the CompanyID member is null; this id is used only
                // for loading, not for filtering.
                int finalCompanyId = CompanyID ?? 1;

                // 1️⃣ Fetch all "Current Liabilities" accounts
                var currentLiabilities = models.FinancialList(connection, finalCompanyId)
                    .Where(account => account.account_type == "Current Liabilities" && account.companyid == Companyid)
                    .ToList();

                // 2️⃣ Fetch TDS transactions (Deduction + Expense)
                var tdsTransactions = models.TdsTransactionListById(connection, finalCompanyId)
                    .Where(tds => tds.TransactionDate >= EndDate2.AddDays(1)
                     && tds.TransactionDate <= today
                     && tds.companyid == Companyid
                      && (tds.TransactionType == "TDS Deduction" || tds.TransactionType == "TDS from Expense"))
                    .GroupBy(tds => tds.account_id)  // Group by liability account
                    .Select(g => new { AccountId = g.Key, TotalAmount = g.Sum(t => t.Amount) })
                    .ToList();

                // 3️⃣ Fetch Payments linked to "Current Liabilities"
                var paymentTransactions = models.PaymentListById(finalCompanyId, connection)
                    .Join(models.FinancialList(connection, finalCompanyId),
                          payment => Convert.ToInt32(payment.account_id),
                          account => account.account_id,
                          (payment, account) => new { payment, account })
                    .Where(a => a.account.account_type == "Current Liabilities" 
                     && a.payment.payment_date >= EndDate2.AddDays(1) 
                     && a.payment.payment_date <= today
                     && a.payment.companyid == Companyid
                     && a.account.companyid == Companyid)
                    .GroupBy(a => a.account.account_id)
                    .Select(g => new { AccountId = g.Key, TotalAmount = g.Sum(p => p.payment.amount_paid) })
                    .ToList();

                // 4️⃣ Fetch Receipts linked to "Current Liabilities"
                var receiptTransactions = models.ReceiptsListById(finalCompanyId, connection)
                    .Join(models.FinancialList(connection, finalCompanyId),
                          receipt => Convert.ToInt32(receipt.accountname),
                          account => account.account_id,
                          (receipt, account) => new { receipt, account })
                    .Where(a => a.account.account_type == "Current Liabilities" 
                    && a.receipt.date >= EndDate2.AddDays(1)
                    && a.receipt.date <= today
                    && a.receipt.companyid == Companyid
                     && a.account.companyid == Companyid)
                    .GroupBy(a => a.account.account_id)
                    .Select(g => new { AccountId = g.Key, TotalAmount = g.Sum(r => r.receipt.amount_paid) })
                    .ToList();

                // 5️⃣ Combine all financial data
                var finalData = (from liability in currentLiabilities
                                 join tds in tdsTransactions on liability.account_id equals tds.AccountId into tdsGroup
                                 from tg in tdsGroup.DefaultIfEmpty()

                                 join payment in paymentTransactions on liability.account_id equals payment.AccountId into paymentsGroup
                                 from pg in paymentsGroup.DefaultIfEmpty()

                                 join receipt in receiptTransactions on liability.account_id equals receipt.AccountId into receiptsGroup
                                 from rg in receiptsGroup.DefaultIfEmpty()

                                 select new data.CreditorDto
                                 {
                                     // Each sums list is grouped by account id, so it has at most
                                     // one entry per key. Each left join therefore keeps exactly
                                     // one row per liability, and missing sums become 0.
                                     // OutstandingAmount is the negated OutstandingAt result as of
                                     // EndDate2, so a value of -500 shows as 500.
                                     AccountName = liability.account_name,
                                     TotalTDS = tg?.TotalAmount ?? 0,
                                     TotalPayments = pg?.TotalAmount ?? 0,
                                     TotalReceipts = rg?.TotalAmount ?? 0,
                                     OutstandingAmount = -OutstandingAt(connection, finalCompanyId, liability.account_id, EndDate2),
                                 }).ToList();

                // ToList above runs the query, including every OutstandingAt call, before the
                // connection is closed.
                return finalData;
            }
        }
    }
}
