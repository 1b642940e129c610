namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Свойство форматирования текста
    /// </summary>
    public enum WpfFormatProperty
    {
        /// <summary>
        /// Шрифт
        /// </summary>
        wfpFontFamily, 
        
        /// <summary>
        /// Полужирное начертание
        /// </summary>
        wfpBold, 
        
        /// <summary>
        /// Наклонное начертание
        /// </summary>
        wfpItalic, 
        
        /// <summary>
        /// Подчерк
        /// </summary>
        wfpUnderline, 
        
        /// <summary>
        /// Размер шрифта
        /// </summary>
        wfpFontSize, 
        
        /// <summary>
        /// Цвет текста
        /// </summary>
        wfpForeground,
        
        /// <summary>
        /// Цвет фона
        /// </summary>
        wfpBackground,
        
        /// <summary>
        /// Выравнивание по базовой линии
        /// </summary>
        wfpBaselineAlignment,
        
        /// <summary>
        /// Перечеркнутый текст
        /// </summary>
        wfpStrikethrough,
        
        /// <summary>
        /// Линия над текстом
        /// </summary>
        wfpOverline
    }
}
