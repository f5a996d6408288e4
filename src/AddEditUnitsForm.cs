/*
 * Shows a dialog that adds or edits one row of the units table, a name and a description, for the
 * company held in SessionData. The constructor builds the layout and, when given an id, fills the
 * boxes from the stored row. Save normalises the input, rejects an existing name when adding, and
 * runs an INSERT or an UPDATE before closing with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.Data.SQLite;

using FontAwesome.Sharp;
using PhoneNumbers;
using ClosedXML.Excel;
using ZXing.SkiaSharp;
using ZXing;
using Velnerio.data;

namespace Velnerio
{
    public class AddEditUnitsForm : Form
    {
        /// <summary>
        /// Null means add mode; otherwise it is the id of the units row to edit.
        /// </summary>
        private int? unitid;
        private int? CompanyID;
        private int? LoginID;

        private TextBox  txtproName, txtDescription;

        private Button btnSave ;
        
        public AddEditUnitsForm()
        {
            InitializeComponent();
            InitializeUI();
        }
        
        /// <summary>
        /// Loading runs after InitializeUI because it writes into the text boxes created there.
        /// </summary>
        public AddEditUnitsForm(int? id = null)
        {
            unitid = id;
            InitializeComponent();
            InitializeUI();
            if (unitid != null)
            {
                LoadProductData();
            }
        }

        private void InitializeUI()
        {
            this.Text = unitid == null ? "Add Units" : "Edit Units";
            this.Width = 500;
            this.Height = 300;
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
            // Bringing the fill panel to the front makes it dock last, so it fills the area under
            // the title.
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
                // Post-increment puts Unit Name in row 0 and Description in row 1, leaving
                // RowCount at 2 for the button row.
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
                control.Width = 250;
                control.Margin = new Padding(5);
                control.Anchor = AnchorStyles.Left;
                table.Controls.Add(label, 0, row);
                table.Controls.Add(control, 1, row);
            }


            // Create controls
            txtproName = new TextBox();
            txtDescription = new TextBox();
            // Add fields using a reusable method
            AddField("Unit Name", txtproName);
            AddField("Description", txtDescription);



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
            // Row 2, beside an empty label, places the buttons under the two fields.
            table.Controls.Add(buttonPanel, 1, table.RowCount);

            btnSave.Click += BtnSave_Click;
        }

        /// <summary>
        /// Reads the units row for unitid within the session company into the two boxes; when no
        /// row matches, both boxes stay empty.
        /// </summary>
        private void LoadProductData()
        {
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT  * FROM units WHERE id = @id and companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@id", unitid);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                using (SQLiteDataReader reader = cmd.ExecuteReader()) 
                {
                    if (reader.Read()) 
                    {
                        txtproName.Text = reader["name"].ToString();
                        txtDescription.Text = reader["description"].ToString();
                    }
                }
            }

        }
            
        private void BtnSave_Click(object sender, EventArgs e)
        {
            // Trimmed and upper-cased before checking and saving, so " kg " becomes "KG" and
            // entries that differ only in case collide in the duplicate check.
            string name = txtproName.Text.Trim().ToUpper();
            // An empty box becomes "-", so the check below fails on the description only for
            // whitespace: "  " trims to "" and is rejected.
            string desc = string.IsNullOrEmpty(txtDescription.Text) ? "-" : txtDescription.Text.Trim();
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(desc)  )
            {
                MessageBox.Show("Name and Description are required.");
                return;
            }
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();

                SQLiteCommand cmd;
                if (unitid == null)
                {
                    // Only new units are checked; renaming in edit mode goes straight to the
                    // UPDATE.
                    if (CheckDuplicate(name))
                    {
                        MessageBox.Show("This unit name already exists!", "Duplicate", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    cmd = new SQLiteCommand("INSERT INTO units (name,description,companyid) VALUES (@1,@2,@3)", conn);
                }
                else
                {
                    // Here @3 is the company filter in the WHERE, so the same three parameters
                    // below serve both statements.
                    cmd = new SQLiteCommand("UPDATE units SET name = @1,description=@2  WHERE id = @id and companyid=@3", conn);
                    cmd.Parameters.AddWithValue("@id", unitid);
                }

                cmd.Parameters.AddWithValue("@1", name);
                cmd.Parameters.AddWithValue("@2", desc);
                cmd.Parameters.AddWithValue("@3", CompanyID);
                cmd.ExecuteNonQuery();
            }

            // OK tells the caller that a row was written.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Exact match on the already upper-cased name within the company; COUNT(*) comes back as a
        /// 64-bit integer, hence the cast to long.
        /// </summary>
        private bool CheckDuplicate(string name)
        {
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT COUNT(*) FROM units WHERE name = @name AND companyid = @comp", conn);
                cmd.Parameters.AddWithValue("@name", name);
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
        /// Creates the components container and a default size and caption, which InitializeUI
        /// replaces with its own title and 500 by 300 size.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "AddEditUnitsForm";
        }
    }
    

}
