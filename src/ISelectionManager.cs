namespace Dorlalix.P5.WPF.Utils
{
    /// <summary>
    /// Менеджер выделения
    /// </summary>
    public interface ISelectionManager
    {
        /// <summary>
        /// Выделение изменено
        /// </summary>
        event SelectionChanged OnSelectionChanged;

        /// <summary>
        /// Установка выделенного элемента
        /// </summary>
        /// <param name="item"> Выделяемый элемент </param>
        void SetSelection(object item);
    }
}
