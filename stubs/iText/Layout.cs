// Stand-in for the iText 7 layout API (iText.Layout.*), which no package registry here serves.
// The elements keep what the calling code sets on them; Document.Close hands them to
// iTextSharp.LGPLv2.Core (served), which writes the PDF: text, tables, fonts, colours, alignment, borders and images.
using iText.Kernel.Colors;
using Color = iText.Kernel.Colors.Color;
using HorizontalAlignment = iText.Layout.Properties.HorizontalAlignment;
using VerticalAlignment = iText.Layout.Properties.VerticalAlignment;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using Sharp = iTextSharp.text;
using SharpPdf = iTextSharp.text.pdf;

namespace iText.Layout.Properties
{
    public enum TextAlignment { LEFT, CENTER, RIGHT, JUSTIFIED }
    public enum VerticalAlignment { TOP, MIDDLE, BOTTOM }
    public enum HorizontalAlignment { LEFT, CENTER, RIGHT }

    public class UnitValue
    {
        public float Value { get; }
        public bool IsPercent { get; }
        private UnitValue(float value, bool percent) { Value = value; IsPercent = percent; }
        public static UnitValue CreatePercentValue(float value) => new UnitValue(value, true);
        public static UnitValue CreatePointValue(float value) => new UnitValue(value, false);
        public static UnitValue[] CreatePercentArray(float[] values) => values.Select(v => new UnitValue(v, true)).ToArray();
        public static UnitValue[] CreatePercentArray(int columns) => Enumerable.Range(0, columns).Select(_ => new UnitValue(100f / columns, true)).ToArray();
    }
}

namespace iText.Layout.Borders
{
    public class Border
    {
        public static readonly Border NO_BORDER = null;
        internal float Width { get; }
        internal Color Color { get; }
        protected Border(float width, Color color) { Width = width; Color = color; }
    }

    public class SolidBorder : Border
    {
        public SolidBorder(float width) : base(width, null) { }
        public SolidBorder(Color color, float width) : base(width, color) { }
    }
}

namespace iText.Layout
{
    // What an element (or its parent) sets; unset values come from the parent.
    public class ElementStyle
    {
        internal PdfFont Font; internal float? FontSize; internal bool? Bold; internal bool? Italic; internal Color FontColor;
        internal Color Background; internal TextAlignment? TextAlign; internal VerticalAlignment? VerticalAlign;
        internal HorizontalAlignment? HorizontalAlign; internal bool BorderSet; internal Border Border;
        internal float? MarginTop, MarginBottom, Padding;

        internal ElementStyle Under(ElementStyle parent) => new ElementStyle
        {
            Font = Font ?? parent.Font, FontSize = FontSize ?? parent.FontSize, Bold = Bold ?? parent.Bold, Italic = Italic ?? parent.Italic,
            FontColor = FontColor ?? parent.FontColor, TextAlign = TextAlign ?? parent.TextAlign,
        };

        internal Sharp.Font ToFont()
        {
            string name = Font?.Name ?? iText.IO.Font.Constants.StandardFonts.HELVETICA;
            int style = (Bold == true ? Sharp.Font.BOLD : 0) | (Italic == true ? Sharp.Font.ITALIC : 0);
            var baseFont = Font?.Encoding == null
                ? SharpPdf.BaseFont.CreateFont(name, SharpPdf.BaseFont.CP1252, SharpPdf.BaseFont.NOT_EMBEDDED)
                : SharpPdf.BaseFont.CreateFont(name, Font.Encoding, SharpPdf.BaseFont.EMBEDDED);
            return new Sharp.Font(baseFont, FontSize ?? 12, style, ToColor(FontColor) ?? Sharp.BaseColor.Black);
        }

        internal static Sharp.BaseColor ToColor(Color c) => c == null ? null : new Sharp.BaseColor(c.R, c.G, c.B);

        internal static int ToAlign(TextAlignment? a) => a switch
        {
            TextAlignment.CENTER => Sharp.Element.ALIGN_CENTER,
            TextAlignment.RIGHT => Sharp.Element.ALIGN_RIGHT,
            TextAlignment.JUSTIFIED => Sharp.Element.ALIGN_JUSTIFIED,
            _ => Sharp.Element.ALIGN_LEFT,
        };
    }

    public abstract class ElementPropertyContainer<T> where T : ElementPropertyContainer<T>
    {
        internal ElementStyle Style { get; } = new ElementStyle();
        private T Self => (T)this;

        public T SetFont(PdfFont font) { Style.Font = font; return Self; }
        public T SetFontSize(float size) { Style.FontSize = size; return Self; }
        public T SetBold() { Style.Bold = true; return Self; }
        public T SetItalic() { Style.Italic = true; return Self; }
        public T SetFontColor(Color color) { Style.FontColor = color; return Self; }
        public T SetBackgroundColor(Color color) { Style.Background = color; return Self; }
        public T SetTextAlignment(TextAlignment alignment) { Style.TextAlign = alignment; return Self; }
        public T SetVerticalAlignment(VerticalAlignment alignment) { Style.VerticalAlign = alignment; return Self; }
        public T SetHorizontalAlignment(HorizontalAlignment alignment) { Style.HorizontalAlign = alignment; return Self; }
        public T SetBorder(Border border) { Style.BorderSet = true; Style.Border = border; return Self; }
        public T SetMarginTop(float value) { Style.MarginTop = value; return Self; }
        public T SetMarginBottom(float value) { Style.MarginBottom = value; return Self; }
        public T SetPadding(float value) { Style.Padding = value; return Self; }
    }

    public interface IBlockElement
    {
        Sharp.IElement Render(ElementStyle inherited);
    }

    public class Document : IDisposable
    {
        private readonly PdfDocument _pdf;
        private readonly Kernel.Geom.PageSize _pageSize;
        private readonly List<IBlockElement> _elements = new List<IBlockElement>();
        private bool _closed;

        public Document(PdfDocument pdf) : this(pdf, null) { }
        public Document(PdfDocument pdf, Kernel.Geom.PageSize pageSize)
        {
            _pdf = pdf;
            _pageSize = pageSize;
            pdf.Layout = this;
        }

        public Document Add(IBlockElement element) { _elements.Add(element); return this; }

        public void Close()
        {
            if (_closed) return;
            _closed = true;
            var size = _pageSize ?? _pdf.DefaultPageSize;
            var doc = new Sharp.Document(new Sharp.Rectangle(size.Width, size.Height), 36, 36, 36, 36);
            var writer = SharpPdf.PdfWriter.GetInstance(doc, _pdf.Writer.Stream);
            writer.CloseStream = false;
            doc.Open();
            var root = new ElementStyle();
            foreach (var element in _elements)
                doc.Add(element.Render(root));
            // With no elements added, this stub still writes one page holding a blank paragraph,
            // unlike iText 7, which throws on closing a document that has no pages.
            if (_elements.Count == 0) doc.Add(new Sharp.Paragraph(" "));
            doc.Close();
            _pdf.Writer.Stream.Flush();
            _pdf.Writer.Dispose();
        }

        public void Dispose() => Close();
    }
}

namespace iText.Layout.Element
{
    public class Text : ElementPropertyContainer<Text>
    {
        internal string Content { get; }
        public Text(string text) { Content = text ?? string.Empty; }

        internal Sharp.Chunk Render(ElementStyle inherited)
        {
            var chunk = new Sharp.Chunk(Content, Style.Under(inherited).ToFont());
            if (Style.Background != null) chunk.SetBackground(ElementStyle.ToColor(Style.Background));
            return chunk;
        }
    }

    public class Paragraph : ElementPropertyContainer<Paragraph>, IBlockElement
    {
        private readonly List<object> _parts = new List<object>();

        public Paragraph() { }
        public Paragraph(string text) { _parts.Add(new Text(text)); }

        public Paragraph Add(Text text) { _parts.Add(text); return this; }
        public Paragraph Add(Image image) { _parts.Add(image); return this; }
        public Paragraph Add(string text) { _parts.Add(new Text(text)); return this; }

        public Sharp.IElement Render(ElementStyle inherited)
        {
            var style = Style.Under(inherited);
            var paragraph = new Sharp.Paragraph { Alignment = ElementStyle.ToAlign(style.TextAlign) };
            paragraph.Leading = (style.FontSize ?? 12) * 1.2f;
            foreach (var part in _parts)
            {
                if (part is Text text)
                {
                    var chunk = text.Render(style);
                    // The paragraph's background colour goes onto each text chunk that has none of
                    // its own, so only the text runs are shaded; iText 7 fills the paragraph's
                    // whole box instead.
                    if (text.Style.Background == null && Style.Background != null) chunk.SetBackground(ElementStyle.ToColor(Style.Background));
                    paragraph.Add(chunk);
                }
                else paragraph.Add(new Sharp.Chunk(((Image)part).ToImage(), 0, 0, true));
            }
            if (Style.MarginTop.HasValue) paragraph.SpacingBefore = Style.MarginTop.Value;
            paragraph.SpacingAfter = Style.MarginBottom ?? 4;
            return paragraph;
        }
    }

    public class Image : ElementPropertyContainer<Image>, IBlockElement
    {
        private readonly iText.IO.Image.ImageData _data;
        private float _scaleX = 1, _scaleY = 1;
        private float? _width, _height;
        private Sharp.Image _image;

        public Image(iText.IO.Image.ImageData data) { _data = data; }

        private Sharp.Image Loaded => _image ??= Sharp.Image.GetInstance(_data.Bytes);
        public float GetImageWidth() => Loaded.Width;
        public float GetImageHeight() => Loaded.Height;
        public Image Scale(float horizontal, float vertical) { _scaleX = horizontal; _scaleY = vertical; return this; }
        public Image ScaleToFit(float width, float height)
        {
            float factor = Math.Min(width / GetImageWidth(), height / GetImageHeight());
            return Scale(factor, factor);
        }
        public Image SetWidth(float width) { _width = width; return this; }
        public Image SetHeight(float height) { _height = height; return this; }

        internal Sharp.Image ToImage()
        {
            var image = Sharp.Image.GetInstance(Loaded);
            image.ScaleAbsolute(_width ?? GetImageWidth() * _scaleX, _height ?? GetImageHeight() * _scaleY);
            image.Alignment = Style.HorizontalAlign switch
            {
                HorizontalAlignment.CENTER => Sharp.Image.ALIGN_CENTER,
                HorizontalAlignment.RIGHT => Sharp.Image.ALIGN_RIGHT,
                _ => Sharp.Image.ALIGN_LEFT,
            };
            return image;
        }

        public Sharp.IElement Render(ElementStyle inherited) => ToImage();
    }

    public class Cell : ElementPropertyContainer<Cell>
    {
        private readonly int _rowspan, _colspan;
        private readonly List<IBlockElement> _content = new List<IBlockElement>();

        public Cell() : this(1, 1) { }
        public Cell(int rowspan, int colspan) { _rowspan = rowspan; _colspan = colspan; }

        public Cell Add(IBlockElement element) { _content.Add(element); return this; }

        internal SharpPdf.PdfPCell Render(ElementStyle inherited)
        {
            var style = Style.Under(inherited);
            var cell = new SharpPdf.PdfPCell { Rowspan = _rowspan, Colspan = _colspan, UseAscender = true };
            foreach (var element in _content) cell.AddElement(element.Render(style));
            if (_content.Count == 0) cell.AddElement(new Sharp.Paragraph(" "));
            // SetPadding here gives 3 points by default, and the top padding is always forced to
            // 0, even when SetPadding was called; iText 7 defaults to 2 points and applies
            // SetPadding to all four sides.
            cell.Padding = Style.Padding ?? 3;
            cell.PaddingTop = 0;
            if (Style.Background != null) cell.BackgroundColor = ElementStyle.ToColor(Style.Background);
            cell.VerticalAlignment = Style.VerticalAlign switch
            {
                VerticalAlignment.MIDDLE => Sharp.Element.ALIGN_MIDDLE,
                VerticalAlignment.BOTTOM => Sharp.Element.ALIGN_BOTTOM,
                _ => Sharp.Element.ALIGN_TOP,
            };
            if (Style.BorderSet)
            {
                if (Style.Border == null) cell.Border = Sharp.Rectangle.NO_BORDER;
                else
                {
                    cell.BorderWidth = Style.Border.Width;
                    if (Style.Border.Color != null) cell.BorderColor = ElementStyle.ToColor(Style.Border.Color);
                }
            }
            return cell;
        }
    }

    public class Table : ElementPropertyContainer<Table>, IBlockElement
    {
        private readonly float[] _widths;
        private readonly List<Cell> _header = new List<Cell>();
        private readonly List<Cell> _body = new List<Cell>();
        private bool _fullWidth;
        private UnitValue _width;

        public Table(float[] columnWidths) { _widths = columnWidths; }
        public Table(UnitValue[] columnWidths) { _widths = columnWidths.Select(w => w.Value).ToArray(); }
        public Table(int columns) { _widths = Enumerable.Repeat(1f, columns).ToArray(); }

        public Table UseAllAvailableWidth() { _fullWidth = true; return this; }
        public Table SetWidth(UnitValue width) { _width = width; return this; }
        public Table SetWidth(float width) { _width = UnitValue.CreatePointValue(width); return this; }

        public Table AddCell(Cell cell) { _body.Add(cell); return this; }
        public Table AddCell(string text) => AddCell(new Cell().Add(new Paragraph(text)));
        public Table AddCell(IBlockElement element) => AddCell(new Cell().Add(element));
        public Table AddHeaderCell(Cell cell) { _header.Add(cell); return this; }
        public Table AddHeaderCell(string text) => AddHeaderCell(new Cell().Add(new Paragraph(text)));
        public Table AddHeaderCell(IBlockElement element) => AddHeaderCell(new Cell().Add(element));

        public Sharp.IElement Render(ElementStyle inherited)
        {
            var style = Style.Under(inherited);
            var table = new SharpPdf.PdfPTable(_widths) { SpacingAfter = Style.MarginBottom ?? 4 };
            if (Style.MarginTop.HasValue) table.SpacingBefore = Style.MarginTop.Value;
            // A table without SetWidth or UseAllAvailableWidth takes 80 percent of the page width
            // here, while iText 7 sizes such a table to its content.
            if (_width != null && !_width.IsPercent) { table.TotalWidth = _width.Value; table.LockedWidth = true; }
            else table.WidthPercentage = _width?.Value ?? (_fullWidth ? 100 : 80);
            // Only LEFT and RIGHT are passed on; otherwise the table keeps iTextSharp's default of
            // centred, whereas iText 7 places tables at the left by default.
            if (Style.HorizontalAlign == HorizontalAlignment.LEFT) table.HorizontalAlignment = Sharp.Element.ALIGN_LEFT;
            else if (Style.HorizontalAlign == HorizontalAlignment.RIGHT) table.HorizontalAlignment = Sharp.Element.ALIGN_RIGHT;
            foreach (var cell in _header) table.AddCell(cell.Render(style));
            // Only one row is ever repeated as the header, however many rows the header cells
            // fill, while iText 7 repeats every header row.
            if (_header.Count > 0) table.HeaderRows = 1;
            foreach (var cell in _body) table.AddCell(cell.Render(style));
            table.CompleteRow();
            return table;
        }
    }
}
