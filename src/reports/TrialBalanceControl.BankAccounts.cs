/*
 * Works out each bank account's balance as it stood at the end of a reporting period for a trial
 * balance. It starts from the account's stored balance and backs out all activity dated after the
 * period end, through today. Incoming amounts are sales, receipts, service invoices and contra
 * entries into the account, with sales returns taken off sales. Outgoing amounts are purchases,
 * payments and contra entries out of the account, with purchase returns taken off purchases. One
 * SQLite connection is opened for the call and shared by every list lookup.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.reports;

public partial class TrialBalanceControl
{
    public List<CreditorDto> GetBankaccount(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
    {
        // Upper bound of the window being reversed; activity dated after today is never backed out
        // of the stored balance.
        var today = DateOnly.FromDateTime(DateTime.Today);
        var model = new models();
        // The connection string is built only from the path that models returns.
        var dbPath = models.GetDBpath();
        // The using declaration keeps the connection open for every query below and disposes it
        // when the method returns.
        using var connection = new SQLiteConnection("Data Source=" + dbPath);
        connection.Open();
        // Lists are loaded with the control's CompanyID, falling back to 1 when it is null; rows
        // are then filtered separately on the Companyid parameter.
        var cid = CompanyID ?? 1;
        var accountsList = new List<CreditorDto>();

        {
            // Only accounts typed exactly "Bank Accounts" for the requested company get a row; if
            // none match, an empty list is returned.
            var data = model.FinancialList(connection, cid).Where(account => account.account_type == "Bank Accounts" && account.companyid == Companyid).ToList();
            // Each bank account is handled independently, and all sums below are limited to this
            // account.
            foreach (var tt in data)
            {
                // Purchases dated from the day after EndDate2 through today are summed, so
                // activity on EndDate2 itself stays in the result. If EndDate2 is today or later,
                // this window is empty and every sum is zero.
                var PurchaseWithoutGST = (from p in model.PurchasesListById(cid, connection)
                            join account in model.FinancialList(connection, cid)
                                on p.account_id equals account.account_id
                            where p.purchase_date >= EndDate2.AddDays(1) && p.purchase_date <= today
                                  && account.account_id == Convert.ToInt32(tt.account_id)
                                  && p.companyid == Companyid
                                  && account.companyid == Companyid
                            select new
                            {
                                // Only PurchaseWithoutGST is summed, and it is set to
                                // total_amount, so the total is the full purchase amount.
                                p.purchase_id,
                                p.purchase_date,
                                OriginalAmount = p.total_amount,
                                GST = p.gst_amount,
                                PurchaseWithoutGST = p.total_amount
                            }).ToList()
                                .Sum(p => p.PurchaseWithoutGST);

                // Purchase returns in the same window are matched to the account and company the
                // same way as purchases.
                var purchaseretuens = (from p in model.PurchaseReturnListById(cid, connection)
                            join account in model.FinancialList(connection, cid)
                                on p.account_id equals account.account_id
                            where p.Date >= EndDate2.AddDays(1) && p.Date <= today
                                  && account.account_id == tt.account_id
                                  && account.companyid == Companyid
                                  && p.companyid == Companyid
                            select new
                            {
                                p.purchase_Rid,
                                p.Date,
                                OriginalAmount = p.amount,
                                GST = p.gst_amount,
                                cess = p.cess_amount,
                                PurchaseReturnwithGST = p.amount
                            }).ToList();

                // Net purchases: for example, 1,500 of purchases less 200 of returns leaves 1,300
                // counted as outgoing.
                PurchaseWithoutGST -= purchaseretuens.Sum(p => p.PurchaseReturnwithGST);

                var financialAccounts = model.FinancialList(connection, cid).Where(a => a.account_type == "Bank Accounts" && a.companyid == Companyid)
                .Select(a => a.account_id)
                .ToList();

                // Receipts are joined to an account through accountname, but the bank is picked by
                // payment_mode matching this account's id. A value that cannot convert to an int
                // makes Convert.ToInt32 throw.
                var total_Incoming1 =
                    model.ReceiptsListById(cid, connection)
                        .Join(
                            model.FinancialList(connection, cid),
                            payment => Convert.ToInt32(payment.accountname),
                            account => account.account_id,
                            (payment, account) => new { payment, account }
                        )
                        .Where(a => Convert.ToInt32(a.payment.payment_mode) == tt.account_id && a.payment.date >= EndDate2.AddDays(1) && a.payment.date <= today
                                                                                             && a.payment.companyid == Companyid
                                                                                             && a.account.companyid == Companyid)
                        .Select(a =>
                            new { Amount = a.payment.amount_paid }
                        )
                        .Sum(p => p.Amount);

                // Payments follow the same pattern: joined through account_id and assigned to the
                // bank whose id equals payment_method.
                var payamount = model.PaymentListById(cid, connection)
                    .Join(
                        model.FinancialList(connection, cid),
                        payment => Convert.ToInt32(payment.account_id),
                        account => account.account_id,
                        (payment, account) => new { payment, account }
                    )
                    .Where(a => Convert.ToInt32(a.payment.payment_method) == tt.account_id && a.payment.payment_date >= EndDate2.AddDays(1) && a.payment.payment_date <= today
                                                                                           && a.payment.companyid == Companyid
                                                                                           && a.account.companyid == Companyid)
                    .Select(a =>
                        new { Amount = a.payment.amount_paid }
                    )
                    .Sum(p => p.Amount);
                // Sales in the window are summed at total_amount.
                var total1 = (from s in model.SalesListById(connection, cid)
                             join account in model.FinancialList(connection, cid)
                                 on s.account_id equals account.account_id
                             where s.sale_date >= EndDate2.AddDays(1) && s.sale_date <= today
                             && account.account_id == Convert.ToInt32(tt.account_id)
                             && s.companyid == Companyid
                             && account.companyid == Companyid
                             select new
                             {
                                 s.sale_id,
                                 s.sale_date,
                                 OriginalAmount = s.total_amount,
                                 GST = s.gst_amount,
                                 cess = s.gst_amount,
                                 SalesWithoutGST = s.total_amount
                             }).ToList()
                            .Sum(p => p.SalesWithoutGST);

                // Sales returns in the same window are collected so they can be taken off sales.
                var salesreturns = (from s in model.SalesReturnListById(cid, connection)
                            join account in model.FinancialList(connection, cid)
                                on s.account_id equals account.account_id
                            where s.Date >= EndDate2.AddDays(1) && s.Date <= today
                                  && account.account_id == tt.account_id
                                  && account.companyid == Companyid
                                  && s.companyid == Companyid
                            select new
                            {
                                s.sales_Rid,
                                s.Date,
                                OriginalAmount = s.amount,
                                GST = s.gst_amount,
                                cess = s.gst_amount,
                                SalesReturnWithoutGST = s.amount
                            }).ToList();
                // Net sales: 3,000 of sales less 400 of returns gives 2,600 incoming.
                total1 -= salesreturns.Sum(p => p.SalesReturnWithoutGST);

                // Service invoices in the window count as incoming, alongside sales.
                var total2 = (from s in model.InvoiceListById(cid, connection)
                             join account in model.FinancialList(connection, cid)
                                 on s.account_id equals account.account_id
                             where s.service_date >= EndDate2.AddDays(1) && s.service_date <= today
                             && account.account_id == Convert.ToInt32(tt.account_id)
                             && account.companyid == Companyid
                             && s.companyid == Companyid
                             select new
                             {
                                 s.invoice_id,
                                 s.service_date,
                                 OriginalAmount = s.total_amount,
                                 GST = s.gst_amount,
                                 cess = s.gst_amount,
                                 SalesWithoutGST = s.total_amount
                             }).ToList()
                            .Sum(p => p.SalesWithoutGST);

                // Contra entries whose from_account_id is this bank are money leaving it.
                var paycontraentries = model.ContraEntryListById( cid, connection)
                    .Join(
                        model.FinancialList(connection, cid),
                        c => c.from_account_id,
                        account => account.account_id,
                        (c, account) => new { c, account }
                    )
                    .Where(a => a.c.entry_date >= EndDate2.AddDays(1) && a.c.entry_date <= today && a.account.account_id == tt.account_id
                                                                      && a.c.companyid == Companyid
                                                                      && a.account.companyid == Companyid
                    )
                    .Select(a =>
                        new { Total = a.c.amount }
                    )
                    .Sum(p => p.Total);

                // Contra entries whose to_account_id is this bank are money arriving in it; an
                // entry between two bank accounts counts once for each side.
                var receivecontraentries = model.ContraEntryListById(cid, connection)
                    .Join(
                        model.FinancialList(connection, cid),
                        c => c.to_account_id,
                        account => account.account_id,
                        (c, account) => new { c, account }
                    )
                    .Where(a => a.c.entry_date >= EndDate2.AddDays(1) && a.c.entry_date <= today && a.account.account_id == tt.account_id
                                                                      && a.c.companyid == Companyid
                                                                       && a.account.companyid == Companyid
                    )
                    .Select(a =>
                        new { Total = a.c.amount }
                    )
                    .Sum(p => p.Total);

                // Stored balance of this account for the company, or 0 when no row matches or
                // balance is null.
                var preferenced = model.FinancialList(connection, cid)
                    .FirstOrDefault(p => p.account_id == tt.account_id && p.companyid == Companyid)
                    ?.balance ?? 0;
                var outgoing =  payamount;

                // Everything that raised the balance after EndDate2.
                var totalagainst = total1 +total_Incoming1 +total2+receivecontraentries;

                // Everything that lowered the balance after EndDate2.
                var totalfor = PurchaseWithoutGST + paycontraentries + outgoing;

                // Reverses the net movement. Example: balance 10,000, incoming 5,000, outgoing
                // 2,000 gives 10,000 - (5,000 - 2,000) = 7,000 at EndDate2.
                var OutstandingAmount =
                    preferenced -
                    (totalagainst - totalfor);

                // Bank balances are returned in the same CreditorDto shape the report uses for
                // creditors.
                var accountDto = new CreditorDto
                {
                    AccountId = tt.account_id,
                    AccountName = tt.account_name,
                    OutstandingAmount = OutstandingAmount
                };

                accountsList.Add(accountDto);
            }
            // Rows are in the order FinancialList returned the bank accounts.
            return accountsList;
        }
    }
}
