using System.Windows.Media.Imaging;
using System.Windows.Media;
using Dorlalix.P5.Utils;

namespace Dorlalix.P5.WPF.Utils
{
    public sealed class RenderTargetBitmapHolder : Cache<ulong, RenderTargetBitmap>
    {
        const int MULTIPLIER = 8192;

        public RenderTargetBitmapHolder()
            : base(CreateBitmap)
        {
        }

        public RenderTargetBitmap GetBitmap(int width, int height, int dpiX, int dpiY)
        {
            return Get((ulong)width + (ulong)height * (ulong)MULTIPLIER + (ulong)dpiX * (ulong)MULTIPLIER * (ulong)MULTIPLIER + (ulong)dpiY * (ulong)MULTIPLIER * (ulong)MULTIPLIER * (ulong)MULTIPLIER);
        }

        private static RenderTargetBitmap CreateBitmap(ulong hash)
        {
            ulong w = hash % (ulong)MULTIPLIER;
            hash /= (ulong)MULTIPLIER;
            ulong h = hash % (ulong)MULTIPLIER;
            hash /= (ulong)MULTIPLIER;
            ulong dpiX = hash % (ulong)MULTIPLIER;
            hash /= (ulong)MULTIPLIER;
            ulong dpiY = hash % (ulong)MULTIPLIER;
            if (w <= 0)
                w = 1;

            if (h <= 0)
                h = 1;

            return new RenderTargetBitmap((int)w, (int)h, dpiX, dpiY, PixelFormats.Pbgra32);
        }
    }
}
