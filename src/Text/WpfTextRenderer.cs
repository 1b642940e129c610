/*
 * Measures and draws formatted text by loading it into one reused TextBlock hosted by a
 * WpfRenderer. Every public operation first calls Show to replace the block's content and format.
 * It then either measures the block or sizes its host to a target rectangle in millimetres and
 * hands off to the renderer: to a device context, through GDI+ with a matrix, or to a PNG stream.
 * Because that single block holds all the state, calls must not overlap. ScaleX and ScaleY are
 * kept in the block's ScaleTransform, and the host size is divided by them.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Измерение и визуализация форматированного текста (однопоточный).
    /// </summary>
    public sealed class WpfTextRenderer : IWpfTextRenderer
    {
        private TextBlock textBlock;
        private WpfRenderer renderer;

        public WpfTextRenderer()
        {
            textBlock = new TextBlock();
            // ScaleX and ScaleY cast RenderTransform to ScaleTransform, so this transform is where
            // they are stored. If it were replaced with another transform type, the cast would
            // yield null and those properties would throw.
            textBlock.RenderTransform = new ScaleTransform(1, 1);
            renderer = new WpfRenderer(textBlock);
        }

        /// <summary>
        /// Показать текст в текстовом блоке
        /// </summary>
        private void Show(IWpfFormattedText text)
        {
            // Clears the inlines and any local font size left from the previous text before the
            // new content and format are applied, so nothing carries over between calls.
            textBlock.Inlines.Clear();
            textBlock.ClearValue(TextBlock.FontSizeProperty);
            text.GetInlines(textBlock, true);
            text.GetFormat(textBlock);
            // A direct cast, so TrimMode's numeric values must line up with those of TextTrimming.
            textBlock.TextTrimming = (TextTrimming)TrimMode;
        }

        private SizeF Measure(System.Windows.Size available)
        {
            // DesiredSize is in WPF units of 1/96 inch and is narrowed to float.
            textBlock.Measure(available);
            return new SizeF((float)textBlock.DesiredSize.Width, (float)textBlock.DesiredSize.Height);
        }

        /// <summary>
        /// Размер элемента по области отрисовки в миллиметрах
        /// </summary>
        private void SizeTo(RectangleF rect, PointF dpiFactor)
        {
            // Converts millimetres to host pixels. With a DPI of 96, a factor of 1 and a scale of
            // 1, a 25.4 mm width gives 96; with ScaleX 2 it gives 48. The int cast truncates.
            renderer.ElementHost.Width = (int)((rect.Width * WpfRenderer.DPI * dpiFactor.X) / 25.4f / ScaleX);
            renderer.ElementHost.Height = (int)((rect.Height * WpfRenderer.DPI * dpiFactor.Y) / 25.4f / ScaleY);
            // Forces layout at the new host size so that rendering uses it.
            textBlock.UpdateLayout();
        }

        private void SizeTo(IntPtr hdc, RectangleF rect)
        {
            // The Graphics is created only to read the device's DPI factor and is disposed at
            // once.
            using (Graphics graphics = Graphics.FromHdc(hdc))
                SizeTo(rect, WpfRenderer.GetDpiFactor(graphics));
        }

        public SizeF MeasureText(IWpfFormattedText text)
        {
            Show(text);
            // An unbounded available size yields the text's natural, unwrapped size.
            return Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
        }

        public SizeF MeasureText(IWpfFormattedText text, SizeF Size)
        {
            // When MeasureWrappedText is false, the Size argument is ignored.
            if (!MeasureWrappedText)
                return MeasureText(text);
            Show(text);
            return Measure(new System.Windows.Size(Size.Width, Size.Height));
        }

        public void RenderText(IWpfFormattedText text, IntPtr hdc, RectangleF rect, RectangleF clipRect)
        {
            Show(text);
            // The order matters: content first, then sizing, so that the layout done in SizeTo
            // covers the new text.
            SizeTo(hdc, rect);
            renderer.Render(hdc, rect, clipRect);
        }

        public void TransformRenderText(IWpfFormattedText text, IntPtr hdc, RectangleF rect, System.Drawing.Drawing2D.Matrix Matrix)
        {
            Show(text);
            SizeTo(hdc, rect);
            // rect is passed both as the area and as the clip.
            renderer.RenderGdi(hdc, rect, rect, Matrix);
        }

        public MemoryStream RenderTextToPng(IWpfFormattedText text, float DpiX, float DpiY, RectangleF rect)
        {
            Show(text);
            // The DPI factor comes from the given DpiX and DpiY rather than from a device.
            SizeTo(rect, WpfRenderer.GetDpiFactor(DpiX, DpiY));
            return renderer.RenderWpfToPng(DpiX, DpiY, rect);
        }

        public double ScaleX
        {
            get { return (textBlock.RenderTransform as ScaleTransform).ScaleX; }
            set { (textBlock.RenderTransform as ScaleTransform).ScaleX = value; }
        }

        public double ScaleY
        {
            get { return (textBlock.RenderTransform as ScaleTransform).ScaleY; }
            set { (textBlock.RenderTransform as ScaleTransform).ScaleY = value; }
        }

        public TrimMode TrimMode { get; set; }

        public bool MeasureWrappedText { get; set; }

        public RenderMode RenderMode
        {
            get { return renderer.RenderMode; }
            set { renderer.RenderMode = value; }
        }

        public void Dispose()
        {
            renderer.Dispose();
        }
    }
}
