/*
 * Builds a creditor summary for the balance sheet view. It opens the SQLite database, loads every
 * account of type "Sundry Creditors(Suppliers)" for a company, and totals seven kinds of
 * transactions posted to those accounts after the report's end date up to today. Each transaction
 * list is joined to the account list, filtered by type, company and date window, and grouped into
 * one total per account id. Those totals are then left-joined onto the creditor list and folded
 * into a net balance per creditor, returned as CreditorDto rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.SQLite;
using Velnerio.reports;
using iText.Layout.Properties;
using FontAwesome.Sharp;
using Guna.UI2.WinForms;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;
using DataTable = System.Data.DataTable;
using Velnerio.data;

namespace Velnerio.reports
{
    public partial class BSViewControl : UserControl
    {
        /// <summary>
        /// The transaction window starts the day after EndDate2 and ends today, both ends
        /// inclusive. With EndDate2 on day N, entries dated N+1 through today are counted, while
        /// entries on day N itself are not.
        /// </summary>
        public List<CreditorDto> GetCreditorsList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // Upper bound for every date filter below. It is read once so all seven totals share
            // the same day.
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);
            models m = new models();
            string dbPath = models.GetDBpath();
            using (SQLiteConnection connection = new SQLiteConnection($"Data Source={dbPath}"))
            {
                // The model list methods receive this open connection, so it must be opened before
                // any of them is called.
                connection.Open();
                // Falls back to company 1 when the control's CompanyID is null. This id is passed
                // to the model loaders, while the Companyid argument is what each filter below
                // compares companyid against.
                int compid = CompanyID ?? 1;
                // Opening balances come from the account list itself, and only id, name and
                // balance are kept. These rows drive the final left joins, so every creditor
                // appears in the result even with no activity in the window.
                var creditors = m.FinancialList(connection, compid)
                  .Where(acc => acc.account_type == "Sundry Creditors(Suppliers)" && acc.companyid == Companyid)
                  .Select(acc => new { acc.account_id, acc.account_name, acc.balance })
                  .ToList();


                // Purchases are summed per account id. Each following group repeats this join,
                // filter, group pattern over a different source, and the join to the accounts is
                // what lets the account type and company be checked.
                var purchasesGroup = m.PurchasesListById(compid, connection)
                .Join(m.FinancialList(connection, compid),
                    purchase => purchase.account_id,
                    account => account.account_id,
                    (purchase, account) => new { purchase, account })
                .Where(a => a.account.account_type == "Sundry Creditors(Suppliers)" && a.purchase.purchase_date >= EndDate2.AddDays(1) && a.purchase.purchase_date <= today && a.account.companyid == Companyid && a.purchase.companyid == Companyid)
                .GroupBy(a => a.purchase.account_id, a => a.purchase)
                .Select(purchaseGroup => new { AccountId = purchaseGroup.Key, TotalAmount = purchaseGroup.Sum(p => p.total_amount) })
                .ToList();


                // Purchase returns are filtered on Date and summed from amount, unlike purchases,
                // which use purchase_date and total_amount.
                var purchasesReturnGroup = m.PurchaseReturnListById(compid, connection)
                .Join(m.FinancialList(connection, compid),
                    purchase => purchase.account_id,
                    account => account.account_id,
                    (purchase, account) => new { purchase, account })
                .Where(a => a.account.account_type == "Sundry Creditors(Suppliers)" && a.purchase.Date >= EndDate2.AddDays(1) && a.purchase.Date <= today && a.account.companyid == Companyid && a.purchase.companyid == Companyid)
                .GroupBy(a => a.purchase.account_id, a => a.purchase)
                .Select(purchaseGroup => new { AccountId = purchaseGroup.Key, TotalAmount = purchaseGroup.Sum(p => p.amount) })
                .ToList();

                // The payment's account_id is converted to int both for the join and for the
                // AccountId key, so it can match the integer account ids of the creditor list.
                var paymentsGroup = m.PaymentListById(compid, connection)
                      .Join(m.FinancialList(connection, compid),
                    payment => Convert.ToInt32(payment.account_id),
                    account => account.account_id,
                    (payment, account) => new { payment, account })
                      .Where(a => a.account.account_type == "Sundry Creditors(Suppliers)" && a.payment.payment_date >= EndDate2.AddDays(1) && a.payment.payment_date <= today && a.account.companyid == Companyid && a.payment.companyid == Companyid)
                      .GroupBy(a => a.payment.account_id, a => a.payment)
                      .Select(paymentGroup => new { AccountId = Convert.ToInt32(paymentGroup.Key), TotalAmountPaid = paymentGroup.Sum(p => p.amount_paid) })
                .ToList();

                // Sales posted to creditor accounts are totalled the same way and later add to the
                // net balance.
                var salesGroup = m.SalesListById(connection, compid)
               .Join(m.FinancialList(connection, compid),
                    purchase => purchase.account_id,
                    account => account.account_id,
                    (purchase, account) => new { purchase, account })
               .Where(a => a.account.account_type == "Sundry Creditors(Suppliers)" && a.purchase.sale_date >= EndDate2.AddDays(1) && a.purchase.sale_date <= today && a.account.companyid == Companyid && a.purchase.companyid == Companyid)
               .GroupBy(a => a.purchase.account_id, a => a.purchase)
               .Select(purchaseGroup => new { AccountId = purchaseGroup.Key, TotalAmount = purchaseGroup.Sum(p => p.total_amount) })
                .ToList();


                // Sales returns, like purchase returns, read Date and amount, and later subtract
                // from the net balance.
                var salesReturnGroup = m.SalesReturnListById(compid, connection)
                  .Join(m.FinancialList(connection, compid),
                   purchase => purchase.account_id,
                    account => account.account_id,
                     (purchase, account) => new { purchase, account })
                  .Where(a => a.account.account_type == "Sundry Creditors(Suppliers)" && a.purchase.Date >= EndDate2.AddDays(1) && a.purchase.Date <= today && a.account.companyid == Companyid && a.purchase.companyid == Companyid)
                  .GroupBy(a => a.purchase.account_id, a => a.purchase)
                  .Select(purchaseGroup => new { AccountId = purchaseGroup.Key, TotalAmount = purchaseGroup.Sum(p => p.amount) })
                .ToList();
                // Service invoices are filtered on service_date and summed from total_amount.
                var servicesGroup = m.InvoiceListById(compid, connection)
                    .Join(m.FinancialList(connection, compid),
                        purchase => purchase.account_id,
                        account => account.account_id,
                        (purchase, account) => new { purchase, account })
                    .Where(a => a.account.account_type == "Sundry Creditors(Suppliers)" && a.purchase.service_date >= EndDate2.AddDays(1) && a.purchase.service_date <= today && a.account.companyid == Companyid && a.purchase.companyid == Companyid)
                    .GroupBy(a => a.purchase.account_id, a => a.purchase)
                    .Select(purchaseGroup => new { AccountId = purchaseGroup.Key, TotalAmount = purchaseGroup.Sum(p => p.total_amount) })
                .ToList();


                // Receipts hold the account reference in accountname. It is converted to int to
                // join with account_id and again to produce the AccountId key matched in the query
                // below.
                var receiptsGroup = m.ReceiptsListById(compid, connection)
                     .Join(m.FinancialList(connection, compid),
                    payment => Convert.ToInt32(payment.accountname),
                    account => account.account_id,
                    (payment, account) => new { payment, account })
                     .Where(a => a.account.account_type == "Sundry Creditors(Suppliers)" && a.payment.date >= EndDate2.AddDays(1) && a.payment.date <= today && a.account.companyid == Companyid && a.payment.companyid == Companyid)
                     .GroupBy(a => a.payment.accountname, a => a.payment)
                     .Select(paymentGroup => new { AccountId = Convert.ToInt32(paymentGroup.Key), TotalAmountPaid = paymentGroup.Sum(p => p.amount_paid) })
                .ToList();

                // Each join ... into followed by DefaultIfEmpty is a left outer join. A creditor
                // with no matching group gets null for that range variable, and the select turns
                // that null into zero.
                var query = from creditor in creditors
                            join pg in purchasesGroup on creditor.account_id equals pg.AccountId into purchasesGroups
                            from pg in purchasesGroups.DefaultIfEmpty()


                            join payment in paymentsGroup on creditor.account_id equals payment.AccountId into paymentsGroups
                            from payment in paymentsGroups.DefaultIfEmpty()


                            join sales in salesGroup on creditor.account_id equals sales.AccountId into salesGroups
                            from sales in salesGroups.DefaultIfEmpty()

                            join receipt in receiptsGroup on creditor.account_id equals receipt.AccountId into receiptGroups
                            from receipt in receiptGroups.DefaultIfEmpty()

                            join service in servicesGroup on creditor.account_id equals service.AccountId into serviceGroups
                            from service in serviceGroups.DefaultIfEmpty()

                            join saleR in salesReturnGroup on creditor.account_id equals saleR.AccountId into saleRGroups
                            from saleR in saleRGroups.DefaultIfEmpty()

                            join purR in purchasesReturnGroup on creditor.account_id equals purR.AccountId into purRGroups
                            from purR in purRGroups.DefaultIfEmpty()


                            select new CreditorDto
                            {
                                // Purchases, sales and services add to the opening balance, while
                                // receipts, payments and both kinds of return subtract. For
                                // example, balance 1000, purchases 200, sales 50, services 0,
                                // receipts 30, payments 150, sales returns 20 and purchase returns
                                // 10 give 1000+200+50+0-30-150-20-10 = 1040.
                                account_id = creditor.account_id,
                                account_name = creditor.account_name,
                                balance = creditor.balance,
                                PaymentAmount = payment?.TotalAmountPaid ?? 0,
                                PurchaseAmount = pg?.TotalAmount ?? 0,
                                SalesAmount = sales?.TotalAmount ?? 0,
                                ReceiptAmount = receipt?.TotalAmountPaid ?? 0,
                                ServiceAmount = service?.TotalAmount ?? 0,
                                SalesReturnAmount = saleR?.TotalAmount ?? 0,
                                PurchaseReturnAmount = purR?.TotalAmount ?? 0,
                                net_balance = creditor.balance + (pg?.TotalAmount ?? 0) + (sales?.TotalAmount ?? 0) + (service?.TotalAmount ?? 0) - (receipt?.TotalAmountPaid ?? 0) - (payment?.TotalAmountPaid ?? 0) - (saleR?.TotalAmount ?? 0) - (purR?.TotalAmount ?? 0)



                            };

                // The list is materialised inside the using block, so the connection is disposed
                // only after the result exists.
                return query.ToList();



            }



        }

    }
}
