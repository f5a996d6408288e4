/*
 * Builds an account statement for the selected account in two formats: a PDF through iText and an
 * xlsx workbook through ClosedXML. Both work from a caller-supplied transaction list and
 * precomputed opening and closing balances. Each method opens a SQLite connection only to fetch
 * the company's owner details for the header, and writes placeholder text when none come back.
 * Each then lays out a title, a date range, a six-column transaction table and three summary rows:
 * opening balance, the sum of the listed debits and credits, and closing balance. The PDF is
 * written to a per-company path and then copied to the file the user picks, while the workbook
 * stays in memory and is saved directly to the chosen file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using ClosedXML.Excel;
using iText.IO.Image;
using iText.Kernel.Colors;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Action;
using iText.Kernel.Pdf.Annot;
using iText.Kernel.Pdf.Canvas.Draw;
using iText.Kernel.Pdf.Layer;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using iText.StyledXmlParser.Jsoup.Parser;
using static System.Collections.Specialized.BitVector32;
using Image = iText.Layout.Element.Image;
namespace Velnerio.reports
{
    public partial class AccountReportControl : UserControl
    {
        /// <summary>
        /// Writes the rows in the order given by SortedTransactions and puts each balance into a
        /// debit column and a credit column. The Current Total row is summed from the list itself,
        /// so it always matches the rows printed above it.
        /// </summary>
        private void GeneratePdfReport(List<Transaction> SortedTransactions, DateOnly startDate, DateOnly endDate,Decimal openingBaldr,Decimal openingBalcr,Decimal deb,Decimal cre,decimal closingbaldr,decimal closingbalcr)
        {
            var data = new models();
            string dbPath = models.GetDBpath();
            // The connection stays open for the whole method, including while the save dialog
            // waits for the user, because this using block encloses everything below.
            using (var connection = new SQLiteConnection("Data Source=" + dbPath))
            {
                connection.Open();
                int selectedAccountId = Convert.ToInt32(cmbAccount.SelectedValue);

                // When CompanyID is null, company 1 is used here and again for the logo and PDF
                // paths, so all three lookups refer to the same company.
                var ownerInfo = data.GetOwnerInformation(CompanyID ?? 1, connection);

                // Create and save PDF first
                using (var writer = new iText.Kernel.Pdf.PdfWriter(models.GetPDFPath(CompanyID ?? 1)))
                using (var pdf = new iText.Kernel.Pdf.PdfDocument(writer))
                using (var document = new iText.Layout.Document(pdf))
                {
                    // Standard PDF-14 fonts
                    var timesRomanFont = iText.Kernel.Font.PdfFontFactory.CreateFont("Times-Roman");
                    var courierFont = iText.Kernel.Font.PdfFontFactory.CreateFont("Courier");
                    var helveticaBoldFont = iText.Kernel.Font.PdfFontFactory.CreateFont("Helvetica-Bold");
                    // Helvetica and Helvetica-Bold style the owner block, and Courier is used only
                    // in the placeholder header below.
                    var helveticaFont = iText.Kernel.Font.PdfFontFactory.CreateFont("Helvetica");

                    // With no owner record, the two-column header table is skipped and three
                    // centred placeholder paragraphs are added instead.
                    if (ownerInfo != null)
                    {
                        // The columns are 20% and 80% of the page width. Cells fill left to right,
                        // so the logo cell must be added before the owner details cell or the
                        // details would land in the narrow column.
                        var headerTable = new Table(iText.Layout.Properties.UnitValue.CreatePercentArray(new float[] { 20, 80 })).UseAllAvailableWidth();

                        // Logo cell
                        string logoDirPath = models.GetLogoPath(CompanyID ?? 1);
                        // A missing logo still gets a "No Logo" cell, which keeps the first column
                        // occupied so the owner details stay in the second one.
                        if (System.IO.File.Exists(logoDirPath))
                        {
                            var imageData = iText.IO.Image.ImageDataFactory.Create(logoDirPath);
                            var logo = new Image(imageData);

                            // Scale logo to fit inside a 100x100 box
                            float origWidth = logo.GetImageWidth();
                            float origHeight = logo.GetImageHeight();
                            float maxWidth = 100f, maxHeight = 100f;
                            // Taking the smaller ratio keeps the aspect ratio and fits both sides
                            // in the box. A 400x200 logo gives min(0.25, 0.5) = 0.25 and becomes
                            // 100x50. A 50x25 logo gives min(2, 4) = 2 and is enlarged to 100x50.
                            float scale = Math.Min(maxWidth / origWidth, maxHeight / origHeight);
                            logo.Scale(scale, scale);

                            logo.SetHorizontalAlignment(iText.Layout.Properties.HorizontalAlignment.LEFT);
                            // Borderless, vertically centred cells keep the logo level with the
                            // text block beside it.
                            headerTable.AddCell(new iText.Layout.Element.Cell()
                                .Add(logo)
                                .SetBorder(Border.NO_BORDER)
                                .SetVerticalAlignment(iText.Layout.Properties.VerticalAlignment.MIDDLE));
                        }
                        else
                        {
                            headerTable.AddCell(new iText.Layout.Element.Cell()
                                .Add(new Paragraph("No Logo").SetFontSize(12).SetFont(helveticaBoldFont))
                                .SetBorder(Border.NO_BORDER)
                                .SetVerticalAlignment(iText.Layout.Properties.VerticalAlignment.MIDDLE));
                        }

                        // Owner details cell
                        var ownerCell = new Paragraph()
                            .Add(new Text("Account Report\n").SetFont(helveticaBoldFont).SetFontSize(14))
                            .Add(new Text($"M/s {ownerInfo.CompanyName}\n").SetFont(helveticaBoldFont).SetFontSize(12))
                            .Add(new Text($"{ownerInfo.Address}\n").SetFont(helveticaFont).SetFontSize(10))
                            .Add(new Text($"{ownerInfo.City},{ownerInfo.State}\n").SetFontSize(10))
                            .Add(new Text($"GSTIN: {ownerInfo.GSTno} | Mobile: {ownerInfo.Phoneno}\n").SetFont(helveticaFont).SetFontSize(10))
                            .Add(new Text($"Email: {ownerInfo.email}\n").SetFont(helveticaFont).SetFontSize(10))
                            .Add(new Text(ownerInfo.Work))
                            .SetFont(helveticaFont).SetFontSize(14)
                            .SetTextAlignment(TextAlignment.LEFT);
                        // Each Text in the owner paragraph ends with a newline, so one paragraph
                        // renders as several lines. Text elements that set no font of their own,
                        // such as the City,State line and the Work line, take the paragraph's
                        // Helvetica, and the Work line also takes its size of 14.
                        headerTable.AddCell(new Cell().Add(ownerCell).SetBorder(iText.Layout.Borders.Border.NO_BORDER).SetVerticalAlignment(VerticalAlignment.MIDDLE));

                        document.Add(headerTable);
                    }
                    else
                    {
                        // Owner details fallback
                        var name = new Paragraph("Company Name")

                           .SetTextAlignment(TextAlignment.CENTER)
                           .SetFont(courierFont)
                           .SetFontSize(16)
                           .SetFontColor(new DeviceRgb(0, 102, 204))
                           .SetBold()
                           .SetMarginBottom(4);

                        // The placeholder company name is added first, so it sits above the
                        // address and contact lines added after it.
                        document.Add(name);

                        var Address = new Paragraph("Address not available")
                            .SetTextAlignment(TextAlignment.CENTER)
                            .SetFont(courierFont)
                            .SetFontSize(10)
                            .SetFontColor(new DeviceRgb(105, 105, 105))
                            .SetMarginBottom(2);

                        var phoneEmailParagraph = new Paragraph("Contact information not available")
                            .SetTextAlignment(TextAlignment.CENTER)
                            .SetFont(courierFont)
                            .SetFontSize(10)
                            .SetFontColor(new DeviceRgb(105, 105, 105))
                            .SetMarginBottom(10);

                        document.Add(Address);
                        document.Add(phoneEmailParagraph);
                    }

                    // The PDF title upper-cases the account name, while the Excel title keeps its
                    // original case.
                    document.Add(new Paragraph("Transaction Report for " + AccountName.ToUpper()));
                    document.Add(new Paragraph($"Date Range: {startDate:dd-MM-yyyy} to {endDate:dd-MM-yyyy}"));

                    // Cells added with AddHeaderCell form the table header, which iText repeats at
                    // the top of each page when the table runs onto more than one page.
                    var transactionsTable = new Table(6).UseAllAvailableWidth();
                    transactionsTable.AddHeaderCell("Date");
                    transactionsTable.AddHeaderCell("VoucherType");
                    transactionsTable.AddHeaderCell("Voucher No");
                    transactionsTable.AddHeaderCell("Details");
                    transactionsTable.AddHeaderCell("Debit");
                    transactionsTable.AddHeaderCell("Credit");

                    // Each transaction fills exactly six cells in header order, so the rows stay
                    // aligned. F2 gives two decimals with no thousands separator: 1234.5 becomes
                    // "1234.50".
                    foreach (var transaction in SortedTransactions)
                    {
                        transactionsTable.AddCell(transaction.TransactionDate.ToString("dd/MM/yyyy")).SetFontSize(9);
                        transactionsTable.AddCell(transaction.Transaction_type).SetFontSize(9);
                        transactionsTable.AddCell(transaction.Voucherno.ToString()).SetFontSize(9);
                        transactionsTable.AddCell(transaction.Description).SetFontSize(9);
                        transactionsTable.AddCell(transaction.debitAmount.ToString("F2")).SetTextAlignment(TextAlignment.RIGHT).SetFontSize(9);
                        transactionsTable.AddCell(transaction.creditAmount.ToString("F2")).SetTextAlignment(TextAlignment.RIGHT).SetFontSize(9);
                    }
                    // Each summary row is a blank cell spanning three columns, then a label, a
                    // debit and a credit, which makes six columns. This lets the amounts sit under
                    // the Debit and Credit headings.
                    transactionsTable.AddCell(new Cell(1, 3).Add(new Paragraph("")));
                    transactionsTable.AddCell(new Cell().Add(new Paragraph("Opening Balance:").SetTextAlignment(TextAlignment.RIGHT).SetBold()));
                    transactionsTable.AddCell(new Cell().Add(new Paragraph($"{openingBaldr.ToString("F2")}").SetTextAlignment(TextAlignment.RIGHT)));
                    transactionsTable.AddCell(new Cell().Add(new Paragraph($"{openingBalcr.ToString("F2")}").SetTextAlignment(TextAlignment.RIGHT)));
                    transactionsTable.AddCell(new Cell( 1, 3).Add(new Paragraph("")));
                    transactionsTable.AddCell(new Cell().Add(new Paragraph("Current Total:").SetTextAlignment(TextAlignment.RIGHT).SetBold()));
                    // Sums the amounts straight from the list. Debits of 100 and 250.5 print as
                    // "350.50", and an empty list prints "0.00".
                    transactionsTable.AddCell(new Cell().Add(new Paragraph(SortedTransactions.Sum(prop =>prop.debitAmount).ToString("F2")).SetTextAlignment(TextAlignment.RIGHT)));
                    transactionsTable.AddCell(new Cell().Add(new Paragraph(SortedTransactions.Sum(prop =>prop.creditAmount).ToString("F2")).SetTextAlignment(TextAlignment.RIGHT)));
                    transactionsTable.AddCell(new Cell(1, 3).Add(new Paragraph("")));
                    transactionsTable.AddCell(new Cell().Add(new Paragraph("Closing Balance:").SetTextAlignment(TextAlignment.RIGHT).SetBold()));
                    transactionsTable.AddCell(new Cell().Add(new Paragraph($"{closingbaldr.ToString("F2")}").SetTextAlignment(TextAlignment.RIGHT)));
                    transactionsTable.AddCell(new Cell().Add(new Paragraph($"{closingbalcr.ToString("F2")}").SetTextAlignment(TextAlignment.RIGHT)));

                    document.Add(transactionsTable);
                } // PDF closed and saved here

                // Now show Save Dialog
                string sourcePath = models.GetPDFPath(CompanyID ?? 1);
                // The source path is requested again with the same company fallback, so it names
                // the file the writer just produced.
                string suggestedFileName = "AccountReport_" + AccountName + ".pdf";

                using (var saveDialog = new SaveFileDialog())
                {
                    saveDialog.Filter = "PDF files (*.pdf)|*.pdf";
                    saveDialog.FileName = suggestedFileName;

                    // If the user cancels, nothing is copied and the generated PDF stays only at
                    // the per-company path.
                    if (saveDialog.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            // Passing true overwrites a file that already exists at the chosen
                            // location. A copy failure, such as a locked target file, is reported
                            // in a message box instead of being thrown.
                            System.IO.File.Copy(sourcePath, saveDialog.FileName, true);
                            MessageBox.Show("PDF downloaded successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Error saving PDF: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Takes the same inputs as the PDF export. A single row counter tracks the next free
        /// worksheet row from top to bottom, so every section is placed relative to the one before
        /// it.
        /// </summary>
        private void GenerateExcelReport(List<Transaction> SortedTransactions, DateOnly startDate, DateOnly endDate, Decimal openingBaldr, Decimal openingBalcr, Decimal deb, Decimal cre, decimal closingbaldr, decimal closingbalcr)
        {
            var data = new models();
            string dbPath = models.GetDBpath();
            using (var connection = new SQLiteConnection("Data Source=" + dbPath))
            {
                connection.Open();
                int selectedAccountId = Convert.ToInt32(cmbAccount.SelectedValue);
                var ownerInfo = data.GetOwnerInformation(CompanyID ?? 1, connection);

                using (var workbook = new XLWorkbook())
                {
                    var worksheet = workbook.Worksheets.Add("Account Report");
                    // ClosedXML rows and columns are 1-based, so the layout starts at cell A1.
                    int row = 1;

                    // === Header section ===
                    if (ownerInfo != null)
                    {
                        // With owner details, rows 1 to 5 hold the header, row 6 stays blank and
                        // the title goes on row 7. The placeholder branch fills rows 1 to 3,
                        // leaves row 4 blank and puts the title on row 5.
                        worksheet.Cell(row, 1).Value = $"M/s {ownerInfo.CompanyName}";
                        worksheet.Cell(row, 1).Style.Font.Bold = true;
                        worksheet.Cell(row, 1).Style.Font.FontSize = 14;
                        row++;

                        worksheet.Cell(row, 1).Value = ownerInfo.Address ?? "";
                        row++;

                        worksheet.Cell(row, 1).Value = $"{ownerInfo.City}, {ownerInfo.State}";
                        row++;

                        worksheet.Cell(row, 1).Value = $"GSTIN: {ownerInfo.GSTno} | Mobile: {ownerInfo.Phoneno}";
                        row++;

                        worksheet.Cell(row, 1).Value = $"Email: {ownerInfo.email}";
                        row += 2; // Extra space before report title
                    }
                    else
                    {
                        worksheet.Cell(row, 1).Value = "Company Name";
                        row++;
                        worksheet.Cell(row, 1).Value = "Address not available";
                        row++;
                        worksheet.Cell(row, 1).Value = "Contact information not available";
                        row += 2;
                    }

                    // === Report title ===
                    worksheet.Cell(row, 1).Value = $"Transaction Report for {AccountName}";
                    // Merging A to F and centring the row places the title over the full width of
                    // the table.
                    worksheet.Range(row, 1, row, 6).Merge();
                    worksheet.Row(row).Style.Font.SetBold().Font.SetFontSize(16).Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    // The fixed widths set for columns 1 to 6 further down replace whatever width
                    // this auto-fit chooses for them.
                    worksheet.Columns().AdjustToContents();
                    row++;
                    worksheet.Cell(row, 1).Value = $"Date Range: {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy}";
                    worksheet.Range(row, 1, row, 6).Merge().Style.Font.SetBold().Font.SetFontSize(12).Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    worksheet.Columns().AdjustToContents();
                    // Skipping two rows leaves one blank row before the column headings. With
                    // owner details, the title is on row 7, the date range on row 8, row 9 is
                    // blank and the headings are on row 10.
                    row += 2;

                    // === Table Data Section ===
                    // Write headers starting from row
                    int headerRow = row;
                    // headerRow keeps the heading row number so the rows can be frozen after the
                    // data has moved the counter on.
                    worksheet.Cell(row, 1).Value = "Date";
                    worksheet.Cell(row, 2).Value = "Voucher Type";
                    worksheet.Cell(row, 3).Value = "Voucher No";
                    worksheet.Cell(row, 4).Value = "Details";
                    worksheet.Cell(row, 5).Value = "Debit";
                    worksheet.Cell(row, 6).Value = "Credit";

                    // Set column widths
                    worksheet.Column(1).Width = 12;
                    worksheet.Column(2).Width = 15;
                    worksheet.Column(3).Width = 12;
                    worksheet.Column(4).Width = 35;
                    worksheet.Column(5).Width = 15;
                    worksheet.Column(6).Width = 15;

                    // Header formatting
                    var headerRange = worksheet.Range(row, 1, row, 6);
                    // Only the six heading cells are bolded, shaded and centred. Data rows get
                    // their own formatting inside the loop.
                    headerRange.Style.Font.Bold = true;
                    headerRange.Style.Fill.BackgroundColor = XLColor.LightGray;
                    headerRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    row++;

                    // Transaction data
                    foreach (var transaction in SortedTransactions)
                    {
                        // The date is written as preformatted text, so it appears as dd/MM/yyyy
                        // whatever date format the cell carries.
                        worksheet.Cell(row, 1).Value = transaction.TransactionDate.ToString("dd/MM/yyyy");
                        worksheet.Cell(row, 1).Style.DateFormat.SetFormat("dd/MM/yyyy");
                        worksheet.Cell(row, 2).Value = transaction.Transaction_type ?? "";
                        worksheet.Cell(row, 3).Value = transaction.Voucherno.ToString() ?? "";
                        worksheet.Cell(row, 4).Value = transaction.Description ?? "";

                        // Handle numeric values
                        decimal debitValue = 0;
                        decimal creditValue = 0;
                        // Each amount falls back to 0 if conversion throws, so one bad value shows
                        // as 0.00 instead of stopping the export. The amounts are stored as
                        // numbers, so Excel can sum and format them.
                        try { debitValue = Convert.ToDecimal(transaction.debitAmount); } catch { debitValue = 0; }
                        try { creditValue = Convert.ToDecimal(transaction.creditAmount); } catch { creditValue = 0; }

                        worksheet.Cell(row, 5).Value = debitValue;
                        worksheet.Cell(row, 6).Value = creditValue;
                        // The format "#,##0.00" shows 1234.5 as 1,234.50, with a thousands
                        // separator that the PDF output does not have.
                        worksheet.Cell(row, 5).Style.NumberFormat.SetFormat("#,##0.00");
                        worksheet.Cell(row, 6).Style.NumberFormat.SetFormat("#,##0.00");

                        // Right align amounts
                        worksheet.Cell(row, 5).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
                        worksheet.Cell(row, 6).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;

                        row++;
                    }
                    // This extra increment leaves a blank row between the last transaction and the
                    // summary rows. With an empty list and headings on row 10, row 11 is blank and
                    // the opening balance goes on row 12.
                    row++;

                    // Opening Balance row
                    worksheet.Cell(row, 4).Value = "Opening Balance:";
                    // The label goes in column D and the amounts go in E and F, under the Debit
                    // and Credit headings.
                    worksheet.Cell(row, 5).Value = Convert.ToDecimal(openingBaldr);
                    worksheet.Cell(row, 6).Value = Convert.ToDecimal(openingBalcr);
                    worksheet.Range(row, 4, row, 6).Style.Font.Bold = true;
                    worksheet.Range(row, 5, row, 6).Style.NumberFormat.SetFormat("#,##0.00");
                    worksheet.Range(row, 5, row, 6).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
                    row++;

                    // Totals row
                    decimal totalDebit = 0;
                    decimal totalCredit = 0;
                    // Unlike the per-row fallback, an exception anywhere in the sum sets that
                    // whole total to 0.
                    try { totalDebit = SortedTransactions.Sum(t => Convert.ToDecimal(t.debitAmount)); } catch { totalDebit = 0; }
                    try { totalCredit = SortedTransactions.Sum(t => Convert.ToDecimal(t.creditAmount)); } catch { totalCredit = 0; }

                    worksheet.Cell(row, 4).Value = "Current Total:";
                    worksheet.Cell(row, 5).Value = totalDebit;
                    worksheet.Cell(row, 6).Value = totalCredit;

                    worksheet.Range(row, 4, row, 6).Style.Font.Bold = true;
                    worksheet.Range(row, 5, row, 6).Style.NumberFormat.SetFormat("#,##0.00");
                    worksheet.Range(row, 5, row, 6).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
                    row++;

                    // Closing Balance row
                    worksheet.Cell(row, 4).Value = "Closing Balance:";
                    worksheet.Cell(row, 5).Value = Convert.ToDecimal(closingbaldr);
                    worksheet.Cell(row, 6).Value = Convert.ToDecimal(closingbalcr);
                    worksheet.Range(row, 4, row, 6).Style.Font.Bold = true;
                    worksheet.Range(row, 5, row, 6).Style.NumberFormat.SetFormat("#,##0.00");
                    worksheet.Range(row, 5, row, 6).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
                    row++;

                    // Freeze headers
                    worksheet.SheetView.FreezeRows(headerRow);

                    // Save Dialog
                    using (var saveDialog = new SaveFileDialog())
                    {
                        saveDialog.Filter = "Excel files (*.xlsx)|*.xlsx";
                        saveDialog.FileName = "AccountReport_" + AccountName + ".xlsx";

                        // The workbook exists only in memory, so cancelling writes nothing to
                        // disk. A save failure is shown in a message box.
                        if (saveDialog.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                workbook.SaveAs(saveDialog.FileName);
                                MessageBox.Show("Excel downloaded successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("Error saving Excel: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose call, not during
            // finalization, and the base control is disposed in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}
