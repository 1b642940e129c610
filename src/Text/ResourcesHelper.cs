using System;
using System.Windows;

namespace Dorlalix.P5.WPF.Utils.Text
{
  /// <summary>Методы работы со словарём ресурсов. </summary>
  public static class ResourcesHelper
  {
    /// <summary>Записывает ресурс, заменяя существующий с тем же ключом. </summary>
    /// <param name="dict">Словарь ресурсов.</param>
    /// <param name="key">Ключ.</param>
    /// <param name="value">Значение.</param>
    public static void SetResource(this ResourceDictionary dict, object key, object value)
    {
      // Add throws on an existing key, so the old entry is removed first.
      if (dict.Contains(key))
        dict.Remove(key);
      dict.Add(key, value);
    }
  }
}
