using System.Collections.Generic;
using System.Drawing;

namespace Dorlalix.P5.WPF.Utils.Text
{
  /// <summary>Коллекция установленных шрифтов. Неизменяемая. </summary>
  public sealed class FontCollection
  {
    /// <summary> Добавляет строки имён шрифтов, установленных в системе в <value>FontFamilies</value>. </summary>
    private FontCollection()
    {
      // The list is filled once, when INST is first initialized, so fonts installed later in the
      // process lifetime are not seen.
      FontFamilies = new List<string>();
      var installedFonts = new System.Drawing.Text.InstalledFontCollection();
      // Names are kept in the order InstalledFontCollection returns them.
      foreach (FontFamily family in installedFonts.Families)
        FontFamilies.Add(family.Name);
    }
    /// <summary>Эталонный экземпляр естественного класса <c>FontCollection</c>. </summary>
    public static readonly FontCollection INST = new FontCollection();
    /// <summary>Коллекция доступных семейств шрифтов. </summary>
    // Считается, что новые шрифты не могут быть установлены программно.
    // Поэтому коллекция неизменяема. 
    public List<string> FontFamilies { get; private set; }
  }
}
