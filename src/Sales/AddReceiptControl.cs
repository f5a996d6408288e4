/*
 * Receipt voucher screen on CashVoucherControl. Given an id, the constructor loads that receipt
 * for the current company and fills the form through Show. Save validates, then in one transaction
 * undoes the old receipt's postings when editing, inserts or updates the row, and posts the new
 * amount, so account balances follow the stored receipt. The party id and cash-or-bank account id
 * are stored as text in accountname and payment_mode.
 */
using System;
using System.Windows.Forms;
using Velnerio.data;
using Velnerio.Services;

namespace Velnerio.Sales
{
    // Receipt voucher (`receipts`): money from a party into cash or bank.
    public class AddReceiptControl : CashVoucherControl
    {
        public AddReceiptControl(Panel parentPanel, Action onClose) : this(parentPanel, onClose, null) { }

        public AddReceiptControl(Panel parentPanel, Action onClose, int? id) : base("Receipt", "receipts", parentPanel, onClose, id)
        {
            if (id == null) return;
            using (var conn = DbHelper.GetConnection())
            {
                var r = new models().GetReceiptsById(id.Value, CompanyID, conn);
                // If accountname does not parse as a party id, the form is left empty.
                if (r != null && int.TryParse(r.accountname, out int party))
                    Show(party, r.payment_mode, r.serialnumber, r.date, r.amount_paid, r.Chequeno, r.chqdate, r.Bankname, r.description);
            }
        }

        // A receipt credits the party and debits the cash or bank account.
        private void Post(System.Data.SQLite.SQLiteConnection conn, int party, int cashBank, decimal amount)
        {
            models.PostToAccount(conn, CompanyID, party, -amount);
            models.PostToAccount(conn, CompanyID, cashBank, amount);
        }

        public override string Save()
        {
            string message = Validate(out decimal amount);
            if (message != null) return message;
            using (var conn = DbHelper.GetConnection())
            using (var tx = conn.BeginTransaction())
            {
                var old = VoucherId == null ? null : new models().GetReceiptsById(VoucherId.Value, CompanyID, conn);
                // Posting the negated old amount reverses it. For example, if an old receipt of
                // 500 is edited to 600, the party first gets +500 and then -600, and the cash
                // account gets -500 and then +600, for a net change of -100 and +100.
                if (old != null) Post(conn, int.Parse(old.accountname), int.Parse(old.payment_mode), -old.amount_paid);
                string sql = VoucherId == null
                    ? @"INSERT INTO receipts (accountname, balance, description, date, amount_paid, payment_mode, companyid, loginid, serialnumber, Chequeno, chqdate, Bankname, recon, banktranid)
                        VALUES (@party, 0, @desc, @date, @amount, @cashbank, @comp, @login, @no, @chq, @chqdate, @bank, 0, 0)"
                    : @"UPDATE receipts SET accountname = @party, description = @desc, date = @date, amount_paid = @amount, payment_mode = @cashbank, serialnumber = @no,
                        Chequeno = @chq, chqdate = @chqdate, Bankname = @bank WHERE receipts_id = @id AND companyid = @comp";
                // A number that is not numeric is saved as 0.
                Execute(conn, sql, ("@party", cmbParty.SelectedValue.ToString()), ("@desc", txtNarration.Text.Trim()), ("@date", Millis(dtpDate)), ("@amount", amount),
                    ("@cashbank", cmbCashBank.SelectedValue.ToString()), ("@no", int.TryParse(txtNumber.Text, out int n) ? n : 0), ("@chq", txtChequeNo.Text.Trim()),
                    ("@chqdate", txtChequeDate.Text.Trim()), ("@bank", txtBank.Text.Trim()));
                Post(conn, (int)cmbParty.SelectedValue, (int)cmbCashBank.SelectedValue, amount);
                // Commit is the last step, so nothing is committed if an earlier step throws.
                tx.Commit();
            }
            return null;
        }
    }
}
