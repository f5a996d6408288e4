/*
 * Edits one `taxsettings` row for the session company. The constructor builds the name and tax
 * fields and, when given an id, fills them from the stored row. Save runs from FieldsForm's Save
 * button and either inserts or updates.
 */
using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.Services;

namespace Velnerio
{
    // Adds and edits a product category with its tax rate (a row of `taxsettings`), as CategoryControl lists them.
    public class AddEditCategoryForm : FieldsForm
    {
        /// <summary>
        /// Null while adding. Save reads it to choose between INSERT and UPDATE.
        /// </summary>
        private readonly int? taxId;
        private readonly TextBox txtName, txtPercentage;

        public AddEditCategoryForm() : this(null) { }

        public AddEditCategoryForm(int? id) : base(id == null ? "Add Category" : "Edit Category")
        {
            taxId = id;
            txtName = AddText("Category Name");
            txtPercentage = AddText("Tax %", "0");
            AddButtons();
            // A new category reads nothing, so the tax field keeps its default of "0".
            if (id == null) return;
            using (var conn = DbHelper.GetConnection())
            {
                var cmd = new SQLiteCommand("SELECT * FROM taxsettings WHERE tax_id = @id AND companyid = @comp", conn);
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                using (var reader = cmd.ExecuteReader())
                {
                    // If no row matches both the id and the company, the fields stay blank.
                    if (reader.Read())
                    {
                        txtName.Text = reader["tax_name"].ToString();
                        txtPercentage.Text = reader["tax_percentage"].ToString();
                    }
                }
            }
        }

        protected override string Save()
        {
            if (string.IsNullOrWhiteSpace(txtName.Text))
                return "Category name is required.";
            // Validation stops at the first failure, so a blank name is reported before a bad
            // percentage.
            if (!IsDecimal(txtPercentage))
                return "Tax % must be a number.";
            using (var conn = DbHelper.GetConnection())
            {
                string sql = taxId == null
                    ? "INSERT INTO taxsettings (tax_name, tax_percentage, companyid) VALUES (@name, @rate, @comp)"
                    : "UPDATE taxsettings SET tax_name = @name, tax_percentage = @rate WHERE tax_id = @id AND companyid = @comp";
                // Both statements share one parameter list; the INSERT simply has no @id.
                // decimal.Parse uses the same current-culture rules as the IsDecimal check above,
                // so any text that passed the check parses here.
                DbHelper.Execute(conn, sql, ("@id", taxId), ("@name", txtName.Text.Trim()), ("@rate", decimal.Parse(txtPercentage.Text)), ("@comp", CompanyID));
            }
            return null;
        }
    }
}
