namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Команда, выполняемая редактором WPF текста
    /// </summary>
    public enum ApplicationCommand
    {
        /// <summary>
        /// Скопировать выделенный текст
        /// </summary>
        apCopy,
        /// <summary>
        /// Вставить текст / объект
        /// </summary>
        apPaste,
        /// <summary>
        /// Вырезать выделенный текст / объект
        /// </summary>
        apCut,
        /// <summary>
        /// Отменить последнее действие
        /// </summary>
        apUndo,
        /// <summary>
        /// Выполнить последнее отмененное действие
        /// </summary>
        apRedo,
        /// <summary>
        /// Выделить весь текст
        /// </summary>
        apSelectAll,
        /// <summary>
        /// Форматирование
        /// </summary>
        apFormat
    }
}
