/*
 * Builds a dated stock ledger for the product held in _id and shows it in dgvStockReport. The
 * report range comes from the financial year matching YearID, or else from the StartDate1 and
 * EndDate1 values already held. Batch stock rows are joined with products and with sales,
 * purchase, return and manufacture records, then filtered by company, product and date. The rows
 * are sorted and given a running balance that starts from an opening figure. The list becomes a
 * DataTable with extra dd/MM/yyyy string columns for display.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using System.Data.SQLite;
using System.Globalization;
using Guna.UI2.WinForms;

namespace Velnerio.Purchase
{
    public partial class BatchDetailsControl : UserControl
    {
        /// <summary>
        /// If YearID is null, or no financial year for this company matches it, the method keeps
        /// whatever StartDate1 and EndDate1 already hold, and both the label and the query use
        /// those values.
        /// </summary>
        private void LoadAccount()
        {
            int? sessionFinancialYear = YearID;
            models models1 = new models();
            string dbpath = models.GetDBpath();

            using (var cnn = new SQLiteConnection("Data Source=" + dbpath))
            {
                cnn.Open();
                // A null CompanyID is treated as company 1, and the financial-year lookup uses the
                // same default.
                int Companyid = CompanyID ?? 1;
                if (sessionFinancialYear.HasValue)
                {
                    // Get the specific financial year that matches the session financial year
                    var financialYearToUse = models1.FinancialYearsList(cnn, CompanyID ?? 1).FirstOrDefault(f => f.financial_year_id == sessionFinancialYear && f.companyid == Companyid);

                    if (financialYearToUse != null)
                    {
                        string startDateStr = financialYearToUse.start_date.ToString("dd/MM/yyyy");
                        string endDateStr = financialYearToUse.end_time.ToString("dd/MM/yyyy");
                        // Formatting and re-parsing the dates keeps only the calendar day, and the
                        // DateOnly conversion below does the same.
                        DateTime startYear = DateTime.ParseExact(startDateStr, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        DateTime endYear = DateTime.ParseExact(endDateStr, "dd/MM/yyyy", CultureInfo.InvariantCulture);

                        // Convert to DateOnly
                        StartDate1 = DateOnly.FromDateTime(startYear);
                        EndDate1 = DateOnly.FromDateTime(endYear);
                    }
                }
                 DateOnly endDate =EndDate1;
                 DateOnly  startDate =StartDate1;
                // The label always shows the range that was actually applied, whether it was
                // resolved above or carried over.
                reportRangeLabel.Text = $"Product Item Report from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy}";

                // Each batch row must match a product (inner join) and is left-joined on trans_id
                // to five transaction lists, so any of those matches may be null. Order rows are
                // excluded. A row is kept when every matched transaction belongs to the company
                // and at least one of them is dated inside StartDate1..EndDate1, inclusive.
                var AccountList = (
                        from x in models1.BatchstockList(Companyid,cnn)
                        join y in models1.ProductList(cnn,Companyid) on x.product_id equals y.product_id
                        join z in models1.SalesListById(cnn,Companyid) on x.trans_id equals z.sale_id into salesJoin
                        from sales in salesJoin.DefaultIfEmpty()
                        join d in models1.PurchasesListById(Companyid,cnn) on x.trans_id equals d.purchase_id into purchaseJoin
                        from purchase in purchaseJoin.DefaultIfEmpty()
                        join u in models1.SalesReturnListById(Companyid,cnn) on x.trans_id equals u.sales_Rid into salesReturnJoin
                        from salesR in salesReturnJoin.DefaultIfEmpty()
                        join t in models1.PurchaseReturnListById(Companyid,cnn) on x.trans_id equals t.purchase_Rid into purchaseReturnJoin
                        from purchaseR in purchaseReturnJoin.DefaultIfEmpty()
                        join w in models1.ManufactureList(Companyid,cnn) on x.trans_id equals w.Id into manufactureJoin
                        from manupro in manufactureJoin.DefaultIfEmpty()
                        where y.product_id == _id 
                              && (x.transtype != "PurchaseOrder" && x.transtype != "SalesOrder")
                              && y.companyid == Companyid
                              && x.companyid == Companyid
                              && (
                                  (sales == null || sales.companyid == Companyid)
                                  && (salesR == null || salesR.companyid == Companyid)
                                  && (purchaseR == null || purchaseR.companyid == Companyid)
                                  && (purchase == null || purchase.companyid == Companyid)
                                  && (manupro == null || manupro.companyid == Companyid)
                              )
                              &&(
                                  (sales != null && sales.sale_date >= StartDate1 && sales.sale_date <= EndDate1)
                                  || (purchase != null && purchase.purchase_date >= StartDate1 && purchase.purchase_date <= EndDate1)
                                  || (salesR != null && salesR.Date >= StartDate1 && salesR.Date <= EndDate1)
                                  || (purchaseR != null && purchaseR.Date >= StartDate1 && purchaseR.Date <= EndDate1)
                                  || (manupro != null && manupro.ManufactureDate >= StartDate1 && manupro.ManufactureDate <= EndDate1)
                              )
                        select new batchstockViewModel{
                            // trans_date and serialno are taken from the source that matches
                            // transtype. For example, "SalesReturn" uses salesR.Date and
                            // salesR.serialnumber. Any other transtype falls back to StartDate1
                            // and serial 0.
                            product_name=y.product_name,
                            transtype = x.transtype,
                            trans_id = x.trans_id,
                            trans_date = x.transtype == "Sales" ? sales.sale_date : x.transtype == "Purchase" ? purchase.purchase_date : x.transtype == "SalesReturn" ? salesR.Date : x.transtype == "PurchaseReturn" ? purchaseR.Date : x.transtype == "Manufacture" ? manupro.ManufactureDate : StartDate1,
                            serialno = x.transtype == "Sales" ? sales.serialnumber : x.transtype == "Purchase" ? purchase.serialnumber : x.transtype == "SalesReturn" ? salesR.serialnumber : x.transtype == "PurchaseReturn" ? purchaseR.serialnumber : (x.transtype == "Manufacture" ? manupro.Id : 0),
                            expirydate = x.expirydate,
                            mfgdate = x.mfgdate,
                            batchno = x.batchno,
                            quantity = x.quantity,
                            slotno = x.slotno
                        }).ToList().OrderBy(p => p.trans_date).ThenBy(p => p.trans_id).ToList();

                
                // The opening balance is the stock as of the first day of the range, and a null
                // _id is passed as 0. The record built below uses trans_id -999 and transtype
                // "opening" to mark it as the synthetic first row. Its Balance is the opening
                // figure cast to int.
                decimal openingBalance = GetStockDate2(StartDate1.ToString("dd/MM/yyyy"), _id ?? 0);

                // Insert the opening balance record at the start
                var openingBalanceRecord = new batchstockViewModel
                {
                    product_name= "Opening Balance",
                    Balance = (int)openingBalance,
                    trans_date = StartDate1,
                    expirydate = EndDate1,
                    mfgdate = StartDate1,
                    transtype = "opening",
                    trans_id = -999
                };
                
                // This running total depends on the sort by trans_date and then trans_id above.
                // For example, an opening balance of 10 followed by a purchase of 5 and then a
                // sale of 3 gives balances of 15 and 12.
                foreach (var item in AccountList)
                {
                    // The match ignores case. A null or unlisted transtype leaves the running
                    // total unchanged, although that row still gets the current Balance.
                    switch (item.transtype?.ToLower())
                    {
                        case "purchase":
                        case "salesreturn":
                        // "produced" adds stock, while "manufacture" below removes it.
                        case "produced":
                            openingBalance += item.quantity;
                            break;

                        case "sales":
                        case "purchasereturn":
                        case "manufacture":
                            openingBalance -= item.quantity;
                            break;
                    }

                    // The cast to int drops any fractional part for display, for example 12.7
                    // becomes 12. The decimal running total itself keeps the fraction.
                    item.Balance = (int)openingBalance;
                }
                
                // The opening record is inserted after the loop, so it is not counted as a
                // movement, and it ends up as the first row.
                AccountList.Insert(0, openingBalanceRecord);
// Convert the list to a DataTable
                var dt = ConvertToDataTable(AccountList);

                // Check if the trans_date column exists and convert it
                if (dt.Columns.Contains("trans_date"))
                {
                    // The display text goes into a new column next to the original trans_date
                    // value. If a row's source date is DBNull, its trans_date2 stays empty.
                    dt.Columns.Add("trans_date2", typeof(string));

                    foreach (DataRow row in dt.Rows)
                    {
                        if (row["trans_date"] != DBNull.Value)
                        {
                            DateOnly transDate = DateOnly.FromDateTime(Convert.ToDateTime(row["trans_date"]));
                            row["trans_date2"] = transDate.ToString("dd/MM/yyyy");
                        }
                    }
                }

                // Manufacturing dates get the same treatment, producing a dd/MM/yyyy string in
                // mfgdate2.
                if (dt.Columns.Contains("mfgdate"))
                {
                    dt.Columns.Add("mfgdate2", typeof(string));

                    foreach (DataRow row in dt.Rows)
                    {
                        if (row["mfgdate"] != DBNull.Value)
                        {
                            // Convert datetime to short date
                            DateOnly shortDate = DateOnly.FromDateTime(Convert.ToDateTime(row["mfgdate"]));
                            row["mfgdate2"] = shortDate.ToString("dd/MM/yyyy");
                        }
                    }
                }

                // Expiry dates get the same treatment. For the opening row, expirydate holds
                // EndDate1, so it shows the end of the range.
                if (dt.Columns.Contains("expirydate"))
                {
                    dt.Columns.Add("expirydate2", typeof(string));

                    foreach (DataRow row in dt.Rows)
                    {
                        if (row["expirydate"] != DBNull.Value)
                        {
                            // Convert datetime to short date
                            DateOnly shortDate = DateOnly.FromDateTime(Convert.ToDateTime(row["expirydate"]));
                            row["expirydate2"] = shortDate.ToString("dd/MM/yyyy");
                        }
                    }
                }

                // The grid is bound to the whole table, so it receives both the original date
                // columns and their formatted copies.
                dgvStockReport.DataSource = dt;
            }
        }

        
    }
}
