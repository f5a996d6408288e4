// Stand-in for ZXing.Net.Bindings.SkiaSharp, which no package registry here serves:
// draws the modules of the code that ZXing.Net (served) encodes into a SkiaSharp bitmap,
// and hands a SkiaSharp bitmap's pixels to ZXing.Net's reader.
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

        /// <summary>
        /// This stub ignores options and content, so no text is drawn under the bars, unlike the
        /// SkiaSharp binding.
        /// </summary>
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
    public class SKBitmapLuminanceSource : BaseLuminanceSource
    {
        public SKBitmapLuminanceSource(SKBitmap bitmap) : base(bitmap.Width, bitmap.Height)
        {
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                {
                    var c = bitmap.GetPixel(x, y);
                    luminances[y * bitmap.Width + x] = (byte)((c.Red * 299 + c.Green * 587 + c.Blue * 114) / 1000);
                }
        }

        private SKBitmapLuminanceSource(byte[] luminances, int width, int height) : base(luminances, width, height) { }

        protected override LuminanceSource CreateLuminanceSource(byte[] newLuminances, int width, int height) =>
            new SKBitmapLuminanceSource(newLuminances, width, height);
    }

    public static class BarcodeReaderExtensions
    {
        public static Result Decode(this IBarcodeReaderGeneric reader, SKBitmap bitmap) => reader.Decode(new SKBitmapLuminanceSource(bitmap));
    }
}
