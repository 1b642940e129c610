namespace Dorlalix.P5.WPF.Utils
{
    /// <summary>
    /// Обработчик изменения выделения
    /// </summary>
    /// <param name="newSelectedItem"> Новый выделенный элемент </param>
    public delegate void SelectionChanged(object newSelectedItem);
}
