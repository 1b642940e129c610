using System;
using System.IO;
using System.Windows.Controls;
using System.Xml.Xsl;
using System.Windows.Interop;
using System.Windows.Media.TextFormatting;
using Dorlalix.P5.WinDefs;
using System.Threading;

namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Класс сериализаторов Форматированного Текста.
    /// </summary>
    public sealed class WpfFormattedTextSerializer
    {
		/// <summary>
		/// Only ever used as the gate around the lazy creation in MTASerializer.
		/// </summary>
		private static WinEvent mtaEvent = new WinEvent(true, true);

        /// <summary>
        /// Сериализатор из MTA-потока.
        /// </summary>
        private static MTAWpfFormattedSerializer MTASerializer
        {
			get
			{
				// Waiting, then resetting, holds later callers at WaitOne until Set, so concurrent
				// first calls create a single MTAWpfFormattedSerializer.
				mtaEvent.WaitOne();
				mtaEvent.Reset();
				if (mtaSerializerInstance == null)
					mtaSerializerInstance = new MTAWpfFormattedSerializer();
				mtaEvent.Set();

				return mtaSerializerInstance;
			}
        }
		static MTAWpfFormattedSerializer mtaSerializerInstance = null;

        /// <summary>
        /// Десериализует Текст по заданной нотации Xaml из строки.
        /// </summary>
        /// <param name="xaml">Форматированный текст в формате Xaml.</param>
        /// <returns>Форматированный текст в виде объекта Reach.</returns>
        public static IWpfFormattedText Load(String xaml)
        {
            // Only MTA threads go through the shared MTA serializer. STA threads, and threads in
            // any other apartment state, call the STA serializer directly.
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
            {
                return MTASerializer.Load(xaml);
            }

            return STAWpfFormattedTextSerializer.Load(xaml);
        }

        /// <summary>
        /// Десериализует Текст по заданной нотации Xaml из потока.
        /// </summary>
        /// <param name="xaml">Форматированный текст в формате Xaml.</param>
        /// <returns>Форматированный текст в виде объекта Reach.</returns>
        public static IWpfFormattedText Load(Stream xaml)
        {
            // Same apartment dispatch as Load(String).
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
            {
                return MTASerializer.Load(xaml);
            }

            return STAWpfFormattedTextSerializer.Load(xaml);
        }

        /// <summary>
        /// Сериализует Текст в нотацию Xaml.
        /// </summary>
        /// <param name="text">Сериализуемый Текст.</param>
        /// <returns>Текст в формате Xaml.</returns>
        public static String Save(IWpfFormattedText text)
        {
            // Same apartment dispatch as Load(String).
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
            {
                return MTASerializer.Save(text);
            }

            return STAWpfFormattedTextSerializer.Save(text);
        }

        /// <summary>
        /// Сериализует Текст в нотацию Xaml.
        /// </summary>
        /// <param name="text">Сериализуемый Текст.</param>
        /// <param name="xaml">Текст в формате Xaml.</param>
        public static void Save(IWpfFormattedText text, Stream xaml)
        {
            // Same apartment dispatch as Load(String). The return keeps the STA path from also
            // writing to the stream.
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
            {
                MTASerializer.Save(text, xaml);
                return;
            }

            STAWpfFormattedTextSerializer.Save(text, xaml);
        }
    }
}
