namespace Dorlalix.P5.WPF.Utils
{
    /// <summary>
    /// Режим выполнения в рабочем потоке
    /// </summary>
    internal enum WorkThreadExecutionMode
    {
        /// <summary>
        /// Values are set explicitly, so reordering members keeps them unchanged.
        /// </summary>
        AsyncResult = 0,
        Simple = 1
    }
}
