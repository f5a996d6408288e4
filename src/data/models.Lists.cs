/*
 * Loads whole tables from a SQLite database into lists of model objects, with one method per
 * table. Each method builds a SELECT, runs it on the caller's connection, reads every row with a
 * data reader, copies the columns into a new object and returns the filled list. Most methods bind
 * a company id as a parameter, so only that company's rows come back; the owner, user and the two
 * code lookup tables are read in full. The methods keep no state between calls. They need the
 * connection to be open already, and they neither open nor close it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Velnerio.data
{
    public partial class models
    {
        /// <summary>
        /// Reads every owner row with no company filter. Each column is found by name through
        /// GetOrdinal, so the column order in the table does not matter, but a renamed or missing
        /// column makes the read throw.
        /// </summary>
        public List<ownerinformation> CompanyList(SQLiteConnection conn)
        {
            List<ownerinformation> ListItems = new List<ownerinformation>();
            // SELECT * returns all columns, and fields are then picked by name, so any extra
            // columns in the table are ignored.
            string selectQuery = "SELECT * FROM ownerinformation ";
            // The using blocks dispose the command and the reader when the method leaves, even on
            // an exception. The connection itself stays with the caller.
            using (SQLiteCommand selectCommand = new SQLiteCommand(selectQuery, conn))
            {
                using (SQLiteDataReader dataReader = selectCommand.ExecuteReader())
                {
                    // Read returns false once the rows run out, so a table with zero rows yields
                    // an empty list, never null.
                    while (dataReader.Read())
                    {
                        // Every text field turns a database NULL into null, not an empty string.
                        // ID is read with GetInt32 and no null check, so it must hold a value.
                        // AllowNegative is read as text, so callers get a string rather than a
                        // bool.
                        ownerinformation item = new ownerinformation
                        {
                            ID = dataReader.GetInt32(dataReader.GetOrdinal("ID")),
                            OwnerName = dataReader.IsDBNull(dataReader.GetOrdinal("OwnerName")) ? null : dataReader.GetString(dataReader.GetOrdinal("OwnerName")),
                            CompanyName = dataReader.IsDBNull(dataReader.GetOrdinal("CompanyName")) ? null : dataReader.GetString(dataReader.GetOrdinal("CompanyName")),
                            Address = dataReader.IsDBNull(dataReader.GetOrdinal("Address")) ? null : dataReader.GetString(dataReader.GetOrdinal("Address")),
                            Phoneno = dataReader.IsDBNull(dataReader.GetOrdinal("Phoneno")) ? null : dataReader.GetString(dataReader.GetOrdinal("Phoneno")),
                            email = dataReader.IsDBNull(dataReader.GetOrdinal("email")) ? null : dataReader.GetString(dataReader.GetOrdinal("email")),
                            GSTno = dataReader.IsDBNull(dataReader.GetOrdinal("GSTno")) ? null : dataReader.GetString(dataReader.GetOrdinal("GSTno")),
                            Adhaarno = dataReader.IsDBNull(dataReader.GetOrdinal("Adhaarno")) ? null : dataReader.GetString(dataReader.GetOrdinal("Adhaarno")),
                            PanNo = dataReader.IsDBNull(dataReader.GetOrdinal("PanNo")) ? null : dataReader.GetString(dataReader.GetOrdinal("PanNo")),
                            Bankname = dataReader.IsDBNull(dataReader.GetOrdinal("Bankname")) ? null : dataReader.GetString(dataReader.GetOrdinal("Bankname")),
                            AccNo = dataReader.IsDBNull(dataReader.GetOrdinal("AccNo")) ? null : dataReader.GetString(dataReader.GetOrdinal("AccNo")),
                            IFSCcode = dataReader.IsDBNull(dataReader.GetOrdinal("IFSCcode")) ? null : dataReader.GetString(dataReader.GetOrdinal("IFSCcode")),
                            Work = dataReader.IsDBNull(dataReader.GetOrdinal("Work")) ? null : dataReader.GetString(dataReader.GetOrdinal("Work")),
                            BillType = dataReader.IsDBNull(dataReader.GetOrdinal("BillType")) ? null : dataReader.GetString(dataReader.GetOrdinal("BillType")),
                            AllowNegative = dataReader.IsDBNull(dataReader.GetOrdinal("AllowNegative")) ? null : dataReader.GetString(dataReader.GetOrdinal("AllowNegative")),
                            City = dataReader.IsDBNull(dataReader.GetOrdinal("City")) ? null : dataReader.GetString(dataReader.GetOrdinal("City")),
                            State = dataReader.IsDBNull(dataReader.GetOrdinal("State")) ? null : dataReader.GetString(dataReader.GetOrdinal("State")),
                            StateCode = dataReader.IsDBNull(dataReader.GetOrdinal("StateCode")) ? null : dataReader.GetString(dataReader.GetOrdinal("StateCode")),
                            Pincode = dataReader.IsDBNull(dataReader.GetOrdinal("Pincode")) ? null : dataReader.GetString(dataReader.GetOrdinal("Pincode")),

                        };
                        ListItems.Add(item);
                    }
                }
            }
            // The list is fully built before the reader is disposed, so callers can keep using it
            // after the connection is closed.
            return ListItems;
        }
        /// <summary>
        /// Returns the serviceitems rows for one company, mapping each column by its position in
        /// the SELECT list rather than by name.
        /// </summary>
        public List<serviceitems> ServiceItemsList(int companyid, SQLiteConnection connection)
        {
            List<serviceitems> SSitemitmesList = new List<serviceitems>();
            
            // The order of this column list fixes the ordinals used below: serviceitms_id is 0,
            // Unit is 4 and cessamount is 16. Inserting or moving a column here means shifting
            // every index that follows it.
            string selectQuery = @"SELECT serviceitms_id, sale_id, supplier_id, quantity, Unit, sale_price, subtotal,
                            discount, discountper, GSTper, GSTamount, Netamount,
                            companyid, loginid, Detail, cessper, cessamount
                     FROM serviceitems
                     WHERE  companyid=@comp";

            using (SQLiteCommand selectCommand = new SQLiteCommand(selectQuery, connection))
            {
                // The company id is bound as a parameter instead of being pasted into the SQL
                // text, and only rows whose companyid equals it are returned.
                selectCommand.Parameters.AddWithValue("@comp", companyid);
               

                // The reader walks the matching rows forward once, and each pass of the loop below
                // consumes exactly one row.
                using (SQLiteDataReader dataReader = selectCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {

                        // Only Unit and Detail are checked for NULL; Unit becomes an empty string
                        // while Detail becomes null. All ids and amounts are read directly, so a
                        // NULL in any of them makes the read throw.
                        serviceitems dataBean = new serviceitems
                        {
                            serviceitms_id = dataReader.GetInt32(0),
                            sale_id = dataReader.GetInt32(1),
                            supplier_id = dataReader.GetInt32(2),
                            quantity = dataReader.GetDecimal(3),
                            Unit = dataReader.IsDBNull(4) ? "" : dataReader.GetString(4),
                            sale_price = dataReader.GetDecimal(5),
                            subtotal = dataReader.GetDecimal(6),
                            discount = dataReader.GetDecimal(7),
                            discountper = dataReader.GetDecimal(8),
                            GSTper = dataReader.GetDecimal(9),
                            GSTamount = dataReader.GetDecimal(10),
                            Netamount = dataReader.GetDecimal(11),
                            companyid = dataReader.GetInt32(12),
                            loginid = dataReader.GetInt32(13),
                            Detail = dataReader.IsDBNull(14) ? null : dataReader.GetString(14), // Nullable, so use null if DBNull
                            cessper = dataReader.GetDecimal(15),
                            cessamount = dataReader.GetDecimal(16)
                        };

                        SSitemitmesList.Add(dataBean);
                    }
                }
            }
            return SSitemitmesList;
        }
        /// <summary>
        /// Returns one company's suppliers rows, mapped by position in the same way as
        /// ServiceItemsList.
        /// </summary>
        public List<suppliers> SupplierList(int companyid,SQLiteConnection connection)
        {
            List<suppliers> SSitemitmesList = new List<suppliers>();
            
            // Ordinals follow this list: cost_price is 4, gst is 6, category is 7 and cess is 10.
            string selectQuery = @"SELECT supplier_id, service_name, HSNcode, Description, cost_price,
                            Unit, gst, category, companyid, loginid,  cess
                     FROM suppliers
                     WHERE  companyid=@comp";

            using (SQLiteCommand selectCommand = new SQLiteCommand(selectQuery, connection))
            {
                selectCommand.Parameters.AddWithValue("@comp", companyid);

                using (SQLiteDataReader dataReader = selectCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // Every text column maps NULL to an empty string, so callers can display
                        // or compare these fields without a null check. The price, rate and id
                        // columns must be non-NULL.
                        suppliers dataBean = new suppliers
                        {
                            supplier_id = dataReader.GetInt32(0),
                            service_name = dataReader.IsDBNull(1) ? "" : dataReader.GetString(1),
                            HSNcode = dataReader.IsDBNull(2) ? "" : dataReader.GetString(2),
                            Description = dataReader.IsDBNull(3) ? "" : dataReader.GetString(3),
                            cost_price = dataReader.GetDecimal(4),
                            Unit = dataReader.IsDBNull(5) ? "" : dataReader.GetString(5),
                            gst = dataReader.GetDecimal(6),
                            category = dataReader.IsDBNull(7) ? "" : dataReader.GetString(7),
                            companyid = dataReader.GetInt32(8),
                            loginid = dataReader.GetInt32(9),

                            cess = dataReader.GetDecimal(10),
                           

                        };

                        SSitemitmesList.Add(dataBean);
                    }
                }
            }
            return SSitemitmesList;
        }

        /// <summary>
        /// Returns one company's gst_rates rows. Its date column is stored as a millisecond count
        /// and converted to a calendar date here.
        /// </summary>
        public List<gst_rates> GSTList(int companyid,SQLiteConnection connection)
        {
            List<gst_rates> gstList = new List<gst_rates>();
           
            string selectQuery;

            // The SELECT order differs from the model's field order: loginid is column 1 and
            // companyid is column 2. That is why the initializer reads index 2 before index 1.
            selectQuery = @"select 
                type,loginid,companyid,date,account_id,gst_amount,cess_amount,bill_amount,related_id,serialnumber,gst_rate_id from gst_rates where companyid=@comp ";

            using (SQLiteCommand selectCommand = new SQLiteCommand(selectQuery, connection))
            {
                selectCommand.Parameters.AddWithValue("@comp", companyid);

                using (SQLiteDataReader dataReader = selectCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // date holds Unix time in milliseconds. It is shifted into the machine's
                        // local time zone, and then only the date part is kept. For example,
                        // 86,400,000 ms is exactly one day after the epoch at midnight UTC. On a
                        // machine whose zone is behind UTC, that instant is still the previous
                        // evening, so the result is one day earlier. The same stored value can
                        // therefore give different dates on machines in different zones.
                        gst_rates dataBean = new gst_rates
                        {
                            type = dataReader.IsDBNull(0) ? "" : dataReader.GetString(0),
                            companyid = dataReader.GetInt32(2),
                            loginid = dataReader.GetInt32(1),
                            date = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(dataReader.GetInt64(3)).LocalDateTime),
                            account_id = dataReader.GetInt32(4),
                            gst_amount = dataReader.GetDecimal(5),
                            cess_amount = dataReader.GetDecimal(6),
                            bill_amount = dataReader.GetDecimal(7),
                            related_id = dataReader.GetInt32(8),
                            serialnumber = dataReader.GetInt32(9),
                            gst_rate_id = dataReader.GetInt32(10),

                        };

                        gstList.Add(dataBean);
                    }
                }
            }
            return gstList;
        }


        /// <summary>
        /// Returns one company's batchstocks rows. Two of its date columns go through the same
        /// millisecond-to-local-date conversion as GSTList.
        /// </summary>
        public List<batchStock> BatchstockList(int companyid,SQLiteConnection connection)
        {

            List<batchStock> batchstockList = new List<batchStock>();
           
            string selectQuery;


            // Ordinals follow this list: quantity is 3, mfgdate is 4, expirydate is 5 and
            // transtype is 10.
            selectQuery = @"select product_id, spitem_id, trans_id, quantity, mfgdate, expirydate, batchno, slotno, companyid, loginid, transtype
                from batchstocks where companyid=@comp ";
            using (SQLiteCommand selectCommand = new SQLiteCommand(selectQuery, connection))
            {
                selectCommand.Parameters.AddWithValue("@comp", companyid);

                using (SQLiteDataReader dataReader = selectCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // batchno, slotno and transtype are read with GetString and no null check,
                        // so they must hold text for every row. mfgdate and expirydate become
                        // local dates, as in GSTList.
                        batchStock dataBean = new batchStock()
                        {
                            product_id = dataReader.GetInt32(0),
                            spitem_id = dataReader.GetInt32(1),
                            trans_id = dataReader.GetInt32(2),
                            quantity = dataReader.GetDecimal(3),
                            mfgdate = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(dataReader.GetInt64(4)).LocalDateTime),
                            expirydate = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(dataReader.GetInt64(5)).LocalDateTime),
                            batchno = dataReader.GetString(6),
                            slotno = dataReader.GetString(7),
                            companyid = dataReader.GetInt32(8),
                            loginid = dataReader.GetInt32(9),
                            transtype = dataReader.GetString(10)




                        };

                        batchstockList.Add(dataBean);
                    }
                }
            }

            return batchstockList;
        }

       /// <summary>
       /// Returns one company's manufactures rows by position, converting both dates from stored
       /// milliseconds to local dates.
       /// </summary>
       public List<ManufactureProcess> ManufactureList(int companyid,SQLiteConnection connection)
        {
            List<ManufactureProcess> ManufactureList = new List<ManufactureProcess>();
            // CostPerUnit comes first and ID second, so Id is read from ordinal 1. ExpiryDate (2)
            // precedes ManufactureDate (3), and the initializer follows that order.
            string selectQuery = @"select CostPerUnit, ID, ExpiryDate,ManufactureDate, ProductItemId, QuantityProduced,TotalCost, companyid, loginid,batchno
                from manufactures  where companyid=@comp ";

            using (SQLiteCommand selectCommand = new SQLiteCommand(selectQuery, connection))
            {
                selectCommand.Parameters.AddWithValue("@comp", companyid);

                using (SQLiteDataReader dataReader = selectCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {

                        // batchno is read without a null check, and every numeric column must be
                        // non-NULL. Both dates use the local-time conversion, so they depend on
                        // the machine's time zone.
                        ManufactureProcess dataBean = new ManufactureProcess
                        {
                            CostPerUnit = dataReader.GetDecimal(0),
                            Id = dataReader.GetInt32(1),
                            ExpiryDate =  DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(dataReader.GetInt64(2)).LocalDateTime),
                            ManufactureDate = DateOnly.FromDateTime(DateTimeOffset.FromUnixTimeMilliseconds(dataReader.GetInt64(3)).LocalDateTime),
                            ProductItemId = dataReader.GetInt32(4),
                            QuantityProduced = dataReader.GetDecimal(5),
                            TotalCost = dataReader.GetDecimal(6),
                            companyid = dataReader.GetInt32(7),
                            loginid = dataReader.GetInt32(8),
                            batchno = dataReader.GetString(9),

                        };

                        ManufactureList.Add(dataBean);
                    }
                }
            }
            return ManufactureList;
        }

        /// <summary>
        /// Returns one company's manufacturingraws rows. It selects every column and finds each
        /// field by name.
        /// </summary>
        public List<ManufacturingRawMaterial> ManufactureItemsList(int companyid, SQLiteConnection conn)
        {
            List<ManufacturingRawMaterial> cashPartyDetailsList = new List<ManufacturingRawMaterial>();

            string selectQuery = "SELECT * FROM manufacturingraws WHERE  companyid=@comp";

            using (SQLiteCommand selectCommand = new SQLiteCommand(selectQuery, conn))
            {
                selectCommand.Parameters.AddWithValue("@comp", companyid);

                using (SQLiteDataReader dataReader = selectCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // Unit is read through the indexer. For a NULL column this gives
                        // DBNull.Value, whose ToString is empty, so Unit ends up as an empty
                        // string rather than null. The other fields use typed getters and must be
                        // non-NULL.
                        ManufacturingRawMaterial dataBean = new ManufacturingRawMaterial
                        {
                            Id = dataReader.GetInt32(dataReader.GetOrdinal("Id")),
                            Cost = dataReader.GetDecimal(dataReader.GetOrdinal("Cost")),
                            ManufactureProcessId = dataReader.GetInt32(dataReader.GetOrdinal("ManufactureProcessId")),
                            PurchaseItemId = dataReader.GetInt32(dataReader.GetOrdinal("PurchaseItemId")),
                            QuantityUsed = dataReader.GetDecimal(dataReader.GetOrdinal("QuantityUsed")),
                            total = dataReader.GetDecimal(dataReader.GetOrdinal("total")),
                            Unit = dataReader["Unit"]?.ToString(),
                            companyid = dataReader.GetInt32(dataReader.GetOrdinal("companyid")),
                            loginid = dataReader.GetInt32(dataReader.GetOrdinal("loginid"))

                        };

                        cashPartyDetailsList.Add(dataBean);
                    }
                }
            }
            return cashPartyDetailsList;
        }


        /// <summary>
        /// Returns one company's manufacturingexpenses rows, finding each column by name.
        /// </summary>
        public List<ManufacturingExpense> ManufactureExpenseList(int companyid, SQLiteConnection conn)
        {
            List<ManufacturingExpense> cashPartyDetailsList = new List<ManufacturingExpense>();

            string selectQuery = "SELECT * FROM manufacturingexpenses WHERE  companyid=@comp";

            using (SQLiteCommand selectCommand = new SQLiteCommand(selectQuery, conn))
            {
                selectCommand.Parameters.AddWithValue("@comp", companyid);

                using (SQLiteDataReader dataReader = selectCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // All six columns are read with typed getters and no null checks, so every
                        // one must hold a value. ExpenseAccount is read as an integer id.
                        ManufacturingExpense dataBean = new ManufacturingExpense
                        {
                            Id = dataReader.GetInt32(dataReader.GetOrdinal("Id")),
                            ManufactureProcessId = dataReader.GetInt32(dataReader.GetOrdinal("ManufactureProcessId")),
                            Amount = dataReader.GetDecimal(dataReader.GetOrdinal("Amount")),
                            ExpenseAccount = dataReader.GetInt32(dataReader.GetOrdinal("ExpenseAccount")),
                            companyid = dataReader.GetInt32(dataReader.GetOrdinal("companyid")),
                            loginid = dataReader.GetInt32(dataReader.GetOrdinal("loginid"))

                        };

                        cashPartyDetailsList.Add(dataBean);
                    }
                }
            }

            return cashPartyDetailsList;
        }

        /// <summary>
        /// Returns one company's manufacturingcentralexcises rows, finding each column by name.
        /// </summary>
        public List<ManufacturingCentralExcise> ManufactureCExciseList(int companyid, SQLiteConnection conn)
        {
            List<ManufacturingCentralExcise> cashPartyDetailsList = new List<ManufacturingCentralExcise>();

            string selectQuery = "SELECT * FROM manufacturingcentralexcises WHERE  companyid=@comp";

            using (SQLiteCommand selectCommand = new SQLiteCommand(selectQuery, conn))
            {
                selectCommand.Parameters.AddWithValue("@comp", companyid);

                using (SQLiteDataReader dataReader = selectCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // Here Unit is read with GetString, so a NULL Unit makes the read throw;
                        // ManufactureItemsList turns the same case into an empty string. The rate
                        // and amount pairs are copied exactly as stored, with no recalculation.
                        ManufacturingCentralExcise dataBean = new ManufacturingCentralExcise
                        {
                            Id = dataReader.GetInt32(dataReader.GetOrdinal("Id")),
                            ManufactureProcessId = dataReader.GetInt32(dataReader.GetOrdinal("ManufactureProcessId")),
                            product_id = dataReader.GetInt32(dataReader.GetOrdinal("product_id")),
                            quantity = dataReader.GetDecimal(dataReader.GetOrdinal("quantity")),
                            Unit = dataReader.GetString(dataReader.GetOrdinal("Unit")),
                            BEDRate = dataReader.GetDecimal(dataReader.GetOrdinal("BEDRate")),
                            BEDAmount = dataReader.GetDecimal(dataReader.GetOrdinal("BEDAmount")),
                            NCCRRate = dataReader.GetDecimal(dataReader.GetOrdinal("NCCRRate")),
                            NCCRAmount = dataReader.GetDecimal(dataReader.GetOrdinal("NCCRAmount")),
                            companyid = dataReader.GetInt32(dataReader.GetOrdinal("companyid")),
                            loginid = dataReader.GetInt32(dataReader.GetOrdinal("loginid"))

                        };

                        cashPartyDetailsList.Add(dataBean);
                    }
                }
            }

            return cashPartyDetailsList;
        }

        /// <summary>
        /// Reads every row of the user table with no company filter. The rows come back in whatever
        /// order SQLite returns them, since there is no ORDER BY.
        /// </summary>
        public List<user> UserList(SQLiteConnection conn)
        {
            List<user> purchaseReturnItemsList = new List<user>();

            string selectQuery;

            
                // There is no WHERE clause, so the command needs no parameters.
                selectQuery = "SELECT * FROM user ";
           

            using (SQLiteCommand selectCommand = new SQLiteCommand(selectQuery, conn))
            {
               

               

                using (SQLiteDataReader dataReader = selectCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // The text fields go through the indexer and ToString, so NULL becomes an
                        // empty string. Convert.ToInt32 accepts whatever integer type the provider
                        // returns, as long as the value fits in an int. A NULL in role_id,
                        // companyid or loginid makes Convert throw.
                        user dataBean = new user
                        {
                            user_id = dataReader.GetInt32(dataReader.GetOrdinal("user_id")),
                            username = dataReader["username"].ToString(),
                            password_hash = dataReader["password_hash"].ToString(),
                            email = dataReader["email"].ToString(),
                            phone = dataReader["phone"].ToString(),
                            address = dataReader["address"].ToString(),
                            role_id = Convert.ToInt32(dataReader["role_id"]),
                            companyid = Convert.ToInt32(dataReader["companyid"]),
                            loginid = Convert.ToInt32(dataReader["loginid"])

                        };

                        purchaseReturnItemsList.Add(dataBean);
                    }
                }
            }
            return purchaseReturnItemsList;
        }

        /// <summary>
        /// Returns one company's account_details rows, finding each column by name.
        /// </summary>
        public List<Account_details> AccountDetailsList(int companyId, SQLiteConnection conn)
        {
            List<Account_details> accountDetailsList = new List<Account_details>();

         

            string selectQuery;



            // This query names its parameter @companyId instead of the @comp used elsewhere. The
            // name here and in AddWithValue below must match, or the query fails.
            selectQuery = "SELECT * FROM account_details WHERE  companyid = @companyId";

            using (SQLiteCommand selectCommand = new SQLiteCommand(selectQuery, conn))
            {
                selectCommand.Parameters.AddWithValue("@companyId", companyId);


                using (SQLiteDataReader dataReader = selectCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {

                        // Every text field uses the indexer, so NULL becomes an empty string.
                        // detail_id, account_id, companyid and loginid use GetInt32 and must be
                        // non-NULL.
                        Account_details accountDetails = new Account_details
                        {
                            detail_id = dataReader.GetInt32(dataReader.GetOrdinal("detail_id")),
                            account_id = dataReader.GetInt32(dataReader.GetOrdinal("account_id")),
                            account_type = dataReader["account_type"]?.ToString(),
                            company_name = dataReader["company_name"]?.ToString(),
                            phone_no = dataReader["phone_no"]?.ToString(),
                            address = dataReader["address"]?.ToString(),
                            email = dataReader["email"]?.ToString(),
                            City = dataReader["City"]?.ToString(),
                            State = dataReader["State"]?.ToString(),
                            StateCode = dataReader["StateCode"]?.ToString(),
                            gst_no = dataReader["gst_no"]?.ToString(),
                            adhaar_no = dataReader["adhaar_no"]?.ToString(),
                            panno = dataReader["panno"]?.ToString(),
                            companyid = dataReader.GetInt32(dataReader.GetOrdinal("companyid")),
                            loginid = dataReader.GetInt32(dataReader.GetOrdinal("loginid")),
                            Pincode = dataReader["Pincode"]?.ToString(),

                        };

                        accountDetailsList.Add(accountDetails);

                       
                    }
                }
            }

            return accountDetailsList;
        }


        /// <summary>
        /// Returns one company's cashpartydetails rows, finding each column by name.
        /// </summary>
        public List<cashpartydetails> CashPartyDetailsList(int companyid, SQLiteConnection conn)
        {
            List<cashpartydetails> cashPartyDetailsList = new List<cashpartydetails>();

            string selectQuery = "SELECT * FROM cashpartydetails WHERE  companyid=@comp";

            using (SQLiteCommand selectCommand = new SQLiteCommand(selectQuery, conn))
            {
                selectCommand.Parameters.AddWithValue("@comp", companyid);

                using (SQLiteDataReader dataReader = selectCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // id, related_id, companyid and loginid must hold values. The text fields
                        // map NULL to an empty string through the indexer.
                        cashpartydetails dataBean = new cashpartydetails
                        {
                            id = dataReader.GetInt32(dataReader.GetOrdinal("id")),
                            type = dataReader["type"]?.ToString(),
                            related_id = dataReader.GetInt32(dataReader.GetOrdinal("related_id")),
                            address = dataReader["address"]?.ToString(),
                            city = dataReader["city"]?.ToString(),
                            state = dataReader["state"]?.ToString(),
                            stateCode = dataReader["stateCode"]?.ToString(),
                            email = dataReader["email"]?.ToString(),
                            phone = dataReader["phone"]?.ToString(),
                            Pincode = dataReader["Pincode"]?.ToString(),
                            companyid = dataReader.GetInt32(dataReader.GetOrdinal("companyid")),
                            loginid = dataReader.GetInt32(dataReader.GetOrdinal("loginid")),

                        };

                        cashPartyDetailsList.Add(dataBean);
                    }
                }
            }

            return cashPartyDetailsList;
        }



        /// <summary>
        /// Reads the whole hsn_sac code table with no company filter, so every company sees the
        /// same list.
        /// </summary>
        public List<hsn_sac> HSNList(SQLiteConnection conn)
        {
            List<hsn_sac> cashPartyDetailsList = new List<hsn_sac>();

            string selectQuery = "SELECT * FROM hsn_sac ";

            using (SQLiteCommand selectCommand = new SQLiteCommand(selectQuery, conn))
            {
                using (SQLiteDataReader dataReader = selectCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // GetInt32("ID") looks the column up by name, like GetOrdinal followed by
                        // GetInt32. The code and description turn NULL into an empty string.
                        hsn_sac dataBean = new hsn_sac
                        {
                            HSN_CD = dataReader["HSN_CD"]?.ToString(),
                            HSN_Description = dataReader["HSN_Description"]?.ToString(),
                            ID = dataReader.GetInt32("ID"),

                        };

                        cashPartyDetailsList.Add(dataBean);
                    }
                }
            }

            return cashPartyDetailsList;
        }

        /// <summary>
        /// Reads the whole sac_hsn code table with no company filter, in the same way as HSNList.
        /// </summary>
        public List<sac_hsn> SACList(SQLiteConnection conn)
        {
            List<sac_hsn> cashPartyDetailsList = new List<sac_hsn>();

            string selectQuery = "SELECT * FROM sac_hsn ";

            using (SQLiteCommand selectCommand = new SQLiteCommand(selectQuery, conn))
            {
                using (SQLiteDataReader dataReader = selectCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // SAC_CD and SAC_Description map NULL to an empty string. ID is looked up
                        // by name and must be non-NULL.
                        sac_hsn dataBean = new sac_hsn
                        {
                            SAC_CD = dataReader["SAC_CD"]?.ToString(),
                            SAC_Description = dataReader["SAC_Description"]?.ToString(),
                            ID = dataReader.GetInt32("ID")

                        };

                        cashPartyDetailsList.Add(dataBean);
                    }
                }
            }

            return cashPartyDetailsList;
        }
    }
}
