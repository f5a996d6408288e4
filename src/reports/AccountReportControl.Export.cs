/*
 * Builds a ledger-style PDF export for one account chosen on the report control. It reads the
 * account and date pickers and looks the account up in FinancialList. It then gathers the
 * purchases, sales, service invoices, returns, payments, receipts, contra entries and TDS rows
 * that touch that account into one list of Transaction objects. The account's type string decides
 * which sources are read and whether each row becomes a debit or a credit; accounts named GST
 * Payable Account have their own block. Each block sums the list, derives a closing and an opening
 * figure from the stored balance, and passes list, dates and figures to GeneratePdfReport, leaving
 * StartDate1, EndDate1, AccountName, AccountType and AccountID set on the control.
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
        /// Click handler for the PDF export button. It returns without output when the selected id
        /// has no match in FinancialList. Otherwise it chooses a block by AccountType, or by
        /// AccountName for the GST account, fills the shared transactions list and calls
        /// GeneratePdfReport from each block that matches. A type string that matches no block
        /// produces no report and no message. Exceptions from Convert.ToInt32, from the executor's
        /// list calls or from a null account lookup are not caught inside this handler.
        /// </summary>
        private void BtnExportPDF_Click(object sender, EventArgs e)
        {

            int? useryear = YearID;

            // All data access goes through this one models instance. FinancialList, SalesListById
            // and TdsTransactionListById take the connection first and the company id second; the
            // other list methods take the company id first. Keep that order in mind when adding a
            // source.
            models executor = new models();

            // The returned path is appended to "Data Source=" to form the SQLite connection
            // string; GetDBpath is called on the type, not on the executor instance.
            string connectionString = models.GetDBpath();
            // The using block closes and disposes the connection on every exit from the handler:
            // the normal end, the early return when the account is missing, and any exception
            // thrown by the list calls or lookups below.
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + connectionString))
            {
                // The connection is opened once, before the first list call, and the same open
                // connection is handed to every executor call that follows, including the per-row
                // FinancialList lookups inside the loops.
                conn.Open();
                // Only the calendar day is kept: Value.Date drops the time and
                // DateOnly.FromDateTime converts the result, so a picker showing 14:30 on a day
                // yields just that day. The dates are stored on the control and passed to
                // GeneratePdfReport; none of the queries in this handler filter rows by them.
                StartDate1 = DateOnly.FromDateTime(dtpStartDate.Value.Date);
                EndDate1 = DateOnly.FromDateTime(dtpEndDate.Value.Date);
                // A null CompanyID falls back to company 1, so every query below then reads
                // company 1's data.
                int companyid = CompanyID ?? 1;
                // Convert.ToInt32 turns a null SelectedValue into 0, which usually finds no
                // account and ends the handler at the lookup below; a value that cannot be
                // converted to an integer throws instead.
                int accountId = Convert.ToInt32(cmbAccount.SelectedValue);

                // Every block appends its rows to this one list in the order its sources are read,
                // for example purchases first and TDS last in the party branch. The list is not
                // sorted in this handler.
                List<Transaction> transactions = new List<Transaction>();
                // trans is later pointed at the same list object as transactions, so sums taken
                // over trans cover exactly the rows added to transactions.
                List<Transaction> trans = new List<Transaction>();




                // The company's whole account list is fetched and searched in memory for the
                // selected id; FirstOrDefault gives null when nothing matches. The found record
                // supplies the name and type string that choose the branch, and the stored balance
                // that every closing figure starts from.
                var getinfo = executor.FinancialList(conn, companyid).FirstOrDefault(a => a.account_id == accountId);
                // No matching account means no report and no message to the user; the using block
                // still closes the connection on this return.
                if (getinfo == null)
                    return;
                // These control properties keep the exported account's name, type and id after the
                // handler returns. The branch tests below read AccountName and AccountType, so
                // these assignments must come before any of them.
                AccountName = getinfo.account_name;
                AccountType = getinfo.account_type;
                AccountID = accountId;
                // The GST account name is compared by exact, case-sensitive equality, both here
                // and in the last block of the else branch.
                string target = "GST Payable Account";
                // The three creditor and debtor type strings take this branch unless the account
                // is named GST Payable Account; such an account goes to the else branch, where the
                // name-based block at the end can pick it up. Any other type string, including one
                // that differs only in case or spacing, also goes to the else branch.
                if (new[] { "Sundry Creditors(Suppliers)", "Sundry Debtors(customers)", "Sundry Debtors(Services)" }.Contains(AccountType) && AccountName != target)
                {
                    // Purchases booked against this party. Amount and GST are rounded to whole
                    // units with MidpointRounding.AwayFromZero, so 12.5 becomes 13 and -12.5
                    // becomes -13. The Transaction below is built from PurchaseWithoutGST, which
                    // is the unrounded total_amount, so the rounded values are not carried into
                    // the report rows.
                    var purchaseData = executor.PurchasesListById(companyid, conn)
    .Where(p => p.account_id == accountId)
    .Select(p => new
    {
        OriID = p.purchase_id,
        ID = p.serialnumber,
        Date = p.purchase_date,
        Amount = Math.Round(p.total_amount, 0, MidpointRounding.AwayFromZero),
        GST = Math.Round(p.gst_amount, 0, MidpointRounding.AwayFromZero),
        PurchaseWithoutGST = p.total_amount,
        Details = p.detail
    })
    .ToList();

                    decimal purchasetotal = purchaseData.Sum(p => p.PurchaseWithoutGST);

                    foreach (var p in purchaseData)
                    {
                        // Each purchase becomes a credit to the party. Math.Abs turns a negative
                        // stored total into a positive credit, so -250 appears as a credit of 250;
                        // the other sources in this branch keep the sign of the stored amount.
                        transactions.Add(new Transaction
                        {
                            Accountid = accountId,
                            Voucherno = p.ID,
                            Transaction_type = "Purchase",
                            TransactionDate = p.Date,
                            creditAmount = Math.Abs(p.PurchaseWithoutGST),
                            transactionfile = "Purchase",
                            originalID = p.OriID,
                            Description = p.Details
                        });
                    }



                    // Purchase returns for this party are read in full and kept as records rather
                    // than projected into an anonymous type.
                    var purchaseReturnData = executor.PurchaseReturnListById(companyid, conn)
.Where(p => p.account_id == accountId)
.ToList();
                    decimal purchasereturntotal = purchaseReturnData.Sum(p => p.amount + p.gst_amount);

                    foreach (var p in purchaseReturnData)
                    {
                        // Each purchase return is listed as a debit of the record's amount field,
                        // the opposite side to the purchase credits above, and its reason text
                        // becomes the row description.
                        transactions.Add(new Transaction
                        {
                            Accountid = accountId,
                            Voucherno = p.serialnumber,
                            Transaction_type = "Purchase Return",
                            TransactionDate = p.Date,
                            debitAmount = p.amount,
                            transactionfile = "PurchaseReturn",
                            originalID = p.purchase_Rid,
                            Description = p.reason
                        });
                    }

                    // Payments are matched on to_account_id, the receiving side of the payment, so
                    // this keeps payments made to the party.
                    var paymentdata = executor.PaymentListById(companyid, conn)
.Where(p => p.to_account_id == accountId)
.ToList();

                    decimal paymenttotal = paymentdata.Sum(p => p.amount_paid);
                    foreach (var p in paymentdata)
                    {
                        // Payments are debits. The type label holds a line break followed by
                        // "refno:-" and the cheque number, so it spans two lines where the break
                        // is honoured. A null Chequeno concatenates as an empty string rather than
                        // throwing.
                        transactions.Add(new Transaction
                        {
                            Accountid = accountId,
                            Voucherno = p.serialnumber,
                            Transaction_type = "Payment  \n refno:-" + p.Chequeno,
                            TransactionDate = p.payment_date,
                            debitAmount = p.amount_paid,
                            transactionfile = "Payment",
                            originalID = p.payment_id,
                            Description = p.description
                        });
                    }
                    // Sales to this party. The projection copies total_amount into Amount,
                    // SalesWithoutGST and TotalAmount alike, so no GST or cess is taken off here,
                    // unlike the Sales Accounts block, which subtracts both.
                    var salesData = executor.SalesListById(conn, companyid)
    .Where(p => p.account_id == accountId)
    .Select(s => new
    {
        OriID = s.sale_id,
        ID = s.serialnumber,
        Date = s.sale_date,
        Amount = s.total_amount,
        SalesWithoutGST = s.total_amount,
        GSTAmount = s.gst_amount,
        TotalAmount = s.total_amount,
        Details = s.detail
    })
    .ToList();

                    decimal salesTotal = salesData.Sum(p => p.SalesWithoutGST);
                    //transactions "Sale" - correct type: debitAmount (increase asset)
                    foreach (var s in salesData)
                    {
                        // Voucherno takes the sale's serialnumber while originalID keeps sale_id,
                        // so a row shows the serial number and can still be related back to its
                        // sale record.
                        transactions.Add(new Transaction
                        {
                            Accountid = accountId,
                            Voucherno = s.ID,
                            Transaction_type = "Sales",
                            TransactionDate = s.Date,
                            debitAmount = s.SalesWithoutGST,
                            transactionfile = "Sales",
                            originalID = s.OriID,
                            Description = s.Details
                        });
                    }
                    // Sales returns for this party, filtered on account_id and kept as full
                    // records.
                    var salesreturnData = executor.SalesReturnListById(companyid, conn).Where(p => p.account_id == accountId).ToList();


                    decimal salesreturntotal = salesreturnData.Sum(p => p.amount - p.gst_amount);
                    foreach (var s in salesreturnData)
                    {
                        // Sales returns are credits to the party, opposite to the sale debits
                        // above, and take the full amount field.
                        transactions.Add(new Transaction
                        {
                            Accountid = accountId,
                            Voucherno = s.serialnumber,
                            Transaction_type = "Sales Return",
                            TransactionDate = s.Date,
                            creditAmount = s.amount,
                            transactionfile = "SalesReturn",
                            originalID = s.sales_Rid,
                            Description = s.reason
                        });
                    }


                    // Receipts are matched on account_head_id equal to the selected account.
                    var receiptdata = executor.ReceiptsListById(companyid, conn)
    .Where(p => p.account_head_id == accountId)
    .ToList();

                    decimal receipttotal = receiptdata.Sum(p => p.amount_paid);

                    foreach (var p in receiptdata)
                    {
                        // Receipts are credits; like payments, the label embeds a line break and
                        // the cheque number.
                        transactions.Add(new Transaction
                        {
                            Accountid = accountId,
                            Voucherno = p.serialnumber,
                            Transaction_type = "Receipts  \nrefno:-" + p.Chequeno,
                            TransactionDate = p.date,
                            creditAmount = p.amount_paid,
                            transactionfile = "Receipts",
                            originalID = p.receipts_id,
                            Description = p.description
                        });
                    }


                    // Service invoices for this party are handled like sales: the full
                    // total_amount becomes the debit and serialnumber the voucher number, with
                    // invoice_id kept as originalID.
                    var serviceData = executor.InvoiceListById(companyid, conn)
    .Where(p => p.account_id == accountId)
    .Select(s => new
    {
        OriID = s.invoice_id,
        ID = s.serialnumber,
        Date = s.service_date,
        Amount = s.total_amount,
        SalesWithoutGST = s.total_amount,
        GSTAmount = s.gst_amount,
        TotalAmount = s.total_amount,
        Details = s.detail
    })
    .ToList();
                    decimal serviceTotal = serviceData.Sum(p => p.SalesWithoutGST);


                    foreach (var s in serviceData)
                    {
                        transactions.Add(new Transaction
                        {
                            Accountid = accountId,
                            Voucherno = s.ID,
                            Transaction_type = "Services",
                            TransactionDate = s.Date,
                            debitAmount = s.SalesWithoutGST,
                            transactionfile = "Services",
                            originalID = s.OriID,
                            Description = s.Details
                        });
                    }

                    // TDS rows for this party. The projection maps the TDS record's own ID into
                    // both ID and OriID, so the same value serves as voucher number and original
                    // id.
                    var tdsData = executor.TdsTransactionListById(conn, companyid)
    .Where(p => p.account_id == accountId)
    .Select(s => new
    {
        TType = s.TransactionType,
        ID = s.ID,
        OriID = s.ID,
        Date = s.TransactionDate,
        TotalAmount = s.Amount,
        Details = s.Description
    })
    .ToList();

                    foreach (var s in tdsData)
                    {
                        // Only two TransactionType strings are handled, compared exactly: "TDS
                        // Deduction" becomes a debit labelled TDS Deducted and "TDS Receipt" a
                        // credit labelled TDS Collected. A row with any other type string, or the
                        // same words in another casing, adds nothing to the list.
                        if (s.TType == "TDS Deduction")
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = s.ID,
                                Transaction_type = "TDS Deducted",
                                TransactionDate = s.Date,
                                debitAmount = s.TotalAmount,
                                transactionfile = "TDS",
                                originalID = s.OriID,
                                Description = s.Details
                            });
                        }
                        else if (s.TType == "TDS Receipt")
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = s.ID,
                                Transaction_type = "TDS Collected",
                                TransactionDate = s.Date,
                                creditAmount = s.TotalAmount,
                                transactionfile = "TDS",
                                originalID = s.OriID,
                                Description = s.Details
                            });
                        }
                    }
                    decimal totalDebit = purchasetotal + purchasereturntotal + paymenttotal + salesTotal + receipttotal + serviceTotal + salesreturntotal;
                    decimal totalCredit = purchasetotal + receipttotal + salesreturntotal;
                    decimal totaldebit = salesTotal + paymenttotal + purchasereturntotal + serviceTotal;

                    // trans now refers to the same list as transactions, so the sums below and the
                    // list handed to the report contain the same rows.
                    trans = transactions;
                    // Debit and credit are summed over every row in the list. Each row sets only
                    // one of the two fields, and the other stays at its default of 0, so each
                    // amount is counted once. An empty list gives 0 for both.
                    decimal debit = trans.Sum(p => p.debitAmount);
                    decimal credit = trans.Sum(p => p.creditAmount);
                    // Works back from the stored balance by subtracting debits and adding credits:
                    // balance 500, debit 300 and credit 100 give 500 - 300 + 100 = 300.
                    decimal closingBalance = getinfo.balance - debit + credit;
                    // Adding the debits back and removing the credits returns to the stored
                    // balance: 300 + 300 - 100 = 500, so opening equals getinfo.balance whatever
                    // rows were collected.
                    decimal opening = closingBalance + debit - credit;
                    decimal openingDr = 0;
                    decimal openingCr = 0;
                    decimal debitAmount = 0;
                    decimal creditAmount = 0;

                    // The closing figure is split by sign. A positive value fills openingDr; zero
                    // or a negative value fills openingCr with its magnitude, so -300 gives
                    // openingCr 300 and 0 leaves both at 0.
                    if (closingBalance > 0)
                        openingDr = closingBalance;
                    else
                        openingCr = Math.Abs(closingBalance);

                    // The opening figure is split the same way into debitAmount or creditAmount;
                    // in the 500 example debitAmount is 500 and creditAmount stays 0.
                    if (opening > 0)
                        debitAmount = opening;
                    else
                        creditAmount = Math.Abs(opening);

                    // Passes sign-split values, as the Current Liabilities and GST Payable blocks
                    // also do: openingDr and openingCr from the closing figure in the fourth and
                    // fifth places, the list totals next, then debitAmount and creditAmount from
                    // the opening figure.
                    GeneratePdfReport(trans, StartDate1, EndDate1, openingDr, openingCr, debit, credit, debitAmount, creditAmount);
                }
                else
                {
                    // The else branch is a run of separate if statements, not an else-if chain.
                    // AccountType can equal at most one of the type strings, but the last block
                    // tests AccountName instead, so it can run in addition to a type block; both
                    // then add rows to the same transactions list and each calls
                    // GeneratePdfReport. This first block handles the cash ledger.
                    if (AccountType == "Cash-in-Hand")
                    {
                        // Purchases whose account_id is the cash account itself; each becomes a
                        // credit of the full total_amount, with no GST or cess taken off.
                        var purchaseData = executor.PurchasesListById(companyid, conn)
.Where(p => p.account_id == accountId)
.Select(p => new
{
    OriID = p.purchase_id,
    ID = p.serialnumber,
    Date = p.purchase_date,
    Amount = p.total_amount,
    GST = p.gst_amount,
    PurchaseWithoutGST = p.total_amount,
    Details = p.detail
})
.ToList();

                        foreach (var p in purchaseData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = p.ID,
                                Transaction_type = "Purchase",
                                TransactionDate = p.Date,
                                creditAmount = p.PurchaseWithoutGST,
                                transactionfile = "Purchase",
                                originalID = p.OriID,
                                Description = p.Details
                            });
                        }

                        // Ids of every account typed Bank Accounts in this company, used below to
                        // separate bank-side payments and receipts from the rest.
                        var bankaccountids = executor.FinancialList(conn, companyid)
    .Where(a => a.account_type == "Bank Accounts")
    .Select(a => a.account_id)
    .ToList();
                        // This filter does not use accountId: it keeps every payment whose
                        // from_account_id is not a bank account, so payments from any non-bank
                        // account of the company appear in this ledger. With no bank accounts
                        // defined, every payment passes.
                        var paymentdata = executor.PaymentListById(companyid, conn)
.Where(p => !bankaccountids.Contains(p.from_account_id))
.ToList();

                        foreach (var purch in paymentdata)
                        {
                            // FinancialList is called again for each payment to find the paying
                            // account by from_account_id. If no account matches, k is null and
                            // reading k.account_name throws NullReferenceException, so each
                            // payment's from_account_id must exist in the account list.
                            var k = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == purch.from_account_id);
                            // These payments are credits, labelled with the paying account's name,
                            // a line break and the cheque number.
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = k.account_name + " \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.payment_date,
                                creditAmount = purch.amount_paid,
                                transactionfile = "Payment",
                                originalID = purch.payment_id,
                                Description = purch.description
                            });
                        }

                        // Sales booked to the cash account are debits of the full total_amount, as
                        // in the party branch.
                        var salesData = executor.SalesListById(conn, companyid)
.Where(p => p.account_id == accountId)
.Select(s => new
{
    OriID = s.sale_id,
    ID = s.serialnumber,
    Date = s.sale_date,
    Amount = s.total_amount,
    SalesWithoutGST = s.total_amount,
    GSTAmount = s.gst_amount,
    TotalAmount = s.total_amount,
    Details = s.detail
})
.ToList();

                        foreach (var s in salesData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = s.ID,
                                Transaction_type = "Sales",
                                TransactionDate = s.Date,
                                debitAmount = s.SalesWithoutGST,
                                transactionfile = "Sales",
                                originalID = s.OriID,
                                Description = s.Details
                            });
                        }

                        // As with payments, accountId is not used: every receipt whose
                        // account_head_id is not a bank account is kept. Each becomes a debit
                        // labelled with that account's name and cheque number, and the lookup
                        // below needs account_head_id to exist in FinancialList or it throws.
                        var receiptdata = executor.ReceiptsListById(companyid, conn)
    .Where(p => !bankaccountids.Contains(p.account_head_id))
    .ToList();

                        foreach (var purch in receiptdata)
                        {
                            var k = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == purch.account_head_id);
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = k.account_name + " \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.date,
                                debitAmount = purch.amount_paid,
                                transactionfile = "Receipts",
                                originalID = purch.receipts_id,
                                Description = purch.description
                            });
                        }

                        // Contra entries out of this account (fromaccount equals the selected id)
                        // become credits. The lookup below uses fromaccount, so k is the selected
                        // account itself, and the label reads its own name followed by "
                        // Deposits".
                        var contraData = executor.ContraEntryListById(companyid, conn).Where(p => p.fromaccount == accountId).ToList();

                        foreach (var tt in contraData)
                        {
                            var k = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == tt.fromaccount);
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = tt.serialnumber,
                                Transaction_type = k.account_name + " Deposits",
                                TransactionDate = tt.entry_date,
                                creditAmount = tt.amount,
                                transactionfile = "Contraentry",
                                originalID = tt.contra_id,
                                Description = tt.description
                            });
                        }

                        // Contra entries into this account become debits. The lookup uses
                        // toaccount, which again is the selected account, giving its own name
                        // followed by " Withdrawal".
                        var contraentryList = executor.ContraEntryListById(companyid, conn).Where(p => p.toaccount == accountId).ToList();

                        foreach (var tt in contraentryList)
                        {
                            var k = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == tt.toaccount);
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = tt.serialnumber,
                                Transaction_type = k.account_name + " Withdrawal",
                                TransactionDate = tt.entry_date,
                                debitAmount = tt.amount,
                                transactionfile = "Contraentry",
                                originalID = tt.contra_id,
                                Description = tt.description
                            });
                        }


                        // Purchase returns booked to the cash account come back as debits of the
                        // record's amount.
                        var paymentreturnData = executor.PurchaseReturnListById(companyid, conn).Where(p => p.account_id == accountId).ToList();


                        foreach (var s in paymentreturnData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = s.serialnumber,
                                Transaction_type = "Purchase Return",
                                TransactionDate = s.Date,
                                debitAmount = s.amount,
                                transactionfile = "PurchaseReturn",
                                originalID = s.purchase_Rid,
                                Description = s.reason
                            });
                        }


                        // Sales returns booked to the cash account go out as credits of the
                        // record's amount.
                        var salesreturnData = executor.SalesReturnListById(companyid, conn).Where(p => p.account_id == accountId).ToList();

                        foreach (var s in salesreturnData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = s.serialnumber,
                                Transaction_type = "Sales Return",
                                TransactionDate = s.Date,
                                creditAmount = s.amount,
                                transactionfile = "SalesReturn",
                                originalID = s.sales_Rid,
                                Description = s.reason
                            });
                        }

                        // Service invoices booked to the cash account are debits of total_amount,
                        // with serialnumber as the voucher number and invoice_id as originalID.
                        var serviceData = executor.InvoiceListById(companyid, conn)
.Where(p => p.account_id == accountId)
.Select(s => new
{
    OriID = s.invoice_id,
    ID = s.serialnumber,
    Date = s.service_date,
    Amount = s.total_amount,
    SalesWithoutGST = s.total_amount,
    GSTAmount = s.gst_amount,
    TotalAmount = s.total_amount,
    Details = s.detail
})
.ToList();

                        foreach (var s in serviceData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = s.ID,
                                Transaction_type = "Services",
                                TransactionDate = s.Date,
                                debitAmount = s.SalesWithoutGST,
                                transactionfile = "Services",
                                originalID = s.OriID,
                                Description = s.Details
                            });
                        }
                        trans = transactions;

                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;
                        // Same back-calculation as the party branch: balance minus debits plus
                        // credits, and opening lands back on the stored balance.
                        decimal closingBalance = getinfo.balance - debit + credit;
                        decimal opening = closingBalance + debit - credit;

                        // No sign split here. The signed closingBalance goes in the fourth place
                        // and the signed opening in the eighth, while the fifth and ninth places
                        // receive openingCr and creditAmount, both still 0. A negative closing
                        // figure therefore reaches the report as a negative number.
                        GeneratePdfReport(transactions, StartDate1, EndDate1, closingBalance, openingCr, debit, credit, opening, creditAmount);

                    }

                    // Bank ledger. The zero-valued locals declared first are what this block
                    // passes in the argument places it does not fill with computed figures.
                    if (AccountType == "Bank Accounts")
                    {
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;


                        // Purchases are picked by ac_type equal to Bank Accounts rather than by
                        // account_id, so purchases against any bank-typed account appear, not just
                        // those of the selected bank. The first ToList materialises the filtered
                        // records before the projection, and each purchase becomes a credit of
                        // total_amount.
                        var purchaseData = executor.PurchasesListById(companyid, conn).Where(p => p.ac_type == AccountType).ToList()
    .Select(p => new
    {
        OriID = p.purchase_id,
        ID = p.serialnumber,
        Date = p.purchase_date,
        Amount = p.total_amount,
        GST = p.gst_amount,
        PurchaseWithoutGST = p.total_amount,
        Details = p.detail
    })
    .ToList();


                        // Transactions: "Purchase" - correct type: creditAmount (decrease asset)
                        foreach (var p in purchaseData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = p.ID,
                                Transaction_type = "Purchase",
                                TransactionDate = p.Date,
                                creditAmount = p.PurchaseWithoutGST,
                                transactionfile = "Purchase",
                                originalID = p.OriID,
                                Description = p.Details
                            });
                        }


                        // Ids of every account whose type equals AccountType, which is Bank
                        // Accounts inside this block, so the selected bank is among them.
                        var bankAccountIds = executor.FinancialList(conn, companyid)
    .Where(a => a.account_type == AccountType)
    .Select(a => a.account_id)
    .ToList();


                        // Payments drawn from any bank account of the company, chosen by
                        // from_account_id. Each is credited and labelled with the paying bank's
                        // name and cheque number; the name lookup below throws if the paying id is
                        // missing from FinancialList.
                        var paymentdata = executor.PaymentListById(companyid, conn).Where(p => bankAccountIds.Contains(p.from_account_id)).ToList();


                        foreach (var purch in paymentdata)
                        {
                            var k = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == purch.from_account_id);
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = k.account_name + " \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.payment_date,
                                creditAmount = purch.amount_paid,
                                transactionfile = "Payment",
                                originalID = purch.payment_id,
                                Description = purch.description
                            });
                        }


                        // Sales are matched by account_id, so only sales booked to the selected
                        // bank appear, unlike the purchase and payment selections above.
                        var salesData = executor.SalesListById(conn, companyid)
    .Where(p => p.account_id == accountId)
    .Select(s => new
    {
        OriID = s.sale_id,
        ID = s.serialnumber,
        Date = s.sale_date,
        Amount = s.total_amount,
        SalesWithoutGST = s.total_amount,
        GSTAmount = s.gst_amount,
        TotalAmount = s.total_amount,
        Details = s.detail
    })
    .ToList();

                        // Transactions: "Sale" - correct type: debitAmount (increase asset)
                        foreach (var s in salesData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = s.ID,
                                Transaction_type = "Sales",
                                TransactionDate = s.Date,
                                debitAmount = s.SalesWithoutGST,
                                transactionfile = "Sales",
                                originalID = s.OriID,
                                Description = s.Details
                            });
                        }


                        // Receipts whose account_head_id is any bank account become debits,
                        // labelled with that account's name and the cheque number.
                        var receiptData = executor.ReceiptsListById(companyid, conn).Where(r => bankAccountIds.Contains(r.account_head_id)).ToList();


                        foreach (var purch in receiptData)
                        {
                            var k = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == purch.account_head_id);
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = k.account_name + " \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.date,
                                debitAmount = purch.amount_paid,
                                transactionfile = "Receipts",
                                originalID = purch.receipts_id,
                                Description = purch.description
                            });
                        }


                        // Contra entries out of this bank are credits. The label uses the
                        // receiving account (toaccount) followed by " Withdrawal", so a transfer
                        // to an account named Cash reads "Cash Withdrawal".
                        var contraData = executor.ContraEntryListById(companyid, conn).Where(p => p.fromaccount == accountId).ToList();

                        foreach (var tt in contraData)
                        {
                            var k = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == tt.toaccount);
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = tt.serialnumber,
                                Transaction_type = k.account_name + " Withdrawal",
                                TransactionDate = tt.entry_date,
                                creditAmount = tt.amount,
                                transactionfile = "Contraentry",
                                originalID = tt.contra_id,
                                Description = tt.description
                            });
                        }

                        // Contra entries into this bank are debits, labelled with the sending
                        // account (fromaccount) followed by " Deposit", the opposite side to the
                        // block above.
                        var contraentryList = executor.ContraEntryListById(companyid, conn).Where(p => p.toaccount == accountId).ToList();

                        foreach (var tt in contraentryList)
                        {
                            var k = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == tt.fromaccount);
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = tt.serialnumber,
                                Transaction_type = k.account_name + " Deposit",
                                TransactionDate = tt.entry_date,
                                debitAmount = tt.amount,
                                transactionfile = "Contraentry",
                                originalID = tt.contra_id,
                                Description = tt.description
                            });
                        }

                        // Purchase returns booked to this bank are debits of the record's amount.
                        var paymentreturnData = executor.PurchaseReturnListById(companyid, conn).Where(p => p.account_id == accountId).ToList();

                        foreach (var s in paymentreturnData)
                        {

                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = s.serialnumber,
                                Transaction_type = "Purchase Return",
                                TransactionDate = s.Date,
                                debitAmount = s.amount,
                                transactionfile = "PurchaseReturn",
                                originalID = s.purchase_Rid,
                                Description = s.reason
                            });
                        }


                        // Sales returns booked to this bank are credits of the record's amount.
                        var salesreturnData = executor.SalesReturnListById(companyid, conn).Where(p => p.account_id == accountId).ToList();

                        foreach (var s in salesreturnData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = s.serialnumber,
                                Transaction_type = "Sales Return",
                                TransactionDate = s.Date,
                                creditAmount = s.amount,
                                transactionfile = "SalesReturn",
                                originalID = s.sales_Rid,
                                Description = s.reason
                            });
                        }


                        // This projection sets both ID and OriID to invoice_id, so these rows show
                        // the invoice id as voucher number where the other blocks show
                        // serialnumber.
                        var serviceData = executor.InvoiceListById(companyid, conn)
    .Where(p => p.account_id == accountId)
    .Select(s => new
    {
        OriID = s.invoice_id,
        ID = s.invoice_id,
        Date = s.service_date,
        Amount = s.total_amount,
        SalesWithoutGST = s.total_amount,
        GSTAmount = s.gst_amount,
        TotalAmount = s.total_amount,
        Details = s.detail
    })
    .ToList();

                        foreach (var s in serviceData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = s.ID,
                                Transaction_type = "Services",
                                TransactionDate = s.Date,
                                debitAmount = s.SalesWithoutGST,
                                transactionfile = "Services",
                                originalID = s.OriID,
                                Description = s.Details
                            });
                        }
                        trans = transactions;

                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        // Same back-calculation as the cash block: balance 2000, debits 700 and
                        // credits 400 give 2000 - 700 + 400 = 1700, and opening comes back to
                        // 2000.
                        decimal closingBalance = getinfo.balance - debit + credit;
                        decimal opening = closingBalance + debit - credit;

                        // Uses the cash block's argument places: signed closing fourth, signed
                        // opening eighth, with openingCr and creditAmount as zeros in the fifth
                        // and ninth places.
                        GeneratePdfReport(transactions, StartDate1, EndDate1, closingBalance, openingCr, debit, credit, opening, creditAmount);
                    }

                    // Capital ledger: payments to the account become debits and receipts under it
                    // become credits, each with a cheque reference.
                    if (AccountType == "Capital Accounts")
                    {
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;



                        var paymentData = executor.PaymentListById(companyid, conn).Where(p => p.to_account_id == accountId).ToList();
                        foreach (var purch in paymentData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,

                                Voucherno = purch.serialnumber,
                                Transaction_type = "Payment \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.payment_date,
                                debitAmount = purch.amount_paid,
                                transactionfile = "Payment",
                                originalID = purch.payment_id,
                                Description = purch.description
                            });
                        }

                        var receiptsData = executor.ReceiptsListById(companyid, conn).Where(p => p.account_head_id == accountId).ToList();

                        foreach (var purch in receiptsData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Receipts  \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.date,
                                creditAmount = purch.amount_paid,
                                transactionfile = "Receipts",
                                originalID = purch.receipts_id,
                                Description = purch.description
                            });
                        }
                        trans = transactions;

                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        // The sign rule is reversed from the cash block: debits are added and
                        // credits subtracted. Balance 10000, debit 1000 and credit 3000 give 10000
                        // + 1000 - 3000 = 8000, and the next line brings opening back to 10000.
                        decimal closingBalance = getinfo.balance + debit - credit;
                        decimal opening = closingBalance + credit - debit;

                        // The closing figure goes in the fifth place and opening in the ninth,
                        // with openingDr and debitAmount, both 0, in the fourth and eighth; this
                        // is the reverse of the cash and bank placement.
                        GeneratePdfReport(transactions, StartDate1, EndDate1, openingDr, closingBalance, debit, credit, debitAmount, opening);
                    }

                    // Current assets: TDS rows, payments and receipts for the account, followed by
                    // the cash-style figures and argument placement.
                    if (AccountType == "Current Assets")
                    {
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;


                        // TDS rows for the account, with no test on TransactionType: every row
                        // becomes a credit whatever its type string.
                        var tdsData = executor.TdsTransactionListById(conn, companyid)
.Where(p => p.account_id == accountId)
.Select(s => new
{
    account_id = s.account_id,
    TType = s.TransactionType,
    ID = s.ID,
    OriID = s.ID,
    Date = s.TransactionDate,
    TotalAmount = s.Amount,
    Details = s.Description
})
.ToList();
                        foreach (var purch in tdsData)
                        {
                            // The lookup finds the row's own account, which is the selected
                            // account because the filter matched on it, and its name becomes the
                            // label.
                            var k = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == purch.account_id);
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.ID,
                                Transaction_type = k.account_name,
                                TransactionDate = purch.Date,
                                creditAmount = purch.TotalAmount,
                                transactionfile = "TDS",
                                originalID = purch.OriID,
                                Description = purch.Details
                            });
                        }


                        // Payments to the account are debits with a plain "Payment" label and no
                        // cheque number.
                        var paymentData = executor.PaymentListById(companyid, conn).Where(p => p.to_account_id == accountId).ToList();



                        foreach (var purch in paymentData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Payment" ,
                                TransactionDate = purch.payment_date,
                                debitAmount = purch.amount_paid,
                                transactionfile = "Payment",
                                originalID = purch.payment_id,
                                Description = purch.description
                            });
                        }
                        // Receipts under the account are credits labelled "Receipts", again with
                        // no cheque reference.
                        var receiptsData = executor.ReceiptsListById(companyid, conn).Where(p => p.account_head_id == accountId).ToList();


                        foreach (var purch in receiptsData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Receipts",
                                TransactionDate = purch.date,
                                creditAmount = purch.amount_paid,
                                transactionfile = "Receipts",
                                originalID = purch.receipts_id,
                                Description = purch.description
                            });
                        }
                        trans = transactions;

                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        // Cash-style figures: balance minus debits plus credits, with opening back
                        // at the stored balance.
                        decimal closingBalance = getinfo.balance - debit + credit;
                        decimal opening = closingBalance + debit - credit;

                        // Same argument placement as the cash block: signed closing fourth, signed
                        // opening eighth, zeros fifth and ninth.
                        GeneratePdfReport(transactions, StartDate1, EndDate1, closingBalance, openingCr, debit, credit, opening, creditAmount);
                    }

                    // Current liabilities read the same three sources as current assets but
                    // compute the figures with credits adding and debits subtracting, then split
                    // them by sign like the party branch.
                    if (AccountType == "Current Liabilities")
                    {
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;


                        // Every TDS row for the account becomes a credit labelled with the
                        // account's name, as in the current assets block.
                        var tdsData = executor.TdsTransactionListById(conn, companyid)
.Where(p => p.account_id == accountId)
.Select(s => new
{
    account_id = s.account_id,
    TType = s.TransactionType,
    ID = s.ID,
    OriID = s.ID,
    Date = s.TransactionDate,
    TotalAmount = s.Amount,
    Details = s.Description
})
.ToList();

                        foreach (var purch in tdsData)
                        {
                            var k = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == purch.account_id);
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.ID,
                                Transaction_type = k.account_name,
                                TransactionDate = purch.Date,
                                creditAmount = purch.TotalAmount,
                                transactionfile = "TDS",
                                originalID = purch.OriID,
                                Description = purch.Details
                            });
                        }






                        // Payments to the account are debits labelled "Payment", without a cheque
                        // reference.
                        var paymentData = executor.PaymentListById(companyid, conn).Where(p => p.to_account_id == accountId).ToList();
                        foreach (var purch in paymentData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Payment",
                                TransactionDate = purch.payment_date,
                                debitAmount = purch.amount_paid,
                                transactionfile = "Payment",
                                originalID = purch.payment_id,
                                Description = purch.description
                            });
                        }

                        var receiptsData = executor.ReceiptsListById(companyid, conn).Where(p => p.account_head_id == accountId).ToList();

                        foreach (var purch in receiptsData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Receipts",
                                TransactionDate = purch.date,
                                creditAmount = purch.amount_paid,
                                transactionfile = "Receipts",
                                originalID = purch.receipts_id,
                                Description = purch.description
                            });
                        }
                        trans = transactions;

                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        // Credits increase the figure and debits reduce it: balance 1000, debit
                        // 200 and credit 500 give 1000 + 500 - 200 = 1300, and the next line
                        // brings opening back to 1000.
                        decimal closingBalance = getinfo.balance + credit - debit;
                        decimal opening = closingBalance - credit + debit;

                        // The split uses >= rather than >, so a zero closing figure goes to
                        // openingDr as 0. In the example openingDr is 1300 and openingCr stays 0,
                        // while -400 would give openingCr 400.
                        if (closingBalance >= 0)
                        {
                            openingDr = closingBalance;
                        }
                    else
                    {
                            openingCr = Math.Abs(closingBalance);
                        }

                        // Opening is split by the same rule, so 1000 becomes debitAmount and
                        // creditAmount stays 0.
                        if (opening >= 0)
                        {
                            debitAmount = opening;
                        }
                        else
                        {
                            creditAmount = Math.Abs(opening);

                        }

                        // Passes all four sign-split values in the same order as the party branch.
                        GeneratePdfReport(transactions, StartDate1, EndDate1, openingDr, openingCr, debit, credit, debitAmount, creditAmount);
                    }

                    // Deposits: payments to the account become debits and receipts under it become
                    // credits, each with a cheque reference.
                    if (AccountType == "Deposits(Assets)")
                    {
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;

                        var paymentData = executor.PaymentListById(companyid, conn).Where(p => p.to_account_id == accountId).ToList();

                        foreach (var purch in paymentData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Payment \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.payment_date,
                                debitAmount = purch.amount_paid,
                                transactionfile = "Payment",
                                originalID = purch.payment_id,
                                Description = purch.description
                            });
                        }

                        var receiptsData = executor.ReceiptsListById(companyid, conn).Where(p => p.account_head_id == accountId).ToList();

                        foreach (var purch in receiptsData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Receipts \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.date,
                                creditAmount = purch.amount_paid,
                                transactionfile = "Receipts",
                                originalID = purch.receipts_id,
                                Description = purch.description
                            });
                        }
                        trans = transactions;

                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        decimal closingBalance = getinfo.balance - debit + credit;
                        decimal opening = closingBalance + debit - credit;

                        // The ninth place receives debitAmount, still 0, where the cash block
                        // passes creditAmount; both are zero, so the values sent are the same as
                        // in the cash block.
                        GeneratePdfReport(transactions, StartDate1, EndDate1, closingBalance, openingCr, debit, credit, opening, debitAmount);
                    }

                    // Direct expenses: every TDS row becomes a debit labelled TDS Paid, then
                    // payments to the account are debits too. No receipts are read, so the credit
                    // total is 0.
                    if (AccountType == "Direct Expenses")
                    {
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;

                        var tdsData = executor.TdsTransactionListById(conn, companyid)
.Where(p => p.account_id == accountId)
.Select(s => new
{
    account_id = s.account_id,
    TType = s.TransactionType,
    ID = s.ID,
    OriID = s.ID,
    Date = s.TransactionDate,
    TotalAmount = s.Amount,
    Details = s.Description
})
.ToList();
                        foreach (var purch in tdsData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.ID,
                                Transaction_type = "TDS Paid",
                                TransactionDate = purch.Date,
                                debitAmount = purch.TotalAmount,
                                transactionfile = "TDS",
                                originalID = purch.OriID,
                                Description = purch.Details
                            });
                        }
                        var paymentData = executor.PaymentListById(companyid, conn).Where(p => p.to_account_id == accountId).ToList();

                        foreach (var purch in paymentData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Payment \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.payment_date,
                                debitAmount = purch.amount_paid,
                                transactionfile = "Payment",
                                originalID = purch.payment_id,
                                Description = purch.description
                            });
                        }
                        trans = transactions;

                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        decimal closingBalance = getinfo.balance - debit + credit;
                        // With credit 0 the closing figure is balance minus all debits: balance
                        // 5000 and debits 1200 give 3800, and opening returns to 5000.
                        decimal opening = closingBalance + debit - credit;

                        // Cash-style argument placement, with debitAmount, which is 0, in the
                        // ninth place.
                        GeneratePdfReport(transactions, StartDate1, EndDate1, closingBalance, openingCr, debit, credit, opening, debitAmount);
                    }


                    // Direct income: every TDS row becomes a debit labelled TDS Received, and
                    // receipts under the account are credits with a cheque reference.
                    if (AccountType == "Direct Income")
                    {
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;

                        var tdsData = executor.TdsTransactionListById(conn, companyid)
.Where(p => p.account_id == accountId)
.Select(s => new
{
    account_id = s.account_id,
    TType = s.TransactionType,
    ID = s.ID,
    OriID = s.ID,
    Date = s.TransactionDate,
    TotalAmount = s.Amount,
    Details = s.Description
})
.ToList();

                        foreach (var purch in tdsData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.ID,
                                Transaction_type = "TDS Received",
                                TransactionDate = purch.Date,
                                debitAmount = purch.TotalAmount,
                                transactionfile = "TDS",
                                originalID = purch.OriID,
                                Description = purch.Details
                            });
                        }
                        var receiptsData = executor.ReceiptsListById(companyid, conn).Where(p => p.account_head_id == accountId).ToList();

                        foreach (var purch in receiptsData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Receipts   \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.date,
                                creditAmount = purch.amount_paid,
                                transactionfile = "Receipts",
                                originalID = purch.receipts_id,
                                Description = purch.description
                            });
                        }
                        trans = transactions;

                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        // Credits are subtracted and debits added: balance 8000, debit 500 and
                        // credit 2000 give 8000 - 2000 + 500 = 6500, and opening returns to 8000.
                        decimal closingBalance = getinfo.balance - credit + debit;
                        decimal opening = closingBalance + credit - debit;

                        // Closing goes fifth and opening ninth; the fourth and eighth places
                        // receive openingDr and openingCr, both 0.
                        GeneratePdfReport(transactions, StartDate1, EndDate1, openingDr, closingBalance, debit, credit, openingCr, opening);
                    }

                    // Duties & Taxes: only payments to the account are read, each a debit with a
                    // cheque reference, so the credit total is 0.
                    if (AccountType == "Duties & Taxes")
                    {
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;

                        var paymentData = executor.PaymentListById(companyid, conn).Where(p => p.to_account_id == accountId).ToList();

                        foreach (var purch in paymentData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Payment  \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.payment_date,
                                debitAmount = purch.amount_paid,
                                transactionfile = "Payment",
                                originalID = purch.payment_id,
                                Description = purch.description
                            });
                        }
                        trans = transactions;

                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        decimal closingBalance = getinfo.balance - debit + credit;
                        decimal opening = closingBalance + debit - credit;

                        // Cash-style placement, with debitAmount, which is 0, in the ninth place.
                        GeneratePdfReport(transactions, StartDate1, EndDate1, closingBalance, openingCr, debit, credit, opening, debitAmount);

                    }

                    // Expenses Indirect follows the Direct Expenses block step for step: TDS rows
                    // labelled TDS Paid and payments, all debits, then the same figures and
                    // argument order.
                    if (AccountType == "Expenses Indirect")
                    {
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;

                        var tdsData = executor.TdsTransactionListById(conn, companyid)
.Where(p => p.account_id == accountId)
.Select(s => new
{
    account_id = s.account_id,
    TType = s.TransactionType,
    ID = s.ID,
    OriID = s.ID,
    Date = s.TransactionDate,
    TotalAmount = s.Amount,
    Details = s.Description
})
.ToList();

                        foreach (var purch in tdsData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.ID,
                                Transaction_type = "TDS Paid",
                                TransactionDate = purch.Date,
                                debitAmount = purch.TotalAmount,
                                transactionfile = "TDS",
                                originalID = purch.OriID,
                                Description = purch.Details
                            });
                        }
                        var paymentData = executor.PaymentListById(companyid, conn).Where(p => p.to_account_id == accountId).ToList();

                        foreach (var purch in paymentData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Payment \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.payment_date,
                                debitAmount = purch.amount_paid,
                                transactionfile = "Payment",
                                originalID = purch.payment_id,
                                Description = purch.description
                            });
                        }
                        trans = transactions;

                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        decimal closingBalance = getinfo.balance - debit + credit;
                        decimal opening = closingBalance + debit - credit;

                        GeneratePdfReport(transactions, StartDate1, EndDate1, closingBalance, openingCr, debit, credit, opening, debitAmount);

                    }

                    // Income Indirect follows the Direct Income block: TDS rows as debits labelled
                    // TDS Received, receipts as credits, and the same figures.
                    if (AccountType == "Income Indirect")
                    {
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;

                        var tdsData = executor.TdsTransactionListById(conn, companyid)
.Where(p => p.account_id == accountId)
.Select(s => new
{
    account_id = s.account_id,
    TType = s.TransactionType,
    ID = s.ID,
    OriID = s.ID,
    Date = s.TransactionDate,
    TotalAmount = s.Amount,
    Details = s.Description
})
.ToList();


                        foreach (var purch in tdsData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.ID,
                                Transaction_type = "TDS Received",
                                TransactionDate = purch.Date,
                                debitAmount = purch.TotalAmount,
                                transactionfile = "TDS",
                                originalID = purch.OriID,
                                Description = purch.Details
                            });
                        }
                        var receiptsData = executor.ReceiptsListById(companyid, conn).Where(p => p.account_head_id == accountId).ToList();

                        foreach (var purch in receiptsData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Receipts  \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.date,
                                creditAmount = purch.amount_paid,
                                transactionfile = "Receipts",
                                originalID = purch.receipts_id,
                                Description = purch.description
                            });
                        }
                        trans = transactions;

                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        // Credits subtracted and debits added, as in Direct Income: balance 4000,
                        // debit 100 and credit 900 give 3200, with opening back at 4000.
                        decimal closingBalance = getinfo.balance - credit + debit;
                        decimal opening = closingBalance + credit - debit;

                        // Closing fifth and opening ninth, with the zero-valued openingDr and
                        // openingCr in the fourth and eighth places.
                        GeneratePdfReport(transactions, StartDate1, EndDate1, openingDr, closingBalance, debit, credit, openingCr, opening);
                    }

                    // Fixed assets: only payments to the account are read, as debits, so the
                    // closing figure is balance minus those payments.
                    if (AccountType == "Fixed Assets")
                    {
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;

                        var paymentData = executor.PaymentListById(companyid, conn).Where(p => p.to_account_id == accountId).ToList();

                        foreach (var purch in paymentData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Payment  \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.payment_date,
                                debitAmount = purch.amount_paid,
                                transactionfile = "Payment",
                                originalID = purch.payment_id,
                                Description = purch.description
                            });
                        }
                        trans = transactions;

                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        decimal closingBalance = getinfo.balance - debit + credit;
                        decimal opening = closingBalance + debit - credit;

                        GeneratePdfReport(transactions, StartDate1, EndDate1, closingBalance, openingCr, debit, credit, opening, debitAmount);
                    }

                    // ==== LOANS & ADVANCES (ASSET) ====
                    if (AccountType == "Loans & Advances(Asset)")
                    {
                        // Loans and advances on the asset side: payments to the account become
                        // debits and receipts under it become credits, followed by cash-style
                        // figures.
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;

                        var paymentData = executor.PaymentListById(companyid, conn).Where(p => p.to_account_id == accountId).ToList();

                        foreach (var purch in paymentData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Payment  \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.payment_date,
                                debitAmount = purch.amount_paid,
                                transactionfile = "Payment",
                                originalID = purch.payment_id,
                                Description = purch.description
                            });
                        }
                        var receiptsData = executor.ReceiptsListById(companyid, conn).Where(p => p.account_head_id == accountId).ToList();

                        foreach (var purch in receiptsData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Receipts  \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.date,
                                creditAmount = purch.amount_paid,
                                transactionfile = "Receipts",
                                originalID = purch.receipts_id,
                                Description = purch.description
                            });
                        }
                        trans = transactions;

                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        decimal closingBalance = getinfo.balance - debit + credit;
                        decimal opening = closingBalance + debit - credit;

                        GeneratePdfReport(transactions, StartDate1, EndDate1, closingBalance, openingCr, debit, credit, opening, debitAmount);
                    }

                    // ==== LOAN (LIABILITY) ====
                    if (AccountType == "Loan(Liability)")
                    {
                        // Loan on the liability side: receipts are read first, then payments, so
                        // credit rows come before debit rows in the list.
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;

                        var receiptsData = executor.ReceiptsListById(companyid, conn).Where(p => p.account_head_id == accountId).ToList();

                        foreach (var purch in receiptsData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Receipts  \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.date,
                                creditAmount = purch.amount_paid,
                                transactionfile = "Receipts",
                                originalID = purch.receipts_id,
                                Description = purch.description
                            });
                        }

                        var paymentData = executor.PaymentListById(companyid, conn).Where(p => p.to_account_id == accountId).ToList();

                        foreach (var purch in paymentData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Payment",
                                TransactionDate = purch.payment_date,
                                debitAmount = purch.amount_paid,
                                transactionfile = "Payment",
                                originalID = purch.payment_id,
                                Description = purch.description
                            });
                        }
                        trans = transactions;

                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        // Debits added and credits subtracted, as in the capital block: balance
                        // 20000, debit 5000 and credit 2000 give 23000, and opening returns to
                        // 20000.
                        decimal closingBalance = getinfo.balance + debit - credit;
                        decimal opening = closingBalance + credit - debit;

                        // Same placement as the capital block: closing fifth, opening ninth, zeros
                        // fourth and eighth.
                        GeneratePdfReport(transactions, StartDate1, EndDate1, openingDr, closingBalance, debit, credit, debitAmount, opening);
                    }

                    // Purchase account ledger: rows come from purchases rather than payments or
                    // receipts, and each row is labelled by the kind of account on the other side
                    // of the purchase.
                    if (AccountType == "Purchase Accounts")
                    {
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;

                        // Purchases are selected by ac_type equal to Purchase Accounts, not by the
                        // selected account id, so every purchase carrying that type appears. The
                        // net value removes GST and cess: total 1180 with gst_amount 180 and
                        // cess_amount 0 gives 1000.
                        var purchaseData = executor.PurchasesListById(companyid, conn)
    .Where(p => p.ac_type == AccountType)
    .Select(p => new
    {
        OriID = p.purchase_id,
        ID = p.serialnumber,
        Date = p.purchase_date,
        Amount = p.total_amount,
        AccountID = p.account_id,
        GSTAmount = p.gst_amount,
        PurchaseWithoutGST = p.total_amount - p.gst_amount - p.cess_amount,
        Details = p.detail
    })
    .ToList();

                        foreach (var purch in purchaseData)
                        {
                            // The purchase's own account_id names the other side. FinancialList is
                            // searched for it on each row, and a missing id leaves acc null, so
                            // the type test below throws.
                            var acc = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == purch.AccountID);
                            // Cash-in-Hand and Bank Accounts counterparts get the fixed labels
                            // Cash and Bank; any other account type is labelled with that
                            // account's name. All three cases debit the net purchase value.
                            if (acc.account_type == "Cash-in-Hand")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = purch.ID,
                                    Transaction_type = "Cash",
                                    TransactionDate = purch.Date,
                                    debitAmount = purch.PurchaseWithoutGST,
                                    transactionfile = "Purchase",
                                    originalID = purch.OriID,
                                    Description = purch.Details
                                });
                            }
                            else if (acc.account_type == "Bank Accounts")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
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
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = purch.ID,
                                    Transaction_type = acc.account_name,
                                    TransactionDate = purch.Date,
                                    debitAmount = purch.PurchaseWithoutGST,
                                    transactionfile = "Purchase",
                                    originalID = purch.OriID,
                                    Description = purch.Details
                                });
                            }



                        }

                        trans = transactions;
                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        decimal closingBalance = getinfo.balance - debit + credit;
                        decimal opening = closingBalance + debit - credit;

                        // Cash-style placement; the debit total here is the sum of the net
                        // purchase values.
                        GeneratePdfReport(transactions, StartDate1, EndDate1, closingBalance, openingCr, debit, credit, opening, debitAmount);
                    }

                    // Sales account ledger, the counterpart of the purchase account block: sales
                    // selected by ac_type, taken net of GST and cess and booked as credits.
                    if (AccountType == "Sales Accounts")
                    {
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;


                        // The net value is total_amount - gst_amount - cess_amount, so 2360 with
                        // 360 GST and no cess gives 2000.
                        var salesData = executor.SalesListById(conn, companyid)
    .Where(p => p.ac_type == AccountType)
    .Select(s => new
    {
        OriID = s.sale_id,
        ID = s.serialnumber,
        Date = s.sale_date,
        AccountID = s.account_id,
        Amount = s.total_amount,
        GSTAmount = s.gst_amount,
        Cess = s.gst_amount,
        SalesWithoutGST = s.total_amount-s.gst_amount- s.cess_amount,
                Details = s.detail
            })
            .ToList();

                        foreach (var purch in salesData)
                        {
                            var acc = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == purch.AccountID);
                            // Same three-way labelling as the purchases: Cash, Bank, or the
                            // counterpart's name, with the net value credited in each case.
                            if (acc.account_type == "Cash-in-Hand")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = purch.ID,
                                    Transaction_type = "Cash",
                                    TransactionDate = purch.Date,
                                    creditAmount = purch.SalesWithoutGST,
                                    transactionfile = "Sales",
                                    originalID = purch.OriID,
                                    Description = purch.Details
                                });
                            }
                            else if (acc.account_type == "Bank Accounts")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = purch.ID,
                                    Transaction_type = "Bank",
                                    TransactionDate = purch.Date,
                                    creditAmount = purch.SalesWithoutGST,
                                    transactionfile = "Sales",
                                    originalID = purch.OriID,
                                    Description = purch.Details
                                });
                            }
                            else
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = purch.ID,
                                    Transaction_type = acc.account_name,
                                    TransactionDate = purch.Date,
                                    creditAmount = purch.SalesWithoutGST,
                                    transactionfile = "Sales",
                                    originalID = purch.OriID,
                                    Description = purch.Details
                                });
                            }
                        }

                        trans = transactions;
                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        // Credits subtracted and debits added: balance 9000, credit 2000 and no
                        // debits give 7000, and opening returns to 9000.
                        decimal closingBalance = getinfo.balance - credit + debit;
                        decimal opening = closingBalance + credit - debit;

                        // Closing fifth and opening ninth, with the zero-valued openingDr and
                        // debitAmount in the fourth and eighth places.
                        GeneratePdfReport(transactions, StartDate1, EndDate1, openingDr, closingBalance, debit, credit, debitAmount, opening);
                    }


                    // Service income: invoices whose ac_type is exactly "ServiceIncome", with no
                    // space, taken net of GST and cess, credited and labelled like the sales
                    // block.
                    if (AccountType == "ServiceIncome")
                    {
                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;

                        var serviceData = executor.InvoiceListById(companyid, conn)
    .Where(p => p.ac_type == AccountType)
    .Select(s => new
    {
        ID = s.serialnumber,
        OriID = s.invoice_id,
        Date = s.service_date,
        AccountID = s.account_id,
        Amount = s.total_amount,
        GSTAmount = s.gst_amount,
        Cess = s.gst_amount,
        SalesWithoutGST = s.total_amount-s.gst_amount- s.cess_amount,
                Details = s.detail
            })
    .ToList();

                        foreach (var purch in serviceData)
                        {
                            // As in the sales block, the counterpart account is found per invoice
                            // by account_id; an id absent from FinancialList leaves acc null and
                            // the type test throws.
                            var acc = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == purch.AccountID);
                            if (acc.account_type == "Cash-in-Hand")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = purch.ID,
                                    Transaction_type = "Cash",
                                    TransactionDate = purch.Date,
                                    creditAmount = purch.SalesWithoutGST,
                                    transactionfile = "Services",
                                    originalID = purch.OriID,
                                    Description = purch.Details
                                });
                            }
                            else if (acc.account_type == "Bank Accounts")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = purch.ID,
                                    Transaction_type = "Bank",
                                    TransactionDate = purch.Date,
                                    creditAmount = purch.SalesWithoutGST,
                                    transactionfile = "Services",
                                    originalID = purch.OriID,
                                    Description = purch.Details
                                });
                            }
                            else
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = purch.ID,
                                    Transaction_type = acc.account_name,
                                    TransactionDate = purch.Date,
                                    creditAmount = purch.SalesWithoutGST,
                                    transactionfile = "Services",
                                    originalID = purch.OriID,
                                    Description = purch.Details
                                });
                            }
                        }



                        trans = transactions;
                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        decimal closingBalance = getinfo.balance - credit + debit;
                        decimal opening = closingBalance + credit - debit;

                        // Same figures and argument order as the Sales Accounts block.
                        GeneratePdfReport(transactions, StartDate1, EndDate1, openingDr, closingBalance, debit, credit, debitAmount, opening);
                    }

                    // Tested on the account name, not its type, so it runs whenever the else
                    // branch is reached with this name, including after a matching type block
                    // above has already added its rows.
                    if (AccountName == "GST Payable Account")
                    {

                        decimal openingDr = 0;
                        decimal openingCr = 0;
                        decimal debitAmount = 0;
                        decimal creditAmount = 0;


                        // Sales booked to the GST account itself; only gst_amount, as GSTAmount,
                        // is debited. Because the filter matched account_id to the selected id,
                        // the lookup below finds the GST account itself, and the label depends on
                        // that account's own type.
                        var salesData = executor.SalesListById(conn, companyid).Where(p => p.account_id == accountId)
    .Select(s => new
    {
        OriID = s.sale_id,
        ID = s.serialnumber,
        Date = s.sale_date,
        AccountID = s.account_id,
        Amount = s.total_amount,
        GSTAmount = s.gst_amount,
        Cess = s.gst_amount + s.cess_amount,
        SalesWithoutGST = s.total_amount-s.gst_amount- s.cess_amount,
                Details = s.detail
            })
            .ToList();

                        foreach (var purch in salesData)
                        {
                            var acc = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == purch.AccountID);
                            if (acc.account_type == "Cash-in-Hand")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = purch.ID,
                                    Transaction_type = "Cash",
                                    TransactionDate = purch.Date,
                                    debitAmount = purch.GSTAmount,
                                    transactionfile = "Sales",
                                    originalID = purch.OriID,
                                    Description = purch.Details
                                });
                            }
                            else if (acc.account_type == "Bank Accounts")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = purch.ID,
                                    Transaction_type = "Bank",
                                    TransactionDate = purch.Date,
                                    debitAmount = purch.GSTAmount,
                                    transactionfile = "Sales",
                                    originalID = purch.OriID,
                                    Description = purch.Details
                                });
                            }
                            else
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = purch.ID,
                                    Transaction_type = acc.account_name,
                                    TransactionDate = purch.Date,
                                    debitAmount = purch.GSTAmount,
                                    transactionfile = "Sales",
                                    originalID = purch.OriID,
                                    Description = purch.Details
                                });
                            }
                        }
                        // Purchases on the GST account are credits of gst_amount plus cess_amount,
                        // so 180 GST and 20 cess give 200; the sales rows above carry gst_amount
                        // without cess.
                        var purchaseData = executor.PurchasesListById(companyid, conn).Where(p => p.account_id == accountId)
    .Select(p => new
    {
        OriID = p.purchase_id,
        ID = p.serialnumber,
        Date = p.purchase_date,
        Amount = p.total_amount,
        AccountID = p.account_id,
        GSTAmount = p.gst_amount + p.cess_amount,
        PurchaseWithoutGST = p.total_amount - p.gst_amount,
                Details = p.detail
            })
            .ToList();

                        foreach (var purch in purchaseData)
                        {
                            var acc = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == purch.AccountID);
                            if (acc.account_type == "Cash-in-Hand")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = purch.ID,
                                    Transaction_type = "Cash",
                                    TransactionDate = purch.Date,
                                    creditAmount = purch.GSTAmount,
                                    transactionfile = "Purchase",
                                    originalID = purch.OriID,
                                    Description = purch.Details
                                });
                            }
                            else if (acc.account_type == "Bank Accounts")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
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
                                    Accountid = accountId,
                                    Voucherno = purch.ID,
                                    Transaction_type = acc.account_name,
                                    TransactionDate = purch.Date,
                                    creditAmount = purch.GSTAmount,
                                    transactionfile = "Purchase",
                                    originalID = purch.OriID,
                                    Description = purch.Details
                                });
                            }
                        }

                        // Service invoices on the GST account are debits of gst_amount alone,
                        // labelled the same way as the sales rows.
                        var serviceData = executor.InvoiceListById(companyid, conn).Where(p => p.account_id == accountId)
    .Select(s => new
    {
        ID = s.serialnumber,
        OriID = s.invoice_id,
        Date = s.service_date,
        AccountID = s.account_id,
        Amount = s.total_amount,
        GSTAmount = s.gst_amount,
        Cess = s.gst_amount + s.cess_amount,
        SalesWithoutGST = s.total_amount - s.gst_amount,
                Details = s.detail
            })
    .ToList();

                        foreach (var purch in serviceData)
                        {
                            var acc = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == purch.AccountID);
                            if (acc.account_type == "Cash-in-Hand")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = purch.ID,
                                    Transaction_type = "Cash",
                                    TransactionDate = purch.Date,
                                    debitAmount = purch.GSTAmount,
                                    transactionfile = "Services",
                                    originalID = purch.OriID,
                                    Description = purch.Details
                                });
                            }
                            else if (acc.account_type == "Bank Accounts")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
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
                                    Accountid = accountId,
                                    Voucherno = purch.ID,
                                    Transaction_type = acc.account_name,
                                    TransactionDate = purch.Date,
                                    debitAmount = purch.GSTAmount,
                                    transactionfile = "Services",
                                    originalID = purch.OriID,
                                    Description = purch.Details
                                });
                            }
                        }

                        // Purchase returns on the GST account debit gst_amount + cess_amount, the
                        // opposite side to the purchase rows.
                        var paymentreturnData = executor.PurchaseReturnListById(companyid, conn).Where(p => p.account_id == accountId).ToList();

                        foreach (var s in paymentreturnData)
                        {
                            var acc = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == s.account_id);
                            if (acc.account_type == "Cash-in-Hand")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = s.serialnumber,
                                    Transaction_type = "Cash",
                                    TransactionDate = s.Date,
                                    debitAmount = s.gst_amount + s.cess_amount,
                                    transactionfile = "PurchaseReturn",
                                    originalID = s.purchase_Rid,
                                    Description = s.reason
                                });
                            }
                            else if (acc.account_type == "Bank Accounts")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = s.serialnumber,
                                    Transaction_type = "Bank",
                                    TransactionDate = s.Date,
                                    debitAmount = s.gst_amount + s.cess_amount,
                                    transactionfile = "PurchaseReturn",
                                    originalID = s.purchase_Rid,
                                    Description = s.reason
                                });
                            }
                            else
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = s.serialnumber,
                                    Transaction_type = acc.account_name,
                                    TransactionDate = s.Date,
                                    debitAmount = s.gst_amount + s.cess_amount,
                                    transactionfile = "PurchaseReturn",
                                    originalID = s.purchase_Rid,
                                    Description = s.reason
                                });
                            }
                        }


                        // Sales returns on the GST account credit gst_amount + cess_amount, the
                        // opposite side to the sales rows.
                        var salesreturnData = executor.SalesReturnListById(companyid, conn).Where(p => p.account_id == accountId).ToList();

                        foreach (var s in salesreturnData)
                        {
                            var acc = executor.FinancialList(conn, companyid)
    .FirstOrDefault(a => a.account_id == s.account_id);
                            if (acc.account_type == "Cash-in-Hand")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = s.serialnumber,
                                    Transaction_type = "Cash",
                                    TransactionDate = s.Date,
                                    creditAmount = s.gst_amount + s.cess_amount,
                                    transactionfile = "SalesReturn",
                                    originalID = s.sales_Rid,
                                    Description = s.reason
                                });
                            }
                            else if (acc.account_type == "Bank Accounts")
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = s.serialnumber,
                                    Transaction_type = "Bank",
                                    TransactionDate = s.Date,
                                    creditAmount = s.gst_amount + s.cess_amount,
                                    transactionfile = "SalesReturn",
                                    originalID = s.sales_Rid,
                                    Description = s.reason
                                });
                            }
                            else
                            {
                                transactions.Add(new Transaction
                                {
                                    Accountid = accountId,
                                    Voucherno = s.serialnumber,
                                    Transaction_type = acc.account_name,
                                    TransactionDate = s.Date,
                                    creditAmount = s.gst_amount + s.cess_amount,
                                    transactionfile = "SalesReturn",
                                    originalID = s.sales_Rid,
                                    Description = s.reason
                                });
                            }
                        }


                        // Takes the first account typed Duties & Taxes in FinancialList's order;
                        // if there are several, the rest are not considered.
                        var accountt = executor.FinancialList(conn, companyid)
.FirstOrDefault(a => a.account_type == "Duties & Taxes");

                        // With no such account accID is 0, and the payment and receipt filters
                        // below then match only rows whose account_id is 0.
                        int accID = accountt?.account_id ?? 0;

                        // Payments and receipts are filtered on account_id, not on to_account_id
                        // or account_head_id as in the other blocks; payments become debits and
                        // receipts credits.
                        var paymentData = executor.PaymentListById(companyid, conn).Where(p => p.account_id == accID).ToList();
                        var totalPurchaseAmount = paymentData.Sum(p => p.amount_paid);
                        foreach (var purch in paymentData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Payment  \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.payment_date,
                                debitAmount = purch.amount_paid,
                                transactionfile = "Payment",
                                originalID = purch.payment_id,
                                Description = purch.description
                            });
                        }

                        var receiptsData = executor.ReceiptsListById(companyid, conn).Where(p => p.account_id == accID).ToList();
                        var totaldebitAmount = receiptsData.Sum(p => p.amount_paid);

                        foreach (var purch in receiptsData)
                        {
                            transactions.Add(new Transaction
                            {
                                Accountid = accountId,
                                Voucherno = purch.serialnumber,
                                Transaction_type = "Receipts \nrefno:-" + purch.Chequeno,
                                TransactionDate = purch.date,
                                creditAmount = purch.amount_paid,
                                transactionfile = "Receipts",
                                originalID = purch.receipts_id,
                                Description = purch.description
                            });
                        }

                        trans = transactions;
                        decimal debit = trans.Sum(p => p.debitAmount);
                        decimal credit = trans.Sum(p => p.creditAmount);
                        // Debits added and credits subtracted: balance 300, debit 500 and credit
                        // 200 give 600, and opening returns to 300.
                        decimal closingBalance = getinfo.balance + debit - credit;
                        decimal opening = closingBalance - debit + credit;

                        // Split by sign with zero going to the debit side, as in the current
                        // liabilities block: 600 gives openingDr 600, while -150 would give
                        // openingCr 150.
                        if (closingBalance >= 0)
                        {
                            openingDr = closingBalance;
                        }
                    else
                    {
                            openingCr = Math.Abs(closingBalance);
                        }

                        if (opening >= 0)
                        {
                            debitAmount = opening;
                        }
                        else
                        {
                            creditAmount = Math.Abs(opening);

                        }


                        // Passes the sign-split closing and opening values in the party-branch
                        // order.
                        GeneratePdfReport(transactions, StartDate1, EndDate1, openingDr, openingCr, debit, credit, debitAmount, creditAmount);

                    }

                }
            }
        }


    }
}
