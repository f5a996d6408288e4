/*
 * Runs a modal dialog that adds or edits one service line on a bill. The user picks a service from
 * the company's rows in the SQLite `suppliers` table, picks one of its units, and enters quantity,
 * price and discount; the form then derives subtotal, GST, cess and net amount. The constructor
 * builds the controls and restores an item being edited, and the Load event binds the product list
 * afterwards. Every edit handler funnels into CalculateAllFields. That method keeps the base-unit
 * price and the selected-unit price in step through a `unitconversions` factor, removes tax in
 * "Price Inclusive" mode and reconciles discount percent with discount amount. Shared flags tell
 * it which field drove the change and stop handlers from re-entering while it writes values back;
 * Save packs the result into SalesItem and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;


namespace Velnerio.returns
{
    /// <summary>
    /// Construction order matters: InitializeComponent wires Load, InitializeUI builds every
    /// control the constructor then fills, and the product list is only bound later when Load
    /// fires.
    /// </summary>
    public class AddEditServiceItemForm : Form
    {
        /// <summary>
        /// Only the exact string "Price Inclusive" changes behaviour: the constructor grosses the
        /// stored price up by GST plus cess and CalculateAllFields strips it back out; any other
        /// value, null included, treats the entered price as tax-exclusive.
        /// </summary>
        public string BillType { get; set; }
        /// <summary>
        /// Stays null until BtnSave_Click builds it, just before DialogResult becomes OK; its
        /// sale_price is the pre-tax price per base unit taken from costpriceadjusted.
        /// </summary>
        public Serviceitem SalesItem { get; private set; }
        private int? salesitem = null;
        private int? CompanyID = null;
        private int? LoginID = null;

        private TextBox search;
        private ComboBox Product, Unit;
        private NumericUpDown quantity, numCostPrice, discount, discountvalue, subtotal, gst, gstvalue, cess, cessvalue, Netamount,dummyprice;
        private TextBox Detail, batchno,  slotno;
        private DateTimePicker mfgdate, expirydate;

        /// <summary>
        /// Rebuilt from scratch by both the search box and LoadProductData and bound as Product's
        /// DataSource, so Product.SelectedItem is a `suppliers` record from the latest query.
        /// </summary>
        private List<suppliers> productList;
        /// <summary>
        /// Replaced by a new list on every getUnitConversionsByProductId call, so it only ever
        /// holds the last product's conversions.
        /// </summary>
        private List<unitconversions> unitconversionList;
        /// <summary>
        /// Base unit of the selected product; numCostPrice is priced per this unit, and a Unit
        /// selection equal to it means a conversion factor of 1.
        /// </summary>
        private string BasicUnit;
        /// <summary>
        /// Zero means no product has been chosen yet, and BtnSave_Click refuses to save in that
        /// state.
        /// </summary>
        private int SelectedProID = 0;
        /// <summary>
        /// Price per base unit after any tax has been removed in Price Inclusive mode; written by
        /// CalculateAllFields and saved as sale_price.
        /// </summary>
        decimal costpriceadjusted = 0;
        /// <summary>
        /// Decides which discount field is authoritative: true recomputes the amount from the
        /// percent, false recomputes the percent from the amount.
        /// </summary>
        bool isDiscountPercentChangedByUser = false;
        /// <summary>
        /// Raised while CalculateAllFields writes into price or discount boxes so their TextChanged
        /// handlers return early instead of recursing into another recalculation.
        /// </summary>
        bool isProgrammaticChange = false;
        /// <summary>
        /// Stays false until Load has bound the product list, so selection changes raised during
        /// construction and binding do not overwrite the edited item's values.
        /// </summary>
        private bool isFormLoaded = false;
        private List<string> Unitnames;
        /// <summary>
        /// The item passed in for editing, or null when adding; Load uses it to reselect the
        /// product and to decide whether to populate from the first product.
        /// </summary>
        private Serviceitem loadingitem = null;
        /// <summary>
        /// Records which of the two linked price boxes the user last typed in, so
        /// CalculateAllFields knows which one to derive from the other.
        /// </summary>
        private PriceSource lastEditedPriceSource = PriceSource.None;
        /// <summary>
        /// Set by a Unit selection change and cleared at the end of a successful recalculation;
        /// while set, it takes precedence over lastEditedPriceSource.
        /// </summary>
        private bool isUnitChangedManually = false;
        private Button btnSave;
        private Button close;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// None leaves both price boxes untouched; CostPrice derives the conversion price;
        /// DummyPrice derives the per-base-unit sale price.
        /// </summary>
        private enum PriceSource
        {
            None = 0,
            CostPrice = 1,
            DummyPrice = 2
        }

        /// <summary>
        /// With no item, the form stays empty until Load picks the first product. With an item,
        /// each Value assignment below updates a control's inner text box and can fire the
        /// TextChanged handlers wired in InitializeUI, so partial recalculations run along the way.
        /// </summary>
        public AddEditServiceItemForm(Serviceitem salesItem = null, string billtype = null)
        {
            InitializeComponent();
            InitializeUI(salesItem);
            loadingitem = salesItem;
            if (salesItem != null)
            {
                BillType = billtype;
                decimal finalPrice = 0;
                // The stored sale_price is pre-tax, so for inclusive bills it is grossed up to the
                // tax-inclusive figure the user edits; CalculateAllFields strips the tax again.
                if (BillType == "Price Inclusive")
                {

                    if (salesItem.GSTper + salesItem.cessper > 0)
                    {

                        decimal gstPercentage = salesItem.GSTper;
                        decimal cessPercentage = salesItem.cessper;

                        decimal totalTax = gstPercentage + cessPercentage;


                        decimal basePrice = salesItem.sale_price;
                        // For example, a sale_price of 100 with 18% GST and 0% cess gives 100 +
                        // 100 × 18 / 100 = 118, and CalculateAllFields later turns 118 back into
                        // 118 × 100 / 118 = 100.
                        decimal priceWithGST = basePrice + (basePrice * totalTax / 100);
                        numCostPrice.Value = priceWithGST;
                        finalPrice = priceWithGST;

                    }
                    else {   
                         finalPrice = salesItem.sale_price;
                        numCostPrice.Value = salesItem.sale_price;
                    }
                }
                else { 
                    numCostPrice.Value = salesItem.sale_price;
                    finalPrice = salesItem.sale_price;
                }

                // Set before loadunit so that any recalculation triggered by binding the units
                // looks up conversions for this product.
                SelectedProID = salesItem.supplier_id;
                Product.SelectedText = salesItem.service_name;
                // Assigning the unit list as DataSource can raise SelectedIndexChanged and so run
                // Unit_SelectedIndexChanged before BasicUnit is set on the next lines.
                loadunit(salesItem.supplier_id);
                Unit.SelectedItem = salesItem.Unit;
                decimal factor = 1m;
                string baseunit = getBaseUnitById(SelectedProID);
                BasicUnit = baseunit;
                // When the item was saved in a converted unit, the price per base unit is scaled
                // up to a price per saved unit; with no conversion row the factor stays 1.
                if (salesItem.Unit != baseunit)
                {
                    var conv = getConversionFactorByProductAndUnit(SelectedProID, baseunit, salesItem.Unit, "Services");
                    factor = conv?.ConversionFactor ?? 1m;
                }

                // Adjust the cost/dummy price
                decimal conversionPrice = finalPrice * factor;
                // For example, a base price of 10 with a factor of 12 shows 120 as the conversion
                // price.
                dummyprice.Value = conversionPrice;

                // Setting the discount percent before the discount value leaves
                // isDiscountPercentChangedByUser false, so the last recalculation treats the
                // stored amount as authoritative and re-derives the percent.
                quantity.Value = salesItem.quantity;
                Detail.Text = salesItem.Detail;
                discount.Value = salesItem.discountper;
                discountvalue.Value = salesItem.discount;
                subtotal.Value = salesItem.subtotal;
                Netamount.Value = salesItem.Netamount;
                gst.Value = salesItem.GSTper;
                gstvalue.Value = salesItem.GSTamount;
                cess.Value = salesItem.cessper;
                cessvalue.Value = salesItem.cessamount;
                // Recomputes subtotal, GST, cess and net amount from the restored inputs,
                // replacing the stored totals that were just assigned.
                CalculateAllFields();

            }
        }




        /// <summary>
        /// Builds every control in code, in a two-column label/control grid, and wires the handlers
        /// that drive CalculateAllFields.
        /// </summary>
        private void InitializeUI(Serviceitem salesItem = null)
        {
            Text = salesItem == null ? "Add Service Item" : "Edit Service Item";
            Width = 850;
            Height = 720;
            // The company id read here scopes every product and unit-conversion query in this
            // form.
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            var header = new Label
            {
                Text = "Service Item Entry",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Height = 50,
                Dock = DockStyle.Top,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.LightSteelBlue
            };
            Controls.Add(header);


            var panel = new Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                Padding = new Padding(20)
            };
            Controls.Add(panel);
            // Docking is laid out in reverse child order, so moving the Fill panel to index 0
            // makes it take only the space left below the top-docked header.
            Controls.SetChildIndex(panel, 0);


            var table = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true,
                Dock = DockStyle.Top,
                Padding = new Padding(10)
            };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30F));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70F));
            panel.Controls.Add(table);

            // Adds one label and then one control, which fills exactly one row of the two-column
            // table.
            void AddLabeledControl(string labelText, Control control)
            {
                var lbl = new Label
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

                table.Controls.Add(lbl);
                table.Controls.Add(control);
            }
            search = new TextBox();
            AddLabeledControl("🔍 Search", search);
            // Re-queries on every keystroke with a substring match on service_name or HSNcode, so
            // an empty box lists all of the company's services; rebinding can change Product's
            // selection and, once the form has loaded, reset units and prices from the first
            // match.
            search.TextChanged += (s, e) =>
            {
                productList = new List<suppliers>();

                var dbPath = models.GetDBpath();
                using (var conn = new SQLiteConnection("Data Source=  " + dbPath))
                {
                    conn.Open();
                    var cmd = new SQLiteCommand("SELECT * FROM suppliers WHERE companyid = @comp AND (service_name LIKE @search or HSNcode Like @search) ORDER BY service_name ASC", conn);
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
                Product.DisplayMember = "service_name";

                Product.ValueMember = "supplier_id";

                // Assigning DataSource last, after the display and value members, makes the combo
                // show service names backed by supplier_id.
                Product.DataSource = productList;


            };

            Product = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            Product.SelectedIndexChanged += ProductItem_SelectedIndexChanged;

            AddLabeledControl("Product Name", Product);

            Unit = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            AddLabeledControl("Unit", Unit);


            // A Minimum of 1 means quantity can never be zero, so actualQty and the subtotal are
            // only zero when the price is.
            quantity = new NumericUpDown { Maximum = 1000000, Minimum = 1, DecimalPlaces = 0 };
            AddLabeledControl("Quantity", quantity);


            dummyprice = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            AddLabeledControl("Conversion Price", dummyprice);
            // A Minimum of 1 means any assignment below 1 throws, which is why
            // ProductItem_SelectedIndexChanged clamps the product's cost price.
            numCostPrice = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999, Minimum = 1 };
            AddLabeledControl("Sale Price", numCostPrice);
            // Capped at 100, so a derived percent above 100 cannot be shown and its assignment
            // throws into CalculateAllFields' catch.
            discount = new NumericUpDown { DecimalPlaces = 2, Maximum = 100 ,Minimum =0 };
            AddLabeledControl("Discount%", discount);
            discountvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            AddLabeledControl("Discount Value", discountvalue);
            // The derived totals are disabled so they can only change through CalculateAllFields.
            subtotal = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue, Enabled=false};
            AddLabeledControl("Subtotal", subtotal);

            gst = new NumericUpDown { DecimalPlaces = 2, Maximum = 1000000, Enabled = false };
            AddLabeledControl("GST%", gst);
            gstvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue, Enabled = false };
            AddLabeledControl("GST Amount", gstvalue);
            cess = new NumericUpDown { DecimalPlaces = 2, Maximum = 1000000, Enabled = false };
            AddLabeledControl("Cess%", cess);
            cessvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue, Enabled = false };
            AddLabeledControl("Cess Amount", cessvalue);
            Netamount = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue, Enabled = false };
            AddLabeledControl("Net Amount", Netamount);

            Detail = new TextBox();
            AddLabeledControl("Details", Detail);
            batchno = new TextBox();
            AddLabeledControl("Batch No", batchno);
            mfgdate = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy HH:mm:ss" };
            AddLabeledControl("Mfg Date", mfgdate);
            expirydate = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy HH:mm:ss" };
            AddLabeledControl("Expiry Date", expirydate);
            slotno = new TextBox();
            AddLabeledControl("Slot No", slotno);

            // Buttons
            btnSave = new Button { Text = "Save", Width = 100, BackColor = Color.ForestGreen, ForeColor = Color.White, Font = new Font("Segoe UI", 9, FontStyle.Regular), FlatStyle = FlatStyle.Flat, Height = 35 };
            btnSave.FlatAppearance.BorderSize = 0;
            btnSave.FlatAppearance.MouseOverBackColor = Color.SeaGreen;
            close = new Button { Text = "Close", Width = 100, BackColor = Color.Firebrick, ForeColor = Color.White, Font = new Font("Segoe UI", 9, FontStyle.Regular), FlatStyle = FlatStyle.Flat, Height = 35 };
            close.FlatAppearance.BorderSize = 0;
            close.FlatAppearance.MouseOverBackColor = Color.IndianRed;


            var buttonPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true, Margin = new Padding(10) };
            buttonPanel.Controls.Add(btnSave);
            buttonPanel.Controls.Add(close);

            // An empty label fills the label column so the buttons land in the control column of
            // the last row.
            table.Controls.Add(new Label()); // For label column
            table.Controls.Add(buttonPanel);

            btnSave.Click += BtnSave_Click;
            close.Click += Close_Click;

            // Event wiring
            if (dummyprice.Controls[1] is TextBox dummypriceTextBox)
            {
                dummypriceTextBox.TextChanged += DummypriceTextBox_TextChanged;
            }
            if (numCostPrice.Controls[1] is TextBox numCostPriceTextBox)
            {
                numCostPriceTextBox.TextChanged += CostpriceTextBox_TextChanged;
            }
            if (quantity.Controls[1] is TextBox qtyTextBox)
            {
                qtyTextBox.TextChanged += QuantityTextBox_TextChanged;
            }
            if (discount.Controls[1] is TextBox discountPercentTextBox)
            {
                discountPercentTextBox.TextChanged += DiscountperTextBox_TextChanged;
            }
            if (discountvalue.Controls[1] is TextBox discountValueTextBox)
            {
                discountValueTextBox.TextChanged += DiscountvalueTextBox_TextChanged;
            }
            Unit.SelectedIndexChanged += Unit_SelectedIndexChanged;

        }
        /// <summary>
        /// Marks the conversion price as the source, so CalculateAllFields divides it by the factor
        /// to get the base-unit sale price.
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
            Close();
        }

        /// <summary>
        /// Builds SalesItem from the current control values and closes with OK; nothing is written
        /// to the database here.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {

            // Disabled first so a double click cannot submit twice; it is re-enabled only on the
            // validation failure path.
            btnSave.Enabled = false;

            if (SelectedProID == 0)
            {
                MessageBox.Show("Add Item");
                btnSave.Enabled = true;
                return;
            }
            // sale_price takes costpriceadjusted, the pre-tax base-unit price, not the value shown
            // in the Sale Price box; Unit stores the selected unit's text.
            SalesItem = new Serviceitem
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

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Fires for both user picks and DataSource rebinding; the flag makes the next calculation
        /// rebuild the conversion price from the base-unit price.
        /// </summary>
        private void Unit_SelectedIndexChanged(object sender, EventArgs e)
        {
            isUnitChangedManually = true;
            CalculateAllFields();
        }

        /// <summary>
        /// Typing an amount makes the amount authoritative, so the percent is recomputed from it.
        /// </summary>
        private void DiscountvalueTextBox_TextChanged(object sender, EventArgs e)
        {
            if (isProgrammaticChange) return;
            isDiscountPercentChangedByUser = false;

            CalculateAllFields();

        }

        /// <summary>
        /// Typing a percent makes the percent authoritative, so the amount is recomputed from it.
        /// </summary>
        private void DiscountperTextBox_TextChanged(object sender, EventArgs e)
        {
            if (isProgrammaticChange) return;

            isDiscountPercentChangedByUser = true;

            CalculateAllFields();
        }

        /// <summary>
        /// No guard is needed because CalculateAllFields never writes to quantity, so this cannot
        /// loop.
        /// </summary>
        private void QuantityTextBox_TextChanged(object sender, EventArgs e)
        {
            CalculateAllFields();
        }

        /// <summary>
        /// Marks the base-unit sale price as the source, so CalculateAllFields multiplies it by the
        /// factor to refresh the conversion price.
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
        /// Called from Load only; binds all of the company's services and, when editing, reselects
        /// the edited one while isFormLoaded is still false so its restored values survive.
        /// </summary>
        private void LoadProductData()
        {
            productList = new List<suppliers>();

            var dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                var cmd = new SQLiteCommand("SELECT * FROM suppliers WHERE companyid = @comp", conn);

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
            Product.DisplayMember = "service_name";

            Product.ValueMember = "supplier_id";

            Product.DataSource = productList;
            if (loadingitem != null) { Product.SelectedValue = loadingitem.supplier_id; 

            }
        }

        /// <summary>
        /// Returns every conversion from the given base unit for one product, type and company; an
        /// empty list means the product only offers its base unit.
        /// </summary>
        private List<unitconversions> getUnitConversionsByProductId(int productid, string basicunit3, string type)
        {
            unitconversionList = new List<unitconversions>();

            var dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                var cmd = new SQLiteCommand("SELECT * FROM unitconversions WHERE Productid = @productId and BaseUnit=@baseUnit and type=@type and companyid=@comp", conn);

                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@productId", productid);
                cmd.Parameters.AddWithValue("@baseUnit", basicunit3);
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
                            loginid = Convert.ToInt32(reader["loginid"])
                        });
                    }
                }
            }
            return unitconversionList;
        }

        /// <summary>
        /// Returns the first matching conversion row, or null when none exists, in which case
        /// callers fall back to a factor of 1.
        /// </summary>
        private unitconversions getConversionFactorByProductAndUnit(int productid, string basicunit3, string convertedunit,string type)
        {
            unitconversions result = null;

            var dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();

                var cmd = new SQLiteCommand(
                    "SELECT * FROM unitconversions WHERE Productid = @productId AND BaseUnit = @baseUnit AND ConvertedUnit = @convertedUnit AND companyid = @comp AND type = @type LIMIT 1",
                    conn
                );

                cmd.Parameters.AddWithValue("@productId", productid);
                cmd.Parameters.AddWithValue("@baseUnit", basicunit3);
                cmd.Parameters.AddWithValue("@convertedUnit", convertedunit);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@type", type);

                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        result = new unitconversions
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

            return result;
        }

        /// <summary>
        /// Reads the product's Unit column as its base unit; returns an empty string when no row
        /// matches the id and company.
        /// </summary>
        private string getBaseUnitById(int productid)
        {
            string baseUnit = "";

            var dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();

                var cmd = new SQLiteCommand(
                    "SELECT  Unit  FROM suppliers WHERE supplier_id=@proid and companyid=@comp",
                    conn
                );
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@proid", productid);


                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        baseUnit = reader["Unit"].ToString();
                    }

                }
            }
            return baseUnit;

        }

        /// <summary>
        /// Resets the line for the chosen service: it rebuilds the unit list, loads price and tax
        /// rates, sets quantity to 1 and recalculates.
        /// </summary>
        private void ProductItem_SelectedIndexChanged(object sender, EventArgs e)
        {

            // Ignored during construction and initial binding; Load calls this method directly
            // once binding is done.
            if (!isFormLoaded) return;
            List<unitconversions> unitlist = new List<unitconversions>();
            Unitnames = new List<string>();
            var selectedProducts = Product.SelectedItem as suppliers;

            if (selectedProducts != null)
            {
                string baseunit = getBaseUnitById(selectedProducts.supplier_id);
                // The unit list starts with the base unit followed by each converted unit, so a
                // fresh binding selects the base unit.
                unitlist = getUnitConversionsByProductId(selectedProducts.supplier_id, selectedProducts.Unit, "Services");
                Unitnames.Add(baseunit);
                if (unitlist.Count > 0)
                {

                    foreach (var item in unitlist)
                    {
                        Unitnames.Add(item.ConvertedUnit);
                    }
                }
                BasicUnit = baseunit;
                SelectedProID = selectedProducts.supplier_id;
                // The product cost is clamped to numCostPrice's Minimum of 1, so a cost of 0 shows
                // as 1, while the conversion price box takes the raw cost.
                numCostPrice.Value = Math.Max(numCostPrice.Minimum, (decimal)selectedProducts.cost_price);
                dummyprice.Value = (decimal)selectedProducts.cost_price;
                // Rebinding resets the selected unit, which can fire Unit_SelectedIndexChanged and
                // flag a unit change for the next calculation.
                Unit.DataSource = Unitnames;
                quantity.Value = 1;
                gst.Value = selectedProducts.gst;
                cess.Value = selectedProducts.cess;
                                // Runs after GST and cess are set so the totals use the new
                                // product's tax rates.
                                CalculateAllFields();

            }
        }


        /// <summary>
        /// The single calculation every handler calls. It syncs the two price boxes through the
        /// unit factor, derives the pre-tax base price, applies the discount, adds GST and cess,
        /// and writes the results back. Any exception is reported in a message box instead of
        /// propagating.
        /// </summary>
        private void CalculateAllFields()
        {
            try
            {
             
                decimal qty = quantity.Value;
                // A blank Unit, for example before any list is bound, is treated as the base unit.
                string selectedUnit = string.IsNullOrWhiteSpace(Unit.Text) ? BasicUnit : Unit.Text;
                decimal gstPercent = gst.Value;
                decimal cessPercent = cess.Value;
                decimal conversionFactor = 1;

                // Each call for a non-base unit queries the database for the factor; a missing row
                // gives 1.
                if (selectedUnit != BasicUnit)
                {
                    var conv = getConversionFactorByProductAndUnit(SelectedProID, BasicUnit, selectedUnit,"Services");

                    conversionFactor = conv?.ConversionFactor ?? 1;
                }
                decimal costprice = numCostPrice.Value;
                decimal dumcostprice = dummyprice.Value;

                // Raised around the writes below so the price boxes' TextChanged handlers do not
                // mark themselves as the source and recurse.
                isProgrammaticChange = true;

                // A unit change wins over either price source and recomputes the conversion price
                // from the base-unit sale price.
                if (isUnitChangedManually)
                {
                    dummyprice.Value = costprice * conversionFactor;
                    lastEditedPriceSource = PriceSource.None; // Reset to allow recalculating from dummyPrice later
                }
                else if (lastEditedPriceSource == PriceSource.CostPrice)
                {
                    dummyprice.Value = costprice * conversionFactor;
                }
                else if (lastEditedPriceSource == PriceSource.DummyPrice)
                {
                    // For example, a conversion price of 120 with a factor of 12 gives 10; a
                    // result below 1 violates numCostPrice's Minimum and throws into the catch.
                    costprice = conversionFactor != 0 ? dumcostprice / conversionFactor : 0;
                    numCostPrice.Value = costprice;
                }

                isProgrammaticChange = false;



                // Without tax stripping, the adjusted price is just the base-unit sale price.
                costpriceadjusted = costprice;
                

                // Inclusive prices have tax removed with price × 100 / (100 + GST% + cess%); for
                // example, 118 at 18% GST and 0% cess gives 100. With zero combined tax, the price
                // passes through unchanged.
                if (BillType == "Price Inclusive" && (gstPercent + cessPercent) > 0)
                {
                    decimal totalTax = gstPercent + cessPercent;
                    decimal totalPercent = 100m + totalTax;
                    costpriceadjusted = (costprice * 100m) / totalPercent;

                }

                // Quantity is counted in the selected unit, so it is converted to base units; for
                // example, 2 at a factor of 12 is 24, and at a price of 10 the pre-discount
                // subtotal is 240.
                decimal actualQty = qty * conversionFactor;
                decimal subTotalBeforeDisc = costpriceadjusted * actualQty;

                decimal discountPercent = discount.Value;
                decimal discountAmount = discountvalue.Value;

                // With both discount fields at zero, neither is recomputed and the subtotal is
                // undiscounted.
                if (discountPercent != 0 || discountAmount != 0)
                {
                    if (isDiscountPercentChangedByUser)
                    {
                        // For example, 10% of 240 gives an amount of 24.
                        discountAmount = subTotalBeforeDisc * discountPercent / 100m;
                        isProgrammaticChange = true;
                        discountvalue.Value = discountAmount;
                        isProgrammaticChange = false;
                    }
                    else
                    {
                        // For example, an amount of 24 on 240 gives 10%; an amount above the
                        // subtotal yields over 100%, which exceeds discount's Maximum and throws
                        // into the catch.
                        discountPercent = subTotalBeforeDisc != 0
                            ? (discountAmount * 100m) / subTotalBeforeDisc
                            : 0;
                        isProgrammaticChange = true;
                        discount.Value = discountPercent;
                        isProgrammaticChange = false;
                    }
                }

                decimal subTotalAfterDisc = subTotalBeforeDisc - discountAmount;
                decimal gstAmount = subTotalAfterDisc * gstPercent / 100m;
                decimal cessAmount = subTotalAfterDisc * cessPercent / 100m;
                decimal totalAmount = subTotalAfterDisc + gstAmount + cessAmount;

                subtotal.Value = subTotalAfterDisc;
                this.gstvalue.Value = gstAmount;
                cessvalue.Value = cessAmount;
                Netamount.Value = totalAmount;
                // Cleared only on success, so after an exception the next calculation still treats
                // the unit as freshly changed.
                isUnitChangedManually = false;
            }
            catch (Exception es)
            {
                // Lowering the flag here keeps later user edits from being ignored when a write
                // failed while it was raised.
                isProgrammaticChange = false;
                MessageBox.Show("Error calculating fields: " + es.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }



        /// <summary>
        /// Binds products first, then opens the isFormLoaded gate, so selection events raised
        /// during binding cannot overwrite an edited item's restored values.
        /// </summary>
        private void AddEditServiceItemForm_Load(object sender, EventArgs e)
        {
            LoadProductData();

            isFormLoaded = true;
            if (loadingitem == null)
            {
                // For a new item, the first product in the list is loaded explicitly, because its
                // selection happened while the gate was closed.
                ProductItem_SelectedIndexChanged(Product, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the same base-plus-converted unit list as ProductItem_SelectedIndexChanged, but
        /// by product id, for the edit path in the constructor.
        /// </summary>
        private void loadunit(int productid)
        {
            List<unitconversions> unitlist = new List<unitconversions>();
            Unitnames = new List<string>();

            string baseunit = getBaseUnitById(productid);
            unitlist = getUnitConversionsByProductId(productid, baseunit, "Services");
            Unitnames.Add(baseunit);
            if (unitlist.Count > 0)
            {

                foreach (var item in unitlist)
                {
                    Unitnames.Add(item.ConvertedUnit);
                }
            }
            Unit.DataSource = Unitnames;
        }


        /// <summary>
        /// Reads service_name from the supplier record fetched by id on a fresh connection, passing
        /// 1 as the company id when CompanyID is null.
        /// </summary>
        private string Getservicename(int productid)
        {
            var helper = new models();
            string dbpath = models.GetDBpath();

            string servicename;

            using (var conn = new SQLiteConnection($"Data Source={dbpath}"))
            {
                conn.Open();
                var supplier = helper.GetSupplierById(productid, CompanyID ?? 1, conn);

                servicename = supplier.service_name;
            }
            return servicename;

        }

        /// <summary>
        /// Releases the designer container when disposing managed resources; the controls built in
        /// InitializeUI are disposed with the form's control tree.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Hooks the Load event; the size set here is later overridden by the Width and Height
        /// assigned in InitializeUI.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            Name = "AddEditServiceItemForm";
            Text = "AddEditServiceItemForm";
            Load += AddEditServiceItemForm_Load;
            ResumeLayout(false);
        }
    }
}
