/*
 * Fills the master-data forms through their private controls and saves them by clicking their Save
 * button. The tests then check what lands in the database and what other screens read from it.
 * They also cover the refusal messages for empty required fields and the QR images written for
 * signatures and item labels. Forms are shown before use so their controls and bindings exist.
 */
using Velnerio.User2;
using Velnerio.data;
using Xunit;

namespace Velnerio.Tests
{
    [Collection("database")]
    public class MastersTests
    {
        /// <summary>
        /// Shows the form so its controls are created and bound before a test reads or sets them,
        /// and returns the same instance.
        /// </summary>
        private static T Open<T>(T form) where T : Form
        {
            form.Show();
            return form;
        }

        /// <summary>
        /// Clicks the button captioned Save, then pumps messages for the full limit of 100, since
        /// the condition never holds, so that message boxes and deferred work get to run.
        /// </summary>
        private static void Save(Form form)
        {
            Ui.Click(form, "Save");
            Ui.PumpUntil(() => false, 100);
        }

        [Fact]
        public void AccountFormAddsALedgerAccountWithItsOpeningBalance()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            var form = Open(new AddEditAccountForm());
            Ui.Field<TextBox>(form, "AccountName1").Text = "Office Rent";
            Ui.Field<ComboBox>(form, "AccountType").SelectedItem = "Expenses Indirect";
            Ui.Field<NumericUpDown>(form, "Balance").Value = 2500;
            Save(form);
            using var conn = db.Open();
            var account = new models().getAccountByNameAndCompany("Office Rent", conn, 1);
            // The balance typed into the form is stored as the account's balance.
            Assert.Equal(("Expenses Indirect", 2500m), (account.account_type, account.balance));
        }

        [Fact]
        public void ProductFormAddsAndEditsAProductThatTheSalesItemFormLists()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            var form = Open(new AddEditProductForm());
            Ui.Field<TextBox>(form, "txtName").Text = "Sugar";
            Ui.Field<TextBox>(form, "txtHsn").Text = "1701";
            Ui.Field<ComboBox>(form, "cmbUnit").Text = "KG";
            Ui.Field<TextBox>(form, "txtSale").Text = "45";
            Ui.Field<TextBox>(form, "txtGst").Text = "5";
            Ui.Field<TextBox>(form, "txtStock").Text = "30";
            Save(form);
            // Id 3 is the product just added, after the two seeded products counted in the
            // empty-fields test.
            var edit = Open(new AddEditProductForm(3));
            Assert.Equal("Sugar", Ui.Field<TextBox>(edit, "txtName").Text);
            Ui.Field<TextBox>(edit, "txtSale").Text = "48";
            Save(edit);

            using var conn = db.Open();
            var sugar = new models().getProductById(3, conn, 1);
            // Only the sale price was edited, so the HSN code, unit, GST and stock must survive
            // the edit unchanged.
            Assert.Equal(("1701", "KG", 48m, 5m, 30m), (sugar.sku, sugar.Unit, sugar.sale_price, sugar.GST, sugar.stock));
            var itemForm = new Velnerio.Sales.AddEditSalesItemForm();
            itemForm.Show();
            var search = Ui.Field<TextBox>(itemForm, "search");
            // Typing a partial name filters the item form's product list, which must still include
            // the new product.
            search.Text = "Sug";
            Assert.Contains(Ui.Field<List<product>>(itemForm, "productList"), p => p.product_name == "Sugar");
            itemForm.Close();
        }

        [Fact]
        public void CategoryServiceUnitAndPartyDetailsAreSaved()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            var category = Open(new AddEditCategoryForm());
            Ui.Field<TextBox>(category, "txtName").Text = "Grains";
            Ui.Field<TextBox>(category, "txtPercentage").Text = "5";
            Save(category);
            var unit = Open(new AddEditUnitsForm(null));
            Ui.Field<TextBox>(unit, "txtproName").Text = "bag";
            Save(unit);
            var service = Open(new AddEditServiceForm());
            Ui.Field<TextBox>(service, "txtName").Text = "Delivery";
            Ui.Field<TextBox>(service, "txtPrice").Text = "250";
            Ui.Field<TextBox>(service, "txtGst").Text = "18";
            Save(service);
            // Plumbing is inserted after Delivery, so Delivery is supplier id 1 below, and
            // Plumbing's price of 500 keeps it out of the search for 250.
            db.Execute("INSERT INTO suppliers (service_name, cost_price, Unit, gst, cess, companyid, loginid) VALUES ('Plumbing', 500, 'NOS', 18, 0, 1, 1)");
            var services = new ServiceControl();
            // The service list filters on the typed text, and only Delivery's price matches 250.
            Ui.Field<TextBox>(services, "textsearch").Text = "250";
            Assert.Equal("Delivery", ((System.Data.DataTable)Ui.Field<DataGridView>(services, "dgvProducts").DataSource).DefaultView.Cast<System.Data.DataRowView>().Single()["service_name"]);
            var details = Open(new AddEditAcctDetailsForm());
            Ui.Field<ComboBox>(details, "cmbAccount").SelectedValue = Books.Customer;
            Ui.Field<TextBox>(details, "txtGst").Text = "29aaacr5055k1z3";
            Ui.Field<TextBox>(details, "txtState").Text = "Karnataka";
            Ui.Field<TextBox>(details, "txtStateCode").Text = "29";
            Save(details);

            using var conn = db.Open();
            var m = new models();
            Assert.Equal((250m, 18m), (m.GetSupplierById(1, 1, conn).cost_price, m.GetSupplierById(1, 1, conn).gst));
            var party = m.GetAccountDetailsById(Books.Customer, 1, conn);
            // The GSTIN is stored upper-cased, and saving details for the customer records its
            // account type.
            Assert.Equal(("29AAACR5055K1Z3", "Sundry Debtors(customers)"), (party.gst_no, party.account_type));
            using var cmd = new System.Data.SQLite.SQLiteCommand("SELECT (SELECT tax_name || tax_percentage FROM taxsettings) || '/' || (SELECT name FROM units)", conn);
            // The category is stored in taxsettings and the unit in units. The unit name is
            // upper-cased, so bag becomes BAG and the result is Grains5/BAG.
            Assert.Equal("Grains5/BAG", cmd.ExecuteScalar());
        }

        [Fact]
        public void UnitConversionIsWhatTheStockReportReads()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            db.Execute("INSERT INTO units (name, description, companyid) VALUES ('KG', '-', 1), ('BAG', '-', 1)");
            var form = Open(new AddEditUnitConverForm());
            Ui.Field<ComboBox>(form, "typeSpinner").SelectedItem = "Product";
            Ui.Field<ComboBox>(form, "productserviceSpinner").SelectedValue = Books.Rice;
            Ui.Field<ComboBox>(form, "convertedunitSpinner").SelectedValue = "BAG";
            Ui.Field<NumericUpDown>(form, "conversionfactor").Value = 25;
            Save(form);
            using var conn = db.Open();
            // The base unit is not set on the form; the expected KG is Rice's own unit.
            var conversion = Assert.Single(new models().UnitConversionList(conn, 1));
            Assert.Equal(("KG", "BAG", 25m, Books.Rice), (conversion.BaseUnit, conversion.ConvertedUnit, conversion.ConversionFactor, conversion.Productid));
        }

        [Fact]
        public void EmptyRequiredFieldsAreRefusedWithTheirMessage()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            Ui.CloseMessageBoxes();
            Save(Open(new AddEditProductForm()));
            Save(Open(new AddEditAccountForm()));
            Save(Open(new AddEditCompanyForm()));
            Ui.PumpUntil(() => Ui.Messages.Count >= 3);
            // One refusal message is expected per form, in the order the three forms were saved.
            Assert.Equal(new[] { "Product name and unit are required.", "Account Name  is required.", "Please fill in company name, owner name, state and state code." }, Ui.Messages);
            using var conn = db.Open();
            // The refused product form adds nothing, so the count stays at the two seeded
            // products.
            Assert.Equal(2, new models().ProductList(conn, 1).Count);
            foreach (var open in Application.OpenForms.Cast<Form>().ToList()) open.Close();
        }
    
        [Fact]
        public void SignatureScreenWritesTheQrCodeWhereTheReportsReadIt()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            string path = models.GetQRcodePath(1);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            var screen = new AddSignatureControl();
            // GenerateBarcode is private, so it is reached by reflection. It writes the QR image
            // of the given text to the path that the reports read.
            typeof(AddSignatureControl).GetMethod("GenerateBarcode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(screen, new object[] { "upi://pay?pa=asha@upi&pn=Asha Traders", path });
            Assert.Equal("upi://pay?pa=asha@upi&pn=Asha Traders", screen.ReadBarcode2(path));
            // A new signature screen is expected to load the image from that path when it is
            // constructed.
            Assert.NotNull(Ui.Field<PictureBox>(new AddSignatureControl(), "picQRCode").Image);
            System.IO.File.Delete(path);
        }
    
        [Fact]
        public void ItemQrCodeHoldsTheServicesCodeAndName()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            db.Execute("INSERT INTO suppliers (service_name, HSNcode, cost_price, Unit, gst, cess, companyid, loginid) VALUES ('Delivery', '9965', 250, 'NOS', 18, 0, 1, 1)");
            var qr = new Velnerio.Sales.ItemQrCodeControl(1);
            string png = System.IO.Path.GetTempFileName() + ".png";
            // The item's QR payload is its HSN code and name joined by a bar. The image is saved
            // to a PNG so the signature screen's reader can decode it.
            Ui.Field<PictureBox>(qr, "picBarcode").Image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            Assert.Equal("9965|Delivery", new AddSignatureControl().ReadBarcode2(png));
            // Download: the label sheet as a PDF with the code and its QR image.
            Ui.CloseMessageBoxes();
            // The export writes to the path set here, which the test then opens.
            Ui.SaveAs = System.IO.Path.GetTempFileName() + ".pdf";
            string pdfPath = Ui.SaveAs;
            Ui.Field<Button>(qr, "btnGenerate").PerformClick();
            using var pdf = UglyToad.PdfPig.PdfDocument.Open(pdfPath);
            // PdfPig returns page text with no separators between text runs, which is why the
            // expected string runs together.
            Assert.Contains("9965|DeliveryPrice ₹250.00/ per NOS", pdf.GetPage(1).Text);
            Assert.NotEmpty(pdf.GetPage(1).GetImages());
        }
    }
}
