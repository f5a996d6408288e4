/*
 * Builds the figures and the PDF for the trial balance screen. The two list methods each open a
 * SQLite connection at the path from models.GetDBpath. They join sales or sales returns to the
 * company's accounts, keep rows inside an inclusive date range, and return one net-of-GST amount
 * per account. Generatetrialbalance takes rows already prepared by the caller and writes a company
 * header and a table grouped by account type to the path from models.GetPDFPath. It then offers a
 * save dialog that copies that file elsewhere. Each method opens and disposes its own connection,
 * so there is no required call order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data.SQLite;
using static Velnerio.data.models;
using System.ComponentModel.Design.Serialization;
using iText.Kernel.Pdf;
using iText.IO.Image;
using iText.Layout.Properties;
using iText.Kernel.Colors;
using iText.Layout.Element;
using Microsoft.Win32;
using iText.IO.Font;
using iText.Kernel.Font;
using iText.Layout;
using Paragraph = iText.Layout.Element.Paragraph;
using Table = iText.Layout.Element.Table;
using Text = iText.Layout.Element.Text;
using Image = iText.Layout.Element.Image;
using Color = System.Drawing.Color;
using Velnerio.Properties;
using AccountReportData = Velnerio.data.TrialBalanceItem;
using Velnerio.data;

namespace Velnerio.reports
{
    public partial class TrialBalanceControl : UserControl
    {
        /// <summary>
        /// Returns one CreditorDto per account that has sales dated from StartDate1 through
        /// EndDate2, both ends inclusive. Sales are fetched for CompanyID, or 1 when it is null,
        /// and accounts are fetched for Companyid. The filter then keeps only pairs where both the
        /// sale and the account carry Companyid. Example: two sales on one account with totals 1180
        /// and 590 and GST 180 and 90 give 1770 − 270 = 1500.
        /// </summary>
        public List<CreditorDto> GetsalesList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models objmodel = new models();
            string dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection($"Data Source={dbPath}"))
            {
                conn.Open();
                var data = objmodel.SalesListById(conn, CompanyID ?? 1);
                var data1 = objmodel.FinancialList(conn, Companyid);
                // The join is inner, so a sale whose account_id matches no account row is dropped.
                // An account with no sales in range yields no entry rather than a zero. Grouping
                // on both id and name means one id seen with two different names would produce two
                // entries.
                var result = data.Join(data1,
                           sale => sale.account_id,
                           account => account.account_id,
                           (sale, account) => new { sale, account })
                     .Where(a =>
                        a.sale.sale_date >= StartDate1 &&
                        a.sale.sale_date <= EndDate2 &&
                        a.sale.companyid == Companyid &&
                        a.account.companyid == Companyid
                    )
                     .GroupBy(a => new { a.account.account_id, a.account.account_name }, a => a.sale) // Group by account
                     .Select(grouped => new CreditorDto
                     {
                         AccountId = grouped.Key.account_id,
                         AccountName = grouped.Key.account_name,
                         OutstandingAmount = grouped.Sum(s => s.total_amount) - grouped.Sum(p => p.gst_amount)
                     })
                     .ToList();

                // An empty list is returned when nothing matches; the connection is disposed on
                // leaving the using block.
                return result;
            }

        }
        /// <summary>
        /// Mirrors GetsalesList for sales returns, with the same join, date filter and company
        /// checks. Here dates come from Date and the gross figure from amount, so each entry is the
        /// account's return amount minus its GST. An empty list means no returns fell in the range.
        /// </summary>
        public List<CreditorDto> GetsalesreturnList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models objmodel = new models();
            string dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection($"Data Source={dbPath}"))
            {
                conn.Open();
                // The return list is fetched with CompanyID, falling back to 1, rather than with
                // the Companyid argument; the later companyid filter decides which rows survive.
                var saleReturn = CompanyID ?? 1;
                var data = objmodel.SalesReturnListById(saleReturn, conn);
                var data1 = objmodel.FinancialList(conn, Companyid);
                var result = data.Join(data1,
                           sale => sale.account_id,
                           account => account.account_id,
                           (sale, account) => new { sale, account })
                     .Where(a =>
                        a.sale.Date >= StartDate1 &&
                        a.sale.Date <= EndDate2 &&
                        a.sale.companyid == Companyid &&
                        a.account.companyid == Companyid
                    )
                     .GroupBy(a => new { a.account.account_id, a.account.account_name }, a => a.sale) // Group by account
                     .Select(grouped => new CreditorDto
                     {
                         AccountId = grouped.Key.account_id,
                         AccountName = grouped.Key.account_name,
                         OutstandingAmount = grouped.Sum(s => s.amount) - grouped.Sum(p => p.gst_amount)
                     })
                     .ToList();
                return result;
            }

        }
        /// <summary>
        /// Renders trialBalanceData as a PDF and lets the user save a copy. The date arguments
        /// appear only in the title; rows are not filtered by them. The PDF is first written to the
        /// company's fixed path and must be complete before it is copied, which is why the save
        /// dialog comes after the document is closed.
        /// </summary>
        public void Generatetrialbalance(DateOnly startDate, DateOnly endDate, List<AccountReportData> trialBalanceData)
        {
            models objmodel = new models();
            string dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection($"Data Source={dbPath}"))
            {
                conn.Open();
                // companydetails decides the header: with owner information the logo-and-details
                // table is drawn, otherwise three centred placeholder lines.
                ownerinformation companydetails = objmodel.GetOwnerInformation(CompanyID ?? 1, conn);
                // The three usings nest so the Document is disposed first, then the PdfDocument,
                // then the writer; the file at this path is overwritten on each run.
                using (var writer = new PdfWriter(models.GetPDFPath(CompanyID ?? 1)))
                using (var pdf = new PdfDocument(writer))
                using (var document = new Document(pdf))
                {
                    // These are standard built-in PDF fonts, so no font files are needed on disk;
                    // each is used for a different part of the header.
                    PdfFont fontHeader = PdfFontFactory.CreateFont(iText.IO.Font.Constants.StandardFonts.TIMES_ROMAN);
                    PdfFont fontCompanyName = PdfFontFactory.CreateFont(iText.IO.Font.Constants.StandardFonts.COURIER);
                    PdfFont fontAddress = PdfFontFactory.CreateFont(iText.IO.Font.Constants.StandardFonts.HELVETICA_BOLD);
                    PdfFont fontContact = PdfFontFactory.CreateFont(iText.IO.Font.Constants.StandardFonts.HELVETICA);
                    if (companydetails != null)
                    {
                        // Adding a table with logo and text side by side
                        var headerTable = new Table(UnitValue.CreatePercentArray(new float[] { 20, 80 })).UseAllAvailableWidth();
                        // Add logo
                        string LogoPath = models.GetLogoPath(CompanyID ?? 1); // Get the logo image
                        // When the logo file is missing, a "No Logo" text cell takes its place, so
                        // the header table still has two cells and the details still land in the
                        // right column.
                        if (System.IO.File.Exists(LogoPath))
                        {
                            var logo = new Image(ImageDataFactory.Create(LogoPath));
                            // Scale logo to fit within a 100x100 box
                            float imgWidth = logo.GetImageWidth();
                            float imgHeight = logo.GetImageHeight();
                            float maxWidth = 100f, maxHeight = 100f;
                            // Taking the smaller ratio keeps the aspect ratio and fits the whole
                            // image inside 100x100. A 400x200 logo gives min(0.25, 0.5) = 0.25, so
                            // it becomes 100x50. A 50x40 logo gives min(2, 2.5) = 2, so it is
                            // enlarged to 100x80.
                            float scale = Math.Min(maxWidth / imgWidth, maxHeight / imgHeight);
                            logo.Scale(scale, scale);
                            logo.SetHorizontalAlignment(iText.Layout.Properties.HorizontalAlignment.LEFT);
                            headerTable.AddCell(new Cell()
                                .Add(logo)
                                .SetBorder(iText.Layout.Borders.Border.NO_BORDER)
                                .SetVerticalAlignment(iText.Layout.Properties.VerticalAlignment.MIDDLE));
                        }
                        else
                        {
                            headerTable.AddCell(new Cell()
                                .Add(new Paragraph("No Logo").SetFontSize(12).SetFont(fontAddress))
                                .SetBorder(iText.Layout.Borders.Border.NO_BORDER)
                                .SetVerticalAlignment(iText.Layout.Properties.VerticalAlignment.MIDDLE));
                        }
                        // Add text information
                        var detailsParagraph = new Paragraph()
                            .Add(new Text("Account Report\n").SetFont(fontAddress).SetFontSize(14))
                            .Add(new Text("M/s " + companydetails.CompanyName + "\n").SetFont(fontAddress).SetFontSize(12))
                            .Add(new Text(companydetails.Address + "\n").SetFont(fontContact).SetFontSize(10))
                            .Add(new Text(companydetails.City + "," + companydetails.State + "\n").SetFontSize(10))
                            .Add(new Text($"GSTIN: {companydetails.GSTno} | Mobile: {companydetails.Phoneno}\n").SetFont(fontContact).SetFontSize(10))
                            .Add(new Text("Email: " + companydetails.email + "\n").SetFont(fontContact).SetFontSize(10))
                            .Add(new Text(companydetails.Work))
                            .SetFont(fontContact).SetFontSize(14)
                            .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT);
                        // Add the text to the right cell
                        headerTable.AddCell(new Cell()
                            .Add(detailsParagraph)
                            .SetBorder(iText.Layout.Borders.Border.NO_BORDER)
                            .SetVerticalAlignment(iText.Layout.Properties.VerticalAlignment.MIDDLE));
                        // The header table spans the page width, split 20% for the logo and 80%
                        // for the details.
                        document.Add(headerTable);
                    }
                    else
                    {
                        // Placeholder text used when no owner record is found, so the report still
                        // has a header block.
                        Paragraph companyNamePara = new Paragraph("Company Name")
                           .SetTextAlignment(TextAlignment.CENTER)
                           .SetFont(fontCompanyName)
                           .SetFontSize(16)
                           .SetFontColor(new DeviceRgb(0, 102, 204)) // Blue color for company name
                           .SetBold()
                           .SetMarginBottom(4f);
                        document.Add(companyNamePara);

                        // Company address paragraph
                        Paragraph addressPara = new Paragraph("Address not available")
                            .SetTextAlignment(TextAlignment.CENTER)
                            .SetFont(fontCompanyName)
                            .SetFontSize(10)
                            .SetFontColor(new DeviceRgb(105, 105, 105)) // Gray color for address text
                            .SetMarginBottom(2f);
                        document.Add(addressPara);

                        // Company contact paragraph
                        Paragraph contactPara = new Paragraph("Contact information not available")
                            .SetTextAlignment(TextAlignment.CENTER)
                            .SetFont(fontCompanyName)
                            .SetFontSize(10)
                            .SetFontColor(new DeviceRgb(105, 105, 105)) // Same gray color for contact text
                            .SetMarginBottom(10f);
                        document.Add(contactPara);
                    }

                    // Report Title
                    document.Add(new Paragraph($"TrialBalance as of {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy}")
                        .SetFontSize(16)
                        .SetBold()
                        .SetTextAlignment(TextAlignment.CENTER)
                        .SetMarginBottom(10));

                    // Table
                    var table = new Table(UnitValue.CreatePercentArray(new float[] { 20, 40, 20, 20 })).UseAllAvailableWidth();

                    // Table Headers
                    table.AddHeaderCell(new Cell().Add(new Paragraph("Account Type")).SetBackgroundColor(ColorConstants.GRAY).SetBold());
                    // iText repeats header cells at the top of each page when the table breaks
                    // across pages. The amount columns are right-aligned to match the body cells.
                    table.AddHeaderCell(new Cell().Add(new Paragraph("Account Name")).SetBackgroundColor(ColorConstants.GRAY).SetBold());
                    table.AddHeaderCell(new Cell().Add(new Paragraph("Debit (₹)")).SetBackgroundColor(ColorConstants.GRAY).SetBold().SetTextAlignment(TextAlignment.RIGHT));
                    table.AddHeaderCell(new Cell().Add(new Paragraph("Credit (₹)")).SetBackgroundColor(ColorConstants.GRAY).SetBold().SetTextAlignment(TextAlignment.RIGHT));

                    // Table Rows
                    var groupedData = trialBalanceData.GroupBy(x => x.AccountType);
                    // GroupBy keeps account types in the order they first appear in
                    // trialBalanceData, and keeps rows within a type in input order. The caller's
                    // ordering therefore controls the layout.
                    foreach (var group in groupedData)
                    {
                        bool isFirst = true;
                        foreach (var row in group)
                        {
                            // Rows after the first in a group get an empty type cell, so the table
                            // still receives four cells per row; skipping the cell would shift
                            // every later cell one column left.
                            table.AddCell(new Cell().Add(new Paragraph(isFirst ? group.Key : ""))); // Add Account Type only once
                            isFirst = false;
                            table.AddCell(new Cell().Add(new Paragraph(row.AccountName)));
                            // Only positive amounts are printed, so a zero or negative debit
                            // leaves the cell blank, while the subtotals below still add the raw
                            // values. Under en-US culture, 1234.5 prints as 1,234.50.
                            table.AddCell(new Cell().Add(new Paragraph(row.Debit > 0 ? row.Debit.ToString("N2") : ""))
                                .SetTextAlignment(TextAlignment.RIGHT)); // Right alignment for Debit
                            // Same rule as the debit column: a credit of zero or less shows as an
                            // empty right-aligned cell.
                            table.AddCell(new Cell().Add(new Paragraph(row.Credit > 0 ? row.Credit.ToString("N2") : ""))
                                .SetTextAlignment(TextAlignment.RIGHT)); // Right alignment for Credit

                        }
                        // The subtotal label spans the first two columns, so together with the
                        // debit and credit sums the row fills exactly four columns.
                        table.AddCell(new Cell(1, 2).Add(new Paragraph($"Subtotal ({group.Key})")).SetBold().SetBackgroundColor(ColorConstants.LIGHT_GRAY).SetTextAlignment(TextAlignment.RIGHT));
                        table.AddCell(new Cell().Add(new Paragraph(group.Sum(x => x.Debit).ToString("N2"))).SetTextAlignment(TextAlignment.RIGHT).SetBold().SetBackgroundColor(ColorConstants.LIGHT_GRAY));
                        table.AddCell(new Cell().Add(new Paragraph(group.Sum(x => x.Credit).ToString("N2"))).SetTextAlignment(TextAlignment.RIGHT).SetBold().SetBackgroundColor(ColorConstants.LIGHT_GRAY));

                    }

                    // The grand totals add every input row, so they equal the sum of the
                    // subtotals. With an empty list no groups are emitted, and both totals show
                    // 0.00.
                    table.AddCell(new Cell(1, 2).Add(new Paragraph("Grand Total")).SetBold().SetBackgroundColor(ColorConstants.GRAY).SetTextAlignment(TextAlignment.RIGHT));
                    table.AddCell(new Cell().Add(new Paragraph(trialBalanceData.Sum(x => x.Debit).ToString("N2"))).SetTextAlignment(TextAlignment.RIGHT).SetBold().SetBackgroundColor(ColorConstants.GRAY));
                    table.AddCell(new Cell().Add(new Paragraph(trialBalanceData.Sum(x => x.Credit).ToString("N2"))).SetTextAlignment(TextAlignment.RIGHT).SetBold().SetBackgroundColor(ColorConstants.GRAY));
                    // After the table is added, the document is closed, which finishes writing the
                    // file so the copy below reads a complete PDF.
                    document.Add(table);
                    // Save file and show SaveFileDialog
                    document.Close();

                    // The same path the writer used, recomputed here as the copy source.
                    string pdfPath = models.GetPDFPath(CompanyID ?? 1);
                    // Suggested name only; the user can change it in the dialog.
                    string defaultFileName = "TrialBalance.pdf";

                    using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                    {
                        saveFileDialog.Filter = "PDF files (*.pdf)|*.pdf";
                        saveFileDialog.FileName = defaultFileName;

                        // Cancelling the dialog leaves the generated file only at the internal
                        // path and shows no message.
                        if (saveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                // Overwrite is true, so an existing file with the chosen name is
                                // replaced. Failures such as a locked target are reported in a
                                // message box rather than thrown to the caller.
                                System.IO.File.Copy(pdfPath, saveFileDialog.FileName, true);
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
        }
    }
}
