/*
 * Records a TDS entry against one account and moves that account's balance and the matching TDS
 * Payable or TDS Receivable balance. On edit, Save first undoes the stored entry with sign -1. It
 * then writes the row and applies the new entry with sign 1, all inside one transaction that
 * commits only at the end.
 */
using System;
using System.Windows.Forms;
using Velnerio.data;
using Velnerio.Services;

namespace Velnerio.details
{
    // TDS entry (`tdstransactions`). As TDSControl undoes it on delete: TDS from an expense adds to the account's balance
    // and takes from "TDS Payable Account"; TDS from income takes from the account and adds to "TDS Receivable Account".
    public class AddEditTDSControl : VoucherControl
    {
        private readonly ComboBox cmbAccount, cmbType;
        private readonly TextBox txtAmount, txtDescription;
        private readonly DateTimePicker dtpDate;

        public AddEditTDSControl(Panel parentPanel, Action onClose) : this(parentPanel, onClose, null) { }

        public AddEditTDSControl(Panel parentPanel, Action onClose, int? id) : base("TDS", parentPanel, onClose, id)
        {
            cmbAccount = AddAccounts("Account *");
            cmbType = AddField("Type", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            cmbType.Items.AddRange(new object[] { "TDS from Expense", "TDS from Income" });
            cmbType.SelectedIndex = 0;
            dtpDate = AddDate("Date");
            txtAmount = AddField("Amount *", new TextBox());
            txtDescription = AddField("Description", new TextBox());
            AddButtons("TDS");
            if (id == null) return;
            using (var conn = DbHelper.GetConnection())
            {
                // An id with no row leaves the new-entry defaults on screen.
                var t = new models().GetTdsTransactionById(id.Value, conn, CompanyID);
                if (t == null) return;
                cmbAccount.SelectedValue = t.account_id; cmbType.SelectedItem = t.TransactionType; dtpDate.Value = ToDate(t.TransactionDate);
                txtAmount.Text = t.Amount.ToString(); txtDescription.Text = t.Description;
            }
        }

        public override string Save()
        {
            if (!(cmbAccount.SelectedValue is int accountId)) return "Please choose the account.";
            if (!TryAmount(txtAmount, out decimal amount)) return "Please enter an amount greater than zero.";
            using (var conn = DbHelper.GetConnection())
            using (var tx = conn.BeginTransaction())
            {
                var m = new models();
                if (VoucherId != null)
                    Post(m.GetTdsTransactionById(VoucherId.Value, conn, CompanyID), -1);
                string sql = VoucherId == null
                    ? "INSERT INTO tdstransactions (account_id, Amount, TransactionType, TransactionDate, Description, companyid, loginid) VALUES (@acc, @amount, @type, @date, @desc, @comp, @login)"
                    : "UPDATE tdstransactions SET account_id = @acc, Amount = @amount, TransactionType = @type, TransactionDate = @date, Description = @desc WHERE ID = @id AND companyid = @comp";
                Execute(conn, sql, ("@acc", accountId), ("@amount", amount), ("@type", cmbType.SelectedItem.ToString()), ("@date", Millis(dtpDate)), ("@desc", txtDescription.Text.Trim()));
                // The new posting uses the values just saved, built in memory rather than read
                // back.
                Post(new TDSTransaction { account_id = accountId, Amount = amount, TransactionType = cmbType.SelectedItem.ToString() }, 1);
                tx.Commit();

                // Moves the balances of the account and the TDS account, in the direction of sign.
                void Post(TDSTransaction t, int sign)
                {
                    // TDS Deduction is treated like TDS from Expense, so stored rows of that type
                    // land on the payable side; any other type counts as receivable.
                    bool payable = t.TransactionType == "TDS Deduction" || t.TransactionType == "TDS from Expense";
                    var account = m.getAccountByIdAndCompany(t.account_id, conn, CompanyID);
                    var tdsAccount = m.getAccountByNameAndCompany(payable ? "TDS Payable Account" : "TDS Receivable Account", conn, CompanyID);
                    // For an expense of 100 with sign 1, the account gets +100 and TDS Payable
                    // -100. For income of 100 the change is -100, so the account gets -100 and TDS
                    // Receivable +100; sign -1 reverses each.
                    decimal change = sign * t.Amount * (payable ? 1 : -1);
                    // An account that cannot be found is skipped, so only the other balance moves.
                    if (account != null) { account.balance += change; m.updateFinance(account, conn); }
                    if (tdsAccount != null) { tdsAccount.balance -= change; m.updateFinance(tdsAccount, conn); }
                }
            }
            return null;
        }
    }
}
