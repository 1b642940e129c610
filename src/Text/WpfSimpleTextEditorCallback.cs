namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Функция обратного вызова для простого редактирования текста
    /// </summary>
    public interface WpfSimpleTextEditorCallback : WpfTextCallback
    {
        /// <summary>
        /// Конец редактирования текста
        /// </summary>
        void OnEndEdit();
    }
}
