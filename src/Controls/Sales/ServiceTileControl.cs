/*
 * Builds a clickable tile for one supplier record. It looks for a PNG logo named from the selected
 * company id and the supplier id, first in the application's logos folder and then in the common
 * application-data logos folder. It stacks the logo above a name cut to ten characters and a price
 * line. A click on any part raises OnProductClick with that record.
 */
using Velnerio.data;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Velnerio.Sales
{
    public class  ServiceTileControl : UserControl
    {
        private IContainer components = null;

        public event Action<suppliers>? OnProductClick;
        /// <summary>
        /// The field initializer runs before the constructor body, so each tile keeps the company
        /// id that was selected when it was created.
        /// </summary>
        int companyid = SessionData.SelectedCompanyId;
        public ServiceTileControl(suppliers product)
        {
            Width = 100;
            Height = 140;
            Margin = new Padding(10);



            // For example, company 3 and supplier 12 give "3_Ser_12.png".
            string fileName = $"{companyid}_Ser_{product.supplier_id}.png";
            string appDir = AppDomain.CurrentDomain.BaseDirectory;
            string appLogosPath = Path.Combine(appDir, "logos", fileName);

            // Common logos folder (C:\ProgramData\Velnerio\logos)
            string commonLogosPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Velnerio",
                "logos",
                fileName
            );

            string
            finalPath = null;
            // The application folder takes priority over the common folder. If neither has the
            // file, finalPath stays null.
            if (File.Exists(appLogosPath))
            {
                finalPath = appLogosPath;
            }
            else if (File.Exists(commonLogosPath))
            {
                finalPath = commonLogosPath;
            }



            // With no file found, the image is null and the picture box stays blank.
            Image img = finalPath != null ? Image.FromFile(finalPath) : null;

            var panel = new Panel
            {
                Width = 90,
                Height = 130,
                BorderStyle = BorderStyle.FixedSingle,
                BackColor = Color.White,
                Margin = new Padding(5),
                Cursor = Cursors.Hand,
            };

            var pb = new PictureBox
            {
                Width = 80,
                Height = 80,
                Image = img,
                SizeMode = PictureBoxSizeMode.Zoom,
                Dock = DockStyle.Top,
                Padding = new Padding(5)
            };

            // Shorten service name to 10 characters (no wrapping)
            string shortName = new string(product.service_name.Take(10).ToArray());

            var lblName = new Label
            {
                Text = shortName, // <-- shortened name
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                AutoSize = false,
                Dock = DockStyle.Top,
                Height = 20
            };

            // Shows cost_price with two decimals, so 250 becomes "Price ₹250.00".
            var lblPrice = new Label
            {
                Text = $"Price ₹{product.cost_price:F2}",
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font("Segoe UI", 8, FontStyle.Regular),
                ForeColor = Color.DarkGreen,
                Dock = DockStyle.Top,
                Height = 18
            };

            // Attach click events
            panel.Click += (s, e) => OnProductClick?.Invoke(product);
            // Clicks go to the child control under the cursor, so each child needs its own handler
            // for a click anywhere to raise the event.
            pb.Click += (s, e) => OnProductClick?.Invoke(product);
            lblName.Click += (s, e) => OnProductClick?.Invoke(product);
            lblPrice.Click += (s, e) => OnProductClick?.Invoke(product);

            // Add controls
            panel.Controls.Add(lblPrice);
            // With Dock set to Top, the control added last sits highest, so the tile shows the
            // picture, then the name, then the price.
            panel.Controls.Add(lblName);
            panel.Controls.Add(pb);

            Controls.Add(panel);
        }


        /// <summary>
        /// Disposes the components container here, then lets the base class finish disposal.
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
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
