/*
 * Renders a grid's visible columns and rows into a PDF at the company's fixed PDF path. The PDF is
 * headed by the company name, title and period and can end with a total line. It is then copied to
 * wherever the user picks.
 */
using System.IO;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using Velnerio.data;
using Velnerio.Services;

namespace Velnerio.reports
{
    // Print of the reports that show a plain grid (TDS, stock movement): the rows shown and the total as a PDF,
    // written where the other reports write theirs, then saved where the user chooses.
    public static class GridReportPdf
    {
        public static void Print(int companyId, string title, DateOnly start, DateOnly end, DataGridView grid, string total, string fileName)
        {
            string pdfPath = models.GetPDFPath(companyId);
            // Visible columns in their on-screen order; cells are then read by each column's
            // Index, which can differ from DisplayIndex once columns have been moved.
            var columns = grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
            using (var conn = DbHelper.GetConnection())
            using (var writer = new PdfWriter(pdfPath))
            using (var pdf = new PdfDocument(writer))
            using (var document = new Document(pdf))
            {
                // With no owner record the heading is just M/s followed by nothing.
                document.Add(new Paragraph("M/s " + new models().GetOwnerInformation(companyId, conn)?.CompanyName).SetBold().SetFontSize(12));
                document.Add(new Paragraph(title).SetBold().SetFontSize(16).SetTextAlignment(TextAlignment.CENTER));
                document.Add(new Paragraph($"{start:dd/MM/yyyy} to {end:dd/MM/yyyy}").SetFontSize(12));
                var table = new Table(columns.Count).UseAllAvailableWidth();
                foreach (var column in columns)
                    table.AddHeaderCell(new Paragraph(column.HeaderText).SetBold().SetFontSize(10));
                foreach (DataGridViewRow row in grid.Rows)
                    foreach (var column in columns)
                        table.AddCell(row.Cells[column.Index].FormattedValue?.ToString() ?? "");
                document.Add(table);
                if (total != null) document.Add(new Paragraph(total).SetBold().SetFontSize(12));
            }
            // The dialog opens only after the using block above has disposed the document, which
            // finishes the file before it is copied. Cancelling leaves the file at the company
            // path, and a later print overwrites it.
            using (var saveFileDialog = new SaveFileDialog { Filter = "PDF files (*.pdf)|*.pdf", FileName = fileName })
            {
                if (saveFileDialog.ShowDialog() != DialogResult.OK) return;
                File.Copy(pdfPath, saveFileDialog.FileName, true);
                MessageBox.Show("PDF downloaded successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
