using Drawing = System.Drawing;
using Forms = System.Windows.Forms;
using System.Windows;
using Controls = System.Windows.Controls;
using Documents = System.Windows.Documents;

namespace Dorlalix.P5.WPF.Utils.Text
{
  /// <summary> Форматирование WPF-элементов. Гибко устанавливает и считывает свойства текста. </summary>
  public sealed class WpfTextFormat
  {
    /// <summary>Создает новый экземпляр класса <c>WpfTextFormat</c>, фон прозрачный, а текст – чёрный. </summary>
    public WpfTextFormat()
    {
      this.TextWrap = TextWrap.NoWrap;
      // Alpha 0 makes the background fully transparent, while the foreground gets alpha 255 and is
      // opaque.
      this.Background = Drawing.Color.FromArgb(0, Drawing.Color.White);
      this.Foreground = Drawing.Color.FromArgb(255, Drawing.Color.Black);
    }
  /// <summary>Дубликация объекта в другой, не ссылочный объект. </summary>
  /// <returns>Созданная копия.</returns>
    public WpfTextFormat Duplicate()
    {
      // Copies every property. Colours, enums and padding are values, so the copy has its own.
      // BackgroundImage is a Bitmap, so both objects refer to the same image, and disposing it
      // through one affects the other.
      return new WpfTextFormat()
      {
        HorizontalAlignment = this.	HorizontalAlignment,
        IsGeneralAlignment = this.	IsGeneralAlignment,
        VerticalAlignment = this.	VerticalAlignment,
        TextWrap = this. TextWrap,
        Background = this.	Background,
        BackgroundImage = this.	BackgroundImage,
        FontFamily = this.	FontFamily,
        Foreground = this.	Foreground,
        IsBold = this.	IsBold,
        IsItalic = this.	IsItalic,
        IsUnderline = this.	IsUnderline,
        IsStrikethrough = this.	IsStrikethrough,
        PaddingLeft = this.PaddingLeft,
        PaddingTop = this.PaddingTop,
        PaddingRight = this.PaddingRight,
        PaddingBottom = this.PaddingBottom,
      };
    }
    /// <summary>Горизонтальное положение. </summary>
    public TextHorizontalAlignment HorizontalAlignment { get; set; }
    /// <summary>Признак, нужно ли устанавливать определённый тип горизонтального позиционирования
    ///  как зарезервированное пользовательское значение. </summary>
    public bool IsGeneralAlignment { get; set; }
    /// <summary>Вертикальное положение. </summary>
    public TextVerticalAlignment VerticalAlignment { get; set; }
    /// <summary>Параметры переноса текста. </summary>
    public TextWrap TextWrap { get; set; }
    /// <summary>Цвет фона. </summary>
    public Drawing.Color Background { get; set; }
    /// <summary>Изображение фона. </summary>
    public Drawing.Bitmap BackgroundImage { get; set; }
    /// <summary>Семейство шрифтов. </summary>
    public string FontFamily { get; set; }
    /// <summary>Цвет текста. </summary>
    public Drawing.Color Foreground { get; set; }
    /// <summary>Соответствующее состояние текста. </summary>
    public bool IsBold { get; set; }
   /// <summary>Соответствующее состояние текста. </summary>
    public bool IsItalic { get; set; }
   /// <summary>Соответствующее состояние текста. </summary>
    public bool IsUnderline { get; set; }
   /// <summary>Соответствующее состояние текста. </summary>
    public bool IsStrikethrough { get; set; }

    /// <summary>
    /// Thickness is a struct kept in a field, so the padding setters below change its sides in
    /// place. If it became a property, padding.Left = value would not compile, because it would
    /// change a temporary copy. All four sides start at 0.
    /// </summary>
    private System.Windows.Thickness padding = new Thickness(0);

    /// <summary>Левый внутренний отступ текста от границы пробела. </summary>
    public double PaddingLeft 
    {
      get
      {
        return this.padding.Left;
      }
      set
      {
        padding.Left = value;
      }
    }

    /// <summary>Правый внутренний отступ текста от границы пробела. </summary>
    public double PaddingRight
    {
      get
      {
        return this.padding.Right;
      }
      set
      {
        padding.Right = value;
      }
    }

    /// <summary>Верхний внутренний отступ текста от границы пробела. </summary>
    public double PaddingTop
    {
      get
      {
        return this.padding.Top;
      }
      set
      {
        padding.Top = value;
      }
    }

    /// <summary>Нижний внутренний отступ текста от границы пробела. </summary>
    public double PaddingBottom
    {
      get
      {
        return this.padding.Bottom;
      }
      set
      {
        padding.Bottom = value;
      }
    }
  }

  


}
