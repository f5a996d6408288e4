/*
 * Reads saved sales, purchase-return, sales-return, service, invoice and order records from SQLite
 * and turns each row into a typed object. Every method takes an already-open connection from the
 * caller and never opens or closes it; each command and reader is disposed when its `using` block
 * ends. Header lookups return one object or null, and item lookups return a list that is empty
 * when nothing matches. Some methods read columns by name after `SELECT *`, others by position
 * against an explicit column list. Dates are stored as Unix milliseconds and are turned into local
 * calendar dates.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using System.Runtime.CompilerServices;
using Guna.UI2.WinForms;


namespace Velnerio.data
{
    public partial class models
    {

        /// <summary>
        /// Returns every `sales_item` row for one sale within one company, in whatever order SQLite
        /// returns them. An unknown sale gives an empty list, not null.
        /// </summary>
        public List<sales_item> GetSalesItemsBySalesId(int saleId, int companyid, SQLiteConnection conn)
        {
            // The list is created before the query, so a sale with no rows returns an empty list.
            var items = new List<sales_item>();

            // `SELECT *` is safe here because each field below is read by column name, so the
            // order of the table's columns does not matter. Renaming a column, though, makes
            // `GetOrdinal` throw.
            string itemsquery = "SELECT * FROM sales_item WHERE sale_id = @purchaseId and companyid=@comp";
            using (var itemsCmd = new SQLiteCommand(itemsquery, conn))
            {
                // The parameter is named `@purchaseId` but takes the sale id; the name only has to
                // match the placeholder in the query text.
                itemsCmd.Parameters.AddWithValue("@purchaseId", saleId);
                itemsCmd.Parameters.AddWithValue("@comp", companyid);
                // The reader is disposed when the block ends, so the connection can run the next
                // command.
                using (var reader = itemsCmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // `GetInt32` and `GetDecimal` throw on a NULL column, so those columns
                        // must hold values. `Unit` and `Detail` go through the indexer and
                        // `ToString()`; NULL comes back as `DBNull`, whose `ToString()` is an
                        // empty string, so these fields become "" and not null.
                        var item = new sales_item
                        {
                            sales_item_id = reader.GetInt32(reader.GetOrdinal("sales_item_id")),
                            sale_id = reader.GetInt32(reader.GetOrdinal("sale_id")),
                            product_id = reader.GetInt32(reader.GetOrdinal("product_id")),
                            quantity = reader.GetDecimal(reader.GetOrdinal("quantity")),
                            sale_price = reader.GetDecimal(reader.GetOrdinal("sale_price")),
                            subtotal = reader.GetDecimal(reader.GetOrdinal("subtotal")),
                            Unit = reader["Unit"]?.ToString(),
                            discount = reader.GetDecimal(reader.GetOrdinal("discount")),
                            discountper = reader.GetDecimal(reader.GetOrdinal("discountper")),
                            GSTper = reader.GetDecimal(reader.GetOrdinal("GSTper")),
                            GSTamount = reader.GetDecimal(reader.GetOrdinal("GSTamount")),
                            Netamount = reader.GetDecimal(reader.GetOrdinal("Netamount")),
                            companyid = reader.GetInt32(reader.GetOrdinal("companyid")),
                            loginid = reader.GetInt32(reader.GetOrdinal("loginid")),
                            Detail = reader["Detail"]?.ToString(),
                            cessper = reader.GetDecimal(reader.GetOrdinal("cessper")),
                            cessamount = reader.GetDecimal(reader.GetOrdinal("cessamount"))
                        };
                        items.Add(item);
                    }
                }
            }
            // Returned after the reader and command are disposed, so the caller holds only plain
            // objects and no open database resources.
            return items;


        }

        /// <summary>
        /// Fetches the vehicle row linked to a sale, or null when there is none. The connection
        /// comes first in the parameter list here, unlike the other methods in this class.
        /// </summary>
        public VehicleDetail GetVehicleDetailById(SQLiteConnection connection, int saleId, int companyid)
        {
            // Stays null unless a row is read, and that null is what the caller gets when no
            // vehicle was saved.
            VehicleDetail vehicleDetail = null;
            // The WHERE clause uses only `@vehicleId`, which holds the sale id. The `@comp` value
            // added below appears nowhere in this query text, so the company id does not narrow
            // the result.
            string query = "SELECT * FROM vehicledetail WHERE sales_id = @vehicleId";
            using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
            {
                cmd.Parameters.AddWithValue("@vehicleId", saleId);
                cmd.Parameters.AddWithValue("@comp", companyid);

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    // Only the first matching row is read. If several vehicle rows share a
                    // `sales_id`, the rest are ignored.
                    if (reader.Read())
                    {
                        // `Convert.ToString` turns a NULL text column into an empty string.
                        // `Convert.ToInt32` on a NULL throws, so `VehicleId`, `sales_id`,
                        // `companyid` and `loginid` must be filled.
                        vehicleDetail = new VehicleDetail
                        {
                            VehicleId = Convert.ToInt32(reader["VehicleId"]),
                            sales_id = Convert.ToInt32(reader["sales_id"]),
                            VehicleNo = Convert.ToString(reader["VehicleNo"]),
                            DriverName = Convert.ToString(reader["DriverName"]),
                            Route = Convert.ToString(reader["Route"]),
                            BiltyNo = Convert.ToString(reader["BiltyNo"]),
                            companyid = Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"]),
                            ewaybill = Convert.ToString(reader["ewaybill"]),
                            Mobileno = Convert.ToString(reader["Mobileno"]),
                        };
                    }
                }
            }
            // Null means no vehicle row exists for this sale.
            return vehicleDetail;
        }

        /// <summary>
        /// Loads one purchase-return header by id and company. It returns null when no row matches.
        /// </summary>
        public PurchaseReturn GetPurchaseReturnById(int purchaseRid, int companyid, SQLiteConnection connection)
        {
            PurchaseReturn purchaseReturn = null;

            // Fields below are read by position, so this column list and the index numbers in the
            // initializer must stay in step. Adding or moving a column here means renumbering
            // every later `Get*` call.
            string query = @"SELECT purchase_Rid, Date, account_id, amount, reason, gst_amount, discount, OriinvoiceID,
                            companyid, loginid, serialnumber, cess_amount, Invoice_type, Supply_Type,
                            Reverse_charge, BillType, recon, banktranid
                     FROM purchasereturns
                     WHERE purchase_Rid = @purchaseRid and companyid=@comp";

            using (var cmd = new SQLiteCommand(query, connection))
            {
                cmd.Parameters.AddWithValue("@purchaseRid", purchaseRid);
                cmd.Parameters.AddWithValue("@comp", companyid);
                using (var reader = cmd.ExecuteReader())
                {
                    // Only one row can match, because the id and company are both fixed.
                    if (reader.Read())
                    {
                        // `Date` is stored as Unix milliseconds. It is turned into a point in
                        // time, then into the machine's local time, then cut to a calendar date.
                        // So an instant just before UTC midnight becomes the next day in a zone
                        // ahead of UTC. Text columns that may be NULL become ""; integer and
                        // decimal columns must not be NULL, or the `Get*` calls throw.
                        purchaseReturn = new PurchaseReturn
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
                    }
                }
            }

            // Null when the id does not exist for this company.
            return purchaseReturn;
        }

        /// <summary>
        /// Returns the item lines of one purchase return within one company. The list is empty when
        /// there are none.
        /// </summary>
        public List<purchasereturnitem> GetPurchaseReturnItemsByReturnId(int purchaseRid, int companyid, SQLiteConnection connection)
        {
            List<purchasereturnitem> purchasereturnitems = new List<purchasereturnitem>();

            // Positions 0 to 16 here match the indexes used in the initializer below. `cost_price`
            // and `TotalPrice` take the places that `sale_price` and `subtotal` hold in the sales
            // item tables.
            string query = @"SELECT purchase_item_Rid, purchase_Rid, product_id, quantity, Unit, cost_price, TotalPrice,
                            discount, discountper, GSTper, GSTamount, Netamount, companyid, loginid, Detail,
                            cessper, cessamount
                     FROM purchasereturnitems
                     WHERE purchase_Rid = @purchaseRid and companyid=@comp";

            using (var itemsCmd = new SQLiteCommand(query, connection))
            {
                itemsCmd.Parameters.AddWithValue("@purchaseRid", purchaseRid);
                itemsCmd.Parameters.AddWithValue("@comp", companyid);
                using (var itemsReader = itemsCmd.ExecuteReader())
                {
                    // Every matching row becomes one item, so the list length equals the number of
                    // item rows for this return.
                    while (itemsReader.Read())
                    {
                        // Only `Unit` and `Detail` are guarded against NULL, and they map to "".
                        // Every numeric column must hold a value.
                        var item = new purchasereturnitem
                        {
                            purchase_item_Rid = itemsReader.GetInt32(0),
                            purchase_Rid = itemsReader.GetInt32(1),
                            product_id = itemsReader.GetInt32(2),
                            quantity = itemsReader.GetDecimal(3),
                            Unit = itemsReader.IsDBNull(4) ? "" : itemsReader.GetString(4),
                            cost_price = itemsReader.GetDecimal(5),
                            TotalPrice = itemsReader.GetDecimal(6),
                            discount = itemsReader.GetDecimal(7),
                            discountper = itemsReader.GetDecimal(8),
                            GSTper = itemsReader.GetDecimal(9),
                            GSTamount = itemsReader.GetDecimal(10),
                            Netamount = itemsReader.GetDecimal(11),
                            companyid = itemsReader.GetInt32(12),
                            loginid = itemsReader.GetInt32(13),
                            Detail = itemsReader.IsDBNull(14) ? "" : itemsReader.GetString(14),
                            cessper = itemsReader.GetDecimal(15),
                            cessamount = itemsReader.GetDecimal(16)
                        };
                        purchasereturnitems.Add(item);
                    }
                }
            }

            return purchasereturnitems;
        }

        /// <summary>
        /// Loads one sales-return header by id and company. The columns and conversions are the
        /// same as the purchase-return header.
        /// </summary>
        public SalesReturn GetSalesReturnById(int salesRid, int companyid, SQLiteConnection connection)
        {
            // The order of this list fixes the indexes 0 to 17 used below, and it is the same
            // order as the purchase-return query. `OriinvoiceID` is read as text.
            string query = @"SELECT sales_Rid, Date, account_id, amount, reason, gst_amount, discount,
                            OriinvoiceID, companyid, loginid, serialnumber, cess_amount,
                            Invoice_type, Supply_Type, Reverse_charge, BillType, recon, banktranid
                     FROM salesreturns
                     WHERE sales_Rid = @salesRid and companyid=@comp";

            using (var cmd = new SQLiteCommand(query, connection))
            {
                cmd.Parameters.AddWithValue("@salesRid", salesRid);
                cmd.Parameters.AddWithValue("@comp", companyid);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // Returning from inside the `using` blocks still disposes the reader and
                        // command before control leaves. The date column uses the same conversion:
                        // Unix milliseconds to local time to a calendar date.
                        return new SalesReturn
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
                    }
                }
            }

            // Reached only when no row matched, and the caller gets null.
            return null;
        }

        /// <summary>
        /// Returns the item lines of one sales return. The company id is passed in, but this
        /// query's WHERE clause filters on `sales_Rid` alone.
        /// </summary>
        public List<salesreturnitem> GetSalesReturnItemsBySalesId(int salesRid, int companyid, SQLiteConnection connection)
        {
            // The `@comp` parameter added below has no placeholder in this text, so rows are
            // matched by `sales_Rid` only. Columns are read by position, in the order listed here.
            string query = @"SELECT sales_item_Rid, sales_Rid, product_id, quantity, Unit,
                            sale_price, subtotal, discount, discountper, GSTper, GSTamount,
                            Netamount, companyid, loginid, Detail, cessper, cessamount
                     FROM salesreturnitems
                     WHERE sales_Rid = @salesRid";

            using (var itemsCmd = new SQLiteCommand(query, connection))
            {
                itemsCmd.Parameters.AddWithValue("@salesRid", salesRid);
                itemsCmd.Parameters.AddWithValue("@comp", companyid);

                using (var reader = itemsCmd.ExecuteReader())
                {
                    // The list is created inside the reader block and returned from there, so an
                    // empty result is still a list and not null.
                    var items = new List<salesreturnitem>();
                    while (reader.Read())
                    {
                        var item = new salesreturnitem
                        {
                            sales_item_Rid = reader.GetInt32(0),
                            sales_Rid = reader.GetInt32(1),
                            product_id = reader.GetInt32(2),
                            quantity = reader.GetDecimal(3),
                            Unit = reader.IsDBNull(4) ? "" : reader.GetString(4),
                            sale_price = reader.GetDecimal(5),
                            subtotal = reader.GetDecimal(6),
                            discount = reader.GetDecimal(7),
                            discountper = reader.GetDecimal(8),
                            GSTper = reader.GetDecimal(9),
                            GSTamount = reader.GetDecimal(10),
                            Netamount = reader.GetDecimal(11),
                            companyid = reader.GetInt32(12),
                            loginid = reader.GetInt32(13),
                            Detail = reader.IsDBNull(14) ? "" : reader.GetString(14),
                            cessper = reader.GetDecimal(15),
                            cessamount = reader.GetDecimal(16)
                        };
                        items.Add(item);
                    }
                    // Returning here disposes the reader and then the command before the method
                    // exits.
                    return items;
                }
            }
        }

        /// <summary>
        /// Loads one row from `suppliers` by its id and company. Its fields (`service_name`,
        /// `HSNcode`, `cost_price`, `gst`, `cess`) describe a billable item, and
        /// `GetServiceItemsBySaleId` refers to these rows through `supplier_id`.
        /// </summary>
        public suppliers GetSupplierById(int supplierId, int companyid, SQLiteConnection connection)
        {
            // Indexes 0 to 10 below follow this list. The double space before `cess` has no effect
            // on the SQL.
            string query = @"SELECT supplier_id, service_name, HSNcode, Description, cost_price,
                            Unit, gst, category, companyid, loginid,  cess
                     FROM suppliers
                     WHERE supplier_id = @supplierId and companyid=@comp";

            using (var cmd = new SQLiteCommand(query, connection))
            {
                cmd.Parameters.AddWithValue("@supplierId", supplierId);
                cmd.Parameters.AddWithValue("@comp", companyid);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // Nullable text columns become "". `cost_price`, `gst` and `cess` must be
                        // filled, or `GetDecimal` throws.
                        return new suppliers
                        {
                            supplier_id = reader.GetInt32(0),
                            service_name = reader.IsDBNull(1) ? "" : reader.GetString(1),
                            HSNcode = reader.IsDBNull(2) ? "" : reader.GetString(2),
                            Description = reader.IsDBNull(3) ? "" : reader.GetString(3),
                            cost_price = reader.GetDecimal(4),
                            Unit = reader.IsDBNull(5) ? "" : reader.GetString(5),
                            gst = reader.GetDecimal(6),
                            category = reader.IsDBNull(7) ? "" : reader.GetString(7),
                            companyid = reader.GetInt32(8),
                            loginid = reader.GetInt32(9),
                            cess = reader.GetDecimal(10)
                        };
                    }
                }
            }

            // Null when no row has this id for this company.
            return null;
        }

        /// <summary>
        /// Loads one invoice header by id and company, or returns null. The shape is close to the
        /// return headers, but there is no `OriinvoiceID` and `mode` and `detail` are extra
        /// columns.
        /// </summary>
        public invoice GetInvoiceById(int invoiceId, int companyid, SQLiteConnection connection)
        {
            // `service_date` sits at index 2 and `detail` at index 15. These positions must match
            // the `Get*` calls below.
            string query = @"SELECT invoice_id, account_id, service_date, total_amount, gst_amount, discount,
                            mode, companyid, loginid, serialnumber, cess_amount, Invoice_type,
                            Supply_Type, Reverse_charge, BillType, detail, recon, banktranid
                     FROM invoice
                     WHERE invoice_id = @invoiceId and companyid=@comp";

            using (var cmd = new SQLiteCommand(query, connection))
            {
                cmd.Parameters.AddWithValue("@invoiceId", invoiceId);
                cmd.Parameters.AddWithValue("@comp", companyid);

                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // `service_date` uses the same Unix-milliseconds-to-local-date conversion
                        // as the other headers. `mode`, `Invoice_type`, `Supply_Type`,
                        // `Reverse_charge` and `detail` fall back to "" when NULL.
                        return new invoice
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
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the item lines stored in `serviceitems` for one sale and company. Each line
        /// points to a `suppliers` row through `supplier_id`.
        /// </summary>
        public List<serviceitems> GetServiceItemsBySaleId(int saleId, int companyid, SQLiteConnection connection)
        {
            var items = new List<serviceitems>();

            // The id column is spelled `serviceitms_id` in both the query and the model, so a
            // change in spelling has to be made in both places.
            string itemsQuery = @"SELECT serviceitms_id, sale_id, supplier_id, quantity, Unit, sale_price, subtotal,
                            discount, discountper, GSTper, GSTamount, Netamount,
                            companyid, loginid, Detail, cessper, cessamount
                     FROM serviceitems
                     WHERE sale_id = @saleId and companyid=@comp";

            using (var itemsCmd = new SQLiteCommand(itemsQuery, connection))
            {
                itemsCmd.Parameters.AddWithValue("@saleId", saleId);
                itemsCmd.Parameters.AddWithValue("@comp", companyid);
                using (var reader = itemsCmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // `Detail` becomes null when the column is NULL, while `Unit` becomes "".
                        // The other item readers in this class turn a NULL `Detail` into "", so
                        // callers of this method must allow for a null value.
                        var item = new serviceitems
                        {
                            serviceitms_id = reader.GetInt32(0),
                            sale_id = reader.GetInt32(1),
                            supplier_id = reader.GetInt32(2),
                            quantity = reader.GetDecimal(3),
                            Unit = reader.IsDBNull(4) ? "" : reader.GetString(4),
                            sale_price = reader.GetDecimal(5),
                            subtotal = reader.GetDecimal(6),
                            discount = reader.GetDecimal(7),
                            discountper = reader.GetDecimal(8),
                            GSTper = reader.GetDecimal(9),
                            GSTamount = reader.GetDecimal(10),
                            Netamount = reader.GetDecimal(11),
                            companyid = reader.GetInt32(12),
                            loginid = reader.GetInt32(13),
                            Detail = reader.IsDBNull(14) ? null : reader.GetString(14),
                            cessper = reader.GetDecimal(15),
                            cessamount = reader.GetDecimal(16)
                        };
                        items.Add(item);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Loads one sales order by id and company and returns null when none matches. It is the
        /// only header reader that turns NULL money columns into 0 instead of throwing.
        /// </summary>
        public SalesOrder GetSalesOrderById(int id, int companyId, SQLiteConnection conn)
        {
            // All columns are selected and then read by name, so extra or reordered table columns
            // have no effect. A missing column that is read below makes the lookup throw.
            string query = "SELECT * FROM salesorder WHERE Id = @id AND companyid = @comp";
            using (var cmd = new SQLiteCommand(query, conn))
            {
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Parameters.AddWithValue("@comp", companyId);

                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // `reader[...]?.ToString() ?? string.Empty` yields "" for NULL text,
                        // because `DBNull` prints as empty. `Amount`, `gst_amount`, `discount` and
                        // `cessamount` are checked with `IsDBNull` and default to 0. `OrderDate`
                        // is read by column name as Unix milliseconds and turned into a local
                        // calendar date, while `Id`, `account_id`, `BillType`, `companyid` and
                        // `loginid` must be non-NULL.
                        return new SalesOrder
                        {
                            Id = reader.GetInt32(reader.GetOrdinal("Id")),
                            OrderNumber = reader["OrderNumber"]?.ToString() ?? string.Empty,
                            account_id = reader.GetInt32(reader.GetOrdinal("account_id")),
                            OrderDate = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("OrderDate")).LocalDateTime),
                            Status = reader["Status"]?.ToString() ?? string.Empty,
                            Amount = reader.IsDBNull(reader.GetOrdinal("Amount")) ? 0 : Convert.ToDecimal(reader["Amount"]),
                            gst_amount = reader.IsDBNull(reader.GetOrdinal("gst_amount")) ? 0 : Convert.ToDecimal(reader["gst_amount"]),
                            discount = reader.IsDBNull(reader.GetOrdinal("discount")) ? 0 : Convert.ToDecimal(reader["discount"]),
                            cessamount = reader.IsDBNull(reader.GetOrdinal("cessamount")) ? 0 : Convert.ToDecimal(reader["cessamount"]),
                            BillType = reader.GetInt32(reader.GetOrdinal("BillType")),
                            Invoiceno = reader["Invoiceno"]?.ToString() ?? string.Empty,
                            companyid = reader.GetInt32(reader.GetOrdinal("companyid")),
                            loginid = reader.GetInt32(reader.GetOrdinal("loginid")),
                            Notes = reader["Notes"]?.ToString() ?? string.Empty
                        };
                    }
                }
            }
            // Null signals that this company has no order with this id.
            return null;
        }

        /// <summary>
        /// Returns every line of one sales order within one company. The list is empty when there
        /// are no lines.
        /// </summary>
        public List<SalesOrderItem> GetSalesOrderItems(int salesOrderId, int companyid, SQLiteConnection conn)
        {
            var items = new List<SalesOrderItem>();

            // `SELECT *` is used with access by name, so the column order in `salesorderitems`
            // does not matter.
            string itemsQuery = "SELECT * FROM salesorderitems WHERE SalesOrderId = @id and companyid=@comp";
            using (var cmd = new SQLiteCommand(itemsQuery, conn))
            {
                cmd.Parameters.AddWithValue("@id", salesOrderId);
                cmd.Parameters.AddWithValue("@comp", companyid);
                using (var itemsReader = cmd.ExecuteReader())
                {
                    while (itemsReader.Read())
                    {
                        // `Convert.ToInt32` and `Convert.ToDecimal` accept integer or real
                        // storage, but they throw on NULL, so every numeric column must be filled.
                        // `Unit` and `Detail` become "" when NULL, for the same
                        // `DBNull.ToString()` reason as in `GetSalesItemsBySalesId`.
                        items.Add(new SalesOrderItem
                        {
                            Id = Convert.ToInt32(itemsReader["Id"]),
                            SalesOrderId = Convert.ToInt32(itemsReader["SalesOrderId"]),
                            product_id = Convert.ToInt32(itemsReader["product_id"]),
                            quantity = Convert.ToDecimal(itemsReader["quantity"]),
                            Unit = itemsReader["Unit"]?.ToString(),
                            sale_price = Convert.ToDecimal(itemsReader["sale_price"]),
                            subtotal = Convert.ToDecimal(itemsReader["subtotal"]),
                            discount = Convert.ToDecimal(itemsReader["discount"]),
                            discountper = Convert.ToDecimal(itemsReader["discountper"]),
                            GSTper = Convert.ToDecimal(itemsReader["GSTper"]),
                            GSTamount = Convert.ToDecimal(itemsReader["GSTamount"]),
                            Netamount = Convert.ToDecimal(itemsReader["Netamount"]),
                            companyid = Convert.ToInt32(itemsReader["companyid"]),
                            loginid = Convert.ToInt32(itemsReader["loginid"]),
                            Detail = itemsReader["Detail"]?.ToString(),
                            cessper = Convert.ToDecimal(itemsReader["cessper"]),
                            cessamount = Convert.ToDecimal(itemsReader["cessamount"])
                        });
                    }
                }
            }
            return items;
        }
        /// <summary>
        /// Loads one purchase order by id and company, or returns null. Its fields match
        /// `SalesOrder`, but here the money columns are not guarded against NULL.
        /// </summary>
        public PurchaseOrder GetPurchaseOrderById(int id, int companyId, SQLiteConnection conn)
        {
            PurchaseOrder order = null;
            // The company placeholder is `@companyid` here, not `@comp`, and the parameter added
            // below uses the same name.
            string query = @"SELECT * FROM purchaseorder 
                     WHERE Id = @id AND companyid = @companyid";

            using (var cmd = new SQLiteCommand(query, conn))
            {
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Parameters.AddWithValue("@companyid", companyId);

                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // NULL text columns become "" through `DBNull.ToString()`. A NULL in
                        // `Amount`, `gst_amount`, `discount`, `cessamount` or any integer column
                        // makes `Convert` throw. `OrderDate` is read by column name as Unix
                        // milliseconds and turned into a local calendar date.
                        order = new PurchaseOrder
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            OrderNumber = reader["OrderNumber"].ToString(),
                            account_id = Convert.ToInt32(reader["account_id"]),
                            OrderDate = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(reader.GetInt64("OrderDate")).LocalDateTime),
                            Status = reader["Status"].ToString(),
                            Amount = Convert.ToDecimal(reader["Amount"]),
                            gst_amount = Convert.ToDecimal(reader["gst_amount"]),
                            discount = Convert.ToDecimal(reader["discount"]),
                            cessamount = Convert.ToDecimal(reader["cessamount"]),
                            BillType = Convert.ToInt32(reader["BillType"]),
                            Invoiceno = reader["Invoiceno"].ToString(),
                            companyid = Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"]),
                            Notes = reader["Notes"]?.ToString()
                        };
                    }
                }
            }

            // Null when no purchase order with this id exists for the company.
            return order;
        }
    }
}
