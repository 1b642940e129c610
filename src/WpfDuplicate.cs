/*
 * Deep-copies objects by saving them as XAML into a memory stream and loading them back, so a copy
 * holds only what XamlWriter writes. A null input yields null, and the list overload appends
 * copies in order.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Markup;

namespace Dorlalix.P5.WPF.Utils
{
    public static class WpfDuplicate
    {
        public static T Duplicate<T>(this T original) where T : class 
        {
            if (original != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    P5XamlWriter.Save(original, ms);
                    // Saving leaves the stream at its end, so it must be rewound before Load can
                    // read it.
                    ms.Seek(0, SeekOrigin.Begin);
                    return (T)P5XamlReader.Load(ms);
                }
            }

            return null;
        }

        public static void Duplicate<T>(IEnumerable<T> original, ICollection<T> result) where T : class
        {
            foreach (T item in original)
                result.Add(Duplicate(item));
        }
    }
}
