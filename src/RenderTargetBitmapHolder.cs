/*
 * Supplies RenderTargetBitmaps by size and DPI: GetBitmap packs four integers into one ulong key
 * for the Cache base, and CreateBitmap, passed to the base as its creator, unpacks a key into a
 * Pbgra32 bitmap.
 */
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Dorlalix.P5.Utils;

namespace Dorlalix.P5.WPF.Utils
{
    public sealed class RenderTargetBitmapHolder : Cache<ulong, RenderTargetBitmap>
    {
        const ulong MULTIPLIER = 8192;

        public RenderTargetBitmapHolder()
            : base(CreateBitmap)
        {
        }

        public RenderTargetBitmap GetBitmap(int width, int height, int dpiX, int dpiY)
        {
            // Each field gets 13 bits; 100x50 at 96 DPI packs to 100 + 50·8192 + 96·8192² +
            // 96·8192³, which CreateBitmap reads back as 100, 50, 96, 96.
            return Get((ulong)width + (ulong)height * MULTIPLIER + (ulong)dpiX * MULTIPLIER * MULTIPLIER + (ulong)dpiY * MULTIPLIER * MULTIPLIER * MULTIPLIER);
        }

        private static RenderTargetBitmap CreateBitmap(ulong hash)
        {
            ulong w = hash % MULTIPLIER;
            hash /= MULTIPLIER;
            ulong h = hash % MULTIPLIER;
            hash /= MULTIPLIER;
            ulong dpiX = hash % MULTIPLIER;
            hash /= MULTIPLIER;
            ulong dpiY = hash % MULTIPLIER;
            // A zero side is raised to 1 pixel.
            if (w <= 0)
                w = 1;

            if (h <= 0)
                h = 1;

            return new RenderTargetBitmap((int)w, (int)h, dpiX, dpiY, PixelFormats.Pbgra32);
        }
    }
}
