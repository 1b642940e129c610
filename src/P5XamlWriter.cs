using System.Text;
using System.IO;
using System.Xml;
using System.Windows.Markup;

namespace Dorlalix.P5.WPF.Utils
{
    /// <summary>
    /// Надстройка над <see cref="XamlWriter"/>, заменяющий ее методы записи
    /// </summary>
    public sealed class P5XamlWriter
    {
        /// <summary>
        /// Сохраняет объект в поток
        /// </summary>
        /// <param name="obj"> Сохраняемый объект </param>
        /// <param name="stream"> Поток </param>
        public static void Save(object obj, Stream stream)
        {
            // CheckCharacters off lets text with characters invalid in XML be written, so
            // P5XamlReader can read such output back.
            XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings
                            {
                                CheckCharacters = false,
                                Encoding = Encoding.UTF8,
                                OmitXmlDeclaration = false
                            });
            XamlWriter.Save(obj, writer);
            // Flush pushes buffered output into the stream; the writer is not disposed, so the
            // stream stays open for the caller.
            writer.Flush();
        }

        /// <summary>
        /// Сохраняет объект в строку
        /// </summary>
        /// <param name="obj"> Сохраняемый объект </param>
        /// <returns> XAML-описание </returns>
        public static string Save(object obj)
        {
            StringBuilder result = new StringBuilder();
            // With a StringBuilder target the Encoding setting is ignored, and the declaration
            // reports UTF-16.
            XmlWriter writer = XmlWriter.Create(result, new XmlWriterSettings
            {
                CheckCharacters = false,
                Encoding = Encoding.UTF8,
                OmitXmlDeclaration = false
            });
            XamlWriter.Save(obj, writer);
            // Flush is required before ToString, otherwise buffered output can be missing from the
            // result.
            writer.Flush();
            return result.ToString();
        }
    }
}
