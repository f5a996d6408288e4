/*
 * Provides a modal Windows Forms dialog for entering or editing one purchase-return line, and
 * returns it as a PurchasereturnItem plus a batchstock record. Products, units, conversion factors
 * and stock are read from a SQLite database for the session's company. The cost, conversion-price,
 * quantity, discount and unit controls all feed CalculateAllFields, which derives the subtotal,
 * GST, cess and net amount. That method uses isProgrammaticChange, lastEditedPriceSource and the
 * discount flag to decide which way values flow without re-triggering its own handlers. A caller
 * passes an existing item and batch to prefill the form, then reads PurchaseItem and BatchStock
 * after a DialogResult of OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SQLite;
using ZXing;
using ZXing.Common;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using ClosedXML.Excel;
using System.Net.Mail;
using CsvHelper;
using Velnerio.data;
using Tabula.Detectors;
using System.Runtime.InteropServices.ComTypes;
using Velnerio.returns;

namespace Velnerio.returns
{
    public class AddEditPurchaseReturnForm : Form
    {
        private int? purchaseitem;
        public string BillType { get; set; }
        
        /// <summary>
        /// Company and login ids are copied from SessionData when the UI is built; every product
        /// and unit query is filtered by CompanyID.
        /// </summary>
        private int? CompanyID, LoginID;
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
        private TextBox batchno;
        private TextBox slotno;
        private DateTimePicker mfgdate;
        private DateTimePicker expirydate;
        private Button btnSave;
        private Button close;
        private IContainer components = null;
        /// <summary>
        /// Holds the products currently bound to the Product combo box; the search box and
        /// LoadProductData both replace this list.
        /// </summary>
        private List<Velnerio.data.product> productList;
        /// <summary>
        /// Overwritten by every call to getUnitConversionsByProductId and returned to the caller.
        /// </summary>
        private List<Velnerio.data.unitconversions> unitconversionList;
        /// <summary>
        /// Holds the product's own unit, as read from the product table; CalculateAllFields treats
        /// any other selected unit as needing a conversion factor.
        /// </summary>
        private string BasicUnit;
        /// <summary>
        /// Holds the id of the product being priced; it is set by product selection or by the edit
        /// path in the constructor, and used by the lookups and by Save.
        /// </summary>
        private int SelectedProID;
        /// <summary>
        /// Holds the per-base-unit cost that the subtotal uses and Save stores. It equals the
        /// entered cost, except for "Price Inclusive" bills, where tax has been removed from it.
        /// </summary>
        private decimal costpriceadjusted;
        /// <summary>
        /// When true, CalculateAllFields derives the discount amount from the percentage; when
        /// false, it derives the percentage from the amount.
        /// </summary>
        private bool isDiscountPercentChangedByUser = false;
        /// <summary>
        /// Raised around assignments made from code, so that the TextChanged handlers on the price
        /// and discount boxes ignore those assignments.
        /// </summary>
        private bool isProgrammaticChange = false;
        /// <summary>
        /// Stays false until the Load handler has bound the product list, so that binding and
        /// prefilling do not run the product-selection reset.
        /// </summary>
        private bool isFormLoaded = false;
        /// <summary>
        /// Results read by the caller once the dialog closes with OK; both are set only in
        /// BtnSave_Click.
        /// </summary>
        public PurchasereturnItem PurchaseItem { get; private set; }
        public batchstock BatchStock { get; private set; }

        /// <summary>
        /// Holds the unit names bound to the Unit combo box by loadunit.
        /// </summary>
        List<string> Unitnames;
        /// <summary>
        /// Holds the item passed in for editing; it is kept so that Load can reselect its product
        /// and skip the reset used for new entries.
        /// </summary>
        private Velnerio.data.PurchasereturnItem loadingitem = null;
        public AddEditPurchaseReturnForm(Velnerio.data.PurchasereturnItem purchaseItem = null, batchstock batchStock = null, String billtype = null)
        {
            // InitializeComponent runs first so that the Load hook exists, and InitializeUI then
            // creates every control that the prefill below assigns to.
            InitializeComponent();
            InitializeUI(purchaseItem);
            loadingitem = purchaseItem;


            // Prefilling needs both an item and a batch; with either missing, the form opens as a
            // blank add.
            if (purchaseItem != null && batchStock != null)
            {
                // BillType is only set here when editing; for a new item it stays as whatever the
                // caller assigns to the public property.
                BillType = billtype;
                decimal newcostpriceincludinggst = 0;
                if (BillType == "Price Inclusive")
                {
                    // For inclusive bills, the stored tax-exclusive cost is grossed up by GST plus
                    // cess for display. For example, cost 100 with 18% GST and 0% cess shows 118.
                    if (purchaseItem.GSTper + purchaseItem.cessper > 0)
                    {
                        decimal totalgst = purchaseItem.GSTper;
                        decimal gstcess = purchaseItem.cessper;
                        decimal totalper = totalgst + gstcess;
                        decimal tprice = purchaseItem.cost_price;
                        // The result is the stored price plus the combined tax percentage, despite
                        // the variable's name.
                        decimal costpricewithoutgst = tprice + (tprice * totalper / 100);

                        numCostPrice.Value = costpricewithoutgst;
                        newcostpriceincludinggst = costpricewithoutgst;
                    }
                    else
                    {
                        newcostpriceincludinggst = purchaseItem.cost_price;
                        numCostPrice.Value = purchaseItem.cost_price;
                    }
                }
                else
                {

                    numCostPrice.Value = purchaseItem.cost_price;
                    newcostpriceincludinggst = purchaseItem.cost_price;
                }

                // The product id must be set before the unit list and the base unit are looked up
                // for it.
                SelectedProID = purchaseItem.product_id;
                loadunit(purchaseItem.product_id);
                // Selecting the saved unit changes the Unit selection, which runs
                // Unit_SelectedIndexChanged and a recalculation using the values set so far.
                Unit.SelectedItem = purchaseItem.Unit;

                // The factor stays 1 when the saved unit is the base unit, or when no conversion
                // row matches.
                decimal conversionfactor = 1;
                string basicunit = getBaseUnitById(SelectedProID);
                BasicUnit = basicunit;
                if (purchaseItem.Unit != basicunit)
                {
                    Velnerio.data.unitconversions u = getConversionFactorByProductAndUnit(SelectedProID, basicunit, purchaseItem.Unit, "Product");
                    conversionfactor = u?.ConversionFactor ?? 1;
                }

                // The conversion price is the displayed per-base-unit cost times the factor. For
                // example, 118 with a box of 12 gives 1416.
                decimal convertedPrice = newcostpriceincludinggst * conversionfactor;

                dummyprice.Value = convertedPrice;
                // The saved amounts are written back after the price fields, so the stored totals
                // are the last values the form shows.
                quantity.Value = purchaseItem.quantity;
                Detail.Text = purchaseItem.Detail;
                discount.Value = purchaseItem.discountper;
                discountvalue.Value = purchaseItem.discount;
                subtotal.Value = purchaseItem.TotalPrice;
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

        /// <summary>
        /// Builds every control in code as a two-column table of labelled inputs inside a scrolling
        /// panel, and wires up their events. The item argument only chooses the window title.
        /// </summary>
        private void InitializeUI(Velnerio.data.PurchasereturnItem purchaseItem = null)
        {
            // This title and size replace the values set earlier by InitializeComponent.
            this.Text = purchaseItem == null ? "Add PurchaseReturnItem" : "Edit PurchaseReturnItem";
            this.Width = 850;
            this.Height = 720;

            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;


            Label header = new Label()
            {
                Text = "Purchase Return Item Entry",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Height = 50,
                Dock = DockStyle.Top,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.LightSteelBlue
            };
            this.Controls.Add(header);

            // Main container panel with scroll
            Panel mainPanel = new Panel()
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                Padding = new Padding(20)
            };
            this.Controls.Add(mainPanel);
            // Moving the fill panel to the front of the z-order makes it dock last, so it takes
            // the space left below the header instead of sitting under it.
            this.Controls.SetChildIndex(mainPanel, 0);

            // TableLayoutPanel for form layout
            TableLayoutPanel table = new TableLayoutPanel()
            {
                ColumnCount = 2,
                AutoSize = true,
                Dock = DockStyle.Top,
                Padding = new Padding(10)
            };
            // The 30/70 split gives the labels the narrow left column and the inputs the wider
            // right column.
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30F));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70F));
            mainPanel.Controls.Add(table);


            // Adds a label and then its control; the table fills left to right with two columns,
            // so each call makes one row, and the call order sets the row order.
            void AddLabelAndControl(string labelText, Control control)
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
                // Every input gets the same fixed width and margin, whatever its kind.
                control.Margin = new Padding(5);
                control.Width = 250;
                table.Controls.Add(label);
                table.Controls.Add(control);
            }

            // Create and initialize controls
            search = new TextBox();
            AddLabelAndControl("🔍 Search", search);
            // Each keystroke in the search box re-queries the products whose name or SKU contains
            // the text, and rebinds the Product combo box. An empty text matches every product of
            // the company.
            search.TextChanged += (s, e) =>
            {
                productList = new List<Velnerio.data.product>();
                string conn = Velnerio.data.models.GetDBpath();
                using (SQLiteConnection connectionDatabase = new SQLiteConnection("Data Source=" + conn))
                {
                    connectionDatabase.Open();
                    SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM product WHERE companyid = @comp AND (product_name LIKE @search OR sku LIKE @search) ORDER BY product_name ASC", connectionDatabase);
                    // The wildcards are added to the parameter value, so the typed text is matched
                    // as a substring while staying a bound parameter.
                    cmd.Parameters.AddWithValue("@search", "%" + search.Text + "%");


                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            productList.Add(new Velnerio.data.product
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
                // This rebinding replaces the product list, so a product selected earlier may no
                // longer be in the list.
                Product.DisplayMember = "display";
                Product.ValueMember = "product_id";
                Product.DataSource = productList;

            };

            

            // A drop-down list prevents free typing, so a selection always comes from the bound
            // products.
            Product = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            // Selecting a product repopulates the units and resets the price, quantity, tax and
            // discount fields before recalculating.
            Product.SelectedIndexChanged += ProductItem_SelectedIndexChanged;
            AddLabelAndControl("Product Name", Product);

           

            Unit = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            // Any change of the Unit selection, whether made by the user or by code, marks the
            // unit as changed and recalculates.
            Unit.SelectedIndexChanged += Unit_SelectedIndexChanged;
            AddLabelAndControl("Unit", Unit);

            

            // Whole numbers only, from 1 to 1,000,000. The minimum of 1 is also the lower bound
            // used when the stock check clamps an amount.
            quantity = new NumericUpDown { Maximum = 1000000, Minimum = 1, DecimalPlaces = 0 };
            // The handlers are attached to the NumericUpDown's inner text box, so they fire as the
            // shown text changes, including when code assigns Value. That is why most handlers
            // check isProgrammaticChange.
            if (quantity.Controls[1] is TextBox tb)
            {
                tb.TextChanged += QuantityTextBox_TextChanged;
            }
            AddLabelAndControl("Quantity", quantity);

            

            // The conversion price is the cost of one unit in the currently selected unit; editing
            // it makes CalculateAllFields derive the base-unit cost from it.
            dummyprice = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            if (dummyprice.Controls[1] is TextBox tb1)
            {
                tb1.TextChanged += DummypriceTextBox_TextChanged;
            }
            AddLabelAndControl("Conversion Price", dummyprice);



            // The cost price is per base unit; editing it makes CalculateAllFields derive the
            // conversion price from it.
            numCostPrice = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            if (numCostPrice.Controls[1] is TextBox tb2)
            {
                tb2.TextChanged += CostpriceTextBox_TextChanged;
            }
            AddLabelAndControl("Cost Price", numCostPrice);

            

            // The percentage is capped at 100, so a discount amount larger than the subtotal
            // cannot be shown as a percentage, and the assignment fails inside the try in
            // CalculateAllFields.
            discount = new NumericUpDown { DecimalPlaces = 2, Maximum = 100, Minimum = 0 };
            if (discount.Controls[1] is TextBox tb3)
            {
                tb3.TextChanged += DiscountperTextBox_TextChanged;
            }
            AddLabelAndControl("Discount%", discount);

           

            // When the user edits the amount, the percentage is derived from it, not the other way
            // round.
            discountvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            if (discountvalue.Controls[1] is TextBox tb4)
            {
                tb4.TextChanged += DiscountvalueTextBox_TextChanged;
            }
            AddLabelAndControl("Discount Value", discountvalue);

           

            // The subtotal, GST amount, cess amount and net amount boxes have no practical upper
            // bound, since they only show computed results.
            subtotal = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddLabelAndControl("Subtotal", subtotal);


            // The GST and cess percentages come from the selected product, or from the edited
            // item; the boxes are disabled further down.
            gst = new NumericUpDown { DecimalPlaces = 2, Maximum = 1000000 };
            AddLabelAndControl("GST%", gst);

            

            gstvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddLabelAndControl("GST Amount", gstvalue);



            cess = new NumericUpDown { DecimalPlaces = 2, Maximum = 1000000 };
            AddLabelAndControl("Cess%", cess);


            cessvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddLabelAndControl("Cess Amount", cessvalue);


            Netamount = new NumericUpDown { DecimalPlaces = 2, Maximum = decimal.MaxValue };
            AddLabelAndControl("Net Amount", Netamount);

            

            Detail = new TextBox();
            AddLabelAndControl("Details", Detail);

            
            batchno = new TextBox();
            AddLabelAndControl("Batch No", batchno);

            mfgdate = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy HH:mm:ss" };
            AddLabelAndControl("Mfg Date", mfgdate);

            expirydate = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy HH:mm:ss" };
            AddLabelAndControl("Expiry Date", expirydate);

            slotno = new TextBox();
            AddLabelAndControl("Slot No", slotno);
            

            // Buttons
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

            FlowLayoutPanel buttonPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Margin = new Padding(10)
            };
            buttonPanel.Controls.Add(btnSave);
            buttonPanel.Controls.Add(close);

            // An empty label fills the left column so that the button panel lines up under the
            // inputs in the right column.
            table.Controls.Add(new Label()); // Empty cell
            table.Controls.Add(buttonPanel);


            // Event handlers
            btnSave.Click += BtnSave_Click;
            // Closing without Save leaves DialogResult unset and PurchaseItem and BatchStock null.
            close.Click += Close_Click;

            // Disable certain controls
            subtotal.Enabled = false;
            // These boxes only show values computed by CalculateAllFields or loaded when editing,
            // so they are disabled for the user.
            gst.Enabled = false;
            gstvalue.Enabled = false;
            cess.Enabled = false;
            cessvalue.Enabled = false;
            Netamount.Enabled = false;
        }


        /// <summary>
        /// Set by any unit selection change and cleared after a successful recalculation; it forces
        /// the conversion price to be recomputed from the cost price.
        /// </summary>
        private bool isUnitChangedManually = false;
        /// <summary>
        /// Records which of the two price boxes the user edited last, so that CalculateAllFields
        /// knows which one to derive from the other.
        /// </summary>
        private PriceSource lastEditedPriceSource = PriceSource.None;

        /// <summary>
        /// None means neither price box drives the other. This is the state after a unit change,
        /// and it stays until the user edits a price.
        /// </summary>
        private enum PriceSource
        {
            None,
            CostPrice,
            DummyPrice
        }

        private void DummypriceTextBox_TextChanged(object sender, EventArgs e)
        {
            // Assignments made from code are ignored, so CalculateAllFields writing this box does
            // not loop back into itself.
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
        /// Copies the current control values into a new item and batch record, then closes the
        /// dialog with OK for the caller to read them.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)

        {

            // The button is disabled at once so that a second click cannot run this again before
            // the form closes.
            btnSave.Enabled = false;

            // The product name is looked up from the database again, and cost_price takes the
            // adjusted per-base-unit cost rather than the number shown in the box.
            PurchaseItem = new Velnerio.data.PurchasereturnItem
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
                Detail = Detail.Text.ToString()
            };

            // The batch quantity is the entered quantity in the selected unit, not converted to
            // the base unit. The cast to int loses nothing because the box allows no decimals.
            BatchStock = new batchstock
            {
                batchno = batchno.Text,
                mfgdate = mfgdate.Value,
                expirydate = expirydate.Value,
                slotno = slotno.Text,
                quantity = (int)quantity.Value,
                product_id = SelectedProID,
                trans_id = 0,
                transtype = "PurchaseReturn"
            };

            // Setting DialogResult lets a caller that uses ShowDialog check for OK before reading
            // the two properties.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void Unit_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Lets CalculateAllFields know to recompute the conversion price from the cost price
            // using the new unit's factor.
            isUnitChangedManually = true;
            CalculateAllFields();
        }


        private void DiscountvalueTextBox_TextChanged(object sender, EventArgs e)
        {
            if (isProgrammaticChange) return;
            // An edited amount switches the discount direction: the percentage is now derived from
            // the amount.
            isDiscountPercentChangedByUser = false;
            CalculateAllFields();
        }

        private void DiscountperTextBox_TextChanged(object sender, EventArgs e)
        {
            if (isProgrammaticChange) return;
            // An edited percentage switches the discount direction: the amount is now derived from
            // the percentage.
            isDiscountPercentChangedByUser = true;
            CalculateAllFields();
        }

        /// <summary>
        /// Checks stock before recalculating. This handler has no isProgrammaticChange guard, so
        /// the check also runs when code assigns the quantity.
        /// </summary>
        private void QuantityTextBox_TextChanged(object sender, EventArgs e)
        {
            Velnerio.data.models model = new Velnerio.data.models();
            string conn = Velnerio.data.models.GetDBpath();
            using (SQLiteConnection connectionDatabase = new SQLiteConnection("Data Source=" + conn))
            {
                connectionDatabase.Open();

                // When CompanyID is null, 1 is used for the owner lookup and the product lookup.
                Velnerio.data.ownerinformation owner = model.GetOwnerInformation(CompanyID ?? 1, connectionDatabase);

                // The stock limit applies only when the owner's AllowNegative setting is exactly
                // "NO"; any other value skips straight to the recalculation.
                if (owner.AllowNegative == "NO")
                {
                    decimal stockAvailable = 0;
                    // If the unit selection is null or not a string, unit is null and the quantity
                    // is compared without conversion.
                    string unit = Unit.SelectedItem as string;
                    decimal requiredQty = 0;

                    Velnerio.data.product currentProduct = model.getProductById(SelectedProID, connectionDatabase, CompanyID ?? 1);
                    if (currentProduct != null)
                    {
                        stockAvailable = currentProduct.stock;
                        requiredQty = quantity.Value;

                        // The mapping is applied only when the selected unit is its ConvertedUnit,
                        // which turns the quantity into base units. For example, 2 boxes of 12
                        // need 24.
                        Velnerio.data.unitconversions conversion = model.getmapping(unit, SelectedProID, "Product", connectionDatabase, CompanyID ?? 1);

                        if (conversion != null && unit == conversion.ConvertedUnit)
                        {
                            requiredQty = requiredQty * conversion.ConversionFactor;
                        }

                        if (stockAvailable - requiredQty < 0)
                        {
                            MessageBox.Show("In Sufficient Stock");
                            // Scales the entered quantity down to what the stock covers. For
                            // example, stock 10, quantity 2 and required 24 give floor(10*2/24) =
                            // 0.
                            decimal allowedQty = requiredQty != 0 ? Math.Floor(stockAvailable * quantity.Value / requiredQty) : stockAvailable;
                            // The result is clamped to the box's range, so 0 becomes 1. The
                            // assignment changes the text, which can run this handler again on the
                            // clamped amount; the return skips the recalculation here.
                            quantity.Value = Math.Max(quantity.Minimum, Math.Min(quantity.Maximum, allowedQty));
                            return;
                        }
                    }
                }
            }

            // Reached when negative stock is allowed, when the product is not found, or when the
            // stock covers the quantity.
            CalculateAllFields();
        }



        private void CostpriceTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!isProgrammaticChange)
            {
                // A user edit of the cost makes the cost price drive the conversion price from now
                // on.
                lastEditedPriceSource = PriceSource.CostPrice;
                CalculateAllFields();
            }
        }

        /// <summary>
        /// Binds every product of the company to the Product combo box, and reselects the edited
        /// item's product when editing. It runs from Load while isFormLoaded is still false.
        /// </summary>
        private void LoadProductData()
        {
            productList = new List<Velnerio.data.product>();
            string conn = Velnerio.data.models.GetDBpath();
            using (SQLiteConnection connectionDatabase = new SQLiteConnection("Data Source= " + conn))
            {
                connectionDatabase.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT  * FROM product WHERE companyid=@comp", connectionDatabase);

                cmd.Parameters.AddWithValue("@comp", CompanyID);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        productList.Add(new Velnerio.data.product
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

            if(loadingitem != null)
            {
                // Selecting the product here does not reset the fields, because isFormLoaded is
                // still false, so the values prefilled by the constructor survive.
                Product.SelectedValue = loadingitem.product_id;
            }
            


        }



        /// <summary>
        /// Returns all conversion rows that map the given base unit of a product to other units,
        /// for the given type and the session company. An empty list means the product has only its
        /// base unit.
        /// </summary>
        private List<Velnerio.data.unitconversions> getUnitConversionsByProductId(int productid, String basicunit, String type)
        {
            unitconversionList = new List<Velnerio.data.unitconversions>();
            string conn = Velnerio.data.models.GetDBpath();
            using (SQLiteConnection connectionDatabase = new SQLiteConnection("Data Source= " + conn))
            {
                connectionDatabase.Open();
                // The match on BaseUnit means rows are found only when the caller's base unit is
                // exactly the one stored on each conversion row.
                SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM unitconversions WHERE Productid = @productId and BaseUnit=@baseUnit and type=@type and companyid=@comp", connectionDatabase);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@productId", productid);
                cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                cmd.Parameters.AddWithValue("@type", type);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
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
        /// Returns the single conversion row from a base unit to a given unit, or null when none
        /// matches. Callers then fall back to a factor of 1.
        /// </summary>
        private Velnerio.data.unitconversions getConversionFactorByProductAndUnit(int productid, string basicunit, string convertedunit, String type)
        {
            Velnerio.data.unitconversions selectedunit = null;
            string conn = Velnerio.data.models.GetDBpath();

            using (SQLiteConnection connectionDatabase = new SQLiteConnection("Data Source= " + conn))
            {
                connectionDatabase.Open();

                // LIMIT 1 means that if duplicate rows exist for the same pair, only the first one
                // the database returns is used.
                SQLiteCommand cmd = new SQLiteCommand(
                    "SELECT * FROM unitconversions WHERE Productid = @productId AND BaseUnit = @baseUnit AND ConvertedUnit = @convertedUnit AND companyid = @comp AND type = @type LIMIT 1",
                    connectionDatabase);

                cmd.Parameters.AddWithValue("@productId", productid);
                cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                cmd.Parameters.AddWithValue("@convertedUnit", convertedunit);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@type", type);

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        selectedunit = new Velnerio.data.unitconversions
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

            return selectedunit;
        }


        /// <summary>
        /// Reads the product's own Unit column for the session company; it returns an empty string
        /// when the product is not found.
        /// </summary>
        private string getBaseUnitById(int productid)
        {
            string selectedunit = "";
            string conn = Velnerio.data.models.GetDBpath();

            using (SQLiteConnection connectionDatabase = new SQLiteConnection("Data Source= " + conn))
            {
                connectionDatabase.Open();

                SQLiteCommand cmd = new SQLiteCommand(
                    "SELECT  Unit  FROM product WHERE product_id=@proid and companyid=@comp",
                    connectionDatabase);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@proid", productid);

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        selectedunit = reader["Unit"].ToString();

                    }
                }
            }

            return selectedunit;
        }

        /// <summary>
        /// Repopulates the unit list for the newly selected product and loads its cost, GST, cess
        /// and discount, with the quantity set to 1, then recalculates. Before Load has finished,
        /// it does nothing.
        /// </summary>
        private void ProductItem_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!isFormLoaded) return;
            List<Velnerio.data.unitconversions> AllSaleUnits = new List<Velnerio.data.unitconversions>();
            List<string> unitnames = new List<string>();
            // SelectedItem is null when the list is empty; the block is then skipped, but the
            // recalculation still runs on the current values.
            Velnerio.data.product p = Product.SelectedItem as Velnerio.data.product;

            if (p != null)
            {
                string basicunit = getBaseUnitById(p.product_id);
                // Conversions are looked up with the product's Unit from the list row, while the
                // first entry in the unit names comes from a fresh database read.
                AllSaleUnits = getUnitConversionsByProductId(p.product_id, p.Unit, "Product");
                unitnames.Add(basicunit);
                if (AllSaleUnits.Count > 0)
                {
                    foreach (Velnerio.data.unitconversions item in AllSaleUnits)
                    {
                        unitnames.Add(item.ConvertedUnit);
                    }
                }

                BasicUnit = basicunit;
                SelectedProID = p.product_id;
                // Both price boxes start at the product's cost, which is correct for the base unit
                // that leads the unit list.
                numCostPrice.Value = p.cost_price;
                dummyprice.Value = p.cost_price;
                // Rebinding the unit list can change the Unit selection and run
                // Unit_SelectedIndexChanged.
                Unit.DataSource = unitnames;
                // Setting the quantity runs QuantityTextBox_TextChanged, which includes the stock
                // check, before the other fields are assigned.
                quantity.Value = 1;
                gst.Value = p.GST;
                discount.Value = p.discount;
                cess.Value = p.cess;
            }
            CalculateAllFields();
        }





        /// <summary>
        /// Derives every computed box from the quantity, unit, prices, taxes and discount. It first
        /// syncs the two price boxes, then removes tax for inclusive bills, then applies the
        /// discount, then adds GST and cess. Any exception is shown in a message box instead of
        /// being raised.
        /// </summary>
        private void CalculateAllFields()
        {
            try
            {
                decimal currentQuantity = quantity.Value;
                // An empty unit text falls back to the base unit, which gives a factor of 1.
                string selectedUnit = string.IsNullOrWhiteSpace(Unit.Text) ? BasicUnit : Unit.Text;

                decimal gstPercent = gst.Value;
                decimal cessPercent = cess.Value;
                decimal conversion = 1;

                if (selectedUnit != BasicUnit)
                {
                    Velnerio.data.unitconversions unitConversion = getConversionFactorByProductAndUnit(SelectedProID, BasicUnit, selectedUnit, "Product");
                    // An unknown unit gives a factor of 1, so the unit is priced like the base
                    // unit.
                    conversion = unitConversion?.ConversionFactor ?? 1;
                }

                decimal numCost = numCostPrice.Value;
                decimal dummy = dummyprice.Value;

                // The flag stays raised while the price boxes are written, so their TextChanged
                // handlers do not start a nested recalculation.
                isProgrammaticChange = true;

                // A unit change wins over the last edited price. For example, cost 5 with a new
                // unit of factor 10 sets the conversion price to 50, and it clears the price
                // source.
                if (isUnitChangedManually)
                {
                    dummyprice.Value = numCost * conversion;
                    lastEditedPriceSource = PriceSource.None;
                }
                else if (lastEditedPriceSource == PriceSource.CostPrice)
                {
                    dummyprice.Value = numCost * conversion;
                }
                else if (lastEditedPriceSource == PriceSource.DummyPrice)
                {
                    // A conversion price of 60 with factor 10 gives a cost of 6 per base unit. A
                    // factor of 0 gives a cost of 0 instead of dividing by zero.
                    numCost = conversion != 0 ? dummy / conversion : 0;
                    numCostPrice.Value = numCost;
                }

                // The flag is lowered once both price boxes are in sync; after that, edits by the
                // user to those boxes recalculate again.
                isProgrammaticChange = false;

                decimal costPrice = numCost; // Real cost per unit
                // For exclusive bills, or when there is no tax, the entered cost is used as it is.
                this.costpriceadjusted = costPrice;

                // Adjust based on BillType
                if (BillType == "Price Inclusive" && (gstPercent + cessPercent) > 0)
                {
                    // Removes the combined tax from the entered cost. For example, 118 with 18%
                    // GST and 0% cess gives 118*100/118 = 100.
                    decimal totalTaxPercent = gstPercent + cessPercent;
                    decimal taxFactor = 100 + totalTaxPercent;
                    costPrice = numCost * 100 / taxFactor;
                    this.costpriceadjusted = costPrice;
                }

                // Calculations
                decimal qtyInBaseUnit = currentQuantity * conversion;
                // The subtotal uses the quantity converted to base units. For example, 2 boxes of
                // 10 at 100 give 20 * 100 = 2000.
                decimal subTotal = this.costpriceadjusted * qtyInBaseUnit;

                // Discount Logic
                decimal discountPercent = discount.Value;
                decimal discountValueCalc = discountvalue.Value;

                // When both the percentage and the amount are 0, no discount is applied and
                // neither box is rewritten.
                if (discountPercent != 0 || discountValueCalc != 0)
                {
                    if (isDiscountPercentChangedByUser)
                    {
                        // For example, 5% of 2000 gives an amount of 100.
                        discountValueCalc = subTotal * discountPercent / 100;
                        isProgrammaticChange = true;
                        discountvalue.Value = discountValueCalc;
                        isProgrammaticChange = false;
                    }
                    else
                    {
                        // For example, an amount of 100 on 2000 gives 5%. A subtotal of 0 gives 0%
                        // rather than dividing by zero.
                        discountPercent = subTotal != 0 ? (discountValueCalc * 100) / subTotal : 0;
                        isProgrammaticChange = true;
                        discount.Value = discountPercent;
                        isProgrammaticChange = false;
                    }
                }

                // The value shown as Subtotal is already net of discount; GST and cess are charged
                // on it. For example, 2000 - 100 = 1900.
                decimal subTotalValue = subTotal - discountValueCalc;
                decimal gstCalc = subTotalValue * gstPercent / 100;
                decimal cessCalc = subTotalValue * cessPercent / 100;
                // For example, 1900 with 18% GST and 0% cess gives GST of 342 and a net amount of
                // 2242.
                decimal netTotal = subTotalValue + gstCalc + cessCalc;

                // The result boxes are written without raising the flag because no TextChanged
                // handler is attached to them.
                subtotal.Value = subTotalValue;
                gstvalue.Value = gstCalc;
                cessvalue.Value = cessCalc;
                Netamount.Value = netTotal;
                // The flag is cleared only after a successful run, so a failed recalculation
                // repeats the unit-driven price sync next time.
                isUnitChangedManually = false;
            }
            catch (Exception ex)
            {
                // Assigning a value outside a box's range throws, possibly while the flag is
                // raised, so it is lowered here; otherwise every later edit by the user would be
                // ignored.
                isProgrammaticChange = false;
                MessageBox.Show("Error calculating fields: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }



        /// <summary>
        /// Load runs after the constructor, so an edited item is already prefilled when the
        /// products are bound.
        /// </summary>
        private void AddEditPurchaseReturnForm_Load(object sender, EventArgs e)
        {
            LoadProductData();
            // The flag is raised only after binding, so selection events fired while the list was
            // bound do not reset anything.
            isFormLoaded = true;
            if (loadingitem == null)
            {
                // A new entry is reset explicitly from the first bound product, since the
                // selection events during binding were ignored.
                ProductItem_SelectedIndexChanged(Product, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Fills the Unit combo box with the product's base unit followed by each converted unit
        /// from its conversion rows; the edit path in the constructor uses it.
        /// </summary>
        void loadunit(int productid)
        {
            List<Velnerio.data.unitconversions> AllSaleUnits = new List<Velnerio.data.unitconversions>();
            // A new list is created on each call rather than clearing the old one, so the combo
            // box always binds to a fresh list.
            Unitnames = new List<string>();

            string basicunit = getBaseUnitById(productid);
            // Unlike ProductItem_SelectedIndexChanged, this passes the base unit read from the
            // database to the conversion lookup.
            AllSaleUnits = getUnitConversionsByProductId(productid, basicunit, "Product");
            Unitnames.Add(basicunit);
            if (AllSaleUnits.Count > 0)
            {
                foreach (Velnerio.data.unitconversions item in AllSaleUnits)
                {
                    Unitnames.Add(item.ConvertedUnit);
                }
            }
            Unit.DataSource = Unitnames;
        }
        /// <summary>
        /// Returns the product's name for the session company, or 1 when CompanyID is null; it
        /// returns an empty string when the product is not found.
        /// </summary>
        private string Getproductname(int productid)
        {
            Velnerio.data.models model = new Velnerio.data.models();
            string conn = Velnerio.data.models.GetDBpath();

            using (SQLiteConnection connectionDatabase = new SQLiteConnection("Data Source=" + conn))
            {
                connectionDatabase.Open();

                return model.getProductById(productid, connectionDatabase, CompanyID ?? 1)?.product_name ?? "";
            }

        }

        /// <summary>
        /// Disposes the component container when the form is disposed explicitly, then defers to
        /// the base Form.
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
        /// Sets only the form's base properties and the Load hook; InitializeUI later replaces the
        /// title and size.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Name = "AddEditPurchaseReturnForm";
            this.Text = "AddEditPurchaseReturnForm";
            this.Load += new EventHandler(this.AddEditPurchaseReturnForm_Load);
            this.ResumeLayout(false);
        }
    }
}
