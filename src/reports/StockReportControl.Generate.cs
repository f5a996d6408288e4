/*
 * Turns stock movement records into report output: a DataTable built from the model list, and a
 * landscape A4 PDF with a company header, a twelve-column movement table and a net totals row.
 * GenerateStockReport reads the owner details from the SQLite database and writes the PDF to the
 * company's PDF path. It closes the PDF first and only then offers a save dialog that copies the
 * finished file elsewhere. GetStockToday looks up a product's stock through the same database
 * helper class. Every lookup keyed by CompanyID falls back to company 1 when it is null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace Velnerio.reports
{
    public partial class StockReportControl : UserControl
    {
        /// <summary>
        /// Copies each model into a row of a new twelve-column table, keeping the list's order.
        /// Rows.Add is positional, so the argument order below must stay matched to the column
        /// order declared here. An empty list yields a table with columns but no rows.
        /// </summary>
        private DataTable ConvertToDataTable(List<StockMovementReportModel> sortedTxs)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Date", typeof(DateTime));
            dataTable.Columns.Add("Particulars", typeof(string));
            dataTable.Columns.Add("ProductName", typeof(string));
            dataTable.Columns.Add("PurchaseInward", typeof(decimal));
            dataTable.Columns.Add("PurchaseQty", typeof(decimal));
            dataTable.Columns.Add("PurchaseCostprice", typeof(decimal));
            dataTable.Columns.Add("SalesOutward", typeof(decimal));
            dataTable.Columns.Add("SalesQty", typeof(decimal));
            dataTable.Columns.Add("SalesCostprice", typeof(decimal));
            dataTable.Columns.Add("AvailableStock", typeof(decimal));
            dataTable.Columns.Add("StockQty", typeof(decimal));
            dataTable.Columns.Add("StockCostprice", typeof(decimal));

            foreach (var tx in sortedTxs)
            {
                dataTable.Rows.Add(
                    tx.Date,
                    tx.Particulars,
                    tx.ProductName,
                    tx.PurchaseInward,
                    tx.PurchaseQty,
                    tx.PurchaseCostprice,
                    tx.SalesOutward,
                    tx.SalesQty,
                    tx.SalesCostprice,
                    tx.AvailableStock,
                    tx.StockQty,
                    tx.StockCostprice
                );
            }

            return dataTable;
        }

        /// <summary>
        /// Returns the stock value of the product with the given id for the current company, read
        /// through getProductById on a newly opened connection. The date must be in exact
        /// dd/MM/yyyy form, with literal slashes under the invariant culture, or ParseExact throws
        /// FormatException before any lookup.
        /// </summary>
        private decimal GetStockToday(String date, int productId)
        {
            models db = new models();
            var dbPath = models.GetDBpath();

            // The using declaration keeps the connection open until the method returns and
            // disposes it even when parsing or the lookup throws.
            using var connection = new SQLiteConnection($"Data Source={dbPath}");
            connection.Open();
            int comID = CompanyID ?? 1;
            int YrID = YearID ?? 2;

            DateOnly fromDate = DateOnly.FromDateTime(DateTime.ParseExact(date, "dd/MM/yyyy", CultureInfo.InvariantCulture));
            DateOnly toDate = DateOnly.FromDateTime(DateTime.Now);
            return db.getProductById(productId, connection,comID).stock;
        }

        /// <summary>
        /// Builds the PDF at the company's PDF path, then lets the user copy it elsewhere.
        /// StockReport may be null or empty, in which case a notice replaces the table. Exceptions
        /// while writing the PDF are not caught here and reach the caller; only the copy step
        /// reports errors in a message box.
        /// </summary>
        private void GenerateStockReport(
            List<StockMovementReportModel> StockReport,
            DateOnly startDate,
            DateOnly endDate
            )
        {
            models db = new models();
            var dbPath = models.GetDBpath();

            using var connection = new SQLiteConnection($"Data Source={dbPath}");
            connection.Open();
            // OwnerData decides the header: company details and logo when a record is found,
            // placeholder text when it is null.
            var OwnerData = db.GetOwnerInformation(CompanyID ?? 1, connection);
            string pdfPath = models.GetPDFPath(CompanyID ?? 1);

            // The writer, PdfDocument and Document are all disposed when this block ends, so the
            // file is complete and released before the copy below reads it.
            using (var writer = new PdfWriter(pdfPath))
            {
                using var pdf = new PdfDocument(writer);
                using Document document = new Document(pdf, PageSize.A4.Rotate());
                // Set standard English font
                pdf.SetDefaultPageSize(PageSize.A4.Rotate());
                PdfFont standardFont = PdfFontFactory.CreateFont("Times-Roman");
                PdfFont monospaceFont = PdfFontFactory.CreateFont("Courier");
                PdfFont boldFont = PdfFontFactory.CreateFont("Helvetica-Bold");
                PdfFont regularFont = PdfFontFactory.CreateFont("Helvetica");


                if (OwnerData != null)
                {
                    // Two-column borderless header row: 20 percent of the width for the logo cell,
                    // 80 percent for the company text.
                    Table mainTable = new Table(UnitValue.CreatePercentArray(new float[] { 20f, 80f })).UseAllAvailableWidth();

                    string logoPath = models.GetLogoPath(CompanyID ?? 1);
                    if (File.Exists(logoPath))
                    {
                        var logo = new iText.Layout.Element.Image(iText.IO.Image.ImageDataFactory.Create(logoPath));
                        float originalWidth = logo.GetImageWidth();
                        float originalHeight = logo.GetImageHeight();
                        float maxWidth = 100f;
                        float maxHeight = 100f;
                        // Uniform scale that fits the logo inside a 100 by 100 box and keeps its
                        // aspect ratio: a 400x200 image gives min(0.25, 0.5) = 0.25 and is drawn
                        // at 100x50. Smaller images are enlarged the same way, so a 50x50 logo
                        // gets a factor of 2.
                        float scaleFactor = Math.Min(maxWidth / originalWidth, maxHeight / originalHeight);
                        logo.Scale(scaleFactor, scaleFactor);
                        logo.SetHorizontalAlignment(iText.Layout.Properties.HorizontalAlignment.LEFT);
                        mainTable.AddCell(new iText.Layout.Element.Cell().Add(logo).SetBorder(Border.NO_BORDER)
                            .SetVerticalAlignment(VerticalAlignment.MIDDLE));
                    }
                    else
                    {
                        // Keeps the header at two cells when no logo file exists, so the company
                        // text still lands in the wider column.
                        mainTable.AddCell(new iText.Layout.Element.Cell().Add(new Paragraph("No Logo").SetFontSize(12).SetFont(boldFont)).SetBorder(Border.NO_BORDER)
                        .SetVerticalAlignment(VerticalAlignment.MIDDLE));
                    }

                    // The trailing SetFont and SetFontSize apply to the whole paragraph, not to
                    // one Text. They give the Work line the regular font at 14 point, and they
                    // give the City/State line the regular font while its own size 10 still wins.
                    // Each earlier Text ends with a newline so the fields stack.
                    var headerText = new Paragraph()
                         .Add(new Text("Account Report\n").SetFont(boldFont).SetFontSize(14))
                         .Add(new Text("M/s " + OwnerData.CompanyName + "\n").SetFont(boldFont).SetFontSize(12))
                         .Add(new Text(OwnerData.Address + "\n").SetFont(regularFont).SetFontSize(10))
                         .Add(new Text(OwnerData.City + "," + OwnerData.State + "\n").SetFontSize(10))
                         .Add(new Text($"GSTIN: {OwnerData.GSTno} | Mobile: {OwnerData.Phoneno}\n").SetFont(regularFont).SetFontSize(10))
                        .Add(new Text("Email: " + OwnerData.email + "\n").SetFont(regularFont).SetFontSize(10))
                        .Add(new Text(OwnerData.Work)).SetFont(regularFont).SetFontSize(14)
                         .SetTextAlignment(TextAlignment.LEFT);

                    mainTable.AddCell(new iText.Layout.Element.Cell().Add(headerText).SetBorder(Border.NO_BORDER)
                        .SetVerticalAlignment(VerticalAlignment.MIDDLE));

                    document.Add(mainTable);


                }
                else
                {

                    // Placeholder header when no owner record is found: three centered Courier
                    // paragraphs, with the name in blue and bold and the other two in gray.
                    var companyNamePara = new Paragraph("Company Name")
                        .SetTextAlignment(TextAlignment.CENTER)
                             .SetFont(monospaceFont)
                .SetFontSize(16)
                .SetFontColor(new DeviceRgb(0, 102, 204)) // Blue color
                .SetBold()
                .SetMarginBottom(4);
                    document.Add(companyNamePara);

                    var addressPara = new Paragraph("Address not available")
               .SetTextAlignment(TextAlignment.CENTER)
               .SetFont(monospaceFont)
               .SetFontSize(10)
               .SetFontColor(new DeviceRgb(105, 105, 105)) // Gray color
               .SetMarginBottom(2);
                    document.Add(addressPara);

                    var contactPara = new Paragraph("Contact information not available")
                        .SetTextAlignment(TextAlignment.CENTER)
                        .SetFont(monospaceFont)
                        .SetFontSize(10)
                        .SetFontColor(new DeviceRgb(105, 105, 105)) // Gray color
                        .SetMarginBottom(10);
                    document.Add(contactPara);
                }

                // In a .NET custom format the slash stands for the current culture's date
                // separator, so the printed dates follow the machine's culture.
                document.Add(new Paragraph($"Stock Report as of {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy}")
                    .SetFontSize(16)
                    .SetBold()
                    .SetTextAlignment(TextAlignment.CENTER)
                    .SetMarginBottom(10));
                if (StockReport != null && StockReport.Count > 0)
                {

                    // Twelve relative widths, one per header below. Each data row adds exactly
                    // twelve cells, so the rows never shift across columns.
                    var table = new Table(new float[] { 1.5f, 2, 2, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f })
                        .UseAllAvailableWidth();
                    // Add headers
                    string[] headers = { "Date", "Particulars", "Product Name", "Purchase Inwards", "Purchase Qty", "Purchase Price", "Sales Outwards", "Sales Qty", "Sales Price", "Available Stock", "Stock Qty", "Stock Price" };
                    foreach (var header in headers)
                    {
                        // Header cells repeat at the top of each page when the table breaks across
                        // pages.
                        table.AddHeaderCell(new Paragraph(header).SetBold().SetFontSize(10));
                    }

                    // Add existing transactions
                    foreach (var entry in StockReport)
                    {
                        // Date is passed to a Paragraph unformatted. Money columns use F2, two
                        // decimals, so 12.5 becomes 12.50. The purchase and sales quantity columns
                        // use the default ToString.
                        table.AddCell(new Paragraph(entry.Date));
                        table.AddCell(entry.Particulars);
                        table.AddCell(entry.ProductName);
                        table.AddCell(entry.PurchaseInward.ToString("F2"));
                        table.AddCell(entry.PurchaseQty.ToString());
                        table.AddCell(entry.PurchaseCostprice.ToString("F2"));
                        table.AddCell(entry.SalesOutward.ToString("F2"));
                        table.AddCell(entry.SalesQty.ToString());
                        table.AddCell(entry.SalesCostprice.ToString("F2"));
                        table.AddCell(entry.AvailableStock.ToString("F2"));
                        table.AddCell(entry.StockQty.ToString("F2"));
                        table.AddCell(entry.StockCostprice.ToString("F2"));
                    }


                    // Totals are net of returns and are picked by exact, case-sensitive match on
                    // Particulars; rows with any other text count toward none of them.
                    decimal PurchaseRP = StockReport.Where(p => p.Particulars == "Purchase Return").Sum(p => p.PurchaseInward);
                    decimal PurchaseQRP = StockReport.Where(p => p.Particulars == "Purchase Return").Sum(p => p.PurchaseQty);
                    decimal SalesRP = StockReport.Where(p => p.Particulars == "Sales Return").Sum(p => p.SalesOutward);
                    decimal SalesQRP = StockReport.Where(p => p.Particulars == "Sales Return").Sum(p => p.SalesQty);
                    decimal PurchaseP = StockReport.Where(p => p.Particulars == "Purchase").Sum(p => p.PurchaseInward);
                    decimal PurchaseQ = StockReport.Where(p => p.Particulars == "Purchase").Sum(p => p.PurchaseQty);
                    decimal SalesP = StockReport.Where(p => p.Particulars == "Sales").Sum(p => p.SalesOutward);
                    decimal SalesQ = StockReport.Where(p => p.Particulars == "Sales").Sum(p => p.SalesQty);


                    // Net figure: for example, purchases of 1000 with purchase returns of 200 give
                    // PP = 800, and RG and RQ net out sales returns the same way.
                    decimal PP = PurchaseP - PurchaseRP;
                    decimal PQ = PurchaseQ - PurchaseQRP;
                    decimal RG = SalesP - SalesRP;
                    decimal RQ = SalesQ - SalesQRP;



                    // The totals row also fills twelve columns: a 3-column label, PP and PQ under
                    // Purchase Inwards and Purchase Qty, and a label in Purchase Price. RG and RQ
                    // go under the sales columns and an empty 2-column cell covers Sales Price and
                    // Available Stock. A label sits in Stock Qty and ClosingStockss in Stock
                    // Price.
                    table.AddCell(new Cell(1, 3).Add(new Paragraph("Total").SetBold()));
                    table.AddCell(new Paragraph(PP.ToString("F2")));
                    table.AddCell(new Paragraph(PQ.ToString()));
                    table.AddCell(new Paragraph("Total").SetBold());
                    table.AddCell(new Paragraph(RG.ToString("F2")));
                    table.AddCell(new Paragraph(RQ.ToString()));
                    table.AddCell(new Cell(1, 2));
                    table.AddCell(new Paragraph("Total").SetBold());
                    table.AddCell(new Paragraph(ClosingStockss));


                    document.Add(table);
                }
                else
                {
                    // Shown instead of the table, after the header and title, when StockReport is
                    // null or has no entries.
                    document.Add(new Paragraph("No stock movement data found for the selected dates.")
                        .SetFontSize(12)
                        .SetItalic());
                }
                // Closing the document writes out the PDF and closes the underlying PdfDocument
                // and writer, so nothing can be added after this.
                document.Close();
            }
            // Save PDF using SaveFileDialog
            var sourcePath = models.GetPDFPath(CompanyID ?? 1);
            string defaultFileName = $"StockReport.pdf";
            // The dialog only copies: cancelling leaves the generated PDF at its company path
            // untouched.
            using (var saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = "PDF files (*.pdf)|*.pdf";
                saveFileDialog.FileName = defaultFileName;

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The copy overwrites any existing file at the chosen name. Any failure, such
                    // as a locked target, is shown as a message instead of being thrown.
                    try
                    {
                        // Copy PDF to selected location
                        File.Copy(sourcePath, saveFileDialog.FileName, true);
                        MessageBox.Show("PDF downloaded successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error saving PDF: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Designer disposal pattern: components is disposed only on an explicit Dispose call, not
        /// from a finalizer, and the base control is cleaned up afterwards in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose later releases; AutoScaleMode.Font scales the control
        /// with the system font size.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

    }
}
