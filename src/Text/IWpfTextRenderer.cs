using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Markup;
using System.IO;
using System.Windows.Threading;
using System.Drawing;
using Dorlalix.P5.WPF.Utils;
using System.Drawing.Drawing2D;

namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Measures and draws IWpfFormattedText without an editor. RenderText draws into rect clipped
    /// by clipRect. TransformRenderText takes a System.Drawing Matrix and no clip rectangle.
    /// RenderTextToPng returns the image as a stream. TrimMode, MeasureWrappedText, RenderMode and
    /// the scales are settable state.
    /// </summary>
    public interface IWpfTextRenderer : IDisposable
    {
        /// <summary>
        /// Расчет размера текста
        /// </summary>
        System.Drawing.SizeF MeasureText(IWpfFormattedText text);

        /// <summary>
        /// Расчет размера текста
        /// </summary>
        System.Drawing.SizeF MeasureText(IWpfFormattedText text, System.Drawing.SizeF Size);

        /// <summary>
        /// Визуализация текста в контекст устройства
        /// </summary>
        void RenderText(IWpfFormattedText text, IntPtr hdc, RectangleF rect, RectangleF clipRect);

        /// <summary>
        /// Визуализация текста в контекст устройства с применением матрицы преобразования
        /// </summary>
        void TransformRenderText(IWpfFormattedText text, IntPtr hdc, RectangleF rect, System.Drawing.Drawing2D.Matrix Matrix);

        /// <summary>
        /// Визуализация текста в png
        /// </summary>
        System.IO.MemoryStream RenderTextToPng(IWpfFormattedText text, 
            float DpiX, float DpiY, System.Drawing.RectangleF rect);

        /// <summary>
        /// Горизонтальное масштабирование
        /// </summary>
        double ScaleX { get; set; }
        /// <summary>
        /// Вертикальное масштабирование
        /// </summary>
        double ScaleY { get; set; }
        
        /// <summary>
        /// Режим обрезания текста
        /// </summary>
        TrimMode TrimMode { get; set; }

        /// <summary>
        /// Измерять ли перенесенный в пределах границ текст
        /// </summary>
        bool MeasureWrappedText { get; set; }

        /// <summary>
        /// Отрисовка текста через GDI+ или WPF
        /// </summary>
        RenderMode RenderMode { get; set; }
    }
}
