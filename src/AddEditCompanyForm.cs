/*
 * Collects a company's details and writes them to `ownerinformation`. Opening with an id loads the
 * stored row through models.GetOwnerInformation. Save runs from FieldsForm's Save button and does
 * its insert or update inside one transaction. For an insert, it calls AddFirstYearAndAccounts
 * with the id that DbHelper.Execute returned, and only commits afterwards. The company row, its
 * first financial year and its system accounts are therefore written under the same transaction.
 */
using System;
using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.data;
using Velnerio.Services;

namespace Velnerio
{
    // Adds and edits a company (a row of `ownerinformation`). A new company also gets its current financial year
    // and the system accounts that the vouchers and reports look up by name.
    public class AddEditCompanyForm : FieldsForm
    {
        /// <summary>
        /// Null while adding. It decides INSERT versus UPDATE, and whether the first year and
        /// system accounts are created.
        /// </summary>
        private readonly int? companyId;
        private readonly TextBox txtCompany, txtOwner, txtAddress, txtCity, txtState, txtStateCode, txtPincode, txtPhone, txtEmail,
            txtGst, txtPan, txtAdhaar, txtBank, txtAccNo, txtIfsc, txtWork;
        /// <summary>
        /// Both are drop-down lists built by AddChoice, so a new company starts on their first
        /// items: "Price Exclusive" and "NO".
        /// </summary>
        private readonly ComboBox cmbBillType, cmbAllowNegative;

        // System accounts and their groups (AddEditAccountForm keeps these names for the program).
        private static readonly (string Name, string Group)[] SystemAccounts =
        {
            ("Cash", "Cash-in-Hand"), ("Purchase", "Purchase Accounts"), ("Sales", "Sales Accounts"),
            ("Service Account", "ServiceIncome"), ("GST Payable Account", "Current Liabilities"),
            ("TDS Payable Account", "Current Liabilities"), ("TDS Receivable Account", "Current Assets"),
        };

        public AddEditCompanyForm() : this(null) { }

        public AddEditCompanyForm(int? id) : base(id == null ? "Add Company" : "Edit Company")
        {
            companyId = id;
            txtCompany = AddText("Company Name *");
            txtOwner = AddText("Owner Name *");
            txtAddress = AddText("Address");
            txtCity = AddText("City");
            txtState = AddText("State *");
            txtStateCode = AddText("State Code *");
            txtPincode = AddText("Pincode");
            txtPhone = AddText("Phone");
            txtEmail = AddText("Email");
            txtGst = AddText("GSTIN");
            txtPan = AddText("PAN");
            txtAdhaar = AddText("Aadhaar");
            txtBank = AddText("Bank Name");
            txtAccNo = AddText("Account No");
            txtIfsc = AddText("IFSC Code");
            txtWork = AddText("Business / Work");
            cmbBillType = AddChoice("Bill Type", "Price Exclusive", "Price Inclusive");
            cmbAllowNegative = AddChoice("Allow Negative Stock", "NO", "YES");
            AddButtons();
            // A new company loads nothing, so the text fields stay empty.
            if (id == null) return;
            using (var conn = DbHelper.GetConnection())
            {
                var o = new models().GetOwnerInformation(id.Value, conn);
                // If no row is found, the fields keep their empty defaults.
                if (o == null) return;
                txtCompany.Text = o.CompanyName; txtOwner.Text = o.OwnerName; txtAddress.Text = o.Address; txtCity.Text = o.City;
                txtState.Text = o.State; txtStateCode.Text = o.StateCode; txtPincode.Text = o.Pincode; txtPhone.Text = o.Phoneno;
                txtEmail.Text = o.email; txtGst.Text = o.GSTno; txtPan.Text = o.PanNo; txtAdhaar.Text = o.Adhaarno; txtBank.Text = o.Bankname;
                txtAccNo.Text = o.AccNo; txtIfsc.Text = o.IFSCcode; txtWork.Text = o.Work;
                cmbBillType.SelectedItem = o.BillType; cmbAllowNegative.SelectedItem = o.AllowNegative;
            }
        }

        protected override string Save()
        {
            // Whitespace-only entries count as empty here. Every saved value is trimmed below.
            if (string.IsNullOrWhiteSpace(txtCompany.Text) || string.IsNullOrWhiteSpace(txtOwner.Text) ||
                string.IsNullOrWhiteSpace(txtState.Text) || string.IsNullOrWhiteSpace(txtStateCode.Text))
                return "Please fill in company name, owner name, state and state code.";
            using (var conn = DbHelper.GetConnection())
            using (var tx = conn.BeginTransaction())
            {
                string sql = companyId == null
                    ? @"INSERT INTO ownerinformation (CompanyName, OwnerName, Address, City, State, StateCode, Pincode, Phoneno, email, GSTno, PanNo,
                        Adhaarno, Bankname, AccNo, IFSCcode, Work, BillType, AllowNegative)
                        VALUES (@1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11, @12, @13, @14, @15, @16, @17, @18)"
                    : @"UPDATE ownerinformation SET CompanyName = @1, OwnerName = @2, Address = @3, City = @4, State = @5, StateCode = @6, Pincode = @7,
                        Phoneno = @8, email = @9, GSTno = @10, PanNo = @11, Adhaarno = @12, Bankname = @13, AccNo = @14, IFSCcode = @15, Work = @16,
                        BillType = @17, AllowNegative = @18 WHERE ID = @id";
                // GSTIN, PAN and IFSC are upper-cased before storing. The choices are stored as
                // their selected texts. The returned value is used as the new company's id only
                // when inserting; @id is null then and unused by the INSERT.
                long id = DbHelper.Execute(conn, sql, ("@id", companyId), ("@1", txtCompany.Text.Trim()), ("@2", txtOwner.Text.Trim()), ("@3", txtAddress.Text.Trim()),
                    ("@4", txtCity.Text.Trim()), ("@5", txtState.Text.Trim()), ("@6", txtStateCode.Text.Trim()), ("@7", txtPincode.Text.Trim()),
                    ("@8", txtPhone.Text.Trim()), ("@9", txtEmail.Text.Trim()), ("@10", txtGst.Text.Trim().ToUpper()), ("@11", txtPan.Text.Trim().ToUpper()),
                    ("@12", txtAdhaar.Text.Trim()), ("@13", txtBank.Text.Trim()), ("@14", txtAccNo.Text.Trim()), ("@15", txtIfsc.Text.Trim().ToUpper()),
                    ("@16", txtWork.Text.Trim()), ("@17", cmbBillType.SelectedItem), ("@18", cmbAllowNegative.SelectedItem));
                // Only a newly inserted company gets a first year and system accounts. Editing an
                // existing company leaves its accounts alone.
                if (companyId == null)
                    AddFirstYearAndAccounts(conn, (int)id);
                tx.Commit();
            }
            return null;
        }

        private void AddFirstYearAndAccounts(SQLiteConnection conn, int newCompanyId)
        {
            // Falls back to 1 when the session has no positive login id. For example, LoginID null
            // gives 1, and LoginID 7 gives 7.
            int loginId = LoginID is int l && l > 0 ? l : 1;
            // Uses the same models.AddFinancialYear call that FinancialYear makes at login, keyed
            // on today's date.
            models.AddFinancialYear(conn, newCompanyId, loginId, DateTime.Today);
            // One financial_accounts row is inserted per SystemAccounts entry, seven in all. Each
            // has a zero balance and last_updated set to today's midnight in Unix milliseconds.
            // The group text goes into account_type.
            foreach (var (name, group) in SystemAccounts)
                DbHelper.Execute(conn, "INSERT INTO financial_accounts (account_name, account_type, balance, last_updated, companyid, loginid) VALUES (@name, @type, 0, @now, @comp, @login)",
                    ("@name", name), ("@type", group), ("@now", DateTimeConverter.ToUnixMilliseconds(DateTime.Today)), ("@comp", newCompanyId), ("@login", loginId));
        }
    }
}
