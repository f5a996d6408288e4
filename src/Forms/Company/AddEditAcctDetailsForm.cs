/*
 * Edits a party's details row in `account_details`, tied to one of the session company's financial
 * accounts. The constructor binds the account list and, given an id, finds the detail row in the
 * company's list and fills the fields. Save runs from FieldsForm's Save button: it requires an
 * account, a state and a state code, then inserts or updates with the chosen account's id and
 * type.
 */
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using Velnerio.Services;

namespace Velnerio
{
    // Adds and edits a party's details (a row of `account_details`) for one of the company's accounts.
    public class AddEditAcctDetailsForm : FieldsForm
    {
        /// <summary>
        /// Null while adding. It chooses INSERT or UPDATE.
        /// </summary>
        private readonly int? detailId;
        private readonly ComboBox cmbAccount;
        private readonly TextBox txtCompany, txtPhone, txtAddress, txtEmail, txtCity, txtState, txtStateCode, txtPincode, txtGst, txtAdhaar, txtPan;

        public AddEditAcctDetailsForm() : this(null) { }

        public AddEditAcctDetailsForm(int? id) : base(id == null ? "Add Account Details" : "Edit Account Details")
        {
            detailId = id;
            // Bound to financial_accounts objects. The combo shows account_name and its value is
            // account_id.
            cmbAccount = AddField("Account *", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "account_name", ValueMember = "account_id" });
            txtCompany = AddText("Company Name");
            txtPhone = AddText("Phone");
            txtAddress = AddText("Address");
            txtEmail = AddText("Email");
            txtCity = AddText("City");
            txtState = AddText("State *");
            txtStateCode = AddText("State Code *");
            txtPincode = AddText("Pincode");
            txtGst = AddText("GSTIN");
            txtAdhaar = AddText("Aadhaar");
            txtPan = AddText("PAN");
            AddButtons();

            using (var conn = DbHelper.GetConnection())
            {
                var m = new models();
                // Lists every account of the company, sorted by name. The company falls back to 1
                // when the session has none.
                cmbAccount.DataSource = m.FinancialList(conn, CompanyID ?? 1).OrderBy(a => a.account_name).ToList();
                // Found by scanning the company's detail list for the id. Nothing is loaded when
                // the id is not there.
                var d = id == null ? null : m.AccountDetailsList(CompanyID ?? 1, conn).FirstOrDefault(x => x.detail_id == id);
                if (d == null) return;
                // Selects the bound account whose account_id matches the stored one.
                cmbAccount.SelectedValue = d.account_id;
                txtCompany.Text = d.company_name; txtPhone.Text = d.phone_no; txtAddress.Text = d.address; txtEmail.Text = d.email;
                txtCity.Text = d.City; txtState.Text = d.State; txtStateCode.Text = d.StateCode; txtPincode.Text = d.Pincode;
                txtGst.Text = d.gst_no; txtAdhaar.Text = d.adhaar_no; txtPan.Text = d.panno;
            }
        }

        protected override string Save()
        {
            // SelectedItem is a financial_accounts because of the DataSource. It is null when the
            // company has no accounts, which gives this message.
            if (!(cmbAccount.SelectedItem is financial_accounts account))
                return "Please choose the account.";
            if (string.IsNullOrWhiteSpace(txtState.Text) || string.IsNullOrWhiteSpace(txtStateCode.Text))
                return "State and state code are required.";
            using (var conn = DbHelper.GetConnection())
            {
                string sql = detailId == null
                    ? @"INSERT INTO account_details (account_id, account_type, company_name, phone_no, address, email, City, State, StateCode, Pincode,
                        gst_no, adhaar_no, panno, companyid, loginid) VALUES (@acc, @type, @1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11, @comp, @login)"
                    : @"UPDATE account_details SET account_id = @acc, account_type = @type, company_name = @1, phone_no = @2, address = @3, email = @4,
                        City = @5, State = @6, StateCode = @7, Pincode = @8, gst_no = @9, adhaar_no = @10, panno = @11 WHERE detail_id = @id AND companyid = @comp";
                // account_type is copied from the chosen account at save time, and on edit
                // account_id may change, which moves the details to another account. GSTIN and PAN
                // are stored upper-cased.
                DbHelper.Execute(conn, sql, ("@id", detailId), ("@acc", account.account_id), ("@type", account.account_type), ("@1", txtCompany.Text.Trim()),
                    ("@2", txtPhone.Text.Trim()), ("@3", txtAddress.Text.Trim()), ("@4", txtEmail.Text.Trim()), ("@5", txtCity.Text.Trim()),
                    ("@6", txtState.Text.Trim()), ("@7", txtStateCode.Text.Trim()), ("@8", txtPincode.Text.Trim()), ("@9", txtGst.Text.Trim().ToUpper()),
                    ("@10", txtAdhaar.Text.Trim()), ("@11", txtPan.Text.Trim().ToUpper()), ("@comp", CompanyID), ("@login", LoginID));
            }
            return null;
        }
    }
}
