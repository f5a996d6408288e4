/*
 * Builds a ledger for one selected account and passes its rows and balance figures to
 * GenerateExcelReport when the Excel export button is clicked. The handler opens one SQLite
 * connection and loads the chosen account through the models class. It stores that account's name,
 * type and id on the control. A run of independent if blocks keyed on the type, plus one keyed on
 * the GST payable name, then reads purchases, sales, returns, payments, receipts, contra entries,
 * invoices and TDS rows, turns each into a Transaction with either a debit or a credit amount, and
 * sums both sides. All blocks append to one shared list, and each works its opening figure
 * backwards from the stored balance, so its closing figure comes out equal to that balance.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.reports
{
    public partial class AccountReportControl : UserControl
    {

        /// <summary>
        /// Click handler for the export button. It does not narrow rows by the date pickers: every
        /// matching row is collected, and the chosen dates are only stored in StartDate1 and
        /// EndDate1 and handed on to GenerateExcelReport. If the account is not found, or its type
        /// and name match none of the blocks below, the handler ends without producing a report and
        /// without showing a message.
        /// </summary>
        private void BtnExportExcel_Click(object sender, EventArgs e)
        {


            // A single models instance serves every query in the handler. GetDBpath is called on
            // the class itself to locate the database file that the connection string points at.
            var model = new models();

            var dbpath = models.GetDBpath();
            // The one connection is shared by all the queries below. The using block closes it
            // when the handler exits, whether through the early return, normal completion or an
            // exception thrown while rows are being built.
            using (var connection = new SQLiteConnection("Data Source=" + dbpath))
            {
                // The connection is opened once before any list method runs, because every model
                // call below receives this same connection as an argument.
                connection.Open();
                // The initializer gathers the query values and, through chained assignment, also
                // sets StartDate1 and EndDate1 on the control. Date drops the time part, so a
                // picker showing 15 March 14:30 becomes the DateOnly 15 March. A null CompanyID
                // falls back to company 1. A null SelectedValue becomes 0 through Convert.ToInt32,
                // while a non-numeric value throws.
                var parameters = new
                {
                    startDate = StartDate1 = DateOnly.FromDateTime(dtpStartDate.Value.Date),
                    endDate = EndDate1 = DateOnly.FromDateTime(dtpEndDate.Value.Date),
                    Companyid = CompanyID.GetValueOrDefault(1),
                    accountId = Convert.ToInt32(cmbAccount.SelectedValue)
                };
                // This is the shared accumulator: every block below appends to this one list. If
                // two blocks match the same account, the rows added by the first are still present
                // when the second computes its totals.
                var transactions = new List<Transaction>();
                // transsacts starts empty, but each block later points it at the same list object
                // as transactions rather than at a copy, so sums over transsacts see every row
                // added so far.
                var transsacts = new List<Transaction>();
                // The selected account is found among the company's accounts by id. Its balance is
                // the anchor for every opening and closing figure below. FinancialList is queried
                // again later whenever a row needs the name or type of another account.
                var selaccount = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == parameters.accountId);
                // A missing account stops everything, for example when the selection converted to
                // 0 and no account has that id.
                if (selaccount == null)
                {
                    // The handler returns before any rows are built, so no export takes place.
                    return;
                }
                // These values are kept on the control, and the whole if chain below reads
                // AccountType and AccountName from them. The selected account's type therefore
                // decides which block or blocks run.
                AccountName = selaccount.account_name;
                AccountType = selaccount.account_type;
                AccountID = parameters.accountId;
                // This name keeps the GST payable account out of the party block. That account is
                // handled instead by the name-keyed block at the end of the handler.
                string gstname = "GST Payable Account";
                // This is the party ledger for supplier and customer accounts. Contains uses exact
                // string equality, so the type text must match in case, spacing and bracketed
                // suffix. An account with a party type but the GST payable name skips this block.
                if (new string[] { "Sundry Creditors(Suppliers)", "Sundry Debtors(customers)", "Sundry Debtors(Services)" }.Contains(AccountType) && AccountName != gstname)
                {
                    // Only purchases posted against this party are kept. The Where stays deferred
                    // until the Select below is materialised with ToList.
                    var purchases = model.PurchasesListById(parameters.Companyid, connection)
                            .Where(purchase => purchase.account_id == parameters.accountId);
                    // Amounts are rounded to whole units with MidpointRounding.AwayFromZero:
                    // 1234.50 becomes 1235, 1234.49 becomes 1234, and -2.5 becomes -3. Only this
                    // party block rounds its purchase figures; every other block uses total_amount
                    // as stored.
                    var pursales = purchases.Select(p => new
                    {
                        ID = p.purchase_id,
                        Serial = p.serialnumber,
                        Date = p.purchase_date,
                        PurchaseWithoutGST = Decimal.Round(p.total_amount, 0, MidpointRounding.AwayFromZero),
                        GSTAmount = Decimal.Round(p.gst_amount, 0, MidpointRounding.AwayFromZero),

                        OriID = p.total_amount,
                        Details = p.detail
                    }).ToList();

                    // Each purchase becomes one credit row for the party. Voucherno carries the
                    // purchase id, and originalID carries the total amount.
                    foreach (var purchase in pursales)
                    {

                        // Math.Abs makes the credit non-negative, so a rounded total of -250 is
                        // credited as 250 rather than as a negative credit.
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purchase.ID,
                            Transaction_type = "Purchase",
                            TransactionDate = purchase.Date,
                            creditAmount = Math.Abs(purchase.PurchaseWithoutGST),
                            transactionfile = "Purchase",
                            originalID = purchase.OriID,
                            Description = purchase.Details
                        });
                    }
                    // Purchase returns are matched on creditid equal to this party. They are
                    // debited, the opposite side from the purchases above.
                    var purchasereturns = model.PurchaseReturnListById(parameters.Companyid, connection
                                            ).Where(purchase => purchase.creditid == parameters.accountId).ToList();

                    foreach (var purchase in purchasereturns)
                    {

                        // For returns, the voucher number is the return's serial number and
                        // originalID is the return id, unlike purchases, where Voucherno is the
                        // purchase id.
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purchase.serialnumber,
                            Transaction_type = "Purchase Return",
                            TransactionDate = purchase.Date,
                            debitAmount = purchase.amount,
                            transactionfile = "PurchaseReturn",
                            originalID = purchase.purchase_Rid,
                            Description = purchase.reason
                        });
                    }

                    // Payments posted to this party become debit rows at amount_paid.
                    var payments = model.PaymentListById(parameters.Companyid, connection
                        ).Where(x => x.account_id == parameters.accountId).ToList();

                    foreach (var payment in payments)
                    {

                        // The embedded newline puts the cheque reference on a second line of the
                        // label. Cheque 1234, for example, gives "Payment  " followed by "
                        // refno:-1234" on the next line.
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = payment.serialnumber,
                            Transaction_type = "Payment  \n refno:-" + payment.Chequeno,
                            TransactionDate = payment.payment_date,
                            debitAmount = payment.amount_paid,
                            transactionfile = "Payment",
                            originalID = payment.payment_id,
                            Description = payment.description

                        });
                    }

                    // Sales to this party are debited at total_amount as stored, without the
                    // rounding applied to purchases above.
                    var sales = model.SalesListById(connection, parameters.Companyid).Where(s => s.account_id == parameters.accountId)
                           .Select(s => new
                           {
                               ID = s.sale_id,
                               Serial = s.serialnumber,
                               Date = s.sale_date,
                               SalesWithoutGST = s.total_amount,
                               GSTAmount = s.gst_amount,
                               gstt = s.gst_amount,
                               OriID = s.total_amount,
                               Details = s.detail,
                           }).ToList();
                    foreach (var sale in sales)

                    {
                        // Sales rows are debits, and both Transaction_type and transactionfile are
                        // set to "Sales".
                        transactions.Add(new Transaction

                        {
                            Accountid = parameters.accountId,
                            Voucherno = sale.ID,
                            Transaction_type = "Sales",
                            TransactionDate = sale.Date,
                            debitAmount = sale.SalesWithoutGST,
                            transactionfile = "Sales",
                            originalID = sale.OriID,
                            Description = sale.Details

                        });


                    }
                    // Sales returns are matched on debitid equal to this party. They are credited,
                    // the side opposite the sales debits.
                    var salesreturns = model.SalesReturnListById(parameters.Companyid, connection
                             ).Where(purchase => purchase.debitid == parameters.accountId).ToList();

                    foreach (var purchase in salesreturns)
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purchase.serialnumber,
                            Transaction_type = "Sales Return",
                            TransactionDate = purchase.Date,
                            creditAmount = purchase.amount,
                            transactionfile = "SalesReturn",
                            originalID = purchase.sales_Rid,
                            Description = purchase.reason
                        });
                    }
                    // Receipts from this party are credit rows. Like payments, they carry the
                    // cheque reference on a second label line.
                    var receitps = model.ReceiptsListById(parameters.Companyid, connection
                           ).Where(t => t.account_id == parameters.accountId).ToList();
                    foreach (var receipt in receitps)
                    {
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = receipt.serialnumber,
                            Transaction_type = "Receipts  \nrefno:-" + receipt.Chequeno,
                            TransactionDate = receipt.date,
                            creditAmount = receipt.amount_paid,

                            transactionfile = "Receipts",
                            originalID = receipt.receipts_id,
                            Description = receipt.description
                        });
                    }
                    // Service invoices for this party are debited like sales, but each row is
                    // tagged "Services" in both type and file. Voucherno is the invoice id, and
                    // originalID is the invoice total.
                    var salRecc = model.InvoiceListById(parameters.Companyid, connection).Where(s => s.account_id == parameters.accountId)
                           .Select(s => new
                           {
                               ID = s.invoice_id,
                               Serial = s.serialnumber,
                               Date = s.service_date,
                               SalesWithoutGST = s.total_amount,
                               GSTAmount = s.gst_amount,
                               gstt = s.gst_amount,
                               OriID = s.total_amount,
                               Details = s.detail,
                           }).ToList();
                    foreach (var sale in salRecc)
                    {
                        transactions.Add(new Transaction

                        {
                            Accountid = parameters.accountId,
                            Voucherno = sale.ID,
                            Transaction_type = "Services",
                            TransactionDate = sale.Date,
                            debitAmount = sale.SalesWithoutGST,
                            transactionfile = "Services",
                            originalID = sale.OriID,
                            Description = sale.Details

                        });
                    }

                    // TDS transactions for this party are projected to the few fields the rows
                    // need. The query still runs lazily until ToList below.
                    var tdsList = model.TdsTransactionListById(connection, parameters.Companyid).Where(x => x.account_id == parameters.accountId).Select(s => new
                    {
                        TType = s.TransactionType,
                        ID = s.ID,
                        OriID = s.ID,
                        Date = s.TransactionDate,
                        TotalAmount = s.Amount,
                        Details = s.Description

                    });

                    // ToList runs the TDS query once before the loop starts.
                    foreach (var tr in tdsList.ToList())
                    {
                        // The row side depends on the TransactionType text. "TDS Deduction" is
                        // debited and "TDS Receipt" is credited. Any other value matches neither
                        // branch, and no row is added for it.
                        if (tr.TType == "TDS Deduction")
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = tr.ID,
                                Transaction_type = "TDS Deducted",
                                TransactionDate = tr.Date,
                                debitAmount = tr.TotalAmount,

                                transactionfile = "TDS",
                                originalID = tr.OriID,
                                Description = tr.Details
                            });
                        }
                        else if (tr.TType == "TDS Receipt")
                        {
                            // A TDS receipt is credited and relabelled "TDS Collected". The TDS id
                            // fills both Voucherno and originalID.
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = tr.ID,
                                Transaction_type = "TDS Collected",
                                TransactionDate = tr.Date,
                                creditAmount = tr.TotalAmount,

                                transactionfile = "TDS",
                                originalID = tr.OriID,
                                Description = tr.Details
                            });
                        }
                    }

                    // From this point the totals cover every row the party block collected,
                    // because transsacts now refers to the same list.
                    transsacts = transactions;

                    // Each row fills only one side, and the other side keeps its default of 0. A
                    // purchase row therefore adds its amount to Totalcredit and nothing to
                    // Totaldebit.
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    // The opening figure is worked back from the stored balance as balance −
                    // debits + credits. A balance of 500 with debits of 300 and credits of 200
                    // gives an opening of 400.
                    var Openingbalancedr = selaccount.balance - Totaldebit + Totalcredit;
                    // Adding the movement back gives the closing figure: 400 + 300 − 200 = 500.
                    // The closing always equals the stored balance it started from.
                    var Closingbalance = Openingbalancedr + Totaldebit - Totalcredit;
                    // Only one figure of each opening pair and one of each closing pair is set.
                    // The other stays 0.
                    decimal OpeningcreditBalance = 0, OpeningdebitBalance = 0, ClosingcreditBalance = 0, ClosingdebitBalance = 0;
                    // Only a strictly positive value counts as a debit balance. Zero and negative
                    // values fall to the credit branch, so a zero opening is reported as credit 0.
                    if (Openingbalancedr > 0)
                    {
                        OpeningdebitBalance = Openingbalancedr;
                    }
                    else
                    {
                        // Abs puts a credit balance into the credit column as a positive number:
                        // an opening of -50 becomes credit 50.
                        OpeningcreditBalance = Math.Abs(Openingbalancedr);

                    }
                    // The closing figure is split by the same strict sign test as the opening.
                    if (Closingbalance > 0)
                    {
                        ClosingdebitBalance = Closingbalance;
                    }
                    else
                    {
                        // Take a balance of -100, debits of 0 and credits of 50. The opening is
                        // -50, reported as credit 50, and the closing is -100, reported as credit
                        // 100.
                        ClosingcreditBalance = Math.Abs(Closingbalance);

                    }
                    // Going by the names passed here, the arguments run: rows, start date, end
                    // date, opening debit, opening credit, period debit, period credit, closing
                    // debit, closing credit. The blocks below fill the same positions.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, OpeningdebitBalance, OpeningcreditBalance,
                        Totaldebit, Totalcredit, ClosingdebitBalance, ClosingcreditBalance);

                }
                // This is the cash book. It holds the cash account's own purchases, sales, returns
                // and invoices, plus payments and receipts picked by the type of account they
                // name, and contra entries on either side of the cash account.
                if (AccountType == "Cash-in-Hand")
                {

                    // Purchases posted to the cash account are credited at their unrounded
                    // total_amount.
                    var purchases = model.PurchasesListById(parameters.Companyid, connection)
                                .Where(s => s.account_id == parameters.accountId)
                        .Select(p => new
                        {
                            ID = p.purchase_id,
                            Serial = p.serialnumber,
                            Date = p.purchase_date,
                            PurchaseWithoutGST = p.total_amount,
                            GSTAmount = p.gst_amount,
                            OriID = p.total_amount,
                            Details = p.detail
                        }).ToList();

                    // One credit row is added per purchase. Voucherno is the purchase id, and
                    // originalID is the total.
                    foreach (var purchase in purchases)
                    {
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purchase.ID,
                            Transaction_type = "Purchase",
                            TransactionDate = purchase.Date,
                            creditAmount = purchase.PurchaseWithoutGST,
                            transactionfile = "Purchase",
                            originalID = purchase.OriID,
                            Description = purchase.Details
                        });
                    }


                    // This builds the ids of every account whose type is exactly "Bank Accounts".
                    // The list is made once here and used to screen both payments and receipts in
                    // this block.
                    var bankAccountIds = model.FinancialList(connection, parameters.Companyid).Where(a => new List<string>
                                      { "Bank Accounts" }.Contains(a.account_type)).Select(a => a.account_id).ToList();
                    // This filter does not test against the selected id. It keeps every payment
                    // whose account is not a bank account, so payments to parties, expenses and
                    // any other non-bank account all enter this cash ledger as credits.
                    var payments = model.PaymentListById(parameters.Companyid, connection)
                                .Where(a => !bankAccountIds.Contains(a.account_id));

                    foreach (var purch in payments)
                    {
                        // FinancialList is queried again for each payment to find the counterpart
                        // account. The code expects that account to exist, since bankrec's name is
                        // used without a null check.
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == purch.account_id);
                        // The label is the counterpart account's name plus the cheque reference on
                        // a new line. A payment to an account named Rent with cheque 55, for
                        // example, shows "Rent " and then "refno:-55".
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purch.serialnumber,
                            Transaction_type = bankrec.account_name + " \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.payment_date,
                            creditAmount = purch.amount_paid,

                            transactionfile = "Payment",
                            originalID = purch.payment_id,
                            Description = purch.description

                        });
                    }

                    // Sales posted to the cash account are debited at total_amount.
                    var salRec = model.SalesListById(connection, parameters.Companyid)
                                .Where(s => s.account_id == parameters.accountId)
                           .Select(s => new
                           {
                               ID = s.sale_id,
                               Serial = s.serialnumber,
                               Date = s.sale_date,
                               SalesWithoutGST = s.total_amount,
                               GSTAmount = s.gst_amount,
                               gstt = s.gst_amount,
                               OriID = s.total_amount,
                               Details = s.detail,
                           }).ToList();
                    foreach (var sale in salRec)
                    {

                        transactions.Add(new Transaction

                        {
                            Accountid = parameters.accountId,
                            Voucherno = sale.ID,
                            Transaction_type = "Sales",
                            TransactionDate = sale.Date,
                            debitAmount = sale.SalesWithoutGST,
                            transactionfile = "Sales",
                            originalID = sale.OriID,
                            Description = sale.Details

                        });


                    }
                    // Receipts are screened the same way as payments: every receipt not posted to
                    // a bank account is included, and each is debited, the side opposite payments.
                    var receitps = model.ReceiptsListById(parameters.Companyid, connection)
                                .Where(a => !bankAccountIds.Contains(a.account_id));
                    foreach (var purch in receitps)
                    {
                        // Each receipt's own account is looked up so that its name can head the
                        // row label.
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == purch.account_id);
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purch.serialnumber,
                            Transaction_type = bankrec.account_name + " \nrefno:-" + purch.Chequeno,
                            TransactionDate = purch.date,
                            debitAmount = purch.amount_paid,

                            transactionfile = "Receipts",
                            originalID = purch.receipts_id,
                            Description = purch.description
                        });
                    }

                    // Contra entries whose to_account_number is this cash account are selected.
                    var Conttraens = model.ContraEntryListById(parameters.Companyid, connection)
                                           .Where(a => a.to_account_number == parameters.accountId);

                    foreach (var tt in Conttraens.ToList())
                    {
                        // The source account of the contra entry is fetched so that its name can
                        // prefix the label.
                        var account = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == tt.from_account_number);
                        // These incoming contra entries are credited here and labelled with the
                        // source account name followed by "Deposits".
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = tt.serialnumber,
                            Transaction_type = account.account_name + " Deposits",
                            TransactionDate = tt.entry_date,
                            creditAmount = tt.amount,

                            transactionfile = "Contraentry",
                            originalID = tt.contra_id,
                            Description = tt.description

                        });

                    }

                    // Contra entries whose from_account_number is this cash account are selected
                    // by a second, separate query. An entry whose two sides both equal this
                    // account would appear in both loops, once as a credit and once as a debit.
                    var Contraentries = model.ContraEntryListById(parameters.Companyid, connection)
                             .Where(a => a.from_account_number == parameters.accountId);

                    foreach (var tt in Contraentries.ToList())
                    {

                        var account = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == tt.to_account_number);
                        // Outgoing contra entries are debited and labelled with the destination
                        // account name followed by "Withdrawal".
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = tt.serialnumber,
                            Transaction_type = account.account_name + " Withdrawal",
                            TransactionDate = tt.entry_date,
                            debitAmount = tt.amount,

                            transactionfile = "Contraentry",
                            originalID = tt.contra_id,
                            Description = tt.description

                        });
                    }

                    // Purchase returns with creditid equal to the cash account are debited.
                    var purchasereturns = model.PurchaseReturnListById(parameters.Companyid, connection
                        ).Where(x => x.creditid == parameters.accountId).ToList();

                    foreach (var purchase in purchasereturns)
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purchase.serialnumber,
                            Transaction_type = "Purchase Return",
                            TransactionDate = purchase.Date,
                            debitAmount = purchase.amount,
                            transactionfile = "PurchaseReturn",
                            originalID = purchase.purchase_Rid,
                            Description = purchase.reason
                        });
                    }
                    // Sales returns with debitid equal to the cash account are credited.
                    var salesreturns = model.SalesReturnListById(parameters.Companyid, connection
                          ).Where(x => x.debitid == parameters.accountId).ToList();

                    foreach (var purchase in salesreturns)
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purchase.serialnumber,
                            Transaction_type = "Sales Return",
                            TransactionDate = purchase.Date,
                            creditAmount = purchase.amount,
                            transactionfile = "SalesReturn",
                            originalID = purchase.sales_Rid,
                            Description = purchase.reason
                        });
                    }

                    // Service invoices posted to the cash account are debited and tagged
                    // "Services".
                    var salRecc = model.InvoiceListById(parameters.Companyid, connection).Where(s => s.account_id == parameters.accountId)
                          .Select(s => new
                          {
                              ID = s.invoice_id,
                              Serial = s.serialnumber,
                              Date = s.service_date,
                              SalesWithoutGST = s.total_amount,
                              GSTAmount = s.gst_amount,
                              gstt = s.gst_amount,
                              OriID = s.total_amount,
                              Details = s.detail,
                          }).ToList();
                    foreach (var sale in salRecc)
                    {
                        transactions.Add(new Transaction

                        {
                            Accountid = parameters.accountId,
                            Voucherno = sale.ID,
                            Transaction_type = "Services",
                            TransactionDate = sale.Date,
                            debitAmount = sale.SalesWithoutGST,
                            transactionfile = "Services",
                            originalID = sale.OriID,
                            Description = sale.Details

                        });
                    }


                    // The totals below cover every row the cash block collected.
                    transsacts = transactions;
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);
                    // In this block the signed balances go into the debit slots, and the credit
                    // slots stay 0. A cash balance that works out to -200 reaches the report as an
                    // opening debit of -200, not as credit 200.
                    decimal openingbalance = 0;
                    decimal closingbalance = 0;
                    // opencrd stays 0 and is passed in the opening-credit position.
                    decimal opencrd = 0;

                    // closedebit stays 0, and it is passed in the closing-credit position.
                    decimal closedebit = 0;

                    // The same back-calculation is used as in the party block: balance − debits +
                    // credits.
                    openingbalance = selaccount.balance - Totaldebit + Totalcredit;

                    // The closing figure returns to selaccount.balance. For example, balance 1000,
                    // debits 700 and credits 900 give an opening of 1200 and a closing of 1000.
                    closingbalance = openingbalance + Totaldebit - Totalcredit;

                    // The opening and closing balances are passed without being split by sign.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalance, opencrd,
                       Totaldebit, Totalcredit, closingbalance, closedebit);

                }
                // This is the bank book. It follows the cash block, but it keeps payments and
                // receipts made through bank accounts instead of leaving them out.
                if (AccountType == "Bank Accounts")
                {


                    // These four balance holders start at 0. Only openingbalance and
                    // closingbalance are changed later; the credit-position values stay 0.
                    decimal openingbalance = 0;
                    decimal opencrd = 0;

                    decimal closingbalance = 0;
                    decimal closedebit = 0;



                    // Purchases posted to this bank account are credited at total_amount.
                    var purchases = model.PurchasesListById(parameters.Companyid, connection
                        ).Where(p => p.account_id == parameters.accountId)
                        .Select(p => new
                        {
                            ID = p.purchase_id,
                            Serial = p.serialnumber,
                            Date = p.purchase_date,
                            PurchaseWithoutGST = p.total_amount,
                            GSTAmount = p.gst_amount,
                            OriID = p.total_amount,
                            Details = p.detail
                        }).ToList();

                    foreach (var purchase in purchases)
                    {
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purchase.ID,
                            Transaction_type = "Purchase",
                            TransactionDate = purchase.Date,
                            creditAmount = purchase.PurchaseWithoutGST,
                            transactionfile = "Purchase",
                            originalID = purchase.OriID,
                            Description = purchase.Details
                        });
                    }


                    // The bank account ids are rebuilt here because the list in the cash block is
                    // scoped to that block.
                    var bankAccountIds = model.FinancialList(connection, parameters.Companyid).Where(a => new List<string>
                                      { "Bank Accounts" }.Contains(a.account_type)).Select(a => a.account_id).ToList();
                    // This keeps payments whose account is any bank account, not only the selected
                    // one. With two bank accounts, each one's ledger therefore lists the payments
                    // of both.
                    var paymentss = model.PaymentListById(parameters.Companyid, connection)
                                .Where(a => bankAccountIds.Contains(a.account_id));

                    foreach (var pay in paymentss)
                    {
                        // The bank each payment names is looked up, and its name heads the row
                        // label.
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == pay.account_id);

                        // Bank payments are credited to this ledger with the cheque reference on a
                        // second line.
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = pay.serialnumber,
                            Transaction_type = bankrec.account_name + " \nrefno:-" + pay.Chequeno,
                            TransactionDate = pay.payment_date,
                            creditAmount = pay.amount_paid,

                            transactionfile = "Payment",
                            originalID = pay.payment_id,
                            Description = pay.description

                        });
                    }

                    // Sales posted to this bank are debited.
                    var sales = model.SalesListById(connection, parameters.Companyid)
                                .Where(s => s.account_id == parameters.accountId)
                           .Select(s => new
                           {
                               ID = s.sale_id,
                               Serial = s.serialnumber,
                               Date = s.sale_date,
                               SalesWithoutGST = s.total_amount,
                               GSTAmount = s.gst_amount,
                               gstt = s.gst_amount,
                               OriID = s.total_amount,
                               Details = s.detail,
                           }).ToList();
                    foreach (var sale in sales)
                    {
                        transactions.Add(new Transaction

                        {
                            Accountid = parameters.accountId,
                            Voucherno = sale.ID,
                            Transaction_type = "Sales",
                            TransactionDate = sale.Date,
                            debitAmount = sale.SalesWithoutGST,
                            transactionfile = "Sales",
                            originalID = sale.OriID,
                            Description = sale.Details

                        });
                    }
                    // Receipts whose account is any bank account are selected.
                    var receitps = model.ReceiptsListById(parameters.Companyid, connection)
                                .Where(a => bankAccountIds.Contains(a.account_id));

                    foreach (var receit in receitps)
                    {
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == receit.account_id);

                        // Each selected receipt is debited and labelled with its bank's name and
                        // the cheque reference.
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = receit.serialnumber,
                            Transaction_type = bankrec.account_name + " \nrefno:-" + receit.Chequeno,
                            TransactionDate = receit.date,
                            debitAmount = receit.amount_paid,

                            transactionfile = "Receipts",
                            originalID = receit.receipts_id,
                            Description = receit.description
                        });
                    }

                    // Contra entries into this bank are selected by to_account_number.
                    var Conttraens = model.ContraEntryListById(parameters.Companyid, connection)
                                           .Where(a => a.to_account_number == parameters.accountId);


                    foreach (var tt in Conttraens.ToList())
                    {
                        var account = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == tt.from_account_number);

                        // Incoming contra entries are credited and labelled with the source
                        // account name plus "Withdrawal". The cash block labels the same direction
                        // "Deposits".
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = tt.serialnumber,
                            Transaction_type = account.account_name + " Withdrawal",
                            TransactionDate = tt.entry_date,
                            creditAmount = tt.amount,

                            transactionfile = "Contraentry",
                            originalID = tt.contra_id,
                            Description = tt.description

                        });
                    }
                    // Contra entries out of this bank are selected by from_account_number.
                    var Contraentries = model.ContraEntryListById(parameters.Companyid, connection)
                             .Where(a => a.from_account_number == parameters.accountId);


                    foreach (var tt in Contraentries.ToList())
                    {

                        var account = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == tt.to_account_number);

                        // Outgoing contra entries are debited and labelled with the destination
                        // account name plus "Deposit".
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = tt.serialnumber,
                            Transaction_type = account.account_name + " Deposit",
                            TransactionDate = tt.entry_date,
                            debitAmount = tt.amount,

                            transactionfile = "Contraentry",
                            originalID = tt.contra_id,
                            Description = tt.description

                        });
                    }
                    // Purchase returns matched on creditid are debited, as in the other ledgers.
                    var purchasereturns = model.PurchaseReturnListById(parameters.Companyid, connection
                         ).Where(x => x.creditid == parameters.accountId).ToList();

                    foreach (var purchase in purchasereturns)
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purchase.serialnumber,
                            Transaction_type = "Purchase Return",
                            TransactionDate = purchase.Date,
                            debitAmount = purchase.amount,
                            transactionfile = "PurchaseReturn",
                            originalID = purchase.purchase_Rid,
                            Description = purchase.reason
                        });
                    }
                    // Sales returns matched on debitid are credited.
                    var salesreturns = model.SalesReturnListById(parameters.Companyid, connection
                          ).Where(x => x.debitid == parameters.accountId).ToList();

                    foreach (var purchase in salesreturns)
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purchase.serialnumber,
                            Transaction_type = "Sales Return",
                            TransactionDate = purchase.Date,
                            creditAmount = purchase.amount,
                            transactionfile = "SalesReturn",
                            originalID = purchase.sales_Rid,
                            Description = purchase.reason
                        });
                    }
                    // This filter uses !=, so it selects invoices posted to every account other
                    // than this bank and debits them as Services. In the projection, Serial takes
                    // the invoice id.
                    var salRecc = model.InvoiceListById(parameters.Companyid, connection).Where(s => s.account_id != parameters.accountId)
                          .Select(s => new
                          {
                              ID = s.invoice_id,
                              Serial = s.invoice_id,
                              Date = s.service_date,
                              SalesWithoutGST = s.total_amount,
                              GSTAmount = s.gst_amount,
                              gstt = s.gst_amount,
                              OriID = s.total_amount,
                              Details = s.detail,
                          }).ToList();
                    foreach (var sale in salRecc)
                    {
                        transactions.Add(new Transaction

                        {
                            Accountid = parameters.accountId,
                            Voucherno = sale.ID,
                            Transaction_type = "Services",
                            TransactionDate = sale.Date,
                            debitAmount = sale.SalesWithoutGST,
                            transactionfile = "Services",
                            originalID = sale.OriID,
                            Description = sale.Details

                        });
                    }

                    // The extra braces below only limit the scope of the totals. The code inside
                    // runs once.
                    transsacts = transactions;
                    {
                        // The debit and credit totals are taken over the whole bank row list.
                        var Totaldebit = transsacts.Sum(p => p.debitAmount);
                        var Totalcredit = transsacts.Sum(p => p.creditAmount);

                        //opening

                        openingbalance = selaccount.balance - Totaldebit + Totalcredit;
                        // The opening figure above was balance − debits + credits, so this closing
                        // figure equals the bank's stored balance.
                        closingbalance = openingbalance + Totaldebit - Totalcredit;

                        // As in the cash block, signed balances go in the debit slots and the
                        // credit slots stay 0.
                        GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalance, opencrd,
                           Totaldebit, Totalcredit, closingbalance, closedebit);
                    }
                }
                // Capital accounts list only payments, as debits, and receipts, as credits, posted
                // to this account. Their balance is reported on the credit side.
                if (AccountType == "Capital Accounts")
                {
                    // The debit-side holders stay 0 for the whole block, so both balances reach
                    // the report only in the credit columns, even when they are negative.
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;

                    // Only payments posted to this capital account are kept. Each becomes a debit
                    // row with the cheque reference.
                    var payments = model.PaymentListById(parameters.Companyid, connection).Where(x => x.account_id == parameters.accountId);
                    foreach (var payment in payments.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = payment.serialnumber,
                            Transaction_type = "Payment \nrefno:-" + payment.Chequeno,
                            TransactionDate = payment.payment_date,
                            debitAmount = payment.amount_paid,

                            transactionfile = "Payment",
                            originalID = payment.payment_id,
                            Description = payment.description

                        });
                    }
                    // Receipts posted to the capital account are credited.
                    var receitps = model.ReceiptsListById(parameters.Companyid, connection)
                                .Where(a => a.account_id == parameters.accountId);
                    foreach (var receipt in receitps.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = receipt.serialnumber,
                            Transaction_type = "Receipts  \nrefno:-" + receipt.Chequeno,
                            TransactionDate = receipt.date,
                            creditAmount = receipt.amount_paid,

                            transactionfile = "Receipts",
                            originalID = receipt.receipts_id,
                            Description = receipt.description
                        });
                    }
                    // The totals below cover only this block's rows.
                    transsacts = transactions;
                    // The debit total is the sum of the payments, and the credit total is the sum
                    // of the receipts.
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    openingbalancecr = selaccount.balance + Totaldebit - Totalcredit;
                    // The opening credit above is balance + debits − credits, and the closing adds
                    // credits and removes debits. A balance of 1000 with debits 100 and credits
                    // 400 gives an opening of 700 and a closing of 1000.
                    closingbalancecr = openingbalancecr + Totalcredit - Totaldebit;

                    // The variable passed in the closing-debit position is still 0 here.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr, Totaldebit, Totalcredit,
                       closingbalInvoiceListByIdancedr, closingbalancecr);

                }
                // Current assets list this account's TDS rows, payments and receipts.
                if (AccountType == "Current Assets")
                {
                    // Only the debit-side holders are set later in this block; the credit-side
                    // ones stay 0.
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;
                    // The TDS projection keeps account_id as acc so that each row can look up its
                    // account's name.
                    var tdsList = model.TdsTransactionListById(connection, parameters.Companyid).Where(x => x.account_id == parameters.accountId).Select(s => new
                    {
                        acc = s.account_id,
                        TType = s.TransactionType,
                        ID = s.ID,
                        OriID = s.ID,
                        Date = s.TransactionDate,
                        TotalAmount = s.Amount,
                        Details = s.Description

                    });


                    // Every TDS row is credited here, whatever its TransactionType. Unlike the
                    // party block, nothing is split or dropped.
                    foreach (var purch in tdsList.ToList())
                    {
                        // acc comes from a row already filtered to the selected id, so this lookup
                        // returns the selected account itself. Its name becomes the label.
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == purch.acc);

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purch.ID,
                            Transaction_type = bankrec.account_name,
                            TransactionDate = purch.Date,
                            creditAmount = purch.TotalAmount,

                            transactionfile = "TDS",
                            originalID = purch.OriID,
                            Description = purch.Details
                        });
                    }
                    // Payments posted to the account are debited under the plain label "Payment",
                    // without a cheque reference.
                    var payments = model.PaymentListById(parameters.Companyid, connection).Where(x => x.account_id == parameters.accountId);
                    foreach (var payment in payments.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = payment.serialnumber,
                            Transaction_type = "Payment",
                            TransactionDate = payment.payment_date,
                            debitAmount = payment.amount_paid,

                            transactionfile = "Payment",
                            originalID = payment.payment_id,
                            Description = payment.description

                        });
                    }
                    // Receipts are credited under the plain label "Receipts".
                    var receitps = model.ReceiptsListById(parameters.Companyid, connection)
                                .Where(a => a.account_id == parameters.accountId);
                    foreach (var receipt in receitps.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = receipt.serialnumber,
                            Transaction_type = "Receipts",
                            TransactionDate = receipt.date,
                            creditAmount = receipt.amount_paid,

                            transactionfile = "Receipts",
                            originalID = receipt.receipts_id,
                            Description = receipt.description
                        });
                    }
                    // Totals are taken over the TDS, payment and receipt rows of this block.
                    transsacts = transactions;
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    openingbalancedr = selaccount.balance - Totaldebit + Totalcredit;
                    // The opening debit is balance − debits + credits, and the closing returns to
                    // the balance. Balance 300, debits 500 and credits 100 give an opening of
                    // -100, which stays in the debit slot, and a closing of 300.
                    closingbalInvoiceListByIdancedr = openingbalancedr + Totaldebit - Totalcredit;

                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr, Totaldebit, Totalcredit,
                       closingbalInvoiceListByIdancedr, closingbalancecr);

                }
                // Current liabilities read the same rows as current assets, but the balance is
                // worked the other way round and then split by sign.
                if (AccountType == "Current Liabilities")
                {
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;
                    // The TDS rows for this account are projected the same way as in the
                    // current-assets block.
                    var tdsList = model.TdsTransactionListById(connection, parameters.Companyid).Where(x => x.account_id == parameters.accountId).Select(s => new
                    {
                        acc = s.account_id,
                        TType = s.TransactionType,
                        ID = s.ID,
                        OriID = s.ID,
                        Date = s.TransactionDate,
                        TotalAmount = s.Amount,
                        Details = s.Description

                    });


                    foreach (var purch in tdsList.ToList())
                    {
                        // The lookup by acc again returns the selected account, whose name labels
                        // each credited TDS row.
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == purch.acc);

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purch.ID,
                            Transaction_type = bankrec.account_name,
                            TransactionDate = purch.Date,
                            creditAmount = purch.TotalAmount,

                            transactionfile = "TDS",
                            originalID = purch.OriID,
                            Description = purch.Details
                        });
                    }
                    // Payments posted to the liability account are debited.
                    var payments = model.PaymentListById(parameters.Companyid, connection).Where(x => x.account_id == parameters.accountId);
                    foreach (var payment in payments.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = payment.serialnumber,
                            Transaction_type = "Payment",
                            TransactionDate = payment.payment_date,
                            debitAmount = payment.amount_paid,

                            transactionfile = "Payment",
                            originalID = payment.payment_id,
                            Description = payment.description

                        });
                    }
                    // Receipts posted to the liability account are credited.
                    var receitps = model.ReceiptsListById(parameters.Companyid, connection)
                                .Where(a => a.account_id == parameters.accountId);
                    foreach (var receipt in receitps.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = receipt.serialnumber,
                            Transaction_type = "Receipts",
                            TransactionDate = receipt.date,
                            creditAmount = receipt.amount_paid,

                            transactionfile = "Receipts",
                            originalID = receipt.receipts_id,
                            Description = receipt.description
                        });
                    }
                    // The totals cover only the rows added in this block.
                    transsacts = transactions;
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    var openingbalance = selaccount.balance + Totalcredit - Totaldebit;
                    // The opening above is balance + credits − debits, and the closing reverses
                    // the movement, ending at the balance. Balance 200, credits 50 and debits 80
                    // give an opening of 170 and a closing of 200.
                    var closingbalance = openingbalance - Totalcredit + Totaldebit;

                    // Zero and positive values go to the debit column here, using >= where the
                    // party block uses >. An opening of -30 becomes credit 30.
                    if (openingbalance >= 0)
                    {
                        openingbalancedr = openingbalance;
                    }
                    else
                    {
                        openingbalancecr = Math.Abs(openingbalance);
                    }

                    // The closing balance uses the same >= 0 split.
                    if (closingbalance >= 0)
                    {
                        closingbalInvoiceListByIdancedr = closingbalance;
                    }
                    else
                    {
                        closingbalancecr = Math.Abs(closingbalance);
                    }

                    // The split values go into the debit and credit positions, and exactly one of
                    // each pair is set.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr, Totaldebit, Totalcredit,
                       closingbalInvoiceListByIdancedr, closingbalancecr);

                }
                // Deposits list payments as debits and receipts as credits, with a debit-side
                // balance.
                if (AccountType == "Deposits(Assets)")
                {
                    // Only the debit-side figures are changed below.
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;
                    // Payments into the deposit are debited with their cheque reference.
                    var payments = model.PaymentListById(parameters.Companyid, connection).Where(x => x.account_id == parameters.accountId);
                    foreach (var payment in payments.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = payment.serialnumber,
                            Transaction_type = "Payment \nrefno:-" + payment.Chequeno,
                            TransactionDate = payment.payment_date,
                            debitAmount = payment.amount_paid,

                            transactionfile = "Payment",
                            originalID = payment.payment_id,
                            Description = payment.description

                        });
                    }
                    // Receipts from the deposit are credited with their cheque reference.
                    var receitps = model.ReceiptsListById(parameters.Companyid, connection)
                                .Where(a => a.account_id == parameters.accountId);
                    foreach (var receipt in receitps.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = receipt.serialnumber,
                            Transaction_type = "Receipts \nrefno:-" + receipt.Chequeno,
                            TransactionDate = receipt.date,
                            creditAmount = receipt.amount_paid,

                            transactionfile = "Receipts",
                            originalID = receipt.receipts_id,
                            Description = receipt.description
                        });
                    }
                    // Sums are taken over this block's payment and receipt rows.
                    transsacts = transactions;
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    openingbalancedr = selaccount.balance - Totaldebit + Totalcredit;
                    // The opening debit is balance − debits + credits. Balance 5000, payments 2000
                    // and receipts 500 give an opening of 3500 and a closing of 5000.
                    closingbalInvoiceListByIdancedr = openingbalancedr + Totaldebit - Totalcredit;

                    // Both balances go only into the debit positions, signed, and the credit
                    // positions stay 0.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr,
                        Totaldebit, Totalcredit, closingbalInvoiceListByIdancedr, closingbalancecr);

                }
                // Direct expenses list TDS rows and payments, both as debits. No receipts are
                // read.
                if (AccountType == "Direct Expenses")
                {
                    // Since nothing is credited in this block, the credit total ends at 0.
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;

                    // The TDS rows for this expense account are selected by account_id.
                    var tdsList = model.TdsTransactionListById(connection, parameters.Companyid).Where(x => x.account_id == parameters.accountId).Select(s => new
                    {
                        acc = s.account_id,
                        TType = s.TransactionType,
                        ID = s.ID,
                        OriID = s.ID,
                        Date = s.TransactionDate,
                        TotalAmount = s.Amount,
                        Details = s.Description

                    });


                    foreach (var purch in tdsList.ToList())
                    {
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == purch.acc);

                        // Every TDS row is debited under the fixed label "TDS Paid", whatever its
                        // TransactionType.
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purch.ID,
                            Transaction_type = "TDS Paid",
                            TransactionDate = purch.Date,
                            debitAmount = purch.TotalAmount,

                            transactionfile = "TDS",
                            originalID = purch.OriID,
                            Description = purch.Details
                        });
                    }
                    // Payments posted to the expense account are debited with their cheque
                    // reference.
                    var payments = model.PaymentListById(parameters.Companyid, connection).Where(x => x.account_id == parameters.accountId);
                    foreach (var payment in payments.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = payment.serialnumber,
                            Transaction_type = "Payment \nrefno:-" + payment.Chequeno,
                            TransactionDate = payment.payment_date,
                            debitAmount = payment.amount_paid,

                            transactionfile = "Payment",
                            originalID = payment.payment_id,
                            Description = payment.description

                        });
                    }
                    // The totals cover only the debits gathered above.
                    transsacts = transactions;
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    openingbalancedr = selaccount.balance - Totaldebit + Totalcredit;
                    // With only debits, the opening is balance − debits. A balance of 900 with 400
                    // in debits gives an opening of 500 and a closing of 900.
                    closingbalInvoiceListByIdancedr = openingbalancedr + Totaldebit - Totalcredit;

                    // The figures are reported in the debit positions, and the credit positions
                    // are 0.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr, Totaldebit, Totalcredit,
                       closingbalInvoiceListByIdancedr, closingbalancecr);

                }
                // Direct income lists TDS rows and receipts, both as debits, and reports a
                // credit-side balance.
                if (AccountType == "Direct Income")
                {
                    // Only the credit-side holders change below.
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;

                    // The TDS rows for this income account are selected by account_id.
                    var tdsList = model.TdsTransactionListById(connection, parameters.Companyid).Where(x => x.account_id == parameters.accountId).Select(s => new
                    {
                        acc = s.account_id,
                        TType = s.TransactionType,
                        ID = s.ID,
                        OriID = s.ID,
                        Date = s.TransactionDate,
                        TotalAmount = s.Amount,
                        Details = s.Description

                    });


                    foreach (var purch in tdsList.ToList())
                    {
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == purch.acc);

                        // Every TDS row is debited under the label "TDS Received".
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purch.ID,
                            Transaction_type = "TDS Received",
                            TransactionDate = purch.Date,
                            debitAmount = purch.TotalAmount,

                            transactionfile = "TDS",
                            originalID = purch.OriID,
                            Description = purch.Details
                        });
                    }
                    // Receipts are debited in this block, on the same side as the TDS rows.
                    var receitps = model.ReceiptsListById(parameters.Companyid, connection)
                                .Where(a => a.account_id == parameters.accountId);
                    foreach (var receipt in receitps.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = receipt.serialnumber,
                            Transaction_type = "Receipts   \nrefno:-" + receipt.Chequeno,
                            TransactionDate = receipt.date,
                            debitAmount = receipt.amount_paid,

                            transactionfile = "Receipts",
                            originalID = receipt.receipts_id,
                            Description = receipt.description
                        });
                    }
                    // No block before this one can match the Direct Income type, so Totalcredit
                    // here is 0.
                    transsacts = transactions;
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    openingbalancecr = selaccount.balance - Totalcredit + Totaldebit;
                    // The opening credit is balance − credits + debits; with no credits that is
                    // balance + debits. A balance of 1000 with debits of 300 gives an opening of
                    // 1300 and a closing of 1300 + 0 − 300 = 1000.
                    closingbalancecr = openingbalancecr + Totalcredit - Totaldebit;

                    // The balances are passed only in the credit positions.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr, Totaldebit, Totalcredit,
                       closingbalInvoiceListByIdancedr, closingbalancecr);

                }
                // Duties and taxes list only the payments posted to the account, as debits.
                if (AccountType == "Duties & Taxes")
                {
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;
                    // Each payment becomes a debit row carrying its cheque reference.
                    var payments = model.PaymentListById(parameters.Companyid, connection).Where(x => x.account_id == parameters.accountId);
                    foreach (var payment in payments.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = payment.serialnumber,
                            Transaction_type = "Payment  \nrefno:-" + payment.Chequeno,
                            TransactionDate = payment.payment_date,
                            debitAmount = payment.amount_paid,

                            transactionfile = "Payment",
                            originalID = payment.payment_id,
                            Description = payment.description

                        });
                    }
                    // Credits total 0 here unless rows were added by another block.
                    transsacts = transactions;
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    openingbalancedr = selaccount.balance - Totaldebit + Totalcredit;
                    // The opening is balance − payments, and the closing returns to the balance. A
                    // balance of 0 with payments of 250 gives an opening of -250 and a closing of
                    // 0, both in the debit slot.
                    closingbalInvoiceListByIdancedr = openingbalancedr + Totaldebit - Totalcredit;

                    // These figures go into the debit positions, and the credit positions stay 0.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr, Totaldebit, Totalcredit,
                       closingbalInvoiceListByIdancedr, closingbalancecr);


                }
                // Indirect expenses are handled exactly like direct expenses: TDS rows as "TDS
                // Paid" debits plus payment debits.
                if (AccountType == "Expenses Indirect")
                {
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;

                    // The TDS rows are selected by this expense account's id.
                    var tdsList = model.TdsTransactionListById(connection, parameters.Companyid).Where(x => x.account_id == parameters.accountId).Select(s => new
                    {
                        acc = s.account_id,
                        TType = s.TransactionType,
                        ID = s.ID,
                        OriID = s.ID,
                        Date = s.TransactionDate,
                        TotalAmount = s.Amount,
                        Details = s.Description
                    });


                    foreach (var purch in tdsList.ToList())
                    {
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == purch.acc);

                        // Each TDS row is debited as "TDS Paid".
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purch.ID,
                            Transaction_type = "TDS Paid",
                            TransactionDate = purch.Date,
                            debitAmount = purch.TotalAmount,

                            transactionfile = "TDS",
                            originalID = purch.OriID,
                            Description = purch.Details
                        });
                    }
                    // Payments to the account are debited with their cheque reference.
                    var payments = model.PaymentListById(parameters.Companyid, connection).Where(x => x.account_id == parameters.accountId);
                    foreach (var payment in payments.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = payment.serialnumber,
                            Transaction_type = "Payment \nrefno:-" + payment.Chequeno,
                            TransactionDate = payment.payment_date,
                            debitAmount = payment.amount_paid,

                            transactionfile = "Payment",
                            originalID = payment.payment_id,
                            Description = payment.description

                        });
                    }
                    // Only debits were added above, so the credit total is 0.
                    transsacts = transactions;
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    openingbalancedr = selaccount.balance - Totaldebit + Totalcredit;
                    // Opening is balance − debits + credits, and closing equals the stored
                    // balance. A balance of 600 with 150 in debits gives an opening of 450.
                    closingbalInvoiceListByIdancedr = openingbalancedr + Totaldebit - Totalcredit;

                    // The figures go into the debit positions.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr, Totaldebit, Totalcredit,
                       closingbalInvoiceListByIdancedr, closingbalancecr);

                }
                // Indirect income mirrors direct income: TDS rows as "TDS Received" and receipts,
                // all debited, with a credit-side balance.
                if (AccountType == "Income Indirect")
                {
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;
                    // The TDS rows are selected by this income account's id.
                    var tdsList = model.TdsTransactionListById(connection, parameters.Companyid).Where(x => x.account_id == parameters.accountId).Select(s => new
                    {
                        acc = s.account_id,
                        TType = s.TransactionType,
                        ID = s.ID,
                        OriID = s.ID,
                        Date = s.TransactionDate,
                        TotalAmount = s.Amount,
                        Details = s.Description

                    });


                    foreach (var purch in tdsList.ToList())
                    {
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == purch.acc);

                        // Each TDS row is debited as "TDS Received".
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = purch.ID,
                            Transaction_type = "TDS Received",
                            TransactionDate = purch.Date,
                            debitAmount = purch.TotalAmount,

                            transactionfile = "TDS",
                            originalID = purch.OriID,
                            Description = purch.Details
                        });
                    }
                    // Receipts are debited here as well, so this block produces no credit rows.
                    var receitps = model.ReceiptsListById(parameters.Companyid, connection)
                                .Where(a => a.account_id == parameters.accountId);
                    foreach (var receipt in receitps.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = receipt.serialnumber,
                            Transaction_type = "Receipts  \nrefno:-" + receipt.Chequeno,
                            TransactionDate = receipt.date,
                            debitAmount = receipt.amount_paid,

                            transactionfile = "Receipts",
                            originalID = receipt.receipts_id,
                            Description = receipt.description
                        });
                    }
                    // The totals below cover only this block's rows.
                    transsacts = transactions;
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    openingbalancecr = selaccount.balance - Totalcredit + Totaldebit;
                    // The opening credit is balance − credits + debits. A balance of 400 with 100
                    // in debits gives an opening of 500 and a closing of 400.
                    closingbalancecr = openingbalancecr + Totalcredit - Totaldebit;

                    // The figures are reported in the credit positions, and the debit positions
                    // stay 0.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr, Totaldebit, Totalcredit,
                       closingbalInvoiceListByIdancedr, closingbalancecr);

                }
                // Fixed assets list only the payments posted to the asset account, as debits.
                if (AccountType == "Fixed Assets")
                {
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;
                    // Each payment carries its cheque reference on a second label line.
                    var payments = model.PaymentListById(parameters.Companyid, connection).Where(x => x.account_id == parameters.accountId);
                    foreach (var payment in payments.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = payment.serialnumber,
                            Transaction_type = "Payment  \nrefno:-" + payment.Chequeno,
                            TransactionDate = payment.payment_date,
                            debitAmount = payment.amount_paid,

                            transactionfile = "Payment",
                            originalID = payment.payment_id,
                            Description = payment.description

                        });
                    }
                    // The totals come from the payment rows alone.
                    transsacts = transactions;
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    openingbalancedr = selaccount.balance - Totaldebit + Totalcredit;
                    // Opening is balance − payments. A balance of 10000 with asset payments of
                    // 4000 gives an opening of 6000 and a closing of 10000.
                    closingbalInvoiceListByIdancedr = openingbalancedr + Totaldebit - Totalcredit;

                    // The figures go into the debit positions.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr, Totaldebit, Totalcredit,
                       closingbalInvoiceListByIdancedr, closingbalancecr);
                }
                // Loans and advances given list payments as debits and receipts as credits, with a
                // debit-side balance.
                if (AccountType == "Loans & Advances(Asset)")
                {
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;
                    // Payments made on the loan are debited.
                    var payments = model.PaymentListById(parameters.Companyid, connection).Where(x => x.account_id == parameters.accountId);
                    foreach (var payment in payments.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = payment.serialnumber,
                            Transaction_type = "Payment  \nrefno:-" + payment.Chequeno,
                            TransactionDate = payment.payment_date,
                            debitAmount = payment.amount_paid,

                            transactionfile = "Payment",
                            originalID = payment.payment_id,
                            Description = payment.description

                        });
                    }
                    // Receipts of repayments are credited.
                    var receitps = model.ReceiptsListById(parameters.Companyid, connection)
                                .Where(a => a.account_id == parameters.accountId);
                    foreach (var receipt in receitps.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = receipt.serialnumber,
                            Transaction_type = "Receipts  \nrefno:-" + receipt.Chequeno,
                            TransactionDate = receipt.date,
                            creditAmount = receipt.amount_paid,

                            transactionfile = "Receipts",
                            originalID = receipt.receipts_id,
                            Description = receipt.description
                        });
                    }
                    // Both payment and receipt rows feed the totals.
                    transsacts = transactions;
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    openingbalancedr = selaccount.balance - Totaldebit + Totalcredit;
                    // The opening debit is balance − debits + credits. A balance of 3000 with
                    // payments of 1000 and receipts of 400 gives an opening of 2400 and a closing
                    // of 3000.
                    closingbalInvoiceListByIdancedr = openingbalancedr + Totaldebit - Totalcredit;

                    // The figures go into the debit positions.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr, Totaldebit, Totalcredit,
                       closingbalInvoiceListByIdancedr, closingbalancecr);
                }
                // Loans taken list receipts first, as credits, then payments, as debits, with a
                // credit-side balance.
                if (AccountType == "Loan(Liability)")
                {
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;
                    // The variable named payments holds receipts here. Each receipt becomes a
                    // credit row with its cheque reference.
                    var payments = model.ReceiptsListById(parameters.Companyid, connection).Where(x => x.account_id == parameters.accountId);
                    foreach (var payment in payments.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = payment.serialnumber,
                            Transaction_type = "Receipts  \nrefno:-" + payment.Chequeno,
                            TransactionDate = payment.date,
                            creditAmount = payment.amount_paid,

                            transactionfile = "Receipts",
                            originalID = payment.receipts_id,
                            Description = payment.description

                        });
                    }
                    // The variable named receitps holds payments here. Each payment is debited
                    // with the plain label "Payment".
                    var receitps = model.PaymentListById(parameters.Companyid, connection)
                                .Where(a => a.account_id == parameters.accountId);
                    foreach (var receipt in receitps.ToList())
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = receipt.serialnumber,
                            Transaction_type = "Payment",
                            TransactionDate = receipt.payment_date,
                            debitAmount = receipt.amount_paid,

                            transactionfile = "Payment",
                            originalID = receipt.payment_id,
                            Description = receipt.description
                        });
                    }
                    // The totals combine the receipt credits and the payment debits.
                    transsacts = transactions;
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    openingbalancecr = selaccount.balance + Totaldebit - Totalcredit;
                    // The opening credit is balance + debits − credits. A balance of 5000 with
                    // repayments of 1000 and no receipts gives an opening of 6000 and a closing of
                    // 5000.
                    closingbalancecr = openingbalancecr + Totalcredit - Totaldebit;

                    // The figures go into the credit positions.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr, Totaldebit, Totalcredit,
                       closingbalInvoiceListByIdancedr, closingbalancecr);

                }
                // Purchase accounts list purchases posted to the account, debited at their full
                // total.
                if (AccountType == "Purchase Accounts")
                {
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;
                    // OriID here is the net amount, total − gst − cess. A total of 1180 with gst
                    // 180 and cess 0 gives 1000, which goes to originalID while the debit stays
                    // 1180.
                    var purchases = model.PurchasesListById(parameters.Companyid, connection
                        ).Where(x => x.account_id == parameters.accountId)
                        .Select(p => new
                        {
                            ID = p.purchase_id,
                            Serial = p.serialnumber,
                            Date = p.purchase_date,
                            PurchaseWithoutGST = p.total_amount,
                            gstacc = p.account_id,
                            GSTAmount = p.gst_amount,
                            OriID = p.total_amount - p.gst_amount - p.cess_amount,
                            Details = p.detail
                        }).ToList();
                    foreach (var purch in purchases)
                    {
                        // gstacc equals the selected id because of the Where above, so bankrec is
                        // this account's own record. Its type then chooses the label.
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == purch.gstacc);
                        // The types "Cash-in-Hand" and "Bank Accounts" get the short labels Cash
                        // and Bank. Any other type falls to the else branch and uses the account's
                        // name.
                        if (bankrec.account_type == "Cash-in-Hand")
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = purch.ID,
                                Transaction_type = "Cash",
                                TransactionDate = purch.Date,
                                debitAmount = purch.PurchaseWithoutGST,

                                transactionfile = "Purchase",
                                originalID = purch.OriID,
                                Description = purch.Details
                            });
                        }
                        else if (bankrec.account_type == "Bank Accounts")
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = purch.ID,
                                Transaction_type = "Bank",
                                TransactionDate = purch.Date,
                                debitAmount = purch.PurchaseWithoutGST,

                                transactionfile = "Purchase",
                                originalID = purch.OriID,
                                Description = purch.Details
                            });
                        }
                        else
                        {
                            // A purchase posted to an account of any other type is labelled with
                            // that account's name.
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = purch.ID,
                                Transaction_type = bankrec.account_name,
                                TransactionDate = purch.Date,
                                debitAmount = purch.PurchaseWithoutGST,

                                transactionfile = "Purchase",
                                originalID = purch.OriID,
                                Description = purch.Details
                            });
                        }
                    }
                    // Only debits are produced in this block, so the credit total is 0.
                    transsacts = transactions;
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    openingbalancedr = selaccount.balance - Totaldebit + Totalcredit;
                    // Opening is balance − debits. A balance of 7000 with purchases of 2000 gives
                    // an opening of 5000 and a closing of 7000.
                    closingbalInvoiceListByIdancedr = openingbalancedr + Totaldebit - Totalcredit;

                    // The figures go into the debit positions.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr,
                        Totaldebit, Totalcredit, closingbalInvoiceListByIdancedr, closingbalancecr);
                }
                // Sales accounts list sales posted to the account, credited at their full total.
                if (AccountType == "Sales Accounts")
                {
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;
                    // As in the purchase block, OriID is the total minus gst and cess. A sale of
                    // 590 with gst 90 gives 500 in originalID.
                    var sales = model.SalesListById(connection, parameters.Companyid)
                                .Where(s => s.account_id == parameters.accountId)
                           .Select(s => new
                           {

                               ID = s.sale_id,
                               Serial = s.serialnumber,
                               Date = s.sale_date,
                               salacc = s.account_id,
                               SalesWithoutGST = s.total_amount,
                               GSTAmount = s.gst_amount,
                               gstt = s.gst_amount,
                               OriID = s.total_amount - s.gst_amount - s.cess_amount,
                               Details = s.detail,
                           }).ToList();

                    foreach (var sale in sales)
                    {
                        // salacc equals the selected id after the filter, so the lookup returns
                        // the sales account itself and its type picks the label.
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == sale.salacc);
                        // The label is Cash for a cash-type account, Bank for a bank-type account,
                        // and the account name otherwise. Every branch credits total_amount.
                        if (bankrec.account_type == "Cash-in-Hand")
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = sale.ID,
                                Transaction_type = "Cash",
                                TransactionDate = sale.Date,
                                creditAmount = sale.SalesWithoutGST,

                                transactionfile = "Sales",
                                originalID = sale.OriID,
                                Description = sale.Details
                            });
                        }
                        else if (bankrec.account_type == "Bank Accounts")
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = sale.ID,
                                Transaction_type = "Bank",
                                TransactionDate = sale.Date,
                                creditAmount = sale.SalesWithoutGST,

                                transactionfile = "Sales",
                                originalID = sale.OriID,
                                Description = sale.Details
                            });
                        }
                        else
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = sale.ID,
                                Transaction_type = bankrec.account_name,
                                TransactionDate = sale.Date,
                                creditAmount = sale.SalesWithoutGST,

                                transactionfile = "Sales",
                                originalID = sale.OriID,
                                Description = sale.Details
                            });
                        }
                    }
                    // Only credit rows were added, so the debit total is 0.
                    transsacts = transactions;
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    openingbalancecr = selaccount.balance - Totalcredit + Totaldebit;
                    // Opening credit is balance − credits + debits. A balance of 8000 with sales
                    // of 3000 gives an opening of 5000 and a closing of 8000.
                    closingbalancecr = openingbalancecr + Totalcredit - Totaldebit;

                    // The figures go into the credit positions.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr,
                        Totaldebit, Totalcredit, closingbalInvoiceListByIdancedr, closingbalancecr);



                }
                // Service income lists invoices posted to the account, credited at their full
                // total.
                if (AccountType == "ServiceIncome")
                {
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;
                    // In this projection, ID takes the serial number and OriID the invoice id.
                    // Rows therefore show the serial as the voucher number and carry the invoice
                    // id, unlike the sales block, where Voucherno is the sale id and originalID
                    // the net amount.
                    var sales = model.InvoiceListById(parameters.Companyid, connection)
                                .Where(s => s.account_id == parameters.accountId)
                           .Select(s => new
                           {
                               ID = s.serialnumber,

                               OriID = s.invoice_id,
                               Date = s.service_date,

                               salacc = s.account_id,
                               SalesWithoutGST = s.total_amount,
                               GSTAmount = s.gst_amount,
                               cg = s.gst_amount,

                               sgst = s.total_amount - s.gst_amount - s.cess_amount,
                               Details = s.detail,
                           }).ToList();

                    foreach (var sale in sales)
                    {
                        // The filter leaves only the selected account's invoices, so the lookup
                        // returns that account and its type picks the label.
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == sale.salacc);
                        // The Cash and Bank labels apply only when the account's type is exactly
                        // one of those two strings.
                        if (bankrec.account_type == "Cash-in-Hand")
                        {
                            transactions.Add(new Transaction

                            {
                                Accountid = parameters.accountId,
                                Voucherno = sale.ID,
                                Transaction_type = "Cash",
                                TransactionDate = sale.Date,
                                creditAmount = sale.SalesWithoutGST,

                                transactionfile = "Services",
                                originalID = sale.OriID,
                                Description = sale.Details
                            });
                        }
                        else if (bankrec.account_type == "Bank Accounts")
                        {
                            transactions.Add(new Transaction

                            {
                                Accountid = parameters.accountId,
                                Voucherno = sale.ID,
                                Transaction_type = "Bank",
                                TransactionDate = sale.Date,
                                creditAmount = sale.SalesWithoutGST,

                                transactionfile = "Services",
                                originalID = sale.OriID,
                                Description = sale.Details
                            });
                        }
                        else
                        {

                            transactions.Add(new Transaction

                            {
                                Accountid = parameters.accountId,
                                Voucherno = sale.ID,
                                Transaction_type = bankrec.account_name,
                                TransactionDate = sale.Date,
                                creditAmount = sale.SalesWithoutGST,

                                transactionfile = "Services",
                                originalID = sale.OriID,
                                Description = sale.Details
                            });
                        }

                    }
                    // Only credits are produced, so the debit total is 0.
                    transsacts = transactions;
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    openingbalancecr = selaccount.balance - Totalcredit + Totaldebit;
                    // Opening credit is balance − credits + debits, and closing returns to the
                    // balance. A balance of 1200 with invoices of 1200 gives an opening of 0.
                    closingbalancecr = openingbalancecr + Totalcredit - Totaldebit;

                    // The figures go into the credit positions.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr,
                        Totaldebit, Totalcredit, closingbalInvoiceListByIdancedr, closingbalancecr);

                }

                // This block is keyed on the account name rather than the type, so it runs in
                // addition to any type block that matched above. Rows that such a block added stay
                // in the shared list and enter this block's totals and report.
                if (AccountName == "GST Payable Account")
                {
                    // The split below fills either the debit or the credit holder of each pair.
                    decimal openingbalancedr = 0;
                    decimal openingbalancecr = 0;
                    decimal closingbalInvoiceListByIdancedr = 0;
                    decimal closingbalancecr = 0;
                    // Sales posted to the GST account are selected. gstt adds cess to gst, but
                    // only GSTAmount is used for the rows.
                    var sales = model.SalesListById(connection, parameters.Companyid)
                               .Where(s => s.account_id == parameters.accountId)
                               .Select(s => new
                               {
                                   ID = s.sale_id,
                                   Serial = s.serialnumber,
                                   Date = s.sale_date,
                                   salacc = s.account_id,
                                   SalesWithoutGST = s.total_amount,
                                   GSTAmount = s.gst_amount,
                                   gstt = s.gst_amount + s.cess_amount,
                                   OriID = s.total_amount - s.gst_amount - s.cess_amount,
                                   Details = s.detail,
                               }).ToList();

                    foreach (var sale in sales)
                    {
                        // salacc is the selected id after the filter, so the lookup returns the
                        // GST account itself, and its type picks the label.
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == sale.salacc);
                        if (bankrec.account_type == "Cash-in-Hand")
                        {
                            // Sales GST is debited at gst_amount alone. The purchase side below
                            // includes the cess.
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = sale.ID,
                                Transaction_type = "Cash",
                                TransactionDate = sale.Date,
                                debitAmount = sale.GSTAmount,

                                transactionfile = "Sales",
                                originalID = sale.OriID,
                                Description = sale.Details
                            });
                        }
                        else if (bankrec.account_type == "Bank Accounts")
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = sale.ID,
                                Transaction_type = "Bank",
                                TransactionDate = sale.Date,
                                debitAmount = sale.GSTAmount,

                                transactionfile = "Sales",
                                originalID = sale.OriID,
                                Description = sale.Details
                            });
                        }
                        else
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = sale.ID,
                                Transaction_type = bankrec.account_name,
                                TransactionDate = sale.Date,
                                debitAmount = sale.GSTAmount,

                                transactionfile = "Sales",
                                originalID = sale.OriID,
                                Description = sale.Details
                            });
                        }
                    }

                    // Purchases posted to the GST account are selected. GSTAmount here is gst +
                    // cess, so gst 90 with cess 10 gives a credit of 100. OriID subtracts only the
                    // gst.
                    var purchases = model.PurchasesListById(parameters.Companyid, connection
                        ).Where(x => x.account_id == parameters.accountId)
                        .Select(p => new
                        {
                            ID = p.purchase_id,
                            Serial = p.serialnumber,
                            Date = p.purchase_date,
                            PurchaseWithoutGST = p.total_amount,
                            gstacc = p.account_id,
                            GSTAmount = p.gst_amount + p.cess_amount,
                            OriID = p.total_amount - p.gst_amount,
                            Details = p.detail
                        }).ToList();
                    foreach (var purch in purchases)
                    {
                        // The lookup resolves to the GST account itself, because gstacc passed the
                        // filter above.
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == purch.gstacc);
                        if (bankrec.account_type == "Cash-in-Hand")
                        {
                            // Purchase GST is credited, the side opposite sales GST.
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = purch.ID,
                                Transaction_type = "Cash",
                                TransactionDate = purch.Date,
                                creditAmount = purch.GSTAmount,

                                transactionfile = "Purchase",
                                originalID = purch.OriID,
                                Description = purch.Details
                            });
                        }
                        else if (bankrec.account_type == "Bank Accounts")
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = purch.ID,
                                Transaction_type = "Bank",
                                TransactionDate = purch.Date,
                                creditAmount = purch.GSTAmount,

                                transactionfile = "Purchase",
                                originalID = purch.OriID,
                                Description = purch.Details
                            });
                        }
                        else
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = purch.ID,
                                Transaction_type = bankrec.account_name,
                                TransactionDate = purch.Date,
                                creditAmount = purch.GSTAmount,

                                transactionfile = "Purchase",
                                originalID = purch.OriID,
                                Description = purch.Details
                            });
                        }
                    }
                    // Service invoices posted to the GST account are selected. ID is the serial
                    // number, OriID is the invoice id, and GSTAmount is gst without cess.
                    var salRecc = model.InvoiceListById(parameters.Companyid, connection)
                            .Where(s => s.account_id == parameters.accountId)
                            .Select(s => new
                            {
                                ID = s.serialnumber,
                                OriID = s.invoice_id,

                                Date = s.service_date,
                                salacc = s.account_id,
                                SalesWithoutGST = s.total_amount,
                                GSTAmount = s.gst_amount,
                                gstt = s.gst_amount + s.cess_amount,
                                sgst = s.total_amount - s.gst_amount,
                                Details = s.detail,
                            }).ToList();


                    foreach (var purch in salRecc)
                    {
                        // The account is looked up by salacc, which equals the selected id, so
                        // that its type can set the label.
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == purch.salacc);
                        if (bankrec.account_type == "Cash-in-Hand")
                        {
                            // Invoice GST is debited, matching the treatment of sales GST.
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = purch.ID,
                                Transaction_type = "Cash",
                                TransactionDate = purch.Date,
                                debitAmount = purch.GSTAmount,

                                transactionfile = "Services",
                                originalID = purch.OriID,
                                Description = purch.Details
                            });
                        }
                        else if (bankrec.account_type == "Bank Accounts")
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = purch.ID,
                                Transaction_type = "Bank",
                                TransactionDate = purch.Date,
                                debitAmount = purch.GSTAmount,

                                transactionfile = "Services",
                                originalID = purch.OriID,
                                Description = purch.Details
                            });
                        }
                        else
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = purch.ID,
                                Transaction_type = bankrec.account_name,
                                TransactionDate = purch.Date,
                                debitAmount = purch.GSTAmount,

                                transactionfile = "Services",
                                originalID = purch.OriID,
                                Description = purch.Details
                            });
                        }
                    }

                    // Purchase returns are matched here on debitid, while the party, cash and bank
                    // blocks match them on creditid.
                    var purchasereturns = model.PurchaseReturnListById(parameters.Companyid, connection
                           ).Where(x => x.debitid == parameters.accountId).ToList();

                    foreach (var purchase in purchasereturns)
                    {
                        // The account named by the return's acc field is looked up, and its type
                        // chooses Cash, Bank or its name as the label.
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == purchase.acc);
                        if (bankrec.account_type == "Cash-in-Hand")
                        {
                            // The return's gst plus cess is debited. For example, gst 18 and cess
                            // 2 give a debit of 20.
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = purchase.serialnumber,
                                Transaction_type = "Cash",
                                TransactionDate = purchase.Date,
                                debitAmount = purchase.gst_amount + purchase.cess_amount,
                                transactionfile = "PurchaseReturn",
                                originalID = purchase.purchase_Rid,
                                Description = purchase.reason
                            });
                        }
                        else if (bankrec.account_type == "Bank Accounts")
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = purchase.serialnumber,
                                Transaction_type = "Bank",
                                TransactionDate = purchase.Date,
                                debitAmount = purchase.gst_amount + purchase.cess_amount,
                                transactionfile = "PurchaseReturn",
                                originalID = purchase.purchase_Rid,
                                Description = purchase.reason
                            });
                        }
                        else
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = purchase.serialnumber,
                                Transaction_type = bankrec.account_name,
                                TransactionDate = purchase.Date,
                                debitAmount = purchase.gst_amount + purchase.cess_amount,
                                transactionfile = "PurchaseReturn",
                                originalID = purchase.purchase_Rid,
                                Description = purchase.reason
                            });
                        }
                    }
                    // Sales returns are matched here on creditid, while the other blocks use
                    // debitid.
                    var salesreturns = model.SalesReturnListById(parameters.Companyid, connection
                          ).Where(x => x.creditid == parameters.accountId).ToList();

                    foreach (var purchase in salesreturns)
                    {
                        // As with purchase returns, the label comes from the account found through
                        // the return's acc field.
                        var bankrec = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(test => test.account_id == purchase.acc);
                        if (bankrec.account_type == "Cash-in-Hand")
                        {
                            // The return's gst plus cess is credited, opposite to purchase
                            // returns.
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = purchase.serialnumber,
                                Transaction_type = "Cash",
                                TransactionDate = purchase.Date,
                                creditAmount = purchase.gst_amount + purchase.cess_amount,
                                transactionfile = "SalesReturn",
                                originalID = purchase.sales_Rid,
                                Description = purchase.reason
                            });
                        }
                        else if (bankrec.account_type == "Bank Accounts")
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = purchase.serialnumber,
                                Transaction_type = "Bank",
                                TransactionDate = purchase.Date,
                                creditAmount = purchase.gst_amount + purchase.cess_amount,
                                transactionfile = "SalesReturn",
                                originalID = purchase.sales_Rid,
                                Description = purchase.reason
                            });
                        }
                        else
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = parameters.accountId,
                                Voucherno = purchase.serialnumber,
                                Transaction_type = bankrec.account_name,
                                TransactionDate = purchase.Date,
                                creditAmount = purchase.gst_amount + purchase.cess_amount,
                                transactionfile = "SalesReturn",
                                originalID = purchase.sales_Rid,
                                Description = purchase.reason
                            });
                        }
                    }


                    var account = model.FinancialList(connection, parameters.Companyid).FirstOrDefault(a => a.account_id == parameters.accountId);

                    // Payments made directly to the GST account are debited with their cheque
                    // reference.
                    var payments = model.PaymentListById(parameters.Companyid, connection).Where(p => p.account_id == parameters.accountId).ToList();

                    foreach (var payment in payments)
                    {

                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = payment.serialnumber,
                            Transaction_type = "Payment  \nrefno:-" + payment.Chequeno,
                            TransactionDate = payment.payment_date,
                            debitAmount = payment.amount_paid,

                            transactionfile = "Payment",
                            originalID = payment.payment_id,
                            Description = payment.description

                        });
                    }

                    // Receipts into the GST account are credited.
                    var receitps = model.ReceiptsListById(parameters.Companyid, connection).Where(a => a.account_id == parameters.accountId).ToList();
                    foreach (var receipt in receitps)
                    {
                        transactions.Add(new Transaction
                        {
                            Accountid = parameters.accountId,
                            Voucherno = receipt.serialnumber,
                            Transaction_type = "Receipts \nrefno:-" + receipt.Chequeno,
                            TransactionDate = receipt.date,
                            creditAmount = receipt.amount_paid,

                            transactionfile = "Receipts",
                            originalID = receipt.receipts_id,
                            Description = receipt.description
                        });
                    }
                    // The totals cover every GST row above, plus any rows left by a type block
                    // that also matched this account.
                    transsacts = transactions;
                    // The debit total sums sales GST, invoice GST, purchase-return GST and
                    // payments.
                    var Totaldebit = transsacts.Sum(p => p.debitAmount);
                    // The credit total sums purchase GST, sales-return GST and receipts.
                    var Totalcredit = transsacts.Sum(p => p.creditAmount);

                    //opening

                    var openingbalance = selaccount.balance + Totaldebit - Totalcredit;
                    // The opening above is balance + debits − credits, and the closing removes the
                    // movement again. A balance of -300 with debits of 100 and credits of 400
                    // gives an opening of -600 and a closing of -300.
                    var closingbalance = openingbalance - Totaldebit + Totalcredit;
                    // Zero and positive openings go to the debit column. The -600 from the example
                    // becomes credit 600.
                    if (openingbalance >= 0)
                    {
                        openingbalancedr = openingbalance;
                    }
                    else
                    {
                        openingbalancecr = Math.Abs(openingbalance);
                    }

                    // The closing is split the same way, so the -300 closing is reported as credit
                    // 300.
                    if (closingbalance >= 0)
                    {
                        closingbalInvoiceListByIdancedr = closingbalance;
                    }
                    else
                    {
                        closingbalancecr = Math.Abs(closingbalance);
                    }
                    // The split opening and closing pairs go to the report with the period totals.
                    GenerateExcelReport(transsacts, parameters.startDate, parameters.endDate, openingbalancedr, openingbalancecr,
                        Totaldebit, Totalcredit, closingbalInvoiceListByIdancedr, closingbalancecr);
                }


            }
        }
    }

}
