/*
 * Builds the rows of a trial balance for one company over a date range and hands them either to an
 * on-screen grid or to a print routine. Both click handlers follow the same path. They read the
 * date pickers and create a ProfitAndLossCalculator for the sundry party and cash balances. They
 * then call a Get... lookup for each other account group, turn each signed OutstandingAmount into
 * a debit or a credit, and append rows to the shared trialBalanceData field in a fixed group
 * order. BtnSearch_Click stores the chosen range in StartDate1 and EndDate1 and fills dgvTrial
 * through LoadTrialBalance. BtnPrint_Click computes its figures from those stored fields and
 * passes them to Generatetrialbalance, so it depends on a search having run first.
 */
using Velnerio.data;
using Velnerio.reports;
using Guna.UI2.WinForms;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;


namespace Velnerio.reports
{
    public partial class TrialBalanceControl : UserControl
    {

        /// <summary>
        /// Rebuilds the whole trial balance and sends it to Generatetrialbalance instead of the
        /// grid. The row rules are the same as in BtnSearch_Click. The figures come from StartDate1
        /// and EndDate1, which only BtnSearch_Click assigns in this code, so the printed rows match
        /// the range of the most recent search. The picker values read below feed only the title
        /// text.
        /// </summary>
        private void BtnPrint_Click(object sender, EventArgs e)
        {
            // Handed to ProfitAndLossCalculator below. GetDBpath is called on the type, not on
            // this instance, so the path does not depend on this object.
            models m = new models();
            string dbpath = models.GetDBpath();
            // The using block opens the connection and disposes it when the handler ends, so it
            // stays open while every lookup below runs.
            using (SQLiteConnection conn = new SQLiteConnection($"Data Source={dbpath}"))
            {
                conn.Open();
                // Falls back to company 1 when CompanyID is null. BtnSearch_Click uses the same
                // fallback, so both handlers read the same company's figures.
                int companyId = CompanyID ?? 1;
                int yearId = YearID ?? 2;
                MessageBox.Show("Print PDF function triggered.");
                // Only the date part of each picker is kept, so a time of day carried by the
                // control cannot shift the range shown in the title.
                DateOnly StartDate = DateOnly.FromDateTime(dtpStartDate.Value.Date);
                DateOnly EndDate = DateOnly.FromDateTime(dtpEndDate.Value.Date);
                // The title is built from the pickers' current values, while the amounts below use
                // the stored StartDate1 and EndDate1.
                lblTitle.Text = $"TrialBalance  as of {StartDate:dd/MM/yyyy} to {EndDate:dd/MM/yyyy}";
                // The calculator receives the stored range and company. It supplies the three
                // party lists and the cash balance; every other group comes from this control's
                // own Get... methods.
                ProfitAndLossCalculator plCalculator = new ProfitAndLossCalculator(StartDate1, EndDate1, m, companyId);
                // Assigning a fresh list drops every row left from an earlier search or print, so
                // repeated clicks never duplicate rows.
                trialBalanceData = new List<TrialBalanceItem>();
                // The three party lists are fetched up front and then processed in the order
                // debtors, creditors, service debtors, which is the order their rows appear.
                var creditors = plCalculator.CalculateSundryCreditors();
                var debtors = plCalculator.CalculateSundryDebtors();
                var sundryDebtors1 = plCalculator.CalculateSundryDebtorsService();
                // The sign of each debtor's balance decides its side and its group. A positive
                // 1500 becomes Debit 1500 under "Sundry Debtors(customers)". A negative 800
                // becomes Credit 800 under "Sundry Creditors(Suppliers)".
                foreach (var cr in debtors)
                {
                    // Zero is not greater than 0, so a settled party goes to the else branch and
                    // appears as a creditor row with Credit 0.
                    if ((cr.OutstandingAmount) > 0)
                    {
                        var item = new TrialBalanceItem
                        {
                            AccountName = cr.AccountName,
                            AccountType = "Sundry Debtors(customers)",
                            Debit = cr.OutstandingAmount > 0 ? cr.OutstandingAmount : 0,
                            Credit = 0
                        };
                        // One row per party. Nothing merges a name that appears in more than one
                        // list, so the same party can produce several rows.
                        trialBalanceData.Add(item);

                    }
                    else
                    {
                        // Math.Abs turns the negative balance into a positive credit, so every
                        // Credit in the list stays non-negative.
                        var item = new TrialBalanceItem
                        {
                            AccountName = cr.AccountName,
                            AccountType = "Sundry Creditors(Suppliers)",
                            Debit = 0,
                            Credit = Math.Abs(cr.OutstandingAmount)
                        };
                        trialBalanceData.Add(item);
                    }

                }


                // Creditors follow exactly the same sign rule as debtors. A supplier whose balance
                // is positive, say 200, therefore lands under "Sundry Debtors(customers)" as Debit
                // 200. The group follows the sign, not the list the entry came from.
                foreach (var cr in creditors)
                {
                    // As with debtors, a zero balance falls through to a creditor row with Credit
                    // 0.
                    if ((cr.OutstandingAmount) > 0)
                    {
                        var item = new TrialBalanceItem
                        {
                            AccountName = cr.AccountName,
                            AccountType = "Sundry Debtors(customers)",
                            Debit = cr.OutstandingAmount > 0 ? cr.OutstandingAmount : 0,
                            Credit = 0
                        };
                        trialBalanceData.Add(item);

                    }
                    else
                    {
                        var item = new TrialBalanceItem
                        {
                            AccountName = cr.AccountName,
                            AccountType = "Sundry Creditors(Suppliers)",
                            Debit = 0,
                            Credit = Math.Abs(cr.OutstandingAmount)
                        };
                        trialBalanceData.Add(item);
                    }

                }

                // Service debtors keep their own label when positive. When zero or negative they
                // join the other parties under "Sundry Creditors(Suppliers)" on the credit side.
                foreach (var cr in sundryDebtors1)
                {
                    if ((cr.OutstandingAmount) > 0)
                    {
                        var item = new TrialBalanceItem
                        {
                            AccountName = cr.AccountName,
                            AccountType = "Sundry Debtors(Services)",
                            Debit = cr.OutstandingAmount > 0 ? cr.OutstandingAmount : 0,
                            Credit = 0
                        };
                        trialBalanceData.Add(item);

                    }
                    else
                    {
                        var item = new TrialBalanceItem
                        {
                            AccountName = cr.AccountName,
                            AccountType = "Sundry Creditors(Suppliers)",
                            Debit = 0,
                            Credit = Math.Abs(cr.OutstandingAmount)
                        };
                        // Service debtors with a credit balance are added in their own pass, after
                        // the customer and supplier rows.
                        trialBalanceData.Add(item);
                    }

                }
                //cash
                var cashbalance = plCalculator.CalculateCashamounts();

                // The cash row is always added, even when the balance is zero, in which case both
                // sides are 0. A balance of -300 gives Credit 300 and Debit 0; 450 gives Debit 450
                // and Credit 0.
                var cash = new TrialBalanceItem
                {
                    AccountName = $"Cash",
                    AccountType = "Cash",
                    Debit = cashbalance > 0 ? cashbalance : 0,
                    Credit = cashbalance < 0 ? Math.Abs(cashbalance) : 0

                };
                trialBalanceData.Add(cash);

                //bank
                var banks = GetBankaccount(StartDate1, EndDate1, companyId);
                // Bank accounts use the asset rule. A positive balance is a debit and a negative
                // one is a credit of its absolute value. A zero balance still produces a row with
                // both sides 0.
                foreach (var bank in banks)

                {
                    var bnk = new TrialBalanceItem
                    {
                        AccountName = $"{bank.AccountName}",
                        AccountType = "Bank Accounts",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0,
                        Credit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0
                    };

                    trialBalanceData.Add(bnk);
                }


                // Loans and advances given out follow the same asset rule as bank accounts:
                // positive means Debit and negative means Credit.
                var loanAdvances = GetLoanandAdvances(StartDate1, EndDate1, companyId);
                foreach (var loan in loanAdvances)

                {
                    var loanadv = new TrialBalanceItem
                    {
                        AccountName = $"{loan.AccountName}",
                        AccountType = "Loans & Advances(Asset)",
                        Debit = loan.OutstandingAmount > 0 ? loan.OutstandingAmount : 0,
                        Credit = loan.OutstandingAmount < 0 ? Math.Abs(loan.OutstandingAmount) : 0
                    };


                    trialBalanceData.Add(loanadv);
                }

                // Deposits use the asset rule too, so a deposit of 10000 shows as Debit 10000.
                var depositsassets = GetDepositsAssets(StartDate1, EndDate1, companyId);
                foreach (var dep in depositsassets)

                {
                    var deposit = new TrialBalanceItem
                    {
                        AccountName = $"{dep.AccountName}",
                        AccountType = "Deposits(Assets)",
                        Debit = dep.OutstandingAmount > 0 ? dep.OutstandingAmount : 0,
                        Credit = dep.OutstandingAmount < 0 ? Math.Abs(dep.OutstandingAmount) : 0
                    };

                    trialBalanceData.Add(deposit);
                }

                // Current assets use the same asset rule and keep the lookup's account names
                // unchanged.
                var currentassets = GetCurrentAssets(StartDate1, EndDate1, companyId);
                foreach (var curasset in currentassets)

                {
                    var currasset = new TrialBalanceItem
                    {
                        AccountName = $"{curasset.AccountName}",
                        AccountType = "Current Assets",
                        Debit = curasset.OutstandingAmount > 0 ? curasset.OutstandingAmount : 0,
                        Credit = curasset.OutstandingAmount < 0 ? Math.Abs(curasset.OutstandingAmount) : 0
                    };

                    trialBalanceData.Add(currasset);
                }

                // Fixed assets complete the asset groups and use the same rule. Every asset row
                // comes before the liability and capital rows in the final list.
                var fixedassets = GetFixedAssets(StartDate1, EndDate1, companyId);
                foreach (var fixedasset in fixedassets)

                {
                    var fixasset = new TrialBalanceItem
                    {
                        AccountName = $"{fixedasset.AccountName}",
                        AccountType = "Fixed Assets",
                        Debit = fixedasset.OutstandingAmount > 0 ? fixedasset.OutstandingAmount : 0,
                        Credit = fixedasset.OutstandingAmount < 0 ? Math.Abs(fixedasset.OutstandingAmount) : 0
                    };

                    trialBalanceData.Add(fixasset);
                }

                // Liabilities reverse the asset rule. A positive balance of 5000 becomes Credit
                // 5000, and a negative one of -200 becomes Debit 200.
                var lloancnt = GetLoanLiabilities(StartDate1, EndDate1, companyId);
                foreach (var ln in lloancnt)

                {
                    var loan = new TrialBalanceItem
                    {
                        AccountName = $"{ln.AccountName}",
                        AccountType = "Loan(Liability)",
                        Debit = ln.OutstandingAmount < 0 ? Math.Abs(ln.OutstandingAmount) : 0,
                        Credit = ln.OutstandingAmount > 0 ? ln.OutstandingAmount : 0
                    };

                    trialBalanceData.Add(loan);
                }

                // Investments are placed on the side the liabilities use here: a positive amount
                // goes to Credit and a negative amount goes to Debit.
                var investment = GetInvestments(StartDate1, EndDate1, companyId);
                foreach (var loan in investment)

                {
                    var lloan = new TrialBalanceItem
                    {
                        AccountName = $"{loan.AccountName}",
                        AccountType = "Investment",
                        Debit = loan.OutstandingAmount < 0 ? Math.Abs(loan.OutstandingAmount) : 0,
                        Credit = loan.OutstandingAmount > 0 ? loan.OutstandingAmount : 0
                    };

                    trialBalanceData.Add(lloan);
                }

                // Current liabilities use the reversed rule, so their normal positive balance sits
                // on the credit side.
                var currentlibilities = GetCurrentLiabilities(StartDate1, EndDate1, companyId);
                foreach (var liability in currentlibilities)

                {
                    var llooan = new TrialBalanceItem
                    {
                        AccountName = $"{liability.AccountName}",
                        AccountType = "Current Liabilities",
                        Debit = liability.OutstandingAmount < 0 ? Math.Abs(liability.OutstandingAmount) : 0,
                        Credit = liability.OutstandingAmount > 0 ? liability.OutstandingAmount : 0
                    };

                    trialBalanceData.Add(llooan);
                }
                // Capital accounts also use the reversed rule, so a positive balance of 25000
                // becomes Credit 25000.
                var capitalaccounts = GetCapitalAcc(StartDate1, EndDate1, companyId);
                foreach (var capital in capitalaccounts)

                {
                    var cap = new TrialBalanceItem
                    {
                        AccountName = $"{capital.AccountName}",
                        AccountType = "Capital Accounts",
                        Debit = capital.OutstandingAmount < 0 ? Math.Abs(capital.OutstandingAmount) : 0,
                        Credit = capital.OutstandingAmount > 0 ? capital.OutstandingAmount : 0
                    };


                    trialBalanceData.Add(cap);
                }
                //direct income
                var directincome = GetTDSDirectIncomeList(StartDate1, EndDate1, companyId);
                // Income rows are always credits. Both branches of the ternary produce the
                // absolute value, so the sign is dropped: -250 and 250 both give Credit 250, and
                // Debit is always 0.
                foreach (var income in directincome)

                {
                    var inco = new TrialBalanceItem
                    {
                        AccountName = $"{income.AccountName}",
                        AccountType = "Direct TDS Income",
                        Debit = 0,
                        Credit = income.OutstandingAmount > 0 ? income.OutstandingAmount : Math.Abs(income.OutstandingAmount)
                    };


                    trialBalanceData.Add(inco);
                }
                // Indirect TDS income uses the same always-credit rule: the absolute value goes to
                // Credit.
                var indirectincome = GetTDSIndirectIncomeList(StartDate1, EndDate1, companyId);
                foreach (var income in indirectincome)

                {
                    var inco = new TrialBalanceItem
                    {
                        AccountName = $"{income.AccountName}",
                        AccountType = "Indirect TDS Income",
                        Debit = 0,
                        Credit = income.OutstandingAmount > 0 ? income.OutstandingAmount : Math.Abs(income.OutstandingAmount)
                    };


                    trialBalanceData.Add(inco);
                }
                // Expense rows are always debits of the absolute value. An amount of -90 becomes
                // Debit 90, and Credit stays 0 whatever the sign.
                var directexpenses = GetTDSDirectExpenseList(StartDate1, EndDate1, companyId);
                foreach (var exp in directexpenses)

                {
                    var expenses = new TrialBalanceItem
                    {
                        AccountName = $"{exp.AccountName}",
                        AccountType = "Direct TDS Expense",
                        Debit = exp.OutstandingAmount > 0 ? exp.OutstandingAmount : Math.Abs(exp.OutstandingAmount),
                        Credit = 0
                    };
                    trialBalanceData.Add(expenses);
                }
                // Indirect TDS expense uses the same always-debit rule.
                var indirectexpenses = GetTDSIndirectExpenseList(StartDate1, EndDate1, companyId);
                foreach (var exp in indirectexpenses)

                {
                    var expenses = new TrialBalanceItem
                    {
                        AccountName = $"{exp.AccountName}",
                        AccountType = "Indirect TDS Expense",
                        Debit = exp.OutstandingAmount > 0 ? exp.OutstandingAmount : Math.Abs(exp.OutstandingAmount),
                        Credit = 0
                    };
                    trialBalanceData.Add(expenses);
                }

                // Indirect expenses come from a separate lookup from the TDS ones. They follow the
                // same always-debit rule under their own label.
                var indirectexpense = GetInDirectExpenseList(StartDate1, EndDate1, companyId);
                foreach (var exp in indirectexpense)

                {
                    var expenses = new TrialBalanceItem
                    {
                        AccountName = $"{exp.AccountName}",
                        AccountType = "Indirect Expense",
                        Debit = exp.OutstandingAmount > 0 ? exp.OutstandingAmount : Math.Abs(exp.OutstandingAmount),
                        Credit = 0
                    };
                    trialBalanceData.Add(expenses);
                }
                // Direct expenses use the same always-debit rule and are appended after the
                // indirect ones, which sets their position in the output.
                var directexpensess = GetDirectExpenseList(StartDate1, EndDate1, companyId);
                foreach (var exp in directexpensess)

                {
                    var expenses = new TrialBalanceItem
                    {
                        AccountName = $"{exp.AccountName}",
                        AccountType = "Direct Expense",
                        Debit = exp.OutstandingAmount > 0 ? exp.OutstandingAmount : Math.Abs(exp.OutstandingAmount),
                        Credit = 0
                    };
                    trialBalanceData.Add(expenses);
                }

                // Rows from GetDirectIncomeList are labelled "Direct Income" and follow the
                // always-credit rule.
                var inDirectincome = GetDirectIncomeList(StartDate1, EndDate1, companyId);
                foreach (var income in inDirectincome)

                {
                    var inco = new TrialBalanceItem
                    {
                        AccountName = $"{income.AccountName}",
                        AccountType = "Direct Income",
                        Debit = 0,
                        Credit = income.OutstandingAmount > 0 ? income.OutstandingAmount : Math.Abs(income.OutstandingAmount)
                    };


                    trialBalanceData.Add(inco);
                }
                // Indirect income uses the always-credit rule under its own label.
                var indirectincomess = GetInDirectIncomeList(StartDate1, EndDate1, companyId);
                foreach (var income in indirectincomess)

                {
                    var inco = new TrialBalanceItem
                    {
                        AccountName = $"{income.AccountName}",
                        AccountType = "Indirect Income",
                        Debit = 0,
                        Credit = income.OutstandingAmount > 0 ? income.OutstandingAmount : Math.Abs(income.OutstandingAmount)
                    };


                    trialBalanceData.Add(inco);
                }
                //purchase
                var purchases = GetpurchaseList(StartDate1, EndDate1, companyId);
                // Purchases are debits of the absolute value under "Purchase Accounts".
                foreach (var gst in purchases)

                {
                    var hsn = new TrialBalanceItem
                    {
                        AccountName = $"{gst.AccountName}",
                        AccountType = "Purchase Accounts",
                        Debit = gst.OutstandingAmount > 0 ? gst.OutstandingAmount : Math.Abs(gst.OutstandingAmount),
                        Credit =0

                    };


                    trialBalanceData.Add(hsn);
                }
                var purchaseretuns = GetpurchasereturnList(StartDate1, EndDate1, companyId);
                // Purchase returns share the "Purchase Accounts" label but sit on the credit side.
                // In the same group, a purchase of 1000 and a return of 100 appear as Debit 1000
                // and Credit 100.
                foreach (var img in purchaseretuns)

                {
                    var imag = new TrialBalanceItem
                    {
                        AccountName = $"{img.AccountName}",
                        AccountType = "Purchase Accounts",
                        Debit = 0,
                        Credit = img.OutstandingAmount > 0 ? img.OutstandingAmount : Math.Abs(img.OutstandingAmount)

                    };


                    trialBalanceData.Add(imag);
                }
                // Sales are credits of the absolute value under "Sales Accounts".
                var sales = GetsalesList(StartDate1, EndDate1, companyId);
                foreach (var inv in sales)
                {
                    var invoice = new TrialBalanceItem
                    {
                        AccountName = $"{inv.AccountName}",
                        AccountType = "Sales Accounts",
                        Debit = 0,
                        Credit = inv.OutstandingAmount > 0 ? inv.OutstandingAmount : Math.Abs(inv.OutstandingAmount)

                    };


                    trialBalanceData.Add(invoice);
                }

               // Sales returns share the "Sales Accounts" label with sales but are debits, the
               // mirror of how purchase returns are handled.
               var salesreturns = GetsalesreturnList(StartDate1, EndDate1, companyId);
                foreach (var key in salesreturns)

                {
                    var lbl = new TrialBalanceItem
                    {
                        AccountName = $"{key.AccountName}",
                        AccountType = "Sales Accounts",
                        Debit = key.OutstandingAmount > 0 ? key.OutstandingAmount : Math.Abs(key.OutstandingAmount),
                        Credit = 0

                    };


                    trialBalanceData.Add(lbl);
                }

              // Service income rows are the last group appended and use the always-credit rule.
              var serviceincome=GetServiceIncomeList(StartDate1, EndDate1, companyId);
                foreach (var inco in serviceincome)

                {
                    var inc = new TrialBalanceItem
                    {
                        AccountName = $"{inco.AccountName}",
                        AccountType = "Service Income",
                        Debit = 0,
                        Credit = inco.OutstandingAmount > 0 ? inco.OutstandingAmount : Math.Abs(inco.OutstandingAmount)

                    };


                    trialBalanceData.Add(inc);
                }


                // Hands over the stored range and the finished list in the order built above. The
                // stored range is the same one the figures were computed from.
                Generatetrialbalance(StartDate1, EndDate1, trialBalanceData);

            }
        }
        /// <summary>
        /// The only handler here that sets StartDate1 and EndDate1, so it must run before
        /// BtnPrint_Click for a print to use the chosen range. It builds the same rows by the same
        /// rules and shows them in dgvTrial. A change to any row rule must be made in both
        /// handlers, or the screen and the printout will disagree.
        /// </summary>
        private void BtnSearch_Click(object sender, EventArgs e)
        {
            int yearId = YearID ?? 2;
            // Instance passed to the calculator below, as in the print handler.
            models m = new models();
            string dbpath = models.GetDBpath();
            // The connection is opened here and disposed when the using block ends, after the grid
            // has been loaded.
            using (SQLiteConnection conn = new SQLiteConnection($"Data Source={dbpath}"))
            {
                conn.Open();
                // Same company fallback as in the print handler, so a later print reads the same
                // company.
                int companyId = CompanyID ?? 1;
                // Only the calendar date of each picker is used.
                DateOnly StartDate = DateOnly.FromDateTime(dtpStartDate.Value.Date);
                DateOnly EndDate = DateOnly.FromDateTime(dtpEndDate.Value.Date);
                // Storing the range in fields is what lets the lookups below and a later
                // BtnPrint_Click share it. The assignments have to come before the calculator is
                // created, or it would be built from the previous range.
                StartDate1 = StartDate;
                EndDate1 = EndDate;

                // Here the title and the figures use the same range, because the fields were just
                // assigned from these same picker values.
                lblTitle.Text = $"TrialBalance  as of {StartDate:dd/MM/yyyy} to {EndDate:dd/MM/yyyy}";
                // Built after the fields are updated, so it sees the range just picked.
                ProfitAndLossCalculator plCalculator = new ProfitAndLossCalculator(StartDate1, EndDate1, m, companyId);
                // A fresh list, so the grid shows only this search's rows. The field then holds
                // them until the next click replaces it.
                trialBalanceData = new List<TrialBalanceItem>();
                var creditors = plCalculator.CalculateSundryCreditors();
                var debtors = plCalculator.CalculateSundryDebtors();
                var sundryDebtors1 = plCalculator.CalculateSundryDebtorsService();
                // The sign decides both side and group. A positive balance is a debit under
                // "Sundry Debtors(customers)". A zero or negative balance is a credit of its
                // absolute value under "Sundry Creditors(Suppliers)", so 0 yields a creditor row
                // with Credit 0.
                foreach (var cr in debtors)
                {
                    if ((cr.OutstandingAmount) > 0)
                    {
                        var item = new TrialBalanceItem
                        {
                            AccountName = cr.AccountName,
                            AccountType = "Sundry Debtors(customers)",
                            Debit = cr.OutstandingAmount > 0 ? cr.OutstandingAmount : 0,
                            Credit = 0
                        };
                        trialBalanceData.Add(item);

                    }
                    else
                    {
                        var item = new TrialBalanceItem
                        {
                            AccountName = cr.AccountName,
                            AccountType = "Sundry Creditors(Suppliers)",
                            Debit = 0,
                            Credit = Math.Abs(cr.OutstandingAmount)
                        };
                        trialBalanceData.Add(item);
                    }

                }


                // Same sign rule as the debtors pass. A supplier with a positive balance is shown
                // as a customer debit, because the grouping follows the sign rather than the
                // source list.
                foreach (var cr in creditors)
                {
                    if ((cr.OutstandingAmount) > 0)
                    {
                        var item = new TrialBalanceItem
                        {
                            AccountName = cr.AccountName,
                            AccountType = "Sundry Debtors(customers)",
                            Debit = cr.OutstandingAmount > 0 ? cr.OutstandingAmount : 0,
                            Credit = 0
                        };
                        trialBalanceData.Add(item);

                    }
                    else
                    {
                        var item = new TrialBalanceItem
                        {
                            AccountName = cr.AccountName,
                            AccountType = "Sundry Creditors(Suppliers)",
                            Debit = 0,
                            Credit = Math.Abs(cr.OutstandingAmount)
                        };
                        trialBalanceData.Add(item);
                    }

                }

                // Service debtors with a positive balance keep the "Sundry Debtors(Services)"
                // label. Others move to the supplier credit group.
                foreach (var cr in sundryDebtors1)
                {
                    if ((cr.OutstandingAmount) > 0)
                    {
                        var item = new TrialBalanceItem
                        {
                            AccountName = cr.AccountName,
                            AccountType = "Sundry Debtors(Services)",
                            Debit = cr.OutstandingAmount > 0 ? cr.OutstandingAmount : 0,
                            Credit = 0
                        };
                        trialBalanceData.Add(item);

                    }
                    else
                    {
                        var item = new TrialBalanceItem
                        {
                            AccountName = cr.AccountName,
                            AccountType = "Sundry Creditors(Suppliers)",
                            Debit = 0,
                            Credit = Math.Abs(cr.OutstandingAmount)
                        };
                        trialBalanceData.Add(item);
                    }

                }
                //cash

                var cashbalance = plCalculator.CalculateCashamounts();

                // The cash row is always added, even when it is zero. Positive goes to Debit and
                // negative goes to Credit as its absolute value, so -300 gives Credit 300.
                var cash = new TrialBalanceItem
                {
                    AccountName = $"Cash",
                    AccountType = "Cash",
                    Debit =cashbalance > 0 ? cashbalance : 0,
                    Credit = cashbalance < 0 ? Math.Abs(cashbalance) : 0

                };
                trialBalanceData.Add(cash);

                //bank
                var banks = GetBankaccount(StartDate1, EndDate1, companyId);
                // Bank accounts follow the asset rule: a positive balance is a debit, a negative
                // balance is a credit, and zero gives a row with both sides 0.
                foreach (var bank in banks)

                {
                    var bnk = new TrialBalanceItem
                    {
                        AccountName = $"{bank.AccountName}",
                        AccountType = "Bank Accounts",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0,
                        Credit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0
                    };

                    trialBalanceData.Add(bnk);
                }


                // Loans and advances given out use the same asset rule as bank accounts.
                var loanAdvances = GetLoanandAdvances(StartDate1, EndDate1, companyId);
                foreach (var loan in loanAdvances)

                {
                    var loanadv = new TrialBalanceItem
                    {
                        AccountName = $"{loan.AccountName}",
                        AccountType = "Loans & Advances(Asset)" ,
                        Debit = loan.OutstandingAmount > 0 ? loan.OutstandingAmount : 0,
                        Credit = loan.OutstandingAmount < 0 ? Math.Abs(loan.OutstandingAmount) : 0
                    };


                    trialBalanceData.Add(loanadv);
                }

                // Deposits use the asset rule.
                var depositsassets = GetDepositsAssets(StartDate1, EndDate1, companyId);
                foreach (var dep in depositsassets)

                {
                    var deposit = new TrialBalanceItem
                    {
                        AccountName = $"{dep.AccountName}",
                        AccountType = "Deposits(Assets)",
                        Debit = dep.OutstandingAmount > 0 ? dep.OutstandingAmount : 0,
                        Credit = dep.OutstandingAmount < 0 ? Math.Abs(dep.OutstandingAmount) : 0
                    };

                    trialBalanceData.Add(deposit);
                }

                // Current assets use the asset rule.
                var currentassets = GetCurrentAssets(StartDate1, EndDate1, companyId);
                foreach (var curasset in currentassets)

                {
                    var currasset = new TrialBalanceItem
                    {
                        AccountName = $"{curasset.AccountName}",
                        AccountType = "Current Assets",
                        Debit = curasset.OutstandingAmount > 0 ? curasset.OutstandingAmount : 0,
                        Credit = curasset.OutstandingAmount < 0 ? Math.Abs(curasset.OutstandingAmount) : 0
                    };

                    trialBalanceData.Add(currasset);
                }

                // Fixed assets are the last asset group and use the same rule.
                var fixedassets = GetFixedAssets(StartDate1, EndDate1, companyId);
                foreach (var fixedasset in fixedassets)

                {
                    var fixasset = new TrialBalanceItem
                    {
                        AccountName = $"{fixedasset.AccountName}",
                        AccountType = "Fixed Assets",
                        Debit = fixedasset.OutstandingAmount > 0 ? fixedasset.OutstandingAmount : 0,
                        Credit = fixedasset.OutstandingAmount < 0 ? Math.Abs(fixedasset.OutstandingAmount) : 0
                    };

                    trialBalanceData.Add(fixasset);
                }

                // Liability rule: positive goes to Credit and negative goes to Debit, so 5000
                // becomes Credit 5000.
                var lloancnt = GetLoanLiabilities(StartDate1, EndDate1, companyId);
                foreach (var ln in lloancnt)

                {
                    var loan = new TrialBalanceItem
                    {
                        AccountName = $"{ln.AccountName}",
                        AccountType = "Loan(Liability)",
                        Debit = ln.OutstandingAmount < 0 ? Math.Abs(ln.OutstandingAmount) : 0,
                        Credit = ln.OutstandingAmount > 0 ? ln.OutstandingAmount : 0
                    };

                    trialBalanceData.Add(loan);
                }

                // Investments use the liability-side rule here, matching the print handler.
                var investment = GetInvestments(StartDate1, EndDate1, companyId);
                foreach (var loan in investment)

                {
                    var lloan = new TrialBalanceItem
                    {
                        AccountName = $"{loan.AccountName}",
                        AccountType = "Investment",
                        Debit = loan.OutstandingAmount < 0 ? Math.Abs(loan.OutstandingAmount) : 0,
                        Credit = loan.OutstandingAmount > 0 ? loan.OutstandingAmount : 0
                    };

                    trialBalanceData.Add(lloan);
                }

                // Current liabilities use the reversed, liability-side rule.
                var currentlibilities = GetCurrentLiabilities(StartDate1, EndDate1, companyId);
                foreach (var liability in currentlibilities)

                {
                    var llooan = new TrialBalanceItem
                    {
                        AccountName = $"{liability.AccountName}",
                        AccountType = "Current Liabilities",
                        Debit = liability.OutstandingAmount < 0 ? Math.Abs(liability.OutstandingAmount) : 0,
                        Credit = liability.OutstandingAmount > 0 ? liability.OutstandingAmount : 0
                    };

                    trialBalanceData.Add(llooan);
                }
                // Capital accounts use the reversed rule as well.
                var capitalaccounts = GetCapitalAcc(StartDate1, EndDate1, companyId);
                foreach (var capital in capitalaccounts)

                {
                    var cap = new TrialBalanceItem
                    {
                        AccountName = $"{capital.AccountName}",
                        AccountType = "Capital Accounts",
                        Debit = capital.OutstandingAmount < 0 ? Math.Abs(capital.OutstandingAmount) : 0,
                        Credit = capital.OutstandingAmount > 0 ? capital.OutstandingAmount : 0
                    };


                    trialBalanceData.Add(cap);
                }
                //direct income
                var directincome = GetTDSDirectIncomeList(StartDate1, EndDate1, companyId);
                // Income groups are always credits of the absolute value, so a negative amount
                // still shows as a positive credit and Debit stays 0.
                foreach (var income in directincome)

                {
                    var inco = new TrialBalanceItem
                    {
                        AccountName = $"{income.AccountName}",
                        AccountType = "Direct TDS Income" ,
                        Debit =  0,
                        Credit = income.OutstandingAmount > 0 ? income.OutstandingAmount : Math.Abs(income.OutstandingAmount)
                    };


                    trialBalanceData.Add(inco);
                }
                // Indirect TDS income follows the same always-credit rule.
                var indirectincome = GetTDSIndirectIncomeList(StartDate1, EndDate1, companyId);
                foreach (var income in indirectincome)

                {
                    var inco = new TrialBalanceItem
                    {
                        AccountName = $"{income.AccountName}",
                        AccountType = "Indirect TDS Income",
                        Debit = 0,
                        Credit = income.OutstandingAmount > 0 ? income.OutstandingAmount : Math.Abs(income.OutstandingAmount)
                    };


                    trialBalanceData.Add(inco);
                }
                // Expense groups are always debits of the absolute value, so -90 becomes Debit 90.
                var directexpenses = GetTDSDirectExpenseList(StartDate1, EndDate1, companyId);
                foreach (var exp in directexpenses)

                {
                    var expenses = new TrialBalanceItem
                    {
                        AccountName = $"{exp.AccountName}",
                        AccountType = "Direct TDS Expense",
                        Debit = exp.OutstandingAmount > 0 ? exp.OutstandingAmount : Math.Abs(exp.OutstandingAmount),
                        Credit = 0
                    };
                    trialBalanceData.Add(expenses);
                }
                // Indirect TDS expense follows the always-debit rule.
                var indirectexpenses = GetTDSIndirectExpenseList(StartDate1, EndDate1, companyId);
                foreach (var exp in indirectexpenses)

                {
                    var expenses = new TrialBalanceItem
                    {
                        AccountName = $"{exp.AccountName}",
                        AccountType = "Indirect TDS Expense",
                        Debit = exp.OutstandingAmount > 0 ? exp.OutstandingAmount : Math.Abs(exp.OutstandingAmount),
                        Credit = 0
                    };
                    trialBalanceData.Add(expenses);
                }

                // Indirect expenses from their own lookup, always on the debit side.
                var indirectexpense = GetInDirectExpenseList(StartDate1, EndDate1, companyId);
                foreach (var exp in indirectexpense)

                {
                    var expenses = new TrialBalanceItem
                    {
                        AccountName = $"{exp.AccountName}",
                        AccountType = "Indirect Expense",
                        Debit = exp.OutstandingAmount > 0 ? exp.OutstandingAmount : Math.Abs(exp.OutstandingAmount),
                        Credit =0
                    };
                    trialBalanceData.Add(expenses);
                }
                // Direct expenses follow, in the same position as in the print handler.
                var directexpensess = GetDirectExpenseList(StartDate1, EndDate1, companyId);
                foreach (var exp in directexpensess)

                {
                    var expenses = new TrialBalanceItem
                    {
                        AccountName = $"{exp.AccountName}",
                        AccountType = "Direct Expense",
                        Debit = exp.OutstandingAmount > 0 ? exp.OutstandingAmount : Math.Abs(exp.OutstandingAmount),
                        Credit = 0
                    };
                    trialBalanceData.Add(expenses);
                }

                // Rows from GetDirectIncomeList, labelled "Direct Income" and always on the credit
                // side.
                var inDirectincome = GetDirectIncomeList(StartDate1, EndDate1, companyId);
                foreach (var income in inDirectincome)

                {
                    var inco = new TrialBalanceItem
                    {
                        AccountName = $"{income.AccountName}",
                        AccountType = "Direct Income",
                        Debit = 0,
                        Credit = income.OutstandingAmount > 0 ? income.OutstandingAmount : Math.Abs(income.OutstandingAmount)
                    };


                    trialBalanceData.Add(inco);
                }
                // Indirect income follows the always-credit rule.
                var indirectincomess = GetInDirectIncomeList(StartDate1, EndDate1, companyId);
                foreach (var income in indirectincomess)

                {
                    var inco = new TrialBalanceItem
                    {
                        AccountName = $"{income.AccountName}",
                        AccountType = "Indirect Income",
                        Debit = 0,
                        Credit = income.OutstandingAmount > 0 ? income.OutstandingAmount : Math.Abs(income.OutstandingAmount)
                    };


                    trialBalanceData.Add(inco);
                }
                //purchase
                var purchases = GetpurchaseList(StartDate1, EndDate1, companyId);
                // Purchases are debits under "Purchase Accounts".
                foreach (var gst in purchases)

                {
                    var hsn = new TrialBalanceItem
                    {
                        AccountName = $"{gst.AccountName}",
                        AccountType = "Purchase Accounts",
                        Debit = gst.OutstandingAmount > 0 ? gst.OutstandingAmount : Math.Abs(gst.OutstandingAmount),
                        Credit = 0

                    };


                    trialBalanceData.Add(hsn);
                }
                // Purchase returns share the purchase label but are credits, so both sides of
                // purchasing appear within one group.
                var purchaseretuns = GetpurchasereturnList(StartDate1, EndDate1, companyId);
                foreach (var img in purchaseretuns)

                {
                    var imag = new TrialBalanceItem
                    {
                        AccountName = $"{img.AccountName}",
                        AccountType = "Purchase Accounts",
                        Debit = 0,
                        Credit=img.OutstandingAmount > 0 ? img.OutstandingAmount : Math.Abs(img.OutstandingAmount)

                    };


                    trialBalanceData.Add(imag);
                }
                // Sales are credits under "Sales Accounts".
                var sales = GetsalesList(StartDate1, EndDate1, companyId);
                foreach (var inv in sales)
                {
                    var invoice = new TrialBalanceItem
                    {
                        AccountName = $"{inv.AccountName}",
                        AccountType = "Sales Accounts",
                        Debit = 0,
                        Credit = inv.OutstandingAmount > 0 ? inv.OutstandingAmount : Math.Abs(inv.OutstandingAmount)

                    };


                    trialBalanceData.Add(invoice);
                }

                // Sales returns share the sales label but are debits.
                var salesreturns = GetsalesreturnList(StartDate1, EndDate1, companyId);
                foreach (var key in salesreturns)

                {
                    var lbl = new TrialBalanceItem
                    {
                        AccountName = $"{key.AccountName}",
                        AccountType = "Sales Accounts",
                        Debit = key.OutstandingAmount > 0 ? key.OutstandingAmount : Math.Abs(key.OutstandingAmount),
                        Credit = 0

                    };


                    trialBalanceData.Add(lbl);
                }

                // Service income is appended last and always goes to Credit.
                var serviceincome = GetServiceIncomeList(StartDate1, EndDate1, companyId);
                foreach (var inco in serviceincome)

                {
                    var inc = new TrialBalanceItem
                    {
                        AccountName = $"{inco.AccountName}",
                        AccountType = "Service Income",
                        Debit = 0,
                        Credit = inco.OutstandingAmount > 0 ? inco.OutstandingAmount : Math.Abs(inco.OutstandingAmount)

                    };


                    trialBalanceData.Add(inc);
                }
                // Binds the finished list to dgvTrial. The rows stay in the field in this order,
                // so the grid shows the same sequence that BtnPrint_Click prints.
                LoadTrialBalance(trialBalanceData, dgvTrial);
            }
        }
    }

}
