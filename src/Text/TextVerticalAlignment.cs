namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Вертикальное выравнивание текста
    /// </summary>
    public enum TextVerticalAlignment
    {
        /// <summary>
        /// По верхнему краю
        /// </summary>
        Top,

        /// <summary>
        /// По центру
        /// </summary>
        Center,

        /// <summary>
        /// По нижнему краю
        /// </summary>
        Bottom
    }
}
