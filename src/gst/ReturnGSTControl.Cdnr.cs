/*
 * Builds the credit and debit note rows of a GST return from one company's sales returns and
 * purchase returns within a date range. All source tables are read into memory over one SQLite
 * connection. Each return is then joined in memory to its party's account details, its items, the
 * product list and the company list. Rows are kept only when dated in range, carrying GST and tied
 * to a valid GSTIN. The two result sets are merged and grouped into one CDNRExcel row per note and
 * tax rate, with "C" marking sales returns and "D" purchase returns.
 */
using Velnerio.data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Data.SQLite;
using System.Windows.Forms;
using ClosedXML.Excel;
using Guna.UI2.WinForms;



namespace Velnerio.gst
{
    public partial class ReturnGSTControl : UserControl
    {
       
        /// <summary>
        /// Both date bounds are inclusive, so a return dated exactly startDate1 or endDate1 is
        /// kept. companyid is passed to every list query except CompanyList; company rows are
        /// matched later through each return's companyid.
        /// </summary>
        private List<CDNRExcel> GetCDNRData(int companyid, DateOnly startDate1, DateOnly endDate1)
        {
            var models = new models();
            string dbPath = data.models.GetDBpath();

            // The single connection serves every list call and is disposed when this block ends.
            // Each list is materialized with ToList before that, so all joins and grouping below
            // run on in-memory data.
            using (SQLiteConnection con = new SQLiteConnection($"Data Source={dbPath}"))
            {
                con.Open();

                // 1. Fetch the tables into memory
                var salesReturn = models.SalesReturnListById(companyid, con).ToList();
                var purchaseReturn = models.PurchaseReturnListById(companyid, con).ToList();

                // Account details are left-joined through GroupJoin and DefaultIfEmpty, but the
                // later filter drops rows whose account is missing or has an empty GST number.
                var accDetails = models.AccountDetailsList(companyid, con).ToList();
                // Returns are inner-joined to their items on sales_Rid, so a return with no items
                // produces no row, and one with three items produces three.
                var returnItems = models.SalesReturnItems(companyid, con).ToList();
                var purchaseItems = models.PurchaseReturnItems(companyid, con).ToList();
                // The product join only filters: an item whose product_id is absent from this list
                // is dropped, and no product field reaches the output.
                var products = models.ProductList(con, companyid).ToList();
                // The company join on companyid also filters; a company ID listed twice would
                // duplicate every matching row.
                var companyInfo = models.CompanyList(con).ToList();

                // 2. IN-MEMORY PROCESSING
                var returns = salesReturn
                    .GroupJoin(accDetails, sale => sale.account_id, accdet => accdet.account_id, (sale, accGroup) => new { sale, accGroup })
                    .SelectMany(a => a.accGroup.DefaultIfEmpty(), (a, accdet) => new { a, accdet })
                    .Join(returnItems, a => a.a.sale.sales_Rid, salesItem => salesItem.sales_Rid, (a, salesItem) => new { a, salesItem })
                    .Join(products, a => a.salesItem.product_id, product => product.product_id, (a, product) => new { a, product })
                    .Join(companyInfo, a => a.a.a.a.sale.companyid, own => own.ID, (a, own) => new { a, own })
                    .Where(a => a.a.a.a.a.sale.Date >= startDate1 && a.a.a.a.a.sale.Date <= endDate1
                                && a.a.a.a.accdet != null
                                && a.a.a.a.a.sale.gst_amount > 0
                                && !string.IsNullOrEmpty(a.a.a.a.accdet.gst_no))
                    .Select(a => new
                    {
                        gst_no = a.a.a.a.accdet.gst_no,
                        serialnumber = a.a.a.a.a.sale.serialnumber,
                        Date = a.a.a.a.a.sale.Date,
                        amount = a.a.a.a.a.sale.amount,
                        StateCode = a.a.a.a.accdet.StateCode,
                        Reverse_charge = a.a.a.a.a.sale.Reverse_charge,
                        Invoice_type = a.a.a.a.a.sale.Invoice_type,
                        Supply_Type = a.a.a.a.a.sale.Supply_Type,
                        Calcu = a.a.a.salesItem.sales_item_Rid,
                        subtotal = a.a.a.salesItem.subtotal,
                        GSTper = a.a.a.salesItem.GSTper,
                        GSTamount = a.a.a.salesItem.GSTamount,
                        cessamount = a.a.a.salesItem.cessamount,
                        Ntty = "C"
                    })
                    .Where(x => GSTValidator.IsValidGSTIN(x.gst_no))
                    .ToList();

                // Purchase returns go through the same chain as sales returns. Here the item total
                // comes from TotalPrice instead of subtotal, and rows are tagged "D" instead of
                // "C". Only returns with gst_amount above zero survive the filter.
                var purchasereturns = purchaseReturn
                    .GroupJoin(accDetails, purchase => purchase.account_id, accdet => accdet.account_id, (purchase, accGroup) => new { purchase, accGroup })
                    .SelectMany(a => a.accGroup.DefaultIfEmpty(), (a, accdet) => new { a, accdet })
                    .Join(purchaseItems, a => a.a.purchase.purchase_Rid, purchaseItem => purchaseItem.purchase_Rid, (a, purchaseItem) => new { a, purchaseItem })
                    .Join(products, a => a.purchaseItem.product_id, product => product.product_id, (a, product) => new { a, product })
                    .Join(companyInfo, a => a.a.a.a.purchase.companyid, own => own.ID, (a, own) => new { a, own })
                    .Where(a => a.a.a.a.a.purchase.Date >= startDate1 && a.a.a.a.a.purchase.Date <= endDate1
                                && a.a.a.a.accdet != null
                                && a.a.a.a.a.purchase.gst_amount > 0
                                && !string.IsNullOrEmpty(a.a.a.a.accdet.gst_no))
                    .Select(a => new
                    {
                        gst_no = a.a.a.a.accdet.gst_no,
                        serialnumber = a.a.a.a.a.purchase.serialnumber,
                        Date = a.a.a.a.a.purchase.Date,
                        amount = a.a.a.a.a.purchase.amount,
                        StateCode = a.a.a.a.accdet.StateCode,
                        Reverse_charge = a.a.a.a.a.purchase.Reverse_charge,
                        Invoice_type = a.a.a.a.a.purchase.Invoice_type,
                        Supply_Type = a.a.a.a.a.purchase.Supply_Type,
                        Calcu = a.a.a.purchaseItem.purchase_item_Rid,
                        subtotal = a.a.a.purchaseItem.TotalPrice,
                        GSTper = a.a.a.purchaseItem.GSTper,
                        GSTamount = a.a.a.purchaseItem.GSTamount,
                        cessamount = a.a.a.purchaseItem.cessamount,
                        Ntty = "D"
                    })
                    .Where(x => GSTValidator.IsValidGSTIN(x.gst_no))
                    .ToList();

                // 3. Combine
                var mt = returns.Concat(purchasereturns)
                .Where(x => GSTValidator.IsValidGSTIN(x.gst_no))
                .GroupBy(g => new {
                    g.gst_no,
                    g.serialnumber,
                    g.Date,
                    g.amount,
                    g.StateCode,
                    g.Reverse_charge,
                    g.Invoice_type,
                    g.Supply_Type,
                    g.Ntty,
                    g.GSTper
                })
                .Select(grp => new CDNRExcel
                {
                    gst_no = grp.Key.gst_no,
                    receiver_name = "",
                    note_number = $"INV/{grp.Key.serialnumber}",
                    note_date = grp.Key.Date.ToString("dd-MM-yyyy"),
                    note_type = grp.Key.Ntty,
                    state_code = grp.Key.StateCode.Length >= 2 ? grp.Key.StateCode.Substring(0, 2) : grp.Key.StateCode,
                    reverse_charge = grp.Key.Reverse_charge,
                    note_supply_type = grp.Key.Supply_Type,
                    note_value = Math.Round(grp.Key.amount, 2, MidpointRounding.AwayFromZero),
                    rate = Math.Round(grp.Key.GSTper, 2, MidpointRounding.AwayFromZero),
                    taxable_value = Math.Round(grp.Sum(x => x.subtotal), 2, MidpointRounding.AwayFromZero),
                    cess_amount = Math.Round(grp.Sum(x => x.cessamount), 2, MidpointRounding.AwayFromZero)
                }).ToList();

                // The grouping key includes GSTper but not the item id. Items of one note at the
                // same rate merge, with taxable value and cess summed. A note with items at 5% and
                // 18% gives two rows sharing one note_number and the full note_value. For example,
                // items of 100.25 and 50.50 at 18% yield one row with taxable_value 150.75.
                // state_code keeps the first two characters, so "27-XYZ" becomes "27", and shorter
                // codes pass through unchanged.
                return mt;
            }
        }
    }
}
