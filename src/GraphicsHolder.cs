/*
 * Keeps one GDI+ Graphics per device context handle: the first request for a handle creates it,
 * later requests return the stored one, and Dispose releases them all and empties the store for
 * reuse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Dorlalix.P5.WPF.Utils
{
    public sealed class GraphicsHolder : IDisposable
    {
        Dictionary<long, Graphics> hdc2graphics = new Dictionary<long, Graphics>();
        public GraphicsHolder() { }

        public Graphics GetGraphics(IntPtr hdc)
        {
            Graphics graphics = null;
            // Keyed by the handle value as a 64-bit number.
            if (hdc2graphics.TryGetValue(hdc.ToInt64(), out graphics))
            {
                return graphics;
            }
            graphics = Graphics.FromHdc(hdc);
            hdc2graphics.Add(hdc.ToInt64(), graphics);
            return graphics;
        }

        public void Dispose()
        {
            foreach (Graphics graphics in hdc2graphics.Values)
                graphics.Dispose();
            hdc2graphics.Clear();
        }
    }
}
