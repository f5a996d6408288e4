/*
 * A Windows Forms dialog that captures one ManufacturingCentralExcise entry: a product from the
 * current company's SQLite product table, a unit, a quantity, and two rate/amount pairs labelled
 * BED and NCCR. The constructor builds the controls and, when an existing item is passed, preloads
 * its units and values; the Load handler then binds the product list and, for a new entry, runs
 * the product-selection handler by hand. Every change to quantity, unit, a rate or an amount
 * reruns CalculateAllFields, which converts the quantity to base units through the unitconversions
 * table and recomputes the side of each pair the user is not editing. Save builds RawItem and
 * closes with DialogResult.OK, so callers read RawItem only after that result.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;


namespace Velnerio.manufacture3
{
    public class AddEditExciseForm : Form
    {
        private int? rawitemId;    
        /// <summary>
        /// Nullable copies of the session company and login, captured once in InitializeUI; every
        /// query in this form filters on CompanyID.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;

        private TextBox search;
        private ComboBox Product;
        private ComboBox Unit;
        private NumericUpDown quantity, bedper, bedamount,nccrper,nccramount;
        private TextBox Detail, batchno, slotno;
        private DateTimePicker mfgdate, expirydate;

        /// <summary>
        /// Rebuilt by LoadProductData and by every search keystroke, and bound as the Product
        /// combo's DataSource.
        /// </summary>
        private List<Velnerio.data.product> productList;
        private List<Velnerio.data.unitconversions> unitconversionList;
        /// <summary>
        /// The selected product's own unit; CalculateAllFields treats any other unit name as
        /// needing a conversion factor from the unitconversions table.
        /// </summary>
        string BasicUnit;
        /// <summary>
        /// Zero means no product has been chosen yet, which BtnSave_Click refuses to save.
        /// </summary>
        int SelectedProID;
        private decimal costpriceadjusted;
        private bool isDiscountPercentChangedByUser;
        private bool isProgrammaticChange;
        /// <summary>
        /// Stays false until the Load handler has bound the product list; it makes
        /// ProductItem_SelectedIndexChanged return early and stops CalculateAllFields from
        /// overwriting amounts while the constructor preloads an edited item.
        /// </summary>
        private bool isFormLoaded;
        List<string> Unitnames;
        /// <summary>
        /// The item passed in for editing, or null when adding; it decides whether Load selects a
        /// stored product or runs the selection handler for the first one.
        /// </summary>
        Velnerio.data.ManufacturingCentralExcise loadingitem;
        private Button btnSave;
        private Button close;
        private System.ComponentModel.IContainer components = null;
        public string BillType { get; set; }
        /// <summary>
        /// Set only by a successful Save, so it stays null when the dialog is closed any other way.
        /// </summary>
        public Velnerio.data.ManufacturingCentralExcise RawItem { get; private set; }

        /// <summary>
        /// Passing an item switches the dialog into edit mode; passing nothing opens an empty add
        /// form.
        /// </summary>
        public AddEditExciseForm(Velnerio.data.ManufacturingCentralExcise salesItem = null)
        {
            InitializeComponent();
            InitializeUI(salesItem);
            loadingitem = salesItem;
            // Units are loaded before Unit.SelectedItem is assigned so the stored unit is already
            // in the list. Each Value assignment below raises TextChanged and runs
            // CalculateAllFields, but with isFormLoaded still false and no control focused nothing
            // is recomputed, so the stored amounts survive. NumericUpDown throws if a stored value
            // lies outside its Minimum to Maximum range.
            if (salesItem != null)
            {
                SelectedProID = salesItem.product_id;
                loadunit(salesItem.product_id, salesItem.Unit);
                quantity.Value =  salesItem.quantity;
                Unit.SelectedItem= salesItem.Unit;
                nccrper.Value=salesItem.NCCRRate;
                nccramount.Value=salesItem.NCCRAmount;
                bedper.Value=salesItem.BEDRate;
                bedamount.Value=salesItem.BEDAmount;
            }
           
        }

        private void InitializeUI(Velnerio.data.ManufacturingCentralExcise salesItem = null)
        {
            Text = salesItem == null ? "Add CentralExcise Duty" : "Edit CentralExcise Duty";
            Width = 850;
            Height = 720;       
            // Read once here; a later change to SessionData does not reach this form's queries,
            // although Save reads SessionData again directly.
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;

            Label title = new Label
            {
                Text = "CentralExcise Duty Entry",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Height = 50,
                Dock = DockStyle.Top,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.LightSteelBlue
            };
            Controls.Add(title);

            Panel panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true, Padding = new Padding(20) };
            Controls.Add(panel);
            // WinForms docks controls from the highest child index down, so moving the Fill panel
            // to index 0 makes it dock last and take only the space left below the title.
            Controls.SetChildIndex(panel, 0);

            TableLayoutPanel table = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true,
                Dock = DockStyle.Top,
                Padding = new Padding(10)
            };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70));
            panel.Controls.Add(table);

            // Each call adds a label and then its control, so in the two-column table every pair
            // fills one row with the label in the 30% column.
            void AddLabeledControl(string labelText, Control control)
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
                control.Margin = new Padding(5);
                control.Width = 250;
                table.Controls.Add(label);
                table.Controls.Add(control);
            }

            search = new TextBox(); AddLabeledControl("🔍 Search", search);
            Product = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }; AddLabeledControl("Product Name", Product);
            Label productLabel = new Label { Text = "Unit", Top = 100, Left = 20 }; 
            Unit = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }; AddLabeledControl("Unit", Unit);
            Label cgstLabel = new Label { Text = "Quantity", Top = 140, Left = 20 };
            quantity = new NumericUpDown { DecimalPlaces = 0, Maximum = 1000000 }; AddLabeledControl("Quantity", quantity);           
            bedper = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 }; AddLabeledControl("BED %", bedper);
            bedamount = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999, };   AddLabeledControl("BED Amount", bedamount);
            nccrper = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999, }; AddLabeledControl("NCCR %", nccrper);
            nccramount = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999, }; AddLabeledControl("NCCR Amount", nccramount);

            btnSave = new Button { Text = "Save", Width = 100, BackColor = Color.ForestGreen, ForeColor = Color.White, Font = new Font("Segoe UI", 9, FontStyle.Regular),  FlatStyle = FlatStyle.Flat, Height = 35 };
            btnSave.FlatAppearance.BorderSize = 0; btnSave.FlatAppearance.MouseOverBackColor = Color.SeaGreen;
            close = new Button { Text = "Close", Width = 100, BackColor = Color.Firebrick, ForeColor = Color.White, Font = new Font("Segoe UI", 9, FontStyle.Regular),  FlatStyle = FlatStyle.Flat, Height = 35 };
            close.FlatAppearance.BorderSize = 0; close.FlatAppearance.MouseOverBackColor = Color.IndianRed;

            FlowLayoutPanel buttonPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true, Margin = new Padding(10) };
            buttonPanel.Controls.Add(btnSave);
            buttonPanel.Controls.Add(close);

            // An empty label occupies the left cell so the button panel lands in the right column
            // under the inputs.
            table.Controls.Add(new Label());
            table.Controls.Add(buttonPanel);

            search.TextChanged += Search_TextChanged;
            Product.SelectedIndexChanged += ProductItem_SelectedIndexChanged;
            btnSave.Click += BtnSave_Click;
            close.Click += Close_Click;

            // Controls[1] of a NumericUpDown is its inner edit box; hooking its TextChanged runs
            // the recalculation whenever the shown text changes, whether typed or set in code. The
            // pattern match quietly skips the hook if that child is not a TextBox.
            if (quantity.Controls[1] is TextBox quantityTextBox)
            {
                quantityTextBox.TextChanged += QuantityTextBox_TextChanged;
            }

            if (bedper.Controls[1] is TextBox bedperTextBox)
            {
                bedperTextBox.TextChanged += BedperTextBox_TextChanged;
            }

            if (bedamount.Controls[1] is TextBox bedamountTextBox)
            {
                bedamountTextBox.TextChanged += BedamountTextBox_TextChanged;
            }

            if (nccrper.Controls[1] is TextBox nccdperTextBox)
            {
                nccdperTextBox.TextChanged += NccdperTextBox_TextChanged;
            }

            if (nccramount.Controls[1] is TextBox nccdamountTextBox)
            {
                nccdamountTextBox.TextChanged += NccdamountTextBox_TextChanged;
            }


            Unit.SelectedIndexChanged += Unit_SelectedIndexChanged;

            // Product loading is deferred to Load so the list is read when the dialog is shown
            // rather than when it is constructed.
            this.Load += AddEditExciseForm_Load;
        }

        private void NccdamountTextBox_TextChanged(object sender, EventArgs e)
        {
            CalculateAllFields();
        }

        private void NccdperTextBox_TextChanged(object sender, EventArgs e)
        {
            CalculateAllFields();
        }

        private void BedamountTextBox_TextChanged(object sender, EventArgs e)
        {
            CalculateAllFields();
        }

        private void BedperTextBox_TextChanged(object sender, EventArgs e)
        {
            CalculateAllFields();
        }

        /// <summary>
        /// Binding the DataSource inside LoadProductData raises SelectedIndexChanged while
        /// isFormLoaded is still false, so the handler returns at once; setting the flag afterwards
        /// and calling the handler by hand for a new entry loads units for the first product and
        /// sets quantity to 1. In edit mode that call is skipped so the preloaded unit and quantity
        /// stay.
        /// </summary>
        private void AddEditExciseForm_Load(object sender, EventArgs e)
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
            this.Close();
        }

        /// <summary>
        /// The button is disabled first to block a second click while saving; it is re-enabled only
        /// on the validation failure path, because success closes the form.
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

            // ProductName comes from a separate database lookup rather than from productList, and
            // Unit takes the combo's visible text.
            RawItem = new Velnerio.data.ManufacturingCentralExcise
            {
                product_id= SelectedProID,
                quantity=quantity.Value,
                BEDRate= bedper.Value,
                BEDAmount= bedamount.Value,
                NCCRRate= nccrper.Value,
                NCCRAmount= nccramount.Value,
                companyid = SessionData.SelectedCompanyId,
                loginid = SessionData.SelectedLoginId,
                Unit = Unit.Text,
                ProductName=Getproductname(SelectedProID),
                
            };

            // Setting DialogResult before Close is what lets ShowDialog callers tell a save from a
            // plain close.
            this.DialogResult = DialogResult.OK;
           
            this.Close();
        }

        private void Unit_SelectedIndexChanged(object sender, EventArgs e)
        {
            CalculateAllFields();
        }

        private void QuantityTextBox_TextChanged(object sender, EventArgs e)
        {
            CalculateAllFields();
        }

        /// <summary>
        /// Loads every product of the current company, unordered, unlike the search query, which
        /// sorts by name.
        /// </summary>
        private void LoadProductData()
        {
            productList = new List<Velnerio.data.product>();
            string connectionString = Velnerio.data.models.GetDBpath();
            using (var connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();

                using (var command = new SQLiteCommand("SELECT  * FROM product WHERE companyid=@comp", connection))
                {
               
                    command.Parameters.AddWithValue("@comp", CompanyID);

                    using (var reader = command.ExecuteReader())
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
            }

            // DisplayMember and ValueMember are set before DataSource so the binding uses them
            // from the first item on.
            Product.DisplayMember = "display";
            Product.ValueMember = "product_id";
            Product.DataSource = productList;
            // Selecting by product_id in edit mode runs before isFormLoaded is set, so the
            // selection handler does not reset units or quantity.
            if (loadingitem != null)
            {
                Product.SelectedValue = loadingitem.product_id;
            }

        }

        /// <summary>
        /// Runs a LIKE query on every keystroke; empty text becomes "%%" and matches all of the
        /// company's products. Replacing the DataSource moves the selection to the first match,
        /// which, once the form is loaded, reloads that product's units and resets quantity to 1.
        /// With no match the selection is null, the handler does nothing, and SelectedProID keeps
        /// the previous product.
        /// </summary>
        private void Search_TextChanged(object sender, EventArgs e)
        {
            productList = new List<Velnerio.data.product>();
            string connectionString = Velnerio.data.models.GetDBpath();
            using (var connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();

                using (var command = new SQLiteCommand("SELECT * FROM product WHERE companyid = @comp AND product_name LIKE @search ORDER BY product_name ASC", connection))
                {
                    command.Parameters.AddWithValue("@search", "%" + search.Text + "%");
                    command.Parameters.AddWithValue("@comp", CompanyID);

                    using (var reader = command.ExecuteReader())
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
            }

            Product.DisplayMember = "display";
            Product.ValueMember = "product_id";
            Product.DataSource = productList; 
        }
        /// <summary>
        /// Returns every conversion row for the product, base unit, type and company, and also
        /// leaves the same list in the unitconversionList field. An empty list means the product
        /// has only its base unit.
        /// </summary>
        private List<Velnerio.data.unitconversions> getUnitConversionsByProductId(int productid, string basicunit, string type)
        {
            unitconversionList = new List<Velnerio.data.unitconversions>();
            string connectionString = Velnerio.data.models.GetDBpath();

            using (var connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();

                using (var command = new SQLiteCommand("SELECT * FROM unitconversions WHERE Productid = @productId and BaseUnit=@baseUnit and type=@type and companyid=@comp", connection))
                {
                    command.Parameters.AddWithValue("@comp",CompanyID);
                    command.Parameters.AddWithValue("@productId", productid);
                    command.Parameters.AddWithValue("@baseUnit", basicunit);
                    command.Parameters.AddWithValue("@type", type);

                    using (var reader = command.ExecuteReader())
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
            }

            return unitconversionList;
        }
        /// <summary>
        /// Returns the first matching row or null when none exists; with LIMIT 1 and no ORDER BY,
        /// the row chosen among duplicates is whatever SQLite yields first.
        /// </summary>
        private Velnerio.data.unitconversions getConversionFactorByProductAndUnit(int productid, string basicunit, string convertedunit, string type)
        {
            Velnerio.data.unitconversions unitConversion = null;
            string connectionString = Velnerio.data.models.GetDBpath();

            using (var connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();

                using (var command = new SQLiteCommand("SELECT * FROM unitconversions WHERE Productid = @productId AND BaseUnit = @baseUnit AND ConvertedUnit = @convertedUnit AND companyid = @comp AND type = @type LIMIT 1", connection))
                {
                    command.Parameters.AddWithValue("@productId", productid);
                    command.Parameters.AddWithValue("@baseUnit", basicunit);
                    command.Parameters.AddWithValue("@convertedUnit", convertedunit);

                    command.Parameters.AddWithValue("@comp", CompanyID);
                    command.Parameters.AddWithValue("@type", type);

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            unitConversion = new Velnerio.data.unitconversions
                            {
                                Id = Convert.ToInt32(reader["Id"]),
                                BaseUnit = reader["BaseUnit"].ToString(),
                                ConvertedUnit = reader["ConvertedUnit"].ToString(),
                                ConversionFactor = Convert.ToDecimal(reader["ConversionFactor"]), // Single value
                                Productid = Convert.ToInt32(reader["Productid"]),
                                type = reader["type"].ToString(),
                                companyid = Convert.ToInt32(reader["companyid"]),
                                loginid = Convert.ToInt32(reader["loginid"])
                            };
                        }
                    }
                }
            }

            return unitConversion;
        }

        /// <summary>
        /// Returns an empty string when the product is not found for the current company.
        /// </summary>
        private string getBaseUnitById(int productid)
        {
            string shortname = "";
            string connectionString = Velnerio.data.models.GetDBpath();

            using (var connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();

                using (var command = new SQLiteCommand("SELECT  Unit  FROM product WHERE product_id=@proid and companyid=@comp", connection))
                {
                    command.Parameters.AddWithValue("@comp", CompanyID);
                    command.Parameters.AddWithValue("@proid", productid);

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            shortname = reader["Unit"].ToString();
                        }
                    }
                }
            }

            return shortname;
        }

        /// <summary>
        /// Edit-mode counterpart of the unit loading in ProductItem_SelectedIndexChanged; it
        /// filters conversions by the base unit read from the database rather than by a cached
        /// product object.
        /// </summary>
        private void loadunit(int productid,string unit)
        {
            List<Velnerio.data.unitconversions> unitConversions = new List<Velnerio.data.unitconversions> { };
           
            Unitnames = new List<string> { };

            string productBasicunit = getBaseUnitById(productid);
            unitConversions = getUnitConversionsByProductId(productid, productBasicunit, "Product");

            // The base unit goes first so it is index 0 and becomes the default selection when the
            // list is bound.
            Unitnames.Add(productBasicunit);

            if (unitConversions.Count > 0)
            {
                foreach (Velnerio.data.unitconversions eachUnit in unitConversions)
                {
                    Unitnames.Add(eachUnit.ConvertedUnit);
                }
            }

            BasicUnit = productBasicunit;
            // Binding selects the first entry and raises Unit.SelectedIndexChanged, which runs
            // CalculateAllFields.
            Unit.DataSource = Unitnames;
        }

        private void ProductItem_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores selection changes raised while the list is first bound, before Load has
            // finished.
            if (!isFormLoaded) { return; }
            List<Velnerio.data.unitconversions> unitConversions = new List<Velnerio.data.unitconversions> { };
            Unitnames = new List<string> { };
            Velnerio.data.product selectedProduct = Product.SelectedItem as Velnerio.data.product;

            if (selectedProduct != null)
            {
                string productBasicunit = getBaseUnitById(selectedProduct.product_id);
                unitConversions = getUnitConversionsByProductId(selectedProduct.product_id, selectedProduct.Unit, "Product");

                Unitnames.Add(productBasicunit);

                if (unitConversions.Count > 0)
                {
                    foreach (Velnerio.data.unitconversions eachUnit in unitConversions)
                    {
                        Unitnames.Add(eachUnit.ConvertedUnit);
                    }
                }

                BasicUnit = productBasicunit;
                SelectedProID = selectedProduct.product_id;
                // Binding the unit list triggers one recalculation, resetting quantity may trigger
                // another, and the explicit call below covers the case where neither value
                // changed.
                Unit.DataSource = Unitnames;
                // Every product change, including one caused by searching, resets the quantity to
                // 1.
                quantity.Value = 1;


                CalculateAllFields();
            }
        }

        /// <summary>
        /// Multiplies quantity by the unit's conversion factor, then fills each pair by focus: with
        /// the rate focused the amount becomes rate/100 × working quantity; with the amount focused
        /// the rate becomes amount × 100 / working quantity. Example: 10 Box at factor 12 gives
        /// 120; a BED rate of 5 yields 5/100 × 120 = 6.00, and typing 18 as the amount yields 18 ×
        /// 100 / 120 = 15. When neither is focused, the amount follows the rate, but only after
        /// Load.
        /// </summary>
        private void CalculateAllFields()
        {
            try
            {
                decimal qty = quantity.Value;
                decimal bedpers = bedper.Value;
                string unit = Unit.Text;
                decimal unitFactor = 1m;

                // Only a non-base unit costs a database lookup; a missing conversion row falls
                // back to a factor of 1, so the quantity is used unchanged.
                if (!string.IsNullOrWhiteSpace(unit) && unit != BasicUnit)
                {
                    var conversion = getConversionFactorByProductAndUnit(SelectedProID, BasicUnit, unit, "Product");
                    unitFactor = conversion?.ConversionFactor ?? 1m;
                }

                decimal workingQty = qty * unitFactor;
                // Writing a Value here raises that control's TextChanged and re-enters this
                // method; focus picks the same branch again, the second pass writes an identical
                // value, and NumericUpDown raises no further change, so the recursion stops.
                if (bedper.Focused)
                {
                    decimal bedam = bedpers / 100m * workingQty;
                    bedamount.Value = bedam;
                }
                else if (bedamount.Focused)
                {
                    decimal bedam = bedamount.Value;
                    // A zero working quantity gives a rate of 0 instead of dividing by zero.
                    decimal bedp = workingQty != 0 ? (bedam * 100m) / workingQty : 0;
                    bedper.Value = bedp;
                }
                else if (isFormLoaded)
                {
                    bedamount.Value = bedpers / 100m * workingQty;
                }
                if (nccrper.Focused)
                {
                    decimal nccdper = nccrper.Value;
                    decimal nccdam = nccdper / 100m * workingQty;
                    nccramount.Value = nccdam;
                }
                else if (nccramount.Focused)
                {
                    decimal nccdam = nccramount.Value;
                    decimal nccdper = workingQty != 0 ? (nccdam * 100m) / workingQty : 0;
                    nccrper.Value = nccdper;
                }
                else if (isFormLoaded)
                {
                    nccramount.Value = nccrper.Value / 100m * workingQty;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error calculating fields: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Opens its own connection and hands it to getProductById, passing company 1 when
        /// CompanyID is null.
        /// </summary>
        private string Getproductname(int productid)
        {
            Velnerio.data.models dbmodel = new Velnerio.data.models();
            string connectionString = Velnerio.data.models.GetDBpath();

            using (var connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();
                Velnerio.data.product eachitem = dbmodel.getProductById(productid, connection,CompanyID ?? 1);
                return eachitem.product_name;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets only container and default values; InitializeUI runs after it and replaces the
        /// title and size.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Text = "AddEditExciseForm";
        }
    }
}
