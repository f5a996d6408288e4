/*
 * Computes balance-sheet figures for two kinds of accounts: loan liabilities and investments. Each
 * method opens its own SQLite connection and loads the account, receipt and payment lists through
 * a models instance. It keeps only rows for the requested company and then nets, per account, the
 * receipts against the payments dated after the reporting end date up to today. Both methods
 * return one CreditorDto per matching account, with the account name, the account type and that
 * net value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.SQLite;  // SQLite for local database operations
using Velnerio.data;         // Custom data namespace for project


namespace Velnerio.reports
{
    public partial class BSViewControl : UserControl
    {
        /// <summary>
        /// For every "Loan(Liability)" account of Companyid, returns receipts minus payments dated
        /// strictly after EndDate2 and no later than today. For example, receipts of 5000 and 1200
        /// and a payment of 800 in that window give a Value of 5400.
        /// </summary>
        public List<CreditorDto> GetLoanLiabilities(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // Retrieve today's date as DateOnly
            var today = DateOnly.FromDateTime(DateTime.Today);
            // Fetch all loan liabilities
            models model = new models();
            // The database path comes from the static models.GetDBpath, while the list queries
            // below go through the model instance.
            string databasePath = models.GetDBpath();
            // The using block closes the connection when the method returns, so every list must be
            // materialised with ToList inside it.
            using (var conn = new SQLiteConnection("Data Source=" + databasePath))
            {
                // The connection must be open before FinancialList, ReceiptsListById and
                // PaymentListById run against it.
                conn.Open();
                // CompanyID here is the control's member, not the Companyid parameter.
                int? NCompanyID = CompanyID;
                // A null CompanyID falls back to 1, and cid then scopes every list loaded below.
                int cid = NCompanyID ?? 1;
                // Lists are loaded by cid but rows survive only when their companyid equals
                // Companyid. The receipt and payment steps also reload FinancialList and join on
                // account id. Receipt accountname and payment account_id go through
                // Convert.ToInt32, so a non-numeric value throws FormatException. Both dates are
                // bounded below by EndDate2.AddDays(1), so activity on the end date itself is
                // excluded. Grouping by account_id gives at most one total per account.
                var loanLiabilities = model.FinancialList(conn, cid)
                    .Where(account => account.account_type == "Loan(Liability)" && account.companyid == Companyid)
                    .ToList();

                // Step 2: Calculate total receipts for 'Loan(Liability)' accounts after the end date up to today
                var loanReceipts = model.ReceiptsListById(cid, conn)
                    .Join(model.FinancialList(conn, cid),
                          receipt => Convert.ToInt32(receipt.accountname),
                          account => account.account_id,
                          (receipt, account) => new { receipt, account })
                    .Where(a => a.account.account_type == "Loan(Liability)" &&
                                a.receipt.date >= EndDate2.AddDays(1) &&
                                a.receipt.date <= today &&
                                a.account.companyid == Companyid&&
                                                             a.receipt.companyid == Companyid)
                    .GroupBy(a => a.account.account_id)
                    .Select(g => new
                    {
                        AccountId = g.Key,
                        TotalReceipts = g.Sum(r => r.receipt.amount_paid)
                    })
                    .ToList();

                // Step 3: Calculate total payments for these accounts after the end date up to today

                var loanPayments = model.PaymentListById(cid, conn)
                                        .Join(model.FinancialList(conn, cid),
                                              payment => Convert.ToInt32(payment.account_id),
                                              account => account.account_id,
                                              (payment, account) => new { payment, account })
                                        .Where(a => a.account.account_type == "Loan(Liability)"&&
                                                   a.payment.payment_date >= EndDate2.AddDays(1) &&
                                                            a.payment.payment_date <= today &&a.account.companyid == Companyid &&
                                                             a.payment.companyid == Companyid)
                                        .GroupBy(a => a.account.account_id)
                                        .Select(g => new
                                        {
                                            AccountId = g.Key,
                                            TotalPayments = g.Sum(p => p.payment.amount_paid)
                                        })
                                        .ToList();

                // Step 4: Combine the data
                var loanSummary = loanLiabilities
                    .GroupJoin(
                        loanReceipts,
                        loan => loan.account_id,
                        receipt => receipt.AccountId,
                        (loan, receiptsGroup) => new { loan, receiptsGroup })
                    .SelectMany(
                        a => a.receiptsGroup.DefaultIfEmpty(), // Ensures all loans are included, even if they have no receipts
                        (a, receipt) => new { a, receipt })
                    .GroupJoin(
                        loanPayments,
                        ar => ar.a.loan.account_id,
                        payment => payment.AccountId,
                        (ar, paymentsGroup) => new { ar, paymentsGroup })
                    .SelectMany(
                        a => a.paymentsGroup.DefaultIfEmpty(), // Ensures all loans with receipts are included, even without payments
                        (a, payment) => new CreditorDto
                        {
                            Name = a.ar.a.loan.account_name,
                            Description = a.ar.a.loan.account_type,
                            Value = (a.ar.receipt?.TotalReceipts ?? 0) - (payment?.TotalPayments ?? 0) // Handle null values with default zero
                        })
                    .ToList();

                // The summary starts from the filtered loan accounts, so it has one row per loan
                // account. Each account matches at most one grouped receipt total and one payment
                // total, and DefaultIfEmpty keeps accounts with neither. A missing total counts as
                // 0, so an account with only a 300 payment gets -300, and one with no activity
                // gets 0. If no loan accounts match Companyid, the list is empty.
                return loanSummary;

            }

        }
        /// <summary>
        /// Same steps as GetLoanLiabilities, restricted to accounts whose type is exactly
        /// "Investment". Each qualifying account's Value is receipts minus payments after EndDate2
        /// through today. For example, receipts of 2000 and payments of 2500 give -500.
        /// </summary>
        public List<CreditorDto> GetInvestments(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // Retrieve today's date as DateOnly
            var today = DateOnly.FromDateTime(DateTime.Today);
            // Fetch all investments
            models model = new models();
            // Each call opens its own connection, so the two methods share no state beyond the
            // CompanyID member.
            string databasePath = models.GetDBpath();
            // As in the loan method, all results are materialised before this block disposes the
            // connection.
            using (var conn = new SQLiteConnection("Data Source=" + databasePath))
            {
                // Opened before the model queries, which take this connection as an argument.
                conn.Open();
                // The control's CompanyID member again selects which rows the model loads,
                // independently of the Companyid argument.
                int? NCompanyID = CompanyID;
                // Defaults to company 1 when CompanyID is null.
                int cid = NCompanyID ?? 1;
                // The type comparison is an exact, case-sensitive string match. Accounts typed
                // differently, even only in letter case, are left out of the result. The receipt
                // and payment totals that follow use the same window, joins and Convert.ToInt32
                // conversion as the loan method.
                var investments = model.FinancialList(conn, cid)
                    .Where(account => account.account_type == "Investment" && account.companyid == Companyid)

                    .ToList();

                // Step 2: Calculate total receipts for 'Investment' accounts after the end date up to today
                var investReceipts = model.ReceiptsListById(cid, conn)
                    .Join(model.FinancialList(conn, cid),
                          receipt => Convert.ToInt32(receipt.accountname),
                          account => account.account_id,
                          (receipt, account) => new { receipt, account })
                    .Where(a => a.account.account_type == "Investment" &&
                                a.receipt.date >= EndDate2.AddDays(1) &&
                                a.receipt.date <= today
                                &&a.account.companyid == Companyid&& 
                                  a.receipt.companyid == Companyid)
                    .GroupBy(a => a.account.account_id)
                    .Select(g => new
                    {
                        AccountId = g.Key,
                        TotalReceipts = g.Sum(r => r.receipt.amount_paid)
                    })
                    .ToList();

                // Step 3: Calculate total payments for these accounts after the end date up to today
                var investPayments = model.PaymentListById(cid, conn)
                                        .Join(model.FinancialList(conn, cid),
                                              payment => Convert.ToInt32(payment.account_id),
                                              account => account.account_id,
                                              (payment, account) => new { payment, account })
                                        .Where(a => a.account.account_type == "Investment" &&
                                                    a.payment.payment_date >= EndDate2.AddDays(1) &&
                                                            a.payment.payment_date <= today
                                                            && a.account.companyid == Companyid&&
                                                             a.payment.companyid == Companyid)
                                        .GroupBy(a => a.account.account_id)
                                        .Select(g => new
                                        {
                                            AccountId = g.Key,
                                            TotalPayments = g.Sum(p => p.payment.amount_paid)
                                        })
                                        .ToList();

                // Step 4: Combine the data
                var investSummary = investments
                    .GroupJoin(
                        investReceipts,
                        loan => loan.account_id,
                        receipt => receipt.AccountId,
                        (loan, receiptsGroup) => new { loan, receiptsGroup })
                    .SelectMany(
                        a => a.receiptsGroup.DefaultIfEmpty(), // Ensures all investments are included, even if they have no receipts
                        (a, receipt) => new { a, receipt })
                    .GroupJoin(
                        investPayments,
                        ar => ar.a.loan.account_id,
                        payment => payment.AccountId,
                        (ar, paymentsGroup) => new { ar, paymentsGroup })
                    .SelectMany(
                        a => a.paymentsGroup.DefaultIfEmpty(), // Ensures all investments are included, even without payments
                        (a, payment) => new CreditorDto
                        {
                            Name = a.ar.a.loan.account_name,
                            Description = a.ar.a.loan.account_type,
                            Value = (a.ar.receipt?.TotalReceipts ?? 0) - (payment?.TotalPayments ?? 0) // Handle null values with default zero
                        })
                    .ToList();

                // One CreditorDto per investment account of Companyid. Description carries the
                // account type, so it is always "Investment" here, and Value defaults each missing
                // total to zero.
                return investSummary;

            }

        }

    }
}
