/*
 * Draws each data cell of the grid's "Edit" column as a blue filled button with a centred white
 * "Edit" label. Header cells and all other columns keep the grid's default painting. The grid
 * paints only the background and border before the custom drawing.
 */
using System.Drawing;
using Color = System.Drawing.Color;
using System.Windows.Forms;
using ClosedXML.Excel;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using Guna.UI2.WinForms;
using System.Drawing.Drawing2D;
using CsvHelper;
using CsvHelper.Configuration;

namespace Velnerio.reports
{
    public partial class AccountReportControl : UserControl
    {
        private void DgvTransactions_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // An index of -1 marks a header cell, and header cells are skipped.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            string colName = dgvTransactions.Columns[e.ColumnIndex].Name;
            string text = "";
            // Gray is never drawn, because any column other than "Edit" returns before painting.
            Color bgColor = Color.Gray;
            if (colName == "Edit")
            {
                text = "Edit";
                bgColor = Color.FromArgb(0, 123, 255);
            }
            else
                return;

            // Draw background and borders of the cell.
            e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);
            // Calculate a small rectangle within the cell bounds.
            System.Drawing.Rectangle btnRect = new System.Drawing.Rectangle(e.CellBounds.X + 2, e.CellBounds.Y + 2, e.CellBounds.Width - 4, e.CellBounds.Height - 4);
            // The button is inset 2 pixels on each side, so an 80x24 cell gets a 76x20 button at
            // offset (2,2).
            using (Brush backBrush = new SolidBrush(bgColor))
                e.Graphics.FillRectangle(backBrush, btnRect);
            using (Brush textBrush = new SolidBrush(Color.White))
            using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                e.Graphics.DrawString(text, dgvTransactions.Font, textBrush, btnRect, sf);

            // Marking the event handled stops the grid from painting its default cell content over
            // the button.
            e.Handled = true;
        }
    }
}
