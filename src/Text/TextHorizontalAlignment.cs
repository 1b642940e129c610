namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Горизонтальное выравнивание текста
    /// </summary>
    public enum TextHorizontalAlignment
    {
        /// <summary>
        /// По левому краю
        /// </summary>
        Left,

        /// <summary>
        /// По правому краю
        /// </summary>
        Right,

        /// <summary>
        /// По центру
        /// </summary>
        Center
    }
}
