/*
 * Builds trial-balance rows for two kinds of account: those typed "Deposits(Assets)" and those
 * typed "Fixed Assets". Each method opens its own SQLite connection at the path that models gives
 * and loads that type's accounts. It then sums receipts and payments per account, counting only
 * those dated after the report end date and up to today. Those sums are left-joined onto the
 * accounts to make one CreditorDto per account. Apart from the account-type string, the two
 * methods run the same steps and share only the control's CompanyID member.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Text;
using FontAwesome.Sharp;
using System.Windows.Markup;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using Tabula;
using Tabula.Detectors;
using Tabula.Extractors;
using UglyToad.PdfPig.DocumentLayoutAnalysis.PageSegmenter;
using UglyToad.PdfPig.Core;
using Velnerio.data;
namespace Velnerio.reports
{
    public partial class TrialBalanceControl : UserControl
    {
        /// <summary>
        /// Returns one row per deposit account, adjusting its stored balance by activity from the
        /// day after EndDate2 through today, both ends inclusive. For example, with EndDate2 on 31
        /// March and today 10 April, only records dated 1 to 10 April count.
        /// </summary>
        public List<CreditorDto> GetDepositsAssets(DateOnly StartDate1,DateOnly EndDate2,int Companyid )
        {          
           
            // Today's date is the upper bound of the window, while the parameter EndDate2 only
            // sets the lower bound.
            DateOnly EndDate = DateOnly.FromDateTime(DateTime.Today);
            models models = new models();
            var databasepath = models.GetDBpath();

            using (var connection = new SQLiteConnection("Data Source=" + databasepath))
            {
                connection.Open();

                // The loading calls use CompanyID, or 1 when it is null. Rows are then filtered
                // again against the Companyid parameter.
                int company = CompanyID ?? 1;

                // The join key is the account's account_id. Each receipt's accountname is
                // converted to an int to match it.
                var loans = models.FinancialList(connection, company)
        .Where(account => account.account_type == "Deposits(Assets)" && account.companyid == Companyid).ToList();

                // Fetch receipts grouped by loan account to sum up the amounts
                var receipts = models.ReceiptsListById(company, connection)
        .Join(models.FinancialList(connection, company),
            receipt => Convert.ToInt32(receipt.accountname),
            account => account.account_id,
            (receipt, account) => new { receipt, account })
        .Where(a => a.account.account_type == "Deposits(Assets)" &&
             a.receipt.date >= EndDate2.AddDays(1) && a.receipt.date <= EndDate && a.account.companyid == Companyid&& a.receipt.companyid== Companyid)
        .GroupBy(a => a.account.account_id, a => a.receipt)
        .Select(g => new { AccountId = g.Key, AmountPaid = g.Sum(r => r.amount_paid) })
        .ToList();
                // Grouping leaves at most one summed entry per account id. This is what keeps the
                // later left joins to one row per account.
                var payments = models.PaymentListById(company, connection)
            .Join(models.FinancialList(connection, company),
            payment => Convert.ToInt32(payment.account_id),
            account => account.account_id,
            (payment, account) => new { payment, account })
            .Where(a => a.account.account_type == "Deposits(Assets)" &&
             a.payment.payment_date >= EndDate2.AddDays(1) && a.payment.payment_date <= EndDate && a.account.companyid == Companyid && a.payment.companyid == Companyid)
             .GroupBy(a => a.account.account_id, a => a.payment)
             .Select(g => new { AccountId = g.Key, AmountPaid = g.Sum(p => p.amount_paid) })
             .ToList();

                // Each GroupJoin/SelectMany pair acts as a left join. An account with no receipts
                // or payments gets null there, which counts as zero. With balance 1000, payments
                // 200 and receipts 50, OutstandingAmount is 1000 - 200 + 50 = 850 and
                // CurrentBalance is 200 - 50 - 1000 = -850. CurrentBalance is always the negative
                // of OutstandingAmount.
                var loanDetails = loans
        .GroupJoin(receipts, loan => loan.account_id, receipt => receipt.AccountId, (loan, receiptsGroup) => new { loan, receiptsGroup })
        .SelectMany(a => a.receiptsGroup.DefaultIfEmpty(), (a, rg) => new { a.loan, rg })
        .GroupJoin(payments, a => a.loan.account_id, payment => payment.AccountId, (a, paymentsGroup) => new { a.loan, a.rg, paymentsGroup })
        .SelectMany(a => a.paymentsGroup.DefaultIfEmpty(), (a, pg) => new CreditorDto
        {
            AccountName = Convert.ToString(a.loan.account_name),
            AccountNumber = a.loan.account_id.ToString(),
            OpeningBalance = a.loan.balance,
            OutstandingAmount = a.loan.balance - (pg != null ? pg.AmountPaid : 0.0m) + (a.rg != null ? a.rg.AmountPaid : 0.0m),
            CurrentBalance = (pg != null ? pg.AmountPaid : 0.0m) - (a.rg != null ? a.rg.AmountPaid : 0.0m) - a.loan.balance,

        })
        .ToList();               
            // The list is empty when the company has no account of this type.
            return loanDetails;
            }
            
        }
        /// <summary>
        /// Works like GetDepositsAssets, with accounts typed "Fixed Assets". Activity dated from
        /// the day after EndDate2 through today adjusts each stored balance.
        /// </summary>
        public List<CreditorDto> GetFixedAssets(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // Here too, today closes the window and EndDate2 only opens it.
            DateOnly EndDate = DateOnly.FromDateTime(DateTime.Today);
            models models = new models();
            var databasepath = models.GetDBpath();

            using (var connection = new SQLiteConnection("Data Source=" + databasepath))
            {
                connection.Open();

                // CompanyID, falling back to 1, drives the loading calls. The Companyid parameter
                // drives the filters.
                int company = CompanyID ?? 1;

                var loans = models.FinancialList(connection, company)
        .Where(account => account.account_type == "Fixed Assets" && account.companyid == Companyid).ToList();

                // Fetch receipts grouped by loan account to sum up the amounts
                var receipts = models.ReceiptsListById(company, connection)
        .Join(models.FinancialList(connection, company),
            receipt => Convert.ToInt32(receipt.accountname),
            account => account.account_id,
            (receipt, account) => new { receipt, account })
        .Where(a => a.account.account_type == "Fixed Assets" &&
             a.receipt.date >= EndDate2.AddDays(1) && a.receipt.date <= EndDate && a.account.companyid == Companyid && a.receipt.companyid == Companyid)
        .GroupBy(a => a.account.account_id, a => a.receipt)
        .Select(g => new { AccountId = g.Key, AmountPaid = g.Sum(r => r.amount_paid) })
        .ToList();
                // Payments are matched to accounts by converting payment.account_id to an int.
                // They are summed per account so each id appears at most once.
                var payments = models.PaymentListById(company, connection)
            .Join(models.FinancialList(connection, company),
            payment => Convert.ToInt32(payment.account_id),
            account => account.account_id,
            (payment, account) => new { payment, account })
            .Where(a => a.account.account_type == "Fixed Assets" &&
             a.payment.payment_date >= EndDate2.AddDays(1) && a.payment.payment_date <= EndDate && a.account.companyid == Companyid && a.payment.companyid == Companyid)
             .GroupBy(a => a.account.account_id, a => a.payment)
             .Select(g => new { AccountId = g.Key, AmountPaid = g.Sum(p => p.amount_paid) })
             .ToList();

                // An account with neither receipts nor payments keeps OutstandingAmount equal to
                // its balance and CurrentBalance equal to its negation. For example, a balance of
                // 500 gives 500 and -500.
                var loanDetails = loans
        .GroupJoin(receipts, loan => loan.account_id, receipt => receipt.AccountId, (loan, receiptsGroup) => new { loan, receiptsGroup })
        .SelectMany(a => a.receiptsGroup.DefaultIfEmpty(), (a, rg) => new { a.loan, rg })
        .GroupJoin(payments, a => a.loan.account_id, payment => payment.AccountId, (a, paymentsGroup) => new { a.loan, a.rg, paymentsGroup })
        .SelectMany(a => a.paymentsGroup.DefaultIfEmpty(), (a, pg) => new CreditorDto
        {
            AccountName = Convert.ToString(a.loan.account_name),
            AccountNumber = a.loan.account_id.ToString(),
            OpeningBalance = a.loan.balance,
            OutstandingAmount = a.loan.balance - (pg != null ? pg.AmountPaid : 0.0m) + (a.rg != null ? a.rg.AmountPaid : 0.0m),
            CurrentBalance = (pg != null ? pg.AmountPaid : 0.0m) - (a.rg != null ? a.rg.AmountPaid : 0.0m) - a.loan.balance
        })
        .ToList();

            // One row is returned for each fixed-asset account that passed the company filter.
            return loanDetails;
            }

        }
    }
}
