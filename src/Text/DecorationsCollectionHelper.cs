using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Dorlalix.P5.WPF.Utils.Text
{
  /// <summary>Методы работы с коллекцией оформления текста. </summary>
  public static class DecorationsCollectionHelper
  {
    /// <summary>Включает или отключает оформление текста в указанном положении. </summary>
    /// <param name="decos">Коллекция оформления.</param>
    /// <param name="location">Положение линии.</param>
    /// <param name="yes">Признак, нужно ли включить оформление.</param>
    public static void SetDecoration(this TextDecorationCollection decos, TextDecorationLocation location, bool yes)
    {
      // Matches are copied first so the collection is not changed while it is being enumerated.
      var toRemove = new List<TextDecoration>();
      toRemove.AddRange(decos.Where(d => d.Location.Equals(location)));
      foreach (var deco in toRemove)
        decos.Remove(deco);

      // Clearing first means enabling never duplicates a line, and disabling removes every line at
      // that location, custom ones included.
      if (!yes)
        return;

      // Any location outside these four cases adds nothing.
      switch (location)
      {
        case TextDecorationLocation.Underline:
          decos.Add(TextDecorations.Underline);
          break;
        case TextDecorationLocation.Baseline:
          decos.Add(TextDecorations.Baseline);
          break;
        case TextDecorationLocation.OverLine:
          decos.Add(TextDecorations.OverLine);
          break;
        case TextDecorationLocation.Strikethrough:
          decos.Add(TextDecorations.Strikethrough);
          break;
      }
    }

    /// <summary>Признак, включено ли оформление текста в указанном положении. </summary>
    /// <param name="decos">Коллекция оформления.</param>
    /// <param name="location">Положение линии.</param>
    public static bool GetDecoration(this TextDecorationCollection decos, TextDecorationLocation location)
    {
      // True if any decoration, standard or custom, sits at this location.
      return decos.FirstOrDefault(d => d.Location.Equals(location)) != null;
    }
  }
}
