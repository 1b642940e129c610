namespace Dorlalix.P5.WPF.Utils
{
    /// <summary>
    /// Интерфейс объекта, обертывающего объект не совместимый с STA
    /// </summary>
    public interface ISTAWrapperObject
    {
        /// <summary>
        /// Сериализатор объекта
        /// </summary>
        ISTAWraperObjectSerializer Serializer { get; }
    }
}
