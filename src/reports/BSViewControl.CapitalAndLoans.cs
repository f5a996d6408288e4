/*
 * Rebuilds balance-sheet figures for two account groups, capital accounts and loans and advances,
 * by winding each account's stored balance back to a chosen end date. Each method opens its own
 * SQLite connection and loads the account list, receipts and payments. It keeps only entries of
 * the wanted account type and company dated from the day after the end date through today, totals
 * them per account, and left-joins those totals onto the accounts. The two methods differ only in
 * the account type text and in which direction receipts and payments move the balance.
 */
using System.Data.SQLite;
using Velnerio.data;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Velnerio.reports
{
    public partial class BSViewControl : UserControl
    {
        /// <summary>
        /// Returns one CreditorDto per capital account of Companyid, with FirstAmt as the stored
        /// balance and Debits as that balance adjusted for activity dated after EndDate2.
        /// </summary>
        public List<CreditorDto> GetCapitalAcc(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // Read once so the receipt and payment windows both end on the same day, even if the
            // call runs across midnight.
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);
            var models = new models();
            string dbpath = models.GetDBpath();
            using (var connection = new SQLiteConnection($"Data Source={dbpath}"))
            {
                connection.Open();
                // Lists are loaded for the CompanyID property, or 1 when it is null, while the
                // filters below test the Companyid parameter, so only rows matching Companyid
                // survive.
                int comid = CompanyID ?? 1;
                var financelist = models.FinancialList(connection, comid);
                // The account type must match this text exactly, including case and spacing.
                var loans = financelist.Where(account => account.account_type == "Capital Accounts" && account.companyid == Companyid).ToList();
                var receiptsList = models.ReceiptsListById(comid, connection).ToList();
                // Receipts name their account in accountname, converted to int to match
                // account_id. The window runs from the day after EndDate2 through today inclusive,
                // so when EndDate2 is today or later no receipt qualifies.
                var receipts = receiptsList
                    .Join(financelist, receipt => Convert.ToInt32(receipt.accountname), account => account.account_id,
                          (receipt, account) => new { receipt, account })
                    .Where(a => a.account.account_type == "Capital Accounts" && a.receipt.date >= EndDate2.AddDays(1) && a.receipt.date <= today && a.account.companyid == Companyid && a.receipt.companyid == Companyid)
                    .GroupBy(a => a.account.account_id, a => a.receipt)
                    .Select(g => new { AccountId = g.Key, AmountPaidSum = g.Sum(r => r.amount_paid) }).ToList();

                var paymentsList = models.PaymentListById(comid, connection).ToList();
                // Same window and grouping as the receipts, but payments link to the account
                // through account_id.
                var payments = paymentsList
                    .Join(financelist, payment => Convert.ToInt32(payment.account_id), account => account.account_id,
                          (payment, account) => new { payment, account })
                    .Where(a => a.account.account_type == "Capital Accounts" && a.payment.payment_date >= EndDate2.AddDays(1) && a.payment.payment_date <= today && a.account.companyid == Companyid && a.payment.companyid == Companyid)
                    .GroupBy(a => a.account.account_id, a => a.payment)
                    .Select(g => new { AccountId = g.Key, AmountPaidSum = g.Sum(p => p.amount_paid) }).ToList();

                // Each GroupJoin plus SelectMany with DefaultIfEmpty is a left outer join. The
                // totals are already one per account, so every account yields exactly one row.
                // Accounts with no activity get a null total, which is treated as 0. Debits undoes
                // activity after the period: with balance 10,000, receipts 2,000 and payments 500,
                // Debits is 10,000 − 2,000 + 500 = 8,500.
                var result = loans
                    .GroupJoin(receipts, loan => loan.account_id, receipt => receipt.AccountId,
                               (loan, receiptsGroup) => new { loan, receiptsGroup })
                    .SelectMany(a => a.receiptsGroup.DefaultIfEmpty(), (a, receiptsSum) => new { a, receiptsSum })
                    .GroupJoin(payments, a => a.a.loan.account_id, payment => payment.AccountId,
                               (a, paymentsGroup) => new { a, paymentsGroup })
                    .SelectMany(a => a.paymentsGroup.DefaultIfEmpty(), (a, paymentsSum) => new CreditorDto
                    {
                        id = a.a.a.loan.account_id,
                        name = a.a.a.loan.account_name,
                        Type = a.a.a.loan.account_type,
                        CategoryName = a.a.a.loan.account_type,
                        FirstAmt = a.a.a.loan.balance,
                        Debits = a.a.a.loan.balance - (a.a.receiptsSum?.AmountPaidSum ?? 0) + (paymentsSum?.AmountPaidSum ?? 0)
                    }).ToList();

                // The using block disposes the connection when the method returns.
                return result;
            }
        }
        /// <summary>
        /// Same steps as GetCapitalAcc for the Loans &amp; Advances(Asset) type, with the direction
        /// of receipts and payments reversed.
        /// </summary>
        public List<CreditorDto> GetLoanandAdvances(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);
            var models = new models();
            string dbpath = models.GetDBpath();
            using (var connection = new SQLiteConnection($"Data Source={dbpath}"))
            {
                connection.Open();
                int comid = CompanyID ?? 1;
                var financelist = models.FinancialList(connection, comid);
                // Exact, case-sensitive match on the asset type text, which the receipt and
                // payment filters repeat.
                var loans = financelist.Where(account => account.account_type == "Loans & Advances(Asset)" && account.companyid == Companyid).ToList();
                var receiptsList = models.ReceiptsListById(comid, connection).ToList();
                var receipts = receiptsList
                    .Join(financelist, receipt => Convert.ToInt32(receipt.accountname), account => account.account_id,
                          (receipt, account) => new { receipt, account })
                    .Where(a => a.account.account_type == "Loans & Advances(Asset)" && a.receipt.date >= EndDate2.AddDays(1) && a.receipt.date <= today && a.account.companyid == Companyid && a.receipt.companyid == Companyid)
                    .GroupBy(a => a.account.account_id, a => a.receipt)
                    .Select(g => new { AccountId = g.Key, AmountPaidSum = g.Sum(r => r.amount_paid) }).ToList();

                var paymentsList = models.PaymentListById(comid, connection).ToList();
                var payments = paymentsList
                    .Join(financelist, payment => Convert.ToInt32(payment.account_id), account => account.account_id,
                          (payment, account) => new { payment, account })
                    .Where(a => a.account.account_type == "Loans & Advances(Asset)" && a.payment.payment_date >= EndDate2.AddDays(1) && a.payment.payment_date <= today && a.account.companyid == Companyid && a.payment.companyid == Companyid)
                    .GroupBy(a => a.account.account_id, a => a.payment)
                    .Select(g => new { AccountId = g.Key, AmountPaidSum = g.Sum(p => p.amount_paid) }).ToList();

                // Here payments are subtracted and receipts added back: balance 10,000, payments
                // 500 and receipts 2,000 give 10,000 − 500 + 2,000 = 11,500.
                var result = loans
                    .GroupJoin(receipts, loan => loan.account_id, receipt => receipt.AccountId,
                               (loan, receiptsGroup) => new { loan, receiptsGroup })
                    .SelectMany(a => a.receiptsGroup.DefaultIfEmpty(), (a, receiptsSum) => new { a, receiptsSum })
                    .GroupJoin(payments, a => a.a.loan.account_id, payment => payment.AccountId,
                               (a, paymentsGroup) => new { a, paymentsGroup })
                    .SelectMany(a => a.paymentsGroup.DefaultIfEmpty(), (a, paymentsSum) => new CreditorDto
                    {
                        id = a.a.a.loan.account_id,
                        name = a.a.a.loan.account_name,
                        Type = a.a.a.loan.account_type,
                        CategoryName = a.a.a.loan.account_type,
                        FirstAmt = a.a.a.loan.balance,
                        Debits = a.a.a.loan.balance - (paymentsSum?.AmountPaidSum ?? 0) + (a.a.receiptsSum?.AmountPaidSum ?? 0)
                    }).ToList();

                return result;
            }
        }

    }
}
