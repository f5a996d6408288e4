/*
 * Adds or edits one service, stored as a row of the suppliers table. The constructor builds the
 * fields and fills the unit list from the company's units; when an id is given, it also loads that
 * row into the fields. Save overrides the FieldsForm hook: it checks the name and the numbers,
 * then inserts or updates the row and returns null, or it returns the message that explains the
 * refusal.
 */
using System;
using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.data;
using Velnerio.Services;

namespace Velnerio
{
    // Adds and edits a service item (a row of `suppliers`), as ServiceControl lists them.
    public class AddEditServiceForm : FieldsForm
    {
        /// <summary>
        /// Null for a new service; this value also picks the window title and decides between
        /// INSERT and UPDATE in Save.
        /// </summary>
        private readonly int? serviceId;
        private readonly TextBox txtName, txtHsn, txtDescription, txtPrice, txtGst, txtCess, txtCategory;
        private readonly ComboBox cmbUnit;

        public AddEditServiceForm() : this(null) { }

        public AddEditServiceForm(int? id) : base(id == null ? "Add Service" : "Edit Service")
        {
            serviceId = id;
            txtName = AddText("Service Name");
            txtHsn = AddText("SAC / HSN Code");
            txtDescription = AddText("Description");
            txtPrice = AddText("Price", "0");
            // The DropDown style lets the user type a unit that is not among the company's units.
            cmbUnit = AddField("Unit", new ComboBox { DropDownStyle = ComboBoxStyle.DropDown });
            txtGst = AddText("GST %", "0");
            txtCess = AddText("Cess %", "0");
            txtCategory = AddText("Category");
            AddButtons();

            using (var conn = DbHelper.GetConnection())
            {
                // Only the current company's unit names are offered; each returned row adds one
                // entry, so a repeated name appears twice.
                var cmd = new SQLiteCommand("SELECT name FROM units WHERE companyid = @comp", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read()) cmbUnit.Items.Add(reader["name"].ToString());

                // When CompanyID is null the lookup uses company 1; a missing row leaves the
                // fields blank, and Save will still run an UPDATE for that id.
                var service = id == null ? null : new models().GetSupplierById(id.Value, CompanyID ?? 1, conn);
                if (service != null)
                {
                    txtName.Text = service.service_name;
                    txtHsn.Text = service.HSNcode;
                    txtDescription.Text = service.Description;
                    txtPrice.Text = service.cost_price.ToString();
                    cmbUnit.Text = service.Unit;
                    txtGst.Text = service.gst.ToString();
                    txtCess.Text = service.cess.ToString();
                    txtCategory.Text = service.category;
                }
            }
        }

        protected override string Save()
        {
            if (string.IsNullOrWhiteSpace(txtName.Text))
                return "Service name is required.";
            // Parsing below follows this check; the name is the only required text, and the other
            // text fields may be left empty.
            if (!IsDecimal(txtPrice, txtGst, txtCess))
                return "Price, GST % and Cess % must be numbers.";
            using (var conn = DbHelper.GetConnection())
            {
                // The UPDATE leaves loginid as first stored and is limited to the current company,
                // so an id that belongs to another company changes no row.
                string sql = serviceId == null
                    ? @"INSERT INTO suppliers (service_name, HSNcode, Description, cost_price, Unit, gst, category, companyid, loginid, cess)
                        VALUES (@name, @hsn, @desc, @price, @unit, @gst, @cat, @comp, @login, @cess)"
                    : @"UPDATE suppliers SET service_name = @name, HSNcode = @hsn, Description = @desc, cost_price = @price,
                        Unit = @unit, gst = @gst, category = @cat, cess = @cess WHERE supplier_id = @id AND companyid = @comp";
                DbHelper.Execute(conn, sql, ("@id", serviceId), ("@name", txtName.Text.Trim()), ("@hsn", txtHsn.Text.Trim()), ("@desc", txtDescription.Text.Trim()),
                    ("@price", decimal.Parse(txtPrice.Text)), ("@unit", cmbUnit.Text.Trim()), ("@gst", decimal.Parse(txtGst.Text)),
                    ("@cat", txtCategory.Text.Trim()), ("@comp", CompanyID), ("@login", LoginID), ("@cess", decimal.Parse(txtCess.Text)));
            }
            return null;
        }
    }
}
