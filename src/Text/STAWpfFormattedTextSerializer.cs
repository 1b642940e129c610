using System;
using System.IO;
using System.Windows.Controls;
using System.Threading;
using static Dorlalix.P5.WPF.Utils.Text.WpfLib;

using Dorlalix.P5.WinDefs;

namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Сериализатор Форматированного Текста из STA-потока.
    /// </summary>
    internal sealed class STAWpfFormattedTextSerializer
    {
        /// <summary>
        /// Десериализует Текст по заданной нотации Xaml из строки.
        /// </summary>
        /// <param name="xaml">Форматированный текст в формате Xaml.</param>
        /// <returns>Форматированный текст в виде объекта Reach.</returns>
        public static IWpfFormattedText Load(String xaml)
        {
            // Null, empty or whitespace-only input yields null rather than an empty text.
            if (xaml == null || xaml.Trim() == "")
            {
                return null;
            }

			// The XAML root must be a TextBlock; any other root makes this cast throw.
			TextBlock textBlock = (TextBlock)P5XamlReader.Parse(xaml);

            var ret = new WpfFormattedText();

            ret.SetInlines(textBlock);

            ret.SetFormat(textBlock);

			// On a background thread the result is wrapped, so other callers go through StaHolder
			// instead of touching it directly.
			if (Thread.CurrentThread.IsBackground)
                return new MTAWpfFormattedText( ret );

            return ret;
        }

        /// <summary>
        /// Десериализует Текст по заданной нотации Xaml из потока.
        /// </summary>
        /// <param name="xaml">Форматированный текст в формате Xaml.</param>
        /// <returns>Форматированный текст в виде объекта Reach.</returns>
        public static IWpfFormattedText Load(Stream xaml)
        {
			// Unlike the string overload, there is no empty-input check here; the stream goes
			// straight to P5XamlReader.
			TextBlock textBlock = (TextBlock)P5XamlReader.Load(xaml);

			var ret = new WpfFormattedText();
			ret.SetInlines(textBlock);
			ret.SetFormat(textBlock);

			if (Thread.CurrentThread.IsBackground)
				return new MTAWpfFormattedText(ret);

			return ret;
        }

        /// <summary>
        /// Сериализует Текст в нотацию Xaml.
        /// </summary>
        /// <param name="text">Сериализуемый Текст.</param>
        /// <returns>Текст в формате Xaml.</returns>
        public static String Save(IWpfFormattedText text)
        {
            TextBlock textBlock = new TextBlock();

            // Inlines must be added before GetFormat, which applies underline and strikethrough to
            // the inlines already present. true makes the stored inlines go through WpfDuplicate
            // instead of being added to the temporary TextBlock themselves.
            text.GetInlines(textBlock, true);
            text.GetFormat(textBlock);

            return P5XamlWriter.Save(textBlock);
        }

        /// <summary>
        /// Сериализует Текст в нотацию Xaml.
        /// </summary>
        /// <param name="text">Сериализуемый Текст.</param>
        /// <param name="xaml">Текст в формате Xaml.</param>
        public static void Save(IWpfFormattedText text, Stream xaml)
        {
            TextBlock textBlock = new TextBlock();

            // Same order as the string overload: inlines first, then format.
            text.GetInlines(textBlock, true);
            text.GetFormat(textBlock);

            P5XamlWriter.Save(textBlock, xaml);
        }
    }
}
