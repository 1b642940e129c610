using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Windows.Media.Color;
using ImageBrush = System.Windows.Media.ImageBrush;
using PixelFormats = System.Windows.Media.PixelFormats;
using Dorlalix.P5.Utils;

namespace Dorlalix.P5.WPF.Utils
{
    /// <summary>
    /// Класс, предоставляющий доступ к кисти. Объект этого класса обеспечивает сохранение
    /// ранее созданных кистей, при последующих запросах того же цвета кистей будут предоставлять сохраненные кисти, а новые кисти будут создаваться.
    /// </summary>
    public sealed class SolidColorBrushesHolder : Cache<int, SolidColorBrush>
    {
        /// <summary>
        /// Brushes are created from the packed int key, so equal colors share one cached brush.
        /// </summary>
        public SolidColorBrushesHolder() : base(CreateSolidColorBrush) { }

        public SolidColorBrush GetSolidColorBrush(System.Drawing.Color color)
        {
            // Packs A, R, G and B into one int, with A in the top byte; for example A=1, R=2, G=3,
            // B=4 gives 0x01020304.
            return Get(color.A * 256 * 256 * 256 + color.R * 256 * 256 + color.G * 256 + color.B);
        }

        private static SolidColorBrush CreateSolidColorBrush(int color)
        {
            // Unpacks in the reverse order of the packing: B is the low byte, and each shift by 8
            // exposes the next byte.
            byte b = (byte)(color % 256);
            color >>= 8;
            byte g = (byte)(color % 256);
            color >>= 8;
            byte r = (byte)(color % 256);

            // After two shifts only A*256+R is left, so one more shift leaves A.
            byte alpha = (byte)(color >> 8);

            return new SolidColorBrush(Color.FromArgb(alpha, r, g, b));
        }
    }

    /// <summary>
    /// Класс, предоставляющий доступ к картинке типа ImageBrush. Объект этоо класса обеспечивает сохранение
    /// ранее созданных картинок, при последующих запросах ранее созданной картинки будет предоставлена сохраненная картинка, а новые картинки будут создаваться.
    /// </summary>
    public sealed class ImageBrushHolder : Cache<Bitmap, ImageBrush>
    {
        /// <summary>
        /// One stream is reused for every conversion, and each call rewinds it before writing.
        /// </summary>
        private MemoryStream memoryStream = new MemoryStream();

        public ImageBrushHolder() : base(null)
        {
            // The creator is an instance method that uses memoryStream, so it cannot be passed to
            // the base constructor and is assigned here.
            this.valueCreator = new ValueCreator(CreateImageBrush);
        }

        private ImageBrush CreateImageBrush(Bitmap gdiBmp)
        {
            memoryStream.Seek(0, SeekOrigin.Begin);
            gdiBmp.Save(memoryStream, ImageFormat.Bmp);
            // Rewound again so the decoder reads the bitmap just written.
            memoryStream.Seek(0, SeekOrigin.Begin);
            // OnLoad decodes all pixels now, so the brush does not depend on the stream, which the
            // next call overwrites.
            BmpBitmapDecoder source = new BmpBitmapDecoder(memoryStream,
                BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            return new ImageBrush(source.Frames[0]);
        }
    }
}
