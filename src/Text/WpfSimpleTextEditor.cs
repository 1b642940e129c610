/*
 * Hosts a WPF RichTextBox inside a native parent window through WpfHost and exposes it as a small
 * rich text editor. Keyboard, mouse, selection and text events from the box go into private
 * delegates, and the constructor's InitializeEvents forwards them to whatever Callback is set at
 * the moment each event fires. Content goes in and out as IWpfFormattedText: the Text setter
 * rebuilds the document as one paragraph and converts padding from millimetres to pixels with the
 * DPI factor measured at construction. ScaleX, ScaleY and MoveWnd keep the render scale, the box's
 * layout size and the host window size consistent with each other.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Dorlalix.P5.WPF.Utils;

namespace Dorlalix.P5.WPF.Utils.Text
{
  public sealed class WpfSimpleTextEditor: IDisposable
  {
    /// <summary>
    /// Format last assigned through Text; the Text getter starts from a duplicate of it before
    /// overriding values from the first paragraph.
    /// </summary>
    WpfTextFormat                 format = new WpfTextFormat();
    WpfHost                       wpfHost;
    RichTextBox                   richTextBox;
    /// <summary>
    /// Stays at 1,1 until the constructor measures the host window's Graphics; the Text setter uses
    /// it for millimetre-to-pixel conversion.
    /// </summary>
    PointF                        dpiFactor = new PointF(1, 1);

    public delegate void          OnEndEditEventHandler();
    public delegate void          OnSelectionChangedEventHandler();
    public delegate void          OnTextChangedEventHandler();
    public delegate void          OnKeyDownEventHandelr(int Key);
    public delegate void          OnLButtonDownHandler();
    public delegate void          OnLostFocusEventHandler();
    
    /// <summary>
    /// Starts as an empty delegate, so the event can be invoked before anyone subscribes without a
    /// null check.
    /// </summary>
    OnEndEditEventHandler         endEditHandler                   = delegate() { };
    public event OnEndEditEventHandler OnEndEdit 
    {
      // Synchronized accessors lock the editor instance while the delegate chain is being
      // replaced.
      [MethodImpl(MethodImplOptions.Synchronized)] add              { endEditHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)] remove           { endEditHandler -= value; }
    }
    
    OnSelectionChangedEventHandler selectionChangeHandler          = delegate() { };
    public event OnSelectionChangedEventHandler OnSelectionChange 
    {
      [MethodImpl(MethodImplOptions.Synchronized)] add              { selectionChangeHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)] remove           { selectionChangeHandler -= value; }
    }
    
    OnTextChangedEventHandler     textChangedHandler               = delegate() { };
    public event OnTextChangedEventHandler OnTextChanged 
    {
      [MethodImpl(MethodImplOptions.Synchronized)] add              { textChangedHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)] remove           { textChangedHandler -= value; }
    }

    /// <summary>
    /// Has no empty default; the constructor's InitializeEvents subscribes to it before the box is
    /// hosted and can receive keys.
    /// </summary>
    OnKeyDownEventHandelr         keyDownHandler;
    public event OnKeyDownEventHandelr OnKeyDown 
    {
      [MethodImpl(MethodImplOptions.Synchronized)] add              { keyDownHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)] remove           { keyDownHandler -= value; }
    }

    OnLButtonDownHandler          lButtonDownHandler               = delegate {};
    public event OnLButtonDownHandler OnLButtonDown 
    {
      [MethodImpl(MethodImplOptions.Synchronized)] add              { lButtonDownHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)] remove           { lButtonDownHandler -= value; }
    }

    /// <summary>
    /// The order matters: the box and its event wiring exist before hosting, the ScaleTransform
    /// must be in place before the ScaleX and ScaleY setters cast RenderTransform, and the DPI
    /// factor can only be read once the host has a window handle.
    /// </summary>
    public WpfSimpleTextEditor(IntPtr hwndParent, Rectangle rect)
    {
      richTextBox = CreateRichTextBox();
      richTextBox.RenderTransform = new ScaleTransform(1.0, 1.0);
      scaleX = 1.0;
      scaleY = 1.0;
      InitializeEvents();

      wpfHost = new WpfHost(hwndParent,rect,richTextBox,"WpfSimpleTextEditor");
      wpfHost.OnKillFocus  += OnEditorKillFocus;
      wpfHost.OnSetFocus   += OnEditorSetFocus;

      using(Graphics g = Graphics.FromHwnd(wpfHost.Handle))
        dpiFactor = WpfRenderer.GetDpiFactor(g);

      // Alt+L is bound as an extra gesture for selecting all text.
      KeyGesture  selectAllGesture = new KeyGesture(Key.L, ModifierKeys.Alt);
      richTextBox.InputBindings.Add(new KeyBinding(ApplicationCommands.SelectAll, selectAllGesture));
      wpfHost.DlgCodeWorkaround();
      GC.Collect();
    }

    /// <summary>
    /// Format opens a modal dialog; every other command goes to WpfEditorCommand.
    /// </summary>
    public void ExecuteCommand(ApplicationCommand command)
    {
      if (command == ApplicationCommand.apFormat)
      {
        FormatDialog dlg = new FormatDialog(Selection,wpfHost);
        dlg.MarginsSetupVisible = false;
        // While Callback is null, every forwarding delegate and focus handler drops its
        // notification, so the owner hears nothing during the dialog. After the dialog closes, it
        // gets one text-changed and one selection-changed call instead.
        WpfSimpleTextEditorCallback temp = Callback;
        Callback = null;
        dlg.ShowDialog();
        richTextBox.Focus();
        Callback = temp;
        if (Callback != null)
        {
          Callback.OnTextChanged();
          Callback.OnSelectionChanged();
        }
      }
      else
      {
        // When everything is selected, the text is copied and then cleared with ClearSimpleEditor,
        // which keeps the first paragraph and its first run, so the emptied document keeps their
        // formatting. The command itself still runs afterwards.
        if ((command == ApplicationCommand.apCut) && IsSelectedAll())
        {
          WpfEditorCommand.Execute(ApplicationCommand.apCopy, richTextBox);
          ClearSimpleEditor();
        }
        WpfEditorCommand.Execute(command, richTextBox);
      }
    }

    internal void OnEditorKillFocus(IntPtr Handle)
    {
      if (Callback != null)
        Callback.OnLostFocus(Handle);
    }
   
    internal void OnEditorSetFocus(IntPtr Handle)
    {
      if (Callback != null)
        Callback.OnGotFocus(Handle);
    }

    public bool LockMouseWheel
    {
      get { return wpfHost.LockMouseWheel;  }
      set { wpfHost.LockMouseWheel = value; }
    }

    public void Activate() 
    {
      richTextBox.Focus();
      if (Callback != null)
        Callback.OnSelectionChanged();
    }

    public TextHorizontalAlignment TextAlignment
    {
      get
      {
        // Reads only the first block and reports Center when the document has no blocks; the casts
        // between the two alignment enums map by numeric value.
        if (richTextBox.Document.Blocks.FirstBlock != null)
          return (TextHorizontalAlignment)richTextBox.Document.Blocks.FirstBlock.TextAlignment;
        return TextHorizontalAlignment.Center;
      }
      set
      {
        foreach (var block in richTextBox.Document.Blocks)
          block.TextAlignment = (System.Windows.TextAlignment)value;
      }
    }

    public bool IsGeneralAlignment
    {
      // The general-alignment flag is the presence of a resource key on the first block. The
      // setter clears each block's whole Resources dictionary, not just that key, before adding
      // the marker to every block.
      get
      { return ((richTextBox.Document.Blocks.FirstBlock != null) && richTextBox.Document.Blocks.FirstBlock.Resources.Contains(WpfFormattedText.GENERAL_ALIGNMENT)); }
      set
      {
        foreach (var block in richTextBox.Document.Blocks)
          block.Resources.Clear();

        if (value)
          foreach (var block in richTextBox.Document.Blocks)
            block.Resources.Add(WpfFormattedText.GENERAL_ALIGNMENT,"True");
      }
    }

    public bool ResetParagraphMargin
    {
      get { return resetParagraphMargin; }
      set
      {
        resetParagraphMargin = value;
        // Only setting it to true touches the document; setting false leaves existing block
        // margins as they are.
        if (value && (richTextBox != null) && (richTextBox.Document != null))
          foreach (var block in richTextBox.Document.Blocks)
            block.Margin = new Thickness(0);
      }
    }

    public double BorderThickness
    {
      // Reports only the left edge, which matches the uniform thickness the setter writes.
      get { return richTextBox.BorderThickness.Left; }
      set { richTextBox.BorderThickness = new Thickness(value,value,value,value); }
    }

    public bool AcceptsKeyboard
    {
      get { return acceptsKeyboard; }
      set 
      { 
        // The KeyUp handler in CreateRichTextBox reads this field on every key. When it is false,
        // Return and Tab end editing instead of being typed.
        acceptsKeyboard = value;
        richTextBox.AcceptsTab    = value;
        richTextBox.AcceptsReturn = value;
      }
    }

    public bool IgnoreNavigation
    {
      // The second PreviewKeyDown handler reads this field on every key to decide whether to
      // swallow navigation keys.
      get { return ignoreNavigation; }
      set { ignoreNavigation = value; }
    }

    public bool RightToLeft
    {
      get { return (richTextBox.Document.FlowDirection == FlowDirection.RightToLeft); }
      set { richTextBox.Document.FlowDirection = value ? FlowDirection.RightToLeft : FlowDirection.LeftToRight; }
    }

    public bool IsFormatEnabled
    {
      // Returns false when the menu item doesn't exist; the setter does nothing in that case.
      get { return ((miFormat != null) && (miFormat.IsEnabled)); }
      set { if (miFormat != null) miFormat.IsEnabled = value; }
    }

    /// <summary>
    /// The handlers below capture this instance's fields, so flags such as acceptsKeyboard and
    /// ignoreNavigation are read when each event fires, not when the box is built.
    /// </summary>
    private RichTextBox CreateRichTextBox()
    {
      RichTextBox temp = new RichTextBox();
      if (temp.Document.Blocks.FirstBlock != null)
        temp.Document.Blocks.FirstBlock.TextAlignment = System.Windows.TextAlignment.Center;
      temp.Padding           = new Thickness(0);
      temp.BorderThickness   = new Thickness(0);
      temp.BorderBrush       = System.Windows.Media.Brushes.Black;
      temp.AcceptsTab        = false;
      temp.AcceptsReturn     = false;

      // Every key-up is marked handled, whether or not it ends the edit.
      temp.KeyUp             += delegate(object sender, KeyEventArgs e) 
                                {
                                  if (acceptsKeyboard)
                                    return;
                                  if ((e.Key == Key.Return) || (e.Key == Key.Tab))
                                    endEditHandler();
                                  e.Handled = true;
                                };

      temp.Selection.Changed += delegate(object sender, EventArgs e) { selectionChangeHandler(); };

      temp.PreviewKeyDown    += delegate(object sender, KeyEventArgs e) 
                                { 
                                  // Return, and Alt+Return (reported as a System key), delete the
                                  // selected text and insert a line break instead of a new
                                  // paragraph. The caret is then collapsed after the break, so the
                                  // content stays in the single paragraph the Text setter builds.
                                  if ((e.Key == Key.Return) || ((e.Key == Key.System) && (e.SystemKey == Key.Return)))
                                  {
                                    e.Handled = true;
                                    temp.Selection.Text = "";
                                    TextPointer tp = temp.Selection.Start.InsertLineBreak();
                                    temp.Selection.Select(tp,tp);
                                  }

                                  // Delete on a full selection empties the text in the same way as
                                  // cutting everything in ExecuteCommand.
                                  if ((e.Key == Key.Delete) && IsSelectedAll())
                                  {
                                    ClearSimpleEditor();
                                    e.Handled = true;
                                  }
                                };

      temp.TextChanged       += delegate(object a, System.Windows.Controls.TextChangedEventArgs b) { textChangedHandler(); };
      temp.PreviewKeyDown    += delegate(object sender, KeyEventArgs e) 
                                { 
                                  // The key code is forwarded as an int before navigation keys are
                                  // swallowed. Swallowing them stops the caret moving but not the
                                  // notification.
                                  keyDownHandler((int)e.Key); 
                                  if (ignoreNavigation)
                                    switch(e.Key)
                                    {
                                      case Key.PageUp:
                                      case Key.PageDown:
                                      case Key.End:
                                      case Key.Home:
                                      case Key.Left:
                                      case Key.Up:
                                      case Key.Right:
                                      case Key.Down: e.Handled = true; break;
                                    }
                                };
      temp.PreviewMouseLeftButtonDown  += delegate(object a, MouseButtonEventArgs b) { lButtonDownHandler(); };
      temp.ContextMenu       = new ContextMenu();

      // Menu captions are looked up with the culture held by the shared Resources instance.
      ResourceManager resourceManager = new ResourceManager("Dorlalix.P5.Resources.Rsc.Dorlalix.P5.Wpf.Utils", typeof(Dorlalix.P5.Resources.Resources).Assembly);
      CultureInfo     currentCulture  = Dorlalix.P5.Resources.Resources.INST.CurrentCulture;
      miFormat             = new MenuItem();
      miFormat.Header      = resourceManager.GetString("IDS_WPFU_FORMATDLG_CAPTION", currentCulture);
      // Format goes through ExecuteCommand, so the context menu follows the same dialog path and
      // Callback handling as callers.
      miFormat.Click       += delegate(object a, RoutedEventArgs b) {ExecuteCommand(ApplicationCommand.apFormat); };  
      temp.ContextMenu.Items.Add(miFormat);
           
      temp.ContextMenu.Items.Add(new Separator());

      MenuItem        mi   = new MenuItem();
      mi.Header            = resourceManager.GetString("IDS_WPFU_FORMATDLG_UNDO", currentCulture);
      // Undo, Redo, Cut and Select All use WPF commands aimed at this box. Copy and Paste go
      // through ExecuteCommand instead, so this Cut entry does not take the copy-then-clear path.
      mi.Command           = ApplicationCommands.Undo;
      mi.CommandTarget     = temp;
      temp.ContextMenu.Items.Add(mi);

      mi                   = new MenuItem();
      mi.Header            = resourceManager.GetString("IDS_WPFU_FORMATDLG_REDO", currentCulture);
      mi.Command           = ApplicationCommands.Redo;
      mi.CommandTarget     = temp;
      temp.ContextMenu.Items.Add(mi);

      temp.ContextMenu.Items.Add(new Separator());

      mi                   = new MenuItem();
      mi.Header            = resourceManager.GetString("IDS_WPFU_CUT", currentCulture);
      mi.Command           = ApplicationCommands.Cut;
      mi.CommandTarget     = temp;
      temp.ContextMenu.Items.Add(mi);

      mi                   = new MenuItem();
      mi.Header            = resourceManager.GetString("IDS_WPFU_COPY", currentCulture);
      mi.Click             += delegate(object a, RoutedEventArgs b) {ExecuteCommand(ApplicationCommand.apCopy); };  
      temp.ContextMenu.Items.Add(mi);

      mi                   = new MenuItem();
      mi.Header            = resourceManager.GetString("IDS_WPFU_PASTE", currentCulture);
      mi.Click             += delegate(object a, RoutedEventArgs b) {ExecuteCommand(ApplicationCommand.apPaste); };  
      temp.ContextMenu.Items.Add(mi);

      temp.ContextMenu.Items.Add(new Separator());

      mi                   = new MenuItem();
      mi.Header            = resourceManager.GetString("IDS_WPFU_FORMATDLG_SELECTALL", currentCulture);
      mi.Command           = ApplicationCommands.SelectAll;
      mi.CommandTarget     = temp;
      temp.ContextMenu.Items.Add(mi);

      return temp;
    }

    /// <summary>
    /// Compares character indexes, not pointers: the selection counts as full when it starts at
    /// index 0 and ends at the index of the document's ContentEnd.
    /// </summary>
    private bool IsSelectedAll()
    {
      FlowDocument  doc  = richTextBox.Document;
      TextSelection sel  = richTextBox.Selection;
      return (TextPointerUtils.GetIndexInText(doc,sel.Start) == 0) &&
             (TextPointerUtils.GetIndexInText(doc,sel.End)   == TextPointerUtils.GetIndexInText(doc,doc.ContentEnd));
    }

    /// <summary>
    /// Keeps the first block. If it is a paragraph, only its first Run survives, with empty text,
    /// so that run's formatting stays in place; every later inline and block is dropped. Clear
    /// detaches the block before it is added back, because a block can belong to only one
    /// collection.
    /// </summary>
    private void ClearSimpleEditor()
    {
      if (richTextBox.Document.Blocks.Count == 0)
        return;
      Block block = richTextBox.Document.Blocks.FirstBlock;
      if (block is Paragraph)
      {
        Paragraph paragraph = (block as Paragraph);
        Run firstRun        = null;
        if (paragraph.Inlines.FirstInline is Run)
          firstRun = (paragraph.Inlines.FirstInline as Run);
        paragraph.Inlines.Clear();
        if (firstRun != null)
        {
          firstRun.Text = "";
          paragraph.Inlines.Add(firstRun);
        }
      }
      richTextBox.Document.Blocks.Clear();
      richTextBox.Document.Blocks.Add(block);
    }

		private void InitializeEvents()
		{
      // Each forwarder checks Callback at call time, so the owner can set, swap or clear Callback
      // at any point after construction.
      OnEndEdit         += delegate() { if (Callback != null) Callback.OnEndEdit(); };
      OnSelectionChange += delegate() { if (Callback != null) Callback.OnSelectionChanged(); };
      OnTextChanged     += delegate() { if (Callback != null) Callback.OnTextChanged(); };
      OnKeyDown         += delegate(int Key) { if (Callback != null) Callback.OnKeyDown(Key); };
      OnLButtonDown     += delegate() { if (Callback != null) Callback.OnLButtonDown(); };
		}    

    public WpfSimpleTextEditorCallback Callback { get; set; }

    internal RichTextBox RichTextBox
    {
      get { return richTextBox; }
    }

    public void ClearAllProperties()
    {
      // Resets formatting on the whole document, from ContentStart to ContentEnd.
      TextRange range = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
      range.ClearAllProperties();
    }

    public void Select(int start, int end) 
    {
      FlowDocument doc = richTextBox.Document;
      // The pair -1,-1 places a collapsed caret at the end of the document. Any other pair is
      // treated as character offsets and converted by TextPointerUtils.
      if ((start == -1) && (end == -1))
      {
        richTextBox.Selection.Select(doc.ContentEnd,doc.ContentEnd);
        return;
      }
      var s = TextPointerUtils.GetTextPointer(doc,start); 
      var e = TextPointerUtils.GetTextPointer(doc,end); 
      richTextBox.Selection.Select(s,e);
    }

    public void SelectAll()
    {
      richTextBox.SelectAll();
      richTextBox.ScrollToEnd();
    }

    /// <summary>
    /// Created on first use and cached; every caller shares the same wrapper around the box's
    /// selection.
    /// </summary>
    public WpfTextSelection Selection
    {
      get
      {
        if (selection == null)
          selection = new WpfTextSelection(richTextBox);
        return selection;
      }
    }
      
    public void DeleteSelection()
    {
      // With nothing selected, one character after the caret is deleted. DeleteTextInRun returns 0
      // at the end of a run, so the loop walks to the next inline; a LineBreak reached that way is
      // removed as a whole. When a paragraph runs out, the walk continues at the first inline of
      // the next paragraph. For example, with the caret at the end of "ab" followed by a LineBreak
      // and "cd", the break is removed and the lines join.
      if (richTextBox.Selection.IsEmpty)
      {
        Paragraph paragraph  = richTextBox.CaretPosition.Paragraph;
        Inline    inline     = richTextBox.CaretPosition.Parent as Inline;
        TextPointer caretPos = richTextBox.CaretPosition;
        do
        {
          InlineCollection inlines = paragraph.Inlines;      
          if (inline == null)
          {
            inline = paragraph.Inlines.FirstInline;
            if (inline != null)
              caretPos = inline.ContentStart;
          }
          while ((inline != null) && (caretPos.DeleteTextInRun(1) == 0))
          {
            if (inline is LineBreak)
            {
              inlines.Remove(inline);
              break;
            }
            inline = inline.NextInline;
            if (inline == null)
              break;
            caretPos = inline.ContentStart;
          }

          // A non-null inline means something was deleted or a break removed, so the outer loop
          // stops.
          if (inline == null)
            paragraph = paragraph.NextBlock as Paragraph;
          else
            paragraph = null;
        }
        while (paragraph != null);
        return;
      }

      // A non-empty selection is simply replaced with nothing.
      richTextBox.Selection.Text = "";
    }

    private WpfTextSelection   selection;
    private bool               acceptsKeyboard;
    private bool               ignoreNavigation;
    private double             scaleX;
    private double             scaleY;
    private bool               resetParagraphMargin;
    private MenuItem           miFormat;

    public void Dispose()
    {
      // Only the host is disposed; the RichTextBox and the menu are left as they are.
      if (wpfHost != null)
        wpfHost.Dispose();
    } 

    public void AppendText(string text)
    {
      richTextBox.AppendText(text);
    }

    public void InsertText(int startChar, int endChar, string text)
    {
      var doc         = richTextBox.Document;
      var charsToEdit = endChar - startChar;

      // Fast path: only the first Run yielded between the offsets is checked. If its length equals
      // the range length, it is taken as the run covering the range, and its text is replaced so
      // its formatting is kept. For example, offsets 5 to 8 with a 3-character run replace that
      // run's text. Any mismatch, or an empty range, falls through to a TextRange replacement,
      // which inserts at the position when start equals end.
      if (charsToEdit > 0)
        foreach (var inline in TextPointerUtils.InlinesBetween(doc,startChar,endChar))
        {
          if (inline is Run)
          {
            var run = inline as Run;
            if (run.Text.Length != charsToEdit)
              break;
            run.Text = text;
            return;
          }
        }

      var selectionRange = new TextRange(TextPointerUtils.GetTextPointer(doc,startChar),TextPointerUtils.GetTextPointer(doc,endChar));
      selectionRange.Text = text;
    }

    /// <summary>
    /// Same fast path as InsertText, but it recolours the run; an empty or reversed range does
    /// nothing. Alpha and RGB are copied channel by channel into a WPF colour.
    /// </summary>
    public void SetTextColor(int startChar, int endChar, System.Drawing.Color color)
    {
      var doc         = richTextBox.Document;
      var charsToEdit = endChar - startChar;
      if (charsToEdit <= 0)
        return;

      foreach (var inline in TextPointerUtils.InlinesBetween(doc,startChar,endChar))
      {
        if (inline is Run)
        {
          var run = inline as Run;
          if (run.Text.Length != charsToEdit)
            break;
          run.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A,color.R,color.G,color.B));
          return;
        }
      }

      // Otherwise the range is selected briefly, coloured through WpfTextSelection, and the old
      // selection restored. Both selection moves raise selection-changed notifications to the
      // Callback.
      var selectionStart = richTextBox.Selection.Start;
      var selectionEnd   = richTextBox.Selection.End;
      Select(startChar,endChar);
      Selection.Foreground = color;
      richTextBox.Selection.Select(selectionStart,selectionEnd);
    }

    public bool IsPlainText
    {
      // The decision is left to InlinesFormatHelper, run over every inline in the document.
      get { return (new InlinesFormatHelper(TextPointerUtils.EnumInlines(richTextBox.Document)).IsSimpleFormat); }
    }
    
    public string PlainText
    {
      // Concatenates Run text and turns each LineBreak into CRLF. Other inlines and paragraph
      // boundaries add nothing.
      get 
      { 
        string plainText = "";
        foreach (var inline in TextPointerUtils.EnumInlines(richTextBox.Document))
        {
          if (inline is Run)
            plainText += ((Run)inline).Text;
          else if (inline is LineBreak)
            plainText += "\r\n";
        }
        return plainText;
      }
    }

    public IWpfFormattedText Text
    {
      get
      {
        // Builds a new object on each call from the inlines of all blocks and a copy of the stored
        // format. Values read from the first paragraph override that copy, and the result is
        // normalized.
        WpfFormattedText temp = new WpfFormattedText();
        temp.SetInlines(richTextBox.Document.Blocks);
        temp.Format           = format.Duplicate();
        if (richTextBox.Document.Blocks.Count > 0)
        {
          Block b = richTextBox.Document.Blocks.FirstBlock;
          if (b is Paragraph)
            temp.SetFormat(b as Paragraph);
        }
        temp.NormalizeFormat();
        return temp;
      }
      set 
      { 
        // All existing content is replaced by one paragraph with zero padding and margin; its
        // alignment comes from the format's horizontal alignment.
        richTextBox.Document.Blocks.Clear();
        Paragraph p              = new Paragraph();
        p.Padding                = new Thickness(0);
        p.Margin                 = new Thickness(0);
        value.GetInlines(p,true);
        value.GetFormat(p);
        p.TextAlignment          = (System.Windows.TextAlignment)value.Format.HorizontalAlignment;
        richTextBox.Document.Blocks.Add(p);

        // 25.4 mm per inch turns the format's padding, in millimetres, into pixels. If dpiFactor.X
        // times DPI were 254, pixelsPerMmX would be 10, and a 2 mm left padding would become 20
        // px.
        float pixelsPerMmX = dpiFactor.X * WpfRenderer.DPI / 25.4f;
        float pixelsPerMmY = dpiFactor.Y * WpfRenderer.DPI / 25.4f;

        richTextBox.Document.PagePadding = new Thickness(
            value.Format.PaddingLeft * pixelsPerMmX,
            value.Format.PaddingTop * pixelsPerMmY,
            value.Format.PaddingRight * pixelsPerMmX,
            value.Format.PaddingBottom * pixelsPerMmY
                );
        // Keeps a duplicate, which the Text getter duplicates again before using it.
        format = value.Format.Duplicate();
      }
    }

    public double ScaleX
    {
      get { return scaleX; }
      // A render transform doesn't change layout size. Above 1, the layout width is set to the
      // host width divided by the scale, so the scaled box exactly fills the host: a 300 px host
      // at scale 1.5 gets a width of 200, rendered at 300. At 1 or below, the width goes back to
      // automatic and stretches.
      set 
      { 
        scaleX = value;
        if ((wpfHost != null) && value > 1)
        {
          richTextBox.Width = (wpfHost.Size.Width / value);
          richTextBox.HorizontalAlignment = HorizontalAlignment.Left;
        }
        else
        {
          richTextBox.Width = Double.NaN;
          richTextBox.HorizontalAlignment = HorizontalAlignment.Stretch;
        }
        // Layout is brought up to date before the new scale is applied to the transform.
        richTextBox.UpdateLayout();
        (richTextBox.RenderTransform as ScaleTransform).ScaleX = value;
      }
    }

    public double ScaleY
    {
      get { return scaleY; }
      // Vertical counterpart of ScaleX: above 1, the layout height is the host height divided by
      // the scale and the box is aligned to the top.
      set 
      { 
        scaleY = value;
        if ((wpfHost != null) && value > 1)
        {
          richTextBox.Height = (wpfHost.Size.Height / value);
          richTextBox.VerticalAlignment = VerticalAlignment.Top;
        }
        else
        {
          richTextBox.Height = Double.NaN;
          richTextBox.VerticalAlignment = VerticalAlignment.Stretch;
        }
        richTextBox.UpdateLayout();
        (richTextBox.RenderTransform as ScaleTransform).ScaleY = value;

      }
    }

    /// <summary>
    /// When scaleX is below 1, the host is enlarged by its inverse in both directions. At scaleX
    /// 0.5, a 200 by 100 rectangle gives a 400 by 200 host. After the move, scales above 1
    /// recompute the box's layout size from the new host size.
    /// </summary>
    public void     MoveWnd(Rectangle rect)
    {
      double zoom = 1.0;
      if (scaleX < 1.0)
        zoom = 1.0 / scaleX;
      System.Drawing.Size sz = new System.Drawing.Size((int)(zoom * rect.Width), (int)(zoom * rect.Height));
      var rc     = new Rectangle(rect.Location,sz);
      wpfHost.MoveWindow(rc);
      if (scaleX > 1.0)
        richTextBox.Width = (wpfHost.Size.Width / scaleX);
      if (scaleY > 1.0)
        richTextBox.Height = (wpfHost.Size.Height / scaleY);

      richTextBox.UpdateLayout();
  
    }
  }
}
