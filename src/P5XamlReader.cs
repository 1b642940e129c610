using System.IO;
using System.Xml;
using System.Windows.Markup;

namespace Dorlalix.P5.WPF.Utils
{
    /// <summary>
    /// Надстройка над <see cref="XamlReader"/>, заменяющий ее методы чтения
    /// </summary>
    public sealed class P5XamlReader
    {
        /// <summary>
        /// Загружает объект из потока
        /// </summary>
        /// <param name="stream"> Поток </param>
        /// <returns> Загруженный объект </returns>
        public static object Load(Stream stream)
        {
            // CheckCharacters is off so XAML holding characters invalid in XML still loads;
            // P5XamlWriter writes with the same setting.
            XmlReader reader = XmlReader.Create(stream, 
                new XmlReaderSettings() { CheckCharacters = false });
            return XamlReader.Load(reader);
        }

        /// <summary>
        /// Same relaxed character checking as Load, reading from a string.
        /// </summary>
        public static object Parse(string xamlText)
        {
            XmlReader reader = XmlReader.Create(new StringReader(xamlText), 
                                                new XmlReaderSettings() { CheckCharacters = false });
            return XamlReader.Load(reader);
        }
    }
}
