/*
 * Keeps account balances and rebuilds one account's ledger. PostToAccount adjusts the stored
 * running balance. AccountLedger reads every sales, purchase, return, service invoice, receipt,
 * payment, contra and TDS record and turns those that touch the account into debit or credit
 * lines. It then treats the stored balance as correct: lines after the period are backed out of it
 * to reach the closing balance, and the period's lines are backed out of that to reach the opening
 * balance. Both methods negate the credit groups, so the stored sign and the ledger's sign agree.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace Velnerio.data
{
    // Account balances: the postings that the vouchers and invoices make, and the ledger of one account for a period
    // (every voucher and invoice that touches it, debit or credit, with its opening and closing balance).
    public partial class models
    {
        /// <summary>
        /// Lines holds the period's entries in date, then voucher-number order, and Debit and
        /// Credit are their totals. Each opening and closing balance is split so that at most one
        /// side of its pair is non-zero.
        /// </summary>
        public sealed class Ledger
        {
            public List<Transaction> Lines = new List<Transaction>();
            public decimal OpeningDebit, OpeningCredit, Debit, Credit, ClosingDebit, ClosingCredit;
        }

        // Capital, loans taken and investments keep a credit as a positive balance, as the account form enters their
        // opening balance and the trial balance and balance sheet read them.
        private static readonly string[] CreditGroups = { "Capital Accounts", "Loan(Liability)", "Investment" };

        // Moves an account's running balance (debit positive, credit negative; the other way round for the credit groups).
        public static void PostToAccount(SQLiteConnection conn, int companyId, int accountId, decimal change)
        {
            // The group names are spliced into the SQL IN list as literals, while change stays a
            // parameter. On a Capital account a change of +500 (a debit) lowers the stored balance
            // by 500, and -500 raises it.
            using (var cmd = new SQLiteCommand("UPDATE financial_accounts SET balance = balance + CASE WHEN account_type IN ('" + string.Join("', '", CreditGroups) + "') THEN -@change ELSE @change END WHERE account_id = @id AND companyid = @comp", conn))
            {
                cmd.Parameters.AddWithValue("@change", change);
                cmd.Parameters.AddWithValue("@id", accountId);
                cmd.Parameters.AddWithValue("@comp", companyId);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Looks the account up by name within the company; an unknown name posts nothing.
        /// </summary>
        public static void PostToAccount(SQLiteConnection conn, int companyId, string accountName, decimal change)
        {
            var account = new models().getAccountByNameAndCompany(accountName, conn, companyId);
            if (account != null) PostToAccount(conn, companyId, account.account_id, change);
        }

        public static Ledger AccountLedger(SQLiteConnection conn, int companyId, int accountId, DateOnly start, DateOnly end)
        {
            var m = new models();
            var accounts = m.FinancialList(conn, companyId);
            var account = accounts.FirstOrDefault(a => a.account_id == accountId);
            var all = new List<Transaction>();
            // An id that is not one of the company's accounts gives an empty Ledger: no lines and
            // every amount zero.
            if (account == null) return new Ledger();
            // Name gives an empty string for an unknown id; Id turns non-numeric text into 0.
            string Name(int id) => accounts.FirstOrDefault(a => a.account_id == id)?.account_name ?? "";
            int Id(string text) => int.TryParse(text, out int id) ? id : 0;
            // Every line is filed under the ledger's own account id, whichever document it comes
            // from.
            void Add(DateOnly date, string type, int number, decimal debit, decimal credit, string file, int id, string detail) =>
                all.Add(new Transaction { Accountid = accountId, TransactionDate = date, Transaction_type = type, Voucherno = number, debitAmount = debit, creditAmount = credit, transactionfile = file, originalID = id, Description = detail });

            // Accounts of these types take the net amount (total less GST and cess) of every
            // document of the kind, whatever account the document names. For example, a sale of
            // 1180 with 180 GST credits 1000.
            switch (account.account_type)
            {
                case "Sales Accounts":
                    foreach (var s in m.SalesListById(conn, companyId)) Add(s.sale_date, "Sales - " + Name(s.account_id), s.serialnumber, 0, s.total_amount - s.gst_amount - s.cess_amount, "Sales", s.sale_id, s.detail);
                    foreach (var r in m.SalesReturnListById(companyId, conn)) Add(r.Date, "Sales Return - " + Name(r.account_id), r.serialnumber, r.amount - r.gst_amount - r.cess_amount, 0, "SalesReturn", r.sales_Rid, r.reason);
                    break;
                case "Purchase Accounts":
                    foreach (var p in m.PurchasesListById(companyId, conn)) Add(p.purchase_date, "Purchase - " + Name(p.account_id), p.serialnumber, p.total_amount - p.gst_amount - p.cess_amount, 0, "Purchase", p.purchase_id, p.detail);
                    foreach (var r in m.PurchaseReturnListById(companyId, conn)) Add(r.Date, "Purchase Return - " + Name(r.account_id), r.serialnumber, 0, r.amount - r.gst_amount - r.cess_amount, "PurchaseReturn", r.purchase_Rid, r.reason);
                    break;
                case "ServiceIncome":
                    foreach (var i in m.InvoiceListById(companyId, conn)) Add(i.service_date, "Service - " + Name(i.account_id), i.serialnumber, 0, i.total_amount - i.gst_amount - i.cess_amount, "Service", i.invoice_id, i.detail);
                    break;
            }
            // GST Payable collects the tax of every document. Sales tax, service tax and
            // purchase-return tax go on the credit side; purchase tax and sales-return tax go on
            // the debit side.
            if (account.account_name == "GST Payable Account")
            {
                foreach (var s in m.SalesListById(conn, companyId)) Add(s.sale_date, "GST on Sales", s.serialnumber, 0, s.gst_amount + s.cess_amount, "Sales", s.sale_id, s.detail);
                foreach (var i in m.InvoiceListById(companyId, conn)) Add(i.service_date, "GST on Service", i.serialnumber, 0, i.gst_amount + i.cess_amount, "Service", i.invoice_id, i.detail);
                foreach (var p in m.PurchasesListById(companyId, conn)) Add(p.purchase_date, "GST on Purchase", p.serialnumber, p.gst_amount + p.cess_amount, 0, "Purchase", p.purchase_id, p.detail);
                foreach (var r in m.SalesReturnListById(companyId, conn)) Add(r.Date, "GST on Sales Return", r.serialnumber, r.gst_amount + r.cess_amount, 0, "SalesReturn", r.sales_Rid, r.reason);
                foreach (var r in m.PurchaseReturnListById(companyId, conn)) Add(r.Date, "GST on Purchase Return", r.serialnumber, 0, r.gst_amount + r.cess_amount, "PurchaseReturn", r.purchase_Rid, r.reason);
            }

            // The account as the party of an invoice
            foreach (var s in m.SalesListById(conn, companyId).Where(x => x.account_id == accountId)) Add(s.sale_date, "Sales", s.serialnumber, s.total_amount, 0, "Sales", s.sale_id, s.detail);
            // Together with the sales line above, this is the party side: sales and service
            // invoices debit the party with the full total including tax, and purchases and
            // returns post the reverse.
            foreach (var i in m.InvoiceListById(companyId, conn).Where(x => x.account_id == accountId)) Add(i.service_date, "Service", i.serialnumber, i.total_amount, 0, "Service", i.invoice_id, i.detail);
            foreach (var r in m.SalesReturnListById(companyId, conn).Where(x => x.account_id == accountId)) Add(r.Date, "Sales Return", r.serialnumber, 0, r.amount, "SalesReturn", r.sales_Rid, r.reason);
            foreach (var p in m.PurchasesListById(companyId, conn).Where(x => x.account_id == accountId)) Add(p.purchase_date, "Purchase", p.serialnumber, 0, p.total_amount, "Purchase", p.purchase_id, p.detail);
            foreach (var r in m.PurchaseReturnListById(companyId, conn).Where(x => x.account_id == accountId)) Add(r.Date, "Purchase Return", r.serialnumber, r.amount, 0, "PurchaseReturn", r.purchase_Rid, r.reason);

            // Receipts and payments: the party side and the cash or bank side
            foreach (var r in m.ReceiptsListById(companyId, conn))
            {
                // Receipt rows keep both accounts as text ids. The party in accountname is
                // credited, and the cash or bank account in payment_mode is debited.
                if (Id(r.accountname) == accountId) Add(r.date, "Receipt - " + Name(Id(r.payment_mode)), r.serialnumber, 0, r.amount_paid, "Receipts", r.receipts_id, r.description);
                if (Id(r.payment_mode) == accountId) Add(r.date, "Receipt - " + Name(Id(r.accountname)), r.serialnumber, r.amount_paid, 0, "Receipts", r.receipts_id, r.description);
            }
            foreach (var p in m.PaymentListById(companyId, conn))
            {
                // A payment debits the party in account_id and credits the account parsed from
                // payment_method.
                if (p.account_id == accountId) Add(p.payment_date, "Payment - " + Name(Id(p.payment_method)), p.serialnumber, p.amount_paid, 0, "Payment", p.payment_id, p.description);
                if (Id(p.payment_method) == accountId) Add(p.payment_date, "Payment - " + Name(p.account_id), p.serialnumber, 0, p.amount_paid, "Payment", p.payment_id, p.description);
            }
            foreach (var c in m.ContraEntryListById(companyId, conn))
            {
                // A contra credits from_account_id and debits to_account_id with the same amount.
                if (c.from_account_id == accountId) Add(c.entry_date, "Contra to " + Name(c.to_account_id), c.serialnumber, 0, c.amount, "Contraentry", c.contra_id, c.description);
                if (c.to_account_id == accountId) Add(c.entry_date, "Contra from " + Name(c.from_account_id), c.serialnumber, c.amount, 0, "Contraentry", c.contra_id, c.description);
            }
            // Besides each party's own line, the TDS Payable account takes the deduction types and
            // the TDS Receivable account takes all other types.
            bool tdsPayable = account.account_name == "TDS Payable Account", tdsReceivable = account.account_name == "TDS Receivable Account";
            foreach (var t in m.TdsTransactionListById(conn, companyId))
            {
                // TDS Deduction and TDS from Expense debit the party and credit TDS Payable; every
                // other type credits the party and debits TDS Receivable. For a deduction with
                // Amount 100: party debit 100, payable credit 100. The TDS row's ID serves as the
                // voucher number.
                bool fromExpense = t.TransactionType == "TDS Deduction" || t.TransactionType == "TDS from Expense";
                if (t.account_id == accountId) Add(t.TransactionDate, t.TransactionType, t.ID, fromExpense ? t.Amount : 0, fromExpense ? 0 : t.Amount, "TDS", t.ID, t.Description);
                if ((tdsPayable && fromExpense) || (tdsReceivable && !fromExpense)) Add(t.TransactionDate, t.TransactionType + " - " + Name(t.account_id), t.ID, fromExpense ? 0 : t.Amount, fromExpense ? t.Amount : 0, "TDS", t.ID, t.Description);
            }

            // The account's balance is its running balance (the screens post to it): the closing balance at the end of the period
            // is that balance less what came after, the opening balance the closing less the period's lines.
            var ledger = new Ledger();
            // Lines outside start..end are dropped from Lines but stay in all, because lines after
            // end are needed for the closing balance. A start after end leaves no lines, so
            // opening equals closing.
            ledger.Lines = all.Where(t => t.TransactionDate >= start && t.TransactionDate <= end).OrderBy(t => t.TransactionDate).ThenBy(t => t.Voucherno).ToList();
            ledger.Debit = ledger.Lines.Sum(t => t.debitAmount);
            ledger.Credit = ledger.Lines.Sum(t => t.creditAmount);
            // Example: a stored balance of 1000 with net debit 200 after end gives a closing
            // balance of 800. A credit-group balance is negated first, so 1000 stored on Capital
            // becomes a credit of 1000.
            decimal closing = (CreditGroups.Contains(account.account_type) ? -account.balance : account.balance) - all.Where(t => t.TransactionDate > end).Sum(t => t.debitAmount - t.creditAmount);
            // Continuing the example, with period debit 500 and credit 100 the opening balance is
            // 800 - 500 + 100 = 400.
            decimal opening = closing - ledger.Debit + ledger.Credit;
            (ledger.OpeningDebit, ledger.OpeningCredit) = opening >= 0 ? (opening, 0m) : (0m, -opening);
            (ledger.ClosingDebit, ledger.ClosingCredit) = closing >= 0 ? (closing, 0m) : (0m, -closing);
            return ledger;
        }

    }
}
