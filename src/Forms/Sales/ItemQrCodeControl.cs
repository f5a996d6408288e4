/*
 * Builds a QR label tool for one product, whose HSN code and service name, joined by a pipe,
 * become the code's content and preview. The constructor must run InitializeUI before LoadAccount,
 * because LoadAccount fills controls that InitializeUI creates, and InitializeUI loads printers
 * and units before it wires the unit handler. Choosing a unit sets a shared conversion factor from
 * the unitconversions table, which scales the sale price printed under each code. Download writes
 * a six-column PDF grid of labels, while Print sends each copy to the chosen printer as an ESC/POS
 * raster strip of three codes.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using iText.IO.Image;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using SkiaSharp;
using ZXing;
using ZXing.Common;
using ZXing.SkiaSharp.Rendering;
using ITextCell = iText.Layout.Element.Cell;


namespace Velnerio.Sales
{
    /// <summary>
    /// Each database helper opens its own SQLite connection from models.GetDBpath and disposes it
    /// before returning, so no connection is held between calls.
    /// </summary>
    public class ItemQrCodeControl : UserControl
    {
        private ComboBox cmbPrinters;
        private TextBox txtItemCode;
        private NumericUpDown numCopies;
        private PictureBox picBarcode;
        private Button btnGenerate;
        private Button btnPrint;
        private Button btnClose; int? salesid; int? CompanyID; int? LoginID; int? YearID;
        /// <summary>
        /// Independent copy of the preview QR image, made in GenerateQRCodeSkiaSharp.
        /// </summary>
        private Bitmap? currentbitmap;
        private ComboBox cmdUnits;
        private NumericUpDown price;
        /// <summary>
        /// Unit names bound to cmdUnits: the product's base unit first, then each converted unit
        /// from unitconversions.
        /// </summary>
        List<string> Unitnames;
        /// <summary>
        /// Base unit of the loaded product; selecting it keeps conversion at 1 without a database
        /// lookup.
        /// </summary>
        private string BasicUnit;
        /// <summary>
        /// Product id that loadunit loaded units for, reused when a unit change looks up its
        /// factor.
        /// </summary>
        private int SelectedProID;
        /// <summary>
        /// Multiplier applied to the sale price on the PDF labels; 1 means base-unit pricing, and a
        /// factor of 12 turns a price of 50 into 600.00.
        /// </summary>
        private decimal conversion = 1;
        private System.ComponentModel.IContainer components;

        public ItemQrCodeControl(int? salesid = null)
        {
            InitializeComponent();
            // Must be set before InitializeUI, which passes it to loadunit; a null id becomes 0
            // there.
            this.salesid = salesid;
            InitializeUI();
            LoadAccount();
        }
        private void InitializeUI()
        {
            this.Text = "Barcode Generation";
            this.Width = 600;
            this.Height = 500;
            // The company id is taken here, before loadunit further down queries by it.
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            // Removes anything already hosted so the layout below is built from scratch.
            this.Controls.Clear();
            Label lblTitle = new Label
            {
                Text = "Barcode Generation",
                Font = new Font("Segoe UI", 16, FontStyle.Bold),
                Dock = DockStyle.Top,
                Height = 50,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.LightSteelBlue
            };
            this.Controls.Add(lblTitle);

            // Add background panel and padding
            this.BackColor = Color.FromArgb(245, 248, 251);
            Panel panelMain = new Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                Padding = new Padding(0, 50, 0, 0)
            };
            this.Controls.Add(panelMain);

            // Create table layout
            TableLayoutPanel table = new TableLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                ColumnCount = 2,
                Padding = new Padding(10),
            };
            // Local helper that appends one auto-sized row: a bold right-anchored label in the
            // 150-pixel first column, and the control, forced to 250 pixels wide and
            // left-anchored, in the second.
            void AddRow(string labelText, Control control)
            {
                // Post-increment returns the current count as the new row's index, so rows fill 0,
                // 1, 2 and onward in call order.
                int row = table.RowCount++;
                table.RowStyles.Add(new RowStyle(SizeType.AutoSize));

                var lbl = new Label
                {
                    Text = labelText,
                    Anchor = AnchorStyles.Right, // ← right align label
                    AutoSize = true,
                    Font = new Font("Segoe UI", 9, FontStyle.Bold),
                    Margin = new Padding(5)
                };

                control.Margin = new Padding(5);
                control.Anchor = AnchorStyles.Left;
                control.Width = 250; // ← explicit width for dropdown/textbox

                table.Controls.Add(lbl, 0, row);
                table.Controls.Add(control, 1, row);
            }
            // Setup column styles
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150f));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));

            panelMain.Controls.Add(table);

            cmbPrinters = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
            };
            txtItemCode = new TextBox();
            // Copy count, limited to 1–100, used by both Print and Download.
            numCopies = new NumericUpDown
            {
                Minimum = 1,
                Maximum = 100,
                Value = 1
            };

            cmdUnits = new ComboBox()
            {
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            // Sale price in the base unit; LoadAccount replaces the default 1 with the product's
            // cost price when that is non-zero.
            price = new NumericUpDown
            {
                Minimum = 0,
                Maximum = 9999999,
                Value = 1
            };

            // Add rows
            AddRow("Select Printer:", cmbPrinters);
            AddRow("Item Code:", txtItemCode);
            AddRow("Sale Price:", price);
            AddRow("Select Units:", cmdUnits);
            AddRow("Number of Copies:", numCopies);

            // 🔄 Button container
            var buttonPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Margin = new Padding(10),
            };

            // 🔄 Buttons
            btnGenerate = new Button
            {
                Text = "\ud83d\udcbe Download",
                Width = 120,
                Height = 35,
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
            };
            btnGenerate.FlatAppearance.BorderSize = 0;

            btnPrint = new Button
            {
                Text = "\ud83d\udda8\uFE0F Print",
                Width = 130,
                Height = 35,
                BackColor = Color.FromArgb(40, 167, 69),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
            };
            btnPrint.FlatAppearance.BorderSize = 0;

            buttonPanel.Controls.Add(btnGenerate);
            buttonPanel.Controls.Add(btnPrint);
            // Spacer row above buttons
            table.Controls.Add(new Label { Text = "", AutoSize = true }, 0, table.RowCount);
            table.Controls.Add(buttonPanel, 1, table.RowCount);
            table.RowCount++;

            picBarcode = new PictureBox
            {
                Height = 150,
                Width = 250,
                SizeMode = PictureBoxSizeMode.Zoom,
                BorderStyle = BorderStyle.FixedSingle,
                Margin = new Padding(5),
                Anchor = AnchorStyles.Left

            };
            table.Controls.Add(new Label
            {
                Text = "Preview",
                AutoSize = true,
                Anchor = AnchorStyles.Right,
                Margin = new Padding(5),
                Font = new Font("Segoe UI", 9, FontStyle.Bold)
            }, 0, table.RowCount);
            table.Controls.Add(picBarcode, 1, table.RowCount);
            // The close button is placed directly on the control rather than in the table, at a
            // fixed point taken from the preview box's bounds at construction time.
            btnClose = new Button
            {
                Text = "\u274C Close",
                Width = 130,
                Height = 35,
                BackColor = Color.FromArgb(220, 53, 69),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                Location = new Point(picBarcode.Left + 10, picBarcode.Bottom + 70)
            };
            btnClose.FlatAppearance.BorderSize = 0;

            this.Controls.Add(btnClose); 

            // Keeps the close button above the fill-docked panel, which would otherwise cover it.
            btnClose.BringToFront();
                //Link Events
                LoadInstalledPrinters();
            // Units load before the selection handler is attached, so filling the list leaves
            // conversion at its initial 1, matching the base unit that is listed first.
            loadunit(salesid.GetValueOrDefault());
            btnGenerate.Click += BtnGenerate_Click;
            btnPrint.Click += BtnPrint_Click;
           cmdUnits.SelectedIndexChanged += CmdUnits_SelectedIndexChanged;
            btnClose.Click += BtnClose_Click;
        }
        /// <summary>
        /// Closes the hosting form; when the control is not placed on a form, nothing happens.
        /// </summary>
        private void BtnClose_Click(object sender, EventArgs e)
        {
            var parentForm = this.FindForm();
            if (parentForm != null)
                parentForm.Close();
        }
        /// <summary>
        /// Recomputes conversion on every unit change. It is reset to 1 first so switching back to
        /// the base unit drops any earlier factor, and a missing unitconversions row also falls
        /// back to 1; the "Services" type filter matches the one loadunit uses.
        /// </summary>
        private void CmdUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmdUnits.SelectedItem is string selectedUnit)
            {
                conversion = 1;
                if (selectedUnit != BasicUnit)
                {
                    unitconversions FactorValues = getConversionFactorByProductAndUnit(SelectedProID, BasicUnit, selectedUnit, "Services");

                    conversion = FactorValues?.ConversionFactor ?? 1;
                }
            }
        }
        /// <summary>
        /// Calls PrintQrCodeLabelStrip once per requested copy with the trimmed item code, so 3
        /// copies send three strips of three codes each to the selected printer.
        /// </summary>
        private void BtnPrint_Click(object sender, EventArgs e)
        {
            string selectedPrinter = cmbPrinters.SelectedItem.ToString();
            int copies = (int)numCopies.Value;

            for (int i = 0; i < copies; i++)
                PrintQrCodeLabelStrip(txtItemCode.Text.Trim(), selectedPrinter);
        }

        /// <summary>
        /// Download passes the trimmed item code and copy count to the PDF builder; the printer
        /// choice plays no part in the PDF.
        /// </summary>
        private void BtnGenerate_Click(object sender, EventArgs e)
        {
            string selectedPrinter = cmbPrinters.SelectedItem?.ToString();
            int copies = (int) numCopies.Value;
            GenerateQRCodePdfIText7(txtItemCode.Text.Trim(), copies);
        }
        
        /// <summary>
        /// Lists every installed printer and preselects the system default when it is among them;
        /// otherwise the list starts with no selection.
        /// </summary>
        private void LoadInstalledPrinters()
        {
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                cmbPrinters.Items.Add(printer);
            }
            string defaultPrinter = new PrinterSettings().PrinterName;
            if (cmbPrinters.Items.Contains(defaultPrinter))
            {
                cmbPrinters.SelectedItem = defaultPrinter;
            }
        }
        /// <summary>
        /// Finds the product among the company's suppliers by salesid, then fixes the item code,
        /// renders the preview and sets the price.
        /// </summary>
        private void LoadAccount()
        {
            models m = new models();
            int cid = SessionData.SelectedCompanyId;
            string dbPath = models.GetDBpath();
            using (var connection = new SQLiteConnection("Data Source=" + dbPath))
            {
                connection.Open();
                var product = m.SupplierList(cid, connection).FirstOrDefault(p => p.supplier_id == salesid);
                // With no match the user is told and the method returns, leaving the item code
                // blank and no preview.
                if (product == null)
                {
                    MessageBox.Show("Product does not exist.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // The QR content is the HSN code and the service name joined by a pipe; the box is
                // disabled so the content can't be edited before printing.
                txtItemCode.Text = product.HSNcode + "|" + product.service_name;
                txtItemCode.Enabled = false;
                GenerateQRCodeSkiaSharp(txtItemCode.Text.Trim(), picBarcode);
                // A zero cost price is shown as 1.
                price.Value = product.cost_price == 0 ? 1 : product.cost_price;
            }
        }

        /// <summary>
        /// Renders a 300×300 QR code with a one-module quiet zone and UTF-8 text encoding, then
        /// moves it from Skia into a System.Drawing bitmap by encoding it to PNG and decoding it
        /// from a stream.
        /// </summary>
        private void GenerateQRCodeSkiaSharp(string data, PictureBox pictureBox)
        {
            var writer = new BarcodeWriter<SKBitmap>
            {
                Format = BarcodeFormat.QR_CODE,

                Options = new EncodingOptions
                {
                    Width = 300,
                    Height = 300,
                    Margin = 1
                },
                Renderer = new SKBitmapRenderer()
            };
            writer.Options.Hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8");
            using var skBitmap = writer.Write(data);
            using var image = SKImage.FromBitmap(skBitmap);
            using var data1 = image.Encode(SKEncodedImageFormat.Png, 100);
            using var stream = new MemoryStream();
            data1.SaveTo(stream);
            stream.Position = 0;
            // decoded and its stream are disposed when the method ends, so the PictureBox and
            // currentbitmap each get their own copy.
            using var decoded = new Bitmap(stream);

            pictureBox.Image = new Bitmap(decoded);
            currentbitmap = new Bitmap(decoded);
        }

        /// <summary>
        /// Packs a bitmap into a raster print command: after the four header bytes it writes the
        /// row width in bytes and the height in rows, each as low byte then high byte, then one bit
        /// per pixel row by row.
        /// </summary>
        private byte[] BitmapToEscPos(Bitmap bitmap)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // GS v 0 m xL xH yL yH d1... (raster bit image print)
                byte[] cmd = new byte[] { 0x1D, 0x76, 0x30, 0x00 };
                ms.Write(cmd, 0, cmd.Length);

                // Rounds up to whole bytes; the 360-pixel strip gives 45 bytes per row and 140
                // rows, so the size bytes are 45, 0, 140, 0.
                int widthBytes = (bitmap.Width + 7) / 8;
                int height = bitmap.Height;

                ms.WriteByte((byte)((widthBytes % 256)));
                ms.WriteByte((byte)((widthBytes / 256)));

                ms.WriteByte((byte)((height % 256)));
                ms.WriteByte((byte)((height / 256)));

                for (int y = 0; y < height; y++)
                {
                    // Each byte covers eight horizontal pixels with the leftmost in the highest
                    // bit; bits past the bitmap's width stay 0.
                    for (int x = 0; x < widthBytes * 8; x += 8)
                    {
                        byte b = 0;
                        for (int bit = 0; bit < 8; bit++)
                        {
                            int pixelX = x + bit;
                            if (pixelX < bitmap.Width)
                            {
                                Color pixel = bitmap.GetPixel(pixelX, y);
                                // A pixel prints as a dot when the average of its red, green and
                                // blue is under 128, so white at 255 stays blank and black at 0 is
                                // set.
                                int avg = (pixel.R + pixel.G + pixel.B) / 3;
                                if (avg < 128)  // black pixel
                                    b |= (byte)(1 << (7 - bit));
                            }
                        }
                        ms.WriteByte(b);
                    }
                }

                // Optional: cut paper (some printers support)
                ms.Write(new byte[] { 0x1B, 0x64, 0x05, 0x1D, 0x56, 0x41, 0x10 }, 0, 7);

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Draws three copies of one 120×120 QR code side by side on a white 360×140 canvas, 10
        /// pixels from the top, and sends the whole strip to printerName as one raster image.
        /// </summary>
        public void PrintQrCodeLabelStrip(string content, string printerName)
        {
            // Generate QR code bitmap
            var writer = new BarcodeWriter<SKBitmap>
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new EncodingOptions
                {
                    Height = 120,
                    Width = 120,
                    Margin = 0
                },
                Renderer = new SKBitmapRenderer()
            };
            using var skBitmap = writer.Write(content);

            // Create strip of 3 QR codes
            using (Bitmap labelBitmap = new Bitmap(360, 140))
            using (Graphics gfx = Graphics.FromImage(labelBitmap))
            {
                gfx.Clear(Color.White);
                int qrWidth = 120;
                for (int i = 0; i < 3; i++)
                {
                    // Each pass converts the Skia bitmap to a System.Drawing bitmap and scales it
                    // into the next 120-pixel slot at x = 0, 120 and 240.
                    gfx.DrawImage(SKBitmapToBitmap(skBitmap), i * qrWidth, 10, qrWidth, 120);
                }

                // Convert bitmap to ESC/POS byte commands
                byte[] printData = BitmapToEscPos(labelBitmap);
                // Send to printer
                RawPrinterHelper.SendBytesToPrinter(printerName, printData);
            }
        }
        /// <summary>
        /// Asks for a save location and returns quietly if the dialog is cancelled; otherwise it
        /// writes one table cell per copy into a single PDF and confirms with a message.
        /// </summary>
        public void GenerateQRCodePdfIText7(string content, int copies)
        {
            // The font is loaded before the dialog opens and is applied, with Identity-H encoding,
            // only to the price line, which carries the rupee sign.
            var fontPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", "notosans-regular.ttf");
            var font = PdfFontFactory.CreateFont(fontPath, "Identity-H");

            using (var sfd = new SaveFileDialog())
            {
                sfd.Filter = "PDF Files (*.pdf)|*.pdf";
                sfd.Title = "Save QR Code PDF";
                sfd.FileName = "QRCode.pdf";

                if (sfd.ShowDialog() != DialogResult.OK)
                    return;

                var writer = new PdfWriter(sfd.FileName);
                var pdf = new PdfDocument(writer);
                var document = new Document(pdf);

                // Six labels per row; UseAllAvailableWidth spreads the columns across the page
                // width.
                int columns = 6; // Set the number of columns per row
                var table = new iText.Layout.Element.Table(columns).UseAllAvailableWidth();

                for (int i = 0; i < copies; i++)
                {
                    // A fresh 100×100 QR image is encoded for every copy and shown 70 points wide,
                    // centred.
                    var writer1 = new BarcodeWriter<SKBitmap>
                    {
                        Format = BarcodeFormat.QR_CODE,
                        Options = new EncodingOptions
                        {
                            Height = 100,
                            Width = 100,
                            Margin = 1
                        },
                        Renderer = new SKBitmapRenderer()
                    };

                    using (var skBitmap = writer1.Write(content))
                    using (var image = skBitmap.Encode(SKEncodedImageFormat.Png, 100))
                    using (var stream = new MemoryStream())
                    {

                        image.SaveTo(stream);
                        stream.Position = 0;
                        var iTextImage = new iText.Layout.Element.Image(ImageDataFactory.Create(stream.ToArray()))
                            .SetWidth(70)
                            .SetHorizontalAlignment(iText.Layout.Properties.HorizontalAlignment.CENTER);
                        // Read for each cell; the price line shows price times conversion with two
                        // decimals, so 50 at factor 12 for a box gives "Price ₹600.00/ per box".
                        string units = cmdUnits.SelectedItem as string;
                        var cell = new iText.Layout.Element.Cell()
                            .Add(iTextImage)
                            .Add(new Paragraph(content).SetFontSize(6).SetTextAlignment(TextAlignment.CENTER))
                            .Add(new Paragraph($"Price ₹{price.Value * conversion:F2}/ per {units} ").SetFont(font).SetFontSize(6).SetTextAlignment(TextAlignment.CENTER))
                            .SetPadding(5);
                        table.AddCell(cell);
                    }
                }
                // Pads the last row with empty cells so it is complete: 8 copies leave 8 % 6 = 2
                // cells, so 4 blanks are added; a multiple of six adds none.
                if (copies % columns != 0)
                {
                    int emptyCellsToAdd = columns - (copies % columns);
                    for (int i = 0; i < emptyCellsToAdd; i++)
                    {
                        table.AddCell(new ITextCell().Add(new Paragraph("")).SetPadding(10));
                    }
                }
                document.Add(table);
                // Closing the document writes out the table and finishes the file chosen in the
                // dialog.
                document.Close();
                MessageBox.Show("PDF with QR codes saved successfully!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Round-trips a Skia bitmap through PNG bytes into a System.Drawing bitmap that GDI+ can
        /// draw.
        /// </summary>
        private Bitmap SKBitmapToBitmap(SKBitmap skBitmap)
        {
            using var image = SKImage.FromBitmap(skBitmap);
            using var data = image.Encode(SKEncodedImageFormat.Png, 100);
            using var ms = new MemoryStream(data.ToArray());
            return new Bitmap(ms);
        }

        /// <summary>
        /// Returns every unitconversions row for the product, base unit, type and current company;
        /// the list is empty when none match.
        /// </summary>
        private List<unitconversions> getUnitConversionsByProductId(int productid, string basicunit, string type)
        {
            List<unitconversions> conversions = new List<unitconversions>();
            string dbPath = models.GetDBpath();
            using (var connection = new SQLiteConnection("Data Source=" + dbPath))
            {
                connection.Open();
                using (var cmd = new SQLiteCommand("SELECT * FROM unitconversions WHERE Productid = @productId and BaseUnit=@baseUnit and type=@type and companyid=@comp", connection))
                {
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    cmd.Parameters.AddWithValue("@productId", productid);
                    cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                    cmd.Parameters.AddWithValue("@type", type);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            conversions.Add(new unitconversions
                            {
                                Id = Convert.ToInt32(reader["Id"]),
                                BaseUnit = reader["BaseUnit"].ToString(),
                                ConvertedUnit = reader["ConvertedUnit"].ToString(),
                                ConversionFactor = Convert.ToDecimal(reader["ConversionFactor"]),
                                Productid = Convert.ToInt32(reader["Productid"]),
                                type = reader["type"].ToString(),
                                companyid = Convert.ToInt32(reader["companyid"]),
                                loginid = Convert.ToInt32(reader["loginid"])
                            });
                        }
                    }
                }
            }
            return conversions;
        }
        /// <summary>
        /// Looks up the row converting basicunit to convertedunit for the product, type and
        /// company, taking the first match through LIMIT 1; it returns null when none exists, which
        /// the unit handler turns into a factor of 1.
        /// </summary>
        private unitconversions getConversionFactorByProductAndUnit(int productid, string basicunit, string convertedunit, string type)
        {
            {

                unitconversions? conversion = null; // nullable to handle not found

                string dbPath = models.GetDBpath();
                using (var connection = new SQLiteConnection("Data Source=" + dbPath))
                {
                    connection.Open();

                    using (var cmd = new SQLiteCommand(
                        "SELECT * FROM unitconversions " +
                        "WHERE Productid = @productId AND BaseUnit = @baseUnit AND ConvertedUnit = @convertedUnit AND companyid = @comp AND type = @type " +
                        "LIMIT 1", connection))
                    {
                        cmd.Parameters.AddWithValue("@productId", productid);
                        cmd.Parameters.AddWithValue("@baseUnit", basicunit);
                        cmd.Parameters.AddWithValue("@convertedUnit", convertedunit);
                        cmd.Parameters.AddWithValue("@comp", CompanyID);
                        cmd.Parameters.AddWithValue("@type", type);

                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                conversion = new unitconversions
                                {
                                    Id = Convert.ToInt32(reader["Id"]),
                                    BaseUnit = reader["BaseUnit"].ToString(),
                                    ConvertedUnit = reader["ConvertedUnit"].ToString(),
                                    ConversionFactor = Convert.ToDecimal(reader["ConversionFactor"]),
                                    Productid = Convert.ToInt32(reader["Productid"]),
                                    type = reader["type"].ToString(),
                                    companyid = Convert.ToInt32(reader["companyid"]),
                                    loginid = Convert.ToInt32(reader["loginid"])
                                };
                            }
                        }
                    }
                }

                return conversion; // returns null if nothing found
            }
        }
        /// <summary>
        /// Reads the product's Unit column from suppliers for the current company; a missing row
        /// yields an empty string.
        /// </summary>
        private string getBaseUnitById(int productid)
        {
            string basicunit = "";
            string dbPath = models.GetDBpath();
            using (var connection = new SQLiteConnection("Data Source=" + dbPath))
            {
                connection.Open();
                using (var cmd = new SQLiteCommand("SELECT  Unit  FROM suppliers WHERE supplier_id=@proid and companyid=@comp", connection))
                {
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    cmd.Parameters.AddWithValue("@proid", productid);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            basicunit = reader["Unit"].ToString();
                        }
                    }
                }
            }
            return basicunit;
        }

        /// <summary>
        /// Stores the base unit and product id for later factor lookups and binds the unit list,
        /// base unit first and then each converted unit; the base unit is listed even when it is
        /// empty, and converted units are not deduplicated.
        /// </summary>
        private void loadunit(int productid)
        {
            List<unitconversions> conversions = new List<unitconversions>();
            Unitnames = new List<string>();
            string basicunit = getBaseUnitById(productid);
            BasicUnit = basicunit;
            SelectedProID = productid;
            conversions = getUnitConversionsByProductId(productid, basicunit, "Services");
            Unitnames.Add(basicunit);
            if (conversions.Count > 0)
            {
                foreach (var conversion in conversions)
                {
                    Unitnames.Add(conversion.ConvertedUnit);
                }
            }
            cmdUnits.DataSource = Unitnames;
        }

        /// <summary>
        /// Disposes the designer container along with the control when disposing is true.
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
        /// Creates the component container that Dispose releases and sets font-based scaling; all
        /// visible controls are built in InitializeUI.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }

}
