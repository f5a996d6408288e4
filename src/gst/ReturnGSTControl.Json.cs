/*
 * Builds a GST return JSON for one company and date range from its sales, sales returns and
 * purchase returns, read through the models list methods over the given SQLite connection.
 * CreateJsonfile chains LINQ joins and groupings, each filling one section of a GSTJson: notes to
 * registered parties (cdnr), inter-state notes to unregistered parties (cdnur), an HSN summary,
 * registered-party invoices (b2b), large inter-state unregistered invoices (b2cl) and pooled
 * unregistered sales (b2cs). cdnr, cdnur and hsn are set when the object is created and the rest
 * afterwards; the result goes to SaveGSTRJson, unless the company row is missing, in which case
 * nothing is saved.
 */
using System.Data.SQLite;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography;
using Velnerio.data;
using Velnerio.gst;

namespace Velnerio.gst
{
    public partial class ReturnGSTControl : UserControl
    {
        /// <summary>
        /// startdate and enddate are Unix-millisecond timestamps; every section filters on the
        /// dates they fall on, inclusive at both ends.
        /// </summary>
        private void CreateJsonfile(int companyid, long startdate, long enddate, SQLiteConnection conn, DateTime fpdate)
        {
            var start_Date = DateTimeConverter.FromUnixMilliseconds(startdate);
            var end_Date = DateTimeConverter.FromUnixMilliseconds(enddate);

            // Reducing to DateOnly drops the time of day, so a record dated on the end day still
            // matches even if enddate carries an early time on that day.
            var start = DateOnly.FromDateTime(start_Date);
            var end = DateOnly.FromDateTime(end_Date);

            // One models instance serves every query below; each query calls its list methods
            // again rather than sharing loaded lists, except the HSN master list, which is
            // materialised once.
            var models = new models();

            // Sales returns become credit notes ("C"). The left join on account details followed
            // by accdet is not null acts as an inner join, so only returns in range, with GST
            // above zero and a non-empty party GSTIN, pass. The product and company joins are
            // inner, so an item whose product or company has no match is dropped. Each row is one
            // return item carrying its return's header fields.
            var query = from salesReturn in models.SalesReturnListById(companyid, conn)
                        join accdet in models.AccountDetailsList(companyid, conn)
                            on salesReturn.account_id equals accdet.account_id into accGroup
                        from accdet in accGroup.DefaultIfEmpty()
                        join salesItem in models.SalesReturnItems(companyid, conn)
                            on salesReturn.sales_Rid equals salesItem.sales_Rid
                        join product in models.ProductList(conn, companyid)
                            on salesItem.product_id equals product.product_id
                        join own in models.CompanyList(conn) on salesReturn.companyid equals own.ID
                        where salesReturn.Date >= start && salesReturn.Date <= end && accdet is not null && salesReturn.gst_amount > 0 && !string.IsNullOrEmpty(accdet.gst_no)
                        select new
                        {
                            // Header fields are repeated on every item row so the grouping below
                            // can rebuild one note per return from them.
                            accdet.gst_no,
                            salesReturn.serialnumber,
                            salesReturn.Date,
                            salesReturn.amount,
                            accdet.StateCode,
                            salesReturn.Reverse_charge,
                            salesReturn.Invoice_type,
                            salesReturn.Supply_Type,
                            item_id = salesItem.sales_item_Rid,
                            salesItem.subtotal,
                            salesItem.GSTper,
                            salesItem.GSTamount,
                            salesItem.cessamount,
                            Ntty = "C"
                        };

            // The format check runs on each row's GSTIN after the query; a return whose party
            // GSTIN fails GSTValidator.IsValidGSTIN leaves no note at all.
            var salesReturnNotes = query.Where(x => GSTValidator.IsValidGSTIN(x.gst_no)).ToList();


            // Mirror of the sales-return query for purchase returns, which become debit notes
            // ("D").
            var query2 = from purchaseReturn in models.PurchaseReturnListById(companyid, conn)
                         join accdet in models.AccountDetailsList(companyid, conn)
                             on purchaseReturn.account_id equals accdet.account_id into accGroup
                         from accdet in accGroup.DefaultIfEmpty()
                         join purchaseItem in models.PurchaseReturnItems(companyid, conn)
                             on purchaseReturn.purchase_Rid equals purchaseItem.purchase_Rid
                         join product in models.ProductList(conn, companyid)
                             on purchaseItem.product_id equals product.product_id
                         join own in models.CompanyList(conn) on purchaseReturn.companyid equals own.ID
                         where purchaseReturn.Date >= start && purchaseReturn.Date <= end && accdet is not null && purchaseReturn.gst_amount > 0 && !string.IsNullOrEmpty(accdet.gst_no)
                         select new
                         {
                             // Property names, order and types must match the sales-return
                             // projection exactly, which is why TotalPrice is projected as
                             // subtotal; otherwise the two anonymous types differ and the Concat
                             // below will not compile.
                             accdet.gst_no,
                             purchaseReturn.serialnumber,
                             purchaseReturn.Date,
                             purchaseReturn.amount,
                             accdet.StateCode,
                             purchaseReturn.Reverse_charge,
                             purchaseReturn.Invoice_type,
                             purchaseReturn.Supply_Type,
                             item_id = purchaseItem.purchase_item_Rid,
                             subtotal = purchaseItem.TotalPrice,
                             purchaseItem.GSTper,
                             purchaseItem.GSTamount,
                             purchaseItem.cessamount,
                             Ntty = "D"
                         };

            // Same GSTIN format filter as for sales returns.
            var purchaseReturnNotes = query2.Where(x => GSTValidator.IsValidGSTIN(x.gst_no)).ToList();

            // Rows are grouped on every header field plus Ntty, so each group is one return, and a
            // sales return and a purchase return with the same serial number stay apart. Each
            // group becomes its own Cdnr holding exactly one note, so a party with three notes
            // appears as three Cdnr entries sharing one Ctin.
            var cdnrGroup = salesReturnNotes.Concat(purchaseReturnNotes)
            .GroupBy(g => new { g.gst_no, g.serialnumber, g.Date, g.amount, g.StateCode, g.Reverse_charge, g.Invoice_type, g.Supply_Type, g.Ntty })
            .Select(grp => new Cdnr
            {
                Ctin = grp.Key.gst_no,
                Nt = new List<NoteCDR>()
                {
                new NoteCDR
                {
                    // Nt_Num prefixes the serial with INV/ for both note types; dates render as
                    // dd-MM-yyyy, so day 5 of month 7 gives 05-07-yyyy; values round to two places
                    // away from zero, so 10.125 becomes 10.13. Pos keeps the first two characters
                    // of the state code and passes shorter codes unchanged. An Inter-State item
                    // with GSTamount 180 gives Iamt 180 and Camt = Samt = 0; any other supply type
                    // gives Iamt 0 and Camt = Samt = 90. Num is the item's database id, not its
                    // position.
                    Nt_Num = $"INV/{grp.Key.serialnumber}",
                    Nt_Dt = grp.Key.Date.ToString("dd-MM-yyyy"),
                    Ntty = grp.Key.Ntty,
                    Val = Math.Round(grp.Key.amount, 2, MidpointRounding.AwayFromZero),
                    Pos = grp.Key.StateCode.Length >= 2 ? grp.Key.StateCode.Substring(0, 2) : grp.Key.StateCode,
                    Rchrg = grp.Key.Reverse_charge,
                    Itms = grp.Select(x => new ItemCDR
                    {
                        Num = x.item_id,
                        Itm_Det = new ItemDetailCDR
                        {
                            Txval = Math.Round(x.subtotal, 2, MidpointRounding.AwayFromZero),
                            Rt = Math.Round(x.GSTper, 2, MidpointRounding.AwayFromZero),
                            Iamt = grp.Key.Supply_Type == "Inter-State" ? Math.Round(x.GSTamount, 2, MidpointRounding.AwayFromZero) : 0,
                            Camt = grp.Key.Supply_Type == "Inter-State" ? 0 : Math.Round(x.GSTamount / 2, 2, MidpointRounding.AwayFromZero),
                            Samt = grp.Key.Supply_Type == "Inter-State" ? 0 : Math.Round(x.GSTamount / 2, 2, MidpointRounding.AwayFromZero),
                            Csamt = Math.Round(x.cessamount, 2, MidpointRounding.AwayFromZero)
                        }
                    }).ToList(),
                    Inv_Typ = grp.Key.Invoice_type
                }
                }
            })
            .ToList();


            // Inter-State sales returns with GST, for parties without a usable GSTIN, feed cdnur.
            // The cash-party left join matches on both the return id and the literal type
            // "SalesReturn". In the where clause && binds tighter than ||, so a return with no
            // account row passes regardless of state, while one with an account row needs a state
            // code different from the company's and a GSTIN of "-" or empty.
            var query3 = from salesReturn in models.SalesReturnListById(companyid, conn)
                         join accdet in models.AccountDetailsList(companyid, conn)
                             on salesReturn.account_id equals accdet.account_id into accGroup
                         from accdet in accGroup.DefaultIfEmpty()
                         join salesItem in models.SalesReturnItems(companyid, conn)
                             on salesReturn.sales_Rid equals salesItem.sales_Rid
                         join product in models.ProductList(conn, companyid)
                             on salesItem.product_id equals product.product_id
                         join own in models.CompanyList(conn) on salesReturn.companyid equals own.ID
                         join cpd in models.CashPartyDetailsList(companyid, conn)
                         on new { id = salesReturn.sales_Rid, type = "SalesReturn" } equals new { id = cpd.related_id, type = cpd.type } into cpdGroup
                         from cpd in cpdGroup.DefaultIfEmpty()
                         where salesReturn.Date >= start && salesReturn.Date <= end
                         && salesReturn.Supply_Type == "Inter-State" && salesReturn.gst_amount > 0
                         && (accdet is null || own.StateCode != accdet.StateCode &&
                         (accdet.gst_no == "-" || string.IsNullOrEmpty(accdet.gst_no)))
                         select new
                         {
                             // StateCode falls back from the account to the cash-party row and
                             // then to the literal "None", which Pos below cuts to "No".
                             salesReturn.serialnumber,
                             salesReturn.Date,
                             salesReturn.amount,
                             StateCode = accdet is not null ? accdet.StateCode : cpd is not null ? cpd.stateCode : "None",
                             item_id = salesItem.sales_item_Rid,
                             salesItem.subtotal,
                             salesItem.GSTper,
                             salesItem.GSTamount,
                             salesItem.cessamount,
                             Ntty = "C",
                             Typ = "B2CL"
                         };



            // Purchase-return counterpart giving debit notes ("D"); here an account row is
            // required, its state code must differ from the company's, and its GSTIN must be "-"
            // or empty.
            var query4 = from purchaseReturn in models.PurchaseReturnListById(companyid, conn)
                         join accdet in models.AccountDetailsList(companyid, conn)
                             on purchaseReturn.account_id equals accdet.account_id into accGroup
                         from accdet in accGroup.DefaultIfEmpty()
                         join purchaseItem in models.PurchaseReturnItems(companyid, conn)
                             on purchaseReturn.purchase_Rid equals purchaseItem.purchase_Rid
                         join product in models.ProductList(conn, companyid)
                             on purchaseItem.product_id equals product.product_id
                         join own in models.CompanyList(conn) on purchaseReturn.companyid equals own.ID
                         join cpd in models.CashPartyDetailsList(companyid, conn) on
                         new { id = purchaseReturn.purchase_Rid, type = "PurchaseReturn" } equals new { id = cpd.related_id, type = cpd.type } into cpdGroup
                         from cpd in cpdGroup.DefaultIfEmpty()
                         where purchaseReturn.Date >= start && purchaseReturn.Date <= end && purchaseReturn.gst_amount > 0
                         && purchaseReturn.Supply_Type == "Inter-State" && accdet is not null
                         && own.StateCode != accdet.StateCode &&
                         (accdet.gst_no == "-" || string.IsNullOrEmpty(accdet.gst_no))
                         select new
                         {
                             // Shape matches the sales-return projection above, with TotalPrice
                             // renamed to subtotal, so Concat accepts both.
                             purchaseReturn.serialnumber,
                             purchaseReturn.Date,
                             purchaseReturn.amount,
                             StateCode = accdet is not null ? accdet.StateCode : cpd is not null ? cpd.stateCode : "None",
                             item_id = purchaseItem.purchase_item_Rid,
                             subtotal = purchaseItem.TotalPrice,
                             purchaseItem.GSTper,
                             purchaseItem.GSTamount,
                             purchaseItem.cessamount,
                             Ntty = "D",
                             Typ = "B2CL"
                         };

            // One group per note, keyed on header fields, Ntty and the fixed Typ "B2CL". All tax
            // goes to Iamt with no central/state split, since both source queries admit only
            // Inter-State returns. Unlike cdnr, each group is a flat Cdnur entry with no party
            // GSTIN.
            var cdnurGroup = query3.Concat(query4)
             .GroupBy(g => new { g.serialnumber, g.Date, g.amount, g.StateCode, g.Ntty, g.Typ })
             .Select(grp => new Cdnur
             {
                 Nt_Num = $"INV/{grp.Key.serialnumber}",
                 Nt_Dt = grp.Key.Date.ToString("dd-MM-yyyy"),
                 Ntty = grp.Key.Ntty,
                 Val = Math.Round(grp.Key.amount, 2, MidpointRounding.AwayFromZero),
                 Typ = grp.Key.Typ,
                 Itms = grp.Select(x => new ItemCDUR
                 {
                     Itm_Det = new ItemDetailCDUR
                     {
                         Txval = Math.Round(x.subtotal, 2, MidpointRounding.AwayFromZero),
                         Rt = Math.Round(x.GSTper, 2, MidpointRounding.AwayFromZero),
                         Iamt = Math.Round(x.GSTamount, 2, MidpointRounding.AwayFromZero),
                         Csamt = Math.Round(x.cessamount, 2, MidpointRounding.AwayFromZero),
                     },
                     Num = x.item_id
                 }).ToList(),
                 Pos = grp.Key.StateCode.Length >= 2 ? grp.Key.StateCode.Substring(0, 2) : grp.Key.StateCode,
             })
              .ToList();


            // Extract HSN codes first
            var query5 = from sale in models.SalesListById(conn, companyid)
                         join accdet in models.AccountDetailsList(companyid, conn)
                             on sale.account_id equals accdet.account_id into accGroup
                         from accdet in accGroup.DefaultIfEmpty()
                         join salesItem in models.SalesItems(companyid, conn)
                             on sale.sale_id equals salesItem.sale_id
                         join product in models.ProductList(conn, companyid) on salesItem.product_id equals product.product_id
                         join owm in models.CompanyList(conn) on sale.companyid equals owm.ID
                         select new
                         {
                             // Query5 has no filter of its own and its account join is a left
                             // join, so sales with or without a party are kept; the date and GST
                             // filters are applied by the grouping below. Whole rows are carried
                             // forward so that grouping can reach product, item and sale fields.
                             companyid = sale.companyid,
                             own = owm,
                             sale,
                             product,
                             salesItem,
                             accdet
                         };

            // Sales in range with GST are grouped by product sku, category, item unit and GST
            // rate, so one sku sold in two units or at two rates gives separate rows. Within a
            // group Iamt sums only Inter-State items, while Camt and Samt each sum half the GST of
            // the rest; a group mixing both supply types fills all three. A null sku becomes
            // "N/A".
            var hsnEntries = query5.Where(x => x.sale.sale_date >= start && x.sale.sale_date <= end && x.sale.gst_amount > 0)
            .GroupBy(x => new { x.product.sku, x.product.Categories, x.salesItem.Unit, x.salesItem.GSTper })
            .Select(g => new
            {
                Hsn_sc = g.Key.sku != null ? g.Key.sku : "N/A",
                Desc = "",
                UQC = g.Key.Unit,
                QTY = g.Sum(e => e.salesItem.quantity),
                Txval = Math.Round(g.Sum(e => e.salesItem.subtotal), 2, MidpointRounding.AwayFromZero),
                rate = Math.Round(g.Key.GSTper, 2, MidpointRounding.AwayFromZero),
                Iamt = Math.Round(g.Where(e => e.sale.Supply_Type == "Inter-State").Sum(e => e.salesItem.GSTamount), 2, MidpointRounding.AwayFromZero),
                Camt = Math.Round(g.Where(e => e.sale.Supply_Type != "Inter-State").Sum(e => e.salesItem.GSTamount / 2), 2, MidpointRounding.AwayFromZero),
                Samt = Math.Round(g.Where(e => e.sale.Supply_Type != "Inter-State").Sum(e => e.salesItem.GSTamount / 2), 2, MidpointRounding.AwayFromZero),
                Csamt = Math.Round(g.Sum(e => e.salesItem.cessamount), 2, MidpointRounding.AwayFromZero),
                invtxval = Math.Round(g.Sum(e => e.salesItem.subtotal) + g.Sum(e => e.salesItem.cessamount) + g.Sum(e => e.salesItem.GSTamount), 2, MidpointRounding.AwayFromZero),
            })
            .ToList();

            // The HSN master list is materialised once and searched for every entry below.
            var hsnCodes = models.HSNList(conn).ToList();

            // Entries whose code is empty or absent from the master list are dropped, including
            // "N/A" unless the list holds that code. Numbering uses the index after this filter,
            // so num runs without gaps: if the second of three entries is dropped, the others
            // become 1 and 2.
            var hsnData = hsnEntries
            .Where(item => !string.IsNullOrEmpty(item.Hsn_sc) && hsnCodes.Any(h => h.HSN_CD == item.Hsn_sc))
            .Select((item, index) =>
            {
                // The description comes from the first master row with a matching code; "Not
                // Available" is used only if that lookup yields null.
                var hsnInfo = hsnCodes.FirstOrDefault(h => h.HSN_CD == item.Hsn_sc);
                return new HSNItem
                {
                    num = index + 1,
                    hsn_sc = item.Hsn_sc,
                    desc = hsnInfo?.HSN_Description ?? "Not Available",
                    uqc = item.UQC,
                    qty = item.QTY,
                    rt = item.rate,
                    txval = item.Txval,
                    iamt = item.Iamt,
                    camt = item.Camt,
                    samt = item.Samt,
                    csamt = item.Csamt
                };
            })
            .ToList();


            // The company row supplies the GSTIN for the JSON; if none matches companyid the
            // method returns here and nothing is saved, even though the note and HSN sections have
            // already been built.
            var owner = models.CompanyList(conn).FirstOrDefault(p => p.ID == companyid);
            if (owner == null) return;

            // Process Data
            var fp = start.ToString("MMyyyy");

            // fp is the month and four-digit year of the range start, so a start in March gives
            // "03" followed by the year; the end date plays no part in it. The version and hash
            // are fixed literals.
            var gstJson = new GSTJson
            {
                gstin = owner.GSTno,
                fp = fp,
                version = "GST3.2.1",
                hash = "hash",
                cdnr = cdnrGroup,
                cdnur = cdnurGroup,
                hsn = new HSN { data = hsnData }
            };


            // Query 8
            var query8 = from sale in models.SalesListById(conn, companyid)
                         join accdet in models.AccountDetailsList(companyid, conn)
                             on sale.account_id equals accdet.account_id
                         join salesItem in models.SalesItems(companyid, conn)
                             on sale.sale_id equals salesItem.sale_id
                         join product in models.ProductList(conn, companyid) on salesItem.product_id equals product.product_id
                         join owm in models.CompanyList(conn) on sale.companyid equals owm.ID
                         where sale.sale_date >= start && sale.sale_date <= end && sale.gst_amount > 0
                         && accdet is not null && !string.IsNullOrEmpty(accdet.gst_no)
                         select new
                         {
                             // Query 8 uses inner joins throughout, so a sale with no account row
                             // is excluded; only parties with a non-empty GSTIN are kept, and the
                             // format check follows below. Each row is one sale item.
                             accdet.gst_no,
                             sale.serialnumber,
                             sale.sale_date,
                             sale.total_amount,
                             accdet.StateCode,
                             sale.Reverse_charge,
                             sale.Invoice_type,
                             sale.Supply_Type,
                             salesItem.sales_item_id,
                             salesItem.subtotal,
                             salesItem.GSTper,
                             salesItem.GSTamount,
                             salesItem.cessamount
                         };

            // Same pattern as cdnr: one group per invoice keyed on its header fields, each wrapped
            // in its own B2B entry with a single Invoice, so several invoices to one GSTIN give
            // several entries with the same ctin. The tax split follows Supply_Type as for notes.
            gstJson.b2b = query8
            .Where(x => GSTValidator.IsValidGSTIN(x.gst_no))
            .GroupBy(g => new { g.gst_no, g.serialnumber, g.sale_date, g.total_amount, g.StateCode, g.Reverse_charge, g.Invoice_type, g.Supply_Type })
            .Select(grp => new B2B
            {
                ctin = grp.Key.gst_no,
                inv = new List<Invoice>()
                {
                new Invoice
                {
                    // val is the sale's total_amount rounded, not a sum of item values; num is the
                    // sales item id.
                    inum = $"INV/{grp.Key.serialnumber}",
                    idt = grp.Key.sale_date.ToString("dd-MM-yyyy"),
                    val = Math.Round(grp.Key.total_amount, 2, MidpointRounding.AwayFromZero),
                    pos = grp.Key.StateCode.Length >= 2 ? grp.Key.StateCode.Substring(0, 2) : grp.Key.StateCode,
                    rchrg = grp.Key.Reverse_charge,
                    inv_typ = grp.Key.Invoice_type,
                    itms = grp.Select(item => new Item
                    {
                        num = item.sales_item_id,
                        itm_det = new ItemDetails
                        {
                            txval = Math.Round(item.subtotal, 2, MidpointRounding.AwayFromZero),
                            rt = Math.Round(item.GSTper, 2, MidpointRounding.AwayFromZero),
                            iamt = grp.Key.Supply_Type == "Inter-State" ? Math.Round(item.GSTamount, 2, MidpointRounding.AwayFromZero) : 0,
                            camt = grp.Key.Supply_Type == "Inter-State" ? 0 : Math.Round(item.GSTamount / 2, 2, MidpointRounding.AwayFromZero),
                            samt = grp.Key.Supply_Type == "Inter-State" ? 0 : Math.Round(item.GSTamount / 2, 2, MidpointRounding.AwayFromZero),
                            csamt = Math.Round(item.cessamount, 2, MidpointRounding.AwayFromZero)
                        }
                    }).ToList()
                }
                }
            })
            .ToList();

            // Query 11
            var query11 = from sale in models.SalesListById(conn, companyid)
                          join accdet in models.AccountDetailsList(companyid, conn)
                          on sale.account_id equals accdet.account_id into accGroup
                          from accdet in accGroup.DefaultIfEmpty()
                          join saleItem in models.SalesItems(companyid, conn)
                          on sale.sale_id equals saleItem.sale_id
                          join product in models.ProductList(conn, companyid) on saleItem.product_id equals product.product_id
                          join owm in models.CompanyList(conn) on sale.companyid equals owm.ID
                          join cpd in models.CashPartyDetailsList(companyid, conn)
                          on new { id = sale.sale_id, type = "Sales" } equals new { id = cpd.related_id, type = cpd.type } into cpdGroup
                          from cpd in cpdGroup.DefaultIfEmpty()
                          where sale.sale_date >= start && sale.sale_date <= end
                          && sale.Supply_Type == "Inter-State"
                          && sale.gst_amount > 0
                          && sale.total_amount > 100000
                          && (accdet is null ? cpd is not null :
                          owm.StateCode != accdet.StateCode &&
                          (accdet.gst_no == "-" || string.IsNullOrEmpty(accdet.gst_no)))
                          select new
                          {
                              // Query 11 picks Inter-State sales with GST whose total exceeds
                              // 100000. With no account row, a cash-party row of type "Sales" must
                              // exist; with one, its state must differ from the company's and its
                              // GSTIN be "-" or empty. So for a sale with no account, StateCode
                              // always comes from the cash party.
                              StateCode = accdet != null ? accdet.StateCode : cpd != null ? cpd.stateCode : null,
                              Sale = sale,
                              SalesItem = saleItem
                          };

            // Items are regrouped per sale id, so each sale yields one invoice carrying its own
            // items; the other key fields are constant within a sale.
            var query12 = from g in query11
                          group g by new { g.Sale.sale_id, g.Sale.serialnumber, g.Sale.sale_date, g.Sale.total_amount, g.StateCode } into grp
                          select new
                          {
                              sale_id = grp.Key.sale_id,
                              serialnumber = grp.Key.serialnumber,
                              sale_date = grp.Key.sale_date,
                              total_amount = grp.Key.total_amount,
                              StateCode = grp.Key.StateCode,
                              groupitems = grp.Select(item => new
                              {
                                  item.SalesItem.GSTper,
                                  item.SalesItem.sales_item_id,
                                  item.SalesItem.subtotal,
                                  item.SalesItem.GSTamount,
                                  item.SalesItem.cessamount
                              })
                          };

            // Each invoice gets its own B2CL entry, with pos from the first two characters of its
            // state code; all GST goes to iamt because only Inter-State sales reach here. A sale
            // of exactly 100000 does not qualify and falls to b2cs instead.
            gstJson.b2cl = query12.Select(grp => new B2CL
            {
                pos = grp.StateCode.Length >= 2 ? grp.StateCode.Substring(0, 2) : grp.StateCode,
                inv = new List<InvoiceL>()
            {
                new InvoiceL
                {
                    // Item lines here carry only iamt and cess, with no central/state fields.
                    inum = $"INV/{grp.serialnumber}",
                    idt = grp.sale_date.ToString("dd-MM-yyyy"),
                    val = Math.Round(grp.total_amount, 2, MidpointRounding.AwayFromZero),
                    itms = grp.groupitems.Select(item => new Item2
                    {
                        num = item.sales_item_id,
                        itm_det = new ItemDetails2
                        {
                            txval = Math.Round(item.subtotal, 2, MidpointRounding.AwayFromZero),
                            rt = Math.Round(item.GSTper, 2, MidpointRounding.AwayFromZero),
                            iamt = Math.Round(item.GSTamount, 2, MidpointRounding.AwayFromZero),
                            csamt = Math.Round(item.cessamount, 2, MidpointRounding.AwayFromZero)
                        }
                    }).ToList()
                }
            }
            }).ToList();




            // Unregistered sales for b2cs: no account row, or a GSTIN of "-" or empty. Because &&
            // binds tighter than ||, every Intra-State sale qualifies whatever its amount, while
            // Inter-State ones only up to 100000 inclusive; so 100000 lands here and 100000.01 is
            // left to the b2cl query. Unlike query 11, no state comparison is made.
            var querygstr1 = from sale in models.SalesListById(conn, companyid)
                             join accdet in models.AccountDetailsList(companyid, conn)
                                 on sale.account_id equals accdet.account_id into accGroup
                             from accdet in accGroup.DefaultIfEmpty()
                             join salesItem in models.SalesItems(companyid, conn)
                                 on sale.sale_id equals salesItem.sale_id
                             join product in models.ProductList(conn, companyid) on salesItem.product_id equals product.product_id
                             join owm in models.CompanyList(conn) on sale.companyid equals owm.ID
                             join cpd in models.CashPartyDetailsList(companyid, conn)
                                 on new { id = sale.sale_id, type = "Sales" } equals new { id = cpd.related_id, type = cpd.type } into cpdGroup
                             from cpd in cpdGroup.DefaultIfEmpty()
                             where sale.sale_date >= start && sale.sale_date <= end && sale.gst_amount > 0
                             &&
                             (
                             (accdet is null || accdet.gst_no == "-" || string.IsNullOrEmpty(accdet.gst_no))
                             &&
                             ((sale.Supply_Type == "Intra-State") ||
                             (sale.Supply_Type == "Inter-State") && sale.total_amount <= 100000)
                             )
                             select new
                             {
                                 // State code falls back from the account, to the cash party, to
                                 // the company's own state.
                                 StateCode = accdet is not null ? accdet.StateCode : cpd is not null ? cpd.stateCode : owm.StateCode,
                                 GSTper = salesItem.GSTper,
                                 Supply_Type = sale.Supply_Type,
                                 Reverse_charge = sale.Reverse_charge,
                                 Sale = sale,
                                 SalesItem = salesItem
                             };

            // Rows are pooled by state, rate, supply type and reverse-charge flag, summing item
            // values, so no invoice detail survives. typ is always "OE" here, because the filter
            // admits only Intra-State and Inter-State. Each half of GST is rounded separately
            // after summing, so a total of 25.25 gives camt and samt of 12.63 each.
            gstJson.b2cs = querygstr1.GroupBy(g => new { g.StateCode, g.GSTper, g.Supply_Type, g.Reverse_charge }).
            Select(grp => new B2CS
            {
                sply_ty = grp.Key.Supply_Type,
                pos = grp.Key.StateCode.Length >= 2 ? grp.Key.StateCode.Substring(0, 2) : grp.Key.StateCode,
                typ = grp.Key.Supply_Type == "Intra-State" || grp.Key.Supply_Type == "Inter-State" || grp.Key.Supply_Type == "SEZ Supplies" ? "OE" : "E",
                txval = Math.Round(grp.Sum(g => g.SalesItem.subtotal), 2, MidpointRounding.AwayFromZero),
                rt = Math.Round(grp.Key.GSTper, 2, MidpointRounding.AwayFromZero),
                iamt = grp.Key.Supply_Type == "Inter-State"
                    ? Math.Round(grp.Sum(g => g.SalesItem.GSTamount), 2, MidpointRounding.AwayFromZero)
                    : 0,
                camt = grp.Key.Supply_Type == "Inter-State"
                    ? 0
                    : Math.Round(grp.Sum(g => g.SalesItem.GSTamount / 2), 2, MidpointRounding.AwayFromZero),
                samt = grp.Key.Supply_Type == "Inter-State"
                    ? 0
                    : Math.Round(grp.Sum(g => g.SalesItem.GSTamount / 2), 2, MidpointRounding.AwayFromZero),
                csamt = Math.Round(grp.Sum(g => g.SalesItem.cessamount), 2, MidpointRounding.AwayFromZero),
            }).ToList();

            // The completed object goes to SaveGSTRJson; this is the only path that produces
            // output.
            SaveGSTRJson(gstJson);
        }
    }
}
