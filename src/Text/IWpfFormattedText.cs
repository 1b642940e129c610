using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Controls;

namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Formatted text that moves to and from WPF content. GetFormat and GetInlines read from a
    /// TextBlock or Paragraph. SetFormat and SetInlines write back to a TextBlock, a Paragraph or a
    /// BlockCollection. ClearInlinesProperty takes a single WpfFormatProperty, so each formatting
    /// aspect is cleared separately. ToPlainText drops all formatting.
    /// </summary>
    public interface IWpfFormattedText
    {
        /// <summary>
        /// Добавление текста к форматированному тексту
        /// </summary>
        /// <param name="txt">
        /// Добавляемый форматированный текст
        /// </param>
        void Append(IWpfFormattedText txt);

        /// <summary>
        /// Очищение свойства
        /// </summary>
        /// <param name="property">
        /// Очищаемое свойство
        /// </param>
        void ClearInlinesProperty(WpfFormatProperty property);

        /// <summary>
        /// Формат текста
        /// </summary>
        WpfTextFormat Format
        {
            get;
            set;
        }

        /// <summary>
        /// Размер шрифта
        /// </summary>
        double FontSize
        {
            get;
            set;
        }

        /// <summary>
        /// Извлечение форматов из текстового блока
        /// </summary>
        /// <param name="textBlock"> Текстовый блок </param>
        void GetFormat(TextBlock textBlock);
        
        /// <summary>
        /// Извлечение параметров строк текста из свойств параграфа
        /// </summary>
        /// <param name="paragraph"> Параграф </param>
        void GetFormat(Paragraph paragraph);

        /// <summary>
        /// Инициализация форматированного текста по текстовому блоку
        /// </summary>
        /// <param name="textBlock"> Текстовый блок </param>
        /// <param name="duplicateInlines"> Дублировать ли инлайны </param>
        void GetInlines(TextBlock textBlock, bool duplicateInlines);

        /// <summary>
        /// Инициализация инлайнов текста
        /// </summary>
        /// <param name="paragraph"> Параграф </param>
        /// <param name="duplicateInlines"> Дублировать ли инлайны </param>
        void GetInlines(Paragraph paragraph, bool duplicateInlines);

        /// <summary>
        /// Инлайны текста
        /// </summary>
        ICollection<Inline> Inlines { get; }

        /// <summary>
        /// Простой ли текст
        /// </summary>
        bool IsPlainText { get; }

        /// <summary>
        /// Установка в текстовый блок свойств форматированного текста
        /// </summary>
        /// <param name="textBlock"> Текстовый блок </param>
        void SetFormat(TextBlock textBlock);

        /// <summary>
        /// Установка в параграф свойств форматированного текста
        /// </summary>
        /// <param name="paragraph"> Параграф </param>
        void SetFormat(Paragraph paragraph);

        /// <summary>
        /// Установка в блоки свойств форматированного текста
        /// </summary>
        /// <param name="blocks"> Коллекция блоков </param>
        void SetInlines(BlockCollection blocks);

        /// <summary>
        /// Установка в текстовый блок текста форматированного текста
        /// </summary>
        /// <param name="textBlock"> Текстовый блок </param>
        void SetInlines(TextBlock textBlock);

        /// <summary>
        /// Получение неформатированного текста
        /// </summary>
        /// <returns> Неформатированный текст </returns>
        string ToPlainText();
    }
}
