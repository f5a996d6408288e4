/*
 * Builds an Excel trial balance from a list of TrialBalanceItem rows and lets the user save it as
 * an .xlsx file. It opens a SQLite connection to read the owner record for the company header. It
 * then writes a title, column headers, one block per account type with a subtotal row, and a grand
 * total row into a single ClosedXML worksheet. A running row counter moves down the sheet as each
 * section is written, so the order of the sections sets the layout. Save failures are shown in a
 * message box rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using iText.Kernel.Colors;
using iText.IO.Image;
using iText.Kernel.Geom;
using Velnerio.data;
using System.Data.SQLite;
using iText.Kernel.Font;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data.SQLite;

namespace Velnerio.reports
{
    public partial class TrialBalanceControl : UserControl
    {



        public void GenerateTrialBalanceExcel(DateOnly startDate, DateOnly endDate, List<TrialBalanceItem> trialBalanceData)
        {
            models dblogic = new models();
            string dbpath = models.GetDBpath();

            // The connection stays open until the save dialog closes, because the workbook and the
            // dialog are nested inside this using block. Here it serves only the owner lookup.
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbpath))
            {
                conn.Open();
                // A null CompanyID falls back to company 1.
                var owner = dblogic.GetOwnerInformation(CompanyID ?? 1, conn);

                using (var workbook = new ClosedXML.Excel.XLWorkbook())
                {
                    var worksheet = workbook.Worksheets.Add("Trial Balance");

                    // Company Header
                    int row = 1;
                    // Without an owner record the header block is skipped and the title lands on
                    // row 1.
                    if (owner != null)
                    {
                        // row++ returns the current row and then advances it, so the next line
                        // styles row - 1, the company name cell just written. Starting at row 1,
                        // the name goes to row 1, address to 2, contact to 3 and email to 4. Row 5
                        // is left blank, which puts the title on row 6.
                        worksheet.Cell(row++, 1).Value = "M/s " + owner.CompanyName;
                        worksheet.Cell(row - 1, 1).Style.Font.SetBold().Font.SetFontSize(14);
                        worksheet.Cell(row++, 1).Value = $"{owner.Address}, {owner.City}, {owner.State}";
                        worksheet.Cell(row++, 1).Value = $"GSTIN: {owner.GSTno} | Mobile: {owner.Phoneno}";
                        worksheet.Cell(row++, 1).Value = $"Email: {owner.email}";
                        row++;
                    }

                    // Title
                    worksheet.Cell(row, 1).Value = $"Trial Balance ({startDate:dd/MM/yyyy} - {endDate:dd/MM/yyyy})";
                    worksheet.Range(row, 1, row, 3).Merge().Style.Font.SetBold().Font.SetFontSize(16).Alignment.SetHorizontal(ClosedXML.Excel.XLAlignmentHorizontalValues.Center);
                    // Skipping two rows leaves one blank row between the title and the column
                    // headers.
                    row += 2;

                    // Headers
                    worksheet.Cell(row, 1).Value = "Account Type";
                    worksheet.Cell(row, 2).Value = "Account Name";
                    worksheet.Cell(row, 3).Value = "Debit (₹)";
                    worksheet.Cell(row, 4).Value = "Credit (₹)";
                    worksheet.Cell(row, 5).Value = "Subtotal (₹)";
                    worksheet.Row(row).Style.Font.Bold = true;
                    worksheet.Row(row).Style.Fill.BackgroundColor = ClosedXML.Excel.XLColor.LightGray;
                    row++;

                    // GroupBy keeps groups in the order each account type first appears, and keeps
                    // items within a group in input order.
                    var groupedItems = trialBalanceData.GroupBy(x => x.AccountType);
                    foreach (var group in groupedItems)
                    {
                        bool firstRow = true;
                        foreach (var item in group)
                        {
                            // The account type label is shown only on the first row of its group.
                            worksheet.Cell(row, 1).Value = firstRow ? group.Key : "";
                            firstRow = false;
                            worksheet.Cell(row, 2).Value = item.AccountName;
                            // Negative amounts are written as 0, so a Debit of -50 appears as 0
                            // while a Debit of 120 stays 120.
                            worksheet.Cell(row, 3).Value = item.Debit > 0 ? item.Debit : 0;
                            worksheet.Cell(row, 4).Value = item.Credit > 0 ? item.Credit : 0;
                            row++;
                        }

                        worksheet.Cell(row, 1).Value = $"Subtotal ({group.Key})";
                        worksheet.Range(row, 1, row, 2).Merge().Style.Font.Bold = true;
                        // Sums Debit and Credit over every item in the group and formats each with
                        // two decimals, for example Dr: 1,200.00 | Cr: 0.00. The result is written
                        // as text in column 5.
                        worksheet.Cell(row, 5).Value = $"Dr: {group.Sum(x => x.Debit):N2} | Cr: {group.Sum(x => x.Credit):N2}";
                        worksheet.Row(row).Style.Fill.BackgroundColor = ClosedXML.Excel.XLColor.LightGray;
                        row++;
                    }

                    // Grand Total
                    worksheet.Cell(row, 1).Value = "Grand Total";
                    worksheet.Range(row, 1, row, 2).Merge().Style.Font.Bold = true;
                    // With an empty list there are no group blocks, and this row reads Dr: 0.00 |
                    // Cr: 0.00.
                    worksheet.Cell(row, 5).Value = $"Dr: {trialBalanceData.Sum(x => x.Debit):N2} | Cr: {trialBalanceData.Sum(x => x.Credit):N2}";
                    worksheet.Row(row).Style.Fill.BackgroundColor = ClosedXML.Excel.XLColor.Gray;

                    // Adjust column widths
                    worksheet.Columns().AdjustToContents();

                    // Save file
                    using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                    {
                        saveFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx";
                        saveFileDialog.FileName = "TrialBalance.xlsx";
                        // Cancelling the dialog discards the workbook without any message.
                        if (saveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                workbook.SaveAs(saveFileDialog.FileName);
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

    }

















}
