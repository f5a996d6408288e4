/*
 * Base layout and save flow for the voucher screens. Each AddField call appends a labelled row to
 * a two-column table, so fields appear in call order, followed by the Save/Close row from
 * AddButtons. Subclasses build their fields in the constructor, implement Save, and use Execute,
 * NextSerialNumber and the date and amount helpers. CashVoucherControl adds the shared receipt and
 * payment fields, a Validate step, and Show, which fills the fields from a stored voucher.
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
    // What the voucher screens (receipt, payment, contra, TDS) share: a title, a label beside each field,
    // Save and Close; onClose is called when the user is done.
    public abstract class VoucherControl : UserControl
    {
        private readonly TableLayoutPanel table;
        private readonly Panel parentPanel;
        private readonly Action onClose;
        protected readonly int? VoucherId;
        /// <summary>
        /// Company and login are read from SessionData once, when the control is created.
        /// </summary>
        protected readonly int CompanyID = SessionData.SelectedCompanyId;
        protected readonly int LoginID = SessionData.SelectedLoginId;

        protected VoucherControl(string title, Panel parentPanel, Action onClose, int? id)
        {
            this.parentPanel = parentPanel;
            this.onClose = onClose;
            VoucherId = id;
            Dock = DockStyle.Fill;
            BackColor = Color.FromArgb(245, 248, 251);
            table = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(30), AutoScroll = true };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 320));
            Controls.Add(table);
            // Added after the table, so this label docks to the top first and the table fills the
            // rest.
            Controls.Add(new Label { Text = (id == null ? "Add " : "Edit ") + title, Font = new Font("Segoe UI", 14, FontStyle.Bold), Dock = DockStyle.Top, Height = 45, TextAlign = ContentAlignment.MiddleCenter, BackColor = Color.LightSteelBlue });
        }

        protected T AddField<T>(string label, T control) where T : Control
        {
            // RowCount++ yields the current count as this row's index and grows the table by one
            // row.
            int row = table.RowCount++;
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.Controls.Add(new Label { Text = label, Anchor = AnchorStyles.Right, AutoSize = true, Font = new Font("Segoe UI", 9, FontStyle.Bold) }, 0, row);
            control.Width = 280;
            control.Margin = new Padding(5);
            table.Controls.Add(control, 1, row);
            return control;
        }

        // A list of the company's accounts in these groups (all accounts where none are given).
        protected ComboBox AddAccounts(string label, params string[] groups)
        {
            // With account_id as ValueMember, SelectedValue is the chosen id, which the Save
            // methods test with is int.
            var combo = AddField(label, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "account_name", ValueMember = "account_id" });
            using (var conn = DbHelper.GetConnection())
                combo.DataSource = new models().FinancialList(conn, CompanyID).Where(a => groups.Length == 0 || groups.Contains(a.account_type)).OrderBy(a => a.account_name).ToList();
            return combo;
        }

        protected DateTimePicker AddDate(string label) => AddField(label, new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy" });

        protected void AddButtons(string title)
        {
            var btnSave = new Button { Text = "Save", Width = 120, Height = 35, BackColor = Color.ForestGreen, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            var btnClose = new Button { Text = "Close", Width = 120, Height = 35, BackColor = Color.Firebrick, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            // A non-null Save result is shown as a warning and the screen stays open; null shows a
            // confirmation and closes the screen.
            btnSave.Click += (s, e) =>
            {
                string message = Save();
                if (message != null) { MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }
                MessageBox.Show(title + " saved.", title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            };
            btnClose.Click += (s, e) => Close();
            var buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.Add(btnSave);
            buttons.Controls.Add(btnClose);
            // The buttons take column 1 of a new row after all fields, so AddButtons must come
            // after the last AddField.
            table.Controls.Add(buttons, 1, table.RowCount++);
        }

        private void Close()
        {
            // The control is removed from its panel before onClose runs; either may be null.
            parentPanel?.Controls.Remove(this);
            onClose?.Invoke();
        }

        // Writes the voucher; returns why it refused, or null.
        public abstract string Save();


        protected long Execute(SQLiteConnection conn, string sql, params (string Name, object Value)[] parameters) =>
            DbHelper.Execute(conn, sql, parameters.Concat(new (string, object)[] { ("@comp", CompanyID), ("@login", LoginID), ("@id", VoucherId) }).ToArray());

        /// <summary>
        /// Returns the company's highest serialnumber plus one, or 1 when there is none: a highest
        /// of 41 gives 42. The table name goes into the SQL text because it cannot be a parameter,
        /// and the number is read when the screen opens.
        /// </summary>
        protected int NextSerialNumber(string table)
        {
            using (var conn = DbHelper.GetConnection())
            using (var cmd = new SQLiteCommand($"SELECT IFNULL(MAX(serialnumber), 0) + 1 FROM {table} WHERE companyid = @comp", conn))
            {
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Only the date part, at midnight, is passed on for conversion.
        /// </summary>
        protected static long Millis(DateTimePicker date) => DateTimeConverter.ToUnixMilliseconds(date.Value.Date);
        protected static DateTime ToDate(DateOnly date) => date.ToDateTime(TimeOnly.MinValue);
        /// <summary>
        /// Fails on text that does not parse in the current culture, on zero and on negatives.
        /// </summary>
        protected static bool TryAmount(TextBox box, out decimal amount) => decimal.TryParse(box.Text, out amount) && amount > 0;
    }

    // Receipts and payments: a party, the cash or bank account, the amount, mode (cash, bank, cheque) and narration.
    public abstract class CashVoucherControl : VoucherControl
    {
        protected readonly ComboBox cmbParty, cmbCashBank, cmbMode;
        protected readonly TextBox txtNumber, txtAmount, txtChequeNo, txtChequeDate, txtBank, txtNarration;
        protected readonly DateTimePicker dtpDate;

        protected CashVoucherControl(string title, string table, Panel parentPanel, Action onClose, int? id) : base(title, parentPanel, onClose, id)
        {
            cmbParty = AddAccounts("Account *");
            cmbCashBank = AddAccounts("Cash / Bank account *", "Cash-in-Hand", "Bank Accounts");
            txtNumber = AddField("Voucher No", new TextBox { Text = NextSerialNumber(table).ToString() });
            dtpDate = AddDate("Date");
            txtAmount = AddField("Amount *", new TextBox());
            cmbMode = AddField("Mode", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            cmbMode.Items.AddRange(new object[] { "Cash", "Bank", "Cheque" });
            cmbMode.SelectedIndex = 0;
            txtChequeNo = AddField("Cheque No", new TextBox());
            txtChequeDate = AddField("Cheque Date", new TextBox { PlaceholderText = "dd/MM/yyyy" });
            txtBank = AddField("Bank Name", new TextBox());
            txtNarration = AddField("Narration", new TextBox());
            AddButtons(title);
        }

        /// <summary>
        /// Sets amount to 0 when an account is missing; both selections are checked before the
        /// amount.
        /// </summary>
        protected string Validate(out decimal amount)
        {
            amount = 0;
            if (!(cmbParty.SelectedValue is int) || !(cmbCashBank.SelectedValue is int)) return "Please choose the account and the cash or bank account.";
            if (!TryAmount(txtAmount, out amount)) return "Please enter an amount greater than zero.";
            return null;
        }

        protected void Show(int party, string cashBank, int number, DateOnly date, decimal amount, string chequeNo, string chequeDate, string bank, string narration)
        {
            cmbParty.SelectedValue = party;
            // cashBank arrives as text; when it is not a number, the cash/bank selection stays as
            // it was.
            if (int.TryParse(cashBank, out int cb)) cmbCashBank.SelectedValue = cb;
            txtNumber.Text = number.ToString();
            dtpDate.Value = ToDate(date);
            txtAmount.Text = amount.ToString();
            // Mode is restored as Cheque when a cheque number exists and as Cash otherwise, so
            // Bank is never restored.
            cmbMode.SelectedItem = string.IsNullOrEmpty(chequeNo) ? "Cash" : "Cheque";
            txtChequeNo.Text = chequeNo; txtChequeDate.Text = chequeDate; txtBank.Text = bank; txtNarration.Text = narration;
        }
    }
}
