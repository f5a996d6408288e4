/*
 * Windows Forms dialog that collects one purchase line and its batch details, reading products,
 * base units and unit conversions for the session's company from a SQLite database. Choosing a
 * product fills the unit list, catalog cost, tax and discount. Every edit to quantity, price,
 * discount or unit leads into CalculateAllFields, which derives subtotal, GST, cess and net
 * amount. Form-level flags (isFormLoaded, isProgrammaticChange, lastEditedPriceSource,
 * isUnitChangedManually, isDiscountPercentChangedByUser) decide which field is the source and keep
 * handlers from re-entering while code writes values. In edit mode the constructor fills the
 * controls before Load binds the product list; Save builds PurchaseItem and BatchStock and closes
 * with DialogResult.OK for the caller to read.
 */
using Velnerio.data;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;

namespace Velnerio
{
    public class AddEditPurchaseItemForm : Form
    {
        private int? purchaseitem;
        /// <summary>
        /// Both ids are copied from SessionData in InitializeUI; CompanyID is passed to every query
        /// so only that company's products and conversions are seen.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;
        private TextBox search;
        private ComboBox Product;
        /// <summary>
        /// Holds the product's base unit first, followed by each converted unit found for it.
        /// </summary>
        private ComboBox Unit;
        private NumericUpDown quantity;
        /// <summary>
        /// Cost per base unit. In "Price Inclusive" bills it holds the tax-inclusive figure, and
        /// CalculateAllFields strips the tax out.
        /// </summary>
        private NumericUpDown numCostPrice;     
        private NumericUpDown discount;
        private NumericUpDown discountvalue;
        private NumericUpDown subtotal;
        private NumericUpDown gst;
        private NumericUpDown gstvalue;
        private NumericUpDown cess;
        private NumericUpDown cessvalue;
        private NumericUpDown Netamount;
        /// <summary>
        /// Price for one of the selected unit, kept equal to cost price × conversion factor. With
        /// 12 base units per box and a cost of 10, it shows 120.
        /// </summary>
        private NumericUpDown dummyprice;
        private TextBox Detail;
        private TextBox batchno;
        private TextBox slotno;
        private DateTimePicker mfgdate;
        private DateTimePicker expirydate;
        private Button btnSave;
        private Button close;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Replaced on every search keystroke and on Load, then used as the Product combo's
        /// DataSource.
        /// </summary>
        List<product> productList;
        List<unitconversions> unitconversionList;
        /// <summary>
        /// Unit column of the selected product. CalculateAllFields compares the chosen unit against
        /// it to decide whether a conversion factor is looked up.
        /// </summary>
        string BasicUnit=string.Empty;
        /// <summary>
        /// Zero means no product has been chosen yet; BtnSave_Click refuses to save in that state.
        /// </summary>
        int SelectedProID = 0;
        /// <summary>
        /// Tax-exclusive cost per base unit from the last calculation. It feeds the line amount and
        /// is saved as PurchaseItem.cost_price.
        /// </summary>
        decimal costpriceadjusted=0;
        /// <summary>
        /// True after the percent box was typed in, so the amount is derived from the percent;
        /// false makes the typed amount the source instead.
        /// </summary>
        bool isDiscountPercentChangedByUser = false;
        /// <summary>
        /// Set while code writes price or discount fields, so the edit-box handlers for those
        /// fields ignore the resulting TextChanged events.
        /// </summary>
        bool isProgrammaticChange = false;
        /// <summary>
        /// Stays false until LoadProductData has bound the product list. Until then,
        /// ProductItem_SelectedIndexChanged does nothing, so binding cannot overwrite values filled
        /// in by the constructor.
        /// </summary>
        private bool isFormLoaded = false; // Flag to control initial event handling

        /// <summary>
        /// Only the value "Price Inclusive" changes the math: entered cost prices are then treated
        /// as including GST and cess.
        /// </summary>
        public string BillType { get; set; }
        /// <summary>
        /// Filled only by a successful Save; remains null if the dialog is closed any other way.
        /// </summary>
        public data.PurchaseItem PurchaseItem { get; private set; }
        public data.batchstock BatchStock { get; private set; }
        List<string> Unitnames;
        /// <summary>
        /// The item being edited, or null when adding. LoadProductData uses it to reselect the
        /// product, and Load uses it to skip the default product fill.
        /// </summary>
        PurchaseItem loaditem = null;
        /// <summary>
        /// Records which of the two price boxes the user typed in last, so CalculateAllFields knows
        /// which one to derive from the other.
        /// </summary>
        enum PriceSource { None, CostPrice, DummyPrice }
        PriceSource lastEditedPriceSource = PriceSource.None;
        
        /// <summary>
        /// Set by the Unit combo handler; for one calculation it makes the conversion price follow
        /// the cost price, whatever price was edited last.
        /// </summary>
        bool isUnitChangedManually = false;

        /// <summary>
        /// Builds the layout first, because the edit branch below writes into controls that
        /// InitializeUI creates. All three arguments are optional; edit values are applied only
        /// when both the item and its batch are supplied.
        /// </summary>
        public AddEditPurchaseItemForm(data.PurchaseItem purchaseItem = null, data.batchstock batchStock = null, string billtype = null)
        {
            InitializeComponent();
           
           
            InitializeUI(purchaseItem);           
            loaditem = purchaseItem;
            // BillType is assigned only on this path, so in add mode it stays null unless the
            // caller sets the property.
            if (purchaseItem != null && batchStock != null)
            {
               
                BillType = billtype;
                decimal costpriceadjusted = 0;
                // A stored cost is tax-exclusive, so the inclusive figure is rebuilt for display:
                // cost 100 with GST 18 and cess 2 shows 120. CalculateAllFields later divides it
                // back out: 120 × 100 / 120 = 100.
                if (BillType == "Price Inclusive")
                {
                    if (purchaseItem.GSTper + purchaseItem.cessper > 0)
                    {
                        decimal gstPercent = purchaseItem.GSTper;
                        decimal cessPercent = purchaseItem.cessper;
                        decimal totaltax = gstPercent + cessPercent;

                        // NumericUpDown throws ArgumentOutOfRangeException for values outside its
                        // range, so the rebuilt price must stay within 0–999999.
                        decimal tx= purchaseItem.cost_price + (purchaseItem.cost_price * totaltax / 100);
                        numCostPrice.Value = tx;
                        costpriceadjusted = tx;
                    }                  
                    else
                    {
                        costpriceadjusted = purchaseItem.cost_price;
                        numCostPrice.Value = purchaseItem.cost_price;
                    }
                }
                else
                {
                    numCostPrice.Value = purchaseItem.cost_price;
                    costpriceadjusted = purchaseItem.cost_price;
                }

                this.SelectedProID = purchaseItem.product_id;
                loadunit(purchaseItem.product_id);
                Unit.SelectedItem = purchaseItem.Unit;
                decimal conversionFactor = 1;

                // The conversion factor converts from the base unit to the item's saved unit; when
                // the row is missing, or the unit is the base unit, the factor stays 1.
                BasicUnit = getBaseUnitById(this.SelectedProID);

                if (purchaseItem.Unit!= BasicUnit)
                {
                    var conversion = getConversionFactorByProductAndUnit(this.SelectedProID, BasicUnit, purchaseItem.Unit,"Product");
                    conversionFactor = conversion?.ConversionFactor ?? 1;
                }
                // Conversion price for one saved unit, e.g. adjusted cost 10 × factor 12 = 120.
                decimal dumpri = costpriceadjusted * conversionFactor;
                dummyprice.Value = dumpri ;

                // The remaining fields are copied as stored rather than recalculated. Quantity
                // must be at least 1 and discount % at most 100, or the control setters throw.
                this.quantity.Value = purchaseItem.quantity;
                Detail.Text = purchaseItem.Detail;
                this.discount.Value = purchaseItem.discountper;
                discountvalue.Value = purchaseItem.discount;
                subtotal.Value = purchaseItem.TotalPrice;
                this.Netamount.Value = purchaseItem.Netamount;
                this.gst.Value = purchaseItem.GSTper;
                this.gstvalue.Value = purchaseItem.GSTamount;
                this.cess.Value = purchaseItem.cessper;
                this.cessvalue.Value = purchaseItem.cessamount;
                this.batchno.Text = batchStock.batchno;
                this.mfgdate.Value = batchStock.mfgdate;
                this.expirydate.Value = batchStock.expirydate;
                this.slotno.Text = batchStock.slotno;




            }
        }

        /// <summary>
        /// Builds every control in code and wires the handlers, so the recalculation events exist
        /// before the constructor or Load writes any values. The size set here replaces the one
        /// from InitializeComponent, because this runs after it.
        /// </summary>
        private void InitializeUI(data.PurchaseItem purchaseItem = null)
        {
            this.Text = purchaseItem == null ? "Add PurchaseItem" : "Edit PurchaseItem";
            this.Width = 850;
            this.Height = 720;
            // Company and login come from the current session; a null CompanyID makes every
            // company-filtered query match nothing.
            this.CompanyID = SessionData.SelectedCompanyId;
            this.LoginID = SessionData.SelectedLoginId;

            var title = new Label
            {
                Text = "Purchase Item Entry",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Height = 50,
                Dock = DockStyle.Top,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.LightSteelBlue
            };
            Controls.Add(title);

            var panel = new Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                Padding = new Padding(20)
            };
            this.Controls.Add(panel);
            // Moving the fill panel to index 0 makes it dock last, so it takes the space left
            // below the top-docked title instead of sliding underneath it.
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

            // Adds a label and then its control to the two-column table, which places them left
            // and right on the same row. Call order therefore decides the row order.
            void AddRow(string labelText, Control control)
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
            AddRow("🔍 Search",  search);

            Product = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            AddRow("Product Name", Product);

            Unit = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            AddRow("Unit", Unit);

            // Minimum 1 keeps the line quantity positive; the calculation multiplies by it
            // directly.
            quantity = new NumericUpDown { Maximum = 1000000, DecimalPlaces = 0, Minimum = 1 };
            AddRow("Quantity",  quantity);

            dummyprice = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            AddRow("Conversion Price", dummyprice);

             numCostPrice = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999  };
            AddRow("Cost Price", numCostPrice);
           

            discount = new NumericUpDown { DecimalPlaces = 2, Maximum = 100, Minimum = 0 };
            AddRow("Discount%", discount);

            discountvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            AddRow("Discount Value", discountvalue);

            subtotal = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddRow("Subtotal", subtotal);

            gst = new NumericUpDown { DecimalPlaces = 2, Maximum = 1000000 };
            AddRow("GST%",  gst);

            gstvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddRow("GST Amount", gstvalue);

            cess = new NumericUpDown { DecimalPlaces = 2, Maximum = 1000000 };
            AddRow("Cess%",  cess);

            cessvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddRow("Cess Amount", cessvalue);

            Netamount = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddRow("Net Amount", Netamount);

            Detail = new TextBox();
            AddRow("Details", Detail);

            batchno = new TextBox();
            AddRow("Batch No",  batchno);

            mfgdate = new DateTimePicker
            {
                Format = DateTimePickerFormat.Custom,
                              CustomFormat = "dd/MM/yyyy HH:mm:ss"

            };
            AddRow("Mfg Date",  mfgdate);

            expirydate = new DateTimePicker
            {
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy HH:mm:ss"
            };
            AddRow("Expiry Date",  expirydate);

            slotno = new TextBox();
            AddRow("Slot No",  slotno);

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

            table.Controls.Add(new Label()); // empty label for padding
            table.Controls.Add(buttonPanel);
            search.TextChanged += Search_TextChanged;
            Product.SelectedIndexChanged += ProductItem_SelectedIndexChanged;
            btnSave.Click += BtnSave_Click;
            close.Click += Close_Click;
     
            // These fields are outputs of CalculateAllFields and must not be typed into. GST% and
            // Cess% come from the chosen product or the edited item.
            gst.Enabled =gstvalue.Enabled =cess.Enabled = cessvalue.Enabled = Netamount.Enabled = subtotal.Enabled = false;
            // Attach event handlers for recalculation
            var dummyTextBox = dummyprice.Controls[1] as TextBox;
            // Controls[1] of a NumericUpDown is its edit box. Its TextChanged fires on each
            // keystroke, while ValueChanged fires only when the value is committed. If the cast
            // fails, that field simply gets no live recalculation.
            if (dummyTextBox != null)
                dummyTextBox.TextChanged += DummypriceTextBox_TextChanged;
            var costTextBox = numCostPrice.Controls[1] as TextBox;
            if (costTextBox != null)
                costTextBox.TextChanged += CostpriceTextBox_TextChanged;
            var quantityTextBox = quantity.Controls[1] as TextBox;
            if (quantityTextBox != null)
                quantityTextBox.TextChanged += QuantityTextBox_TextChanged;
            var discountpertextbox = discount.Controls[1] as TextBox;
            if (discountpertextbox != null)
                discountpertextbox.TextChanged += DiscountperTextBox_TextChanged;
            var discountvaluetextbox = discountvalue.Controls[1] as TextBox;
            if (discountvaluetextbox != null)
                discountvaluetextbox.TextChanged += DiscountvalueTextBox_TextChanged;
            // Hooked last, so that assigning the unit list while building the controls does not
            // run a calculation.
            Unit.SelectedIndexChanged += Unit_SelectedIndexChanged;  
        }

        // When the dummy price EntryTextBox changes:
        private void DummypriceTextBox_TextChanged(object sender, EventArgs e)
        {
            // Only handle direct user edits, not programmatic changes
            if (!isProgrammaticChange)
            {
                // Marks the conversion price as the source, so CalculateAllFields derives the cost
                // price from it by dividing by the conversion factor.
                lastEditedPriceSource = PriceSource.DummyPrice;
                CalculateAllFields();
            }
        }


        /// <summary>
        /// Runs one LIKE query per keystroke, matching name or SKU anywhere in the text within the
        /// current company, sorted by name. Empty text becomes "%%" and lists all of the company's
        /// products.
        /// </summary>
        private void Search_TextChanged(object sender, EventArgs e)
        {
            productList = new List<product>();
            string connectstring = data.models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + connectstring))
            {
                conn.Open();

                // Fetch products matching the search filter
                var cmd = new SQLiteCommand("SELECT * FROM product WHERE companyid = @comp AND (product_name LIKE @search OR sku LIKE @search) ORDER BY product_name ASC", conn);
                // The search text is passed as a parameter with the wildcards added around it, so
                // quotes or % typed by the user stay inside the value.
                cmd.Parameters.AddWithValue("@search", "%" + search.Text + "%");  // Use wildcard for partial match
                cmd.Parameters.AddWithValue("@comp", this.CompanyID);


                // Using SQLiteDataReader to read the query results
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
                                loginid = Convert.ToInt32(reader["loginid"])
                            });
                       
                    }
                }
            }
            // Display and value members are set before DataSource, so the binding uses them at
            // once. Replacing the source changes the selection, and
            // ProductItem_SelectedIndexChanged then loads the newly selected product once the form
            // has loaded.
            Product.DisplayMember = "display";
            Product.ValueMember = "product_id"; // Use the unique identifier property
            Product.DataSource = productList;

            
            
        }

        private void Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Copies the current control values into the two result objects; the calculated fields are
        /// taken as they stand and are not recomputed here.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            

            // Disabled at once so a second click cannot build the results twice. It is re-enabled
            // only on the validation path, because success closes the form.
            btnSave.Enabled = false;


            // No product chosen: the message asks for one and the dialog stays open.
            if (SelectedProID == 0)
            {
                MessageBox.Show($"Add Item");
                btnSave.Enabled = true;
                return;

            }

           

            // Create your data.PurchaseItem instance.
            this.PurchaseItem = new data.PurchaseItem
            {
                product_name = Getproductname(SelectedProID),
                product_id = SelectedProID,
                Unit = Unit.Text,
                quantity = this.quantity.Value,
                cost_price = costpriceadjusted,
                discountper = this.discount.Value,
                discount = this.discountvalue.Value,
                TotalPrice = this.subtotal.Value,
                GSTper = this.gst.Value,
                GSTamount = this.gstvalue.Value,
                cessper = this.cess.Value,
                cessamount = this.cessvalue.Value,
                Netamount = this.Netamount.Value,
                Detail = this.Detail.Text.ToString(),
            };

            // Create your data.batchstock instance.
            this.BatchStock = new data.batchstock
            {
                batchno = this.batchno.Text,
                mfgdate = this.mfgdate.Value,
                expirydate = this.expirydate.Value,
                slotno = this.slotno.Text,
                quantity=this.quantity.Value,
                product_id=this.SelectedProID,
                trans_id=0,
                transtype="Purchase"

                
            };
          

            // OK plus Close returns control to a ShowDialog caller, which can then read
            // PurchaseItem and BatchStock. The batch quantity equals the line quantity in the
            // selected unit, and trans_id 0 is left for the caller to set.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Called from Load. Binds all of the company's products, then reselects the edited item's
        /// product. isFormLoaded is still false at that point, so neither the binding nor the
        /// reselection resets the values the constructor filled in.
        /// </summary>
        private void LoadProductData()
        {
            productList = new List<product>();
            string connectstring = data.models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + connectstring))
            {
                conn.Open();
                var cmd = new SQLiteCommand($"SELECT  * FROM product WHERE companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@comp", this.CompanyID);
                // Using SQLiteDataReader to read the query results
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
                            loginid = Convert.ToInt32(reader["loginid"])
                        });
                    }
                }
            }
            Product.DisplayMember = "display";
            Product.ValueMember = "product_id"; // Use the unique identifier property
            Product.DataSource = productList;
            // SelectedValue matches against ValueMember (product_id); if the product is no longer
            // in the list, the selection is left as binding set it.
            if(loaditem!=null)
                Product.SelectedValue = loaditem.product_id;


        }
        /// <summary>
        /// Returns every conversion row for the product and base unit with the given type in the
        /// current company, or an empty list. The same list is also kept in unitconversionList.
        /// </summary>
        private List<unitconversions> getUnitConversionsByProductId(int productid, string basicunit,string type)
        {
            unitconversionList = new List<unitconversions>();
            string connectstring = data.models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + connectstring))
            {
                conn.Open();
                var cmd = new SQLiteCommand($"SELECT * FROM unitconversions WHERE Productid = @productId and BaseUnit=@baseUnit and type=@type and companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@comp", this.CompanyID);
                cmd.Parameters.AddWithValue("@productId", productid);
                cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                cmd.Parameters.AddWithValue("@type", type);
                // Using SQLiteDataReader to read the query results
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        unitconversionList.Add(new unitconversions
                        {
                            Id = Convert.ToInt32(reader["Id"]), // From database
                            BaseUnit = reader["BaseUnit"].ToString(), // From database
                            ConvertedUnit = reader["ConvertedUnit"].ToString(), // From database
                            ConversionFactor = Convert.ToDecimal(reader["ConversionFactor"]), // From database
                            Productid = Convert.ToInt32(reader["Productid"]), // From database
                            type = reader["type"].ToString(), // From database
                            companyid = Convert.ToInt32(reader["companyid"]), // From database
                            loginid = Convert.ToInt32(reader["loginid"]) // From database
                        });
                    }
                }
            }
            return unitconversionList;
        }

        /// <summary>
        /// Returns the first row converting basicunit to convertedunit, or null when none exists.
        /// Both callers treat null as a factor of 1.
        /// </summary>
        private unitconversions getConversionFactorByProductAndUnit(int productid, string basicunit, string convertedunit,string type)
        {
            unitconversions unitconv = null;
         
            string connectstring = data.models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + connectstring))
            {
                conn.Open();
                var cmd = new SQLiteCommand($"SELECT * FROM unitconversions WHERE Productid = @productId AND BaseUnit = @baseUnit AND ConvertedUnit = @convertedUnit AND companyid = @comp AND type = @type LIMIT 1", conn);
                cmd.Parameters.AddWithValue("@productId", productid);
                cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                cmd.Parameters.AddWithValue("@convertedUnit", convertedunit);
                cmd.Parameters.AddWithValue("@comp", this.CompanyID);
                cmd.Parameters.AddWithValue("@type", type);

               
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read()) // Use "if" because there will only be one result
                    {
                       unitconv = new unitconversions
                        {
                            Id = Convert.ToInt32(reader["Id"]), // From database
                            BaseUnit = reader["BaseUnit"].ToString(), // From database
                            ConvertedUnit = reader["ConvertedUnit"].ToString(), // From database
                            ConversionFactor = Convert.ToDecimal(reader["ConversionFactor"]), // From database
                            Productid = Convert.ToInt32(reader["Productid"]), // From database
                           type = reader["type"].ToString(), // From database
                            companyid = Convert.ToInt32(reader["companyid"]), // From database
                            loginid = Convert.ToInt32(reader["loginid"]) // From database
                        };
                    }                  

                }
            }
            return unitconv;
        }
        /// <summary>
        /// Reads the product's Unit column and returns an empty string when the product is not
        /// found in this company.
        /// </summary>
        private string getBaseUnitById(int productid)
        {
            string baseUnit = "";           
            string connectstring = data.models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + connectstring))
            {
                conn.Open();
                var cmd = new SQLiteCommand($"SELECT  Unit  FROM product WHERE product_id=@proid and companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@comp", this.CompanyID);
                cmd.Parameters.AddWithValue("@proid", productid);
                // Using SQLiteDataReader to read the query results

                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read()) // Use "if" because there will only be one result
                    {
                        baseUnit = reader["Unit"].ToString();

                    }

                }
            }
            return baseUnit;

        }


        /// <summary>
        /// Loads the selected product into the form: unit list, catalog cost, tax, discount and a
        /// quantity of 1, followed by a full recalculation.
        /// </summary>
        private void ProductItem_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Events raised while Load is still binding data are ignored, so an edited item's
            // values are not replaced by catalog defaults.
            if (!isFormLoaded) return; // Skip if form is still loading
            List<unitconversions> unitconversions = new List<unitconversions>();
            List<string> Unitconvesions = new List<string>();


            // The pattern test also skips the fill when nothing is selected, such as after a
            // search with no matches; the recalculation at the end still runs on the old values.
            if (Product.SelectedItem is product selectedProduct)
            {
                string baseUnit = getBaseUnitById(selectedProduct.product_id);

                                // Step 1: Fetch unit conversions for the selected product with "Product" type
                unitconversions = getUnitConversionsByProductId(selectedProduct.product_id, selectedProduct.Unit,"Product");
                                
              

                // Step 2: Add the basic unit and converted units to the combobox (Unit)
                Unitconvesions.Add(baseUnit); // Always add the basic unit

                // The base unit is added first, so the combo starts on it, and a factor of 1
                // matches both price boxes being set to the same cost below.
                if (unitconversions.Count > 0)
                {
                    foreach (var conversion in unitconversions)
                    {
                        Unitconvesions.Add(conversion.ConvertedUnit); // Add all converted units
                    }
                }

                // BasicUnit and SelectedProID must be updated before the values below are written,
                // since each write can lead into CalculateAllFields, which reads them.
                this.BasicUnit = baseUnit;
                this.SelectedProID = selectedProduct.product_id;
                // Each assignment can re-enter CalculateAllFields through the edit-box handlers;
                // the explicit call at the end recalculates once every field holds the new
                // product's values.
                numCostPrice.Value = selectedProduct.cost_price;
                dummyprice.Value = selectedProduct.cost_price;                
                Unit.DataSource = Unitconvesions;               
                this.quantity.Value = 1;
                this.gst.Value = selectedProduct.GST;
                this.discount.Value = selectedProduct.discount;
                this.cess.Value = selectedProduct.cess;
            }
            // Recalculate every field, use new unit if changed
           
            CalculateAllFields();



        }


        /// <summary>
        /// Recalculates every derived field from the controls in fixed stages: unit factor, syncing
        /// the two price boxes, stripping tax for inclusive bills, syncing the discount boxes, then
        /// subtotal, tax and net. Any exception is reported in a message box instead of propagating
        /// to the event that triggered the calculation.
        /// </summary>
        private void CalculateAllFields()
        {        
            try
            {
                    #region Get control values
                decimal qty = quantity.Value;
                // A blank unit is treated as the base unit, which leaves the factor at 1.
                string selectedUnit = string.IsNullOrWhiteSpace(Unit.Text) ? BasicUnit : Unit.Text;
                decimal gstPercent = gst.Value;
                decimal cessPercent = cess.Value;
                decimal conversionFactor = 1;
                    #endregion

                    #region Get Unit conversion factor
                    // The factor gives the number of base units in the selected unit; when no
                    // conversion row exists it falls back to 1 rather than failing.
                    if (selectedUnit != BasicUnit)
                    {
                        var conversion = getConversionFactorByProductAndUnit(SelectedProID, BasicUnit, selectedUnit, "Product");
                        conversionFactor = conversion?.ConversionFactor ?? 1;
                    }

                // Store previous values before calculation
                decimal prevCost = numCostPrice.Value;
                decimal prevDummy = dummyprice.Value;
                // Raised before either price box is written, so the writes below do not call
                // CostpriceTextBox_TextChanged or DummypriceTextBox_TextChanged and recurse.
                isProgrammaticChange = true; // Set flag to prevent event handler loops

                // After a unit change, the cost price is kept and the conversion price is rebuilt
                // from it: cost 10 with factor 12 gives 120.
                if (isUnitChangedManually)
                    {
                   
                        // Unit changed: always update dummyPrice from costPrice and conversion factor
                        dummyprice.Value = prevCost * conversionFactor;
                        // Reset lastEditedPriceSource
                        lastEditedPriceSource = PriceSource.None;
                    }
                    else
                    {
                    // With no recorded source (None), neither box is changed and the cost price is
                    // used as it stands.
                    if (lastEditedPriceSource == PriceSource.CostPrice)
                    {
                        dummyprice.Value = prevCost * conversionFactor;
                    }
                    else if (lastEditedPriceSource == PriceSource.DummyPrice)
                    {
                        // Converts the price per selected unit back to a price per base unit, e.g.
                        // 120 / 12 = 10. A zero factor gives 0 instead of dividing by zero.
                        prevCost = conversionFactor != 0 ? prevDummy / conversionFactor : 0;
                        numCostPrice.Value = prevCost;
                    }
                }

                // Restore the programmatic flag
                isProgrammaticChange = false;


                // The cost price box always holds the per-base-unit figure at this point,
                // whichever box was edited.
                costpriceadjusted = prevCost; // This is now always the correct base cost

                #endregion

                #region Handle Price Inclusive Sale
                // 🟢 Calculate costpriceadjusted for "Price Inclusive Sale"
                if (BillType == "Price Inclusive" && (gstPercent + cessPercent) > 0)
                {
                    // Removes GST and cess from an inclusive price: cost 118 with GST 18 and cess
                    // 0 gives 118 × 100 / 118 = 100. With no tax, the price is used unchanged.
                    decimal totalTaxPercent = gstPercent + cessPercent;
                    decimal priceIncludeTax = 100 + totalTaxPercent;

                    // Remove tax from given inclusive cost to get base cost per unit
                    costpriceadjusted = (prevCost) * 100 / priceIncludeTax;
                }
                #endregion


                #region  Financial Calculation
                // Quantity expressed in base units: 2 boxes × 12 = 24. The line amount is the
                // adjusted base cost multiplied by that, e.g. 10 × 24 = 240.
                decimal totalPrice = qty * conversionFactor;
                decimal amount = costpriceadjusted * totalPrice;
                decimal discountPercent = discount.Value;
                decimal discountAmount = discountvalue.Value;

                // Sync both discount fields only if at least one is not zero
                if (discountPercent != 0 || discountAmount != 0)
                {
                    // Recalculates whichever discount box the user did not edit last. When both
                    // are zero this block is skipped and no discount applies. Example: amount 240
                    // at 10% gives 24.
                    if (isDiscountPercentChangedByUser)
                    {
                        // User edited percent, update amount
                        discountAmount = (amount * discountPercent) / 100;
                        isProgrammaticChange = true;
                        discountvalue.Value = discountAmount;
                        isProgrammaticChange = false;
                    }
                    else
                    {
                        // User edited amount, update percent
                        discountPercent = amount != 0 ? (discountAmount * 100) / amount : 0;
                        // The derived percent has to fit the 0–100 range. A discount amount of 60
                        // on an amount of 50 gives 120%, which throws and ends in the error
                        // message box.
                        isProgrammaticChange = true;
                        discount.Value = discountPercent;
                        isProgrammaticChange = false;
                    }
                }

                // Tax is charged on the discounted amount: 240 − 24 = 216, GST 18% adds 38.88, so
                // with no cess the net is 254.88.
                decimal subtotalValue = amount - discountAmount;
                decimal gstValue = subtotalValue * gstPercent / 100;
                decimal cessValue = subtotalValue * cessPercent / 100;
                decimal netAmount = subtotalValue + gstValue + cessValue;

                subtotal.Value = subtotalValue;
                gstvalue.Value = gstValue;
                cessvalue.Value = cessValue;
                Netamount.Value = netAmount;
                #endregion

                // Reset the flag after calculation
                isUnitChangedManually = false;
            }
            catch (Exception ex)
            {
                // The flag is cleared here as well, so an exception thrown partway through does
                // not leave later user edits being ignored.
                isProgrammaticChange = false;
                MessageBox.Show($"Error calculating fields: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }



        /// <summary>
        /// Binds products before setting isFormLoaded, so selection events raised during binding
        /// are ignored. In add mode, the product handler then runs once to fill in the first listed
        /// product.
        /// </summary>
        private void AddEditPurchaseItemForm_Load(object sender, EventArgs e)
        {
            LoadProductData();
            isFormLoaded = true;
            // In edit mode this step is skipped so the values the constructor loaded from the
            // existing item are kept.
            if (loaditem == null)
            {
                ProductItem_SelectedIndexChanged(Product, EventArgs.Empty);
            }
            
        }


        /// <summary>
        /// Builds the unit list for a given product id, base unit first, without touching prices.
        /// The constructor uses it to show the edited item's units before the product list is
        /// bound.
        /// </summary>
        private void loadunit(int productid)
        {
            List<unitconversions> unitConversions = new List<unitconversions>();

            Unitnames= new List<string>();            

            // Step 1: Get Base Unit from Product
           string baseUnit = getBaseUnitById(productid);

            // Step 2: Fetch unit conversions for the selected product with "Product" type
            unitConversions = getUnitConversionsByProductId(productid, baseUnit, "Product");

            // Step 3: Add base unit to the combo box
            Unitnames.Add(baseUnit);

            // Step 4: Add converted units to the combo box
            if (unitConversions.Count > 0)
            {
                foreach (var conversion in unitConversions)
                {
                    Unitnames.Add(conversion.ConvertedUnit);
                }
            }

            // Step 5: Bind the combo box with the unit names
            Unit.DataSource = Unitnames;
        }

        /// <summary>
        /// Looks up the product's name through data.models on a connection opened only for this
        /// lookup. CompanyID falls back to 1 when the session has none.
        /// </summary>
        private string Getproductname(int productid)
        { 
            data.models models = new data.models();
            string connectstring = data.models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source=" + connectstring))
            {
                conn.Open();
              return  models.getProductById(productid, conn,CompanyID ?? 1).product_name;
            }
        }

        /// <summary>
        /// A typed discount amount becomes the source, and the recalculation derives the percent
        /// from it.
        /// </summary>
        private void DiscountvalueTextBox_TextChanged(object sender, EventArgs e)
        {
            // If we are making a programmatic change, do nothing.
            if (isProgrammaticChange)
            {
                return;
            }

            // User has entered an amount, so set the flag to false.
            isDiscountPercentChangedByUser = false;
            CalculateAllFields();

        }

        /// <summary>
        /// A typed percent becomes the source, and the recalculation derives the amount from it.
        /// </summary>
        private void DiscountperTextBox_TextChanged(object sender, EventArgs e)
        {
            // If we are making a programmatic change, do nothing.
            if (isProgrammaticChange)
            {
                return;
            }

            // User has entered a percentage, so set the flag to true.
            isDiscountPercentChangedByUser = true;
            CalculateAllFields();
        }

        /// <summary>
        /// Unlike the other edit-box handlers, this one does not check isProgrammaticChange, so
        /// code that writes the quantity also triggers a recalculation.
        /// </summary>
        private void QuantityTextBox_TextChanged(object sender, EventArgs e)
        {
            CalculateAllFields();
        }


        /// <summary>
        /// Marks the cost price as the source, so CalculateAllFields rebuilds the conversion price
        /// as cost × factor.
        /// </summary>
        private void CostpriceTextBox_TextChanged(object sender, EventArgs e)
        {
            // Only handle direct user edits, not programmatic changes
            if (!isProgrammaticChange)
            {
                lastEditedPriceSource = PriceSource.CostPrice;
                CalculateAllFields();
            }
        }
        
        /// <summary>
        /// Flags the change for the next calculation, so the conversion price follows the new
        /// unit's factor while the cost price stays fixed.
        /// </summary>
        private void Unit_SelectedIndexChanged(object sender, EventArgs e)
        {
            isUnitChangedManually = true;
            CalculateAllFields();
        }

        /// <summary>
        /// Standard form disposal: disposes the designer component container, if one exists, and
        /// then the base form.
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
        /// Sets scaling and the initial size and registers the Load handler. InitializeUI, called
        /// afterwards, overrides the size and the title.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Name = "AddEditPurchaseItemForm";
            this.Text = "AddEditPurchaseItemForm";
            this.Load += new EventHandler(this.AddEditPurchaseItemForm_Load);
            this.ResumeLayout(false);
        }
    }
}
