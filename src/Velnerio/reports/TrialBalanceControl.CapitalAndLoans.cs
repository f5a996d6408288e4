/*
 * Builds trial-balance rows for two groups of accounts, capital accounts and loans and advances
 * (asset), as lists of CreditorDto read from the SQLite database. Both methods follow the same
 * path. They open a connection and load one company's accounts of one type. They sum receipts and
 * payments per account, counting only entries dated from the day after EndDate2 through today.
 * Those sums are left-joined onto every account of the type, and the stored balance is shifted by
 * them to give the outstanding figure, in opposite directions for the two groups. Each call opens
 * and disposes its own connection, and the only state the methods share is the CompanyID property.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using Guna.UI2.WinForms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System.Data.SQLite;
using ZXing;
using DataTable = System.Data.DataTable;

namespace Velnerio.reports
{
    public partial class TrialBalanceControl : UserControl
    {
        /// <summary>
        /// Returns one CreditorDto per capital account of Companyid. OutstandingAmount is balance
        /// minus later receipts plus later payments, so a balance of 1000 with receipts of 200 and
        /// payments of 50 gives 850.
        /// </summary>
        public List<CreditorDto> GetCapitalAcc(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);
          
           
            models model = new models();

            string dbpath = models.GetDBpath();

            using (SQLiteConnection conn = new SQLiteConnection($"Data Source={dbpath}"))
            {
                conn.Open();
                // A null CompanyID falls back to 1. This id chooses which rows the model loads,
                // while the Companyid argument filters those rows below.
                int id = CompanyID??1;
                // Every account of this type for Companyid is kept, including accounts with no
                // later movements.
                var LoanList = model.FinancialList(conn, id).Where(account => account.account_type == "Capital Accounts" && account.companyid==Companyid).ToList();
                // Convert.ToInt32 turns the account id that receipt.accountname holds as text into
                // an int, and a non-numeric value throws FormatException. The window starts at
                // EndDate2 + 1, so an entry dated on EndDate2 itself is not part of the
                // adjustment. Grouping leaves at most one sum per account.
                var ReceiptsList = model.ReceiptsListById(id, conn)
                     .Join(model.FinancialList(conn, id),
                           receipt => Convert.ToInt32(receipt.accountname),
                           account => account.account_id,
                           (receipt, account) => new { receipt, account })
                     .Where(a => a.account.account_type == "Capital Accounts" &&  a.receipt.date >= EndDate2.AddDays(1) && a.receipt.date <= today &&  a.account.companyid == Companyid && a.receipt.companyid == Companyid)
                     .GroupBy(a => a.account.account_id, a => a.receipt)
                     .Select(g => new
                     {
                         AccountId = g.Key,
                         PaymentSum = g.Sum(r => r.amount_paid)
                     })
                     .ToList();


                // This has the same shape as the receipts query, keyed on payment.account_id and
                // filtered on payment_date over the same window.
                var paymentsList = model.PaymentListById(id, conn)
                     .Join(model.FinancialList(conn, id),
                           payment => Convert.ToInt32(payment.account_id),
                           account => account.account_id,
                           (payment, account) => new { payment, account })
                     .Where(a => a.account.account_type == "Capital Accounts" &&  a.payment.payment_date >= EndDate2.AddDays(1) && a.payment.payment_date <= today && a.account.companyid == Companyid && a.payment.companyid == Companyid)
                     .GroupBy(a => a.account.account_id, a => a.payment)
                     .Select(g => new
                     {
                         AccountId = g.Key,
                         PaymentSum = g.Sum(p => p.amount_paid)
                     })
                     .ToList();

                // Each GroupJoin followed by DefaultIfEmpty works as a left outer join, and a
                // missing sum becomes 0 through ??. Because each sum list holds at most one entry
                // per account id, each account yields one row. Sign is "(-)" only for a balance
                // below zero, so a zero balance shows "(+)".
                var combinedResult = LoanList
                             .GroupJoin(ReceiptsList,
                                        loan => loan.account_id,
                                        receipt => receipt.AccountId,
                                        (loan, receiptsGroup) => new { loan, receiptsGroup })
                             .SelectMany(a => a.receiptsGroup.DefaultIfEmpty(), (a, rg) => new { a, rg })
                             .GroupJoin(paymentsList,
                                        a => a.a.loan.account_id,
                                        payment => payment.AccountId,
                                        (a, paymentsGroup) => new { a, paymentsGroup })
                             .SelectMany(a => a.paymentsGroup.DefaultIfEmpty(),
                                        (a, pg) => new CreditorDto
                                        {
                                            AccountName = a.a.a.loan.account_name,
                                            OpeningBalance = a.a.a.loan.balance,
                                            OutstandingAmount = a.a.a.loan.balance - (a.a.rg?.PaymentSum ?? 0) + (pg?.PaymentSum ?? 0),
                                            Sign = a.a.a.loan.balance < 0 ?"(-)":"(+)", 
                                            ReceiptSum = a.a.rg?.PaymentSum ?? 0,
                                            PaymentSum = pg?.PaymentSum ?? 0
                                        })
                             .ToList();






                // The ToList above has already run the query, so the result stays usable after the
                // using block disposes the connection.
                return combinedResult;

            }

          
        }



        /// <summary>
        /// Mirrors GetCapitalAcc for "Loans &amp; Advances(Asset)" accounts, with the adjustment
        /// reversed: OutstandingAmount is balance minus later payments plus later receipts. A
        /// balance of 1000 with receipts of 200 and payments of 50 gives 1150.
        /// </summary>
        public List<CreditorDto> GetLoanandAdvances(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);


            models model = new models();

            string dbpath = models.GetDBpath();

            using (SQLiteConnection conn = new SQLiteConnection($"Data Source={dbpath}"))
            {
                conn.Open();
                // As in GetCapitalAcc, a null CompanyID means the rows are loaded with id 1.
                int id = CompanyID ?? 1;
                // The account type string must match the stored account_type exactly, or the
                // account is left out of the report.
                var LoanList = model.FinancialList(conn, id).Where(account => account.account_type == "Loans & Advances(Asset)" && account.companyid == Companyid).ToList();

                // Receipts dated from the day after EndDate2 through today are summed per account.
                // Both the account's and the receipt's companyid must equal Companyid.
                var ReceiptsList = model.ReceiptsListById(id, conn)
                    .Join(model.FinancialList(conn, id),
                          receipt => Convert.ToInt32(receipt.accountname),
                          account => account.account_id,
                          (receipt, account) => new { receipt, account })
                    .Where(a =>
                        a.account.account_type == "Loans & Advances(Asset)" &&
                        a.receipt.date >= EndDate2.AddDays(1) &&
                        a.receipt.date <= today &&
                        a.account.companyid == Companyid &&
                        a.receipt.companyid == Companyid
                    )
                    .GroupBy(a => a.account.account_id, a => a.receipt)
                    .Select(g => new
                    {
                        AccountId = g.Key,
                        PaymentSum = g.Sum(r => r.amount_paid)
                    })
                    .ToList();


                // Payments go through the same window and company checks. A non-numeric
                // payment.account_id makes Convert.ToInt32 throw.
                var paymentsList = model.PaymentListById(id, conn)
                     .Join(model.FinancialList(conn, id),
                           payment => Convert.ToInt32(payment.account_id),
                           account => account.account_id,
                           (payment, account) => new { payment, account })
                     .Where(a => a.account.account_type == "Loans & Advances(Asset)" &&  a.payment.payment_date >= EndDate2.AddDays(1) && a.payment.payment_date <= today && a.account.companyid == Companyid && a.payment.companyid == Companyid)
                     .GroupBy(a => a.account.account_id, a => a.payment)
                     .Select(g => new
                     {
                         AccountId = g.Key,
                         PaymentSum = g.Sum(p => p.amount_paid)
                     })
                     .ToList();

                // The left joins keep one row per loan account, and a missing receipt or payment
                // sum counts as 0.
                var combinedResult = LoanList
                             .GroupJoin(ReceiptsList,
                                        loan => loan.account_id,
                                        receipt => receipt.AccountId,
                                        (loan, receiptsGroup) => new { loan, receiptsGroup })
                             .SelectMany(a => a.receiptsGroup.DefaultIfEmpty(), (a, rg) => new { a, rg })
                             .GroupJoin(paymentsList,
                                        a => a.a.loan.account_id,
                                        payment => payment.AccountId,
                                        (a, paymentsGroup) => new { a, paymentsGroup })
                             .SelectMany(a => a.paymentsGroup.DefaultIfEmpty(),
                                        (a, pg) => new CreditorDto
                                        {
                                            AccountName = a.a.a.loan.account_name,
                                            OpeningBalance = a.a.a.loan.balance,
                                            OutstandingAmount = a.a.a.loan.balance - (pg?.PaymentSum ?? 0) + (a.a.rg?.PaymentSum ?? 0),
                                            Sign = a.a.a.loan.balance < 0 ? "(-)" : "(+)",
                                            ReceiptSum = a.a.rg?.PaymentSum ?? 0,
                                            PaymentSum = pg?.PaymentSum ?? 0
                                        })
                             .ToList();






                // The list was materialized before the connection is disposed, so callers can
                // enumerate it freely.
                return combinedResult;

            }


        }

    }
}
