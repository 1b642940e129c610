using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Markup;
using static Dorlalix.P5.WPF.Utils.Text.WpfLib;

namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Сериализатор Форматированного Текста из MTA-потока.
    /// </summary>
    internal sealed class MTAWpfFormattedSerializer
    {
        /// <summary>
        /// Экземпляр STA-сериализатора.
        /// </summary>
        private STAWpfFormattedTextSerializer serializer;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="MTAWpfFormattedSerializer"/>.
        /// </summary>
        public MTAWpfFormattedSerializer()
        {
            // The STA serializer is created through StaHolder, so later calls reach it by way of
            // StaHolder.Invoke and never call it directly.
            serializer = StaHolder.CreateObject<STAWpfFormattedTextSerializer>();
        }

        /// <summary>
        /// Десериализует Текст по заданной нотации Xaml из строки.
        /// </summary>
        /// <param name="xaml">Форматированный текст в формате Xaml.</param>
        /// <returns>Форматированный текст в виде объекта Reach.</returns>
        public IWpfFormattedText Load(String xaml)
        {
            // The method is named by a string, so renaming Load in STAWpfFormattedTextSerializer
            // is not caught at compile time. Both Load overloads pass the same name and differ
            // only in the argument.
            return StaHolder.Invoke<STAWpfFormattedTextSerializer, IWpfFormattedText>(serializer, "Load", xaml);
        }

        /// <summary>
        /// Десериализует Текст по заданной нотации Xaml из потока.
        /// </summary>
        /// <param name="xaml">Форматированный текст в формате Xaml.</param>
        /// <returns>Форматированный текст в виде объекта Reach.</returns>
        public IWpfFormattedText Load(Stream xaml)
        {
            return StaHolder.Invoke<STAWpfFormattedTextSerializer, IWpfFormattedText>(serializer, "Load", xaml);
        }

        /// <summary>
        /// Сериализует Текст в нотацию Xaml.
        /// </summary>
        /// <param name="text">Сериализуемый Текст.</param>
        /// <returns>Текст в формате Xaml.</returns>
        public String Save(IWpfFormattedText text)
        {
            // The result is only as complete as the STA Save: the text's inlines and format are
            // written through a temporary TextBlock.
            return StaHolder.Invoke<STAWpfFormattedTextSerializer, String>(serializer, "Save", text);
        }

        /// <summary>
        /// Сериализует Текст в нотацию Xaml.
        /// </summary>
        /// <param name="text">Сериализуемый Текст.</param>
        /// <param name="xaml">Текст в формате Xaml.</param>
        public void Save(IWpfFormattedText text, Stream xaml)
        {
            // Same string-based dispatch as above. The stream is passed through and written to by
            // the STA side.
            StaHolder.Invoke<STAWpfFormattedTextSerializer>(serializer, "Save", text, xaml);
        }
    }
}
