/*
 * Lets the user upload a company logo, a signature image and a QR code for the company selected in
 * SessionData, showing each in a picture box and saving it as a PNG whose name starts with the
 * company ID. Logo and signature uploads are copied as they are. For a QR upload, the code is
 * first decoded with ZXing through SkiaSharp, and the decoded text is re-encoded into a new QR
 * image, which is what gets saved and shown. Each save tries a folder under the startup path first
 * and falls back to the application's folder under CommonApplicationData. The constructor builds
 * the UI before LoadCompanyImages fills the picture boxes from paths supplied by models.
 */
using FontAwesome.Sharp;
using System;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using ZXing;
using ZXing.SkiaSharp;
using Velnerio.data;
namespace Velnerio.User2
{
    public class AddSignatureControl : UserControl
    {
        int? LoginID = null;
        int? YearID = null;
        /// <summary>
        /// Read from SessionData on every access, not cached, so file names built in the click
        /// handlers use the company selected at click time.
        /// </summary>
        private int CompanyID
        {
            get { return SessionData.SelectedCompanyId; }
        }
        
        private PictureBox picQRCode;
        private PictureBox picLogo;
        private PictureBox picSignature;
        private System.ComponentModel.IContainer components = null;
        public AddSignatureControl()
        {
            // InitializeUI must run before LoadCompanyImages, because it creates the picture boxes
            // that LoadCompanyImages assigns to.
            InitializeComponent();
            InitializeUI();
            LoadCompanyImages(CompanyID);

        }
        private void InitializeUI()
        {
            Label lblTitle = new Label
            {
                Text = "Add Signatures",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                AutoSize = true,
                Location = new Point(10, 10),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            this.Controls.Add(lblTitle);

            this.BackColor = Color.FromArgb(245, 248, 251);

            // Logo Section
            Label lblLogo = new Label { Text = "Company Logo", Location = new Point(20, 50) };
            // The picture box overlaps its label's location (y 45 against 50), and the button sits
            // below it at y 230, just past its 180-pixel height (45 + 180 = 225).
            picLogo = new PictureBox
            {
                Name = "picLogo",
                Size = new Size(150, 180),
                BorderStyle = BorderStyle.FixedSingle,
                Location = new Point(20, 45),
                SizeMode = PictureBoxSizeMode.Zoom
            };
            var btnLogo = new IconButton
            {
                Text = "Upload Logo",
                IconChar = FontAwesome.Sharp.IconChar.CloudArrowUp,
                IconColor = Color.White,
                IconSize = 24,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                AutoSize = true,
                Location = new Point(20, 230)
            };

            // Signature Section
            Label lblSignature = new Label { Text = "Signature", Location = new Point(200, 50) };
            picSignature = new PictureBox
            {
                Name = "picSignature",
                Size = new Size(150, 180),
                BorderStyle = BorderStyle.FixedSingle,
                Location = new Point(200, 45),
                SizeMode = PictureBoxSizeMode.Zoom
            };
            var btnSignature = new IconButton
            {
                Text = "Upload Signature",
                IconChar = FontAwesome.Sharp.IconChar.CloudArrowUp,
                IconColor = Color.White,
                IconSize = 24,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                AutoSize = true,
                Location = new Point(200, 230)
            };

            // QR Code Section
            Label lblQRCode = new Label { Text = "QR Code", Location = new Point(380, 50) };
            picQRCode = new PictureBox
            {
                Name = "picQRCode",
                Size = new Size(150, 180),
                BorderStyle = BorderStyle.FixedSingle,
                Location = new Point(380, 45),
                SizeMode = PictureBoxSizeMode.Zoom
            };
            var btnQRCode = new IconButton
            {
                Text = "Upload QR Code",
                IconChar = FontAwesome.Sharp.IconChar.CloudArrowUp,
                IconColor = Color.White,
                IconSize = 24,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                AutoSize = true,
                Location = new Point(380, 230)
            };

            // Add controls
            this.Controls.AddRange(new Control[] {
        lblLogo, picLogo, btnLogo,
        lblSignature, picSignature, btnSignature,
        lblQRCode, picQRCode, btnQRCode
    });

            // Button click events
            btnLogo.Click += (s, e) => UploadAndSaveImage(picLogo, "logos", $"{CompanyID}custom_logo.png");
            // The file name is the company ID followed by a fixed suffix, so with CompanyID 7 the
            // signature is saved as "7signature.png" in a "signatures" folder, overwriting that
            // company's previous one.
            btnSignature.Click += (s, e) => UploadAndSaveImage(picSignature, "signatures", $"{CompanyID}signature.png");
            // The QR button uses its own path, because the uploaded image is decoded and
            // regenerated rather than copied.
            btnQRCode.Click += (s, e) => UploadQRCodeAndProcess();

            // Style the buttons
            StyleButton(btnLogo);
            StyleButton(btnSignature);
            StyleButton(btnQRCode);
        }

        /// <summary>
        /// Applied after the buttons are created; IconButton is passed here as a Button, so only
        /// the base button properties are set.
        /// </summary>
        private void StyleButton(Button btn)
        {
            btn.Height = 28; // reduced height
            btn.BackColor = Color.FromArgb(0, 123, 255);
            btn.ForeColor = Color.White;
            btn.FlatStyle = FlatStyle.Flat;
            btn.FlatAppearance.BorderSize = 0;
            btn.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
            btn.Font = new Font("Segoe UI", 9, FontStyle.Bold);
            btn.Margin = new Padding(5, 0, 5, 0);
        }
        /// <summary>
        /// Shows a file dialog and, if a file is picked, displays the image and saves it as PNG. It
        /// tries Application.StartupPath\directory\fileName first and then the same relative path
        /// under CommonApplicationData. Any read or decode error is shown in a message box, and the
        /// picture box keeps its old image if decoding failed before it was replaced.
        /// </summary>
        private void UploadAndSaveImage(PictureBox pictureBox, string directory, string fileName)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Image Files|*.jpg;*.jpeg;*.png;*.bmp;*.gif";

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Use a memory stream to avoid locking the file permanently
                        using (var ms = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(ofd.FileName)))
                        using (Image tempImage = Image.FromStream(ms))
                        {
                            // Image.FromStream needs its stream open for the image's lifetime, so
                            // the image is copied into a Bitmap that stays valid after the using
                            // blocks dispose the stream.
                            Bitmap img = new Bitmap(tempImage);
                            // Show in PictureBox
                            pictureBox.Image?.Dispose();
                            // The picture box gets its own copy, separate from the bitmap handed
                            // to SaveImageSafely.
                            pictureBox.Image = new Bitmap(img);

                            // Define directory paths
                            string localAppDir = System.IO.Path.Combine(Application.StartupPath, directory);
                            string commonAppDir = System.IO.Path.Combine(
                                                                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                                "Velnerio", directory);

                            // First try saving locally
                            string primaryPath = System.IO.Path.Combine(localAppDir, fileName);
                            string fallbackPath = System.IO.Path.Combine(commonAppDir, fileName);

                            // Only the file name and folder differ between the two targets; the
                            // directories themselves are not created here.
                            SaveImageSafely(img, primaryPath, fallbackPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error: " + ex.Message, "Upload Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Saves img as PNG at primaryPath. Any exception from the delete or the save there, such
        /// as a missing folder or denied access, switches to fallbackPath. Only a failure at both
        /// paths reaches the user, as one message carrying the fallback's error text.
        /// </summary>
        private void SaveImageSafely(Bitmap img, string primaryPath, string fallbackPath)
        {
            try
            {
                if (System.IO.File.Exists(primaryPath))
                {
                    // The existing file is removed before saving. This needs any image loaded from
                    // it to have released its lock, which LoadImageSafely arranges.
                    System.IO.File.Delete(primaryPath); // Remove old image first
                }

                img.Save(primaryPath, ImageFormat.Png);
                // A successful primary save ends here, so the fallback location is never written.
                return;
            }
            catch
            {
                try
                {
                    if (System.IO.File.Exists(fallbackPath))
                    {
                        System.IO.File.Delete(fallbackPath);
                    }

                    img.Save(fallbackPath, ImageFormat.Png);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Failed to save image in both locations:\n" + ex.Message,
                        "Image Save Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }


        /// <summary>
        /// Decodes the QR text from the chosen image, writes a freshly generated QR code for that
        /// text to "{CompanyID}qrcode.png" under logos (startup path first, then
        /// CommonApplicationData), then reads that saved file back into picQRCode. Each stage has
        /// its own error message and returns early if it fails.
        /// </summary>
        private void UploadQRCodeAndProcess()
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Image Files|*.jpg;*.jpeg;*.png;*.bmp;*.gif";

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    string sourcePath = ofd.FileName;

                    // Read barcode
                    string barcodeText;
                    try
                    {
                        barcodeText = ReadBarcode(sourcePath);
                        // ReadBarcode reports a failed decode by returning this text instead of
                        // throwing, so it is turned into an exception to share the error path
                        // below.
                        if (barcodeText == "No QR code detected") throw new Exception(barcodeText);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Failed to read barcode text:\n" + ex.Message, "QR Code Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    string localPath = System.IO.Path.Combine(Application.StartupPath, "logos", $"{CompanyID}qrcode.png");
                    string commonPath = System.IO.Path.Combine(
                                                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                        "Velnerio", "logos", $"{CompanyID}qrcode.png");

                    // Records which of the two locations was written, so the display step reads
                    // back the same file.
                    string usedPath = "";
                    try
                    {
                        GenerateBarcode(barcodeText, localPath);
                        usedPath = localPath;
                    }
                    catch
                    {
                        try
                        {
                            GenerateBarcode(barcodeText, commonPath);
                            usedPath = commonPath;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Failed to save barcode in both locations:\n" + ex.Message, "QR Code Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                    try
                    {
                        // FileShare.ReadWrite lets the file be opened even if another handle to it
                        // is open. Copying into a MemoryStream and then into a new Bitmap means
                        // nothing stays tied to the file once the using blocks end.
                        using (var fs = new FileStream(usedPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        using (var ms = new MemoryStream())
                        {
                            fs.CopyTo(ms);
                            // CopyTo leaves the memory stream positioned at its end, so it is
                            // rewound before Image.FromStream reads it.
                            ms.Seek(0, SeekOrigin.Begin);

                            using (Image tempImage = Image.FromStream(ms))
                            {
                                if (picQRCode.Image != null)
                                {
                                    picQRCode.Image.Dispose();
                                    picQRCode.Image = null;
                                }

                                // The Bitmap copy is made inside the using block because tempImage
                                // depends on ms, which is disposed right after.
                                picQRCode.Image = new Bitmap(tempImage); // Copy before disposing stream
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Failed to load QR code image:\n" + ex.Message, "Display Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Image.FromFile keeps the file locked until the image is disposed. Returning a Bitmap
        /// copy and disposing the original releases the lock, so a later upload can delete and
        /// overwrite the same file.
        /// </summary>
        private Image LoadImageSafely(string path)
        {
            using (var img = Image.FromFile(path))
            {
                return new Bitmap(img); // returns a new unlocked image
            }
        }

        /// <summary>
        /// Decodes the file with SkiaSharp and looks only for QR codes, with rotation and TryHarder
        /// enabled. It tries the image as is, then a colour-inverted copy so light-on-dark codes
        /// can also be found. It throws if the file cannot be decoded as an image, and returns the
        /// fixed text "No QR code detected" if neither attempt finds a code.
        /// </summary>
        public string ReadBarcode(string imagePath)
        {
            // 1) Load the image
            SkiaSharp.SKBitmap originalBitmap;
            using (var fs = System.IO.File.OpenRead(imagePath))
            {
                // SKBitmap.Decode returns null for data it cannot decode, which is checked next
                // rather than left to fail inside the reader.
                originalBitmap = SkiaSharp.SKBitmap.Decode(fs);
            }
            if (originalBitmap == null)
            {
                throw new Exception("Could not decode image.");
            }

            try
            {
                // 2) Create ZXing reader
                var reader = new ZXing.BarcodeReaderGeneric
                {
                    AutoRotate = true,
                    Options = new ZXing.Common.DecodingOptions
                    {
                        TryHarder = true,
                        PossibleFormats = new List<ZXing.BarcodeFormat>
                    {
                        ZXing.BarcodeFormat.QR_CODE
                    }
                    }
                };

                // First try raw
                var result = reader.Decode(originalBitmap);
                if (result != null)
                {
                    return result.Text;
                }

                // If raw decode failed, try inverted
                using (var invertedBitmap = InvertColors(originalBitmap))
                {
                    result = reader.Decode(invertedBitmap);
                    if (result != null)
                    {
                        return result.Text;
                    }
                }

                // If both fail
                return "No QR code detected";
            }
            finally
            {
                // The finally block disposes the decoded bitmap on every path, including the early
                // returns inside the try.
                originalBitmap.Dispose();
            }
        }

        /// <summary>
        /// Same decode sequence as ReadBarcode, but the using statement disposes the bitmap. When
        /// both attempts fail, the null-coalescing return yields the same "No QR code detected"
        /// text.
        /// </summary>
        public string ReadBarcode2(string imagePath)
        {
            using (var fs = System.IO.File.OpenRead(imagePath))
            using (var originalBitmap = SkiaSharp.SKBitmap.Decode(fs))
            {
                if (originalBitmap == null)
                    throw new System.Exception("Could not decode image.");

                var reader = new ZXing.BarcodeReaderGeneric
                {
                    AutoRotate = true,
                    Options = new ZXing.Common.DecodingOptions
                    {
                        TryHarder = true,
                        PossibleFormats = new List<ZXing.BarcodeFormat> { ZXing.BarcodeFormat.QR_CODE }
                    }
                };

                // First try raw
                var result = reader.Decode(originalBitmap);
                if (result != null) return result.Text;

                // Try inverted
                using (var invertedBitmap = InvertColors(originalBitmap))
                {
                    result = reader.Decode(invertedBitmap);
                    return result?.Text ?? "No QR code detected";
                }
            }
        }
        /// <summary>
        /// Renders text as a 200 by 200 QR code with no quiet-zone margin and writes it to filePath
        /// as PNG. Exceptions from rendering or writing propagate to the caller, which uses them to
        /// choose the fallback path.
        /// </summary>
        private void GenerateBarcode(string text, string filePath)
        {
            // File.OpenWrite does not truncate an existing file, so it is deleted first; otherwise
            // a shorter new PNG would leave trailing bytes of the old one. If deletion fails, a
            // message is shown and the method returns without writing or throwing.
            if (System.IO.File.Exists(filePath))
                try { System.IO.File.Delete(filePath); } catch (Exception ex) { MessageBox.Show("Unable to delete existing QR code file:\n" + ex.Message, "File Delete Error", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
            // Create the barcode writer using SkiaSharp renderer
            var writer = new ZXing.BarcodeWriter<SkiaSharp.SKBitmap>
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.Common.EncodingOptions
                {
                    Height = 200,
                    Width = 200,
                    Margin = 0
                },
                Renderer = new ZXing.SkiaSharp.Rendering.SKBitmapRenderer()
            };

            // Generate the SKBitmap
            var skBitmap = writer.Write(text);

            // Save as PNG
            using (var fs = System.IO.File.OpenWrite(filePath))
            {
                // For PNG the quality argument has no visible effect, since PNG encoding is
                // lossless.
                skBitmap.Encode(fs, SkiaSharp.SKEncodedImageFormat.Png, 100);
                Console.WriteLine("Barcode saved at: " + filePath);
            }
        }
        /// <summary>
        /// Fills each picture box only if the file at the path models returns for companyId exists;
        /// a missing file leaves that box empty without any message. Images are loaded through
        /// LoadImageSafely so the files stay free for later overwrites.
        /// </summary>
        private void LoadCompanyImages(int companyId)
        {
            string logoPath = models.GetLogoPath(companyId);
            if (System.IO.File.Exists(logoPath))
            {
                picLogo.Image = LoadImageSafely(logoPath);
            }

            string signaturePath = models.GetSignaturePath(companyId);
            if (System.IO.File.Exists(signaturePath))
            {
                picSignature.Image = LoadImageSafely(signaturePath);
            }

            string qrPath = models.GetQRcodePath(companyId);
            if (System.IO.File.Exists(qrPath))
            {
                picQRCode.Image = LoadImageSafely(qrPath);
            }
        }
        /// <summary>
        /// Builds a same-sized bitmap with the source's colour and alpha type, and sets each
        /// channel to 255 minus its value while leaving alpha unchanged. For example, a pixel (30,
        /// 200, 255, alpha 128) becomes (225, 55, 0, alpha 128). It works pixel by pixel with
        /// GetPixel and SetPixel, so the cost grows with width times height. The caller owns and
        /// disposes the result.
        /// </summary>
        private static SkiaSharp.SKBitmap InvertColors(SkiaSharp.SKBitmap src)
        {
            var inverted = new SkiaSharp.SKBitmap(src.Width, src.Height, src.ColorType, src.AlphaType);

            for (int y = 0; y < src.Height; y++)
            {
                for (int x = 0; x < src.Width; x++)
                {
                    var pixel = src.GetPixel(x, y);
                    var invertedPixel = new SkiaSharp.SKColor(
                        (byte)(255 - pixel.Red),
                        (byte)(255 - pixel.Green),
                        (byte)(255 - pixel.Blue),
                        pixel.Alpha // keep alpha the same
                    );
                    inverted.SetPixel(x, y, invertedPixel);
                }
            }

            return inverted;
        }

        /// <summary>
        /// Only the components container is disposed here; child controls are disposed by the base
        /// UserControl implementation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }

}
