// Stand-in for the iText 7 kernel API (iText.Kernel.*, iText.IO.*), which no package registry here serves.
// Only the members Velnerio's files call; the PDF itself is written by iTextSharp.LGPLv2.Core (see Layout.cs).
using System.IO;

namespace iText.Kernel.Pdf
{
    public class PdfWriter : IDisposable
    {
        internal Stream Stream { get; }
        public PdfWriter(string filename) { Stream = new FileStream(filename, FileMode.Create, FileAccess.Write); }
        public PdfWriter(Stream stream) { Stream = stream; }
        public void Dispose() => Stream.Dispose();
    }

    public class PdfDocument : IDisposable
    {
        internal PdfWriter Writer { get; }
        internal iText.Kernel.Geom.PageSize DefaultPageSize { get; private set; } = iText.Kernel.Geom.PageSize.A4;
        internal iText.Layout.Document Layout { get; set; }

        public PdfDocument(PdfWriter writer) { Writer = writer; }
        public void SetDefaultPageSize(iText.Kernel.Geom.PageSize pageSize) => DefaultPageSize = pageSize;
        /// <summary>
        /// With no Layout set this closes nothing, not even the writer's stream, while iText's
        /// PdfDocument.Close writes the PDF and closes the writer.
        /// </summary>
        public void Close() => Layout?.Close();
        public void Dispose() => Close();
    }
}

namespace iText.Kernel.Geom
{
    public class PageSize
    {
        public float Width { get; }
        public float Height { get; }
        public PageSize(float width, float height) { Width = width; Height = height; }
        public static readonly PageSize A4 = new PageSize(595, 842);
        public PageSize Rotate() => new PageSize(Height, Width);
    }
}

namespace iText.Kernel.Colors
{
    public class Color
    {
        public int R { get; }
        public int G { get; }
        public int B { get; }
        protected Color(int r, int g, int b) { R = r; G = g; B = b; }
    }

    public class DeviceRgb : Color
    {
        public DeviceRgb(int r, int g, int b) : base(r, g, b) { }
        /// <summary>
        /// Truncates to whole 0–255 steps (0.5f gives 127), while iText keeps the float components.
        /// </summary>
        public DeviceRgb(float r, float g, float b) : base((int)(r * 255), (int)(g * 255), (int)(b * 255)) { }
    }

    public static class ColorConstants
    {
        public static readonly Color BLACK = new DeviceRgb(0, 0, 0);
        public static readonly Color WHITE = new DeviceRgb(255, 255, 255);
        public static readonly Color GRAY = new DeviceRgb(128, 128, 128);
        public static readonly Color LIGHT_GRAY = new DeviceRgb(192, 192, 192);
        public static readonly Color DARK_GRAY = new DeviceRgb(64, 64, 64);
        public static readonly Color BLUE = new DeviceRgb(0, 0, 255);
        public static readonly Color RED = new DeviceRgb(255, 0, 0);
        public static readonly Color GREEN = new DeviceRgb(0, 255, 0);
    }
}

namespace iText.Kernel.Font
{
    public class PdfFont
    {
        internal string Name { get; }
        internal string Encoding { get; }
        internal PdfFont(string name, string encoding = null) { Name = name; Encoding = encoding; }
    }

    public static class PdfFontFactory
    {
        /// <summary>
        /// Accepts any name without loading a font, where iText fails on a font it cannot find.
        /// </summary>
        public static PdfFont CreateFont(string name) => new PdfFont(name);
        public static PdfFont CreateFont(string fontFile, string encoding) => new PdfFont(fontFile, encoding);
        public static PdfFont CreateFont() => new PdfFont(iText.IO.Font.Constants.StandardFonts.HELVETICA);
    }
}

namespace iText.IO.Font.Constants
{
    public static class StandardFonts
    {
        public const string HELVETICA = "Helvetica";
        public const string HELVETICA_BOLD = "Helvetica-Bold";
        public const string TIMES_ROMAN = "Times-Roman";
        public const string TIMES_BOLD = "Times-Bold";
        public const string COURIER = "Courier";
    }
}

namespace iText.IO.Image
{
    public class ImageData
    {
        internal byte[] Bytes { get; }
        internal ImageData(byte[] bytes) { Bytes = bytes; }
    }

    public static class ImageDataFactory
    {
        public static ImageData Create(string filename) => new ImageData(File.ReadAllBytes(filename));
        /// <summary>
        /// Keeps the bytes unchecked, while iText parses them and throws on an image format it does
        /// not recognise.
        /// </summary>
        public static ImageData Create(byte[] bytes) => new ImageData(bytes);
    }
}

// Namespaces that some files import without using a type from them.
namespace iText.IO.Font { internal static class FontNamespace { } }
namespace iText.Kernel.Pdf.Action { internal static class ActionNamespace { } }
namespace iText.Kernel.Pdf.Canvas { internal static class CanvasNamespace { } }
namespace iText.Kernel.Pdf.Canvas.Draw { internal static class DrawNamespace { } }
namespace iText.Kernel.Pdf.Annot { internal static class AnnotNamespace { } }
namespace iText.Kernel.Pdf.Layer { internal static class LayerNamespace { } }
namespace iText.Kernel.Pdf.Extgstate { internal static class ExtgstateNamespace { } }
namespace iText.Kernel.Utils { internal static class UtilsNamespace { } }
namespace iText.Layout.Splitting { internal static class SplittingNamespace { } }
namespace iText.StyledXmlParser.Jsoup.Parser { internal static class ParserNamespace { } }
