/*
 * Builds balance-sheet rows for two asset groups, deposit accounts and fixed-asset accounts, each
 * as a list of CreditorDto with an account name, an adjusted balance and a payment total. Each
 * method opens its own SQLite connection, loads accounts, receipts and payments through models,
 * and keeps only rows of its account type and the requested company. Receipts and payments dated
 * from the day after EndDate2 through today are summed per account, then left-joined onto the
 * accounts so that an account with no such activity still yields a row. The two methods differ
 * only in the account type string they match.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;

using Velnerio.data;


namespace Velnerio.reports
{
    public partial class BSViewControl : UserControl
    {
        //Deposits 
        public List<CreditorDto> GetDepositsAssets(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // Upper bound of the activity window, so entries dated after today are left out.
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);

            models model = new models();
            string DBpath = models.GetDBpath();
            // The connection lives only for this call; every query is materialised with ToList
            // before the using block disposes it.
            using (var connection = new SQLiteConnection($"Data Source={DBpath}"))
            {
                connection.Open();
                // Lists are loaded with CompanyID, falling back to 1 when it is null, and then
                // filtered again by the Companyid argument, so a row must pass both.
                int id = CompanyID ?? 1;
                var DepositsAssetsAccounts = model.FinancialList(connection, id)
                    .Where(account => account.account_type == "Deposits(Assets)" && account.companyid == Companyid)
                    .ToList();
                // Receipts hold the account id in accountname, which is converted to an int to
                // match account_id. Only receipts from EndDate2 plus one day through today count,
                // and they are reduced to one total per account.
                var receiptsAmounts = model.ReceiptsListById(id, connection)
                    .Join(model.FinancialList(connection, id),
                        receipt => Convert.ToInt32(receipt.accountname),
                        account => account.account_id,
                        (receipt, account) => new { receipt, account })
                    .Where(a => a.account.account_type == "Deposits(Assets)" && a.receipt.date >= EndDate2.AddDays(1) && a.receipt.date <= today && a.account.companyid == Companyid && a.receipt.companyid == Companyid)
                    .GroupBy(a => a.account.account_id, a => a.receipt)
                    .Select(g => new { AccountId = g.Key, TotalReceiptsAmount = g.Sum(r => r.amount_paid) })
                    .ToList();
                // Same window and per-account grouping as the receipts, but payments link through
                // their own account_id.
                var paymentAmounts = model.PaymentListById(id, connection)
                    .Join(model.FinancialList(connection, id),
                        payment => Convert.ToInt32(payment.account_id),
                        account => account.account_id,
                        (payment, account) => new { payment, account })
                    .Where(a => a.account.account_type == "Deposits(Assets)" && a.payment.payment_date >= EndDate2.AddDays(1) && a.payment.payment_date <= today && a.account.companyid == Companyid && a.payment.companyid == Companyid)
                    .GroupBy(a => a.account.account_id, a => a.payment)
                    .Select(g => new { AccountId = g.Key, TotalPaymentAmount = g.Sum(p => p.amount_paid) })
                    .ToList();
                // Each GroupJoin followed by DefaultIfEmpty acts as a left join: a missing total
                // is null and counts as zero. The total lists have one entry per account id, so
                // each account entry yields one row. Example: balance 1000, later payments 300 and
                // later receipts 50 give OutstandingAmount 750 and Amount 300.
                var incomeStatement = DepositsAssetsAccounts
                .GroupJoin(receiptsAmounts, loan => loan.account_id, receipt => receipt.AccountId, (loan, receiptsGroup) => new { loan, receiptsGroup })
                .SelectMany(a => a.receiptsGroup.DefaultIfEmpty(), (a, rg) => new { a.loan, rg })
                .GroupJoin(paymentAmounts, payment => payment.loan.account_id, payment => payment.AccountId, (a, paymentsGroup) => new { a.loan, a.rg, paymentsGroup })
                .SelectMany(a => a.paymentsGroup.DefaultIfEmpty(), (a, pg) => new CreditorDto
                {
                    AccountName = a.loan.account_name,
                    OutstandingAmount = a.loan.balance - (pg?.TotalPaymentAmount ?? 0) + (a.rg?.TotalReceiptsAmount ?? 0),
                    Amount = (decimal)(pg != null ? pg.TotalPaymentAmount : 0)
                })
                .ToList();
                // Rows come back in the order FinancialList returned the matching accounts.
                return incomeStatement;
            }
        }

        //Fixed Assets=============================================
        public List<CreditorDto> GetFixedAssets(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {

            // Same window end as the deposits query: activity after EndDate2 up to and including
            // today.
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);
            models model = new models();
            String DBpath = models.GetDBpath();
            using (var connection = new SQLiteConnection($"Data Source={DBpath}"))
            {
                connection.Open();
                // CompanyID chooses which rows are loaded; Companyid filters them afterwards.
                int id = CompanyID ?? 1;
                var FixedAssetsAccounts = model.FinancialList(connection, id)
                    .Where(account => account.account_type == "Fixed Assets" && account.companyid == Companyid)
                    .ToList();
                // Receipt totals for fixed-asset accounts, matched through the account id held in
                // accountname.
                var receiptsAmounts = model.ReceiptsListById(id, connection)
                    .Join(model.FinancialList(connection, id),
                        receipt => Convert.ToInt32(receipt.accountname),
                        account => account.account_id,
                        (receipt, account) => new { receipt, account })
                    .Where(a => a.account.account_type == "Fixed Assets"
                            && a.receipt.date >= EndDate2.AddDays(1) && a.receipt.date <= today
                            && a.account.companyid == Companyid && a.receipt.companyid == Companyid)
                    .GroupBy(a => a.account.account_id, a => a.receipt)
                    .Select(g => new { AccountId = g.Key, TotalReceiptsAmount = g.Sum(r => r.amount_paid) })
                    .ToList();
                // Payment totals per fixed-asset account over the same window.
                var paymentAmounts = model.PaymentListById(id, connection)
                    .Join(model.FinancialList(connection, id),
                        payment => Convert.ToInt32(payment.account_id),
                        account => account.account_id,
                        (payment, account) => new { payment, account })
                    .Where(a => a.account.account_type == "Fixed Assets"
                            && a.payment.payment_date >= EndDate2.AddDays(1) && a.payment.payment_date <= today
                            && a.account.companyid == Companyid && a.payment.companyid == Companyid)
                    .GroupBy(a => a.account.account_id, a => a.payment)
                    .Select(g => new { AccountId = g.Key, TotalPaymentAmount = g.Sum(p => p.amount_paid) })
                    .ToList();

                // Left join as in the deposits query; OutstandingAmount is the balance minus later
                // payments plus later receipts, and Amount is the payment total or 0.
                var incomeStatement = FixedAssetsAccounts
                .GroupJoin(receiptsAmounts, loan => loan.account_id, receipt => receipt.AccountId, (loan, receiptsGroup) => new { loan, receiptsGroup })
                .SelectMany(a => a.receiptsGroup.DefaultIfEmpty(), (a, rg) => new { a.loan, rg })
                .GroupJoin(paymentAmounts, a => a.loan.account_id, payment => payment.AccountId, (a, paymentsGroup) => new { a.loan, a.rg, paymentsGroup })
                .SelectMany(a => a.paymentsGroup.DefaultIfEmpty(), (a, pg) => new CreditorDto
                {
                    AccountName = a.loan.account_name,
                    OutstandingAmount = a.loan.balance - (pg?.TotalPaymentAmount ?? 0) + (a.rg?.TotalReceiptsAmount ?? 0),
                    Amount = (decimal)(pg != null ? pg.TotalPaymentAmount : 0)
                })
                .ToList();
                return incomeStatement;
            }
        }
    }
}
