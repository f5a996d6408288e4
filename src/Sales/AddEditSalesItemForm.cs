/*
 * A WinForms dialog for adding or editing one sales line. The user picks a product of the
 * session's company from a SQLite database, chooses a unit, and enters quantity, price and
 * discount. The form keeps subtotal, GST, cess and net amount in step, and on Save exposes the
 * result as SalesItem and BatchStock with DialogResult.OK. The constructor builds the controls
 * through InitializeUI and, in edit mode, pre-fills them; AddEditSalesItemForm_Load then binds the
 * product list. Every input handler funnels into CalculateAllFields. That method uses
 * lastEditedPriceSource and isUnitChangedManually to decide which price to derive, and
 * isProgrammaticChange keeps the form's own writes from re-entering the handlers.
 */
using Velnerio.data;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;

namespace Velnerio.Sales;

public partial class AddEditSalesItemForm : Form
{
    /// <summary>
    /// Compared with "Price Inclusive" in CalculateAllFields and the constructor; when equal, the
    /// typed sale price is treated as already including GST plus cess.
    /// </summary>
    public string BillType { get; set; }
    /// <summary>
    /// Null until BtnSave_Click succeeds; the caller reads it after the dialog returns OK.
    /// </summary>
    public SalesItem SalesItem { get; private set; }
    /// <summary>
    /// Filled together with SalesItem on Save, always with trans_id 0 and transtype "Sales".
    /// </summary>
    public batchstock BatchStock { get; private set; }
    int? salesitem;
    TextBox search;
    ComboBox Product;
    ComboBox Unit;
    NumericUpDown quantity, numCostPrice, discount, discountvalue, subtotal, gst, gstvalue, cess, cessvalue, Netamount, dummyprice;
    TextBox Detail, batchno, slotno;
    DateTimePicker mfgdate, expirydate;
    List<product> productList = new List<product>();
    List<unitconversions> unitconversionList = new List<unitconversions>();
    /// <summary>
    /// The selected product's base unit from the product table; a Unit selection equal to it uses
    /// conversion factor 1.
    /// </summary>
    string BasicUnit;
    /// <summary>
    /// Zero means no product is selected yet, and BtnSave_Click refuses to save in that state.
    /// </summary>
    int SelectedProID = 0;
    int? CompanyID, LoginID;
    /// <summary>
    /// Per-base-unit price before tax, set by CalculateAllFields; this, not the typed Sale Price,
    /// is saved as sale_price.
    /// </summary>
    decimal costpriceadjusted = 0;
    /// <summary>
    /// True when Discount% drives Discount Value; false when the value drives the percentage.
    /// </summary>
    bool isDiscountPercentChangedByUser = false;
    /// <summary>
    /// Raised while the code itself writes price or discount boxes, so their TextChanged handlers
    /// skip the write instead of treating it as a user edit and recursing.
    /// </summary>
    bool isProgrammaticChange = false;
    /// <summary>
    /// Binding a DataSource fires SelectedIndexChanged, so ProductItem_SelectedIndexChanged ignores
    /// events until the load handler sets this.
    /// </summary>
    bool isFormLoaded = false;
    List<string> Unitnames = new List<string>();
    /// <summary>
    /// The item passed to the constructor; null in add mode. LoadProductData uses it to reselect
    /// the product, and the load handler uses it to skip the first-product reset.
    /// </summary>
    private SalesItem loadingitem = null;

    private PriceSource lastEditedPriceSource = PriceSource.None;
    /// <summary>
    /// Set by every Unit selection event and cleared only at the end of a successful
    /// CalculateAllFields.
    /// </summary>
    private bool isUnitChangedManually = false;
    Button btnSave, close;

    /// <summary>
    /// Tracks which price field was last edited by the user:
    /// the Conversion Price (dummyPrice) or the Sale Price (Costprice)
    /// </summary>
    /// 
    private enum PriceSource
    {
        /// <summary>
        /// With None, CalculateAllFields leaves both price boxes as they are and uses Sale Price as
        /// typed.
        /// </summary>
        None,
        CostPrice,
        DummyPrice
    }
    #region designs and initializer

    /// <summary>
    /// This will handle the manual dummyprice box text changed 
    /// and convert the price and set the CostPrice Accordingly
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DummypriceTextBox_TextChanged(object sender, EventArgs e)
    {
        // Writes made by CalculateAllFields arrive here with isProgrammaticChange set and are
        // ignored, which prevents a feedback loop between the two price boxes.
        if (!isProgrammaticChange)
        {
            lastEditedPriceSource = PriceSource.DummyPrice;
            CalculateAllFields();
        }
    }

    /// <summary>
    /// This will show the designs and UI and load the 
    /// button and several actions
    /// </summary>
    /// <param name="salesItem"></param>
    private void InitializeUI(SalesItem salesItem = null)
    {
        this.Text = salesItem == null ? "Add Sales Item" : "Edit Sales Item";
        this.Width = 850;
        this.Height = 720;
        // Read once at construction; every query in this form filters on CompanyID.
        CompanyID = SessionData.SelectedCompanyId;
        LoginID = SessionData.SelectedLoginId;

        Label title = new Label
        {
            Text = "Sales Item Entry",
            Font = new Font("Segoe UI", 14, FontStyle.Bold),
            Height = 50,
            Dock = DockStyle.Top,
            TextAlign = ContentAlignment.MiddleCenter,
            BackColor = Color.LightSteelBlue
        };


        this.Controls.Add(title);

        // Panel with scroll support
        Panel mainPanel = new Panel
        {
            Dock = DockStyle.Fill,
            AutoScroll = true,
            Padding = new Padding(20)
        };

        this.Controls.Add(mainPanel);
        // Moving the Fill panel to index 0 makes it dock last, so it fills the space left below
        // the top-docked title instead of sitting under it.
        this.Controls.SetChildIndex(mainPanel, 0);

        // TableLayoutPanel with 2 columns
        TableLayoutPanel table = new TableLayoutPanel
        {
            ColumnCount = 2,
            AutoSize = true,
            Dock = DockStyle.Top,
            Padding = new Padding(10)
        };
        table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30)); // Label column
        table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70)); // Control column
        mainPanel.Controls.Add(table);

        #region find controls and load the product to grid 
        search = new TextBox();
        AddRow("🔍 Search", search);

        Product = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        AddRow("Product Name", Product);

        Unit = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        AddRow("Unit", Unit);

        // Whole units of at least 1; the stock check resets to this Minimum when stock is short.
        quantity = new NumericUpDown
        {
            Maximum = 1000000,
            DecimalPlaces = 0,
            Minimum = 1
        };
        AddRow("Quantity", quantity);

        // Price per selected unit, equal to Sale Price times the unit's conversion factor, e.g. 10
        // × 12 = 120 per box of 12.
        dummyprice = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
        AddRow("Conversion Price", dummyprice);

        numCostPrice = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
        AddRow("Sale Price", numCostPrice);

        // Percentage limited to 0–100; writing a derived percentage outside that range throws, and
        // the catch in CalculateAllFields reports it.
        discount = new NumericUpDown { DecimalPlaces = 2, Maximum = 100, Minimum = 0 };
        AddRow("Discount%", discount);

        discountvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
        AddRow("Discount Value", discountvalue);

        // Derived totals are written without rounding or clamping, so their boxes accept any
        // decimal value.
        subtotal = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
        AddRow("Subtotal", subtotal);

        gst = new NumericUpDown { DecimalPlaces = 2, Maximum = 1000000 };
        AddRow("GST%", gst);

        gstvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
        AddRow("GST Amount", gstvalue);

        cess = new NumericUpDown { DecimalPlaces = 2, Maximum = 1000000 };
        AddRow("Cess%", cess);

        cessvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
        AddRow("Cess Amount", cessvalue);

        Netamount = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
        AddRow("Net Amount", Netamount);

        Detail = new TextBox();
        AddRow("Details", Detail);

        batchno = new TextBox();
        AddRow("Batch No", batchno);

        mfgdate = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy HH:mm:ss" };
        AddRow("Mfg Date", mfgdate);

        expirydate = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy HH:mm:ss" };
        AddRow("Expiry Date", expirydate);

        slotno = new TextBox();
        AddRow("Slot No", slotno);

        btnSave = new Button { Text = "Save", Width = 100, BackColor = Color.ForestGreen, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9, FontStyle.Regular), Height = 35 };
        btnSave.FlatAppearance.BorderSize = 0;
        btnSave.FlatAppearance.MouseOverBackColor = Color.SeaGreen;

        close = new Button { Text = "Close", Width = 100, BackColor = Color.Firebrick, FlatStyle = FlatStyle.Flat, ForeColor = Color.White, Font = new Font("Segoe UI", 9, FontStyle.Regular), Height = 35 };
        close.FlatAppearance.BorderSize = 0;
        close.FlatAppearance.MouseOverBackColor = Color.IndianRed;

        // FlowLayoutPanel for buttons
        FlowLayoutPanel gridbuttons = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.LeftToRight,
            AutoSize = true,
            Margin = new Padding(10)
        };
        gridbuttons.Controls.Add(btnSave);
        gridbuttons.Controls.Add(close);
        #endregion
        // The blank label fills the label column so the button row lands in the control column.
        table.Controls.Add(new Label()); // empty label for alignment
        table.Controls.Add(gridbuttons);

        // Event handlers
        search.TextChanged += Search_TextChanged;
        Product.SelectedIndexChanged += ProductItem_SelectedIndexChanged;
        btnSave.Click += BtnSave_Click;
        close.Click += Close_Click;

        // The derived amounts are read-only, and GST% and cess% can only come from the product
        // record.
        subtotal.Enabled = false;
        gst.Enabled = false;
        gstvalue.Enabled = false;
        cess.Enabled = false;
        cessvalue.Enabled = false;
        Netamount.Enabled = false;
        // Attach TextChanged event handler to the internal TextBox of the dummyprice NumericUpDown control
        if (dummyprice.Controls[1] is TextBox dummyTextBox)
        {
            dummyTextBox.TextChanged += DummypriceTextBox_TextChanged;
        }
        // Attach TextChanged event handler to the internal TextBox of the numCostPrice NumericUpDown control
        if (numCostPrice.Controls[1] is TextBox textBox)
        {
            textBox.TextChanged += CostpriceTextBox_TextChanged;
        }
        // Attach TextChanged event handler to the internal TextBox of the quantity NumericUpDown control
        if (quantity.Controls[1] is TextBox quantitytextbox)
        {
            quantitytextbox.TextChanged += QuantityTextBox_TextChanged;
        }
        // Attach TextChanged event handler to the internal TextBox of the discountper NumericUpDown control
        if (discount.Controls[1] is TextBox discountpertxtbox)
        {
            discountpertxtbox.TextChanged += DiscountperTextBox_TextChanged;
        }
        // Attach TextChanged event handler to the internal TextBox of the discount NumericUpDown control
        if (discountvalue.Controls[1] is TextBox discounttxtbox)
        {
            discounttxtbox.TextChanged += DiscountvalueTextBox_TextChanged;
        }
        // This event also fires when code assigns Unit.DataSource, so a product switch or edit
        // load is treated like a manual unit change.
        Unit.SelectedIndexChanged += Unit_SelectedIndexChanged;
        // Helper method to add label & control
        void AddRow(string labelText, Control control)
        {
            Label label = new Label
            {
                Text = labelText,
                AutoSize = true,
                Anchor = AnchorStyles.Right,
                TextAlign = ContentAlignment.MiddleRight,
                Margin = new Padding(5),
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41) 
            };

            // Every input control gets the same width so the column lines up.
            control.Margin = new Padding(5);
            control.Width = 250;

            table.Controls.Add(label);
            table.Controls.Add(control);
        }
        // Filters the product list by name or SKU as the user types
        void Search_TextChanged(object? sender, EventArgs e)
        {
            productList = new List<product>();
            string path = models.GetDBpath();
            using (var connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                SQLiteCommand command = new SQLiteCommand("SELECT * FROM product WHERE companyid = @comp AND (product_name LIKE @search OR sku LIKE @search) ORDER BY product_name ASC", connection);
                // Wrapping the text in % gives a substring match on name or SKU; empty text
                // matches every product of the company.
                command.Parameters.AddWithValue("@search", "%" + search.Text + "%");
                command.Parameters.AddWithValue("@comp", CompanyID);
                using (var reader = command.ExecuteReader())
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
        }
    }

    private void Close_Click(object? sender, EventArgs e)
    {
        // No DialogResult is set here, so a modal caller receives Cancel and SalesItem stays null.
        this.Close();
    }


    private void BtnSave_Click(object? sender, EventArgs e)
    {
        // Disabled against double clicks; it is re-enabled only on the validation failure, because
        // success closes the form.
        btnSave.Enabled = false;
        if (SelectedProID == 0)
        {
            MessageBox.Show("Add Item");
            btnSave.Enabled = true;
            return;
        }
        // quantity stays in the selected unit while sale_price is the pre-tax price per base unit
        // from CalculateAllFields.
        SalesItem = new SalesItem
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
            Detail = Detail.Text.ToString(),
        };
        // Create and populate BatchStock with the batch info
        BatchStock = new batchstock
        {
            batchno = batchno.Text,
            mfgdate = mfgdate.Value,
            expirydate = expirydate.Value,
            slotno = slotno.Text,
            quantity = quantity.Value,
            product_id = SelectedProID,
            trans_id = 0,
            transtype = "Sales"
        };


        // OK tells the caller that SalesItem and BatchStock are ready.
        DialogResult = DialogResult.OK;
        this.Close();
    }

    #endregion
    #region calculation events
    /// <summary>
    /// This will be triggred when the unit of measure drop down 
    /// item will be selected 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Unit_SelectedIndexChanged(object? sender, EventArgs e)
    {
        // Forces the next calculation to keep Sale Price and re-derive Conversion Price for the
        // new unit.
        isUnitChangedManually = true;
        CalculateAllFields();
    }
    
    private void DiscountvalueTextBox_TextChanged(object sender, EventArgs e)
    {
        // Typing a discount value makes the percentage the derived field.
        if (isProgrammaticChange) return;
        isDiscountPercentChangedByUser = false;
        CalculateAllFields();
    }
    private void DiscountperTextBox_TextChanged(object sender, EventArgs e)
    {
        // Typing a percentage makes the discount value the derived field.
        if (isProgrammaticChange) return;
        isDiscountPercentChangedByUser = true;
        CalculateAllFields();
    }

    private void QuantityTextBox_TextChanged(object sender, EventArgs e)
    {
        // When the owner record's AllowNegative is "NO", the requested quantity is converted to
        // base units and compared with stock before recalculating. This runs for programmatic
        // quantity changes too, since there is no isProgrammaticChange guard. CompanyID falls back
        // to 1 when the session has none.
        models m = new models();
        string dbpath = models.GetDBpath();
        using (var conn = new SQLiteConnection($"Data Source={dbpath}"))
        {
            conn.Open();
            ownerinformation info = m.GetOwnerInformation(CompanyID.GetValueOrDefault(1), conn);
            if (info.AllowNegative == "NO")
            {
                string? selectedUnit = Unit.SelectedItem as string;
                decimal quantty = 0;
                var product = m.getProductById(SelectedProID, conn,CompanyID.GetValueOrDefault(1));
                // With no product found, e.g. SelectedProID still 0, the stock check is skipped.
                if (product != null)
                {
                    decimal stock = product.stock;
                    quantty = quantity.Value;
                    var Conversions = m.getmapping(selectedUnit, SelectedProID, "Product", conn, CompanyID.GetValueOrDefault(1));
                    // The quantity is scaled only when getmapping returns a row whose
                    // ConvertedUnit equals the selected unit; otherwise it counts as base units.
                    if (Conversions != null && selectedUnit == Conversions.ConvertedUnit)
                    {
                        quantty = quantty * Conversions.ConversionFactor;
                    }
                    // Example: stock 20, unit Box with factor 12, quantity 2 gives 24, which is
                    // short by 4, so the message shows and quantity resets to 1.
                    if (stock - quantty < 0)
                    {
                        MessageBox.Show("In Sufficient Stock");
                        // This reset changes the text and re-enters this handler, which rechecks
                        // with 1 and recalculates; the return skips the calculation for the
                        // rejected value.
                        quantity.Value = quantity.Minimum;
                        return;
                    }
                }
            }
        }
        // Reached when negatives are allowed or stock is sufficient.
        CalculateAllFields();
    }

    /// <summary>
    /// This will be triggered whenever the cost price changed 
    /// and the respective other Fields will be updated
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CostpriceTextBox_TextChanged(object sender, EventArgs e)
    {
        if (!isProgrammaticChange)
        {
            // Marks Sale Price as the authority, so Conversion Price is derived from it.
            lastEditedPriceSource = PriceSource.CostPrice;
            CalculateAllFields();
        }
    }

    /// <summary>
    /// This handles the all Calculation whenever
    /// any primary field(Cost Price,Gst,Cess) changed
    /// </summary>
    private void CalculateAllFields()
    {
        // The catch below reports any failure, including a value outside a target control's
        // Minimum/Maximum range.
        try
        {
            // Get primary values
            decimal quantityValue = quantity.Value;
            // An empty unit box falls back to the base unit, giving factor 1.
            string? unit = string.IsNullOrWhiteSpace(Unit.Text) ? BasicUnit : Unit.Text;
            decimal gstPercent = gst.Value;
            decimal cessPercent = cess.Value;
            decimal conversionFactor = 1;
            // A missing conversion row also yields factor 1, so prices and quantities are then
            // treated as base units.
            if (unit != BasicUnit)
            {
                conversionFactor = getConversionFactorByProductAndUnit(
                    SelectedProID, BasicUnit, unit, "Product")?.ConversionFactor ?? 1;
            }
            decimal costPrice = numCostPrice.Value;
            decimal dummyPrice = dummyprice.Value;
            // Set before writing the price boxes so their handlers do not re-enter this method.
            isProgrammaticChange = true;
            // Handle price synchronization based on what was last changed
            if (isUnitChangedManually)
            {
                // Unit changed - preserve cost price, update dummy price
                dummyprice.Value = costPrice * conversionFactor;
                // Reset the flag
                lastEditedPriceSource = PriceSource.None;
            }
            else if (lastEditedPriceSource == PriceSource.CostPrice)
            {
                // Cost price was changed manually - update dummy price
                dummyprice.Value = costPrice * conversionFactor;
            }
            else if (lastEditedPriceSource == PriceSource.DummyPrice)
            {
                // Dummy price was changed manually - update cost price
                costPrice = conversionFactor != 0 ? dummyPrice / conversionFactor : 0;
                numCostPrice.Value = costPrice;
            }

            // Cleared before the discount section, which raises it again around each of its own
            // writes.
            isProgrammaticChange = false;
            // Calculate subtotal and amounts with proper precision handling
            decimal actualconversion;
            costpriceadjusted = costPrice;
            // Price Inclusive strips the combined tax rate out of the typed price. Example: 118
            // with GST 18 and cess 0 gives 118 × 100 / 118 = 100, and adding tax back on the
            // subtotal later returns to 118 per unit.
            if (BillType== "Price Inclusive" && gstPercent+cessPercent > 0)
            {
                decimal tax = gstPercent + cessPercent;
                decimal total = tax + 100;
                costpriceadjusted = (costPrice * 100) / total;

            }
            // Quantity in base units times the pre-tax base-unit price. Example: 2 boxes × 12 = 24
            // units at 100 gives 2400.
            actualconversion = quantityValue * conversionFactor;
            decimal base_amount = costpriceadjusted * actualconversion;
            decimal discountPercent = discount.Value;
            decimal discountValue = discountvalue.Value;

            // Handle discount calculations with tolerance for decimal precision
            if (discountPercent != 0 || discountValue != 0)
            {
                if (isDiscountPercentChangedByUser)
                {
                    // Calculate discount value from percentage
                    discountValue = base_amount * discountPercent / 100;
                    isProgrammaticChange = true;
                    discountvalue.Value = discountValue;
                    isProgrammaticChange = false;
                }
                else
                {
                    // Calculate discount percentage from value
                    discountPercent = base_amount != 0 ? (discountValue * 100) / base_amount : 0;
                    isProgrammaticChange = true;
                    discount.Value = discountPercent;
                    isProgrammaticChange = false;
                }
            }

            // Tax is charged on the discounted amount. Example: 1000 − 50 = 950, GST 18% adds 171,
            // so the net is 1121 with no cess.
            decimal calculatedSubtotal = base_amount - discountValue;

            // Calculate GST and Cess amounts
            decimal gstAmount = calculatedSubtotal * gstPercent / 100;
            decimal cessAmount = calculatedSubtotal * cessPercent / 100;
            decimal netAmount = calculatedSubtotal + gstAmount + cessAmount;

            // Update UI with calculated values
            subtotal.Value = calculatedSubtotal;
            gstvalue.Value = gstAmount;
            cessvalue.Value = cessAmount;
            Netamount.Value = netAmount;

            // Reset unit change flag after calculations are complete
            isUnitChangedManually = false;
        }
        catch (Exception ex)
        {
            // Without this reset after an exception, the price and discount handlers would stay
            // muted.
            isProgrammaticChange = false;
            MessageBox.Show($"Error calculating fields: {ex.Message}", "Error",
                          MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
    #endregion
    #region componenet initial load
    /// <summary>
    /// This method initial Load 
    /// </summary>
    ///<param name="sender"/>
    ///<param name="e"/>
    private void AddEditSalesItemForm_Load(object? sender, EventArgs e)
    {
        // Products are bound while isFormLoaded is still false, so the binding's selection event
        // is ignored.
        LoadProductData();
        isFormLoaded = true;
        if (loadingitem == null)
        {
            // In add mode the first product's values are applied once; in edit mode this is
            // skipped so the values filled by the constructor remain.
            ProductItem_SelectedIndexChanged(Product, EventArgs.Empty);
        }
    }
    /// <summary>
    /// Builds the Unit list for edit mode: the base unit first, then each converted unit configured
    /// for the product.
    /// </summary>
    void loadunit(int productid)
    {
        List<unitconversions> unitconversionList = new List<unitconversions>();
        Unitnames = new List<string>();
        string baseunit = getBaseUnitById(productid);
        unitconversionList = getUnitConversionsByProductId(productid, baseunit, "Product");
        Unitnames.Add(baseunit);
        if (unitconversionList.Count > 0)
        {
            foreach (var item in unitconversionList)
            {
                Unitnames.Add(item.ConvertedUnit);
            }
        }
        // Rebinding selects the first entry and fires Unit_SelectedIndexChanged.
        Unit.DataSource = Unitnames;
    }
    #endregion
    #region Editing the existing Saleitem
    /// <summary>
    /// With a salesItem but no batchStock, loadingitem is still set, so the product is reselected
    /// on load but no field is filled here.
    /// </summary>
    public AddEditSalesItemForm(SalesItem? salesItem = null, batchstock? batchStock = null, string? billtype = null)
    {
        InitializeComponent();
        InitializeUI(salesItem);
        loadingitem = salesItem;
        if (salesItem != null && batchStock != null)
        {
            // BillType is assigned only on this edit path; in add mode it keeps whatever the
            // caller set through the property.
            BillType = billtype;
            decimal costprice = 0;
            if (BillType== "Price Inclusive"){
                if(salesItem.GSTper + salesItem.cessper > 0)
                {
                    decimal gstper = salesItem.GSTper;
                    decimal cessper = salesItem.cessper;
                    decimal tot = gstper + cessper;
                    decimal sp = salesItem.sale_price;
                    // Reverses the pre-tax conversion done in CalculateAllFields. Example: stored
                    // 100 with 18% total tax shows 118.
                    decimal incl = sp + ((sp * tot) / 100);

                    numCostPrice.Value = incl;
                    costprice = incl;

                }
                else
                {
                    costprice = salesItem.sale_price;
                    numCostPrice.Value = salesItem.sale_price;
                }
            }
            else
            {
                numCostPrice.Value = salesItem.sale_price;
                costprice = salesItem.sale_price;
            }
            SelectedProID = salesItem.product_id;
            // Fills the Unit list before selecting the saved unit, since SelectedItem must be one
            // of the bound names.
            loadunit(salesItem.product_id);
            Product.SelectedText = salesItem.product_name;

            Unit.SelectedItem = salesItem.Unit;

            decimal conversionfactor = 1;

            // Get the base unit from products
            string baseunit = getBaseUnitById(SelectedProID);
            // Set here because ProductItem_SelectedIndexChanged does not run for an edit load.
            BasicUnit = baseunit;

            if (salesItem.Unit != baseunit)
            {
                var Unitconversionfactor = getConversionFactorByProductAndUnit(SelectedProID, baseunit, salesItem.Unit, "Product");
                conversionfactor = Unitconversionfactor?.ConversionFactor ?? 1;
            }
            // Conversion Price is Sale Price times the saved unit's factor, the same rule
            // CalculateAllFields uses.
            decimal num2 = costprice * conversionfactor;
            dummyprice.Value = num2;
            quantity.Value = salesItem.quantity;
            Detail.Text = salesItem.Detail;
            // Setting these hooked controls can trigger recalculations while the fields are still
            // partly filled.
            discount.Value = salesItem.discountper;
            discountvalue.Value = salesItem.discount;
            // The saved totals are assigned after quantity and discount, so they replace anything
            // those recalculations wrote.
            subtotal.Value = salesItem.subtotal;
            Netamount.Value = salesItem.Netamount;
            gst.Value = salesItem.GSTper;
            gstvalue.Value = salesItem.GSTamount;
            cess.Value = salesItem.cessper;
            cessvalue.Value = salesItem.cessamount;
            batchno.Text = batchStock.batchno;
            mfgdate.Value = batchStock.mfgdate;
            expirydate.Value = batchStock.expirydate;
            slotno.Text = batchStock.slotno;
        }
    }
    #endregion
    #region Database Loading events for product ,units, conversion,gst and Cess
    /// <summary>
    /// this Method load the product data into the Combobox
    /// </summary>
    private void LoadProductData()
    {
        // Loads every product of the company, in query order, into the shared productList.
        productList = new List<product>();
        string path = models.GetDBpath();
        using (var connection = new SQLiteConnection("Data Source=" + path))
        {
            connection.Open();
            SQLiteCommand command = new SQLiteCommand("SELECT  * FROM product WHERE companyid=@comp", connection);
            command.Parameters.AddWithValue("@comp", CompanyID);
            using (var reader = command.ExecuteReader())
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
        // In edit mode the saved product is reselected by id; isFormLoaded is still false, so this
        // does not reset the fields.
        if (loadingitem != null)
        {
            Product.SelectedValue = loadingitem.product_id;
        }
    }
    /// <summary>
    /// Fetches all unit conversions for a given product and base unit.
    /// </summary>
    /// <param name="productid">The ID of the product to filter by.</param>
    /// <param name="basicunit">The base unit.</param>
    /// <returns>List of unitconversions objects.</returns>
    private List<unitconversions> getUnitConversionsByProductId(int productid, string basicunit, string type)
    {
        // Also replaces the unitconversionList field, not just the returned list.
        unitconversionList = new List<unitconversions>();
        string path = models.GetDBpath();
        using (var connection = new SQLiteConnection("Data Source= " + path))
        {
            connection.Open();
            string query = "SELECT * FROM unitconversions WHERE Productid = @productId and BaseUnit=@baseUnit and type=@type and companyid=@comp";
            SQLiteCommand command = new SQLiteCommand(query, connection);
            command.Parameters.AddWithValue("@comp", CompanyID);
            command.Parameters.AddWithValue("@productId", productid);
            command.Parameters.AddWithValue("@baseUnit", basicunit);
            command.Parameters.AddWithValue("@type", type);
            using (var reader = command.ExecuteReader())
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
    /// Gets the Conversion factor by product by unitconversions
    /// </summary>
    /// <param name="productid"></param>
    /// <param name="basicunit"></param>
    /// <param name="convertedunit"></param>
    /// <returns></returns>
    private unitconversions? getConversionFactorByProductAndUnit(int productid, string basicunit, string convertedunit, string type)
    {
        // Stays null when no row matches; both callers then fall back to factor 1.
        unitconversions UnitConversion = null;
        string dbPath = models.GetDBpath();
        using (var sqlCon = new SQLiteConnection("Data Source= " + dbPath))
        {
            sqlCon.Open();
            var sqlCmd = new SQLiteCommand(
                @"SELECT * FROM unitconversions 
              WHERE Productid = @productId AND BaseUnit = @baseUnit AND ConvertedUnit = @convertedUnit AND companyid = @comp AND type = @type
              LIMIT 1", sqlCon);

            sqlCmd.Parameters.AddWithValue("@productId", productid);
            sqlCmd.Parameters.AddWithValue("@baseUnit", basicunit);
            sqlCmd.Parameters.AddWithValue("@convertedUnit", convertedunit);
            sqlCmd.Parameters.AddWithValue("@comp", CompanyID);
            sqlCmd.Parameters.AddWithValue("@type", type);
            using (var reader = sqlCmd.ExecuteReader())
            {
                // Only the first matching row is used because of LIMIT 1.
                if (reader.Read())
                {
                    UnitConversion = new unitconversions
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
        return UnitConversion;
    }
    /// <summary>
    /// Add Dropdown for Basic unit based on the product
    /// </summary>
    /// <param name="productid"></param>
    /// <returns></returns>
    private string getBaseUnitById(int productid)
    {
        // Returns an empty string when the product id is not found for this company.
        string unitname = "";
        string path = models.GetDBpath();
        using (var connection = new SQLiteConnection("Data Source= " + path))
        {
            connection.Open();
            SQLiteCommand command = new SQLiteCommand("SELECT  Unit  FROM product WHERE product_id=@proid and companyid=@comp", connection);
            command.Parameters.AddWithValue("@comp", CompanyID);
            command.Parameters.AddWithValue("@proid", productid);
            using (var reader = command.ExecuteReader())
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
    /// This load data and handle all the Product related events and calculation
    /// </summary>
    /// <param name="sender"/>
    /// <param name="e"/>
    private void ProductItem_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Skips the binding events raised while LoadProductData runs.
        if (!isFormLoaded)
        {
            return; // Skip execution if form is still loading
        }
        List<unitconversions> unitconversionList = new List<unitconversions>();
        Unitnames = new List<string>();
        if (Product.SelectedItem is product selectedProduct)
        {
            string baseunit = getBaseUnitById(selectedProduct.product_id);
            // The conversion lookup uses the Unit value held on the bound product, while the base
            // unit above is re-read from the database.
            unitconversionList = getUnitConversionsByProductId(selectedProduct.product_id, selectedProduct.Unit, "Product");

            Unitnames.Add(baseunit);

            if (unitconversionList.Count > 0)
            {
                foreach (var item in unitconversionList)
                {
                    Unitnames.Add(item.ConvertedUnit);
                }
            }
            // BasicUnit and SelectedProID must be set before CalculateAllFields runs at the end of
            // this method.
            BasicUnit = baseunit;
            SelectedProID = selectedProduct.product_id;
            // Both price boxes start at the product's sale price, which matches the base unit that
            // the rebuilt list selects first (factor 1).
            dummyprice.Value = selectedProduct.sale_price;
            numCostPrice.Value = selectedProduct.sale_price;
            Unit.DataSource = Unitnames;
            // Resetting to 1 also runs the stock check in QuantityTextBox_TextChanged.
            quantity.Value = 1;
            gst.Value = selectedProduct.GST;
            discount.Value = selectedProduct.discount;
            cess.Value = selectedProduct.cess;
            // Recomputes all derived fields from the new product's price, tax rates and discount.
            CalculateAllFields();
        }
    }
    #endregion
    /// <summary>
    /// Get the product name associated with given ProductID
    /// </summary>
    /// <param name="productid"></param>
    /// <returns></returns>
    string Getproductname(int productid)
    {
        models m = new models();
        string path = models.GetDBpath();
        using (var connection = new SQLiteConnection("Data Source=" + path))
        {
            connection.Open();
            // Uses company 1 when the session has no company, as the stock check does.
            return m.getProductById(productid, connection, CompanyID.GetValueOrDefault(1)).product_name;
        }
    }
}
