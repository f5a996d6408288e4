/*
 * Derives asset figures for the period ending at EndDate by summing the stored balances of the
 * company's accounts of one type and taking out the net movement dated from the day after EndDate
 * through today. Each method opens its own SQLite connection at the path from models.GetDBpath and
 * loads the company's accounts with models.FinancialList. It then inner-joins each transaction
 * list to those accounts by id, so that account_type decides which rows count and both sides are
 * held to companyid. The bank figure nets purchases, returns, receipts, payments, sales, service
 * invoices and contra transfers, while the other three figures net only payments and, for two of
 * them, receipts. CalculateBankamounts also writes the ServiceAccounts member as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Security.Cryptography;

namespace Velnerio.data
{
    public partial class ProfitAndLossCalculator
    {
        /// <summary>
        /// Returns the summed balance of all "Bank Accounts" minus the net bank inflow recorded in
        /// the window (EndDate, today]. For example, a balance of 10,000 with 3,000 of sales and
        /// 1,000 of payments in the window gives 10,000 - 2,000 = 8,000. If EndDate is today or
        /// later, the window is empty, every Sum is 0 and the raw balance is returned.
        /// </summary>
        public decimal CalculateBankamounts()
        {


            // The window's upper bound is the machine's local date, so the same data gives
            // different results on different days.
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);
            string db = models.GetDBpath();
            // The connection is disposed when the using block ends, including when a query or
            // conversion throws, so none of the lists loaded here may be used after the block.
            using (var con = new SQLiteConnection("Data Source=" + db))
            {
                con.Open();
                var purchases = models.PurchasesListById(companyid, con);
                // This single account list is the join target for every transaction query below,
                // so any account missing from it drops that account's transactions from all the
                // totals.
                var accounts = models.FinancialList(con, companyid);
                // Purchases are matched to their account by account_id and kept only if that
                // account is a bank account and the date falls after EndDate. The value summed is
                // total_amount, as the projected name is only a label. Join pairs a purchase with
                // every account sharing its id, so a repeated id would count it more than once.
                decimal purchasesInCash = purchases
                    .Join(
        accounts,               // Inner collection
        p => p.account_id,               // Key selector for main collection
        account => account.account_id,   // Key selector for inner collection
        (p, account) => new { p, account } // Result selector
    )
                    .Where(a => a.p.purchase_date >= EndDate.AddDays(1) &&
                               a.p.purchase_date <= today &&
                                a.account.account_type == "Bank Accounts" &&
                                                                    a.p.companyid == companyid &&
                                a.account.companyid == companyid)
                    .Select(a => new
                    {
                        a.p.purchase_id,
                        a.p.purchase_date,
                        a.p.total_amount,
                        p_gst = a.p.gst_amount,
                        PurchaseWithoutGST = a.p.total_amount,
                    })
                    .ToList()
                    .Sum(p => p.PurchaseWithoutGST);


                // Purchase returns use the same join and window and are keyed on Date; the summed
                // value is the return's amount.
                var Preturns = models.PurchaseReturnListById(companyid, con)
                .Join(
                accounts,               // Inner collection
                p => p.account_id,               // Key selector for main collection
                account => account.account_id,   // Key selector for inner collection
                (p, account) => new { p, account } // Result selector
                )
                    .Where(a => a.p.Date >= EndDate.AddDays(1) &&
                                a.p.Date <= today &&
                                 a.account.account_type == "Bank Accounts" && 
                                                                     a.account.companyid == companyid &&
                 a.p.companyid == companyid)
                    .Select(a => new
                    {
                        a.p.purchase_Rid,
                        a.p.Date,
                        a.p.amount,
                        p_gst = a.p.gst_amount,
                        p_cess = a.p.cess_amount,
                        PurchaseReturnwithGST = a.p.amount,
                    })
                    .ToList();
                // Returns reduce the net outflow, so a purchase of 1,000 with a 200 return leaves
                // 800 to subtract from the bank inflow.
                purchasesInCash -= Preturns.Sum(p => p.PurchaseReturnwithGST);


                // These ids are the set that a receipt's payment_mode or a payment's
                // payment_method must match to count as a bank transaction.
                List<int> bankAccountIds = accounts
                                  .Where(a => a.account_type == "Bank Accounts" && a.companyid == companyid)
                                  .Select(a => a.account_id)
                                  .ToList();

                // Receipts are joined to accounts through accountname converted to an int, and
                // that join only checks that the account exists for this company. Whether the
                // receipt is a bank receipt is decided separately by payment_mode, which must
                // convert to one of the bank account ids. A value that Convert.ToInt32 cannot
                // convert throws and aborts the whole calculation.
                decimal receiptsInBank = models.ReceiptsListById(companyid, con)
                                            .Join(
                                                accounts,
                                                payment => Convert.ToInt32(payment.accountname),
                                                account => account.account_id,
                                                (payment, account) => new { payment, account }
                                            )
.Where(a => bankAccountIds.Contains(Convert.ToInt32(a.payment.payment_mode)))
    .Where(a => a.payment.date >= EndDate.AddDays(1) &&
                a.payment.date <= today &&
                a.payment.companyid == companyid &&
                a.account.companyid == companyid)

                                            .Select(a => new
                                            {
                                                Amount = a.payment.amount_paid,
                                            })
                                            .ToList()
                                            .Sum(s => s.Amount);

                // Payments follow the same pattern as receipts: the join uses account_id and the
                // bank test uses payment_method. Both values go through Convert.ToInt32, so an
                // unconvertible value throws here as well.
                decimal paymentInBank = models.PaymentListById(companyid, con)
                                            .Join(
                                                accounts,
                                                payment => Convert.ToInt32(payment.account_id),
                                                account => account.account_id,
                                                (payment, account) => new { payment, account }
                                            )
                                            .Where(a => bankAccountIds.Contains(Convert.ToInt32(a.payment.payment_method)))
    .Where(a => a.payment.payment_date >= EndDate.AddDays(1) &&
                a.payment.payment_date <= today &&
                a.payment.companyid == companyid &&
                a.account.companyid == companyid)

                                            .Select(a => new
                                            {
                                                Amount = a.payment.amount_paid,
                                            })
                                            .ToList()
                                            .Sum(p => p.Amount);

                // Sales are counted when their own account_id points to a bank account; the summed
                // value is total_amount.
                var Sales = models.SalesListById(con, companyid)
                .Join(
accounts,               // Inner collection
p => p.account_id,               // Key selector for main collection
account => account.account_id,   // Key selector for inner collection
(s, account) => new { s, account } // Result selector
)
                    .Where(a => a.s.sale_date >= EndDate.AddDays(1) &&
                                a.s.sale_date <= today &&
                                 a.account.account_type == "Bank Accounts" && 
                                                                     a.s.companyid == companyid &&
                 a.account.companyid == companyid)
                    .Select(a => new
                    {
                        a.s.sale_id,
                        a.s.sale_date,
                        a.s.total_amount,
                        p_gst = a.s.gst_amount,
                        p_cess = a.s.gst_amount,
                        SalesWithoutGST = a.s.total_amount,
                    })
                    .ToList()
                    .Sum(p => p.SalesWithoutGST);




                // Sales returns reuse the sales join and window on Date, and their amount is
                // summed.
                var Sreturns = models.SalesReturnListById(companyid, con)
                .Join(
                accounts,               // Inner collection
                p => p.account_id,               // Key selector for main collection
                account => account.account_id,   // Key selector for inner collection
                (s, account) => new { s, account } // Result selector
                )
                    .Where(a => a.s.Date >= EndDate.AddDays(1) &&
                                a.s.Date <= today &&
                                 a.account.account_type == "Bank Accounts" &&
                                                                     a.account.companyid == companyid &&
                                                                     a.s.companyid == companyid)
                    .Select(a => new
                    {
                        a.s.sales_Rid,
                        a.s.Date,
                        a.s.amount,
                        p_gst = a.s.gst_amount,
                        p_cess = a.s.gst_amount,
                        SalesReturnWithoutGST = a.s.amount,
                    })
                    .ToList();
                // Net sales after returns; for example, 5,000 of sales with a 300 return leaves
                // 4,700 added to the bank inflow.
                Sales -= Sreturns.Sum(p => p.SalesReturnWithoutGST);
                // Service invoices are matched by account_id to bank accounts and filtered by
                // service_date over the same window.
                var Service = models.InvoiceListById(companyid, con)
                .Join(
                accounts,               // Inner collection
                p => p.account_id,               // Key selector for main collection
                account => account.account_id,   // Key selector for inner collection
                (s, account) => new { s, account } // Result selector
                )
                    .Where(a => a.s.service_date >= EndDate.AddDays(1) &&
                                a.s.service_date <= today &&
                                 a.account.account_type == "Bank Accounts" &&
                                                                     a.account.companyid == companyid &&
                                                                     a.s.companyid == companyid)
                    .Select(a => new
                    {
                        a.s.invoice_id,
                        a.s.service_date,
                        a.s.total_amount,
                        p_gst = a.s.gst_amount,
                        p_cess = a.s.gst_amount,
                        SalesWithoutGST = a.s.total_amount,
                    })
                    .ToList();

                // The total is stored in the ServiceAccounts member rather than a local, so after
                // this call that member holds the bank service total for this window. The same
                // value is added to the inflow below.
                ServiceAccounts = Service.Sum(p => p.SalesWithoutGST);

                // Contra entries whose source account is a bank account are withdrawals from the
                // bank, keyed on from_account_id.
                decimal withrawal = models.ContraEntryListById(companyid, con)
                .Join(
accounts,
c => c.from_account_id,
account => account.account_id,
(c, account) => new { c, account }
)
.Where(a => a.c.entry_date >= EndDate.AddDays(1) &&
            a.c.entry_date <= today &&
            a.account.account_type == "Bank Accounts" &&
            a.c.companyid == companyid &&
            a.account.companyid == companyid)

                                .Select(a => new
                                {
                                    Total = a.c.amount,
                                })
                                .ToList()
                                .Sum(p => p.Total);
                // The same contra entries are read again and keyed on to_account_id, so they
                // become deposits when the destination is a bank account. A transfer between two
                // bank accounts appears in both totals and nets to zero.
                decimal depoists = models.ContraEntryListById(companyid, con)
                .Join(
                        accounts,
                        c => c.to_account_id,
                        account => account.account_id,
                        (c, account) => new { c, account }
                    )
         .Where(a => a.c.entry_date >= EndDate.AddDays(1) &&
                    a.c.entry_date <= today &&
                    a.account.account_type == "Bank Accounts" &&
                    a.c.companyid == companyid &&
                    a.account.companyid == companyid)

                                .Select(a => new
                                {
                                    Total = a.c.amount,
                                })
                                .ToList()
                                .Sum(p => p.Total);

                // The accounts are fetched again here instead of reusing accounts, and every "Bank
                // Accounts" balance of this company is summed into one figure.
                decimal bank = models.FinancialList(con, companyid).Where(p => p.account_type == "Bank Accounts" && p.companyid == companyid).ToList().Sum(p => p.balance);
                // Net bank inflow for the window: inflows are sales, receipts, contra deposits and
                // service invoices, and outflows are net purchases, payments and contra
                // withdrawals. For example, 4,700 + 1,000 + 500 + 800 - 800 - 1,200 - 500 = 4,500.
                decimal deposits = Sales + receiptsInBank + depoists + ServiceAccounts - purchasesInCash - paymentInBank - withrawal;
                // A positive net inflow lowers the result below the stored balance, and a net
                // outflow raises it.
                return bank - deposits;


            }

        }
        /// <summary>
        /// Returns the summed balance of "Loans &amp; Advances(Asset)" accounts less payments to
        /// those accounts plus receipts from them, over (EndDate, today]. For example, a balance of
        /// 5,000 with 2,000 paid and 500 received gives 5,000 - 1,500 = 3,500.
        /// </summary>
        public decimal CalculateLoanandAdvances()
        {

            DateOnly today = DateOnly.FromDateTime(DateTime.Today);

            string db = models.GetDBpath();
            using (var con = new SQLiteConnection("Data Source=" + db))
            {
                con.Open();
                // Despite its name, sales holds the summed balance of the loan and advance
                // accounts.
                decimal sales = models.FinancialList(con, companyid).Where(p => p.account_type == "Loans & Advances(Asset)" && p.companyid == companyid).ToList().Sum(p => p.balance);
                var accounts = models.FinancialList(con, companyid);
                // Receipts are matched to accounts through accountname converted to an int, and
                // only loan and advance accounts in the window are kept. They are summed below and
                // not here.
                var receiptncsh = models.ReceiptsListById(companyid, con)
                                            .Join(
                                                accounts,
                                                payment => Convert.ToInt32(payment.accountname),
                                                account => account.account_id,
                                                (payment, account) => new { payment, account }
                                            )
.Where(a => a.account.account_type == "Loans & Advances(Asset)" &&
            a.payment.date >= EndDate.AddDays(1) &&
            a.payment.date <= today &&
            a.payment.companyid == companyid &&
            a.account.companyid == companyid)

                                            .Select(a => new
                                            {
                                                Amount = a.payment.amount_paid,
                                            })
                                            .ToList();



                // Banknreceipts is payments minus receipts for these accounts. It is negative when
                // more was received than paid, which then increases the returned figure.
                decimal Banknreceipts = models.PaymentListById(companyid, con)
                                            .Join(
                                                accounts,
                                                payment => Convert.ToInt32(payment.account_id),
                                                account => account.account_id,
                                                (payment, account) => new { payment, account }
                                            )
                                            .Where(a => a.account.account_type == "Loans & Advances(Asset)" &&
                    a.payment.payment_date >= EndDate.AddDays(1) &&
                    a.payment.payment_date <= today &&
                    a.payment.companyid == companyid &&
                    a.account.companyid == companyid)

                                            .Select(a => new
                                            {
                                                Amount = a.payment.amount_paid,
                                            })
                                            .ToList()
                                            .Sum(p => p.Amount) - receiptncsh.Sum(p => p.Amount);


                // The result is the balance with the window's net payments taken back out.
                return sales - Banknreceipts;


            }

        }

        /// <summary>
        /// Does the same as CalculateLoanandAdvances for "Deposits(Assets)" accounts: the summed
        /// balance less (payments - receipts) in the window (EndDate, today].
        /// </summary>
        public decimal CalculateDepositsAssets()
        {

            DateOnly today = DateOnly.FromDateTime(DateTime.Today);

            string db = models.GetDBpath();
            using (var con = new SQLiteConnection("Data Source=" + db))
            {
                con.Open();
                // The summed balance of every deposit account of this company.
                decimal sales = models.FinancialList(con, companyid).Where(p => p.account_type == "Deposits(Assets)" && p.companyid == companyid).ToList().Sum(p => p.balance);
                var accounts = models.FinancialList(con, companyid);
                // Receipts credited to deposit accounts in the window are kept here as a list, and
                // their total is taken in the subtraction below.
                var receiptncsh = models.ReceiptsListById(companyid, con)
                                            .Join(
                                                accounts,
                                                payment => Convert.ToInt32(payment.accountname),
                                                account => account.account_id,
                                                (payment, account) => new { payment, account }
                                            )
                 .Where(a => a.account.account_type == "Deposits(Assets)" &&
            a.payment.date >= EndDate.AddDays(1) &&
            a.payment.date <= today &&
            a.payment.companyid == companyid &&
            a.account.companyid == companyid)

                                            .Select(a => new
                                            {
                                                Amount = a.payment.amount_paid,
                                            })
                                            .ToList();



                // Net payments into deposit accounts; for example, 3,000 paid and 1,000 received
                // gives 2,000.
                decimal Banknreceipts = models.PaymentListById(companyid, con)
                                            .Join(
                                                accounts,
                                                payment => Convert.ToInt32(payment.account_id),
                                                account => account.account_id,
                                                (payment, account) => new { payment, account }
                                            )
                                            .Where(a => a.account.account_type == "Deposits(Assets)" &&
                    a.payment.payment_date >= EndDate.AddDays(1) &&
                    a.payment.payment_date <= today &&
                    a.payment.companyid == companyid &&
                    a.account.companyid == companyid)

                                            .Select(a => new
                                            {
                                                Amount = a.payment.amount_paid,
                                            })
                                            .ToList()
                                            .Sum(p => p.Amount) - receiptncsh.Sum(p => p.Amount);


                // With a balance of 10,000 and net payments of 2,000, the result is 8,000.
                return sales - Banknreceipts;


            }

        }
        /// <summary>
        /// Returns the summed "Fixed Assets" balance less only the payments made to those accounts
        /// in (EndDate, today]. Receipts play no part in this figure.
        /// </summary>
        public decimal CalculateFixedAssets()
        {

            DateOnly today = DateOnly.FromDateTime(DateTime.Today);

            string db = models.GetDBpath();
            using (var con = new SQLiteConnection("Data Source=" + db))
            {
                con.Open();
                // The summed balance of every fixed asset account of this company.
                decimal openinfv = models.FinancialList(con, companyid).Where(p => p.account_type == "Fixed Assets" && p.companyid == companyid).ToList().Sum(p => p.balance);
                var accounts = models.FinancialList(con, companyid);


                // Payments are joined by account_id converted to an int and kept when the account
                // is a fixed asset account and the payment_date falls in the window.
                decimal Banknreceipts = models.PaymentListById(companyid, con)
                                            .Join(
                                                accounts,
                                                payment => Convert.ToInt32(payment.account_id),
                                                account => account.account_id,
                                                (payment, account) => new { payment, account }
                                            )
                                            .Where(a => a.account.account_type == "Fixed Assets" &&
                    a.payment.payment_date >= EndDate.AddDays(1) &&
                    a.payment.payment_date <= today &&
                    a.payment.companyid == companyid &&
                    a.account.companyid == companyid)

                                            .Select(a => new
                                            {
                                                Amount = a.payment.amount_paid,
                                            })
                                            .ToList()
                                            .Sum(p => p.Amount);


                // For example, a balance of 50,000 with 5,000 paid in the window gives 45,000; if
                // no payments are in the window, the balance is returned unchanged.
                return openinfv - Banknreceipts;


            }

        }

    }
}
