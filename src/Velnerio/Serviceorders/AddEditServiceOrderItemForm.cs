/*
 * Dialog that edits one service order line: the user picks a service from the company's suppliers
 * table, then a unit, quantity, price and discount, and the form derives subtotal, GST, cess and
 * net amount. Save returns the result in SalesItem with DialogResult.OK. The constructor builds
 * the controls and, when editing, fills them from the passed item. The Load handler then binds the
 * product list, and only after that can a product change reset prices, units and taxes. Each edit
 * to price, unit, quantity or discount leads to CalculateAllFields, which writes derived values
 * back into the controls while isProgrammaticChange mutes the handlers those writes would
 * otherwise re-enter.
 */
using Velnerio.data;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Net.Http;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Velnerio.returns
{
    public partial class AddEditServiceOrderItemForm : Form
    {
        /// <summary>
        /// CompanyID comes from the session in InitializeUI and filters the form's database
        /// queries.
        /// </summary>
        private int? salesitem, CompanyID, LoginID;
        private TextBox search;
        private ComboBox Product, Unit;
        private NumericUpDown quantity, numCostPrice, discount, discountvalue, subtotal,
                              gst, gstvalue, cess, cessvalue, Netamount, dummyprice;
        private TextBox Detail;
        /// <summary>
        /// Rows bound to the Product combo; replaced wholesale by LoadProductData and by every
        /// search keystroke.
        /// </summary>
        private List<suppliers> productList;
        /// <summary>
        /// Last result of getUnitConversionsByProductId, kept in this field as well as returned.
        /// </summary>
        private List<Velnerio.data.unitconversions> unitconversionList;
        /// <summary>
        /// Unit the product's prices are stored in; a selected unit that differs from it triggers a
        /// conversion factor lookup, and an empty Unit selection falls back to it.
        /// </summary>
        private string BasicUnit;
        /// <summary>
        /// Id of the chosen service; 0 means nothing is chosen, and save refuses to proceed.
        /// </summary>
        private int SelectedProID;
        /// <summary>
        /// Price per base unit with any inclusive tax backed out; this, not the Sale Price box, is
        /// saved as sale_price.
        /// </summary>
        private decimal costpriceadjusted = 0;
        /// <summary>
        /// Decides which discount field drives the other in CalculateAllFields: true derives the
        /// amount from the percent, false derives the percent from the amount.
        /// </summary>
        private bool isDiscountPercentChangedByUser = false;
        /// <summary>
        /// Set while CalculateAllFields writes into controls, so the price and discount TextChanged
        /// handlers ignore those writes instead of recursing or flipping the edit-source flags.
        /// </summary>
        private bool isProgrammaticChange = false;
        /// <summary>
        /// Stays false until the Load handler has bound products, so selection changes raised
        /// during that binding do not reset an item being edited.
        /// </summary>
        private bool isFormLoaded = false;
        private List<string> Unitnames = new List<string>();
        /// <summary>
        /// Item passed in for editing, or null when adding; Load uses it to reselect its product.
        /// </summary>
        private Serviceorderitem loadingitem;
        /// <summary>
        /// Records which price box the user typed in last, so CalculateAllFields knows whether to
        /// derive the conversion price from the sale price or the reverse.
        /// </summary>
        private enum PriceSource { None, CostPrice, DummyPrice }
        private PriceSource lastEditedPriceSource = PriceSource.None;
        /// <summary>
        /// Set by a unit change and cleared after a successful recalculation; while set, the
        /// conversion price is rebuilt from the sale price whichever price was edited last.
        /// </summary>
        private bool isUnitChangedManually = false;
        private Button btnSave, close;

        /// <summary>
        /// Only the exact value Price Inclusive changes behaviour: typed prices are then treated as
        /// including GST and cess.
        /// </summary>
        public string BillType { get; set; }
        /// <summary>
        /// Filled only by a successful save; callers read it after the dialog returns OK.
        /// </summary>
        public Serviceorderitem SalesItem { get; private set; }

        /// <summary>
        /// Edit mode turns the stored item back into the form's terms. The stored sale_price
        /// excludes tax and is per base unit, so for a Price Inclusive bill it is grossed up, and
        /// the conversion price is scaled to the item's unit.
        /// </summary>
        public AddEditServiceOrderItemForm(Serviceorderitem salesItem = null, string billtype = null)
        {
            InitializeComponent();
            InitializeUI(salesItem);
            loadingitem = salesItem;

            if (salesItem != null)
            {
                BillType = billtype;
                decimal saleprice = 0;

                if (BillType == "Price Inclusive")
                {
                    if (salesItem.GSTper + salesItem.cessper > 0)
                    {
                        // Gross up the stored tax-exclusive price so the box shows what the user
                        // would type; e.g. sale_price 100 with GST 18 and cess 0 shows 118.
                        decimal totalGST = salesItem.GSTper + salesItem.cessper;
                        saleprice = salesItem.sale_price + (salesItem.sale_price * totalGST / 100);
                        numCostPrice.Value = saleprice;
                    }
                    else
                    {
                        saleprice = salesItem.sale_price;
                        numCostPrice.Value = salesItem.sale_price;
                    }
                }
                else
                {
                    numCostPrice.Value = salesItem.sale_price;
                    saleprice = salesItem.sale_price;
                }

                SelectedProID = salesItem.supplier_id;

                // The product list is bound later by LoadProductData, which reselects this item by
                // its supplier_id.
                Product.SelectedText = salesItem.service_name;

                // Fills the Unit combo with the base unit first, followed by each converted unit,
                // so the stored unit can be selected next.
                loadunit(salesItem.supplier_id);

                Unit.SelectedItem = salesItem.Unit;
                decimal conversionfactor = 1;
                string basicunit = getBaseUnitById(SelectedProID);
                BasicUnit = basicunit;
                if (salesItem.Unit != basicunit)
                {
                    // A missing conversion row falls back to factor 1.
                    conversionfactor = getConversionFactorByProductAndUnit(SelectedProID, basicunit, salesItem.Unit,"Services")?.ConversionFactor ?? 1;
                }
                // Price per chosen unit: e.g. 10 per base unit with factor 12 gives 120 in
                // Conversion Price.
                decimal dumpprc = saleprice * conversionfactor;
                dummyprice.Value = dumpprc;
                // Stored discount, tax and totals are copied into the boxes as they were saved.
                quantity.Value = salesItem.quantity;
                Detail.Text = salesItem.Detail ?? "";
                discount.Value = salesItem.discountper;
                discountvalue.Value = salesItem.discount;
                subtotal.Value = salesItem.subtotal;
                Netamount.Value = salesItem.Netamount;
                gst.Value = salesItem.GSTper;
                gstvalue.Value = salesItem.GSTamount;
                cess.Value = salesItem.cessper;
                cessvalue.Value = salesItem.cessamount;
            }
        }

        /// <summary>
        /// Builds every control in code and wires their events without computing anything; it also
        /// reads the company and login ids from SessionData.
        /// </summary>
        private void InitializeUI(Serviceorderitem salesItem = null)
        {
            Text = salesItem == null ? "Add ServiceOrder Item" : "Edit ServiceOrder Item";
            Width = 850;
            Height = 720;
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;

            var titleLabel = new Label
            {
                Text = "ServiceOrder Item Entry",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Height = 50,
                Dock = DockStyle.Top,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                BackColor = Color.LightSteelBlue
            };
            Controls.Add(titleLabel);

            var scrollPanel = new Panel { Dock = DockStyle.Fill, AutoScroll = true, Padding = new Padding(20) };
            Controls.Add(scrollPanel);
            // Docking lays out controls from the back of the z-order forward, so moving the Fill
            // panel to index 0 makes it take the space left under the top-docked title instead of
            // being covered by it.
            Controls.SetChildIndex(scrollPanel, 0);

            // Two columns at 30/70: each AddStyledRow call puts a right-aligned label in the left
            // column and its input in the right.
            var table = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true,
                Dock = DockStyle.Top,
                Padding = new Padding(10)
            };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70));
            scrollPanel.Controls.Add(table);

            search = new TextBox(); AddStyledRow("🔍 Search", search);
            Product = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }; AddStyledRow("Product Name", Product);
            Unit = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }; AddStyledRow("Unit", Unit);
            // Minimum 1 and no decimals, so quantity is a whole number of at least one.
            quantity = new NumericUpDown { Maximum = 1000000, Minimum = 1, DecimalPlaces = 0 }; AddStyledRow("Quantity", quantity);
            // Conversion Price is the price per selected unit, while Sale Price below is per base
            // unit; CalculateAllFields keeps them in step through the conversion factor.
            dummyprice = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 }; AddStyledRow("Conversion Price", dummyprice);
            numCostPrice = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 }; AddStyledRow("Sale Price", numCostPrice);
            discount = new NumericUpDown { DecimalPlaces = 2, Maximum = 100, Minimum = 0 }; AddStyledRow("Discount%", discount);
            discountvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 }; AddStyledRow("Discount Value", discountvalue);
            // Derived totals accept any decimal the calculation produces; they are disabled
            // further down so the user cannot type into them.
            subtotal = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue }; AddStyledRow("Subtotal", subtotal);
            gst = new NumericUpDown { DecimalPlaces = 2, Maximum = 1000000 }; AddStyledRow("GST%", gst);
            gstvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue }; AddStyledRow("GST Amount", gstvalue);
            cess = new NumericUpDown { DecimalPlaces = 2, Maximum = 1000000 }; AddStyledRow("Cess%", cess);
            cessvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue }; AddStyledRow("Cess Amount", cessvalue);
            Netamount = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue }; AddStyledRow("Net Amount", Netamount);
            Detail = new TextBox(); AddStyledRow("Details", Detail);

            btnSave = new Button
            {
                Text = "Save",
                Width = 100,
                BackColor = Color.ForestGreen,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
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
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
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
            // Empty label fills the left column so the button panel lands in the right column
            // beside the inputs.
            table.Controls.Add(new Label()); 
            table.Controls.Add(buttonPanel);

            search.TextChanged += search_TextChanged;
            Product.SelectedIndexChanged += ProductItem_SelectedIndexChanged;
            btnSave.Click += BtnSave_Click;
            close.Click += Close_Click;

            // Derived fields are read-only, and so are GST% and Cess%, which come from the chosen
            // product.
            subtotal.Enabled = false;
            gst.Enabled = false;
            gstvalue.Enabled = false;
            cess.Enabled = false;
            cessvalue.Enabled = false;
            Netamount.Enabled = false;

            // Handlers go on the NumericUpDown's inner edit TextBox when Controls[1] is one, so
            // recalculation runs as the text changes.
            if (dummyprice.Controls[1] is TextBox dummypriceTextBox)
                dummypriceTextBox.TextChanged += DummypriceTextBox_TextChanged;

            if (numCostPrice.Controls[1] is TextBox costpriceTextBox)
                costpriceTextBox.TextChanged += CostpriceTextBox_TextChanged;

            if (quantity.Controls[1] is TextBox quantiyTextBox)
                quantiyTextBox.TextChanged += QuantityTextBox_TextChanged;

            if (discount.Controls[1] is TextBox discountTextBox)
                discountTextBox.TextChanged += DiscountperTextBox_TextChanged;

            if (discountvalue.Controls[1] is TextBox discountValueTextBox)
                discountValueTextBox.TextChanged += DiscountvalueTextBox_TextChanged;

            Unit.SelectedIndexChanged += Unit_SelectedIndexChanged;

            // Local helper capturing table: appends one label and control pair, which fills the
            // next row of the two-column layout.
            void AddStyledRow(string labelText, Control control)
            {
                var label = new Label
                {
                    Text = labelText,
                    AutoSize = true,
                    Anchor = AnchorStyles.Right,
                    TextAlign = System.Drawing.ContentAlignment.MiddleRight,
                    Margin = new Padding(5),
                    Font = new Font("Segoe UI", 9, FontStyle.Bold),
                    ForeColor = Color.FromArgb(33, 37, 41)
                };
                control.Margin = new Padding(5);
                control.Width = 250;
                table.Controls.Add(label);
                table.Controls.Add(control);
            }

            // Runs on every keystroke: re-queries the company's services whose name or HSN code
            // contains the text and rebinds the Product combo to the result.
            void search_TextChanged(object s, EventArgs e)
            {
                productList = new List<suppliers>();
                string dbPath = models.GetDBpath();
                using (var conn = new SQLiteConnection("Data Source=" + dbPath))
                {
                    conn.Open();
                    string query = "SELECT * FROM suppliers WHERE companyid = @comp AND (service_name LIKE @search or HSNcode Like @search) ORDER BY service_name ASC";
                    var cmd = new SQLiteCommand(query, conn);
                    // Wildcards on both sides make this a contains match; empty text matches every
                    // row of the company.
                    cmd.Parameters.AddWithValue("@search", "%" + search.Text + "%");
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            productList.Add(new suppliers
                            {
                                supplier_id = reader.GetInt32(reader.GetOrdinal("supplier_id")),
                                service_name = reader["service_name"]?.ToString() ?? "",
                                HSNcode = reader["HSNcode"]?.ToString() ?? "",
                                Description = reader["Description"]?.ToString() ?? "",
                                cost_price = reader.IsDBNull(reader.GetOrdinal("cost_price")) ? 0 : Convert.ToDecimal(reader["cost_price"]),
                                Unit = reader["Unit"]?.ToString() ?? "",
                                gst = reader.IsDBNull(reader.GetOrdinal("gst")) ? 0 : Convert.ToDecimal(reader["gst"]),
                                category = reader["category"]?.ToString() ?? "",
                                cess = reader.IsDBNull(reader.GetOrdinal("cess")) ? 0 : Convert.ToDecimal(reader["cess"]),
                                companyid = reader.GetInt32(reader.GetOrdinal("companyid")),
                                loginid = reader.GetInt32(reader.GetOrdinal("loginid"))
                            });
                        }
                    }
                }

                // DisplayMember and ValueMember are set before DataSource, so the combo shows
                // names and SelectedValue yields supplier_id.
                Product.DisplayMember = "service_name";
                Product.ValueMember = "supplier_id";
                Product.DataSource = productList;
            }
        }
        /// <summary>
        /// Marks Conversion Price as the price the user last typed, so Sale Price is derived from
        /// it by dividing by the conversion factor.
        /// </summary>
        private void DummypriceTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!isProgrammaticChange)
            {
                lastEditedPriceSource = PriceSource.DummyPrice;
                CalculateAllFields();
            }
        }
        private void Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Builds SalesItem from the current controls; the button is disabled at once and
        /// re-enabled only on the no-service path, where the dialog stays open.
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
            // sale_price takes costpriceadjusted, the tax-exclusive price per base unit, so the
            // constructor's gross-up restores the same box value when the item is edited again;
            // the name is re-read from the database by id.
            SalesItem = new Serviceorderitem
            {
                service_name = Getservicename(SelectedProID),
                supplier_id = SelectedProID,
                Unit = Unit.Text,
                quantity = quantity.Value,
                sale_price = costpriceadjusted,
                discountper = discount.Value,
                discount = discountvalue.Value,
                subtotal = subtotal.Value,
                GSTper = gst.Value,
                GSTamount = gstvalue.Value,
                cessper = cess.Value,
                cessamount = cessvalue.Value,
                Netamount = Netamount.Value,
                Detail = Detail.Text.ToString()
            };
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        /// <summary>
        /// Any Unit selection change makes the next calculation rebuild Conversion Price as Sale
        /// Price times the new unit's factor.
        /// </summary>
        private void Unit_SelectedIndexChanged(object sender, EventArgs e)
        {
            isUnitChangedManually = true;
            CalculateAllFields();
        }

        /// <summary>
        /// Typing a discount amount makes the percentage the derived field.
        /// </summary>
        private void DiscountvalueTextBox_TextChanged(object sender, EventArgs e)
        {
            if (isProgrammaticChange) return;
            isDiscountPercentChangedByUser = false; 
            CalculateAllFields();
        }

        /// <summary>
        /// Typing a percentage makes the discount amount the derived field.
        /// </summary>
        private void DiscountperTextBox_TextChanged(object sender, EventArgs e)
        {
            if (isProgrammaticChange) return;
            isDiscountPercentChangedByUser = true; 
            CalculateAllFields();
        }

        /// <summary>
        /// CalculateAllFields never writes to quantity, so this handler needs no
        /// isProgrammaticChange check.
        /// </summary>
        private void QuantityTextBox_TextChanged(object sender, EventArgs e)
        {
            CalculateAllFields();
        }

        /// <summary>
        /// Marks Sale Price as the driving price, so Conversion Price becomes Sale Price times the
        /// conversion factor.
        /// </summary>
        private void CostpriceTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!isProgrammaticChange)
            {
                lastEditedPriceSource = PriceSource.CostPrice;
                CalculateAllFields();
            }
        }

        /// <summary>
        /// Binds every service of the company to Product and, in edit mode, reselects the item's
        /// service by supplier_id. The Load handler sets isFormLoaded only after this returns, so
        /// selection changes raised here do not reset the fields the constructor filled.
        /// </summary>
        private void LoadProductData()
        {
            productList = new List<suppliers>();
            string dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                string query = "SELECT  * FROM suppliers WHERE companyid=@comp";
                var cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        productList.Add(new suppliers
                        {
                            service_name = reader["service_name"].ToString(),
                            HSNcode = reader["HSNcode"].ToString(),
                            Description = reader["Description"].ToString(),
                            cost_price = Convert.ToDecimal(reader["cost_price"]),
                            Unit = reader["Unit"].ToString(),
                            category = reader["category"].ToString(),
                            gst = Convert.ToDecimal(reader["gst"]),
                            cess = Convert.ToDecimal(reader["cess"]),
                            supplier_id = Convert.ToInt32(reader["supplier_id"]),
                            companyid = Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"])
                        });
                    }
                }
            }

            Product.DisplayMember = "service_name";
            Product.ValueMember = "supplier_id";
            Product.DataSource = productList;

            if (loadingitem != null)
                Product.SelectedValue = loadingitem.supplier_id;
        }
        /// <summary>
        /// Returns the conversion rows for one product, base unit and type in the company, in the
        /// order SQLite returns them; callers add each ConvertedUnit to the unit list.
        /// </summary>
        private List<Velnerio.data.unitconversions> getUnitConversionsByProductId(int productid, string basicunit, string type)
        {
            unitconversionList = new List<Velnerio.data.unitconversions>();
            string dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                string query = "SELECT * FROM unitconversions WHERE Productid = @productId and BaseUnit=@baseUnit and type=@type and companyid=@comp";
                var cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@productId", productid);
                cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                cmd.Parameters.AddWithValue("@type", type);
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        unitconversionList.Add(new Velnerio.data.unitconversions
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
        /// Returns the first conversion row from basicunit to convertedunit, or null when none
        /// exists; both callers then use factor 1.
        /// </summary>
        private Velnerio.data.unitconversions? getConversionFactorByProductAndUnit(int productid, string basicunit, string convertedunit,string type)
        {
            Velnerio.data.unitconversions conversionData = null;
            string dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                string query = "SELECT * FROM unitconversions WHERE Productid = @productId AND BaseUnit = @baseUnit AND ConvertedUnit = @convertedUnit AND companyid = @comp AND type = @type LIMIT 1";
                var cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("@productId", productid);
                cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                cmd.Parameters.AddWithValue("@convertedUnit", convertedunit);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@type", type);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        conversionData = new Velnerio.data.unitconversions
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
            return conversionData;
        }
        /// <summary>
        /// Reads the product's stored Unit; returns an empty string when the product is not found
        /// for this company, e.g. for SelectedProID 0.
        /// </summary>
        private string getBaseUnitById(int productid)
        {
            string basicunit = "";
            string dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                string query = "SELECT  Unit  FROM suppliers WHERE supplier_id=@proid and companyid=@comp";
                var cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@proid", productid);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        basicunit = reader["Unit"].ToString();
                    }
                }
            }
            return basicunit;
        }
        /// <summary>
        /// Ignored until load has finished. It resets the line for the newly chosen service (unit
        /// list, both price boxes set to the stored cost_price, quantity 1, GST and cess from the
        /// product) and then recalculates.
        /// </summary>
        private void ProductItem_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!isFormLoaded) return;
            var unitconvertionlist = new List<Velnerio.data.unitconversions>();
            Unitnames = new List<string>();
            if (Product.SelectedItem is suppliers selectedProduct)
            {
                string basicunit = getBaseUnitById(selectedProduct.supplier_id);
                unitconvertionlist = getUnitConversionsByProductId(selectedProduct.supplier_id, selectedProduct.Unit, "Services");
                // The base unit goes first, ahead of every converted unit in the list.
                Unitnames.Add(basicunit);
                if (unitconvertionlist.Count > 0)
                {
                    foreach (var unitconv in unitconvertionlist)
                    {
                        Unitnames.Add(unitconv.ConvertedUnit);
                    }

                }

                BasicUnit = basicunit;
                SelectedProID = selectedProduct.supplier_id;
                // Both prices start equal, which matches the base unit, whose factor is 1.
                numCostPrice.Value = selectedProduct.cost_price;
                dummyprice.Value = selectedProduct.cost_price;
                Unit.DataSource = Unitnames;
                quantity.Value = 1; 
                gst.Value = selectedProduct.gst;
                cess.Value = selectedProduct.cess;
                CalculateAllFields();
            }
        }

        /// <summary>
        /// Every input handler ends here. It syncs the two price boxes through the unit's
        /// conversion factor, backs tax out of an inclusive price, applies the discount, then adds
        /// GST and cess on the discounted amount.
        /// </summary>
        private void CalculateAllFields()
        {
            try
            {
                decimal qty = quantity.Value;
                // An empty Unit selection is treated as the base unit, giving factor 1.
                string selectedUnit = string.IsNullOrWhiteSpace(Unit.Text) ? BasicUnit : Unit.Text;

                decimal gstRate = gst.Value;
                decimal cessRate = cess.Value;

                decimal conversionFactor = 1;
                if (selectedUnit != BasicUnit)
                {
                    conversionFactor = getConversionFactorByProductAndUnit(SelectedProID, BasicUnit, selectedUnit,"Services")?.ConversionFactor ?? 1;
                }

                decimal basePrice = numCostPrice.Value;
                decimal dummyPrice = dummyprice.Value;

                // Mute the price handlers while the price boxes are written; otherwise each write
                // would re-enter this method and overwrite lastEditedPriceSource.
                isProgrammaticChange = true;

                // Step 1: Sync fields
                if (isUnitChangedManually)
                {
                    // After a unit change Sale Price stays fixed and Conversion Price follows:
                    // e.g. 10 per base unit with factor 12 gives 120. The source is then cleared
                    // so the next edit sets it afresh.
                    dummyprice.Value = basePrice * conversionFactor;
                    lastEditedPriceSource = PriceSource.None;
                }
                else if (lastEditedPriceSource == PriceSource.CostPrice)
                {
                    dummyprice.Value = basePrice * conversionFactor;
                }
                else if (lastEditedPriceSource == PriceSource.DummyPrice)
                {
                    // The typed conversion price is divided back to a base-unit price: 120 with
                    // factor 12 gives 10. A zero factor yields 0 instead of dividing by zero.
                    basePrice = conversionFactor != 0 ? dummyPrice / conversionFactor : 0;
                    numCostPrice.Value = basePrice;
                }

                isProgrammaticChange = false;
                // When no tax needs backing out, the saved price equals the base price.
                costpriceadjusted = basePrice;

                // Step 2: Adjust only if inclusive
                if (BillType == "Price Inclusive" && (gstRate + cessRate > 0))
                {
                    decimal totalTaxRate = gstRate + cessRate;
                    decimal denominator = 100 + totalTaxRate;
                    // Removes GST and cess from a tax-inclusive price: 118 with 18% GST and no
                    // cess gives 118 × 100 / 118 = 100.
                    costpriceadjusted = (basePrice * 100) / denominator;
                }

                // Quantity expressed in base units: e.g. 2 of a unit with factor 12 is 24 base
                // units, and 24 × 10 gives 240 as the gross amount.
                decimal subTotal = qty * conversionFactor;
                decimal totalAmount = costpriceadjusted * subTotal;

                // Step 3: Discount
                decimal discountPer = discount.Value;
                decimal discountVal = discountvalue.Value;

                // With both discount fields at zero nothing is derived; otherwise the field the
                // user last typed in drives the other.
                if (discountPer != 0 || discountVal != 0)
                {
                    if (isDiscountPercentChangedByUser)
                    {
                        discountVal = totalAmount * discountPer / 100;
                        isProgrammaticChange = true;
                        discountvalue.Value = discountVal;
                        isProgrammaticChange = false;
                    }
                    else
                    {
                        // Amount to percent: 24 off 240 is 10%. The Discount% control's maximum is
                        // 100, so an amount larger than the total makes the assignment throw, and
                        // the catch below reports it.
                        discountPer = totalAmount != 0 ? (discountVal * 100) / totalAmount : 0;
                        isProgrammaticChange = true;
                        discount.Value = discountPer;
                        isProgrammaticChange = false;
                    }
                }

                // Taxes apply after the discount: 240 − 24 = 216, and GST at 18% adds 38.88, so
                // the net is 254.88 with no cess.
                decimal finalSubTotal = totalAmount - discountVal;
                decimal gstAmount = finalSubTotal * gstRate / 100;
                decimal cessAmount = finalSubTotal * cessRate / 100;
                decimal totalPayable = finalSubTotal + gstAmount + cessAmount;

                subtotal.Value = finalSubTotal;
                gstvalue.Value = gstAmount;
                cessvalue.Value = cessAmount;
                Netamount.Value = totalPayable;

                // Cleared only on success, so a failed calculation leaves the unit-change rebuild
                // pending for the next one.
                isUnitChangedManually = false;
            }
            catch (Exception ex)
            {
                // Reset so that a failure partway through a programmatic write does not leave the
                // handlers muted.
                isProgrammaticChange = false;
                MessageBox.Show("Error calculating fields: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }



        /// <summary>
        /// Products are bound before isFormLoaded is set. For a new item the selection handler is
        /// then run once by hand, so the first listed service fills the form.
        /// </summary>
        private void AddEditServiceOrderItemForm_Load(object sender, EventArgs e)
        {
            LoadProductData();
            isFormLoaded = true;
            if (loadingitem == null)
            {
                ProductItem_SelectedIndexChanged(Product, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the same unit list as ProductItem_SelectedIndexChanged, but for an id rather than
        /// the combo selection; the constructor uses it to fill Unit in edit mode before products
        /// are bound.
        /// </summary>
        private void loadunit(int productid)
        {
            List<Velnerio.data.unitconversions> unitconvertionlist = new List<Velnerio.data.unitconversions>();
            Unitnames = new List<string>();
            string basicunit = getBaseUnitById(productid);
            unitconvertionlist = getUnitConversionsByProductId(productid, basicunit, "Services");
            Unitnames.Add(basicunit);
            if (unitconvertionlist.Count > 0)
            {
                foreach (var unitconv in unitconvertionlist)
                {
                    Unitnames.Add(unitconv.ConvertedUnit);
                }

            }
            Unit.DataSource = Unitnames;
        }
        /// <summary>
        /// Looks up the service's name through models.GetSupplierById on an open connection, using
        /// company id 1 when the session has none.
        /// </summary>
        private string Getservicename(int productid)
        {
            models md = new models();
            string dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();


                return md.GetSupplierById(productid, CompanyID ?? 1, conn).service_name;

            }
        }
    }
}
