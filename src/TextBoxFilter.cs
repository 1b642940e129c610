using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dorlalix.P5.WPF.Utils
{
  /// <summary>Фильтр вводимого в <c>TextBox</c> текста. </summary>
  public sealed class TextBoxFilter
  {
    /// <summary>Проверка допустимости текста. </summary>
    /// <param name="text">Проверяемый текст.</param>
    public delegate bool TextFilter(string text);

    /// <summary>Допускает только целые неотрицательные числа. </summary>
    public static readonly TextFilter UNSIGNED_INT = s => s == null || RegExps.UNSIGNED_INT.IsMatch(s);

    /// <summary>Допускает только неотрицательные дробные числа. </summary>
    public static readonly TextFilter UNSIGNED_FLOAT = s =>
    {
      // Null counts as acceptable text.
      if (s == null)
        return true;
      float value;
      // TryParse uses the current culture, so the decimal separator depends on it; negative values
      // are rejected.
      return float.TryParse(s, out value) && value >= 0;
    };

    private TextBox textBox;
    private TextFilter textFilter;

    /// <summary>Создаёт фильтр и подключает его к указанному полю ввода. </summary>
    /// <param name="textBox">Поле ввода.</param>
    /// <param name="textFilter">Проверка допустимости текста.</param>
    public TextBoxFilter(TextBox textBox, TextFilter textFilter)
    {
      this.textBox = textBox;
      this.textFilter = textFilter;

      // Builds the text as it would be after the input replaces the selection, so the filter sees
      // the whole result.
      textBox.PreviewTextInput += (sender, e) =>
      {
        string newText = textBox.Text;
        newText = newText.Remove(textBox.SelectionStart, textBox.SelectionLength);
        newText = newText.Insert(textBox.SelectionStart, e.Text);
        if (!textFilter(newText))
          e.Handled = true;
      };

      var pasteBinding = new CommandBinding(ApplicationCommands.Paste);
      // Only the clipboard text is checked, not merged with the current text; failing text
      // disables Paste.
      pasteBinding.CanExecute += (sender, e) =>
      {
        string pasted = Clipboard.GetText();
        if (!textFilter(pasted))
        {
          e.CanExecute = false;
          e.ContinueRouting = false;
          e.Handled = true;
        }
      };
      textBox.CommandBindings.Add(pasteBinding);
    }
  }
}
