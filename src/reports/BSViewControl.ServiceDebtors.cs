/*
 * Builds, for one company, a list of accounts whose type is "Sundry Debtors(Services)", each with
 * a running total that starts from the account's stored balance and is adjusted by transactions
 * dated after a cut-off day up to today. Seven transaction sources (purchases, purchase returns,
 * payments, sales, sales returns, service invoices and receipts) are each loaded through the data
 * model over one shared SQLite connection, filtered to debtor-services accounts and summed per
 * account. These per-account sums are then left-joined onto the account list in a fixed chain, and
 * the final projection adds or subtracts each sum to form total_purchase.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace Velnerio.reports
{
    public partial class BSViewControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Returns one CreditorDto per matching account row; only transactions dated from the day
        /// after EndDate2 through the current date are counted, so EndDate2 itself is excluded from
        /// the window.
        /// </summary>
        public System.Collections.Generic.List<Velnerio.data.CreditorDto> GetDebtorServiceList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // The current date is read once so every query below uses the same inclusive upper
            // bound.
            DateOnly today2 = DateOnly.FromDateTime(DateTime.Today);
            // This one model instance supplies every list below, each loaded over the connection
            // opened next.
            Velnerio.data.models modelss = new Velnerio.data.models();
            string dbPath = Velnerio.data.models.GetDBpath();
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbPath))
            {
                // Each list call below is passed this open connection, so it must stay open until
                // the last query has been turned into a list inside the using block.
                connection.Open();
                int com;
                // com picks which company's rows the model methods load, falling back to 1 when
                // CompanyID is null; the Companyid parameter then filters those rows again in each
                // where clause, so a row survives only if it also matches the parameter.
                com = CompanyID ?? 1;
                // Base list of debtor-services accounts with their stored balances; an account
                // with no activity in the window still appears in the result because every later
                // join is an outer join.
                var allCreditors = (from acc in modelss.FinancialList(connection, com)
                                    where acc.account_type == "Sundry Debtors(Services)" && acc.companyid == Companyid
                                    select new
                                    {
                                        // Only id, name and balance are kept; balance is copied to
                                        // the DTO and also forms the base of total_purchase.
                                        acc.account_id,
                                        acc.account_name,
                                        acc.balance
                                    }).ToList();
                // salesGroups holds purchase total_amount summed per account; the join to
                // FinancialList keeps only purchases posted against debtor-services accounts.
                var salesGroups = (from purchase in modelss.PurchasesListById(com, connection)
                                   join account in modelss.FinancialList(connection, com) on purchase.account_id equals account.account_id
                                   where account.account_type == "Sundry Debtors(Services)" && purchase.purchase_date >= EndDate2.AddDays(01) && purchase.purchase_date <= today2 && account.companyid == Companyid && purchase.companyid == Companyid
                                   group purchase by purchase.account_id into purchaseGroup
                                   select new
                                   {
                                       // AccountId is the grouping key, so this list has one entry
                                       // per account id and a creditor matches at most one of
                                       // them.
                                       AccountId = purchaseGroup.Key,
                                       TotalAmount = purchaseGroup.Sum(p => p.total_amount)
                                   }).ToList();
                // salesrGroups holds purchase-return amounts per account, which are later
                // subtracted.
                var salesrGroups = (from purchase in modelss.PurchaseReturnListById(com, connection)
                                    join account in modelss.FinancialList(connection, com) on purchase.account_id equals account.account_id
                                    where account.account_type == "Sundry Debtors(Services)" && purchase.Date >= EndDate2.AddDays(01) && purchase.Date <= today2 && account.companyid == Companyid && purchase.companyid == Companyid
                                    group purchase by purchase.account_id into purchaseGroup
                                    select new
                                    {
                                        AccountId = purchaseGroup.Key,
                                        TotalAmount = purchaseGroup.Sum(p => p.amount)
                                    }).ToList();
                // purchasesGroups holds payments; payment.account_id goes through Convert.ToInt32
                // so it can be compared with the integer account_id, and the group key is
                // converted the same way for the later join.
                var purchasesGroups = (from payment in modelss.PaymentListById(com, connection)
                                       join account in modelss.FinancialList(connection, com) on Convert.ToInt32(payment.account_id) equals account.account_id
                                       where account.account_type == "Sundry Debtors(Services)" && payment.payment_date >= EndDate2.AddDays(01) && payment.payment_date <= today2 && account.companyid == Companyid && payment.companyid == Companyid
                                       group payment by payment.account_id into paymentGroup
                                       select new
                                       {
                                           AccountId = Convert.ToInt32(paymentGroup.Key),
                                           TotalAmount = paymentGroup.Sum(p => p.amount_paid)
                                       }).ToList();
                // expenseGroups sums sale total_amount per account, which is later added.
                var expenseGroups = (from purchase in modelss.SalesListById(connection, com)
                                     join account in modelss.FinancialList(connection, com) on purchase.account_id equals account.account_id
                                     where account.account_type == "Sundry Debtors(Services)" && purchase.sale_date >= EndDate2.AddDays(01) && purchase.sale_date <= today2 && account.companyid == Companyid && purchase.companyid == Companyid
                                     group purchase by purchase.account_id into purchaseGroup
                                     select new
                                     {
                                         AccountId = purchaseGroup.Key,
                                         TotalAmount = purchaseGroup.Sum(p => p.total_amount)
                                     }).ToList();
                // expenserGroups sums sales-return amounts per account, which are later
                // subtracted.
                var expenserGroups = (from purchase in modelss.SalesReturnListById(com, connection)
                                      join account in modelss.FinancialList(connection, com) on purchase.account_id equals account.account_id
                                      where account.account_type == "Sundry Debtors(Services)" && purchase.Date >= EndDate2.AddDays(01) && purchase.Date <= today2 && account.companyid == Companyid && purchase.companyid == Companyid
                                      group purchase by purchase.account_id into purchaseGroup
                                      select new
                                      {
                                          AccountId = purchaseGroup.Key,
                                          TotalAmount = purchaseGroup.Sum(p => p.amount)
                                      }).ToList();
                // serviceGroups sums service invoice totals by service_date, which are later
                // added.
                var serviceGroups = (from purchase in modelss.InvoiceListById(com, connection)
                                     join account in modelss.FinancialList(connection, com) on purchase.account_id equals account.account_id
                                     where account.account_type == "Sundry Debtors(Services)" && purchase.service_date >= EndDate2.AddDays(01) && purchase.service_date <= today2 && account.companyid == Companyid && purchase.companyid == Companyid
                                     group purchase by purchase.account_id into purchaseGroup
                                     select new
                                     {
                                         AccountId = purchaseGroup.Key,
                                         TotalAmount = purchaseGroup.Sum(p => p.total_amount)
                                     }).ToList();
                // Receipts carry the account id in accountname, so that field is converted to int
                // both for the join and for the group key.
                var receiptGroups = (from payment in modelss.ReceiptsListById(com, connection)
                                     join account in modelss.FinancialList(connection, com) on Convert.ToInt32(payment.accountname) equals account.account_id
                                     where account.account_type == "Sundry Debtors(Services)" && payment.date >= EndDate2.AddDays(01) && payment.date <= today2 && account.companyid == Companyid && payment.companyid == Companyid
                                     group payment by payment.accountname into paymentGroup
                                     select new
                                     {
                                         AccountId = Convert.ToInt32(paymentGroup.Key),
                                         TotalAmount = paymentGroup.Sum(p => p.amount_paid)
                                     }).ToList();
                // Each GroupJoin followed by SelectMany over DefaultIfEmpty acts as a left outer
                // join: a creditor with no rows in a list gets a null partner instead of being
                // dropped. Every stage wraps the previous element in two more anonymous levels, so
                // the key selectors reach the creditor through 4, 6, 8 and more a properties, and
                // the projection reaches it through 14. Adding, removing or reordering a stage
                // changes every one of these paths below.
                var groupedResults = allCreditors
                .GroupJoin(salesGroups, creditor => creditor.account_id, purchases => purchases.AccountId, (creditor, purchasesGroup) => new { creditor, purchasesGroup })
                .SelectMany(
                    a => a.purchasesGroup.DefaultIfEmpty(),
                    (a, pg) => new { a, pg })
                .GroupJoin(purchasesGroups, a => a.a.creditor.account_id, payment => payment.AccountId, (a, paymentsGroup) => new { a, paymentsGroup })
                .SelectMany(
                    a => a.paymentsGroup.DefaultIfEmpty(),
                    (a, pay) => new { a, pay })
                .GroupJoin(expenseGroups, a => a.a.a.a.creditor.account_id, sales => sales.AccountId, (a, salesGroup) => new { a, salesGroup })
                .SelectMany(
                    a => a.salesGroup.DefaultIfEmpty(),
                    (a, sl) => new { a, sl })
                .GroupJoin(receiptGroups, a => a.a.a.a.a.a.creditor.account_id, receipt => receipt.AccountId, (a, receiptGroup) => new { a, receiptGroup })
                .SelectMany(
                    a => a.receiptGroup.DefaultIfEmpty(),
                    (a, recp) => new { a, recp })

                .GroupJoin(serviceGroups, a => a.a.a.a.a.a.a.a.creditor.account_id, service => service.AccountId, (a, serviceGroup) => new { a, serviceGroup })
                .SelectMany(
                    a => a.serviceGroup.DefaultIfEmpty(),
                    (a, serv) => new { a, serv })

               .GroupJoin(expenserGroups, a => a.a.a.a.a.a.a.a.a.a.creditor.account_id, saleR => saleR.AccountId, (a, saleRGroup) => new { a, saleRGroup })
                .SelectMany(
                    a => a.saleRGroup.DefaultIfEmpty(),
                    (a, sr) => new { a, sr })

               .GroupJoin(salesrGroups, a => a.a.a.a.a.a.a.a.a.a.a.a.creditor.account_id, purR => purR.AccountId, (a, purRGroup) => new { a, purRGroup })
                .SelectMany(
                    a => a.purRGroup.DefaultIfEmpty(),
                    (a, purR) => new { a, purR })

                .Select(a => new Velnerio.data.CreditorDto

                {
                    account_id = a.a.a.a.a.a.a.a.a.a.a.a.a.a.creditor.account_id,
                    account_name = a.a.a.a.a.a.a.a.a.a.a.a.a.a.creditor.account_name,
                    balance = a.a.a.a.a.a.a.a.a.a.a.a.a.a.creditor.balance,
                    total_purchase = (a.a.a.a.a.a.a.a.a.a.a.a.a.pg?.TotalAmount ?? 0)//purchases
                                    - (a.a.a.a.a.a.a.a.a.a.a.pay?.TotalAmount ?? 0)//payment
                                    + a.a.a.a.a.a.a.a.a.a.a.a.a.a.creditor.balance
                                  + (a.a.a.a.a.a.a.a.a.sl?.TotalAmount ?? 0)//Expense
                                  - (a.a.a.a.a.a.a.recp?.TotalAmount ?? 0)//Receipts
                                  + (a.a.a.a.a.serv?.TotalAmount ?? 0)//service
                                  -(a.a.a.sr?.TotalAmount ?? 0)//salesReturn
                                  -(a.purR?.TotalAmount ?? 0)//purchaseReturn
                })
                .ToList();
                // Each element's total_purchase is balance + purchases − payments + sales −
                // receipts + invoices − sales returns − purchase returns, where a missing partner
                // counts as 0; for example, balance 100, purchases 50, payments 30, sales 20,
                // receipts 10, invoices 40 and 5 for each return give 160.
                return groupedResults;
            }
        }
    }
}
