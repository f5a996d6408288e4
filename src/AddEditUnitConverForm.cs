/*
 * Shows a dialog that adds or edits one row of the unitConversions table in the SQLite database,
 * linking a product or service to its base unit, a converted unit and a conversion factor.
 * InitializeUI builds the layout, fills the type list, loads the item list for the first type and
 * the unit list, and only then hooks the selection handlers, so the first binding does not run
 * them. Picking a type reloads the item list, and picking an item copies its stored unit into the
 * read-only base unit box. In edit mode LoadEditData replays the saved row through those same
 * handlers before it overwrites the base unit. Save validates the input, checks for duplicates
 * when adding, and writes the row for the session company.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SQLite;
using Velnerio.data;

namespace Velnerio
{
    public class AddEditUnitConverForm : Form
    {
        /// <summary>
        /// Null means the form inserts a new conversion; any value is the Id of the row to load and
        /// update.
        /// </summary>
        private int? unitid;
        /// <summary>
        /// Copied from SessionData in InitializeUI and used to limit every query and write in this
        /// form to one company.
        /// </summary>
        private int? CompanyID;
        /// <summary>
        /// Also copied from SessionData; it is written only into the loginid column of a newly
        /// inserted row.
        /// </summary>
        private int? LoginID;
        private TextBox baseunitText;
        private NumericUpDown conversionfactor;
        private ComboBox typeSpinner, productserviceSpinner, convertedunitSpinner;
        private List<string> itemtype, itemname, converunits;
        private Button btnSave;
        public AddEditUnitConverForm()
        {
            InitializeComponent();
            InitializeUI();
        }

        /// <summary>
        /// Passing an id switches the form to edit mode; the parameterless constructor leaves
        /// unitid null, so that form opens in add mode.
        /// </summary>
        public AddEditUnitConverForm(int? id = null)
        {
            // Must be set before InitializeUI, which reads it for the title and to decide whether
            // LoadEditData runs.
            unitid = id;
            InitializeComponent();
            InitializeUI();
        }

        private void InitializeUI()
        {
            this.Text = unitid == null ? "Add Units Conversion" : "Edit Units Conversion";
            this.Width = 500;
            this.Height = 400;
            // Removes anything InitializeComponent placed on the form so the layout below starts
            // from an empty control list.
            Controls.Clear();

            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            Label title = new Label //heading label
            {
                Text = this.Text,
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Dock = DockStyle.Top,
                Height = 50,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.LightSteelBlue
            };
            Controls.Add(title);

            // Panel for layout
            Panel mainPanel = new Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                Padding = new Padding(20)
            };
            Controls.Add(mainPanel);
            // Moving the fill panel to the front of the z-order makes it dock last, so it takes
            // only the space left below the top-docked title instead of sliding under it.
            Controls.SetChildIndex(mainPanel, 0);

            // Table layout
            var table = new TableLayoutPanel
            {
                ColumnCount = 2,
                Dock = DockStyle.Top,
                AutoSize = true,
                Padding = new Padding(10)
            };

            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150)); // label width
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 300)); // control width
            mainPanel.Controls.Add(table);

            // Adds a label and its control as a new table row
            void AddField(string labelText, Control control)
            {
                // Post-increment puts the first field in row 0 and leaves RowCount one past the
                // last field row, which the button row below reuses.
                int row = table.RowCount++;
                table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                Label label = new Label
                {
                    Text = labelText,
                    Anchor = AnchorStyles.Right,
                    AutoSize = true,
                    Margin = new Padding(5),
                    Font = new Font("Segoe UI", 9, FontStyle.Bold),
                    ForeColor = Color.FromArgb(33, 37, 41)
                };
                // Every field control gets the same 250 px width, which fits inside the 300 px
                // second column.
                control.Width = 250;
                control.Margin = new Padding(5);
                control.Anchor = AnchorStyles.Left;
                table.Controls.Add(label, 0, row);
                table.Controls.Add(control, 1, row);
            }


            // Create controls
            typeSpinner = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            productserviceSpinner = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            // Disabled because the base unit always comes from the chosen item's stored unit, not
            // from typing.
            baseunitText = new TextBox { Enabled = false };
            convertedunitSpinner = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            // Allows six decimal places up to 9999999; the minimum stays at the control's default
            // of 0.
            conversionfactor = new NumericUpDown { DecimalPlaces = 6, Maximum = 9999999 };
            // Add fields using a reusable method
            AddField("Item Type", typeSpinner);
            AddField("Item Name", productserviceSpinner);
            AddField("Basic Unit", baseunitText);
            AddField("Converted Unit", convertedunitSpinner);
            AddField("Conversion Factor", conversionfactor);



            // Buttons with modern styling
            btnSave = new Button
            {
                Text = "Save",
                Width = 120,
                Height = 35,
                BackColor = Color.ForestGreen,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Regular)
            };
            btnSave.FlatAppearance.BorderSize = 0;
            btnSave.FlatAppearance.MouseOverBackColor = Color.SeaGreen;

            Button btnClose = new Button
            {
                Text = "Close",
                Width = 120,
                Height = 35,
                BackColor = Color.Firebrick,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Regular)
            };
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.FlatAppearance.MouseOverBackColor = Color.IndianRed;
            btnClose.Click += (s, e) => this.Close();

            FlowLayoutPanel buttonPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Margin = new Padding(10)
            };
            buttonPanel.Controls.Add(btnSave);
            buttonPanel.Controls.Add(btnClose);

            // Add label, buttonPanel to the final row
            table.Controls.Add(new Label(), 0, table.RowCount);
            // RowCount is not increased here, so the buttons and the blank label above share row
            // 5, the row after the five fields.
            table.Controls.Add(buttonPanel, 1, table.RowCount);



            // LoadProductData reads the product table for "Product" and the suppliers table for
            // any other value, so these strings decide the source table.
            itemtype = new List<string> { "Product", "Services" };
            typeSpinner.DataSource = itemtype;
            // Binding the list selects its first entry, so SelectedItem is "Product" here and the
            // item list starts with products.
            LoadProductData(typeSpinner.SelectedItem.ToString());
            LoadUnits();



            // Attached only after the first loads, so the initial binding of both lists does not
            // call the handlers; LoadProductData sets the first base unit itself.
            typeSpinner.SelectedIndexChanged += cmbState_SelectedIndexChanged;
            productserviceSpinner.SelectedIndexChanged += ProductServiceSpinner_SelectedIndexChanged;
            // LoadEditData has to run after the handlers are attached, because it relies on them
            // to reload the item list when the stored type is "Services".
            if (unitid != null)
            {
                LoadEditData();
            }


            btnSave.Click += BtnSave_Click;
        }


        /// <summary>
        /// Rebuilds the item list from the product table for "Product" or from the suppliers table
        /// for any other type, both filtered by company and sorted by name, and rebinds it to
        /// productserviceSpinner.
        /// </summary>
        private void LoadProductData(string type)
        {
            List<ProSeritem> items = new List<ProSeritem>();
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                if (type == "Product")
                {
                    SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM product where companyid=@comp ORDER BY product_name ASC", conn);
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            items.Add(new ProSeritem { name = reader["product_name"].ToString(), id = Convert.ToInt32(reader["product_id"]), unit = reader["Unit"].ToString() });

                        }
                    }
                }
                else
                {
                    SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM suppliers where companyid=@comp ORDER BY service_name ASC", conn);
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            items.Add(new ProSeritem { name = reader["service_name"].ToString(), id = Convert.ToInt32(reader["supplier_id"]), unit = reader["Unit"].ToString() });

                        }
                    }

                }
                // Replacing the DataSource drops the previous list and selection; ValueMember id
                // makes SelectedValue the product or supplier id that Save stores as Productid.
                productserviceSpinner.DataSource = items;
                productserviceSpinner.DisplayMember = "name";  // shows in UI
                productserviceSpinner.ValueMember = "id";

                // The bound list starts on its first item, so that item's unit is copied here.
                // With an empty list the base unit box keeps whatever text it had before.
                if (items.Count > 0) {
                    baseunitText.Text = items[0].unit;
                }
            }
        }


        /// <summary>
        /// Fills the converted unit list with every units row of the company, in whatever order
        /// SQLite returns because the query has no ORDER BY.
        /// </summary>
        private void LoadUnits()
        {
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM units where companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                SQLiteDataReader reader = cmd.ExecuteReader();

                //units spinner - converted unit
                List<UnitItem> unitItem = new List<UnitItem>();

                while (reader.Read())
                {
                    unitItem.Add(new UnitItem
                    {
                        Id = Convert.ToInt32(reader["id"]),
                        Name = reader["name"].ToString(),
                        Description = reader["description"].ToString()
                    });
                }

                convertedunitSpinner.DataSource = unitItem;
                convertedunitSpinner.DisplayMember = "Name";
                // With ValueMember set to Name, SelectedValue is the unit name rather than its id;
                // Save reads SelectedItem instead.
                convertedunitSpinner.ValueMember = "Name";
            }
        }
        
        /// <summary>
        /// Runs on any change of the type selection, including the one made in LoadEditData, and
        /// reloads the item list for the new type.
        /// </summary>
        private void cmbState_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedItem = typeSpinner.SelectedItem as string;
            if (selectedItem != null)
            {
                LoadProductData(selectedItem);
            }
        }
      
        /// <summary>
        /// Keeps the read-only base unit in step with the chosen item, both on user picks and when
        /// LoadEditData sets SelectedValue.
        /// </summary>
        private void ProductServiceSpinner_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedItem = productserviceSpinner.SelectedItem as ProSeritem;
            if (selectedItem != null)
            {
                baseunitText.Text = selectedItem.unit;
            }
        }
      
        /// <summary>
        /// Validates the selections, then inserts a new row or updates the edited one with one
        /// parameter set shared by both statements, and closes with DialogResult.OK after a write.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            //taking input values
            string type = typeSpinner.SelectedItem?.ToString() ?? "";
            // 0 stands for no selection and fails the check below, so an item whose id is 0 can't
            // be saved either.
            int productid = productserviceSpinner.SelectedValue != null? Convert.ToInt32(productserviceSpinner.SelectedValue):0;
            string baseunit = baseunitText.Text;
            string convertedunit = convertedunitSpinner.SelectedItem?.ToString() ?? "";
            decimal conversion = conversionfactor.Value;
            if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(convertedunit) || productid == 0)
            {
                MessageBox.Show("Select All required fields");
                return;
            }
            // Plain string equality, so the comparison is case-sensitive: "KG" against "KG" is
            // rejected while "kg" against "KG" passes.
            if (baseunit == convertedunit)
            {
                MessageBox.Show("Basic Unit and Converted Unit can not be Same");
                return;
            }
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();

                SQLiteCommand cmd;
                // Only the add path runs CheckDuplicate; an edit goes straight to the UPDATE.
                if (unitid == null)
                {
                    //add unite-conv - check if already exist for the product id with sane unit convert
                    if (CheckDuplicate(productid, baseunit, convertedunit, type))
                    {
                        MessageBox.Show("This unitconversion name already exists!", "Duplicate", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // The conversion factor is not part of the duplicate key, so a pair that
                    // already exists can't be added again with a different factor.
                    cmd = new SQLiteCommand("INSERT INTO unitConversions (BaseUnit,ConvertedUnit,ConversionFactor,Productid,companyid,loginid,type) VALUES (@1,@2,@3,@4,@5,@6,@7)", conn);
                }
                else
                {
                    // companyid and loginid are not in the SET list, so an update keeps their
                    // stored values, and the WHERE limits the change to the session company.
                    cmd = new SQLiteCommand("UPDATE unitConversions SET BaseUnit = @1,ConvertedUnit=@2,ConversionFactor=@3,Productid=@4, type=@7  WHERE Id = @id and companyid=@comp ", conn);
                    cmd.Parameters.AddWithValue("@id", unitid);
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                }

                // Added for both statements; @5 and @6 appear only in the INSERT text.
                cmd.Parameters.AddWithValue("@1", baseunit);
                cmd.Parameters.AddWithValue("@2", convertedunit);
                cmd.Parameters.AddWithValue("@3", conversion);
                cmd.Parameters.AddWithValue("@4", productid);
                cmd.Parameters.AddWithValue("@5", CompanyID);
                cmd.Parameters.AddWithValue("@6", LoginID);
                cmd.Parameters.AddWithValue("@7", type);
                cmd.ExecuteNonQuery();
            }

            // DialogResult OK lets the code that opened the dialog tell a completed save from a
            // plain close.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Sets the stored type first, which fires cmbState_SelectedIndexChanged and reloads the
        /// item list, so the following SelectedValue can find the stored Productid in the matching
        /// list.
        /// </summary>
        private void LoadEditData()
        {
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT  * FROM unitconversions WHERE Id = @id and companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@id", unitid);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        typeSpinner.SelectedItem = reader["type"].ToString();
                        productserviceSpinner.SelectedValue = Convert.ToInt32(reader["Productid"]);
                        // Overwrites the unit the item handler just copied, so the form shows the
                        // base unit saved with the conversion.
                        baseunitText.Text = reader["BaseUnit"].ToString();
                        // A stored factor outside 0 to 9999999 makes NumericUpDown throw
                        // ArgumentOutOfRangeException here.
                        conversionfactor.Value = Convert.ToDecimal(reader["ConversionFactor"]);
                        // The combo box matches this text against the displayed unit names to
                        // choose the entry.
                        convertedunitSpinner.Text = reader["ConvertedUnit"].ToString();


                    }
                }
            }
        }

        /// <summary>
        /// Counts rows with the same product, base unit, converted unit, type and company; SQLite
        /// returns COUNT(*) as a 64-bit integer, hence the cast to long.
        /// </summary>
        private bool CheckDuplicate(int productid,string baseunit,string converunit, string type)
        {
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT COUNT(*) FROM unitconversions WHERE Productid =@proid AND BaseUnit = @base AND ConvertedUnit = @conver  AND type = @type AND companyid = @comp", conn);
                cmd.Parameters.AddWithValue("@proid", productid);
                cmd.Parameters.AddWithValue("@base", baseunit);
                cmd.Parameters.AddWithValue("@conver", converunit);
                cmd.Parameters.AddWithValue("@type", type);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                return (long)cmd.ExecuteScalar() > 0;
            }
        }

        // Designer Partials
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Creates the components container and a default 800 by 450 size and caption; InitializeUI
        /// then replaces the caption and size.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "AddEditUnitConverForm";
        }
    }
    // Model class for product/service items, defined outside the Form class
    public class ProSeritem 
    { 
        /// <summary>
        /// These property names are passed as strings to DisplayMember and ValueMember, so renaming
        /// them breaks the combo box binding.
        /// </summary>
        public string name { get; set; }
        public int id { get; set; }
        public string unit { get; set; }
    }
    
};
