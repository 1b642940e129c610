namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Стиль шрифта
    /// </summary>
    public enum P5FontStyle
    {
        /// <summary>
        /// Обычное начертание
        /// </summary>
        fsNormal = 0,

        /// <summary>
        /// Полужирное начертание
        /// </summary>
        fsBold = 1,

        /// <summary>
        /// Наклонное начертание
        /// </summary>
        fsItalic = 2,

        /// <summary>
        /// Полужирное и наклонное начертания
        /// </summary>
        fsBoldItalic = 3
    }
}
