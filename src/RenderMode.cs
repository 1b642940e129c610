namespace Dorlalix.P5.WPF.Utils
{
    /// <summary>
    /// Режим рендеринга
    /// </summary>
    public enum RenderMode
    {
        /// <summary>
        /// Визуализация при помощи WPF
        /// </summary>
        rmWpf,
        /// <summary>
        /// Визуализация при помощи GDI+
        /// </summary>
        rmGdi
    }
}
