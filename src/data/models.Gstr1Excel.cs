/*
 * Gathers GSTR-1 figures for one company and date range from the SQLite ledger, one method per
 * return section. Each method runs a single parameterised query on the caller's already-open
 * connection, reads the rows into a new list of DTOs and returns it, leaving the connection open.
 * Dates are stored as Unix milliseconds and come back either as local DateOnly values or as
 * dd/MM/yyyy text. The methods share no state and need no call order; all but
 * GetGroupedSalesData2222 are static.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Runtime.CompilerServices;

namespace Velnerio.data
{
    public partial class models
    {
        /// <summary>
        /// Returns B2CL rows: inter-state sales whose total exceeds 100000, to parties with no
        /// usable GST number (null, '-' or empty), whose state differs from the owner's. Grouping
        /// by sale and rate gives one row per invoice per GST rate. An invoice with lines at 5% and
        /// 18% yields two rows, each with its own summed taxable value and cess but the same
        /// invoice_value.
        /// </summary>
        public static List<B2CLExcel> getB2CLExcelData(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            List<B2CLExcel> b2cl = new List<B2CLExcel>();
            // The party's state comes from Account_Details first and Cashpartydetails second. A
            // sale with neither fails the owner-state comparison, since a comparison with NULL is
            // never true, and is left out.
            string query = @"
 SELECT          
'INV/' || sale. serialnumber AS invoice_no,         
sale. sale_date AS invoice_date,        
COALESCE(accdet. StateCode, cpd. stateCode) AS state_code,         
ROUND(SUM(salesItem. subtotal), 2) AS taxable_value,        
ROUND(SUM(salesItem. cessamount), 2) AS cess_amount,        
ROUND(salesItem. GSTper, 2) AS rate,         
ROUND(sale. total_amount, 2) AS invoice_value     
FROM Sales sale     
JOIN Sales_item salesItem ON sale. sale_id = salesItem. sale_id    
JOIN Product product ON salesItem. product_id = product. product_id    
LEFT JOIN Account_Details accdet ON sale. account_id = accdet. account_id   
LEFT JOIN Cashpartydetails cpd ON cpd. related_id = sale. sale_id AND cpd. companyid = sale.companyid AND cpd. type = 'Sales'    
JOIN OwnerInformation own ON sale.companyid = own.ID  WHERE sale. companyid = @companyId      
AND sale. sale_date BETWEEN @startDate AND @endDate      
AND sale. gst_amount > 0      
AND sale. total_amount > 100000      
AND sale. Supply_Type = 'Inter-State'      
AND (accdet. gst_no IS NULL OR accdet. gst_no = '-' OR accdet. gst_no = '')      
AND own. StateCode != COALESCE(accdet. StateCode, cpd. stateCode)
GROUP BY sale. sale_id, salesItem. GSTper
";

            using (SQLiteCommand command = new SQLiteCommand(query, conn))
            {
                // Parameters are named, so the order they are added in does not matter; both date
                // bounds are inclusive because the query uses BETWEEN.
                command.Parameters.AddWithValue("@companyId", companyId);
                command.Parameters.AddWithValue("@startDate", startDate);
                command.Parameters.AddWithValue("@endDate", endDate);

                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // invoice_date is read as Unix milliseconds, turned into local time and
                        // printed as dd/MM/yyyy. Convert.ToInt32 turns rate into a whole number,
                        // so a fractional rate is rounded.
                        b2cl.Add(new B2CLExcel
                        {
                            invoice_no = reader["invoice_no"].ToString(),
                            invoice_date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("invoice_date")).LocalDateTime).ToString("dd/MM/yyyy"),
                            cess_amount = Convert.ToDecimal(reader["cess_amount"]),
                            invoice_value = Convert.ToDecimal(reader["invoice_value"]),
                            state_code = Convert.ToString(reader["state_code"]),
                            taxable_value = Convert.ToDecimal(reader["taxable_value"]),
                            rate = Convert.ToInt32(reader["rate"]),

                        });
                    }
                }
            }
            return b2cl;
        }
        /// <summary>
        /// Returns B2CS rows: intra-state sales of any size and inter-state sales of at most
        /// 100000, to parties without a usable GST number. The 100000 boundary mirrors
        /// getB2CLExcelData, so an inter-state sale of exactly 100000 lands here, while one of
        /// 100000.01 falls to the B2CL query.
        /// </summary>
        public static List<B2CSExcel> getB2CSExcelData(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            List<B2CSExcel> b2cs = new List<B2CSExcel>();
            // Rows are summed across invoices per state, rate, supply type and reverse-charge
            // flag. Since the last two are not selected, two rows can share the same state and
            // rate; for example, a reverse-charge sale and a normal sale in one state at 18% stay
            // separate. A party with no state of its own is counted under the owner's state.
            string query = @"
SELECT      
COALESCE(accdet. StateCode, cpd. stateCode, own. StateCode) AS state_code,     
CASE          
WHEN sale. Supply_Type IN ('Intra-State', 'Inter-State', 'SEZ Supplies') THEN 'OE'         
ELSE 'E'     
END AS type,     
ROUND(SUM(salesItem. subtotal), 2) AS taxable_value,     
ROUND(salesItem. GSTper, 2) AS rate,    
ROUND(SUM(salesItem. cessamount), 2) AS cess_amount FROM Sales AS sale 
INNER JOIN Sales_item AS salesItem ON sale. sale_id = salesItem. sale_id 
INNER JOIN Product AS product ON salesItem. product_id = product. product_id 
LEFT JOIN Account_Details AS accdet ON sale. account_id = accdet. account_id 
LEFT JOIN Cashpartydetails AS cpd ON cpd. related_id = sale. sale_id AND cpd. companyid = sale. companyid AND cpd. type = 'Sales' 
INNER JOIN OwnerInformation AS own ON sale.companyid = own.ID WHERE     
sale. companyid = @companyId     
AND sale. sale_date BETWEEN @startDate AND @endDate    
AND sale. gst_amount > 0     AND
((sale. Supply_Type = 'Intra-State') OR         
(sale. Supply_Type = 'Inter-State' AND sale. total_amount <= 100000))    
AND (accdet. gst_no IS NULL OR accdet. gst_no = '-' OR accdet. gst_no = '')
GROUP BY      
state_code, salesItem. GSTper, sale. Supply_Type, sale. Reverse_charge
";

            using (SQLiteCommand command = new SQLiteCommand(query, conn))
            {
                command.Parameters.AddWithValue("@companyId", companyId);
                command.Parameters.AddWithValue("@startDate", startDate);
                command.Parameters.AddWithValue("@endDate", endDate);

                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Only grouped figures are read, since no invoice number or date exists at
                        // this level.
                        b2cs.Add(new B2CSExcel
                        {
                            cess_amount = Convert.ToDecimal(reader["cess_amount"]),
                            type = Convert.ToString(reader["type"]),
                            state_code = Convert.ToString(reader["state_code"]),
                            taxable_value = Convert.ToDecimal(reader["taxable_value"]),
                            rate = Convert.ToInt32(reader["rate"]),

                        });
                    }
                }
            }
            return b2cs;
        }
        /// <summary>
        /// Returns credit/debit note rows for registered parties: sales returns as 'C' and purchase
        /// returns as 'D', combined with UNION ALL so identical rows are all kept. Nothing is
        /// grouped, so each return item is its own row and the return's note_value repeats on each.
        /// A return with three items gives three rows sharing one note_number.
        /// </summary>
        public static List<CDNRExcel> getCDNRExcel(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            List<CDNRExcel> cdnrdata = new List<CDNRExcel>();
            // Column names of the combined result come from the first SELECT. The purchase half
            // maps TotalPrice to taxable_value, and both halves filter on the return's Date column
            // rather than a sale date.
            string query = @"
SELECT     
accdet. gst_no,     
accdet. company_name AS receiver_name,    
'INV/' || sales. serialnumber AS note_number,     
sales. Date AS note_date,     
'C' AS note_type,    
accdet. StateCode AS state_code,     
sales. Reverse_charge AS reverse_charge,     
sales. Invoice_type AS invoice_type,     
sales. Supply_Type AS note_supply_type,    
ROUND(sales. amount, 2) AS note_value,    
ROUND(salesItem. GSTper, 2) AS rate,     
ROUND(salesItem. subtotal, 2) AS taxable_value,     
ROUND(salesItem. cessamount, 2) AS cess_amount FROM SalesReturns AS sales 
LEFT JOIN SalesReturnItems AS salesItem ON sales. sales_Rid = salesItem. sales_Rid 
LEFT JOIN Account_Details AS accdet ON sales. account_id = accdet. account_id 
LEFT JOIN OwnerInformation AS own1 ON sales. companyid = own1.ID WHERE     
sales. gst_amount > 0    
AND accdet. gst_no IS NOT NULL    
AND accdet. gst_no != ''     
AND sales. Date BETWEEN @startDate AND @endDate     
AND sales. companyid = @companyId  
UNION ALL  
SELECT     
accdet. gst_no,     
accdet. company_name AS receiver_name,     
'INV/' || purchase. serialnumber AS note_number,    
purchase. Date AS note_date,    
'D' AS note_type,    
accdet. StateCode AS state_code,     
purchase. Reverse_charge AS reverse_charge,    
purchase. Invoice_type AS invoice_type,   
purchase. Supply_Type AS note_supply_type,    
ROUND(purchase. amount, 2) AS note_value,     
ROUND(purchaseItem. GSTper, 2) AS rate,     
ROUND(purchaseItem. TotalPrice, 2) AS taxable_value,  
ROUND(purchaseItem. cessamount, 2) AS cess_amount FROM PurchaseReturns AS purchase
LEFT JOIN PurchaseReturnItems AS purchaseItem ON purchase. purchase_Rid = purchaseItem. purchase_Rid 
LEFT JOIN Account_Details AS accdet ON purchase. account_id = accdet. account_id
LEFT JOIN OwnerInformation AS own2 ON purchase. companyid = own2.ID WHERE    
purchase. gst_amount > 0     
AND accdet. gst_no IS NOT NULL    
AND accdet. gst_no != ''     
AND purchase. Date BETWEEN @startDate AND @endDate     
AND purchase. companyid = @companyId;
";

            using (SQLiteCommand command = new SQLiteCommand(query, conn))
            {
                command.Parameters.AddWithValue("@companyId", companyId);
                command.Parameters.AddWithValue("@startDate", startDate);
                command.Parameters.AddWithValue("@endDate", endDate);

                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // gst_no and receiver_name come straight from the joined account; the
                        // query has already required a non-empty GST number.
                        cdnrdata.Add(new CDNRExcel
                        {
                            gst_no = Convert.ToString(reader["gst_no"]),
                            receiver_name = Convert.ToString(reader["receiver_name"]),
                            note_date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("note_date")).LocalDateTime).ToString("dd/MM/yyyy"),
                            cess_amount = Convert.ToDecimal(reader["cess_amount"]),
                            note_number = Convert.ToString(reader["note_number"]),
                            note_supply_type = Convert.ToString(reader["note_supply_type"]),
                            reverse_charge = Convert.ToString(reader["reverse_charge"]),
                            note_type = Convert.ToString(reader["note_type"]),
                            note_value = Convert.ToDecimal(reader["note_value"]),
                            state_code = Convert.ToString(reader["state_code"]),
                            taxable_value = Convert.ToDecimal(reader["taxable_value"]),
                            rate = Convert.ToInt32(reader["rate"])
                        });

                    }
                }
            }
            return cdnrdata;
        }
        /// <summary>
        /// Returns credit/debit note rows for unregistered parties on inter-state returns where the
        /// party's state differs from the owner's, again with sales returns as 'C' and purchase
        /// returns as 'D', one row per return item. note_supply_type is the fixed text 'B2CL'.
        /// </summary>
        public static List<CDNURExcel> getCDNURExcel(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            List<CDNURExcel> cdnrdata = new List<CDNURExcel>();
            // The cash-party lookup is keyed on the return's own id with type 'SalesReturn' or
            // 'PurchaseReturn', so cash-party rows stored under type 'Sales' are not matched.
            string query = @"
SELECT    
'INV/' || sales. serialnumber AS note_number,    
sales. Date AS note_date,    
'C' AS note_type,    
COALESCE(accdet. StateCode, cpd. stateCode, 'None') AS state_code,     
'B2CL' AS note_supply_type,    
ROUND(sales. amount, 2) AS note_value,    
ROUND(salesItem. GSTper, 2) AS rate,    
ROUND(salesItem. subtotal, 2) AS taxable_value,   
ROUND(salesItem. cessamount, 2) AS cess_amount FROM SalesReturns AS sales 
LEFT JOIN SalesReturnItems AS salesItem ON sales. sales_Rid = salesItem. sales_Rid 
LEFT JOIN Product AS product ON salesItem. product_id = product. product_id 
LEFT JOIN OwnerInformation AS own ON sales. companyid = own. ID
LEFT JOIN Account_Details AS accdet ON sales. account_id = accdet. account_id 
LEFT JOIN Cashpartydetails AS cpd ON cpd. related_id = sales. sales_Rid     
AND cpd. companyid = @companyId    
AND cpd. type = 'SalesReturn' WHERE   
sales. Date BETWEEN @startDate AND @endDate    
AND sales. companyid = @companyId    
AND sales. Supply_Type = 'Inter-State'    
AND sales. gst_amount > 0    
AND (accdet. gst_no IS NULL OR accdet. gst_no = '-' OR accdet. gst_no = '')    
AND own.StateCode != COALESCE(accdet.StateCode, cpd.stateCode) 
UNION ALL 
SELECT    
'INV/' || purchase. serialnumber AS note_number,    
purchase. Date AS note_date,    
'D' AS note_type,   
COALESCE(accdet. StateCode, cpd. stateCode, 'None') AS state_code,    
'B2CL' AS note_supply_type,    
ROUND(purchase. amount, 2) AS note_value,    
ROUND(purchaseItem. GSTper, 2) AS rate,    
ROUND(purchaseItem. TotalPrice, 2) AS taxable_value,   
ROUND(purchaseItem. cessamount, 2) AS cess_amount FROM PurchaseReturns AS purchase
LEFT JOIN PurchaseReturnItems AS purchaseItem ON purchase. purchase_Rid = purchaseItem. purchase_Rid 
LEFT JOIN Product AS product ON purchaseItem. product_id = product. product_id
LEFT JOIN OwnerInformation AS own ON purchase. companyid = own. ID 
LEFT JOIN Account_Details AS accdet ON purchase. account_id = accdet.account_id 
LEFT JOIN Cashpartydetails AS cpd ON cpd. related_id = purchase.purchase_Rid    
AND cpd. companyid = @companyId    
AND cpd. type = 'PurchaseReturn' WHERE    
purchase. Date BETWEEN @startDate AND @endDate    
AND purchase. companyid = @companyId    
AND purchase. Supply_Type = 'Inter-State'  
AND purchase. gst_amount > 0  
AND (accdet. gst_no IS NULL OR accdet. gst_no = '-' OR accdet. gst_no = '')    
AND own.StateCode != COALESCE(accdet.StateCode, cpd.stateCode);

";

            using (SQLiteCommand command = new SQLiteCommand(query, conn))
            {
                command.Parameters.AddWithValue("@companyId", companyId);
                command.Parameters.AddWithValue("@startDate", startDate);
                command.Parameters.AddWithValue("@endDate", endDate);

                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        cdnrdata.Add(new CDNURExcel
                        {
                            note_date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("note_date")).LocalDateTime).ToString("dd/MM/yyyy"),
                            cess_amount = Convert.ToDecimal(reader["cess_amount"]),
                            note_number = Convert.ToString(reader["note_number"]),
                            note_supply_type = Convert.ToString(reader["note_supply_type"]),
                            note_type = Convert.ToString(reader["note_type"]),
                            note_value = Convert.ToDecimal(reader["note_value"]),
                            state_code = Convert.ToString(reader["state_code"]),
                            taxable_value = Convert.ToDecimal(reader["taxable_value"]),
                            rate = Convert.ToInt32(reader["rate"])
                        });

                    }
                }
            }
            return cdnrdata;
        }
        /// <summary>
        /// Returns HSN summary lines from sales only, not returns, one per sku, rate, unit and
        /// description. Items whose product sku has no HSN_SAC row are dropped by the inner join.
        /// </summary>
        public static List<HSN2> getHSNEXCEL(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            List<HSN2> hsndata = new List<HSN2>();
            // GST on inter-state lines goes to iamt, and the rest is split evenly into camt and
            // samt; dividing by 2.0 keeps SQLite from integer division. For example, in one group
            // an inter-state line with 18 tax and an intra-state line with 36 give iamt 18, camt
            // 18 and samt 18. val adds subtotal, GST and cess over the group.
            string query = @"
SELECT     
p. sku AS hsn_sc,    
h. HSN_Description AS [desc],     
si. Unit AS uqc,     
si. GSTper AS rt,     
SUM(si. quantity) AS qty,    
ROUND(SUM(si. subtotal), 2) AS txval,     
ROUND(SUM(CASE WHEN s. Supply_Type = 'Inter-State' THEN si. GSTamount ELSE 0 END), 2) AS iamt,      
ROUND(SUM(CASE WHEN s. Supply_Type = 'Inter-State' THEN 0 ELSE si. GSTamount END) / 2.0, 2) AS camt,     
ROUND(SUM(CASE WHEN s. Supply_Type = 'Inter-State' THEN 0 ELSE si. GSTamount END) / 2.0, 2) AS samt,      
ROUND(SUM(si. cessamount), 2) AS csamt,      
ROUND(SUM(si. subtotal + si. GSTamount + si. cessamount), 2) AS [val]  
FROM Sales s INNER JOIN Sales_item si ON s. sale_id = si. sale_id 
INNER JOIN Product p ON si. product_id = p. product_id INNER JOIN OwnerInformation o ON s. companyid = o. ID 
INNER JOIN HSN_SAC h ON p. sku = h. HSN_CD  WHERE     
s. companyid = @companyId     
AND s. sale_date BETWEEN @startDate AND @endDate   
AND s. gst_amount > 0  
GROUP BY      p. sku, si. GSTper, si. Unit, h. HSN_Description

";

            using (SQLiteCommand command = new SQLiteCommand(query, conn))
            {
                command.Parameters.AddWithValue("@companyId", companyId);
                command.Parameters.AddWithValue("@startDate", startDate);
                command.Parameters.AddWithValue("@endDate", endDate);

                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Every number is converted with Convert.ToDecimal, including qty, so
                        // quantities keep their fractions.
                        hsndata.Add(new HSN2
                        {
                            hsn_sc = reader["hsn_sc"].ToString(),
                            desc = reader["desc"].ToString(),
                            uqc = reader["uqc"].ToString(),
                            qty = Convert.ToDecimal(reader["qty"]),
                            txval = Convert.ToDecimal(reader["txval"]),
                            rt = Convert.ToDecimal(reader["rt"]),
                            iamt = Convert.ToDecimal(reader["iamt"]),
                            camt = Convert.ToDecimal(reader["camt"]),
                            samt = Convert.ToDecimal(reader["samt"]),
                            csamt = Convert.ToDecimal(reader["csamt"]),
                            val = Convert.ToDecimal(reader["val"])
                        });
                    }
                }
            }
            return hsndata;
        }
        /// <summary>
        /// Unlike the others, this is an instance method. It returns one row per service invoice,
        /// grouped by invoice_id, with its items' net amount, taxable value, quantity and cess
        /// summed. GST is shown as IGST for inter-state supply or halved into CGST and SGST
        /// otherwise. Items whose supplier_id matches no supplier row are left out by the inner
        /// join.
        /// </summary>
        public List<GroupedSalesDto> GetGroupedSalesData2222(SQLiteConnection connection, int companyId, long startDate, long endDate)
        {
            var salesItems = new List<GroupedSalesDto>();

            // Descriptions is the fixed text 'Services' on every row.
            string query = @"
   SELECT      
s. invoice_id AS ID,     
ad. gst_no AS GSTNO,    
s. serialnumber AS SerialNumber,     
s. service_date AS SaleDate,     
SUM(si. Netamount) AS TotalAmount,     
SUM(si. subtotal) AS TaxValue,     
SUM(si. quantity) AS Quantity,     
CASE WHEN s. Supply_Type = 'Inter-State' THEN SUM(si. GSTamount) ELSE 0 END AS Igst,    
CASE WHEN s. Supply_Type = 'Inter-State' THEN 0 ELSE SUM(si. GSTamount) / 2 END AS Cgst,     
CASE WHEN s. Supply_Type = 'Inter-State' THEN 0 ELSE SUM(si. GSTamount) / 2 END AS Sgst,    
SUM(si. cessamount) AS Cess,     
s. Supply_Type AS Type,     
'Services' AS Descriptions FROM invoice s 
INNER JOIN serviceitems si ON s. invoice_id = si. sale_id 
INNER JOIN suppliers p ON si. supplier_id = p. supplier_id 
LEFT JOIN Account_Details ad ON s. account_id = ad. account_id 
INNER JOIN OwnerInformation o ON s. companyid = o. ID WHERE s. companyid = @companyId  
AND s. service_date BETWEEN @startDate AND @endDate   AND s. gst_amount > 0 GROUP BY s. invoice_id
    ";

            using (var command = new SQLiteCommand(query, connection))
            {
                command.Parameters.AddWithValue("@companyId", companyId);
                command.Parameters.AddWithValue("@startDate", startDate);
                command.Parameters.AddWithValue("@endDate", endDate);

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // An invoice with no linked account gives DBNull for GSTNO, whose ToString
                        // is empty, so GSTNO becomes an empty string rather than null.
                        // SerialNumber must convert to a whole number for Convert.ToInt32, and
                        // SaleDate stays a DateOnly instead of formatted text.
                        var item = new GroupedSalesDto
                        {
                            ID = Convert.ToInt32(reader["ID"]),
                            GSTNO = reader["GSTNO"]?.ToString(),
                            SerialNumber = Convert.ToInt32(reader["SerialNumber"]),
                            SaleDate = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("SaleDate")).LocalDateTime),
                            TotalAmount = Convert.ToDecimal(reader["TotalAmount"]),
                            TaxValue = Convert.ToDecimal(reader["TaxValue"]),
                            Quantity = Convert.ToDecimal(reader["Quantity"]),
                            Igst = Convert.ToDecimal(reader["Igst"]),
                            Cgst = Convert.ToDecimal(reader["Cgst"]),
                            Sgst = Convert.ToDecimal(reader["Sgst"]),
                            Cess = Convert.ToDecimal(reader["Cess"]),
                            Type = reader["Type"].ToString(),
                            Descriptions = reader["Descriptions"].ToString()
                        };

                        salesItems.Add(item);
                    }
                }
            }

            return salesItems;
        }
        /// <summary>
        /// Returns one unaggregated row per service item, for invoices whose account has a GST
        /// number other than null, empty or '-'. Invoice fields repeat on each item row, so an
        /// invoice with two items appears twice with the same total_amount. The inner join to
        /// Account_Details leaves out invoices without an account.
        /// </summary>
        public static List<B2BRawItem> GetB2BRawItemsServices(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            List<B2BRawItem> b2BRawItems = new List<B2BRawItem>();
            // >= and <= make both date bounds inclusive, as BETWEEN does in the other queries.
            const string query = @"
SELECT      
accdet. gst_no,     
sale. serialnumber,     
sale. service_date as sale_date,     
sale. total_amount,     
accdet. StateCode,     
sale. Reverse_charge,     
sale. Invoice_type,     
sale. Supply_Type,     
salesItem. serviceitms_id as sales_item_id,     
salesItem. subtotal,    
salesItem. GSTper,    
salesItem. GSTamount,     
salesItem. cessamount FROM invoice AS sale 
INNER JOIN Account_Details AS accdet ON sale. account_id = accdet. account_id 
INNER JOIN serviceitems AS salesItem ON sale. invoice_id = salesItem. sale_id 
INNER JOIN suppliers AS product ON salesItem. supplier_id = product. supplier_id 
INNER JOIN OwnerInformation AS own ON sale. companyid = own. ID 
WHERE      
sale. service_date >= @startDate     
AND sale. service_date <= @endDate     
AND sale. companyid = @companyId     
AND sale. gst_amount > 0    
AND accdet. gst_no IS NOT NULL    
AND accdet. gst_no NOT IN ('', '-')";

            using (var command = new SQLiteCommand(query, conn))
            {
                command.Parameters.AddWithValue("@startDate", startDate);
                command.Parameters.AddWithValue("@endDate", endDate);
                command.Parameters.AddWithValue("@companyId", companyId);

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Columns are read under their query aliases, for example service_date as
                        // sale_date and serviceitms_id as sales_item_id.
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

                        b2BRawItems.Add(item);
                    }
                }
            }

            return b2BRawItems;
        }
        /// <summary>
        /// Returns one row per service item of inter-state invoices above 100000, for parties
        /// without a usable GST number whose state differs from the owner's. The state is the
        /// account's when present, otherwise the cash party's stored under type 'Services'.
        /// </summary>
        public static List<B2CLRawItem> GetB2CLRawItemsServices(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            List<B2CLRawItem> b2CLRawItems = new List<B2CLRawItem>();
            // The WHERE compares own.StateCode with the party state, and a comparison with NULL is
            // not true. So every returned row has a state code and a matching owner row, despite
            // the left joins.
            const string query = @"
SELECT      
CASE          
WHEN accdet. StateCode IS NOT NULL THEN accdet. StateCode          
ELSE cpd. stateCode      
END AS StateCode,     
sale. invoice_id as sale_id,     
sale. serialnumber,     
sale. service_date as sale_date,     
sale. total_amount,     
salesItem. serviceitms_id as sales_item_id,     
salesItem. subtotal,     
salesItem. GSTper,     
salesItem. GSTamount,     
salesItem. cessamount FROM invoice AS sale 
INNER JOIN serviceitems AS salesItem ON sale. invoice_id = salesItem. sale_id 
INNER JOIN suppliers AS product ON salesItem. supplier_id = product. supplier_id 
LEFT JOIN Account_Details AS accdet ON sale. account_id = accdet. account_id 
LEFT JOIN OwnerInformation AS own ON sale. companyid = own. ID 
LEFT JOIN Cashpartydetails AS cpd ON sale. invoice_id = cpd. related_id AND sale. companyid = cpd. companyid AND cpd. type = 'Services' 
WHERE      
sale. companyid = @companyId     
AND sale. service_date >= @startDate     
AND sale. service_date <= @endDate     
AND sale. Supply_Type = 'Inter-State'     
AND sale. gst_amount > 0     
AND sale. total_amount > 100000     
AND (accdet. gst_no IS NULL OR accdet. gst_no = '-' OR accdet. gst_no = '')     
AND own. StateCode != COALESCE(accdet. StateCode, cpd. stateCode)
";

            using (var command = new SQLiteCommand(query, conn))
            {
                command.Parameters.AddWithValue("@companyId", companyId);
                command.Parameters.AddWithValue("@startDate", startDate);
                command.Parameters.AddWithValue("@endDate", endDate);

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // sale_id is kept on each item row, so rows of one invoice share the same
                        // SaleId.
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

                        b2CLRawItems.Add(item);
                    }
                }
            }

            return b2CLRawItems;
        }
    }
           
}
