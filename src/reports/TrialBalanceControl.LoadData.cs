/*
 * Builds a trial balance for one company and financial year and shows it in the dgvTrial grid.
 * LoadData opens a SQLite connection to the path from models.GetDBpath. It turns YearID into the
 * StartDate1/EndDate1 range, then collects balances from ProfitAndLossCalculator and the Get*
 * methods. Each balance becomes a debit or credit TrialBalanceItem in the shared trialBalanceData
 * list. LoadTrialBalance then groups that list by account type and writes item rows, per-group
 * subtotals and a grand total. The dates must be settled before any query runs, and the order in
 * which account types are first added sets their order on screen.
 */
using System.Globalization;
using System.Windows.Forms;
using Velnerio.data;
using static Velnerio.data.ProfitAndLossCalculator;

namespace Velnerio.reports;

public partial class TrialBalanceControl : UserControl
{
    /// <summary>
    /// Builds the whole report in one pass. It resolves the period, clears trialBalanceData,
    /// appends one item per returned balance in a fixed order of account types, and finally renders
    /// the grid, all inside one open connection.
    /// </summary>
    private void LoadData()
    {
        // A null YearID skips the year lookup entirely, so StartDate1 and EndDate1 keep whatever
        // values they already held.
        var sessionFinancialYear = YearID;
        var f = new models();
        var Dbname = Velnerio.data.models.GetDBpath();
        // The connection stays open for the whole build, including the grid fill at the end, and
        // the using block disposes it after that.
        using (var conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + Dbname))

        {
            conn.Open();
            // A null CompanyID falls back to company 1, and that id then filters the year lookup
            // and every balance query below.
            int Companyid = CompanyID ?? 1;

            if (sessionFinancialYear != null)
            {
                // The year must match both the id and the company; if none does, selectedYear is
                // null and the date fields are left unchanged.
                var selectedYear = f.FinancialYearsList(conn,Companyid)
                    .FirstOrDefault(fy => fy.financial_year_id == sessionFinancialYear &&
                                          fy.companyid == Companyid);
                if (selectedYear != null)
                {
                    // Both dates are written as day/month/year text and read back with ParseExact
                    // under the invariant culture, giving a DateTime at midnight of that day.
                    string startDateStr = selectedYear.start_date.ToString("dd/MM/yyyy");
                    string endDateStr =
                        selectedYear.end_time.ToString("dd/MM/yyyy"); // Assuming EndDate is of DateOnly type

                    // Parse the formatted strings back to DateTime
                    DateTime startDate =
                        DateTime.ParseExact(startDateStr, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    DateTime endDate =
                        DateTime.ParseExact(endDateStr, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                    // Convert DateTime to DateOnly
                    StartDate1 = DateOnly.FromDateTime(startDate);
                    // DateOnly.FromDateTime drops the time part, so StartDate1 and EndDate1 hold
                    // only the calendar days of the selected year.
                    EndDate1 = DateOnly.FromDateTime(endDate);
                }

                var data11 = f.FinancialYearsList(conn,Companyid)
                    .FirstOrDefault(fy => fy.start_date <= DateOnly.FromDateTime(DateTime.Today) &&
                                          fy.end_time >= DateOnly.FromDateTime(DateTime.Today) &&
                                          fy.companyid == Companyid);
            }


            // These locals only feed the title; the calculator and the Get* calls read StartDate1
            // and EndDate1 directly.
            var StartDate = StartDate1;
                var EndDate = EndDate1;
                // A year from 1 April 2024 to 31 March 2025 gives "Trial Balance as of 01/04/2024
                // to 31/03/2025".
                lblTitle.Text = $"Trial Balance as of {StartDate:dd/MM/yyyy} to {EndDate:dd/MM/yyyy}";


                // A fresh list on every call means a reload replaces the earlier rows instead of
                // adding to them.
                trialBalanceData = new List<TrialBalanceItem>
                {
                    
                };
                // The calculator gets the same range, models instance and company as the Get*
                // calls below, so every section covers one period.
                var profitbalance = new ProfitAndLossCalculator(StartDate1, EndDate1,f, Companyid);
                var IndirectExpensesList = profitbalance.CalculateSundryCreditors();
                var IndirectIncomeList = profitbalance.CalculateSundryDebtors();
                var Indirectincomeservices = profitbalance.CalculateSundryDebtorsService();


                // A positive OutstandingAmount becomes a debit under "Sundry Debtors(customers)".
                // Zero or negative becomes a credit of its absolute value under "Sundry
                // Creditors(Suppliers)". For example, 500 gives Debit 500, and -250 gives Credit
                // 250.
                foreach (var data in IndirectIncomeList)
                {
                    // An amount of exactly 0 falls to the else branch and adds a creditor row with
                    // Credit 0, which the grid later shows with blank amount cells.
                    if (data.OutstandingAmount > 0)
                    {
                        var trialItem = new TrialBalanceItem
                        {
                            AccountName = data.AccountName,
                            AccountType = "Sundry Debtors(customers)",
                            Debit = data.OutstandingAmount > 0 ? data.OutstandingAmount : 0,
                            Credit = 0
                        };
                        trialBalanceData.Add(trialItem);
                    }
                    else
                    {
                        var trialItem = new TrialBalanceItem
                        {
                            AccountName = data.AccountName,
                            AccountType = "Sundry Creditors(Suppliers)",
                            Debit = 0,
                            Credit = Math.Abs(data.OutstandingAmount)
                        };
                        trialBalanceData.Add(trialItem);
                    }
                }

                // The list from CalculateSundryCreditors follows the same sign rule and the same
                // two AccountType labels. Its rows therefore merge into the same two groups as the
                // loop above.
                foreach (var data in IndirectExpensesList)
                {
                    if (data.OutstandingAmount > 0)
                    {
                        var trialItem = new TrialBalanceItem
                        {
                            AccountName = data.AccountName,
                            AccountType = "Sundry Debtors(customers)",
                            Debit = data.OutstandingAmount > 0 ? data.OutstandingAmount : 0,
                            Credit = 0
                        };
                        trialBalanceData.Add(trialItem);
                    }
                    else
                    {
                        var trialItem = new TrialBalanceItem
                        {
                            AccountName = data.AccountName,
                            AccountType = "Sundry Creditors(Suppliers)",
                            Debit = 0,
                            Credit = Math.Abs(data.OutstandingAmount)
                        };
                        trialBalanceData.Add(trialItem);
                    }
                }


                // Positive service balances get their own "Sundry Debtors(Services)" group.
                // Non-positive ones join the shared "Sundry Creditors(Suppliers)" group.
                foreach (var data1 in Indirectincomeservices)
                {
                    if (data1.OutstandingAmount > 0)
                    {
                        var trialItem = new TrialBalanceItem
                        {
                            AccountName = data1.AccountName,
                            AccountType = "Sundry Debtors(Services)",
                            Debit = data1.OutstandingAmount > 0 ? data1.OutstandingAmount : 0,
                            Credit = 0
                        };
                        trialBalanceData.Add(trialItem);
                    }
                    else
                    {
                        var trialItem = new TrialBalanceItem
                        {
                            AccountName = data1.AccountName,
                            AccountType = "Sundry Creditors(Suppliers)",
                            Debit = 0,
                            Credit = Math.Abs(data1.OutstandingAmount)
                        };
                        trialBalanceData.Add(trialItem);
                    }
                }

                // Exactly one Cash row is always added: a positive total is a debit, a negative
                // one a credit of its absolute value, and 0 leaves both at 0.
                var cashamount = profitbalance.CalculateCashamounts();
                var trialItem11 = new TrialBalanceItem
                {
                    AccountName = "Cash",
                    AccountType = "Cash",
                    Debit = cashamount > 0 ? cashamount : 0,
                    Credit = cashamount < 0 ? Math.Abs(cashamount) : 0
                };
                trialBalanceData.Add(trialItem11);

                // bank totals
                var judg = GetBankaccount(StartDate1, EndDate1,Companyid);
                // Bank balances use the asset rule: positive goes to Debit and negative to Credit
                // as its absolute value. For example, -1200 gives Credit 1200.
                foreach (var bank in judg)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = bank.AccountName,
                        AccountType = "Bank Accounts",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0,
                        Credit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Loans & advances use the same asset rule as the banks: positive is debit,
                // negative is credit.
                var judg3 = GetLoanandAdvances(StartDate1, EndDate1,Companyid);
                foreach (var bank in judg3)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = bank.AccountName,
                        AccountType = "Loans & Advances(Asset)",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0,
                        Credit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Deposits use the asset rule: positive is debit, negative is credit.
                var judg4 = GetDepositsAssets(StartDate1, EndDate1,Companyid);
                foreach (var bank in judg4)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = bank.AccountName,
                        AccountType = "Deposits(Assets)",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0,
                        Credit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Current assets use the asset rule: positive is debit, negative is credit.
                var judg2 = GetCurrentAssets(StartDate1, EndDate1, Companyid);
                foreach (var bank in judg2)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = bank.AccountName,
                        AccountType = "Current Assets",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0,
                        Credit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Fixed assets use the asset rule: positive is debit, negative is credit.
                var judg5 = GetFixedAssets(StartDate1, EndDate1,Companyid);
                foreach (var d in judg5)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = d.AccountName,
                        AccountType = "Fixed Assets",
                        Debit = d.OutstandingAmount > 0 ? d.OutstandingAmount : 0,
                        Credit = d.OutstandingAmount < 0 ? Math.Abs(d.OutstandingAmount) : 0
                    };
                    trialBalanceData.Add(trialItem);
                }

                // The rule is reversed here: positive amounts go to Credit and negative ones to
                // Debit as absolute values. For example, 300 gives Credit 300 and -300 gives Debit
                // 300.
                var judg7 = GetLoanLiabilities(StartDate1, EndDate1,Companyid);
                foreach (var d in judg7)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = d.AccountName,
                        AccountType = "Loan(Liability)",
                        Debit = d.OutstandingAmount < 0 ? Math.Abs(d.OutstandingAmount) : 0,
                        Credit = d.OutstandingAmount > 0 ? d.OutstandingAmount : 0,
                    };
                    trialBalanceData.Add(trialItem);
                }
                
                // Investments use the same reversed rule as loan liabilities: positive is credit,
                // negative is debit.
                var judg6 = GetInvestments(StartDate1, EndDate1,Companyid);
                foreach (var bank in judg6)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = bank.AccountName,
                        AccountType = "Investment",
                        Debit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0,
                        Credit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0,
                    };
                    trialBalanceData.Add(trialItem);
                }
                
                // Current liabilities use the reversed rule: positive is credit, negative is
                // debit.
                var judgCurrent = GetCurrentLiabilities(StartDate1, EndDate1,Companyid);
                foreach (var bank in judgCurrent)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = bank.AccountName,
                        AccountType = "Current Liabilities",
                        Debit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0,
                        Credit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Capital accounts use the reversed rule: positive is credit, negative is debit.
                var judg8 = GetCapitalAcc(StartDate1, EndDate1,Companyid);
                foreach (var bank in judg8)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = bank.AccountName,
                        AccountType = "Capital Accounts",
                        Debit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0,
                        Credit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Income-type sections ignore the sign. Both branches of the conditional yield the
                // absolute value, so Debit is always 0 and -75 and 75 both give Credit 75.
                var judg2222 = GetTDSDirectIncomeList(StartDate1, EndDate1,Companyid);
                foreach (var secdata in judg2222)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = secdata.AccountName,
                        AccountType = "Direct TDS Income",
                        Debit = 0,
                        Credit=secdata.OutstandingAmount >0 ? secdata.OutstandingAmount: Math.Abs(secdata.OutstandingAmount)
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Same sign-free credit rule as direct TDS income.
                var judg3333 = GetTDSIndirectIncomeList(StartDate1, EndDate1,Companyid);
                foreach (var thirddata in judg3333)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = thirddata.AccountName,
                        AccountType = "Indirect TDS Income",
                        Debit = 0,
                        Credit=thirddata.OutstandingAmount >0 ? thirddata.OutstandingAmount: Math.Abs(thirddata.OutstandingAmount)
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Expense-type sections mirror the income rule: Credit is always 0 and Debit is
                // the absolute amount, so -40 gives Debit 40.
                var judg4444 = GetTDSDirectExpenseList(StartDate1, EndDate1,Companyid);
                foreach (var fourdata in judg4444)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = fourdata.AccountName,
                        AccountType = "Direct TDS Expense",
                        Debit = fourdata.OutstandingAmount > 0 ? fourdata.OutstandingAmount : Math.Abs(fourdata.OutstandingAmount),
                        Credit = 0,
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Same sign-free debit rule as direct TDS expense.
                var judg5555 = GetTDSIndirectExpenseList(StartDate1, EndDate1,Companyid);
                foreach (var fivedata in judg5555)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = fivedata.AccountName,
                        AccountType = "Indirect TDS Expense",
                        Debit = fivedata.OutstandingAmount > 0 ? fivedata.OutstandingAmount : Math.Abs(fivedata.OutstandingAmount),
                        Credit = 0,
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Indirect expenses are always debits of the absolute amount.
                var judg6666 = GetInDirectExpenseList(StartDate1, EndDate1,Companyid);
                foreach (var sixdata in judg6666)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = sixdata.AccountName,
                        AccountType = "Indirect Expense",
                        Debit = sixdata.OutstandingAmount > 0 ? sixdata.OutstandingAmount : Math.Abs(sixdata.OutstandingAmount),
                        Credit = 0,
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Direct expenses are always debits of the absolute amount.
                var judg7777 = GetDirectExpenseList(StartDate1, EndDate1,Companyid);
                foreach (var sevendata in judg7777)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = sevendata.AccountName,
                        AccountType = "Direct Expense",
                        Debit = sevendata.OutstandingAmount > 0 ? sevendata.OutstandingAmount : Math.Abs(sevendata.OutstandingAmount),
                        Credit = 0,
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Direct income is always a credit of the absolute amount.
                var judg9999 = GetDirectIncomeList(StartDate1, EndDate1,Companyid);
                foreach (var ninedata in judg9999)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = ninedata.AccountName,
                        AccountType = "Direct Income",
                        Debit = 0,
                        Credit = ninedata.OutstandingAmount > 0 ? ninedata.OutstandingAmount : Math.Abs(ninedata.OutstandingAmount),
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Indirect income is always a credit of the absolute amount.
                var judg8888 = GetInDirectIncomeList(StartDate1, EndDate1,Companyid);
                foreach (var tendata in judg8888)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = tendata.AccountName,
                        AccountType = "Indirect Income",
                        Debit = 0,
                        Credit = tendata.OutstandingAmount > 0 ? tendata.OutstandingAmount : Math.Abs(tendata.OutstandingAmount),
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Purchases are debits of the absolute amount under "Purchase Accounts".
                var judgPurchase = GetpurchaseList(StartDate1, EndDate1,Companyid);
                foreach (var bank in judgPurchase)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = bank.AccountName,
                        AccountType = "Purchase Accounts",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount),
                        Credit = 0
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Purchase returns share the "Purchase Accounts" label but land in Credit. They
                // join the purchases group, whose subtotal shows both columns separately.
                var judg66 = GetpurchasereturnList(StartDate1, EndDate1,Companyid);
                foreach (var bank in judg66)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = bank.AccountName,
                        AccountType = "Purchase Accounts",
                        Debit = 0,
                        Credit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount)
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Sales are credits of the absolute amount under "Sales Accounts".
                var judgSales = GetsalesList(StartDate1, EndDate1,Companyid);
                foreach (var bank in judgSales)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = bank.AccountName,
                        AccountType = "Sales Accounts",
                        Debit = 0,
                        Credit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount)
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Sales returns share the "Sales Accounts" label but land in Debit, so they join
                // the sales group on the opposite side.
                var judg22 = GetsalesreturnList(StartDate1, EndDate1,Companyid);
                foreach (var bank in judg22)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = bank.AccountName,
                        AccountType = "Sales Accounts",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount),
                        Credit = 0
                    };
                    trialBalanceData.Add(trialItem);
                }

                // Service income is always a credit of the absolute amount, in its own group.
                var judg11 = GetServiceIncomeList(StartDate1, EndDate1,Companyid);
                foreach (var d in judg11)
                {
                    var trialItem = new TrialBalanceItem
                    {
                        AccountName = d.AccountName,
                        AccountType = "Service Income",
                        Debit = 0,
                        Credit = d.OutstandingAmount > 0 ? d.OutstandingAmount : Math.Abs(d.OutstandingAmount)
                    };
                    trialBalanceData.Add(trialItem);
                }

                

                // Rendering runs while the connection is still open. The order of the Add calls
                // above decides the order of groups and of rows within each group.
                LoadTrialBalance(trialBalanceData, dgvTrial);
            }
    }

    /// <summary>
    /// Rewrites the grid from the list. The grid needs columns named AccountType, AccountName,
    /// Debit and Credit, since every cell is looked up by those names.
    /// </summary>
    private void LoadTrialBalance(List<TrialBalanceItem> trialBalanceData, DataGridView dgvTrial)
    {
        // Clearing first keeps a reload from appending a second copy of the report below the old
        // one.
        dgvTrial.Rows.Clear();

        // Group the data by AccountType
        var groupedData = trialBalanceData.GroupBy(x => x.AccountType).ToList();

        // Initialize totals
        decimal grandDebit = 0;
        // Grand totals sum the group subtotals, which in turn sum the raw item values, so blank
        // cells still count as their true amounts.
        decimal grandCredit = 0;

        // Enumerable.GroupBy yields groups in the order their key first appears and keeps items in
        // list order. Keys are compared exactly, so "Sales Accounts" from sales and from returns
        // form one group.
        foreach (var group in groupedData)
        {
            // This flag makes the type label appear once, on the first item row of each group.
            bool isFirstRowInGroup = true;
            decimal groupDebitTotal = 0;
            decimal groupCreditTotal = 0;

            // Add rows for each item in the group
            foreach (var item in group)
            {
                // Rows.Add() appends an empty row and returns its index, which is then used to
                // fetch that row for filling.
                int rowIndex = dgvTrial.Rows.Add();
                var row = dgvTrial.Rows[rowIndex];

                // Show AccountType only on the first row of the group
                row.Cells["AccountType"].Value = isFirstRowInGroup ? group.Key : "";
                row.Cells["AccountName"].Value = item.AccountName;
                // Amounts of zero or less are left blank. Others use "N2" under the current
                // culture, so 1234.5 shows as "1,234.50" with en-US settings.
                row.Cells["Debit"].Value = item.Debit > 0 ? item.Debit.ToString("N2") : "";
                row.Cells["Credit"].Value = item.Credit > 0 ? item.Credit.ToString("N2") : "";

                // Clearing the flag after the first item leaves the AccountType cell empty for the
                // rest of the group.
                isFirstRowInGroup = false;

                // Update group totals
                groupDebitTotal += item.Debit;
                // Totals use the decimal values, not the formatted text, so a creditor row with
                // Credit 0 adds nothing.
                groupCreditTotal += item.Credit;
            }

            // Add subtotal row for each group
            int subtotalIndex = dgvTrial.Rows.Add();
            // One subtotal row follows each group's items, so the grid holds item rows plus one
            // subtotal per group plus one grand total.
            var subtotalRow = dgvTrial.Rows[subtotalIndex];
            subtotalRow.DefaultCellStyle.BackColor = System.Drawing.Color.LightGray; // Gray background
            // A new Font object is created for each subtotal row.
            subtotalRow.DefaultCellStyle.Font =
                new System.Drawing.Font("Segoe UI", 9, System.Drawing.FontStyle.Bold); // Bold font
            // The subtotal label goes in the AccountType column and its AccountName cell stays
            // empty. Unlike item rows, subtotals show "0.00" rather than a blank.
            subtotalRow.Cells["AccountType"].Value = $"Subtotal ({group.Key})";
            subtotalRow.Cells["Debit"].Value = groupDebitTotal.ToString("N2");
            subtotalRow.Cells["Credit"].Value = groupCreditTotal.ToString("N2");

            // Update grand totals
            grandDebit += groupDebitTotal;
            // The method only displays both grand totals. It does not compare debits with credits
            // or mark any difference between them.
            grandCredit += groupCreditTotal;
        }
        
        // Add the grand total row
        int grandTotalIndex = dgvTrial.Rows.Add();
        var grandTotalRow = dgvTrial.Rows[grandTotalIndex];
        // The grand total row is styled after all groups, so it always sits last; with an empty
        // list it is the only row, showing 0.00 on both sides.
        grandTotalRow.DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(0, 123, 255); // Blue background
        grandTotalRow.DefaultCellStyle.ForeColor = System.Drawing.Color.White; // White text
        grandTotalRow.DefaultCellStyle.Font =
            new System.Drawing.Font("Segoe UI", 9, System.Drawing.FontStyle.Bold); // Bold font
        // Like the subtotals, the label sits in the AccountType column and AccountName is left
        // empty.
        grandTotalRow.Cells["AccountType"].Value = "Grand Total";
        grandTotalRow.Cells["Debit"].Value = grandDebit.ToString("N2");
        grandTotalRow.Cells["Credit"].Value = grandCredit.ToString("N2");
    }
} 
