/*
 * Produces the services GSTR-1 by overriding three steps of the goods screen, so the JSON, the
 * Excel sheets and the document grid read service invoices instead of sales. CreateJson groups raw
 * service items three ways: B2B invoices per recipient GSTIN, B2CL invoices per place of supply,
 * and B2CS totals per supply type, place and rate. Amounts are rounded to two places, and the
 * result is saved through the base class's JSON writer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.gst
{
    // GSTR-1 for services: the same screen as for goods, fed by the service invoices (`invoice`, `serviceitems`).
    public class ReturnGST2Control : ReturnGSTControl
    {
        public ReturnGST2Control(Panel parentPanel) : base(parentPanel, "GSTR-1 Services") { }

        /// <summary>
        /// Rounds half away from zero to two places: 2.345 gives 2.35, where the default banker's
        /// rounding would give 2.34.
        /// </summary>
        private static decimal R(decimal v) => Math.Round(v, 2, MidpointRounding.AwayFromZero);

        protected override void CreateJson(SQLiteConnection conn)
        {
            var (start, end, month) = Period();
            var owner = new models().GetOwnerInformation(CompanyID, conn);
            // Without an owner profile there is no filer GSTIN, and the method returns without
            // writing a file or telling the user.
            if (owner == null) return;
            // Items with an invalid GSTIN are dropped. The rest are grouped first into invoices by
            // every invoice-level field, then the invoices are grouped by recipient GSTIN.
            var b2b = models.GetB2BRawItemsServices(conn, CompanyID, start, end)
                .Where(x => GSTValidator.IsValidGSTIN(x.GstNo))
                .GroupBy(x => new { x.GstNo, x.SerialNumber, x.SaleDate, x.TotalAmount, x.StateCode, x.ReverseCharge, x.InvoiceType, x.SupplyType })
                .GroupBy(g => g.Key.GstNo)
                .Select(party => new B2B
                {
                    ctin = party.Key,
                    inv = party.Select(grp => new Invoice
                    {
                        inum = $"INV/{grp.Key.SerialNumber}",
                        idt = grp.Key.SaleDate.ToString("dd-MM-yyyy"),
                        val = R(grp.Key.TotalAmount),
                        pos = grp.Key.StateCode?.Length >= 2 ? grp.Key.StateCode.Substring(0, 2) : grp.Key.StateCode,
                        rchrg = grp.Key.ReverseCharge,
                        inv_typ = grp.Key.InvoiceType,
                        itms = grp.Select(x => new Item { num = x.SalesItemId, itm_det = Details(x.Subtotal, x.GstPer, x.GstAmount, x.CessAmount, grp.Key.SupplyType) }).ToList()
                    }).ToList()
                }).ToList();
            // B2CL groups by state code first, then into invoices by sale id and header fields.
            // Its items carry IGST only, with no CGST or SGST split.
            var b2cl = models.GetB2CLRawItemsServices(conn, CompanyID, start, end)
                .GroupBy(x => x.StateCode)
                .Select(state => new B2CL
                {
                    pos = state.Key?.Length >= 2 ? state.Key.Substring(0, 2) : state.Key,
                    inv = state.GroupBy(x => new { x.SaleId, x.SerialNumber, x.SaleDate, x.TotalAmount }).Select(grp => new InvoiceL
                    {
                        inum = $"INV/{grp.Key.SerialNumber}",
                        idt = grp.Key.SaleDate.ToString("dd-MM-yyyy"),
                        val = R(grp.Key.TotalAmount),
                        itms = grp.Select(x => new Item2 { num = x.SalesItemId, itm_det = new ItemDetails2 { txval = R(x.Subtotal), rt = R(x.GstPer), iamt = R(x.GstAmount), csamt = R(x.CessAmount) } }).ToList()
                    }).ToList()
                }).ToList();
            // B2CS sums taxable value, GST and cess over all items sharing supply type, full place
            // of supply and rate, then splits the tax as Details does.
            var b2cs = models.GetB2CSRawItemsServices(conn, CompanyID, start, end)
                .GroupBy(x => new { x.sply_ty, x.full_pos, x.gstper })
                .Select(grp =>
                {
                    var d = Details(grp.Sum(x => x.subtotal), grp.Key.gstper, grp.Sum(x => x.gst_amount), grp.Sum(x => x.cess_amount), grp.Key.sply_ty);
                    // The place of supply is the first two characters of the state code, or the
                    // code itself when it is shorter or null.
                    return new B2CS { sply_ty = grp.Key.sply_ty, typ = "OE", pos = grp.Key.full_pos?.Length >= 2 ? grp.Key.full_pos.Substring(0, 2) : grp.Key.full_pos, txval = d.txval, rt = d.rt, iamt = d.iamt, camt = d.camt, samt = d.samt, csamt = d.csamt };
                }).ToList();
            // fp is month and year, e.g. March 2024 gives 032024, and it also names the saved
            // file.
            SaveGSTRJsonFile(new GSTJson { gstin = owner.GSTno, fp = month.ToString("MMyyyy"), version = "GST3.2.1", hash = "hash", b2b = b2b, b2cl = b2cl, b2cs = b2cs });
        }

        /// <summary>
        /// Inter-State puts all the tax in IGST; any other supply type splits it into equal CGST
        /// and SGST halves, e.g. GST 18 gives 9 and 9.
        /// </summary>
        private static ItemDetails Details(decimal taxable, decimal rate, decimal gst, decimal cess, string supplyType) => new ItemDetails
        {
            txval = R(taxable), rt = R(rate), csamt = R(cess),
            iamt = supplyType == "Inter-State" ? R(gst) : 0,
            camt = supplyType == "Inter-State" ? 0 : R(gst / 2),
            samt = supplyType == "Inter-State" ? 0 : R(gst / 2),
        };

        /// <summary>
        /// Yields only the B2B, B2CL and B2CS sheets, from the service queries; the goods screen's
        /// credit-note and HSN sheets are not produced here.
        /// </summary>
        protected override IEnumerable<(string Sheet, IEnumerable<object> Rows)> ExcelSheets(SQLiteConnection conn, long start, long end)
        {
            yield return ("b2b", models.getB2BExcelDataService(conn, CompanyID, start, end));
            yield return ("b2cl", models.getB2CLExcelDataService(conn, CompanyID, start, end));
            yield return ("b2cs", models.getB2CSExcelDataService(conn, CompanyID, start, end));
        }

        /// <summary>
        /// Lists the range's service invoices that carry GST, typed Service, with the taxable value
        /// taken as total less GST and cess. The party's GSTIN comes from the first detail row of
        /// its account.
        /// </summary>
        protected override DataTable Documents(SQLiteConnection conn, DateOnly from, DateOnly to)
        {
            var m = new models();
            var accounts = m.FinancialList(conn, CompanyID).ToDictionary(a => a.account_id, a => a.account_name);
            var gstins = m.AccountDetailsList(CompanyID, conn).GroupBy(d => d.account_id).ToDictionary(g => g.Key, g => g.First().gst_no);
            var table = NewDocumentTable();
            foreach (var s in m.InvoiceListById(CompanyID, conn).Where(s => s.service_date >= from && s.service_date <= to && s.gst_amount > 0))
                table.Rows.Add(s.invoice_id, "Service", s.serialnumber, s.service_date.ToString("dd/MM/yyyy"), accounts.TryGetValue(s.account_id, out var n) ? n : "",
                    gstins.TryGetValue(s.account_id, out var g) ? g : "", s.total_amount - s.gst_amount - s.cess_amount, s.gst_amount, s.cess_amount, s.total_amount);
            return table;
        }
    }
}
