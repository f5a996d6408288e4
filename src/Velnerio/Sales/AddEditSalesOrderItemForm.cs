/*
 * Dialog for one sales order line: the user picks a product of the current company, chooses one of
 * its units, and enters quantity, price and discount, while subtotal, GST, cess and net amount are
 * recomputed as fields change. Products and unit conversions are read from the SQLite database on
 * each lookup, through a new connection each time. Every price, quantity, unit and discount edit
 * ends in CalculateAllFields, and isProgrammaticChange stops the method's own writes from
 * re-entering the handlers. When an item is being edited, the constructor fills the controls from
 * it and Load binds the product list without applying product defaults. Save builds SalesItem and
 * closes with DialogResult.OK for the caller to read.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using Velnerio.data;
namespace Velnerio.Sales
{
    public class AddEditSalesOrderItemForm : Form
    {
        private int? salesitem = null;
        /// <summary>
        /// Company of the current session, copied in InitializeUI; every product and conversion
        /// query filters on it.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;
        private TextBox search;
        private ComboBox Product;
        private ComboBox Unit;
        private NumericUpDown quantity;

        private NumericUpDown numCostPrice;
        private NumericUpDown discount;
        private NumericUpDown discountvalue;
        private NumericUpDown subtotal;
        private NumericUpDown gst;
        private NumericUpDown gstvalue;
        private NumericUpDown cess;
        private NumericUpDown cessvalue;
        private NumericUpDown Netamount;
        private NumericUpDown dummyprice;
        private TextBox Detail;
        /// <summary>
        /// Products currently bound to the Product combo; each search and LoadProductData replace
        /// the whole list.
        /// </summary>
        private List<data.product> productList;

        /// <summary>
        /// Last list returned by getUnitConversionsByProductId; each call overwrites it.
        /// </summary>
        private List<data.unitconversions> unitconversionList;

        /// <summary>
        /// Unit stored on the product row. Prices and quantities in other units are converted
        /// relative to it, and a blank Unit combo falls back to it.
        /// </summary>
        private string BasicUnit;
        /// <summary>
        /// Product id of the line; 0 means no product has been chosen, which BtnSave_Click rejects.
        /// </summary>
        private int SelectedProID;
        /// <summary>
        /// Compared with the exact string "Price Inclusive"; any other value, including null,
        /// treats the entered sale price as excluding tax.
        /// </summary>
        public string BillType { get; set; }
        /// <summary>
        /// Per-base-unit price without GST and cess, recomputed by CalculateAllFields and saved as
        /// sale_price. With Price Inclusive and 18% total tax, a sale price of 118 gives 100.
        /// </summary>
        private decimal costpriceadjusted = 0;
        /// <summary>
        /// True when the discount percent was the last discount field the user typed in, so the
        /// amount is derived from it; false derives the percent from the amount.
        /// </summary>
        private bool isDiscountPercentChangedByUser = false;
        /// <summary>
        /// Set while code writes to the price or discount controls, so their TextChanged handlers
        /// skip both the recalculation and the record of which field the user edited.
        /// </summary>
        private bool isProgrammaticChange = false;
        /// <summary>
        /// Stays false until LoadProductData has bound the product list, so the selection changes
        /// raised during that binding leave the fields untouched.
        /// </summary>
        private bool isFormLoaded = false;

        /// <summary>
        /// Unit names bound to the Unit combo; a new list is built for each product, so the combo
        /// is rebound rather than edited in place.
        /// </summary>
        private List<string> Unitnames = new List<string>();

        /// <summary>
        /// Filled only by BtnSave_Click; it stays null if the dialog is closed any other way.
        /// </summary>
        public Velnerio.data.SalesOrderItem SalesItem { get; private set; }

        /// <summary>
        /// Item passed in for editing, or null when adding; Load uses it to reselect the product
        /// and to skip the new-item defaults.
        /// </summary>
        Velnerio.data.SalesOrderItem loadingitem;
        /// <summary>
        /// Which of the two price boxes the user typed in last; CalculateAllFields copies the value
        /// from that box into the other one.
        /// </summary>
        private PriceSource lastEditedPriceSource = PriceSource.None;
        /// <summary>
        /// Set by the Unit combo handler and cleared after a successful recalculation; while it is
        /// set, the conversion price is rebuilt from the sale price.
        /// </summary>
        private bool isUnitChangedManually = false;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// InitializeUI must run before the item's values are written, because it creates the
        /// controls they go into.
        /// </summary>
        public AddEditSalesOrderItemForm(Velnerio.data.SalesOrderItem salesItem = null, string billtype = null)
        {
            InitializeComponent();
            InitializeUI(salesItem);
            this.loadingitem = salesItem;

            this.BillType = billtype;
            if (salesItem != null)
            {

                // Per-base-unit price as shown in the Sale Price box, kept so the conversion price
                // can be derived from it below.
                decimal costpricebeforeprocess = 0;
               
               
                // The stored sale_price excludes tax, so for Price Inclusive bills the tax is
                // added back to show the price the user entered. For example, 100 with GST 18 and
                // cess 0 becomes 100 + 100 × 18 / 100 = 118, which reverses the division in
                // CalculateAllFields.
                if (this.BillType == "Price Inclusive")
                {
                    if (salesItem.GSTper + salesItem.cessper > 0)
                    {
                        decimal srate = (salesItem.GSTper + salesItem.cessper);
                        decimal baseprice = salesItem.sale_price;
                        decimal newprice = baseprice + (baseprice * srate) / 100;
                        numCostPrice.Value = (decimal)newprice;
                        costpricebeforeprocess = (decimal)newprice;
                    }
                    else
                    {
                        costpricebeforeprocess = salesItem.sale_price;
                        numCostPrice.Value= (decimal)salesItem.sale_price;

                    }
                }
                else
                {
                    numCostPrice.Value = (decimal)salesItem.sale_price;
                    costpricebeforeprocess = salesItem.sale_price;
                }
                
                // The unit list has to be loaded before the saved unit can be selected in the
                // combo.
                SelectedProID = salesItem.product_id;
                loadunit(salesItem.product_id);
                Unit.SelectedItem = salesItem.Unit;
                // The factor stays 1 when the saved unit is the base unit or when no conversion
                // row exists. With a box factor of 12, a sale price of 10 shows a conversion price
                // of 120.
                decimal conversionFactor = 1;
                string basicUnit = getBaseUnitById(SelectedProID);
                BasicUnit =basicUnit;
                if (salesItem.Unit != basicUnit)
                {
                    conversionFactor = getConversionFactorByProductAndUnit(SelectedProID, basicUnit, salesItem.Unit, "Product")?.ConversionFactor ?? 1;
                }

                decimal convertedPrice = costpricebeforeprocess * conversionFactor;
                dummyprice.Value = convertedPrice;
                quantity.Value = salesItem.quantity;
                Detail.Text = salesItem.Detail;
                discount.Value = salesItem.discountper;
                discountvalue.Value = salesItem.discount;
                // The stored totals are written after quantity and discount, so the amounts shown
                // are the saved ones and not those of any recalculation started by the earlier
                // writes.
                subtotal.Value = salesItem.subtotal;
                Netamount.Value = salesItem.Netamount;
                gst.Value = salesItem.GSTper;
                gstvalue.Value = salesItem.GSTamount;
                cess.Value = salesItem.cessper;
                cessvalue.Value = salesItem.cessamount;
            }
        }

        /// <summary>
        /// Builds the two-column label and control layout and wires every event handler. The
        /// subtotal, tax and net boxes are disabled, so only code sets them.
        /// </summary>
        private void InitializeUI(Velnerio.data.SalesOrderItem salesItem = null)
        {
            this.Text = salesItem == null ? "Add SalesOrder Item" : "Edit SalesOrder Item";
            // Set after InitializeComponent, so this size replaces the ClientSize set there.
            this.Width = 850;
            this.Height = 720;
            // Session ids are copied once here; later session changes do not reach a dialog that
            // is already open.
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;

            var header = new Label
            {
                Text = "SalesOrder Item Entry",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Height = 50,
                Dock = DockStyle.Top,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.LightSteelBlue
            };
            this.Controls.Add(header);

            var panel = new Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                Padding = new Padding(20)
            };
            this.Controls.Add(panel);
            // Moving the Fill panel to the front makes it dock last, so it takes the space left
            // below the Top header instead of running underneath it.
            this.Controls.SetChildIndex(panel, 0);

            var table = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true,
                Dock = DockStyle.Top,
                Padding = new Padding(10)
            };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70));
            panel.Controls.Add(table);

            // Each call appends a label and then its control, which the two-column table places as
            // one row: the label in the 30% column, the control in the 70% column.
            void AddFieldToTable(string labelText, Control control)
            {
                var label = new Label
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
            AddFieldToTable("🔍 Search", search);

            Product = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            AddFieldToTable("Product Name", Product);

            Unit = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            AddFieldToTable("Unit", Unit);

            // Whole numbers only, from 1 upward, so the quantity can never be zero.
            quantity = new NumericUpDown { Maximum = 1000000, Minimum = 1, DecimalPlaces = 0, };
            AddFieldToTable("Quantity", quantity);

            // Price per selected unit; the Sale Price box below holds the price per base unit.
            dummyprice = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999, };
            AddFieldToTable("Conversion Price", dummyprice);

            numCostPrice = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            AddFieldToTable("Sale Price", numCostPrice);

            // Capped at 100, so writing a derived percent above 100 throws, and the catch in
            // CalculateAllFields reports it.
            discount = new NumericUpDown { DecimalPlaces = 2, Maximum = 100, Minimum = 0 };
            AddFieldToTable("Discount%", discount);

            discountvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            AddFieldToTable("Discount Value", discountvalue);

            subtotal = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddFieldToTable("Subtotal", subtotal);

            gst = new NumericUpDown { DecimalPlaces = 2, Maximum = 1000000 };
            AddFieldToTable("GST%", gst);

            gstvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddFieldToTable("GST Amount", gstvalue);

            cess = new NumericUpDown { DecimalPlaces = 2, Maximum = 1000000 };
            AddFieldToTable("Cess%", cess);

            cessvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddFieldToTable("Cess Amount", cessvalue);

            Netamount = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddFieldToTable("Net Amount", Netamount);

            Detail = new TextBox();
            AddFieldToTable("Details", Detail);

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

            FlowLayoutPanel btnflp = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Margin = new Padding(10)
            };
            btnflp.Controls.Add(btnSave);
            btnflp.Controls.Add(close);

            // The empty label fills the label column, so the buttons land in the control column.
            table.Controls.Add(new Label());
            table.Controls.Add(btnflp);

            // Each keystroke re-queries the company's products whose name or SKU contains the
            // text, then rebinds the Product combo.
            search.TextChanged += (s, e) =>
            {
                productList = new List<data.product>();
                string dbPath = data.models.GetDBpath();
                // A new connection is opened for every keystroke and disposed when the handler
                // ends.
                using var connection = new SQLiteConnection("Data Source= " + dbPath);
                connection.Open();
                var Query = "SELECT * FROM product WHERE companyid = @comp AND (product_name LIKE @search OR sku LIKE @search) ORDER BY product_name ASC";
                using var dcommand = new SQLiteCommand(Query, connection);
                // Wildcards are added around the text, and the text goes in as a parameter value;
                // any % or _ the user types still acts as a LIKE wildcard.
                dcommand.Parameters.AddWithValue("@search", "%" + search.Text + "%");
                dcommand.Parameters.AddWithValue("@comp", CompanyID);
                using (SQLiteDataReader r = dcommand.ExecuteReader())
                {
                    while (r.Read())
                    {
                        productList.Add(new data.product()
                        {
                            product_name = r["product_name"].ToString(),
                            sku = r["sku"].ToString(),
                            description = r["description"].ToString(),
                            cost_price = Convert.ToDecimal(r["cost_price"]),
                            sale_price = Convert.ToDecimal(r["sale_price"]),
                            discount = Convert.ToInt32(r["discount"]),
                            stock = Convert.ToDecimal(r["stock"]),
                            Unit = r["Unit"].ToString(),
                            Categories = r["Categories"].ToString(),
                            GST = Convert.ToDecimal(r["GST"]),
                            cess = Convert.ToDecimal(r["cess"]),
                            redl = Convert.ToInt32(r["redl"]),
                            product_id = Convert.ToInt32(r["product_id"]),
                            companyid = Convert.ToInt32(r["companyid"]),
                            loginid = Convert.ToInt32(r["loginid"]),

                        });
                    }
                }

                Product.DisplayMember = "display";
                Product.ValueMember = "product_id";
                // Rebinding can change the selection and so run ProductItem_SelectedIndexChanged.
                // Once the form has loaded, that resets quantity, prices and rates to the defaults
                // of the newly selected product.
                Product.DataSource = productList;
            };

            Product.SelectedIndexChanged += ProductItem_SelectedIndexChanged;
            btnSave.Click += BtnSave_Click;
            close.Click += Close_Click;
            subtotal.Enabled = false;
            gst.Enabled = false;
            gstvalue.Enabled = false;
            cess.Enabled = false;
            cessvalue.Enabled = false;
            Netamount.Enabled = false;
            // Controls[1] of a NumericUpDown is its edit box; hooking its TextChanged reacts to
            // typing instead of waiting for the value to be committed. The type check skips the
            // hookup if that child is not a TextBox.
            if (dummyprice.Controls[1] is TextBox dummypriceTextbox) dummypriceTextbox.TextChanged += DummypriceTextBox_TextChanged;
            if (numCostPrice.Controls[1] is TextBox numCostPricetextbox) numCostPricetextbox.TextChanged += CostpriceTextBox_TextChanged;
            if (quantity.Controls[1] is TextBox quantityTextBox) quantityTextBox.TextChanged += QuantityTextBox_TextChanged;
            if (discount.Controls[1] is TextBox discountTextBox) discountTextBox.TextChanged += DiscountperTextBox_TextChanged;
            if (discountvalue.Controls[1] is TextBox discountvalueTextBox) discountvalueTextBox.TextChanged += DiscountvalueTextBox_TextChanged;
            Unit.SelectedIndexChanged += Unit_SelectedIndexChanged;
        }

        /// <summary>
        /// Typing in the conversion price makes it the source that the sale price is derived from.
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

        private Button btnSave, close;

        private void BtnSave_Click(object sender, EventArgs e)
        {
            // Disabled first so a repeated click is not handled while saving. It is re-enabled
            // only when validation fails, because success closes the form.
            btnSave.Enabled = false;
            if (SelectedProID == 0)
            {
                MessageBox.Show("Add Item");
                btnSave.Enabled = true;
                return;
            }
            // sale_price takes costpriceadjusted, the tax-exclusive per-base-unit price, not the
            // box value. Quantity stays in the selected unit, and Unit records which unit that is.
            SalesItem = new Velnerio.data.SalesOrderItem
            {
                product_name = Getproductname(SelectedProID),
                product_id = SelectedProID,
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
        /// Any selection change raised by the combo counts as a unit change here, whatever caused
        /// it.
        /// </summary>
        private void Unit_SelectedIndexChanged(object sender, EventArgs e)
        {
            isUnitChangedManually = true;
            CalculateAllFields();
        }


        /// <summary>
        /// Typing an amount makes the percent the derived field.
        /// </summary>
        private void DiscountvalueTextBox_TextChanged(object sender, EventArgs e)
        {
            if (isProgrammaticChange) return;

            isDiscountPercentChangedByUser = false;
            CalculateAllFields();
        }


        private void DiscountperTextBox_TextChanged(object sender, EventArgs e)
        {
            if (isProgrammaticChange) return;

            isDiscountPercentChangedByUser = true;
            CalculateAllFields();
        }

        /// <summary>
        /// There is no isProgrammaticChange check here, so every change of quantity, whether by
        /// code or by the user, recalculates.
        /// </summary>
        private void QuantityTextBox_TextChanged(object sender, EventArgs e)
        {
            CalculateAllFields();
        }



        /// <summary>
        /// Typing in the sale price makes the conversion price follow it.
        /// </summary>
        private void CostpriceTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!isProgrammaticChange)
            {
                lastEditedPriceSource = PriceSource.CostPrice;
                CalculateAllFields();
            }
        }

        // Load Products
        private void LoadProductData()
        {
            // Loads every product of the company without a search filter and binds the list, then
            // selects the saved product when editing. isFormLoaded is still false at this point,
            // so the selection changes raised here return early from
            // ProductItem_SelectedIndexChanged.
            productList = new List<data.product>();
            string dbPath = data.models.GetDBpath();

            using (var conn = new SQLiteConnection("Data Source= " + dbPath))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand("SELECT  * FROM product WHERE companyid=@comp", conn))
                {
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    using (var reader = cmd.ExecuteReader())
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
                                loginid = Convert.ToInt32(reader["loginid"]),
                            });
                        }
                    }
                }
            }

            Product.DisplayMember = "display";
            Product.ValueMember = "product_id";
            Product.DataSource = productList;

            if (loadingitem != null)
            {
                Product.SelectedValue = loadingitem.product_id;
            }
        }
        /// <summary>
        /// Returns every conversion row of the given type for the product whose base unit matches,
        /// or an empty list when there are none. The result is also kept in unitconversionList.
        /// </summary>
        private List<data.unitconversions> getUnitConversionsByProductId(int productid, string basicunit, string type)
        {
            unitconversionList = new List<data.unitconversions>();
            string dbPath = data.models.GetDBpath();

            using (var conn = new SQLiteConnection("Data Source= " + dbPath))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand("SELECT * FROM unitconversions WHERE Productid = @productId and BaseUnit=@baseUnit and type=@type and companyid=@comp", conn))
                {
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    cmd.Parameters.AddWithValue("@productId", productid);
                    cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                    cmd.Parameters.AddWithValue("@type", type);
                    using (var reader = cmd.ExecuteReader())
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
            }

            return unitconversionList;
        }


        /// <summary>
        /// Looks up one row by product, base unit, converted unit, type and company; callers treat
        /// a null result as a factor of 1.
        /// </summary>
        private data.unitconversions getConversionFactorByProductAndUnit(int productid, string basicunit, string convertedunit, string type)
        {
            data.unitconversions conversion = null;
            string dbPath = data.models.GetDBpath();

            using (var conn = new SQLiteConnection("Data Source= " + dbPath))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(
                    "SELECT * FROM unitconversions WHERE Productid = @productId AND BaseUnit = @baseUnit AND ConvertedUnit = @convertedUnit AND companyid = @comp AND type = @type LIMIT 1", conn))
                {
                    cmd.Parameters.AddWithValue("@productId", productid);
                    cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                    cmd.Parameters.AddWithValue("@convertedUnit", convertedunit);
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    cmd.Parameters.AddWithValue("@type", type);
                    using (var reader = cmd.ExecuteReader())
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
            }

            return conversion; // null if no conversion found
        }





        /// <summary>
        /// Reads the Unit column of the product row; returns an empty string when the product is
        /// not found for this company.
        /// </summary>
        private string getBaseUnitById(int productid)
        {
            string unit = "";
            string dbPath = data.models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source= " + dbPath))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand("SELECT  Unit  FROM product WHERE product_id=@proid and companyid=@comp", conn))
                {
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    cmd.Parameters.AddWithValue("@proid", productid);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            unit = reader["Unit"].ToString();
                        }
                    }
                }
            }
            return unit;
        }

        /// <summary>
        /// Applies a newly chosen product. It builds the unit list with the base unit first and
        /// then each converted unit, copies the product's sale price into both price boxes, resets
        /// quantity to 1, and takes the GST, cess and discount percent from the product before
        /// recalculating.
        /// </summary>
        private void ProductItem_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Returns early during the first binding in LoadProductData, so the saved values of an
            // edited item are not replaced by product defaults.
            if (!isFormLoaded) return;

            List<data.unitconversions> conversions = new List<data.unitconversions>();
            Unitnames = new List<string>();

            if (Product.SelectedItem is data.product selectedProduct)
            {
                string basicUnit = getBaseUnitById(selectedProduct.product_id);
                // Conversions are matched against the Unit value of the bound product row, which
                // is the same column that getBaseUnitById reads.
                conversions = getUnitConversionsByProductId(selectedProduct.product_id, selectedProduct.Unit, "Product");

                Unitnames.Add(basicUnit);
                if (conversions.Count > 0)
                {
                    foreach (var conversion in conversions)
                    {
                        Unitnames.Add(conversion.ConvertedUnit);
                    }
                }

                BasicUnit = basicUnit;
                SelectedProID = selectedProduct.product_id;
                numCostPrice.Value = selectedProduct.sale_price;
                // Both boxes get the same price because the first entry of the rebound unit list
                // is the base unit, whose factor is 1.
                dummyprice.Value = selectedProduct.sale_price;
                Unit.DataSource = Unitnames;
                quantity.Value = 1;
                gst.Value = selectedProduct.GST;
                discount.Value = selectedProduct.discount;
                cess.Value = selectedProduct.cess;
                CalculateAllFields();
            }
        }

        /// <summary>
        /// Central recalculation run by every edit handler. It syncs the two price boxes through
        /// the conversion factor, removes tax from the price for Price Inclusive bills, converts
        /// quantity to base units, reconciles the discount pair, and finally writes subtotal, GST,
        /// cess and net amount.
        /// </summary>
        private void CalculateAllFields()
        {
            try
            {
                decimal qty = quantity.Value;
                // A blank unit combo is read as the base unit, which gives a factor of 1.
                string selectedUnit = string.IsNullOrWhiteSpace(Unit.Text) ? BasicUnit : Unit.Text;
                decimal gstRate = gst.Value;
                decimal cessRate = cess.Value;
                decimal conversionFactor = 1;

                // The factor is the number of base units in the selected unit, and a missing row
                // falls back to 1. Each recalculation with a non-base unit runs this database
                // query again.
                if (selectedUnit != BasicUnit)
                {
                    conversionFactor = getConversionFactorByProductAndUnit(SelectedProID, BasicUnit, selectedUnit, "Product")?.ConversionFactor ?? 1;

                }

                decimal numvalue = numCostPrice.Value;
                decimal dummyvalue = dummyprice.Value;

                // From here until the flag is cleared, writes to the price boxes do not re-enter
                // their handlers.
                isProgrammaticChange = true;

                // After a unit change the sale price is kept and the conversion price follows it:
                // a sale price of 10 with factor 12 gives 120. The source is then reset, so later
                // recalculations leave both boxes alone until the user types in one of them.
                if (isUnitChangedManually)
                {
                    dummyprice.Value = numvalue * conversionFactor;
                    lastEditedPriceSource = PriceSource.None; // forget previous
                }
                else if (lastEditedPriceSource == PriceSource.CostPrice)
                {
                    dummyprice.Value = numvalue * conversionFactor;
                }
                else if (lastEditedPriceSource == PriceSource.DummyPrice)
                {
                    // A conversion price of 120 with factor 12 gives a sale price of 10; a factor
                    // of 0 gives 0 instead of dividing.
                    numvalue = (conversionFactor != 0) ? dummyvalue / conversionFactor : 0;
                    numCostPrice.Value = numvalue;
                }


                isProgrammaticChange = false;

                // Without Price Inclusive, or with no tax, the sale price is already
                // tax-exclusive.
                costpriceadjusted = numvalue;
                // Tax is taken out of the entered price: 118 with 18% total tax gives 118 × 100 /
                // 118 = 100.
                if (BillType == "Price Inclusive" && (gstRate + cessRate) > 0)
                {
                    decimal totalRate = gstRate + cessRate;
                    decimal percentageWithTax = 100 + totalRate;
                    costpriceadjusted = (numvalue * 100) / percentageWithTax;
                }

                // Quantity is converted to base units: 2 boxes with factor 12 make 24, so at 10
                // each the base total is 240.
                decimal newquantity = qty * conversionFactor;

                decimal basetotal = costpriceadjusted * newquantity;
                decimal discpercent = discount.Value;
                decimal discountamt = discountvalue.Value;
                // When both discount fields are zero nothing is reconciled. Otherwise, the field
                // the user did not type in last is rewritten from the other one, under the
                // programmatic flag.
                if (discpercent != 0 || discountamt != 0)
                {
                    if (isDiscountPercentChangedByUser)
                    {
                        // Percent drives the amount: 10% of 240 is 24.
                        discountamt = basetotal * discpercent / 100;
                        isProgrammaticChange = true;
                        discountvalue.Value = discountamt;
                        isProgrammaticChange = false;
                    }

                    else
                    {
                        // Amount drives the percent: 24 on 240 is 10%; a zero base total gives 0%.
                        discpercent = basetotal != 0 ? (discountamt * 100 / basetotal) : 0;
                        isProgrammaticChange = true;
                        discount.Value = discpercent;
                        isProgrammaticChange = false;
                    }
                }
                // Tax is charged on the discounted amount: 240 − 24 = 216, GST at 18% is 38.88,
                // cess is 0, and the net is 254.88.
                decimal _subtotal = basetotal - discountamt;
                decimal gstAmount = _subtotal * gstRate / 100;
                decimal cessAmount = _subtotal * cessRate / 100;
                decimal net = _subtotal + gstAmount + cessAmount;

                subtotal.Value = _subtotal;
                gstvalue.Value = gstAmount;
                cessvalue.Value = cessAmount;
                Netamount.Value = net;

                // Cleared only on success; after an exception the unit flag stays set for the next
                // recalculation.
                isUnitChangedManually = false;
            }
            catch (Exception ex)
            {
                // The flag is reset here so that an exception, such as a value beyond a control's
                // Maximum, does not leave the price and discount handlers ignoring the user.
                isProgrammaticChange = false;
                MessageBox.Show("Error calculating fields: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        private void AddEditSalesOrderItemForm_Load(object sender, EventArgs e)
        {
            // Binding happens before isFormLoaded is set, so product defaults are not applied
            // during it.
            LoadProductData();
            isFormLoaded = true;
            if (loadingitem == null)
            {
                // A new item gets the defaults of whichever product is selected after binding;
                // with no products, SelectedItem is null and nothing is filled.
                ProductItem_SelectedIndexChanged(Product, EventArgs.Empty);
            }

        }


        /// <summary>
        /// Rebuilds the unit combo for a product, with the base unit first and then every converted
        /// unit from its Product-type conversions. The constructor uses it for an edited item.
        /// </summary>
        private void loadunit(int productid)
        {

            List<data.unitconversions> conversions = new List<data.unitconversions>();
            Unitnames = new List<string>();

            string basicunit= getBaseUnitById(productid);
            conversions = getUnitConversionsByProductId(productid, basicunit,"Product");

            Unitnames.Add(basicunit);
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
        /// Fetches the product name for the saved item through data.models, using company 1 when no
        /// company is set.
        /// </summary>
        private string Getproductname(int productid)
        {

            data.models mod = new data.models();
            string dbPath = data.models.GetDBpath();

            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                var selectedProduct = mod.getProductById(productid, conn, CompanyID ?? 1);
                return selectedProduct.product_name;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets base form properties and hooks Load; it runs before InitializeUI, whose size
        /// settings override the ones set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Name = "AddEditSalesOrderItemForm";
            this.Text = "AddEditSalesOrderItemForm";
            this.Load += AddEditSalesOrderItemForm_Load;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Which price box the user typed in last: CostPrice is the Sale Price box, DummyPrice is
        /// the Conversion Price box.
        /// </summary>
        private enum PriceSource
        {
            None,
            CostPrice,
            DummyPrice
        }
    }
}
