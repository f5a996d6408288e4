using Velnerio.data;
using Guna.UI2.WinForms.Suite;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;

namespace Velnerio.reports
{
    public partial class BSViewControl : UserControl
    {
        /// <summary>
        /// Builds current-liability rows for Companyid. It combines the accounts with the TDS,
        /// payments and receipts dated from the day after EndDate2 through today.
        /// </summary>
        public List<CreditorDto> GetCurrentLiabilities(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // The date window runs from EndDate2 plus one day to today, inclusive. If EndDate2 is
            // today or later, the window is empty.
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);
            var db = new models();
            string path = models.GetDBpath();

            using (var connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                // The lists are loaded for CompanyID, falling back to 1, and then filtered by the
                // Companyid parameter. If the two differ, no rows survive.
                int id = CompanyID ?? 1;
                var Liabilites = db.FinancialList(connection, id)
                    .Where(account => account.account_type == "Current Liabilities" && account.companyid == Companyid)
                    .ToList();

                // Only the "TDS Deduction" and "TDS from Expense" types count. Amounts are summed
                // per account_id.
                var tdsGrouped = db.TdsTransactionListById(connection, id)
                    .Where(tds => tds.TransactionDate >= EndDate2.AddDays(1) &&
                                  tds.TransactionDate <= today &&
                                  tds.companyid == Companyid &&
                                  (tds.TransactionType == "TDS Deduction" || tds.TransactionType == "TDS from Expense"))
                    .GroupBy(tds => tds.account_id)
                    .Select(g => new
                    {
                        AccountId = g.Key,
                        Amount = g.Sum(t => t.Amount)
                    })
                    .ToList();

                // payment.account_id is converted to match account_id. A non-numeric value throws
                // FormatException and ends the method.
                var paymentsGrouped = (from payment in db.PaymentListById(id, connection)
                                       join account in db.FinancialList(connection, id)
                                           on Convert.ToInt32(payment.account_id) equals account.account_id
                                       where account.account_type == "Current Liabilities" &&
                                             payment.payment_date >= EndDate2.AddDays(1) &&
                                             payment.payment_date <= today &&
                                             payment.companyid == Companyid &&
                                             account.companyid == Companyid
                                       group payment by account.account_id into g
                                       select new
                                       {
                                           AccountId = g.Key,
                                           Amount = g.Sum(p => p.amount_paid)
                                       })
                                      .ToList();

                // Receipts link to the account through accountname, which must hold the account id
                // as text.
                var receiptsGrouped = (from receipt in db.ReceiptsListById(id, connection)
                                       join account in db.FinancialList(connection, id)
                                           on Convert.ToInt32(receipt.accountname) equals account.account_id
                                       where account.account_type == "Current Liabilities" &&
                                             receipt.date >= EndDate2.AddDays(1) &&
                                             receipt.date <= today &&
                                             receipt.companyid == Companyid &&
                                             account.companyid == Companyid
                                       group receipt by account.account_id into g
                                       select new
                                       {
                                           AccountId = g.Key,
                                           Amount = g.Sum(r => r.amount_paid)
                                       })
                                       .ToList();

                // Left joins keep every liability account. tds, payments and receipts are null
                // when an account has no rows in the window.
                var result = (from liability in Liabilites
                              join tdsGroup in tdsGrouped
                                  on liability.account_id equals tdsGroup.AccountId into tdsGroupJoin
                              from tds in tdsGroupJoin.DefaultIfEmpty()
                              join paymentsGroup in paymentsGrouped
                                  on liability.account_id equals paymentsGroup.AccountId into paymentsGroupJoin
                              from payments in paymentsGroupJoin.DefaultIfEmpty()
                              join receiptsGroup in receiptsGrouped
                                  on liability.account_id equals receiptsGroup.AccountId into receiptsGroupJoin
                              from receipts in receiptsGroupJoin.DefaultIfEmpty() 
                              select new CreditorDto
                              {
                              }).ToList();


                return result;
            }
        }
    }
}
