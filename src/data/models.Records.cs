/*
 * Reads single records from a SQLite database into model objects, and writes back product fields
 * and account balances, as part of the partial models class. Every method takes a connection the
 * caller has already opened, runs one parameterised command, and disposes the command and reader
 * before returning. None of them opens, closes or starts a transaction on that connection. Lookups
 * return the first matching row mapped onto a new object, or null when nothing matches; purchase
 * items come back as a list that may be empty. Most lookups also filter on a companyid column,
 * while the two updates match on the row's id alone.
 */
using System.Data.SQLite;
using System.Text.Json.Nodes;

namespace Velnerio.data; 
public partial class models
{
    /// <summary>
    /// Looks up the owner row whose ID equals the given company id, so the owner table's primary
    /// key doubles as the company number. It returns null when no row has that ID.
    /// </summary>
    public ownerinformation GetOwnerInformation(int companyid, SQLiteConnection conn)
    {
        const string query = @"SELECT * FROM ownerinformation WHERE ID = @comp";

        // The command and reader are disposed by the using blocks even when the method returns
        // from inside them, so the caller's connection is free for the next query.
        using (SQLiteCommand command = new SQLiteCommand(query, conn))
        {
            command.Parameters.AddWithValue("@comp", companyid);
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    // Each text column is checked with IsDBNull, so a NULL comes back as null
                    // rather than an empty string. ID is read with GetInt32 and has no such check.
                    // GetOrdinal resolves each column by name on every access, so a renamed column
                    // fails at the read, not at query time.
                    return new ownerinformation
                    {
                        ID = reader.GetInt32(reader.GetOrdinal("ID")),
                        OwnerName = reader.IsDBNull(reader.GetOrdinal("OwnerName")) ? null : reader.GetString(reader.GetOrdinal("OwnerName")),
                        CompanyName = reader.IsDBNull(reader.GetOrdinal("CompanyName")) ? null : reader.GetString(reader.GetOrdinal("CompanyName")),
                        Address = reader.IsDBNull(reader.GetOrdinal("Address")) ? null : reader.GetString(reader.GetOrdinal("Address")),
                        Phoneno = reader.IsDBNull(reader.GetOrdinal("Phoneno")) ? null : reader.GetString(reader.GetOrdinal("Phoneno")),
                        email = reader.IsDBNull(reader.GetOrdinal("email")) ? null : reader.GetString(reader.GetOrdinal("email")),
                        GSTno = reader.IsDBNull(reader.GetOrdinal("GSTno")) ? null : reader.GetString(reader.GetOrdinal("GSTno")),
                        Adhaarno = reader.IsDBNull(reader.GetOrdinal("Adhaarno")) ? null : reader.GetString(reader.GetOrdinal("Adhaarno")),
                        PanNo = reader.IsDBNull(reader.GetOrdinal("PanNo")) ? null : reader.GetString(reader.GetOrdinal("PanNo")),
                        Bankname = reader.IsDBNull(reader.GetOrdinal("Bankname")) ? null : reader.GetString(reader.GetOrdinal("Bankname")),
                        AccNo = reader.IsDBNull(reader.GetOrdinal("AccNo")) ? null : reader.GetString(reader.GetOrdinal("AccNo")),
                        IFSCcode = reader.IsDBNull(reader.GetOrdinal("IFSCcode")) ? null : reader.GetString(reader.GetOrdinal("IFSCcode")),
                        Work = reader.IsDBNull(reader.GetOrdinal("Work")) ? null : reader.GetString(reader.GetOrdinal("Work")),
                        BillType = reader.IsDBNull(reader.GetOrdinal("BillType")) ? null : reader.GetString(reader.GetOrdinal("BillType")),
                        AllowNegative = reader.IsDBNull(reader.GetOrdinal("AllowNegative")) ? null : reader.GetString(reader.GetOrdinal("AllowNegative")),
                        City = reader.IsDBNull(reader.GetOrdinal("City")) ? null : reader.GetString(reader.GetOrdinal("City")),
                        State = reader.IsDBNull(reader.GetOrdinal("State")) ? null : reader.GetString(reader.GetOrdinal("State")),
                        StateCode = reader.IsDBNull(reader.GetOrdinal("StateCode")) ? null : reader.GetString(reader.GetOrdinal("StateCode")),
                        Pincode = reader.IsDBNull(reader.GetOrdinal("Pincode")) ? null : reader.GetString(reader.GetOrdinal("Pincode")),
                    };
                }
            }
        }

        // Reached only when the reader had no row, so a missing owner gives null and does not
        // throw.
        return null;
    }
    /// <summary>
    /// Fetches one product by id, limited to the given company, so the same product_id under
    /// another company is not returned. The local o stays null unless a row is read.
    /// </summary>
    public product getProductById(int productid,SQLiteConnection conn,int CompanyID)
    {
        product o = null;
        const string query = @"SELECT  * FROM product WHERE product_id=@proid and companyid=@comp";

        using (SQLiteCommand command = new SQLiteCommand(query, conn))
        {
            command.Parameters.AddWithValue("@comp", CompanyID);
            command.Parameters.AddWithValue("@proid", productid);
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    o = new product();
                    // The indexer returns DBNull.Value for NULL columns, and DBNull's ToString
                    // gives an empty string, so NULL text fields become "" here, not null.
                    o.product_name= reader["product_name"].ToString();
                    o.sku = reader["sku"].ToString();
                    o.description = reader["description"].ToString();
                    // Convert.ToDecimal and Convert.ToInt32 throw on DBNull.Value, so every
                    // numeric column of the product row must be non-NULL for this read to succeed.
                    o.cost_price= Convert.ToDecimal(reader["cost_price"]);
                    o.sale_price = Convert.ToDecimal(reader["sale_price"]);
                    // Discount is narrowed to an int. If the stored value is a real,
                    // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5
                    // becomes 2 and 3.5 becomes 4.
                    o.discount = Convert.ToInt32((reader["discount"]));
                    o.stock= Convert.ToDecimal(reader["stock"]);
                    o.Unit = reader["Unit"].ToString();
                    o.Categories = reader["Categories"].ToString();
                    o.GST= Convert.ToDecimal(reader["GST"]);
                    o.cess= Convert.ToDecimal(reader["cess"]);
                    o.redl= Convert.ToInt32(reader["redl"]);
                    o.product_id = Convert.ToInt32(reader["product_id"]);
                    o.companyid = Convert.ToInt32(reader["companyid"]);
                    o.loginid = Convert.ToInt32(reader["loginid"]);

                }
            }
        }

        return o;
    }
    /// <summary>
    /// Finds a unit-conversion row for a product in which the given unit appears on either side,
    /// BaseUnit or ConvertedUnit, and which also matches the type and company. Because either side
    /// can match, the caller must compare the returned BaseUnit and ConvertedUnit with its own unit
    /// to know which way to apply ConversionFactor. For example, asking for "Box" may return a row
    /// whose BaseUnit is "Piece" and whose ConvertedUnit is "Box".
    /// </summary>
    public unitconversions getmapping(string baseunit,int productid, string type, SQLiteConnection conn, int CompanyID)
    {
        unitconversions o = null;
        // LIMIT 1 with no ORDER BY means that, when several rows match, SQLite decides which one
        // comes back.
        const string query = @" SELECT * FROM unitconversions WHERE (BaseUnit =@base  OR ConvertedUnit = @base) AND Productid =@proid AND companyid =@comp AND type = @type LIMIT 1";

        using (SQLiteCommand command = new SQLiteCommand(query, conn))
        {
            command.Parameters.AddWithValue("@comp", CompanyID);
            command.Parameters.AddWithValue("@proid", productid);
            command.Parameters.AddWithValue("@base", baseunit);
            command.Parameters.AddWithValue("@type", type);
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    // Only five columns are copied onto the mapping, so any other property of
                    // unitconversions keeps its default value.
                    o = new unitconversions();
                    o.Productid = Convert.ToInt32(reader["Productid"]);
                    o.ConvertedUnit = reader["ConvertedUnit"].ToString();
                    o.ConversionFactor = Convert.ToDecimal(reader["ConversionFactor"]);
                    o.BaseUnit = reader["BaseUnit"].ToString();
                    o.type = reader["type"].ToString();

                }
            }
        }

        return o;
    }
    /// <summary>
    /// Writes nine product columns from protem: name, sku, description, cost and sale price, unit,
    /// GST, stock and categories. The row is chosen by protem.product_id alone. Columns not listed,
    /// such as discount, cess and redl, keep their stored values.
    /// </summary>
    public void UpdateProduct(product protem, SQLiteConnection conn, int CompanyID)
    {
        const string query = @"
            UPDATE product 
            SET 
                product_name = @1,
                sku = @2,
description =@3,

                cost_price = @4,
                sale_price = @5,
                Unit = @6,
GST=@7,
stock=@8,

                Categories = @9
               
            WHERE 
                product_id = @10";

        using (SQLiteCommand command = new SQLiteCommand(query, conn))
        {
            // Parameter names @1 to @10 are bound by name, so each value must be added under the
            // placeholder that holds its column. Swapping two AddWithValue lines would store
            // values in the wrong columns without any error.
            command.Parameters.AddWithValue("@1", protem.product_name);
            command.Parameters.AddWithValue("@2", protem.sku);
            command.Parameters.AddWithValue("@3", protem.description);
            command.Parameters.AddWithValue("@4", protem.cost_price);
            command.Parameters.AddWithValue("@5", protem.sale_price);
            command.Parameters.AddWithValue("@6", protem.Unit);
            command.Parameters.AddWithValue("@7", protem.GST);
            command.Parameters.AddWithValue("@8", protem.stock);
            command.Parameters.AddWithValue("@9", protem.Categories);
            command.Parameters.AddWithValue("@10", protem.product_id);
            // The affected-row count is discarded, so an id that matches no product changes
            // nothing and raises no error.
            command.ExecuteNonQuery();
        }
    }
    /// <summary>
    /// Returns the first financial account with this exact name within the company, or null. Name
    /// matching is done by SQLite's comparison for the column, and LIMIT 1 hides any duplicates.
    /// </summary>
    public financial_accounts getAccountByNameAndCompany(string accname,  SQLiteConnection conn, int CompanyID)
    {
        financial_accounts o = null;
        const string query = @" SELECT * FROM Financial_Accounts WHERE account_name = @name AND companyid = @comp LIMIT 1";

        using (SQLiteCommand command = new SQLiteCommand(query, conn))
        {
            command.Parameters.AddWithValue("@comp", CompanyID);
            command.Parameters.AddWithValue("@name", accname);
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    o = new financial_accounts();
                    // Only the id, name, type and balance are mapped. The same four fields are
                    // read by the id and type lookups below, so objects from all three can be
                    // passed to updateFinance.
                    o.account_id =Convert.ToInt32( reader["account_id"]);
                    o.account_name = reader["account_name"].ToString();
                    o.account_type = reader["account_type"].ToString();
                    o.balance = Convert.ToDecimal(reader["balance"]);

                }
            }
        }

        return o;
    }
    public financial_accounts getAccountByIdAndCompany(int accountid, SQLiteConnection conn, int CompanyID)
    {
        financial_accounts o = null;
        const string query = @" SELECT * FROM Financial_Accounts WHERE account_id = @name AND companyid = @comp LIMIT 1";

        using (SQLiteCommand command = new SQLiteCommand(query, conn))
        {
            command.Parameters.AddWithValue("@comp", CompanyID);
            command.Parameters.AddWithValue("@name", accountid);
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    o = new financial_accounts();
                    o.account_id = Convert.ToInt32(reader["account_id"]);
                    o.account_name = reader["account_name"].ToString();
                    o.account_type = reader["account_type"].ToString();
                    o.balance = Convert.ToDecimal(reader["balance"]);

                }
            }
        }

        return o;
    }
    /// <summary>
    /// Returns one account of the given type for the company. Since types are not unique, LIMIT 1
    /// without ORDER BY gives whichever matching row SQLite yields first. Callers that expect a
    /// single account per type get that row and no sign of any others.
    /// </summary>
    public financial_accounts getAccountByTypeAndCompany(string type, SQLiteConnection conn, int CompanyID)
    {
        financial_accounts o = null;
        const string query = @" SELECT * FROM Financial_Accounts WHERE account_type = @name AND companyid = @comp LIMIT 1";

        using (SQLiteCommand command = new SQLiteCommand(query, conn))
        {
            command.Parameters.AddWithValue("@comp", CompanyID);
            command.Parameters.AddWithValue("@name", type);
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    o = new financial_accounts();
                    o.account_id = Convert.ToInt32(reader["account_id"]);
                    o.account_name = reader["account_name"].ToString();
                    o.account_type = reader["account_type"].ToString();
                    o.balance = Convert.ToDecimal(reader["balance"]);

                }
            }
        }

        return o;
    }
    /// <summary>
    /// Stores the object's balance as given, keyed only by account_id. Any arithmetic happens in
    /// the caller first: an account read with balance 500 and raised by 200 in memory is written as
    /// 700. Two callers that each read 500 and write their own result will leave only the later
    /// value.
    /// </summary>
    public void updateFinance(financial_accounts financial_Accounts,  SQLiteConnection conn)
    {
        const string query = @"
            UPDATE Financial_Accounts
            SET 
                balance = @1
              
            WHERE 
                account_id = @2";

        using (SQLiteCommand command = new SQLiteCommand(query, conn))
        {
            // Only balance is written. Changes made in memory to account_name or account_type are
            // not saved by this method.
            command.Parameters.AddWithValue("@1", financial_Accounts.balance);
            command.Parameters.AddWithValue("@2", financial_Accounts.account_id);
            command.ExecuteNonQuery();
        }
    }
    /// <summary>
    /// Loads one purchase header by id within the company. Every column is read with a typed getter
    /// and no IsDBNull check, so a NULL in any of them makes this read fail rather than yield a
    /// default.
    /// </summary>
    public purchases GetPurchasesById(int id, int companyId, SQLiteConnection conn)
    {
        const string query = @"SELECT * FROM purchase WHERE purchase_id=@id and companyid = @companyId";

        using (SQLiteCommand command = new SQLiteCommand(query, conn))
        {
            command.Parameters.AddWithValue("@companyId", companyId);
            command.Parameters.AddWithValue("@id", id);
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    // purchase_date is stored as Unix milliseconds and converted to the machine's
                    // local time before the time of day is dropped. A value stored at midnight UTC
                    // on a machine five hours behind UTC becomes 19:00 local, so the resulting
                    // DateOnly is the previous day.
                    return new purchases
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
                }
            }
        }

        return null;
    }
    /// <summary>
    /// Loads the detail row for an account within the company, or null when the account has none.
    /// </summary>
    public Account_details GetAccountDetailsById(int accountId, int companyId, SQLiteConnection conn)
    {
        const string query = @"SELECT * FROM account_details WHERE account_id = @accountId AND companyid = @companyId";

        using (SQLiteCommand command = new SQLiteCommand(query, conn))
        {
            command.Parameters.AddWithValue("@accountId", accountId);
            command.Parameters.AddWithValue("@companyId", companyId);
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    // reader[...] yields DBNull.Value for NULL, not null, so the ?. never
                    // short-circuits and NULL text columns become "" through DBNull's ToString.
                    // The integer ids use GetInt32 and must be non-NULL.
                    return new Account_details
                    {
                        detail_id = reader.GetInt32(reader.GetOrdinal("detail_id")),
                        account_id = reader.GetInt32(reader.GetOrdinal("account_id")),
                        account_type = reader["account_type"]?.ToString(),
                        company_name = reader["company_name"]?.ToString(),
                        phone_no = reader["phone_no"]?.ToString(),
                        address = reader["address"]?.ToString(),
                        email = reader["email"]?.ToString(),

                        City = reader["City"]?.ToString(),
                        State = reader["State"]?.ToString(),
                        StateCode = reader["StateCode"]?.ToString(),

                        gst_no = reader["gst_no"]?.ToString(),
                        adhaar_no = reader["adhaar_no"]?.ToString(),
                        panno = reader["panno"]?.ToString(),
                        companyid = reader.GetInt32(reader.GetOrdinal("companyid")),
                        loginid = reader.GetInt32(reader.GetOrdinal("loginid")),
                        Pincode = reader["Pincode"]?.ToString()
                    };
                }
            }
        }

        return null;
    }
    /// <summary>
    /// Collects every item of one purchase for the company, in whatever order SQLite returns them.
    /// The list is created before the query, so the caller always gets a list, empty when no items
    /// match, never null.
    /// </summary>
    public List<purchase_items> GetPurchaseItemsByPurchaseId(int purchaseId, int companyid, SQLiteConnection conn)
    {
        const string query = @"SELECT * FROM purchase_item WHERE purchase_id = @purchaseId and companyid=@comp";
        var purchaseItems = new List<purchase_items>();

        using (SQLiteCommand command = new SQLiteCommand(query, conn))
        {
            command.Parameters.AddWithValue("@purchaseId", purchaseId);
            command.Parameters.AddWithValue("@comp", companyid);
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                // Each loop pass reads one row and builds a fresh purchase_items. Quantities,
                // prices, tax and cess amounts go through GetDecimal, so a NULL in any of them
                // stops the whole load.
                while (reader.Read())
                {
                    var item = new purchase_items
                    {
                        purchase_item_id = reader.GetInt32(reader.GetOrdinal("purchase_item_id")),
                        purchase_id = reader.GetInt32(reader.GetOrdinal("purchase_id")),
                        product_id = reader.GetInt32(reader.GetOrdinal("product_id")),
                        quantity = reader.GetDecimal(reader.GetOrdinal("quantity")),
                        cost_price = reader.GetDecimal(reader.GetOrdinal("cost_price")), 
                        TotalPrice = reader.GetDecimal(reader.GetOrdinal("TotalPrice")),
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
                    // Items are added in reader order. Nothing here sorts them or removes
                    // duplicates.
                    purchaseItems.Add(item);
                }
            }
        }

        return purchaseItems;
    }
    /// <summary>
    /// Finds the contact details attached to a record identified by related_id together with type.
    /// The type picks which kind of record related_id refers to, so the same number can have
    /// separate rows under different types. Only the first match is mapped.
    /// </summary>
    public cashpartydetails GetCashPartyDetailsById(int related_id, string type, int companyid, SQLiteConnection conn)
    {
        const string query = @"SELECT * FROM cashpartydetails WHERE related_id = @id and type=@type and companyid=@comp";

        using (SQLiteCommand command = new SQLiteCommand(query, conn))
        {
            command.Parameters.AddWithValue("@id", related_id);
            command.Parameters.AddWithValue("@type", type);
            command.Parameters.AddWithValue("@comp", companyid);
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    // Text columns follow the same DBNull-to-empty-string rule as the account
                    // details, while id, related_id, companyid and loginid must be non-NULL
                    // integers.
                    return new cashpartydetails
                    {
                        id = reader.GetInt32(reader.GetOrdinal("id")),
                        type = reader["type"]?.ToString(),
                        related_id = reader.GetInt32(reader.GetOrdinal("related_id")),
                        address = reader["address"]?.ToString(),
                        city = reader["city"]?.ToString(),
                        state = reader["state"]?.ToString(),
                        stateCode = reader["stateCode"]?.ToString(),
                        email = reader["email"]?.ToString(),
                        phone = reader["phone"]?.ToString(),
                        Pincode = reader["Pincode"]?.ToString(),
                        companyid = reader.GetInt32(reader.GetOrdinal("companyid")),
                        loginid = reader.GetInt32(reader.GetOrdinal("loginid"))
                    };
                }
            }
        }

        return null;
    }
    /// <summary>
    /// Looks up a user by user_id across all companies, because the query has no companyid filter.
    /// It returns null when the id is unknown.
    /// </summary>
    public user GetUserById(int userId, SQLiteConnection conn)
    {
        user o = null;
        const string query = @"SELECT * FROM user WHERE user_id = @userId";

        using (SQLiteCommand command = new SQLiteCommand(query, conn))
        {
            command.Parameters.AddWithValue("@userId", userId);
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    // password_hash is copied exactly as stored, and nothing here hashes or
                    // compares it. Text columns that are NULL become "" through ToString.
                    o = new user()
                    {
                        user_id = reader.GetInt32(reader.GetOrdinal("user_id")),
                        username = reader["username"].ToString(),
                        password_hash = reader["password_hash"].ToString(),
                        email = reader["email"].ToString(),
                        phone = reader["phone"].ToString(),
                        address = reader["address"].ToString(),
                        role_id = Convert.ToInt32(reader["role_id"]),
                        companyid = Convert.ToInt32(reader["companyid"]),
                        loginid = Convert.ToInt32(reader["loginid"]),
                    };
                }
            }
        }

        return o;
    }
    /// <summary>
    /// Loads one sale header by id within the company. The connection comes first in this method's
    /// parameters, unlike the other lookups, which take it after the ids.
    /// </summary>
    public sales GetSalesById(SQLiteConnection connection, int saleId, int companyid)
    {
        sales o = null;
        const string query = @"SELECT * FROM sales WHERE sale_id = @sale_id and companyid=@comp";

        using (SQLiteCommand command = new SQLiteCommand(query, connection))
        {
            command.Parameters.AddWithValue("@sale_id", saleId);
            command.Parameters.AddWithValue("@comp", companyid);
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    // Convert.ToString turns DBNull into an empty string, so NULL text columns
                    // read as "". Convert.ToInt32 and Convert.ToDecimal throw on NULL, so every
                    // numeric column must hold a value.
                    o = new sales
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
                        banktranid = Convert.ToInt32(reader["banktranid"])

                    };
                }
            }
        }
        // o is null unless the reader found a row, so an unknown sale id or a sale under another
        // company both return null.
        return o;
    }
}
