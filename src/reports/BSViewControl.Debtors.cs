/*
 * Builds, for one company, a list of customer (debtor) accounts, each with its stored balance and
 * a net total of transactions dated from the day after an end date through today. GetDebtorList
 * opens a SQLite connection and loads seven transaction lists through the models helper. It joins
 * each list to the account list, keeps only debtor accounts of the requested company, and sums
 * amounts per account. These per-account sums are then left-joined onto the debtor list. Every
 * query is materialized with ToList while the connection is still open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using static Velnerio.data.models;
using Velnerio.data;
using ClosedXML.Excel; // Add ClosedXML namespace
using System.Windows.Forms.Design;
using FuzzySharp;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Properties;
using iText.Layout.Element;
using iText.Kernel.Font;
using iText.IO.Font.Constants;
using Guna.UI2.WinForms;
using ClosedXML;
using Microsoft.CSharp.RuntimeBinder;
using System.Net.Http.Json;
using FuzzySharp.SimilarityRatio;

namespace Velnerio.reports
{
    public partial class BSViewControl : UserControl
    {
        /// <summary>
        /// Returns one CreditorDto per debtor account of Companyid. The stored Balance is copied as
        /// is, and Totals is worked out from the period transactions. Only EndDate2 and today bound
        /// the period.
        /// </summary>
        public List<CreditorDto> GetDebtorList(DateOnly StartDate1,DateOnly EndDate2, int Companyid)
        {
            // Upper bound of every date filter, inclusive. If EndDate2 is today or later, the
            // window is empty and every Totals comes out 0.
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);
            models md = new models();
            string currentDataPath = models.GetDBpath();
            // Every list below is fetched and enumerated inside this block. Moving a ToList
            // outside it would query a disposed connection.
            using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + currentDataPath))
            {
                conn.Open();
                // Company used to load the lists. The filters below apply the Companyid parameter
                // separately, so rows must match both.
                int currentCompanyID = CompanyID.GetValueOrDefault(1);

                // Debtor accounts are the base rows of the result. An account missing here never
                // appears, even if it has transactions.
                var creditorList = md.FinancialList(conn, currentCompanyID)
                .Where(acc => acc.account_type == "Sundry Debtors(customers)" && acc.companyid == Companyid).Select(acc => new
                {
                    acc.account_id,
                    acc.account_name,
                    acc.balance,
                }).ToList();

                // Each of the grouped lists below follows the same pattern. Join to accounts to
                // learn the account type, keep debtor rows of Companyid dated from EndDate2 plus
                // one day through today, then group by account and sum. Each grouped list holds
                // one entry per grouping key.
                var purchasesGroup = md.PurchasesListById(currentCompanyID, conn)
                    .Join(md.FinancialList(conn, currentCompanyID),
                          purchase => purchase.account_id,
                          account => account.account_id,
                          (purchase, account) => new { purchase, account })
                    .Where(a => a.account.account_type == "Sundry Debtors(customers)" && a.purchase.purchase_date >= EndDate2.AddDays(1) && a.purchase.purchase_date <= today && a.account.companyid == Companyid && a.purchase.companyid == Companyid)
                    .GroupBy(a => a.purchase.account_id, a => a.purchase)
                    .Select(purchaseGroup => new
                    {
                        AccountId = purchaseGroup.Key,
                        TotalAmount = purchaseGroup.Sum(p => p.total_amount)
                    }).ToList();


                // Purchase returns use the amount field and a Date field, not total_amount and a
                // purchase date.
                var purchasesRGroup = md.PurchaseReturnListById(currentCompanyID,conn)
                .Join(md.FinancialList(conn, currentCompanyID),
                      purchase => purchase.account_id,
                      account => account.account_id,
                      (purchase, account) => new { purchase, account })
                .Where(a => a.account.account_type == "Sundry Debtors(customers)" && a.purchase.Date >= EndDate2.AddDays(1) && a.purchase.Date <= today  && a.account.companyid == Companyid && a.purchase.companyid == Companyid)
                .GroupBy(a => a.purchase.account_id, a => a.purchase)
                .Select(purchaseGroup => new
                {
                    AccountId = purchaseGroup.Key,
                    TotalAmount = purchaseGroup.Sum(p => p.amount)
                }).ToList();

                // The payment account key goes through Convert.ToInt32 so it can match the integer
                // account_id. A value that cannot convert throws, and the whole call fails.
                // Grouping is on the raw key and the conversion is repeated in the projection.
                var paymentsGroup = md.PaymentListById(currentCompanyID,conn)
                .Join(md.FinancialList(conn, currentCompanyID),
                    payment => Convert.ToInt32(payment.account_id),
                    account => account.account_id,
                    (payment, account) => new { payment, account })
                .Where(a => a.account.account_type == "Sundry Debtors(customers)" && a.payment.payment_date >= EndDate2.AddDays(1) && a.payment.payment_date <= today && a.account.companyid == Companyid && a.payment.companyid == Companyid)
                .GroupBy(a => a.payment.account_id, a => a.payment)
                .Select(paymentGroup => new
                {
                    AccountId = Convert.ToInt32(paymentGroup.Key),
                    TotalPaid = paymentGroup.Sum(p => p.amount_paid)
                }).ToList();

                // Sales sum total_amount by sale_date. In the formula they enter inside the
                // subtracted bracket with a minus sign, so they raise Totals.
                var salesGroup = md.SalesListById(conn, currentCompanyID)
            .Join(md.FinancialList(conn, currentCompanyID),
                  purchase => purchase.account_id,
                  account => account.account_id,
                  (purchase, account) => new { purchase, account })
            .Where(a => a.account.account_type == "Sundry Debtors(customers)" && a.purchase.sale_date >= EndDate2.AddDays(1) && a.purchase.sale_date <= today && a.account.companyid == Companyid && a.purchase.companyid == Companyid)
            .GroupBy(a => a.purchase.account_id, a => a.purchase)
            .Select(purchaseGroup => new
            {
                AccountId = purchaseGroup.Key,
                TotalAmount = purchaseGroup.Sum(p => p.total_amount)
            }).ToList();

                // Sales returns sum the amount field by Date. In the final formula they reduce
                // Totals.
                var salesRGroup = md.SalesReturnListById(currentCompanyID,conn)
                    .Join(md.FinancialList(conn, currentCompanyID),
                          purchase => purchase.account_id,
                          account => account.account_id,
                          (purchase, account) => new { purchase, account })
                    .Where(a => a.account.account_type == "Sundry Debtors(customers)" && a.purchase.Date >= EndDate2.AddDays(1) && a.purchase.Date <= today && a.account.companyid == Companyid && a.purchase.companyid == Companyid)
                    .GroupBy(a => a.purchase.account_id, a => a.purchase)
                    .Select(purchaseGroup => new
                    {
                        AccountId = purchaseGroup.Key,
                        TotalAmount = purchaseGroup.Sum(p => p.amount),
                    }).ToList();

                // Service invoices are filtered by service_date and added to Totals alongside
                // purchases.
                var serviceGroup = md.InvoiceListById(currentCompanyID,conn)
            .Join(md.FinancialList(conn, currentCompanyID),
                  purchase => purchase.account_id,
                  account => account.account_id,
                  (purchase, account) => new { purchase, account })
            .Where(a => a.account.account_type == "Sundry Debtors(customers)" && a.purchase.service_date >= EndDate2.AddDays(1) && a.purchase.service_date <= today && a.account.companyid == Companyid && a.purchase.companyid == Companyid)
            .GroupBy(a => a.purchase.account_id, a => a.purchase)
            .Select(purchaseGroup => new
            {
                AccountId = purchaseGroup.Key,
                TotalAmount = purchaseGroup.Sum(p => p.total_amount)
            }).ToList();

                // Receipts are keyed by their accountname field, converted to an integer the same
                // way as payments. They also group on the raw value, so the conversion can throw
                // on a non-numeric name.
                var receiptGroup = md.ReceiptsListById(currentCompanyID,conn)
                .Join(md.FinancialList(conn, currentCompanyID),
                    payment => Convert.ToInt32(payment.accountname),
                    account => account.account_id,
                    (payment, account) => new { payment, account })
                .Where(a => a.account.account_type == "Sundry Debtors(customers)" && a.payment.date >= EndDate2.AddDays(1) && a.payment.date <= today && a.account.companyid == Companyid && a.payment.companyid == Companyid)
                .GroupBy(a => a.payment.accountname, a => a.payment)
                .Select(paymentGroup => new
                {
                    AccountId = Convert.ToInt32(paymentGroup.Key),
                    TotalPaid = paymentGroup.Sum(p => p.amount_paid)
                }).ToList();
        


                // A chain of group joins with DefaultIfEmpty acts as left outer joins. An account
                // with no rows in a group gets null for it, and the ?? 0 below treats that as
                // zero. With one entry per key in each group, each debtor yields one row.
                var result = from creditor in creditorList
                                    join pg in purchasesGroup on creditor.account_id equals pg.AccountId into purchasesGroupJoin
                                    from pg in purchasesGroupJoin.DefaultIfEmpty()
                                    join pay in paymentsGroup on creditor.account_id equals pay.AccountId into paymentsGroupJoin
                                    from pay in paymentsGroupJoin.DefaultIfEmpty()
                                    join sl in salesGroup on creditor.account_id equals sl.AccountId into salesGroupJoin
                                    from sl in salesGroupJoin.DefaultIfEmpty()
                                    join recp in receiptGroup on creditor.account_id equals recp.AccountId into receiptGroupJoin
                                    from recp in receiptGroupJoin.DefaultIfEmpty()
                                    join serv in serviceGroup on creditor.account_id equals serv.AccountId into serviceGroupJoin
                                    from serv in serviceGroupJoin.DefaultIfEmpty()
                                    join saleR in salesRGroup on creditor.account_id equals saleR.AccountId into saleRGroupJoin
                                    from saleR in saleRGroupJoin.DefaultIfEmpty()
                                    join purR in purchasesRGroup on creditor.account_id equals purR.AccountId into purRGroupJoin
                                    from purR in purRGroupJoin.DefaultIfEmpty()
                                    
                                    select new CreditorDto
                                    {
                                        // Totals expands to purchases + services + sales −
                                        // purchase returns − payments − receipts − sales returns.
                                        // Example: 500 + 200 − 50 − (100 − 300 + 150 + 20) = 650 −
                                        // (−30) = 680, the same as 500 + 200 + 300 − 50 − 100 −
                                        // 150 − 20.
                                        CreditorId = creditor.account_id,
                                        CreditorName = creditor.account_name,
                                        Balance = creditor.balance,
                                        Totals = (pg?.TotalAmount ?? 0)
                                                + (serv?.TotalAmount ?? 0) - (purR?.TotalAmount ?? 0)  -
                                                ((pay?.TotalPaid ?? 0) - (sl?.TotalAmount ?? 0) +
                                                (recp?.TotalPaid ?? 0) + (saleR?.TotalAmount ?? 0)),
                                    };

                // The query runs over lists already in memory, but it is still materialized here
                // before the connection is disposed.
                return result.ToList();

            }
        }
    }
}
