/*
 * Turns a PDF statement into the bytes of an xlsx workbook with one sheet. Each page's area first
 * goes to Tabula's spreadsheet (ruled-line) algorithm. If that finds only empty tables, the basic
 * algorithm is tried instead. All rows of all pages go down the sheet in order from row 1, and a
 * later row equal to row 1 is dropped so a header repeated on every page appears once.
 */
using System.IO;
using ClosedXML.Excel;
using Tabula;
using Tabula.Extractors;
using UglyToad.PdfPig;

namespace Velnerio.gst
{
    // Finds the tables of a PDF bank statement (Tabula over PdfPig) and writes their rows into one Excel sheet,
    // which the statement upload then reads.
    public class PDFTableExtractor
    {
        public byte[] ExtractTableToExcel(string pdfPath)
        {
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add("Statement");
                int excelRow = 1;
                using (var document = PdfDocument.Open(pdfPath, new ParsingOptions { ClipPaths = true }))
                {
                    var extractor = new SpreadsheetExtractionAlgorithm();
                    var fallback = new BasicExtractionAlgorithm();
                    // PdfPig numbers pages from 1.
                    for (int page = 1; page <= document.NumberOfPages; page++)
                    {
                        var area = ObjectExtractor.Extract(document, page);
                        var tables = extractor.Extract(area);
                        // All() is also true for an empty list, so a page where no table is found
                        // falls back too.
                        if (tables.All(t => t.RowCount == 0)) tables = fallback.Extract(area);
                        foreach (var table in tables)
                            foreach (var row in table.Rows)
                            {
                                var cells = row.Select(c => c.GetText().Trim()).ToList();
                                // Row 1's first cells.Count cells are compared with this row. For
                                // example, page 2 starting with "Date, Description, Debit" again
                                // is skipped, and so is any data row whose text equals row 1.
                                if (excelRow > 1 && cells.SequenceEqual(Enumerable.Range(1, cells.Count).Select(i => sheet.Cell(1, i).GetString()))) continue;
                                for (int i = 0; i < cells.Count; i++) sheet.Cell(excelRow, i + 1).Value = cells[i];
                                excelRow++;
                            }
                    }
                }
                using (var stream = new MemoryStream())
                {
                    // The workbook is saved to memory, so nothing is written to disk.
                    workbook.SaveAs(stream);
                    return stream.ToArray();
                }
            }
        }
    }
}
