/*
 * A WinForms dialog for entering one service line for a sales cart: quantity, price, unit and a
 * discount given either as a percentage or as an amount. On construction it builds the layout,
 * reads the item's base unit and its unit conversions for the current company from the SQLite
 * database, and fills the unit list. Edits to quantity, price, unit or discount percent
 * recalculate the discount amount, and edits to the discount amount recalculate the percent. Two
 * flags stop these recalculations from re-triggering each other. The caller reads the finished
 * line through GetCartItem, which applies the unit factor, strips tax from inclusive prices,
 * subtracts the discount and adds GST and cess.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using Velnerio.data;
using static Velnerio.data.suppliers;

namespace Velnerio.Sales
{
    public class AddToCart2Form : Form
    {
        /// <summary>
        /// The item being added; it supplies the id, name, fallback price and the GST and cess
        /// rates.
        /// </summary>
        private suppliers product;
        private TextBox txtQty, txtPrice;
        private ComboBox cmbUnit;
        /// <summary>
        /// Copied from the session when the form is built; every query filters on it, so units and
        /// conversions come only from the selected company.
        /// </summary>
        private int CompanyID;
        /// <summary>
        /// Unit read from the item's own record; conversion rows are looked up relative to it, and
        /// it is the fallback unit when the combo box is blank.
        /// </summary>
        private string BasicUnit;
        private string selectedUnit;
        /// <summary>
        /// Source of the bill type and invoice number controls read during calculation.
        /// </summary>
        private SmartScreenControl _parent;
        private NumericUpDown discount;
        private NumericUpDown discountvalue;
        /// <summary>
        /// Chooses the direction of CalculateAllFields: true keeps the percent and derives the
        /// amount, false keeps the amount and derives the percent.
        /// </summary>
        private bool isDiscountPercentChangedByUser = false;
        /// <summary>
        /// Raised while CalculateAllFields writes a NumericUpDown, so that the text change this
        /// causes is ignored instead of starting another recalculation.
        /// </summary>
        private bool isProgrammaticChange = false;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Number of base units in one selected unit; stays 1 for the base unit or when no
        /// conversion row exists.
        /// </summary>
        private decimal conversionFactor = 1m;
        public AddToCart2Form(suppliers product, SmartScreenControl parent)
        {
            // Runs first so that the size and title set below replace its default 800x450 size and
            // placeholder title.
            InitializeComponent();
            _parent = parent;
             this.product = product;
            this.Text = product.service_name;
            this.Width = 600;
            this.Height = 600;
            CompanyID = SessionData.SelectedCompanyId;

            var label = new Label()
            {
                Text = "Service Item Entry",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Height = 50,
                Dock = DockStyle.Top,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.LightSteelBlue,
            };
            this.Controls.Add(label);

            var mainPanel = new Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                Padding = new Padding(20)
            };

            this.Controls.Add(mainPanel);
            // Docked controls are laid out in reverse z-order, so putting the fill panel at index
            // 0 lays it out last and it takes only the space left below the top-docked heading.
            this.Controls.SetChildIndex(mainPanel, 0);
            TableLayoutPanel table = new()
            {
                ColumnCount = 2,
                AutoSize = true,
                Dock = DockStyle.Top,
                Padding = new Padding(10)
            };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30f));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70f));
            mainPanel.Controls.Add(table);

            Label lblQty = new() { Text = "Qty:", Left = 20, Top = 60 };
            txtQty = new TextBox { Left = 200, Top = 60, Width = 100 };
            // Each bes call adds a caption and a control to the two-column table, filling one row.
            bes("Qty:", txtQty, ref table);

            Label lblPrice = new() { Text = "Price:", Left = 20, Top = 100 };
            txtPrice = new TextBox { Left = 200, Top = 100, Width = 100, Text = product.cost_price.ToString() };
            bes("Price:", txtPrice, ref table);

            Label lblUnit = new() { Text = "Select Unit:", Left = 20, Top = 140 };
            cmbUnit = new ComboBox { Width = 100, Left = 200, Top = 140 };
            bes("Select Unit:", cmbUnit, ref table);

            discount = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            bes("Discount%", discount, ref table);

            discountvalue = new NumericUpDown { DecimalPlaces = 2, Maximum = 999999 };
            bes("Discount Value", discountvalue, ref table);

            var btnAdd = new Button
            {
                Text = "Add",

                DialogResult = DialogResult.OK,
                BackColor = Color.ForestGreen,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
                FlatStyle = FlatStyle.Flat,
                Height = 35
            };
            btnAdd.FlatAppearance.BorderSize = 0;
            btnAdd.FlatAppearance.MouseOverBackColor = Color.SeaGreen;
            btnAdd.Click += (s, e) => this.Close();  // Close without altering DialogResult

            var btnClose = new Button
            {
                Text = "Close",
                Width = 100,
                BackColor = Color.Firebrick,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
                FlatStyle = FlatStyle.Flat,
                Height = 35
            };
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.FlatAppearance.MouseOverBackColor = Color.IndianRed;
            // Adding Panel After Add and Close Button
            FlowLayoutPanel panel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Margin = new Padding(10),
            };
            panel.Controls.Add(btnAdd);
            panel.Controls.Add(btnClose);
            // Add invisible label for alignment

            table.Controls.Add(new Label());            // Filler
          
            table.Controls.Add(panel);

            _parent = parent;
            // Loaded before the SelectedIndexChanged handler is attached, so binding the list does
            // not start a recalculation while building the form.
            loadunit(product.supplier_id);
            cmbUnit.SelectedIndexChanged += CmbUnit_SelectedIndexChanged;
            // Quantity and price edits use the percent handler, so the discount percent is kept
            // and the amount is worked out again.
            txtQty.TextChanged += DiscountperTextBox_TextChanged;
            txtPrice.TextChanged += DiscountperTextBox_TextChanged;

            btnClose.Click += Close_Click;
            // Hooks the text-editing child of the NumericUpDown, when it is a TextBox, so typing
            // recalculates at once rather than only after the value is committed.
            if (discount.Controls[1] is TextBox discountper)
            {
                discountper.TextChanged += DiscountperTextBox_TextChanged;
            }

            if (discountvalue.Controls[1] is TextBox discountval)
            {
                discountval.TextChanged += DiscountvalueTextBox_TextChanged;
            }
        }

        private void Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void CmbUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A conversion is looked up only when the selected unit differs from the base unit; a
            // missing row leaves the factor at 1.
            selectedUnit = cmbUnit.Text;
            if (selectedUnit != BasicUnit)
            {
                var convertedeunit = getConversionFactorByProductAndUnit(product.supplier_id, BasicUnit, selectedUnit, "Services");
                conversionFactor = convertedeunit?.ConversionFactor ?? 1;
            }
            else
            {
                conversionFactor = 1;
            }
            // Recalculates as if the percent had changed, so the percent stays and the amount
            // follows the new unit factor.
            DiscountperTextBox_TextChanged(sender, e);
        }

        private void DiscountvalueTextBox_TextChanged(object sender, EventArgs e)
        {
            // Ignores text changes raised by CalculateAllFields writing the value itself.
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
        /// Rebuilds one discount field from the other. Price falls back to the item's cost price
        /// and quantity to 1 when their text does not parse. For "Price Inclusive" bills the
        /// combined GST and cess is removed first: price 118 with GST 18 and cess 0 gives a base of
        /// 118 / 1.18 = 100. With quantity 2 and factor 1 the line base is 200, so 10% gives an
        /// amount of 20, and an amount of 20 gives back 10%.
        /// </summary>
        private void CalculateAllFields()
        {
            decimal discountPercent = discount.Value;
            decimal discountValThere = discountvalue.Value;

            // Base price
            decimal price = decimal.TryParse(txtPrice.Text, out decimal parsedPrice)
                ? parsedPrice
                : product.cost_price;

            decimal qty = decimal.TryParse(txtQty.Text, out decimal parsedQty)
                ? parsedQty
                : 1;

            // Handle price inclusive logic
            string selectedbillType = _parent.billtype.SelectedItem?.ToString();
            decimal gst = product.gst;
            decimal cess = product.cess;

            decimal basePrice = price;
            decimal totalTaxPercent = gst + cess;

            if (selectedbillType == "Price Inclusive" && totalTaxPercent > 0)
            {
                
                basePrice = price / (1 + totalTaxPercent / 100);
            }

            // Raised around the writes below because setting Value updates the edit text, which
            // would otherwise call the TextChanged handlers again.
            isProgrammaticChange = true;

            if (isDiscountPercentChangedByUser)
            {
               
                // User typed Discount %, so recalc Discount Value
                discountValThere = basePrice * qty * conversionFactor * discountPercent / 100;

                    // Clamped to the control's range because the Value setter throws outside
                    // Minimum and Maximum; a negative result becomes the minimum.
                    discountvalue.Value = Math.Max(discountvalue.Minimum, Math.Min(discountvalue.Maximum, discountValThere));
            }
            else
            {
               
                // User typed Discount Value, so recalc Discount %
                decimal lineBase = basePrice * qty * conversionFactor;
                // A zero price or zero line base gives 0% instead of dividing by zero.
                discountPercent = price != 0 && lineBase != 0
                    ? discountValThere * 100 / lineBase
                    : 0;

                    discount.Value = Math.Max(discount.Minimum, Math.Min(discount.Maximum, discountPercent));
            }

            isProgrammaticChange = false;
            // Reset so that the next call starts from the default of deriving the percent.
            isDiscountPercentChangedByUser = false;
        }

        /// <summary>
        /// Builds the cart line from the current inputs, using the same parse fallbacks as
        /// CalculateAllFields. The discount amount is taken as entered and removed before tax, so
        /// tax is charged on the discounted value. Example: price 118 inclusive with GST 18,
        /// quantity 2, factor 1 and discount 20 gives unit price 100, value 200 - 20 = 180, GST
        /// 32.4 and total 212.4. Quantity is returned as typed, not multiplied by the unit factor,
        /// and Price is the tax-exclusive unit price.
        /// </summary>
        public SmartCartItem GetCartItem()
        {
            decimal qty = decimal.TryParse(txtQty.Text, out decimal parsedQty) ? parsedQty : 1;
            decimal price = decimal.TryParse(txtPrice.Text, out decimal parsedPrice) ? parsedPrice : product.cost_price;

            string billType = _parent.billtype.SelectedItem?.ToString();
            double invoiceId = (double)_parent.invoiceno.Value;
            // A blank unit falls back to the base unit.
            selectedUnit = string.IsNullOrWhiteSpace(cmbUnit.Text) ? BasicUnit : cmbUnit.Text;

            decimal gst = product.gst;
            decimal cess = product.cess;
            decimal totalTaxPercent = gst + cess;

            decimal actualUnitPrice = price;
            decimal totalAmount = 0;
            decimal gstAmount = 0;
            decimal cessAmount = 0;

            decimal totalDiscount = discountvalue.Value;

            if (billType == "Price Inclusive" && totalTaxPercent > 0)
            {
                actualUnitPrice = price / (1 + totalTaxPercent / 100);
            }

            decimal totalValue = (qty * conversionFactor) * actualUnitPrice;
            
            totalValue = totalValue - totalDiscount;
             gstAmount = (totalValue * gst) / 100;
             cessAmount = (totalValue * cess) / 100;
             totalAmount = (totalValue + gstAmount + cessAmount);

            return new SmartCartItem
            {
                ProductId = product.supplier_id,
                ProductName = product.service_name,
                Quantity = qty,
                Price = actualUnitPrice,
                TotalAmount = totalAmount,
                gstAmount = gstAmount,
                cessAmount = cessAmount,
                discountAmount = totalDiscount,
                unit = selectedUnit,
                discountper = discount.Value
            };
        }
        /// <summary>
        /// Puts the base unit first, then each unit it converts to for this item, and binds the
        /// list to the combo box. When the base unit is not found it is an empty string and is
        /// still added.
        /// </summary>
        private void loadunit(int productid)
        {
            List<unitconversions> conversions = new List<unitconversions>();
            List<string> units = new List<string>();
            string basicunit = getBaseUnitById(productid);
            this.BasicUnit = basicunit;
            conversions = getUnitConversionsByProductId(productid, basicunit, "Services");
            units.Add(basicunit);
            if (conversions.Count > 0)
            {
                foreach (var conversion in conversions)
                {
                    units.Add(conversion.ConvertedUnit);
                }
            }
            cmbUnit.DataSource = units;
        }
        /// <summary>
        /// Returns every "Services" conversion row for this item, base unit and company, or an
        /// empty list when there are none. Each call opens its own connection and closes it when
        /// done.
        /// </summary>
        private List<unitconversions> getUnitConversionsByProductId(int productid, string basicunit, string type)
        {
            List<unitconversions> conversions = new List<unitconversions>();
            string Dbpath = data.models.GetDBpath();
            string connectionString = "Data Source=" + Dbpath;
            using (var conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM unitconversions WHERE Productid = @productId and BaseUnit=@baseUnit and type=@type and companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@productId", productid);
                cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                cmd.Parameters.AddWithValue("@type", type);
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var unitconversions = new unitconversions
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
                        conversions.Add(unitconversions);
                    }
                }
            }
            return conversions;
        }
        /// <summary>
        /// Looks up the one conversion row from the base unit to the given unit for this item, type
        /// and company, taking the first match. Returns null when there is none, which the caller
        /// turns into a factor of 1.
        /// </summary>
        private unitconversions getConversionFactorByProductAndUnit(int productid, string basicunit, string convertedunit, string type)
        {
            unitconversions conv = null;
            string Dbpath = data.models.GetDBpath();
            string connectionString = "Data Source=" + Dbpath;
            using (var conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM unitconversions WHERE Productid = @productId AND BaseUnit = @baseUnit AND ConvertedUnit = @convertedUnit AND companyid = @comp AND type = @type LIMIT 1", conn);
                cmd.Parameters.AddWithValue("@productId", productid);
                cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                cmd.Parameters.AddWithValue("@convertedUnit", convertedunit);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@type", type);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        conv = new unitconversions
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
            return conv;
        }
        /// <summary>
        /// Reads the Unit column of the item's record for the current company. Returns an empty
        /// string when no row matches.
        /// </summary>
        private string getBaseUnitById(int productid)
        {
            string baseunit = "";
            string Dbpath = data.models.GetDBpath();
            string connectionString = "Data Source=" + Dbpath;
            using (var conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT  Unit  FROM suppliers WHERE supplier_id=@proid and companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@proid", productid);

                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        baseunit = reader["Unit"].ToString();
                    }
                }
            }
            return baseunit;
        }

        /// <summary>
        /// Releases the component container created in InitializeComponent along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Text = "AddToCart2Form";
        }
        /// <summary>
        /// Static helper used for each input row: it styles a bold caption, gives the control a
        /// margin and a width of 250, and adds the caption and then the control so they fill the
        /// two columns of one row in turn.
        /// </summary>
        static void bes(string labelText, Control control, ref TableLayoutPanel table)
        {
            var label = new Label
            {
                Text = labelText,
                AutoSize = true,
                Anchor = AnchorStyles.Left,
                TextAlign = ContentAlignment.MiddleRight,
                Margin = new Padding(5),
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            control.Margin = new Padding(5);      // adds space around control
            control.Width = 250;
            table.Controls.Add(label);
            table.Controls.Add(control);
        }
    }
}
