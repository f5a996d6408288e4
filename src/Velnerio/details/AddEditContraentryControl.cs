/*
 * Records a contra entry that moves money between two cash or bank accounts and keeps both
 * balances in step. Save undoes the stored entry's posting, writes the row, then posts the new
 * amount. All of this runs in one transaction on one connection, so a failure before Commit
 * changes neither the row nor the balances.
 */
using System;
using System.Windows.Forms;
using Velnerio.data;
using Velnerio.Services;

namespace Velnerio.details
{
    // Contra entry (`contraentries`): a transfer between cash and bank accounts.
    public class AddEditContraentryControl : VoucherControl
    {
        private readonly ComboBox cmbFrom, cmbTo;
        private readonly TextBox txtNumber, txtAmount, txtNarration;
        private readonly DateTimePicker dtpDate;

        public AddEditContraentryControl(Panel parentPanel, Action onClose) : this(parentPanel, onClose, null) { }

        public AddEditContraentryControl(Panel parentPanel, Action onClose, int? id) : base("Contra Entry", parentPanel, onClose, id)
        {
            cmbFrom = AddAccounts("From account *", "Cash-in-Hand", "Bank Accounts");
            cmbTo = AddAccounts("To account *", "Cash-in-Hand", "Bank Accounts");
            // The next free number is shown even when editing; the stored number then replaces it.
            txtNumber = AddField("Voucher No", new TextBox { Text = NextSerialNumber("contraentries").ToString() });
            dtpDate = AddDate("Date");
            txtAmount = AddField("Amount *", new TextBox());
            txtNarration = AddField("Narration", new TextBox());
            AddButtons("Contra Entry");
            if (id == null) return;
            using (var conn = DbHelper.GetConnection())
            {
                var c = new models().GetContraEntryById(id.Value, CompanyID, conn);
                // An id with no row leaves the screen as for a new entry, though Save will still
                // run an UPDATE.
                if (c == null) return;
                cmbFrom.SelectedValue = c.from_account_id; cmbTo.SelectedValue = c.to_account_id; txtNumber.Text = c.serialnumber.ToString();
                dtpDate.Value = ToDate(c.entry_date); txtAmount.Text = c.amount.ToString(); txtNarration.Text = c.description;
            }
        }

        // The money leaves the first account and enters the second.
        private void Post(System.Data.SQLite.SQLiteConnection conn, int from, int to, decimal amount)
        {
            models.PostToAccount(conn, CompanyID, from, -amount);
            models.PostToAccount(conn, CompanyID, to, amount);
        }

        public override string Save()
        {
            if (!(cmbFrom.SelectedValue is int from) || !(cmbTo.SelectedValue is int to)) return "Please choose both accounts.";
            // A transfer to the same account would cancel itself out, so it is refused.
            if (from == to) return "The two accounts must differ.";
            if (!TryAmount(txtAmount, out decimal amount)) return "Please enter an amount greater than zero.";
            using (var conn = DbHelper.GetConnection())
            using (var tx = conn.BeginTransaction())
            {
                // The old row is read before the UPDATE overwrites it, and posting it with a
                // negated amount reverses it. Editing 500 to 300 on the same accounts posts
                // +500/-500, then -300/+300, a net 200 back to the from account.
                var old = VoucherId == null ? null : new models().GetContraEntryById(VoucherId.Value, CompanyID, conn);
                if (old != null) Post(conn, old.from_account_id, old.to_account_id, -old.amount);
                string sql = VoucherId == null
                    ? @"INSERT INTO contraentries (entry_date, from_account_id, to_account_id, amount, description, companyid, loginid, serialnumber, recon, banktranid)
                        VALUES (@date, @from, @to, @amount, @desc, @comp, @login, @no, 0, 0)"
                    : @"UPDATE contraentries SET entry_date = @date, from_account_id = @from, to_account_id = @to, amount = @amount, description = @desc, serialnumber = @no
                        WHERE contra_id = @id AND companyid = @comp";
                // A voucher number that is not a whole number is stored as 0; Execute adds @comp,
                // @login and @id.
                Execute(conn, sql, ("@date", Millis(dtpDate)), ("@from", from), ("@to", to), ("@amount", amount), ("@desc", txtNarration.Text.Trim()),
                    ("@no", int.TryParse(txtNumber.Text, out int n) ? n : 0));
                Post(conn, from, to, amount);
                tx.Commit();
            }
            return null;
        }
    }
}
