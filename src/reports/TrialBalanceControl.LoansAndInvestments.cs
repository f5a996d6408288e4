/*
 * Builds the loan-liability and investment rows of the trial balance from accounts, receipts and
 * payments stored in SQLite. Both methods follow the same path: open a connection, pick accounts
 * of one account_type for a company, total the receipts and payments dated after EndDate2 up to
 * today for each account, then left-join those totals back onto the accounts. The CompanyID member
 * of the partial class decides which lists are fetched, while the Companyid argument decides which
 * rows are kept. Each call opens and disposes its own connection, so the methods can run in any
 * order.
 */
using Velnerio.data;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;

namespace Velnerio.reports
{
    public partial class TrialBalanceControl : UserControl
    {
        /// <summary>
        /// Returns one CreditorDto for each account whose account_type is exactly
        /// "Loan(Liability)", with OutstandingAmount = balance - later receipts + later payments.
        /// Only movements dated strictly after EndDate2 and on or before today count, so if
        /// EndDate2 is today or later, every amount equals the stored balance. Example: a balance
        /// of 10000, receipts of 1500 and 500, and one payment of 300 give 10000 - 2000 + 300 =
        /// 8300. Totals are grouped per account before the left joins, so the joins never multiply
        /// an account's row.
        /// </summary>
        public List<CreditorDto> GetLoanLiabilities(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // Get the current date
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);

            models m = new models();
            string dbPath = models.GetDBpath();
            // The using block closes the connection when the method returns or throws.
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + dbPath))
            {
                // The connection is opened before any list call because each model method below is
                // handed this connection to query with.
                con.Open();

                // When CompanyID is null, the lists are fetched for company 1. Rows are then kept
                // only if their companyid equals the Companyid argument. Receipts and payments
                // reach their accounts through Convert.ToInt32, so an accountname or account_id
                // that is not an integer throws and ends the whole call.
                int initialCompanyId = CompanyID ?? 1;

                // Get loan accounts
                var loanAccounts = m.FinancialList(con, initialCompanyId)
                                    .Where(account => account.account_type == "Loan(Liability)" && account.companyid == Companyid)
                                    .ToList();

                // Get receipts for loans filtered by date range and company ID
                var receiptsForLoans = m.ReceiptsListById(initialCompanyId, con)
                                         .Join(m.FinancialList(con, initialCompanyId),
                                               receipt => Convert.ToInt32(receipt.accountname),
                                               account => account.account_id,
                                               (receipt, account) => new { receipt, account })
                                         .Where(a => a.account.account_type == "Loan(Liability)" &&
                                                     a.receipt.date > EndDate2 && a.receipt.date <= today &&
                                                     a.account.companyid == Companyid &&
                                                     a.receipt.companyid == Companyid)
                                         .GroupBy(a => a.account.account_id)
                                         .Select(g => new { AccountId = g.Key, ReceiptAmount = g.Sum(r => r.receipt.amount_paid) })
                                         .ToList();

                // Get payments for loans filtered by date range and company ID
                var paymentsForLoans = m.PaymentListById(initialCompanyId, con)
                                          .Join(m.FinancialList(con, initialCompanyId),
                                                payment => Convert.ToInt32(payment.account_id),
                                                account => account.account_id,
                                                (payment, account) => new { payment, account })
                                          .Where(a => a.account.account_type == "Loan(Liability)" &&
                                                      a.payment.payment_date > EndDate2 && a.payment.payment_date <= today &&
                                                      a.account.companyid == Companyid &&
                                                      a.payment.companyid == Companyid)
                                          .GroupBy(a => a.account.account_id)
                                          .Select(g => new { AccountId = g.Key, PaymentAmount = g.Sum(p => p.payment.amount_paid) })
                                          .ToList();

                // Combine the results to determine positive and negative balances
                var balances = loanAccounts
                                .GroupJoin(receiptsForLoans, loan => loan.account_id, receipt => receipt.AccountId,
                                           (loan, receiptsGroup) => new { loan, receiptsGroup })
                                .SelectMany(a => a.receiptsGroup.DefaultIfEmpty(), (a, rg) => new { a, rg })
                                .GroupJoin(paymentsForLoans, a => a.a.loan.account_id, payment => payment.AccountId,
                                           (a, paymentsGroup) => new { a, paymentsGroup })
                                .SelectMany(a => a.paymentsGroup.DefaultIfEmpty(), (a, pg) => new CreditorDto
                                {
                                    accountId = a.a.a.loan.account_id,
                                    AccountName = a.a.a.loan.account_name,
                                    AccountType = a.a.a.loan.account_type,
                                    OutstandingAmount = a.a.a.loan.balance - (a.a.rg?.ReceiptAmount ?? 0) + (pg?.PaymentAmount ?? 0)
                                }).ToList();

                // Every query has already been run by ToList, so the list is complete before the
                // connection is disposed. Accounts with no later receipts or payments still
                // appear, because the ?? 0 defaults leave them at their balance.
                return balances;
            }
        }
        /// <summary>
        /// Same computation as GetLoanLiabilities, applied to accounts whose account_type is
        /// exactly "Investment". The variables keep their loan names but hold investment data.
        /// Example: a balance of 5000, a later receipt of 1200 and no later payments give 5000 -
        /// 1200 + 0 = 3800.
        /// </summary>
        public List<CreditorDto> GetInvestments(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // Get the current date
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);

            models m = new models();
            string dbPath = models.GetDBpath();
            // This connection is separate from the one in the loan query and is closed when the
            // using block ends.
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + dbPath))
            {
                con.Open();

                // As in the loan query, a null CompanyID falls back to company 1 for fetching, and
                // Companyid then filters the rows.
                int initialCompanyId = CompanyID ?? 1;

                // Get investment accounts
                var loanAccounts = m.FinancialList(con, initialCompanyId)
                                    .Where(account => account.account_type == "Investment" && account.companyid == Companyid)
                                    .ToList();

                // Get receipts for investments filtered by date range and company ID
                var receiptsForLoans = m.ReceiptsListById(initialCompanyId, con)
                                         .Join(m.FinancialList(con, initialCompanyId),
                                               receipt => Convert.ToInt32(receipt.accountname),
                                               account => account.account_id,
                                               (receipt, account) => new { receipt, account })
                                         .Where(a => a.account.account_type == "Investment" &&
                                                     a.receipt.date > EndDate2 && a.receipt.date <= today &&
                                                     a.account.companyid == Companyid &&
                                                     a.receipt.companyid == Companyid)
                                         .GroupBy(a => a.account.account_id)
                                         .Select(g => new { AccountId = g.Key, ReceiptAmount = g.Sum(r => r.receipt.amount_paid) })
                                         .ToList();

                // Get payments for investments filtered by date range and company ID
                var paymentsForLoans = m.PaymentListById(initialCompanyId, con)
                                          .Join(m.FinancialList(con, initialCompanyId),
                                                payment => Convert.ToInt32(payment.account_id),
                                                account => account.account_id,
                                                (payment, account) => new { payment, account })
                                          .Where(a => a.account.account_type == "Investment" &&
                                                      a.payment.payment_date > EndDate2 && a.payment.payment_date <= today &&
                                                      a.account.companyid == Companyid &&
                                                      a.payment.companyid == Companyid)
                                          .GroupBy(a => a.account.account_id)
                                          .Select(g => new { AccountId = g.Key, PaymentAmount = g.Sum(p => p.payment.amount_paid) })
                                          .ToList();

                // Combine the results to determine positive and negative balances
                var balances = loanAccounts
                                .GroupJoin(receiptsForLoans, loan => loan.account_id, receipt => receipt.AccountId,
                                           (loan, receiptsGroup) => new { loan, receiptsGroup })
                                .SelectMany(a => a.receiptsGroup.DefaultIfEmpty(), (a, rg) => new { a, rg })
                                .GroupJoin(paymentsForLoans, a => a.a.loan.account_id, payment => payment.AccountId,
                                           (a, paymentsGroup) => new { a, paymentsGroup })
                                .SelectMany(a => a.paymentsGroup.DefaultIfEmpty(), (a, pg) => new CreditorDto
                                {
                                    accountId = a.a.a.loan.account_id,
                                    AccountName = a.a.a.loan.account_name,
                                    AccountType = a.a.a.loan.account_type,
                                    OutstandingAmount = a.a.a.loan.balance - (a.a.rg?.ReceiptAmount ?? 0) + (pg?.PaymentAmount ?? 0)
                                }).ToList();

                // If no investment accounts match Companyid, the list is empty rather than null.
                return balances;
            }
        }

    }
}
