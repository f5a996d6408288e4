/*
 * Builds a ledger-style transaction report for the account chosen in cmbAccount, over the
 * inclusive day range set in the two date pickers, using records read through one SQLite
 * connection. LoadAccounts finds the account, keeps its name, type, id and the range in class
 * members, and then runs every block whose type condition matches; the last block is chosen by
 * account name instead. Each block turns purchases, sales, returns, payments, receipts, service
 * invoices, contra entries or TDS rows into Transaction objects that carry either a debit or a
 * credit amount, and appends them to one shared list. The block then totals both sides, works back
 * from the account's stored balance to an opening figure, places opening and closing figures in
 * the slots BindTransactionGrid expects, and sets the title and date-range labels. The blocks are
 * separate ifs that share one list, so a second matching block adds to the rows of the first and
 * binds the grid again.
 */
using Velnerio.data;
using System.Windows.Forms;
using ClosedXML.Excel;
using Guna.UI2.WinForms;
using System.Drawing.Printing;
using System.Data.SQLite;


namespace Velnerio.reports
{
    public partial class AccountReportControl : UserControl
    {
        /// <summary>
        /// Reads all its input from form controls, so dtpStartDate, dtpEndDate and cmbAccount must
        /// already hold usable values when it is called. It returns without touching the grid or
        /// the labels when the selected id matches no account of the company, so the previous
        /// report stays on screen in that case.
        /// </summary>
        private void LoadAccounts()
        {
            // Every list query below goes through this one instance, and each of those calls is
            // handed the open connection cn rather than opening its own.
            models model = new models();

            // The path is appended straight after "Data Source=" by plain concatenation, so the
            // connection string is exactly as good as the path this static call returns.
            string con = models.GetDBpath();

            // The using block disposes the connection on every way out of the method, including
            // the early return when the account is not found.
            using (SQLiteConnection cn = new SQLiteConnection("Data Source=" + con))
            {
                // Opened once here and shared by every query in every branch below, so nothing
                // after this point opens or closes another connection.
                cn.Open();

                // The chained assignment also stores the value in StartDate1, so other members of
                // the class see the same range. Taking .Date and then DateOnly keeps only the
                // calendar day: a picker showing 15 March at 10:30 filters from 15 March
                // inclusive.
                DateOnly startDate = StartDate1 = DateOnly.FromDateTime(dtpStartDate.Value.Date); // Use the starting date from the DateTimePicker
                // Every filter below requires date >= startDate and date <= endDate, so both ends
                // are inclusive. If the end picker is set before the start picker, no row can pass
                // any filter and the figures come from the stored balance alone.
                DateOnly endDate = EndDate1 = DateOnly.FromDateTime(dtpEndDate.Value.Date); // Use the ending date from the DateTimePicker
                // When CompanyID is null the report falls back to company 1; every list call below
                // is scoped by this id.
                int cpyID = CompanyID ?? 1;
                // Convert.ToInt32 on a null SelectedValue yields 0, which normally matches no
                // account and leads to the early return below. A non-numeric value throws a
                // FormatException instead.
                int accID = Convert.ToInt32(cmbAccount.SelectedValue);

                // This is the single list that every matching block appends its rows to, in the
                // order the blocks run.
                List<Transaction> transactions = new List<Transaction>();

                // This is later pointed at the same list object as transactions, not filled with a
                // copy, so both names always show the same rows.
                List<Transaction> combinedtransactions = new List<Transaction>();

                // The whole company account list is fetched and searched in memory; FirstOrDefault
                // gives null when no account carries accID, and the next line depends on that.
                var account = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == accID);
                // Returning here skips every block, so no grid binding and no label change happens
                // for an unknown account id.
                if (account == null) return;
                // These three members record which account the report is for. AccountType picks
                // the blocks below by exact, case-sensitive string comparison, and AccountName
                // feeds the title and the name-based GST block at the end.
                AccountName = account.account_name;
                AccountType = account.account_type;
                AccountID = accID;


                // **If the account is a Creditor or Debtor, fetch Purchases, Sales, their Returns, Payments, Receipts, Services and TDS**
                if (AccountType == "Sundry Creditors(Suppliers)" || AccountType == "Sundry Debtors(customers)" || AccountType == "Sundry Debtors(Services)")
                {
                    // Purchase totals are rounded to whole units with
                    // MidpointRounding.AwayFromZero before use: 1234.50 becomes 1235, 1234.49
                    // becomes 1234, and -2.5 becomes -3 rather than the banker's -2.
                    var purList = model.PurchasesListById(cpyID, cn).Where(v => v.account_id == accID && v.purchase_date >= startDate && v.purchase_date <= endDate)
                        .Select(p => new
                        {
                            ID = p.purchase_id,
                            OriID = p.serialnumber,
                            Date = p.purchase_date,
                            PurchaseWithoutGST = Math.Round(p.total_amount, 0, MidpointRounding.AwayFromZero),
                            TotalGST = Math.Round(p.gst_amount, 0, MidpointRounding.AwayFromZero),
                            TotalAmount = p.total_amount,
                            Detail = p.detail
                        })
                        .ToList();
                    decimal purchaseWoGST = purList.Sum(p => p.PurchaseWithoutGST);

                    foreach (var p in purList)
                    {
                        // Each purchase becomes a credit row. Math.Abs is applied after rounding,
                        // so a total of -250.5 is stored as a 251 credit. For purchases, sales and
                        // services in this file Voucherno holds the record id and originalID the
                        // serial number; for returns, payments and receipts the two are the other
                        // way round.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = Convert.ToInt32(p.ID),
                            Transaction_type = "Purchase",
                            TransactionDate = p.Date,
                            creditAmount = Math.Abs(Convert.ToDecimal(p.PurchaseWithoutGST)),
                            transactionfile = "Purchase",
                            originalID = p.OriID,
                            Description = p.Detail
                        });
                    }

                    // Returns are filtered on their Date property with the same inclusive range;
                    // ToList makes the query run now, before the rows are added.
                    var purReturnList = model.PurchaseReturnListById(cpyID, cn).Where(v => v.account_id == accID && v.Date >= startDate && v.Date <= endDate).ToList();
                    decimal purchaseReturn = purReturnList.Sum(p => p.amount + p.gst_amount);
                    foreach (var p in purReturnList)
                    {
                        // A purchase return becomes a debit of p.amount alone; gst_amount is not
                        // added into the row's value.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = p.serialnumber,
                            Transaction_type = "Purchase Return",
                            TransactionDate = p.Date,
                            debitAmount = p.amount,
                            transactionfile = "PurchaseReturn",
                            originalID = p.purchase_Rid,
                            Description = p.reason
                        });
                    }

                    // Only payments booked to this account and dated inside the range are taken;
                    // ToList runs the filter once before the loop.
                    var payments = model.PaymentListById(cpyID, cn).Where(v => v.account_id == accID && v.payment_date >= startDate && v.payment_date <= endDate).ToList();
                    decimal payAmount = payments.Sum(p => p.amount_paid);
                    foreach (var p in payments)
                    {
                        // Payments are debits. The "\n" puts the cheque reference on a second line
                        // of the type text, and a null Chequeno just leaves "refno:-" with nothing
                        // after it, because string concatenation treats null as empty.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = p.serialnumber,
                            Transaction_type = "Payment  \n refno:-" + p.Chequeno,
                            TransactionDate = p.payment_date,
                            debitAmount = p.amount_paid,
                            transactionfile = "Payment",
                            originalID = p.payment_id,
                            Description = p.description
                        });
                    }

                    // **Fetch Sales**
                    var salList = model.SalesListById(cn, cpyID).Where(v => v.account_id == accID && v.sale_date >= startDate && v.sale_date <= endDate)
                         .Select(s => new
                         {
                             ID = s.sale_id,
                             OriID = s.serialnumber,
                             Date = s.sale_date, // Keeping date if needed
                             SalesWithoutGST = s.total_amount,
                             TotalGST = s.gst_amount,
                             GSTAmount = s.gst_amount,
                             TotalAmount = s.total_amount,
                             Detail = s.detail
                         })
                         .ToList();
                    decimal saleWoGST = salList.Sum(p => p.SalesWithoutGST);
                    // Each projected sale produces exactly one row, in the order the filtered list
                    // returns them.
                    foreach (var p in salList)
                    {
                        // Sales are debits and carry s.total_amount exactly as stored, without the
                        // rounding applied to purchases above, so any GST inside that total stays
                        // in the row.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = p.ID,
                            Transaction_type = "Sales",
                            TransactionDate = p.Date,
                            debitAmount = p.SalesWithoutGST,
                            transactionfile = "Sales",
                            originalID = p.OriID,
                            Description = p.Detail,
                        });
                    }

                    // Sales returns for this account in range; these rows carry the amount only,
                    // like purchase returns.
                    var salReturnList = model.SalesReturnListById(cpyID, cn).Where(v => v.account_id == accID && v.Date >= startDate && v.Date <= endDate).ToList();
                    decimal saleReturn = salReturnList.Sum(p => p.amount - p.gst_amount);
                    foreach (var p in salReturnList)
                    {
                        // A sales return becomes a credit of p.amount, the mirror of the sale
                        // debit above.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = p.serialnumber,
                            Transaction_type = "Sales Return",
                            TransactionDate = p.Date,
                            creditAmount = p.amount,
                            transactionfile = "SalesReturn",
                            originalID = p.sales_Rid,
                            Description = p.reason
                        });
                    }

                    // Receipts are filtered on their lowercase date property, with the same
                    // inclusive bounds as the other sources.
                    var receipts = model.ReceiptsListById(cpyID, cn).Where(v => v.account_id == accID && v.date >= startDate && v.date <= endDate).ToList();
                    decimal recAmount = receipts.Sum(p => p.amount_paid);
                    foreach (var p in receipts)
                    {
                        // Receipts are credits, and their cheque reference goes on a second line
                        // of the type text, as with payments.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = p.serialnumber,
                            Transaction_type = "Receipts  \nrefno:-" + p.Chequeno,
                            TransactionDate = p.date,
                            creditAmount = p.amount_paid,
                            transactionfile = "Receipts",
                            originalID = p.receipts_id,
                            Description = p.description
                        });
                    }
                    // **Fetch Service Invoices**
                    var serList = model.InvoiceListById(cpyID, cn).Where(v => v.account_id == accID && v.service_date >= startDate && v.service_date <= endDate)
                         .Select(s => new
                         {
                             ID = s.invoice_id,
                             OriID = s.serialnumber,
                             Date = s.service_date, // Keeping date if needed
                             SalesWithoutGST = s.total_amount,
                             TotalGST = s.gst_amount,
                             GSTAmount = s.gst_amount,
                             TotalAmount = s.total_amount,
                             Detail = s.detail,
                         })
                         .ToList();
                    decimal serWoGST = serList.Sum(p => p.SalesWithoutGST);
                    // Each service invoice in the projected list produces exactly one row.
                    foreach (var p in serList)
                    {
                        // Service invoices are debits at total_amount as stored, so they are
                        // treated the same way as sales in this block.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = p.ID,
                            Transaction_type = "Services",
                            TransactionDate = p.Date,
                            debitAmount = p.SalesWithoutGST,
                            transactionfile = "Services",
                            originalID = p.OriID,
                            Description = p.Detail
                        });
                    }

                    // TDS rows are matched on AccountId, and the same s.ID value is used both as
                    // the voucher number and as originalID.
                    var tdstransactions = model.TdsTransactionListById(cn, cpyID).Where(v => v.AccountId == accID && v.TransactionDate >= startDate && v.TransactionDate <= endDate)
                    .Select(s => new
                    {
                        TType = s.TransactionType,
                        ID = s.ID,
                        OriID = s.ID,
                        Date = s.TransactionDate,
                        TotalAmount = s.Amount,
                        Detail = s.Description
                    })
                    .ToList();
                    // Each TDS row is tested against two exact, case-sensitive type strings; any
                    // other TransactionType value produces no row at all.
                    foreach (var tt in tdstransactions)
                    {
                        // A "TDS Deduction" row is shown as "TDS Deducted" on the debit side.
                        if (tt.TType == "TDS Deduction")
                        {
                            // The amount is taken as stored, with no rounding and no Math.Abs.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = tt.ID,
                                Transaction_type = "TDS Deducted",
                                TransactionDate = tt.Date,
                                debitAmount = tt.TotalAmount,
                                transactionfile = "TDS",
                                originalID = tt.OriID,
                                Description = tt.Detail
                            });
                        }
                        else if (tt.TType == "TDS Receipt")
                        {
                            // A "TDS Receipt" row is shown as "TDS Collected" on the credit side,
                            // the opposite of a deduction.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = tt.ID,
                                Transaction_type = "TDS Collected",
                                TransactionDate = tt.Date,
                                creditAmount = tt.TotalAmount,
                                transactionfile = "TDS",
                                originalID = tt.OriID,
                                Description = tt.Detail
                            });
                        }
                    }

                    decimal purTotal = purchaseWoGST + purchaseReturn + payAmount + saleWoGST + recAmount + serWoGST + saleReturn;
                    decimal purchaseTotal = purchaseWoGST + recAmount + saleReturn;
                    decimal purchaseTotal2 = saleWoGST + payAmount + purchaseReturn + serWoGST;


                    // The two names now refer to the same list, so the sums below cover every row
                    // added in this block.
                    combinedtransactions = transactions;

                    // Despite its name, Description holds the total of all debit amounts. Each row
                    // sets only one of its two amounts, so each row adds to only one of the two
                    // totals.
                    var Description = combinedtransactions.Sum(p => p.debitAmount);
                    var credit = combinedtransactions.Sum(p => p.creditAmount);

                    // Opening balance is worked back from the stored balance by undoing the
                    // period's movement. For example, balance 5000, debits 1200 and credits 700
                    // give 5000 - 1200 + 700 = 4500.
                    decimal Obalance = account.balance - Description + credit;
                    // Adding the movement back means this always equals account.balance: 4500 +
                    // 1200 - 700 = 5000.
                    decimal Cbalance = Obalance + Description - credit;

                    // Each pair receives exactly one non-zero value, chosen by sign below, and the
                    // other stays 0.
                    decimal outBalance = 0;
                    decimal inBalance = 0;
                    decimal outcBalance = 0;
                    decimal incBalance = 0;

                    // A strictly positive opening goes to the first slot. Zero or a negative
                    // opening goes to the second slot as a magnitude: -300 becomes inBalance 300,
                    // while 0 leaves both slots at 0.
                    if (Obalance > 0)
                    {
                        // Kept as a positive number, unchanged.
                        outBalance = Obalance;
                    }
                    else
                    {
                        // Math.Abs turns the negative figure into a positive amount for the second
                        // slot, so the sign is shown by the slot, not the number.
                        inBalance = Math.Abs(Obalance);
                    }

                    // The closing figure is split by the same strictly-positive rule as the
                    // opening one, into the fifth and sixth arguments.
                    if (Cbalance > 0)
                    {
                        // Closing positive: placed in the first closing slot, unchanged.
                        outcBalance = Cbalance;
                    }
                    else
                    {
                        // Closing zero or negative: the magnitude goes to the second closing slot,
                        // for example -1200 becomes 1200.
                        incBalance = Math.Abs(Cbalance);
                    }

                    // The arguments are the list, the two opening slots, total debit, total credit
                    // and the two closing slots; every block below calls it with this same order.
                    BindTransactionGrid(combinedtransactions
                        , outBalance, inBalance, Description, credit, outcBalance, incBalance);
                    // ToUpper follows the current culture; AccountName was set from the account
                    // row, so it is not null at this point unless that row's name was null.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    // In a custom format string "/" is replaced by the current culture's date
                    // separator, so the text can show dashes or dots on some systems.
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }
                // **If the account is a cash in hand, fetch all cash movements**
                if (AccountType == "Cash-in-Hand")
                {
                    // **Fetch Purchases**
                    foreach (var p in (from p in model.PurchasesListById(cpyID, cn)
                                       where p.account_id == accID && p.purchase_date >= startDate && p.purchase_date <= endDate
                                       select new
                                       {
                                           // In the cash block purchases keep the full, unrounded
                                           // total_amount, unlike the rounded figure in the
                                           // creditor/debtor block.
                                           ID = p.purchase_id,
                                           OriID = p.serialnumber,
                                           Date = p.purchase_date, // Keeping date if needed
                                           PurchaseWithoutGST = p.total_amount,
                                           TotalGST = p.gst_amount,
                                           TotalAmount = p.total_amount,
                                           Detail = p.detail
                                       }).ToList())
                    {
                        // Each purchase becomes a credit row on the cash ledger.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = p.ID,
                            Transaction_type = "Purchase",
                            TransactionDate = p.Date,
                            creditAmount = p.PurchaseWithoutGST,
                            transactionfile = "Purchase",
                            originalID = p.OriID,
                            Description = p.Detail
                        });
                    }

                    // These are the ids of every account typed exactly "Bank Accounts" in the
                    // company. The query is made into a List once, so the Contains checks below do
                    // not run it again for each payment.
                    IEnumerable<int>? bankAccountIds = model.FinancialList(cn, cpyID)
                   .Where(a => a.account_type == "Bank Accounts")
                   .Select(a => a.account_id)
                   .ToList();

                    //  **Fetch Payment where Cash-in-Hand was the credit side**
                    foreach (var purch in model.PaymentListById(cpyID, cn).Where(v => bankAccountIds.Contains(v.account_id) && v.payment_date >= startDate && v.payment_date <= endDate).ToList())
                    {
                        // FinancialList is called again for each payment to find the bank
                        // account's name; if no account matches, accName is null and reading
                        // account_name on the next statement throws.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == purch.account_id);
                        // These rows are chosen by bank-account membership, not by accID, so every
                        // in-range payment booked to any bank account appears here as a credit,
                        // labelled with that bank's name and the cheque reference.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = accName.account_name + " \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.payment_date,
                            creditAmount = purch.amount_paid,
                            transactionfile = "Payment",
                            originalID = purch.payment_id,
                            Description = purch.description
                        });
                    }

                    foreach (var p in (from p in model.SalesListById(cn, cpyID).Where(v => v.account_id == accID && v.sale_date >= startDate && v.sale_date <= endDate)
                                       select new
                                       {
                                           // Sales booked to this cash account are projected at
                                           // their full total_amount.
                                           ID = p.sale_id,
                                           OriID = p.serialnumber,
                                           Date = p.sale_date, // Keeping date if needed
                                           SalesWithoutGST = p.total_amount,
                                           TotalGST = p.gst_amount,
                                           GSTAmount = p.gst_amount,
                                           TotalAmount = p.total_amount,
                                           Detail = p.detail
                                       }).ToList())
                    {
                        // Each cash sale becomes a debit row.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = p.ID,
                            Transaction_type = "Sales",
                            TransactionDate = p.Date,
                            debitAmount = p.SalesWithoutGST,
                            transactionfile = "Sales",
                            originalID = p.OriID,
                            Description = p.Detail
                        });
                    }

                    //  **Fetch Receipts where Cash-in-Hand was the debit side**
                    foreach (var purch in model.ReceiptsListById(cpyID, cn).Where(v => bankAccountIds.Contains(v.account_id) && v.date >= startDate && v.date <= endDate).ToList())
                    {
                        // The account name is looked up per receipt; it must exist, or the label
                        // built on the next statement throws.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == purch.account_id);
                        // Mirror of the payments loop: every in-range receipt booked to any bank
                        // account becomes a debit row, labelled with the bank's name and the
                        // cheque reference.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = accName.account_name + " \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.date,
                            debitAmount = purch.amount_paid,
                            transactionfile = "Receipts",
                            originalID = purch.receipts_id,
                            Description = purch.description
                        });
                    }

                    // **Fetch Contra Entry where Cash-in-Hand was the credit side**
                    foreach (var tt in model.ContraEntryListById(cpyID, cn).Where(v => v.cradit_id == accID && v.entry_date >= startDate && v.entry_date <= endDate).ToList())
                    {
                        // When this account is the credit side of a contra entry, the label names
                        // the debit-side account. The property name cradit_id is used exactly as
                        // it stands.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == tt.debit_id);
                        // Recorded as a credit of tt.amount and labelled "<debit account>
                        // Deposits".
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = tt.serialnumber,
                            Transaction_type = $"{accName.account_name } Deposits",
                            TransactionDate = tt.entry_date,
                            creditAmount = tt.amount,
                            transactionfile = "Contraentry",
                            originalID = tt.contra_id,
                            Description = tt.description
                        });
                    }

                    // **Fetch Contra Entry where Cash-in-Hand was the debit side**
                    foreach (var tt in model.ContraEntryListById(cpyID, cn).Where(v => v.debit_id == accID && v.entry_date >= startDate && v.entry_date <= endDate).ToList())
                    {
                        // When this account is the debit side, the label names the credit-side
                        // account instead.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == tt.cradit_id);

                        // Recorded as a debit and labelled "<credit account> Withdrawal". An entry
                        // whose debit_id and cradit_id were both accID would appear in both loops,
                        // once on each side.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = tt.serialnumber,
                            Transaction_type = $"{accName.account_name} Withdrawal",
                            TransactionDate = tt.entry_date,
                            debitAmount = tt.amount,
                            transactionfile = "Contraentry",
                            originalID = tt.contra_id,
                            Description = tt.description
                        });
                    }
                    // **Fetch Purchase Returns**
                    foreach (var p in model.PurchaseReturnListById(cpyID, cn).Where(v => v.account_id == accID && v.Date >= startDate && v.Date <= endDate).ToList())
                    {
                        // The return amount alone is debited; gst_amount is not added.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = p.serialnumber,
                            Transaction_type = "Purchase Return",
                            TransactionDate = p.Date,
                            debitAmount = p.amount, // Adds purchase return amount to Cash balance
                            transactionfile = "PurchaseReturn",
                            originalID = p.purchase_Rid,
                            Description = p.reason
                        });
                    }

                    // **Fetch Sales Returns**
                    foreach (var p in model.SalesReturnListById(cpyID, cn).Where(v => v.account_id == accID && v.Date >= startDate && v.Date <= endDate).ToList())
                    {
                        // Sales returns reduce the cash side and are credited at p.amount.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = p.serialnumber,
                            Transaction_type = "Sales Return",
                            TransactionDate = p.Date,
                            creditAmount = p.amount,
                            transactionfile = "SalesReturn",
                            originalID = p.sales_Rid,
                            Description = p.reason
                        });
                    }

                    //    **Fetch Service Invoices**
                    foreach (var p in (from p in model.InvoiceListById(cpyID, cn).Where(v => v.account_id == accID && v.service_date >= startDate && v.service_date <= endDate)
                                       select new
                                       {
                                           // Service invoices are projected at total_amount;
                                           // serialnumber goes to originalID, as it does for
                                           // purchases and sales.
                                           ID = p.invoice_id,
                                           OriID = p.serialnumber,
                                           Date = p.service_date, // Keeping date if needed
                                           SalesWithoutGST = p.total_amount,
                                           TotalGST = p.gst_amount,
                                           GSTAmount = p.gst_amount,
                                           TotalAmount = p.total_amount,
                                           Detail = p.detail
                                       }).ToList())
                    {
                        // Each service invoice becomes a debit row on the cash ledger.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = p.ID,
                            Transaction_type = "Services",
                            TransactionDate = p.Date,
                            debitAmount = p.SalesWithoutGST,
                            transactionfile = "Services",
                            originalID = p.OriID,
                            Description = p.Detail
                        });
                    }

                    // From here on both names share the list that holds every cash row added
                    // above.
                    combinedtransactions = transactions;

                    // Each row fills only one side, so these two sums split the rows cleanly
                    // between debits and credits.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly

                    // c1balance and outObalance are never assigned, so the cash report always
                    // passes 0 in the second and sixth slots and places opening and closing in the
                    // first and fifth slots even when they are negative.
                    decimal obalance = 0;
                    decimal c1balance = 0;
                    decimal cbalance = 0;
                    decimal outObalance = 0;
                    // Undoes the period's movement, for example balance 2000, debits 900 and
                    // credits 1500 give 2000 - 900 + 1500 = 2600.
                    obalance = account.balance - TotalDebit + TotalCradit;
                    // Works the other way, so the closing figure equals account.balance: 2600 +
                    // 900 - 1500 = 2000.
                    cbalance = obalance + TotalDebit - TotalCradit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, obalance, c1balance, TotalDebit, TotalCradit, cbalance, outObalance);
                    // The same title format is used in every block, so a report reads the same
                    // whichever type matched.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    // The range printed here is the one the filters used, taken from the DateOnly
                    // values and not from the pickers.
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }

                // **If the account is a Bank, fetch all bank movements**
                if (AccountType == "Bank Accounts")
                {
                    // **Fetch Purchases**
                    foreach (var p in (from p in model.PurchasesListById(cpyID, cn)
                                       where p.account_id == accID && p.purchase_date >= startDate && p.purchase_date <= endDate
                                       select new
                                       {
                                           // Bank purchases are projected at their full, unrounded
                                           // total_amount.
                                           ID = p.purchase_id,
                                           OriID = p.serialnumber,
                                           Date = p.purchase_date, // Keeping date if needed
                                           PurchaseWithoutGST = p.total_amount,
                                           TotalGST = p.gst_amount,
                                           TotalAmount = p.total_amount,
                                           Detail = p.detail
                                       }).ToList())
                    {
                        // Each purchase booked to this bank becomes a credit row.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = p.ID,
                            Transaction_type = "Purchase",
                            TransactionDate = p.Date,
                            creditAmount = p.PurchaseWithoutGST,
                            transactionfile = "Purchase",
                            originalID = p.OriID,
                            Description = p.Detail
                        });
                    }

                    // These are the ids of every account typed exactly "Cash-in-Hand", collected
                    // once as a List for the Contains checks below.
                    IEnumerable<int>? cashAccountIds = model.FinancialList(cn, cpyID)
                     .Where(a => a.account_type == "Cash-in-Hand")
                     .Select(a => a.account_id)
                     .ToList();

                    // **Fetch Payments**
                    foreach (var purch in model.PaymentListById(cpyID, cn).Where(v => cashAccountIds.Contains(v.account_id) && v.payment_date >= startDate && v.payment_date <= endDate).ToList())
                    {
                        // The cash account's name is looked up for each payment; a missing account
                        // leaves accName null and the label below throws.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == purch.account_id);
                        // Selected by cash-account membership rather than accID, so every in-range
                        // payment booked to any cash account is credited here with that cash
                        // account's name.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = accName.account_name + " \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.payment_date,
                            creditAmount = purch.amount_paid,
                            transactionfile = "Payment",
                            originalID = purch.payment_id,
                            Description = purch.description
                        });
                    }

                    foreach (var pay in (from s in model.SalesListById(cn, cpyID).Where(v => v.account_id == accID && v.sale_date >= startDate && v.sale_date <= endDate)
                                         select new
                                         {
                                             // Sales booked to this bank are projected at their
                                             // full total_amount.
                                             ID = s.sale_id,
                                             OriID = s.serialnumber,
                                             Date = s.sale_date, // Keeping date if needed
                                             SalesWithoutGST = s.total_amount,
                                             TotalGST = s.gst_amount,
                                             GSTAmount = s.gst_amount,
                                             TotalAmount = s.total_amount,
                                             Detail = s.detail
                                         }).ToList())
                    {
                        // Each such sale becomes a debit row.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = pay.ID,
                            Transaction_type = "Sales",
                            TransactionDate = pay.Date,
                            debitAmount = pay.SalesWithoutGST,
                            transactionfile = "Sales",
                            originalID = pay.OriID,
                            Description = pay.Detail
                        });
                    }
                    //  **Fetch Receipts**
                    foreach (var purch in model.ReceiptsListById(cpyID, cn).Where(v => cashAccountIds.Contains(v.account_id) && v.date >= startDate && v.date <= endDate).ToList())
                    {
                        // The account name is fetched per row by calling FinancialList again.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == purch.account_id);
                        // Every in-range receipt booked to any cash account becomes a debit row
                        // labelled with the cash account's name.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = accName.account_name + " \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.date,
                            debitAmount = purch.amount_paid,
                            transactionfile = "Receipts",
                            originalID = purch.receipts_id,
                            Description = purch.description
                        });
                    }

                    // **Fetch Contra Entry where the bank was the credit side**
                    foreach (var tt in model.ContraEntryListById(cpyID, cn).Where(v => v.cradit_id == accID && v.entry_date >= startDate && v.entry_date <= endDate).ToList())
                    {
                        // Bank on the credit side of a contra entry: the debit-side account's name
                        // is used in the label.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == tt.debit_id);

                        // Labelled "Withdrawal" here, the reverse of the cash block, where the
                        // credit side is labelled "Deposits".
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = tt.serialnumber,
                            Transaction_type = $"{accName.account_name} Withdrawal",
                            TransactionDate = tt.entry_date,
                            creditAmount = tt.amount,
                            transactionfile = "Contraentry",
                            originalID = tt.contra_id,
                            Description = tt.description
                        });
                    }

                    // **Fetch Contra Entry where the bank was the debit side**
                    foreach (var tt in model.ContraEntryListById(cpyID, cn).Where(v => v.debit_id == accID && v.entry_date >= startDate && v.entry_date <= endDate).ToList())
                    {
                        // Bank on the debit side: the credit-side account's name is used.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == tt.cradit_id);

                        // Labelled "Deposit" (singular) and debited.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = tt.serialnumber,
                            Transaction_type = $"{accName.account_name} Deposit",
                            TransactionDate = tt.entry_date,
                            debitAmount = tt.amount,
                            transactionfile = "Contraentry",
                            originalID = tt.contra_id,
                            Description = tt.description
                        });
                    }
                    // **Fetch Purchase Returns**
                    foreach (var p in model.PurchaseReturnListById(cpyID, cn).Where(v => v.account_id == accID && v.Date >= startDate && v.Date <= endDate).ToList())
                    {
                        // Purchase returns on the bank are debited at p.amount.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = p.serialnumber,
                            Transaction_type = "Purchase Return",
                            TransactionDate = p.Date,
                            debitAmount = p.amount,
                            transactionfile = "PurchaseReturn",
                            originalID = p.purchase_Rid,
                            Description = p.reason
                        });
                    }

                    // **Fetch Sales Returns**
                    foreach (var p in model.SalesReturnListById(cpyID, cn).Where(v => v.account_id == accID && v.Date >= startDate && v.Date <= endDate).ToList())
                    {
                        // Sales returns on the bank are credited at p.amount.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = p.serialnumber,
                            Transaction_type = "Sales Return",
                            TransactionDate = p.Date,
                            creditAmount = p.amount,
                            transactionfile = "SalesReturn",
                            originalID = p.sales_Rid,
                            Description = p.reason
                        });
                    }

                    //    **Fetch Service Invoices**
                    foreach (var pay in (from s in model.InvoiceListById(cpyID, cn).Where(v => v.account_id == accID && v.service_date >= startDate && v.service_date <= endDate)
                                         select new
                                         {
                                             // In the bank block originalID is also the invoice
                                             // id, not the serial number used for services in the
                                             // other blocks, so Voucherno and originalID hold the
                                             // same value here.
                                             ID = s.invoice_id,
                                             OriID = s.invoice_id,
                                             Date = s.service_date, // Keeping date if needed
                                             SalesWithoutGST = s.total_amount,
                                             TotalGST = s.gst_amount,
                                             GSTAmount = s.gst_amount,
                                             TotalAmount = s.total_amount,
                                             Detail = s.detail
                                         }).ToList())
                    {
                        // Each bank service invoice becomes a debit row.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = pay.ID,
                            Transaction_type = "Services",
                            TransactionDate = pay.Date,
                            debitAmount = pay.SalesWithoutGST,
                            transactionfile = "Services",
                            originalID = pay.OriID,
                            Description = pay.Detail
                        });
                    }

                    // Shares the list built for the bank account.
                    combinedtransactions = transactions;

                    // Sum of the debit side of every bank row.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly

                    // ocbalance and currBalance stay 0, so the bank opening always goes to the
                    // first slot and the closing to the fifth, sign included.
                    decimal obalance = 0;
                    decimal ocbalance = 0;
                    decimal currBalance = 0;
                    decimal cbalance = 0;
                    // For example, balance 10000, debits 4000 and credits 2500 give an opening of
                    // 10000 - 4000 + 2500 = 8500.
                    obalance = account.balance - TotalDebit + TotalCradit;
                    // This equals account.balance again: 8500 + 4000 - 2500 = 10000.
                    cbalance = obalance + TotalDebit - TotalCradit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, obalance, ocbalance, TotalDebit, TotalCradit, cbalance, currBalance);
                    // Uses the same title and range labels as the other blocks.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";

                }

                // **If the account is a Capital Account, fetch Payments and Receipts**
                if (AccountType == "Capital Accounts")
                {
                    // Only payments booked to this account and flagged equity_capital are
                    // included; unflagged payments to the same account are left out.
                    foreach (var purch in model.PaymentListById(cpyID, cn).Where(v => v.account_id == accID && v.equity_capital == true && v.payment_date >= startDate && v.payment_date <= endDate).ToList())
                    {
                        // Capital payments are debits, with the cheque reference on a second line.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Payment \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.payment_date,
                            debitAmount = purch.amount_paid,
                            transactionfile = "Payment",
                            originalID = purch.payment_id,
                            Description = purch.description
                        });
                    }

                    // **Fetch Receipts**
                    foreach (var purch in model.ReceiptsListById(cpyID, cn).Where(v => v.account_id == accID && v.equity_capital == true && v.date >= startDate && v.date <= endDate).ToList())
                    {
                        // Receipts flagged equity_capital are credits.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Receipts  \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.date,
                            creditAmount = purch.amount_paid,
                            transactionfile = "Receipts",
                            originalID = purch.receipts_id,
                            Description = purch.description
                        });
                    }



                    // The list holds only the capital rows at this point, unless an earlier block
                    // also matched this account.
                    combinedtransactions = transactions;

                    // Sum of both sides for the capital account.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance + TotalDebit - TotalCradit;
                    // The signs are reversed from the debit-side blocks: the opening is balance +
                    // debits - credits. With balance 100000, debits 20000 and credits 5000 the
                    // opening is 115000, and the closing is 115000 + 5000 - 20000 = 100000. These
                    // figures go in the second and sixth slots with 0 in the first and fifth.
                    decimal cbalance = obalance + TotalCradit - TotalDebit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, 0, obalance, TotalDebit, TotalCradit, 0, cbalance);
                    // Same label update as every other branch.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }



                // **If the account is a Current Asset, fetch TDS, Payments and Receipts**
                if (AccountType == "Current Assets")
                {
                    // Rows are matched on AccountId, while the label uses the separate account_id
                    // property, renamed receiptsAccountId here.
                    foreach (var purch in model.TdsTransactionListById(cn, cpyID).Where(v => v.AccountId == accID && v.TransactionDate >= startDate && v.TransactionDate <= endDate)
                        .Select(s => new
                        {
                            receiptsAccountId = s.account_id,
                            TType = s.TransactionType,
                            ID = s.ID,
                            OriID = s.ID,
                            Date = s.TransactionDate,
                            TotalAmount = s.Amount,
                            Detail = s.Description
                        })
                        .ToList())
                    {
                        // Looks up the account named by account_id for the row label; a missing
                        // account makes accName null and the next statement throws.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == purch.receiptsAccountId);
                        // Current-asset TDS rows are credits, labelled with the other account's
                        // name rather than a fixed text.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.ID,
                            Transaction_type = accName.account_name,
                            TransactionDate = purch.Date,
                            creditAmount = purch.TotalAmount,
                            transactionfile = "TDS",
                            originalID = purch.OriID,
                            Description = purch.Detail
                        });
                    }

                    // **Fetch Payments**
                    foreach (var purch in model.PaymentListById(cpyID, cn).Where(v => v.account_id == accID && v.tax_account == true && v.payment_date >= startDate && v.payment_date <= endDate).ToList())
                    {
                        // Only payments flagged tax_account are taken for this account type.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Payment",
                            TransactionDate = purch.payment_date,
                            debitAmount = purch.amount_paid,
                            transactionfile = "Payment",
                            originalID = purch.payment_id,
                            Description = purch.description
                        });
                    }

                    // **Fetch Receipts**
                    foreach (var purch in model.ReceiptsListById(cpyID, cn).Where(v => v.account_id == accID && v.tax_account == true && v.date >= startDate && v.date <= endDate).ToList())
                    {
                        // Receipts flagged tax_account are credits, with no cheque reference in
                        // the label.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Receipts",
                            TransactionDate = purch.date,
                            creditAmount = purch.amount_paid,
                            transactionfile = "Receipts",
                            originalID = purch.receipts_id,
                            Description = purch.description
                        });
                    }

                    // The list now holds the TDS, payment and receipt rows for this account.
                    combinedtransactions = transactions;

                    // Sum of each side for the current-asset account.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance - TotalDebit + TotalCradit;
                    // The opening is balance - debits + credits, with the closing equal to
                    // balance; they are passed in the first and fifth slots with 0 in the other
                    // two, whatever their sign.
                    decimal cbalance = obalance + TotalDebit - TotalCradit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, obalance, 0, TotalDebit, TotalCradit, cbalance, 0);
                    // Same label update as every other branch.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }

                // **If the account is a Current Liability, fetch TDS, Payments and Receipts**
                if (AccountType == "Current Liabilities")
                {
                    // TDS rows for a current liability use the same projection and filter as for
                    // current assets.
                    foreach (var purch in model.TdsTransactionListById(cn, cpyID).Where(v => v.AccountId == accID && v.TransactionDate >= startDate && v.TransactionDate <= endDate)
                        .Select(s => new
                        {
                            receiptsAccountId = s.account_id,
                            TType = s.TransactionType,
                            ID = s.ID,
                            OriID = s.ID,
                            Date = s.TransactionDate,
                            TotalAmount = s.Amount,
                            Detail = s.Description
                        })
                        .ToList())
                    {
                        // The label comes from the row's account_id account; that account must
                        // exist.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == purch.receiptsAccountId);
                        // Credited, with the other account's name as the type.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.ID,
                            Transaction_type = accName.account_name,
                            TransactionDate = purch.Date,
                            creditAmount = purch.TotalAmount,
                            transactionfile = "TDS",
                            originalID = purch.OriID,
                            Description = purch.Detail
                        });
                    }
                    // **Fetch Payments**
                    foreach (var purch in model.PaymentListById(cpyID, cn).Where(v => v.account_id == accID && v.payment_date >= startDate && v.payment_date <= endDate).ToList())
                    {
                        // Unlike the current-asset block there is no flag here: every payment to
                        // this account within the range is taken.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Payment",
                            TransactionDate = purch.payment_date,
                            debitAmount = purch.amount_paid,
                            transactionfile = "Payment",
                            originalID = purch.payment_id,
                            Description = purch.description
                        });
                    }

                    // **Fetch Receipts**
                    foreach (var purch in model.ReceiptsListById(cpyID, cn).Where(v => v.account_id == accID && v.date >= startDate && v.date <= endDate).ToList())
                    {
                        // Likewise, every receipt for this account within the range is credited,
                        // with no flag check.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Receipts",
                            TransactionDate = purch.date,
                            creditAmount = purch.amount_paid,
                            transactionfile = "Receipts",
                            originalID = purch.receipts_id,
                            Description = purch.description
                        });
                    }

                    // The list now holds the liability rows.
                    combinedtransactions = transactions;

                    // Both totals include the TDS credits above.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance + TotalCradit - TotalDebit;
                    // The opening here was balance + credits - debits, and this gives back
                    // balance. For example, balance 8000, credits 3000 and debits 1000 give an
                    // opening of 10000 and a closing of 8000.
                    decimal cbalance = obalance - TotalCradit + TotalDebit;


                    // Of each opening and closing pair exactly one is set below; the others stay
                    // 0.
                    decimal incObalance = 0;
                    decimal incCobalance = 0;
                    decimal outObalance = 0;
                    decimal outCobalance = 0;

                    // Uses >= 0, so a zero opening lands in the first slot. The creditor/debtor
                    // block sends zero to the second slot instead.
                    if (obalance >= 0)
                    {
                        incObalance = obalance;
                    }
                    else
                    {
                        // A negative opening, for example -450, goes to the second slot as 450.
                        outObalance = Math.Abs(obalance);
                    }

                    // The closing figure is split by the same >= 0 rule.
                    if (cbalance >= 0)
                    {
                        incCobalance = cbalance;
                    }
                    else
                    {
                        // A negative closing figure is stored in the sixth slot as a positive
                        // magnitude.
                        outCobalance = Math.Abs(cbalance);
                    }

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, incObalance, outObalance, TotalDebit, TotalCradit, incCobalance, outCobalance);
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";

                }

                // **If the account is a Deposits(Assets), fetch Payments and Receipts**
                if (AccountType == "Deposits(Assets)")
                {
                    // Only payments flagged deposit_asset count for this account.
                    foreach (var purch in model.PaymentListById(cpyID, cn).Where(v => v.account_id == accID && v.deposit_asset == true && v.payment_date >= startDate && v.payment_date <= endDate).ToList())
                    {
                        // Each deposit payment is a debit, with the cheque reference on a second
                        // line.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Payment \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.payment_date,
                            debitAmount = purch.amount_paid,
                            transactionfile = "Payment",
                            originalID = purch.payment_id,
                            Description = purch.description
                        });
                    }

                    // **Fetch Receipts**
                    foreach (var purch in model.ReceiptsListById(cpyID, cn).Where(v => v.account_id == accID && v.deposit_asset == true && v.date >= startDate && v.date <= endDate).ToList())
                    {
                        // Receipts flagged deposit_asset are credits.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Receipts \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.date,
                            creditAmount = purch.amount_paid,
                            transactionfile = "Receipts",
                            originalID = purch.receipts_id,
                            Description = purch.description
                        });
                    }

                    // The list now holds the deposit rows.
                    combinedtransactions = transactions;

                    // Sum of both sides for the deposit account.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance - TotalDebit + TotalCradit;
                    // For example, balance 6000, debits 1000 and credits 400 give an opening of
                    // 5400 and a closing of 6000, passed in the first and fifth slots.
                    decimal cbalance = obalance + TotalDebit - TotalCradit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, obalance, 0, TotalDebit, TotalCradit, cbalance, 0);
                    // Same label update as every other branch.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }

                // **If the account is a Direct Expense, fetch TDS and Payments**
                if (AccountType == "Direct Expenses")
                {
                    // TDS rows for a direct expense account use the same AccountId filter as the
                    // other TDS loops.
                    foreach (var purch in model.TdsTransactionListById(cn, cpyID).Where(v => v.AccountId == accID && v.TransactionDate >= startDate && v.TransactionDate <= endDate)
                        .Select(s => new
                        {
                            receiptsAccountId = s.account_id,
                            TType = s.TransactionType,
                            ID = s.ID,
                            OriID = s.ID,
                            Date = s.TransactionDate,
                            TotalAmount = s.Amount,
                            Detail = s.Description
                        })
                        .ToList())
                    {
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == purch.receiptsAccountId);
                        // Recorded as a debit with the fixed text "TDS Paid" rather than an
                        // account name.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.ID,
                            Transaction_type = "TDS Paid",
                            TransactionDate = purch.Date,
                            debitAmount = purch.TotalAmount,
                            transactionfile = "TDS",
                            originalID = purch.OriID,
                            Description = purch.Detail
                        });
                    }
                    // **Fetch Payments**
                    foreach (var purch in model.PaymentListById(cpyID, cn).Where(v => v.account_id == accID && v.expense_direct == true && v.payment_date >= startDate && v.payment_date <= endDate).ToList())
                    {
                        // Only payments flagged expense_direct are taken; each is a debit.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Payment \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.payment_date,
                            debitAmount = purch.amount_paid,
                            transactionfile = "Payment",
                            originalID = purch.payment_id,
                            Description = purch.description
                        });
                    }

                    // The list now holds the direct-expense rows.
                    combinedtransactions = transactions;

                    // In this block every row is a debit, so TotalCradit stays 0 unless an earlier
                    // matching block added credits.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance - TotalDebit + TotalCradit;
                    // With no credits the opening is balance - debits: balance 9000 and debits
                    // 3000 give 6000, and the closing is back to 9000.
                    decimal cbalance = obalance + TotalDebit - TotalCradit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, obalance, 0, TotalDebit, TotalCradit, cbalance, 0);
                    // Same label update as every other branch.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }

                // **If the account is a Direct Income, fetch TDS and Receipts**
                if (AccountType == "Direct Income")
                {
                    // TDS rows for direct income are matched the same way as the other TDS loops.
                    foreach (var purch in model.TdsTransactionListById(cn, cpyID).Where(v => v.AccountId == accID && v.TransactionDate >= startDate && v.TransactionDate <= endDate)
                        .Select(s => new
                        {
                            receiptsAccountId = s.account_id,
                            TType = s.TransactionType,
                            ID = s.ID,
                            OriID = s.ID,
                            Date = s.TransactionDate,
                            TotalAmount = s.Amount,
                            Detail = s.Description
                        })
                        .ToList())
                    {
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == purch.receiptsAccountId);
                        // Labelled "TDS Received" but placed on the debit side.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.ID,
                            Transaction_type = "TDS Received",
                            TransactionDate = purch.Date,
                            debitAmount = purch.TotalAmount,
                            transactionfile = "TDS",
                            originalID = purch.OriID,
                            Description = purch.Detail
                        });
                    }

                    // **Fetch Receipts**
                    foreach (var purch in model.ReceiptsListById(cpyID, cn).Where(v => v.account_id == accID && v.income_direct == true && v.date >= startDate && v.date <= endDate).ToList())
                    {
                        // Receipts flagged income_direct are also debited here, so this block
                        // normally produces no credit rows.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Receipts   \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.date,
                            debitAmount = purch.amount_paid,
                            transactionfile = "Receipts",
                            originalID = purch.receipts_id,
                            Description = purch.description
                        });
                    }

                    // The list now holds the direct-income rows.
                    combinedtransactions = transactions;

                    // Only debits are expected here, as both loops above set debitAmount.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance - TotalCradit + TotalDebit;
                    // The opening was balance - credits + debits and the closing equals balance.
                    // For example, balance 50000 with debits 12000 gives an opening of 62000 and a
                    // closing of 62000 + 0 - 12000 = 50000, passed in the second and sixth slots.
                    decimal cbalance = obalance + TotalCradit - TotalDebit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, 0, obalance, TotalDebit, TotalCradit, 0, cbalance);
                    // Same label update as every other branch.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }

                // **If the account is a Duties & Taxes account, fetch Payments**
                if (AccountType == "Duties & Taxes")
                {
                    // **Fetch Payments**
                    foreach (var purch in model.PaymentListById(cpyID, cn).Where(v => v.account_id == accID && v.tax_account == true && v.payment_date >= startDate && v.payment_date <= endDate).ToList())
                    {
                        // Duties & Taxes shows only payments flagged tax_account, as debits; no
                        // receipts are read for this type.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Payment  \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.payment_date,
                            debitAmount = purch.amount_paid,
                            transactionfile = "Payment",
                            originalID = purch.payment_id,
                            Description = purch.description
                        });
                    }

                    // The list now holds the tax payment rows.
                    combinedtransactions = transactions;

                    // TotalCradit is 0 unless an earlier block also matched this account.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance - TotalDebit + TotalCradit;
                    // The closing equals balance; opening and closing go to the first and fifth
                    // slots, with no split by sign.
                    decimal cbalance = obalance + TotalDebit - TotalCradit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, obalance, 0, TotalDebit, TotalCradit, cbalance, 0);
                    // Same label update as every other branch.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }

                // **If the account is an Indirect Expense, fetch TDS and Payments**
                if (AccountType == "Expenses Indirect")
                {
                    // The type check above is an exact match on "Expenses Indirect"; TDS rows are
                    // then read the same way as for direct expenses.
                    foreach (var purch in model.TdsTransactionListById(cn, cpyID).Where(v => v.AccountId == accID && v.TransactionDate >= startDate && v.TransactionDate <= endDate)
                        .Select(s => new
                        {
                            receiptsAccountId = s.account_id,
                            TType = s.TransactionType,
                            ID = s.ID,
                            OriID = s.ID,
                            Date = s.TransactionDate,
                            TotalAmount = s.Amount,
                            Detail = s.Description
                        })
                        .ToList())
                    {
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == purch.receiptsAccountId);
                        // Debited with the fixed text "TDS Paid".
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.ID,
                            Transaction_type = "TDS Paid",
                            TransactionDate = purch.Date,
                            debitAmount = purch.TotalAmount,
                            transactionfile = "TDS",
                            originalID = purch.OriID,
                            Description = purch.Detail
                        });
                    }
                    // **Fetch Payments**
                    foreach (var purch in model.PaymentListById(cpyID, cn).Where(v => v.account_id == accID && v.expense_indirect == true && v.payment_date >= startDate && v.payment_date <= endDate).ToList())
                    {
                        // Only payments flagged expense_indirect are taken, as debits.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Payment \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.payment_date,
                            debitAmount = purch.amount_paid,
                            transactionfile = "Payment",
                            originalID = purch.payment_id,
                            Description = purch.description
                        });
                    }

                    // The list now holds the indirect-expense rows.
                    combinedtransactions = transactions;

                    // Totals of each side for the indirect-expense account.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance - TotalDebit + TotalCradit;
                    // For example, balance 4000 with debits 1500 gives an opening of 2500 and a
                    // closing of 4000, in the first and fifth slots.
                    decimal cbalance = obalance + TotalDebit - TotalCradit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, obalance, 0, TotalDebit, TotalCradit, cbalance, 0);
                    // Same label update as every other branch.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }

                // **If the account is a Income Indirect, fetch TDS and Receipts**
                if (AccountType == "Income Indirect")
                {
                    // TDS rows for indirect income use the same projection as for direct income.
                    foreach (var purch in model.TdsTransactionListById(cn, cpyID).Where(v => v.AccountId == accID && v.TransactionDate >= startDate && v.TransactionDate <= endDate)
                        .Select(s => new
                        {
                            receiptsAccountId = s.account_id,
                            TType = s.TransactionType,
                            ID = s.ID,
                            OriID = s.ID,
                            Date = s.TransactionDate,
                            TotalAmount = s.Amount,
                            Detail = s.Description
                        })
                        .ToList())
                    {
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == purch.receiptsAccountId);
                        // Debited with the fixed text "TDS Received".
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.ID,
                            Transaction_type = "TDS Received",
                            TransactionDate = purch.Date,
                            debitAmount = purch.TotalAmount,
                            transactionfile = "TDS",
                            originalID = purch.OriID,
                            Description = purch.Detail
                        });
                    }

                    // **Fetch Receipts**
                    foreach (var purch in model.ReceiptsListById(cpyID, cn).Where(v => v.account_id == accID && v.income_indirect == true && v.date >= startDate && v.date <= endDate).ToList())
                    {
                        // Receipts flagged income_indirect are debited, as in the direct-income
                        // block.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Receipts  \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.date,
                            debitAmount = purch.amount_paid,
                            transactionfile = "Receipts",
                            originalID = purch.receipts_id,
                            Description = purch.description
                        });
                    }

                    // The list now holds the indirect-income rows.
                    combinedtransactions = transactions;

                    // Both loops set debitAmount, so credits come only from an earlier matching
                    // block.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance - TotalCradit + TotalDebit;
                    // Same layout as direct income: the opening is balance - credits + debits, the
                    // closing equals balance, and both go to the second and sixth slots.
                    decimal cbalance = obalance + TotalCradit - TotalDebit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, 0, obalance, TotalDebit, TotalCradit, 0, cbalance);
                    // Same label update as every other branch.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }

                // **If the account is a Fixed Asset, fetch Payments**
                if (AccountType == "Fixed Assets")
                {
                    // **Fetch Payments**
                    foreach (var purch in model.PaymentListById(cpyID, cn).Where(v => v.account_id == accID && v.fixed_asset == true && v.payment_date >= startDate && v.payment_date <= endDate).ToList())
                    {
                        // Fixed assets show only payments flagged fixed_asset, as debits with the
                        // cheque reference.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Payment  \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.payment_date,
                            debitAmount = purch.amount_paid,
                            transactionfile = "Payment",
                            originalID = purch.payment_id,
                            Description = purch.description
                        });
                    }

                    // The list now holds the fixed-asset payment rows.
                    combinedtransactions = transactions;

                    // Sum of each side; credits are 0 unless an earlier block added rows.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance - TotalDebit + TotalCradit;
                    // For example, balance 75000 with debits 25000 gives an opening of 50000 and a
                    // closing of 75000, passed in the first and fifth slots.
                    decimal cbalance = obalance + TotalDebit - TotalCradit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, obalance, 0, TotalDebit, TotalCradit, cbalance, 0);
                    // Same label update as every other branch.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }

                // **If the account is a Loans & Advances(Asset), fetch Payments and Receipts**
                if (AccountType == "Loans & Advances(Asset)")
                {
                    // **Fetch Payments**
                    foreach (var purch in model.PaymentListById(cpyID, cn).Where(v => v.account_id == accID && v.deposit_loRA == true && v.payment_date >= startDate && v.payment_date <= endDate).ToList())
                    {
                        // Payments flagged deposit_loRA for this account are debits.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Payment  \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.payment_date,
                            debitAmount = purch.amount_paid,
                            transactionfile = "Payment",
                            originalID = purch.payment_id,
                            Description = purch.description
                        });
                    }

                    // **Fetch Receipts**
                    foreach (var purch in model.ReceiptsListById(cpyID, cn).Where(v => v.account_id == accID && v.deposit_loRA == true && v.date >= startDate && v.date <= endDate).ToList())
                    {
                        // Receipts with the same deposit_loRA flag are credits.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Receipts  \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.date,
                            creditAmount = purch.amount_paid,
                            transactionfile = "Receipts",
                            originalID = purch.receipts_id,
                            Description = purch.description
                        });
                    }

                    // The list now holds the loan-and-advance rows.
                    combinedtransactions = transactions;

                    // Totals of each side for the loan-and-advance account.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance - TotalDebit + TotalCradit;
                    // Opening and closing are placed in the first and fifth slots, with the
                    // closing equal to balance.
                    decimal cbalance = obalance + TotalDebit - TotalCradit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, obalance, 0, TotalDebit, TotalCradit, cbalance, 0);
                    // Same label update as every other branch.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }

                // **If the account is a Loan(Liability), fetch Receipts and Payments**
                if (AccountType == "Loan(Liability)")
                {
                    // **Fetch Receipts**
                    foreach (var purch in model.ReceiptsListById(cpyID, cn).Where(v => v.account_id == accID && v.loan_liablity == true && v.date >= startDate && v.date <= endDate).ToList())
                    {
                        // Receipts flagged loan_liablity are credits; the flag name is used as it
                        // stands.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Receipts  \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.date,
                            creditAmount = purch.amount_paid,
                            transactionfile = "Receipts",
                            originalID = purch.receipts_id,
                            Description = purch.description
                        });
                    }

                    // **Fetch Payments**
                    foreach (var purch in model.PaymentListById(cpyID, cn).Where(v => v.account_id == accID && v.loan_liablity == true && v.payment_date >= startDate && v.payment_date <= endDate).ToList())
                    {
                        // Payments with the same flag are debits, labelled "Payment" without a
                        // cheque reference.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Payment",
                            TransactionDate = purch.payment_date,
                            debitAmount = purch.amount_paid,
                            transactionfile = "Payment",
                            originalID = purch.payment_id,
                            Description = purch.description
                        });
                    }

                    // The list now holds the loan-liability rows.
                    combinedtransactions = transactions;

                    // Totals of each side for the loan-liability account.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance + TotalDebit - TotalCradit;
                    // The opening was balance + debits - credits, and this gives back balance. For
                    // example, balance 200000, debits 10000 and credits 30000 give an opening of
                    // 180000 and a closing of 200000, in the second and sixth slots.
                    decimal cbalance = obalance + TotalCradit - TotalDebit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, 0, obalance, TotalDebit, TotalCradit, 0, cbalance);
                    // Same label update as every other branch.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }

                // **If the account is a Purchase Account, fetch Purchases**
                if (AccountType == "Purchase Accounts")
                {
                    // **Fetch Purchases**
                    foreach (var purch in (from p in model.PurchasesListById(cpyID, cn)
                                           where p.account_id == accID && p.purchase_date >= startDate && p.purchase_date <= endDate
                                           select new
                                           {
                                               // The net value excludes both taxes: total 1180, gst
                                               // 180 and cess 0 give PurchaseWithoutGST 1000. Only
                                               // that net figure is debited below.
                                               ID = p.purchase_id,
                                               OriID = p.serialnumber,
                                               Date = p.purchase_date, // Keeping date if needed    
                                               TotalAmount = p.total_amount,
                                               account_id = p.account_id,
                                               GSTAmount = p.gst_amount,
                                               PurchaseWithoutGST = p.total_amount - p.gst_amount - p.cess_amount,
                                               Detail = p.detail
                                           }).ToList())
                    {
                        // The account named by the purchase's account_id is looked up again for
                        // each row; a missing account leaves accName null and the type test below
                        // throws.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == purch.account_id);
                        // The label is picked from that account's exact type: "Cash" for
                        // cash-in-hand, "Bank" for bank accounts, and the account's own name for
                        // anything else.
                        if (accName.account_type == "Cash-in-Hand")
                        {
                            // Cash case: debited at the net amount.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = purch.ID,
                                Transaction_type = "Cash",
                                TransactionDate = purch.Date,
                                debitAmount = purch.PurchaseWithoutGST,
                                transactionfile = "Purchase",
                                originalID = purch.OriID,
                                Description = purch.Detail
                            });
                        }
                        else if (accName.account_type == "Bank Accounts")
                        {
                            // Bank case: the same debit, only the label differs.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = purch.ID,
                                Transaction_type = "Bank",
                                TransactionDate = purch.Date,
                                debitAmount = purch.PurchaseWithoutGST,
                                transactionfile = "Purchase",
                                originalID = purch.OriID,
                                Description = purch.Detail
                            });
                        }
                        else
                        {
                            // Any other account type: the account name itself becomes the label.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = purch.ID,
                                Transaction_type = accName.account_name,
                                TransactionDate = purch.Date,
                                debitAmount = purch.PurchaseWithoutGST,
                                transactionfile = "Purchase",
                                originalID = purch.OriID,
                                Description = purch.Detail
                            });
                        }
                    }

                    // The list now holds the purchase-account rows.
                    combinedtransactions = transactions;

                    // Sum of both sides; here only debits are added.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance - TotalDebit + TotalCradit;
                    // For example, balance 40000 with net debits 15000 gives an opening of 25000
                    // and a closing of 40000, in the first and fifth slots.
                    decimal cbalance = obalance + TotalDebit - TotalCradit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, obalance, 0, TotalDebit, TotalCradit, cbalance, 0);
                    // Same label update as every other branch.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }

                // **If the account is a Sales Account, fetch Sales**
                if (AccountType == "Sales Accounts")
                {
                    // **Fetch Sales**
                    foreach (var p in (from s in model.SalesListById(cn, cpyID).Where(v => v.account_id == accID && v.sale_date >= startDate && v.sale_date <= endDate)
                                       select new
                                       {
                                           // Net sale value excludes GST and cess: total 2360, gst
                                           // 360 and cess 0 give 2000.
                                           ID = s.sale_id,
                                           OriID = s.serialnumber,
                                           Date = s.sale_date, // Keeping date if needed
                                           account_id = s.account_id,
                                           TotalAmount = s.total_amount,
                                           TotalGST = s.gst_amount,
                                           GSTAmount = s.gst_amount,
                                           SalesWithoutGST = s.total_amount - s.gst_amount - s.cess_amount,
                                           Detail = s.detail
                                       }).ToList())
                    {
                        // The sale's account is looked up for the label; it must exist, or the
                        // type test below throws.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == p.account_id);
                        // The same three-way label rule as for purchases, but every case credits
                        // the net amount.
                        if (accName.account_type == "Cash-in-Hand")
                        {
                            // Cash case, credited at the net value.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.ID,
                                Transaction_type = "Cash",
                                TransactionDate = p.Date,
                                creditAmount = p.SalesWithoutGST,
                                transactionfile = "Sales",
                                originalID = p.OriID,
                                Description = p.Detail
                            });
                        }
                        else if (accName.account_type == "Bank Accounts")
                        {
                            // Bank case, credited at the net value.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.ID,
                                Transaction_type = "Bank",
                                TransactionDate = p.Date,
                                creditAmount = p.SalesWithoutGST,
                                transactionfile = "Sales",
                                originalID = p.OriID,
                                Description = p.Detail
                            });
                        }
                        else
                        {
                            // Other account types: the account's name is used as the label.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.ID,
                                Transaction_type = accName.account_name,
                                TransactionDate = p.Date,
                                creditAmount = p.SalesWithoutGST,
                                transactionfile = "Sales",
                                originalID = p.OriID,
                                Description = p.Detail
                            });
                        }
                    }

                    // The list now holds the sales-account rows.
                    combinedtransactions = transactions;

                    // Only credits are added in this block.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance - TotalCradit + TotalDebit;
                    // The opening is balance - credits + debits, and the closing equals balance.
                    // For example, balance 90000 with credits 30000 gives an opening of 60000 and
                    // a closing of 90000, in the second and sixth slots.
                    decimal cbalance = obalance + TotalCradit - TotalDebit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, 0, obalance, TotalDebit, TotalCradit, 0, cbalance);
                    // Same label update as every other branch.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }

                // **If the account is a ServiceIncome, fetch Service Invoices**
                if (AccountType == "ServiceIncome")
                {
                    // **Fetch Service Invoices**
                    foreach (var p in (from s in model.InvoiceListById(cpyID, cn).Where(v => v.account_id == accID && v.service_date >= startDate && v.service_date <= endDate)
                                       select new
                                       {
                                           // Service income is netted the same way as sales: total
                                           // minus gst_amount minus cess_amount.
                                           OriID = s.serialnumber,
                                           ID = s.invoice_id,
                                           Date = s.service_date, // Keeping date if needed
                                           TotalAmount = s.total_amount,
                                           account_id = s.account_id,
                                           TotalGST = s.gst_amount,
                                           GSTAmount = s.gst_amount,
                                           SalesWithoutGST = s.total_amount - s.gst_amount - s.cess_amount,
                                           Detail = s.detail
                                       }).ToList())
                    {
                        // Looks up the invoice's account for the label; a missing account makes
                        // the type test throw.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == p.account_id);
                        // Label choice follows the same exact type strings as the sales block.
                        if (accName.account_type == "Cash-in-Hand")
                        {
                            // Credited at the net value, with "Services" as the source file.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.ID,
                                Transaction_type = "Cash",
                                TransactionDate = p.Date,
                                creditAmount = p.SalesWithoutGST,
                                transactionfile = "Services",
                                originalID = p.OriID,
                                Description = p.Detail
                            });
                        }
                        else if (accName.account_type == "Bank Accounts")
                        {
                            // Bank case of the same credit.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.ID,
                                Transaction_type = "Bank",
                                TransactionDate = p.Date,
                                creditAmount = p.SalesWithoutGST,
                                transactionfile = "Services",
                                originalID = p.OriID,
                                Description = p.Detail
                            });
                        }
                        else
                        {
                            // Other account types are labelled by account name.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.ID,
                                Transaction_type = accName.account_name,
                                TransactionDate = p.Date,
                                creditAmount = p.SalesWithoutGST,
                                transactionfile = "Services",
                                originalID = p.OriID,
                                Description = p.Detail
                            });
                        }
                    }

                    // The list now holds the service-income rows.
                    combinedtransactions = transactions;

                    // Totals of each side for the service-income account.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance - TotalCradit + TotalDebit;
                    // Same second-and-sixth-slot layout as sales, with the closing equal to
                    // balance.
                    decimal cbalance = obalance + TotalCradit - TotalDebit;

                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, 0, obalance, TotalDebit, TotalCradit, 0, cbalance);
                    // Same label update as every other branch.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }

                // **If the account is a GST Payable Account, fetch Sales, Services, Purchase, their Returns, Payments and Receipts **
                if (AccountName == "GST Payable Account")
                {
                    //**Fetch Sales **
                    foreach (var p in (from s in model.SalesListById(cn, cpyID).Where(v => v.account_id == accID && v.sale_date >= startDate && v.sale_date <= endDate)
                                       select new
                                       {
                                           // This block is chosen by the exact, case-sensitive
                                           // account name, not by its type. Here the tax amount is
                                           // what counts: gst 180 plus cess 20 gives GSTAmount
                                           // 200, and that value is debited for each sale below.
                                           ID = s.sale_id,
                                           OriID = s.serialnumber,
                                           Date = s.sale_date, // Keeping date if needed
                                           account_id = s.account_id,
                                           TotalAmount = s.total_amount,
                                           TotalGST = s.gst_amount,
                                           GSTAmount = s.gst_amount + s.cess_amount,
                                           SalesWithoutGST = s.total_amount - s.gst_amount - s.cess_amount,
                                           Detail = s.detail
                                       }).ToList())
                    {
                        // Looks up the sale's account for the label; a missing account makes
                        // accName null.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == p.account_id);
                        // The same Cash / Bank / account-name label rule as the other blocks.
                        if (accName.account_type == "Cash-in-Hand")
                        {
                            // Sales tax is debited in every case.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.ID,
                                Transaction_type = "Cash",
                                TransactionDate = p.Date,
                                debitAmount = p.GSTAmount,
                                transactionfile = "Sales",
                                originalID = p.OriID,
                                Description = p.Detail
                            });
                        }
                        else if (accName.account_type == "Bank Accounts")
                        {
                            // Bank case, debited at the sale's tax amount.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.ID,
                                Transaction_type = "Bank",
                                TransactionDate = p.Date,
                                debitAmount = p.GSTAmount,
                                transactionfile = "Sales",
                                originalID = p.OriID,
                                Description = p.Detail
                            });
                        }
                        else
                        {
                            // Other account types: the account name becomes the label.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.ID,
                                Transaction_type = accName.account_name,
                                TransactionDate = p.Date,
                                debitAmount = p.GSTAmount,
                                transactionfile = "Sales",
                                originalID = p.OriID,
                                Description = p.Detail
                            });
                        }
                    }

                    //**Fetch Purchases **
                    foreach (var p in (from p in model.PurchasesListById(cpyID, cn)
                                       where p.account_id == accID && p.purchase_date >= startDate && p.purchase_date <= endDate
                                       select new
                                       {
                                           // For purchases GSTAmount also includes cess: gst 90
                                           // plus cess 10 gives 100, and that value is credited
                                           // below.
                                           ID = p.purchase_id,
                                           OriID = p.serialnumber,
                                           Date = p.purchase_date, // Keeping date if needed
                                           TotalAmount = p.total_amount,
                                           account_id = p.account_id,
                                           GSTAmount = p.gst_amount + p.cess_amount,
                                           PurchaseWithoutGST = p.total_amount - p.gst_amount,
                                           Detail = p.detail
                                       }).ToList())
                    {
                        // The purchase's account is looked up for the label.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == p.account_id);
                        // The label rule matches the sales loop, but purchase tax goes to the
                        // credit side.
                        if (accName.account_type == "Cash-in-Hand")
                        {
                            // Cash case credits the purchase's tax.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.ID,
                                Transaction_type = "Cash",
                                TransactionDate = p.Date,
                                creditAmount = p.GSTAmount,
                                transactionfile = "Purchase",
                                originalID = p.OriID,
                                Description = p.Detail
                            });
                        }
                        else if (accName.account_type == "Bank Accounts")
                        {
                            // Bank case credits the purchase's tax.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.ID,
                                Transaction_type = "Bank",
                                TransactionDate = p.Date,
                                creditAmount = p.GSTAmount,
                                transactionfile = "Purchase",
                                originalID = p.OriID,
                                Description = p.Detail
                            });
                        }
                        else
                        {
                            // Any other type is labelled by name and credited.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.ID,
                                Transaction_type = accName.account_name,
                                TransactionDate = p.Date,
                                creditAmount = p.GSTAmount,
                                transactionfile = "Purchase",
                                originalID = p.OriID,
                                Description = p.Detail
                            });
                        }
                    }

                    //**Fetch Services**
                    foreach (var p in (from s in model.InvoiceListById(cpyID, cn).Where(v => v.account_id == accID && v.service_date >= startDate && v.service_date <= endDate)
                                       select new
                                       {
                                           // Service invoice tax is gst_amount plus cess_amount,
                                           // handled like sales.
                                           OriID = s.serialnumber,
                                           ID = s.invoice_id,
                                           Date = s.service_date, // Keeping date if needed
                                           account_id = s.account_id,
                                           TotalAmount = s.total_amount,
                                           TotalGST = s.gst_amount,
                                           GSTAmount = s.gst_amount + s.cess_amount,
                                           SalesWithoutGST = s.total_amount - s.gst_amount,
                                           Detail = s.detail
                                       }).ToList())
                    {
                        // The invoice's account is looked up for the label.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == p.account_id);
                        // Same label rule as for sales.
                        if (accName.account_type == "Cash-in-Hand")
                        {
                            // Service tax is debited, like sales tax.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.ID,
                                Transaction_type = "Cash",
                                TransactionDate = p.Date,
                                debitAmount = p.GSTAmount,
                                transactionfile = "Services",
                                originalID = p.OriID,
                                Description = p.Detail
                            });
                        }
                        else if (accName.account_type == "Bank Accounts")
                        {
                            // Bank case debit of the service tax.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.ID,
                                Transaction_type = "Bank",
                                TransactionDate = p.Date,
                                debitAmount = p.GSTAmount,
                                transactionfile = "Services",
                                originalID = p.OriID,
                                Description = p.Detail
                            });
                        }
                        else
                        {
                            // Other account types, labelled by name.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.ID,
                                Transaction_type = accName.account_name,
                                TransactionDate = p.Date,
                                debitAmount = p.GSTAmount,
                                transactionfile = "Services",
                                originalID = p.OriID,
                                Description = p.Detail
                            });
                        }
                    }

                    // **Fetch Purchase Returns**
                    foreach (var p in model.PurchaseReturnListById(cpyID, cn).Where(v => v.account_id == accID && v.Date >= startDate && v.Date <= endDate).ToList())
                    {
                        // The return's account is looked up for the label; it must exist.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == p.account_id);
                        // Same three-way label rule as above.
                        if (accName.account_type == "Cash-in-Hand")
                        {
                            // Purchase-return tax (gst_amount plus cess_amount) is debited, the
                            // opposite side to purchase tax.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.serialnumber,
                                Transaction_type = "Cash",
                                TransactionDate = p.Date,
                                debitAmount = p.gst_amount + p.cess_amount,
                                transactionfile = "PurchaseReturn",
                                originalID = p.purchase_Rid,
                                Description = p.reason
                            });
                        }
                        else if (accName.account_type == "Bank Accounts")
                        {
                            // Bank case, the same debit.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.serialnumber,
                                Transaction_type = "Bank",
                                TransactionDate = p.Date,
                                debitAmount = p.gst_amount + p.cess_amount,
                                transactionfile = "PurchaseReturn",
                                originalID = p.purchase_Rid,
                                Description = p.reason
                            });

                        }
                        else
                        {
                            // Other types, labelled by account name.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.serialnumber,
                                Transaction_type = accName.account_name,
                                TransactionDate = p.Date,
                                debitAmount = p.gst_amount + p.cess_amount,
                                transactionfile = "PurchaseReturn",
                                originalID = p.purchase_Rid,
                                Description = p.reason
                            });

                        }
                    }

                    // **Fetch Sales Returns**
                    foreach (var p in model.SalesReturnListById(cpyID, cn).Where(v => v.account_id == accID && v.Date >= startDate && v.Date <= endDate).ToList())
                    {
                        // The return's account is looked up for the label.
                        var accName = model.FinancialList(cn, cpyID).FirstOrDefault(v => v.account_id == p.account_id);
                        // Same label rule as for purchase returns.
                        if (accName.account_type == "Cash-in-Hand")
                        {
                            // Sales-return tax is credited, the opposite side to sales tax.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.serialnumber,
                                Transaction_type = "Cash",
                                TransactionDate = p.Date,
                                creditAmount = p.gst_amount + p.cess_amount,
                                transactionfile = "SalesReturn",
                                originalID = p.sales_Rid,
                                Description = p.reason
                            });
                        }
                        else if (accName.account_type == "Bank Accounts")
                        {
                            // Bank case, the same credit.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.serialnumber,
                                Transaction_type = "Bank",
                                TransactionDate = p.Date,
                                creditAmount = p.gst_amount + p.cess_amount,
                                transactionfile = "SalesReturn",
                                originalID = p.sales_Rid,
                                Description = p.reason
                            });
                        }
                        else
                        {
                            // Other types, labelled by account name.
                            transactions.Add(new Transaction
                            {
                                Accountid = accID,
                                Voucherno = p.serialnumber,
                                Transaction_type = accName.account_name,
                                TransactionDate = p.Date,
                                creditAmount = p.gst_amount + p.cess_amount,
                                transactionfile = "SalesReturn",
                                originalID = p.sales_Rid,
                                Description = p.reason
                            });
                        }
                    }


                    // **Fetch Payments made against GST on services received**

                    var accountId = model.FinancialList(cn, cpyID)
                        .Where(a => a.account_type == "Indirect Expenses" && a.account_name?.Trim().Equals("GST on Services Received", StringComparison.OrdinalIgnoreCase) == true).FirstOrDefault();


                    // The comparison is against the id of the first account typed "Indirect
                    // Expenses" whose trimmed name equals "GST on Services Received", ignoring
                    // case. When none exists the right side is null, so no payment with a non-null
                    // account_id matches.
                    var gstpurch = model.PaymentListById(cpyID, cn)
             .Where(v => v.account_id == accountId?.account_id && v.payment_date >= startDate && v.payment_date <= endDate )
             .ToList();
                    // Each payment found this way is added once.
                    foreach (var purch in gstpurch) 
                    {
                        // These payments are debits, tagged with this GST account's id rather than
                        // the expense account's.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Payment  \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.payment_date,
                            debitAmount = purch.amount_paid,
                            transactionfile = "Payment",
                            originalID = purch.payment_id,
                            Description = purch.description
                        });
                    }

                    // **Fetch Receipts against GST on services**
                 

                    var accountIdrep = model.FinancialList(cn, cpyID)
                     .Where(a => a.account_type == "Indirect Incomes" && a.account_name?.Trim().Equals("GST on Services", StringComparison.OrdinalIgnoreCase) == true).FirstOrDefault();

                        

                        // Same lookup pattern for receipts: the first "Indirect Incomes" account
                        // whose trimmed name equals "GST on Services", ignoring case; if none
                        // exists no receipt matches.
                        var gstrecrep = model.ReceiptsListById(cpyID, cn)
              .Where(v => v.account_id == accountIdrep?.account_id && v.date >= startDate && v.date <= endDate)
              .ToList();
                    // Each receipt found this way is added once.
                    foreach (var purch in gstrecrep) 
                    {
                        // These receipts are credits.
                        transactions.Add(new Transaction
                        {
                            Accountid = accID,
                            Voucherno = purch.serialnumber,
                            Transaction_type = "Receipts \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.date,
                            creditAmount = purch.amount_paid,
                            transactionfile = "Receipts",
                            originalID = purch.receipts_id,
                            Description = purch.description
                        });
                    }

                    // If an earlier type-based block also matched this account, the list already
                    // holds its rows, and they are all totalled and bound again here.
                    combinedtransactions = transactions;

                    // Totals of each side across every GST row.
                    var TotalDebit = combinedtransactions.Sum(p => p.debitAmount); // Get the sum directly
                    var TotalCradit = combinedtransactions.Sum(p => p.creditAmount); // Get the sum directly



                    // Total balance calculation for debit and credit
                    decimal obalance = account.balance + TotalDebit - TotalCradit;
                    // The opening was balance + debits - credits, and this gives back balance. For
                    // example, balance 5000, debits 2000 and credits 3500 give an opening of 3500
                    // and a closing of 5000.
                    decimal cbalance = obalance + TotalCradit - TotalDebit;

                    // Exactly one of each pair is set below by sign; the others stay 0.
                    decimal incObalance = 0;
                    decimal outObalance = 0;
                    decimal incCbalance = 0;
                    decimal outCbalance = 0;

                    // Zero or a positive opening goes to the first slot, the same >= 0 rule as for
                    // current liabilities.
                    if (obalance >= 0)
                    {
                        incObalance = obalance;
                    }
                    else
                    {
                        // A negative opening, for example -800, is passed as 800 in the second
                        // slot.
                        outObalance = Math.Abs(obalance);
                    }
                    // The closing figure is split by the same rule.
                    if (cbalance >= 0)
                    {
                        incCbalance = cbalance;
                    }
                    else
                    {
                        // A negative closing figure becomes its magnitude in the sixth slot.
                        outCbalance = Math.Abs(cbalance);
                    }


                    //  Bind the updated transaction data to the grid
                    BindTransactionGrid(combinedtransactions, incObalance, outObalance, TotalDebit, TotalCradit, incCbalance, outCbalance);
                    // The title uses the account name, which is also what selected this block.
                    lblReportTitle.Text = $"Transaction Report for {AccountName.ToUpper()} ";
                    // The range is printed with the culture's date separator, like every other
                    // block.
                    lblDateRange.Text = $"Date Range from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy} ";
                }
            }
        }
    }
}
