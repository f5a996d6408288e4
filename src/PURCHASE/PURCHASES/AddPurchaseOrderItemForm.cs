/*
 * Lets the user pick a product and enter unit, quantity, prices and discount for one
 * purchase-order line, then computes the subtotal, GST, cess and net amount. On Save it stores the
 * result in SalesItem and closes with DialogResult.OK. The constructor builds the controls and, in
 * edit mode, fills them from the given item; the Load event then loads the company's products.
 * Choosing a product loads its units and defaults, and every edit handler funnels into
 * CalculateAllFields, which keeps cost price and conversion price in step and discount percent and
 * amount in step. Each lookup opens its own SQLite connection and is filtered by the session's
 * company id.
 */
using Velnerio.data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Velnerio.purchases
{
    public class AddPurchaseOrderItemForm : Form
    {
        /// <summary>
        /// Holds no value in the shown code; the line being edited is kept in loadingitem instead.
        /// </summary>
        private int? salesitem = null;
        private int? CompanyID = null;
        private int? LoginID = null;

        private TextBox search;
        private ComboBox Product, Unit;
        /// <summary>
        /// dummyprice holds the price for the selected unit, i.e. cost price times that unit's
        /// conversion factor; numCostPrice holds the price per base unit.
        /// </summary>
        private NumericUpDown quantity, numCostPrice, discount, discountvalue, subtotal, gst, gstvalue, cess, cessvalue, Netamount,dummyprice;
        private TextBox Detail;
        private List<data.product> productList;
        private List<data.unitconversions> unitconversionList;
        /// <summary>
        /// Base unit of the selected product; a selected unit equal to it means a conversion factor
        /// of 1.
        /// </summary>
        private string BasicUnit="";
        /// <summary>
        /// Stays 0 until a product is chosen or an item is loaded; BtnSave_Click refuses to save
        /// while it is 0.
        /// </summary>
        int SelectedProID = 0;
        /// <summary>
        /// Per-base-unit cost with any inclusive tax removed, set by CalculateAllFields and saved
        /// as cost_price.
        /// </summary>
        decimal costpriceadjusted;
        /// <summary>
        /// Chooses the direction of the discount sync: true derives the amount from the percent,
        /// false derives the percent from the amount.
        /// </summary>
        private bool isDiscountPercentChangedByUser = false;
        /// <summary>
        /// Set while code writes to price or discount boxes, so their TextChanged handlers skip it
        /// and do not recalculate recursively.
        /// </summary>
        bool isProgrammaticChange = false;
        /// <summary>
        /// Stays false until the Load handler has bound the product list, so selection changes
        /// raised during binding are ignored.
        /// </summary>
        bool isFormLoaded = false;

        List<string> Unitnames = new List<string>();
        private Button btnSave, close;

        /// <summary>
        /// The item passed in for editing, or null when adding; Load uses it to reselect the stored
        /// product.
        /// </summary>
        data.PurchaseOrderItem loadingitem = null;

        /// <summary>
        /// Records which of the two price boxes the user typed in last, so the other one is derived
        /// from it.
        /// </summary>
        private enum PriceSource { None, CostPrice, DummyPrice }
        private PriceSource lastEditedPriceSource = PriceSource.None;
        /// <summary>
        /// Set on each unit selection change and cleared after a successful calculation; while set,
        /// the conversion price is rebuilt from the cost price.
        /// </summary>
        private bool isUnitChangedManually = false;

        private System.ComponentModel.IContainer components = null;

        public string BillType { get; set; }

        /// <summary>
        /// Filled only by a successful Save; callers should read it after the dialog returns
        /// DialogResult.OK.
        /// </summary>
        public data.PurchaseOrderItem SalesItem { get; private set; }
        public AddPurchaseOrderItemForm(data.PurchaseOrderItem salesItem = null, string billtype = null)
        {
            InitializeComponent();
            InitializeUI(salesItem);
            this.loadingitem = salesItem;
            // In edit mode the stored values are copied into the controls; totals are assigned
            // last, so the stored figures are what is displayed.
            if (salesItem != null)
            {
                BillType = billtype;
                gst.Value = salesItem.GSTper;
                cess.Value = salesItem.cessper;
                decimal basicprice = 0;
                // Stored cost_price excludes tax; for "Price Inclusive" bills it is shown with GST
                // and cess added back, e.g. 100 with 18% GST and 2% cess shows as 120.
                if (BillType == "Price Inclusive")
                {
                    if (salesItem.GSTper + salesItem.cessper > 0)
                    {
                        decimal gstPercent = salesItem.GSTper;
                        decimal cessPercent = salesItem.cessper;

                        // Combine both taxes into a single multiplier
                        decimal totalTaxPercent = gstPercent + cessPercent;

                        decimal costPrice = (decimal)salesItem.cost_price;

                        decimal costWithTax = costPrice + (costPrice * totalTaxPercent / 100);

                        numCostPrice.Value = costWithTax;
                        basicprice = costWithTax;
                    }
                    else
                    {
                        basicprice = (decimal)salesItem.cost_price;
                        numCostPrice.Value = (decimal)salesItem.cost_price;
                    }
                }
                else
                {
                    numCostPrice.Value = (decimal)salesItem.cost_price;
                    basicprice = (decimal)salesItem.cost_price;
                }
                SelectedProID = salesItem.product_id;
                // Units are loaded before Unit.SelectedItem is set so the stored unit can be found
                // in the bound list.
                Product.SelectedText = salesItem.product_name;
                loadunit(salesItem.product_id);
                Unit.SelectedItem = salesItem.Unit;

                decimal value1 = 1;
                string base1 = getBaseUnitById(SelectedProID);
                BasicUnit = base1;

                // The conversion price is the per-base-unit price times the factor for the stored
                // unit, e.g. 120 per piece with a box factor of 12 gives 1440; a missing
                // conversion row falls back to 1.
                if (salesItem.Unit != base1)
                {
                    var conversion = getConversionFactorByProductAndUnit(SelectedProID, base1, salesItem.Unit, "Product");
                    value1 = conversion?.ConversionFactor ?? 1;
                }

                decimal price=basicprice*value1;
                dummyprice.Value= price;
                

                // Set rest of the UI to the existing sales item values
                quantity.Value = salesItem.quantity;
                discount.Value = salesItem.discountper;
                discountvalue.Value = salesItem.discount;
                subtotal.Value = salesItem.TotalPrice;
                Netamount.Value = salesItem.Netamount;
                gstvalue.Value = salesItem.GSTamount;
                cessvalue.Value = salesItem.cessamount;
                Detail.Text = salesItem.Detail;
            }
        }

        /// <summary>
        /// Builds every control in code, reads the session company and login, and hooks all event
        /// handlers; the title reads Add or Edit depending on whether an item was passed.
        /// </summary>
        private void InitializeUI(data.PurchaseOrderItem salesItem = null)
        {
            this.Text = salesItem == null ? "Add PurchaseOrder Item" : "Edit PurchaseOrder Item";
            Width = 850;
            Height = 720;
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            
            Label lblTitle = new Label()
            {
                Text = "PurchaseOrder Item Entry",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Height = 50,
                Dock = DockStyle.Top,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.LightSteelBlue
            };
            Controls.Add(lblTitle);

            var panel = new Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                Padding = new Padding(20)
            };
            Controls.Add(panel);
            // Moving the fill panel to index 0 makes it dock last, so it takes only the space left
            // below the top-docked title label instead of lying underneath it.
            Controls.SetChildIndex(panel, 0);

            var table = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true,
                Dock = DockStyle.Top,
                Padding = new Padding(10)
            };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30)); // Label column
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70)); // Control column
            panel.Controls.Add(table);

            // Adds a label and a control as the next row of the two-column table; the table fills
            // cells left to right, so the order of calls is the on-screen order.
            void AddRow(string labelText, Control control)
            {
                Label label = new Label()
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

            // Typing here narrows the Product list; it is not otherwise read.
            search = new TextBox();
            AddRow("🔍 Search", search);

            Product = new ComboBox();
            AddRow("Product Name", Product);

            Unit = new ComboBox();
            AddRow("Unit", Unit);

            quantity = new NumericUpDown() { Maximum = 1000000 };
            AddRow("Quantity", quantity);

            dummyprice = new NumericUpDown() { DecimalPlaces = 2, Maximum = 999999 };
            AddRow("Conversion Price", dummyprice);

            numCostPrice = new NumericUpDown() { DecimalPlaces = 2, Maximum = 999999 };
            AddRow("Cost Price", numCostPrice);

            discount = new NumericUpDown() { DecimalPlaces = 2, Maximum = 999999 };
            AddRow("Discount%", discount);

            discountvalue = new NumericUpDown() { DecimalPlaces = 2, Maximum = 999999 };
            AddRow("Discount Value", discountvalue);

            // Read-only totals get a maximum of decimal.MaxValue so computed results are not
            // rejected for size.
            subtotal = new NumericUpDown() { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddRow("Subtotal", subtotal);

            gst = new NumericUpDown() { DecimalPlaces = 2, Maximum = 1000000 };
            AddRow("GST%", gst);

            gstvalue = new NumericUpDown() { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddRow("GST Amount", gstvalue);

            cess = new NumericUpDown() { DecimalPlaces = 2, Maximum = 1000000 };
            AddRow("Cess%", cess);

            cessvalue = new NumericUpDown() { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddRow("Cess Amount", cessvalue);

            Netamount = new NumericUpDown() { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddRow("Net Amount", Netamount);

            Detail = new TextBox();
            AddRow("Details", Detail);

            btnSave = new Button
            {
                Text = "Save",
                Width = 100,
                BackColor = Color.ForestGreen,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
                FlatStyle = FlatStyle.Flat,
                Height = 35
            };
            btnSave.FlatAppearance.BorderSize = 0;
            btnSave.FlatAppearance.MouseOverBackColor = Color.SeaGreen;

            close = new Button
            {
                Text = "Close",
                Width = 100,
                BackColor = Color.Firebrick,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
                FlatStyle = FlatStyle.Flat,
                Height = 35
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
            // The empty label fills the left cell so the buttons sit in the control column.
            table.Controls.Add(new Label()); // Empty for spacing
            table.Controls.Add(buttonPanel);
            // Every keystroke re-queries products whose name or SKU contains the text, in name
            // order, and rebinds Product; rebinding can raise the product selection handler and
            // reset the form's defaults.
            search.TextChanged += (s, e) =>
            {
                productList = new List<data.product>();
                string dbPath = data.models.GetDBpath();
                using (var conn = new SQLiteConnection("Data Source=" + dbPath))
                {
                    conn.Open();
                    string query = "SELECT * FROM product WHERE companyid = @comp AND (product_name LIKE @search OR sku LIKE @search) ORDER BY product_name ASC";
                    SQLiteCommand cmd = new SQLiteCommand(query, conn);
                    // The wildcards are added to the parameter value, so the search text is passed
                    // as data and not spliced into the SQL.
                    cmd.Parameters.AddWithValue("@search", "%" + search.Text + "%");
                    cmd.Parameters.AddWithValue("@comp", this.CompanyID);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            productList.Add(new data.product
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
                                loginid = Convert.ToInt32(reader["loginid"])
                            });
                        }
                    }
                    Product.DisplayMember = "display";
                    Product.ValueMember = "product_id";
                    Product.DataSource = productList;
                }
            };
            Product.SelectedIndexChanged += ProductItem_SelectedIndexChanged;
            btnSave.Click += BtnSave_Click;
            close.Click += Close_Click;

            // These fields are outputs of CalculateAllFields and are disabled so they cannot be
            // edited directly.
            subtotal.Enabled = false;
            gst.Enabled = false;
            gstvalue.Enabled = false;
            cess.Enabled = false;
            cessvalue.Enabled = false;
            Netamount.Enabled = false;

            // Handlers are attached to the NumericUpDown's inner edit box so calculations follow
            // each keystroke; the pattern check skips the hook if that child is not a TextBox.
            if (dummyprice.Controls[1] is TextBox dpTextBox)
            {
                dpTextBox.TextChanged += DummypriceTextBox_TextChanged;
            }

            if (numCostPrice.Controls[1] is TextBox costTextBox)
            {
                costTextBox.TextChanged += CostpriceTextBox_TextChanged;
            }

            if (quantity.Controls[1] is TextBox qTextBox)
            {
                qTextBox.TextChanged += QuantityTextBox_TextChanged;
            }

            if (discount.Controls[1] is TextBox discountTextBox)
            {
                discountTextBox.TextChanged += DiscountperTextBox_TextChanged;
            }

            if (discountvalue.Controls[1] is TextBox discountValueTextBox)
            {
                discountValueTextBox.TextChanged += DiscountvalueTextBox_TextChanged;
            }
            // Binding a new unit list also raises this event, so it is not limited to user clicks.
            Unit.SelectedIndexChanged += Unit_SelectedIndexChanged;
        }

        /// <summary>
        /// User edits of the conversion price make it the source; CalculateAllFields then derives
        /// the cost price by dividing by the unit factor.
        /// </summary>
        private void DummypriceTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!isProgrammaticChange)
            {
                lastEditedPriceSource = PriceSource.DummyPrice;
                CalculateAllFields(); // recalculate on manual edit
            }
        }

        private void Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The button is disabled first so a second click cannot build a second item; it is
        /// re-enabled only on the validation failure path.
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

            // cost_price takes costpriceadjusted rather than the Cost Price box, so inclusive
            // bills store the tax-exclusive per-base-unit price.
            SalesItem = new data.PurchaseOrderItem
            {
                product_name = Getproductname(SelectedProID),
                product_id = SelectedProID,
                Unit = Unit.Text,
                quantity = quantity.Value,
                cost_price = costpriceadjusted,
                discountper = discount.Value,
                discount = discountvalue.Value,
                TotalPrice = subtotal.Value,
                GSTper = gst.Value,
                GSTamount = gstvalue.Value,
                cessper = cess.Value,
                cessamount = cessvalue.Value,
                Netamount = Netamount.Value,
                Detail = Detail.Text.ToString(),
            };

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        /// <summary>
        /// Flags a unit change so the next calculation rebuilds the conversion price from the cost
        /// price using the new factor.
        /// </summary>
        private void Unit_SelectedIndexChanged(object sender, EventArgs e)
        {
            isUnitChangedManually = true;
            CalculateAllFields();
        }

        /// <summary>
        /// A typed discount amount becomes the source; CalculateAllFields converts it back to a
        /// percent.
        /// </summary>
        private void DiscountvalueTextBox_TextChanged(object sender, EventArgs e)
        {
            if (isProgrammaticChange)
            {
                return; // skip programmatic updates
            }

            isDiscountPercentChangedByUser=false;
            CalculateAllFields(); // Always recalculate on manual change
        }

        /// <summary>
        /// A typed discount percent becomes the source; CalculateAllFields turns it into an amount.
        /// </summary>
        private void DiscountperTextBox_TextChanged(object sender, EventArgs e)
        {
            if (isProgrammaticChange)
            {
                return; // skip programmatic updates
            }

            isDiscountPercentChangedByUser = true;
            CalculateAllFields(); // Always recalculate on manual change
        }

        /// <summary>
        /// Unlike the other handlers this one ignores isProgrammaticChange, so any change to
        /// quantity, including from code, recalculates.
        /// </summary>
        private void QuantityTextBox_TextChanged(object sender, EventArgs e)
        {
            CalculateAllFields(); // Always recalculate on manual change
        }

        private void CostpriceTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!isProgrammaticChange)
            {
                lastEditedPriceSource = PriceSource.CostPrice;
                CalculateAllFields(); // recalculate on manual edit
            }
        }

        /// <summary>
        /// Loads all products for the company and binds them to Product; it runs from Load while
        /// isFormLoaded is still false, so the bind does not overwrite edit-mode values.
        /// </summary>
        private void LoadProductData()
        {
            productList = new List<data.product>();
            string dbPath = data.models.GetDBpath();

            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT  * FROM product WHERE companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        productList.Add(new data.product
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
                            loginid = Convert.ToInt32(reader["loginid"])
                        });
                    }
                }
            }
            Product.DisplayMember = "display";
            Product.ValueMember = "product_id";
            Product.DataSource = productList;

            // In edit mode the stored product is reselected by its id through ValueMember.
            if (loadingitem != null)
            {
                Product.SelectedValue = loadingitem.product_id;
            }
        }

        /// <summary>
        /// Returns every conversion row for the product, base unit and type within the company, or
        /// an empty list; the result is also kept in unitconversionList.
        /// </summary>
        private List<data.unitconversions> getUnitConversionsByProductId(int productid,string basicunit,string type)
        {
            unitconversionList = new List<data.unitconversions>();
            string dbPath = data.models.GetDBpath();

            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM unitconversions WHERE Productid = @productId and BaseUnit=@baseUnit and type=@type and companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@productId", productid);
                cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                cmd.Parameters.AddWithValue("@type", type);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        unitconversionList.Add(new data.unitconversions
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            BaseUnit = reader["BaseUnit"].ToString(),
                            ConvertedUnit = reader["ConvertedUnit"].ToString(),
                            ConversionFactor = Convert.ToDecimal(reader["ConversionFactor"]),
                            Productid = Convert.ToInt32(reader["Productid"]),
                            type = reader["type"].ToString(),
                            companyid = Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"])
                        });
                    }
                }
            }

            return unitconversionList;
        }
        /// <summary>
        /// Returns the first row converting from the base unit to the given unit, or null when none
        /// exists; callers then use a factor of 1.
        /// </summary>
        private data.unitconversions getConversionFactorByProductAndUnit(int productid, string basicunit, string convertedunit, string type)
        {
            data.unitconversions conversion = null;
            string dbPath = data.models.GetDBpath();

            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM unitconversions WHERE Productid = @productId AND BaseUnit = @baseUnit AND ConvertedUnit = @convertedUnit AND companyid = @comp AND type = @type LIMIT 1", conn);
                cmd.Parameters.AddWithValue("@productId", productid);
                cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                cmd.Parameters.AddWithValue("@convertedUnit", convertedunit);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@type", type);

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        conversion = new data.unitconversions
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            BaseUnit = reader["BaseUnit"].ToString(),
                            ConvertedUnit = reader["ConvertedUnit"].ToString(),
                            ConversionFactor = Convert.ToDecimal(reader["ConversionFactor"]),
                            Productid = Convert.ToInt32(reader["Productid"]),
                            type = reader["type"].ToString(),
                            companyid = Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"])
                        };
                    }
                }
            }

            return conversion;
        }

        /// <summary>
        /// Reads the product's Unit column as its base unit; returns an empty string if no such
        /// product exists for the company.
        /// </summary>
        private string getBaseUnitById(int productid)
        {
            string unitname = "";
            string dbPath = data.models.GetDBpath();

            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT  Unit  FROM product WHERE product_id=@proid and companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@proid", productid);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        unitname = reader["Unit"].ToString();
                    }
                }
            }

            return unitname;
        }
        
        /// <summary>
        /// On a new product, rebuilds the unit list with the base unit first, resets both prices to
        /// the product's cost price, sets quantity to 1, loads its GST, cess and discount, and
        /// recalculates.
        /// </summary>
        private void ProductItem_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!isFormLoaded) return; // Don't run on initial load

            List<data.unitconversions> unitconversionsList = new List<data.unitconversions>();
            Unitnames = new List<string>();

            data.product selectedproduct = Product.SelectedItem as data.product;
            if (selectedproduct != null)
            {
                string baseUnit = getBaseUnitById(selectedproduct.product_id);
                unitconversionsList = getUnitConversionsByProductId(selectedproduct.product_id, selectedproduct.Unit,"Product");

                Unitnames.Add(baseUnit); // Add base unit

                if (unitconversionsList.Count > 0)
                {
                    foreach (var item in unitconversionsList)
                    {
                        Unitnames.Add(item.ConvertedUnit);
                    }
                }
                this.BasicUnit = baseUnit;
                this.SelectedProID = selectedproduct.product_id;
                numCostPrice.Value = selectedproduct.cost_price;
                dummyprice.Value = selectedproduct.cost_price;
                // Binding the list selects its first entry, the base unit, and raises
                // Unit_SelectedIndexChanged.
                Unit.DataSource = Unitnames;
                quantity.Value = 1;
                gst.Value = selectedproduct.GST;
                discount.Value = selectedproduct.discount;
                cess.Value = selectedproduct.cess;
                CalculateAllFields();
            }
        }

        /// <summary>
        /// Central calculation: picks the unit factor, syncs the two price boxes, removes inclusive
        /// tax, syncs the discount, then writes subtotal, GST, cess and net. Example, exclusive
        /// bill: cost 10, box factor 12, quantity 2, discount 5%, GST 18%: price 10×24=240,
        /// discount 12, subtotal 228, GST 41.04, net 269.04.
        /// </summary>
        private void CalculateAllFields()
        {
            try
            {
                decimal qty = quantity.Value;
                // An empty unit box is treated as the base unit, giving a factor of 1.
                string selectedUnit = string.IsNullOrWhiteSpace(Unit.Text)
                    ? BasicUnit
                    : Unit.Text;

                decimal gstPercent = gst.Value;
                decimal cessPercent = cess.Value;

                // Unit conversion factor
                decimal conversionFactor = 1;
                // A factor is looked up only for non-base units; a missing row also gives 1.
                if (selectedUnit != BasicUnit)
                {
                    var conversion = getConversionFactorByProductAndUnit(SelectedProID, BasicUnit, selectedUnit, "Product");
                    conversionFactor = conversion?.ConversionFactor ?? 1;
                }
                decimal costPriceBase = numCostPrice.Value;
                decimal dummyPriceValue = dummyprice.Value;

                // --- Handle Price Calculation Priority ---
                isProgrammaticChange = true;

                if (isUnitChangedManually)
                {
                    // ALWAYS recalculate dummyprice from the cost price after unit change
                    dummyprice.Value = costPriceBase * conversionFactor;
                    // Resetting the source stops the next recalculation from changing the
                    // conversion price again until the user types in a price box.
                    lastEditedPriceSource = PriceSource.None; // Reset so it doesn't override us back
                }
                else if (lastEditedPriceSource == PriceSource.CostPrice)
                {
                    dummyprice.Value = costPriceBase * conversionFactor;
                }
                else if (lastEditedPriceSource == PriceSource.DummyPrice)
                {
                    // Conversion price back to base price, e.g. 120 for a box of 12 gives 10 per
                    // unit; a zero factor yields 0 instead of dividing by zero.
                    costPriceBase = conversionFactor != 0
                                    ? dummyPriceValue / conversionFactor
                                    : 0;
                    numCostPrice.Value = costPriceBase;
                }

                isProgrammaticChange = false;

                // Use costpriceadjusted after potential adjustment
                costpriceadjusted = costPriceBase;

                // Adjust cost for tax-inclusive pricing
                if (BillType == "Price Inclusive" && (gstPercent + cessPercent) > 0)
                {
                    decimal totalTaxPercent = gstPercent + cessPercent;
                    decimal adjustedCost = totalTaxPercent + 100;
                    // Removes the combined tax from an inclusive price, e.g. 118 with 18% GST and
                    // no cess gives 118×100/118 = 100.
                    costpriceadjusted = costPriceBase * 100 / adjustedCost;
                }

                // Quantity in the selected unit is converted to base units so it multiplies the
                // per-base-unit price, e.g. 2 boxes of 12 become 24.
                decimal adjustedQty = qty * conversionFactor;
                decimal price = costpriceadjusted * adjustedQty;

                // Discount calculations
                decimal discountPercentValue = discount.Value;
                decimal discountAmountValue = discountvalue.Value;

                // When both discount fields are zero nothing is synced and the discount amount
                // stays 0.
                if (discountPercentValue != 0 || discountAmountValue != 0)
                {
                    if (isDiscountPercentChangedByUser)
                    {
                        discountAmountValue = price * discountPercentValue / 100;
                        isProgrammaticChange = true;
                        discountvalue.Value = discountAmountValue;
                        isProgrammaticChange = false;
                    }
                    else // Discount Amount changed
                    {
                        // Convert to percentage: (dicountvalue / price) * 100
                        discountPercentValue = price != 0 ? (discountAmountValue * 100) / price : 0;
                        isProgrammaticChange = true;
                        discount.Value = discountPercentValue;
                        isProgrammaticChange = false;
                    }
                }
                
                // GST and cess are charged on the amount after discount.
                decimal subtotalValue = price - discountAmountValue;
                decimal gstamount = (subtotalValue * gstPercent) / 100;
                decimal cessamount = (subtotalValue * cessPercent) / 100;
                decimal finalValue = subtotalValue + gstamount + cessamount;

                subtotal.Value = subtotalValue;
                gstvalue.Value = gstamount;
                cessvalue.Value = cessamount;
                Netamount.Value = finalValue;
                // Cleared only on success; after an exception the unit flag stays set for the next
                // call.
                isUnitChangedManually = false;
            }
            catch (Exception ex)
            {
                // The flag is cleared so a failure does not leave every edit handler muted; an
                // exception can come, for example, from assigning a value outside a
                // NumericUpDown's range.
                isProgrammaticChange = false;
                MessageBox.Show("Error calculating fields: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Loads products, then opens the selection gate; in add mode it runs the selection handler
        /// once so the first listed product's defaults appear. With no products, nothing is filled.
        /// </summary>
        private void AddPurchaseOrderItemForm_Load(object sender, EventArgs e)
        {
            LoadProductData();
            isFormLoaded = true;
            if (loadingitem == null)
            {
                ProductItem_SelectedIndexChanged(Product, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the unit list for a product as in the selection handler, base unit first, for use
        /// by the edit path in the constructor.
        /// </summary>
        private void loadunit(int productid)
        {
            List<data.unitconversions> unitconversionsList = new List<data.unitconversions>();
            Unitnames = new List<string>();
            string baseUnit = this.getBaseUnitById(productid);
            unitconversionsList = getUnitConversionsByProductId(productid, baseUnit,"Product");

            Unitnames.Add(baseUnit); // Add base unit

            if (unitconversionsList.Count > 0)
            {
                foreach (var item in unitconversionsList)
                {
                    Unitnames.Add(item.ConvertedUnit);
                }
            }
            Unit.DataSource = Unitnames;
        }

        private string Getproductname(int productid)
        {
            data.models getproduct = new data.models();
            string dbPath = data.models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                // A null company id falls back to 1 for this lookup.
                return getproduct.getProductById(productid, conn, CompanyID ?? 1).product_name;
            }
        }

        /// <summary>
        /// Releases the designer component container when the form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AddPurchaseOrderItemForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Name = "AddPurchaseOrderItemForm";
            this.Text = "AddPurchaseOrderItemForm";
            this.Load += new System.EventHandler(this.AddPurchaseOrderItemForm_Load);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
