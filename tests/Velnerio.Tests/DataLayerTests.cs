/*
 * Builds a fresh test database with raw SQL inserts, then reads each row back through the models
 * layer on an opened connection. It checks that the company, a financial account, a sale header
 * and its one line come back with the inserted values. The sale date goes in as Unix milliseconds
 * and must come back as the same calendar day.
 */
using Velnerio.data;
using Xunit;

namespace Velnerio.Tests
{
    [Collection("database")]
    public class DataLayerTests
    {
        [Fact]
        public void FirstStartCreatesTheDatabaseAndModelsReadRowsBack()
        {
            using var db = new TestDatabase();
            // The database file must not exist before the first statement, so the later check
            // shows that executing SQL is what creates it.
            Assert.False(System.IO.File.Exists(db.Path));
            var saleDay = new DateTime(2026, 4, 15);
            // sale_date is stored as Unix milliseconds. The DateOnly assertion below checks that
            // models turns it back into the 15 April day rather than exposing the raw number.
            long saleMillis = DateTimeConverter.ToUnixMilliseconds(saleDay);

            db.Execute("INSERT INTO ownerinformation (CompanyName, OwnerName, GSTno, State, StateCode) VALUES ('Asha Traders', 'Asha', '29ABCDE1234F1Z5', 'Karnataka', '29')");
            db.Execute("INSERT INTO financial_accounts (account_name, account_type, balance, companyid, loginid) VALUES ('Cash', 'Cash', 1500.50, 1, 1)");
            db.Execute(@"INSERT INTO sales (account_id, sale_date, total_amount, gst_amount, discount, mode, companyid, loginid, serialnumber,
                         cess_amount, Invoice_type, Supply_Type, Reverse_charge, BillType, detail, recon, banktranid)
                         VALUES (1, @d, 1180, 180, 0, 'Cash', 1, 1, 7, 0, 'Regular', 'Intra-State', 'N', 1, '', 0, 0)", ("@d", saleMillis));
            db.Execute(@"INSERT INTO sales_item (sale_id, product_id, quantity, Unit, sale_price, subtotal, discount, discountper, GSTper, GSTamount,
                         Netamount, companyid, loginid, Detail, cessper, cessamount)
                         VALUES (1, 3, 2, 'Nos', 500, 1000, 0, 0, 18, 180, 1180, 1, 1, '', 0, 0)");

            Assert.True(System.IO.File.Exists(db.Path));
            using var conn = db.Open();
            var m = new models();

            var company = Assert.Single(m.CompanyList(conn));
            Assert.Equal("Asha Traders", company.CompanyName);
            Assert.Equal("29", company.StateCode);

            var account = Assert.Single(m.FinancialList(conn, 1));
            Assert.Equal(1500.50m, account.balance);

            var sale = m.GetSalesById(conn, 1, 1);
            Assert.Equal(DateOnly.FromDateTime(saleDay), sale.sale_date);
            Assert.Equal(1180m, sale.total_amount);
            Assert.Equal(7, sale.serialnumber);

            var item = Assert.Single(m.GetSalesItemsBySalesId(1, 1, conn));
            Assert.Equal(2m, item.quantity);
            Assert.Equal(180m, item.GSTamount);
        }
    }
}
