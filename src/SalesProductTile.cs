/*
 * Builds a fixed-size clickable tile for one product: a bordered panel stacking an optional logo
 * image, the product name cut to ten characters, and the sale price. The logo file name joins the
 * session's company id with the product id. It is looked for first under the application folder,
 * then under the shared application-data folder. A click on any part of the tile raises
 * OnProductClick with the product the tile was built for.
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
    public class ProductTile : UserControl
    {
        /// <summary>
        /// Raised with this tile's product when the panel, image, name or price is clicked; with no
        /// handler attached a click does nothing.
        /// </summary>
        public event Action<product> OnProductClick;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Read once when the tile is created, so a later change of the selected company does not
        /// alter which logo an existing tile loaded.
        /// </summary>
        private int companyid = SessionData.SelectedCompanyId;

        public ProductTile(product product)
        {
            this.Width = 100;
            this.Height = 140;
            this.Margin = new Padding(10);

            // For example, company 3 and product 42 give "3_Pro_42.png".
            string logoFile = $"{companyid}_Pro_{product.product_id}.png";

            // Primary and fallback paths
            string primaryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logos", logoFile);
            string fallbackPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Velnerio", "logos", logoFile);

            // Use primary path if exists, else fallback
            string usedPath = null;
            if (File.Exists(primaryPath))
            {
                usedPath = primaryPath;
            }
            else if (File.Exists(fallbackPath))
            {
                usedPath = fallbackPath;
            }

            Image logo = null;
            // When neither file exists, logo stays null and the picture box is left empty.
            if (usedPath != null)
            {
                // Image.FromFile keeps the file open until the image is disposed, which the
                // Disposed handler on the picture box does.
                logo = Image.FromFile(usedPath);
            }

            var panel = new Panel
            {
                Width = 90,
                Height = 130,
                BorderStyle = BorderStyle.FixedSingle,
                BackColor = Color.White,
                Margin = new Padding(5),
                Cursor = Cursors.Hand
            };

            var pic = new PictureBox
            {
                Width = 80,
                Height = 80,
                Image = logo,
                SizeMode = PictureBoxSizeMode.Zoom,
                Dock = DockStyle.Top,
                Padding = new Padding(5) // spacing inside image
            };

            // Take(10) keeps the first ten characters; shorter names pass through whole.
            string shortName = new string(product.product_name.Take(10).ToArray());
            var nameLabel = new Label
            {
                Text = shortName,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font("Segoe UI", 9.0f, FontStyle.Bold),
                AutoSize = false,
                Dock = DockStyle.Top,
                Height = 20
            };

            var priceLabel = new Label
            {
                Text = $"Price ₹{product.sale_price:F2}", 
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font("Segoe UI", 8.0f, FontStyle.Regular),
                ForeColor = Color.DarkGreen,
                Dock = DockStyle.Top,
                Height = 18
            };

            {
                panel.Click += (s, e) => OnProductClick?.Invoke(product);
                pic.Click += (s, e) => OnProductClick?.Invoke(product);
                pic.Disposed += (s, e) => logo?.Dispose();
                nameLabel.Click += (s, e) => OnProductClick?.Invoke(product);
                priceLabel.Click += (s, e) => OnProductClick?.Invoke(product);
                // Top-docked controls added later sit above earlier ones, so adding price, name,
                // then picture stacks them picture, name, price from the top.
                panel.Controls.Add(priceLabel);
                panel.Controls.Add(nameLabel);
                panel.Controls.Add(pic);
                this.Controls.Add(panel);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The child controls are released by base.Dispose, which also raises the picture box's
            // Disposed event that frees the logo.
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
