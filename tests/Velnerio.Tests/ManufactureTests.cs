/*
 * Drives the manufacture screen through its private fields and its Add button. It then checks
 * stock, the saved process and its cost, the reloaded process, the central excise return, and the
 * refusal when no product is chosen. Each screen is shown in a form first so its controls exist
 * before fields are set.
 */
using Velnerio.data;
using Velnerio.manufacture3;
using Xunit;

namespace Velnerio.Tests
{
    [Collection("database")]
    public class ManufactureTests
    {
        /// <summary>
        /// A null id opens a blank screen, and a process id opens that saved process, as the reload
        /// check with id 1 relies on.
        /// </summary>
        private static AddManuControl Screen(int? id = null)
        {
            var screen = new AddManuControl(new Panel(), () => { }, id);
            var window = new Form();
            window.Controls.Add(screen);
            window.Show();
            return screen;
        }

        [Fact]
        public void ProcessOfTwoRawMaterialsMovesStockAndItsExciseLineReachesTheReturn()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            db.Execute("INSERT INTO product (product_name, sku, cost_price, sale_price, stock, Unit, GST, companyid, loginid) VALUES ('Rice Bran Oil', '1515', 0, 180, 0, 'LTR', 5, 1, 1)");
            Ui.CloseMessageBoxes();
            var screen = Screen();
            var raws = Ui.Field<List<ManufacturingRawMaterial>>(screen, "manuitems");
            raws.Add(new ManufacturingRawMaterial { PurchaseItemId = Books.Rice, QuantityUsed = 20, Cost = 40, total = 800, Unit = "KG" });
            raws.Add(new ManufacturingRawMaterial { PurchaseItemId = Books.Oil, QuantityUsed = 2, Cost = 100, total = 200, Unit = "LTR" });
            Ui.Field<List<ManufacturingExpense>>(screen, "manuexpense").Add(new ManufacturingExpense { ExpenseAccount = 11, Amount = 150 });
            Ui.Field<List<ManufacturingCentralExcise>>(screen, "manuexcise").Add(new ManufacturingCentralExcise { product_id = 3, quantity = 10, Unit = "LTR", BEDRate = 12, BEDAmount = 120, NCCRRate = 1, NCCRAmount = 10 });
            Ui.Field<ComboBox>(screen, "productname").SelectedValue = 3;
            Ui.Field<NumericUpDown>(screen, "quantityproduced").Value = 10;
            Ui.Field<TextBox>(screen, "batchno").Text = "RB-1";
            Ui.Field<Button>(screen, "btnAdd").PerformClick();
            // The outcome is reported in a message box, so the message pump runs until one is
            // captured.
            Ui.PumpUntil(() => Ui.Messages.Count > 0);
            Assert.Equal("Manufacture added successfully.", Ui.Messages.Last());

            // Raw materials leave stock (Rice 100 − 20 = 80, Oil 20 − 2 = 18), and the made
            // product, inserted with zero stock, gains the 10 produced.
            Assert.Equal(80m, Books.Stock(db, Books.Rice));
            Assert.Equal(18m, Books.Stock(db, Books.Oil));
            Assert.Equal(10m, Books.Stock(db, 3));
            using (var conn = db.Open())
            {
                var m = new models();
                // TotalCost of 1280 is raw materials 800 + 200, plus the 150 expense, plus excise
                // BED 120 and NCCR 10.
                Assert.Equal(("RB-1", 1280m), (Assert.Single(m.ManufactureList(1, conn)).batchno, m.ManufactureList(1, conn)[0].TotalCost));
                Assert.Equal(2, m.ManufactureItemsList(1, conn).Count);
            }
            Assert.Equal(2, Ui.Field<List<ManufacturingRawMaterial>>(Screen(1), "manuitems").Count);
            // The excise return is queried for today only, so the process saved above is expected
            // to carry today's date.
            var excise = Assert.Single(new CentralExciseControl(new Panel()).ExciseLines(DateOnly.FromDateTime(DateTime.Today), DateOnly.FromDateTime(DateTime.Today)));
            Assert.Equal(("Rice Bran Oil", 120m, 10m), (excise.item, excise.BEDAmount, excise.NCCRAmount));

            Ui.Messages.Clear();
            var empty = Screen();
            Ui.Field<NumericUpDown>(empty, "quantityproduced").Value = 5;
            // Clearing the selection leaves no product, which the screen must refuse with the
            // message checked below.
            Ui.Field<ComboBox>(empty, "productname").SelectedIndex = -1;
            Ui.Field<Button>(empty, "btnAdd").PerformClick();
            Ui.PumpUntil(() => Ui.Messages.Count > 0);
            Assert.Equal("Kindly Select Product Item", Ui.Messages.Single());
            foreach (var open in Application.OpenForms.Cast<Form>().ToList()) open.Close();
        }
    }
}
