/*
 * Runs per-company, date-bounded SQLite queries over sales, sales returns and purchase returns,
 * and turns each result row into a typed record for GST-style reporting. Each method takes an open
 * connection, a company id and an inclusive start and end given as Unix milliseconds, because
 * every date column is read back through FromUnixTimeMilliseconds. The methods share no state and
 * can be called in any order; each builds one command, streams its reader into a new list and
 * returns it. The command and reader are disposed, but the connection is neither opened nor closed
 * here.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;

namespace Velnerio.data
{
    
    public partial class models
    {
        #region Credit note and Debit Note
        
        /// <summary>
        /// Returns one row per returned item for returns whose party account has a GST number.
        /// Sales-return items are tagged 'C' and purchase-return items 'D' in ntty, so callers can
        /// tell the two kinds apart in one list.
        /// </summary>
        public static List<CreditDebitRawItem> GetCreditDebitNoteRegis(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            var list = new List<CreditDebitRawItem>();

            // UNION drops rows that are exact duplicates, and the column names come from the first
            // SELECT. The 'C' and 'D' literals keep rows from the two branches distinct. Although
            // Account_Details is LEFT JOINed, the gst_no IS NOT NULL filter removes any return
            // with no matching account. The inner joins to Product and OwnerInformation also drop
            // items whose product or company row is absent.
            using (var cmd = new SQLiteCommand(@"
-- Credit Notes (Sales Return)
SELECT 
    accdet.gst_no AS gst_no,
    sale.serialnumber AS serialnumber,
    sale.Date AS date,
    sale.amount AS amount,
    accdet.StateCode AS stateCode,
    sale.Reverse_charge AS reverseCharge,
    sale.Invoice_type AS invoiceType,
    sale.Supply_Type AS supplyType,
    sri.sales_item_Rid AS item_id,
    sri.subtotal AS subtotal,
    sri.GSTper AS gstPer,
    sri.GSTamount AS gstAmount,
    sri.cessamount AS cessAmount,
    'C' AS ntty
FROM salesReturns AS sale
LEFT JOIN Account_Details AS accdet ON sale.account_id = accdet.account_id
JOIN Salesreturnitems AS sri ON sale.sales_Rid = sri.sales_Rid
JOIN Product AS p ON sri.product_id = p.product_id
JOIN OwnerInformation AS own ON sale.companyid = own.ID
WHERE 
    sale.Date BETWEEN @startDate AND @endDate
    AND sale.companyid = @companyId
    AND sale.gst_amount > 0
    AND accdet.gst_no IS NOT NULL
    AND accdet.gst_no != ''

UNION

-- Debit Notes (Purchase Return)
SELECT 
    accdet.gst_no AS gst_no,
    purchase.serialnumber AS serialnumber,
    purchase.Date AS date,
    purchase.amount AS amount,
    accdet.StateCode AS stateCode,
    purchase.Reverse_charge AS reverseCharge,
    purchase.Invoice_type AS invoiceType,
    purchase.Supply_Type AS supplyType,
    pri.purchase_item_Rid AS item_id,
    pri.TotalPrice AS subtotal,
    pri.GSTper AS gstPer,
    pri.GSTamount AS gstAmount,
    pri.cessamount AS cessAmount,
    'D' AS ntty
FROM purchaseReturns AS purchase
LEFT JOIN Account_Details AS accdet ON purchase.account_id = accdet.account_id
JOIN Purchasereturnitems AS pri ON purchase.purchase_Rid = pri.purchase_Rid
JOIN Product AS p ON pri.product_id = p.product_id
JOIN OwnerInformation AS own ON purchase.companyid = own.ID
WHERE 
    purchase.Date BETWEEN @startDate AND @endDate
    AND purchase.companyid = @companyId
    AND purchase.gst_amount > 0
    AND accdet.gst_no IS NOT NULL
    AND accdet.gst_no != ''", conn))
            {
                // BETWEEN includes both ends, so a return stamped exactly at endDate milliseconds
                // is still included.
                cmd.Parameters.AddWithValue("@startDate", startDate);
                cmd.Parameters.AddWithValue("@endDate", endDate);
                cmd.Parameters.AddWithValue("@companyId", companyId);

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The indexer returns DBNull, not null, for a NULL column, so ?.ToString()
                        // gives an empty string there. Convert.ToInt32 and Convert.ToDecimal throw
                        // on DBNull, so every numeric column must be non-null. The date is
                        // converted to local time before the time part is dropped, so the day
                        // depends on the machine's time zone.
                        var item = new CreditDebitRawItem
                        {
                            gst_no = reader["gst_no"]?.ToString(),
                            serialnumber = Convert.ToInt32(reader["serialnumber"]),
                            date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("date")).LocalDateTime),
                            amount = Convert.ToDecimal(reader["amount"]),
                            stateCode = reader["stateCode"]?.ToString(),
                            reverseCharge = reader["reverseCharge"]?.ToString(),
                            invoiceType = reader["invoiceType"]?.ToString(),
                            supplyType = reader["supplyType"]?.ToString(),
                            item_id = Convert.ToInt32(reader["item_id"]),
                            subtotal = Convert.ToDecimal(reader["subtotal"]),
                            gstPer = Convert.ToDecimal(reader["gstPer"]),
                            gstAmount = Convert.ToDecimal(reader["gstAmount"]),
                            cessAmount = Convert.ToDecimal(reader["cessAmount"]),
                            ntty = reader["ntty"]?.ToString()
                        };

                        list.Add(item);
                    }
                }
            }

            // If no rows match, the list is empty, never null.
            return list;
        }

        /// <summary>
        /// Returns item rows for sales and purchase returns that are inter-state, carry GST and
        /// belong to a party with no GST number or with '-' in it. Every row carries the fixed Typ
        /// 'B2CL' and an ntty of 'C' for sales returns or 'D' for purchase returns.
        /// </summary>
        public static List<CreditDebitUnregister> GetUnregisteredB2CLReturns(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            var list = new List<CreditDebitUnregister>();

            // StateCode takes the account's state code first, then the cash-party row for the same
            // return, then the literal 'None'. The cash-party join has to match the return id, the
            // company and a type of 'SalesReturn' or 'PurchaseReturn', so a cash-party row of
            // another kind that has the same id is not picked up. The purchase branch maps
            // TotalPrice into the subtotal column so both branches share one shape. The WHERE
            // clause also requires the owner's state code to differ from the account's.
            using (var cmd = new SQLiteCommand(@"
-- Sales Return - Unregistered B2CL
SELECT 
    sale.serialnumber,
    sale.Date as date,
    sale.amount,
    COALESCE(accdet.StateCode, cpd.stateCode, 'None') AS StateCode,
    salesItem.sales_item_Rid AS item_id,
    salesItem.subtotal,
    salesItem.GSTper as gstPer,
    salesItem.GSTamount as gstAmount,
    salesItem.cessamount as cessAmount,
    'C' AS ntty,
    'B2CL' AS Typ
FROM salesReturns sale
JOIN Salesreturnitems salesItem ON sale.sales_Rid = salesItem.sales_Rid
JOIN Product product ON salesItem.product_id = product.product_id
JOIN OwnerInformation own ON sale.companyid = own.ID
LEFT JOIN Account_Details accdet ON sale.account_id = accdet.account_id
LEFT JOIN Cashpartydetails cpd ON sale.sales_Rid = cpd.related_id AND cpd.companyid = sale.companyid AND cpd.type = 'SalesReturn'
WHERE 
    sale.Date BETWEEN @startDate AND @endDate
    AND sale.companyid = @companyId
    AND sale.Supply_Type = 'Inter-State'
    AND sale.gst_amount > 0
    AND own.StateCode != accdet.StateCode
    AND (accdet.gst_no IS NULL OR accdet.gst_no = '-')

UNION

-- Purchase Return - Unregistered B2CL
SELECT 
    purchase.serialnumber,
    purchase.Date as date,
    purchase.amount,
    COALESCE(accdet.StateCode, cpd.stateCode, 'None') AS StateCode,
    purchaseItem.purchase_item_Rid AS item_id,
    purchaseItem.TotalPrice AS subtotal,
    purchaseItem.GSTper as gstPer,
    purchaseItem.GSTamount as gstAmount,
    purchaseItem.cessamount as cessAmount,
    'D' AS ntty,
    'B2CL' AS Typ
FROM purchaseReturns purchase
JOIN Purchasereturnitems purchaseItem ON purchase.purchase_Rid = purchaseItem.purchase_Rid
JOIN Product product ON purchaseItem.product_id = product.product_id
JOIN OwnerInformation own ON purchase.companyid = own.ID
LEFT JOIN Account_Details accdet ON purchase.account_id = accdet.account_id
LEFT JOIN Cashpartydetails cpd ON purchase.purchase_Rid = cpd.related_id AND cpd.companyid = purchase.companyid AND cpd.type = 'PurchaseReturn'
WHERE 
    purchase.Date BETWEEN @startDate AND @endDate
    AND purchase.companyid = @companyId
    AND purchase.gst_amount > 0
    AND purchase.Supply_Type = 'Inter-State'
    AND own.StateCode != accdet.StateCode
    AND (accdet.gst_no IS NULL OR accdet.gst_no = '-')", conn))
            {
                cmd.Parameters.AddWithValue("@startDate", startDate);
                cmd.Parameters.AddWithValue("@endDate", endDate);
                cmd.Parameters.AddWithValue("@companyId", companyId);

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Same mapping rules as the registered-returns reader: NULL text becomes
                        // an empty string, and NULL numbers throw. Note the column is read as
                        // "StateCode" with a capital S, matching the alias.
                        var item = new CreditDebitUnregister
                        {
                            serialnumber = Convert.ToInt32(reader["serialnumber"]),
                            date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("date")).LocalDateTime),
                            amount = Convert.ToDecimal(reader["amount"]),
                            stateCode = reader["StateCode"]?.ToString(),
                            item_id = Convert.ToInt32(reader["item_id"]),
                            subtotal = Convert.ToDecimal(reader["subtotal"]),
                            gstPer = Convert.ToDecimal(reader["gstPer"]),
                            gstAmount = Convert.ToDecimal(reader["gstAmount"]),
                            cessAmount = Convert.ToDecimal(reader["cessAmount"]),
                            ntty = reader["ntty"]?.ToString(),
                            Typ = reader["Typ"]?.ToString()
                        };

                        list.Add(item);
                    }
                }
            }

            return list;
        }
        #endregion

        #region Hsn_summary
        
        /// <summary>
        /// Builds the HSN summary from sales, not returns. It returns one aggregated row per
        /// distinct combination of sku, category, unit, GST rate, HSN description and supply type,
        /// with quantity, taxable value, tax split and total value summed.
        /// </summary>
        public static List<HSNRawItem> getHSNData(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            var hsnSummaries = new List<HSNRawItem>();

            // Because Supply_Type is a GROUP BY key, every row in a group has the same supply
            // type. The SUM(CASE ...) tests are therefore all-or-nothing: inter-state groups put
            // the full GST into Iamt and zero into Camt and Samt, and other groups halve each
            // item's GST into Camt and Samt. For example, intra-state items with GST of 18 and 9
            // give Camt = Samt = 9 + 4.5 = 13.5 and Iamt = 0. VAL adds subtotal, GST and cess per
            // item before summing. The inner join to HSN_SAC keeps only products whose sku matches
            // an HSN_CD.
            using (var cmd = new SQLiteCommand(@"
SELECT 
    COALESCE(p.sku, 'N/ A') AS Hsn_sc,
    COALESCE(h.HSN_Description, 'Not Available') AS Decs,
    si.Unit AS UQC,
    SUM(si.quantity) AS QTY,
    ROUND(SUM(si.subtotal), 2) AS Txval,
    ROUND(si.GSTper, 2) AS rate,
    s.supply_type AS supplyType,
    CASE 
        WHEN SUM(CASE WHEN s.Supply_Type = 'Inter-State' THEN 1 ELSE 0 END) > 0
            THEN ROUND(SUM(si.GSTamount), 2)
        ELSE 0 
    END AS Iamt,
    CASE 
        WHEN SUM(CASE WHEN s.Supply_Type = 'Inter-State' THEN 1 ELSE 0 END) = 0
            THEN ROUND(SUM(si.GSTamount / 2), 2)
        ELSE 0 
    END AS Camt,
    CASE 
        WHEN SUM(CASE WHEN s.Supply_Type = 'Inter-State' THEN 1 ELSE 0 END) = 0
            THEN ROUND(SUM(si.GSTamount / 2), 2)
        ELSE 0 
    END AS Samt,
    ROUND(SUM(si.cessamount), 2) AS Csamt,
    ROUND(SUM(si.subtotal + si.GSTamount + si.cessamount), 2) AS VAL
FROM Sales s
JOIN Sales_item si ON s.sale_id = si.sale_id
JOIN Product p ON si.product_id = p.product_id
LEFT JOIN Account_Details a ON s.account_id = a.account_id
JOIN OwnerInformation o ON s.companyid = o.ID
JOIN HSN_SAC h ON p.sku = h.HSN_CD
WHERE 
    s.companyid = @companyId
    AND s.sale_date BETWEEN @startDate AND @endDate
    AND s.gst_amount > 0
GROUP BY p.sku, p.Categories, si.Unit, si.GSTper, h.HSN_Description, s.Supply_Type;", conn))
            {
                cmd.Parameters.AddWithValue("@companyId", companyId);
                cmd.Parameters.AddWithValue("@startDate", startDate);
                cmd.Parameters.AddWithValue("@endDate", endDate);

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Text columns use .ToString() directly, so a NULL unit becomes an empty
                        // string. The aggregate numeric columns must be non-null or Convert
                        // throws.
                        var summary = new HSNRawItem
                        {
                            Hsn_sc = reader["Hsn_sc"].ToString(),
                            Decs = reader["Decs"].ToString(),
                            UQC = reader["UQC"].ToString(),
                            QTY = Convert.ToDecimal(reader["QTY"]),
                            Txval = Convert.ToDecimal(reader["Txval"]),
                            rate = Convert.ToDecimal(reader["rate"]),
                            supplyType = reader["supplyType"].ToString(),
                            Iamt = Convert.ToDecimal(reader["Iamt"]),
                            Camt = Convert.ToDecimal(reader["Camt"]),
                            Samt = Convert.ToDecimal(reader["Samt"]),
                            Csamt = Convert.ToDecimal(reader["Csamt"]),
                            VAL = Convert.ToDecimal(reader["VAL"])
                        };

                        hsnSummaries.Add(summary);
                    }
                }
            }

            return hsnSummaries;
        }
        #endregion
        
        #region B2B

        /// <summary>
        /// Returns one row per sale item for GST-bearing sales whose party account has a non-null,
        /// non-empty gst_no. The sale header fields repeat on each item row of the same invoice.
        /// </summary>
        public static List<B2BRawItem> GetB2BRawItems(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            var list = new List<B2BRawItem>();

            // Every join is INNER, so a sale with no matching account, item, product or owner row
            // is left out entirely. Dates are matched on sale_date, while the return queries use
            // Date.
            using (var cmd = new SQLiteCommand(@"
SELECT 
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
FROM Sales AS sale
INNER JOIN Account_Details AS accdet ON sale.account_id = accdet.account_id
INNER JOIN Sales_item AS salesItem ON sale.sale_id = salesItem.sale_id
INNER JOIN Product AS product ON salesItem.product_id = product.product_id
INNER JOIN OwnerInformation AS own ON sale.companyid = own.ID
WHERE 
    sale.sale_date BETWEEN @startDate AND @endDate
    AND sale.companyid = @companyId
    AND sale.gst_amount > 0
    AND accdet.gst_no IS NOT NULL
    AND accdet.gst_no != '';", conn))
            {
                cmd.Parameters.AddWithValue("@startDate", startDate);
                cmd.Parameters.AddWithValue("@endDate", endDate);
                cmd.Parameters.AddWithValue("@companyId", companyId);

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // SerialNumber is kept as a string here, while the return readers convert
                        // it to int. NULL text columns become empty strings, and NULL numeric
                        // columns throw in Convert.
                        var item = new B2BRawItem
                        {
                            GstNo = reader["gst_no"].ToString(),
                            SerialNumber = reader["serialnumber"].ToString(),
                            SaleDate = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("sale_date")).LocalDateTime),
                            TotalAmount = Convert.ToDecimal(reader["total_amount"]),
                            StateCode = reader["StateCode"].ToString(),
                            ReverseCharge = reader["Reverse_charge"].ToString(),
                            InvoiceType = reader["Invoice_type"].ToString(),
                            SupplyType = reader["Supply_Type"].ToString(),
                            SalesItemId = Convert.ToInt32(reader["sales_item_id"]),
                            Subtotal = Convert.ToDecimal(reader["subtotal"]),
                            GstPer = Convert.ToDecimal(reader["GSTper"]),
                            GstAmount = Convert.ToDecimal(reader["GSTamount"]),
                            CessAmount = Convert.ToDecimal(reader["cessamount"])
                        };

                        list.Add(item);
                    }
                }
            }

            return list;
        }

        #endregion

        #region B2cl
        

        /// <summary>
        /// Returns item rows for large inter-state sales to parties with no GST number or with '-'
        /// in it. Each row carries the sale id, so callers can regroup items by invoice.
        /// </summary>
        public static List<B2CLRawItem> GetB2CLRawItems(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            var list = new List<B2CLRawItem>();

            // StateCode prefers the account's value and falls back to the cash-party row joined on
            // the same sale, company and type 'Sales'. The amount test is strict: a total_amount
            // of exactly 100000 is excluded here and falls within the inter-state limit of
            // GetB2CSRawItems, while 100001 is included here. The owner's state code must also
            // differ from the account's.
            using (var cmd = new SQLiteCommand(@"
SELECT 
    CASE 
        WHEN accdet.StateCode IS NOT NULL THEN accdet.StateCode
        ELSE cpd.stateCode
    END AS StateCode,
    sale.sale_id,
    sale.serialnumber,
    sale.sale_date,
    sale.total_amount,
    salesItem.sales_item_id,
    salesItem.subtotal,
    salesItem.GSTper,
    salesItem.GSTamount,
    salesItem.cessamount
FROM Sales AS sale
INNER JOIN Sales_item AS salesItem ON sale.sale_id = salesItem.sale_id
INNER JOIN Product AS product ON salesItem.product_id = product.product_id
LEFT JOIN Account_Details AS accdet ON sale.account_id = accdet.account_id
LEFT JOIN OwnerInformation AS own ON sale.companyid = own.ID
LEFT JOIN Cashpartydetails AS cpd 
    ON sale.sale_id = cpd.related_id 
    AND sale.companyid = cpd.companyid 
    AND cpd.type = 'Sales'
WHERE
    sale.companyid = @companyId
    AND sale.sale_date BETWEEN @startDate AND @endDate
    AND sale.Supply_Type = 'Inter-State'
    AND sale.gst_amount > 0
    AND sale.total_amount > 100000
    AND (accdet.gst_no IS NULL OR accdet.gst_no = '-')
    AND own.StateCode != accdet.StateCode;
", conn))
            {
                cmd.Parameters.AddWithValue("@companyId", companyId);
                cmd.Parameters.AddWithValue("@startDate", startDate);
                cmd.Parameters.AddWithValue("@endDate", endDate);

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The ?.ToString() calls still produce empty strings for NULL text,
                        // because the reader yields DBNull. The numeric and date columns must be
                        // non-null.
                        var item = new B2CLRawItem
                        {
                            StateCode = reader["StateCode"]?.ToString(),
                            SaleId = Convert.ToInt32(reader["sale_id"]),
                            SerialNumber = reader["serialnumber"]?.ToString(),
                            SaleDate = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("sale_date")).LocalDateTime),
                            TotalAmount = Convert.ToDecimal(reader["total_amount"]),
                            SalesItemId = Convert.ToInt32(reader["sales_item_id"]),
                            Subtotal = Convert.ToDecimal(reader["subtotal"]),
                            GstPer = Convert.ToDecimal(reader["GSTper"]),
                            GstAmount = Convert.ToDecimal(reader["GSTamount"]),
                            CessAmount = Convert.ToDecimal(reader["cessamount"])
                        };
                        list.Add(item);
                    }
                }
            }

            return list;
        }
        
        #endregion

        #region B2cs
        
        /// <summary>
        /// Returns aggregated rows for smaller sales to parties with no GST number or with '-' in
        /// it. Intra-state sales up to 250000 and inter-state sales up to 100000 (both inclusive)
        /// are grouped by two-character place of supply, GST rate, supply type and reverse-charge
        /// flag.
        /// </summary>
        public static List<B2CS> GetB2CSRawItems(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            var summaries = new List<B2CS>();

            // In the SELECT, pos takes the first two characters of the account state code, else
            // the cash-party code, else the owner's code. typ is 'OE' for the three listed supply
            // types and 'E' otherwise. Reverse_charge is a grouping key but is not selected, so
            // rows that differ only in it come back as separate entries. Here GST is summed before
            // halving: an intra-state group with GST of 10 and 15 gives camt = samt = 25 / 2 =
            // 12.5 and iamt = 0. Inter-state groups put the whole sum in iamt.
            using (var cmd = new SQLiteCommand(@"
SELECT
    sale.Supply_Type AS sply_ty,
    CASE
        WHEN sale.Supply_Type IN ('Intra-State', 'Inter-State', 'SEZ Supplies') THEN 'OE'
        ELSE 'E'
    END AS typ,
    SUBSTR(
        CASE
            WHEN accdet.StateCode IS NOT NULL THEN accdet.StateCode
            WHEN cpd.StateCode IS NOT NULL THEN cpd.StateCode
            ELSE own.stateCode
        END, 1, 2
    ) AS pos,
    ROUND(SUM(salesItem.subtotal), 2) AS txval,
    ROUND(salesItem.GSTper, 2) AS rt,
    CASE
        WHEN sale.Supply_Type = 'Inter-State' THEN ROUND(SUM(salesItem.GSTamount), 2)
        ELSE 0
    END AS iamt,
    CASE
        WHEN sale.Supply_Type = 'Inter-State' THEN 0
        ELSE ROUND(SUM(salesItem.GSTamount) / 2, 2)
    END AS camt,
    CASE
        WHEN sale.Supply_Type = 'Inter-State' THEN 0
        ELSE ROUND(SUM(salesItem.GSTamount) / 2, 2)
    END AS samt,
    ROUND(SUM(salesItem.cessamount), 2) AS csamt
FROM Sales sale
JOIN Sales_item salesItem ON sale.sale_id = salesItem.sale_id
JOIN Product product ON salesItem.product_id = product.product_id
LEFT JOIN Account_Details accdet ON sale.account_id = accdet.account_id
JOIN OwnerInformation own ON sale.companyid = own.ID
LEFT JOIN Cashpartydetails cpd ON sale.sale_id = cpd.related_id 
    AND sale.companyid = cpd.companyid 
    AND cpd.type = 'Sales'
WHERE
    sale.companyid = @companyId
    AND sale.sale_date BETWEEN @startDate AND @endDate
    AND sale.gst_amount > 0
    AND (accdet.gst_no IS NULL OR accdet.gst_no = '-')
    AND (
        (sale.Supply_Type = 'Intra-State' AND sale.total_amount <= 250000)
        OR (sale.Supply_Type = 'Inter-State' AND sale.total_amount <= 100000)
    )
GROUP BY
    SUBSTR(
        CASE
            WHEN accdet.StateCode IS NOT NULL THEN accdet.StateCode
            ELSE cpd.stateCode
        END, 1, 2
    ),
    salesItem.GSTper,
    sale.Supply_Type,
    sale.Reverse_charge;
", conn))
            {
                cmd.Parameters.AddWithValue("@companyId", companyId);
                cmd.Parameters.AddWithValue("@startDate", startDate);
                cmd.Parameters.AddWithValue("@endDate", endDate);

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each grouped row maps directly onto a B2CS object; no further
                        // aggregation is done in C#.
                        summaries.Add(new B2CS()
                        {
                            sply_ty = reader["sply_ty"]?.ToString(),
                            typ = reader["typ"]?.ToString(),
                            pos = reader["pos"]?.ToString(),
                            txval = Convert.ToDecimal(reader["txval"]),
                            rt = Convert.ToDecimal(reader["rt"]),
                            iamt = Convert.ToDecimal(reader["iamt"]),
                            camt = Convert.ToDecimal(reader["camt"]),
                            samt = Convert.ToDecimal(reader["samt"]),
                            csamt = Convert.ToDecimal(reader["csamt"])
                        });
                    }
                }
            }

            return summaries;
        }

        #endregion
        
        
        #region Excel File data

        /// <summary>
        /// Produces export-ready B2B rows with one row per invoice per GST rate. The invoice number
        /// is prefixed with 'INV/', the date is pre-formatted as text, and the taxable value is
        /// summed over that invoice's items at that rate.
        /// </summary>
        public static List<B2BExcel> getB2BExcelData(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            var B2Bitems = new List<B2BExcel>();
            
            // GROUP BY sale_id and GSTper splits an invoice with items at two rates into two rows,
            // each with its own tax_value sum. The ungrouped header columns are constant within a
            // sale. cess_amount comes from the sale header rather than the items, so each of those
            // rows repeats the invoice's full cess. Unlike the raw B2B query, a gst_no of '-' is
            // also excluded here.
            using (var cmd = new SQLiteCommand(@"
 SELECT              
accdet. gst_no AS gst_no,             
accdet. company_name AS receiver_name,             
'INV/' || sale. serialnumber AS invoice_no,             
sale_date AS invoice_date,             
sale. Invoice_type AS invoice_type,             
sale. Reverse_charge AS reverse_charge,             
salesItem. GSTper AS rate,             
sale. total_amount AS invoice_value,             
accdet. StateCode AS state_code,             
SUM(salesItem. subtotal) AS tax_value,             
sale. cess_amount AS cess_amount         
FROM Sales AS sale         
INNER JOIN Account_Details AS accdet ON sale. account_id = accdet.account_id        
INNER JOIN Sales_item AS salesItem ON sale. sale_id = salesItem.sale_id         
INNER JOIN Product AS product ON salesItem. product_id = product.product_id         
INNER JOIN OwnerInformation AS own ON sale.companyid = own.ID        
WHERE              
sale. sale_date BETWEEN @startDate AND @endDate             
AND sale. companyid = @companyId            
AND sale. gst_amount > 0             
AND accdet. gst_no IS NOT NULL             
AND accdet. gst_no NOT IN ('', '-')
GROUP BY sale. sale_id, salesItem. GSTper

", conn))
            {
                cmd.Parameters.AddWithValue("@companyId", companyId);
                cmd.Parameters.AddWithValue("@startDate", startDate);
                cmd.Parameters.AddWithValue("@endDate", endDate);
                

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // In the "dd/MM/yyyy" format, '/' is replaced by the current culture's
                        // date separator, so the text can differ between machines. Convert.ToInt32
                        // rounds the rate to the nearest integer, so 18.0 becomes 18 and a tie
                        // such as 2.5 rounds to the even value 2.
                        var item = new B2BExcel
                        {
                            gst_no = reader["gst_no"].ToString() ,
                            receiver_name = reader["receiver_name"].ToString(),
                            invoice_no = reader["invoice_no"].ToString(),
                            invoice_date = (DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("invoice_date")).LocalDateTime)).ToString("dd/MM/yyyy"),
                            cess_amount = Convert.ToDecimal(reader["cess_amount"]),
                            invoice_type = Convert.ToString(reader["invoice_type"]),
                            reverse_charge = Convert.ToString(reader["reverse_charge"]),
                            invoice_value = Convert.ToDecimal(reader["invoice_value"]),
                            state_code = Convert.ToString(reader["state_code"]),
                            tax_value = Convert.ToDecimal(reader["tax_value"]),
                            rate = Convert.ToInt32(reader["rate"])
                        };

                        B2Bitems.Add(item);
                    }
                }
            }

            // An empty list means no qualifying registered sales in the range.
            return B2Bitems;
            
        }

        #endregion
        

    }
}
