/*
 * Touch billing: tiles add SmartCartItem lines to Cart, the grid and total are rebuilt from Cart
 * after every change, and Checkout turns the cart into InvoiceLines on a fresh invoice control and
 * saves it through that control's Save. SmartScreenBase owns the layout, party list, bill type and
 * invoice number. Each subclass supplies the invoice control, the tax rates and the tiles. After
 * construction the subclass sets the next invoice number, and LoadProducts must run before any
 * tile exists or Rates can find an item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using Velnerio.returns;

namespace Velnerio.Sales
{
    // A line of the touch-billing cart.
    public class SmartCartItem
    {
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal gstAmount { get; set; }
        public decimal cessAmount { get; set; }
        public decimal discountAmount { get; set; }
        public string unit { get; set; }
        public decimal discountper { get; set; }
    }

    // Touch billing: item tiles, a cart with its total, and checkout, which saves the invoice through
    // the invoice screen's own save (AddSalesControl for products, AddSaleServiceControl for services).
    public abstract class SmartScreenBase : UserControl
    {
        /// <summary>
        /// May be null, and Close allows for that.
        /// </summary>
        private readonly Panel parentPanel;
        private readonly Action onClose;
        protected readonly FlowLayoutPanel tiles;
        private readonly DataGridView dgvCart;
        private readonly Label lblTotal;
        private readonly ComboBox cmbParty;
        /// <summary>
        /// Public so that AddOne and the cart dialogs can read the bill type. The default comes
        /// from the owner information in the constructor.
        /// </summary>
        public readonly ComboBox billtype;
        public readonly NumericUpDown invoiceno;
        /// <summary>
        /// Entries stay in the same order as the grid rows, so a row index is a cart index.
        /// </summary>
        public readonly List<SmartCartItem> Cart = new List<SmartCartItem>();

        protected SmartScreenBase(string title, Panel parentPanel, Action onClose, string[] partyGroups)
        {
            this.parentPanel = parentPanel;
            this.onClose = onClose;
            Dock = DockStyle.Fill;
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 50, Padding = new Padding(8), BackColor = Color.LightSteelBlue };
            top.Controls.Add(new Label { Text = title, Font = new Font("Segoe UI", 14, FontStyle.Bold), AutoSize = true, Margin = new Padding(5, 6, 20, 0) });
            // ValueMember makes SelectedValue the account id that Checkout puts in the header.
            cmbParty = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200, DisplayMember = "account_name", ValueMember = "account_id" };
            billtype = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 130 };
            billtype.Items.AddRange(new object[] { "Price Exclusive", "Price Inclusive" });
            billtype.SelectedIndex = 0;
            // Minimum stays at 0, and Checkout refuses a 0 number.
            invoiceno = new NumericUpDown { Maximum = 100000000, Width = 90 };
            foreach (var (label, control) in new (string, Control)[] { ("Party", cmbParty), ("Bill type", billtype), ("Invoice no", invoiceno) })
            {
                top.Controls.Add(new Label { Text = label, AutoSize = true, Margin = new Padding(5, 10, 0, 0) });
                top.Controls.Add(control);
            }
            // Parties and the owner's bill type are read once here, so accounts added later appear
            // only on a new screen.
            using (var conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + models.GetDBpath()))
            {
                conn.Open();
                int company = SessionData.SelectedCompanyId;
                // Ordering by the bool puts Cash-in-Hand first (false sorts before true), then the
                // rest by name.
                cmbParty.DataSource = new models().FinancialList(conn, company).Where(a => partyGroups.Contains(a.account_type)).OrderBy(a => a.account_type != "Cash-in-Hand").ThenBy(a => a.account_name).ToList();
                var owner = new models().GetOwnerInformation(company, conn);
                // With no owner record, the bill type stays Price Exclusive.
                if (owner?.BillType == "Price Inclusive") billtype.SelectedIndex = 1;
            }

            tiles = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, Padding = new Padding(10) };
            var right = new Panel { Dock = DockStyle.Right, Width = 460 };
            dgvCart = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = Color.White };
            foreach (var h in new[] { "Item", "Qty", "Unit", "Price", "GST", "Total" }) dgvCart.Columns.Add(h, h);
            lblTotal = new Label { Dock = DockStyle.Top, Height = 35, Font = new Font("Segoe UI", 13, FontStyle.Bold), TextAlign = ContentAlignment.MiddleRight };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 50, Padding = new Padding(5) };
            foreach (var (text, color, action) in new (string, Color, Action)[] {
                ("Checkout", Color.ForestGreen, () => { string message = Checkout(); if (message != null) MessageBox.Show(message, title); else { MessageBox.Show("Invoice saved.", title); Close(); } }),
                ("Remove", Color.IndianRed, () => { if (dgvCart.CurrentRow != null) { Cart.RemoveAt(dgvCart.CurrentRow.Index); RefreshCart(); } }),
                ("Close", Color.Firebrick, Close) })
            {
                var b = new Button { Text = text, Width = 110, Height = 36, BackColor = color, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
                b.Click += (s, e) => action();
                buttons.Controls.Add(b);
            }
            right.Controls.Add(dgvCart);
            right.Controls.Add(lblTotal);
            right.Controls.Add(buttons);
            // The Fill panel is added first so it docks last and takes only the space the right
            // panel and top bar leave. The right panel's grid is added before its label and
            // buttons for the same reason.
            Controls.Add(tiles);
            Controls.Add(right);
            Controls.Add(top);
            // Starts the label at a total of 0.00.
            RefreshCart();
        }

        /// <summary>
        /// Sets the box to one more than the highest serial number in the table for the current
        /// company. IFNULL gives 1 when the company has none yet.
        /// </summary>
        protected void NextInvoiceNumber(string table)
        {
            using (var conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + models.GetDBpath()))
            using (var cmd = new System.Data.SQLite.SQLiteCommand($"SELECT IFNULL(MAX(serialnumber), 0) + 1 FROM {table} WHERE companyid = @comp", conn))
            {
                conn.Open();
                cmd.Parameters.AddWithValue("@comp", SessionData.SelectedCompanyId);
                invoiceno.Value = Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Only removes the screen from its panel if there is one, then runs the close callback.
        /// </summary>
        private void Close()
        {
            parentPanel?.Controls.Remove(this);
            onClose?.Invoke();
        }

        protected void AddToCart(SmartCartItem item)
        {
            Cart.Add(item);
            RefreshCart();
        }

        private void RefreshCart()
        {
            dgvCart.Rows.Clear();
            // The GST column shows GST and cess together.
            foreach (var c in Cart) dgvCart.Rows.Add(c.ProductName, c.Quantity, c.unit, c.Price.ToString("F2"), (c.gstAmount + c.cessAmount).ToString("F2"), c.TotalAmount.ToString("F2"));
            lblTotal.Text = $"Total  {Cart.Sum(c => c.TotalAmount):F2}";
        }

        // The invoice screen that saves the cart, and the tax rates of an item.
        protected abstract InvoiceControl NewInvoice();
        /// <summary>
        /// Rates are written into each line's GSTper and Cessper at checkout.
        /// </summary>
        protected abstract (decimal Gst, decimal Cess) Rates(int itemId);

        // Saves the cart as an invoice; returns why it refused, or null.
        public string Checkout()
        {
            // An empty cart is refused before any invoice control is created.
            if (Cart.Count == 0) return "The cart is empty.";
            var invoice = NewInvoice();
            foreach (var c in Cart)
            {
                var (gst, cess) = Rates(c.ProductId);
                // The taxable value is worked back from the line total. For example, a total of
                // 118.00 with GST 18.00 and cess 0 gives 100.00.
                decimal taxable = c.TotalAmount - c.gstAmount - c.cessAmount;
                invoice.Lines.Add(new InvoiceLine
                {
                    ProductId = c.ProductId, Name = c.ProductName, Unit = c.unit, Quantity = c.Quantity, Price = c.Price, Discount = c.discountAmount,
                    Discountper = c.discountper, Taxable = taxable, GSTper = gst, GSTamount = c.gstAmount, Cessper = cess, Cessamount = c.cessAmount, Netamount = c.TotalAmount,
                });
            }
            // With no party selected, AccountId is 0, and the invoice control's Save decides what
            // to do with it. Mode is always Cash.
            var header = new InvoiceHeader { AccountId = cmbParty.SelectedValue as int? ?? 0, SerialNumber = (int)invoiceno.Value, Mode = "Cash" };
            if (header.SerialNumber == 0) return "Please enter the invoice number.";
            string message = invoice.Save(header);
            // On success the next invoice is one number higher. On failure the cart is kept so the
            // user can retry.
            if (message == null) { Cart.Clear(); RefreshCart(); invoiceno.Value++; }
            return message;
        }
    }

    // Touch billing for services: each tile opens AddToCart2Form for quantity, unit and discount.
    public class SmartScreenControl : SmartScreenBase
    {
        /// <summary>
        /// Keyed by supplier_id and filled by LoadProducts. Entries are overwritten by id and never
        /// removed, so services from an earlier load still answer Rates.
        /// </summary>
        private readonly Dictionary<int, suppliers> services = new Dictionary<int, suppliers>();

        /// <summary>
        /// Services are numbered from the invoice table.
        /// </summary>
        public SmartScreenControl(Panel parentPanel, Action onClose)
            : base("Smart Screen - Services", parentPanel, onClose, new[] { "Cash-in-Hand", "Bank Accounts", "Sundry Debtors(Services)", "Sundry Debtors(customers)" }) => NextInvoiceNumber("invoice");

        public void LoadProducts(List<suppliers> items)
        {
            tiles.Controls.Clear();
            foreach (var item in items)
            {
                services[item.supplier_id] = item;
                var tile = new ServiceTileControl(item);
                tile.OnProductClick += service =>
                {
                    // The dialog gets this screen and, on OK, its cart item is added as one line.
                    using (var form = new AddToCart2Form(service, this))
                        if (form.ShowDialog() == DialogResult.OK) AddToCart(form.GetCartItem());
                };
                tiles.Controls.Add(tile);
            }
        }

        /// <summary>
        /// Has no panel or close callback. Checkout uses it only for Lines and Save.
        /// </summary>
        protected override InvoiceControl NewInvoice() => new AddSaleServiceControl(null, null);
        /// <summary>
        /// An id not loaded through LoadProducts gets zero rates.
        /// </summary>
        protected override (decimal, decimal) Rates(int itemId) => services.TryGetValue(itemId, out var s) ? (s.gst, s.cess) : (0, 0);
    }

    // Touch billing for products: each tile adds one of the product at its sale price.
    public class SmartScreenControl2 : SmartScreenBase
    {
        private readonly Dictionary<int, product> products = new Dictionary<int, product>();

        /// <summary>
        /// Products are numbered from the sales table.
        /// </summary>
        public SmartScreenControl2(Panel parentPanel, Action onClose)
            : base("Smart Screen - Products", parentPanel, onClose, new[] { "Cash-in-Hand", "Bank Accounts", "Sundry Debtors(customers)" }) => NextInvoiceNumber("sales");

        public void LoadProducts(List<product> items)
        {
            tiles.Controls.Clear();
            foreach (var item in items)
            {
                products[item.product_id] = item;
                var tile = new ProductTile(item);
                // Each click adds a separate line of quantity 1, even for a product already in the
                // cart.
                tile.OnProductClick += AddOne;
                tiles.Controls.Add(tile);
            }
        }

        public void AddOne(product p)
        {
            decimal tax = p.GST + p.cess;
            // The bill type is read at click time, so lines already in the cart are not
            // recalculated when it changes. For Price Inclusive, the tax is taken out of the sale
            // price: 118 at 18% GST gives a price of 100.00. For Price Exclusive, 118 stays the
            // price and GST is added on top, giving 21.24 and a total of 139.24.
            decimal price = billtype.SelectedItem?.ToString() == "Price Inclusive" && tax > 0 ? p.sale_price / (1 + tax / 100) : p.sale_price;
            // Only the taxes are rounded, not the price. An inclusive 100 at 18% gives a price of
            // 84.745…, GST of 15.25 and a total of 99.995…, shown as 100.00.
            decimal gst = Math.Round(price * p.GST / 100, 2), cess = Math.Round(price * p.cess / 100, 2);
            AddToCart(new SmartCartItem { ProductId = p.product_id, ProductName = p.product_name, Quantity = 1, Price = price, unit = p.Unit, gstAmount = gst, cessAmount = cess, TotalAmount = price + gst + cess });
        }

        protected override InvoiceControl NewInvoice() => new AddSalesControl(null, null);
        protected override (decimal, decimal) Rates(int itemId) => products.TryGetValue(itemId, out var p) ? (p.GST, p.cess) : (0, 0);
    }
}
