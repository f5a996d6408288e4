/*
 * Provides one add/edit screen for every invoice-like document. An InvoiceKind subclass supplies
 * the table and column names, the item form (EditLine), loading (Load) and the posting and stock
 * signs. InvoiceControl builds the header and line grid and keeps Lines as InvoiceLine objects;
 * the kinds map these to and from their item types by property name. Save runs as one transaction.
 * For an edit, it first reverses the stored document's postings and stock and deletes its lines
 * and batch rows. It then writes the header, lines, batch rows, stock, postings and the gst_rates
 * row.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using Velnerio.Services;

namespace Velnerio
{
    // One line of an invoice, whatever its kind; each screen converts to and from its item form's type.
    public class InvoiceLine
    {
        /// <summary>
        /// Id of the row in the kind's item table. It is 0 until Save inserts the line, and gets a
        /// new id on every save because the lines are deleted and reinserted.
        /// </summary>
        public int ItemId { get; set; }
        public int ProductId { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// In the line's own Unit. MoveStock converts it to the product's base unit when a mapping
        /// says so.
        /// </summary>
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal Discountper { get; set; }
        public decimal Discount { get; set; }
        public decimal Taxable { get; set; }
        public decimal GSTper { get; set; }
        public decimal GSTamount { get; set; }
        public decimal Cessper { get; set; }
        public decimal Cessamount { get; set; }
        /// <summary>
        /// Summed into the header total, the party posting and the gst_rates bill amount.
        /// </summary>
        public decimal Netamount { get; set; }
        public string Detail { get; set; }
        /// <summary>
        /// Set by LoadDocument for stored lines. Save writes one batchstocks row from it for each
        /// stock-moving line, using "-" and today for missing values.
        /// </summary>
        public batchstock Batch { get; set; }
    }

    // The header of an invoice as its table keeps it.
    public class InvoiceHeader
    {
        public int AccountId { get; set; }
        /// <summary>
        /// Defaults to today and SerialNumber to 0. The header is rebuilt from the screen by
        /// ReadHeader before each save.
        /// </summary>
        public DateOnly Date { get; set; } = DateOnly.FromDateTime(DateTime.Today);
        public int SerialNumber { get; set; }
        public string Mode { get; set; } = "Credit";
        public string InvoiceType { get; set; } = "Regular";
        public string SupplyType { get; set; } = "Intra-State";
        /// <summary>
        /// "N" or "Y", matching the screen's reverse-charge choices.
        /// </summary>
        public string ReverseCharge { get; set; } = "N";
        public string Note { get; set; } = "";
        public string Reference { get; set; } = "";
    }

    // What differs between the invoice screens: their tables and columns, their item form and how stock moves.
    public abstract class InvoiceKind
    {
        /// <summary>
        /// Shown in the screen's title, its message boxes and the "saved." confirmation.
        /// </summary>
        public abstract string Title { get; }
        public abstract string Table { get; }
        /// <summary>
        /// The header's key column, used in the WHERE clause of the edit UPDATE.
        /// </summary>
        public abstract string IdColumn { get; }
        public abstract string DateColumn { get; }
        public virtual string AmountColumn => "total_amount";
        public virtual string NoteColumn => "detail";
        // The column for the supplier's bill number (purchase) or the original invoice (returns); none where null.
        public virtual string ReferenceColumn => null;
        public virtual string ReferenceLabel => "Reference";
        public abstract string ItemTable { get; }
        public abstract string ItemIdColumn { get; }
        public abstract string ItemParentColumn { get; }
        public virtual string ItemProductColumn => "product_id";
        public abstract string PriceColumn { get; }
        public abstract string TaxableColumn { get; }
        // +1 brings stock in, -1 takes it out, 0 for services.
        public abstract int StockSign { get; }
        /// <summary>
        /// The transtype that tags this document's batchstocks rows. It is used both when deleting
        /// and when reinserting them.
        /// </summary>
        public abstract string BatchType { get; }
        /// <summary>
        /// Only accounts whose account_type is in this list appear in the Party combo.
        /// </summary>
        public abstract string[] PartyGroups { get; }
        // +1 where the party is debited (sales, service, purchase return), -1 where credited; 0 posts nothing (orders).
        public virtual int PartySign => 0;
        // The income or expense account that takes the taxable value, against the party.
        public virtual string SystemAccount => null;
        // The document's type in `gst_rates`, the GST collection report's rows (none for orders).
        public virtual string GstRateType => null;

        // Posts the document to the running balances: the party, the income or expense account and GST (sign -1 undoes it).
        public void Post(SQLiteConnection conn, int companyId, InvoiceHeader header, List<InvoiceLine> lines, int sign)
        {
            // Orders leave their PartySign at 0, so they post nothing.
            if (PartySign == 0) return;
            // For example, a sale (PartySign +1, sign +1) with total 1180 and tax 180 posts +1180
            // to the party, -1000 to the system account and -180 to GST Payable. The three amounts
            // always sum to zero.
            decimal total = lines.Sum(l => l.Netamount), tax = lines.Sum(l => l.GSTamount + l.Cessamount), s = sign * PartySign;
            models.PostToAccount(conn, companyId, header.AccountId, s * total);
            models.PostToAccount(conn, companyId, SystemAccount, -s * (total - tax));
            models.PostToAccount(conn, companyId, "GST Payable Account", -s * tax);
        }

        /// <summary>
        /// The item type's property holding the display name. FromItem reads it, and ToItem writes
        /// it.
        /// </summary>
        public virtual string NameProperty => "product_name";
        /// <summary>
        /// The column NextSerialNumber takes the maximum of.
        /// </summary>
        public virtual string SerialColumn => "serialnumber";

        // The header's columns and values (company and login are added by the screen).
        public virtual List<(string, object)> HeaderValues(InvoiceHeader h, List<InvoiceLine> lines, int billType)
        {
            // Dates are stored as Unix milliseconds of the day's midnight. The totals are the sums
            // of the current lines.
            var values = new List<(string, object)>
            {
                ("account_id", h.AccountId), (DateColumn, DateTimeConverter.ToUnixMilliseconds(h.Date.ToDateTime(TimeOnly.MinValue))),
                (AmountColumn, lines.Sum(l => l.Netamount)), ("gst_amount", lines.Sum(l => l.GSTamount)), ("discount", lines.Sum(l => l.Discount)),
                ("cess_amount", lines.Sum(l => l.Cessamount)), ("serialnumber", h.SerialNumber), ("Invoice_type", h.InvoiceType),
                ("Supply_Type", h.SupplyType), ("Reverse_charge", h.ReverseCharge), ("BillType", billType), (NoteColumn, h.Note),
            };
            // The payment mode is written only for kinds whose note column is "detail".
            if (NoteColumn == "detail") values.Add(("mode", h.Mode));
            // Kinds without a reference column store no reference, and their screen has no box for
            // it.
            if (ReferenceColumn != null) values.Add((ReferenceColumn, h.Reference));
            return values;
        }

        // Columns written only when the document is made (not reconciled yet).
        public virtual (string, object)[] InsertOnlyValues => new (string, object)[] { ("recon", 0), ("banktranid", 0) };

        /// <summary>
        /// Shows the kind's item form for a line (null when adding). EditLineAt treats a null
        /// result as "no change".
        /// </summary>
        public abstract InvoiceLine EditLine(InvoiceLine line, string billType);
        /// <summary>
        /// LoadDocument treats a null Header as nothing to load and leaves the screen empty.
        /// </summary>
        public abstract (InvoiceHeader Header, List<InvoiceLine> Lines) Load(SQLiteConnection conn, int id, int companyId);

        public virtual string ItemName(SQLiteConnection conn, int productId, int companyId) =>
            new models().getProductById(productId, conn, companyId)?.product_name;

        // The item forms' types name their members as the item table's columns.
        protected T ToItem<T>(InvoiceLine l) where T : new()
        {
            // Each Members name is written to the same-named property of T. Names the type lacks
            // are skipped.
            var item = new T();
            foreach (var (name, value) in Members(l))
                typeof(T).GetProperty(name)?.SetValue(item, value);
            return item;
        }

        protected InvoiceLine FromItem(object item)
        {
            // A missing property reads as null.
            object Get(string name) => item.GetType().GetProperty(name)?.GetValue(item);
            // Anything that is not a decimal, including a missing property, reads as 0.
            decimal Dec(string name) => Get(name) is decimal d ? d : 0;
            return new InvoiceLine
            {
                ItemId = Get(ItemIdColumn) is int id ? id : 0, ProductId = Get(ItemProductColumn) is int p ? p : 0, Name = Get(NameProperty) as string,
                Unit = Get("Unit") as string, Quantity = Dec("quantity"), Price = Dec(PriceColumn), Discountper = Dec("discountper"), Discount = Dec("discount"),
                Taxable = Dec(TaxableColumn), GSTper = Dec("GSTper"), GSTamount = Dec("GSTamount"), Cessper = Dec("cessper"), Cessamount = Dec("cessamount"),
                Netamount = Dec("Netamount"), Detail = Get("Detail") as string,
            };
        }

        /// <summary>
        /// The single list of name-value pairs that ToItem writes. FromItem reads the same names.
        /// </summary>
        private IEnumerable<(string, object)> Members(InvoiceLine l) => new (string, object)[]
        {
            (ItemIdColumn, l.ItemId), (ItemProductColumn, l.ProductId), (NameProperty, l.Name), ("Unit", l.Unit), ("quantity", l.Quantity),
            (PriceColumn, l.Price), ("discountper", l.Discountper), ("discount", l.Discount), (TaxableColumn, l.Taxable), ("GSTper", l.GSTper),
            ("GSTamount", l.GSTamount), ("cessper", l.Cessper), ("cessamount", l.Cessamount), ("Netamount", l.Netamount), ("Detail", l.Detail),
        };

        /// <summary>
        /// Converts stored items to lines in order.
        /// </summary>
        protected List<InvoiceLine> Lines(SQLiteConnection conn, int companyId, IEnumerable<object> items) => items.Select(i =>
        {
            var line = FromItem(i);
            // A line whose item carries no name takes the product's name through ItemName.
            line.Name ??= ItemName(conn, line.ProductId, companyId);
            return line;
        }).ToList();
    }

    // What the order screens share: the order tables' header columns; orders move no stock.
    public abstract class OrderKind : InvoiceKind
    {
        /// <summary>
        /// The order tables use "Id" and OrderNumber where the invoice tables use the kind's id
        /// column and serialnumber.
        /// </summary>
        public override string IdColumn => "Id";
        public override string SerialColumn => "OrderNumber";
        public override string NoteColumn => "Notes";
        public override string ItemIdColumn => "Id";
        public override int StockSign => 0;
        /// <summary>
        /// Virtual so an order table can keep its cess total under a different column name.
        /// </summary>
        protected virtual string CessColumn => "cessamount";

        /// <summary>
        /// Orders store no mode, supply type, reverse charge or reference. The number is written as
        /// text.
        /// </summary>
        public override List<(string, object)> HeaderValues(InvoiceHeader h, List<InvoiceLine> lines, int billType) => new List<(string, object)>
        {
            ("account_id", h.AccountId), (DateColumn, DateTimeConverter.ToUnixMilliseconds(h.Date.ToDateTime(TimeOnly.MinValue))),
            (AmountColumn, lines.Sum(l => l.Netamount)), ("gst_amount", lines.Sum(l => l.GSTamount)), ("discount", lines.Sum(l => l.Discount)),
            (CessColumn, lines.Sum(l => l.Cessamount)), ("OrderNumber", h.SerialNumber.ToString()), ("BillType", billType), ("Notes", h.Note),
        };

        /// <summary>
        /// A new order starts "Open" with an empty Invoiceno. An edit's UPDATE leaves both as
        /// stored.
        /// </summary>
        public override (string, object)[] InsertOnlyValues => new (string, object)[] { ("Status", "Open"), ("Invoiceno", "") };

        /// <summary>
        /// An order number that is not numeric becomes 0 on the screen.
        /// </summary>
        protected static InvoiceHeader Header(int account, DateOnly date, string number, string notes) =>
            new InvoiceHeader { AccountId = account, Date = date, SerialNumber = int.TryParse(number, out int n) ? n : 0, Note = notes };
    }

    // The invoice screens: a header (party, number, date, mode, supply), lines entered through the item form,
    // totals, and Save writing the document, its lines, the batch stock rows and the products' stock.
    public class InvoiceControl : UserControl
    {
        private readonly InvoiceKind kind;
        private readonly Panel parentPanel;
        private readonly Action onClose;
        /// <summary>
        /// Null until the first successful save, which stores the new row's id here.
        /// </summary>
        private int? documentId;
        protected readonly int CompanyID = SessionData.SelectedCompanyId;
        protected readonly int LoginID = SessionData.SelectedLoginId;
        /// <summary>
        /// The company's BillType text, or null when no owner row is found. Save maps "Price
        /// Inclusive" to 1 and anything else to 0.
        /// </summary>
        private readonly string billType;
        /// <summary>
        /// The screen's working lines. The grid is rebuilt from them in the same order, so grid row
        /// i is Lines[i].
        /// </summary>
        public readonly List<InvoiceLine> Lines = new List<InvoiceLine>();

        private ComboBox cmbParty, cmbMode, cmbSupply, cmbReverse;
        private TextBox txtNumber, txtNote, txtReference;
        private DateTimePicker dtpDate;
        private DataGridView dgvLines;
        private Label lblTotals;

        /// <summary>
        /// billType is read before the UI is built because the item form receives it. A new
        /// document is offered the next serial number.
        /// </summary>
        public InvoiceControl(InvoiceKind kind, Panel parentPanel, Action onClose, int? id)
        {
            this.kind = kind;
            this.parentPanel = parentPanel;
            this.onClose = onClose;
            documentId = id;
            Dock = DockStyle.Fill;
            using (var conn = DbHelper.GetConnection())
                billType = new models().GetOwnerInformation(CompanyID, conn)?.BillType;
            InitializeUI();
            if (id != null) LoadDocument(id.Value);
            else txtNumber.Text = NextSerialNumber().ToString();
        }


        private void InitializeUI()
        {
            var title = new Label { Text = (documentId == null ? "Add " : "Edit ") + kind.Title, Font = new Font("Segoe UI", 14, FontStyle.Bold), Dock = DockStyle.Top, Height = 45, TextAlign = ContentAlignment.MiddleCenter, BackColor = Color.LightSteelBlue };
            var header = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 95, Padding = new Padding(8) };
            // Wraps each header input in a small top-down panel with its label above, at the given
            // width.
            Control Field(string label, Control control, int width)
            {
                var box = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Margin = new Padding(4) };
                box.Controls.Add(new Label { Text = label, AutoSize = true, Font = new Font("Segoe UI", 9, FontStyle.Bold) });
                control.Width = width;
                box.Controls.Add(control);
                header.Controls.Add(box);
                return control;
            }
            // Its own BindingContext lets the party list bind before the control sits on a form,
            // so SelectedValue can already be read in this constructor.
            cmbParty = (ComboBox)Field("Party *", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "account_name", ValueMember = "account_id", BindingContext = new BindingContext() }, 220);
            txtNumber = (TextBox)Field("Number", new TextBox(), 80);
            dtpDate = (DateTimePicker)Field("Date", new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy" }, 120);
            cmbMode = (ComboBox)Field("Mode", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 90);
            cmbMode.Items.AddRange(new object[] { "Credit", "Cash", "Bank" });
            cmbSupply = (ComboBox)Field("Supply", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 110);
            cmbSupply.Items.AddRange(new object[] { "Intra-State", "Inter-State" });
            cmbReverse = (ComboBox)Field("Reverse charge", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 60);
            cmbReverse.Items.AddRange(new object[] { "N", "Y" });
            // Only kinds with a reference column get this box. Otherwise txtReference stays null,
            // and ReadHeader and LoadDocument check for that.
            if (kind.ReferenceColumn != null) txtReference = (TextBox)Field(kind.ReferenceLabel, new TextBox(), 110);
            // The label is "Reason" when the kind stores its note in a "reason" column, and
            // "Narration" otherwise.
            txtNote = (TextBox)Field(kind.NoteColumn == "reason" ? "Reason" : "Narration", new TextBox(), 200);
            // Starts on "Credit", "Intra-State" and "N".
            cmbMode.SelectedIndex = cmbSupply.SelectedIndex = cmbReverse.SelectedIndex = 0;

            using (var conn = DbHelper.GetConnection())
            {
                // Lists only accounts whose type is one of the kind's party groups, sorted by
                // name.
                var parties = new models().FinancialList(conn, CompanyID).Where(a => kind.PartyGroups.Contains(a.account_type)).OrderBy(a => a.account_name).ToList();
                cmbParty.DataSource = parties;
            }
            // A party change resets the supply type, which can still be changed by hand
            // afterwards.
            cmbParty.SelectedIndexChanged += (s, e) => cmbSupply.SelectedItem = SupplyTypeFor(cmbParty.SelectedValue as int? ?? 0);
            if (cmbParty.SelectedValue is int first) cmbSupply.SelectedItem = SupplyTypeFor(first);

            // The grid is read-only, so lines change only through the item form.
            dgvLines = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            foreach (var h in new[] { "Item", "Unit", "Qty", "Price", "Discount", "Taxable", "GST %", "GST", "Cess", "Net" })
                dgvLines.Columns.Add(h, h);
            // The header row has index -1 and is ignored.
            dgvLines.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) EditLineAt(e.RowIndex); };

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 50, Padding = new Padding(8) };
            Button Make(string text, Color color, EventHandler click)
            {
                var b = new Button { Text = text, Width = 110, Height = 32, BackColor = color, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
                b.Click += click;
                buttons.Controls.Add(b);
                return b;
            }
            Make("Add Item", Color.SteelBlue, (s, e) => EditLineAt(-1));
            Make("Edit Item", Color.SlateGray, (s, e) => { if (dgvLines.CurrentRow != null) EditLineAt(dgvLines.CurrentRow.Index); });
            // Because the grid rows mirror Lines, the current row's index removes the matching
            // line.
            Make("Remove Item", Color.IndianRed, (s, e) => { if (dgvLines.CurrentRow != null) { Lines.RemoveAt(dgvLines.CurrentRow.Index); RefreshLines(); } });
            Make("Save", Color.ForestGreen, (s, e) =>
            {
                // On refusal, the screen stays open. On success, the confirmation is shown and the
                // screen closes.
                string message = Save(ReadHeader());
                if (message != null) { MessageBox.Show(message, kind.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }
                MessageBox.Show(kind.Title + " saved.", kind.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            });
            Make("Close", Color.Firebrick, (s, e) => Close());
            lblTotals = new Label { AutoSize = true, Font = new Font("Segoe UI", 10, FontStyle.Bold), Margin = new Padding(20, 8, 0, 0) };
            buttons.Controls.Add(lblTotals);

            // The fill grid is added first so the buttons, header and title dock around it.
            Controls.Add(dgvLines);
            Controls.Add(buttons);
            Controls.Add(header);
            Controls.Add(title);
        }

        /// <summary>
        /// Only takes the control off its panel and calls the caller's callback. The control is not
        /// disposed here.
        /// </summary>
        private void Close()
        {
            parentPanel?.Controls.Remove(this);
            onClose?.Invoke();
        }

        // Intra-State when the party's state code is the company's (or unknown), else Inter-State.
        private string SupplyTypeFor(int accountId)
        {
            // For example, party "27" and company "27" give Intra-State. Party "29" gives
            // Inter-State. A blank party code gives Intra-State.
            using (var conn = DbHelper.GetConnection())
            {
                var m = new models();
                string partyState = m.GetAccountDetailsById(accountId, CompanyID, conn)?.StateCode;
                string ownState = m.GetOwnerInformation(CompanyID, conn)?.StateCode;
                return string.IsNullOrWhiteSpace(partyState) || partyState == ownState ? "Intra-State" : "Inter-State";
            }
        }

        private int NextSerialNumber()
        {
            // The column is cast to INTEGER so that text numbers compare as numbers: "9" and "10"
            // give 11. A company with no documents gets 1.
            using (var conn = DbHelper.GetConnection())
            using (var cmd = new SQLiteCommand($"SELECT IFNULL(MAX(CAST({kind.SerialColumn} AS INTEGER)), 0) + 1 FROM {kind.Table} WHERE companyid = @comp", conn))
            {
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Index -1 means a new line, appended at the end. Otherwise the line at the index is
        /// replaced.
        /// </summary>
        private void EditLineAt(int index)
        {
            var line = kind.EditLine(index >= 0 ? Lines[index] : null, billType);
            if (line == null) return;
            if (index >= 0) Lines[index] = line; else Lines.Add(line);
            RefreshLines();
        }

        /// <summary>
        /// Rebuilds every grid row and the totals label from Lines.
        /// </summary>
        private void RefreshLines()
        {
            dgvLines.Rows.Clear();
            foreach (var l in Lines)
                dgvLines.Rows.Add(l.Name, l.Unit, l.Quantity, l.Price.ToString("F2"), l.Discount.ToString("F2"), l.Taxable.ToString("F2"), l.GSTper, l.GSTamount.ToString("F2"), l.Cessamount.ToString("F2"), l.Netamount.ToString("F2"));
            lblTotals.Text = $"Taxable {Lines.Sum(l => l.Taxable):F2}   GST {Lines.Sum(l => l.GSTamount):F2}   Cess {Lines.Sum(l => l.Cessamount):F2}   Total {Lines.Sum(l => l.Netamount):F2}";
        }

        /// <summary>
        /// An unbound party gives 0, which Save refuses. A non-numeric number becomes 0.
        /// </summary>
        private InvoiceHeader ReadHeader() => new InvoiceHeader
        {
            AccountId = cmbParty.SelectedValue as int? ?? 0,
            Date = DateOnly.FromDateTime(dtpDate.Value),
            SerialNumber = int.TryParse(txtNumber.Text, out int n) ? n : 0,
            Mode = cmbMode.SelectedItem?.ToString(),
            SupplyType = cmbSupply.SelectedItem?.ToString(),
            ReverseCharge = cmbReverse.SelectedItem?.ToString(),
            Note = txtNote.Text.Trim(),
            Reference = txtReference?.Text.Trim() ?? "",
        };

        /// <summary>
        /// Fills the header controls from the stored document, then adds its lines with their batch
        /// data.
        /// </summary>
        private void LoadDocument(int id)
        {
            using (var conn = DbHelper.GetConnection())
            {
                var (header, lines) = kind.Load(conn, id, CompanyID);
                if (header == null) return;
                cmbParty.SelectedValue = header.AccountId;
                txtNumber.Text = header.SerialNumber.ToString();
                dtpDate.Value = header.Date.ToDateTime(TimeOnly.MinValue);
                cmbMode.SelectedItem = header.Mode;
                cmbSupply.SelectedItem = header.SupplyType;
                cmbReverse.SelectedItem = header.ReverseCharge;
                txtNote.Text = header.Note;
                if (txtReference != null) txtReference.Text = header.Reference;
                var batches = new models().BatchstockList(CompanyID, conn);
                foreach (var line in lines)
                {
                    // The batch row is matched by transtype, document id and item id. Lines
                    // without one get "-" and today.
                    var b = batches.FirstOrDefault(x => x.transtype == kind.BatchType && x.trans_id == id && x.spitem_id == line.ItemId);
                    line.Batch = new batchstock
                    {
                        product_id = line.ProductId, quantity = line.Quantity, transtype = kind.BatchType, trans_id = id, spitem_id = line.ItemId,
                        batchno = b?.batchno ?? "-", slotno = b?.slotno ?? "-",
                        mfgdate = b?.mfgdate.ToDateTime(TimeOnly.MinValue) ?? DateTime.Today, expirydate = b?.expirydate.ToDateTime(TimeOnly.MinValue) ?? DateTime.Today,
                    };
                    Lines.Add(line);
                }
            }
            RefreshLines();
        }

        // Writes the document (new, or over the one being edited); returns why it refused, or null.
        public string Save(InvoiceHeader header)
        {
            // Checks run before any database work, so a refused save changes nothing.
            if (header.AccountId == 0) return "Please choose the party.";
            if (Lines.Count == 0) return "Please add at least one item.";
            using (var conn = DbHelper.GetConnection())
            using (var tx = conn.BeginTransaction())
            {
                var m = new models();
                // The stored document is reloaded, not the screen's copy, so exactly what was
                // posted before is reversed.
                if (documentId != null)
                {
                    // Undo the saved document's postings and stock, then replace the lines and their batch rows
                    var (oldHeader, oldLines) = kind.Load(conn, documentId.Value, CompanyID);
                    // Sign -1 posts the opposite amounts of the earlier posting.
                    kind.Post(conn, CompanyID, oldHeader, oldLines, -1);
                    // Moving by the negated StockSign returns the stock these lines had moved.
                    foreach (var old in oldLines) MoveStock(conn, m, old, -kind.StockSign);
                    Exec(conn, $"DELETE FROM {kind.ItemTable} WHERE {kind.ItemParentColumn} = @id AND companyid = @comp", ("@id", documentId));
                    Exec(conn, "DELETE FROM batchstocks WHERE trans_id = @id AND transtype = @type AND companyid = @comp", ("@id", documentId), ("@type", kind.BatchType));
                }
                // The session company and login are added to the header values here.
                var values = kind.HeaderValues(header, Lines, billType == "Price Inclusive" ? 1 : 0);
                values.Add(("companyid", CompanyID));
                values.Add(("loginid", LoginID));
                // On edit the id stays the same; on insert it comes from the INSERT below.
                int id = documentId ?? 0;
                if (documentId == null)
                {
                    var inserted = values.Concat(kind.InsertOnlyValues).ToList();
                    // Columns and placeholders are both generated from the same list positions.
                    // For example, the first value becomes @p0. The value DbHelper.Execute returns
                    // is used as the new header id.
                    id = (int)Exec(conn, $"INSERT INTO {kind.Table} ({string.Join(", ", inserted.Select(v => v.Item1))}) VALUES ({string.Join(", ", inserted.Select((v, i) => "@p" + i))})", Params(inserted));
                }
                else
                    Exec(conn, $"UPDATE {kind.Table} SET {string.Join(", ", values.Select((v, i) => v.Item1 + " = @p" + i))} WHERE {kind.IdColumn} = @id AND companyid = @comp", Params(values).Append(("@id", documentId)).ToArray());

                foreach (var line in Lines)
                {
                    // Every line is inserted afresh, and its new row id is kept for the batch row.
                    line.ItemId = (int)Exec(conn, $@"INSERT INTO {kind.ItemTable} ({kind.ItemParentColumn}, {kind.ItemProductColumn}, quantity, Unit, {kind.PriceColumn}, {kind.TaxableColumn},
                        discount, discountper, GSTper, GSTamount, Netamount, companyid, loginid, Detail, cessper, cessamount)
                        VALUES (@doc, @prod, @qty, @unit, @price, @taxable, @disc, @discper, @gstper, @gst, @net, @comp, @login, @detail, @cessper, @cess)",
                        ("@doc", id), ("@prod", line.ProductId), ("@qty", line.Quantity), ("@unit", line.Unit), ("@price", line.Price), ("@taxable", line.Taxable),
                        ("@disc", line.Discount), ("@discper", line.Discountper), ("@gstper", line.GSTper), ("@gst", line.GSTamount), ("@net", line.Netamount),
                        ("@login", LoginID), ("@detail", line.Detail ?? ""), ("@cessper", line.Cessper), ("@cess", line.Cessamount));
                    // Services and orders move no stock and write no batch rows.
                    if (kind.StockSign == 0) continue;
                    // Returns the quantity in base units, which the batch row stores.
                    decimal qty = MoveStock(conn, m, line, kind.StockSign);
                    var b = line.Batch ?? new batchstock();
                    // A default date becomes today and an empty batch or slot becomes "-". This
                    // matches what LoadDocument uses for lines without a batch.
                    Exec(conn, @"INSERT INTO batchstocks (product_id, spitem_id, trans_id, quantity, mfgdate, expirydate, batchno, slotno, companyid, loginid, transtype)
                        VALUES (@prod, @item, @doc, @qty, @mfg, @exp, @batch, @slot, @comp, @login, @type)",
                        ("@prod", line.ProductId), ("@item", line.ItemId), ("@doc", id), ("@qty", qty),
                        ("@mfg", DateTimeConverter.ToUnixMilliseconds(b.mfgdate == default ? DateTime.Today : b.mfgdate)),
                        ("@exp", DateTimeConverter.ToUnixMilliseconds(b.expirydate == default ? DateTime.Today : b.expirydate)),
                        ("@batch", string.IsNullOrEmpty(b.batchno) ? "-" : b.batchno), ("@slot", string.IsNullOrEmpty(b.slotno) ? "-" : b.slotno),
                        ("@login", LoginID), ("@type", kind.BatchType));
                }
                // Posts the new totals. The earlier posting was already reversed above.
                kind.Post(conn, CompanyID, header, Lines, 1);
                if (kind.GstRateType != null)
                {
                    // Deleting first keeps one gst_rates row per document across repeated saves.
                    Exec(conn, "DELETE FROM gst_rates WHERE type = @type AND related_id = @doc AND companyid = @comp", ("@type", kind.GstRateType), ("@doc", id));
                    Exec(conn, @"INSERT INTO gst_rates (type, date, account_id, gst_amount, cess_amount, bill_amount, related_id, serialnumber, companyid, loginid)
                        VALUES (@type, @date, @acc, @gst, @cess, @bill, @doc, @no, @comp, @login)", ("@type", kind.GstRateType),
                        ("@date", DateTimeConverter.ToUnixMilliseconds(header.Date.ToDateTime(TimeOnly.MinValue))), ("@acc", header.AccountId),
                        ("@gst", Lines.Sum(l => l.GSTamount)), ("@cess", Lines.Sum(l => l.Cessamount)), ("@bill", Lines.Sum(l => l.Netamount)),
                        ("@doc", id), ("@no", header.SerialNumber), ("@login", LoginID));
                }
                // Nothing is committed unless every step above completed. Disposing an uncommitted
                // transaction rolls it back.
                tx.Commit();
                // Stores the id, so a later save on this screen edits the same document instead of
                // inserting another.
                documentId = id;
            }
            return null;

            (string, object)[] Params(List<(string, object)> values) => values.Select((v, i) => ("@p" + i, v.Item2)).ToArray();
            // Appends @comp to every statement's parameters, so the SQL above can use @comp
            // without listing it.
            long Exec(SQLiteConnection conn, string sql, params (string Name, object Value)[] parameters) =>
                DbHelper.Execute(conn, sql, parameters.Append(("@comp", CompanyID)).ToArray());
        }

        // Moves the product's stock by the line's quantity in the product's base unit; returns that quantity.
        private decimal MoveStock(SQLiteConnection conn, models m, InvoiceLine line, int sign)
        {
            // A zero sign leaves the stock alone and returns the quantity unconverted.
            if (sign == 0) return line.Quantity;
            decimal qty = line.Quantity;
            var map = m.getmapping(line.Unit, line.ProductId, "Product", conn, CompanyID);
            // Converts only when the line uses the mapping's converted unit. For example, with
            // base "Pcs", converted "Box" and factor 12, 3 Box moves 36.
            if (map != null && map.BaseUnit != line.Unit && map.ConvertedUnit == line.Unit)
                qty = line.Quantity * map.ConversionFactor;
            var product = m.getProductById(line.ProductId, conn, CompanyID);
            // If the product is missing, no stock changes, but the converted quantity is still
            // returned for the batch row.
            if (product != null)
            {
                // Adds or removes the quantity by sign, then writes the whole product back through
                // UpdateProduct.
                product.stock += sign * qty;
                m.UpdateProduct(product, conn, CompanyID);
            }
            return qty;
        }
    }
}
