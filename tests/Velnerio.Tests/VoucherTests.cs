/*
 * Drives the receipt, payment, contra and TDS voucher controls by setting their private fields
 * through Ui.Field and calling Save, which returns null on success or a refusal message, then
 * reads the stored rows back through models. Each test starts from its own TestDatabase seeded by
 * Books.Open.
 */
using Velnerio.data;
using Velnerio.details;
using Velnerio.purchases;
using Velnerio.Sales;
using Xunit;

namespace Velnerio.Tests
{
    [Collection("database")]
    public class VoucherTests
    {
        /// <summary>
        /// Account ids set as SelectedValue in the vouchers' combo boxes.
        /// </summary>
        private const int Cash = 1, Bank = 10, Rent = 11;

        /// <summary>
        /// label holds the private field's name, not a visible caption.
        /// </summary>
        private static void Fill(Control voucher, string label, string text)
        {
            var box = Ui.Field<TextBox>(voucher, label);
            box.Text = text;
        }

        [Fact]
        public void ReceiptIsSavedReopenedAndSavedAgain()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            var receipt = new AddReceiptControl(new Panel(), () => { });
            Ui.Field<ComboBox>(receipt, "cmbParty").SelectedValue = Books.Customer;
            Ui.Field<ComboBox>(receipt, "cmbCashBank").SelectedValue = Bank;
            Fill(receipt, "txtAmount", "1500");
            Assert.Null(receipt.Save());

            // The extra argument 1 opens receipt 1, the first one saved in this fresh database,
            // for editing; the checks below show its amount and cash-or-bank choice reloaded.
            var edit = new AddReceiptControl(new Panel(), () => { }, 1);
            Assert.Equal(1500m, decimal.Parse(Ui.Field<TextBox>(edit, "txtAmount").Text));
            Assert.Equal(Bank, Ui.Field<ComboBox>(edit, "cmbCashBank").SelectedValue);
            Fill(edit, "txtAmount", "1750.50");
            Assert.Null(edit.Save());
            using var conn = db.Open();
            // Single shows the second Save updated receipt 1 instead of adding a row; party and
            // mode are stored as account ids in text.
            var saved = Assert.Single(new models().ReceiptsListById(1, conn));
            Assert.Equal(1750.50m, saved.amount_paid);
            Assert.Equal(Books.Customer.ToString(), saved.accountname);
            Assert.Equal(Bank.ToString(), saved.payment_mode);
        }

        [Fact]
        public void PaymentAndContraAreSaved()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            var payment = new AddPaymentControl(new Panel(), () => { });
            Ui.Field<ComboBox>(payment, "cmbParty").SelectedValue = Books.Supplier;
            Ui.Field<ComboBox>(payment, "cmbCashBank").SelectedValue = Cash;
            Fill(payment, "txtAmount", "800");
            Assert.Null(payment.Save());

            var contra = new AddEditContraentryControl(new Panel(), () => { });
            Ui.Field<ComboBox>(contra, "cmbFrom").SelectedValue = Cash;
            Ui.Field<ComboBox>(contra, "cmbTo").SelectedValue = Bank;
            Fill(contra, "txtAmount", "300");
            Assert.Null(contra.Save());
            // The same contra is saved again with both sides on Cash, and the refusal comes back
            // as Save's return value.
            Ui.Field<ComboBox>(contra, "cmbTo").SelectedValue = Cash;
            Assert.Equal("The two accounts must differ.", contra.Save());

            using var conn = db.Open();
            var m = new models();
            var paid = m.GetPaymentById(1, 1, conn);
            // payment_method holds the cash account's id as text, while account_id stays numeric.
            Assert.Equal((Books.Supplier, 800m, Cash.ToString()), (paid.account_id, paid.amount_paid, paid.payment_method));
            var moved = m.GetContraEntryById(1, 1, conn);
            Assert.Equal((Cash, Bank, 300m), (moved.from_account_id, moved.to_account_id, moved.amount));
        }

        [Fact]
        public void TdsEntryMovesTheAccountAndTdsBalancesAndItsEditUndoesTheOldOne()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            var tds = new AddEditTDSControl(new Panel(), () => { });
            Ui.Field<ComboBox>(tds, "cmbAccount").SelectedValue = Rent;
            Fill(tds, "txtAmount", "100");
            Assert.Null(tds.Save());
            var edit = new AddEditTDSControl(new Panel(), () => { }, 1);
            Fill(edit, "txtAmount", "250");
            // Rent ends at 250 rather than 350, TDS Payable at −250, and one TDS transaction
            // remains, so the edit reversed the first 100 before applying 250.
            Assert.Null(edit.Save());

            using var conn = db.Open();
            var m = new models();
            Assert.Equal(250m, m.getAccountByIdAndCompany(Rent, conn, 1).balance);
            Assert.Equal(-250m, m.getAccountByNameAndCompany("TDS Payable Account", conn, 1).balance);
            Assert.Equal("TDS from Expense", Assert.Single(m.TdsTransactionListById(conn, 1)).TransactionType);
        }

        [Fact]
        public void VoucherWithoutAmountIsRefused()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            var receipt = new AddReceiptControl(new Panel(), () => { });
            Ui.Field<ComboBox>(receipt, "cmbParty").SelectedValue = Books.Customer;
            // No amount is filled in, so Save refuses and no receipt row is written.
            Assert.Equal("Please enter an amount greater than zero.", receipt.Save());
            using var conn = db.Open();
            Assert.Empty(new models().ReceiptsListById(1, conn));
        }
    }
}
