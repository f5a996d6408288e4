/*
 * Each public method totals one category of the company's accounts (loans held as liabilities,
 * investments or capital accounts) by summing their stored balance and then subtracting the net of
 * receipts over payments booked against those accounts from the day after EndDate up to today. The
 * three methods follow the same steps and differ only in the account_type string they match. Each
 * opens and disposes its own SQLite connection on the path from GetDBpath, and reads the company
 * filter from companyid and the cut-off from EndDate on the instance.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using static Velnerio.data.models;

namespace Velnerio.data
{
    public partial class ProfitAndLossCalculator
    {

        /// <summary>
        /// Returns the summed balance of "Loan(Liability)" accounts less the net movement (receipts
        /// minus payments) on them dated after EndDate through today. For example, a stored 10000
        /// with receipts of 3000 and payments of 1000 in that window gives 10000 − (3000 − 1000) =
        /// 8000.
        /// </summary>
        public decimal CalculateLoanLiability()
        {
            // The window's upper bound is the local calendar date. If EndDate is today or later,
            // both lists come back empty, their sums are 0 and the stored balance is returned
            // unchanged.
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);

            var dbPath = GetDBpath();
            // The using block closes the connection both on return and when a query throws.
            using (var connection = new SQLiteConnection($"Data Source={dbPath}"))
            {
                connection.Open();

                // Calculate the opening balance of all liability accounts
                var openingBalance = models.FinancialList(connection, companyid)
                    .Where(p => p.account_type == "Loan(Liability)" && p.companyid == companyid)
                    .ToList().Sum(p => p.balance);

                // Calculate the balance of all liability accounts for the selected date
                var receiptlist = models.ReceiptsListById(companyid, connection)
                    .Join(models.FinancialList(connection, companyid),
                        receipt => Convert.ToInt32(receipt.accountname),
                        account => account.account_id,
                        (receipt, account) => new { receipt, account })
                    .Where(a => a.account.account_type == "Loan(Liability)" && a.receipt.date >= EndDate.AddDays(1) &&
                                a.receipt.date <= today && a.account.companyid == companyid && a.receipt.companyid == companyid)
                    .Select(a => new { Amount = a.receipt.amount_paid })
                    .ToList();


                // Payments are matched to accounts through account_id, while receipts above are
                // matched through accountname. Both keys go through Convert.ToInt32, and the inner
                // join drops any row whose key matches no account_id.
                var transactionlist = models.PaymentListById(companyid, connection)
                    .Join(models.FinancialList(connection, companyid),
                        payment => Convert.ToInt32(payment.account_id),
                        account => account.account_id,
                        (payment, account) => new { payment, account })
                    .Where(a => a.account.account_type == "Loan(Liability)" && a.payment.payment_date >= EndDate.AddDays(1) &&
                                a.payment.payment_date <= today && a.account.companyid == companyid && a.payment.companyid == companyid)
                    .Select(a => new { Amount = a.payment.amount_paid })
                    .ToList();


                var lipaylist = receiptlist;

                var lipaylist2 = transactionlist;
                // Sum over an empty list is 0, so a window with no receipts or no payments leaves
                // only the other side in the net figure.
                var balanceForSelectedDate = lipaylist.Sum(p => p.Amount) - lipaylist2.Sum(p => p.Amount);
                // Calculate the balance of all liability accounts for the selected period
                var SelectedPeriod = openingBalance - balanceForSelectedDate;
                return SelectedPeriod;
            }
        }

        /// <summary>
        /// Same calculation as CalculateLoanLiability, restricted to accounts whose account_type is
        /// exactly "Investment", compared case-sensitively.
        /// </summary>
        public decimal CalculateInvestments()
        {
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);

            var dbPath = GetDBpath();
            using (var connection = new SQLiteConnection($"Data Source={dbPath}"))
            {
                connection.Open();

                // Calculate the opening balance of all Investment accounts
                var openingBalance = models.FinancialList(connection, companyid)
                    .Where(p => p.account_type == "Investment" && p.companyid == companyid)
                    .ToList().Sum(p => p.balance);

                // Calculate the balance of all Investment accounts for the selected date
                var receiptlist = models.ReceiptsListById(companyid, connection)
                    .Join(models.FinancialList(connection, companyid),
                        receipt => Convert.ToInt32(receipt.accountname),
                        account => account.account_id,
                        (receipt, account) => new { receipt, account })
                    .Where(a => a.account.account_type == "Investment" && a.receipt.date >= EndDate.AddDays(1) &&
                                a.receipt.date <= today && a.account.companyid == companyid && a.receipt.companyid == companyid)
                    .Select(a => new { Amount = a.receipt.amount_paid })
                    .ToList();


                var transactionlist = models.PaymentListById(companyid, connection)
                    .Join(models.FinancialList(connection, companyid),
                        payment => Convert.ToInt32(payment.account_id),
                        account => account.account_id,
                        (payment, account) => new { payment, account })
                    .Where(a => a.account.account_type == "Investment" && a.payment.payment_date >= EndDate.AddDays(1) &&
                                a.payment.payment_date <= today && a.account.companyid == companyid && a.payment.companyid == companyid)
                    .Select(a => new { Amount = a.payment.amount_paid })
                    .ToList();


                var lipaylist = receiptlist;

                var lipaylist2 = transactionlist;
                // This is positive when receipts in the window exceed payments, which lowers the
                // returned figure; net payments raise it instead.
                var balanceForSelectedDate = lipaylist.Sum(p => p.Amount) - lipaylist2.Sum(p => p.Amount);
                // Calculate the balance of all Investment accounts for the selected period
                var SelectedPeriod = openingBalance - balanceForSelectedDate;
                return SelectedPeriod;
            }
        }


        /// <summary>
        /// Same calculation for accounts typed "Capital Accounts". Here the opening sum is taken
        /// after the two lists are built, which does not change the result because each read only
        /// filters rows.
        /// </summary>
        public decimal CalculateCapital()
        {
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);

            var dbPath = GetDBpath();
            using (var connection = new SQLiteConnection($"Data Source={dbPath}"))
            {
                connection.Open();

              
                // Calculate the balance of all Capital Accounts for the selected date
                var receiptlist = models.ReceiptsListById(companyid, connection)
                    .Join(models.FinancialList(connection, companyid),
                        receipt => Convert.ToInt32(receipt.accountname),
                        account => account.account_id,
                        (receipt, account) => new { receipt, account })
                    .Where(a => a.account.account_type == "Capital Accounts" && a.receipt.date >= EndDate.AddDays(1) &&
                                a.receipt.date <= today && a.account.companyid == companyid && a.receipt.companyid == companyid)
                    .Select(a => new { Amount = a.receipt.amount_paid })
                    .ToList();


                // Both window bounds are inclusive: a payment dated exactly EndDate.AddDays(1) or
                // exactly today is counted.
                var transactionlist = models.PaymentListById(companyid, connection)
                    .Join(models.FinancialList(connection, companyid),
                        payment => Convert.ToInt32(payment.account_id),
                        account => account.account_id,
                        (payment, account) => new { payment, account })
                    .Where(a => a.account.account_type == "Capital Accounts" && a.payment.payment_date >= EndDate.AddDays(1) &&
                                a.payment.payment_date <= today && a.account.companyid == companyid && a.payment.companyid == companyid)
                    .Select(a => new { Amount = a.payment.amount_paid })
                    .ToList();


                var lipaylist = receiptlist;

                var lipaylist2 = transactionlist;



                var openingBalance = models.FinancialList(connection, companyid)
    .Where(p => p.account_type == "Capital Accounts" && p.companyid == companyid)
    .ToList().Sum(p => p.balance);

                var balanceForSelectedDate = lipaylist.Sum(p => p.Amount) - lipaylist2.Sum(p => p.Amount);
                var SelectedPeriod = openingBalance - balanceForSelectedDate;
                // Stored balance minus (receipts − payments); for example, a balance of 5000 with
                // no receipts and 500 of payments in the window returns 5000 − (0 − 500) = 5500.
                return SelectedPeriod;
            }
        }
    }
}
