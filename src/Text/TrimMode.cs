namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Режим обрезания текста
    /// </summary>
    public enum TrimMode
    {
        /// <summary>
        /// Обрезание не производится
        /// </summary>
        tmNone = 0,

        /// <summary>
        /// Обрезание до границ символов
        /// </summary>
        tmCharacter = 1,

        /// <summary>
        /// Обрезание до границы слова
        /// </summary>
        tmWord = 2
    }
}
