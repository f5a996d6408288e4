/*
 * A modal WinForms dialog that picks one product for a manufacturing raw-material line and returns
 * it as a ManufacturingRawMaterial in RawItem. It reads products and unit conversions for the
 * session company from the SQLite database and lists the product's base unit plus its converted
 * units. Whenever the product, unit, quantity or cost changes, it recomputes the subtotal as cost
 * times quantity converted to base units. When the owner's AllowNegative setting is "NO", it also
 * checks the quantity against stock. The flag isFormLoaded and the constructor's order of steps
 * keep an edited item's saved values from being overwritten while the lists are bound.
 */
using System;
using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.data;
using System.Collections.Generic;
using System.Drawing;

namespace Velnerio.manufacture3
{
    /// <summary>
    /// Callers open this form as a dialog and read RawItem only when DialogResult is OK; passing an
    /// existing item opens it in edit mode with that item's values preloaded.
    /// </summary>
    public class AddEditManuItemsForm : Form
    {
        public string BillType { get; set; }
        /// <summary>
        /// Stays null until Save succeeds; then it holds a new object built from the current field
        /// values, not the item passed to the constructor.
        /// </summary>
        public ManufacturingRawMaterial RawItem { get; private set; }

        /// <summary>
        /// rawitemId and CompanyID hold nullable ids; CompanyID and LoginID are copied from
        /// SessionData in InitializeUI, and lookups through models fall back to company 1 when
        /// CompanyID is null.
        /// </summary>
        private int? rawitemId;
        private int? CompanyID;
        private int? LoginID;
        private TextBox search;
        private ComboBox Product;
        private ComboBox Unit;
        private NumericUpDown quantity;
        private NumericUpDown numCostPrice;

        private NumericUpDown subtotal;

        private TextBox Detail;

        private TextBox batchno;
        private TextBox slotno;
        private DateTimePicker mfgdate;
        private DateTimePicker expirydate;
        /// <summary>
        /// Replaced on every full load and every search, so it always matches what the Product
        /// combo box is bound to.
        /// </summary>
        private List<product> productList;
        private List<unitconversions> unitconversionList;
        /// <summary>
        /// The product's own Unit column; CalculateAllFields treats any other selected unit as one
        /// needing a conversion factor.
        /// </summary>
        private string BasicUnit;
        /// <summary>
        /// Zero means no product has been chosen yet, and Save refuses to continue in that case.
        /// </summary>
        private int SelectedProID;
        private decimal costpriceadjusted;
        private bool isDiscountPercentChangedByUser = false;
        private bool isProgrammaticChange = false;
        /// <summary>
        /// Stays false until Load has bound the product list, so the selection events fired by
        /// binding cannot reset units, cost and quantity too early.
        /// </summary>
        private bool isFormLoaded = false;
        private List<string> Unitnames;
        /// <summary>
        /// The item being edited, or null when adding; LoadProductData uses it to reselect the
        /// saved product.
        /// </summary>
        private ManufacturingRawMaterial loadingitem;
        private Button btnSave;
        private Button close;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Edit mode fills the controls in a fixed order: units first so the saved unit can be
        /// selected, then quantity and cost, which each fire recalculation, and the saved total
        /// last so it is what the form shows.
        /// </summary>
        public AddEditManuItemsForm(ManufacturingRawMaterial salesItem = null)
        {
            InitializeComponent();
            InitializeUI(salesItem);

            loadingitem = salesItem;
            if (salesItem != null)
            {
                SelectedProID = salesItem.PurchaseItemId;
                // Binds the unit list for the saved product before Unit.SelectedItem is set,
                // because an item not in the bound list cannot be selected.
                loadunit(salesItem.PurchaseItemId,salesItem.Unit);
                quantity.Value = salesItem.QuantityUsed;
                Unit.SelectedItem = salesItem.Unit;
                numCostPrice.Value = salesItem.Cost;
                subtotal.Value = salesItem.total;
            }
        }

        /// <summary>
        /// Builds the whole layout in code on top of InitializeComponent's defaults, so the title
        /// and 850 by 720 size set here take effect, and wires all events before Load runs.
        /// </summary>
        private void InitializeUI(ManufacturingRawMaterial salesItem = null)
        {
            this.Text = salesItem == null ? "Add RawMaterial Item" : "Edit RawMaterial Item";
            this.Width = 850;
            this.Height = 720;

            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;

            var titleLabel = new Label()
            {
                Text = "RawMaterial Item Entry",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Height = 50,
                Dock = DockStyle.Top,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.LightSteelBlue,
                
            };
            this.Controls.Add(titleLabel);

            var scrollPanel = new Panel()
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                Padding = new Padding(20)
            };
            this.Controls.Add(scrollPanel);
            // Moving the Fill panel to child index 0 makes it dock last, so the top title label
            // keeps its 50 pixels and the panel takes the rest.
            this.Controls.SetChildIndex(scrollPanel, 0);

            var table = new TableLayoutPanel()
            {
                ColumnCount = 2,
                AutoSize = true,
                Dock = DockStyle.Top,
                Padding = new Padding(10)
            };
            // Labels take 30 percent of the width and input controls 70 percent; AddField adds a
            // label then its control, so each call fills one row of the two-column table.
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70));
            scrollPanel.Controls.Add(table);

            // Form fields
            void AddField(string labelText, Control control)
            {
                var label = new Label()
                {
                    Text = labelText,
                    AutoSize = true,
                    Anchor = AnchorStyles.Right,
                    TextAlign = ContentAlignment.MiddleRight,
                    Margin = new Padding(5),
                    Font = new Font("Segoe UI", 9, FontStyle.Bold),
                    ForeColor = Color.FromArgb(33, 37, 41)
                };
                control.Margin = new Padding(5);
                control.Width = 250;
                table.Controls.Add(label);
                table.Controls.Add(control);
            }

            search = new TextBox();
            AddField("🔍 Search", search);

            // DropDownList lets the user pick only from the bound products, so SelectedItem is
            // always a product or null.
            Product = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            AddField("Product Name", Product);

            var lblUnit = new Label() { Text = "Unit", Top = 100, Left = 20 };

            Unit = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            AddField("Unit", Unit);

            // Quantity takes whole numbers only; its value is in the selected unit, not the base
            // unit.
            quantity = new NumericUpDown { DecimalPlaces = 0, Maximum = 1000000 };
            AddField("Quantity", quantity);

            numCostPrice = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            AddField("Cost Price", numCostPrice);


            subtotal = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            AddField("Subtotal", subtotal);



         
            btnSave = new Button()
            {
                Text = "Save",
                Width = 100,
                Height = 35,
                BackColor = Color.ForestGreen,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Regular)
            };
            btnSave.FlatAppearance.BorderSize = 0;
            btnSave.FlatAppearance.MouseOverBackColor = Color.SeaGreen;

            close = new Button()
            {
                Text = "Close",
                Width = 100,
                Height = 35,
                BackColor = Color.Firebrick,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Regular)
            };
            close.FlatAppearance.BorderSize = 0;
            close.FlatAppearance.MouseOverBackColor = Color.IndianRed;

            var buttonPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Margin = new Padding(10)
            };
            buttonPanel.Controls.Add(btnSave);
            buttonPanel.Controls.Add(close);
            // The blank label fills the left cell so the buttons land in the right-hand column
            // under the inputs.
            table.Controls.Add(new Label()); // empty cell
            table.Controls.Add(buttonPanel);

            // Events
            search.TextChanged += (s, e) =>
            {
                productList = new List<product>();
                string DBpath = models.GetDBpath();

                using (SQLiteConnection conn = new SQLiteConnection($"Data Source={DBpath}"))
                {
                    conn.Open();
                    var cmd = new SQLiteCommand("SELECT * FROM product WHERE companyid = @comp AND product_name LIKE @search ORDER BY product_name ASC", conn);
                    // The wildcards are added around the parameter value, so the text is matched
                    // as a substring and is never spliced into the SQL.
                    cmd.Parameters.AddWithValue("@search", "%" + search.Text + "%");
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            productList.Add(new product
                            {
                                product_name = reader["product_name"].ToString(),
                                sku = reader["sku"].ToString(),
                                description = reader["description"].ToString(),
                                cost_price = Convert.ToDecimal(reader["cost_price"]),
                                sale_price = Convert.ToDecimal(reader["sale_price"]),
                                discount = Convert.ToInt32(reader["discount"]),
                                stock = Convert.ToDecimal(reader["stock"]),
                                Unit = reader["Unit"].ToString(),
                                Categories = reader["Categories"].ToString(),
                                GST = Convert.ToDecimal(reader["GST"]),
                                cess = Convert.ToDecimal(reader["cess"]),
                                redl = Convert.ToInt32(reader["redl"]),
                                product_id = Convert.ToInt32(reader["product_id"]),
                                companyid = Convert.ToInt32(reader["companyid"]),
                                loginid = Convert.ToInt32(reader["loginid"]),
                            });
                        }
                    }
                }
                Product.DisplayMember = "display";
                Product.ValueMember = "product_id";
                Product.DataSource = productList;
            };
            Product.SelectedIndexChanged += ProductItem_SelectedIndexChanged;
            btnSave.Click += BtnSave_Click;

            close.Click += Close_Click;



            // The subtotal is only ever computed by CalculateAllFields, so the user cannot edit
            // it.
            subtotal.Enabled = false;

            // Hooking the inner edit box of each NumericUpDown, when it is a TextBox, makes
            // recalculation follow typing immediately rather than waiting for the control to
            // commit its Value.
            if (numCostPrice.Controls[1] is TextBox costTextBox)
            {
                costTextBox.TextChanged += CostpriceTextBox_TextChanged;
            }
            if (quantity.Controls[1] is TextBox quantityTextBox)
            {
                quantityTextBox.TextChanged += QuantityTextBox_TextChanged;
            }

            Unit.SelectedIndexChanged += Unit_SelectedIndexChanged;

            this.Load += AddEditManuItemsForm_Load;
        }

        /// <summary>
        /// Loads the products only once the form is shown. For a new item it then runs the
        /// selection handler by hand, because binding happened while isFormLoaded was false and
        /// left the units and cost unset. For an edited item it skips that call, so the values set
        /// in the constructor are kept.
        /// </summary>
        private void AddEditManuItemsForm_Load(object sender, EventArgs e)
        {
            LoadProductData();
            isFormLoaded = true;
            if (loadingitem == null)
            {
                ProductItem_SelectedIndexChanged(Product, EventArgs.Empty);
            }
        }
        private void Close_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The button is disabled first so a double click cannot run Save twice; it is enabled
        /// again only on the validation failure path, since success closes the form.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            btnSave.Enabled = false;
            if (SelectedProID == 0)
            {
                MessageBox.Show("Add Item");
                btnSave.Enabled = true;
                return;
            }

            RawItem = new ManufacturingRawMaterial
            {
                PurchaseItemId=SelectedProID,
                QuantityUsed = quantity.Value,
                Cost = numCostPrice.Value,
                total = subtotal.Value,
                companyid = SessionData.SelectedCompanyId,
                loginid = SessionData.SelectedLoginId,
                Unit= Unit.Text,
                ProductName=Getproductname(SelectedProID)

            };

            DialogResult = DialogResult.OK;
            Close();
        }

        private void Unit_SelectedIndexChanged(object sender, EventArgs e)
        {
            CalculateAllFields();
        }
        /// <summary>
        /// Runs only when the owner setting AllowNegative is "NO". It converts the entered quantity
        /// to base units when the selected unit matches the mapping's ConvertedUnit and compares it
        /// with stock. Example: stock 50, unit with factor 12, entry 5 gives 60, which is over
        /// stock, so the quantity becomes floor(50 / 12) = 4. That assignment fires this handler
        /// again; 48 passes the check and that nested run recalculates, which is why this run
        /// returns early.
        /// </summary>
        private void QuantityTextBox_TextChanged(object sender, EventArgs e)
        {
            models m = new models();
            string DBpath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection($"Data Source={DBpath}"))
            {
                conn.Open();
                // Opens one connection and reuses it for the owner, product and mapping lookups in
                // this check.
                var owner = m.GetOwnerInformation(CompanyID ?? 1, conn);
                if (owner.AllowNegative == "NO")
                {
                    decimal stock = 0;
                    string selectedUnit = Unit.SelectedItem as string;
                    decimal enteredqua = 0;

                    var productobj = m.getProductById(SelectedProID, conn, CompanyID ?? 1);
                    if (productobj != null)
                    {

                        stock = productobj.stock;
                        enteredqua = quantity.Value;
                        var con = m.getmapping(selectedUnit, SelectedProID, "Product", conn, CompanyID ?? 1);
                        if (con != null && selectedUnit == con.ConvertedUnit)
                        {
                            enteredqua = enteredqua * con.ConversionFactor;
                        }

                        if (stock-enteredqua < 0)
                        {
                            MessageBox.Show("In Sufficient Stock");
                            quantity.Value = (con != null && selectedUnit == con.ConvertedUnit) ? Math.Floor(stock / con.ConversionFactor) : stock;
                            return;
                        }
                    }

                }
            }
                // Reached when negatives are allowed, when the product is not found, or when stock
                // covers the quantity.
                CalculateAllFields();
        }

        private void CostpriceTextBox_TextChanged(object sender, EventArgs e)
        {
            CalculateAllFields();
        }

        /// <summary>
        /// Binding the DataSource fires the selection event, which is ignored here because Load
        /// sets isFormLoaded only after this method returns. Reselecting the edited item's product
        /// by value is likewise ignored, so its saved unit and cost survive.
        /// </summary>
        private void LoadProductData()
        {
            productList = new List<product>();
            string DBpath = models.GetDBpath();

            using (SQLiteConnection conn = new SQLiteConnection($"Data Source={DBpath}"))
            {
                conn.Open();
                var cmd = new SQLiteCommand("SELECT  * FROM product WHERE companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        productList.Add(new product
                        {
                            product_name = reader["product_name"].ToString(),
                            sku = reader["sku"].ToString(),
                            description = reader["description"].ToString(),
                            cost_price = Convert.ToDecimal(reader["cost_price"]),
                            sale_price = Convert.ToDecimal(reader["sale_price"]),
                            discount = Convert.ToInt32(reader["discount"]),
                            stock = Convert.ToDecimal(reader["stock"]),
                            Unit = reader["Unit"].ToString(),
                            Categories = reader["Categories"].ToString(),
                            GST = Convert.ToDecimal(reader["GST"]),
                            cess = Convert.ToDecimal(reader["cess"]),
                            redl = Convert.ToInt32(reader["redl"]),
                            product_id = Convert.ToInt32(reader["product_id"]),
                            companyid = Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"]),
                        });
                    }
                }
            }
            Product.DisplayMember = "display";
            Product.ValueMember = "product_id";
            Product.DataSource = productList;
            if (loadingitem != null)
                Product.SelectedValue = loadingitem.PurchaseItemId;
        }

        /// <summary>
        /// Returns every conversion row for the product whose BaseUnit equals the given unit,
        /// filtered by type and company; an empty list means the product has only its base unit. It
        /// also replaces the unitconversionList field with the result.
        /// </summary>
        private List<unitconversions> getUnitConversionsByProductId(int productid, string basicunit, string type)
        {
            unitconversionList = new List<unitconversions>();
            string DBpath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection($"Data Source={DBpath}"))
            {
                conn.Open();
                var cmd = new SQLiteCommand("SELECT * FROM unitconversions WHERE Productid = @productId and BaseUnit=@baseUnit and type=@type and companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@productId", productid);
                cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                cmd.Parameters.AddWithValue("@type", type);
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        unitconversionList.Add(new unitconversions
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            BaseUnit = reader["BaseUnit"].ToString(),
                            ConvertedUnit = reader["ConvertedUnit"].ToString(),
                            ConversionFactor = Convert.ToDecimal(reader["ConversionFactor"]),
                            Productid = Convert.ToInt32(reader["Productid"]),
                            type = reader["type"].ToString(),
                            companyid = Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"]),
                        });
                    }
                }
            }
            return unitconversionList;
        }

        /// <summary>
        /// Returns the single conversion from the base unit to the given unit, or null when no such
        /// row exists; callers then treat the factor as 1.
        /// </summary>
        private unitconversions getConversionFactorByProductAndUnit(int productid, string basicunit, string convertedunit, string type)
        {
            unitconversions conversion = null;
            string DBpath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection($"Data Source={DBpath}"))
            {
                conn.Open();
                var cmd = new SQLiteCommand("SELECT * FROM unitconversions WHERE Productid = @productId AND BaseUnit = @baseUnit AND ConvertedUnit = @convertedUnit AND companyid = @comp AND type = @type LIMIT 1", conn);
                cmd.Parameters.AddWithValue("@productId", productid);
                cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                cmd.Parameters.AddWithValue("@convertedUnit", convertedunit);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@type", type);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        conversion = new unitconversions
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            BaseUnit = reader["BaseUnit"].ToString(),
                            ConvertedUnit = reader["ConvertedUnit"].ToString(),
                            ConversionFactor = Convert.ToDecimal(reader["ConversionFactor"]),
                            Productid = Convert.ToInt32(reader["Productid"]),
                            type = reader["type"].ToString(),
                            companyid = Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"]),
                        };
                    }
                }
            }
            return conversion;
        }
        /// <summary>
        /// Returns an empty string when no product with that id exists for the company.
        /// </summary>
        private string getBaseUnitById(int productid)
        {
            string bunit = "";
            string DBpath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection($"Data Source={DBpath}"))
            {
                conn.Open();
                var cmd = new SQLiteCommand("SELECT  Unit  FROM product WHERE product_id=@proid and companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@proid", productid);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        bunit = reader["Unit"].ToString();
                    }
                }
            }
            return bunit;
        }

        /// <summary>
        /// Builds the unit list with the base unit first, then each converted unit, and binds it to
        /// the Unit combo box; binding fires Unit's selection event and so a recalculation.
        /// </summary>
        private void loadunit(int productid,string unit)
        {
            List<unitconversions> conversions = new List<unitconversions>();
            Unitnames = new List<string>();

            string baseunit = getBaseUnitById(productid);
            BasicUnit = baseunit;
            conversions = getUnitConversionsByProductId(productid, baseunit, "Product");
            Unitnames.Add(baseunit);
            if (conversions.Count > 0)
            {
                foreach (var conversion in conversions)
                {
                    Unitnames.Add(conversion.ConvertedUnit);
                }       
            }
            Unit.DataSource = Unitnames;
        }

        /// <summary>
        /// Ignored until Load finishes. Otherwise it rebuilds the unit list for the chosen product,
        /// records its id and base unit, and takes its stored cost price. It then resets quantity
        /// to 1, which runs the stock check before the final recalculation. With no product
        /// selected nothing changes.
        /// </summary>
        private void ProductItem_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!isFormLoaded)
                return;
            List<unitconversions> conversions = new List<unitconversions>();
            Unitnames = new List<string>();
           if (Product.SelectedItem is product product)
            {
                string baseunit = getBaseUnitById(product.product_id);
                conversions = getUnitConversionsByProductId(product.product_id, product.Unit, "Product");
                Unitnames.Add(baseunit);
                if (conversions.Count > 0)
                {
                    foreach (var conversion in conversions)
                    {
                        Unitnames.Add(conversion.ConvertedUnit);
                    }
                }


                BasicUnit = baseunit; // Update BasicUnit
                SelectedProID = product.product_id;
                numCostPrice.Value = product.cost_price;

                // Rebinding selects the first unit, the base unit, and fires
                // Unit_SelectedIndexChanged, so the subtotal is recomputed before quantity is
                // reset.
                Unit.DataSource = Unitnames;

                quantity.Value = 1;

                CalculateAllFields();
            }
        }

        /// <summary>
        /// The cost price is taken as the price per base unit, so the quantity is first converted
        /// to base units. Example: quantity 3 of a unit with factor 12 at cost 2.50 gives 36 base
        /// units and a subtotal of 90.00. When the selected unit is the base unit, or no conversion
        /// row exists, the factor stays 1.
        /// </summary>
        private void CalculateAllFields()
        {
            try
            {
                decimal quantity = this.quantity.Value;
                string selectedUnit = Unit.Text;
                decimal costprice = this.numCostPrice.Value;
                costpriceadjusted = costprice;
                decimal converstionfactor = 1;

                if (selectedUnit != BasicUnit)
                {
                    var conversion = getConversionFactorByProductAndUnit(SelectedProID, BasicUnit, selectedUnit, "Product");
                    converstionfactor = conversion?.ConversionFactor ?? 1;
                }
                decimal realQuantity = quantity * converstionfactor;
                decimal total = costpriceadjusted * realQuantity;
                // Raises the subtotal's Maximum when needed, because a NumericUpDown throws when
                // given a value above its Maximum.
                if (total > subtotal.Maximum) subtotal.Maximum = total;
                subtotal.Value = total;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error calculating fields: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private string Getproductname(int productid)
        {
            models m =new models();
            string DBpath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection($"Data Source={DBpath}"))
            {
                conn.Open();

                return m.getProductById(productid, conn, CompanyID ?? 1).product_name;
            }
        }

        /// <summary>
        /// Disposes the designer container along with the form; controls added in InitializeUI are
        /// children of the form and are disposed through base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets only container and default size and title; InitializeUI runs afterward and
        /// overrides the size and title.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Text = "AddEditManuItemsForm";
        }
    }
}
