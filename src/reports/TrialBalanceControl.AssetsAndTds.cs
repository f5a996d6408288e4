/*
 * Builds trial-balance rows as CreditorDto lists from SQLite data for the current-assets and TDS
 * sections. Each method opens its own connection from models.GetDBpath, loads whole lists through
 * a models instance, and filters and totals them in memory with LINQ. The loaders are passed the
 * control's CompanyID (1 when it is null), and the rows are then filtered again by the Companyid
 * argument. The current-assets method nets TDS, payments and receipts per account after the period
 * end. The three TDS methods each sum one transaction type for one account type within the period.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using Velnerio.data;
using iText.Layout.Splitting;
using System.Data.SQLite;
using FontAwesome.Sharp;
using Color = System.Drawing.Color;
using iText.Layout.Element;
using iText.Kernel.Utils;
using iText.Kernel.Pdf;
using Velnerio;
using PdfDocument = iText.Kernel.Pdf.PdfDocument;
using Paragraph = iText.Layout.Element.Paragraph;
using Document = iText.Layout.Document;
namespace Velnerio.reports
{
    public partial class TrialBalanceControl : UserControl
    {
        /// <summary>
        /// Returns one row per Current Assets account, counting only activity from the day after
        /// EndDate2 through today, so it reflects movement after the reporting period closes.
        /// </summary>
        public List<CreditorDto> GetCurrentAssets(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // Today is the upper bound of all three windows. If EndDate2 is today, each window
            // starts tomorrow and matches nothing, so every account is still listed with zero
            // amounts because the joins below are left joins.
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);
            models isalesdetail = new models();
            string connectionString = models.GetDBpath();

            // The connection is disposed when the using block ends, so every query is materialized
            // with ToList before the method returns.
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();
                // cid only selects what the loaders return. Each Where clause then keeps just the
                // rows whose companyid equals the Companyid argument.
                int cid = CompanyID ?? 1;

                // Get all Current Assets accounts
                var currentAssets = isalesdetail.FinancialList(connection, cid)
                    .Where(account => account.account_type == "Current Assets" && account.companyid == Companyid).ToList();

                // Get TDS transactions
                var tdsTransactions = isalesdetail.TdsTransactionListById(connection, cid)
                    .Where(tds => tds.TransactionDate >= EndDate2.AddDays(1) && tds.TransactionDate <= today &&
                                  tds.companyid == Companyid && (tds.TransactionType == "TDS Receipt" || tds.TransactionType == "TDS from Income"))
                    .GroupBy(tds => tds.account_id)
                    .Select(g => new { AccountId = g.Key, TDSAmount = g.Sum(t => t.Amount) })
                    .ToList();

                // Get Payments
                var payments = isalesdetail.PaymentListById(cid, connection)
                    .Join(isalesdetail.FinancialList(connection, cid),
                          payment => Convert.ToInt32(payment.account_id),
                          account => account.account_id,
                          (payment, account) => new { payment, account })
                    .Where(a => a.account.account_type == "Current Assets" &&
                                a.payment.payment_date >= EndDate2.AddDays(1) && a.payment.payment_date <= today && a.payment.companyid == Companyid && a.account.companyid == Companyid)
                    .GroupBy(a => a.account.account_id)
                    .Select(g => new { AccountId = g.Key, PaymentAmount = g.Sum(p => p.payment.amount_paid) })
                    .ToList();

                // Get Receipts

                var receipts = isalesdetail.ReceiptsListById(cid, connection)
                    .Join(isalesdetail.FinancialList(connection, cid),
                          receipt => Convert.ToInt32(receipt.accountname),
                          account => account.account_id,
                          (receipt, account) => new { receipt, account })
                    .Where(a => a.account.account_type == "Current Assets" &&
                                a.receipt.date >= EndDate2.AddDays(1) && a.receipt.date <= today && a.receipt.companyid == Companyid && a.account.companyid == Companyid)
                    .GroupBy(a => a.account.account_id)
                    .Select(g => new { AccountId = g.Key, ReceiptAmount = g.Sum(r => r.receipt.amount_paid) })
                    .ToList();

                // Transform data into CreditorDto

                var dtoList = currentAssets
                    .GroupJoin(tdsTransactions,
                               asset => asset.account_id,
                               tds => tds.AccountId,
                               (asset, tdsGroup) => new { asset, tdsGroup })
                    .SelectMany(
                        a => a.tdsGroup.DefaultIfEmpty(),
                        (a, tg) => new { a, tg })
                    .GroupJoin(payments,
                               a => a.a.asset.account_id,
                               payment => payment.AccountId,
                               (a, paymentsGroup) => new { a, paymentsGroup })
                    .SelectMany(
                        a => a.paymentsGroup.DefaultIfEmpty(),
                        (a, pg) => new { a, pg })
                    .GroupJoin(receipts,
                               a => a.a.a.a.asset.account_id,
                               receipt => receipt.AccountId,
                               (a, receiptsGroup) => new { a, receiptsGroup })
                    .SelectMany(
                        a => a.receiptsGroup.DefaultIfEmpty(),
                        (a, r) => new CreditorDto
                        {
                            AccountId = a.a.a.a.a.asset.account_id,
                            AccountName = a.a.a.a.a.asset.account_name +
                                          (a.a.a.a.tg != null && a.a.a.a.tg.TDSAmount > 0 ? " (TDS)" : "") +
                                          (a.a.pg != null && a.a.pg.PaymentAmount > 0 ? " (Payments)" : "") +
                                          (r != null && r.ReceiptAmount > 0 ? " (Receipts)" : ""),
                            TDSAmount = a.a.a.a.tg?.TDSAmount ?? 0,
                            PaymentAmount = a.a.pg?.PaymentAmount ?? 0,
                            ReceiptAmount = r?.ReceiptAmount ?? 0,
                            OutstandingAmount = (a.a.a.a.tg?.TDSAmount ?? 0) -
                                                (a.a.pg?.PaymentAmount ?? 0) -
                                                (r?.ReceiptAmount ?? 0)
                        }
                    ).ToList();

                // The TDS, payment and receipt lists are each grouped by account id, so each left
                // join matches at most one total. Every Current Assets entry therefore yields
                // exactly one row, with null matches turned into zero. In the final selector,
                // a.a.pg is the payment total, a.a.a.a.tg is the TDS total and a.a.a.a.a.asset is
                // the account. Example: TDS 500, payments 200 and receipts 100 give
                // OutstandingAmount 200, and the name gains " (TDS) (Payments) (Receipts)". A zero
                // or negative total adds no suffix but still enters the subtraction.
                return dtoList;
            }
        }
       


        /// <summary>
        /// Sums "TDS from Income" transactions on Direct Income accounts dated from StartDate1
        /// through EndDate2, both inclusive. Only AccountId, AccountName and OutstandingAmount are
        /// set, so the other amount fields keep their defaults.
        /// </summary>
        public List<CreditorDto> GetTDSDirectIncomeList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {


            models isalesdetail = new models();
            string connectionString = models.GetDBpath();

            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();
                // Transactions are loaded with cid while accounts are loaded with Companyid. The
                // join and filter then require both sides to carry Companyid.
                int cid = CompanyID ?? 1;
                // This is an inner join, so a transaction whose account_id has no matching account
                // is dropped. Grouping on both id and name yields one row per account. The suffix
                // is appended with no space, for example "Sales(TDS Receipt)".
                return isalesdetail.TdsTransactionListById(connection,cid)
                    .Join(isalesdetail.FinancialList(connection, Companyid),
                          sale => sale.account_id,
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a =>
                        a.sale.TransactionDate >= StartDate1 &&
                        a.sale.TransactionDate <= EndDate2 &&
                        a.account.account_type == "Direct Income" &&
                        a.sale.companyid == Companyid &&
                        a.account.companyid == Companyid &&
                        a.sale.TransactionType== "TDS from Income")
                    .GroupBy(a => new { a.account.account_id, a.account.account_name })
                    .Select(grouped => new CreditorDto
                    {
                        AccountId = grouped.Key.account_id,
                        AccountName = grouped.Key.account_name + "(TDS Receipt)",
                        OutstandingAmount = grouped.Sum(s => s.sale.Amount)
                    })
                    .ToList();
            }

        }
        /// <summary>
        /// Sums "TDS from Expense" transactions on Direct Expenses accounts within the inclusive
        /// StartDate1 to EndDate2 range and labels each account "(TDS Paid)". It has the same shape
        /// as GetTDSDirectIncomeList.
        /// </summary>
        public List<CreditorDto> GetTDSDirectExpenseList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {


            models isalesdetail = new models();
            string connectionString = models.GetDBpath();

            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();
                // As in the income list, cid only drives the transaction loader. Both sides must
                // still match Companyid.
                int cid = CompanyID ?? 1;
                // Accounts with no matching transactions in the period produce no row at all,
                // unlike the left-joined current-assets list.
                return isalesdetail.TdsTransactionListById(connection,cid)
                    .Join(isalesdetail.FinancialList(connection, Companyid),
                          sale => sale.account_id,
                          account => account.account_id,
                          (sale, account) => new { sale, account })           
                    .Where(a =>
                        a.sale.TransactionDate >= StartDate1 &&
                        a.sale.TransactionDate <= EndDate2 &&
                        a.account.account_type == "Direct Expenses" &&
                        a.sale.companyid == Companyid &&
                        a.account.companyid == Companyid 
                        && a.sale.TransactionType == "TDS from Expense")
                    .GroupBy(a => new { a.account.account_id, a.account.account_name })
                    .Select(grouped => new CreditorDto
                    {
                        AccountId = grouped.Key.account_id,
                        AccountName = grouped.Key.account_name + "(TDS Paid)",
                        OutstandingAmount = grouped.Sum(s => s.sale.Amount)
                    })
                    .ToList();
            }

        }
        /// <summary>
        /// Differs from GetTDSDirectExpenseList only in the account type "Expenses Indirect". A
        /// "TDS from Expense" transaction therefore lands in the direct or the indirect list
        /// according to its account's type, and in neither list for any other type.
        /// </summary>
        public List<CreditorDto> GetTDSIndirectExpenseList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {


            models isalesdetail = new models();
            string connectionString = models.GetDBpath();

            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();
                int cid = CompanyID ?? 1;
                // Amounts are summed per account id and name. For example, two qualifying
                // transactions of 150 and 50 on one account give a single row with
                // OutstandingAmount 200.
                return isalesdetail.TdsTransactionListById(connection,cid)
                    .Join(isalesdetail.FinancialList(connection, Companyid),
                          sale => sale.account_id,
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a =>
                        a.sale.TransactionDate >= StartDate1 &&
                        a.sale.TransactionDate <= EndDate2 &&
                        a.account.account_type == "Expenses Indirect" &&
                        a.sale.companyid == Companyid &&
                        a.account.companyid == Companyid 
                        && a.sale.TransactionType == "TDS from Expense")
                    .GroupBy(a => new { a.account.account_id, a.account.account_name })
                    .Select(grouped => new CreditorDto
                    {
                        AccountId = grouped.Key.account_id,
                        AccountName = grouped.Key.account_name + "(TDS Paid)",
                        OutstandingAmount = grouped.Sum(s => s.sale.Amount)
                    })
                    .ToList();
            }

        }



    }
}
