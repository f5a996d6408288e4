/*
 * Reads company-scoped rows from a SQLite database into in-memory model lists: payments, receipts,
 * bank statement lines, financial accounts, TDS transactions, purchase and sales items and their
 * returns, products, stock movements, financial years and payment terms. Each method takes a
 * connection the caller has already opened, runs one parameterised SELECT filtered on companyid,
 * and copies each row into a new object. The methods share no state and can be called in any
 * order. Date columns are read as Unix epoch milliseconds and turned into a DateOnly in the
 * machine's local time zone, so the same stored value can give a different calendar day on
 * machines in other zones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace Velnerio.data
{
    public partial class models
    {
        /// <summary>
        /// Returns every payments row whose companyid matches, in whatever order SQLite yields
        /// them. An unknown company gives an empty list, never null. The connection stays open and
        /// belongs to the caller, while the command and reader are disposed here.
        /// </summary>
        public List<payments> PaymentListById(int companyId, SQLiteConnection conn)
        {
            List<payments> pmList = [];

            // SELECT * means columns are found by name through GetOrdinal, so adding or reordering
            // table columns does not disturb the mapping, but renaming one makes GetOrdinal throw.
            using (var cmd = new SQLiteCommand(
                "SELECT * FROM payments WHERE companyid = @companyid ",
                conn))
            {
                // Binding companyId as a parameter keeps the value out of the SQL text, and the
                // command text stays the same for every company.
                cmd.Parameters.AddWithValue("@companyid", companyId);

                // The reader is forward-only, and each Read call moves it to the next row until it
                // returns false.
                using (var rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {

                        // payment_date is held as epoch milliseconds. For example, 86400000 is
                        // 1970-01-02 00:00 UTC, which becomes 1970-01-01 19:00 on a machine five
                        // hours behind UTC, so the DateOnly is 1970-01-01. The GetInt64 overload
                        // that takes a column name comes from the System.Data reader extensions.
                        // The typed getters expect each column to hold a value of the matching
                        // type.
                        pmList.Add(new payments
                        {
                            payment_id = rdr.GetInt32(rdr.GetOrdinal("payment_id")),
                            account_id = rdr.GetInt32(rdr.GetOrdinal("account_id")),
                            balance = rdr.GetDecimal(rdr.GetOrdinal("balance")),
                            payment_method = rdr.GetString(rdr.GetOrdinal("payment_method")),
                            amount_paid = rdr.GetDecimal(rdr.GetOrdinal("amount_paid")),
                            payment_date = DateOnly.FromDateTime(
                            DateTimeOffset.FromUnixTimeMilliseconds(rdr.GetInt64("payment_date")).LocalDateTime),
                            description = rdr.GetString(rdr.GetOrdinal("description")),
                            companyid = rdr.GetInt32(rdr.GetOrdinal("companyid")),
                            loginid = rdr.GetInt32(rdr.GetOrdinal("loginid")),
                            serialnumber = rdr.GetInt32(rdr.GetOrdinal("serialnumber")),
                            Chequeno = rdr.GetString(rdr.GetOrdinal("Chequeno")),
                            chqdate = rdr.GetString(rdr.GetOrdinal("chqdate")),
                            Bankname = rdr.GetString(rdr.GetOrdinal("Bankname")),
                            recon = rdr.GetInt32(rdr.GetOrdinal("recon")),
                            banktranid = rdr.GetInt32(rdr.GetOrdinal("banktranid")),
                        });
                    }
                }
            }
            // The list is fully built before the reader and command are disposed, so the caller
            // can use it after the connection is closed.
            return pmList;



        }


        /// <summary>
        /// Same pattern as PaymentListById, applied to the receipts table. Its date column is named
        /// date and becomes a local DateOnly the same way.
        /// </summary>
        public List<receipts> ReceiptsListById(int companyId, SQLiteConnection conn)
        {


            List<receipts> RhList = [];

            // Columns are again looked up by name, so the table's physical column order does not
            // matter here.
            using (var cmd = new SQLiteCommand(
                "SELECT * FROM receipts WHERE  companyid = @companyid ",
                conn))
            {
                cmd.Parameters.AddWithValue("@companyid", companyId);

                using (var rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {

                        // GetString and GetDecimal read the stored value as typed, with no
                        // IsDBNull check, so these columns are expected to always hold a value.
                        RhList.Add(new receipts
                        {
                            receipts_id = rdr.GetInt32(rdr.GetOrdinal("receipts_id")),
                            accountname = rdr.GetString(rdr.GetOrdinal("accountname")),
                            balance = rdr.GetDecimal(rdr.GetOrdinal("balance")),
                            payment_mode = rdr.GetString(rdr.GetOrdinal("payment_mode")),
                            amount_paid = rdr.GetDecimal(rdr.GetOrdinal("amount_paid")),
                            date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(rdr.GetInt64("date")).LocalDateTime),
                            description = rdr.GetString(rdr.GetOrdinal("description")),
                            companyid = rdr.GetInt32(rdr.GetOrdinal("companyid")),
                            loginid = rdr.GetInt32(rdr.GetOrdinal("loginid")),
                            serialnumber = rdr.GetInt32(rdr.GetOrdinal("serialnumber")),
                            Chequeno = rdr.GetString(rdr.GetOrdinal("Chequeno")),
                            chqdate = rdr.GetString(rdr.GetOrdinal("chqdate")),
                            Bankname = rdr.GetString(rdr.GetOrdinal("Bankname")),
                            recon = rdr.GetInt32(rdr.GetOrdinal("recon")),
                            banktranid = rdr.GetInt32(rdr.GetOrdinal("banktranid")),
                        });
                    }
                }
            }
            // Returns an empty list when the company has no receipts.
            return RhList;
        }


        /// <summary>
        /// Loads bank statement lines for one company, keeping both Date and PostDate, which are
        /// each converted from epoch milliseconds to a local DateOnly.
        /// </summary>
        public List<BankStatement> BankList(int companyId, SQLiteConnection conn)
        {
            // Built with an explicit constructor rather than a collection expression, which gives
            // the same empty List.
            List<BankStatement> Banklist = new List<BankStatement>();
            using (SQLiteCommand cmd = new SQLiteCommand(
                "SELECT * FROM bankstatements WHERE  companyid = @companyid ",
                conn))
            {
                // The placeholder name must match the one in the SQL text for the filter to bind.
                cmd.Parameters.AddWithValue("@companyid", companyId);
                using (var rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {

                        // realtedaccount_id is spelled as it is in the table and in the model.
                        // Looking up a differently spelled name would make GetOrdinal throw.
                        Banklist.Add(new BankStatement
                        {
                            Debit = rdr.GetDecimal(rdr.GetOrdinal("Debit")),
                            Credit = rdr.GetDecimal(rdr.GetOrdinal("Credit")),
                            Balance = rdr.GetDecimal(rdr.GetOrdinal("Balance")),
                            realtedaccount_id = rdr.GetInt32(rdr.GetOrdinal("realtedaccount_id")),
                            bankaccount_id = rdr.GetInt32(rdr.GetOrdinal("bankaccount_id")),
                            Date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(rdr.GetInt64("Date")).LocalDateTime),
                            PostDate = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(rdr.GetInt64("PostDate")).LocalDateTime),
                            Description = rdr.GetString(rdr.GetOrdinal("Description")),
                            companyid = rdr.GetInt32(rdr.GetOrdinal("companyid")),
                            loginid = rdr.GetInt32(rdr.GetOrdinal("loginid")),
                            ID = rdr.GetInt32(rdr.GetOrdinal("ID")),
                            Reconciled = rdr.GetInt32(rdr.GetOrdinal("Reconciled")),
                            Referencenumber = rdr.GetString(rdr.GetOrdinal("Referencenumber"))
                        });
                    }
                }
            }
            // The caller receives a list of new objects that keeps no link to the reader.
            return Banklist;
        }

        /// <summary>
        /// Unlike the methods above, this one reads columns through the object indexer and Convert,
        /// so it accepts whichever storage class SQLite returns for a column (integer, real or text
        /// that parses) and not one exact type.
        /// </summary>
        public List<financial_accounts> FinancialList(SQLiteConnection conn, int CompanyID)
        {
            List<financial_accounts> AccList = [];


            // The leading and trailing spaces in the SQL text do not affect the query.
            using (var cmd = new SQLiteCommand(" SELECT * FROM Financial_Accounts WHERE  companyid = @comp ", conn))
            {
                cmd.Parameters.AddWithValue("@comp", CompanyID);

                using (var rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // The indexer returns DBNull.Value for a NULL column, so ToString on it
                        // gives an empty string, while Convert.ToInt32 or Convert.ToDecimal on
                        // DBNull throws InvalidCastException.
                        AccList.Add(new financial_accounts
                        {
                            account_id = Convert.ToInt32(rdr["account_id"]),
                            account_name = rdr["account_name"].ToString()!,
                            account_type = rdr["account_type"].ToString()!,
                            balance = Convert.ToDecimal(rdr["balance"]),
                            companyid = Convert.ToInt32(rdr["companyid"])
                        });
                    }
                }
            }
            // An empty result set gives an empty list.
            return AccList;

        }


        /// <summary>
        /// Uses using declarations, so the command and reader are disposed when the method returns,
        /// after the list has been filled.
        /// </summary>
        public List<TDSTransaction> TdsTransactionListById(SQLiteConnection conn, int companyid)
        {


            List<TDSTransaction> tdslist = [];

            // companyid=@companyid with no spaces works the same as the other queries. Only
            // matching rows are returned.
            using var cmd = new SQLiteCommand("SELECT * FROM tdstransactions WHERE companyid=@companyid", conn);
            cmd.Parameters.AddWithValue("@companyid", companyid);

            using var rdr = cmd.ExecuteReader();

            // Each row adds one TDSTransaction. Amount goes through Convert.ToDecimal, so an
            // integer or real stored value both map to decimal.
            while (rdr.Read())
            {
                // The ?. on the indexer result only guards against a C# null. A NULL column
                // arrives as DBNull.Value and becomes an empty string through ToString.
                tdslist.Add(new TDSTransaction
                {
                    ID = Convert.ToInt32(rdr["ID"]),
                    account_id = Convert.ToInt32(rdr["account_id"]),
                    Amount = Convert.ToDecimal(rdr["Amount"]),
                    TransactionType = rdr["TransactionType"]?.ToString(),
                    TransactionDate = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(rdr.GetInt64("TransactionDate")).LocalDateTime),
                    Description = rdr["Description"]?.ToString(),
                    companyid = Convert.ToInt32(rdr["companyid"]),
                    loginid = Convert.ToInt32(rdr["loginid"])
                });


            }
            // Returns rows in database order with no sorting applied.
            return tdslist;
        }



        /// <summary>
        /// Loads purchase line items for a company across all purchases. Callers that want one
        /// purchase group or filter by purchase_id.
        /// </summary>
        public List<purchase_items> PurchaseItemsList(int companyid, SQLiteConnection conn)

        {
            List<purchase_items> purlist = [];

            // The table is purchase_item (singular), while the model type is purchase_items.
            using (var cmd = new SQLiteCommand("SELECT * FROM purchase_item WHERE  companyid=@comp", conn))
            {
                cmd.Parameters.AddWithValue("@comp", companyid);

                using (var rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // Numeric columns use the typed getters with name lookup, while Unit and
                        // Detail go through the indexer so a NULL there becomes an empty string
                        // instead of throwing.
                        var it = new purchase_items
                        {
                            purchase_item_id = rdr.GetInt32(rdr.GetOrdinal("purchase_item_id")),
                            purchase_id = rdr.GetInt32(rdr.GetOrdinal("purchase_id")),
                            product_id = rdr.GetInt32(rdr.GetOrdinal("product_id")),
                            quantity = rdr.GetDecimal(rdr.GetOrdinal("quantity")),
                            cost_price = rdr.GetDecimal(rdr.GetOrdinal("cost_price")),
                            TotalPrice = rdr.GetDecimal(rdr.GetOrdinal("TotalPrice")),
                            Unit = rdr["Unit"]?.ToString(),
                            discount = rdr.GetDecimal(rdr.GetOrdinal("discount")),
                            discountper = rdr.GetDecimal(rdr.GetOrdinal("discountper")),
                            GSTper = rdr.GetDecimal(rdr.GetOrdinal("GSTper")),
                            GSTamount = rdr.GetDecimal(rdr.GetOrdinal("GSTamount")),
                            Netamount = rdr.GetDecimal(rdr.GetOrdinal("Netamount")),
                            companyid = rdr.GetInt32(rdr.GetOrdinal("companyid")),
                            loginid = rdr.GetInt32(rdr.GetOrdinal("loginid")),
                            Detail = rdr["Detail"]?.ToString(),
                            cessper = rdr.GetDecimal(rdr.GetOrdinal("cessper")),
                            cessamount = rdr.GetDecimal(rdr.GetOrdinal("cessamount"))
                        };

                        // Each row object is created fresh, so later changes to one item never
                        // affect another.
                        purlist.Add(it);
                    }
                }
            }
            // An empty list means the company has no purchase lines.
            return purlist;
        }

        /// <summary>
        /// Loads all products for one company. Everything is read through the indexer with Convert,
        /// so integer and real storage classes are both accepted.
        /// </summary>
        public List<product> ProductList(SQLiteConnection conn, int CompanyID)
        {
            List<product> proList = [];

            using (var cmd = new SQLiteCommand("SELECT  * FROM product WHERE  companyid=@comp", conn))
            {
                cmd.Parameters.AddWithValue("@comp", CompanyID);

                using (var rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {


                        // discount and redl go through Convert.ToInt32, which rounds a fractional
                        // stored value to the nearest integer with halves going to even, so 2.5
                        // becomes 2 and 3.5 becomes 4.
                        proList.Add(new product
                        {
                            product_name = rdr["product_name"].ToString()!,
                            sku = rdr["sku"].ToString()!,
                            description = rdr["description"].ToString()!,
                            cost_price = Convert.ToDecimal(rdr["cost_price"]),
                            sale_price = Convert.ToDecimal(rdr["sale_price"]),
                            discount = Convert.ToInt32(rdr["discount"]),
                            stock = Convert.ToDecimal(rdr["stock"]),
                            Unit = rdr["Unit"].ToString()!,
                            Categories = rdr["Categories"].ToString()!,
                            GST = Convert.ToDecimal(rdr["GST"]),
                            cess = Convert.ToDecimal(rdr["cess"]),
                            redl = Convert.ToInt32(rdr["redl"]),
                            product_id = Convert.ToInt32(rdr["product_id"]),
                            companyid = Convert.ToInt32(rdr["companyid"]),
                            loginid = Convert.ToInt32(rdr["loginid"])
                        });
                    }
                }
            }
            // Returns products in database order.
            return proList;

        }

        /// <summary>
        /// Loads stock movement rows for a company. movement_date becomes a local DateOnly, and the
        /// quantities and prices go through Convert.ToDecimal.
        /// </summary>
        public List<stock_movements> Stock_MovementsList(SQLiteConnection conn, int companyid)
        {


            List<stock_movements> stockList = [];

            using (var cmd = new SQLiteCommand("SELECT  * FROM stock_movements WHERE  companyid=@comp", conn))
            {
                cmd.Parameters.AddWithValue("@comp", companyid);

                using (var rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // The object is built inline and added in one step, so no partially filled
                        // object is ever added.
                        stockList.Add(

                            new stock_movements
                            {
                                stock_movements_id = Convert.ToInt32(rdr["stock_movements_id"]),
                                averageprice = Convert.ToDecimal(rdr["averageprice"]),
                                closingstock = Convert.ToDecimal(rdr["closingstock"]),
                                movement_date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(rdr.GetInt64("movement_date")).LocalDateTime),
                                companyid = Convert.ToInt32(rdr["companyid"]),
                                loginid = Convert.ToInt32(rdr["loginid"]),
                                stockQty = Convert.ToDecimal(rdr["stockQty"])
                            }

                            );
                    }

                }
            }
            // Empty when the company has no stock movements.
            return stockList;
        }


        /// <summary>
        /// Loads financial year records. start_date and end_time are both epoch milliseconds
        /// converted to a local DateOnly, so a boundary stored at UTC midnight can fall on the
        /// previous day in zones behind UTC.
        /// </summary>
        public List<financial_year> FinancialYearsList(SQLiteConnection conn, int companyid)
        {
            List<financial_year> FinancialYearList = [];

            using (var cmd = new SQLiteCommand("SELECT  * FROM financial_year WHERE  companyid=@comp", conn))
            {
                cmd.Parameters.AddWithValue("@comp", companyid);

                using (var rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {

                        // Label and type use Convert.ToString, which turns DBNull into an empty
                        // string. The ?? "" only applies if a C# null ever comes back.
                        FinancialYearList.Add(
                    new financial_year
                    {
                        financial_year_id = Convert.ToInt32(rdr["financial_year_id"]),
                        averagecostprice = Convert.ToDecimal(rdr["averagecostprice"]),
                        closingstock = Convert.ToDecimal(rdr["closingstock"]),
                        start_date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(rdr.GetInt64("start_date")).LocalDateTime),
                        end_time = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(rdr.GetInt64("end_time")).LocalDateTime),
                        companyid = Convert.ToInt32(rdr["companyid"]),
                        loginid = Convert.ToInt32(rdr["loginid"]),
                        Label = Convert.ToString(rdr["Label"]) ?? "",
                        profitandloss = Convert.ToDecimal(rdr["profitandloss"]),
                        type = Convert.ToString(rdr["type"]) ?? ""
                    }
                    );
                    }
                }
            }
            // One entry per financial_year row for the company.
            return FinancialYearList;

        }

        /// <summary>
        /// Reads purchase return lines by column position instead of name, so the index passed to
        /// each getter must match the order of the explicit SELECT list.
        /// </summary>
        public List<purchasereturnitem> PurchaseReturnItems(int companyid, SQLiteConnection connection)
        {
            List<purchasereturnitem> purretlist = [];
            // The column list fixes ordinals 0 to 16. Inserting, removing or reordering a name
            // here shifts every later index in the mapping below.
            using (var cmd = new SQLiteCommand(@"SELECT purchase_item_Rid, purchase_Rid, product_id, quantity, Unit, cost_price, TotalPrice,
                            discount, discountper, GSTper, GSTamount, Netamount, companyid, loginid, Detail,
                            cessper, cessamount
                     FROM purchasereturnitems
                     WHERE  companyid=@comp", connection))
            {
                cmd.Parameters.AddWithValue("@comp", companyid);

                // This using declaration disposes the reader when the enclosing using block for
                // the command ends, so the reader is always closed before the command.
                using var rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    // Unit (index 4) and Detail (index 14) are checked with IsDBNull and fall back
                    // to an empty string. All other positions are read with typed getters that
                    // expect a value to be present.
                    var row = new purchasereturnitem
                    {
                        purchase_item_Rid = rdr.GetInt32(0),
                        purchase_Rid = rdr.GetInt32(1),
                        product_id = rdr.GetInt32(2),
                        quantity = rdr.GetDecimal(3),
                        Unit = rdr.IsDBNull(4) ? "" : rdr.GetString(4),
                        cost_price = rdr.GetDecimal(5),
                        TotalPrice = rdr.GetDecimal(6),
                        discount = rdr.GetDecimal(7),
                        discountper = rdr.GetDecimal(8),
                        GSTper = rdr.GetDecimal(9),
                        GSTamount = rdr.GetDecimal(10),
                        Netamount = rdr.GetDecimal(11),
                        companyid = rdr.GetInt32(12),
                        loginid = rdr.GetInt32(13),
                        Detail = rdr.IsDBNull(14) ? "" : rdr.GetString(14),
                        cessper = rdr.GetDecimal(15),
                        cessamount = rdr.GetDecimal(16)
                    };

                    // Rows are added in the order SQLite returns them.
                    purretlist.Add(row);
                }
            }
            // Returns an empty list when the company has no purchase returns.
            return purretlist;
        }

        /// <summary>
        /// Loads sales line items for a company with the same name-based mapping as
        /// PurchaseItemsList. subtotal and sale_price take the place of TotalPrice and cost_price.
        /// </summary>
        public List<sales_item> SalesItems(int companyid, SQLiteConnection conn)
        {
            List<sales_item> saleslist = [];
            // The verbatim string holds a one-line query with a single company filter.
            using (var cmd = new SQLiteCommand(@"SELECT * FROM sales_item WHERE  companyid=@comp", conn))
            {
                cmd.Parameters.AddWithValue("@comp", companyid);
                using (var rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // Unit and Detail go through the indexer and ?.ToString(), so a NULL
                        // becomes an empty string. The other columns must hold values of the
                        // matching type.
                        var it = new sales_item
                        {
                            sales_item_id = rdr.GetInt32(rdr.GetOrdinal("sales_item_id")),
                            sale_id = rdr.GetInt32(rdr.GetOrdinal("sale_id")),
                            product_id = rdr.GetInt32(rdr.GetOrdinal("product_id")),
                            quantity = rdr.GetDecimal(rdr.GetOrdinal("quantity")),
                            sale_price = rdr.GetDecimal(rdr.GetOrdinal("sale_price")),
                            subtotal = rdr.GetDecimal(rdr.GetOrdinal("subtotal")),
                            Unit = rdr["Unit"]?.ToString(),
                            discount = rdr.GetDecimal(rdr.GetOrdinal("discount")),
                            discountper = rdr.GetDecimal(rdr.GetOrdinal("discountper")),
                            GSTper = rdr.GetDecimal(rdr.GetOrdinal("GSTper")),
                            GSTamount = rdr.GetDecimal(rdr.GetOrdinal("GSTamount")),
                            Netamount = rdr.GetDecimal(rdr.GetOrdinal("Netamount")),
                            companyid = rdr.GetInt32(rdr.GetOrdinal("companyid")),
                            loginid = rdr.GetInt32(rdr.GetOrdinal("loginid")),
                            Detail = rdr["Detail"]?.ToString(),
                            cessper = rdr.GetDecimal(rdr.GetOrdinal("cessper")),
                            cessamount = rdr.GetDecimal(rdr.GetOrdinal("cessamount"))
                        };

                        // Each row becomes a new sales_item, and no totals are recalculated here,
                        // so stored values are returned as they are.
                        saleslist.Add(it);
                    }
                }
            }
            // Empty when the company has no sales lines.
            return saleslist;
        }

        /// <summary>
        /// Position-based reader for sales return lines, the sales counterpart of
        /// PurchaseReturnItems. The command and reader are using declarations that are disposed
        /// when the method exits.
        /// </summary>
        public List<salesreturnitem> SalesReturnItems(int companyid, SQLiteConnection connection)
        {
            // Ordinals 0 to 16 follow this column order, so the getters below depend on it staying
            // unchanged.
            using var cmd = new SQLiteCommand(@"SELECT sales_item_Rid, sales_Rid, product_id, quantity, Unit,
                            sale_price, subtotal, discount, discountper, GSTper, GSTamount,
                            Netamount, companyid, loginid, Detail, cessper, cessamount
                     FROM salesreturnitems
                     WHERE companyid=@comp ", connection);
            cmd.Parameters.AddWithValue("@comp", companyid);
            using var rdr = cmd.ExecuteReader();
            // The list is created after the query runs. If the query throws, no list is allocated
            // and the exception reaches the caller.
            var list = new List<salesreturnitem>();

            while (rdr.Read())
            {
                // Indices 4 and 14 (Unit and Detail) map NULL to an empty string through IsDBNull.
                // Every other index is read with a typed getter.
                var row = new salesreturnitem
                {
                    sales_item_Rid = rdr.GetInt32(0),
                    sales_Rid = rdr.GetInt32(1),
                    product_id = rdr.GetInt32(2),
                    quantity = rdr.GetDecimal(3),
                    Unit = rdr.IsDBNull(4) ? "" : rdr.GetString(4),
                    sale_price = rdr.GetDecimal(5),
                    subtotal = rdr.GetDecimal(6),
                    discount = rdr.GetDecimal(7),
                    discountper = rdr.GetDecimal(8),
                    GSTper = rdr.GetDecimal(9),
                    GSTamount = rdr.GetDecimal(10),
                    Netamount = rdr.GetDecimal(11),
                    companyid = rdr.GetInt32(12),
                    loginid = rdr.GetInt32(13),
                    Detail = rdr.IsDBNull(14) ? "" : rdr.GetString(14),
                    cessper = rdr.GetDecimal(15),
                    cessamount = rdr.GetDecimal(16)
                };
                // Each row is added once, so duplicate rows in the table give duplicate entries.
                list.Add(row);
            }
            // The reader and command are disposed after this return value has been built.
            return list;
        }


        /// <summary>
        /// Loads payment terms for a company. Commencement is converted from epoch milliseconds to
        /// a local DateOnly, and status falls back to an empty string.
        /// </summary>
        public List<payment_terms> PaymentTermList(SQLiteConnection conn, int companyid)
        {
            List<payment_terms> PaymentTermList = [];
            // The table is payment_term, while the model type is payment_terms.
            using (var cmd = new SQLiteCommand("SELECT  * FROM payment_term WHERE  companyid=@comp", conn))
            {
                cmd.Parameters.AddWithValue("@comp", companyid);

                using (var rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {

                        // term_id, companyid and loginid go through Convert.ToInt32, so a NULL in
                        // any of them throws InvalidCastException and stops the whole load.
                        PaymentTermList.Add(new payment_terms
                        {
                            term_id = Convert.ToInt32(rdr["term_id"]),
                            Commencement = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(rdr.GetInt64("Commencement")).LocalDateTime),
                            companyid = Convert.ToInt32(rdr["companyid"]),
                            loginid = Convert.ToInt32(rdr["loginid"]),
                            status = Convert.ToString(rdr["status"]) ?? ""
                        });
                    }
                }
            }
            // Returns one payment_terms per matching row, or an empty list.
            return PaymentTermList;

        }
    }
}
