/*
 * Builds one row of movement totals for each account of type "Sundry Debtors(Services)" in the
 * current company, covering the days after EndDate up to today. It opens one SQLite connection and
 * reads the account balances. It then runs seven grouped queries over purchases, purchase returns,
 * payments, sales, sales returns, service invoices and receipts, each summing one amount per
 * account over the same date window. The balance list is left-joined to each of these sums in
 * turn, so an account with no activity of a kind gets 0 for it. The resulting CreditorDto list
 * goes through WithOutstanding before it is returned.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using FuzzySharp.SimilarityRatio.Scorer;
using FuzzySharp.SimilarityRatio;
using Guna.UI2.WinForms;

namespace Velnerio.data
{
    public partial class ProfitAndLossCalculator
    {
        /// <summary>
        /// Takes no arguments and reads companyid and EndDate from the instance, so both must be
        /// set before the call. Every query uses the window from EndDate.AddDays(1) through today,
        /// both ends inclusive. If EndDate is the last day of a period, only entries from the next
        /// day onward count, and entries dated after today are left out.
        /// </summary>
        public List<CreditorDto> CalculateSundryDebtorsService()
        {
            // Read once, so all seven queries share the same upper bound even if the call runs
            // past midnight.
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);
            // The database location comes from models; it is placed straight after "Data Source="
            // to form the connection string.
            var dbpath = models.GetDBpath();
            // Every query ends in ToList and the return happens inside this block, so all rows are
            // read before the connection is disposed. A query left lazy would run against a closed
            // connection.
            using (var conn = new SQLiteConnection("Data Source=" + dbpath))
            {
                // Opened before any of the models list calls that take conn.
                conn.Open();

                // Fetch account balances related to sundry debtors
                var sdbalancelist = models.FinancialList(conn, companyid)
                    .Where(acc => acc.account_type == "Sundry Debtors(Services)" && acc.companyid == companyid)
                    .Select(acc => new { AccountId = acc.account_id, AccountName = acc.account_name, TBalance = acc.balance })
                    .ToList();

                // Group purchases by account ID and sum totals
                var sumPurchases = (from purchase in models.PurchasesListById(companyid, conn)
                                    join account in models.FinancialList(conn, companyid)
                                    on purchase.account_id equals account.account_id
                                    where account.account_type == "Sundry Debtors(Services)"
                                    && purchase.purchase_date >= EndDate.AddDays(1) && purchase.purchase_date <= today
                                    && account.companyid == companyid
                                    && purchase.companyid == companyid
                                    group purchase by purchase.account_id into purchaseGroup
                                    select new
                                    {
                                        // The key is the purchase row's account_id, the same kind
                                        // of value as AccountId in the balance list, so the left
                                        // join below can match on it directly. Purchases are
                                        // summed on total_amount.
                                        AccountId = purchaseGroup.Key,
                                        TotalAmount = purchaseGroup.Sum(p => p.total_amount)
                                    }).ToList();

                // Purchase returns are filtered on their Date field and summed on amount rather
                // than total_amount. The range variable is named purchase, but it holds
                // purchase-return rows.
                var sumPurchaseReturn = (from purchase in models.PurchaseReturnListById(companyid, conn)
                                         join account in models.FinancialList(conn, companyid)
                                         on purchase.account_id equals account.account_id
                                         where account.account_type == "Sundry Debtors(Services)"
                                         && purchase.Date >= EndDate.AddDays(1) && purchase.Date <= today
                                         && account.companyid == companyid
                                         && purchase.companyid == companyid
                                         group purchase by purchase.account_id into purchaseGroup
                                         select new
                                         {
                                             // Feeds P_return in the joined result; an account
                                             // with no returns in the window has no entry here.
                                             AccountId = purchaseGroup.Key,
                                             TotalAmount = purchaseGroup.Sum(p => p.amount)
                                         }).ToList();

                // Group payments by account ID and sum totals
                var sumPayments = (from payment in models.PaymentListById(companyid, conn)
                                   join account in models.FinancialList(conn, companyid) 
                                   on Convert.ToInt32(payment.account_id) equals account.account_id
                                   where account.account_type == "Sundry Debtors(Services)"
                                   && payment.payment_date >= EndDate.AddDays(1) && payment.payment_date <= today
                                   && account.companyid == companyid
                                   && payment.companyid == companyid
                                   group payment by payment.account_id into paymentGroup
                                   select new
                                   {
                                       // Payments are grouped by the raw account_id and only
                                       // converted here. Convert.ToInt32 is also used in the join
                                       // above because that value has to match the integer
                                       // account_id. A value that cannot be converted throws and
                                       // ends the whole calculation.
                                       AccountId = Convert.ToInt32(paymentGroup.Key),
                                       TotalAmount = paymentGroup.Sum(p => p.amount_paid)
                                   }).ToList();

                // Sales are filtered on sale_date and summed on total_amount; the range variable
                // named purchase holds sale rows. The result feeds SalesTotal.
                var sumSales = (from purchase in models.SalesListById(conn, companyid)
                                join account in models.FinancialList(conn, companyid)
                                on purchase.account_id equals account.account_id
                                where account.account_type == "Sundry Debtors(Services)"
                                && purchase.sale_date >= EndDate.AddDays(1) && purchase.sale_date <= today
                                && account.companyid == companyid
                                && purchase.companyid == companyid
                                group purchase by purchase.account_id into purchaseGroup
                                select new
                                {
                                    // One entry per account that had at least one sale in the
                                    // window.
                                    AccountId = purchaseGroup.Key,
                                    TotalAmount = purchaseGroup.Sum(p => p.total_amount)
                                }).ToList();

                // Sales returns follow the same pattern as purchase returns, using Date and
                // amount. The result feeds S_return.
                var sumSalesReturn = (from purchase in models.SalesReturnListById(companyid, conn)
                                      join account in models.FinancialList(conn, companyid)
                                      on purchase.account_id equals account.account_id
                                      where account.account_type == "Sundry Debtors(Services)"
                                      && purchase.Date >= EndDate.AddDays(1) && purchase.Date <= today
                                      && account.companyid == companyid
                                      && purchase.companyid == companyid
                                      group purchase by purchase.account_id into purchaseGroup
                                      select new
                                      {
                                          // The key is the sales-return row's account_id.
                                          AccountId = purchaseGroup.Key,
                                          TotalAmount = purchaseGroup.Sum(p => p.amount)
                                      }).ToList();

                // Service invoices are filtered on service_date and summed on total_amount. The
                // result feeds the ser field.
                var sumservice = (from purchase in models.InvoiceListById(companyid, conn)
                                  join account in models.FinancialList(conn, companyid)
                                  on purchase.account_id equals account.account_id
                                  where account.account_type == "Sundry Debtors(Services)"
                                  && purchase.service_date >= EndDate.AddDays(1) && purchase.service_date <= today
                                  && account.companyid == companyid
                                  && purchase.companyid == companyid
                                  group purchase by purchase.account_id into purchaseGroup
                                  select new
                                  {
                                      // One entry per account with at least one invoice in the
                                      // window.
                                      AccountId = purchaseGroup.Key,
                                      TotalAmount = purchaseGroup.Sum(p => p.total_amount)
                                  }).ToList();

                // Receipts store the account ID in their accountname field. It is converted with
                // Convert.ToInt32 to join on account_id, so a non-numeric value throws here. The
                // amounts are summed from amount_paid.
                var sumRec = (from payment in models.ReceiptsListById(companyid, conn)
                              join account in models.FinancialList(conn, companyid)
                              on Convert.ToInt32(payment.accountname) equals account.account_id
                              where account.account_type == "Sundry Debtors(Services)"
                              && payment.date >= EndDate.AddDays(1) && payment.date <= today
                              && account.companyid == companyid
                              && payment.companyid == companyid
                              group payment by payment.accountname into paymentGroup
                              select new
                              {
                                  // The grouping used the unconverted accountname, so the key is
                                  // converted again to match the integer AccountId used by the
                                  // joins.
                                  AccountId = Convert.ToInt32(paymentGroup.Key),
                                  TotalAmount = paymentGroup.Sum(p => p.amount_paid)
                              }).ToList();
                // Perform left join and calculate final summary
                var joinsdsum = sdbalancelist
                    .GroupJoin(sumPurchases,
                               creditor => creditor.AccountId,
                               purchase => purchase.AccountId,
                               (creditor, purchasesGroup) => new { creditor, purchasesGroup })
                    .SelectMany(a => a.purchasesGroup.DefaultIfEmpty(),
                                (a, pg) => new { a.creditor, pg })
                    .GroupJoin(sumPayments,
                               a => a.creditor.AccountId,
                               payment => payment.AccountId,
                               (a, paymentsGroup) => new { a.creditor, a.pg, paymentsGroup })
                    .SelectMany(a => a.paymentsGroup.DefaultIfEmpty(),
                                (a, pay) => new { a.creditor, a.pg, pay })
                    .GroupJoin(sumSales,
                               a => a.creditor.AccountId,
                               sales => sales.AccountId,
                               (a, salesGroup) => new { a.creditor, a.pg, a.pay, salesGroup })
                    .SelectMany(a => a.salesGroup.DefaultIfEmpty(),
                                (a, sl) => new { a.creditor, a.pg, a.pay, sl })
                    .GroupJoin(sumRec,
                               a => a.creditor.AccountId,
                               receipt => receipt.AccountId,
                               (a, receiptGroup) => new { a.creditor, a.pg, a.pay, a.sl, receiptGroup })
                    .SelectMany(a => a.receiptGroup.DefaultIfEmpty(),
                                (a, recp) => new { a.creditor, a.pg, a.pay, a.sl, recp })
                    .GroupJoin(sumservice,
                               a => a.creditor.AccountId,
                               service => service.AccountId,
                               (a, serviceGroup) => new { a.creditor, a.pg, a.pay, a.sl, a.recp, serviceGroup })
                    .SelectMany(a => a.serviceGroup.DefaultIfEmpty(),
                                (a, serv) => new { a.creditor, a.pg, a.pay, a.sl, a.recp, serv })
                    .GroupJoin(sumSalesReturn,
                               a => a.creditor.AccountId,
                               saleR => saleR.AccountId,
                               (a, saleRGroup) => new { a.creditor, a.pg, a.pay, a.sl, a.recp, a.serv, saleRGroup })
                    .SelectMany(a => a.saleRGroup.DefaultIfEmpty(),
                                (a, sr) => new { a.creditor, a.pg, a.pay, a.sl, a.recp, a.serv, sr })
                    .GroupJoin(sumPurchaseReturn,
                               a => a.creditor.AccountId,
                               purR => purR.AccountId,
                               (a, purRGroup) => new { a.creditor, a.pg, a.pay, a.sl, a.recp, a.serv, a.sr, purRGroup })
                    .SelectMany(a => a.purRGroup.DefaultIfEmpty(),
                                (a, purR) => new CreditorDto
                                {
                                    AccountId = a.creditor.AccountId,
                                    AccountName = a.creditor.AccountName,

                                 // Debit Entries (Amounts that are added to the debtor's account)
                                    Opening = a.creditor.TBalance,
                                    total_amount = (a.pg == null ? 0 : a.pg.TotalAmount),
                                    Paid = (a.pay == null ? 0 : a.pay.TotalAmount),
                                    SalesTotal = (a.sl == null ? 0 : a.sl.TotalAmount),
                                    Receipts = (a.recp == null ? 0 : a.recp.TotalAmount),
                                    S_return = (a.sr == null ? 0 : a.sr.TotalAmount),
                                    P_return = (purR == null ? 0 : purR.TotalAmount),
                                    ser = (a.serv == null ? 0 : a.serv.TotalAmount)
                                })
                    .ToList();


                // The chain above pairs GroupJoin with SelectMany over DefaultIfEmpty seven times,
                // which works as a left join. Every debtor balance stays in the result even when a
                // sum list has no entry for it, and that missing entry arrives as null and becomes
                // 0. For example, take an account with balance 1000, purchases of 200 and receipts
                // of 300 in the window, and nothing else. It yields Opening 1000, total_amount 200
                // and Receipts 300, with Paid, SalesTotal, S_return, P_return and ser all 0. That
                // list is handed to WithOutstanding, whose result is returned.
                return WithOutstanding(joinsdsum);

            }
        }
    }
}
