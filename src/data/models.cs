/*
 * Reads one company's accounting records from an SQLite database into model objects: purchase and
 * service order lines, single service orders, contra entries, TDS transactions, payments and
 * receipts, display models for payments and receipts, and a GST summary with one row per document.
 * Every method takes a connection the caller has already opened and builds a parameterised query
 * filtered by company id. Each method disposes its own command and reader but leaves the
 * connection open. Date columns hold Unix milliseconds and are turned into a local calendar date
 * when read. The methods use no shared fields, so they can be called in any order.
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
      

        /// <summary>
        /// Returns every line of one purchase order that also carries the given company id. If
        /// nothing matches, it returns an empty list, never null. Columns come from SELECT * and
        /// are mapped by name, so a renamed or missing column fails at run time rather than at
        /// compile time.
        /// </summary>
        public List<PurchaseOrderItem> GetPurchaseOrderItems(int purchaseOrderId, int companyId, SQLiteConnection conn)
        {
            // Lines are added in the order the reader yields them; with no ORDER BY, that order is
            // whatever SQLite returns.
            var items = new List<PurchaseOrderItem>();

            string itemQuery = @"SELECT * FROM purchaseorderitems 
                     WHERE PurchaseOrderId = @PurchaseOrderId AND companyid = @companyid";

            using (var cmd = new SQLiteCommand(itemQuery, conn))
            {
                cmd.Parameters.AddWithValue("@PurchaseOrderId", purchaseOrderId);
                cmd.Parameters.AddWithValue("@companyid", companyId);

                using (var reader = cmd.ExecuteReader())
                {
                    // Convert.ToInt32 and Convert.ToDecimal accept the Int64 and Double values
                    // SQLite returns and narrow them. A NULL arrives as DBNull, which they cannot
                    // convert, so it throws InvalidCastException. An Int64 outside the Int32 range
                    // throws OverflowException.
                    while (reader.Read())
                    {
                        // For Unit and Detail, a NULL column comes back as DBNull rather than
                        // null, and DBNull.ToString gives an empty string, so these fields hold ""
                        // instead of null.
                        var item = new PurchaseOrderItem
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            PurchaseOrderId = Convert.ToInt32(reader["PurchaseOrderId"]),
                            product_id = Convert.ToInt32(reader["product_id"]),
                            quantity = Convert.ToDecimal(reader["quantity"]),
                            Unit = reader["Unit"]?.ToString(),
                            cost_price = Convert.ToDecimal(reader["cost_price"]),
                            TotalPrice = Convert.ToDecimal(reader["TotalPrice"]),
                            discount = Convert.ToDecimal(reader["discount"]),
                            discountper = Convert.ToDecimal(reader["discountper"]),
                            GSTper = Convert.ToDecimal(reader["GSTper"]),
                            GSTamount = Convert.ToDecimal(reader["GSTamount"]),
                            Netamount = Convert.ToDecimal(reader["Netamount"]),
                            companyid = Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"]),
                            Detail = reader["Detail"]?.ToString(),
                            cessper = Convert.ToDecimal(reader["cessper"]),
                            cessamount = Convert.ToDecimal(reader["cessamount"]),
                            
                        };

                        items.Add(item);
                    }
                }
            }

            return items;
        }
        /// <summary>
        /// Loads the header of one service order by id within the company. It returns null when no
        /// row matches, and reads only the first row if several do.
        /// </summary>
        public ServiceOrder GetServiceOrderById(int id, int companyId, SQLiteConnection conn)
        {
            ServiceOrder order = null;

            string query = @"SELECT * FROM serviceorders 
                     WHERE Id = @Id AND companyid = @companyid";

            using (var cmd = new SQLiteCommand(query, conn))
            {
                cmd.Parameters.AddWithValue("@Id", id);
                cmd.Parameters.AddWithValue("@companyid", companyId);

                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // Order_date holds milliseconds since the Unix epoch.
                        // FromUnixTimeMilliseconds gives a UTC instant, LocalDateTime shifts it
                        // into the machine's time zone, and DateOnly drops the time. For example,
                        // 0 is midnight UTC at the epoch, but on a machine five hours behind UTC
                        // it is 19:00 the evening before, so the stored date reads back as the
                        // previous day.
                        order = new ServiceOrder
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            account_id = Convert.ToInt32(reader["account_id"]),
                            OrderNumber = reader["OrderNumber"]?.ToString(),
                            Order_date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("Order_date")).LocalDateTime),
                            Status = reader["Status"]?.ToString(),
                            total_amount = Convert.ToDecimal(reader["total_amount"]),
                            gst_amount = Convert.ToDecimal(reader["gst_amount"]),
                            cess_amount = Convert.ToDecimal(reader["cess_amount"]),
                            discount = Convert.ToDecimal(reader["discount"]),
                            companyid = Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"]),
                            Invoiceno = reader["Invoiceno"]?.ToString(),
                            Notes = reader["Notes"]?.ToString(),
                            BillType = Convert.ToInt32(reader["BillType"])
                        };
                    }
                }
            }

            return order;
        }
        public List<Serviceorderitem> GetServiceOrderItems(int serviceOrderId, int companyId, SQLiteConnection conn)
        {
            var items = new List<Serviceorderitem>();

            string itemQuery = @"SELECT * FROM serviceorderitems 
                     WHERE ServiceOrderId = @orderId AND companyid = @companyid";

            using (var cmd = new SQLiteCommand(itemQuery, conn))
            {
                cmd.Parameters.AddWithValue("@orderId", serviceOrderId);
                cmd.Parameters.AddWithValue("@companyid", companyId);

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var item = new Serviceorderitem
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            ServiceOrderId = Convert.ToInt32(reader["ServiceOrderId"]),
                            supplier_id = Convert.ToInt32(reader["supplier_id"]),
                            quantity = Convert.ToDecimal(reader["quantity"]),
                            Unit = reader["Unit"]?.ToString(),
                            sale_price = Convert.ToDecimal(reader["sale_price"]),
                            subtotal = Convert.ToDecimal(reader["subtotal"]),
                            discount = Convert.ToDecimal(reader["discount"]),
                            discountper = Convert.ToDecimal(reader["discountper"]),
                            GSTper = Convert.ToDecimal(reader["GSTper"]),
                            GSTamount = Convert.ToDecimal(reader["GSTamount"]),
                            Netamount = Convert.ToDecimal(reader["Netamount"]),
                            companyid = Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"]),
                            Detail = reader["Detail"]?.ToString(),
                            cessper = Convert.ToDecimal(reader["cessper"]),
                            cessamount = Convert.ToDecimal(reader["cessamount"])
                        };

                        items.Add(item);
                    }
                }
            }

            return items;
        }
        /// <summary>
        /// Returns a contra entry straight from inside both using blocks. The reader and command
        /// are still disposed as control leaves, and the method falls through to null when no entry
        /// matches.
        /// </summary>
        public Contraentries GetContraEntryById(int contraId, int companyId, SQLiteConnection conn)
        {
            string query = "SELECT * FROM contraentries WHERE contra_id = @contra_id AND companyid = @companyid";

            using (var cmd = new SQLiteCommand(query, conn))
            {
                cmd.Parameters.AddWithValue("@contra_id", contraId);
                cmd.Parameters.AddWithValue("@companyid", companyId);

                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // reader["description"] yields DBNull for a NULL column, and
                        // DBNull.ToString gives an empty string, so description becomes "" for a
                        // NULL without needing the ?? fallback.
                        return new Contraentries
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
                            recon = Convert.ToInt32(reader["recon"]),
                           
                        };
                    }
                }
            }

            // Reached only when the query returned no row for this contra id and company.
            return null;
        }
        /// <summary>
        /// Returns one TDS transaction, or null when none matches. Unlike the other lookups, it
        /// takes the connection before the company id.
        /// </summary>
        public TDSTransaction GetTdsTransactionById(int id, SQLiteConnection conn, int companyid)
        {
            TDSTransaction? txn = null;
            string query = "SELECT * FROM tdstransactions WHERE ID = @ID and companyid=@companyid";
            using (var cmd = new SQLiteCommand(query, conn))
            {
                cmd.Parameters.AddWithValue("@ID", id);
                cmd.Parameters.AddWithValue("@companyid", companyid);

                // The using declaration disposes the reader at the end of the enclosing command
                // block, before txn is returned.
                using var reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    txn = new TDSTransaction
                    {
                        ID = Convert.ToInt32(reader["ID"]),
                        account_id = Convert.ToInt32(reader["account_id"]),
                        Amount = Convert.ToDecimal(reader["Amount"]),
                        TransactionType = reader["TransactionType"]?.ToString(),
                        TransactionDate = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("TransactionDate")).LocalDateTime),
                        Description = reader["Description"]?.ToString(),
                        companyid = Convert.ToInt32(reader["companyid"]),
                        loginid = Convert.ToInt32(reader["loginid"])
                    };
                }
            }

            return txn;

        }
        /// <summary>
        /// Looks up a single payment, with LIMIT 1 stopping after the first match, and returns null
        /// when none exists. Values are read with typed getters by ordinal. No NULL handling is
        /// done, so each column must hold a value of the matching type.
        /// </summary>
        public payments? GetPaymentById(int id, int companyId, SQLiteConnection conn)
        {

            payments? Payment = null;

            var query = "SELECT * FROM payments WHERE payment_id=@id and companyid = @companyid LIMIT 1";

            // These using declarations keep the command and reader alive until the method returns,
            // after Payment has been built.
            using var cmd = new SQLiteCommand(query, conn);
            // Parameters bind by name, so adding them in a different order from the placeholders
            // in the query makes no difference.
            cmd.Parameters.AddWithValue("@companyid", companyId);
            cmd.Parameters.AddWithValue("@id", id);

            using var reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                // payment_method is read as text here, but getPaymentViewModel joins it to
                // financial_accounts.account_id after casting it to an integer, so that join only
                // matches when the text is an account id. chqdate stays a string, while
                // payment_date goes through the Unix-millisecond conversion.
                Payment = new payments
                {
                    payment_id = reader.GetInt32(reader.GetOrdinal("payment_id")),
                    account_id = reader.GetInt32(reader.GetOrdinal("account_id")),
                    balance = reader.GetDecimal(reader.GetOrdinal("balance")),
                    payment_method = reader.GetString(reader.GetOrdinal("payment_method")),
                    amount_paid = reader.GetDecimal(reader.GetOrdinal("amount_paid")),
                    payment_date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("payment_date")).LocalDateTime),
                    description = reader.GetString(reader.GetOrdinal("description")),
                    companyid = reader.GetInt32(reader.GetOrdinal("companyid")),
                    loginid = reader.GetInt32(reader.GetOrdinal("loginid")),
                    serialnumber = reader.GetInt32(reader.GetOrdinal("serialnumber")),
                    Chequeno = reader.GetString(reader.GetOrdinal("Chequeno")),
                    chqdate = reader.GetString(reader.GetOrdinal("chqdate")),
                    Bankname = reader.GetString(reader.GetOrdinal("Bankname")),
                    recon = reader.GetInt32(reader.GetOrdinal("recon")),
                    banktranid = reader.GetInt32(reader.GetOrdinal("banktranid"))
                };
            }

            return Payment;
        }
        /// <summary>
        /// Same pattern as GetPaymentById for receipts, returning null on no match. accountname and
        /// payment_mode are read as text. getReceiptsViewModel casts both to integers to join them
        /// with financial_accounts.
        /// </summary>
        public receipts? GetReceiptsById(int id, int companyId, SQLiteConnection conn)
        {
            receipts? receipt = null;

            var query = "SELECT * FROM receipts WHERE receipts_id=@id and companyid = @companyid LIMIT 1";

            using var cmd = new SQLiteCommand(query, conn);
            cmd.Parameters.AddWithValue("@companyid", companyId);
            cmd.Parameters.AddWithValue("@id", id);

            using var reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                receipt = new receipts
                {
                    receipts_id = reader.GetInt32(reader.GetOrdinal("receipts_id")),
                    accountname = reader.GetString(reader.GetOrdinal("accountname")),
                    balance = reader.GetDecimal(reader.GetOrdinal("balance")),
                    payment_mode = reader.GetString(reader.GetOrdinal("payment_mode")),
                    amount_paid = reader.GetDecimal(reader.GetOrdinal("amount_paid")),
                    date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("date")).LocalDateTime),
                    description = reader.GetString(reader.GetOrdinal("description")),
                    companyid = reader.GetInt32(reader.GetOrdinal("companyid")),
                    loginid = reader.GetInt32(reader.GetOrdinal("loginid")),
                    serialnumber = reader.GetInt32(reader.GetOrdinal("serialnumber")),
                    Chequeno = reader.GetString(reader.GetOrdinal("Chequeno")),
                    chqdate = reader.GetString(reader.GetOrdinal("chqdate")),
                    Bankname = reader.GetString(reader.GetOrdinal("Bankname")),
                    recon = reader.GetInt32(reader.GetOrdinal("recon")),
                    banktranid = reader.GetInt32(reader.GetOrdinal("banktranid"))
                };
            }

            return receipt;
        }
        /// <summary>
        /// Builds a display model for one payment. When no row matches, it returns the blank
        /// paymentsviewmodel created at the start, never null, so a caller cannot test for null to
        /// detect a missing payment.
        /// </summary>
        public paymentsviewmodel getPaymentViewModel(int id, int companyid, SQLiteConnection conn)
        {
            paymentsviewmodel viewmodel = new paymentsviewmodel();

            // Joins financial_accounts twice. acc is the account named by account_id and supplies
            // accountname and balance. payAcc is the account whose id equals payment_method cast
            // to an integer. For example, payment_method "12" joins account 12; its account_name
            // becomes payment_mode and its id returns as the text column checker. Both joins are
            // INNER, so a payment whose account or payment-method account is missing produces no
            // row. The company filter applies to payments and acc only.
            string query = @"SELECT 
    r. payment_date AS date,
    payAcc. account_name AS payment_mode,
    acc. balance AS balance,
    acc. account_name AS accountname,
r. amount_paid,
r. payment_id,
r. loginid,
r. serialnumber,
r. Bankname,
r. Chequeno,
r. chqdate,
CAST(payAcc. account_id AS TEXT) AS checker,
r. description AS detail
FROM payments r
INNER JOIN financial_accounts acc ON r. account_id = acc. account_id
INNER JOIN financial_accounts payAcc  ON CAST (r. payment_method AS INTEGER) = payAcc. account_id    
WHERE r. payment_id = @id 
      AND r. companyid =@companyid 
      AND acc. companyid =@companyid 
LIMIT 1;";

            using (var cmd = new SQLiteCommand(query, conn))
            {
                cmd.Parameters.AddWithValue("@companyid", companyid);
                cmd.Parameters.AddWithValue("@id", id);
                using var reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    // The date is formatted as a day/month/year string. In a custom format the "/"
                    // is replaced by the current culture's date separator. balance comes from the
                    // joined account, not from the payment row.
                    viewmodel = new paymentsviewmodel
                    {
                        payment_id = reader.GetInt32(reader.GetOrdinal("payment_id")),
                        accountname = reader.GetString(reader.GetOrdinal("accountname")),
                        balance = reader.GetDecimal(reader.GetOrdinal("balance")),
                        payment_mode = reader.GetString(reader.GetOrdinal("payment_mode")),
                        amount_paid = reader.GetDecimal(reader.GetOrdinal("amount_paid")),
                        date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("date")).LocalDateTime).ToString("dd/MM/yyyy"),
                        checker = reader.GetString(reader.GetOrdinal("checker")),
                        detail = reader.GetString(reader.GetOrdinal("detail")),
                        loginid = reader.GetInt32(reader.GetOrdinal("loginid")),
                        serialnumber = reader.GetInt32(reader.GetOrdinal("serialnumber")),
                        Chequeno = reader.GetString(reader.GetOrdinal("Chequeno")),
                        chqdate = reader.GetString(reader.GetOrdinal("chqdate")),
                        Bankname = reader.GetString(reader.GetOrdinal("Bankname"))
                    };
                }
            }

            return viewmodel;
        }
        /// <summary>
        /// Builds a display model for one receipt and returns a blank receiptviewmodel when nothing
        /// matches. Both accountname and payment_mode in receipts are cast to integers and joined
        /// to financial_accounts. A receipt whose text is not a matching account id therefore drops
        /// out of the INNER JOINs and gives the blank model.
        /// </summary>
        public receiptviewmodel getReceiptsViewModel(int id, int companyid, SQLiteConnection conn)
        {
            receiptviewmodel viewmodel = new receiptviewmodel();

            string query = @"SELECT 
    r. date,
    payAcc. account_name AS payment_mode,
    acc. balance AS balance,
    acc. account_name AS accountname,
r. amount_paid,
r. receipts_id,
r. loginid,
r. serialnumber,
r. Bankname,
r. Chequeno,
r. chqdate, CAST(payAcc. account_id AS TEXT) AS checker,
r. description AS detail

FROM receipts r

INNER JOIN financial_accounts acc 
    ON CAST (r. accountname AS INTEGER) = acc. account_id

INNER JOIN financial_accounts payAcc 
    ON CAST (r. payment_mode AS INTEGER) = payAcc. account_id
WHERE r. receipts_id = @id 
      AND r. companyid = @comp 
      AND acc. companyid = @comp 
LIMIT 1;
";

            using (var cmd = new SQLiteCommand(query, conn))
            {
                // @comp is bound once but used twice in the WHERE clause, filtering both the
                // receipt and the account it names.
                cmd.Parameters.AddWithValue("@comp", companyid);
                cmd.Parameters.AddWithValue("@id", id);
                using var reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    // The mapping matches getPaymentViewModel apart from the id column. The date
                    // again comes out as a culture-separated day/month/year string.
                    viewmodel = new receiptviewmodel
                    {
                        receipts_id = reader.GetInt32(reader.GetOrdinal("receipts_id")),
                        accountname = reader.GetString(reader.GetOrdinal("accountname")),
                        balance = reader.GetDecimal(reader.GetOrdinal("balance")),
                        payment_mode = reader.GetString(reader.GetOrdinal("payment_mode")),
                        amount_paid = reader.GetDecimal(reader.GetOrdinal("amount_paid")),
                        date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("date")).LocalDateTime).ToString("dd/MM/yyyy"),
                        checker = reader.GetString(reader.GetOrdinal("checker")),
                        detail = reader.GetString(reader.GetOrdinal("detail")),
                        loginid = reader.GetInt32(reader.GetOrdinal("loginid")),
                        serialnumber = reader.GetInt32(reader.GetOrdinal("serialnumber")),
                        Chequeno = reader.GetString(reader.GetOrdinal("Chequeno")),
                        chqdate = reader.GetString(reader.GetOrdinal("chqdate")),
                        Bankname = reader.GetString(reader.GetOrdinal("Bankname"))
                    };
                }
            }

            return viewmodel;
        }
        /// <summary>
        /// Produces one summary row per document for sales, sales returns and purchase returns with
        /// GST in the given date range. Each row has totals, taxable value, quantity, an IGST or
        /// CGST/SGST split and cess. Documents whose header gst_amount is zero or less are left
        /// out.
        /// </summary>
        public List<GroupedSalesDto> GetGroupedSalesData(SQLiteConnection connection, int companyId, long startDate, long endDate)
        {
            var salesData = new List<GroupedSalesDto>();

            // Each branch groups item lines by document id and sums them. Taxable value is
            // subtotal for sales and sales returns but TotalPrice for purchase returns. When
            // Supply_Type is 'Inter-State', all GST goes to Igst; any other value splits it
            // equally. For example, 180 GST intra-state gives Igst 0, Cgst 90 and Sgst 90. The
            // constant Descriptions column ('Sales', 'SR' or 'PR') keeps rows from different
            // tables distinct under UNION, which removes only fully identical rows.
            var query = @"SELECT 
        s.sale_id AS ID, 
        ad.gst_no AS GSTNO, 
        s.serialnumber AS SerialNumber, 
        s.sale_date AS SaleDate, 
        SUM(si.Netamount) AS TotalAmount, 
        SUM(si.subtotal) AS TaxValue, 
        SUM(si.quantity) AS Quantity, 
        CASE WHEN s.Supply_Type = 'Inter-State' THEN SUM(si.GSTamount) ELSE 0 END AS Igst,
        CASE WHEN s.Supply_Type = 'Inter-State' THEN 0 ELSE SUM(si.GSTamount) / 2 END AS Cgst,
        CASE WHEN s.Supply_Type = 'Inter-State' THEN 0 ELSE SUM(si.GSTamount) / 2 END AS Sgst,
        SUM(si.cessamount) AS Cess, 
        s.Supply_Type AS Type, 
        'Sales' AS Descriptions
        FROM Sales s
        INNER JOIN Sales_item si ON s.sale_id = si.sale_id
        INNER JOIN Product p ON si.product_id = p.product_id
        LEFT JOIN Account_Details ad ON s.account_id = ad.account_id
        INNER JOIN OwnerInformation o ON s.companyid = o.ID
        WHERE s.companyid = @companyId 
        AND s.sale_date BETWEEN @startDate AND @endDate 
        AND s.gst_amount > 0
        GROUP BY s.sale_id

        UNION

        SELECT 
        sr.sales_Rid AS ID, 
        ad.gst_no AS GSTNO, 
        sr.serialnumber AS SerialNumber, 
        sr.Date AS SaleDate, 
        SUM(sri.Netamount) AS TotalAmount, 
        SUM(sri.subtotal) AS TaxValue, 
        SUM(sri.quantity) AS Quantity, 
        CASE WHEN sr.Supply_Type = 'Inter-State' THEN SUM(sri.GSTamount) ELSE 0 END AS Igst,
        CASE WHEN sr.Supply_Type = 'Inter-State' THEN 0 ELSE SUM(sri.GSTamount) / 2 END AS Cgst,
        CASE WHEN sr.Supply_Type = 'Inter-State' THEN 0 ELSE SUM(sri.GSTamount) / 2 END AS Sgst,
        SUM(sri.cessamount) AS Cess, 
        sr.Supply_Type AS Type, 
        'SR' AS Descriptions
        FROM salesReturns sr
        INNER JOIN Salesreturnitems sri ON sr.sales_Rid = sri.sales_Rid
        INNER JOIN Product p ON sri.product_id = p.product_id
        LEFT JOIN Account_Details ad ON sr.account_id = ad.account_id
        INNER JOIN OwnerInformation o ON sr.companyid = o.ID
        WHERE sr.companyid = @companyId 
        AND sr.Date BETWEEN @startDate AND @endDate 
        AND sr.gst_amount > 0
        GROUP BY sr.sales_Rid

        UNION

        SELECT 
        pr.purchase_Rid AS ID, 
        ad.gst_no AS GSTNO, 
        pr.serialnumber AS SerialNumber, 
        pr.Date AS SaleDate, 
        SUM(pri.Netamount) AS TotalAmount, 
        SUM(pri.TotalPrice) AS TaxValue, 
        SUM(pri.quantity) AS Quantity, 
        CASE WHEN pr.Supply_Type = 'Inter-State' THEN SUM(pri.GSTamount) ELSE 0 END AS Igst,
        CASE WHEN pr.Supply_Type = 'Inter-State' THEN 0 ELSE SUM(pri.GSTamount) / 2 END AS Cgst,
        CASE WHEN pr.Supply_Type = 'Inter-State' THEN 0 ELSE SUM(pri.GSTamount) / 2 END AS Sgst,
        SUM(pri.cessamount) AS Cess, 
        pr.Supply_Type AS Type, 
        'PR' AS Descriptions
        FROM purchaseReturns pr
        INNER JOIN Purchasereturnitems pri ON pr.purchase_Rid = pri.purchase_Rid
        INNER JOIN Product p ON pri.product_id = p.product_id
        LEFT JOIN Account_Details ad ON pr.account_id = ad.account_id
        INNER JOIN OwnerInformation o ON pr.companyid = o.ID
        WHERE pr.companyid = @companyId 
        AND pr.Date BETWEEN @startDate AND @endDate 
        AND pr.gst_amount > 0
        GROUP BY pr.purchase_Rid
    ";
            


          // In each branch, the INNER JOIN to Product drops item lines with no matching product,
          // and the INNER JOIN to OwnerInformation requires a row for the company. The LEFT JOIN
          // to Account_Details keeps documents that lack details.
          using var command = new SQLiteCommand(query, connection);

            command.Parameters.AddWithValue("@companyId", companyId);
            // The bounds are compared with the stored date columns as raw integers, so they must
            // be Unix milliseconds like the stored values. BETWEEN includes both ends.
            command.Parameters.AddWithValue("@startDate", startDate);
            command.Parameters.AddWithValue("@endDate", endDate);

            using var reader = command.ExecuteReader();

            // No ORDER BY spans the union, so callers that need the rows by date or serial number
            // must sort them.
            while (reader.Read())
            {
                // GSTNO is NULL when the LEFT JOIN finds no account details, and ToString on
                // DBNull turns that into an empty string. SaleDate uses the same
                // millisecond-to-local-date conversion as the other readers.
                salesData.Add(new GroupedSalesDto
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
                });
            }

            // Returns an empty list when no document in the range carries GST.
            return salesData;
        }

        

      

    }
}
