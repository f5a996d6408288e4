/*
 * Builds a profit and loss statement for one company over an inclusive date range. It reads
 * purchases, sales, returns, payments, receipts, TDS entries, service invoices and stock values
 * through the models object on one SQLite connection. It fills the trading-side and net-side
 * properties, then balances them into a gross result and a net result. Call CalculateProfitOrLoss
 * after construction; only that method fills the result properties, and they keep their default
 * zero until then.
 */
using Velnerio.data; 
using Guna.UI2.WinForms.Suite;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Velnerio.data
{
    public partial class ProfitAndLossCalculator
    {
        /// <summary>
        /// Inclusive bounds of the reporting period; every query in CalculateProfitOrLoss keeps
        /// rows with dates between these two values.
        /// </summary>
        public DateOnly StartDate { get; set; }
        public DateOnly EndDate { get; set; }

        /// <summary>
        /// Data access object that supplies the database path and the per-company list loaders used
        /// by every query.
        /// </summary>
        private models models {  get; set;  }

        /// <summary>
        /// Company filter; it is passed to each loader and checked again in each where clause.
        /// </summary>
        public int companyid {  get; set;  }

        public ProfitAndLossCalculator(DateOnly startDate, DateOnly endDate, models context,int companyid)
        {
            StartDate = startDate;
            EndDate = endDate;
            this.models = context;
            this.companyid = companyid;
        }

        /// <summary>
        /// Debit side of the trading account, filled by CalculateProfitOrLoss; purchases are net of
        /// GST, cess and purchase returns.
        /// </summary>
        public decimal OpeningStock { get; set; }
        public decimal PurchaseAccounts { get; set; }
        public decimal DirectExpenses { get; set; }

        /// <summary>
        /// Receipts to Direct Income accounts, plus TDS from Income on those accounts, plus service
        /// invoice amounts net of GST and cess.
        /// </summary>
        public decimal DirectIncome { get; set; }

        /// <summary>
        /// The B and C variants receive the same value; -1 in a profit or loss field marks the side
        /// that does not apply.
        /// </summary>
        public decimal GrossProfitC { get; set; }

        public decimal GrossLossC { get; set; }

        /// <summary>
        /// Sales net of GST, cess and sales returns.
        /// </summary>
        public decimal SalesAccounts { get; set; }

        public decimal ClosingStock {  get; set; }

        public decimal IndirectExpenses {  get; set; }

        public decimal IndirectIncome {  get; set; }

        public decimal GrossProfitB {  get; set; }

        public decimal GrossLossB {  get; set; }

        public decimal NetProfit {  get; set; }

        public decimal NetLoss {  get; set; }

        /// <summary>
        /// Total of whichever trading-account side is larger, used as the balanced column total.
        /// </summary>
        public decimal Grosstotal {  get; set; }

        /// <summary>
        /// Balanced total of the net profit and loss section, including the net profit or loss
        /// figure.
        /// </summary>
        public decimal NetTotal {  get; set; }

        /// <summary>
        /// Payments to Duties &amp; Taxes accounts; they are charged against gross profit together
        /// with indirect expenses.
        /// </summary>
        public decimal DutyTaxes { get; set; }

        /// <summary>
        /// Signed net result returned by CalculateProfitOrLoss: positive for net profit, negative
        /// for net loss.
        /// </summary>
        public decimal valuechecker { get; set; }

        public decimal PurchaseReturn {  get; set; }

        public decimal SalesReturn { get; set; }

        public decimal ServiceAccounts {  get; set; }

        public decimal CalculateProfitOrLoss()
        {
            DateOnly startDate = new DateOnly(DateTime.Now.Year, 4, 1);
            DateOnly endDate =DateOnly.FromDateTime(DateTime.Now);
            
           

            // The period always comes from the StartDate and EndDate properties.
            startDate = StartDate;
            endDate = EndDate;



            var databasepath = models.GetDBpath();
            // The connection is disposed when the method returns, and each loader below receives
            // it open.
            using var cn = new System.Data.SQLite.SQLiteConnection("Data Source=" + databasepath);
            cn.Open();

            // Amount without GST is total minus GST minus cess; for example, 1180 with 180 GST and
            // 0 cess gives 1000.
            var purchases = models.PurchasesListById(companyid, cn).Where(p => p.purchase_date >= startDate && p.purchase_date <= endDate && p.companyid == companyid)
                            .Select(p => new { p.total_amount, p.gst_amount, AmountWithoutGST = p.total_amount - p.gst_amount - p.cess_amount })
                            .ToList();
            PurchaseAccounts = purchases.Sum(p => p.AmountWithoutGST);


            var pr = models.PurchaseReturnListById(companyid, cn).Where(p => p.Date >= startDate && p.Date <= endDate && p.companyid == companyid)
                         .Select(p => new {  AmountWithoutGST = p.amount - p.gst_amount - p.cess_amount }).ToList();
            PurchaseReturn = pr.Sum(p => p.AmountWithoutGST);
            // Purchase returns reduce the purchase total; for example, 1000 in purchases and 150
            // in returns gives 850.
            PurchaseAccounts -= PurchaseReturn;





            var sales =models.SalesListById(cn, companyid).Where(s => s.sale_date >= startDate && s.sale_date <= endDate && s.companyid == companyid)
                    .Select(s => new { s.total_amount,s.gst_amount, gst_amount2 = s.gst_amount , AmountWithoutGST = s.total_amount - s.gst_amount-s.cess_amount })
                    .ToList();
            SalesAccounts = sales.Sum(s => s.AmountWithoutGST);



            var salereturn = models.SalesReturnListById(companyid, cn).Where(s => s.Date >= startDate && s.Date <= endDate && s.companyid == companyid)
                    .Select(s => new {  AmountWithoutGST = s.amount - s.gst_amount - s.cess_amount })
                    .ToList();
            SalesReturn = salereturn.Sum(s => s.AmountWithoutGST);
            // Sales returns reduce sales in the same way that purchase returns reduce purchases.
            SalesAccounts -= SalesReturn;







            // An inner join, so a payment whose account_id matches no company account is left out
            // of every expense total.
            var directexpenses = from sale in models.PaymentListById(companyid,cn)
                                 join account in models.FinancialList(cn,companyid) on sale.account_id equals account.account_id
                                 where sale.payment_date >= startDate && sale.payment_date <= endDate && account.account_type == "Duties & Taxes"
                                 && sale.companyid == companyid &&account.companyid==companyid
                                 select new { sale.amount_paid };

            DutyTaxes =directexpenses.Sum(x => x.amount_paid);


            var directExpensesList = from sale in models.PaymentListById(companyid, cn)
                                     join account in models.FinancialList(cn, companyid) on Convert.ToInt32(sale.account_id) equals account.account_id
                                     where sale.payment_date >= startDate && sale.payment_date <= endDate && account.account_type == "Direct Expenses"
                                     && sale.companyid == companyid && account.companyid == companyid
                                     select new { sale.amount_paid };

            // TDS deducted on expense payments to Direct Expenses accounts is added to
            // DirectExpenses on top of the payment amounts.
            var indirectExpensesListtds = from s in models.TdsTransactionListById(cn,companyid)
                                          join account in models.FinancialList(cn,companyid) on s.account_id equals account.account_id
                                          where s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == companyid && account.account_type == "Direct Expenses"
                                          && s.TransactionType == "TDS from Expense"
                                          select new { s.account_id, s.TransactionType, s.ID, ID2 = s.ID, s.TransactionDate, TotalAmount = s.Amount };

            // Materialize the query to execute it in memory
            var indirectExpensestds = indirectExpensesListtds.ToList();
            decimal tdsExpense = indirectExpensestds.Sum(x => x.TotalAmount);


            DirectExpenses = directExpensesList.Sum(x => x.amount_paid)+tdsExpense;


          



            // The receipt's accountname is converted with Convert.ToInt32 so it can be matched
            // against the numeric account_id.
            var directIncome = from sale in models.ReceiptsListById(companyid, cn)
                               join account in models.FinancialList(cn, companyid) on Convert.ToInt32(sale.accountname) equals account.account_id
                               where sale.date >= startDate && sale.date <= endDate && account.account_type == "Direct Income"
                               && sale.companyid == companyid && account.companyid == companyid
                               select new { sale.amount_paid };

            // Service invoices are joined to any company account with no account type filter, and
            // each one adds its amount without GST to DirectIncome.
            var saless = (from sale in models.InvoiceListById(companyid, cn)
                          join account in models.FinancialList(cn, companyid) on sale.account_id equals account.account_id
                          where sale.service_date >= startDate && sale.service_date <= endDate
                          && sale.companyid == companyid && account.companyid == companyid
                          select new
                          {
                              sale.total_amount,
                              sale.gst_amount,
                              AmountWithoutGST = sale.total_amount - sale.gst_amount - sale.cess_amount
                          }).ToList();

            // TDS from Income on Direct Income accounts is added to DirectIncome.
            var indirectExpensesListtds2 = from s in models.TdsTransactionListById(cn,companyid)
                                           join account in models.FinancialList(cn,companyid) on s.account_id equals account.account_id
                                           where s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == companyid && account.account_type == "Direct Income"
                                           && s.TransactionType == "TDS from Income"
                                           select new { s.account_id, s.TransactionType, s.ID, ID2 = s.ID, s.TransactionDate, TotalAmount = s.Amount };

            // Materialize the query to execute it in memory
            var indirectExpensestds2 = indirectExpensesListtds2.ToList();
            decimal tdsIncome = indirectExpensestds2.Sum(x => x.TotalAmount);



            decimal svccount =  saless.Sum(x => x.AmountWithoutGST);


            DirectIncome =directIncome.Sum(x=>x.amount_paid) + tdsIncome;
            DirectIncome +=  svccount;
            

            var indirectExpenses = from sale in models.PaymentListById(companyid, cn)
                               join account in models.FinancialList(cn, companyid) on Convert.ToInt32(sale.account_id)  equals account.account_id
                               where sale.payment_date >= startDate && sale.payment_date <= endDate && account.account_type == "Expenses Indirect"
                               && sale.companyid == companyid && account.companyid == companyid
                               select new { sale.amount_paid };


            // Payments and TDS on Expenses Indirect accounts together make up IndirectExpenses.
            var indirectExpensesListtds3 = from s in models.TdsTransactionListById(cn,companyid)
                                           join account in models.FinancialList(cn,companyid) on s.account_id equals account.account_id
                                           where s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == companyid && account.account_type == "Expenses Indirect"
                                           && s.TransactionType == "TDS from Expense"
                                           select new { s.account_id, s.TransactionType, s.ID, ID2 = s.ID, s.TransactionDate, TotalAmount = s.Amount };

            // Materialize the query to execute it in memory
            var indirectExpensestds3 = indirectExpensesListtds3.ToList();
            decimal tdsExpense3 = indirectExpensestds3.Sum(x => x.TotalAmount);

            IndirectExpenses = indirectExpenses.Sum(p => p.amount_paid) + tdsExpense3;


            var indirectIncome = from sale in models.ReceiptsListById(companyid, cn)
                                 join account in models.FinancialList(cn, companyid) on Convert.ToInt32(sale.accountname)  equals account.account_id
                                 where sale.date >= startDate && sale.date <= endDate && account.account_type == "Income Indirect"
                                 && sale.companyid == companyid && account.companyid == companyid
                                 select new { sale.amount_paid };
           


            // Receipts and TDS from Income on Income Indirect accounts together make up
            // IndirectIncome.
            var indirectExpensesListtds4 = from s in models.TdsTransactionListById(cn,companyid)
                                           join account in models.FinancialList(cn,companyid) on s.account_id equals account.account_id
                                           where s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == companyid && account.account_type == "Income Indirect"
                                           && s.TransactionType == "TDS from Income"
                                           select new { s.account_id, s.TransactionType, s.ID, ID2 = s.ID, s.TransactionDate, TotalAmount = s.Amount };

            // Materialize the query to execute it in memory
            var indirectExpensestds4 = indirectExpensesListtds4.ToList();
            decimal tdsExpense4 = indirectExpensestds4.Sum(x => x.TotalAmount);


            IndirectIncome = indirectIncome.Sum(x => x.amount_paid) +  tdsExpense4;


            // One call supplies both the opening and the closing stock values for the report.
            var stock = GetNewClosingStockAsync();


            decimal openingstockvalue = stock.openingstock;


            decimal closingstockvalue = stock.closingstock;

            ClosingStock = closingstockvalue;
            OpeningStock = openingstockvalue;


            // When the period reaches today or later, closing stock is replaced by the current
            // total stock value; opening stock stays as it was.
            if (endDate >= DateOnly.FromDateTime(DateTime.Now))
            {
                
                var closingStock = GetTotalClosingStockValueAsync();
                ClosingStock = closingStock.closingstock;




            }

            // Trading balance equals credits minus debits; for example, sales 1000, closing stock
            // 200 and purchases 700, opening stock 100, direct expenses 100 give a gross profit of
            // 300.
            decimal difference = SalesAccounts + ClosingStock + DirectIncome - (PurchaseAccounts + OpeningStock + DirectExpenses);

            // A difference of exactly zero sets no gross or net fields, so the method returns the
            // existing valuechecker, which is 0 on a new instance.
            if (difference > 0)
            {
                this.GrossProfitB = difference;
                this.GrossProfitC = difference;
                // A loss field set to -1 marks that no gross loss applies.
                this.GrossLossB = -1;
                this.GrossLossC = -1;
                // Credit-side total, which equals the debit side plus the gross profit.
                this.Grosstotal = SalesAccounts + ClosingStock + DirectIncome;
                // The net result moves gross profit to the net section; continuing the example,
                // 300 + 50 indirect income - 120 indirect expenses - 30 duties gives 200.
                decimal diff = this.GrossProfitB + this.IndirectIncome - this.IndirectExpenses - DutyTaxes;

                // If diff is zero, the net fields and valuechecker are left unchanged.
                if (diff > 0)
                {
                    this.valuechecker = diff;
                    this.NetProfit = diff;
                    this.NetLoss = -1;
                    // The debit-side total of the net section; in the example, 120 + 30 + 200 =
                    // 350, which matches 300 + 50 on the credit side.
                    this.NetTotal = IndirectExpenses + DutyTaxes + NetProfit;
                }
                else if(diff<0)
                {
                    this.valuechecker = diff;
                    this.NetLoss =Math.Abs( diff);
                    this.NetProfit = -1;
                    // The credit-side total, where the net loss balances gross profit and indirect
                    // income against the larger charges.
                    this.NetTotal = GrossProfitB + IndirectIncome + NetLoss;
                }
             
            }

            else if (difference < 0)
            {

                // Gross loss is stored as a positive amount; for example, a difference of -300
                // gives 300.
                this.GrossLossB = Math.Abs(difference);
                this.GrossLossC = GrossLossB;
                // Debit-side total, which equals the credit side plus the gross loss.
                this.Grosstotal = PurchaseAccounts + OpeningStock + DirectExpenses;
                // Gross loss carries to the debit side of the net section; for example, 300 + 120
                // + 30 - 50 gives a net loss of 400.
                decimal diff = this.GrossLossB + this.IndirectExpenses + DutyTaxes - this.IndirectIncome;

                if (diff > 0)
                {
                    // A net loss is returned as a negative value; in the example, valuechecker
                    // becomes -400 and NetTotal becomes 50 + 400 = 450.
                    this.valuechecker = -diff;
                    this.NetLoss = diff;
                    this.NetTotal = IndirectIncome + NetLoss;
                }
                else if (diff < 0)
                {
                    // Indirect income exceeds the gross loss and the charges, so a net profit is
                    // recorded as a positive value.
                    this.valuechecker = Math.Abs(diff);
                    this.NetProfit = Math.Abs(diff);
                    this.NetTotal = IndirectExpenses + DutyTaxes + NetProfit;
                }
            }
            // The caller receives the signed net figure, while the detailed amounts stay available
            // in the properties.
            return valuechecker;
        }

       
    }
}
