/*
 * Works out a cash-in-hand figure by taking the stored balance of the company's first Cash-in-Hand
 * account and subtracting the net cash movement dated from the day after EndDate through today.
 * One SQLite connection is passed to every models list call. Each list is joined to the company's
 * financial accounts, filtered to the date window and company, and summed. Purchases, sales and
 * invoices are written to the PurchaseAccounts, SalesAccounts and ServiceAccounts members.
 * Receipts, payments and contra transfers stay in locals until the final combination.
 */
using System.Data;
using System;
using System.Data.SQLite;
using System.Linq;
using System.Data.Common;

namespace Velnerio.data
{
    public partial class ProfitAndLossCalculator
    {

        /// <summary>
        /// Reads companyid and EndDate from the instance but sets neither. It overwrites
        /// PurchaseAccounts, SalesAccounts and ServiceAccounts with cash-only figures.
        /// </summary>
        public decimal CalculateCashamounts()
        {
            // The upper bound of the window is taken once, so every query below uses the same day.
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);
            string dbPath = models.GetDBpath();

            // The return happens inside the using block, so the connection is disposed on every
            // exit path, including exceptions.
            using (var connection = new SQLiteConnection("Data Source=" + dbPath))
            {
                connection.Open();

                // The window starts the day after EndDate, so a purchase dated on EndDate is left
                // out and one dated today is included. Only purchases booked against a
                // Cash-in-Hand account of this company count.
                var query = from p in models.PurchasesListById(companyid, connection)
                            join account in models.FinancialList(connection, companyid)
                                on p.account_id equals account.account_id
                            where p.purchase_date >= EndDate.AddDays(1) && p.purchase_date <= today && account.account_type == "Cash-in-Hand" && account.companyid == companyid && p.companyid == companyid
                            select new
                            {
                                p.purchase_id,
                                p.purchase_date,
                                PurchaseWithoutGST = p.total_amount,
                                p.gst_amount,
                                Purchase = p.total_amount
                            };


                // Sums total_amount, which the projection names PurchaseWithoutGST. An empty
                // result gives 0.
                PurchaseAccounts = query.ToList().Sum(p => p.PurchaseWithoutGST);

                var query6 = from p in models.PurchaseReturnListById(companyid, connection)
                             join account in models.FinancialList(connection, companyid)
                                 on p.account_id equals account.account_id
                             where p.Date >= EndDate.AddDays(1) && p.Date <= today && account.account_type == "Cash-in-Hand" && account.companyid == companyid && p.companyid == companyid
                             select new
                             {
                                 p.purchase_Rid,
                                 p.Date,
                                 PurchaseReturnwithGST = p.amount,
                                 p.gst_amount,
                                 p.cess_amount,
                                 PurchaseReturnwithGSt = p.amount
                             };

                // Purchase returns against cash accounts in the same window are subtracted, using
                // their amount column.
                PurchaseAccounts = PurchaseAccounts - query6.ToList().Sum(p => p.PurchaseReturnwithGST);


                // Ids of the company's Cash-in-Hand accounts. The receipt and payment queries test
                // their mode or method column against this list instead of the joined account's
                // type.
                var bankAccountIds = models.FinancialList(connection, companyid)
                    .Where(a => a.account_type == "Cash-in-Hand" && a.companyid == companyid)
                    .Select(a => a.account_id)
                    .ToList();


                // A receipt counts when its payment_mode, read as an account id, is one of the
                // cash accounts and its date is in the window. The join on accountname only
                // requires that account to belong to the company; it does not check the account's
                // type. Both columns must convert to integers or Convert.ToInt32 throws. The
                // conditional with false acts as a plain and.
                var cashpaymentQuery = (from payment in models.ReceiptsListById(companyid, connection)
                                        join account in models.FinancialList(connection, companyid)
                                            on Convert.ToInt32(payment.accountname) equals account.account_id
                                        where bankAccountIds.Contains(Convert.ToInt32(payment.payment_mode))
                                            ? (payment.date >= EndDate.AddDays(1) && payment.date <= today
                                                && account.companyid == companyid && payment.companyid == companyid)
                                            : false
                                        select new
                                        {
                                            payment.amount_paid
                                        }).ToList().Sum(p => p.amount_paid);

              

                // Payments out follow the same rule: payment_method must name a cash account, and
                // account_id must match an account of the company.
                var cashpaymentpurchase = (from payment in models.PaymentListById(companyid, connection)
                                           join account in models.FinancialList(connection, companyid)
                                              on Convert.ToInt32(payment.account_id) equals account.account_id
                                           where bankAccountIds.Contains(Convert.ToInt32(payment.payment_method))
                                               ? (payment.payment_date >= EndDate.AddDays(1) && payment.payment_date <= today
                                                   && account.companyid == companyid && payment.companyid == companyid)
                                               : false
                                           select new
                                           {
                                               payment.amount_paid
                                           }).ToList().Sum(p => p.amount_paid);

        

                // Only cash sales in the window are included. total_amount is summed even though
                // the projection calls it SalesWithoutGST.
                var query2 = from s in models.SalesListById(connection, companyid)
                             join account in models.FinancialList(connection, companyid)
                                 on s.account_id equals account.account_id
                             where s.sale_date >= EndDate.AddDays(1) && s.sale_date <= today && account.account_type == "Cash-in-Hand" && account.companyid == companyid && s.companyid == companyid
                             select new
                             {
                                 s.sale_id,
                                 s.sale_date,
                                 SalesWithoutGST = s.total_amount,
                                 s.gst_amount,
                                 TaxAmount = s.gst_amount,
                                 SalesWithGST = s.total_amount
                             };


                SalesAccounts = query2.ToList().Sum(p => p.SalesWithoutGST);

                // Cash sales returns in the window are subtracted from SalesAccounts, using their
                // amount column.
                var query3 = from s in models.SalesReturnListById(companyid, connection)
                             join account in models.FinancialList(connection, companyid)
                                 on s.account_id equals account.account_id
                             where s.Date >= EndDate.AddDays(1) && s.Date <= today && account.account_type == "Cash-in-Hand" && account.companyid == companyid && s.companyid == companyid
                             select new
                             {
                                 s.sales_Rid,
                                 s.Date,
                                 SalesReturnWithGST = s.amount,
                                 s.gst_amount,
                                 TaxAmount = s.gst_amount,
                                 SalesReturnWithoutGST = s.amount
                             };

                SalesAccounts = SalesAccounts - query3.ToList().Sum(p => p.SalesReturnWithoutGST);



                // Cash service invoices are filtered by service_date and summed into
                // ServiceAccounts, with no return adjustment.
                var query4 = from s in models.InvoiceListById(companyid, connection)
                             join account in models.FinancialList(connection, companyid)
                                 on s.account_id equals account.account_id
                             where s.service_date >= EndDate.AddDays(1) && s.service_date <= today && account.account_type == "Cash-in-Hand" && account.companyid == companyid && s.companyid == companyid
                             select new
                             {
                                 s.invoice_id,
                                 s.service_date,
                                 SalesWithoutGST = s.total_amount,
                                 s.gst_amount,
                                 TaxAmount = s.gst_amount,
                                 SalesWithGST = s.total_amount
                             };


                ServiceAccounts = query4.ToList().Sum(p => p.SalesWithoutGST);


                // Contra entries whose source is a cash account represent money leaving cash and
                // are subtracted later.
                var contraEntryCash = (from c in models.ContraEntryListById(companyid, connection)
                                       join account in models.FinancialList(connection, companyid)
                                           on c.from_account_id equals account.account_id
                                       where c.entry_date >= EndDate.AddDays(1) && c.entry_date <= today && account.account_type == "Cash-in-Hand" && c.companyid == companyid && account.companyid == companyid
                                       select new
                                       {
                                           Amount = c.amount
                                       }).ToList().Sum(p => p.Amount);

                // Contra entries whose destination is a cash account are added later. A transfer
                // between two cash accounts lands in both sums and cancels out.
                var contraEntryCash1 = (from c in models.ContraEntryListById(companyid, connection)
                                        join account in models.FinancialList(connection, companyid)
                                             on c.to_account_id equals account.account_id
                                        where c.entry_date >= EndDate.AddDays(1) && c.entry_date <= today && account.account_type == "Cash-in-Hand" && account.companyid == companyid && c.companyid == companyid
                                        select new
                                        {
                                            Amount = c.amount
                                        }).ToList().Sum(p => p.Amount);

                // Only the first Cash-in-Hand account from FinancialList supplies the balance, and
                // other cash accounts' balances are not added. With no cash account the value
                // falls back to 0.
                var opening = models.FinancialList(connection, companyid).FirstOrDefault(p => p.account_type == "Cash-in-Hand" && p.companyid == companyid)?.balance ?? 0;
                // Holds the net movement in the window: sales, receipts, incoming contras and
                // invoices, minus purchases, payments and outgoing contras. Returns are already
                // netted into the sales and purchase figures.
                var closing = SalesAccounts + cashpaymentQuery + contraEntryCash1 + ServiceAccounts - PurchaseAccounts - cashpaymentpurchase - contraEntryCash;
                // Example: balance 10000, sales 3000, receipts 500, contra in 200, invoices 1000,
                // purchases 2000, payments 400 and contra out 300 give closing 2000 and result
                // 8000. With nothing in the window, the result equals the balance.
                var result = opening - closing;

                return result;
            }
        }

    }
}
