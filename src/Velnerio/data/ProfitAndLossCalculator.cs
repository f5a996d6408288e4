/*
 * Builds a list of sundry creditor balances for one company from the financial accounts and
 * transaction lists in an SQLite database. The current-liability accounts form the base list.
 * Purchases, purchase returns, payments, sales, sales returns, service invoices and receipts dated
 * within the last Vat_Period days are each joined to the accounts. Each is kept only when its
 * account is a current liability, then summed per account id. Those per-account totals are
 * left-joined onto the base list one after another, and each account's stored balance is adjusted
 * by them into a CreditorDto. Everything is read and turned into lists while one connection is
 * open; companyid, models and profitandloss supply the company, the data access calls and the
 * period length.
 */
using System.Data.SQLite;
using CsvHelper;
using CsvHelper.Configuration;
using System;

namespace Velnerio.data;

public partial class ProfitAndLossCalculator
{
    /// <summary>
    /// Returns one CreditorDto per current-liability account in the normal case, with Balance =
    /// stored balance + purchases - purchase returns + sales + payments - receipts - invoices -
    /// sales returns within the window. Example: balance 1000, purchases 500, purchase returns 50,
    /// sales 200, payments 100, receipts 80, invoices 30 and sales returns 20 give 1620. An account
    /// with no activity in the window keeps its stored balance, since every missing total becomes
    /// 0. With no current-liability accounts the list is empty.
    /// </summary>
    public List<CreditorDto> CalculateSundryCreditors()
    {
        // Reading the date once keeps every window filter below on the same end day, even if the
        // call runs past midnight. The window is inclusive at both ends: with a Vat_Period of 30,
        // records dated from 30 days before today through today are kept.
        DateOnly today = DateOnly.FromDateTime(DateTime.Today);
        // The connection string is built from this path alone, with no other options.
        string databasePath = models.GetDBpath(); // Get the path to your SQLite database

        // The using block disposes the connection when the method returns; each query chain inside
        // ends in ToList, Sum or FirstOrDefault, so its results are read while the connection is
        // still open.
        using (var connection = new SQLiteConnection($"Data Source={databasePath}"))
        {
            // The same open connection is passed to each models call, so all reads share it.
            connection.Open();

            // Base list of creditors: only accounts whose category text exactly equals the enum
            // name CurrentLiabilities are kept, so a category stored with other spelling or case
            // is left out. The projection keeps only the id, name and balance that the result
            // needs.
            var financialAccounts = models.FinancialList(connection, companyid)
                                           .Where(t => t.category == AccountCategory.CurrentLiabilities.ToString())
                                           .Select(acc => new
                                           {
                                               acc.account_id,
                                               acc.account_name,
                                               acc.balance
                                           })
                                           .ToList();
            var gstAccount = models.FinancialList(connection, companyid)
                                                  .Where(p => p.account_name == "GST Payable Account")
                                                  .FirstOrDefault();

            decimal gstBalance = gstAccount?.balance ?? 0;
            var gstAmount = models.SalesListById(connection, companyid)
                                                        .Where(s => s.invoice_date >= today.AddDays(-Convert.ToDouble(profitandloss.Vat_Period)) && s.invoice_date <= today && s.payment_mode.Contains("Credit"))
                                                        .Sum(s => s.gst_amount + s.cess_amount);
            var salesreturngst = models.SalesReturnListById(companyid, connection)
                                                        .Where(s => s.document_date >= today.AddDays(-Convert.ToDouble(profitandloss.Vat_Period)) && s.document_date <= today && s.payment_mode.Contains("Credit"))
                                                        .Sum(s => s.gst_amount + s.cess_amount);
            var purchasegst = models.PurchasesListById(companyid, connection)
                                                        .Where(s => s.invoice_date >= today.AddDays(-Convert.ToDouble(profitandloss.Vat_Period)) && s.invoice_date <= today && s.payment_mode.Contains("Credit"))
                                                        .Sum(s => s.gst_amount + s.cess_amount);
            var purchasereturngst = models.PurchaseReturnListById(companyid, connection)
                                                        .Where(s => s.document_date >= today.AddDays(-Convert.ToDouble(profitandloss.Vat_Period)) && s.document_date <= today && s.payment_mode.Contains("Credit"))
                                                        .Sum(s => s.gst_amount + s.cess_amount);
            var paymentgst = models.PaymentListById(companyid, connection)
                                                        .Where(s => s.payment_date >= today.AddDays(-Convert.ToDouble(profitandloss.Vat_Period)) && s.payment_date <= today && s.payment_mode.Contains("Credit"))
                                                        .Sum(s => s.amount_paid);
            var gstServiceAmount = models.InvoiceListById(companyid, connection)
                                                        .Where(s => s.invoice_date >= today.AddDays(-Convert.ToDouble(profitandloss.Vat_Period)) && s.invoice_date <= today && s.payment_mode.Contains("Credit"))
                                                        .Sum(s => s.gst_amount + s.cess_amount);
            decimal gstBalanceAsOfEndDate = gstBalance + gstAmount - salesreturngst - paymentgst - purchasegst + purchasereturngst + gstServiceAmount;
            // Purchases per creditor. The inner join drops any purchase whose account_id matches
            // no account. The filter keeps those inside the window on current-liability accounts.
            // GroupBy then gives one entry per account_id with the summed total_amount. For
            // example, two purchases of 300 and 200 on account 7 give one entry with AccountId 7
            // and Amount 500.
            var purchasesGroup = models.PurchasesListById(companyid, connection)
                                               .Join(models.FinancialList(connection, companyid),
                                                     purchase => purchase.account_id,
                                                     account => account.account_id,
                                                     (purchase, account) => new { purchase, account })
                                               .Where(a => a.purchase.invoice_date >= today.AddDays(-Convert.ToDouble(profitandloss.Vat_Period)) && a.purchase.invoice_date <= today && a.account.category == AccountCategory.CurrentLiabilities.ToString())
                                               .GroupBy(a => a.purchase.account_id, a => a.purchase)
                                               .Select(purchaseGroup => new
                                               {
                                                   AccountId = purchaseGroup.Key,
                                                   Amount = purchaseGroup.Sum(p => p.total_amount),
                                               })
                                               .ToList();
            // Purchase returns go through the same join, filter and grouping, but are dated by
            // document_date and summed from amount rather than total_amount; the total is later
            // subtracted from the balance.
            var purchasesReturnGroup = models.PurchaseReturnListById(companyid, connection)
                                                  .Join(models.FinancialList(connection, companyid),
                                                        purchase => purchase.account_id,
                                                        account => account.account_id,
                                                        (purchase, account) => new { purchase, account })
                                                  .Where(a => a.purchase.document_date >= today.AddDays(-Convert.ToDouble(profitandloss.Vat_Period)) && a.purchase.document_date <= today && a.account.category == AccountCategory.CurrentLiabilities.ToString())
                                                  .GroupBy(a => a.purchase.account_id, a => a.purchase)
                                                  .Select(purchaseGroup => new
                                                  {
                                                      AccountId = purchaseGroup.Key,
                                                      Amount = purchaseGroup.Sum(p => p.amount),
                                                  })
                                                  .ToList();
            // Payments hold account_id in a form that is converted with Convert.ToInt32 to match
            // the integer account id. The grouping uses the unconverted value and converts the key
            // afterwards, so AccountId lines up with the creditor ids in the later joins. A value
            // Convert.ToInt32 cannot convert throws, which ends the whole calculation.
            var paymentsGroup = models.PaymentListById(companyid, connection)
                                                  .Join(models.FinancialList(connection, companyid),
                                                        payment => Convert.ToInt32(payment.account_id),
                                                        account => account.account_id,
                                                        (payment, account) => new { payment, account })
                                                  .Where(a => a.payment.payment_date >= today.AddDays(-Convert.ToDouble(profitandloss.Vat_Period)) && a.payment.payment_date <= today && a.account.category == AccountCategory.CurrentLiabilities.ToString())
                                                  .GroupBy(a => a.payment.account_id, a => a.payment)
                                                  .Select(paymentGroup => new
                                                  {
                                                      AccountId = Convert.ToInt32(paymentGroup.Key),
                                                      Payment = paymentGroup.Sum(p => p.amount_paid),
                                                  })
                                                  .ToList();
            // Sales are grouped exactly like purchases, summing total_amount by invoice_date; the
            // total is added to the creditor balance.
            var salesGroup = models.SalesListById(connection, companyid)
                                                  .Join(models.FinancialList(connection, companyid),
                                                        purchase => purchase.account_id,
                                                        account => account.account_id,
                                                        (purchase, account) => new { purchase, account })
                                                  .Where(a => a.purchase.invoice_date >= today.AddDays(-Convert.ToDouble(profitandloss.Vat_Period)) && a.purchase.invoice_date <= today && a.account.category == AccountCategory.CurrentLiabilities.ToString())
                                                  .GroupBy(a => a.purchase.account_id, a => a.purchase)
                                                  .Select(purchaseGroup => new
                                                  {
                                                      AccountId = purchaseGroup.Key,
                                                      Amount = purchaseGroup.Sum(p => p.total_amount),
                                                  })
                                                  .ToList();
            // Sales returns use document_date and amount; their total is subtracted from the
            // balance.
            var salesReturnGroup = models.SalesReturnListById(companyid, connection)
                                                  .Join(models.FinancialList(connection, companyid),
                                                        purchase => purchase.account_id,
                                                        account => account.account_id,
                                                        (purchase, account) => new { purchase, account })
                                                  .Where(a => a.purchase.document_date >= today.AddDays(-Convert.ToDouble(profitandloss.Vat_Period)) && a.purchase.document_date <= today && a.account.category == AccountCategory.CurrentLiabilities.ToString())
                                                  .GroupBy(a => a.purchase.account_id, a => a.purchase)
                                                  .Select(purchaseGroup => new
                                                  {
                                                      AccountId = purchaseGroup.Key,
                                                      Amount = purchaseGroup.Sum(p => p.amount),
                                                  })
                                                  .ToList();
            // Invoices from InvoiceListById are grouped like sales on invoice_date and
            // total_amount, but their total is subtracted from the balance rather than added.
            var salesinvoiceGroup = models.InvoiceListById(companyid, connection)
                                                  .Join(models.FinancialList(connection, companyid),
                                                        purchase => purchase.account_id,
                                                        account => account.account_id,
                                                        (purchase, account) => new { purchase, account })
                                                  .Where(a => a.purchase.invoice_date >= today.AddDays(-Convert.ToDouble(profitandloss.Vat_Period)) && a.purchase.invoice_date <= today && a.account.category == AccountCategory.CurrentLiabilities.ToString())
                                                  .GroupBy(a => a.purchase.account_id, a => a.purchase)
                                                  .Select(purchaseGroup => new
                                                  {
                                                      AccountId = purchaseGroup.Key,
                                                      Amount = purchaseGroup.Sum(p => p.total_amount),
                                                  })
                                                  .ToList();
            // Receipts are matched to accounts through accountname, which must hold a value
            // Convert.ToInt32 can turn into an account id. As with payments, grouping is on the
            // raw accountname and the key is converted afterwards. Receipt totals are subtracted
            // from the balance.
            var receiptsGroup = models.ReceiptsListById(companyid, connection)
                                                  .Join(models.FinancialList(connection, companyid),
                                                        payment => Convert.ToInt32(payment.accountname),
                                                        account => account.account_id,
                                                        (payment, account) => new { payment, account })
                                                  .Where(a => a.payment.receipt_date >= today.AddDays(-Convert.ToDouble(profitandloss.Vat_Period)) && a.payment.receipt_date <= today && a.account.category == AccountCategory.CurrentLiabilities.ToString())
                                                  .GroupBy(a => a.payment.accountname, a => a.payment)
                                                  .Select(paymentGroup => new
                                                  {
                                                      AccountId = Convert.ToInt32(paymentGroup.Key),
                                                      Payment = paymentGroup.Sum(p => p.amount_paid),
                                                  })
                                                  .ToList();
            // Left-joins each total onto the base accounts in turn. The first step filters
            // purchasesGroup per creditor and flattens it with DefaultIfEmpty, so an account with
            // no purchases still yields one row, with PGAmount 0 from the null check. Each later
            // GroupJoin plus SelectMany over DefaultIfEmpty repeats this for one more group. It
            // carries the amounts gathered so far forward in a wider anonymous row. Because each
            // group list has one entry per key, a creditor normally stays one row through every
            // step.
            var result = financialAccounts
                            .Select(creditor => new
                            {
                                creditor,
                                purchasesGroup = purchasesGroup
                                 .Where(purchase => purchase.AccountId == creditor.account_id),
                            })
                            .SelectMany(
    a => a.purchasesGroup.DefaultIfEmpty(),
    (a, pg) => new
    {
        a.creditor,
        PGAmount = pg?.Amount ?? 0,
    })
                        .GroupJoin(
                                paymentsGroup,
                                a => a.creditor.account_id,
                                payment => payment.AccountId,
                                (a, paymentsGroup) => new
                                {
                                    a.creditor,
                                    a.PGAmount,
                                    paymentsGroup
                                })
                            .SelectMany(a => a.paymentsGroup.DefaultIfEmpty(),
                            (a, pay) => new
                            {
                                a.creditor,
                                a.PGAmount,
                                paymentsAmount = pay?.Payment ?? 0,
                            })
                        .GroupJoin(
                                salesGroup,
                                a => a.creditor.account_id,
                                sales => sales.AccountId,
                                (a, salesGroup) => new
                                {
                                    a.creditor,
                                    a.PGAmount,
                                    a.paymentsAmount,
                                    salesGroup
                                })
                            .SelectMany(a => a.salesGroup.DefaultIfEmpty(),
                            (a, sl) => new
                            {
                                a.creditor,
                                a.PGAmount,
                                a.paymentsAmount,
                                slAmount = sl?.Amount ?? 0,
                            })
                        .GroupJoin(
                                receiptsGroup,
                                a => a.creditor.account_id,
                                receipt => receipt.AccountId,
                                (a, receiptGroup) => new
                                {
                                    a.creditor,
                                    a.PGAmount,
                                    a.paymentsAmount,
                                    a.slAmount,
                                    receiptGroup
                                });

            // Finishes the left joins with receipts, invoices, sales returns and purchase returns,
            // in that order, then builds the CreditorDto. The purchase return amount is read
            // directly from the last joined entry and, like every other missing total, counts as 0
            // when the account has no match. The order of the joins does not change the Balance
            // sum, only which fields are carried along at each step.
            return result
                            .SelectMany(a => a.receiptGroup.DefaultIfEmpty(),
                            (a, recp) => new
                            {
                                a.creditor,
                                a.PGAmount,
                                a.paymentsAmount,
                                a.slAmount,
                                receiptAmount = recp?.Payment ?? 0,
                            })
                        .GroupJoin(
                                salesinvoiceGroup,
                                a => a.creditor.account_id,
                                service => service.AccountId,
                                (a, serviceGroup) => new
                                {
                                    a.creditor,
                                    a.PGAmount,
                                    a.paymentsAmount,
                                    a.slAmount,
                                    a.receiptAmount,
                                    serviceGroup
                                })
                            .SelectMany(a => a.serviceGroup.DefaultIfEmpty(),
                            (a, serv) => new
                            {
                                a.creditor,
                                a.PGAmount,
                                a.paymentsAmount,
                                a.slAmount,
                                a.receiptAmount,
                                servAmount = serv?.Amount ?? 0,
                            })
                        .GroupJoin(
                                salesReturnGroup,
                                a => a.creditor.account_id,
                                saleR => saleR.AccountId,
                                (a, saleRGroup) => new
                                {
                                    a.creditor,
                                    a.PGAmount,
                                    a.paymentsAmount,
                                    a.slAmount,
                                    a.receiptAmount,
                                    a.servAmount,
                                    saleRGroup
                                })
                            .SelectMany(a => a.saleRGroup.DefaultIfEmpty(),
                            (a, sr) => new
                            {
                                a.creditor,
                                a.PGAmount,
                                a.paymentsAmount,
                                a.slAmount,
                                a.receiptAmount,
                                a.servAmount,
                                srAmount = sr?.Amount ?? 0,
                            })
                        .GroupJoin(
                                purchasesReturnGroup,
                                a => a.creditor.account_id,
                                purR => purR.AccountId,
                                (a, purRGroup) => new
                                {
                                    a.creditor,
                                    a.PGAmount,
                                    a.paymentsAmount,
                                    a.slAmount,
                                    a.receiptAmount,
                                    a.servAmount,
                                    a.srAmount,
                                    purRGroup
                                })
                            .SelectMany(a => a.purRGroup.DefaultIfEmpty(),
                            (pmb, pur) => new CreditorDto
            {
                CreditorId = pmb.creditor.account_id,
                Name = pmb.creditor.account_name,
                Balance = pmb.creditor.balance + pmb.PGAmount - (pur?.Amount ?? 0) + pmb.slAmount + pmb.paymentsAmount
                   - pmb.receiptAmount - pmb.servAmount - pmb.srAmount
            }).ToList();
        }
    }
}
