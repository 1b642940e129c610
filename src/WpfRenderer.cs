/*
 * Draws a hosted WPF element onto a GDI device context in millimetre page units, either by turning
 * it into a PNG bitmap or by converting it to a vector Drawing and replaying that into Graphics.
 * Render picks the path from RenderMode. Both raster methods overwrite one shared memoryStream, so
 * an instance should not render from two threads at once. Static helpers treat more than 180 DPI
 * on either axis as a printer and scale screen DPI against 96.
 */
using System;
using System.Linq;
using System.Windows;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using Win = System.Windows;
using Controls = System.Windows.Controls;
using Shapes = System.Windows.Shapes;
using Media = System.Windows.Media;
using Forms = System.Windows.Forms;
using Drawing = System.Drawing;
using Dorlalix.P5.WPF.Utils.Wpf2Gdi;
using System.IO;

namespace Dorlalix.P5.WPF.Utils
{
  /// <summary>Обёртка для элемента WPF, позволяющая отрисовать его на GDI-плоскость. </summary>
  public sealed class WpfRenderer : IDisposable
  {
    /// <summary>Стандартное разрешение DPI (WPF воспринимает его как 96DPI, что рассматривается как единица). </summary>
    public const float DPI = 96;

    /// <summary>
    /// Gives the element a host control; disposed in Dispose.
    /// </summary>
    private System.Windows.Forms.Integration.ElementHost elementHost;
    private GraphicsHolder graphicsHolder = new GraphicsHolder();
    private RenderTargetBitmapHolder renderTargetBitmapHolder = new RenderTargetBitmapHolder();
    private System.Windows.FrameworkElement wpfElement;
    /// <summary>
    /// Shared buffer, cleared and rewritten on each raster render.
    /// </summary>
    private MemoryStream memoryStream = new MemoryStream();
    /// <summary>Создаёт новый экземпляр класса <c>WpfRenderer</c>. </summary>
    /// <param name="wpfElement">Элемент интерфейса WPF для рендеринга в GDI-плоскость. </param>
    public WpfRenderer(System.Windows.FrameworkElement wpfElement)
    {
      this.wpfElement = wpfElement;
      
      elementHost = new System.Windows.Forms.Integration.ElementHost();
      elementHost.BackColorTransparent = true;
      elementHost.Child = wpfElement;
      elementHost.Parent = null; // Чтобы при старте не было ошибок Cross-Thread Operation
      // Creates the host control now instead of when it is first shown.
      elementHost.CreateControl();
    }

    public System.Windows.Forms.Integration.ElementHost ElementHost
    {
      get { return elementHost; }
    }

    public RenderMode RenderMode
    { 
      get; set; 
    }


    #region Refactored from PrintingSimple
    /// <summary>
    /// Обобщенный вызов для рендеринга по GDI или через WPF.
    /// </summary>
    public void Render(IntPtr hdc, System.Drawing.RectangleF rect, System.Drawing.RectangleF clipRect)
    {
      // Any mode other than rmWpf takes the vector GDI path.
      switch (RenderMode)
      {
        case RenderMode.rmWpf:
          RenderWpf(hdc, rect, clipRect);
          break;
        default:
          RenderGdi(hdc, rect, clipRect);
          break;
      }
    }
    public void RenderWpf(IntPtr hdc, System.Drawing.RectangleF rect, System.Drawing.RectangleF clipRect)
    {
      //Частная проверка
      if (rect.Bottom - rect.Top < 1)
        return;
      using (Drawing.Graphics graphics = Drawing.Graphics.FromHdc(hdc))
      {
        //Запись размеров в миллиметрах
        graphics.PageUnit = Drawing.GraphicsUnit.Millimeter;
        // Pixel size is millimetres times DPI divided by 25.4, truncated; a 50 mm width at 300 DPI
        // gives 590 pixels.
        RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)(rect.Width * graphics.DpiX / 25.4f), (int)(rect.Height * graphics.DpiY / 25.4f), graphics.DpiX, graphics.DpiY, System.Windows.Media.PixelFormats.Pbgra32);
        renderBitmap.Render(wpfElement);
        PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
        pngEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));
        // Rewinding and truncating drops bytes left over from a larger earlier image.
        memoryStream.Seek(0, SeekOrigin.Begin);
        memoryStream.SetLength(0);
        pngEncoder.Save(memoryStream);
        using (var tmpBitmap = new Drawing.Bitmap(memoryStream))
        {
          // Drawing is limited to clipRect, and the clip is reset before the Graphics is disposed.
          graphics.SetClip(clipRect); graphics.DrawImage(tmpBitmap, rect.Location); graphics.ResetClip();
        }
      }
    }
		/// <summary>
		/// A height under one unit yields an empty stream.
		/// </summary>
		public MemoryStream RenderWpfToPng(float DpiX, float DpiY, System.Drawing.RectangleF rect)
		{
			//Частная проверка
			if (rect.Bottom - rect.Top < 1)
				return new MemoryStream();
				RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)(rect.Width * DpiX / 25.4f), (int)(rect.Height * DpiY / 25.4f), DpiX, DpiY, System.Windows.Media.PixelFormats.Pbgra32);
				renderBitmap.Render(wpfElement);
				PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
				pngEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));
				memoryStream.Seek(0, SeekOrigin.Begin);
				memoryStream.SetLength(0);
				pngEncoder.Save(memoryStream);
				// Copies the bytes into a read-only stream, so the caller's result is not changed
				// by later renders into the shared buffer.
				return new MemoryStream(memoryStream.ToArray(), false);
		}
		private void _RenderGdi(System.Drawing.Graphics g, IntPtr hdc, System.Drawing.RectangleF rect, System.Drawing.RectangleF clipRect)
		{
			double oldMinHeight;
			double oldMinWidth;
			
			oldMinHeight = wpfElement.MinHeight;
			oldMinWidth = wpfElement.MinWidth;
			
			// Pins the minimum size to the current size while the drawing is captured; the old
			// values are put back at the end.
			wpfElement.MinHeight = wpfElement.ActualHeight;
			wpfElement.MinWidth = wpfElement.ActualWidth;
			
			Media.Drawing drawing = WpfGdiRenderer.GetDrawingFromXaml(wpfElement); //CPU время
			
			g.SetClip(clipRect);
			// Maps a rect-sized area starting at zero onto rect in millimetres, so the drawing
			// starts at rect.Location at 1:1 scale.
			var gc = g.BeginContainer(rect, new System.Drawing.RectangleF(0, 0, rect.Width, rect.Height), Drawing.GraphicsUnit.Millimeter);
			WpfGdiRenderer.RenderDrawingToGraphics(drawing, g); //CPU время
			g.EndContainer(gc);
			g.ResetClip();
			
			wpfElement.MinHeight = oldMinHeight;
			wpfElement.MinWidth = oldMinWidth;
		}

		public void RenderGdi(IntPtr hdc, System.Drawing.RectangleF rect, System.Drawing.RectangleF clipRect)
		{
			//Частная проверка
			if (rect.Bottom - rect.Top < 1)
				return;
			using (Drawing.Graphics graphics = Drawing.Graphics.FromHdc(hdc))
			{
				//Запись размеров в миллиметрах
				graphics.PageUnit = Drawing.GraphicsUnit.Millimeter;
				_RenderGdi(graphics, hdc, rect, clipRect);
			}
		}
		/// <summary>
		/// Same as the overload above, but first applies Matrix as the page transform.
		/// </summary>
		public void RenderGdi(IntPtr hdc, System.Drawing.RectangleF rect, System.Drawing.RectangleF clipRect, System.Drawing.Drawing2D.Matrix Matrix)
		{
			//Частная проверка
			if (rect.Bottom - rect.Top < 1)
				return;
			using (Drawing.Graphics graphics = Drawing.Graphics.FromHdc(hdc))
			{
				//Запись размеров в миллиметрах
				graphics.PageUnit = Drawing.GraphicsUnit.Millimeter;
				graphics.Transform = Matrix;
				_RenderGdi(graphics, hdc, rect, clipRect);
			}
		}
    /// <summary>Освобождает ресурсы, занятые данным объектом. </summary>
    public void Dispose()
    {
      // Releases the host control and the graphics holder.
      this.elementHost.Dispose();
      this.graphicsHolder.Dispose();
    }

    public static bool IsPrinter( float DpiX , float DpiY )
    {
      // For example, a 96 DPI screen is not a printer, while a 300 DPI device is.
      return DpiX > 180 || DpiY > 180;
    }

    public static bool IsPrinter( Drawing.Graphics graphics )
    {
      return IsPrinter( graphics.DpiX, graphics.DpiY );
    }

    public static System.Drawing.PointF GetDpiFactor( float DpiX , float DpiY )
    {
      if ( IsPrinter( DpiX , DpiY ) )
        return new System.Drawing.PointF( 1 , 1 );
      // A 144 DPI screen gives a factor of 1.5; printers always get 1.
      return new System.Drawing.PointF( DpiX / DPI , DpiY / DPI );
    }

    public static System.Drawing.PointF GetDpiFactor( Drawing.Graphics graphics )
    {
      return GetDpiFactor( graphics.DpiX , graphics.DpiY );
    }
    #endregion
  }//class
}//namespace
