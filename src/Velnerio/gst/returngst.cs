/*
 * Builds, for one company and an inclusive date range, a list of CDNURExcel rows from its sales
 * returns and purchase returns. Each kind of return is joined to its items, products, owning
 * company, account details and cash party details, then filtered the same way. The two lists are
 * then merged and grouped so that each return becomes one row. The grouped values are then rounded
 * and formatted for export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.SQLite;
using Velnerio.data;

namespace Velnerio.gst
{
    public partial class ReturnGSTControl : UserControl
    {
        #region GetCDNURData
        private List<CDNURExcel> GetCDNURData(int companyid, DateOnly startDate1, DateOnly endDate1)
        {
            // The models instance supplies every list used in the joins, and each list is read
            // through the single connection opened below.
            models mdl = new models();
            string dbPath = models.GetDBpath();

            // The using block disposes the connection on exit, so both queries and the grouping
            // finish with ToList inside it.
            using (SQLiteConnection db = new SQLiteConnection("Data Source=" + dbPath))
            {
                // The connection is opened before any models call that is given db.
                db.Open();

                // First Query (SalesReturn, ownerinformation, Account_details, cashpartydetails)
                var query1 = mdl.SalesReturnListById(companyid, db)
                    .Join(mdl.SalesReturnItems(companyid, db), sale => sale.sales_Rid, salesItem => salesItem.sales_Rid, (sale, salesItem) => new { sale, salesItem })
                    .Join(mdl.ProductList(db, companyid), a => a.salesItem.product_id, product => product.product_id, (a, product) => new { a, product })
                    .Join(mdl.CompanyList(db), a => a.a.sale.companyid, own => own.ID, (a, own) => new { a, own })
                    .GroupJoin(mdl.AccountDetailsList(companyid, db), a => a.a.a.sale.account_id, accdet => accdet.account_id, (a, accGroup) => new { a, accGroup })
                    .SelectMany(a => a.accGroup.DefaultIfEmpty(), (a, accdet) => new { a, accdet })
                    .GroupJoin(mdl.CashPartyDetailsList(companyid, db), a => new { related_id = a.a.a.a.a.sale.sales_Rid, type = "SalesReturn" }, cpd => new { cpd.related_id, type = cpd.type }, (a, cpdGroup) => new { a, cpdGroup })
                    .SelectMany(a => a.cpdGroup.DefaultIfEmpty(), (a, cpd) => new { a, cpd })
                    .Where(a => a.a.a.a.a.a.a.sale.Date >= startDate1 && a.a.a.a.a.a.a.sale.Date <= endDate1 && a.a.a.a.a.a.a.sale.Supply_Type == "Inter-State" && a.a.a.a.a.a.a.sale.gst_amount > 0 && a.a.a.accdet != null && a.a.a.a.a.own.StateCode != a.a.a.accdet.StateCode && (a.a.a.accdet.gst_no == "-" || string.IsNullOrEmpty(a.a.a.accdet.gst_no)))
                    .Select(a => new
                    {
                        a.a.a.a.a.a.a.sale.serialnumber,
                        a.a.a.a.a.a.a.sale.Date,
                        a.a.a.a.a.a.a.sale.amount,
                        StateCode = a.a.a.accdet != null ? a.a.a.accdet.StateCode : a.cpd != null ? a.cpd.stateCode : "None",
                        item_Rid = a.a.a.a.a.a.a.salesItem.sales_item_Rid,
                        subtotal = a.a.a.a.a.a.a.salesItem.subtotal,
                        GSTper = a.a.a.a.a.a.a.salesItem.GSTper,
                        GSTamount = a.a.a.a.a.a.a.salesItem.GSTamount,
                        cessamount = a.a.a.a.a.a.a.salesItem.cessamount,
                        Typ = "C",
                        Ntty = "B2CL"
                    }).ToList();

                // This mirrors the sales-return query, with two differences: the cash party
                // details are matched on type "PurchaseReturn", and the taxable base is the item's
                // TotalPrice instead of subtotal. Rows are kept only if they fall inside the date
                // range and are Inter-State with gst_amount above zero. The party must also have
                // account details whose state code differs from the company's, with gst_no empty
                // or "-". Products are an inner join, so an item whose product_id has no product
                // match is dropped. Matching rows are tagged Typ "D", where sales returns are
                // tagged "C".
                var query2 = mdl.PurchaseReturnListById(companyid, db)
                    .Join(mdl.PurchaseReturnItems(companyid, db), purchase => purchase.purchase_Rid, purchaseItem => purchaseItem.purchase_Rid, (purchase, purchaseItem) => new { purchase, purchaseItem })
                    .Join(mdl.ProductList(db, companyid), a => a.purchaseItem.product_id, product => product.product_id, (a, product) => new { a, product })
                    .Join(mdl.CompanyList(db), a => a.a.purchase.companyid, own => own.ID, (a, own) => new { a, own })
                    .GroupJoin(mdl.AccountDetailsList(companyid, db), a => a.a.a.purchase.account_id, accdet => accdet.account_id, (a, accGroup) => new { a, accGroup })
                    .SelectMany(a => a.accGroup.DefaultIfEmpty(), (a, accdet) => new { a, accdet })
                    .GroupJoin(mdl.CashPartyDetailsList(companyid, db), a => new { related_id = a.a.a.a.a.purchase.purchase_Rid, type = "PurchaseReturn" }, cpd => new { cpd.related_id, type = cpd.type }, (a, cpdGroup) => new { a, cpdGroup })
                    .SelectMany(a => a.cpdGroup.DefaultIfEmpty(), (a, cpd) => new { a, cpd })
                    .Where(a => a.a.a.a.a.a.a.purchase.Date >= startDate1 && a.a.a.a.a.a.a.purchase.Date <= endDate1 && a.a.a.accdet != null && a.a.a.a.a.a.a.purchase.gst_amount > 0
                    && a.a.a.a.a.a.a.purchase.Supply_Type == "Inter-State" && a.a.a.a.a.own.StateCode != a.a.a.accdet.StateCode && (a.a.a.accdet.gst_no == "-" || string.IsNullOrEmpty(a.a.a.accdet.gst_no)))
                    .Select(a => new
                    {
                        a.a.a.a.a.a.a.purchase.serialnumber,
                        a.a.a.a.a.a.a.purchase.Date,
                        a.a.a.a.a.a.a.purchase.amount,
                        StateCode = a.a.a.accdet != null ? a.a.a.accdet.StateCode : a.cpd != null ? a.cpd.stateCode : "None",
                        item_Rid = a.a.a.a.a.a.a.purchaseItem.purchase_item_Rid,
                        subtotal = a.a.a.a.a.a.a.purchaseItem.TotalPrice,
                        GSTper = a.a.a.a.a.a.a.purchaseItem.GSTper,
                        GSTamount = a.a.a.a.a.a.a.purchaseItem.GSTamount,
                        cessamount = a.a.a.a.a.a.a.purchaseItem.cessamount,
                        Typ = "D",
                        Ntty = "B2CL"
                    }).ToList();

                // Item rows that share serial number, date, amount, state code, note type and Typ
                // collapse into one note. A sales return and a purchase return with equal values
                // stay apart because Typ differs. Rate is the plain average of the item
                // percentages, not weighted by value: items at 12 and 18 give 15. Taxable value
                // and cess are sums over the items. The state code is cut to its first two
                // characters, so "27AB" becomes "27", while a shorter code is kept whole. Rounding
                // to two places uses AwayFromZero, so 0.125 becomes 0.13 rather than 0.12.
                var result = query1.Concat(query2).GroupBy(grp => new
                {
                    grp.serialnumber,
                    grp.Date,
                    grp.amount,
                    grp.StateCode,
                    grp.Ntty,
                    grp.Typ
                }).Select(grp => new CDNURExcel
                {
                    note_supply_type = grp.Key.Typ,
                    note_number = $"INV/{grp.Key.serialnumber}",
                    note_date = grp.Key.Date.ToString("dd-MM-yyyy"),
                    note_type = grp.Key.Ntty,
                    state_code = grp.Key.StateCode.Length >= 2 ? grp.Key.StateCode.Substring(0, 2) : grp.Key.StateCode,
                    note_value = Math.Round(grp.Key.amount, 2, MidpointRounding.AwayFromZero),
                    rate = Math.Round(grp.Average(x => x.GSTper), 2, MidpointRounding.AwayFromZero),
                    taxable_value = Math.Round(grp.Sum(x => x.subtotal), 2, MidpointRounding.AwayFromZero),
                    cess_amount = Math.Round(grp.Sum(x => x.cessamount), 2, MidpointRounding.AwayFromZero)
                }).ToList();

                // The list is complete at this point, so the caller gets plain objects that no
                // longer need the connection.
                return result;
            }
        #endregion
        }

    }
}
