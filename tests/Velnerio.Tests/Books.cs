/*
 * Seeds the books every test starts from: company 1 with login 1, the 2026-27 financial year,
 * eleven accounts and two products. It then points SessionData at company 1 and login 1. Line
 * builds an invoice line with its tax computed, and Stock reads a product's stock back on its own
 * connection.
 */
using Velnerio.data;

namespace Velnerio.Tests
{
    // A small company's books for the tests: a company, two products, a customer and a supplier.
    public static class Books
    {
        /// <summary>
        /// These ids follow the insertion order below in an empty database. Rice and Oil are
        /// products 1 and 2, and Ravi Stores and Mill Supplies are the eighth and ninth accounts.
        /// </summary>
        public const int Rice = 1, Oil = 2, Customer = 8, Supplier = 9;

        public static void Open(TestDatabase db)
        {
            db.Execute("INSERT INTO ownerinformation (CompanyName, OwnerName, State, StateCode, BillType, AllowNegative) VALUES ('Asha Traders', 'Asha', 'Karnataka', '29', 'Price Exclusive', 'YES')");
            // Dates are stored as Unix milliseconds. The year ends at 23:59:59 on 31 March, so the
            // whole last day falls inside it.
            db.Execute("INSERT INTO financial_year (start_date, end_time, Label, companyid, loginid) VALUES (@s, @e, '2026-27', 1, 1)",
                ("@s", DateTimeConverter.ToUnixMilliseconds(new DateTime(2026, 4, 1))), ("@e", DateTimeConverter.ToUnixMilliseconds(new DateTime(2027, 3, 31, 23, 59, 59))));
            // "Service Account" is the name ServiceSaleKind gives as its SystemAccount.
            foreach (var (name, group) in new[] { ("Cash", "Cash-in-Hand"), ("Purchase", "Purchase Accounts"), ("Sales", "Sales Accounts"), ("Service Account", "ServiceIncome"),
                ("GST Payable Account", "Current Liabilities"), ("TDS Payable Account", "Current Liabilities"), ("TDS Receivable Account", "Current Assets"),
                ("Ravi Stores", "Sundry Debtors(customers)"), ("Mill Supplies", "Sundry Creditors(Suppliers)"), ("HDFC Bank", "Bank Accounts"), ("Rent", "Expenses Indirect") })
                db.Execute("INSERT INTO financial_accounts (account_name, account_type, balance, companyid, loginid) VALUES (@n, @t, 0, 1, 1)", ("@n", name), ("@t", group));
            db.Execute("INSERT INTO product (product_name, sku, cost_price, sale_price, stock, Unit, GST, companyid, loginid) VALUES ('Rice', '1006', 40, 50, 100, 'KG', 5, 1, 1)");
            db.Execute("INSERT INTO product (product_name, sku, cost_price, sale_price, stock, Unit, GST, companyid, loginid) VALUES ('Oil', '1508', 100, 120, 20, 'LTR', 18, 1, 1)");
            SessionData.SelectedCompanyId = 1;
            SessionData.SelectedLoginId = 1;
        }

        /// <summary>
        /// Tax is rounded to 2 places. For example, Oil with qty 3, price 120 and 18% gives taxable
        /// 360, GST 64.80 and net 424.80.
        /// </summary>
        public static InvoiceLine Line(int product, string name, string unit, decimal qty, decimal price, decimal gstPer)
        {
            decimal taxable = qty * price, gst = Math.Round(taxable * gstPer / 100, 2);
            return new InvoiceLine { ProductId = product, Name = name, Unit = unit, Quantity = qty, Price = price, Taxable = taxable, GSTper = gstPer, GSTamount = gst, Netamount = taxable + gst };
        }

        public static decimal Stock(TestDatabase db, int product)
        {
            using var conn = db.Open();
            return new models().getProductById(product, conn, 1).stock;
        }
    }
}
