namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Режим переноса текста
    /// </summary>
    public enum TextWrap
    {
        /// <summary>
        /// Без переноса
        /// </summary>
        NoWrap = 1,

        /// <summary>
        /// С переносом
        /// </summary>
        Wrap = 2
    }
}
