using System.Globalization;

namespace Dorlalix.P5.Resources
{
    /// <summary>
    /// Ресурсы интерфейса: сборка, несущая набор строк "Dorlalix.P5.Resources.Rsc.Dorlalix.P5.Wpf.Utils",
    /// и культура, в которой они читаются.
    /// </summary>
    public sealed class Resources
    {
        /// <summary>
        /// Private so that INST stays the only instance.
        /// </summary>
        private Resources() { }

        /// <summary>
        /// Единственный экземпляр.
        /// </summary>
        public static readonly Resources INST = new Resources();

        /// <summary>
        /// Культура строк интерфейса.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            // Read on each access, so it follows the calling thread's current UI culture.
            get { return CultureInfo.CurrentUICulture; }
        }
    }
}
