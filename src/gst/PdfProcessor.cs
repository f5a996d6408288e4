/*
 * Turns a bank statement file into BankStatement lines in steps that depend on each other's column
 * names. LoadCsvToDataTable or ReadExcelFile gives a table with the file's headers.
 * NormalizeColumns renames known aliases. Only then can ProcessAmountType or ProcessAmountType2
 * find "Amount" and "Type" and add Debit and Credit. ProcessBankStatement needs Date, Description,
 * Debit and Credit, and parses each row's dates and amounts.
 */
using System.Data;
using System.Globalization;
using System.IO;
using ClosedXML.Excel;
using CsvHelper;
using Velnerio.data;

namespace Velnerio.gst
{
    // Reads a bank statement (CSV or Excel) into a table, brings its columns to the names the program uses
    // (Date, Description, Referencenumber, PostDate, Debit, Credit, Balance) and turns its rows into BankStatement lines.
    public class PdfProcessor
    {
        /// <summary>
        /// Aliases are lower case, and their spaces are removed before comparing, so a header "Txn
        /// Date" or "TxnDate" both match "txn date". A header "Ref No." matches only through the
        /// "ref no." alias, dot included.
        /// </summary>
        private static readonly Dictionary<string, string[]> ColumnNames = new Dictionary<string, string[]>
        {
            ["Date"] = new[] { "date", "txn date", "transaction date", "tran date" },
            ["Description"] = new[] { "description", "narration", "particulars", "details", "remarks" },
            ["Referencenumber"] = new[] { "referencenumber", "reference number", "ref no", "ref no.", "reference", "chq no", "cheque no", "chq/ref no" },
            ["PostDate"] = new[] { "postdate", "post date", "value date", "value dt" },
            ["Debit"] = new[] { "debit", "withdrawal", "withdrawals", "withdrawal amt", "dr" },
            ["Credit"] = new[] { "credit", "deposit", "deposits", "deposit amt", "cr" },
            ["Balance"] = new[] { "balance", "closing balance" },
            ["Amount"] = new[] { "amount", "txn amount" },
            ["Type"] = new[] { "type", "dr/cr", "cr/dr" },
        };

        public DataTable LoadCsvToDataTable(string filePath)
        {
            using (var reader = new StreamReader(filePath))
            using (var csv = new CsvReader(reader, CultureInfo.InvariantCulture))
            using (var data = new CsvDataReader(csv))
            {
                var table = new DataTable();
                table.Load(data);
                return table;
            }
        }

        /// <summary>
        /// The first used row gives the headers, up to its last used cell. Every later row is read
        /// to that many cells as formatted text, so dates and amounts arrive as the sheet displays
        /// them. A sheet with no used rows gives an empty table, and two equal headers make
        /// Columns.Add throw.
        /// </summary>
        public DataTable ReadExcelFile(string filePath)
        {
            var table = new DataTable();
            using (var workbook = new XLWorkbook(filePath))
            {
                var rows = workbook.Worksheet(1).RowsUsed().ToList();
                if (rows.Count == 0) return table;
                foreach (var cell in rows[0].Cells(1, rows[0].LastCellUsed().Address.ColumnNumber)) table.Columns.Add(cell.GetString().Trim());
                foreach (var row in rows.Skip(1))
                    table.Rows.Add(Enumerable.Range(1, table.Columns.Count).Select(i => (object)row.Cell(i).GetFormattedString()).ToArray());
            }
            return table;
        }

        // Renames the columns that the bank calls otherwise.
        public DataTable NormalizeColumns(DataTable table)
        {
            foreach (DataColumn column in table.Columns)
            {
                // Headers compared without case or spaces (a PDF cell may wrap "Reference number" over two lines)
                string name = string.Concat(column.ColumnName.Where(ch => !char.IsWhiteSpace(ch))).ToLowerInvariant();
                // When no alias matches, FirstOrDefault gives a default pair whose Key is null.
                var match = ColumnNames.FirstOrDefault(c => c.Value.Any(alias => alias.Replace(" ", "") == name));
                // A column is not renamed to a name the table already has, so with both "Debit"
                // and "Withdrawals" present the second keeps its own name. For example,
                // "Withdrawal Amt" becomes "withdrawalamt", matches "withdrawal amt", and is
                // renamed Debit.
                if (match.Key != null && !table.Columns.Contains(match.Key)) column.ColumnName = match.Key;
            }
            return table;
        }

        // A statement with one Amount column and a Type (Dr/Cr) column gets Debit and Credit columns.
        public DataTable ProcessAmountType(DataTable table)
        {
            // Both columns are needed; ProcessAmountType2 takes the Amount-without-Type case.
            if (!table.Columns.Contains("Amount") || !table.Columns.Contains("Type")) return table;
            AddAmountColumns(table);
            foreach (DataRow row in table.Rows)
            {
                // A type starting with C, such as "Cr" or "CREDIT", goes to Credit. Anything else,
                // including an empty type, goes to Debit.
                bool credit = row["Type"].ToString().Trim().StartsWith("C", StringComparison.OrdinalIgnoreCase);
                // Only one of the two cells is set, so the other keeps whatever it held before.
                row[credit ? "Credit" : "Debit"] = row["Amount"];
            }
            return table;
        }

        // A statement whose Amount column carries its sign ("1,500.00 Dr", "-1500", "250 Cr") gets Debit and Credit columns.
        public DataTable ProcessAmountType2(DataTable table)
        {
            // Excluding a Type column keeps this and ProcessAmountType from both splitting one
            // table.
            if (!table.Columns.Contains("Amount") || table.Columns.Contains("Type")) return table;
            AddAmountColumns(table);
            foreach (DataRow row in table.Rows)
            {
                string amount = row["Amount"].ToString().Trim();
                // For example, "1,500.00 Dr" becomes Debit "1,500.00" and "-1500" becomes Debit
                // "1500". Both "250 Cr" and an unmarked "300" go to Credit. Commas are left for
                // ParseAmount.
                bool debit = amount.StartsWith("-") || amount.EndsWith("Dr", StringComparison.OrdinalIgnoreCase);
                row[debit ? "Debit" : "Credit"] = amount.TrimStart('-').Replace("Dr", "").Replace("DR", "").Replace("Cr", "").Replace("CR", "").Trim();
            }
            return table;
        }

        private static void AddAmountColumns(DataTable table)
        {
            // Columns that already exist keep their values; only missing ones are added, empty.
            foreach (var name in new[] { "Debit", "Credit" })
                if (!table.Columns.Contains(name)) table.Columns.Add(name);
        }

        public List<BankStatement> ProcessBankStatement(DataTable table)
        {
            // Throws before any row is read, so a table missing one of these columns gives no
            // lines at all.
            foreach (var required in new[] { "Date", "Description", "Debit", "Credit" })
                if (!table.Columns.Contains(required)) throw new Exception($"The statement has no {required} column.");
            var lines = new List<BankStatement>();
            foreach (DataRow row in table.Rows)
            {
                string date = row["Date"].ToString().Trim();
                // Rows with an empty date are skipped, so blank or continuation rows produce no
                // line.
                if (date.Length == 0) continue;
                // An unreadable date throws and stops the whole statement, not just this row.
                var day = ParseDate(date);
                lines.Add(new BankStatement
                {
                    Date = day,
                    PostDate = table.Columns.Contains("PostDate") && row["PostDate"].ToString().Trim().Length > 0 ? ParseDate(row["PostDate"].ToString()) : day,
                    Description = row["Description"].ToString().Trim(),
                    Referencenumber = table.Columns.Contains("Referencenumber") ? row["Referencenumber"].ToString().Trim() : "",
                    Debit = ParseAmount(row["Debit"]),
                    Credit = ParseAmount(row["Credit"]),
                    Balance = table.Columns.Contains("Balance") ? ParseAmount(row["Balance"]) : 0,
                });
            }
            return lines;
        }

        /// <summary>
        /// Tried in this order by TryParseExact. "dd-MM-yy" sits before "yyyy-MM-dd", but lengths
        /// and separators keep them apart.
        /// </summary>
        private static readonly string[] DateFormats = { "dd-MM-yyyy", "dd/MM/yyyy", "dd-MM-yy", "dd/MM/yy", "yyyy-MM-dd", "dd-MMM-yyyy", "dd MMM yyyy", "d/M/yyyy", "d-M-yyyy", "dd/MM/yyyy HH:mm:ss" };

        private static DateOnly ParseDate(string text)
        {
            text = text.Trim();
            if (DateTime.TryParseExact(text, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var exact)) return DateOnly.FromDateTime(exact);
            // The en-GB fallback reads day before month, so "5 Jun 2026" or "5/6/2026 10:00" give
            // 5 June.
            if (DateTime.TryParse(text, new CultureInfo("en-GB"), DateTimeStyles.None, out var any)) return DateOnly.FromDateTime(any);
            throw new Exception($"Invalid date format: {text}");
        }

        private static decimal ParseAmount(object value)
        {
            // A null or DBNull cell gives "" and so 0. Commas are removed first, so "10,600.00"
            // parses.
            string text = value?.ToString().Replace(",", "").Trim() ?? "";
            // The absolute value is kept, so "-1500" gives 1500; the column, not the sign, says
            // which side. Text that does not parse, such as "1500 Dr", gives 0.
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) ? Math.Abs(amount) : 0;
        }
    }
}
