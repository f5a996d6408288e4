-- Velnerio database schema: the first start creates the database from it when the file is missing.
-- Dates are stored as Unix milliseconds (INTEGER); amounts as NUMERIC.

CREATE TABLE IF NOT EXISTS account_details (
    detail_id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER,
    account_type TEXT,
    address TEXT,
    adhaar_no TEXT,
    City TEXT,
    company_name TEXT,
    companyid INTEGER,
    email TEXT,
    gst_no TEXT,
    loginid INTEGER,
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
    Balance NUMERIC,
    bankaccount_id INTEGER,
    companyid INTEGER,
    Credit NUMERIC,
    Date INTEGER,
    Debit NUMERIC,
    Description TEXT,
    loginid INTEGER,
    PostDate INTEGER,
    realtedaccount_id INTEGER,
    recon INTEGER,
    Reconciled INTEGER,
    Referencenumber TEXT
);

CREATE TABLE IF NOT EXISTS batchstocks (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    batchno TEXT,
    companyid INTEGER,
    expirydate INTEGER,
    loginid INTEGER,
    mfgdate INTEGER,
    product_id INTEGER,
    quantity NUMERIC,
    slotno TEXT,
    spitem_id INTEGER,
    trans_id INTEGER,
    transtype TEXT
);

CREATE TABLE IF NOT EXISTS cashpartydetails (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    address TEXT,
    city TEXT,
    companyid INTEGER,
    email TEXT,
    loginid INTEGER,
    phone TEXT,
    Pincode TEXT,
    related_id INTEGER,
    state TEXT,
    stateCode TEXT,
    type TEXT
);

CREATE TABLE IF NOT EXISTS contraentries (
    contra_id INTEGER PRIMARY KEY AUTOINCREMENT,
    amount NUMERIC,
    banktranid INTEGER,
    companyid INTEGER,
    description TEXT,
    entry_date INTEGER,
    from_account_id INTEGER,
    loginid INTEGER,
    recon INTEGER,
    serialnumber INTEGER,
    to_account_id INTEGER
);

CREATE TABLE IF NOT EXISTS financial_accounts (
    account_id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_name TEXT,
    account_type TEXT,
    balance NUMERIC,
    companyid INTEGER,
    last_updated INTEGER,
    loginid INTEGER
);

CREATE TABLE IF NOT EXISTS financial_year (
    financial_year_id INTEGER PRIMARY KEY AUTOINCREMENT,
    averagecostprice NUMERIC,
    closingstock NUMERIC,
    companyid INTEGER,
    end_time INTEGER,
    Label TEXT,
    lastupdatedPL INTEGER,
    lastupdatedstock INTEGER,
    loginid INTEGER,
    profitandloss NUMERIC,
    start_date INTEGER,
    type TEXT
);

CREATE TABLE IF NOT EXISTS gst_rates (
    gst_rate_id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER,
    bill_amount NUMERIC,
    cess_amount NUMERIC,
    companyid INTEGER,
    gst_amount NUMERIC,
    loginid INTEGER,
    related_id INTEGER,
    serialnumber INTEGER,
    type TEXT
);

CREATE TABLE IF NOT EXISTS hsn_sac (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    HSN_CD TEXT,
    HSN_Description TEXT
);

CREATE TABLE IF NOT EXISTS invoice (
    invoice_id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER,
    banktranid INTEGER,
    BillType TEXT,
    cess_amount NUMERIC,
    companyid INTEGER,
    detail TEXT,
    discount NUMERIC,
    gst_amount NUMERIC,
    Invoice_type TEXT,
    loginid INTEGER,
    mode TEXT,
    recon INTEGER,
    Reverse_charge TEXT,
    serialnumber INTEGER,
    service_date INTEGER,
    Supply_Type TEXT,
    total_amount NUMERIC
);

CREATE TABLE IF NOT EXISTS manufactures (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    batchno TEXT,
    companyid INTEGER,
    CostPerUnit NUMERIC,
    ExpiryDate INTEGER,
    loginid INTEGER,
    ManufactureDate INTEGER,
    ProductItemId INTEGER,
    QuantityProduced NUMERIC,
    TotalCost NUMERIC
);

CREATE TABLE IF NOT EXISTS manufacturingcentralexcises (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    BEDAmount NUMERIC,
    BEDRate NUMERIC,
    companyid INTEGER,
    loginid INTEGER,
    ManufactureProcessId INTEGER,
    NCCRAmount NUMERIC,
    NCCRRate NUMERIC,
    product_id INTEGER,
    quantity NUMERIC,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS manufacturingexpenses (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Amount NUMERIC,
    companyid INTEGER,
    ExpenseAccount TEXT,
    loginid INTEGER,
    ManufactureProcessId INTEGER
);

CREATE TABLE IF NOT EXISTS manufacturingraws (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    companyid INTEGER,
    Cost NUMERIC,
    loginid INTEGER,
    ManufactureProcessId INTEGER,
    PurchaseItemId INTEGER,
    QuantityUsed NUMERIC,
    total NUMERIC,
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
    companyid INTEGER,
    loginid INTEGER,
    status TEXT
);

CREATE TABLE IF NOT EXISTS payments (
    payment_id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER,
    amount_paid NUMERIC,
    balance NUMERIC,
    Bankname TEXT,
    banktranid INTEGER,
    Chequeno TEXT,
    chqdate INTEGER,
    companyid INTEGER,
    description TEXT,
    loginid INTEGER,
    payment_date INTEGER,
    payment_method TEXT,
    recon INTEGER,
    serialnumber INTEGER
);

CREATE TABLE IF NOT EXISTS product (
    product_id INTEGER PRIMARY KEY AUTOINCREMENT,
    Categories TEXT,
    cess NUMERIC,
    companyid INTEGER,
    cost_price NUMERIC,
    description TEXT,
    discount NUMERIC,
    GST NUMERIC,
    loginid INTEGER,
    product_name TEXT,
    redl INTEGER,
    sale_price NUMERIC,
    sku TEXT,
    stock NUMERIC,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS purchase (
    purchase_id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER,
    banktranid INTEGER,
    BillType TEXT,
    cess_amount NUMERIC,
    companyid INTEGER,
    detail TEXT,
    discount NUMERIC,
    gst_amount NUMERIC,
    invoice_no TEXT,
    Invoice_type TEXT,
    loginid INTEGER,
    mode TEXT,
    purchase_date INTEGER,
    recon INTEGER,
    Reverse_charge TEXT,
    serialnumber INTEGER,
    Supply_Type TEXT,
    total_amount NUMERIC
);

CREATE TABLE IF NOT EXISTS purchase_item (
    purchase_item_id INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC,
    cessper NUMERIC,
    companyid INTEGER,
    cost_price NUMERIC,
    Detail TEXT,
    discount NUMERIC,
    discountper NUMERIC,
    GSTamount NUMERIC,
    GSTper NUMERIC,
    loginid INTEGER,
    Netamount NUMERIC,
    product_id INTEGER,
    purchase_id INTEGER,
    quantity NUMERIC,
    TotalPrice NUMERIC,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS purchaseorder (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER,
    Amount NUMERIC,
    BillType TEXT,
    cessamount NUMERIC,
    companyid INTEGER,
    discount NUMERIC,
    gst_amount NUMERIC,
    Invoiceno TEXT,
    loginid INTEGER,
    Notes TEXT,
    OrderDate INTEGER,
    OrderNumber TEXT,
    Status TEXT
);

CREATE TABLE IF NOT EXISTS purchaseorderitems (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC,
    cessper NUMERIC,
    companyid INTEGER,
    cost_price NUMERIC,
    Detail TEXT,
    discount NUMERIC,
    discountper NUMERIC,
    GSTamount NUMERIC,
    GSTper NUMERIC,
    loginid INTEGER,
    Netamount NUMERIC,
    product_id INTEGER,
    PurchaseOrderId INTEGER,
    quantity NUMERIC,
    TotalPrice NUMERIC,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS purchasereturnitems (
    purchase_item_Rid INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC,
    cessper NUMERIC,
    companyid INTEGER,
    cost_price NUMERIC,
    Detail TEXT,
    discount NUMERIC,
    discountper NUMERIC,
    GSTamount NUMERIC,
    GSTper NUMERIC,
    loginid INTEGER,
    Netamount NUMERIC,
    product_id INTEGER,
    purchase_Rid INTEGER,
    quantity NUMERIC,
    TotalPrice NUMERIC,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS purchasereturns (
    purchase_Rid INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER,
    amount NUMERIC,
    banktranid INTEGER,
    BillType TEXT,
    cess_amount NUMERIC,
    companyid INTEGER,
    Date INTEGER,
    discount NUMERIC,
    gst_amount NUMERIC,
    Invoice_type TEXT,
    loginid INTEGER,
    OriinvoiceID INTEGER,
    reason TEXT,
    recon INTEGER,
    Reverse_charge TEXT,
    serialnumber INTEGER,
    Supply_Type TEXT
);

CREATE TABLE IF NOT EXISTS receipts (
    receipts_id INTEGER PRIMARY KEY AUTOINCREMENT,
    accountname TEXT,
    amount_paid NUMERIC,
    balance NUMERIC,
    Bankname TEXT,
    banktranid INTEGER,
    Chequeno TEXT,
    chqdate INTEGER,
    companyid INTEGER,
    date INTEGER,
    description TEXT,
    loginid INTEGER,
    payment_mode TEXT,
    recon INTEGER,
    serialnumber INTEGER
);

CREATE TABLE IF NOT EXISTS sac_hsn (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    SAC_CD TEXT,
    SAC_Description TEXT
);

CREATE TABLE IF NOT EXISTS sales (
    sale_id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER,
    banktranid INTEGER,
    BillType TEXT,
    cess_amount NUMERIC,
    companyid INTEGER,
    detail TEXT,
    discount NUMERIC,
    gst_amount NUMERIC,
    Invoice_type TEXT,
    loginid INTEGER,
    mode TEXT,
    recon INTEGER,
    Reverse_charge TEXT,
    sale_date INTEGER,
    serialnumber INTEGER,
    Supply_Type TEXT,
    total_amount NUMERIC
);

CREATE TABLE IF NOT EXISTS sales_item (
    sales_item_id INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC,
    cessper NUMERIC,
    companyid INTEGER,
    Detail TEXT,
    discount NUMERIC,
    discountper NUMERIC,
    GSTamount NUMERIC,
    GSTper NUMERIC,
    loginid INTEGER,
    Netamount NUMERIC,
    product_id INTEGER,
    quantity NUMERIC,
    sale_id INTEGER,
    sale_price NUMERIC,
    subtotal NUMERIC,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS salesorder (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER,
    Amount NUMERIC,
    BillType TEXT,
    cessamount NUMERIC,
    companyid INTEGER,
    discount NUMERIC,
    gst_amount NUMERIC,
    Invoiceno TEXT,
    loginid INTEGER,
    Notes TEXT,
    OrderDate INTEGER,
    OrderNumber TEXT,
    Status TEXT
);

CREATE TABLE IF NOT EXISTS salesorderitems (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC,
    cessper NUMERIC,
    companyid INTEGER,
    Detail TEXT,
    discount NUMERIC,
    discountper NUMERIC,
    GSTamount NUMERIC,
    GSTper NUMERIC,
    loginid INTEGER,
    Netamount NUMERIC,
    product_id INTEGER,
    quantity NUMERIC,
    sale_price NUMERIC,
    SalesOrderId INTEGER,
    subtotal NUMERIC,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS salesreturnitems (
    sales_item_Rid INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC,
    cessper NUMERIC,
    companyid INTEGER,
    Detail TEXT,
    discount NUMERIC,
    discountper NUMERIC,
    GSTamount NUMERIC,
    GSTper NUMERIC,
    loginid INTEGER,
    Netamount NUMERIC,
    product_id INTEGER,
    quantity NUMERIC,
    sale_price NUMERIC,
    sales_Rid INTEGER,
    subtotal NUMERIC,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS salesreturns (
    sales_Rid INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER,
    amount NUMERIC,
    banktranid INTEGER,
    BillType TEXT,
    cess_amount NUMERIC,
    companyid INTEGER,
    Date INTEGER,
    discount NUMERIC,
    gst_amount NUMERIC,
    Invoice_type TEXT,
    loginid INTEGER,
    OriinvoiceID INTEGER,
    reason TEXT,
    recon INTEGER,
    Reverse_charge TEXT,
    serialnumber INTEGER,
    Supply_Type TEXT
);

CREATE TABLE IF NOT EXISTS serviceitems (
    serviceitms_id INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC,
    cessper NUMERIC,
    companyid INTEGER,
    Detail TEXT,
    discount NUMERIC,
    discountper NUMERIC,
    GSTamount NUMERIC,
    GSTper NUMERIC,
    loginid INTEGER,
    Netamount NUMERIC,
    quantity NUMERIC,
    sale_id INTEGER,
    sale_price NUMERIC,
    subtotal NUMERIC,
    supplier_id INTEGER,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS serviceorderitems (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    cessamount NUMERIC,
    cessper NUMERIC,
    companyid INTEGER,
    Detail TEXT,
    discount NUMERIC,
    discountper NUMERIC,
    GSTamount NUMERIC,
    GSTper NUMERIC,
    loginid INTEGER,
    Netamount NUMERIC,
    quantity NUMERIC,
    sale_price NUMERIC,
    ServiceOrderId INTEGER,
    subtotal NUMERIC,
    supplier_id INTEGER,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS serviceorders (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER,
    BillType TEXT,
    cess_amount NUMERIC,
    companyid INTEGER,
    discount NUMERIC,
    gst_amount NUMERIC,
    Invoiceno TEXT,
    loginid INTEGER,
    Notes TEXT,
    Order_date INTEGER,
    OrderNumber TEXT,
    Status TEXT,
    total_amount NUMERIC
);

CREATE TABLE IF NOT EXISTS stock_movements (
    stock_movements_id INTEGER PRIMARY KEY AUTOINCREMENT,
    averageprice NUMERIC,
    closingstock NUMERIC,
    companyid INTEGER,
    loginid INTEGER,
    movement_date INTEGER,
    stockQty NUMERIC
);

CREATE TABLE IF NOT EXISTS suppliers (
    supplier_id INTEGER PRIMARY KEY AUTOINCREMENT,
    category TEXT,
    cess NUMERIC,
    companyid INTEGER,
    cost_price NUMERIC,
    Description TEXT,
    gst NUMERIC,
    HSNcode TEXT,
    loginid INTEGER,
    service_name TEXT,
    Unit TEXT
);

CREATE TABLE IF NOT EXISTS taxsettings (
    tax_id INTEGER PRIMARY KEY AUTOINCREMENT,
    companyid INTEGER,
    tax_name TEXT,
    tax_percentage NUMERIC
);

CREATE TABLE IF NOT EXISTS tdstransactions (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    account_id INTEGER,
    Amount NUMERIC,
    companyid INTEGER,
    Description TEXT,
    loginid INTEGER,
    TransactionDate INTEGER,
    TransactionType TEXT
);

CREATE TABLE IF NOT EXISTS unitconversions (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    BaseUnit TEXT,
    companyid INTEGER,
    ConversionFactor NUMERIC,
    ConvertedUnit TEXT,
    loginid INTEGER,
    Productid INTEGER,
    type TEXT
);

CREATE TABLE IF NOT EXISTS units (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    companyid INTEGER,
    description TEXT,
    name TEXT
);

CREATE TABLE IF NOT EXISTS user (
    user_id INTEGER PRIMARY KEY AUTOINCREMENT,
    address TEXT,
    companyid INTEGER,
    email TEXT,
    loginid INTEGER,
    password_hash TEXT,
    phone TEXT,
    role_id INTEGER,
    username TEXT
);

CREATE TABLE IF NOT EXISTS vehicledetail (
    VehicleId INTEGER PRIMARY KEY AUTOINCREMENT,
    BiltyNo TEXT,
    companyid INTEGER,
    DriverName TEXT,
    ewaybill TEXT,
    loginid INTEGER,
    Mobileno TEXT,
    Route TEXT,
    sales_id INTEGER,
    VehicleNo TEXT
);
