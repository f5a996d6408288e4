// Stand-in for ZXing.Net.Bindings.SkiaSharp, which no package registry here serves:
// draws the modules of the code that ZXing.Net (served) encodes into a SkiaSharp bitmap.
using SkiaSharp;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing.SkiaSharp.Rendering
{
    public class SKBitmapRenderer : IBarcodeRenderer<SKBitmap>
    {
        public SKColor Foreground { get; set; } = SKColors.Black;
        public SKColor Background { get; set; } = SKColors.White;

        public SKBitmap Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

        public SKBitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var bitmap = new SKBitmap(matrix.Width, matrix.Height);
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    bitmap.SetPixel(x, y, matrix[x, y] ? Foreground : Background);
            return bitmap;
        }
    }
}

namespace ZXing.SkiaSharp
{
    // AddEditUnitsForm imports this namespace; the renderer lives in ZXing.SkiaSharp.Rendering.
    internal static class SkiaSharpNamespace { }
}
