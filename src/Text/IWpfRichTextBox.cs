using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Rich text editor hosted inside a native window. SetParentWnd attaches it within a rectangle
    /// and ReleaseParentWnd detaches it. It can also measure its text and render to a device
    /// context or a PNG stream, and RenderMode picks WPF or GDI+ drawing. Its document moves in and
    /// out as XAML text through LoadFlowDocument and SaveFlowDocument. Callback receives editor
    /// events such as selection, text, key and focus changes. Colors and sizes use System.Drawing
    /// types, while Width, Height and the scales are doubles. It is IDisposable, so dispose it when
    /// done.
    /// </summary>
    public interface IWpfRichTextBox : IDisposable
    {
        /// <summary>
        /// Установка фокуса
        /// </summary>
        void Activate();
        
        /// <summary>
        /// Цвет фона
        /// </summary>
        System.Drawing.Color Background { get; set; }

        /// <summary>
        /// Команда вызова действий в текстовом редакторе
        /// </summary>
        WpfTextCallback Callback { get; set; }

        /// <summary>
        /// Выполнение команды над текстом
        /// </summary>
        void ExecuteCommand(ApplicationCommand command);

        /// <summary>
        /// Высота области рендеринга
        /// </summary>
        double Height { get; set; }

        /// <summary>
        /// Обновление представления
        /// </summary>
        void InvalidateDocument();

        /// <summary>
        /// Загрузка документа из XAML-описания
        /// </summary>
        /// <param name="xaml"> XAML-описание документа </param>
        void LoadFlowDocument(string xaml);

        /// <summary>
        /// Измерение размера текста
        /// </summary>
        /// <param name="Size"> Область измерения </param>
        /// <returns> Размер текста </returns>
        System.Drawing.SizeF MeasureText(System.Drawing.SizeF Size);

        /// <summary>
        /// Отсоединение от родительского окна
        /// </summary>
        void ReleaseParentWnd();

        /// <summary>
        /// Режим визуализации
        /// </summary>
        RenderMode RenderMode { get; set; }

        /// <summary>
        /// Отрисовка в контекст устройства
        /// </summary>
        /// <param name="hdc"> Контекст устройства </param>
        /// <param name="rect"> Область отрисовки </param>
        /// <param name="clipRect"> Область отсечения </param>
        void RenderToHdc(IntPtr hdc, System.Drawing.RectangleF rect, System.Drawing.RectangleF clipRect);

        /// <summary>
        /// Визуализация в Png
        /// </summary>
        /// <param name="DpiX"> Горизонтальное разрешение </param>
        /// <param name="DpiY"> Вертикальное разрешение </param>
        /// <param name="rect"> Область отрисовки </param>
        /// <returns> Поток с изображением </returns>
        System.IO.MemoryStream RenderToPng(float DpiX, float DpiY, System.Drawing.RectangleF rect);

        /// <summary>
        /// Сохранение документа в XAML-описание
        /// </summary>
        /// <returns> XAML-описание документа </returns>
        string SaveFlowDocument();

        /// <summary>
        /// Масштабирование в горизонтальном направлении
        /// </summary>
        double ScaleX { get; set; }

        /// <summary>
        /// Масштабирование в вертикальном направлении
        /// </summary>
        double ScaleY { get; set; }

        /// <summary>
        /// Текущее выделение
        /// </summary>
        WpfTextSelection Selection { get; }
        
        /// <summary>
        /// Присоединение к родительскому окну
        /// </summary>
        /// <param name="hwndParent">
        /// Дескриптор родительского окна
        /// </param>
        /// <param name="rect"> Область размещения </param>
        void SetParentWnd(IntPtr hwndParent, System.Drawing.Rectangle rect);

        /// <summary>
        /// Ширина области рендеринга
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// Хост - хранитель возвращаемого значения
        /// </summary>
        WpfHost WpfHost { get; }
    }
}
