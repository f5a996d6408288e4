/*
 * Builds a batch stock ledger for one product over a chosen date range and shows it in a grid.
 * When the search button is clicked, the handler opens a SQLite connection and joins batch rows to
 * products and to sales, purchase, return and manufacture records by transaction id. It keeps only
 * rows whose linked record falls in the range, then sorts them by date. It then seeds a running
 * balance from an opening stock figure and updates that balance for each row. Finally it converts
 * the rows to a DataTable, adds text copies of the date columns, and binds the table to the grid.
 */
using Velnerio.data;
using CsvHelper.Configuration.Attributes;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;
using static Guna.UI2.WinForms.Helpers.DataGridViewPrint;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace Velnerio.Purchase
{
    public partial class BatchDetailsControl : UserControl
    {
        private void SearchButton_Click(object sender, EventArgs e)
        {
            // These dd/MM/yyyy strings are used only for the range label; the query compares
            // DateOnly values instead.
            string fromDate1 = startDatePicker.Value.ToString("dd/MM/yyyy");
            string toDate1 = endDatePicker.Value.ToString("dd/MM/yyyy");
            data.models models = new data.models();
            string dbpath = data.models.GetDBpath();
            // The using block disposes the connection once the grid is bound, so every list call
            // that takes it must finish inside this block.
            using (var connection = new SQLiteConnection("Data Source=" + dbpath))
            {
                connection.Open();
                // With no company selected, company 1 is used, and every table in the query is
                // filtered to this id.
                int Companyid = CompanyID ?? 1;
                var fromDate = DateOnly.FromDateTime(startDatePicker.Value.Date);
                var toDate = DateOnly.FromDateTime(endDatePicker.Value.Date);
                // The query and the opening-balance row read these fields rather than the locals,
                // so they must be set before the query runs.
                StartDate1 = fromDate;
                EndDate1 = toDate;
                reportRangeLabel.Text = $"Product Item Report from {fromDate1:dd/MM/yyyy} to {toDate1:dd/MM/yyyy}";
                // The left joins look up each batch row's trans_id in every transaction table, and
                // an unmatched table yields null. A row survives only if one of its linked records
                // is dated inside the range. Order and sales-order rows are dropped.
                var batchStockvm = (from bat in models.BatchstockList(Companyid, connection)
                                    join pro in models.ProductList(connection, Companyid)
                                    on bat.product_id equals pro.product_id
                                    join sales in models.SalesListById(connection, Companyid)
                                    on bat.trans_id equals sales.sale_id into salesJoin
                                    from sales in salesJoin.DefaultIfEmpty()
                                    join purchase in models.PurchasesListById(Companyid, connection)
                                    on bat.trans_id equals purchase.purchase_id into purchaseJoin
                                    from purchase in purchaseJoin.DefaultIfEmpty()
                                    join salesR in models.SalesReturnListById(Companyid, connection)
                                    on bat.trans_id equals salesR.sales_Rid into salesReturnJoin
                                    from salesR in salesReturnJoin.DefaultIfEmpty()
                                    join purchaseR in models.PurchaseReturnListById(Companyid, connection)
                                    on bat.trans_id equals purchaseR.purchase_Rid into purchaseReturnJoin
                                    from purchaseR in purchaseReturnJoin.DefaultIfEmpty()
                                    join manupro in models.ManufactureList(Companyid, connection)
                                    on bat.trans_id equals manupro.Id into manufactureJoin
                                    from manupro in manufactureJoin.DefaultIfEmpty()
                                    where pro.product_id == _id && bat.transtype != "PurchaseOrder" && bat.transtype != "SalesOrder" && pro.companyid == Companyid && bat.companyid == Companyid
                                        && (sales == null || sales.companyid == Companyid)
                                        && (salesR == null || salesR.companyid == Companyid)
                                        && (purchaseR == null || purchaseR.companyid == Companyid)
                                        && (purchase == null || purchase.companyid == Companyid)
                                        && (manupro == null || manupro.companyid == Companyid)
                                        && ((sales != null && sales.sale_date >= StartDate1 && sales.sale_date <= EndDate1)
                                            || (purchase != null && purchase.purchase_date >= StartDate1 && purchase.purchase_date <= EndDate1)
                                            || (salesR != null && salesR.Date >= StartDate1 && salesR.Date <= EndDate1)
                                            || (purchaseR != null && purchaseR.Date >= StartDate1 && purchaseR.Date <= EndDate1)
                                            || (manupro != null && manupro.ManufactureDate >= StartDate1 && manupro.ManufactureDate <= EndDate1))
                                    select new batchstockViewModel
                                    {
                                        product_name = pro.product_name,
                                        transtype = bat.transtype,
                                        trans_id = bat.trans_id,
                                        trans_date = (bat.transtype == "Sales" ? sales.sale_date : bat.transtype == "Purchase" ? purchase.purchase_date : bat.transtype == "SalesReturn" ? salesR.Date : bat.transtype == "PurchaseReturn" ? purchaseR.Date : bat.transtype == "Manufacture" ? manupro.ManufactureDate : StartDate1),
                                        serialno = (bat.transtype == "Sales" ? sales.serialnumber : bat.transtype == "Purchase" ? purchase.serialnumber : bat.transtype == "SalesReturn" ? salesR.serialnumber : bat.transtype == "PurchaseReturn" ? purchaseR.serialnumber : bat.transtype == "Manufacture" ? manupro.Id : 0),

                                        expirydate = bat.expirydate,
                                        mfgdate = bat.mfgdate,
                                        batchno = bat.batchno,
                                        quantity = bat.quantity,

                                        slotno = bat.slotno
                                    }).ToList()
         .OrderBy(p => p.trans_date).ThenBy(p => p.trans_id).ToList();
                // The product's stock as of the start date seeds the running total; a null product
                // id is passed as 0.
                decimal total = GetStockDate2(StartDate1.ToString("dd/MM/yyyy"), _id ?? 0);

        // Insert an "Opening Balance" row at the beginning
        var openingBalanceRow = new batchstockViewModel
        {
            product_name = "Opening Balance",
            Balance = (int)total,
            trans_date = StartDate1,
            expirydate = EndDate1,
            mfgdate = StartDate1,
            transtype = "opening",
            trans_id = -999
        };

                // The balance builds up in sorted order: with an opening total of 10, a purchase
                // of 5 gives 15 and a following sale of 3 gives 12.
                foreach (var transaction in batchStockvm)
                {
                    // A null transtype, or a type that matches no case, leaves the total
                    // unchanged, but the row still gets the current balance.
                    switch (transaction.transtype?.ToLower())
                    {
                        case "purchase":
                        case "salesreturn":
                        case "produced":
                            total += transaction.quantity;
                            break;
                        case "sales":
                        case "purchasereturn":
                        case "manufacture":
                            total -= transaction.quantity;
                            break;
                    }

                    // The decimal total is cast to int for display, so any fractional part is
                    // dropped.
                    transaction.Balance = (int)total;
                }

                // The opening row is added only after the loop, so the loop never changes it. It
                // keeps the balance from before any transaction and appears first in the grid.
                batchStockvm.Insert(0, openingBalanceRow);
                DataTable dataTable = ConvertToDataTable(batchStockvm);
                // This adds a text copy of each date in dd/MM/yyyy form. Rows whose source cell is
                // DBNull keep a null in the new column.
                if (dataTable.Columns.Contains("trans_date"))
                {
                    dataTable.Columns.Add("trans_date2", typeof(string));

                    foreach (DataRow row in dataTable.Rows)
                    {
                        if (row["trans_date"] != DBNull.Value)
                        {
                            // This step expects the cell to convert to DateTime, and it keeps only
                            // the date part.
                            var formattedDate = DateOnly.FromDateTime(Convert.ToDateTime(row["trans_date"]));
                            row["trans_date2"] = formattedDate.ToString("dd/MM/yyyy");
                        }
                    }
                }

                // The manufacture date column gets the same text formatting as trans_date.
                if (dataTable.Columns.Contains("mfgdate"))
                {
                    dataTable.Columns.Add("mfgdate2", typeof(string));

                    foreach (DataRow row in dataTable.Rows)
                    {
                        if (row["mfgdate"] != DBNull.Value)
                        {
                            var formattedDate = DateOnly.FromDateTime(Convert.ToDateTime(row["mfgdate"]));
                            row["mfgdate2"] = formattedDate.ToString("dd/MM/yyyy");
                        }
                    }
                }

                // The expiry date column is formatted the same way. On the opening row, this
                // column holds the end of the range.
                if (dataTable.Columns.Contains("expirydate"))
                {
                    dataTable.Columns.Add("expirydate2", typeof(string));

                    foreach (DataRow row in dataTable.Rows)
                    {
                        if (row["expirydate"] != DBNull.Value)
                        {
                            var formattedDate = DateOnly.FromDateTime(Convert.ToDateTime(row["expirydate"]));
                            row["expirydate2"] = formattedDate.ToString("dd/MM/yyyy");
                        }
                    }
                }

                // The grid is bound to the DataTable, which has both the original date columns and
                // their text copies.
                dgvStockReport.DataSource = dataTable;
            }

        }

    }
}
