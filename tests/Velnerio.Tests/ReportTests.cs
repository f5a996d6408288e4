/*
 * Drives the report, return and utility screens over small sets of books built in each test, then
 * reads back what they produce. That output includes grid data sources and label texts, the PDF
 * written to the company's report path, the Excel and GSTR-1 JSON files written beside it, and
 * values returned by report methods. Vouchers come either from the entry controls through Sell and
 * Save, or from direct inserts through Pay and db.Execute, with dates stored as Unix milliseconds.
 * Line amounts are chosen so each expected figure can be traced by hand. The statement-parsing and
 * GSTIN tests need no database, only files in the temporary folder or a string.
 */
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UglyToad.PdfPig;
using Velnerio.data;
using Velnerio.gst;
using Velnerio.purchases;
using Velnerio.reports;
using Velnerio.Sales;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Velnerio.Tests
{
    /// <summary>
    /// Serialised with the other database tests so the shared books are never used by two tests at
    /// once.
    /// </summary>
    [Collection("database")]
    public class ReportTests
    {
        /// <summary>
        /// Account ids in the opened books: the cash ledger, the bank ledger and the rent account
        /// that payments are charged to.
        /// </summary>
        private const int Cash = 1, Bank = 10, Rent = 11;
        private static readonly DateOnly May10 = new DateOnly(2026, 5, 10);

        /// <summary>
        /// Inserts a payment straight into the payments table, bypassing any screen. The paying
        /// cash or bank account goes into payment_method as text, and the date as Unix milliseconds
        /// at midnight.
        /// </summary>
        private static void Pay(TestDatabase db, int account, int from, decimal amount, DateOnly date) =>
            db.Execute("INSERT INTO payments (account_id, balance, payment_method, amount_paid, payment_date, description, companyid, loginid, serialnumber, Chequeno, chqdate, Bankname) VALUES (@a, 0, @f, @amt, @d, 'rent', 1, 1, 1, '', '', '')",
                ("@a", account), ("@f", from.ToString()), ("@amt", amount), ("@d", DateTimeConverter.ToUnixMilliseconds(date.ToDateTime(TimeOnly.MinValue))));

        /// <summary>
        /// Saves a sale through the sales control dated 10 May, fails the test on any refusal, and
        /// returns the serial number it was given.
        /// </summary>
        private static int Sell(int party, int number, params InvoiceLine[] lines)
        {
            var sale = new AddSalesControl(new Panel(), () => { });
            sale.Lines.AddRange(lines);
            Assert.Null(sale.Save(new InvoiceHeader { AccountId = party, SerialNumber = number, Date = May10 }));
            return number;
        }

        [Fact]
        public void ExpenseReportPdfShowsTheExpenseAccountsAndAmounts()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            // 4500 is paid from cash and 999 from the bank; the report is filtered to cash, so
            // only the first may appear.
            Pay(db, Rent, Cash, 4500, May10);
            Pay(db, Rent, Bank, 999, May10);
            Ui.CloseMessageBoxes();
            var report = new ExpenseReportControl();
            Ui.Field<DateTimePicker>(report, "startDatePicker").Value = new DateTime(2026, 5, 1);
            Ui.Field<DateTimePicker>(report, "endDatePicker").Value = new DateTime(2026, 5, 31);
            Ui.Field<ComboBox>(report, "cmbPaymentMethod").SelectedValue = Cash;
            Ui.Click(report, "Search By Date");
            Ui.Click(report, "Print");
            // The condition is never true, so this pumps messages until the 300 limit runs out
            // before the PDF is opened.
            Ui.PumpUntil(() => false, 300);

            // Print writes to the path GetPDFPath returns for company 1.
            using (var pdf = PdfDocument.Open(models.GetPDFPath(1)))
            {
                string text = string.Join(" ", pdf.GetPages().Select(p => p.Text));
                Assert.Contains("Rent", text);
                Assert.Contains("4500.00", text);
                Assert.DoesNotContain("999.00", text);
            }

            // The export is expected to write to the path placed in Ui.SaveAs, which is then
            // opened as the workbook.
            Ui.SaveAs = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            string excel = Ui.SaveAs;
            Ui.Click(report, "Download Excel");
            using var workbook = new ClosedXML.Excel.XLWorkbook(excel);
            var sheet = workbook.Worksheet(1);
            // Row 1 holds headers and the single cash expense sits in row 2, with the account in
            // column 3 and the amount in column 4. Row 3 stays empty because the bank payment is
            // filtered out.
            Assert.Equal(("Rent", 4500m), (sheet.Cell(2, 3).GetString(), sheet.Cell(2, 4).GetValue<decimal>()));
            Assert.True(sheet.Cell(3, 3).IsEmpty());
        }

        [Fact]
        public void Gstr1JsonHoldsTheMonthsB2bAndB2cSales()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            // The owner's and the customer's GSTINs both start with state code 29, so the
            // customer's sale counts as within the state and to a registered party.
            db.Execute("UPDATE ownerinformation SET GSTno = '29AABCA1234C1Z3'");
            db.Execute("INSERT INTO account_details (account_id, account_type, company_name, gst_no, State, StateCode, companyid, loginid) VALUES (@a, 'Sundry Debtors(customers)', 'Ravi Stores', '29AAACR5055K1Z3', 'Karnataka', '29', 1, 1)", ("@a", Books.Customer));
            // Invoice 1 goes to the registered customer: rice 10 × 50 = 500 at 5 % and oil 120 at
            // 18 %. Invoice 2 goes to the cash account: 2 oil = 240.
            Sell(Books.Customer, 1, Books.Line(Books.Rice, "Rice", "KG", 10, 50, 5), Books.Line(Books.Oil, "Oil", "LTR", 1, 120, 18));
            Sell(Cash, 2, Books.Line(Books.Oil, "Oil", "LTR", 2, 120, 18));
            Ui.CloseMessageBoxes();
            var gstr = new ReturnGSTControl(new Panel());
            // SetMonth selects May 2026, which the fp field reports as 052026.
            gstr.SetMonth(new DateTime(2026, 5, 1));
            Ui.Click(gstr, "JSON");

            // Files are named after the control type, the return and the month as MMyyyy, and are
            // placed in the folder of the PDF path.
            var json = JsonDocument.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(models.GetPDFPath(1)), "ReturnGSTControl_GSTR1_052026.json"))).RootElement;
            Assert.Equal("052026", json.GetProperty("fp").GetString());
            var b2b = Assert.Single(json.GetProperty("b2b").EnumerateArray());
            Assert.Equal("29AAACR5055K1Z3", b2b.GetProperty("ctin").GetString());
            var item = b2b.GetProperty("inv")[0].GetProperty("itms")[0].GetProperty("itm_det");
            // Intra-state tax is split in halves: 500 at 5 % gives 12.5 central tax, and the cash
            // sale's 240 at 18 % gives 21.6 state tax in b2cs.
            Assert.Equal(500m, item.GetProperty("txval").GetDecimal());
            Assert.Equal(12.5m, item.GetProperty("camt").GetDecimal());
            var b2cs = Assert.Single(json.GetProperty("b2cs").EnumerateArray());
            Assert.Equal(240m, b2cs.GetProperty("txval").GetDecimal());
            Assert.Equal(21.6m, b2cs.GetProperty("samt").GetDecimal());
            // The HSN summary names the items' headings from the master the schema loads.
            Assert.Equal(new[] { ("1006", "Rice"), ("1508", "Ground-nut oil and its fractions, whether or not refined, but not chemically modified") },
                json.GetProperty("hsn").GetProperty("data").EnumerateArray().Select(h => (h.GetProperty("hsn_sc").GetString(), h.GetProperty("desc").GetString())));

            // Rice sold by weight: 10.5 KG.
            db.Execute("UPDATE sales_item SET quantity = 10.5 WHERE product_id = @p", ("@p", Books.Rice));
            // The Excel export reads the sales lines again, so the changed quantity shows in the
            // hsn sheet while the b2b taxable values stay as stored.
            Ui.Click(gstr, "Excel");
            using (var workbook = new ClosedXML.Excel.XLWorkbook(Path.Combine(Path.GetDirectoryName(models.GetPDFPath(1)), "ReturnGSTControl_GSTR1_052026.xlsx")))
            {
                var b2bSheet = workbook.Worksheet("b2b");
                Assert.Equal(("gst_no", "29AAACR5055K1Z3"), (b2bSheet.Cell(1, 1).GetString(), b2bSheet.Cell(2, 1).GetString()));
                // One row per rate of the invoice, each with that rate's taxable value.
                int Column(string name) => b2bSheet.Row(1).CellsUsed().Single(c => c.GetString() == name).Address.ColumnNumber;
                // Column finds a header's column number by its text in row 1, so the check does
                // not depend on column order.
                Assert.Equal(new[] { (5m, 500m), (18m, 120m) }, b2bSheet.RowsUsed().Skip(1).Select(r => (r.Cell(Column("rate")).GetValue<decimal>(), r.Cell(Column("tax_value")).GetValue<decimal>())));
                // The hsn sheet's fourth column is headed qty and now reads the 10.5 set above.
                Assert.Equal(("1006", "qty", 10.5m), (workbook.Worksheet("hsn").Cell(2, 1).GetString(), workbook.Worksheet("hsn").Cell(1, 4).GetString(), workbook.Worksheet("hsn").Cell(2, 4).GetValue<decimal>()));
                // The b2cs sheet must have a filled first cell for the cash sale.
                Assert.True(workbook.Worksheet("b2cs").Cell(2, 1).GetString().Length > 0);
            }

            // Two services take ids 1 and 2 in insertion order: delivery at 18 % and packing at 5
            // %.
            db.Execute("INSERT INTO suppliers (service_name, cost_price, Unit, gst, cess, companyid, loginid) VALUES ('Delivery', 200, 'NOS', 18, 0, 1, 1), ('Packing', 100, 'NOS', 5, 0, 1, 1)");
            var service = new Velnerio.returns.AddSaleServiceControl(new Panel(), () => { });
            service.Lines.AddRange(new[] { Books.Line(1, "Delivery", "NOS", 1, 200, 18), Books.Line(2, "Packing", "NOS", 1, 100, 5) });
            Assert.Null(service.Save(new InvoiceHeader { AccountId = Books.Customer, SerialNumber = 1, Date = May10 }));
            var services = new ReturnGST2Control(new Panel());
            services.SetMonth(new DateTime(2026, 5, 1));
            Ui.Click(services, "JSON");
            var serviceJson = JsonDocument.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(models.GetPDFPath(1)), "ReturnGST2Control_GSTR1_052026.json"))).RootElement;
            var serviceItem = Assert.Single(serviceJson.GetProperty("b2b").EnumerateArray()).GetProperty("inv")[0].GetProperty("itms")[0].GetProperty("itm_det");
            // 200 at 18 % gives 18 central tax. The only service invoice goes to the registered
            // customer, so b2cs stays empty.
            Assert.Equal((200m, 18m), (serviceItem.GetProperty("txval").GetDecimal(), serviceItem.GetProperty("camt").GetDecimal()));
            Assert.Empty(serviceJson.GetProperty("b2cs").EnumerateArray());
            // A cess of 2 on the 18 % line: each rate's row carries its own lines' cess.
            db.Execute("UPDATE serviceitems SET cessamount = 2 WHERE GSTper = 18");
            db.Execute("UPDATE invoice SET cess_amount = 2");
            // The cess set on the 18 % line appears only in that rate's row; columns 9, 10 and 11
            // hold rate, taxable value and cess.
            Ui.Click(services, "Excel");
            using (var workbook = new ClosedXML.Excel.XLWorkbook(Path.Combine(Path.GetDirectoryName(models.GetPDFPath(1)), "ReturnGST2Control_GSTR1_052026.xlsx")))
                Assert.Equal(new[] { (5m, 100m, 0m), (18m, 200m, 2m) }, workbook.Worksheet("b2b").RowsUsed().Skip(1).Select(r => (r.Cell(9).GetValue<decimal>(), r.Cell(10).GetValue<decimal>(), r.Cell(11).GetValue<decimal>())));
        }

        [Fact]
        public void Gstr1TakesAPartyWithAnEmptyGstinAsUnregistered()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            // Details saved with the GSTIN left empty, as the details form stores them.
            db.Execute("INSERT INTO account_details (account_id, account_type, company_name, gst_no, State, StateCode, companyid, loginid) VALUES (@a, 'Sundry Debtors(customers)', 'Ravi Stores', '', 'Karnataka', '29', 1, 1)", ("@a", Books.Customer));
            // The oil sale of 2 × 120 = 240 and the 200 delivery both go to a party whose GSTIN is
            // blank.
            Sell(Books.Customer, 1, Books.Line(Books.Oil, "Oil", "LTR", 2, 120, 18));
            db.Execute("INSERT INTO suppliers (service_name, cost_price, Unit, gst, cess, companyid, loginid) VALUES ('Delivery', 200, 'NOS', 18, 0, 1, 1)");
            var service = new Velnerio.returns.AddSaleServiceControl(new Panel(), () => { });
            service.Lines.Add(Books.Line(1, "Delivery", "NOS", 1, 200, 18));
            Assert.Null(service.Save(new InvoiceHeader { AccountId = Books.Customer, SerialNumber = 1, Date = May10 }));
            Ui.CloseMessageBoxes();
            // The goods and service returns are checked the same way, each paired with the taxable
            // value it should report: 240 and 200.
            foreach (var (gstr, taxable) in new[] { (new ReturnGSTControl(new Panel()), 240m), (new ReturnGST2Control(new Panel()), 200m) })
            {
                gstr.SetMonth(new DateTime(2026, 5, 1));
                Ui.Click(gstr, "JSON");
                Ui.Click(gstr, "Excel");
                // Both exports share one name stem per control type and month, so a single path
                // serves the JSON and Excel reads.
                string file = Path.Combine(Path.GetDirectoryName(models.GetPDFPath(1)), gstr.GetType().Name + "_GSTR1_052026");
                var json = JsonDocument.Parse(File.ReadAllText(file + ".json")).RootElement;
                // A blank GSTIN makes the party unregistered: b2b is empty in both JSON and Excel,
                // and the whole value lands in one b2cs row.
                Assert.Empty(json.GetProperty("b2b").EnumerateArray());
                Assert.Equal(taxable, Assert.Single(json.GetProperty("b2cs").EnumerateArray()).GetProperty("txval").GetDecimal());
                using var workbook = new ClosedXML.Excel.XLWorkbook(file + ".xlsx");
                Assert.False(workbook.Worksheet("b2b").RowsUsed().Any());
                Assert.Equal(taxable, workbook.Worksheet("b2cs").Cell(2, 4).GetValue<decimal>());
            }
        }

        [Fact]
        public void Gstr1ReportsALargeInterStateSaleToAnUnregisteredPartyOnlyInB2cl()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            // The customer sits in state code 33 with no GSTIN, while the cash account used for
            // invoice 3 stays in state 29.
            db.Execute("INSERT INTO account_details (account_id, account_type, company_name, gst_no, State, StateCode, companyid, loginid) VALUES (@a, 'Sundry Debtors(customers)', 'Ravi Stores', '', 'Tamil Nadu', '33', 1, 1)", ("@a", Books.Customer));
            db.Execute("INSERT INTO suppliers (service_name, cost_price, Unit, gst, cess, companyid, loginid) VALUES ('Delivery', 200, 'NOS', 18, 0, 1, 1), ('Packing', 50, 'NOS', 5, 0, 1, 1)");
            // The same lines as goods (Oil 18 %, Rice 5 %) and as services (Delivery 18 %, Packing 5 %): one large invoice and one small,
            // and a large cash sale within the state, which belongs in b2cs whatever its value.
            foreach (var (number, lines) in new[] { (1, new[] { (Books.Oil, 1, 1m, 100000m, 18m), (Books.Rice, 2, 10m, 50m, 5m) }), (2, new[] { (Books.Rice, 2, 2m, 50m, 5m) }), (3, new[] { (Books.Oil, 1, 1m, 300000m, 18m) }) })
            {
                // Invoices 1 and 2 are inter-state to the customer, and invoice 3 is intra-state
                // to the cash account. Each tuple holds the goods product id, the service id,
                // quantity, rate and GST, so the goods and service invoices carry the same
                // figures.
                var header = number < 3 ? new InvoiceHeader { AccountId = Books.Customer, SerialNumber = number, Date = May10, SupplyType = "Inter-State" }
                    : new InvoiceHeader { AccountId = 1, SerialNumber = number, Date = May10, SupplyType = "Intra-State" };
                var sale = new AddSalesControl(new Panel(), () => { });
                sale.Lines.AddRange(lines.Select(l => Books.Line(l.Item1, "Goods", "NOS", l.Item3, l.Item4, l.Item5)));
                Assert.Null(sale.Save(header));
                var service = new Velnerio.returns.AddSaleServiceControl(new Panel(), () => { });
                service.Lines.AddRange(lines.Select(l => Books.Line(l.Item2, "Service", "NOS", l.Item3, l.Item4, l.Item5)));
                Assert.Null(service.Save(header));
            }
            Ui.CloseMessageBoxes();
            foreach (var gstr in new[] { new ReturnGSTControl(new Panel()), new ReturnGST2Control(new Panel()) })
            {
                gstr.SetMonth(new DateTime(2026, 5, 1));
                Ui.Click(gstr, "JSON");
                Ui.Click(gstr, "Excel");
                string file = Path.Combine(Path.GetDirectoryName(models.GetPDFPath(1)), gstr.GetType().Name + "_GSTR1_052026");
                var json = JsonDocument.Parse(File.ReadAllText(file + ".json")).RootElement;
                // Only invoice 1 lands in b2cl: 100000 × 1.18 + 10 × 50 × 1.05 = 118000 + 525 =
                // 118525, with place of supply 33.
                var b2cl = Assert.Single(json.GetProperty("b2cl").EnumerateArray());
                Assert.Equal(("33", 118525m), (b2cl.GetProperty("pos").GetString(), b2cl.GetProperty("inv")[0].GetProperty("val").GetDecimal()));
                // The b2cl invoice keeps its two item rows, oil at 100000 and then rice at 500.
                Assert.Equal(new[] { 100000m, 500m }, b2cl.GetProperty("inv")[0].GetProperty("itms").EnumerateArray().Select(i => i.GetProperty("itm_det").GetProperty("txval").GetDecimal()));
                // Invoice 2 (100 taxable) goes to b2cs under 33, and the intra-state 300000 under
                // 29 despite its size. Neither is repeated in b2cl.
                Assert.Equal(new[] { ("29", 300000m), ("33", 100m) }, json.GetProperty("b2cs").EnumerateArray().Select(r => (r.GetProperty("pos").GetString(), r.GetProperty("txval").GetDecimal())).OrderBy(r => r.Item1));
                using var workbook = new ClosedXML.Excel.XLWorkbook(file + ".xlsx");
                // b2cl: invoice value, state code, rate, taxable value; b2cs: state code, rate, taxable value.
                Assert.Equal(new[] { (118525m, "33", 5m, 500m), (118525m, "33", 18m, 100000m) }, workbook.Worksheet("b2cl").RowsUsed().Skip(1)
                    .Select(r => (r.Cell(3).GetValue<decimal>(), r.Cell(4).GetString(), r.Cell(5).GetValue<decimal>(), r.Cell(6).GetValue<decimal>())));
                // Excel b2cs rows carry the state code in column 2 and the taxable value in column
                // 4. They are sorted here by state, so row order does not matter.
                Assert.Equal(new[] { ("29", 300000m), ("33", 100m) }, workbook.Worksheet("b2cs").RowsUsed().Skip(1).Select(r => (r.Cell(2).GetString(), r.Cell(4).GetValue<decimal>())).OrderBy(r => r.Item1));
            }
            // The goods HSN summary: one row for each item and rate, Oil sold within and across the state included.
            string goodsFile = Path.Combine(Path.GetDirectoryName(models.GetPDFPath(1)), "ReturnGSTControl_GSTR1_052026");
            // Oil's HSN row adds both sales: 18 % of the inter-state 100000 gives 18000 integrated
            // tax, and 9 % of the intra-state 300000 gives 27000 central tax.
            var oil = JsonDocument.Parse(File.ReadAllText(goodsFile + ".json")).RootElement.GetProperty("hsn").GetProperty("data").EnumerateArray().Single(h => h.GetProperty("hsn_sc").GetString() == "1508");
            Assert.Equal((18000m, 27000m), (oil.GetProperty("iamt").GetDecimal(), oil.GetProperty("camt").GetDecimal()));
            // The goods hsn sheet has two data rows, one each for oil and rice, whichever state
            // they were sold in.
            using (var goods = new ClosedXML.Excel.XLWorkbook(goodsFile + ".xlsx"))
                Assert.Equal(2, goods.Worksheet("hsn").RowsUsed().Skip(1).Count());
        }

        [Fact]
        public void GstinCheckRefusesAWrongCheckCharacter()
        {
            // Only the last character differs between the first two inputs; a malformed string is
            // refused as well.
            Assert.True(GSTValidator.IsValidGSTIN("29AAACR5055K1Z3"));
            Assert.False(GSTValidator.IsValidGSTIN("29AAACR5055K1Z7"));
            Assert.False(GSTValidator.IsValidGSTIN("-"));
        }

        [Fact]
        public void RegisterAndLedgerShowThePeriodsDocumentsAndBalances()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            // Sales of 525 (rice) and 118 (one oil at 100 plus 18 %) are dated 10 May, then a cash
            // receipt of 600 from the customer is dated 20 May.
            Sell(Books.Customer, 1, Books.Line(Books.Rice, "Rice", "KG", 10, 50, 5));
            Sell(Books.Customer, 2, Books.Line(Books.Oil, "Oil", "LTR", 1, 100, 18));
            var receipt = new AddReceiptControl(new Panel(), () => { });
            Ui.Field<ComboBox>(receipt, "cmbParty").SelectedValue = Books.Customer;
            Ui.Field<ComboBox>(receipt, "cmbCashBank").SelectedValue = Cash;
            Ui.Field<DateTimePicker>(receipt, "dtpDate").Value = new DateTime(2026, 5, 20);
            Ui.Field<TextBox>(receipt, "txtAmount").Text = "600";
            Assert.Null(receipt.Save());

            // The May register lists both sales, totalling 525 + 118 = 643, with dates formatted
            // dd/MM/yyyy.
            var register = new SalesReportControl().Register(new DateOnly(2026, 5, 1), new DateOnly(2026, 5, 31));
            Assert.Equal(2, register.Rows.Count);
            Assert.Equal(643m, register.AsEnumerable().Sum(r => Convert.ToDecimal(r["Total"])));
            Assert.Equal("10/05/2026", register.Rows[0]["Date"]);

            using var conn = db.Open();
            // From 15 May both sales fall before the period and form the opening debit of 643. The
            // 600 receipt is the one line, leaving 643 − 600 = 43 closing.
            var ledger = models.AccountLedger(conn, 1, Books.Customer, new DateOnly(2026, 5, 15), new DateOnly(2026, 5, 31));
            Assert.Equal(643m, ledger.OpeningDebit);
            Assert.Equal(600m, Assert.Single(ledger.Lines).creditAmount);
            Assert.Equal(43m, ledger.ClosingDebit);
            // On the cash side the same receipt shows as a 600 debit.
            var cash = models.AccountLedger(conn, 1, Cash, new DateOnly(2026, 5, 1), new DateOnly(2026, 5, 31));
            Assert.Equal(600m, cash.Debit);
        }

        [Fact]
        public void ExciseReturnListsThePeriodsLinesWithTheirProduct()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            // One production of product 2 on 12 May in batch B7, and one excise row pointing at it
            // through ManufactureProcessId 1.
            db.Execute("INSERT INTO manufactures (ManufactureDate, ExpiryDate, ProductItemId, QuantityProduced, TotalCost, CostPerUnit, batchno, companyid, loginid) VALUES (@d, @d, 2, 10, 1000, 100, 'B7', 1, 1)",
                ("@d", DateTimeConverter.ToUnixMilliseconds(new DateTime(2026, 5, 12))));
            db.Execute("INSERT INTO manufacturingcentralexcises (ManufactureProcessId, product_id, quantity, Unit, BEDRate, BEDAmount, NCCRRate, NCCRAmount, companyid, loginid) VALUES (1, 2, 10, 'LTR', 12, 120, 1, 10, 1, 1)");
            // The excise line takes its item name and batch from the production and its date from
            // the production date.
            var lines = new CentralExciseControl(new Panel()).ExciseLines(new DateOnly(2026, 5, 1), new DateOnly(2026, 5, 31));
            var line = Assert.Single(lines);
            Assert.Equal(("Oil", "B7", "12/05/2026", 120m, 10m), (line.item, line.batchno, line.date, line.BEDAmount, line.NCCRAmount));
            // A June period holds no production, so nothing is listed.
            Assert.Empty(new CentralExciseControl(new Panel()).ExciseLines(new DateOnly(2026, 6, 1), new DateOnly(2026, 6, 30)));
        }

        [Fact]
        public void CsvStatementLoadsIntoBankStatementLines()
        {
            string csv = Path.GetTempFileName();
            // The headers differ from the standard names, and amounts are quoted with thousands
            // separators. The ATM line has no reference and an empty deposit.
            File.WriteAllText(csv, "Txn Date,Narration,Ref No,Value Date,Withdrawal,Deposit,Balance\n20-05-2026,NEFT RAVI STORES,UTR991,20-05-2026,,\"600.00\",\"10,600.00\"\n21-05-2026,ATM CASH,,21-05-2026,200,,\"10,400.00\"\n");
            var processor = new PdfProcessor();
            // Column names are normalised first; the two amount passes and the conversion to lines
            // then run in that order.
            var table = processor.NormalizeColumns(processor.LoadCsvToDataTable(csv));
            var lines = processor.ProcessBankStatement(processor.ProcessAmountType2(processor.ProcessAmountType(table)));
            Assert.Equal(2, lines.Count);
            // The quoted 10,600.00 is read as 10600 and the empty debit as 0.
            Assert.Equal((new DateOnly(2026, 5, 20), 600m, 0m, "UTR991", 10600m), (lines[0].Date, lines[0].Credit, lines[0].Debit, lines[0].Referencenumber, lines[0].Balance));
            Assert.Equal(200m, lines[1].Debit);
        }

        [Fact]
        public void BackupWritesACopyThatOpensAsADatabase()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            // The backup is made from the live database path, and the returned path is opened as a
            // plain SQLite file holding the single company.
            string copy = DatabaseUtils.AutoBackupDatabase(models.GetDBpath());
            using var conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + copy);
            conn.Open();
            Assert.Equal("Asha Traders", Assert.Single(new models().CompanyList(conn)).CompanyName);
        }
    
        [Fact]
        public void DashboardFiguresFollowTheVouchersAndInvoices()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            // Setting redl to 95 for rice, above the 90 left after the sale, is what puts rice
            // alone on the low-stock list.
            db.Execute("UPDATE product SET redl = 95 WHERE product_id = @p", ("@p", Books.Rice));
            Sell(Books.Customer, 1, Books.Line(Books.Rice, "Rice", "KG", 10, 50, 5));
            var purchase = new AddPurchaseControl(new Panel(), () => { });
            purchase.Lines.Add(Books.Line(Books.Oil, "Oil", "LTR", 2, 100, 18));
            Assert.Null(purchase.Save(new InvoiceHeader { AccountId = Books.Supplier, SerialNumber = 1, Date = May10 }));
            var receipt = new AddReceiptControl(new Panel(), () => { });
            Ui.Field<ComboBox>(receipt, "cmbParty").SelectedValue = Books.Customer;
            Ui.Field<ComboBox>(receipt, "cmbCashBank").SelectedValue = Cash;
            Ui.Field<TextBox>(receipt, "txtAmount").Text = "400";
            Assert.Null(receipt.Save());

            var dashboard = new DashboardControl(new Panel());
            // Cash holds the 400 receipt and the customer owes 525 − 400 = 125. The supplier is
            // owed 2 × 100 × 1.18 = 236, which is also the last purchase.
            Assert.Equal(("400.00", "0.00", "125.00", "236.00"), (dashboard.Cash, dashboard.bank, dashboard.debtor, dashboard.Creditor));
            Assert.Contains("236.00", dashboard.Lastpurchase);
            Assert.Equal("Rice", Assert.Single(dashboard.LowStockProducts).product_name);
        }
    
        [Fact]
        public void StockReportShowsThePurchaseSaleAndReturnQuantities()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            var purchase = new AddPurchaseControl(new Panel(), () => { });
            purchase.Lines.Add(Books.Line(Books.Rice, "Rice", "KG", 50, 40, 5));
            Assert.Null(purchase.Save(new InvoiceHeader { AccountId = Books.Supplier, SerialNumber = 1, Date = May10 }));
            // For rice, 50 are bought at 40, 10 sold at 50 and 2 returned at 50, leaving 100 + 50
            // − 10 + 2 = 142.
            Sell(Books.Customer, 1, Books.Line(Books.Rice, "Rice", "KG", 10, 50, 5));
            var salesReturn = new Velnerio.returns.AddSalesReturnControl(new Panel(), () => { });
            salesReturn.Lines.Add(Books.Line(Books.Rice, "Rice", "KG", 2, 50, 5));
            Assert.Null(salesReturn.Save(new InvoiceHeader { AccountId = Books.Customer, SerialNumber = 1, Date = May10 }));

            // Selects financial year 1 for the report's opening view.
            SessionData.SelectedFinancialYearId = 1;
            var window = new Form();
            var report = new StockReportControl();
            window.Controls.Add(report);
            window.Show();
            // Search over the financial year shows what the opening view shows for it.
            string Shown() => string.Join("\n", ((DataTable)Ui.Field<DataGridView>(report, "dgvStockReport").DataSource).AsEnumerable().Select(r => string.Join("|", r.ItemArray)));
            // Shown turns the grid's data table into one text line per row, so two views can be
            // compared whole.
            string opening = Shown();
            Ui.Field<DateTimePicker>(report, "startDatePicker").Value = new DateTime(2026, 4, 1);
            Ui.Field<DateTimePicker>(report, "endDatePicker").Value = new DateTime(2027, 3, 31);
            Ui.Click(report, "Search By Date");
            // A search over 1 April 2026 to 31 March 2027 must reproduce the opening view of year
            // 1 exactly.
            Assert.Equal(opening, Shown());
            Ui.Field<DateTimePicker>(report, "startDatePicker").Value = new DateTime(2026, 5, 1);
            // The period includes its end day, the day of every movement here.
            Ui.Field<DateTimePicker>(report, "endDatePicker").Value = new DateTime(2026, 5, 10);
            Ui.Click(report, "Search By Date");
            var rows = ((DataTable)Ui.Field<DataGridView>(report, "dgvStockReport").DataSource).AsEnumerable()
                .Where(r => r["ProductName"].ToString() == "Rice").Select(r => (r["Particulars"].ToString(), Convert.ToDecimal(r["PurchaseQty"]), Convert.ToDecimal(r["SalesQty"]), Convert.ToDecimal(r["PurchaseInward"]) + Convert.ToDecimal(r["SalesOutward"]))).ToList();
            // There is one row per document type, and the two value columns are added together: 50
            // × 40 = 2000, 10 × 50 = 500 and 2 × 50 = 100.
            Assert.Equal(new[] { ("Purchase", 50m, 0m, 2000m), ("Sales", 0m, 10m, 500m), ("Sales Return", 0m, 2m, 100m) }, rows);
            Assert.Equal(142m, Books.Stock(db, Books.Rice));
            Ui.CloseMessageBoxes();
            Ui.Click(report, "Print");
            using (var pdf = PdfDocument.Open(models.GetPDFPath(1)))
            {
                string text = string.Join(" ", pdf.GetPages().Select(pg => pg.Text));
                Assert.Contains("Rice", text);
                Assert.Contains("Sales Return", text);
            }
            window.Close();
        }
    
        [Fact]
        public void GstCollectionAndDailySummaryShowTheDaysDocuments()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            // Both documents are dated today, and the GST search covers yesterday to today.
            var today = DateOnly.FromDateTime(DateTime.Today);
            var sale = new AddSalesControl(new Panel(), () => { });
            sale.Lines.Add(Books.Line(Books.Rice, "Rice", "KG", 10, 50, 5));
            Assert.Null(sale.Save(new InvoiceHeader { AccountId = Books.Customer, SerialNumber = 4, Date = today }));
            var purchase = new AddPurchaseControl(new Panel(), () => { });
            purchase.Lines.Add(Books.Line(Books.Oil, "Oil", "LTR", 2, 100, 18));
            Assert.Null(purchase.Save(new InvoiceHeader { AccountId = Books.Supplier, SerialNumber = 9, Date = today }));

            var window = new Form { Size = new System.Drawing.Size(1400, 1000) };
            var gst = new GSTReportControl(new Panel());
            window.Controls.Add(gst);
            window.Show();
            Ui.Field<DateTimePicker>(gst, "startDatePicker").Value = DateTime.Today.AddDays(-1);
            Ui.Field<DateTimePicker>(gst, "endDatePicker").Value = DateTime.Today;
            Ui.Click(gst, "Search By Date");
            var rows = ((DataTable)Ui.Field<DataGridView>(gst, "dgvStockReport").DataSource).AsEnumerable().ToList();
            // The sale of 525 and the purchase of 2 × 100 × 1.18 = 236 give 761. The GST figure of
            // 11 equals the purchase's 36 less the sale's 25.
            Assert.Equal(2, rows.Count);
            Assert.StartsWith("Total Bill Amount => 761.00 GST Amount=> 11.00", Ui.Field<Label>(gst, "totalAmt").Text);
            Ui.CloseMessageBoxes();
            Ui.Click(gst, "Print");
            using (var pdf = PdfDocument.Open(models.GetPDFPath(1)))
                Assert.Contains("761.00", string.Join(" ", pdf.GetPages().Select(pg => pg.Text)));

            var summary = new DailySummaryControl(new Panel());
            summary.LoadDaySummaryData();
            // The transactionfile column names the document type of each summary row.
            var lines = ((DataTable)Ui.Field<DataGridView>(summary, "dgvDaySummary").DataSource).AsEnumerable().Select(r => r["transactionfile"].ToString()).ToList();
            Assert.Contains("Sales", lines);
            Assert.Contains("Purchase", lines);
            window.Controls.Add(summary);
            // The PDF text has no separators, so the document type, number 4, party and amounts
            // run together in the expected string.
            Ui.Click(summary, "Print PDF");
            using (var pdf = PdfDocument.Open(models.GetPDFPath(1)))
                Assert.Contains("Sales4Ravi Stores500.000.00", string.Join(" ", pdf.GetPages().Select(pg => pg.Text)));

            // The sale's edit link opens that sale with its line; a period that ends before it starts shows nothing.
            var grid = Ui.Field<DataGridView>(summary, "dgvDaySummary");
            // Finds the sale's row in the summary grid; its Action cell is clicked below.
            int saleRow = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells["transactionfile"].Value.ToString() == "Sales").Index;
            string opened = null;
            var watcher = new Timer { Interval = 50 };
            // Polls every 50 ms for the edit form, records its title and each line as name plus
            // whole quantity, then stops itself and closes the form.
            watcher.Tick += (s, e) =>
            {
                var edit = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Edit Sales");
                if (edit == null) return;
                watcher.Stop();
                opened = edit.Text + ":" + string.Join(",", edit.Controls.OfType<AddSalesControl>().Single().Lines.Select(l => l.Name + "x" + l.Quantity.ToString("0")));
                edit.Close();
            };
            watcher.Start();
            typeof(DailySummaryControl).GetMethod("dgvDaySummary_CellClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(summary, new object[] { grid, new DataGridViewCellEventArgs(grid.Columns["Action"].Index, saleRow) });
            // Ricex10 is the sale's one line: rice, quantity 10.
            Assert.Equal("Edit Sales:Ricex10", opened);
            // A start date after the end date must give an empty grid.
            Ui.Field<DateTimePicker>(gst, "startDatePicker").Value = DateTime.Today.AddDays(1);
            Ui.Click(gst, "Search By Date");
            Assert.Empty(((DataTable)Ui.Field<DataGridView>(gst, "dgvStockReport").DataSource).Rows);
            window.Close();
        }
    
        [Fact]
        public void PdfStatementTableBecomesStatementLines()
        {
            string pdfPath = Path.GetTempFileName() + ".pdf";
            using (var writer = new iText.Kernel.Pdf.PdfWriter(pdfPath))
            using (var pdf = new iText.Kernel.Pdf.PdfDocument(writer))
            using (var document = new iText.Layout.Document(pdf))
            {
                // Builds a seven-column PDF table with a header row and two statement rows, a
                // credit of 600 and a debit of 200.
                var table = new iText.Layout.Element.Table(7).UseAllAvailableWidth();
                foreach (var cell in new[] { "Date", "Description", "Referencenumber", "PostDate", "Debit", "Credit", "Balance",
                    "20-05-2026", "NEFT RAVI", "UTR991", "20-05-2026", "0", "600.00", "10600.00",
                    "21-05-2026", "ATM CASH", "ATM1", "21-05-2026", "200.00", "0", "10400.00" })
                    table.AddCell(cell);
                document.Add(table);
            }
            string xlsx = Path.GetTempFileName() + ".xlsx";
            // The extractor returns the table as Excel bytes, which go through the same
            // normalising and line steps as a statement file.
            File.WriteAllBytes(xlsx, new PDFTableExtractor().ExtractTableToExcel(pdfPath));
            var processor = new PdfProcessor();
            var lines = processor.ProcessBankStatement(processor.NormalizeColumns(processor.ReadExcelFile(xlsx)));
            Assert.Equal(new[] { (600m, 0m, "UTR991"), (0m, 200m, "ATM1") }, lines.Select(l => (l.Credit, l.Debit, l.Referencenumber)));
        }
    
        [Fact]
        public void StockMovementShowsTheDailyClosingThatTheYearsScreenRecords()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            SessionData.SelectedFinancialYearId = 1;
            Ui.CloseMessageBoxes();
            var window = new Form { Size = new System.Drawing.Size(1400, 1000) };
            // Showing the financial-years screen records the daily closing stock that the movement
            // report then reads.
            window.Controls.Add(new Velnerio.User2.FinancialYearsControl());
            window.Show();
            var report = new StockMovementControl();
            window.Controls.Add(report);
            Ui.Field<DateTimePicker>(report, "startDatePicker").Value = DateTime.Today.AddDays(-5);
            Ui.Field<DateTimePicker>(report, "endDatePicker").Value = DateTime.Today;
            Ui.Click(report, "Search By Date");
            // A single row dated yesterday, with 120 in stock (the 100 rice plus 20 oil the books
            // open with) and a closing stock of 6000.
            var row = ((DataTable)Ui.Field<DataGridView>(report, "dgvStockReport").DataSource).AsEnumerable().Single();
            Assert.Equal((DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy"), 120m, 6000m), (row["movement_date2"].ToString(), Convert.ToDecimal(row["stockQty"]), Convert.ToDecimal(row["closingstock"])));
            // The PDF row reads the date, the closing value with a thousands separator and the
            // quantity, run together.
            Ui.Click(report, "Print");
            using (var pdf = PdfDocument.Open(models.GetPDFPath(1)))
                Assert.Contains(DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy") + "6,000.00120", string.Join(" ", pdf.GetPages().Select(pg => pg.Text)));
            window.Close();
        }
    
        [Fact]
        public void ExpiryReportListsTheBatchesExpiringInTheMonth()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            var purchase = new AddPurchaseControl(new Panel(), () => { });
            foreach (var (batch, expiry) in new[] { ("B-JUN", new DateTime(2026, 6, 15)), ("B-SEP", new DateTime(2026, 9, 1)) })
            {
                var line = Books.Line(Books.Rice, "Rice", "KG", 10, 40, 5);
                // Each line carries its own batch, one expiring 15 June and one on 1 September.
                line.Batch = new batchstock { batchno = batch, slotno = "A1", mfgdate = new DateTime(2026, 5, 1), expirydate = expiry };
                purchase.Lines.Add(line);
            }
            Assert.Null(purchase.Save(new InvoiceHeader { AccountId = Books.Supplier, SerialNumber = 1, Date = May10 }));

            var window = new Form { Size = new System.Drawing.Size(1400, 1000) };
            var report = new Velnerio.Purchase.ExpiryProControl();
            window.Controls.Add(report);
            window.Show();
            // Picking a day in June lists only batches expiring in that month, so only the June
            // batch shows.
            Ui.Field<DateTimePicker>(report, "expiryPicker").Value = new DateTime(2026, 6, 10);
            Ui.Click(report, "Search By Expiry");
            var rows = ((DataTable)Ui.Field<DataGridView>(report, "dgvStockReport").DataSource).AsEnumerable().ToList();
            Assert.Equal(("Rice", "B-JUN"), (rows.Single()["product_name"].ToString(), rows.Single()["batchno"].ToString()));
            window.Close();
        }
    
        [Fact]
        public void TdsReportAndTheLedgerExportsShowThePeriodsFigures()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            Sell(Books.Customer, 1, Books.Line(Books.Rice, "Rice", "KG", 10, 50, 5));
            // A TDS of 75 against rent on 12 May, inserted directly.
            db.Execute("INSERT INTO tdstransactions (account_id, Amount, TransactionType, TransactionDate, Description, companyid, loginid) VALUES (@a, 75, 'TDS from Expense', @d, 'rent tds', 1, 1)",
                ("@a", Rent), ("@d", DateTimeConverter.ToUnixMilliseconds(new DateTime(2026, 5, 12))));
            Ui.CloseMessageBoxes();
            var window = new Form { Size = new System.Drawing.Size(1400, 1000) };
            var tds = new TDSReportControl();
            window.Controls.Add(tds);
            window.Show();
            Ui.Field<DateTimePicker>(tds, "startDatePicker").Value = new DateTime(2026, 5, 1);
            Ui.Field<DateTimePicker>(tds, "endDatePicker").Value = new DateTime(2026, 5, 31);
            Ui.Click(tds, "Search By Date");
            var row = ((DataTable)Ui.Field<DataGridView>(tds, "dgvStockReport").DataSource).AsEnumerable().Single();
            // The row shows the account name rather than its id, and the total label carries the
            // 75.
            Assert.Equal(("Rent", "75"), (row["account_name"].ToString(), Convert.ToDecimal(row["Amount"]).ToString("0")));
            Assert.Contains("75.00", Ui.Field<Label>(tds, "totalAmt").Text);
            Ui.Click(tds, "Print");
            using (var pdf = PdfDocument.Open(models.GetPDFPath(1)))
                Assert.Contains("12/05/2026Rent75", string.Join(" ", pdf.GetPages().Select(pg => pg.Text)));

            var ledger = new AccountReportControl(new Panel());
            window.Controls.Add(ledger);
            Ui.Field<DateTimePicker>(ledger, "dtpStartDate").Value = new DateTime(2026, 5, 1);
            Ui.Field<DateTimePicker>(ledger, "dtpEndDate").Value = new DateTime(2026, 5, 31);
            Ui.Field<ComboBox>(ledger, "cmbAccount").SelectedValue = Books.Customer;
            // Export PDF writes to the same company PDF path the other prints use, which is then
            // read.
            Ui.Click(ledger, "Export PDF");
            using (var pdf = PdfDocument.Open(models.GetPDFPath(1)))
            {
                string text = string.Join(" ", pdf.GetPages().Select(pg => pg.Text));
                // The ledger PDF prints the party name in capitals and the 525 sale.
                Assert.Contains("RAVI STORES", text);
                Assert.Contains("525.00", text);
            }
            Ui.SaveAs = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            string excel = Ui.SaveAs;
            Ui.Click(ledger, "Export Excel");
            using var workbook = new ClosedXML.Excel.XLWorkbook(excel);
            // The amount may be stored as formatted text or as a number, so either cell type is
            // accepted.
            Assert.Contains(workbook.Worksheet(1).CellsUsed(), c => c.GetString() == "525.00" || (c.DataType == ClosedXML.Excel.XLDataType.Number && c.GetValue<decimal>() == 525m));
            window.Close();
        }
    }
}
