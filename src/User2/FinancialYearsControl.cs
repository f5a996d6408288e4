/*
 * Lets the user pick a company and financial year, and runs the database upkeep that follows from
 * that choice. The UI is built in code; the Load event fills the company combo, which calls
 * LoadYears for the selected company. LoadYears stores the current year in SessionData and creates
 * or checks the company's payment_term row, which decides whether the opening-stock group is
 * shown. When no stock movement exists for yesterday, LoadYears also runs PerformTaskAsync and a
 * database backup. PerformTaskAsync back-fills daily stock_movements rows and saves profit or loss
 * for closed years whose type is "NO". The two buttons mark the last ended year as "NO" again, or
 * insert a one-time opening-stock movement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using FontAwesome.Sharp;
using Velnerio.data;
using System.Data.SQLite;

namespace Velnerio.User2
{
    public class FinancialYearsControl : UserControl
    {
        private ComboBox cmbCompany;
        private ComboBox cmbFinancialYear;
        private Label lblInstructions;
        private Button btnUpdateChanges;
        private GroupBox grpOpeningStock;
        private ComboBox cmbLanguage;
        private Label lblOpeningInstruction;
        private Button btnAddOpeningStock;

        /// <summary>
        /// CompanyID and LoginID are copied from SessionData when the control is built and are not
        /// refreshed later. Where they are used, a null value falls back to 1.
        /// </summary>
        int? CompanyID, LoginID, YearID;

         private bool isCompanyLoaded = false;

        /// <summary>
        /// Holds designer-created components so that Dispose can release them; BuildUI never adds
        /// anything to it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public FinancialYearsControl()
        {
            // InitializeComponent must run first because it hooks the Load event. BuildUI must
            // finish before Load fires, because the Load handler works with the combos and the
            // group box that BuildUI creates.
            InitializeComponent();
            BuildUI();
        }

        void BuildUI()
        {
            // Captured once; LoadYears later writes LoginID (or 1) back to
            // SessionData.SelectedLoginId when it finds a current year.
            this.CompanyID = SessionData.SelectedCompanyId;
            this.LoginID = SessionData.SelectedLoginId;


            // The position is worked out from the control's size at construction time. With Anchor
            // None, the panel keeps its place relative to the control's centre when the control is
            // resized, and it does not stretch.
            Panel mainPanel = new Panel
            {
                Size = new Size(600, 600),
                Location = new Point((this.Width - 600) / 2, (this.Height - 600) / 2), // Centered panel
                Anchor = AnchorStyles.None // Ensures it stays centered
            };
            this.Controls.Add(mainPanel);

          

            // Form Background Color
            this.BackColor = Color.FromArgb(245, 248, 251);

            //  Icon + Title at Top
            FontAwesome.Sharp.IconPictureBox icon = new FontAwesome.Sharp.IconPictureBox
            {
                IconChar = FontAwesome.Sharp.IconChar.CalendarCheck,
                IconColor = Color.FromArgb(0, 123, 255),
                IconSize = 24,
                Size = new Size(32, 32),
                Location = new Point(140, 10)
            };

            Label title = new Label
            {
                Text = "Select Financial Year",
                Font = new Font("Segoe UI", 16, FontStyle.Bold),
                AutoSize = true,
                Location = new Point(180, 10)
            };


            // Company Combo
            Label lblCompany = new Label
            {
                Text = "Select Company",
                Location = new Point(50, 60),
                AutoSize = true,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            // The field is typed as ComboBox, so the rest of the class uses only standard ComboBox
            // members such as DataSource, SelectedValue and SelectedIndexChanged on it.
            cmbCompany = new Guna.UI2.WinForms.Guna2ComboBox
            {
                Location = new Point(50, 80),
                Width = 500,
                DropDownStyle = ComboBoxStyle.DropDownList
            };

            

            Label lblYear = new Label
            {
                Text = "Select Financial Year",
                Location = new Point(50, 130),
                AutoSize = true,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            cmbFinancialYear = new Guna.UI2.WinForms.Guna2ComboBox
            {
                Location = new Point(50, 150),
                Width = 500,
                DropDownStyle = ComboBoxStyle.DropDownList
            };

         


            // Instructions
            lblInstructions = new Label
            {
                Text = "If any changes were made to the previous financial year,\n" + "click 'Update' to apply changes.\n" + "Otherwise, it may impact the Profit and Loss and Balance Sheet.",
                Location = new Point(50, 200),
                Size = new Size(500, 60),
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)  // Black (#212529)
            };


            // Update Button
            btnUpdateChanges = new FontAwesome.Sharp.IconButton
            {
                Text = "Update Changes",
                Location = new Point(200, 270),
                Width = 250,
                Height = 35,
                IconChar = FontAwesome.Sharp.IconChar.Book,
                IconColor = Color.White,
                IconSize = 24,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                BackColor = Color.FromArgb(0, 123, 255), // Blue (#007BFF)
                ForeColor = Color.White, // Text Color
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat
            };
            btnUpdateChanges.FlatAppearance.BorderSize = 0;
            btnUpdateChanges.FlatAppearance.MouseOverBackColor = Color.DodgerBlue;

            // Starts hidden; LoadYears shows it only during the payment-term window, and
            // BtnAddOpeningStock_Click hides it after a successful insert.
            grpOpeningStock = new GroupBox
            {
                Text = "Add Opening Stock",
                Location = new Point(30, 320),
                Size = new Size(540, 270),
                Visible = false // Initially hidden
            };

            // Step 2: Inside the GroupBox - Add Language Dropdown
            Panel outputPanel = new Guna.UI2.WinForms.Guna2Panel
            {
                Location = new Point(10, 60),
                Size = new Size(530, 150),
                AutoScroll = true
            };

            Label lblLanguage = new Label { Text = "Select Language", Location = new Point(20, 30), AutoSize = true };
            cmbLanguage = new Guna.UI2.WinForms.Guna2ComboBox
            {
                Location = new Point(150, 25),
                Width = 150,
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            // UpdateOpeningInstructions compares the selected item with the exact text of the
            // second item, so renaming that item means changing the comparison too.
            cmbLanguage.Items.AddRange(new object[] { "English", "हिंदी" });
            cmbLanguage.SelectedIndexChanged += CmbLanguage_SelectedIndexChanged;

            // Step 3: Instruction Label
            lblOpeningInstruction = new Label
            {
                Location = new Point(10, 60),
                AutoSize = true,  // Enable AutoSize
                MaximumSize = new Size(500, 0),  // Set max width, but keep height flexible
                TextAlign = ContentAlignment.TopLeft,
                Font = new Font("Segoe UI", 10)
            };

            // Step 4: Add Opening Stock Button
            btnAddOpeningStock = new Button
            {
                Text = "Add Opening Stock",
                Location = new Point(180, 220),
                Width = 180,
                Height = 35,
                BackColor = Color.Red,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
                FlatStyle = FlatStyle.Flat
            };
            btnAddOpeningStock.FlatAppearance.BorderSize = 0;
            btnAddOpeningStock.FlatAppearance.MouseOverBackColor = Color.Firebrick;



            // Add components to Form
            outputPanel.Controls.Add(lblOpeningInstruction);
            grpOpeningStock.Controls.AddRange(new Control[] { lblLanguage, cmbLanguage, outputPanel, btnAddOpeningStock });

            mainPanel.Controls.AddRange(new Control[] { icon, title, lblCompany, cmbCompany, lblYear, cmbFinancialYear, lblInstructions, btnUpdateChanges, grpOpeningStock });

            // The company handler is attached here, but LoadCompany detaches it while it rebinds
            // the combo and attaches it again afterwards.
            cmbFinancialYear.SelectedIndexChanged += new EventHandler(CmbFinancialYear_SelectedIndexChanged);
            cmbCompany.SelectedIndexChanged += new EventHandler(cmbCompany_SelectedIndexChanged);
            btnAddOpeningStock.Click += new EventHandler(BtnAddOpeningStock_Click);

            btnUpdateChanges.Click += new EventHandler(BtnUpdateChanges_Click);

        }



        /// <summary>
        /// After confirmation, sets type to "NO" on the session company's financial year with the
        /// latest end date before today. The second loop of PerformTaskAsync recomputes profit or
        /// loss only for years whose type is "NO". That loop chooses its year by highest id below
        /// the session year, and it runs only when no stock movement exists for yesterday.
        /// </summary>
        private void BtnUpdateChanges_Click(object sender, EventArgs e)
        {
            DialogResult confirm = MessageBox.Show("Are you sure you want to Update Changes in Previous Years?",
                                     "Confirm Update",
                                     MessageBoxButtons.YesNo,
                                     MessageBoxIcon.Warning);

            if (confirm == DialogResult.Yes)
            {
                try
                {
                    string path = models.GetDBpath();

                    using (SQLiteConnection conn = new SQLiteConnection("Data Source= " + path))
                    {
                        conn.Open();


                        models listvalues = new models();

                        int Companyid = SessionData.SelectedCompanyId;

                        DateOnly today = DateOnly.FromDateTime(DateTime.Today);

                        // The list is fetched with the captured CompanyID (1 if null) but filtered
                        // by the current session company. Example: with two ended years, the one
                        // that ended more recently wins because of the descending end-date order.
                        financial_year previousfinancialyear = listvalues.FinancialYearsList(conn, CompanyID ?? 1).Where(fy => fy.end_time < today && fy.companyid == Companyid).OrderByDescending(fy => fy.end_time).FirstOrDefault();

                      
                        // If no year has ended yet, nothing is written and no message is shown.
                        if (previousfinancialyear != null) 
                        {

                            // Changes only the in-memory object, which is then dropped; the UPDATE
                            // below is what persists the value.
                            previousfinancialyear.type = "NO";

                            string insert = "update financial_year set type=@1 where financial_year_id=@2 and companyid=@comp";
                            using (SQLiteCommand cmd = new SQLiteCommand(insert, conn))
                            {
                                cmd.Parameters.AddWithValue("@1", "NO");
                                cmd.Parameters.AddWithValue("@2", previousfinancialyear.financial_year_id);
                                cmd.Parameters.AddWithValue("@comp", Companyid);
                                cmd.ExecuteNonQuery();
                            }


                        }

                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Failed to update.\nError: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("Update cancelled.", "Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }


        }

        private void BtnAddOpeningStock_Click(object sender, EventArgs e)
        {

            // Disabled before the dialog so repeated clicks can't queue further inserts; it is
            // enabled again only at the end of the successful path, and only when no ended year
            // was found.
            btnAddOpeningStock.Enabled = false;

            DialogResult confirm = MessageBox.Show("Are you sure you want to Add the Opening Stock?",
                                                    "Confirm Add",
                                                    MessageBoxButtons.YesNo,
                                                    MessageBoxIcon.Warning);

            if (confirm == DialogResult.Yes)
            {
                try
                {
                    string path = models.GetDBpath();

                    using (SQLiteConnection scout = new SQLiteConnection("Data Source= " + path))
                    {
                        scout.Open();
                        models listvalues = new models();

                        int Companyid = SessionData.SelectedCompanyId;

                        DateOnly today =  DateOnly.FromDateTime(DateTime.Today);

                        listvalues.CompanyList(scout);

                        // Continues only while the company still has a payment_term row with
                        // status exactly "NO". The UPDATE below sets status to "YES", so opening
                        // stock can be added once per company.
                        var checkpaymentterm = listvalues.PaymentTermList(scout, Companyid).FirstOrDefault(p => p.status == "NO" && p.companyid == Companyid);

                        if (checkpaymentterm != null)
                        {


                            // The session financial year must belong to this company; otherwise
                            // the handler ends without a message.
                            var financialYear = listvalues.FinancialYearsList(scout, Companyid).FirstOrDefault(f => f.financial_year_id == SessionData.SelectedFinancialYearId && f.companyid == Companyid);

                            if (financialYear != null)
                            {


                            // Sums stock times cost price over the company's products. Example: 10
                            // units at 5 plus 20 units at 2.5 gives a totalValue of 100, a
                            // totalQty of 30 and an average of 3.333….
                            var totalValue = 0.0m; var totalQty = 0.0m;

                                var products = listvalues.ProductList(scout,Companyid).Where(p => p.companyid == Companyid).ToList();

                                foreach (var item in products)
                                {

                                    totalValue = totalValue + (item.stock * item.cost_price);
                                    totalQty = totalQty + item.stock;
                                }

                                decimal totalValue_ = totalValue;
                                decimal totalqty_ = totalQty;
                                decimal averagecostprice = 0.0m;

                                // Avoids dividing by zero; a zero total value also gives an
                                // average of zero.
                                if(totalqty_ == 0 || totalValue_ == 0)
                                {
                                    averagecostprice = 0;
                                }
                                else
                                {
                                    averagecostprice = totalValue_ / totalqty_;
                                }


                          

                                // The opening stock is recorded as of the most recently ended
                                // financial year. If none has ended yet, nothing is inserted.
                                var checkfy =listvalues.FinancialYearsList(scout, Companyid).Where(fy => fy.end_time < today && fy.companyid == Companyid).OrderByDescending(fy => fy.end_time).FirstOrDefault();

                                if(checkfy != null)
                                {
                                    // TimeOnly.MaxValue puts the movement at the very end of that
                                    // day. DateTimeOffset reads the unspecified-kind DateTime as
                                    // local time, so the stored milliseconds depend on the
                                    // machine's time zone.
                                    var date = checkfy.end_time.ToDateTime(TimeOnly.MaxValue);
                                    long unixTimestamp = new DateTimeOffset(date).ToUnixTimeMilliseconds();

                                    string insert = @"INSERT INTO stock_movements 
                        (movement_date, companyid, averageprice, stockQty, closingstock, loginid) 
                        VALUES (@1, @2, @3, @4, @5, @6)";
                                    using (SQLiteCommand cmd = new SQLiteCommand(insert, scout))
                                    {
                                        cmd.Parameters.AddWithValue("@1", unixTimestamp);
                                        cmd.Parameters.AddWithValue("@2", Companyid);
                                        cmd.Parameters.AddWithValue("@3", averagecostprice);
                                        cmd.Parameters.AddWithValue("@4", totalqty_);
                                        cmd.Parameters.AddWithValue("@5", totalValue_);
                                        cmd.Parameters.AddWithValue("@6", SessionData.SelectedLoginId);
                                        cmd.ExecuteNonQuery();
                                    }

                                    // Updates every payment_term row of the company, so LoadYears
                                    // hides the opening-stock group from then on.
                                    string insert_payment = "Update payment_term set status='YES' where companyid=@comp";
                                    using (SQLiteCommand c = new SQLiteCommand(insert_payment, scout))
                                    {
                                        c.Parameters.AddWithValue("@comp", Companyid);
                                        c.ExecuteNonQuery();
                                    }

                                  
                                }

                                // After an insert the group is hidden and the button stays
                                // disabled. When no ended year exists, both stay available so the
                                // user can try again.
                                grpOpeningStock.Visible = checkfy == null;
                                btnAddOpeningStock.Enabled = checkfy == null;

                            }

                        }

                    }


                }
                catch (Exception ex)
                {
                    MessageBox.Show("Failed to update.\nError: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("Update cancelled.", "Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }


        }

        private void CmbFinancialYear_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The pattern match works only when SelectedValue is an int, which is the case when
            // the combo is bound to gv items with ValueMember "financial_year_id". Only the year
            // id in the session changes here; the company id does not.
            if (cmbFinancialYear.SelectedValue is int selectedYear)
            {
                SessionData.SelectedFinancialYearId = selectedYear;

            }

        }

        private void CmbLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateOpeningInstructions(); // Call the update function

        }

        private void UpdateOpeningInstructions()
        {
            // Any selection other than the second item, including no selection, shows the English
            // text.
            if (cmbLanguage.SelectedItem?.ToString() == "हिंदी")
            {
                lblOpeningInstruction.Text = "यह फ़ीचर आपको अपने पुराने स्टॉक को इस ऐप में जोड़ने की सुविधा देता है।\n" +
                                            " सभी उत्पादों को उनकी उपलब्ध मात्रा, क्रय मूल्य  के साथ जोड़ें।\n" +
                                            " सभी विवरण ध्यान से जांच लें, फिर \"ओपनिंग स्टॉक जोड़ें\" बटन दबाएं, और हो गया!\n" +
                                            " इसके बाद, ओपनिंग स्टॉक का मूल्य लाभ-हानि खाते में जांचें। \nइस स्टॉक की वैल्यू को अपने पूंजी खाते या लेनदार खाते में जोड़ें,\n" +
                                            " लेकिन सावधान रहें—राशि बैलेंस शीट में ठीक से मेल खानी चाहिए।\n" +
                                            " 🔹 अगर इसे लेनदार खाते में जोड़ रहे हैं, तो मूल्य नकारात्मक में डालें (उदाहरण: -1000)।\n" +
                                            "🔹 इन्वेंटरी (स्टॉक) एक परिसंपत्ति है, जबकि पूंजी या लेनदार देयता होते हैं।";
            }
            else
            {
                lblOpeningInstruction.Text = "This feature allows you to add your old stock to the app. Add all products with their stock in hand, cost price. Double-check the details, then press the \"Add Opening Stock\" button, and you're done. Next, check the Opening Stock value in the Profit and Loss Account. Add the stock value to your Capital Account or Creditors Account, but be cautious—the amount should be properly tallied in the balance sheet. 🔹 If adding to the Creditors Account, enter the value as negative (e.g., -1000). 🔹 Inventory (Stock) is an Asset, while Capital or Creditors are Liabilities.";
            }
        }


        void LoadCompany()
        {
            // Setting DataSource raises SelectedIndexChanged. Detaching the handler stops
            // LoadYears from running during binding, and LoadYears is then called once,
            // explicitly, below.
            cmbCompany.SelectedIndexChanged -= new EventHandler(cmbCompany_SelectedIndexChanged);

            string path = models.GetDBpath();

            using (SQLiteConnection conn = new SQLiteConnection("Data Source= " + path))
            {
                conn.Open();

                DataTable dt = new DataTable();
                // Loads every row of ownerinformation. The combo shows the CompanyName column and
                // uses the ID column as its value.
                SQLiteDataAdapter da = new SQLiteDataAdapter(new SQLiteCommand($"SELECT * FROM ownerinformation", conn));
                da.Fill(dt);
                cmbCompany.DataSource = dt;
                cmbCompany.DisplayMember = "CompanyName";
                cmbCompany.ValueMember = "ID";
            }

            cmbCompany.SelectedIndexChanged += new EventHandler(cmbCompany_SelectedIndexChanged);

            // Only the first bound company is loaded. With an empty table, no years, payment term
            // or upkeep are handled.
            if (cmbCompany.Items.Count > 0 && cmbCompany.SelectedValue != null)
            {
                int CompanyID = Convert.ToInt32(cmbCompany.SelectedValue);
                LoadYears(CompanyID);
            }
        }

    
        void LoadYears(int companyId)
        {
            string path = models.GetDBpath();

            using (SQLiteConnection conn = new SQLiteConnection("Data Source= " + path))
            {
                conn.Open();
                models listvalues = new models();

                DateOnly today =  DateOnly.FromDateTime(DateTime.Today);

                // IsCurrent is inclusive at both ends: a year counts as current on its own start
                // date and on its end date.
                var financialYears = listvalues.FinancialYearsList(conn, companyId)
                    .Where(fy => fy.companyid == companyId)
                    .Select(fy => new gv<int, string, bool>(fy.financial_year_id, fy.Label, today >= fy.start_date && today <= fy.end_time))
                    .ToList();

                // DisplayMember and ValueMember must match gv's property names; otherwise
                // SelectedValue would not be the int id that CmbFinancialYear_SelectedIndexChanged
                // expects.
                cmbFinancialYear.DataSource = financialYears;
                cmbFinancialYear.DisplayMember = "Label";
                cmbFinancialYear.ValueMember = "financial_year_id";


                // Its CompanyName is used only when a current year is found.
                var value =  listvalues.GetOwnerInformation(companyId, conn);

                // When no year covers today, the combo keeps its default item and the session's
                // company, year and name stay as they were.
                var selectedYear = financialYears.FirstOrDefault(fy => fy.IsCurrent);
                if (selectedYear != null)
                {
                    cmbFinancialYear.SelectedValue = selectedYear.financial_year_id;
                    SessionData.SelectedFinancialYearId = selectedYear.financial_year_id;
                    SessionData.SelectedCompanyId = companyId;
                    SessionData.SelectedLoginId = this.LoginID ?? 1;
                    SessionData.SelectedCompanyName = value.CompanyName;

                    
                }


                //PaymentTerm

                var paymentterm = listvalues.PaymentTermList(conn, companyId).FirstOrDefault(p => p.companyid == companyId);

                // First visit for this company: a payment term starting today is inserted with
                // status "NO". Group visibility is left unchanged in this branch, so on first load
                // it stays hidden.
                if (paymentterm == null)
                {
                    var add = new payment_terms();
                    add.Commencement = today;
                    add.companyid = companyId;
                    add.loginid = this.LoginID ?? 1;
                    add.status = "NO";

                    // Formatting and parsing today with "dd/MM/yyyy" turns it into a DateTime at
                    // midnight of today, which is then converted to Unix milliseconds for
                    // Commencement.
                    long unixtime = DateTimeConverter.ToUnixMilliseconds(DateTime.ParseExact(today.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), "dd/MM/yyyy", CultureInfo.InvariantCulture));
                  


                    try
                    {

                        string insert = "INSERT INTO payment_term (Commencement, status, loginid, companyid) VALUES (@1, @2, @3, @4)";
                        using (SQLiteCommand cmd = new SQLiteCommand(insert, conn))
                        {
                            cmd.Parameters.AddWithValue("@1",unixtime);
                            cmd.Parameters.AddWithValue("@2", "NO");
                            cmd.Parameters.AddWithValue("@3", LoginID ?? 1);
                            cmd.Parameters.AddWithValue("@4", companyId);
                            cmd.ExecuteNonQuery();
                        }

                    }
                    catch (Exception ex)
                    {
                        // The error is shown, but loading goes on to the stock-movement check
                        // below.
                        MessageBox.Show($"Error occurred: {ex.Message}");
                    }
                }
                else
                {


                    DateOnly todayDate = DateOnly.FromDateTime(DateTime.Now);

                    // The group is shown from the commencement day through ten days after it.
                    // Example: commencement on day D keeps it visible through D+10, eleven days in
                    // all, while status stays "NO".
                    DateOnly trialDays = paymentterm.Commencement.AddDays(10);

                    // This check ignores case, while BtnAddOpeningStock_Click requires status to
                    // be exactly "NO".
                    if (paymentterm.status.Equals("NO", StringComparison.OrdinalIgnoreCase) && todayDate <= trialDays)
                    {
                        grpOpeningStock.Visible = true;
                        
                    }
                    else
                    {
                        grpOpeningStock.Visible = false;
                    }

                }

                // Checks for a stock movement dated yesterday. Until one exists, every company
                // switch or load runs the upkeep and the backup again.
                var ds = listvalues.Stock_MovementsList(conn, companyId).FirstOrDefault(p => p.movement_date == today.AddDays(-1) && p.companyid == companyId);

                if (ds == null)
                {
                    // Runs synchronously on the current thread, with the open connection, before
                    // the backup starts.
                    PerformTaskAsync(conn);
                    DatabaseUtils.AutoBackupDatabase(path);
                }



            }
        }


        private void cmbCompany_SelectedIndexChanged(object sender, EventArgs e)
        {
            // TryParse on the string form of SelectedValue skips values that aren't plain
            // integers, so LoadYears runs only for a real company id.
            if (int.TryParse(cmbCompany.SelectedValue?.ToString(), out int companyId))
            {
                LoadYears(companyId);
            }
        }



        private void FinancialYearsControl_Load(object sender, EventArgs e)
        {
            // Setting SelectedIndex already raises CmbLanguage_SelectedIndexChanged; the explicit
            // call below sets the text whether or not the event fires.
            cmbLanguage.SelectedIndex = 0; // Set default to English
            UpdateOpeningInstructions(); // Ensures correct initial text
            // Hidden before LoadCompany, because LoadYears shows the group only in its
            // payment-term branch.
            grpOpeningStock.Visible = false;



            LoadCompany();


        }


      


        /// <summary>
        /// Makes two passes over every company. Pass one back-fills daily stock movements for
        /// companies that own the session financial year. Pass two saves profit or loss for each
        /// company's last earlier year still marked "NO". An exception anywhere ends the method
        /// silently; rows already written stay, since no transaction wraps them.
        /// </summary>
        private void PerformTaskAsync(SQLiteConnection conn)
        {
            try
            {
               
                models listvalues = new models();

                DateOnly today = DateOnly.FromDateTime(DateTime.Today);

                int Companyid = SessionData.SelectedCompanyId;
                int sessionFinancialYear = SessionData.SelectedFinancialYearId;

                var allCompanies = listvalues.CompanyList(conn);

               

                
                foreach (var company in allCompanies)
                {

                     // Year ids are matched against the session year id, so a company is processed
                     // only if it owns a year with exactly that id.
                     var companyFinancialYear = listvalues.FinancialYearsList(conn, company.ID)
                   .FirstOrDefault(f => f.financial_year_id == sessionFinancialYear && f.companyid == company.ID);

                if (companyFinancialYear != null) // Only process if the financial year is valid
                {

                        var checkstock = listvalues.Stock_MovementsList(conn, company.ID).FirstOrDefault(ds => ds.movement_date == today.AddDays(-1) && ds.companyid == company.ID);

                        if (checkstock == null)
                        {

                            // Fetch all required data first
                            ProfitAndLossCalculator p = new ProfitAndLossCalculator(companyFinancialYear.start_date, today.AddDays(-1), listvalues, company.ID);

                            var value = p.GetTotalClosingStockValueAsyncforStock();

                            var totalClosingStockValue = value.Sum(p => p.ClosingStockvalue);

                            var totalqty = value.Sum(p => p.Quantity);

                            // Same zero guard as for opening stock; a zero quantity or a zero
                            // value gives an average of zero.
                            decimal averagecostprice = 0.0m;

                            if (totalqty == 0 || totalClosingStockValue == 0)
                            {
                                averagecostprice = 0;
                            }
                            else
                            {
                                averagecostprice = totalClosingStockValue / totalqty;
                            }

                            // Find the last movement date for this company
                            var lastMovementDate = listvalues.Stock_MovementsList(conn, company.ID).Where(sm => sm.companyid == company.ID).OrderByDescending(sm => sm.movement_date).FirstOrDefault()?.movement_date ?? today.AddDays(-2); // Default to two days ago if no records exist

                            // Get all dates between last entry and yesterday

                            var missingDates = new List<stock_movements>();
                            // Fills every date after the last movement up to yesterday, each with
                            // the same totals. Example: if the last movement was three days ago,
                            // rows are added for two days ago and for yesterday.
                            for (var date = lastMovementDate.AddDays(1); date < today; date = date.AddDays(1))
                            {
                                // Stored at the end of each day in local time, like the
                                // opening-stock row, so the daily lookups can find it.
                                long unixTimestamp = new DateTimeOffset(date.ToDateTime(TimeOnly.MaxValue)).ToUnixTimeMilliseconds();


                                string insert = @"INSERT INTO stock_movements 
                        (movement_date, companyid, averageprice, stockQty, closingstock, loginid) 
                        VALUES (@1, @2, @3, @4, @5, @6)";
                                using (SQLiteCommand cmd = new SQLiteCommand(insert, conn))
                                {
                                    cmd.Parameters.AddWithValue("@1", unixTimestamp);
                                    cmd.Parameters.AddWithValue("@2", company.ID);
                                    cmd.Parameters.AddWithValue("@3", averagecostprice);
                                    cmd.Parameters.AddWithValue("@4", totalqty);
                                    cmd.Parameters.AddWithValue("@5", totalClosingStockValue);
                                    cmd.Parameters.AddWithValue("@6", SessionData.SelectedLoginId);
                                    cmd.ExecuteNonQuery();
                                }
                            }

                        }

                }

                }


                // Fetch the latest financial year < sessionFinancialYear for each company
                foreach (var company in listvalues.CompanyList(conn))
                {
                    // Takes the year with the highest id below the session year, not the latest by
                    // date. Only a type of "NO" triggers recalculation.
                    var lastClosedSavePLLossatclosingyear = listvalues.FinancialYearsList(conn, company.ID).Where(fy => fy.financial_year_id < sessionFinancialYear && fy.companyid == company.ID).OrderByDescending(fy => fy.financial_year_id).FirstOrDefault();

                    if (lastClosedSavePLLossatclosingyear != null && lastClosedSavePLLossatclosingyear.type == "NO")
                    {

                        ProfitAndLossCalculator p = new ProfitAndLossCalculator(lastClosedSavePLLossatclosingyear.start_date, lastClosedSavePLLossatclosingyear.end_time, listvalues, company.ID);
                        // Profit or loss is calculated over the whole earlier year, from its start
                        // date to its end date.
                        decimal v = p.CalculateProfitOrLoss();

                     
                        // These assignments touch only the in-memory object; the UPDATE below is
                        // what persists the values.
                        lastClosedSavePLLossatclosingyear.profitandloss = Math.Abs(v);
                        lastClosedSavePLLossatclosingyear.closingstock = 0;
                        lastClosedSavePLLossatclosingyear.averagecostprice = 0;
                        lastClosedSavePLLossatclosingyear.lastupdatedPL = DateOnly.FromDateTime(DateTime.Today);
                        lastClosedSavePLLossatclosingyear.lastupdatedstock = DateOnly.FromDateTime(DateTime.Today);
                        // Example: v = -2500 stores 2500 with type "Loss", and v = 0 stores
                        // "Normal". Since the new type is no longer "NO", the year isn't
                        // recalculated again unless the Update button resets it.
                        lastClosedSavePLLossatclosingyear.type = v > 0 ? "Profit" : (v < 0 ? "Loss" : "Normal");

                        // Midnight of today in Unix milliseconds is written to both last-updated
                        // columns.
                        long plUnixTimestamp = DateTimeConverter.ToUnixMilliseconds(DateTime.ParseExact(DateOnly.FromDateTime(DateTime.Today).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), "dd/MM/yyyy", CultureInfo.InvariantCulture));
                        string pl_Status = v > 0 ? "Profit" : (v < 0 ? "Loss" : "Normal");


                        string insert = "update financial_year set profitandloss=@1,closingstock=@2,averagecostprice=@3,lastupdatedPL=@4,lastupdatedstock=@5,type=@6 where financial_year_id=@7 and companyid=@8";
                        using (SQLiteCommand cmd = new SQLiteCommand(insert, conn))
                        {
                            cmd.Parameters.AddWithValue("@1", Math.Abs(v));
                            cmd.Parameters.AddWithValue("@2", 0);
                            cmd.Parameters.AddWithValue("@3", 0);
                            cmd.Parameters.AddWithValue("@4", plUnixTimestamp);
                            cmd.Parameters.AddWithValue("@5", plUnixTimestamp);
                            cmd.Parameters.AddWithValue("@6", pl_Status);
                            cmd.Parameters.AddWithValue("@7", lastClosedSavePLLossatclosingyear.financial_year_id);
                            cmd.Parameters.AddWithValue("@8", company.ID);
                            cmd.ExecuteNonQuery();
                        }


                    }


                }


            }
            catch (Exception)
            {
            }
        }


        protected override void Dispose(bool disposing)
        {
            // Releases the designer container only on explicit disposal; the base class disposes
            // the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only sets font-based scaling and hooks the Load event; all visible controls come from
        /// BuildUI.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "FinancialYearsControl";
            this.Load += new EventHandler(FinancialYearsControl_Load);
            this.ResumeLayout(false);
        }

    }


}

/// <summary>
/// Item type for the financial-year combo. Its property names have to match the DisplayMember and
/// ValueMember strings set in LoadYears, and LoadYears uses IsCurrent to pick the year selected by
/// default.
/// </summary>
class gv<T1, T2, T3>
{
    public gv(T1 financialYearId, T2 label, T3 isCurrent)
    {
        financial_year_id = financialYearId;
        Label = label;
        IsCurrent = isCurrent;
    }

    public T1 financial_year_id { get; set; }
    public T2 Label { get; set; }
    public T3 IsCurrent { get; set; }
}
