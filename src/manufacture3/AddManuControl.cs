/*
 * Records a manufacturing run: one produced product together with the raw materials it used, its
 * expenses and its excise lines. The run is saved to a SQLite database, either as a new record or
 * as a rewrite of an existing one. Three in-memory lists hold the lines. The add/edit dialogs
 * change these lists, and RefreshGrid, RefreshExcise and RefreshExpense rebuild the matching grids
 * from them and copy each list's sum into a read-only total box. When an id is passed,
 * LoadPurchaseData fills the lists and fields before those refreshes run. On Save, BtnAdd_Click
 * recomputes the cost from the lists, moves product stock for consumed and produced quantities,
 * writes the header, child rows and batchstocks rows in one transaction, and then invokes the
 * parent callback.
 */
using Velnerio.data;
using Guna.UI2.WinForms;
using System;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;


namespace Velnerio.manufacture3
{
    /// <summary>
    /// WinForms user control that builds its whole interface in code. InitializeComponent only
    /// creates the components container, so every visible child control comes from InitializeUI.
    /// </summary>
    public class AddManuControl : UserControl
    {
        /// <summary>
        /// Raw-material lines in grid order. RefreshGrid binds them in list order, so a row index
        /// in myGrid is also the index into this list, and the Edit/Delete handlers depend on that.
        /// </summary>
        List<ManufacturingRawMaterial> manuitems = new List<ManufacturingRawMaterial>();
        /// <summary>
        /// Expense lines shown in dgvProducts. Row index equals list index for the same reason as
        /// manuitems.
        /// </summary>
        List<ManufacturingExpense> manuexpense = new List<ManufacturingExpense>();
        /// <summary>
        /// Excise lines shown in the myvehicle grid. Their BEDAmount and NCCRAmount values feed
        /// both totalexcise and the saved total cost.
        /// </summary>
        List<ManufacturingCentralExcise> manuexcise = new List<ManufacturingCentralExcise>();

        private readonly Panel _parentPanel;
        /// <summary>
        /// Invoked after a successful commit and also by the Close button. The parent receives the
        /// same call in both cases.
        /// </summary>
        private readonly Action _onSaveComplete; // Callback to refresh parent
        /// <summary>
        /// Null means add mode. Otherwise it holds the Id of the manufactures row being edited. It
        /// picks the header label, triggers LoadPurchaseData, and selects the insert or update
        /// branch in BtnAdd_Click.
        /// </summary>
        private readonly int? Purchaseid;
        DataGridView dgvProducts;
        DataGridView myvehicle;
        Button btnAdd;
        /// <summary>
        /// CompanyID, LoginID and YearID are copied from SessionData once, in InitializeUI. A later
        /// change of session selection is not seen by an open instance of this control.
        /// </summary>
        int? CompanyID;
        int? LoginID;
        int? YearID;
        List<financial_accounts> acctf;
        /// <summary>
        /// Product selector for the item being produced. Its SelectedValue is the product_id that
        /// the save writes as ProductItemId.
        /// </summary>
        ComboBox productname;

        /// <summary>
        /// Grid for manuitems. Its columns are regenerated on every RefreshGrid call.
        /// </summary>
        DataGridView myGrid;
        DataGridViewButtonColumn editColumn;
        DataGridViewButtonColumn deleteColumn;
        /// <summary>
        /// totalraw, totalexpense and totalexcise are written only by the refresh methods and then
        /// disabled. totalcost and Costperunit are written by calculatecost and LoadPurchaseData.
        /// Each box starts with a Maximum of 1,000,000.
        /// </summary>
        NumericUpDown totalcost, totalexpense, totalraw, totalexcise, quantityproduced, Costperunit;
        DateTimePicker manudate, expirydate;
        Button Calculatecost;
        Guna2TextBox batchno;
        Guna2TextBox cashpartname;
        Button addexpense;
        Button addproduct;

        Button additems;
        Button addaccount;
        Button addexcise;

        Label lbl, lblEdit;
        Button close, Addvehicle;

        /// <summary>
        /// Container that Dispose releases. It is created in InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Add-mode constructor. InitializeUI must run before LoadProductData, because the
        /// productname combo box it binds is only created inside InitializeUI.
        /// </summary>
        public AddManuControl(Panel parentPanel, Action onSaveComplete)
        {
            InitializeComponent();
            _parentPanel = parentPanel;
            _onSaveComplete = onSaveComplete;
      
            InitializeUI();
            LoadProductData();
        }

        /// <summary>
        /// Constructor that can also open an existing run. A call with only two arguments binds to
        /// the constructor above, so this one is reached only when an id argument is given.
        /// </summary>
        public AddManuControl(Panel parentPanel, Action onSaveComplete, int? id = null)
        {
            InitializeComponent();
            _parentPanel = parentPanel;
            _onSaveComplete = onSaveComplete;
            // Must be set before InitializeUI, which reads Purchaseid to choose between the Add
            // and Edit header labels.
            Purchaseid = id;
            this.InitializeUI();
            this.LoadProductData();

            // Edit mode. LoadPurchaseData needs the combo box already bound by LoadProductData,
            // because it selects the stored product by value.
            if (Purchaseid != null)
            {
                // LoadPurchaseData fills the three lists and the form fields. The three refreshes
                // then build the grids and the raw, excise and expense totals from those lists.
                // totalcost and Costperunit keep the stored values until Calculate Cost is
                // pressed.
                LoadPurchaseData(Purchaseid);
                RefreshGrid();
                RefreshExcise();
                RefreshExpense();

            }
        }

        /// <summary>
        /// Builds the control tree, wires every event handler and fills in the first batch number.
        /// The session ids are read first because GenerateBatchNumber, called at the end, queries
        /// by CompanyID.
        /// </summary>
        void InitializeUI()
        {
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;

            // A docked, auto-scrolling panel hosts the auto-sized layouts, so a form taller than
            // the control scrolls instead of being clipped.
            Panel fill = new Panel() { AutoScroll = true, Dock = DockStyle.Fill };
            Controls.Add(fill);

            BackColor = Color.FromArgb(245, 248, 251);

            // Outer table with a header row and a form row. AutoSize with Dock Top lets it grow to
            // its content, and the fill panel then scrolls it.
            TableLayoutPanel outerLayout = new TableLayoutPanel
            {
                ColumnCount = 1,
                RowCount = 2,
                Dock = DockStyle.Top,
                AutoSize = true,
                CellBorderStyle = TableLayoutPanelCellBorderStyle.Single
            };
            outerLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            outerLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            fill.Controls.Add(outerLayout);


            #region Header

            lbl = new Label
            {
                Text = "Add Manufacture Process",
                Font = new Font("Arial", 16, FontStyle.Bold),
                AutoSize = true,
                Top = 20,
                Left = 20
            };
            lblEdit = new Label
            {
                Text = "Edit Manufacture Process",
                Font = new Font("Arial", 16, FontStyle.Bold),
                AutoSize = true,
                Top = 20,
                Left = 20
            };

            // The header depends on Purchaseid, which is why the constructors assign it before
            // calling this method.
            var headerLabel = Purchaseid == null ? lbl : lblEdit;
            outerLayout.Controls.Add(headerLabel, 0, 0);
            #endregion

            #region Form Elements
            // Form table with three equal columns. Rows 0 to 2 hold the inputs, totals and
            // Calculate Cost. Row 3 holds the raw-material grid, row 4 the add buttons, row 5 the
            // excise grid, row 6 its add button, row 7 the expense grid, row 8 its add button, and
            // the last row Save and Close.
            TableLayoutPanel mainLayout = new TableLayoutPanel
            {
                ColumnCount = 3,
                RowCount = 9,
                Dock = DockStyle.Bottom,
                AutoSize = true,
                CellBorderStyle = TableLayoutPanelCellBorderStyle.Single
            };
            outerLayout.Controls.Add(mainLayout, 1, 0);

            // Optional: Define column widths equally
            mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));
            mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));
            mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            Label manudatelbl = new Label
            {
                Text = "Manufacturing Date",

                Anchor = AnchorStyles.Left,
                AutoSize = true,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            // Shown as dd/MM/yyyy. BtnAdd_Click formats the value with the same pattern and parses
            // it back before converting it.
            this.manudate = new DateTimePicker
            {
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Width = 200
            };

            Label productnamel = new Label
            {
                Text = "Select Product Name",

                Anchor = AnchorStyles.Left,
                AutoSize = true,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            // DropDownList restricts the choice to bound products. If the list is empty,
            // SelectedValue is null, which converts to 0 and is rejected at save.
            this.productname = new ComboBox
            {
                Width = 200,

                DropDownStyle = ComboBoxStyle.DropDownList
            };

            Label quantityproducedl = new Label
            {
                Text = "Enter Quantity Produced",

                Anchor = AnchorStyles.Left,
                AutoSize = true,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            // Two decimals, up to 1,000,000. Zero makes calculatecost show a cost per unit of 0
            // and makes the save stop with a prompt.
            this.quantityproduced = new NumericUpDown
            {
                Width = 200,
                DecimalPlaces = 2,
                Maximum = 1000000
            };

            Label autobatchnol = new Label
            {
                Text = "Auto BatchNo",
                Width = 200,

                Anchor = AnchorStyles.Left,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            // Editable text box. It is filled by GenerateBatchNumber at the end of InitializeUI
            // and replaced by the stored batch number in edit mode. The save writes whatever text
            // it holds.
            this.batchno = new Guna2TextBox
            {
                Width = 200,

            };

            Label expirydatel = new Label
            {
                Text = "Expiry Date",

                Anchor = AnchorStyles.Left,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            this.expirydate = new DateTimePicker
            {
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Width = 200
            };

            Label Costperunitl = new Label
            {
                Text = "Cost per Unit",

                Anchor = AnchorStyles.Left,
                AutoSize = true,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            // Display value only. BtnAdd_Click computes its own cost per unit from the lists and
            // does not read this box.
            this.Costperunit = new NumericUpDown
            {
                Width = 200,
                DecimalPlaces = 2,
                Maximum = 1000000
            };

            Label totalcostl = new Label
            {
                Text = "Total Cost",
                Width = 150,

                Anchor = AnchorStyles.Left,
                AutoSize = true,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            // Display value only. The saved TotalCost is recomputed from the three lists, so
            // saving does not depend on Calculate Cost having been pressed.
            this.totalcost = new NumericUpDown
            {
                Width = 150,
                DecimalPlaces = 2,
                Maximum = 1000000
            };

            Label totalrawl = new Label
            {
                Text = "Total Rawmaterials",

                Anchor = AnchorStyles.Left,
                AutoSize = true,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            // Holds the sum of raw-material totals. RefreshGrid sets it and then disables it.
            this.totalraw = new NumericUpDown
            {
                Width = 150,
                DecimalPlaces = 2,
                Maximum = 1000000
            };

            Label totalexpensel = new Label
            {
                Text = "Total Expense",

                Anchor = AnchorStyles.Left,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            // Holds the sum of expense amounts. RefreshExpense sets it and then disables it.
            this.totalexpense = new NumericUpDown
            {
                Width = 150,
                DecimalPlaces = 2,
                Maximum = 1000000
            };

            Label totalexcisel = new Label
            {
                Text = "Total Excise",

                Anchor = AnchorStyles.Left,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            // Holds the sum of BEDAmount plus NCCRAmount over the excise lines. RefreshExcise sets
            // it and then disables it.
            this.totalexcise = new NumericUpDown
            {
                Width = 150,
                DecimalPlaces = 2,
                Maximum = 1000000
            };


            // Totals are not recalculated automatically. The user presses this button after
            // changing lines or quantity to update totalcost and Costperunit.
            this.Calculatecost = new Button
            {
                Text = "Calculate Cost",
                Width = 200,
                Height = 25,
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
                FlatStyle = FlatStyle.Flat
            };

            Calculatecost.FlatAppearance.BorderSize = 0;
            Calculatecost.FlatAppearance.MouseOverBackColor = Color.DodgerBlue;

            // Empty labels above the three add buttons act as spacers, so each button sits at the
            // same height as the inputs under the labelled fields.
            Label addprolbl = new Label
            {
                Text = "",

                Anchor = AnchorStyles.Left,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            // Opens the product dialog. Nothing in this control reads that dialog's result.
            this.addproduct = new Button
            {
                Text = "Add Product",
                Width = 200,
                Height = 25,
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
                FlatStyle = FlatStyle.Flat
            };

            addproduct.FlatAppearance.BorderSize = 0;
            addproduct.FlatAppearance.MouseOverBackColor = Color.DodgerBlue;


            Label additemlbl = new Label
            {
                Text = "",

                Anchor = AnchorStyles.Left
            };
            this.additems = new Button
            {
                Text = "Add Items",
                Width = 200,
                Height = 25,
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
                FlatStyle = FlatStyle.Flat
            };

            additems.FlatAppearance.BorderSize = 0;
            additems.FlatAppearance.MouseOverBackColor = Color.DodgerBlue;

            Label addacclbl = new Label
            {
                Text = "",

                Anchor = AnchorStyles.Left
            };
            this.addaccount = new Button
            {
                Text = "Add Account",
                Width = 200,
                Height = 25,
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
                FlatStyle = FlatStyle.Flat
            };

            addaccount.FlatAppearance.BorderSize = 0;
            addaccount.FlatAppearance.MouseOverBackColor = Color.DodgerBlue;


            // The save button. BtnAdd_Click disables it first and re-enables it only on a
            // validation stop or an error, so after a successful save it stays disabled.
            this.btnAdd = new Button
            {
                Text = "Save",
                Width = 200,
                Height = 25,
                BackColor = Color.FromArgb(40, 167, 69),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat
            };
            btnAdd.FlatAppearance.BorderSize = 0;
            btnAdd.FlatAppearance.MouseOverBackColor = Color.FromArgb(33, 136, 56);

            // Calls the parent callback without saving anything.
            this.close = new Button
            {
                Text = "Close",
                Width = 200,
                Height = 25,
                BackColor = Color.FromArgb(220, 53, 69),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat
            };

            close.FlatAppearance.BorderSize = 0;
            close.FlatAppearance.MouseOverBackColor = Color.FromArgb(200, 35, 51);

            // Group controls in one vertical layout per cell
            FlowLayoutPanel manudatepanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            manudatepanel.Controls.Add(manudatelbl);
            manudatepanel.Controls.Add(manudate);

            FlowLayoutPanel productnamepanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            productnamepanel.Controls.Add(productnamel);
            productnamepanel.Controls.Add(productname);

            FlowLayoutPanel quantityproducedpanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            quantityproducedpanel.Controls.Add(quantityproducedl);
            quantityproducedpanel.Controls.Add(quantityproduced);

            FlowLayoutPanel batchnopanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            batchnopanel.Controls.Add(autobatchnol);
            batchnopanel.Controls.Add(batchno);

            FlowLayoutPanel expirypanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            expirypanel.Controls.Add(expirydatel);
            expirypanel.Controls.Add(expirydate);

            FlowLayoutPanel costperunitpanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            costperunitpanel.Controls.Add(Costperunitl);
            costperunitpanel.Controls.Add(Costperunit);

            FlowLayoutPanel buttonpanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            buttonpanel.Controls.Add(addprolbl);
            buttonpanel.Controls.Add(addproduct);

            FlowLayoutPanel itempanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            itempanel.Controls.Add(additemlbl);
            itempanel.Controls.Add(additems);

            FlowLayoutPanel accpanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            accpanel.Controls.Add(addacclbl);
            accpanel.Controls.Add(addaccount);


            FlowLayoutPanel totalcostpanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            totalcostpanel.Controls.Add(totalcostl);
            totalcostpanel.Controls.Add(totalcost);

            FlowLayoutPanel totalrawpanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            totalrawpanel.Controls.Add(totalrawl);
            totalrawpanel.Controls.Add(totalraw);

            FlowLayoutPanel totalexpensepanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            totalexpensepanel.Controls.Add(totalexpensel);
            totalexpensepanel.Controls.Add(totalexpense);

            FlowLayoutPanel totalexcisepanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            totalexcisepanel.Controls.Add(totalexcisel);
            totalexcisepanel.Controls.Add(totalexcise);


            FlowLayoutPanel totalpanel1 = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true };
            totalpanel1.Controls.Add(totalcostpanel);
            totalpanel1.Controls.Add(totalrawpanel);

            FlowLayoutPanel totalpanel2 = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true };
            totalpanel2.Controls.Add(totalexpensepanel);
            totalpanel2.Controls.Add(totalexcisepanel);

            FlowLayoutPanel calc = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true };
            calc.Controls.Add(Calculatecost);

            FlowLayoutPanel savepanel = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true };
            savepanel.Controls.Add(btnAdd);
            savepanel.Controls.Add(close);


            // Raw-material grid. Column resizing and both scrollbars are enabled because its
            // columns are not auto-sized.
            myGrid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None,
                ScrollBars = ScrollBars.Both,
                AllowUserToResizeColumns = true,
                BackgroundColor = Color.White
            };

            // Grid for the manuexcise lines. It is refreshed by RefreshExcise and handled by
            // Myvehicle_CellContentClick.
            myvehicle = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None,
                ScrollBars = ScrollBars.Both,
                AllowUserToResizeColumns = true,
                BackgroundColor = Color.White
            };

            // Labelled Add Excise. Its click handler appends a new excise line to manuexcise.
            this.Addvehicle = new Button
            {
                Text = "Add Excise",
                Width = 200,
                Height = 25,
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
                FlatStyle = FlatStyle.Flat
            };

            Addvehicle.FlatAppearance.BorderSize = 0;
            Addvehicle.FlatAppearance.MouseOverBackColor = Color.DodgerBlue;

            // Grid for the manuexpense lines, maintained by RefreshExpense and
            // DgvProducts_CellContentClick.
            dgvProducts = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None,
                ScrollBars = ScrollBars.Both,
                AllowUserToResizeColumns = true,
                BackgroundColor = Color.White,
            };

            this.addexpense = new Button
            {
                Text = "Add Expense",
                Width = 200,
                Height = 25,
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
                FlatStyle = FlatStyle.Flat
            };

            addexpense.FlatAppearance.BorderSize = 0;
            addexpense.FlatAppearance.MouseOverBackColor = Color.DodgerBlue;


            // Places the flow panels and grids into the table by (column, row). Each input cell
            // stacks its label above its editor.
            mainLayout.Controls.Add(manudatepanel, 0, 0);
            mainLayout.Controls.Add(productnamepanel, 1, 0);
            mainLayout.Controls.Add(quantityproducedpanel, 2, 0);
            mainLayout.Controls.Add(batchnopanel, 0, 1);
            mainLayout.Controls.Add(expirypanel, 1, 1);
            mainLayout.Controls.Add(costperunitpanel, 2, 1);
            mainLayout.Controls.Add(totalpanel1, 0, 2);
            mainLayout.Controls.Add(calc, 1, 2);
            mainLayout.Controls.Add(totalpanel2, 2, 2);
            // The raw-material grid spans all three columns, so it uses the full form width.
            mainLayout.Controls.Add(myGrid, 0, 3);
            mainLayout.SetColumnSpan(myGrid, 3);
            mainLayout.Controls.Add(buttonpanel, 0, 4);
            mainLayout.Controls.Add(itempanel, 1, 4);
            mainLayout.Controls.Add(accpanel, 2, 4);
            mainLayout.Controls.Add(myvehicle, 0, 5);
            mainLayout.SetColumnSpan(myvehicle, 5);
            mainLayout.Controls.Add(Addvehicle, 1, 6);
            mainLayout.Controls.Add(dgvProducts, 0, 7);
            mainLayout.SetColumnSpan(dgvProducts, 7);
            mainLayout.Controls.Add(addexpense, 1, 8);

            mainLayout.Controls.Add(savepanel, 1, 9);

            // Handlers are attached only after every control exists. The grid handlers match the
            // Edit and Delete column names that the refresh methods add.
            additems.Click += Additems_Click;
            myGrid.CellContentClick += MyGrid_CellContentClick;
            this.btnAdd.Click += BtnAdd_Click;
            this.close.Click += Close_Click;
            Addvehicle.Click += Addvehicle_Click;
            myvehicle.CellContentClick += Myvehicle_CellContentClick;
            addexpense.Click += Addexpense_Click;
            dgvProducts.CellContentClick += DgvProducts_CellContentClick;
            addaccount.Click += Addaccount_Click;
            addproduct.Click += Addproduct_Click;

            #endregion
            // Uses today's date, not the date in manudate. In edit mode LoadPurchaseData later
            // overwrites this text with the stored batch number.
            batchno.Text = GenerateBatchNumber(DateOnly.FromDateTime(DateTime.Today));
            Calculatecost.Click += Calculatecost_Click;

        }

        /// <summary>
        /// Delegates to calculatecost.
        /// </summary>
        private void Calculatecost_Click(object? sender, EventArgs e)
        {
            calculatecost();
        }

        /// <summary>
        /// Header clicks arrive with RowIndex -1 and are ignored. Edit passes the existing expense
        /// to the dialog and replaces the list entry only on OK. Delete removes it immediately
        /// without confirmation. Both then rebuild the grid, so row and list indexes stay aligned.
        /// </summary>
        private void DgvProducts_CellContentClick(object? sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;

            if (dgvProducts.Columns[e.ColumnIndex].Name == "Edit")
            {
                int i = e.RowIndex;
                // The dialog's RawItem becomes the new list entry at the same index, which keeps
                // the row position unchanged after the refresh.
                var form = new AddEditExpenseForm(manuexpense[i]);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    manuexpense[i] = form.RawItem;

                    RefreshExpense();
                }
            }
            if (dgvProducts.Columns[e.ColumnIndex].Name == "Delete")
            {
                int i = e.RowIndex;
                manuexpense.RemoveAt(i);

                RefreshExpense();
            }
        }

        /// <summary>
        /// Opens an empty expense dialog and appends its RawItem only when the dialog returns OK.
        /// </summary>
        private void Addexpense_Click(object? sender, EventArgs e)
        {
            var form = new AddEditExpenseForm(null);
            if (form.ShowDialog() == DialogResult.OK)
            {
                manuexpense.Add(form.RawItem);
                RefreshExpense();
            }
        }

        /// <summary>
        /// Opens an empty excise dialog and appends the result on OK. RefreshExcise then recomputes
        /// totalexcise.
        /// </summary>
        private void Addvehicle_Click(object? sender, EventArgs e)
        {
            var form = new AddEditExciseForm(null);
            if (form.ShowDialog() == DialogResult.OK)
            {
                manuexcise.Add(form.RawItem);
                RefreshExcise();
            }
        }

        /// <summary>
        /// Same pattern as the expense grid, applied to manuexcise. The row index is used directly
        /// as the list index.
        /// </summary>
        private void Myvehicle_CellContentClick(object? sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;

            if (myvehicle.Columns[e.ColumnIndex].Name == "Edit")
            {
                int i = e.RowIndex;
                var form = new AddEditExciseForm(manuexcise[i]);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    manuexcise[i] = form.RawItem;
                    RefreshExcise();
                }
            }
            if (myvehicle.Columns[e.ColumnIndex].Name == "Delete")
            {
                int i = e.RowIndex;
                manuexcise.RemoveAt(i);
                RefreshExcise();
            }
        }

        /// <summary>
        /// Reads every product row of the current company into product objects and binds them to
        /// productname. Each numeric column is expected to be non-null, because Convert.ToDecimal
        /// and Convert.ToInt32 throw InvalidCastException on DBNull.
        /// </summary>
        private void LoadProductData()
        {
            List<product> cl = new List<product>();
            string connectionString = models.GetDBpath();
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + connectionString))
            {
                con.Open();
                string sql = "SELECT * FROM product " +
                              "WHERE companyid=@comp";
                SQLiteCommand cmd = new SQLiteCommand(sql, con);
                // CompanyID is passed as a parameter, so only this company's products are listed.
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        cl.Add(new product
                        {
                            product_name = reader["product_name"].ToString(),
                            sku = reader["sku"].ToString(),
                            description = reader["description"].ToString(),
                            cost_price = Convert.ToDecimal(reader["cost_price"]),
                            sale_price = Convert.ToDecimal(reader["sale_price"]),
                            discount = Convert.ToInt32(reader["discount"]),
                            stock = Convert.ToDecimal(reader["stock"]),
                            Unit = reader["Unit"].ToString(),
                            Categories = reader["Categories"].ToString(),
                            GST = Convert.ToDecimal(reader["GST"]),
                            cess = Convert.ToDecimal(reader["cess"]),
                            redl = Convert.ToInt32(reader["redl"]),
                            product_id = Convert.ToInt32(reader["product_id"]),
                            companyid = Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"]),
                        });
                    }
                }
            }
            // Display and value members are set before DataSource, so the binding uses them when
            // the list is attached. With a non-empty list, the first product becomes selected.
            productname.DisplayMember = "display";
            productname.ValueMember = "product_id";
            productname.DataSource = cl;
        }

        /// <summary>
        /// Rebuilds myGrid from manuitems and updates totalraw. The projection to an anonymous type
        /// limits the visible columns to these five fields.
        /// </summary>
        private void RefreshGrid()
        {
            var cleanData = manuitems.Select((p, i) => new
            {
                ProductName = p.ProductName,
                Cost = p.Cost,
                Unit = p.Unit,
                QuantityUsed = p.QuantityUsed,
                total = p.total,
            }).ToList();

            // Clearing DataSource and Columns removes the Edit and Delete columns added by the
            // previous refresh. Without this, each refresh would append another pair of button
            // columns.
            myGrid.DataSource = null;
            myGrid.Columns.Clear();
            myGrid.DataSource = cleanData;

            // Button columns are added after the bound ones, so they appear at the right. Their
            // Name values are what MyGrid_CellContentClick compares against.
            var editBtnCol = new DataGridViewButtonColumn
            {
                Name = "Edit",
                HeaderText = "Edit",
                Text = "Edit",
                UseColumnTextForButtonValue = true
            };
            myGrid.Columns.Add(editBtnCol);

            var deleteBtnCol = new DataGridViewButtonColumn
            {
                Name = "Delete",
                HeaderText = "Delete",
                Text = "Delete",
                UseColumnTextForButtonValue = true
            };
            myGrid.Columns.Add(deleteBtnCol);

            // Money columns get two-decimal N2 formatting and right alignment. The Contains check
            // skips a name that the projection does not produce.
            var numericColumns = new[] { "total", "Cost" };

            foreach (var colName in numericColumns)
            {
                if (myGrid.Columns.Contains(colName))
                {
                    myGrid.Columns[colName].DefaultCellStyle.Format = "N2";
                    myGrid.Columns[colName].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                }
            }
            // Maximum is raised before Value is set, because a NumericUpDown throws
            // ArgumentOutOfRangeException when Value exceeds Maximum. For a total of 1,250,000,
            // Maximum becomes 1,250,000 first. An empty list sums to 0.
            decimal rawTotal = cleanData.Sum(r => r.total);
            if (rawTotal > totalraw.Maximum)
                totalraw.Maximum = rawTotal;
            totalraw.Value = rawTotal;
            totalraw.Enabled = false;
        }

        /// <summary>
        /// Same Edit/Delete dispatch as the other grids, using the raw-material dialog. After
        /// either change, RefreshGrid recomputes totalraw.
        /// </summary>
        private void MyGrid_CellContentClick(object? sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;

            if (myGrid.Columns[e.ColumnIndex].Name == "Edit")
            {
                int i = e.RowIndex;
                var form = new AddEditManuItemsForm(manuitems[i]);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    manuitems[i] = form.RawItem;

                    RefreshGrid();
                }
            }
            if (myGrid.Columns[e.ColumnIndex].Name == "Delete")
            {
                int i = e.RowIndex;
                manuitems.RemoveAt(i);
                RefreshGrid();
            }
        }

        /// <summary>
        /// Appends a new raw-material line only if the dialog returns OK.
        /// </summary>
        private void Additems_Click(object? sender, EventArgs e)
        {
            var form = new AddEditManuItemsForm(null);
            if (form.ShowDialog() == DialogResult.OK)
            {
                manuitems.Add(form.RawItem);

                RefreshGrid();
            }
        }

        /// <summary>
        /// Rebuilds the excise grid the same way RefreshGrid does, showing product, quantity, unit
        /// and both rate and amount pairs.
        /// </summary>
        private void RefreshExcise()
        {
            var cleanData = manuexcise.Select((p, i) => new
            {
                ProductName = p.ProductName,
                quantity = p.quantity,
                Unit = p.Unit,
                BEDRate = p.BEDRate,
                BEDAmount = p.BEDAmount,
                NCCRRate = p.NCCRRate,
                NCCRAmount = p.NCCRAmount
            }).ToList();

            myvehicle.DataSource = null;
            myvehicle.Columns.Clear();
            myvehicle.DataSource = cleanData;

            var editBtnCol = new DataGridViewButtonColumn
            {
                Name = "Edit",
                HeaderText = "Edit",
                Text = "Edit",
                UseColumnTextForButtonValue = true
            };
            myvehicle.Columns.Add(editBtnCol);

            var deleteBtnCol = new DataGridViewButtonColumn
            {
                Name = "Delete",
                HeaderText = "Delete",
                Text = "Delete",
                UseColumnTextForButtonValue = true
            };
            myvehicle.Columns.Add(deleteBtnCol);

            var numericColumns = new[] { "BEDRate", "BEDAmount", "NCCRRate", "NCCRAmount" };

            foreach (var colName in numericColumns)
            {
                if (myvehicle.Columns.Contains(colName))
                {
                    myvehicle.Columns[colName].DefaultCellStyle.Format = "N2";
                    myvehicle.Columns[colName].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                }
            }
            // The excise total adds both amount columns. For lines with 100 + 20 and 50 + 5,
            // totalexcise becomes 175.
            decimal totalC = cleanData.Sum(r => r.BEDAmount);
            decimal totalCT = cleanData.Sum(r => r.NCCRAmount);
            totalexcise.Value = totalC + totalCT;
            totalexcise.Enabled = false;
        }

        /// <summary>
        /// Rebuilds the expense grid with only the name and amount columns, then recomputes
        /// totalexpense.
        /// </summary>
        private void RefreshExpense()
        {
            var cleanData = manuexpense.Select((p, i) => new
            {

                ExpenseName = p.ExpenseName,
                Amount = p.Amount,
            }).ToList();

            dgvProducts.DataSource = null;
            dgvProducts.Columns.Clear();
            dgvProducts.DataSource = cleanData;

            var editBtnCol = new DataGridViewButtonColumn
            {
                Name = "Edit",
                HeaderText = "Edit",
                Text = "Edit",
                UseColumnTextForButtonValue = true
            };
            dgvProducts.Columns.Add(editBtnCol);

            var deleteBtnCol = new DataGridViewButtonColumn
            {
                Name = "Delete",
                HeaderText = "Delete",
                Text = "Delete",
                UseColumnTextForButtonValue = true
            };
            dgvProducts.Columns.Add(deleteBtnCol);

            var numericColumns = new[] { "Amount" };

            foreach (var colName in numericColumns)
            {
                if (dgvProducts.Columns.Contains(colName))
                {
                    dgvProducts.Columns[colName].DefaultCellStyle.Format = "N2";
                    dgvProducts.Columns[colName].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                }
            }

            // The sum of Amount goes straight into totalexpense. An empty list gives 0.
            decimal totalC = cleanData.Sum(r => r.Amount);
            totalexpense.Value = totalC;
            totalexpense.Enabled = false;
        }

        private void Addproduct_Click(object? sender, EventArgs e)
        {
            AddEditProductForm a = new AddEditProductForm(null);
            a.ShowDialog();
        }

        /// <summary>
        /// Opens the account dialog modally. Nothing in this control reads its result.
        /// </summary>
        private void Addaccount_Click(object? sender, EventArgs e)
        {
            AddEditAccountForm a = new AddEditAccountForm();
            a.ShowDialog();
        }

        /// <summary>
        /// Builds a batch number from the date as yyyyMMdd, a dash, and a sequence number padded to
        /// three digits. The sequence is one more than the number of this company's runs already
        /// stored with that manufacture date; with two such runs it ends in -003. All runs are
        /// loaded and filtered in memory. CompanyID ?? 1 is used when no company is set.
        /// </summary>
        string GenerateBatchNumber(DateOnly manufactureDate)
        {
            var seq = "yyyyMMdd";
            string prefix = manufactureDate.ToString(seq);
            models model = new models();
            string connectionString = models.GetDBpath();
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + connectionString))
            {
                con.Open();
                var all = model.ManufactureList(CompanyID ?? 1, con);
                int sequence = all.Count(m => m.ManufactureDate == manufactureDate) + 1;
                return $"{prefix}-{sequence:D3}";
            }
        }
        /// <summary>
        /// Leaves without saving. Whatever the parent does with the callback decides what happens
        /// to the control.
        /// </summary>
        private void Close_Click(object? sender, EventArgs e)
        {
            _onSaveComplete();
        }

        /// <summary>
        /// Validates the input, computes the cost, then takes one of two paths on the same
        /// connection. In add mode it inserts the run. In edit mode it reverses the old stock
        /// effects, deletes the old child rows, and rewrites the run.
        /// </summary>
        private void BtnAdd_Click(object? sender, EventArgs e)
        {
            // Disabled first so a second click cannot start a parallel save while this one runs.
            btnAdd.Enabled = false;
            models model = new models();
            // Cost comes from the lists, not the total boxes. For raw totals of 300, expenses of
            // 50 and one excise line of 20 + 5, totalCost is 375.
            decimal totalCost = manuitems.Sum(r => r.total) + manuexpense.Sum(r => r.Amount) + manuexcise.Sum(r => r.BEDAmount + r.NCCRAmount);
            // SelectedValue is the product_id. A null value, which happens when nothing is
            // selected, converts to 0 and triggers the product prompt below.
            int productid = Convert.ToInt32(productname.SelectedValue);
            // Dates are formatted as dd/MM/yyyy and parsed back with the invariant culture. This
            // yields midnight of the chosen day before conversion.
            string manufactdate = manudate.Value.Date.ToString("dd/MM/yyyy");
            string exprydate = expirydate.Value.Date.ToString("dd/MM/yyyy");
            decimal qtyproduced = quantityproduced.Value;
            // With totalCost 375 and 150 units produced, costperunit is 2.5. The zero case is
            // guarded here, even though the check below stops a zero quantity anyway.
            decimal costperunit = qtyproduced == 0 ? 0 : totalCost / qtyproduced;
            string batch = batchno.Text;
            // Quantity is checked before product. Each stop shows a prompt and re-enables Save, so
            // the user can correct the input and retry.
            if (qtyproduced == 0)
            {
                MessageBox.Show("Kindly Enter Quantity");
                btnAdd.Enabled = true;
                return;
            }
            if (productid == 0)
            {
                MessageBox.Show("Kindly Select Product Item");
                btnAdd.Enabled = true;
                return;
            }
            // Both dates are stored as the value DateTimeConverter.ToUnixMilliseconds returns for
            // that midnight.
            long mdate = DateTimeConverter.ToUnixMilliseconds(DateTime.ParseExact(manufactdate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
            long exdate = DateTimeConverter.ToUnixMilliseconds(DateTime.ParseExact(exprydate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
            string connectionString = models.GetDBpath();
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + connectionString))
            {
                con.Open();

                // Add path. Everything inside runs under one transaction and is committed only
                // after the last excise row.
                if (Purchaseid == null)
                {
                    using (var trans = con.BeginTransaction())
                    {
                        try
                        {
                            SQLiteCommand query = new SQLiteCommand("SELECT MAX(serialnumber) FROM sales WHERE companyid = @comp", con, trans);
                            query.Parameters.AddWithValue("@comp", CompanyID);

                            object result = query.ExecuteScalar();
                            int slNoInt = 1;
                            if (result != DBNull.Value && result != null)
                                slNoInt = Convert.ToInt32(result);

                            // Inserts the manufactures header row. Its Id, read right after, is
                            // the key that every child row refers to.
                            SQLiteCommand hs = new SQLiteCommand(@"INSERT INTO  manufactures
            (CostPerUnit, ExpiryDate,ManufactureDate, ProductItemId, QuantityProduced,TotalCost, companyid, loginid,batchno
            ) 
            VALUES (@1,@2,@3,@4,@5,@6,@7,@8,@9)", con, trans);
                            hs.Parameters.AddWithValue("@1", costperunit);
                            hs.Parameters.AddWithValue("@2", exdate);
                            hs.Parameters.AddWithValue("@3", mdate);
                            hs.Parameters.AddWithValue("@4", productid);
                            hs.Parameters.AddWithValue("@5", qtyproduced);
                            hs.Parameters.AddWithValue("@6", totalCost);
                            hs.Parameters.AddWithValue("@7", CompanyID);
                            hs.Parameters.AddWithValue("@8", LoginID);
                            hs.Parameters.AddWithValue("@9", batch);

                            hs.ExecuteNonQuery();
                            // LastInsertRowId must be read before any other insert on this
                            // connection, because it changes after each insert.
                            long mid = con.LastInsertRowId;


                            // First pass over the raw materials. It deducts each consumed quantity
                            // from the referenced product's stock and inserts the
                            // manufacturingraws row. PurchaseItemId is used as the product id.
                            foreach (var item in manuitems)
                            {
                                var product = model.getProductById(item.PurchaseItemId, con, CompanyID ?? 1);
                                if (product != null)
                                {
                                    // Looks up a unit mapping for this product and unit. Without a
                                    // mapping, the quantity is deducted as entered.
                                    var map = model.getmapping(item.Unit,item.PurchaseItemId, "Product", con, CompanyID ?? 1);
                                var newqty = item.QuantityUsed;
                                    if (map != null)
                                    {
                                        // Converts only when the line's unit is the mapping's
                                        // converted unit and not its base unit. For example,
                                        // QuantityUsed 2 with ConversionFactor 1000 deducts 2000.
                                        if (map.BaseUnit != item.Unit && map.ConvertedUnit == item.Unit)
                                            newqty = item.QuantityUsed * map.ConversionFactor;
                                    }
                                    product.stock -= newqty;
                                    model.UpdateProduct(product, con, CompanyID ?? 1);
                                }

                                // Rounds to two decimals away from zero before storing, so 12.345
                                // is saved as 12.35.
                                item.total = Math.Round(item.total, 2, MidpointRounding.AwayFromZero);
                                item.Cost = Math.Round(item.Cost, 2, MidpointRounding.AwayFromZero);
                                // The list item is stamped with the new run id and the session
                                // ids, so it matches the row that is about to be inserted.
                                item.ManufactureProcessId = (int)mid;
                                item.companyid = CompanyID ?? 1;
                                item.loginid = LoginID ?? 1;
                                SQLiteCommand pi = new SQLiteCommand(@"INSERT INTO manufacturingraws
            ( Cost,ManufactureProcessId,PurchaseItemId,QuantityUsed,total,companyid,loginid
             )
            VALUES (@1, @2, @3, @4, @5, @6, @7)", con, trans);
                                pi.Parameters.AddWithValue("@1", item.Cost);
                                pi.Parameters.AddWithValue("@2", item.ManufactureProcessId);
                                pi.Parameters.AddWithValue("@3", item.PurchaseItemId);
                                pi.Parameters.AddWithValue("@4", item.QuantityUsed);
                                pi.Parameters.AddWithValue("@5", item.total);
                                pi.Parameters.AddWithValue("@6", item.companyid);
                                pi.Parameters.AddWithValue("@7", item.loginid);

                                pi.ExecuteNonQuery();

                                // Get the newly inserted ID
                                item.Id = (int)con.LastInsertRowId;
                            }
                            // Second pass, which runs after the first because it needs each
                            // item.Id as spitem_id. It writes one Manufacture batchstocks row per
                            // raw material, with the quantity converted by the same rule, today's
                            // date for both dates, and "-" for batch and slot.
                            for (int i = 0; i < manuitems.Count; i++)
                            {
                                var item = manuitems[i];
                             var map = model.getmapping(item.Unit, item.PurchaseItemId, "Product", con, CompanyID ?? 1);
                                var newqty = item.QuantityUsed;
                                if (map != null)
                                {
                                    if (map.BaseUnit != item.Unit && map.ConvertedUnit == item.Unit)
                                        newqty = item.QuantityUsed * map.ConversionFactor;
                                }
                                
                                SQLiteCommand rawins = new SQLiteCommand(@"INSERT INTO batchstocks 
                (product_id, spitem_id, trans_id, quantity, mfgdate, expirydate, batchno, slotno, companyid, loginid, transtype)
                VALUES (@1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11)", con, trans);
                                rawins.Parameters.AddWithValue("@1", item.PurchaseItemId);
                                rawins.Parameters.AddWithValue("@2", item.Id);
                                rawins.Parameters.AddWithValue("@3", (int)mid);
                                rawins.Parameters.AddWithValue("@4", newqty);
                                rawins.Parameters.AddWithValue("@5", DateTimeConverter.ToUnixMilliseconds(DateTime.Today));
                                rawins.Parameters.AddWithValue("@6", DateTimeConverter.ToUnixMilliseconds(DateTime.Today));
                                rawins.Parameters.AddWithValue("@7", "-");
                                rawins.Parameters.AddWithValue("@8", "-");
                                rawins.Parameters.AddWithValue("@9", CompanyID ?? 1);
                                rawins.Parameters.AddWithValue("@10", LoginID ?? 1);
                                rawins.Parameters.AddWithValue("@11", "Manufacture");

                                rawins.ExecuteNonQuery();
                            }
                            // The produced product's stock grows by the produced quantity, and its
                            // cost price becomes this run's cost per unit. Producing 150 at 2.5
                            // onto a stock of 40 gives 190 at 2.5.
                            var productitem = model.ProductList(con, CompanyID ?? 1).FirstOrDefault(p => p.product_id == productid && p.companyid == (CompanyID ?? 1));
                            if (productitem != null)
                            {
                                productitem.stock += qtyproduced;
                                productitem.cost_price = costperunit;
                                model.UpdateProduct(productitem, con, CompanyID ?? 1);
                            }
                            // Records the produced quantity as a Produced batchstocks row carrying
                            // the run's batch number and dates. spitem_id is 0 because no
                            // raw-material row belongs to it.
                            SQLiteCommand pitem = new SQLiteCommand(@"INSERT INTO batchstocks 
                (product_id, spitem_id, trans_id, quantity, mfgdate, expirydate, batchno, slotno, companyid, loginid, transtype)
                VALUES (@1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11)", con, trans);
                            pitem.Parameters.AddWithValue("@1", productid);
                            pitem.Parameters.AddWithValue("@2", 0);
                            pitem.Parameters.AddWithValue("@3", (int)mid);
                            pitem.Parameters.AddWithValue("@4", qtyproduced);
                            pitem.Parameters.AddWithValue("@5", mdate);
                            pitem.Parameters.AddWithValue("@6", exdate);
                            pitem.Parameters.AddWithValue("@7", batch);
                            pitem.Parameters.AddWithValue("@8", "-");
                            pitem.Parameters.AddWithValue("@9", CompanyID ?? 1);
                            pitem.Parameters.AddWithValue("@10", LoginID ?? 1);
                            pitem.Parameters.AddWithValue("@11", "Produced");
                            pitem.ExecuteNonQuery();

                            // One manufacturingexpenses row per expense line, keyed by the new run
                            // id.
                            foreach (var item in manuexpense)
                            {
                                SQLiteCommand ex = new SQLiteCommand(@"Insert into manufacturingexpenses (ManufactureProcessId,ExpenseAccount,Amount,companyid,loginid) values(@1,@2,@3,@4,@5)

", con, trans);
                                ex.Parameters.AddWithValue("@1", (int)mid);
                                ex.Parameters.AddWithValue("@2", item.ExpenseAccount);
                                ex.Parameters.AddWithValue("@3", item.Amount);
                                ex.Parameters.AddWithValue("@4", CompanyID ?? 1);
                                ex.Parameters.AddWithValue("@5", LoginID ?? 1);
                                ex.ExecuteNonQuery();
                            }

                            // One manufacturingcentralexcises row per excise line, keyed by the
                            // new run id.
                            foreach (var item in manuexcise)
                            {
                                SQLiteCommand ex = new SQLiteCommand(@"Insert into manufacturingcentralexcises (ManufactureProcessId,product_id,quantity,Unit,BEDRate,BEDAmount,NCCRRate,NCCRAmount,companyid,loginid) values(@1,@2,@3,@4,@5,@6,@7,@8,@9,@10)", con, trans);
                                ex.Parameters.AddWithValue("@1", (int)mid);
                                ex.Parameters.AddWithValue("@2", item.product_id);
                                ex.Parameters.AddWithValue("@3", item.quantity);
                                ex.Parameters.AddWithValue("@4", item.Unit);
                                ex.Parameters.AddWithValue("@5", item.BEDRate);
                                ex.Parameters.AddWithValue("@6", item.BEDAmount);
                                ex.Parameters.AddWithValue("@7", item.NCCRRate);
                                ex.Parameters.AddWithValue("@8", item.NCCRAmount);
                                ex.Parameters.AddWithValue("@9", CompanyID ?? 1);
                                ex.Parameters.AddWithValue("@10", LoginID ?? 1);
                                ex.ExecuteNonQuery();
                            }

                            // Commit comes before the message and the callback, so the parent
                            // refreshes only after the data is stored. Save stays disabled after
                            // success.
                            trans.Commit();
                            MessageBox.Show("Manufacture added successfully.");
                            _onSaveComplete(); // Refresh parent grid

                        }
                        catch (Exception ex)
                        {
                            // Logs the error and shows its message, then attempts a rollback. A
                            // rollback failure is only logged. Save is re-enabled so the user can
                            // retry.
                            Logger.Error("Error in SaveInvoice. Attempting rollback.", ex);
                            MessageBox.Show("Error occurred: " + ex.Message);
                            try
                            {
                                trans.Rollback();
                            }
                            catch (Exception rollEx)
                            {
                                Logger.Error("Rollback failed!", rollEx);
                            }
                            btnAdd.Enabled = true;
                        }
                    }
                }
                else
                {
                    // Edit path. The original run and all its child rows are loaded first, because
                    // the stock reversal below needs the old quantities and units. The code
                    // assumes the run still exists: a missing run makes originalManupro null, and
                    // the next line would throw.
                    var originalManupro = model.ManufactureList(CompanyID ?? 1, con).FirstOrDefault(p => p.Id == Purchaseid && p.companyid == CompanyID);
                    var originalitems = model.ManufactureItemsList(CompanyID ?? 1, con)
                                            .Where(p => p.ManufactureProcessId == originalManupro.Id && p.companyid == CompanyID)
                                            .ToList();
                    var originalexpense = model.ManufactureExpenseList(CompanyID ?? 1, con)
                                        .Where(p => p.ManufactureProcessId == originalManupro.Id && p.companyid == CompanyID)
                                        .ToList();
                    // originalbatchproduced collects the Manufacture-type rows and originalbatch
                    // the first Produced-type row. Both are used only to decide whether the
                    // matching deletes run.
                    var originalbatchproduced = model.BatchstockList(CompanyID ?? 1, con)
                                            .Where(p => p.trans_id == originalManupro.Id && p.transtype == "Manufacture" && p.companyid == CompanyID)
                                            .ToList();
                    var originalbatch = model.BatchstockList(CompanyID ?? 1, con)
                    .Where(p => p.trans_id == originalManupro.Id && p.transtype == "Produced" && p.companyid == CompanyID)
                    .FirstOrDefault();
                    var originalecise = model.ManufactureCExciseList(CompanyID ?? 1, con)
                                        .Where(p => p.ManufactureProcessId == originalManupro.Id && p.companyid == CompanyID)
                                        .ToList();
                    // The transaction starts here. The stock reversal and the deletes below run
                    // before the using block that commits or rolls it back.
                    var trans = con.BeginTransaction();
                    // Removes the original produced quantity from the originally produced product
                    // and zeroes its cost price. The new run's effect is applied later. For a
                    // stock of 250 after an original run of 100, stock drops to 150, and saving
                    // 120 brings it to 270.
                    var productitem = model.ProductList(con, CompanyID ?? 1).FirstOrDefault(p => p.product_id == originalManupro.ProductItemId  && p.companyid == CompanyID);
                    if (productitem != null)
                    {
                        productitem.stock -= originalManupro.QuantityProduced;
                        productitem.cost_price = 0;
                        model.UpdateProduct(productitem, con, CompanyID ?? 1);
                    }


                    // Returns each original raw quantity to stock. It uses the stored unit and the
                    // same conversion rule as the original deduction, so the two cancel out.
                    foreach (var item in originalitems)
                    {
                        var product = model.getProductById(item.PurchaseItemId, con, CompanyID ?? 1);
                        if (product != null)
                        {
                            var map = model.getmapping(item.Unit, item.PurchaseItemId, "Product", con, CompanyID ?? 1);
                            var newqty = item.QuantityUsed;
                            if (map != null)
                            {
                                if (map.BaseUnit != item.Unit && map.ConvertedUnit == item.Unit)
                                    newqty = item.QuantityUsed * map.ConversionFactor;
                            }
                            product.stock += newqty;
                            model.UpdateProduct(product, con, CompanyID ?? 1);
                        }
                    }

                        // Raw-material rows are deleted unconditionally. Excise, batch and expense
                        // rows are deleted only when originals were found.
                        SQLiteCommand pi = new SQLiteCommand("DELETE FROM manufacturingraws WHERE ManufactureProcessId =@purid and companyid=@comp", con);
                        pi.Parameters.AddWithValue("@purid", Purchaseid);
                        pi.Parameters.AddWithValue("@comp", CompanyID);
                        pi.ExecuteNonQuery();

                    if (originalecise.Count > 0)
                    {
                        SQLiteCommand pies = new SQLiteCommand("DELETE FROM manufacturingcentralexcises WHERE ManufactureProcessId =@purid and companyid=@comp", con);
                        pies.Parameters.AddWithValue("@purid", Purchaseid);
                        pies.Parameters.AddWithValue("@comp", CompanyID);
                        pies.ExecuteNonQuery();

                    }
                    if (originalbatch != null)
                    {
                        SQLiteCommand bbat = new SQLiteCommand("Delete from batchstocks where trans_id=@purid and transtype=@type and companyid=@comp", con);
                        bbat.Parameters.AddWithValue("@purid", Purchaseid);
                        bbat.Parameters.AddWithValue("@type", "Produced");
                        bbat.Parameters.AddWithValue("@comp", CompanyID);
                        bbat.ExecuteNonQuery();
                    }
                    if (originalbatchproduced.Count > 0)
                    {
                        SQLiteCommand bate = new SQLiteCommand("Delete from batchstocks where trans_id=@purid and transtype=@type and companyid=@comp", con);
                        bate.Parameters.AddWithValue("@purid", Purchaseid);
                        bate.Parameters.AddWithValue("@type", "Manufacture");
                        bate.Parameters.AddWithValue("@comp", CompanyID);
                        bate.ExecuteNonQuery();
                    }
                    if (originalexpense.Count > 0)
                    {
                        SQLiteCommand ex = new SQLiteCommand("Delete from manufacturingexpenses where ManufactureProcessId =@purid and companyid=@comp ", con);
                        ex.Parameters.AddWithValue("@purid", Purchaseid);
                        ex.Parameters.AddWithValue("@comp", CompanyID);
                        ex.ExecuteNonQuery();

                    }
                  


                    // The using block disposes the transaction when the commit or rollback below
                    // is done.
                    using (trans)
                    {
                        try
                        {
                            // Rewrites the header in place, so the run keeps its Id. companyid and
                            // loginid are not changed.
                            SQLiteCommand cmd = new SQLiteCommand(@"Update  manufactures 
             set CostPerUnit=@1 ,ExpiryDate=@2,ManufactureDate=@3,ProductItemId=@4,QuantityProduced=@5,TotalCost=@6,
             batchno=@7
            where Id=@8", con, trans);
                            cmd.Parameters.AddWithValue("@1", costperunit);
                            cmd.Parameters.AddWithValue("@2", exdate);
                            cmd.Parameters.AddWithValue("@3", mdate);
                            cmd.Parameters.AddWithValue("@4", productid);
                            cmd.Parameters.AddWithValue("@5", qtyproduced);
                            cmd.Parameters.AddWithValue("@6", totalCost);
                            cmd.Parameters.AddWithValue("@7", batch);
                            cmd.Parameters.AddWithValue("@8", Purchaseid);
                            cmd.ExecuteNonQuery();


                            // Reinserts the raw rows from the edited list and deducts stock again.
                            // item.Id is replaced by the new row id, overwriting the old id copied
                            // in LoadPurchaseData.
                            foreach (var item in manuitems)
                            {
                                var product = model.getProductById(item.PurchaseItemId, con, CompanyID ?? 1);
                                if (product != null)
                                {
                                    var map = model.getmapping(item.Unit, item.PurchaseItemId, "Product", con, CompanyID ?? 1);
                                var newqty = item.QuantityUsed;
                                    if (map != null)
                                    {
                                        if (map.BaseUnit != item.Unit && map.ConvertedUnit == item.Unit)
                                            newqty = item.QuantityUsed * map.ConversionFactor;
                                    }
                                    product.stock -= newqty;
                                    model.UpdateProduct(product, con, CompanyID ?? 1);
                                }

                                item.total = Math.Round(item.total, 2, MidpointRounding.AwayFromZero);
                                item.Cost = Math.Round(item.Cost, 2, MidpointRounding.AwayFromZero);
                                // The cast is safe here because this branch runs only when
                                // Purchaseid is not null.
                                item.ManufactureProcessId = (int)Purchaseid;
                                item.companyid = CompanyID ?? 1;
                                item.loginid = LoginID ?? 1;
                                SQLiteCommand rawins = new SQLiteCommand(@"INSERT INTO manufacturingraws
            ( Cost,ManufactureProcessId,PurchaseItemId,QuantityUsed,total,companyid,loginid
             )
            VALUES (@1, @2, @3, @4, @5, @6, @7)", con, trans);
                                rawins.Parameters.AddWithValue("@1", item.Cost);
                                rawins.Parameters.AddWithValue("@2", item.ManufactureProcessId);
                                rawins.Parameters.AddWithValue("@3", item.PurchaseItemId);
                                rawins.Parameters.AddWithValue("@4", item.QuantityUsed);
                                rawins.Parameters.AddWithValue("@5", item.total);
                                rawins.Parameters.AddWithValue("@6", item.companyid);
                                rawins.Parameters.AddWithValue("@7", item.loginid);

                                rawins.ExecuteNonQuery();

                                // Get the newly inserted ID
                                item.Id = (int)con.LastInsertRowId;
                            }

                            // Same Manufacture batchstocks rows as the add path, keyed by the
                            // existing run id and the fresh raw-row ids.
                            for (int i = 0; i < manuitems.Count; i++)
                            {
                                var item = manuitems[i];
                                var map = model.getmapping(item.Unit, item.PurchaseItemId, "Product", con, CompanyID ?? 1);
                                var newqty = item.QuantityUsed;
                                if (map != null)
                                {
                                    if (map.BaseUnit != item.Unit && map.ConvertedUnit == item.Unit)
                                        newqty = item.QuantityUsed * map.ConversionFactor;
                                }
                                SQLiteCommand cin = new SQLiteCommand(@"INSERT INTO batchstocks 
                (product_id, spitem_id, trans_id, quantity, mfgdate, expirydate, batchno, slotno, companyid, loginid, transtype)
                VALUES (@1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11)", con, trans);
                                cin.Parameters.AddWithValue("@1", item.PurchaseItemId);
                                cin.Parameters.AddWithValue("@2", item.Id);
                                cin.Parameters.AddWithValue("@3", item.ManufactureProcessId);
                                cin.Parameters.AddWithValue("@4", newqty);
                                cin.Parameters.AddWithValue("@5", DateTimeConverter.ToUnixMilliseconds(DateTime.Today));
                                cin.Parameters.AddWithValue("@6", DateTimeConverter.ToUnixMilliseconds(DateTime.Today));
                                cin.Parameters.AddWithValue("@7", "-");
                                cin.Parameters.AddWithValue("@8", "-");
                                cin.Parameters.AddWithValue("@9", CompanyID ?? 1);
                                cin.Parameters.AddWithValue("@10", LoginID ?? 1);
                                cin.Parameters.AddWithValue("@11", "Manufacture");

                                cin.ExecuteNonQuery();
                            }
                            // Adds the new produced quantity to the currently selected product,
                            // which may differ from the original one, and sets its cost price.
                            var productitemm = model.ProductList(con, CompanyID ?? 1).FirstOrDefault(p => p.product_id == productid && p.companyid == (CompanyID ?? 1));
                            if (productitemm != null)
                            {
                                productitemm.stock += qtyproduced;
                                productitemm.cost_price = costperunit;
                                model.UpdateProduct(productitemm, con, CompanyID ?? 1);
                            }
                            // Writes a new Produced row in place of the deleted one, with the
                            // edited batch number and dates.
                            SQLiteCommand pitem = new SQLiteCommand(@"INSERT INTO batchstocks 
                (product_id, spitem_id, trans_id, quantity, mfgdate, expirydate, batchno, slotno, companyid, loginid, transtype)
                VALUES (@1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11)", con, trans);
                            pitem.Parameters.AddWithValue("@1", productid);
                            pitem.Parameters.AddWithValue("@2", 0);
                            pitem.Parameters.AddWithValue("@3", (int)Purchaseid);
                            pitem.Parameters.AddWithValue("@4", qtyproduced);
                            pitem.Parameters.AddWithValue("@5", mdate);
                            pitem.Parameters.AddWithValue("@6", exdate);
                            pitem.Parameters.AddWithValue("@7", batch);
                            pitem.Parameters.AddWithValue("@8", "-");
                            pitem.Parameters.AddWithValue("@9", CompanyID ?? 1);
                            pitem.Parameters.AddWithValue("@10", LoginID ?? 1);
                            pitem.Parameters.AddWithValue("@11", "Produced");
                            pitem.ExecuteNonQuery();
                            // Expenses are reinserted in full from the edited list under the
                            // existing run id.
                            foreach (var ex in manuexpense)
                            {
                                SQLiteCommand ine = new SQLiteCommand("Insert into manufacturingexpenses (ManufactureProcessId,ExpenseAccount,Amount,companyid,loginid) values(@1,@2,@3,@4,@5)\r\n\r\n", con, trans);
                                ine.Parameters.AddWithValue("@1", Purchaseid);
                                ine.Parameters.AddWithValue("@2", ex.ExpenseAccount);
                                ine.Parameters.AddWithValue("@3", ex.Amount);
                                ine.Parameters.AddWithValue("@4", CompanyID ?? 1);
                                ine.Parameters.AddWithValue("@5", LoginID ?? 1);
                                ine.ExecuteNonQuery();
                            }
                            // Excise lines are reinserted in full from the edited list under the
                            // existing run id.
                            foreach (var ex in manuexcise)
                            {
                                SQLiteCommand eit = new SQLiteCommand("Insert into manufacturingcentralexcises (ManufactureProcessId,product_id,quantity,Unit,BEDRate,BEDAmount,NCCRRate,NCCRAmount,companyid,loginid) values(@1,@2,@3,@4,@5,@6,@7,@8,@9,@10)", con);
                                eit.Parameters.AddWithValue("@1", Purchaseid);
                                eit.Parameters.AddWithValue("@2", ex.product_id);
                                eit.Parameters.AddWithValue("@3", ex.quantity);
                                eit.Parameters.AddWithValue("@4", ex.Unit);
                                eit.Parameters.AddWithValue("@5", ex.BEDRate);
                                eit.Parameters.AddWithValue("@6", ex.BEDAmount);
                                eit.Parameters.AddWithValue("@7", ex.NCCRRate);
                                eit.Parameters.AddWithValue("@8", ex.NCCRAmount);
                                eit.Parameters.AddWithValue("@9", CompanyID ?? 1);
                                eit.Parameters.AddWithValue("@10", LoginID ?? 1);
                                eit.ExecuteNonQuery();
                            }

                            // Commit, then confirm, then notify the parent. Save stays disabled
                            // after success, as in the add path.
                            trans.Commit();
                            MessageBox.Show("Manufacture Process Updated successfully.");
                            _onSaveComplete(); // Refresh parent grid
                        }
                        catch (Exception ex)
                        {
                            // Rollback changes if error occurs
                            Logger.Error("Error in SaveInvoice. Attempting rollback.", ex);
                            MessageBox.Show("Error occurred: " + ex.Message);
                            try
                            {
                                trans.Rollback();
                            }
                            catch (Exception rollEx)
                            {
                                Logger.Error("Rollback failed!", rollEx);
                            }
                            btnAdd.Enabled = true;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Copies an existing run into the three lists and the form fields. The local CompanyID
        /// shadows the field and is read directly from SessionData. Each list is loaded for the
        /// whole company and filtered by run id in memory.
        /// </summary>
        private void LoadPurchaseData(int? purchaseId)
        {
            models model = new models();
            int CompanyID = SessionData.SelectedCompanyId;


            string connectionString = models.GetDBpath();
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + connectionString))
            {
                con.Open();

                // Null when no run with this id exists. The date conversion below would then
                // throw, so a valid id is a precondition.
                var manupro = model.ManufactureList(CompanyID, con).Where(p => p.Id == purchaseId).FirstOrDefault();
                var manuitem = model.ManufactureItemsList(CompanyID, con)
                    .Where(p => p.ManufactureProcessId == purchaseId)
                    .ToList();
                var manuexpen = model.ManufactureExpenseList(CompanyID, con)
                    .Where(p => p.ManufactureProcessId == purchaseId)
                    .ToList();
                var manuexcis = model.ManufactureCExciseList(CompanyID, con)
                    .Where(p => p.ManufactureProcessId == purchaseId)
                    .ToList();

                // Display names are looked up row by row. Getproductname and GetExpensename each
                // open their own connection per call.
                foreach (var items in manuitem)
                {
                    manuitems.Add(new ManufacturingRawMaterial
                    {
                        ManufactureProcessId = items.ManufactureProcessId,
                        ProductName = Getproductname(items.PurchaseItemId),
                        PurchaseItemId = items.PurchaseItemId,
                        companyid = items.companyid,
                        QuantityUsed = items.QuantityUsed,
                        total = items.total,
                        Cost = items.Cost,
                        Unit = items.Unit,
                        Id = items.Id,
                        loginid = items.loginid
                    });
                }
                foreach (var items in manuexpen)
                {
                    manuexpense.Add(new ManufacturingExpense
                    {
                        Amount = items.Amount,
                        ExpenseName = GetExpensename(items.ExpenseAccount),
                        ManufactureProcessId = items.ManufactureProcessId,
                        Id = items.Id,
                        ExpenseAccount = items.ExpenseAccount,
                        companyid = items.companyid,
                        loginid = items.loginid,
                    });
                }
                foreach (var items in manuexcis)
                {
                    manuexcise.Add(new ManufacturingCentralExcise
                    {
                        ManufactureProcessId = items.ManufactureProcessId,
                        ProductName = Getproductname(items.product_id),
                        product_id = items.product_id,
                        Id = items.Id,
                        BEDRate = items.BEDRate,
                        BEDAmount = items.BEDAmount,
                        NCCRRate = items.NCCRRate,
                        NCCRAmount = items.NCCRAmount,
                        quantity = items.quantity,
                        Unit = items.Unit,
                        companyid = items.companyid,
                        loginid = items.loginid,
                    });
                }

                // Convert DateOnly to DateTime (needed for DateTimePicker)
                DateTime manuDate = manupro.ManufactureDate.ToDateTime(TimeOnly.MinValue);
                // ToDateTime(TimeOnly.MinValue) gives midnight of the stored date, which the
                // picker accepts as its Value.
                manudate.Value = manuDate;

                DateTime expDate = manupro.ExpiryDate.ToDateTime(TimeOnly.MinValue);
                expirydate.Value = expDate;


                // Stored cost values are shown as saved and stay that way until Calculate Cost is
                // pressed.
                Costperunit.Value = manupro.CostPerUnit;
                totalcost.Value = manupro.TotalCost;
                // Works because LoadProductData has already bound the combo with product_id as its
                // ValueMember.
                this.productname.SelectedValue = manupro.ProductItemId;
                this.quantityproduced.Value = manupro.QuantityProduced;
                this.batchno.Text=manupro.batchno;
            }
        }

        /// <summary>
        /// Adds the three read-only totals, which reflect the lists as of the last refresh. Raw
        /// 300, expense 50 and excise 25 give 375; with 150 produced, Costperunit shows 2.50.
        /// </summary>
        private void calculatecost()
        {
            decimal totalProduced = quantityproduced.Value;
            decimal totalE = totalexpense.Value;
             decimal totalR = totalraw.Value;
             decimal totalX = totalexcise.Value;
            decimal total = totalE + totalX + totalR;
            // Maximum is raised before Value is set to avoid an out-of-range exception on large
            // totals.
            if (total > totalcost.Maximum)
                totalcost.Maximum = total;
            totalcost.Value = total;
            // A zero quantity would divide by zero, so the cost per unit is shown as 0 instead.
            if (totalProduced > 0)
            {
                decimal perunit = total / totalProduced;
                Costperunit.Value = perunit;
            }
            else
            {
                Costperunit.Value = 0;
            }
        }


        /// <summary>
        /// Returns the product_name of the product with this id for the current company. The
        /// product must exist, because the name is read from the lookup result directly.
        /// </summary>
        private string Getproductname(int productid)
        {
            models model = new models();
            string connectionString = models.GetDBpath();
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + connectionString))
            {
                con.Open();
                string name = model.getProductById(productid, con, CompanyID ?? 1).product_name;
                return name;
            }
        }

        /// <summary>
        /// The argument is an expense account id, despite the parameter name. The account is looked
        /// up for the session's company, and it must exist for account_name to be read.
        /// </summary>
        private string GetExpensename(int productid)
        {
            models model = new models();
            string connectionString = models.GetDBpath();
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + connectionString))
            {
                con.Open();
                string name = model.getAccountByIdAndCompany(productid, con, SessionData.SelectedCompanyId).account_name;
                return name;
            }
        }

        /// <summary>
        /// Releases the components container before the base UserControl disposes its child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the components container and sets font-based auto scaling. All visible controls
        /// are added later by InitializeUI.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
