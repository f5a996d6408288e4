/*
 * Edits one `product` row for the session company. The constructor fills the unit and category
 * lists from `units` and `taxsettings`. With an id, it then loads the product through
 * models.getProductById and shows its values. Save runs from FieldsForm's Save button: it checks
 * the numeric fields, then inserts or updates the row with the parsed values.
 */
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using Velnerio.Services;

namespace Velnerio
{
    // Adds and edits a product (a row of `product`): the fields that the item forms, stock and GST reports read.
    public class AddEditProductForm : FieldsForm
    {
        /// <summary>
        /// Null while adding. It selects INSERT or UPDATE in Save.
        /// </summary>
        private readonly int? productId;
        private readonly TextBox txtName, txtHsn, txtDescription, txtCost, txtSale, txtDiscount, txtGst, txtCess, txtStock, txtReorder;
        private readonly ComboBox cmbUnit, cmbCategory;

        public AddEditProductForm() : this(null) { }

        public AddEditProductForm(int? id) : base(id == null ? "Add Product" : "Edit Product")
        {
            productId = id;
            txtName = AddText("Product Name *");
            txtHsn = AddText("HSN Code");
            txtDescription = AddText("Description");
            // DropDown style lets the user type a value not in the list. Save stores the combo's
            // Text, so a category need not be one of the loaded tax names.
            cmbCategory = AddField("Category", new ComboBox { DropDownStyle = ComboBoxStyle.DropDown });
            // Also free-typed. Only an empty unit is refused.
            cmbUnit = AddField("Unit *", new ComboBox { DropDownStyle = ComboBoxStyle.DropDown });
            txtCost = AddText("Cost Price", "0");
            txtSale = AddText("Sale Price", "0");
            txtDiscount = AddText("Discount %", "0");
            txtGst = AddText("GST %", "0");
            txtCess = AddText("Cess %", "0");
            txtStock = AddText("Opening Stock", "0");
            txtReorder = AddText("Reorder Level", "0");
            AddButtons();

            using (var conn = DbHelper.GetConnection())
            {
                // Each pair is one combo and the query whose first column fills it, both filtered
                // to the session company.
                foreach (var (combo, sql) in new[] { (cmbUnit, "SELECT name FROM units WHERE companyid = @comp"), (cmbCategory, "SELECT tax_name FROM taxsettings WHERE companyid = @comp") })
                {
                    var cmd = new SQLiteCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read()) combo.Items.Add(reader[0].ToString());
                }
                // Reads with CompanyID, falling back to company 1 when the session has none.
                var p = id == null ? null : new models().getProductById(id.Value, conn, CompanyID ?? 1);
                // A new product, or a missing row, keeps the "0" defaults. Returning here also
                // disposes the connection.
                if (p == null) return;
                txtName.Text = p.product_name; txtHsn.Text = p.sku; txtDescription.Text = p.description; cmbCategory.Text = p.Categories; cmbUnit.Text = p.Unit;
                txtCost.Text = p.cost_price.ToString(); txtSale.Text = p.sale_price.ToString(); txtDiscount.Text = p.discount.ToString();
                txtGst.Text = p.GST.ToString(); txtCess.Text = p.cess.ToString(); txtStock.Text = p.stock.ToString(); txtReorder.Text = p.redl.ToString();
            }
        }

        protected override string Save()
        {
            if (string.IsNullOrWhiteSpace(txtName.Text) || string.IsNullOrWhiteSpace(cmbUnit.Text))
                return "Product name and unit are required.";
            // Discount and reorder level must parse as whole numbers, so "2.5" is refused for
            // them. The other five fields accept decimals. The parsed ints are reused as
            // parameters below.
            if (!IsDecimal(txtCost, txtSale, txtGst, txtCess, txtStock) || !int.TryParse(txtDiscount.Text, out int discount) || !int.TryParse(txtReorder.Text, out int reorder))
                return "Prices, GST %, cess % and stock must be numbers; discount % and reorder level whole numbers.";
            using (var conn = DbHelper.GetConnection())
            {
                string sql = productId == null
                    ? @"INSERT INTO product (product_name, sku, description, cost_price, sale_price, discount, stock, Unit, Categories, GST, cess, redl, companyid, loginid)
                        VALUES (@name, @sku, @desc, @cost, @sale, @disc, @stock, @unit, @cat, @gst, @cess, @redl, @comp, @login)"
                    : @"UPDATE product SET product_name = @name, sku = @sku, description = @desc, cost_price = @cost, sale_price = @sale, discount = @disc,
                        stock = @stock, Unit = @unit, Categories = @cat, GST = @gst, cess = @cess, redl = @redl WHERE product_id = @id AND companyid = @comp";
                // On edit, the typed Opening Stock is written straight into the stock column,
                // which InvoiceControl.MoveStock also adjusts. The UPDATE leaves companyid and
                // loginid as stored; @login is only used by the INSERT.
                DbHelper.Execute(conn, sql, ("@id", productId), ("@name", txtName.Text.Trim()), ("@sku", txtHsn.Text.Trim()), ("@desc", txtDescription.Text.Trim()),
                    ("@cost", decimal.Parse(txtCost.Text)), ("@sale", decimal.Parse(txtSale.Text)), ("@disc", discount), ("@stock", decimal.Parse(txtStock.Text)),
                    ("@unit", cmbUnit.Text.Trim()), ("@cat", cmbCategory.Text.Trim()), ("@gst", decimal.Parse(txtGst.Text)), ("@cess", decimal.Parse(txtCess.Text)),
                    ("@redl", reorder), ("@comp", CompanyID), ("@login", LoginID));
            }
            return null;
        }
    }
}
