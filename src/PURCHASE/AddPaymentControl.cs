/*
 * Records a payment voucher that moves money from a cash or bank account to a party, either as a
 * new row or as an edit of an existing one. The constructor loads an existing voucher into the
 * shared voucher form. Save validates the form, then does all its database work inside one
 * transaction: it reverses the old ledger effect, writes the `payments` row, then posts the new
 * effect. This order keeps account balances matching the stored voucher when amount, party or
 * cash/bank account change.
 */
using System;
using System.Windows.Forms;
using Velnerio.data;
using Velnerio.Services;

namespace Velnerio.purchases
{
    // Payment voucher (`payments`): money from cash or bank to a party.
    public class AddPaymentControl : CashVoucherControl
    {
        public AddPaymentControl(Panel parentPanel, Action onClose) : this(parentPanel, onClose, null) { }

        public AddPaymentControl(Panel parentPanel, Action onClose, int? id) : base("Payment", "payments", parentPanel, onClose, id)
        {
            // A null id means a new voucher, so nothing is loaded; if the id matches no payment,
            // the form stays blank.
            if (id == null) return;
            using (var conn = DbHelper.GetConnection())
            {
                var p = new models().GetPaymentById(id.Value, CompanyID, conn);
                if (p != null)
                    Show(p.account_id, p.payment_method, p.serialnumber, p.payment_date, p.amount_paid, p.Chequeno, p.chqdate, p.Bankname, p.description);
            }
        }

        // A payment debits the party and credits the cash or bank account.
        private void Post(System.Data.SQLite.SQLiteConnection conn, int party, int cashBank, decimal amount)
        {
            // Posting +amount to the party and -amount to cash/bank; calling with a negated amount
            // undoes an earlier posting.
            models.PostToAccount(conn, CompanyID, party, amount);
            models.PostToAccount(conn, CompanyID, cashBank, -amount);
        }

        public override string Save()
        {
            // A non-null message means validation failed and is returned to the caller unchanged;
            // null from Save means success.
            string message = Validate(out decimal amount);
            if (message != null) return message;
            using (var conn = DbHelper.GetConnection())
            using (var tx = conn.BeginTransaction())
            {
                var old = VoucherId == null ? null : new models().GetPaymentById(VoucherId.Value, CompanyID, conn);
                if (old != null) Post(conn, old.account_id, int.Parse(old.payment_method), -old.amount_paid);
                string sql = VoucherId == null
                    ? @"INSERT INTO payments (account_id, balance, payment_method, amount_paid, payment_date, description, companyid, loginid, serialnumber, Chequeno, chqdate, Bankname, recon, banktranid)
                        VALUES (@party, 0, @cashbank, @amount, @date, @desc, @comp, @login, @no, @chq, @chqdate, @bank, 0, 0)"
                    : @"UPDATE payments SET account_id = @party, payment_method = @cashbank, amount_paid = @amount, payment_date = @date, description = @desc, serialnumber = @no,
                        Chequeno = @chq, chqdate = @chqdate, Bankname = @bank WHERE payment_id = @id AND companyid = @comp";
                // A voucher number that is not a whole number, such as "12A", is stored as 0.
                Execute(conn, sql, ("@party", cmbParty.SelectedValue), ("@desc", txtNarration.Text.Trim()), ("@date", Millis(dtpDate)), ("@amount", amount),
                    ("@cashbank", cmbCashBank.SelectedValue.ToString()), ("@no", int.TryParse(txtNumber.Text, out int n) ? n : 0), ("@chq", txtChequeNo.Text.Trim()),
                    ("@chqdate", txtChequeDate.Text.Trim()), ("@bank", txtBank.Text.Trim()));
                Post(conn, (int)cmbParty.SelectedValue, (int)cmbCashBank.SelectedValue, amount);
                // Without this Commit, disposing the transaction rolls back the reversal, the row
                // write and the new posting together.
                tx.Commit();
            }
            return null;
        }
    }
}
