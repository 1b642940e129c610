using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Controls = System.Windows.Controls;
using Drawing = System.Drawing;
using Documents = System.Windows.Documents;
using Input = System.Windows.Input;
using Media = System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace Dorlalix.P5.WPF.Utils.Text
{
  /// <summary>Обеспечивает инфраструктуру форматированного текста. </summary>
  public sealed class MTAWpfFormattedText : IWpfFormattedText
  {
    /// <summary>
    /// The wrapped text. It is created through StaHolder, or supplied by the caller, who then owns
    /// the thread it was made on.
    /// </summary>
    private WpfFormattedText formattedText;

    /// <summary>Создаёт новый экземпляр класса <c>MTAWpfFormattedText</c>. </summary>
    /// <remarks>При создании контролируется, чтобы поток был STA-потоком. </remarks>
    public MTAWpfFormattedText()
    {
      // Creation is routed through StaHolder whatever the current apartment, unlike the members
      // below, which call directly when on STA.
      formattedText = WpfLib.StaHolder.CreateObject<WpfFormattedText>();
    }
      /// <summary>
      /// Создаёт новый экземпляр класса <c>MTAWpfFormattedText</c>.
      /// </summary>
      /// <param name="formattedText">Форматированный текст</param>
      public MTAWpfFormattedText(WpfFormattedText formattedText)
      {
          // Taken as is, without StaHolder. STAWpfFormattedTextSerializer.Load uses this to wrap a
          // text it built itself.
          this.formattedText = formattedText;
      }

      /// <summary>
      /// Checks only that the current thread is STA, not which STA thread it is.
      /// </summary>
      private bool IsSTAThread()
    {
      return System.Threading.Thread.CurrentThread.GetApartmentState() ==
                              System.Threading.ApartmentState.STA;
    }
    /// <summary>Создаёт новый экземпляр класса <c>MTAWpfFormattedText</c>.</summary>
    /// <param name="plainText">Текст.</param>
    /// <remarks>При создании контролируется, чтобы поток был STA-потоком. </remarks>
    public MTAWpfFormattedText(string plainText)
    {
      formattedText = WpfLib.StaHolder.CreateObject<WpfFormattedText>(plainText);
    }
    /// <summary>Форматирование и ввод нового элемента в коллекцию; символьное «Имя Элемента»
    ///  в этом элементы переопределяется. </summary>
    /// <param name="txt">Содержимое, вводимое в текстовую строку. </param>
    public void Append( IWpfFormattedText txt )
    {
      // Every member follows this pattern: a direct call on an STA thread, otherwise a call
      // through StaHolder by member name. The string must stay equal to the member name on
      // WpfFormattedText.
      if ( IsSTAThread() )
        formattedText.Append( txt );
      else
        WpfLib.StaHolder.Invoke( formattedText , "Append" , txt );
    }

    /// <summary>Очищает коллекцию форматированного текста, если после изменений
    ///  оставшееся размещение форматирования является отличительным. </summary>
    /// <param name="property">Установленные свойства текста.</param>
    public void ClearInlinesProperty( WpfFormatProperty property )
    {
      if ( IsSTAThread() )
        formattedText.ClearInlinesProperty( property );
      else
        WpfLib.StaHolder.Invoke( formattedText , "ClearInlinesProperty" , property );
    }

    /// <summary> Извлекает или устанавливает форматирование. </summary>
    public WpfTextFormat Format
    {
      get
      {
        // Getter and setter pass the same name "Format". Only the extra value argument tells the
        // setter apart.
        if ( IsSTAThread() )
          return formattedText.Format;
        else
          return WpfLib.StaHolder.Invoke<WpfFormattedText , WpfTextFormat>( formattedText , "Format" );
      }
      set
      {
        if ( IsSTAThread() )
          formattedText.Format = value;
        else
          WpfLib.StaHolder.Invoke( formattedText , "Format" , value );
      }
    }

    /// <summary> Размер шрифта. </summary>
    public double FontSize
    {
      get
      {
        if ( IsSTAThread() )
          return formattedText.FontSize;
        else
          return WpfLib.StaHolder.Invoke<WpfFormattedText , double>( formattedText , "FontSize" );
      }
      set
      {
        // The setter on WpfFormattedText also resizes non-baseline inlines, so this is more than a
        // field write.
        if ( IsSTAThread() )
          formattedText.FontSize = value;
        else
          WpfLib.StaHolder.Invoke( formattedText , "FontSize" , value );
      }
    }
    /// <summary> Извлекает форматирование для <c>TextBlock</c>. </summary>
    /// <param name="textBlock">Фиксированный текст.</param>
    public void GetFormat( Controls.TextBlock textBlock )
    {
      if ( IsSTAThread() )
        formattedText.GetFormat( textBlock );
      else
        WpfLib.StaHolder.Invoke( formattedText , "GetFormat" , textBlock );
    }

    /// <summary> Извлекает форматированный текст для <c>Paragraph</c>. </summary>
    /// <param name="paragraph">Параграф.</param>
    public void GetFormat( Documents.Paragraph paragraph )
    {
      if ( IsSTAThread() )
        formattedText.GetFormat( paragraph );
      else
        WpfLib.StaHolder.Invoke( formattedText , "GetFormat" , paragraph );
    }
    /// <summary> Извлекают все объекты <c>Inline</c> в <c>TextBlock</c>. </summary>
    /// <param name="textBlock">Фиксированный текст.</param>
    /// <param name="duplicateInlines">Режим дубляжа объекта <c>Inline</c>. </param>
    public void GetInlines( Controls.TextBlock textBlock , bool duplicateInlines )
    {
      // duplicateInlines selects copying or adding the stored Inline objects themselves. See
      // WpfFormattedText.GetInlines.
      if ( IsSTAThread() )
        formattedText.GetInlines( textBlock , duplicateInlines );
      else
        WpfLib.StaHolder.Invoke( formattedText , "GetInlines" , textBlock , duplicateInlines );
    }

    /// <summary> Извлекает все объекты <c>Inline</c> в <c>Paragraph</c>. </summary>
    /// <param name="paragraph">Параграф.</param>
    public void GetInlines( Documents.Paragraph paragraph , bool duplicateInlines )
    {
      if ( IsSTAThread() )
        formattedText.GetInlines( paragraph , duplicateInlines );
      else
        WpfLib.StaHolder.Invoke( formattedText , "GetInlines" , paragraph , duplicateInlines );
    }
    /// <summary>Возвращает <c>Inline-элементы</c>. </summary>
    public ICollection<Documents.Inline> Inlines
    {
      get
      {
        // Returns the live inline list of the wrapped text, not a copy.
        if ( IsSTAThread() )
          return formattedText.Inlines;
        else
          return WpfLib.StaHolder.Invoke<WpfFormattedText , ICollection<Documents.Inline>>( formattedText , "Inlines" );

      }
    }

    /// <summary>Признак, является ли объект форматированным текстом. </summary>
    public bool IsPlainText
    {
      get
      {
        // Despite the summary, true means the inline formatting matches the default format. See
        // WpfFormattedText.IsPlainText.
        if ( IsSTAThread() )
          return formattedText.IsPlainText;
        else
          return WpfLib.StaHolder.Invoke<WpfFormattedText , bool>( formattedText , "IsPlainText" );
      }
    }
    /// <summary> Записывает форматирование в указанный <c>TextBlock</c>. </summary>
    /// <param name="textBlock">Блочный текст. </param>
    public void SetFormat( Controls.TextBlock textBlock )
    {
      if ( IsSTAThread() )
        formattedText.SetFormat( textBlock );
      else
        WpfLib.StaHolder.Invoke( formattedText , "SetFormat" , textBlock );
    }
    /// <summary> Записывает форматирование в указанный <c>Paragraph</c>. </summary>
    /// <param name="paragraph">Параграф. </param>
    public void SetFormat( Documents.Paragraph paragraph )
    {
      if ( IsSTAThread() )
        formattedText.SetFormat( paragraph );
      else
        WpfLib.StaHolder.Invoke( formattedText , "SetFormat" , paragraph );
    }
    /// <summary> Записывает все объекты <c>Inline</c> в блочную коллекцию. </summary>
    /// <param name="blocks">Блочная коллекция. </param>
    public void SetInlines( Documents.BlockCollection blocks )
    {
      if ( IsSTAThread() )
        formattedText.SetInlines( blocks );
      else
        WpfLib.StaHolder.Invoke( formattedText , "SetInlines" , blocks );
    }
    /// <summary> Записывает все объекты <c>Inline</c> в <c>ContentElement</c>. </summary>
    /// <param name="textBlock">Блочный текст. </param>
    public void SetInlines( Controls.TextBlock textBlock )
    {
      if ( IsSTAThread() )
        formattedText.SetInlines( textBlock );
      else
        WpfLib.StaHolder.Invoke( formattedText , "SetInlines" , textBlock );
    }

    /// <summary>Извлекает простое значение текста без формата. </summary>
    /// <returns>Текст.</returns>
    public string ToPlainText()
    {
      if ( IsSTAThread() )
        return formattedText.ToPlainText();
      else
        return WpfLib.StaHolder.Invoke<WpfFormattedText , string>( formattedText , "ToPlainText" );
    }
  }
}
