using System.Text.RegularExpressions;

namespace Dorlalix.P5.WPF.Utils
{
  /// <summary>
  /// UNSIGNED_INT uses "*", so an empty string also matches, and "[0-9]" accepts only ASCII digits.
  /// </summary>
  public static class RegExps
  {
    /// <summary>
    /// Регулярное выражение, позволяющее проверить,
    /// является ли подаваемая строка целым неотрицательным числом.
    /// </summary>
    public static readonly Regex UNSIGNED_INT =
      new Regex("^[0-9]*$");

    /// <summary>
    /// Регулярное выражение, позволяющее проверить,
    /// является ли подаваемая строка идентификатором
    /// </summary>
    public static readonly Regex IDENTIFIER =
      new Regex("^[A-Za-z_]{1}[A-Za-z0-9_]*$");
  }
}
