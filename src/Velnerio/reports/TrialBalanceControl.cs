/*
 * Builds, for one company, a per-account summary of customer (debtor) accounts for a trial-balance
 * view. GetDebtorList opens a SQLite connection, loads each account of type "Sundry
 * Debtors(customers)" with its stored balance, then runs seven grouped totals over purchases,
 * purchase returns, payments, sales, sales returns, invoices and receipts. Each total covers only
 * entries dated from the day after EndDate2 up to today. The totals are left-joined onto the
 * account list, so every debtor account yields a row, with zeros where it had no activity.
 */
using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.reports;

public partial class TrialBalanceControl : UserControl
{
    /// <summary>
    /// Returns one CreditorDto per debtor account. Each total is a sum of entries dated strictly
    /// after EndDate2 and no later than today; for example, with EndDate2 of 31 March and today 15
    /// April, entries from 1 April to 15 April inclusive are counted.
    /// </summary>
    public List<CreditorDto> GetDebtorList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
    {
        // Today's date is the inclusive upper bound of every date filter below, so the result
        // changes from day to day even for the same arguments.
        DateOnly today = DateOnly.FromDateTime(DateTime.Today);
        // 💡 Step 1: Get Debit-side accounts for Debtors
        models models = new();
        // The connection string is the database path that models supplies, prefixed with "Data
        // Source=".
        var path = models.GetDBpath();
        using (var conn2 = new SQLiteConnection("Data Source=" + path))
        {
            conn2.Open();
            // When the CompanyID member is null, company 1 is used to load the lists. Rows are
            // then also filtered on the Companyid parameter, so a row is kept only when it matches
            // that parameter.
            int companyid = CompanyID ?? 1;
            // This account list supplies the debtor accounts, their names and their opening
            // balances. Each later query calls FinancialList again on the same open connection for
            // its own join.
            var fin = models.FinancialList(conn2, companyid);
            var debitAccountsQuery = from acc in fin
                                     where acc.account_type == "Sundry Debtors(customers)" && acc.companyid == Companyid
                                     select new { acc.account_id, acc.account_name, acc.balance };
            // Materialised so the account list, like each total below, is an in-memory list before
            // the final joins run.
            var debitAccounts = debitAccountsQuery.ToList();
            // Purchases are joined to their account so that only debtor accounts count. Grouping
            // by account_id gives at most one total per account, which keeps the later left join
            // at one row per account.
            var purqueryResults = (from purchase in models.PurchasesListById(companyid, conn2)
                                   join account in models.FinancialList(conn2, companyid) on purchase.account_id equals account.account_id
                                   where account.account_type == "Sundry Debtors(customers)" && purchase.purchase_date >= EndDate2.AddDays(1) && purchase.purchase_date <= today && account.companyid == Companyid && purchase.companyid == Companyid
                                   group purchase by purchase.account_id into g
                                   select new
                                   {
                                       AccountId = g.Key,
                                       Total_amount = g.Sum(p => p.total_amount)
                                   }).ToList();
            // Purchase returns are summed from their amount field rather than total_amount, and
            // they are filtered on Date.
            var purRqueryResults = (from purchase in models.PurchaseReturnListById(companyid, conn2)
                                    join account in models.FinancialList(conn2, companyid) on purchase.account_id equals account.account_id
                                    where account.account_type == "Sundry Debtors(customers)" && purchase.Date >= EndDate2.AddDays(1) && purchase.Date <= today && account.companyid == Companyid && purchase.companyid == Companyid
                                    group purchase by purchase.account_id into g
                                    select new
                                    {
                                        AccountId = g.Key,
                                        Total_amount = g.Sum(p => p.amount)
                                    }).ToList();

            // The payment's account_id is passed through Convert.ToInt32 to match the integer
            // account_id. The group key is converted the same way, so AccountId lines up with the
            // debtor account ids in the final join.
            var paymentResults = (from payment in models.PaymentListById(companyid, conn2)
                                  join account in models.FinancialList(conn2, companyid) on Convert.ToInt32(payment.account_id) equals account.account_id
                                  where account.account_type == "Sundry Debtors(customers)" && payment.payment_date >= EndDate2.AddDays(1) && payment.payment_date <= today && account.companyid == Companyid && payment.companyid == Companyid
                                  group payment by payment.account_id into g
                                  select new
                                  {
                                      AccountId = Convert.ToInt32(g.Key),
                                      amount_paid = g.Sum(p => p.amount_paid)
                                  }).ToList();
            // Sales use the argument order (conn2, companyid), unlike the other list calls. They
            // are filtered on sale_date and summed from total_amount.
            var salesqueryResults = (from purchase in models.SalesListById(conn2, companyid)
                                     join account in models.FinancialList(conn2, companyid) on purchase.account_id equals account.account_id
                                     where account.account_type == "Sundry Debtors(customers)" && purchase.sale_date >= EndDate2.AddDays(1) && purchase.sale_date <= today && account.companyid == Companyid && purchase.companyid == Companyid
                                     group purchase by purchase.account_id into g
                                     select new
                                     {
                                         AccountId = g.Key,
                                         Total_amount = g.Sum(p => p.total_amount)
                                     }).ToList();
            // Sales returns follow the same shape as purchase returns: they are filtered on Date
            // and summed from amount.
            var salesRqueryResults = (from purchase in models.SalesReturnListById(companyid, conn2)
                                      join account in models.FinancialList(conn2, companyid) on purchase.account_id equals account.account_id
                                      where account.account_type == "Sundry Debtors(customers)" && purchase.Date >= EndDate2.AddDays(1) && purchase.Date <= today && account.companyid == Companyid && purchase.companyid == Companyid
                                      group purchase by purchase.account_id into g
                                      select new
                                      {
                                          AccountId = g.Key,
                                          Total_amount = g.Sum(p => p.amount)
                                      }).ToList();
            // Invoice totals, filtered on service_date, become ServicesTotal in the result.
            var servicequeryResults = (from purchase in models.InvoiceListById(companyid, conn2)
                                       join account in models.FinancialList(conn2, companyid) on purchase.account_id equals account.account_id
                                       where account.account_type == "Sundry Debtors(customers)" && purchase.service_date >= EndDate2.AddDays(1) && purchase.service_date <= today && account.companyid == Companyid && purchase.companyid == Companyid
                                       group purchase by purchase.account_id into g
                                       select new
                                       {
                                           AccountId = g.Key,
                                           Total_amount = g.Sum(p => p.total_amount)
                                       }).ToList();
            // For receipts, the accountname field holds the account id. It is converted to an
            // integer for the join and again for AccountId, and amount_paid is summed per account.
            var receiptResults = (from payment in models.ReceiptsListById(companyid, conn2)
                                  join account in models.FinancialList(conn2, companyid) on Convert.ToInt32(payment.accountname) equals account.account_id
                                  where account.account_type == "Sundry Debtors(customers)" && payment.date >= EndDate2.AddDays(1) && payment.date <= today && account.companyid == Companyid && payment.companyid == Companyid
                                  group payment by payment.accountname into g
                                  select new
                                  {
                                      AccountId = Convert.ToInt32(g.Key),
                                      amount_paid = g.Sum(p => p.amount_paid)
                                  }).ToList();
            // 💡 Step 3: Join debit accounts with purchases and payments
            var query = from creditor in debitAccounts
                        join purchases_1 in purqueryResults on creditor.account_id equals purchases_1.AccountId into purchaseGroup
                        from pg in purchaseGroup.DefaultIfEmpty() // Left join
                        join purchases_3 in purRqueryResults on creditor.account_id equals purchases_3.AccountId into purrGroup
                        from prg in purrGroup.DefaultIfEmpty() // Left join
                        join payments in paymentResults on creditor.account_id equals payments.AccountId into paymentsGroup
                        from pay in paymentsGroup.DefaultIfEmpty() // Left join
                        join salesR in salesqueryResults on creditor.account_id equals salesR.AccountId into salesGroup
                        from sl in salesGroup.DefaultIfEmpty() // Left join
                        join salesresults in salesRqueryResults on creditor.account_id equals salesresults.AccountId into salesRGroup
                        from sr in salesRGroup.DefaultIfEmpty() // Left join
                        join receipts in receiptResults on creditor.account_id equals receipts.AccountId into receiptGroup
                        from recp in receiptGroup.DefaultIfEmpty() // Left join
                        join services in servicequeryResults on creditor.account_id equals services.AccountId into serviceGroup
                        from serv in serviceGroup.DefaultIfEmpty() // Left join

                        select new CreditorDto
                        {
                            // Each null group from a left join becomes 0 through ?? 0. For
                            // example, an account with 500 in purchases and no payments gets
                            // PurchasesTotal 500 and PaymentsTotal 0. OpeningBalance is the
                            // account's stored balance, and no total is added to it.
                            AccountId = creditor.account_id,
                            AccountName = creditor.account_name,
                            OpeningBalance = creditor.balance,
                            PurchasesTotal = (pg?.Total_amount ?? 0),
                            SalesTotal = (sl?.Total_amount ?? 0),
                            SalesReturnTotal = (sr?.Total_amount ?? 0),
                            ServicesTotal = (serv?.Total_amount ?? 0),
                            PurchaseReturn = (prg?.Total_amount ?? 0),
                            PaymentsTotal = (pay?.amount_paid ?? 0),
                            ReceiptsTotal = (recp?.amount_paid ?? 0),
                        };

            // The join runs over the in-memory lists built above. The connection is closed when
            // the using block ends, after this list has been built.
            return query.ToList();
        }
    }
}
