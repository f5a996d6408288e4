/*
 * Reads GST return figures and per-company transaction lists from a SQLite database. Each method
 * runs one parameterized query on an open connection supplied by the caller and copies every row
 * into a new list, which is empty rather than null when nothing matches. The static GST methods
 * take service invoices for one company that fall in an inclusive millisecond date range and have
 * a positive gst_amount. They then divide them by the party's gst_no: registered parties go to the
 * B2B rows, and unregistered ones go to the raw item, large inter-state and grouped small-value
 * sets. The instance list methods load all purchase, sale, return, invoice and contra rows of a
 * company with no date filter, turning stored Unix-millisecond timestamps into local DateOnly
 * values. No method shares state with another, and none opens, closes or disposes the connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;

namespace Velnerio.data
{
    public partial class models
    {

        #region GST

        /// <summary>
        /// Returns one row per service item, without grouping, for invoices whose party has no
        /// usable gst_no. The supply must be 'Intra-State', or 'Inter-State' with total_amount at
        /// or below 100000. full_pos takes the account's state code first, then the cash-party
        /// state code, then the owner's state code. An invoice with neither party record therefore
        /// still gets the company's own state.
        /// </summary>
        public static List<B2CServiceRaw> GetB2CSRawItemsServices(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            List<B2CServiceRaw> billList = new List<B2CServiceRaw>();
            // The LEFT JOINs keep invoices that have no Account_Details or Cashpartydetails row;
            // accdet.gst_no is then NULL and passes the unregistered test. A gst_no of '' or '-'
            // counts as unregistered too. BETWEEN includes both startDate and endDate.
            using (SQLiteCommand cmd = new SQLiteCommand($@"
SELECT         
sale. Supply_Type AS sply_ty,         
CASE              
WHEN accdet. StateCode IS NOT NULL THEN accdet. StateCode             
WHEN cpd. stateCode IS NOT NULL THEN cpd. stateCode             
ELSE own. StateCode                     
END AS full_pos,        
salesItem. GSTper AS gstper,       
salesItem. subtotal AS subtotal,         
salesItem. GSTamount AS gst_amount,        
salesItem. cessamount AS cess_amount,        
accdet. gst_no AS gst_no     
FROM invoice sale    
JOIN OwnerInformation AS own ON sale. companyid = own. ID    
JOIN serviceitems salesItem ON sale. invoice_id = salesItem. sale_id    
LEFT JOIN Account_Details accdet ON sale. account_id = accdet. account_id    
LEFT JOIN Cashpartydetails cpd          
ON sale. invoice_id = cpd. related_id          
AND sale. companyid = cpd. companyid         
AND cpd. type = 'Services'    
WHERE sale. companyid = @companyId       
AND sale. service_date BETWEEN @startDate AND @endDate       
AND sale. gst_amount > 0
AND ((sale. Supply_Type = 'Intra-State') OR (sale. Supply_Type = 'Inter-State' AND sale. total_amount <= 100000))
AND (accdet.gst_no IS NULL OR accdet.gst_no = '-' OR accdet.gst_no = '')


", conn))
            {
                // startDate and endDate are compared directly with service_date, which the readers
                // below decode as Unix milliseconds, so callers must pass bounds in the same
                // millisecond form.
                cmd.Parameters.AddWithValue("@companyId", companyId);
                cmd.Parameters.AddWithValue("@startDate", startDate);
                cmd.Parameters.AddWithValue("@endDate", endDate);
                // ExecuteReader needs conn to be open already; the reader is disposed here, but
                // the connection stays open for the caller.
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // A NULL column comes back as DBNull.Value, not null, so the ?. never
                        // short-circuits, and DBNull's ToString gives "". Convert.ToDecimal throws
                        // on DBNull, so a NULL in any numeric item column ends the whole call with
                        // an exception.
                        B2CServiceRaw data = new B2CServiceRaw
                        {

                            sply_ty = reader["sply_ty"]?.ToString(),
                            full_pos = reader["full_pos"]?.ToString(),
                            gstper = Convert.ToDecimal(reader["gstper"]),
                            subtotal = Convert.ToDecimal(reader["subtotal"]),
                            gst_amount = Convert.ToDecimal(reader["gst_amount"]),
                            cess_amount = Convert.ToDecimal(reader["cess_amount"]),
                            gst_no = Convert.ToString(reader["gst_no"])
                        };
                        billList.Add(data);
                    }
                }
            }
            return billList;
        }


        /// <summary>
        /// Builds one row per invoice and GST rate for parties whose gst_no is set and not '' or
        /// '-'. The inner joins drop an invoice whose account has no Account_Details row, and drop
        /// an item whose supplier_id has no suppliers row. tax_value and cess_amount are summed
        /// within each group, but invoice_value is the whole invoice total. An invoice with items
        /// at rates 5 and 18 therefore yields two rows that repeat the same invoice_value.
        /// </summary>
        public static List<B2BExcel> getB2BExcelDataService(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            List<B2BExcel> billList = new List<B2BExcel>();
            // invoice_no joins a fixed prefix to the serial, so serialnumber 42 becomes 'INV/42'.
            // state_code comes only from the account here, with no cash-party or owner fallback.
            using (SQLiteCommand cmd = new SQLiteCommand($@"
SELECT             
accdet. gst_no AS gst_no,             
accdet. company_name AS receiver_name,             
'INV/' || sale. serialnumber AS invoice_no,             
sale. service_date AS invoice_date,             
sale. Invoice_type AS invoice_type,            
sale. Reverse_charge AS reverse_charge,            
salesItem. GSTper AS rate,            
sale. total_amount AS invoice_value,            
accdet. StateCode AS state_code,            
SUM(salesItem. subtotal) AS tax_value,            
SUM(salesItem. cessamount) AS cess_amount         
FROM invoice AS sale         
INNER JOIN Account_Details AS accdet ON sale. account_id = accdet. account_id         
INNER JOIN serviceitems AS salesItem ON sale. invoice_id = salesItem. sale_id         
INNER JOIN suppliers AS product ON salesItem. supplier_id = product. supplier_id        
INNER JOIN OwnerInformation AS own ON sale. companyid = own. ID        
WHERE              
sale. service_date BETWEEN @startDate AND @endDate            
AND sale. companyid = @companyId            
AND sale. gst_amount > 0            
AND accdet. gst_no IS NOT NULL            
AND accdet. gst_no NOT IN ('', '-')
GROUP BY sale. invoice_id, salesItem. GSTper
", conn))
            {
                // The bounds are inclusive and in the same Unix-millisecond form as service_date.
                cmd.Parameters.AddWithValue("@companyId", companyId);
                cmd.Parameters.AddWithValue("@startDate", startDate);
                cmd.Parameters.AddWithValue("@endDate", endDate);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The millisecond value is read as UTC, shifted to the machine's local
                        // time zone, truncated to a date and printed as dd/MM/yyyy. An invoice
                        // stored near a UTC day boundary can therefore show a neighbouring date,
                        // depending on the zone. Convert.ToInt32 rounds rate to the nearest whole
                        // number with halves to even, so 12.5 becomes 12 and 18 stays 18.
                        B2BExcel data = new B2BExcel
                        {
                            gst_no = reader["gst_no"].ToString(),
                            receiver_name = reader["receiver_name"].ToString(),
                            invoice_no = reader["invoice_no"].ToString(),
                            invoice_date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("invoice_date")).LocalDateTime).ToString("dd/MM/yyyy"),
                            cess_amount = Convert.ToDecimal(reader["cess_amount"]),
                            invoice_type = Convert.ToString(reader["invoice_type"]),
                            reverse_charge = Convert.ToString(reader["reverse_charge"]),
                            invoice_value = Convert.ToDecimal(reader["invoice_value"]),
                            state_code = Convert.ToString(reader["state_code"]),
                            tax_value = Convert.ToDecimal(reader["tax_value"]),
                            rate = Convert.ToInt32(reader["rate"])

                        };
                        billList.Add(data);
                    }
                }
            }
            return billList;
        }


        /// <summary>
        /// Returns one row per invoice and rate for unregistered parties with Supply_Type
        /// 'Inter-State' and total_amount above 100000. These are the inter-state invoices that
        /// GetB2CSRawItemsServices and getB2CSExcelDataService leave out. The state code is the
        /// account's, else the cash party's, with no owner fallback.
        /// </summary>
        public static List<B2CLExcel> getB2CLExcelDataService(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            List<B2CLExcel> billList = new List<B2CLExcel>();
            // ROUND trims the sums to two decimals before C# reads them. The last WHERE condition
            // requires the party state to differ from the owner's; when both party sources are
            // NULL, the comparison is NULL and the invoice is excluded.
            using (SQLiteCommand cmd = new SQLiteCommand($@"
 SELECT         
'INV/' || sale. serialnumber AS invoice_no,         
sale. service_date AS invoice_date,         
COALESCE(accdet. StateCode, cpd. stateCode) AS state_code,         
ROUND(SUM(salesItem. subtotal), 2) AS taxable_value,       
ROUND(SUM(salesItem. cessamount), 2) AS cess_amount,         
ROUND(salesItem. GSTper, 2) AS rate,         
ROUND(sale. total_amount, 2) AS invoice_value     
FROM invoice sale     
JOIN serviceitems salesItem ON sale. invoice_id = salesItem. sale_id     
JOIN suppliers product ON salesItem. supplier_id = product. supplier_id     
LEFT JOIN Account_Details accdet ON sale. account_id = accdet. account_id    
LEFT JOIN Cashpartydetails cpd ON cpd. related_id = sale. invoice_id AND cpd. companyid = sale. companyid AND cpd. type = 'Services'     
JOIN OwnerInformation own ON sale. companyid = own. ID     WHERE sale. companyid = @companyId     
AND sale. service_date BETWEEN @startDate AND @endDate       
AND sale. gst_amount > 0       
AND sale. total_amount > 100000       
AND sale. Supply_Type = 'Inter-State'       
AND (accdet. gst_no IS NULL OR accdet. gst_no = '-' OR accdet. gst_no = '')       
AND own. StateCode != COALESCE(accdet. StateCode, cpd. stateCode)
GROUP BY sale. invoice_id, salesItem. GSTper
", conn))
            {
                // These parameters bind exactly as in the other GST queries, so all the sets cover
                // the same period.
                cmd.Parameters.AddWithValue("@companyId", companyId);
                cmd.Parameters.AddWithValue("@startDate", startDate);
                cmd.Parameters.AddWithValue("@endDate", endDate);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // No gst_no or receiver name is read, because the query keeps only parties
                        // without a usable gst_no. rate was already rounded to two places in SQL,
                        // and Convert.ToInt32 then rounds it to a whole number.
                        B2CLExcel data = new B2CLExcel
                        {
                            invoice_no = reader["invoice_no"].ToString(),
                            invoice_date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("invoice_date")).LocalDateTime).ToString("dd/MM/yyyy"),
                            cess_amount = Convert.ToDecimal(reader["cess_amount"]),
                            invoice_value = Convert.ToDecimal(reader["invoice_value"]),
                            state_code = Convert.ToString(reader["state_code"]),
                            taxable_value = Convert.ToDecimal(reader["taxable_value"]),
                            rate = Convert.ToInt32(reader["rate"])

                        };
                        billList.Add(data);
                    }
                }
            }
            return billList;
        }


        /// <summary>
        /// Applies the same company, date, gst_amount, supply-type and gst_no filters as
        /// GetB2CSRawItemsServices, but adds an inner join to suppliers that drops items with no
        /// supplier row. The rows are summed by resolved state code, rate, Supply_Type and
        /// Reverse_charge. The last two split groups without being returned, so one state and rate
        /// can appear in two rows, such as rate 18 in the same state under two Reverse_charge
        /// values.
        /// </summary>
        public static List<B2CSExcel> getB2CSExcelDataService(SQLiteConnection conn, int companyId, long startDate, long endDate)
        {
            List<B2CSExcel> billList = new List<B2CSExcel>();
            // The COALESCE ends at the owner's state code, so state_code is NULL only if the
            // owner's is too. The WHERE admits only 'Intra-State' and 'Inter-State', both of which
            // are in the CASE list, so every returned row gets 'OE'; 'E' appears only for other
            // Supply_Type values. SQLite resolves the state_code alias in GROUP BY to the COALESCE
            // expression.
            using (SQLiteCommand cmd = new SQLiteCommand($@"
SELECT      
COALESCE(accdet. StateCode, cpd. stateCode, own. StateCode) AS state_code,     
CASE          
WHEN sale. Supply_Type IN ('Intra-State', 'Inter-State', 'SEZ Supplies') THEN 'OE'        
ELSE 'E'    
END AS type,     
ROUND(SUM(salesItem. subtotal), 2) AS taxable_value,     
ROUND(salesItem. GSTper, 2) AS rate,    
ROUND(SUM(salesItem. cessamount), 2) AS cess_amount 
FROM invoice AS sale 
INNER JOIN serviceitems AS salesItem ON sale. invoice_id = salesItem. sale_id 
INNER JOIN suppliers AS product ON salesItem. supplier_id = product. supplier_id 
LEFT JOIN Account_Details AS accdet ON sale. account_id = accdet. account_id 
LEFT JOIN Cashpartydetails AS cpd ON cpd. related_id = sale. invoice_id AND cpd. companyid = sale. companyid AND cpd. type = 'Services' 
INNER JOIN OwnerInformation AS own ON sale. companyid = own. ID WHERE      
sale. companyid = @companyId     
AND sale. service_date BETWEEN @startDate AND @endDate     
AND sale. gst_amount > 0     AND 
((sale. Supply_Type = 'Intra-State') OR         
(sale. Supply_Type = 'Inter-State' AND sale. total_amount <= 100000))     
AND (accdet. gst_no IS NULL OR accdet. gst_no = '-' OR accdet. gst_no = '')

GROUP BY     
state_code, salesItem. GSTper, sale. Supply_Type, sale. Reverse_charge
", conn))
            {
                cmd.Parameters.AddWithValue("@companyId", companyId);
                cmd.Parameters.AddWithValue("@startDate", startDate);
                cmd.Parameters.AddWithValue("@endDate", endDate);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Only five of the selected columns are read; a NULL sum or rate would
                        // make the Convert calls throw.
                        B2CSExcel data = new B2CSExcel
                        {
                            cess_amount = Convert.ToDecimal(reader["cess_amount"]),
                            type = Convert.ToString(reader["type"]),
                            state_code = Convert.ToString(reader["state_code"]),
                            taxable_value = Convert.ToDecimal(reader["taxable_value"]),
                            rate = Convert.ToInt32(reader["rate"])
                        };
                        billList.Add(data);
                    }
                }
            }
            return billList;
        }


        #endregion





        #region List Controller 

        /// <summary>
        /// Loads every purchase row of the company with no date filter. SELECT * is read by name
        /// through GetOrdinal, so the table's column order does not matter, but every named column
        /// must exist. Unlike the return and invoice readers below, no column is checked with
        /// IsDBNull before its typed getter runs.
        /// </summary>
        public List<purchases> PurchasesListById(int companyId, SQLiteConnection conn)
        {
            List<purchases> PurList = new List<purchases>();

            // 🟢 1️⃣ Fetch all purchase invoices for a given company
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM purchase WHERE companyid = @companyId", conn))
            {
                cmd.Parameters.AddWithValue("@companyId", companyId);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // purchase_date is stored as Unix milliseconds and becomes a local-time
                        // DateOnly, so the shown day depends on the machine's time zone.
                        var data = new purchases
                        {
                            purchase_id = reader.GetInt32(reader.GetOrdinal("purchase_id")),
                            account_id = reader.GetInt32(reader.GetOrdinal("account_id")),
                            invoice_no = reader.GetString(reader.GetOrdinal("invoice_no")),
                            purchase_date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64(reader.GetOrdinal("purchase_date"))).LocalDateTime),
                            total_amount = reader.GetDecimal(reader.GetOrdinal("total_amount")),
                            gst_amount = reader.GetDecimal(reader.GetOrdinal("gst_amount")),
                            discount = reader.GetDecimal(reader.GetOrdinal("discount")),
                            mode = reader.GetString(reader.GetOrdinal("mode")),
                            companyid = reader.GetInt32(reader.GetOrdinal("companyid")),
                            loginid = reader.GetInt32(reader.GetOrdinal("loginid")),
                            serialnumber = reader.GetInt32(reader.GetOrdinal("serialnumber")),
                            cess_amount = reader.GetDecimal(reader.GetOrdinal("cess_amount")),
                            Invoice_type = reader.GetString(reader.GetOrdinal("Invoice_type")),
                            Supply_Type = reader.GetString(reader.GetOrdinal("Supply_Type")),
                            Reverse_charge = reader.GetString(reader.GetOrdinal("Reverse_charge")),
                            BillType = reader.GetInt32(reader.GetOrdinal("BillType")),
                            detail = reader.GetString(reader.GetOrdinal("detail")),
                            recon = reader.GetInt32(reader.GetOrdinal("recon")),
                            banktranid = reader.GetInt32(reader.GetOrdinal("banktranid"))
                        };
                        PurList.Add(data);
                    }
                }
            }
            return PurList;
        }


        /// <summary>
        /// Takes the connection first and the company second, the reverse of the neighbouring list
        /// methods. Columns are read by name through Convert. Convert.ToString turns a NULL text
        /// column into "", while Convert.ToInt32 and Convert.ToDecimal throw on NULL.
        /// </summary>
        public List<sales> SalesListById(SQLiteConnection connection, int companyid)
        {
            List<sales> SalesList = new List<sales>();

            // 🟢 3️⃣ Fetch all sales invoices for a given company
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM sales WHERE  companyid=@comp", connection))
            {
                cmd.Parameters.AddWithValue("@comp", companyid);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // sale_date is the only column read with a typed getter. It goes through
                        // the same millisecond-to-local DateOnly conversion as the purchase dates.
                        sales data = new sales
                        {
                            sale_id = Convert.ToInt32(reader["sale_id"]),
                            account_id = Convert.ToInt32(reader["account_id"]),
                            sale_date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64(reader.GetOrdinal("sale_date"))).LocalDateTime),
                            total_amount = Convert.ToDecimal(reader["total_amount"]),
                            gst_amount = Convert.ToDecimal(reader["gst_amount"]),
                            discount = Convert.ToDecimal(reader["discount"]),
                            mode = Convert.ToString(reader["mode"]),
                            companyid = Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"]),
                            serialnumber = Convert.ToInt32(reader["serialnumber"]),
                            cess_amount = Convert.ToDecimal(reader["cess_amount"]),
                            Invoice_type = Convert.ToString(reader["Invoice_type"]),
                            Supply_Type = Convert.ToString(reader["Supply_Type"]),
                            Reverse_charge = Convert.ToString(reader["Reverse_charge"]),
                            BillType = Convert.ToInt32(reader["BillType"]),
                            detail = Convert.ToString(reader["detail"]),
                            recon = Convert.ToInt32(reader["recon"]),
                            banktranid = Convert.ToInt32(reader["banktranid"]),
                        };
                        SalesList.Add(data);
                    }
                }
            }
            return SalesList;
        }


        /// <summary>
        /// Reads 18 explicitly listed columns by position, so each getter index must stay in step
        /// with the SELECT order; adding or moving a column shifts every later index. The text
        /// columns reason, OriinvoiceID, Invoice_type, Supply_Type and Reverse_charge become ""
        /// when NULL. The numeric and date columns have no such guard.
        /// </summary>
        public List<PurchaseReturn> PurchaseReturnListById(int companyid, SQLiteConnection connection)
        {
            List<PurchaseReturn> list = new List<PurchaseReturn>();

            // 🟢 5️⃣ Fetch all purchase return transactions for a given company
            using (SQLiteCommand cmd = new SQLiteCommand(@"SELECT purchase_Rid, Date, account_id, amount, reason, gst_amount, discount, OriinvoiceID,
                            companyid, loginid, serialnumber, cess_amount, Invoice_type, Supply_Type,
                            Reverse_charge, BillType, recon, banktranid
                     FROM purchasereturns
                     WHERE  companyid=@comp", connection))
            {
                cmd.Parameters.AddWithValue("@comp", companyid);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Position 1 is the millisecond Date column, which is turned into a
                        // local-time DateOnly like the other dates.
                        PurchaseReturn data = new PurchaseReturn
                        {
                            purchase_Rid = reader.GetInt32(0),
                            Date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64(1)).LocalDateTime),
                            account_id = reader.GetInt32(2),
                            amount = reader.GetDecimal(3),
                            reason = reader.IsDBNull(4) ? "" : reader.GetString(4),
                            gst_amount = reader.GetDecimal(5),
                            discount = reader.GetDecimal(6),
                            OriinvoiceID = reader.IsDBNull(7) ? "" : reader.GetString(7),
                            companyid = reader.GetInt32(8),
                            loginid = reader.GetInt32(9),
                            serialnumber = reader.GetInt32(10),
                            cess_amount = reader.GetDecimal(11),
                            Invoice_type = reader.IsDBNull(12) ? "" : reader.GetString(12),
                            Supply_Type = reader.IsDBNull(13) ? "" : reader.GetString(13),
                            Reverse_charge = reader.IsDBNull(14) ? "" : reader.GetString(14),
                            BillType = reader.GetInt32(15),
                            recon = reader.GetInt32(16),
                            banktranid = reader.GetInt32(17)
                        };
                        list.Add(data);
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Uses the same 18-column positional layout as PurchaseReturnListById, with sales_Rid at
        /// position 0 and the same NULL-to-"" rule for the five text columns. A change to one
        /// SELECT list needs the matching index changes in this initializer.
        /// </summary>
        public List<SalesReturn> SalesReturnListById(int companyid, SQLiteConnection connection)
        {
            List<SalesReturn> list = new List<SalesReturn>();

            using (SQLiteCommand cmd = new SQLiteCommand(@"SELECT sales_Rid, Date, account_id, amount, reason, gst_amount, discount,
                            OriinvoiceID, companyid, loginid, serialnumber, cess_amount,
                            Invoice_type, Supply_Type, Reverse_charge, BillType, recon, banktranid
                     FROM salesreturns
                     WHERE  companyid=@comp", connection))
            {
                cmd.Parameters.AddWithValue("@comp", companyid);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        SalesReturn data = new SalesReturn
                        {
                            sales_Rid = reader.GetInt32(0),
                            Date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64(1)).LocalDateTime),
                            account_id = reader.GetInt32(2),
                            amount = reader.GetDecimal(3),
                            reason = reader.IsDBNull(4) ? "" : reader.GetString(4),
                            gst_amount = reader.GetDecimal(5),
                            discount = reader.GetDecimal(6),
                            OriinvoiceID = reader.IsDBNull(7) ? "" : reader.GetString(7),
                            companyid = reader.GetInt32(8),
                            loginid = reader.GetInt32(9),
                            serialnumber = reader.GetInt32(10),
                            cess_amount = reader.GetDecimal(11),
                            Invoice_type = reader.IsDBNull(12) ? "" : reader.GetString(12),
                            Supply_Type = reader.IsDBNull(13) ? "" : reader.GetString(13),
                            Reverse_charge = reader.IsDBNull(14) ? "" : reader.GetString(14),
                            BillType = reader.GetInt32(15),
                            recon = reader.GetInt32(16),
                            banktranid = reader.GetInt32(17)
                        };
                        list.Add(data);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Loads the service invoices of the company from the same invoice table that the GST
        /// queries filter, here with no date range. Columns are read by position: service_date at
        /// index 2 is decoded from Unix milliseconds. mode, Invoice_type, Supply_Type,
        /// Reverse_charge and detail become "" when NULL.
        /// </summary>
        public List<invoice> InvoiceListById(int companyid, SQLiteConnection connection)
        {
            List<invoice> list = new List<invoice>();

            using (SQLiteCommand cmd = new SQLiteCommand(@"SELECT invoice_id, account_id, service_date, total_amount, gst_amount, discount,
                            mode, companyid, loginid, serialnumber, cess_amount, Invoice_type,
                            Supply_Type, Reverse_charge, BillType, detail, recon, banktranid
                     FROM invoice
                     WHERE companyid=@comp", connection))
            {
                cmd.Parameters.AddWithValue("@comp", companyid);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var data = new invoice
                        {
                            invoice_id = reader.GetInt32(0),
                            account_id = reader.GetInt32(1),
                            service_date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64(2)).LocalDateTime),
                            total_amount = reader.GetDecimal(3),
                            gst_amount = reader.GetDecimal(4),
                            discount = reader.GetDecimal(5),
                            mode = reader.IsDBNull(6) ? "" : reader.GetString(6),
                            companyid = reader.GetInt32(7),
                            loginid = reader.GetInt32(8),
                            serialnumber = reader.GetInt32(9),
                            cess_amount = reader.GetDecimal(10),
                            Invoice_type = reader.IsDBNull(11) ? "" : reader.GetString(11),
                            Supply_Type = reader.IsDBNull(12) ? "" : reader.GetString(12),
                            Reverse_charge = reader.IsDBNull(13) ? "" : reader.GetString(13),
                            BillType = reader.GetInt32(14),
                            detail = reader.IsDBNull(15) ? "" : reader.GetString(15),
                            recon = reader.GetInt32(16),
                            banktranid = reader.GetInt32(17)
                        };
                        list.Add(data);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Loads all contra entries of the company by column name. entry_date is read with GetInt64
        /// by name and converted to a local DateOnly. A NULL description comes back as DBNull,
        /// whose ToString yields "", so the field ends up empty rather than null.
        /// </summary>
        public List<Contraentries> ContraEntryListById(int companyId, SQLiteConnection conn)
        {
            List<Contraentries> list = new List<Contraentries>();

            using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM contraentries WHERE  companyid = @companyid", conn))
            {
                cmd.Parameters.AddWithValue("@companyid", companyId);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Contraentries data = new Contraentries
                        {
                            contra_id = Convert.ToInt32(reader["contra_id"]),
                            entry_date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("entry_date")).LocalDateTime),
                            from_account_id = Convert.ToInt32(reader["from_account_id"]),
                            to_account_id = Convert.ToInt32(reader["to_account_id"]),
                            amount = Convert.ToDecimal(reader["amount"]),
                            description = reader["description"].ToString() ?? "",
                            companyid = Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"]),
                            serialnumber = Convert.ToInt32(reader["serialnumber"]),
                            banktranid = Convert.ToInt32(reader["banktranid"]),
                            recon = Convert.ToInt32(reader["recon"])
                        };
                        list.Add(data);
                    }
                }
            }
            return list;
        }

        #endregion
    }
}
