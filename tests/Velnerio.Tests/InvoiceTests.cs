/*
 * Saves sales, purchases, returns, service sales and orders through their entry controls without
 * clicking: each test fills Lines and passes an InvoiceHeader to Save, which returns null on
 * success or the refusal message. Each test then checks the stored totals and the stock left for
 * the two products the opened books provide, which start at 100 of rice and 20 of oil. Some tests
 * also reopen a saved document by id to check it loads back.
 */
using Velnerio.data;
using Velnerio.purchases;
using Velnerio.returns;
using Velnerio.Sales;
using Xunit;

namespace Velnerio.Tests
{
    /// <summary>
    /// Serialised with the other database tests so the shared books are never used by two tests at
    /// once.
    /// </summary>
    [Collection("database")]
    public class InvoiceTests
    {
        /// <summary>
        /// Every document built here is a credit document dated 10 May; only the party and serial
        /// number vary.
        /// </summary>
        private static InvoiceHeader Header(int party, int number) =>
            new InvoiceHeader { AccountId = party, SerialNumber = number, Date = new DateOnly(2026, 5, 10), Mode = "Credit" };

        [Fact]
        public void SaleOfTwoItemsIsSavedTakesStockOutAndEditsInPlace()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            var sale = new AddSalesControl(new Panel(), () => { });
            sale.Lines.Add(Books.Line(Books.Rice, "Rice", "KG", 10, 50, 5));
            sale.Lines.Add(Books.Line(Books.Oil, "Oil", "LTR", 2, 120, 18));
            // Rice 10 × 50 at 5 % gives 500 + 25 = 525, and oil 2 × 120 at 18 % gives 240 + 43.2 =
            // 283.2, the totals checked below.
            Assert.Null(sale.Save(Header(Books.Customer, 1)));

            using (var conn = db.Open())
            {
                var m = new models();
                var saved = m.GetSalesById(conn, 1, 1);
                Assert.Equal(525m + 283.2m, saved.total_amount);
                Assert.Equal(25m + 43.2m, saved.gst_amount);
                Assert.Equal(new DateOnly(2026, 5, 10), saved.sale_date);
                Assert.Equal(2, m.GetSalesItemsBySalesId(1, 1, conn).Count);
            }
            // The sale takes its quantities out of stock: rice 100 − 10 = 90 and oil 20 − 2 = 18.
            Assert.Equal(90m, Books.Stock(db, Books.Rice));
            Assert.Equal(18m, Books.Stock(db, Books.Oil));

            // Passing id 1 opens the saved sale for editing with its lines loaded in their saved
            // order.
            var edit = new AddSalesControl(new Panel(), () => { }, 1);
            Assert.Equal(new[] { "Rice", "Oil" }, edit.Lines.Select(l => l.Name));
            edit.Lines.RemoveAt(1);
            edit.Lines[0] = Books.Line(Books.Rice, "Rice", "KG", 4, 50, 5);
            Assert.Null(edit.Save(Header(Books.Customer, 1)));
            // The edit replaces the old stock movements rather than adding to them: rice becomes
            // 100 − 4 = 96, and the removed oil line restores oil to 20.
            Assert.Equal(96m, Books.Stock(db, Books.Rice));
            Assert.Equal(20m, Books.Stock(db, Books.Oil));
            using (var conn = db.Open())
            {
                // There is still one sale, now worth 4 × 50 × 1.05 = 210, so the edit updated the
                // invoice in place.
                Assert.Single(new models().SalesListById(conn, 1));
                Assert.Equal(210m, new models().GetSalesById(conn, 1, 1).total_amount);
            }
        }

        [Fact]
        public void PurchaseOfTwoItemsBringsStockIn()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            var purchase = new AddPurchaseControl(new Panel(), () => { });
            purchase.Lines.Add(Books.Line(Books.Rice, "Rice", "KG", 50, 40, 5));
            purchase.Lines.Add(Books.Line(Books.Oil, "Oil", "LTR", 10, 100, 18));
            Assert.Null(purchase.Save(Header(Books.Supplier, 1)));
            // A purchase adds to stock: rice 100 + 50 = 150 and oil 20 + 10 = 30. Each line also
            // gets one purchase-type batch row.
            Assert.Equal(150m, Books.Stock(db, Books.Rice));
            Assert.Equal(30m, Books.Stock(db, Books.Oil));
            using var conn = db.Open();
            Assert.Equal(2, new models().GetPurchaseItemsByPurchaseId(1, 1, conn).Count);
            Assert.Equal(2, new models().BatchstockList(1, conn).Count(b => b.transtype == "Purchase" && b.trans_id == 1));
        }

        [Fact]
        public void ReturnsMoveStockBackAndServiceSaleLeavesIt()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            var salesReturn = new AddSalesReturnControl(new Panel(), () => { });
            salesReturn.Lines.Add(Books.Line(Books.Rice, "Rice", "KG", 3, 50, 5));
            var returnHeader = Header(Books.Customer, 1);
            // The reference is stored as given and read back into txtReference when the return is
            // reopened.
            returnHeader.Reference = "1";
            Assert.Null(salesReturn.Save(returnHeader));
            var purchaseReturn = new AddPurchaseReturnControl(new Panel(), () => { });
            purchaseReturn.Lines.Add(Books.Line(Books.Oil, "Oil", "LTR", 5, 100, 18));
            Assert.Null(purchaseReturn.Save(Header(Books.Supplier, 1)));
            // The sales return puts 3 rice back (100 + 3), and the purchase return takes 5 oil out
            // (20 − 5).
            Assert.Equal(103m, Books.Stock(db, Books.Rice));
            Assert.Equal(15m, Books.Stock(db, Books.Oil));

            // Services live in a table named suppliers; this first row takes id 1, the id the
            // service line uses.
            db.Execute("INSERT INTO suppliers (service_name, cost_price, Unit, gst, cess, companyid, loginid) VALUES ('Delivery', 200, 'NOS', 18, 0, 1, 1)");
            var service = new AddSaleServiceControl(new Panel(), () => { });
            service.Lines.Add(Books.Line(1, "Delivery", "NOS", 2, 200, 18));
            Assert.Null(service.Save(Header(Books.Customer, 1)));
            using var conn = db.Open();
            var m = new models();
            // Two deliveries at 200 with 18 % GST give 400 × 1.18 = 472. The return of 3 rice is
            // 150 × 1.05 = 157.5.
            Assert.Equal(472m, m.GetInvoiceById(1, 1, conn).total_amount);
            Assert.Equal("Delivery", new AddSaleServiceControl(new Panel(), () => { }, 1).Lines.Single().Name);
            Assert.Equal(157.5m, m.GetSalesReturnById(1, 1, conn).amount);
            Assert.Equal("1", Ui.Field<TextBox>(new AddSalesReturnControl(new Panel(), () => { }, 1), "txtReference").Text);
        }

        [Fact]
        public void ReopenedSaleShowsItsPartyAndSavedUnchangedKeepsItsPostings()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            var sale = new AddSalesControl(new Panel(), () => { });
            sale.Lines.Add(Books.Line(Books.Rice, "Rice", "KG", 2, 50, 5));
            Assert.Null(sale.Save(Header(Books.Customer, 1)));
            Ui.CloseMessageBoxes();
            var window = new Form();
            var edit = new AddSalesControl(new Panel(), () => { }, 1);
            window.Controls.Add(edit);
            window.Show();
            // Reopening fills the party box from the stored account, so saving unchanged keeps the
            // same customer.
            Assert.Equal(Books.Customer, Ui.Field<ComboBox>(edit, "cmbParty").SelectedValue);
            // Clicks the screen's real Save button so its own message path runs; the confirmation
            // text is then read from Ui.Messages.
            Ui.Click(edit, "Save");
            window.Close();
            Assert.Contains("Sales saved.", Ui.Messages);
            using var conn = db.Open();
            var m = new models();
            Assert.Equal(Books.Customer, m.GetSalesById(conn, 1, 1).account_id);
            // The customer still owes 2 × 50 × 1.05 = 105 and cash stays 0, so the resave neither
            // doubled the posting nor moved it to cash.
            Assert.Equal((105m, 0m), (m.FinancialList(conn, 1).Single(a => a.account_id == Books.Customer).balance, m.FinancialList(conn, 1).Single(a => a.account_name == "Cash").balance));
        }

        [Fact]
        public void InvoiceWithNoPartyOrNoLineIsRefused()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            var sale = new AddSalesControl(new Panel(), () => { });
            // An empty line list is refused first, even with a valid party. With a line present,
            // party 0 is refused, and nothing is saved in either case.
            Assert.Equal("Please add at least one item.", sale.Save(Header(Books.Customer, 1)));
            sale.Lines.Add(Books.Line(Books.Rice, "Rice", "KG", 1, 50, 5));
            Assert.Equal("Please choose the party.", sale.Save(Header(0, 1)));
            using var conn = db.Open();
            Assert.Empty(new models().SalesListById(conn, 1));
        }
    
        [Fact]
        public void OrdersAreSavedAndReopenedWithoutMovingStock()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            db.Execute("INSERT INTO suppliers (service_name, cost_price, Unit, gst, cess, companyid, loginid) VALUES ('Delivery', 200, 'NOS', 18, 0, 1, 1)");
            // Each entry pairs an order screen with a factory that reopens order 1, plus the line
            // to save on it.
            var orders = new (InvoiceControl Screen, Func<InvoiceControl> Reopen, InvoiceLine Line)[]
            {
                (new AddSalesOrderControl(new Panel(), () => { }), () => new AddSalesOrderControl(new Panel(), () => { }, 1), Books.Line(Books.Rice, "Rice", "KG", 5, 50, 5)),
                (new AddPurchaseOrderControl(new Panel(), () => { }), () => new AddPurchaseOrderControl(new Panel(), () => { }, 1), Books.Line(Books.Oil, "Oil", "LTR", 4, 100, 18)),
                (new AddServiceOrderControl(new Panel(), () => { }), () => new AddServiceOrderControl(new Panel(), () => { }, 1), Books.Line(1, "Delivery", "NOS", 1, 200, 18)),
            };
            foreach (var (screen, reopen, line) in orders)
            {
                // Each order screen refuses an empty order before its line is added.
                Assert.Equal("Please add at least one item.", screen.Save(Header(Books.Customer, 3)));
                screen.Lines.Add(line);
                Assert.Null(screen.Save(Header(Books.Customer, 3)));
                var again = reopen();
                // The reopened order holds exactly the one saved line, with the same name,
                // quantity and net amount.
                Assert.Equal((line.Name, line.Quantity, line.Netamount), (again.Lines.Single().Name, again.Lines.Single().Quantity, again.Lines.Single().Netamount));
            }
            // Orders leave stock at its starting 100 of rice and 20 of oil.
            Assert.Equal(100m, Books.Stock(db, Books.Rice));
            Assert.Equal(20m, Books.Stock(db, Books.Oil));
            // An order line above 9,99,999: 5000 deliveries at 200.
            Ui.CloseMessageBoxes();
            var itemForm = new Velnerio.returns.AddEditServiceOrderItemForm();
            itemForm.Show();
            // The saved item must carry 5000 × 200 = 1,000,000 as subtotal and 1,180,000 with 18 %
            // GST.
            Ui.Field<NumericUpDown>(itemForm, "quantity").Value = 5000;
            Ui.Click(itemForm, "Save");
            Assert.Equal((1000000m, 1180000m), (itemForm.SalesItem.subtotal, itemForm.SalesItem.Netamount));
            using var conn = db.Open();
            // The sales order keeps serial 3 as its order number text, and 5 × 50 × 1.05 = 262.5
            // as its amount.
            Assert.Equal(("3", 262.5m), (new models().GetSalesOrderById(1, 1, conn).OrderNumber, new models().GetSalesOrderById(1, 1, conn).Amount));
        }

        [Fact]
        public void SmartScreenCheckoutSavesTheCartAsASale()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            var screen = new SmartScreenControl2(new Panel(), () => { });
            var window = new Form();
            window.Controls.Add(screen);
            window.Show();
            // Checkout returns a message for an empty cart and null once the sale is saved.
            Assert.Equal("The cart is empty.", screen.Checkout());
            using (var conn = db.Open())
                foreach (var p in new models().ProductList(conn, 1)) screen.AddOne(p);
            Assert.Null(screen.Checkout());
            // A successful checkout empties the cart and saves one sale of two lines, taking one
            // rice out of stock (100 − 1 = 99).
            Assert.Empty(screen.Cart);
            window.Close();

            using var c = db.Open();
            var sale = Assert.Single(new models().SalesListById(c, 1));
            Assert.Equal(52.5m + 141.6m, sale.total_amount);
            Assert.Equal(99m, Books.Stock(db, Books.Rice));
            Assert.Equal(2, new models().GetSalesItemsBySalesId(sale.sale_id, 1, c).Count);
        }
    }
}
