/*
 * Computes the account balances for a trial balance report, as of the end of the selected date
 * range. LoadTrialBalanceAsync first narrows the financial accounts to a base query. It then
 * builds per-account totals of sales details, payments and receipts up to the range end, keyed by
 * account_id. Each section (debtors, stock in hand, receivable loans, creditors, payable loans,
 * TDS receivable and TDS payable) takes one group's accounts and left-joins the totals it needs.
 * It adds or subtracts them from the stored balance, and a missing total counts as zero. The
 * results become lists of DebtorDto, InventoryDto and CreditorDto rows.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Velnerio.data;
using ClosedXML.Excel;
using Guna.UI2.WinForms;
using iText.IO.Font.Constants;
using iText.IO.Image;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Extgstate;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using SkiaSharp;
using ZXing;
using ZXing.SkiaSharp;
using ZXing.SkiaSharp.Rendering;

namespace Velnerio.reports
{
    public partial class TrialBalanceControl : UserControl
    {
        /// <summary>
        /// Runs each section as its own query and materializes it with ToList, so every list is
        /// complete when the next section starts.
        /// </summary>
        private async Task LoadTrialBalanceAsync()
        {
            // One context serves every query in the method, so all sections read the same tables
            // through the same connection.
            var db = new AccountingDbContext();

            // Shared starting point for every section: only leaf accounts (not groups) that are
            // not flagged deleted, are not system accounts, and whose group_id is in GroupIds.
            // Sections then narrow it to a single group.
            var baseQuery = db.financial_accounts
                .Where(a => a.is_group == false
                            && a.is_deleted != true
                            && a.is_system == false
                            && GroupIds.Contains((Guid)a.group_id));

            // Only range.To is read below, so no total has a lower bound. Every figure is
            // cumulative from the first record through the end date, not the movement within the
            // range.
            var range = SelectedRange;

            // ---------- TOTALS for all groups used in Trial Balance ---------------------------
            var salePurchase_Totals = (
                                   from h in db.sales_purchase_headers
                                   where !h.is_cancelled
                                   join d in db.sales_purchase_details
                                      on h.sales_purchase_header_id equals d.sales_purchase_header_id
                                   where !d.is_deleted && !d.is_cancelled
                                   orderby h.created_on
                                   where h.created_on.Date <= range.To
                                         && (h.sales_or_purchase == SalesPurchaseMode.Sales.ToString())
                                   group new { d } by d.account_id into y
                                   select new { account_id = y.Key, TotalPurchases = y.Sum(it => it.d.total_amount - it.d.advance_adjustment_value) }).ToList();

            // Sums paid per account over payment details that are not cancelled, where the header
            // was created on or before the range end. Only the header date is filtered, so a
            // cancelled detail drops out while its header still matches.
            var payments_Totals = (
                                  from h in db.payments
                                  where h.created_on.Date <= range.To
                                  join d in db.payment_details
                                     on h.payment_id equals d.payment_id
                                  where !d.is_cancelled
                                  group d by d.account_id into g
                                  select new
                                  {
                                      account_id = g.Key,
                                      TotalPaid = g.Sum(x => x.paid)
                                  }).ToList();

            // Mirrors the payment totals for receipts: sums received per account over details that
            // are not cancelled, under headers created on or before the range end. Accounts with
            // no qualifying receipt get no row, and the later left joins then treat them as zero.
            var receipt_Totals = (
                                    from h in db.receipts
                                    where h.created_on.Date <= range.To
                                    join d in db.receipts_details
                                        on h.receipt_id equals d.receipt_id
                                    where !d.is_cancelled
                                    group d by d.account_id into g
                                    select new
                                    {
                                        account_id = g.Key,
                                        TotalReceived = g.Sum(x => x.received)
                                    }).ToList();

            // ------------- ASSETS --------------

            //1. DEBTORS
            var debtors = (
                           from fa in baseQuery
                           where fa.group_id == GroupIds.SundryDebtors && fa.is_deleted!=true

                           // 1️⃣  payments → ONLY for debtors
                           join pTot in payments_Totals on fa.account_id equals pTot.account_id into pTotGrp
                           from pg in pTotGrp.DefaultIfEmpty()

                           join sTot in salePurchase_Totals on fa.account_id equals sTot.account_id into sTotGrp
                           from sl in sTotGrp.DefaultIfEmpty()

                           // 3️⃣  receipts → ONLY for debtors
                           join rTot in receipt_Totals on fa.account_id equals rTot.account_id into rTotGrp
                           from rp in rTotGrp.DefaultIfEmpty()

                           let closingBalance = fa.balance
                                                + (pg?.TotalPaid ?? 0m)
                                                + (sl?.TotalPurchases ?? 0m)
                                                - (rp?.TotalReceived ?? 0m)

                           select new DebtorDto      // << specialised DTO
                           {
                               // Closing balance adds payments and sales to the stored balance and
                               // subtracts receipts. For example, a balance of 1000 with 200 paid,
                               // 500 in sales and 300 received gives 1000 + 200 + 500 - 300 =
                               // 1400.
                               AccountId = fa.account_id,
                               AccountName = fa.account_name,
                               OutstandingAmount = closingBalance
                           }).ToList();


            //2. STOCKS IN HAND TOTAL
            
           var stocks = (
                           from fa in baseQuery
                           from concreteTable in db.stock_in_hand_concrete
                               .Where(sh => sh.account_id == fa.account_id &&
                                            sh.account_type == SaleOrPurchaseMode.SC.ToString() &&
                                            sh.is_deleted == false)
                           from stockAccount in db.financial_accounts
                               .Where(lia => lia.account_id == concreteTable.account_id &&
                                             lia.group_id == GroupIds.StockInHand &&
                                             lia.is_deleted != true)
                           join subQ in (
                                    from sh in db.stock_in_hand_concrete
                                    where sh.is_deleted == false
                                    group sh by sh.account_id into grp
                                    select new
                                    {
                                        // Value of all live stock rows for the account, summed as
                                        // quantity times rate. It is grouped over every
                                        // non-deleted row, not only the SC rows picked above.
                                        account_id = grp.Key,
                                        Total = grp.Sum(x => x.quantity * x.rate)
                                    }
                                   )
                               on concreteTable.account_id equals subQ.account_id into subQGrp
                           from subQ in subQGrp.DefaultIfEmpty()
                           join stock_update in (
                                                    from sh in db.account_opening_balances_concrete
                                                    where sh.is_deleted == false
                                                    group sh by sh.account_id into grp
                                                    select new
                                                    {
                                                        // Opening-balance quantity per account, added to
                                                        // each stock row's own quantity to give the current
                                                        // quantity.
                                                        account_id = grp.Key,
                                                        TotalStock = grp.Sum(x => x.quantity)
                                                    })
                               on concreteTable.account_id equals stock_update.account_id into stock_updateGrp
                           from stock_update in stock_updateGrp.DefaultIfEmpty()
                           join stock_updateRate in (
                                    from sh in db.account_opening_balances_concrete
                                    where sh.is_deleted == false
                                    group sh by sh.account_id into grp
                                    select new
                                    {
                                        // Opening-balance value per account (quantity times rate),
                                        // added to the stock value before the average rate is
                                        // taken.
                                        account_id = grp.Key,
                                        Total = grp.Sum(x => x.quantity * x.rate)
                                    }
                                   )
                               on concreteTable.account_id equals stock_updateRate.account_id into stock_updateRateGrp
                           from stock_updateRate in stock_updateRateGrp.DefaultIfEmpty()
                           let currentQuantity = concreteTable.quantity + (stock_update?.TotalStock ?? Decimal.Zero)
                           let stockValue = currentQuantity == 0
                                                ? Decimal.Zero
                                                : ((subQ?.Total ?? Decimal.Zero) + (stock_updateRate?.Total ?? Decimal.Zero)) / (currentQuantity)
                           select new InventoryDto
                           {
                               // The rate is total value divided by current quantity, and Value
                               // multiplies it back by that quantity, so Value equals the combined
                               // total. With quantity 10, opening quantity 5, stock total 200 and
                               // opening total 100: 300 / 15 = 20, and 20 × 15 = 300. A current
                               // quantity of zero short-circuits to a rate of zero, so no division
                               // by zero occurs. The stockAccount clause adds no fields and only
                               // keeps rows whose account is a non-deleted Stock in Hand account.
                               // One result row is produced per matching stock row.
                               AccountId = concreteTable.account_id,
                               AccountName = concreteTable.account_name,
                               Quantity = currentQuantity,
                               Value = (decimal)stockValue * currentQuantity
                           }).ToList();
            //3. LOANS (asset)
               var loanAssets = (
                               from fa in baseQuery
                               where fa.group_id == GroupIds.Loans &&
                                   (fa.std_acct_id == StandardAccount.Receivable_Loan.ToString() ||
                                       fa.std_acct_id == StandardAccount.Receivable_Loan_in_Cash.ToString() ||
                                       fa.std_acct_id == StandardAccount.Receivable_Loan_by_Card.ToString() ||
                                       fa.std_acct_id == StandardAccount.Receivable_Loan_by_Fuel_Card.ToString() ||
                                       fa.std_acct_id == StandardAccount.Receivable_Loan_by_UPI.ToString() ||
                                       fa.std_acct_id == StandardAccount.Receivable_Loan_on_Bank.ToString())
                               join rTot in receipt_Totals on fa.account_id equals rTot.account_id into rTotGrp
                               from rg in rTotGrp.DefaultIfEmpty()

                               join pTot in payments_Totals on fa.account_id equals pTot.account_id into pTotGrp
                               from pg in pTotGrp.DefaultIfEmpty()

                               let closingBalance = fa.balance + (rg?.TotalReceived ?? 0m) - (pg?.TotalPaid ?? 0m)

                               select new CreditorDto      // << specialised DTO
                               {
                                   // Only Loans-group accounts whose std_acct_id matches one of
                                   // the six receivable-loan standard accounts are kept. Receipts
                                   // add to the balance and payments subtract from it, so a
                                   // balance of 5000 with 1000 received and 2000 paid gives 4000.
                                   AccountId = fa.account_id,
                                   AccountName = fa.account_name,
                                   OutstandingAmount = closingBalance
                               })
                               .ToList();

            //------------- LIABILITIES ----------------

            //1. OUTSTANDING CREDITORS

            var creditors = (
                           from fa in baseQuery
                           where fa.group_id == GroupIds.SundryCreditors && fa.is_deleted != true

                           // 1️⃣  payments → ONLY for creditors
                           join pTot in payments_Totals on fa.account_id equals pTot.account_id into pTotGrp
                           from pg in pTotGrp.DefaultIfEmpty()

                           join sTot in salePurchase_Totals on fa.account_id equals sTot.account_id into sTotGrp
                           from sl in sTotGrp.DefaultIfEmpty()

                           join rTot in receipt_Totals on fa.account_id equals rTot.account_id into rTotGrp
                           from rp in rTotGrp.DefaultIfEmpty()

                           let serv = (from a in db.services_transaction_headers
                                      where a.date <= range.To && a.debit_account_id == fa.account_id
                                      join b in db.services_transaction_headers
                                          on a.services_transaction_header_id equals b.services_transaction_header_id
                                      group new { a } by a.credit_account_id
                                      into grp
                                      select new
                                      {
                                          // For each creditor, sums the service transactions dated
                                          // on or before the range end where this creditor is the
                                          // debit account. Each amount is total_amount times
                                          // exchange_rate, and a null rate contributes zero. The
                                          // sums are grouped by credit account and FirstOrDefault
                                          // takes just the first group, so a creditor with no such
                                          // transactions gets null and adds nothing.
                                          credit_account_id = grp.Key,
                                          TotalPurchases = grp.Sum(x => x.a.total_amount * (x.a.exchange_rate ?? 0))
                                      }).FirstOrDefault()

                           let closingBalance = fa.balance
                                                - (pg?.TotalPaid ?? 0m)
                                                + (sl?.TotalPurchases ?? 0m)
                                                + (serv?.TotalPurchases ?? 0m)
                                                + (rp?.TotalReceived ?? 0m)
                           select new CreditorDto      // << specialised DTO
                           {
                               // Payments reduce the creditor's balance, while sales totals,
                               // service totals and receipts all increase it. For example, a
                               // balance of 1000 with 400 paid, 300 in sales, 100 in services and
                               // 50 received gives 1000 - 400 + 300 + 100 + 50 = 1050.
                               AccountId = fa.account_id,
                               AccountName = fa.account_name,
                               OutstandingAmount = closingBalance
                           }).ToList();


            //2. LOANS (Liability)
            var loanLiabilities = (
                               from fa in baseQuery
                               where fa.group_id == GroupIds.LoansLiability &&
                                   (fa.std_acct_id == StandardAccount.Payable_Loan.ToString() ||
                                       fa.std_acct_id == StandardAccount.Payable_Loan_in_Cash.ToString() ||
                                       fa.std_acct_id == StandardAccount.Payable_Loan_by_Card.ToString() ||
                                       fa.std_acct_id == StandardAccount.Payable_Loan_by_Fuel_Card.ToString() ||
                                       fa.std_acct_id == StandardAccount.Payable_Loan_by_UPI.ToString() ||
                                       fa.std_acct_id == StandardAccount.Payable_Loan_on_Bank.ToString())
                               join rTot in receipt_Totals on fa.account_id equals rTot.account_id into rTotGrp
                               from rg in rTotGrp.DefaultIfEmpty()

                               join pTot in payments_Totals on fa.account_id equals pTot.account_id into pTotGrp
                               from pg in pTotGrp.DefaultIfEmpty()

                               let closingBalance = fa.balance + (rg?.TotalReceived ?? 0m) - (pg?.TotalPaid ?? 0m)

                               select new CreditorDto      // << specialised DTO
                               {
                                   // Same shape as the receivable loans, but filtered to the
                                   // LoansLiability group and the six payable-loan standard
                                   // accounts. The sign rule is identical: receipts are added and
                                   // payments subtracted.
                                   AccountId = fa.account_id,
                                   AccountName = fa.account_name,
                                   OutstandingAmount = closingBalance
                               }).ToList();

            //3. TDS Receivable
            var tds = (
                           from fa in baseQuery

                           where fa.group_id == GroupIds.TDSReceivable && fa.is_deleted != true

                           join rTot in receipt_Totals on fa.account_id equals rTot.account_id into rTotGrp
                           from rg in rTotGrp.DefaultIfEmpty()

                           join pTot in services_debit_Totals on fa.account_id equals pTot.account_id into pTotGrp
                           from pg in pTotGrp.DefaultIfEmpty()

                           join card in cardSalePurchase_Totals on fa.account_id equals card.account_id into cardGrp
                           from card in cardGrp.DefaultIfEmpty()

                           let closingBalance = fa.balance - (pg?.TotalTDS ?? 0m) + (card?.TotalPaid ?? 0m)

                           select new CreditorDto      // << specialised DTO
                           {
                               // Draws on the services_debit_Totals (TotalTDS) and
                               // cardSalePurchase_Totals (TotalPaid) sequences, joined by
                               // account_id like the others. The balance is reduced by TDS, raised
                               // by card payments, and reduced again by receipts when the row is
                               // built. For example, 500 - 120 + 30 - 10 = 400.
                               AccountId = fa.account_id,
                               AccountName = fa.account_name,
                               OutstandingAmount = closingBalance - (rg?.TotalReceived ?? 0m)
                           }).ToList();

            //4. TDS Payable
            var tdsp = (
                           from fa in baseQuery

                           where fa.group_id == GroupIds.TDSPayable && fa.is_deleted != true

                           join rTot in receipt_Totals on fa.account_id equals rTot.account_id into rTotGrp
                           from rg in rTotGrp.DefaultIfEmpty()

                           join pTot in services_credit_Totals on fa.account_id equals pTot.account_id into pTotGrp
                           from pg in pTotGrp.DefaultIfEmpty()

                           join card in cardSalePurchase_Totals on fa.account_id equals card.account_id into cardGrp
                           from card in cardGrp.DefaultIfEmpty()

                           let closingBalance = fa.balance + (pg?.TotalTDS ?? 0m) - (card?.TotalPaid ?? 0m)

                           select new CreditorDto      // << specialised DTO
                           {
                               // The opposite signs of TDS receivable, using
                               // services_credit_Totals: TDS is added, card payments subtracted,
                               // and receipts added when the row is built. For example, 500 + 120
                               // - 30 + 10 = 600.
                               AccountId = fa.account_id,
                               AccountName = fa.account_name,
                               OutstandingAmount = closingBalance + (rg?.TotalReceived ?? 0m)
                           }).ToList();

        }
    }
}
