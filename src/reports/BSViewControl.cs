using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Windows;
using System.Data.SQLite;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Velnerio.data;
using ClosedXML.Excel;
using ClosedXML.Excel.Drawings;

namespace Velnerio.reports
{
    public partial class BSViewControl : UserControl
    {
        /// <summary>
        /// Builds one row per bank account of Companyid, holding that account's balance as it stood
        /// at the end of EndDate2. The stored balance is rolled back by every movement dated from
        /// the day after EndDate2 through today.
        /// </summary>
        public List<CreditorDto> GetBankaccount(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // Upper bound of the roll-back window. Each query below keeps dates from EndDate2 + 1
            // day through today, inclusive at both ends.
            DateOnly someDate = DateOnly.FromDateTime(DateTime.Today);
            var dataModels = new models();
            var dbpath = models.GetDBpath();
            using (var connection = new SQLiteConnection($"Data Source={dbpath}"))
            {
                connection.Open();
                // Lists are loaded for ID, which falls back to 1 when CompanyID is null. Every row
                // is still filtered by the Companyid parameter, so the two ids must agree for rows
                // to appear.
                int ID = CompanyID ?? 1;


                List<CreditorDto> creditorAccounts = new List<CreditorDto>();

                // Only accounts typed exactly "Bank Accounts" are reported, so a company with none
                // of them gets an empty list.
                foreach (var account in dataModels.FinancialList(connection, ID)
                 .Where(account => account.account_type == "Bank Accounts" && account.companyid == Companyid).ToList())
                {
                    var PurchaseAmount = dataModels.PurchasesListById(ID, connection).Join(dataModels.FinancialList(connection, ID),
                                p => p.account_id, account => account.account_id, (p, account) => new { Purchase = p, Account = account })
                                .Where(a => a.Purchase.purchase_date >= EndDate2.AddDays(1) && a.Purchase.purchase_date <= someDate &&
                                            a.Account.account_id == account.account_id && a.Purchase.companyid == Companyid && a.Account.companyid == Companyid)
                                .Select(a => new
                                {
                                    PurchaseID = a.Purchase.purchase_id,
                                    Date = a.Purchase.purchase_date,
                                    TotalAmount = a.Purchase.total_amount,
                                    GSTAmount = a.Purchase.gst_amount,
                                    PurchaseWithoutGST = a.Purchase.total_amount
                                }).ToList().Sum(p => p.PurchaseWithoutGST);

                    var PurchaseReturn = dataModels.PurchaseReturnListById(ID, connection).Join(dataModels.FinancialList(connection, ID),
                                p => p.account_id, account => account.account_id, (p, account) => new { Purchase = p, Account = account })
                                .Where(a => a.Purchase.Date >= EndDate2.AddDays(1) && a.Purchase.Date <= someDate &&
                                            a.Account.account_id == account.account_id && a.Account.companyid == Companyid && a.Purchase.companyid == Companyid)
                                .Select(a => new
                                {
                                    PurchaseID = a.Purchase.purchase_Rid,
                                    Date = a.Purchase.Date,
                                    TotalAmount = a.Purchase.amount,
                                    GSTAmount = a.Purchase.gst_amount,
                                    CessAmount = a.Purchase.cess_amount,
                                    PurchaseReturnwithGST = a.Purchase.amount
                                }).ToList();

                    // Purchase returns reduce the purchase outflow. With no returns in the window,
                    // Sum over the empty list is 0 and PurchaseAmount is unchanged.
                    PurchaseAmount -= PurchaseReturn.Sum(p => p.PurchaseReturnwithGST);

                    // Receipts are joined on accountname converted to an int, then narrowed to
                    // those whose payment_mode is this bank account. A value that Convert.ToInt32
                    // cannot convert makes the whole call throw.
                    var ReceiptList = dataModels.ReceiptsListById(ID, connection).Join(dataModels.FinancialList(connection, ID),
                                payment => Convert.ToInt32(payment.accountname), account => account.account_id,
                                (payment, account) => new { payment, account }).Where(a => (Convert.ToInt32(a.payment.payment_mode) == account.account_id
                                   && a.payment.date >= EndDate2.AddDays(1) && a.payment.date <= someDate) && (a.payment.companyid == Companyid && a.account.companyid == Companyid))
                                   .Select(a => new
                                   {
                                       Amount = a.payment.amount_paid
                                   })
                                   .ToList().Sum(p => p.Amount);

                    // Payments are narrowed by payment_method, not by the joined account_id. Only
                    // payments made through this bank account count as outflow.
                    var PaymentList = dataModels.PaymentListById(ID, connection).Join(dataModels.FinancialList(connection, ID),
                                payment => Convert.ToInt32(payment.account_id), account => account.account_id,
                                (payment, account) => new { payment, account }).Where(a => (Convert.ToInt32(a.payment.payment_method) == account.account_id
                                   && a.payment.payment_date >= EndDate2.AddDays(1) && a.payment.payment_date <= someDate) && (a.payment.companyid == Companyid && a.account.companyid == Companyid))
                                   .Select(a => new
                                   {
                                       Amount = a.payment.amount_paid
                                   })
                                   .ToList().Sum(p => p.Amount);

                    var SalesAmount = dataModels.SalesListById(connection, ID).Join(dataModels.FinancialList(connection, ID),
                                s => s.account_id, account => account.account_id, (s, account) => new { Sales = s, Account = account })
                                .Where(a => a.Sales.sale_date >= EndDate2.AddDays(1) && a.Sales.sale_date <= someDate &&
                                            a.Account.account_id == account.account_id && a.Sales.companyid == Companyid && a.Account.companyid == Companyid)
                                .Select(a => new
                                {
                                    PurchaseID = a.Sales.sale_id,
                                    Date = a.Sales.sale_date,
                                    TotalAmount = a.Sales.total_amount,
                                    GSTAmount = a.Sales.gst_amount,
                                    CessAmount = a.Sales.gst_amount,
                                    SalesWithoutGST = a.Sales.total_amount
                                }).ToList().Sum(p => p.SalesWithoutGST);

                    var SalesReturn = dataModels.SalesReturnListById(ID, connection).Join(dataModels.FinancialList(connection, ID),
                                s => s.account_id, account => account.account_id, (s, account) => new { Sales = s, Account = account })
                                .Where(a => a.Sales.Date >= EndDate2.AddDays(1) && a.Sales.Date <= someDate &&
                                            a.Account.account_id == account.account_id && a.Account.companyid == Companyid && a.Sales.companyid == Companyid)
                                .Select(a => new
                                {
                                    PurchaseID = a.Sales.sales_Rid,
                                    Date = a.Sales.Date,
                                    TotalAmount = a.Sales.amount,
                                    GSTAmount = a.Sales.gst_amount,
                                    CessAmount = a.Sales.gst_amount,
                                    SalesReturnWithoutGST = a.Sales.amount
                                }).ToList();
                    // Sales returns reduce the sales inflow in the same way.
                    SalesAmount = SalesAmount - SalesReturn.Sum(p => p.SalesReturnWithoutGST);

                    // Service invoices count as an inflow alongside sales.
                    var InvoiceAmount = dataModels.InvoiceListById(ID, connection).Join(dataModels.FinancialList(connection, ID),
                                s => s.account_id, account => account.account_id, (s, account) => new { Sales = s, Account = account })
                                .Where(a => a.Sales.service_date >= EndDate2.AddDays(1) && a.Sales.service_date <= someDate &&
                                            a.Account.account_id == account.account_id && a.Account.companyid == Companyid && a.Sales.companyid == Companyid)
                                .Select(a => new
                                {
                                    PurchaseID = a.Sales.invoice_id,
                                    Date = a.Sales.service_date,
                                    TotalAmount = a.Sales.total_amount,
                                    GSTAmount = a.Sales.gst_amount,
                                    CessAmount = a.Sales.gst_amount,
                                    SalesWithoutGST = a.Sales.total_amount
                                }).ToList().Sum(p => p.SalesWithoutGST);

                    // Contra entries leaving this account (from_account_id) are an outflow.
                    var ContraAmounttotal = dataModels.ContraEntryListById(ID, connection).Join(dataModels.FinancialList(connection, ID),
                               c => c.from_account_id, account => account.account_id, (c, account) => new { ContraAmount = c, Account = account })
                               .Where(a => a.ContraAmount.entry_date >= EndDate2.AddDays(1) && a.ContraAmount.entry_date <= someDate &&
                                           a.Account.account_id == account.account_id && a.ContraAmount.companyid == Companyid && a.Account.companyid == Companyid)
                               .Select(a => new
                               {
                                   Total = a.ContraAmount.amount
                               }).ToList().Sum(p => p.Total);

                    // Contra entries arriving at this account (to_account_id) are an inflow. A
                    // transfer between two bank accounts therefore moves both balances in opposite
                    // directions.
                    var ContraAmount = dataModels.ContraEntryListById(ID, connection).Join(dataModels.FinancialList(connection, ID),
                                c => c.to_account_id, account => account.account_id, (c, account) => new { ContraAmount = c, Account = account })
                                .Where(a => a.ContraAmount.entry_date >= EndDate2.AddDays(1) && a.ContraAmount.entry_date <= someDate &&
                                            a.Account.account_id == account.account_id && a.ContraAmount.companyid == Companyid && a.Account.companyid == Companyid)
                                .Select(a => new
                                {
                                    Total = a.ContraAmount.amount
                                }).ToList().Sum(p => p.Total);

                    // The account came from this same list with the same companyid filter, so a
                    // match is expected here.
                    decimal previous = dataModels.FinancialList(connection, ID).FirstOrDefault(p => p.account_id == account.account_id && p.companyid == Companyid).balance;
                    // Money into the account counts as positive and money out as negative. For
                    // example, sales 3,000, receipts 500, purchases 1,200 and payments 800 after
                    // EndDate2 give Current = 1,500.
                    decimal Current = SalesAmount + InvoiceAmount + ContraAmount + ReceiptList - PurchaseAmount - PaymentList - ContraAmounttotal;
                    // Subtracting the later movement from the stored balance gives the earlier
                    // balance. A balance of 10,000 with Current 1,500 gives 8,500 at the end of
                    // EndDate2.
                    decimal Outstanding=previous -Current ;

                    var accountguna = new CreditorDto
                    {
                        AccountId = account.account_id,
                        AccountName = account.account_name,
                        OutstandingAmount = Outstanding
                    };

                    creditorAccounts.Add(accountguna);
                }

                return creditorAccounts;
            }
        }
    }
}
