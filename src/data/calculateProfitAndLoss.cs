/*
 * Builds one summary row per account of type "Sundry Debtors(customers)": its stored balance plus
 * per-account totals of purchases, purchase returns, payments, sales, sales returns, service
 * invoices and receipts dated from the day after EndDate through today. A single SQLite connection
 * is opened and passed to every models call. Each transaction list is inner-joined to the account
 * list to filter by account type and date, then grouped by account and summed. The seven totals
 * are left-joined onto the debtor accounts as CreditorDto rows, and those rows go through
 * WithOutstanding before being returned.
 */
using System.Data.SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velnerio.data
{
    public partial class ProfitAndLossCalculator
    {
        /// <summary>
        /// Uses companyid and EndDate from the enclosing class; if EndDate is today or later the
        /// date window is empty and every transaction amount comes out as 0.
        /// </summary>
        public List<CreditorDto> CalculateSundryDebtors()
        {
            {
                // Today's date is the inclusive upper bound of every window, while
                // EndDate.AddDays(1) is the inclusive lower bound, so a row dated on EndDate
                // itself is excluded and a row dated today is included.
                DateOnly currentdate = DateOnly.FromDateTime(DateTime.Today);
                string dbpath = models.GetDBpath();
                // The using block disposes the connection when the method returns, so every query
                // below ends in ToList to read all rows while the connection is still open.
                using (var conn = new SQLiteConnection($"Data Source={dbpath}"))
                {
                    // Opened before any models call because each of them receives this connection.
                    conn.Open();

                    // This list decides which rows come out; the later left joins keep every
                    // debtor here even when it has no transactions, and balance becomes
                    // OpeningBalance.
                    var creditors = models.FinancialList(conn, companyid)
                        .Where(acc => acc.account_type == "Sundry Debtors(customers)")
                        .Select(acc => new
                        {
                            acc.account_id,
                            acc.account_name,
                            acc.balance
                        })
                        .ToList();

                    // The inner join drops purchases whose account_id matches no account, then the
                    // filter keeps debtor accounts in the date window, and GroupBy leaves one
                    // summed total_amount per account id.
                    var purchasesGroup = models.PurchasesListById(companyid, conn)
                        .Join(models.FinancialList(conn, companyid),
                              p => p.account_id,
                              a => a.account_id,
                              (p, a) => new { purchase = p, account = a })
                        .Where(a => a.account.account_type == "Sundry Debtors(customers)" && (a.purchase.purchase_date >= EndDate.AddDays(1) && a.purchase.purchase_date <= currentdate))
                        .GroupBy(a => a.purchase.account_id, a => a.purchase)
                        .Select(purchaseGroup => new { AccountId = purchaseGroup.Key, TotalAmount = purchaseGroup.Sum(p => p.total_amount) })
                        .ToList();

                    // Same shape as the purchases query, but purchase returns use the Date field
                    // and sum amount.
                    var purchaseReturnGroup = models.PurchaseReturnListById(companyid, conn)
                        .Join(models.FinancialList(conn, companyid),
                              p => p.account_id,
                              a => a.account_id,
                              (p, a) => new { purchase = p, account = a })
                        .Where(a => a.account.account_type == "Sundry Debtors(customers)" && (a.purchase.Date >= EndDate.AddDays(1) && a.purchase.Date <= currentdate))
                        .GroupBy(a => a.purchase.account_id, a => a.purchase)
                        .Select(purchaseGroup => new { AccountId = purchaseGroup.Key, TotalAmount = purchaseGroup.Sum(p => p.amount) })
                        .ToList();

                    // Payment account_id is run through Convert.ToInt32 to match the int account
                    // key, so a value it cannot parse makes this query throw; groups are keyed on
                    // the raw value and converted again for AccountId.
                    var paymentsGroup = models.PaymentListById(companyid, conn)
                        .Join(models.FinancialList(conn, companyid),
                              p => Convert.ToInt32(p.account_id),
                              a => a.account_id,
                              (p, a) => new { payment = p, account = a })
                        .Where(a => a.account.account_type == "Sundry Debtors(customers)" && (a.payment.payment_date >= EndDate.AddDays(1) && a.payment.payment_date <= currentdate))
                        .GroupBy(a => a.payment.account_id, a => a.payment)
                        .Select(paymentGroup => new { AccountId = Convert.ToInt32(paymentGroup.Key), TotalAmount = paymentGroup.Sum(p => p.amount_paid) })
                        .ToList();

                    // Sales are filtered on sale_date and summed on total_amount; the lambda names
                    // say purchase but the rows are sales.
                    var salesGroup = models.SalesListById(conn, companyid)
                        .Join(models.FinancialList(conn, companyid),
                              p => p.account_id,
                              a => a.account_id,
                              (p, a) => new { purchase = p, account = a })
                        .Where(a => a.account.account_type == "Sundry Debtors(customers)" && (a.purchase.sale_date >= EndDate.AddDays(1) && a.purchase.sale_date <= currentdate))
                        .GroupBy(a => a.purchase.account_id, a => a.purchase)
                        .Select(purchaseGroup => new { AccountId = purchaseGroup.Key, TotalAmount = purchaseGroup.Sum(p => p.total_amount) })
                        .ToList();

                    // Sales returns follow the same pattern using Date and amount.
                    var salesReturnGroup = models.SalesReturnListById(companyid, conn)
                        .Join(models.FinancialList(conn, companyid),
                              p => p.account_id,
                              a => a.account_id,
                              (p, a) => new { purchase = p, account = a })
                        .Where(a => a.account.account_type == "Sundry Debtors(customers)" && (a.purchase.Date >= EndDate.AddDays(1) && a.purchase.Date <= currentdate))
                        .GroupBy(a => a.purchase.account_id, a => a.purchase)
                        .Select(purchaseGroup => new { AccountId = purchaseGroup.Key, TotalAmount = purchaseGroup.Sum(p => p.amount) })
                        .ToList();

                    // Service invoices are filtered on service_date and summed on total_amount.
                    var serviceGroup = models.InvoiceListById(companyid, conn)
                        .Join(models.FinancialList(conn, companyid),
                              p => p.account_id,
                              a => a.account_id,
                              (p, a) => new { purchase = p, account = a })
                        .Where(a => a.account.account_type == "Sundry Debtors(customers)" && (a.purchase.service_date >= EndDate.AddDays(1) && a.purchase.service_date <= currentdate))
                        .GroupBy(a => a.purchase.account_id, a => a.purchase)
                        .Select(purchaseGroup => new { AccountId = purchaseGroup.Key, TotalAmount = purchaseGroup.Sum(p => p.total_amount) })
                        .ToList();

                    // Receipts carry the account id in accountname, which must hold a number for
                    // Convert.ToInt32 to succeed; that converted value is the join key against
                    // account_id.
                    var receiptGroup = models.ReceiptsListById(companyid, conn)
                        .Join(models.FinancialList(conn, companyid),
                              p => Convert.ToInt32(p.accountname),
                              a => a.account_id,
                              (p, a) => new { payment = p, account = a })
                        .Where(a => a.account.account_type == "Sundry Debtors(customers)" && (a.payment.date >= EndDate.AddDays(1) && a.payment.date <= currentdate))
                        .GroupBy(a => a.payment.accountname, a => a.payment)
                        .Select(paymentGroup => new { AccountId = Convert.ToInt32(paymentGroup.Key), TotalAmount = paymentGroup.Sum(p => p.amount_paid) })
                        .ToList();

                    // Each GroupJoin followed by SelectMany over DefaultIfEmpty is a left outer
                    // join, and each step wraps the previous anonymous object as a, so two more
                    // levels of .a are needed per step to reach creditor. When each summary holds
                    // at most one row per account id, each debtor yields one row. A missing match
                    // stays null and becomes 0 through ?. and ??, so a debtor with sales of 500
                    // and no receipts gets SalesAmount 500 and ReceiptAmount 0.
                    var results = creditors
 .GroupJoin(purchasesGroup, creditor => creditor.account_id, purchase => purchase.AccountId, (creditor, purchasesG) => new { creditor, purchasesGroup = purchasesG })
    .SelectMany(a => a.purchasesGroup.DefaultIfEmpty(), (a, pg) => new { a, purchaseGroup = pg })
    .GroupJoin(paymentsGroup, a => a.a.creditor.account_id, payment => payment.AccountId, (a, paymentsG) => new { a, paymentsGroup = paymentsG })
    .SelectMany(a => a.paymentsGroup.DefaultIfEmpty(), (a, pay) => new { a, paymentGroup = pay })
    .GroupJoin(salesGroup, a => a.a.a.a.creditor.account_id, sales => sales.AccountId, (a, salesG) => new { a, salesGroup = salesG })
    .SelectMany(a => a.salesGroup.DefaultIfEmpty(), (a, sl) => new { a, saleGroup = sl })
    .GroupJoin(receiptGroup, a => a.a.a.a.a.a.creditor.account_id, receipt => receipt.AccountId, (a, receiptG) => new { a, receiptGroup = receiptG })
    .SelectMany(a => a.receiptGroup.DefaultIfEmpty(), (a, recp) => new { a, receiptPaymentGroup = recp })
    .GroupJoin(serviceGroup, a => a.a.a.a.a.a.a.a.creditor.account_id, service => service.AccountId, (a, serviceG) => new { a, serviceGroup = serviceG })
    .SelectMany(a => a.serviceGroup.DefaultIfEmpty(), (a, serv) => new { a, serv1 = serv })
    .GroupJoin(salesReturnGroup, a => a.a.a.a.a.a.a.a.a.a.creditor.account_id, saleR => saleR.AccountId, (a, saleRG) => new { a, salesReturnGroup = saleRG })
    .SelectMany(a => a.salesReturnGroup.DefaultIfEmpty(), (a, sr) => new { a, salesReturn = sr })
    .GroupJoin(purchaseReturnGroup, a => a.a.a.a.a.a.a.a.a.a.a.a.creditor.account_id, purR => purR.AccountId, (a, purRG) => new { a, purchaseReturnGroup = purRG })
    .SelectMany(a => a.purchaseReturnGroup.DefaultIfEmpty(), (debtorResult, purR) => new CreditorDto
{
AccountId = debtorResult.a.a.a.a.a.a.a.a.a.a.a.a.creditor.account_id,
AccountName = debtorResult.a.a.a.a.a.a.a.a.a.a.a.a.creditor.account_name,
OpeningBalance = debtorResult.a.a.a.a.a.a.a.a.a.a.a.a.creditor.balance,
PurchaseAmount = debtorResult.a.a.a.a.a.a.a.a.a.a.a.purchaseGroup?.TotalAmount ?? 0,
PaymentAmount = debtorResult.a.a.a.a.a.a.a.a.a.paymentGroup?.TotalAmount ?? 0,
SalesAmount = debtorResult.a.a.a.a.a.a.a.saleGroup?.TotalAmount ?? 0,
ReceiptAmount = debtorResult.a.a.a.a.a.receiptPaymentGroup?.TotalAmount ?? 0,
PurchaseReturnAmount = purR?.TotalAmount ?? 0,
SalesReturnAmount = debtorResult.a.salesReturn?.TotalAmount ?? 0,
ServiceAmount=debtorResult.a.a.a.serv1?.TotalAmount ?? 0
                         })
    .ToList();


                    // The joined rows are fully built in a list before WithOutstanding receives
                    // them, and its return value is what this method returns.
                    return WithOutstanding(results);
                }
            }
        }
    }
}
