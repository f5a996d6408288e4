/*
 * Provides a modal WinForms dialog that creates or edits one sales return line. The user picks a
 * product (searchable by name or SKU), a unit, a quantity, a price, a discount and batch details.
 * On Save the form exposes a filled SalesreturnItem and batchstock and closes with
 * DialogResult.OK. Products, base units and unit conversion factors are read per company from the
 * SQLite database, and each user edit to quantity, either price box, the discount fields or the
 * unit funnels into CalculateAllFields, which writes subtotal, GST, cess and net. Shared flags
 * record which price or discount box the user touched last and mute the TextChanged events raised
 * when the calculation writes back. The constructor fills an edited item's fields before the Load
 * event binds the product list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;

namespace Velnerio.returns
{
    public class AddEditSalesReturnItem : Form
    {
        private int? purchaseitem = null;
        /// <summary>
        /// Company of the current session, copied in InitializeUI; every query below filters by it,
        /// and Getproductname uses 1 when it is null.
        /// </summary>
        private int? CompanyID = null;
        private int? LoginID = null;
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
        
        private TextBox Detail;
       
        private TextBox batchno;
     
        private TextBox slotno;
        private DateTimePicker mfgdate;
        private DateTimePicker expirydate;
        /// <summary>
        /// Products currently bound to the Product combo; replaced wholesale by each search
        /// keystroke and by LoadProductData, never appended to.
        /// </summary>
        private List<data.product> productList;
        /// <summary>
        /// Conversions from the last getUnitConversionsByProductId call; each call replaces this
        /// list.
        /// </summary>
        private List<data.unitconversions> unitconversionList;

        /// <summary>
        /// The product's own unit from the product table. Prices in numCostPrice are per this unit,
        /// and a selected unit equal to it uses a conversion factor of 1.
        /// </summary>
        private string BasicUnit;
        /// <summary>
        /// Product chosen for the line; 0 means none yet, which BtnSave_Click rejects.
        /// </summary>
        private int SelectedProID = 0;
        /// <summary>
        /// Per-base-unit price with GST and cess removed when BillType is Price Inclusive,
        /// otherwise equal to the sale price box. Written by CalculateAllFields and saved as
        /// sale_price, e.g. 118 at 18% inclusive is stored as 100.
        /// </summary>
        private decimal costpriceadjusted = 0;
        /// <summary>
        /// True when the percent box was edited last, so the discount value is derived from the
        /// percent; false makes the percent derived from the value.
        /// </summary>
        private bool isDiscountPercentChangedByUser = false;
        /// <summary>
        /// Raised while code writes into price or discount boxes so their TextChanged handlers skip
        /// the change instead of re-entering CalculateAllFields.
        /// </summary>
        private bool isProgrammaticChange = false;
        /// <summary>
        /// Stays false until Load has bound the product list, so selection changes raised during
        /// binding do not overwrite the fields.
        /// </summary>
        private bool isFormLoaded = false;

        private List<string> Unitnames;

        /// <summary>
        /// Item passed in for editing; Load uses it to reselect its product and to skip the default
        /// first-product fill.
        /// </summary>
        private data.SalesreturnItem? loadingitem;

        /// <summary>
        /// Compared only with the exact text Price Inclusive; any other value, including null,
        /// treats prices as tax-exclusive.
        /// </summary>
        public string BillType { get; set; } = null;

        private enum PriceSource { None, CostPrice, DummyPrice }
        /// <summary>
        /// Which price box the user typed into last. CalculateAllFields derives the other box from
        /// it, and None leaves both boxes as they are.
        /// </summary>
        private PriceSource lastEditedPriceSource = PriceSource.None;
        /// <summary>
        /// Set by a unit change so the next calculation keeps the base price and recomputes the
        /// conversion price; cleared when a calculation completes.
        /// </summary>
        private bool isUnitChangedManually = false;

        private Button btnSave;
        private Button close;
        private IContainer components = null;

        /// <summary>
        /// Price for one of the selected unit, i.e. base price times the conversion factor;
        /// editable so a per-pack price can be typed and divided back to a base price.
        /// </summary>
        private NumericUpDown dummyprice;
        /// <summary>
        /// Read by the caller after DialogResult.OK; stays null unless Save succeeds.
        /// </summary>
        public data.SalesreturnItem PurchaseItem { get; private set; }
        public data.batchstock BatchStock { get; private set; }
     
        public AddEditSalesReturnItem(data.SalesreturnItem? purchaseItem = null, data.batchstock batchStock = null, string? billtype = null)
        {
            // InitializeUI creates every control used below, so it must run before any field is
            // assigned.
            InitializeComponent();
            InitializeUI(purchaseItem);
            this.loadingitem = purchaseItem;

            // Fields are filled only when both the item and its batch are given. An item alone
            // still sets loadingitem, so Load reselects its product while the other fields keep
            // their defaults.
            if (purchaseItem != null && batchStock != null)
            {
                this.BillType = billtype;
                //Pricecaliculationwithgst
                decimal basePriceforsales = 0;
                // The saved sale_price is tax-exclusive, so an inclusive bill shows it with GST
                // and cess added back. For example, 100 with GST 18 and cess 0 shows 118, and
                // CalculateAllFields divides that back to 100 when saving.
                if (BillType == "Price Inclusive")
                {
                    if (purchaseItem.GSTper + purchaseItem.cessper > 0)
                    {
                        decimal gst = purchaseItem.GSTper;
                        decimal cess = purchaseItem.cessper;
                        decimal totalgst = gst + cess;
                        decimal amountwithoutgst = purchaseItem.sale_price;

                        decimal amountwithgst = amountwithoutgst + ((amountwithoutgst * totalgst) / 100);

                        numCostPrice.Value = amountwithgst;

                        basePriceforsales = amountwithgst;
                    }
                    else
                    {
                        basePriceforsales = purchaseItem.sale_price;
                        numCostPrice.Value = purchaseItem.sale_price;
                    }
                    

                   
                }
                else
                {
                    numCostPrice.Value = purchaseItem.sale_price;
                    basePriceforsales = purchaseItem.sale_price;
                }

                SelectedProID = purchaseItem.product_id;
                // loadunit binds the product's unit list first; the saved unit can be selected
                // only once it is among the combo's items.
                loadunit(purchaseItem.product_id);

                Unit.SelectedItem = purchaseItem.Unit;
                decimal modelconversionfactor = 1;

                // A saved unit other than the base unit needs its factor so the conversion price
                // covers a whole pack; a missing conversion row falls back to 1.
                string baseunit = getBaseUnitById(SelectedProID);
                BasicUnit = baseunit;
                if (purchaseItem.Unit != baseunit)
                {
                    modelconversionfactor = getConversionFactorByProductAndUnit(this.SelectedProID, baseunit, purchaseItem.Unit,"Product")?.ConversionFactor ?? 1m;
                }

                // For example, a base price of 118 with a Box factor of 12 gives a conversion
                // price of 1416.
                decimal dummypricecalculation = (basePriceforsales * modelconversionfactor);
                dummyprice.Value = dummypricecalculation;

                // Saved totals are assigned after price, quantity and discounts, so they are what
                // the form shows even if the earlier assignments triggered a recalculation.
                quantity.Value = purchaseItem.quantity;
                Detail.Text = purchaseItem.Detail;
                discount.Value = purchaseItem.discountper;
                discountvalue.Value = purchaseItem.discount;
                subtotal.Value = purchaseItem.subtotal;
                Netamount.Value = purchaseItem.Netamount;
                gst.Value = purchaseItem.GSTper;
                gstvalue.Value = purchaseItem.GSTamount;
                cess.Value = purchaseItem.cessper;
                cessvalue.Value = purchaseItem.cessamount;
                batchno.Text = batchStock.batchno;
                mfgdate.Value = batchStock.mfgdate;
                expirydate.Value = batchStock.expirydate;
                slotno.Text = batchStock.slotno;
            }
        }
        private void InitializeUI(data.SalesreturnItem? purchaseItem = null)
        {
            // The only use of purchaseItem here is choosing the window title.
            this.Text = purchaseItem == null ? "Add SalesReturnItem" : "Edit SalesReturnItem";
            this.Width = 850; this.Height = 720;
            // Session ids are read once per form; changing the session company later does not
            // affect an open dialog.
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            var header = new Label
            {
                Text = "Sales Return Item Entry",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Height = 50,
                Dock = DockStyle.Top,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.LightSteelBlue
            };
            this.Controls.Add(header);
            var panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true, Padding = new Padding(20) };
            this.Controls.Add(panel);
            // Index 0 puts the fill panel at the front of the z-order, so WinForms docks it last
            // and it takes the space left below the header instead of sliding under it.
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

            // Adds the label and then its control; with two columns the table flows them into one
            // row, label left and input right.
            void AddLabeledControl(string labelText, Control control)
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
            AddLabeledControl("🔍 Search", search);
            Product = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            AddLabeledControl("Product Name", Product);
            Unit = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            AddLabeledControl("Unit", Unit);
            // Minimum 1 keeps the quantity at one or more through this control, so a calculated
            // line always covers at least one unit.
            quantity = new NumericUpDown { Maximum = 1000000, Minimum = 1, DecimalPlaces = 0 };
            AddLabeledControl("Quantity", quantity);
            dummyprice = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            AddLabeledControl("Conversion Price", dummyprice);
            numCostPrice = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            AddLabeledControl("Sale Price", numCostPrice);
            // Capped at 100: a derived percent above that makes the assignment in
            // CalculateAllFields throw, and its catch shows the error.
            discount = new NumericUpDown { DecimalPlaces = 2, Maximum = 100, Minimum = 0 };
            AddLabeledControl("Discount%", discount);
            discountvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            AddLabeledControl("Discount Value", discountvalue);
            subtotal = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddLabeledControl("Subtotal", subtotal);
            gst = new NumericUpDown { DecimalPlaces = 2, Maximum = 1000000 };
            AddLabeledControl("GST%", gst);
            gstvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddLabeledControl("GST Amount", gstvalue);
            cess = new NumericUpDown { DecimalPlaces = 2, Maximum = 1000000 };
            AddLabeledControl("Cess%", cess);
            cessvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddLabeledControl("Cess Amount", cessvalue);
            Netamount = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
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
            // Each keystroke reruns the query for products whose name or SKU contains the text
            // (empty text matches every product) and rebinds the combo, which replaces the current
            // selection.
            search.TextChanged += (s, e) =>
            {
                productList = new List<data.product>();
                string path = data.models.GetDBpath();
                using (var conn = new SQLiteConnection("Data Source=" + path))
                {
                    conn.Open();
                    var cmd = new SQLiteCommand("SELECT * FROM product WHERE companyid = @comp AND (product_name LIKE @search OR sku LIKE @search) ORDER BY product_name ASC", conn);
                    // The wildcards are added to the parameter value, so the search text is never
                    // spliced into the SQL string.
                    cmd.Parameters.AddWithValue("@search", "%" + search.Text + "%");
                    cmd.Parameters.AddWithValue("@comp", this.CompanyID);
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
                                loginid = Convert.ToInt32(reader["loginid"])
                            });
                        }
                    }
                }
                // DataSource is set after DisplayMember and ValueMember so the binding uses them
                // from the start.
                Product.DisplayMember = "display";
                Product.ValueMember = "product_id";
                Product.DataSource = productList;
            };
            Product.SelectedIndexChanged += ProductItem_SelectedIndexChanged;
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
            btnSave.Click += new EventHandler(BtnSave_Click);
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
            close.Click += Close_Click;
            FlowLayoutPanel flowPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Margin = new Padding(10)
            };
            flowPanel.Controls.Add(btnSave);
            flowPanel.Controls.Add(close);
            // Empty label fills the first column so the button row sits under the inputs.
            table.Controls.Add(new Label());
            table.Controls.Add(flowPanel);
            // These fields are outputs of CalculateAllFields only, so the user cannot type into
            // them.
            subtotal.Enabled = false;
            gst.Enabled = false;
            gstvalue.Enabled = false;
            cess.Enabled = false;
            cessvalue.Enabled = false;
            Netamount.Enabled = false;

            // Controls[1] of a NumericUpDown is its edit box; hooking its TextChanged recalculates
            // on every keystroke rather than waiting for ValueChanged, which fires only once the
            // typed value is committed.
            if (dummyprice.Controls[1] is TextBox dummypriceTextBox)
            {
                dummypriceTextBox.TextChanged += DummypriceTextBox_TextChanged;
            }
            if (numCostPrice.Controls[1] is TextBox costPriceTextBox)
            {
                costPriceTextBox.TextChanged += CostpriceTextBox_TextChanged;
            }

            if (quantity.Controls[1] is TextBox quantityTextBox)
            {
                quantityTextBox.TextChanged += QuantityTextBox_TextChanged;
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
        /// A user edit of the conversion price makes it the source, so the base price is derived by
        /// dividing by the factor.
        /// </summary>
        private void DummypriceTextBox_TextChanged(object? sender, EventArgs e)
        {
            if (!isProgrammaticChange)
            {
                this.lastEditedPriceSource = PriceSource.DummyPrice;
                CalculateAllFields();
            }
        }
        private void Close_Click(object? sender, EventArgs? e)
        {
            this.Close();
        }
        private void BtnSave_Click(object? sender, EventArgs? e)
        {

            // Disabled at once so a double click cannot save twice; re-enabled only on the
            // no-product path, since success closes the form.
            this.btnSave.Enabled = false;


            if (SelectedProID == 0)
            {
                MessageBox.Show("Add Item");
                this.btnSave.Enabled = true;
                return;
            }
            // sale_price takes costpriceadjusted, the tax-exclusive base-unit price, while
            // quantity stays in the chosen unit and Unit records which unit that is.
            PurchaseItem = new data.SalesreturnItem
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
            // The batch record mirrors the line's quantity and product so stock can be tied to
            // this return line.
            BatchStock = new data.batchstock
            {
                batchno = batchno.Text,
                mfgdate = mfgdate.Value,
                expirydate = expirydate.Value,
                slotno = slotno.Text,
                quantity = quantity.Value,
                product_id = SelectedProID,
                trans_id = 0,
                transtype = "PurchaseReturn"
            };
            
            // Setting DialogResult to OK tells the caller to read PurchaseItem and BatchStock.
            DialogResult = DialogResult.OK;
            Close();

        }
        private void Unit_SelectedIndexChanged(object? sender, EventArgs e)
        {
            // Any unit change, including one raised by rebinding Unit.DataSource, keeps the base
            // price and recomputes the conversion price.
            isUnitChangedManually = true;
            CalculateAllFields();
        }
        private void DiscountvalueTextBox_TextChanged(object? sender, EventArgs e)
        {
            if (isProgrammaticChange)
                return;

            // Editing the value makes the percent the derived side.
            isDiscountPercentChangedByUser = false;
            CalculateAllFields();
        }

        private void DiscountperTextBox_TextChanged(object? sender, EventArgs e)
        {
            if (isProgrammaticChange)
                return;

            // Editing the percent makes the value the derived side.
            isDiscountPercentChangedByUser = true;
            CalculateAllFields();
        }

        private void QuantityTextBox_TextChanged(object? sender, EventArgs e)
        {
            // No isProgrammaticChange check is needed because CalculateAllFields never writes to
            // quantity.
            CalculateAllFields();
        }

        private void CostpriceTextBox_TextChanged(object? sender, EventArgs e)
        {
            if (!isProgrammaticChange)
            {
                // A user edit of the sale price makes it the source, so the conversion price is
                // derived by multiplying by the factor.
                this.lastEditedPriceSource = PriceSource.CostPrice;
                CalculateAllFields();
            }
                
            
        }
        /// <summary>
        /// Loads all products of the company into the combo. It runs from Load while isFormLoaded
        /// is still false, so binding and reselecting the edited product do not trigger the default
        /// field fill.
        /// </summary>
        private void LoadProductData()
        {

  

            productList = new List<data.product>();
            string? path = data.models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source= " + path))
            {
                conn.Open();
                var cmd = new SQLiteCommand("SELECT  * FROM product WHERE companyid=@comp", conn);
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
                            loginid = Convert.ToInt32(reader["loginid"])
                        });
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
        /// Returns every conversion row for the product, base unit and type in this company, or an
        /// empty list when there are none; the same list is also stored in unitconversionList.
        /// </summary>
        private List<data.unitconversions> getUnitConversionsByProductId(int productid,string basicunit,string type)
        {
           

            unitconversionList = new List<data.unitconversions>();
            string? path = data.models.GetDBpath();
            using (var conn = new SQLiteConnection("Data Source= " + path))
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
        /// Returns the first matching conversion row, or null when none exists; each caller then
        /// treats the factor as 1.
        /// </summary>
        private data.unitconversions getConversionFactorByProductAndUnit(int productid, string basicunit, string convertedunit, string type)
        {
         

            data.unitconversions result = null;
            string? path = data.models.GetDBpath();

            using (var conn = new SQLiteConnection("Data Source= " + path))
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
                        result = new data.unitconversions
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            BaseUnit = reader["BaseUnit"].ToString(),
                            ConvertedUnit = reader["ConvertedUnit"].ToString(),
                            ConversionFactor = Convert.ToDecimal(reader["ConversionFactor"]),
                            Productid = Convert.ToInt32(reader["Productid"]),
                            type = reader["type"].ToString(),
                            companyid= Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"])
                        };
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the product's Unit column, or an empty string when the product is not found in
        /// this company.
        /// </summary>
        private string getBaseUnitById(int productid)
        {
            string BasicUnit = "";
            string? path = data.models.GetDBpath();

            using (var conn = new SQLiteConnection("Data Source= " + path))
            {
                conn.Open();
                var cmd = new SQLiteCommand("SELECT  Unit  FROM product WHERE product_id=@proid and companyid=@comp", conn);

                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@proid", productid);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        BasicUnit = reader["Unit"].ToString();
                    }
                }
            }
            return BasicUnit;
        }
        private void ProductItem_SelectedIndexChanged(object? sender, EventArgs e)
        {
            // Selection changes during construction and binding are ignored; Load calls this
            // method directly once the list is ready.
            if (!isFormLoaded)
                return;

            List<data.unitconversions> unitconversionList = new List<data.unitconversions>();
            List<string> Unitnames = new List<string>();

            // Base unit first, then each converted unit, so index 0 of the unit list is always the
            // unit with factor 1.
            if (Product.SelectedItem is data.product selectedProduct)
            {
                string basicunit = getBaseUnitById(selectedProduct.product_id);

                // selectedProduct.Unit and basicunit both come from the product table's Unit
                // column, so either works as the base unit in this query.
                unitconversionList = getUnitConversionsByProductId(selectedProduct.product_id, selectedProduct.Unit, "Product");

                Unitnames.Add(basicunit);

                if (unitconversionList.Count > 0)
                {
                    foreach (var units in unitconversionList)
                    {
                        Unitnames.Add(units.ConvertedUnit);
                    }
                }

                // A new product resets the base unit and id before prices are set, because
                // CalculateAllFields reads both.
                BasicUnit = basicunit;
                SelectedProID = selectedProduct.product_id;

                // Set initial fields — full cost and sale price
                numCostPrice.Value = selectedProduct.sale_price;
                // These writes run with isProgrammaticChange false, so their TextChanged handlers
                // can recalculate partway through; the explicit call at the end recomputes
                // everything from the final values.
                dummyprice.Value = selectedProduct.sale_price;

                Unit.DataSource = Unitnames;
                quantity.Value = 1;

                // GST, cess and discount percent default from the product record.
                gst.Value = selectedProduct.GST;
                discount.Value = selectedProduct.discount;
                cess.Value = selectedProduct.cess;
            }

            CalculateAllFields();
        }
        /// <summary>
        /// Recomputes every derived field from the current inputs. The steps run in order: find the
        /// unit factor, reconcile the two price boxes, strip inclusive tax, price the quantity in
        /// base units, reconcile discount percent and value, then apply GST and cess to the
        /// discounted subtotal.
        /// </summary>
        private void CalculateAllFields()
        {
            try
            {
                decimal qty = this.quantity.Value;
                // An empty unit text counts as the base unit, so the factor stays 1.
                string selectedUnit = string.IsNullOrWhiteSpace(this.Unit.Text) ? BasicUnit : this.Unit.Text;
                decimal gstPercent = gst.Value;
                decimal cessPercent = cess.Value;

                // Unit conversion factor
                decimal conversionFactor = 1m;
                if (selectedUnit != BasicUnit)
                {
                    var conv = getConversionFactorByProductAndUnit(SelectedProID, BasicUnit, selectedUnit, "Product");
                    conversionFactor = conv?.ConversionFactor ?? 1m;
                }

                decimal basePrice = numCostPrice.Value;
                decimal converPrice = dummyprice.Value;

                // Writes to the price boxes below would otherwise raise their TextChanged handlers
                // and recurse.
                isProgrammaticChange = true;

                // For example, with a base price of 100, switching to Box with factor 12 sets the
                // conversion price to 1200 and clears the price source.
                if (isUnitChangedManually)
                {
                    // ✅ Unit just changed, cost stays fixed
                    dummyprice.Value = basePrice * conversionFactor;
                    lastEditedPriceSource = PriceSource.None;
                }
                else if (lastEditedPriceSource == PriceSource.CostPrice)
                {
                    dummyprice.Value = basePrice * conversionFactor;
                }
                else if (lastEditedPriceSource == PriceSource.DummyPrice)
                {
                    // For example, a conversion price of 1200 with factor 12 gives a base price of
                    // 100; a zero factor yields 0 instead of dividing.
                    basePrice = conversionFactor != 0 ? converPrice / conversionFactor : 0;
                    numCostPrice.Value = basePrice;
                }
                isProgrammaticChange = false;

                // GST adjustment
                costpriceadjusted = basePrice;
                // An inclusive price p with total tax t becomes p*100/(100+t), so 118 with GST 18
                // and cess 0 becomes 100.
                if (BillType == "Price Inclusive" && (gstPercent + cessPercent) > 0)
                {
                    decimal totalTax = gstPercent + cessPercent;
                    decimal divisor = 100 + totalTax;
                    costpriceadjusted = (basePrice * 100) / divisor;
                }

                // Subtotal
                decimal quantityInBaseUnit = qty * conversionFactor;
                decimal actualPrice = costpriceadjusted * quantityInBaseUnit;

                // Discount
                decimal discountPercent = this.discount.Value;
                decimal discountValue = this.discountvalue.Value;

                // With both discount fields at zero nothing is reconciled. Otherwise the side
                // edited last drives the other: 10% of 2400 sets the value to 240, and a value of
                // 240 sets the percent to 10.
                if (discountPercent != 0 || discountValue != 0)
                {
                    if (isDiscountPercentChangedByUser)
                    {
                        discountValue = actualPrice * discountPercent / 100;
                        isProgrammaticChange = true;
                        this.discountvalue.Value = discountValue;
                        isProgrammaticChange = false;
                    }
                    else
                    {
                        discountPercent = actualPrice != 0 ? (discountValue * 100) / actualPrice : 0;
                        isProgrammaticChange = true;
                        this.discount.Value = discountPercent;
                        isProgrammaticChange = false;
                    }
                }

                // Tax is charged on the discounted amount: 2400 less 240 is 2160, GST 18% adds
                // 388.80, and net is 2548.80.
                decimal subTotal = actualPrice - discountValue;
                decimal gstAmount = subTotal * gstPercent / 100;
                decimal cessAmount = subTotal * cessPercent / 100;
                decimal netAmount = subTotal + gstAmount + cessAmount;

                subtotal.Value = subTotal;
                gstvalue.Value = gstAmount;
                cessvalue.Value = cessAmount;
                Netamount.Value = netAmount;

                // Cleared only here, so the unit-change branch applies to exactly one completed
                // calculation.
                isUnitChangedManually = false;
            }
            catch (Exception ex)
            {
                // A Value assignment outside a control's range, such as a percent above 100,
                // throws; clearing the flag keeps later user edits from being ignored.
                isProgrammaticChange = false;
                MessageBox.Show("Error calculating fields: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void AddEditSalesReturnItem_Load(object sender, EventArgs e)
        {
            // Binding happens before isFormLoaded is set, so the edited item's constructor values
            // survive the product combo's selection events.
            LoadProductData();
            isFormLoaded = true;
            if (loadingitem == null)
            {
                // A new item gets no selection event after binding, so the first product's
                // defaults are filled in explicitly.
                ProductItem_SelectedIndexChanged(Product, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Rebuilds the unit list as the base unit followed by each converted unit; used when
        /// editing, where the product comes from the saved item instead of the combo.
        /// </summary>
        private void loadunit(int productid)
        {
            unitconversionList = new List<data.unitconversions>();
            Unitnames = new List<string>();
            string basicunit = getBaseUnitById(productid);
            unitconversionList = getUnitConversionsByProductId(productid, basicunit, "Product");
            Unitnames.Add(basicunit);
            if (unitconversionList.Count > 0)
            {
                foreach (var units in unitconversionList)
                {
                    Unitnames.Add(units.ConvertedUnit);
                }
            }
            Unit.DataSource = Unitnames;
        }

        /// <summary>
        /// Looks the name up through data.models.getProductById, using the session company or 1
        /// when none is set.
        /// </summary>
        private string Getproductname(int productid)
        {
            data.models model = new data.models();
            string? path = data.models.GetDBpath();
            using (var conn = new SQLiteConnection($"Data Source={path}"))
            {
                conn.Open();
                var productname = model.getProductById(productid, conn, CompanyID ?? 1);
                return productname.product_name;
            }
        }

        /// <summary>
        /// Releases the designer components container when disposing; child controls are released
        /// by the base Form.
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
        /// Sets form basics and wires the Load event; the size set here is replaced by
        /// InitializeUI's Width and Height, which run afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Name = "AddEditSalesReturnItem";
            this.Text = "AddEditSalesReturnItem";
            this.Load += new EventHandler(this.AddEditSalesReturnItem_Load);
            this.ResumeLayout(false);
        }
    }
}
