-- Velnerio database schema: the first start creates the database from it when the file is missing.
-- Dates are stored as Unix milliseconds (INTEGER); amounts as NUMERIC.

CREATE TABLE IF NOT EXISTS account_details (
    detail_id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER DEFAULT 0,
    account_type TEXT,
    address TEXT,
    adhaar_no TEXT,
    City TEXT,
    company_name TEXT,
    companyid INTEGER DEFAULT 0,
    email TEXT,
    gst_no TEXT,
    loginid INTEGER DEFAULT 0,
    panno TEXT,
    phone_no TEXT,
    Pincode TEXT,
    State TEXT,
    StateCode TEXT
);

CREATE TABLE IF NOT EXISTS account_type (
    accounttype_id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_group TEXT
);

CREATE TABLE IF NOT EXISTS audit_logs (
    log_id INTEGER PRIMARY KEY AUTOINCREMENT,
    action TEXT,
    timestamp INTEGER,
    user_id TEXT
);

CREATE TABLE IF NOT EXISTS bankstatements (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Balance NUMERIC DEFAULT 0,
    bankaccount_id INTEGER DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    Credit NUMERIC DEFAULT 0,
    Date INTEGER,
    Debit NUMERIC DEFAULT 0,
    Description TEXT,
    loginid INTEGER DEFAULT 0,
    PostDate INTEGER,
    realtedaccount_id INTEGER DEFAULT 0,
    recon INTEGER DEFAULT 0,
    Reconciled INTEGER DEFAULT 0,
    Referencenumber TEXT
);

CREATE TABLE IF NOT EXISTS batchstocks (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    batchno TEXT,
    companyid INTEGER DEFAULT 0,
    expirydate INTEGER,
    loginid INTEGER DEFAULT 0,
    mfgdate INTEGER,
    product_id INTEGER DEFAULT 0,
    quantity NUMERIC DEFAULT 0,
    slotno TEXT,
    spitem_id INTEGER DEFAULT 0,
    trans_id INTEGER DEFAULT 0,
    transtype TEXT
);

CREATE TABLE IF NOT EXISTS cashpartydetails (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    address TEXT,
    city TEXT,
    companyid INTEGER DEFAULT 0,
    email TEXT,
    loginid INTEGER DEFAULT 0,
    phone TEXT,
    Pincode TEXT,
    related_id INTEGER DEFAULT 0,
    state TEXT,
    stateCode TEXT,
    type TEXT
);

CREATE TABLE IF NOT EXISTS contraentries (
    contra_id INTEGER PRIMARY KEY AUTOINCREMENT,
    amount NUMERIC DEFAULT 0,
    banktranid INTEGER DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    description TEXT,
    entry_date INTEGER,
    from_account_id INTEGER DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    recon INTEGER DEFAULT 0,
    serialnumber INTEGER DEFAULT 0,
    to_account_id INTEGER DEFAULT 0
);

CREATE TABLE IF NOT EXISTS financial_accounts (
    account_id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_name TEXT,
    account_type TEXT,
    balance NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    last_updated INTEGER,
    loginid INTEGER DEFAULT 0
);

CREATE TABLE IF NOT EXISTS financial_year (
    financial_year_id INTEGER PRIMARY KEY AUTOINCREMENT,
    averagecostprice NUMERIC DEFAULT 0,
    closingstock NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    end_time INTEGER,
    Label TEXT,
    lastupdatedPL INTEGER,
    lastupdatedstock INTEGER,
    loginid INTEGER DEFAULT 0,
    profitandloss NUMERIC DEFAULT 0,
    start_date INTEGER,
    type TEXT
);

CREATE TABLE IF NOT EXISTS gst_rates (
    gst_rate_id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER DEFAULT 0,
    bill_amount NUMERIC DEFAULT 0,
    cess_amount NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    gst_amount NUMERIC DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    related_id INTEGER DEFAULT 0,
    serialnumber INTEGER DEFAULT 0,
    type TEXT,
    date INTEGER
);

CREATE TABLE IF NOT EXISTS hsn_sac (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    HSN_CD TEXT,
    HSN_Description TEXT
);

CREATE TABLE IF NOT EXISTS invoice (
    invoice_id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER DEFAULT 0,
    banktranid INTEGER DEFAULT 0,
    BillType INTEGER DEFAULT 0,
    cess_amount NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    detail TEXT,
    discount NUMERIC DEFAULT 0,
    gst_amount NUMERIC DEFAULT 0,
    Invoice_type TEXT,
    loginid INTEGER DEFAULT 0,
    mode TEXT,
    recon INTEGER DEFAULT 0,
    Reverse_charge TEXT,
    serialnumber INTEGER DEFAULT 0,
    service_date INTEGER,
    Supply_Type TEXT,
    total_amount NUMERIC DEFAULT 0
);

CREATE TABLE IF NOT EXISTS manufactures (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    batchno TEXT,
    companyid INTEGER DEFAULT 0,
    CostPerUnit NUMERIC DEFAULT 0,
    ExpiryDate INTEGER,
    loginid INTEGER DEFAULT 0,
    ManufactureDate INTEGER,
    ProductItemId INTEGER DEFAULT 0,
    QuantityProduced NUMERIC DEFAULT 0,
    TotalCost NUMERIC DEFAULT 0
);

CREATE TABLE IF NOT EXISTS manufacturingcentralexcises (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    BEDAmount NUMERIC DEFAULT 0,
    BEDRate NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    ManufactureProcessId INTEGER DEFAULT 0,
    NCCRAmount NUMERIC DEFAULT 0,
    NCCRRate NUMERIC DEFAULT 0,
    product_id INTEGER DEFAULT 0,
    quantity NUMERIC DEFAULT 0,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS manufacturingexpenses (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Amount NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    ExpenseAccount INTEGER DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    ManufactureProcessId INTEGER DEFAULT 0
);

CREATE TABLE IF NOT EXISTS manufacturingraws (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    companyid INTEGER DEFAULT 0,
    Cost NUMERIC DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    ManufactureProcessId INTEGER DEFAULT 0,
    PurchaseItemId INTEGER DEFAULT 0,
    QuantityUsed NUMERIC DEFAULT 0,
    total NUMERIC DEFAULT 0,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS ownerinformation (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    AccNo TEXT,
    Address TEXT,
    Adhaarno TEXT,
    AllowNegative TEXT,
    Bankname TEXT,
    BillType TEXT,
    City TEXT,
    CompanyName TEXT,
    email TEXT,
    GSTno TEXT,
    IFSCcode TEXT,
    OwnerName TEXT,
    PanNo TEXT,
    Phoneno TEXT,
    Pincode TEXT,
    State TEXT,
    StateCode TEXT,
    Work TEXT
);

CREATE TABLE IF NOT EXISTS payment_term (
    term_id INTEGER PRIMARY KEY AUTOINCREMENT,
    Commencement INTEGER,
    companyid INTEGER DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    status TEXT
);

CREATE TABLE IF NOT EXISTS payments (
    payment_id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER DEFAULT 0,
    amount_paid NUMERIC DEFAULT 0,
    balance NUMERIC DEFAULT 0,
    Bankname TEXT,
    banktranid INTEGER DEFAULT 0,
    Chequeno TEXT,
    chqdate INTEGER,
    companyid INTEGER DEFAULT 0,
    description TEXT,
    loginid INTEGER DEFAULT 0,
    payment_date INTEGER,
    payment_method TEXT,
    recon INTEGER DEFAULT 0,
    serialnumber INTEGER DEFAULT 0
);

CREATE TABLE IF NOT EXISTS product (
    product_id INTEGER PRIMARY KEY AUTOINCREMENT,
    Categories TEXT,
    cess NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    cost_price NUMERIC DEFAULT 0,
    description TEXT,
    discount NUMERIC DEFAULT 0,
    GST NUMERIC DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    product_name TEXT,
    redl INTEGER DEFAULT 0,
    sale_price NUMERIC DEFAULT 0,
    sku TEXT,
    stock NUMERIC DEFAULT 0,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS purchase (
    purchase_id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER DEFAULT 0,
    banktranid INTEGER DEFAULT 0,
    BillType INTEGER DEFAULT 0,
    cess_amount NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    detail TEXT,
    discount NUMERIC DEFAULT 0,
    gst_amount NUMERIC DEFAULT 0,
    invoice_no TEXT,
    Invoice_type TEXT,
    loginid INTEGER DEFAULT 0,
    mode TEXT,
    purchase_date INTEGER,
    recon INTEGER DEFAULT 0,
    Reverse_charge TEXT,
    serialnumber INTEGER DEFAULT 0,
    Supply_Type TEXT,
    total_amount NUMERIC DEFAULT 0
);

CREATE TABLE IF NOT EXISTS purchase_item (
    purchase_item_id INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC DEFAULT 0,
    cessper NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    cost_price NUMERIC DEFAULT 0,
    Detail TEXT,
    discount NUMERIC DEFAULT 0,
    discountper NUMERIC DEFAULT 0,
    GSTamount NUMERIC DEFAULT 0,
    GSTper NUMERIC DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    Netamount NUMERIC DEFAULT 0,
    product_id INTEGER DEFAULT 0,
    purchase_id INTEGER DEFAULT 0,
    quantity NUMERIC DEFAULT 0,
    TotalPrice NUMERIC DEFAULT 0,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS purchaseorder (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER DEFAULT 0,
    Amount NUMERIC DEFAULT 0,
    BillType INTEGER DEFAULT 0,
    cessamount NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    discount NUMERIC DEFAULT 0,
    gst_amount NUMERIC DEFAULT 0,
    Invoiceno TEXT,
    loginid INTEGER DEFAULT 0,
    Notes TEXT,
    OrderDate INTEGER,
    OrderNumber TEXT,
    Status TEXT
);

CREATE TABLE IF NOT EXISTS purchaseorderitems (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC DEFAULT 0,
    cessper NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    cost_price NUMERIC DEFAULT 0,
    Detail TEXT,
    discount NUMERIC DEFAULT 0,
    discountper NUMERIC DEFAULT 0,
    GSTamount NUMERIC DEFAULT 0,
    GSTper NUMERIC DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    Netamount NUMERIC DEFAULT 0,
    product_id INTEGER DEFAULT 0,
    PurchaseOrderId INTEGER DEFAULT 0,
    quantity NUMERIC DEFAULT 0,
    TotalPrice NUMERIC DEFAULT 0,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS purchasereturnitems (
    purchase_item_Rid INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC DEFAULT 0,
    cessper NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    cost_price NUMERIC DEFAULT 0,
    Detail TEXT,
    discount NUMERIC DEFAULT 0,
    discountper NUMERIC DEFAULT 0,
    GSTamount NUMERIC DEFAULT 0,
    GSTper NUMERIC DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    Netamount NUMERIC DEFAULT 0,
    product_id INTEGER DEFAULT 0,
    purchase_Rid INTEGER DEFAULT 0,
    quantity NUMERIC DEFAULT 0,
    TotalPrice NUMERIC DEFAULT 0,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS purchasereturns (
    purchase_Rid INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER DEFAULT 0,
    amount NUMERIC DEFAULT 0,
    banktranid INTEGER DEFAULT 0,
    BillType INTEGER DEFAULT 0,
    cess_amount NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    Date INTEGER,
    discount NUMERIC DEFAULT 0,
    gst_amount NUMERIC DEFAULT 0,
    Invoice_type TEXT,
    loginid INTEGER DEFAULT 0,
    OriinvoiceID TEXT,
    reason TEXT,
    recon INTEGER DEFAULT 0,
    Reverse_charge TEXT,
    serialnumber INTEGER DEFAULT 0,
    Supply_Type TEXT
);

CREATE TABLE IF NOT EXISTS receipts (
    receipts_id INTEGER PRIMARY KEY AUTOINCREMENT,
    accountname TEXT,
    amount_paid NUMERIC DEFAULT 0,
    balance NUMERIC DEFAULT 0,
    Bankname TEXT,
    banktranid INTEGER DEFAULT 0,
    Chequeno TEXT,
    chqdate INTEGER,
    companyid INTEGER DEFAULT 0,
    date INTEGER,
    description TEXT,
    loginid INTEGER DEFAULT 0,
    payment_mode TEXT,
    recon INTEGER DEFAULT 0,
    serialnumber INTEGER DEFAULT 0
);

CREATE TABLE IF NOT EXISTS sac_hsn (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    SAC_CD TEXT,
    SAC_Description TEXT
);

CREATE TABLE IF NOT EXISTS sales (
    sale_id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER DEFAULT 0,
    banktranid INTEGER DEFAULT 0,
    BillType INTEGER DEFAULT 0,
    cess_amount NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    detail TEXT,
    discount NUMERIC DEFAULT 0,
    gst_amount NUMERIC DEFAULT 0,
    Invoice_type TEXT,
    loginid INTEGER DEFAULT 0,
    mode TEXT,
    recon INTEGER DEFAULT 0,
    Reverse_charge TEXT,
    sale_date INTEGER,
    serialnumber INTEGER DEFAULT 0,
    Supply_Type TEXT,
    total_amount NUMERIC DEFAULT 0
);

CREATE TABLE IF NOT EXISTS sales_item (
    sales_item_id INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC DEFAULT 0,
    cessper NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    Detail TEXT,
    discount NUMERIC DEFAULT 0,
    discountper NUMERIC DEFAULT 0,
    GSTamount NUMERIC DEFAULT 0,
    GSTper NUMERIC DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    Netamount NUMERIC DEFAULT 0,
    product_id INTEGER DEFAULT 0,
    quantity NUMERIC DEFAULT 0,
    sale_id INTEGER DEFAULT 0,
    sale_price NUMERIC DEFAULT 0,
    subtotal NUMERIC DEFAULT 0,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS salesorder (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER DEFAULT 0,
    Amount NUMERIC DEFAULT 0,
    BillType INTEGER DEFAULT 0,
    cessamount NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    discount NUMERIC DEFAULT 0,
    gst_amount NUMERIC DEFAULT 0,
    Invoiceno TEXT,
    loginid INTEGER DEFAULT 0,
    Notes TEXT,
    OrderDate INTEGER,
    OrderNumber TEXT,
    Status TEXT
);

CREATE TABLE IF NOT EXISTS salesorderitems (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC DEFAULT 0,
    cessper NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    Detail TEXT,
    discount NUMERIC DEFAULT 0,
    discountper NUMERIC DEFAULT 0,
    GSTamount NUMERIC DEFAULT 0,
    GSTper NUMERIC DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    Netamount NUMERIC DEFAULT 0,
    product_id INTEGER DEFAULT 0,
    quantity NUMERIC DEFAULT 0,
    sale_price NUMERIC DEFAULT 0,
    SalesOrderId INTEGER DEFAULT 0,
    subtotal NUMERIC DEFAULT 0,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS salesreturnitems (
    sales_item_Rid INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC DEFAULT 0,
    cessper NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    Detail TEXT,
    discount NUMERIC DEFAULT 0,
    discountper NUMERIC DEFAULT 0,
    GSTamount NUMERIC DEFAULT 0,
    GSTper NUMERIC DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    Netamount NUMERIC DEFAULT 0,
    product_id INTEGER DEFAULT 0,
    quantity NUMERIC DEFAULT 0,
    sale_price NUMERIC DEFAULT 0,
    sales_Rid INTEGER DEFAULT 0,
    subtotal NUMERIC DEFAULT 0,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS salesreturns (
    sales_Rid INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER DEFAULT 0,
    amount NUMERIC DEFAULT 0,
    banktranid INTEGER DEFAULT 0,
    BillType INTEGER DEFAULT 0,
    cess_amount NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    Date INTEGER,
    discount NUMERIC DEFAULT 0,
    gst_amount NUMERIC DEFAULT 0,
    Invoice_type TEXT,
    loginid INTEGER DEFAULT 0,
    OriinvoiceID TEXT,
    reason TEXT,
    recon INTEGER DEFAULT 0,
    Reverse_charge TEXT,
    serialnumber INTEGER DEFAULT 0,
    Supply_Type TEXT
);

CREATE TABLE IF NOT EXISTS serviceitems (
    serviceitms_id INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC DEFAULT 0,
    cessper NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    Detail TEXT,
    discount NUMERIC DEFAULT 0,
    discountper NUMERIC DEFAULT 0,
    GSTamount NUMERIC DEFAULT 0,
    GSTper NUMERIC DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    Netamount NUMERIC DEFAULT 0,
    quantity NUMERIC DEFAULT 0,
    sale_id INTEGER DEFAULT 0,
    sale_price NUMERIC DEFAULT 0,
    subtotal NUMERIC DEFAULT 0,
    supplier_id INTEGER DEFAULT 0,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS serviceorderitems (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC DEFAULT 0,
    cessper NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    Detail TEXT,
    discount NUMERIC DEFAULT 0,
    discountper NUMERIC DEFAULT 0,
    GSTamount NUMERIC DEFAULT 0,
    GSTper NUMERIC DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    Netamount NUMERIC DEFAULT 0,
    quantity NUMERIC DEFAULT 0,
    sale_price NUMERIC DEFAULT 0,
    ServiceOrderId INTEGER DEFAULT 0,
    subtotal NUMERIC DEFAULT 0,
    supplier_id INTEGER DEFAULT 0,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS serviceorders (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER DEFAULT 0,
    BillType INTEGER DEFAULT 0,
    cess_amount NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    discount NUMERIC DEFAULT 0,
    gst_amount NUMERIC DEFAULT 0,
    Invoiceno TEXT,
    loginid INTEGER DEFAULT 0,
    Notes TEXT,
    Order_date INTEGER,
    OrderNumber TEXT,
    Status TEXT,
    total_amount NUMERIC DEFAULT 0
);

CREATE TABLE IF NOT EXISTS stock_movements (
    stock_movements_id INTEGER PRIMARY KEY AUTOINCREMENT,
    averageprice NUMERIC DEFAULT 0,
    closingstock NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    loginid INTEGER DEFAULT 0,
    movement_date INTEGER,
    stockQty NUMERIC DEFAULT 0
);

CREATE TABLE IF NOT EXISTS suppliers (
    supplier_id INTEGER PRIMARY KEY AUTOINCREMENT,
    category TEXT,
    cess NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    cost_price NUMERIC DEFAULT 0,
    Description TEXT,
    gst NUMERIC DEFAULT 0,
    HSNcode TEXT,
    loginid INTEGER DEFAULT 0,
    service_name TEXT,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS taxsettings (
    tax_id INTEGER PRIMARY KEY AUTOINCREMENT,
    companyid INTEGER DEFAULT 0,
    tax_name TEXT,
    tax_percentage NUMERIC DEFAULT 0
);

CREATE TABLE IF NOT EXISTS tdstransactions (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER DEFAULT 0,
    Amount NUMERIC DEFAULT 0,
    companyid INTEGER DEFAULT 0,
    Description TEXT,
    loginid INTEGER DEFAULT 0,
    TransactionDate INTEGER,
    TransactionType TEXT
);

CREATE TABLE IF NOT EXISTS unitconversions (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    BaseUnit TEXT,
    companyid INTEGER DEFAULT 0,
    ConversionFactor NUMERIC DEFAULT 0,
    ConvertedUnit TEXT,
    loginid INTEGER DEFAULT 0,
    Productid INTEGER DEFAULT 0,
    type TEXT
);

CREATE TABLE IF NOT EXISTS units (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    companyid INTEGER DEFAULT 0,
    description TEXT,
    name TEXT
);

CREATE TABLE IF NOT EXISTS user (
    user_id INTEGER PRIMARY KEY AUTOINCREMENT,
    address TEXT,
    companyid INTEGER DEFAULT 0,
    email TEXT,
    loginid INTEGER DEFAULT 0,
    password_hash TEXT,
    phone TEXT,
    role_id INTEGER DEFAULT 0,
    username TEXT
);

CREATE TABLE IF NOT EXISTS vehicledetail (
    VehicleId INTEGER PRIMARY KEY AUTOINCREMENT,
    BiltyNo TEXT,
    companyid INTEGER DEFAULT 0,
    DriverName TEXT,
    ewaybill TEXT,
    loginid INTEGER DEFAULT 0,
    Mobileno TEXT,
    Route TEXT,
    sales_id INTEGER DEFAULT 0,
    VehicleNo TEXT
);

-- The account groups that the program's screens and reports name.
INSERT INTO account_type (account_group) VALUES
    ('Bank Accounts'),
    ('Capital Accounts'),
    ('Cash-in-Hand'),
    ('Current Assets'),
    ('Current Liabilities'),
    ('Deposits(Assets)'),
    ('Direct Expenses'),
    ('Direct Income'),
    ('Duties & Taxes'),
    ('Expenses Indirect'),
    ('Fixed Assets'),
    ('Income Indirect'),
    ('Loan(Liability)'),
    ('Loans & Advances(Asset)'),
    ('Purchase Accounts'),
    ('Sales Accounts'),
    ('ServiceIncome'),
    ('Sundry Creditors(Suppliers)'),
    ('Sundry Debtors(Services)'),
    ('Sundry Debtors(customers)');
