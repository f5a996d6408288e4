/*
 * Totals, for one company's "Sundry Debtors(Services)" accounts, every transaction recorded after
 * a given end date, per account and per transaction type. GetDebtorServiceList loads the accounts
 * and seven transaction lists through the models data layer over one SQLite connection. Each of
 * seven queries follows the same pattern: it joins one transaction list to the account list, keeps
 * rows dated from the day after the end date through today, and sums them per account. The seven
 * per-account totals are then left-joined onto the debtor accounts and returned as CreditorDto
 * rows. Zero stands in for any transaction type an account has no rows for.
 */
using DocumentFormat.OpenXml.Office2010.Excel;
using PhoneNumbers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;


using Velnerio.data;
using System.Data.SQLite;
using static Velnerio.data.models;
using System.Windows.Input;
using FuzzySharp;
using System.Runtime.CompilerServices;
using System.Drawing.Text;
using SkiaSharp;

namespace Velnerio.reports
{
    public partial class TrialBalanceControl : UserControl
    {

        /// <summary>
        /// Returns one CreditorDto per debtor-service account of Companyid, carrying the account's
        /// stored balance and seven totals: purchases, purchase returns, payments, sales, sales
        /// returns, invoices (by service_date, reported as PrevServices) and receipts. Only
        /// EndDate2 and the current date bound the rows counted. A row dated exactly on EndDate2 is
        /// left out, and one dated today is counted. Example: with EndDate2 of 31 March and today
        /// 10 April, rows dated 1 to 10 April count; when EndDate2 is today or later, the window is
        /// empty and every total is 0.
        /// </summary>
        public List<CreditorDto> GetDebtorServiceList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // One models instance serves every loader call below, while the database path comes
            // from the static models.GetDBpath.
            models model = new models();
            // Read once so all seven date windows share the same upper bound, even if the queries
            // run across midnight; it is the local calendar date taken from DateTime.Today.
            var today = DateOnly.FromDateTime(DateTime.Today);

            string dbPath = models.GetDBpath();

            // One connection is opened here and handed to every loader call. Every query ends in
            // ToList, so all rows are read and summed before the using block disposes the
            // connection at the return.
            using (var connection = new SQLiteConnection($"Data Source={dbPath}"))
            {
                connection.Open();
                // idd is CompanyID's value, or 1 when it has none, and is used only as the
                // argument to the loaders. Filtering is done on the Companyid parameter instead,
                // so a row the loaders return for another company is still dropped by the
                // companyid checks in each query.
                var idd = CompanyID.GetValueOrDefault(1);

                // Debtors keep only the id, name and balance of accounts of type "Sundry
                // Debtors(Services)" in Companyid. Each transaction query inner-joins its rows to
                // the account list by account id. It keeps a row only when the account has that
                // type, both the account and the row carry Companyid, and the row's date lies in
                // the window. It then groups by the row's account key and sums total_amount,
                // amount or amount_paid. Payments and receipts pass their key through
                // Convert.ToInt32, and receipts use accountname as that key, so it must hold a
                // numeric account id. FinancialList is called again inside each join, so accounts
                // are read eight times per call.
                var debtors = model.FinancialList(connection, idd)
                    .Where(acc => acc.account_type == "Sundry Debtors(Services)" && acc.companyid == Companyid)
                    .Select(acc => new
                    {
                        account_id = acc.account_id,
                        account_name = acc.account_name,
                        balance = acc.balance
                    }).ToList();

                //  2. Post-End Date Purchases
                var beforeStartPurchases = model.PurchasesListById(idd, connection)
                    .Join(model.FinancialList(connection, idd),
                    purchase => purchase.account_id,
                    account => account.account_id,
                    (purchase, account) => new { purchase, account })
                    .Where(a =>
                        (a.account.account_type == "Sundry Debtors(Services)") &&
                        (a.purchase.purchase_date >= EndDate2.AddDays(1) &&
                        a.purchase.purchase_date <= today && a.account.companyid == Companyid && a.purchase.companyid == Companyid)
                    )
                    .GroupBy(a => a.purchase.account_id)
                    .Select(purchaseGroup => new
                    {
                        AccountId = purchaseGroup.Key,
                        TotalAmount = purchaseGroup.Sum(p => p.purchase.total_amount)
                    }).ToList();

                //  2. Post-End Date PurchaseReturn
                var beforeStartPurchaseRetrn = model.PurchaseReturnListById(idd, connection)
                   .Join(model.FinancialList(connection, idd),
                   purchase => purchase.account_id,
                   account => account.account_id,
                   (purchase, account) => new { purchase, account })
                   .Where(a =>
                       (a.account.account_type == "Sundry Debtors(Services)") &&
                       (a.purchase.Date >= EndDate2.AddDays(1) &&
                       a.purchase.Date <= today && a.account.companyid == Companyid && a.purchase.companyid == Companyid)
                   )
                   .GroupBy(a => a.purchase.account_id)
                   .Select(purchaseGroup => new
                   {
                       AccountId = purchaseGroup.Key,
                       TotalAmount = purchaseGroup.Sum(p => p.purchase.amount)
                   }).ToList();

                //  2. Post-End Date Payment
                var beforeStartPayments = model.PaymentListById(idd, connection)
                    .Join(model.FinancialList(connection, idd),
                    payment => Convert.ToInt32(payment.account_id),
                    account => account.account_id,
                    (payment, account) => new { payment, account })
                    .Where(a =>
                        (a.account.account_type == "Sundry Debtors(Services)") &&
                        (a.payment.payment_date >= EndDate2.AddDays(1) &&
                        a.payment.payment_date <= today && a.account.companyid == Companyid && a.payment.companyid == Companyid)
                    )
                    .GroupBy(a => a.payment.account_id)
                    .Select(paymentGroup => new
                    {
                        AccountId = Convert.ToInt32(paymentGroup.Key),
                        TotalAmount = paymentGroup.Sum(p => p.payment.amount_paid)
                    }).ToList();

                //  2. Post-End Date Sales
                var beforeStartSales = model.SalesListById(connection, idd)
                    .Join(model.FinancialList(connection, idd),
                    purchase => purchase.account_id,
                    account => account.account_id,
                    (purchase, account) => new { purchase, account })
                    .Where(a =>
                        (a.account.account_type == "Sundry Debtors(Services)") &&
                        (a.purchase.sale_date >= EndDate2.AddDays(1) &&
                        a.purchase.sale_date <= today && a.account.companyid == Companyid && a.purchase.companyid == Companyid)
                    )
                    .GroupBy(a => a.purchase.account_id)
                    .Select(purchaseGroup => new
                    {
                        AccountId = purchaseGroup.Key,
                        TotalAmount = purchaseGroup.Sum(p => p.purchase.total_amount)
                    }).ToList();

                //  2. Post-End Date SalesReturn
                var beforeStartSalesR = model.SalesReturnListById(idd, connection)
                    .Join(model.FinancialList(connection, idd),
                    purchase => purchase.account_id,
                    account => account.account_id,
                    (purchase, account) => new { purchase, account })
                    .Where(a =>
                        (a.account.account_type == "Sundry Debtors(Services)") &&
                        (a.purchase.Date >= EndDate2.AddDays(1) &&
                        a.purchase.Date <= today && a.account.companyid == Companyid && a.purchase.companyid == Companyid)
                    )
                    .GroupBy(a => a.purchase.account_id)
                    .Select(purchaseGroup => new
                    {
                        AccountId = purchaseGroup.Key,
                        TotalAmount = purchaseGroup.Sum(p => p.purchase.amount)
                    }).ToList();

                //  2. Post-End Date Invoice
                var beforeStartInvoices = model.InvoiceListById(idd, connection)
                    .Join(model.FinancialList(connection, idd),
                    purchase => purchase.account_id,
                    account => account.account_id,
                    (purchase, account) => new { purchase, account })
                    .Where(a =>
                        (a.account.account_type == "Sundry Debtors(Services)") &&
                        (a.purchase.service_date >= EndDate2.AddDays(1) &&
                        a.purchase.service_date <= today && a.account.companyid == Companyid && a.purchase.companyid == Companyid)
                    )
                    .GroupBy(a => a.purchase.account_id)
                    .Select(purchaseGroup => new
                    {
                        AccountId = purchaseGroup.Key,
                        TotalAmount = purchaseGroup.Sum(p => p.purchase.total_amount)
                    }).ToList();

                // 2. Post-End Date Receipt
                var beforeStartReceipts = model.ReceiptsListById(idd, connection)
                    .Join(model.FinancialList(connection, idd),
                    payment => Convert.ToInt32(payment.accountname),
                    account => account.account_id,
                    (payment, account) => new { payment, account })
                    .Where(a =>
                        (a.account.account_type == "Sundry Debtors(Services)") &&
                        (a.payment.date >= EndDate2.AddDays(1) &&
                        a.payment.date <= today && a.account.companyid == Companyid && a.payment.companyid == Companyid)
                    )
                    .GroupBy(a => a.payment.accountname)
                    .Select(paymentGroup => new
                    {
                        AccountId = Convert.ToInt32(paymentGroup.Key),
                        TotalAmount = paymentGroup.Sum(p => p.payment.amount_paid)
                    }).ToList();

                //     ------------- Combine all for refrence by AccountID---------- //

                var services = debtors.GroupJoin(
                                                    beforeStartPurchases,
                                                    creditor => creditor.account_id,
                                                    purchase => purchase.AccountId,
                                                    (creditor, purchasesGroup) => new { creditor, purchasesGroup })
                                                    .SelectMany(a => a.purchasesGroup.DefaultIfEmpty(), (a, pg) => new { a.creditor, pg })
                                                    .GroupJoin(
                                                               beforeStartPayments,
                                                               a => a.creditor.account_id,
                                                               payment => payment.AccountId,
                                                               (a, paymentsGroup) => new { a.creditor, a.pg, paymentsGroup })
                                                    .SelectMany(a => a.paymentsGroup.DefaultIfEmpty(), (a, pay) => new { a.creditor, a.pg, a.paymentsGroup, pay })
                                                    .GroupJoin(
                                                               beforeStartSales,
                                                               a => a.creditor.account_id,
                                                               sales => sales.AccountId,
                                                               (a, salesGroup) => new { a.creditor, a.pg, a.paymentsGroup, a.pay, salesGroup })
                                                    .SelectMany(a => a.salesGroup.DefaultIfEmpty(), (a, sl) => new { a.creditor, a.pg, a.paymentsGroup, a.pay, a.salesGroup, sl })
                                                    .GroupJoin(
                                                               beforeStartReceipts,
                                                               a => a.creditor.account_id,
                                                               receipt => receipt.AccountId,
                                                               (a, receiptGroup) => new { a.creditor, a.pg, a.paymentsGroup, a.pay, a.salesGroup, a.sl, receiptGroup })
                                                    .SelectMany(a => a.receiptGroup.DefaultIfEmpty(), (a, recp) => new { a.creditor, a.pg, a.paymentsGroup, a.pay, a.salesGroup, a.sl, a.receiptGroup, recp })
                                                    .GroupJoin(
                                                               beforeStartInvoices,
                                                               a => a.creditor.account_id,
                                                               service => service.AccountId,
                                                               (a, serviceGroup) => new { a.creditor, a.pg, a.paymentsGroup, a.pay, a.salesGroup, a.sl, a.receiptGroup, a.recp, serviceGroup })
                                                    .SelectMany(a => a.serviceGroup.DefaultIfEmpty(), (a, serv) => new { a.creditor, a.pg, a.paymentsGroup, a.pay, a.salesGroup, a.sl, a.receiptGroup, a.recp, serv })
                                                    .GroupJoin(
                                                               beforeStartSalesR,
                                                               a => a.creditor.account_id,
                                                               saleR => saleR.AccountId,
                                                               (a, saleRGroup) => new { a.creditor, a.pg, a.paymentsGroup, a.pay, a.salesGroup, a.sl, a.receiptGroup, a.recp, a.serv, saleRGroup })
                                                    .SelectMany(a => a.saleRGroup.DefaultIfEmpty(), (a, sr) => new { a.creditor, a.pg, a.paymentsGroup, a.pay, a.salesGroup, a.sl, a.receiptGroup, a.recp, a.serv, a.saleRGroup, sr })
                                                    .GroupJoin(
                                                               beforeStartPurchaseRetrn,
                                                               a => a.creditor.account_id,
                                                               purR => purR.AccountId,
                                                               (a, purRGroup) => new { a.creditor, a.pg, a.paymentsGroup, a.pay, a.salesGroup, a.sl, a.receiptGroup, a.recp, a.serv, a.saleRGroup, a.sr, purRGroup })
                                                    .SelectMany(x => x.purRGroup.DefaultIfEmpty(),
                                                                (a, pr) => new CreditorDto
                                                                {
                                                                    AccountId = a.creditor.account_id,
                                                                    AccountName = a.creditor.account_name,
                                                                    PrevBalance = a.creditor.balance,
                                                                    PrevPurchaseAmounts = a.pg?.TotalAmount ?? 0,
                                                                    PrevPurchaseReturn = pr?.TotalAmount ?? 0,
                                                                    PrevPaymentsMade = a.pay?.TotalAmount ?? 0,
                                                                    PrevSalesAmounts = a.sl?.TotalAmount ?? 0,
                                                                    PrevServices = a.serv?.TotalAmount ?? 0,
                                                                    PrevSalesReturn = a.sr?.TotalAmount ?? 0,
                                                                    PrevReceiptAmounts = a.recp?.TotalAmount ?? 0,
                                                                })
                                                    .ToList();
                // services is built by chaining GroupJoin with SelectMany over DefaultIfEmpty,
                // which is LINQ's left outer join. Every debtor survives each step even with no
                // matching total, leaving that slot null. Each total list is grouped by account
                // key, so a debtor typically matches a single row per type and yields one DTO, and
                // ?. with ?? 0 turns a missing total into 0. Example: a debtor with 500 of sales
                // and 200 of receipts in the window and nothing else gets PrevSalesAmounts 500,
                // PrevReceiptAmounts 200, zero for the other five totals, and its stored balance
                // as PrevBalance.
                return services;
            }
        }

    }
}
