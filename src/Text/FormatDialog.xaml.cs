/*
 * A modal dialog that edits character and paragraph formatting for a WpfTextSelection. The
 * constructor reads the selection's current values into a FormatSettings object, fills the
 * localized labels and the option lists, and wires each list, text box and checkbox to write into
 * that object. Each change is also mirrored onto the preview rich text box, so the sample text
 * shows the pending format. Nothing is written back to the edited selection until OK is pressed,
 * when FormatSettings.ApplyToRange copies the pending values onto it.
 */
namespace Dorlalix.P5.WPF.Utils.Text {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Linq;
	using System.Resources;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Effects;
	using System.Windows.Interop;
	using System.Reflection;
	using P5.WinDefs;

	/// <summary>
	/// Interaction logic for FormatDialog.xaml
	/// </summary>
	public partial class FormatDialog: Window {

		/// <summary>
		/// Holds the pending values read from the selection; the handlers below edit it, and it is
		/// applied to the selection only in OnOkButtonClicked.
		/// </summary>
		FormatSettings formatSettings;
		/// <summary>
		/// The range being formatted; when null, OK closes the dialog without applying anything.
		/// </summary>
		WpfTextSelection selection;

		/// <summary>
		/// One SelectionManager per list or combo box; each pairs the displayed labels with the
		/// values that the change handlers cast back.
		/// </summary>
		SelectionManager alignment;
		SelectionManager baselineAlignment;
		SelectionManager foreground;
		SelectionManager fontFamily;
		SelectionManager fontStyle;
		SelectionManager fontSize;
		/// <summary>
		/// Used both for the localized strings and for parsing and formatting every number, so
		/// decimal separators follow the same culture in both directions.
		/// </summary>
		CultureInfo culture;

		//contains lower-cased names of font families
		Map<string,object> fontFamilyNames = new Map<string,object>();

		// The temporary selection containing the preview text
		WpfTextSelection previewSelection;


		/// <summary>
		/// Initializes a new instance of the <see cref="FormatDialog"/> class.
		/// </summary>
		public FormatDialog( WpfTextSelection selection, WpfHost owner ) {
			InitializeComponent();
			
			this.selection = selection;
			// The preview run is selected up front, so later baseline and decoration changes made
			// through previewSelection land on the sample text.
			previewSelection = new WpfTextSelection( PreviewRichTextBox );
			this.PreviewRichTextBox.Selection.Select( this.PreviewRun.ElementStart, this.PreviewRun.ElementEnd );
			
			ResourceManager rm = new ResourceManager( "Dorlalix.P5.Resources.Rsc.Dorlalix.P5.Wpf.Utils",
				typeof( Dorlalix.P5.Resources.Resources ).Assembly );

			culture = Dorlalix.P5.Resources.Resources.INST.CurrentCulture;

			this.Title = rm.GetString( "IDS_WPFU_FORMATDLG_CAPTION", culture );
			this.tabItemFont.Header = rm.GetString( "IDS_WPFU_FORMATDLG_FONT_CAPTION", culture );

			this.labelFont.Content = rm.GetString( "IDS_WPFU_FORMATDLG_FONT_FAMILY", culture );
			this.labelFontStyle.Content = rm.GetString( "IDS_WPFU_FORMATDLG_FONT_STYLE", culture );
			this.labelFontSize.Content = rm.GetString( "IDS_WPFU_FORMATDLG_FONT_SIZE", culture );
			this.labelForeground.Content = rm.GetString( "IDS_WPFU_FORMATDLG_FONT_COLOR", culture );
			this.labelBaselineAlignment.Content = rm.GetString( "IDS_WPFU_FORMATDLG_FONT_ALINGMENT", culture );
			this.labelDecoration.Content = rm.GetString( "IDS_WPFU_FORMATDLG_FONT_MODIFICATION", culture );
			this.StrikethroughCheckBox.Content = rm.GetString( "IDS_WPFU_FORMATDLG_FONT_STRIKETHROUGH", culture );
			this.UnderLineCheckBox.Content = rm.GetString( "IDS_WPFU_FORMATDLG_FONT_UNDERLINE", culture );
			this.OverLineCheckBox.Content = rm.GetString( "IDS_WPFU_FORMATDLG_FONT_OVERLINE", culture );
			this.labelPreview.Content = rm.GetString( "IDS_WPFU_FORMATDLG_FONT_SAMPLE", culture );
			this.buttonCancel.Content = rm.GetString( "IDS_WPFU_FORMATDLG_CANCEL", culture );

			this.tabItemIndents.Header = rm.GetString( "IDS_WPFU_FORMATDLG_INDENTS", culture );
			this.labelAlignment.Content = rm.GetString( "IDS_WPFU_FORMATDLG_INDENTS_ALINGMENT", culture );
			this.labelIndent.Content = rm.GetString( "IDS_WPFU_FORMATDLG_INDENT", culture );
			this.labelFirstLine.Content = rm.GetString( "IDS_WPFU_FORMATDLG_INDENTS_FIRST_LINE", culture );
			this.labelInterval.Content = rm.GetString( "IDS_WPFU_FORMATDLG_INDENTS_LINE_HEIGHT", culture );
			this.labelIntervalValue.Content = rm.GetString( "IDS_WPFU_FORMATDLG_INTERVAL_VALUE", culture );
			
			WindowInteropHelper interop = new WindowInteropHelper(this);
			interop.Owner = owner.Handle;
			// Reads the current extended style and ORs in one flag, leaving every other bit
			// unchanged.
			int exStyle = Win.GetWindowLong( interop.Handle, (int)WinDefs.GWL.EXSTYLE );
			Win.SetWindowLong( interop.Handle, (int)WinDefs.GWL.EXSTYLE,  exStyle|1);
			
			// Empty or whitespace input passes, so the box can be cleared while typing; otherwise
			// the text must parse in the dialog culture to a value from 0 to 409, e.g. "12.5"
			// passes and "410" fails.
			TextBoxFilter.TextFilter doubleFilter = delegate( string s ) { //double
				if( s == null || s.Trim() == "" ) return true;
				double result = 0; //уберем успокаивающий компилятор
				if( !Double.TryParse( s, NumberStyles.Float, culture,out result ) ) return false;
				return ( result >= 0 && result <= 409 );
			};

			// Unlike the double filter, zero is rejected: "0" fails, "1" and "409" pass, and a
			// decimal such as "12.5" fails to parse as an integer.
			TextBoxFilter.TextFilter integerFilter = delegate( string s ) { //integer
				if( s == null || s.Trim() == "" ) return true;
				Int32 result = 0; //уберем успокаивающий компилятор
				if( !Int32.TryParse( s, NumberStyles.Integer, culture, out result ) ) return false;
				return ( result > 0 && result <= 409 );
			};
			new TextBoxFilter( this.FontSizeTextBox, integerFilter );
			new TextBoxFilter( this.tbFirstLineIndent, doubleFilter );
			new TextBoxFilter( this.tbLineHeight, doubleFilter );

			formatSettings = new FormatSettings( selection );

			alignment = new SelectionManager( cbAlignment );
			alignment.AddItem( rm.GetString( "IDS_WPFU_FORMATDLG_ALIGNMENT_LEFT", culture ),
				TextAlignment.Left );
			alignment.AddItem( rm.GetString( "IDS_WPFU_FORMATDLG_ALIGNMENT_RIGHT", culture ),
				TextAlignment.Right );
			alignment.AddItem( rm.GetString( "IDS_WPFU_FORMATDLG_ALIGNMENT_CENTER", culture ),
				TextAlignment.Center );
			alignment.AddItem( rm.GetString( "IDS_WPFU_FORMATDLG_ALIGNMENT_JUSTIFY", culture ),
				TextAlignment.Justify );
			// The handler is attached only after this call, so setting the initial value cannot
			// run it.
			alignment.SetSelection( formatSettings.TextAlignment );
			alignment.OnSelectionChanged += delegate( object newSelectedItem ) {
				formatSettings.TextAlignment = (TextAlignment)newSelectedItem;
			};
			
			baselineAlignment = new SelectionManager( cbBaselineAlignment );
			baselineAlignment.AddItem( rm.GetString( "IDS_WPFU_FORMATDLG_BASELINE", culture ),
				BaselineAlignment.Baseline );
			baselineAlignment.AddItem( rm.GetString( "IDS_WPFU_FORMATDLG_SUBSCRIPT", culture ),
				BaselineAlignment.Subscript );
			baselineAlignment.AddItem( rm.GetString( "IDS_WPFU_FORMATDLG_SUPERSRCIPT", culture ),
				BaselineAlignment.Superscript );
			// Here the handler is attached before the initial SetSelection, so if SetSelection
			// raises the event, the preview's baseline is set up right away.
			baselineAlignment.OnSelectionChanged += delegate( object newItem ) {
				formatSettings.BaselineAlignment = ( BaselineAlignment ) newItem;
				// Установка выравнивания элемента
				UpdateBaselineAlignment();
			};
			baselineAlignment.SetSelection( formatSettings.BaselineAlignment );

			foreground = new SelectionManager( cbTextColor );
			// Reads every public static property of Brushes and keeps only those typed as
			// SolidColorBrush.
			foreach( PropertyInfo propertyInfo in typeof( Brushes ).GetProperties() ) {
				//seeking for colors only
				if( typeof(SolidColorBrush) == propertyInfo.PropertyType ) {
					SolidColorBrush brush = (SolidColorBrush)propertyInfo.GetValue(null, null);
					// Several named brushes can share one color; the ContainsItem check keeps only
					// the first name for each color, so each color appears once in the list.
					if( !foreground.ContainsItem( brush.Color ) ) {
						foreground.AddItem( new ColorComboBoxItem( propertyInfo.Name, brush ), brush.Color );
					}
				}
			}
			foreground.OnSelectionChanged += delegate( object newSelectedItem ) {
				Color c = (Color)newSelectedItem;
				// A new brush is built from the chosen color rather than reusing the shared one
				// from Brushes.
				formatSettings.Foreground = new SolidColorBrush( c );
				Preview.SetValue( TextElement.ForegroundProperty, formatSettings.Foreground );
			
			};
			
			// A null foreground leaves the combo box without a selection.
			if( formatSettings.Foreground != null ) foreground.SetSelection( formatSettings.Foreground.Color );
			
			fontFamily = new SelectionManager( FontFamilyListBox );
			foreach( string name in FontCollection.INST.FontFamilies ) {
				FontFamily ff = new FontFamily( name );
				fontFamily.AddItem( name, ff );
				fontFamilyNames.Add( name.ToLower(), ff );
			}

			fontFamily.OnSelectionChanged += delegate( object newSelectedItem ) {
				// Null arrives when the list loses its selection, and it is ignored so the
				// settings keep the last family.
				if( newSelectedItem != null ) {
					FontFamily font = (FontFamily)newSelectedItem;
					txtFontFamily.Text = font.ToString();
					formatSettings.FontFamily = font;
					Preview.SetValue( TextElement.FontFamilyProperty, formatSettings.FontFamily );
				}
			};
			fontFamily.SetSelection( formatSettings.FontFamily );

			txtFontFamily.GotKeyboardFocus += delegate( object o, KeyboardFocusChangedEventArgs args ) {
				txtFontFamily.SelectAll();
			};
			txtFontFamily.TextChanged += delegate( object o, TextChangedEventArgs args ) {
				// Only an exact, case-insensitive full name selects a family; partial input such
				// as "ari" changes nothing.
				string input = txtFontFamily.Text.ToLower();
				if( fontFamilyNames.ContainsKey( input ) ) {
					object ffamily = fontFamilyNames.GetValue( input );
					fontFamily.SetSelection( ffamily );
					// Moves the caret to the end of the typed text so typing can continue.
					txtFontFamily.Select( input.Length, input.Length );
				}
			};
			txtFontFamily.PreviewKeyDown += delegate( object sender, KeyEventArgs e ) {
				// Up and Down in the text box move the list selection, so the user can browse
				// without leaving the box.
				this.UpdateListBox( FontFamilyListBox, e.Key );
			};

			fontStyle = new SelectionManager( lbFontStyle );
			fontStyle.AddItem( rm.GetString( "IDS_WPFU_FORMATDLG_FONT_NORMAL", culture ), P5FontStyle.fsNormal );
			fontStyle.AddItem( rm.GetString( "IDS_WPFU_FORMATDLG_FONT_BOLD", culture ), P5FontStyle.fsBold );
			fontStyle.AddItem( rm.GetString( "IDS_WPFU_FORMATDLG_FONT_ITALIC", culture ), P5FontStyle.fsItalic );
			fontStyle.AddItem( rm.GetString( "IDS_WPFU_FORMATDLG_FONT_BOLDITALIC", culture ), P5FontStyle.fsBoldItalic );
			// When both values are known, Normal is preselected before the handler is attached;
			// the checks below then override it for bold or italic.
			if( formatSettings.FontStyle != null && formatSettings.FontWeight != null ) {
				fontStyle.SetSelection( P5FontStyle.fsNormal );
				txtFontStyle.Text = lbFontStyle.SelectedItem.ToString();
			}
			fontStyle.OnSelectionChanged += delegate( object newSelectedItem ) {
				if( newSelectedItem != null ) {
					P5FontStyle pfs = (P5FontStyle)newSelectedItem;

					// Both properties are reset first, so leaving Bold for Italic does not keep
					// the bold weight. For example, fsBoldItalic ends with Bold weight and Italic
					// style.
					formatSettings.FontWeight = FontWeights.Normal;
					formatSettings.FontStyle = FontStyles.Normal;
					txtFontStyle.Text = lbFontStyle.SelectedItem.ToString();

					if( P5FontStyle.fsBoldItalic == pfs || P5FontStyle.fsBold == pfs )
						formatSettings.FontWeight = FontWeights.Bold;
					if( P5FontStyle.fsBoldItalic == pfs || P5FontStyle.fsItalic == pfs )
						formatSettings.FontStyle = FontStyles.Italic;
					Preview.SetValue( TextElement.FontStyleProperty, formatSettings.FontStyle );
					Preview.SetValue( TextElement.FontWeightProperty, formatSettings.FontWeight );
				}
			};
			// Bold and italic together map to one entry; otherwise each check picks its own entry,
			// and italic wins if both were somehow true.
			if( formatSettings.FontWeight == FontWeights.Bold && formatSettings.FontStyle == FontStyles.Italic )
				fontStyle.SetSelection( P5FontStyle.fsBoldItalic );
			else {
				if( formatSettings.FontWeight == FontWeights.Bold ) fontStyle.SetSelection( P5FontStyle.fsBold );
				if( formatSettings.FontStyle == FontStyles.Italic ) fontStyle.SetSelection( P5FontStyle.fsItalic );
			}

			txtFontStyle.GotKeyboardFocus += delegate( object o, KeyboardFocusChangedEventArgs args ) {
				txtFontStyle.SelectAll();
			};

			txtFontStyle.TextChanged += delegate( object o, TextChangedEventArgs args ) {
				//the function reacts only for strictly correct name
				foreach( object item in lbFontStyle.Items ) {
					// Compares whole names case-insensitively, so "bold" selects the Bold entry
					// and "bol" selects nothing.
					if( item.ToString().ToLower() == txtFontStyle.Text.ToLower() ) {
						lbFontStyle.SelectedItem = item;
						int textLength = item.ToString().Length;
						txtFontStyle.Select( textLength, textLength );
						break;
					}
				}
			};
			txtFontStyle.PreviewKeyDown += delegate( object sender, KeyEventArgs e ) {
				this.UpdateListBox( lbFontStyle, e.Key );
			}; 
			

			fontSize = new SelectionManager( FontSizeListBox );
			for( int i = 0; i < CommonlyUsedFontSizes.Length; i++ ) {
				// Labels use up to two decimals in the dialog culture; every value in the table is
				// whole, so the labels show plain numbers such as "12".
				fontSize.AddItem( CommonlyUsedFontSizes[i].ToString( "0.##", culture ),
					CommonlyUsedFontSizes[ i ] );
			}
			fontSize.OnSelectionChanged += delegate( object newSelectedItem ) { 
				formatSettings.FontSize = (Double)newSelectedItem;
				if( formatSettings.FontSize != null ) {
					this.FontSizeTextBox.Text = Math.Round(
						(Double)formatSettings.FontSize ).ToString( "0.#", culture )
					;

					// The size is treated as points and scaled by WpfRenderer.DPI over 72 for the
					// preview; with a DPI of 96, a size of 12 becomes 16.
					Preview.SetValue( TextElement.FontSizeProperty, formatSettings.FontSize * WpfRenderer.DPI / 72 );
				}
				// UpdateBaselineAlignment clears per-run sizes on the preview, so after a size
				// change it runs again to reapply the chosen sub- or superscript.
				if( cbBaselineAlignment.SelectedItem != null ) {
					UpdateBaselineAlignment();
				}
			};
			if( formatSettings.FontSize != null ) fontSize.SetSelection( formatSettings.FontSize.Value );
			// The text box is also filled directly, so the current size shows here even when it is
			// not one of the list values, e.g. 21.
			if( formatSettings.FontSize != null ) {
				this.FontSizeTextBox.Text = Math.Round(
					(Double)formatSettings.FontSize ).ToString( "0.#", culture )
				;
			}
			FontSizeTextBox.GotKeyboardFocus += delegate( object o, KeyboardFocusChangedEventArgs args ) {
				FontSizeTextBox.SelectAll();
			};

			FontSizeTextBox.PreviewKeyDown += delegate( object sender, KeyEventArgs e ) {
				this.UpdateListBox( FontSizeListBox, e.Key );
			};
			
			
			if( formatSettings.LineHeight != null ) { 
				tbLineHeight.Text = formatSettings.LineHeight.Value.ToString( "0.##", culture );
			}
			tbLineHeight.GotKeyboardFocus += delegate( object o, KeyboardFocusChangedEventArgs args ) {
				tbLineHeight.SelectAll();
			};

			if( formatSettings.FirstLineIndent != null ) {
				tbFirstLineIndent.Text = formatSettings.FirstLineIndent.Value.ToString( "0.##", culture );
			}
			tbFirstLineIndent.GotKeyboardFocus += delegate( object o, KeyboardFocusChangedEventArgs args ) {
				tbFirstLineIndent.SelectAll();
			};
			
			// Runs last, because it needs formatSettings and previewSelection to be set up
			// already.
			SetDecoration();
			
		}

		
		/// <summary>
		/// Moves the list selection one step for Down and Up and ignores other keys. With nothing
		/// selected (index -1), Down selects the first item and Up does nothing; at the last item,
		/// Down does nothing.
		/// </summary>
		private void UpdateListBox( ListBox listBox, Key key ) {

			switch( key ) {
				case Key.Down:
					if( listBox.SelectedIndex < listBox.Items.Count - 1 ) listBox.SelectedIndex += 1;
					break;
				case Key.Up:
					if( listBox.SelectedIndex > 0 ) listBox.SelectedIndex -= 1;
					break;
			}
		}

		/// <summary>
		/// Works only on the inlines inside the preview box's current selection.
		/// </summary>
		private void UpdateBaselineAlignment() {
			// On a preview window

			// 1. Clear existing settings
			foreach( Inline inline in TextPointerUtils.InlinesBetween(
				PreviewRichTextBox.Document,
				PreviewRichTextBox.Selection.Start,
				PreviewRichTextBox.Selection.End )
			) {
				// Clears the local font size and baseline so the runs take the preview's size
				// again, and the previous alignment does not stack with the new one.
				inline.ClearValue( Run.FontSizeProperty );
				inline.ClearValue( Inline.BaselineAlignmentProperty );
			}
			// 2. Apply new baseline settings
			BaselineAlignment alignment = (BaselineAlignment)baselineAlignment.GetSelectedValue();
			// Baseline needs nothing more, because clearing the values above already restores it.
			if( alignment != BaselineAlignment.Baseline ) {
				previewSelection.BaselineAlignment = alignment;
			}
		}


		/// <summary>
		/// Обработчик нажатия "Ок" с записью параметров текста
		/// </summary>
		/// <param name="obj">Объект на котором произвели нажатие (Кнопка)</param>
		/// <param name="args">Параметры события</param>
		private void OnOkButtonClicked( Object obj, RoutedEventArgs args ) {
			// The dialog is closed before the settings are applied, so the selection changes only
			// after the window is gone.
			this.DialogResult = true;
			this.Close();

			if( selection != null ) formatSettings.ApplyToRange( selection );
		}

		/// <summary>
		/// Обработчик нажатия "Отмена" без записи параметров текста
		/// </summary>
		/// <param name="obj">Объект на котором произвели нажатие (Кнопка)</param>
		/// <param name="args">Параметры события</param>
		private void OnCancelButtonClicked( Object obj, RoutedEventArgs args ) {
			this.DialogResult = false;
			this.Close();
		}

		/// <summary>
		/// Управление состоянием декораций текста
		/// </summary>
		private void SetDecoration() {
			if( formatSettings.TextDecorationCollection != null ) {
				bool strikethrough = false, underline = false, overline = false;
				foreach( TextDecoration td in formatSettings.TextDecorationCollection ) {
					if( td.Location == TextDecorationLocation.Strikethrough ) strikethrough = true;
					if( td.Location == TextDecorationLocation.Underline ) underline = true;
					if( td.Location == TextDecorationLocation.OverLine ) overline = true;
				}
				StrikethroughCheckBox.IsChecked = strikethrough;
				UnderLineCheckBox.IsChecked = underline;
				OverLineCheckBox.IsChecked = overline;
				// Only in this branch is the existing collection shown in the preview as is; the
				// other branch rebuilds it from the checkboxes.
				previewSelection.Decorations = formatSettings.TextDecorationCollection;
			} else {
				if( formatSettings.StrikethroughDiffers ) {
					StrikethroughCheckBox.Background = SystemColors.ControlBrush;
				}
				StrikethroughCheckBox.IsChecked = formatSettings.ContainsStrikethrough;
				if( formatSettings.UnderlineDiffers ) {
					UnderLineCheckBox.Background = SystemColors.ControlBrush;
				}
				UnderLineCheckBox.IsChecked = formatSettings.ContainsUnderline;
				if( formatSettings.OverlineDiffers ) {
					OverLineCheckBox.Background = SystemColors.ControlBrush;
				}
				OverLineCheckBox.IsChecked = formatSettings.ContainsOverline;
				// Rebuilds the collection from the checkbox states just set, so the settings and
				// the preview agree with what the checkboxes show.
				this.UpdateDecorations();
			}
		}

		/// <summary>
		/// Обновление состояний декораций текста
		/// </summary>
		private void UpdateDecorations() {
			// Each entry is the first decoration of the matching standard WPF collection. A null
			// IsChecked fails the == true test and counts as unchecked.
			TextDecorationCollection coll = new TextDecorationCollection();
			if(StrikethroughCheckBox.IsChecked == true ) coll.Add( TextDecorations.Strikethrough[ 0 ] );
			if(UnderLineCheckBox.IsChecked==true) coll.Add( TextDecorations.Underline[ 0 ] );
			if(OverLineCheckBox.IsChecked==true ) coll.Add( TextDecorations.OverLine[ 0 ] );
			// The settings and the preview get the same collection instance.
			formatSettings.TextDecorationCollection = coll;
			previewSelection.Decorations = coll;
		}

		/// <summary>
		/// Событие при смене декораций текста (Применеие и снятие подчеркивания, перечеркивания и прочее)
		/// </summary>
		/// <param name="o">Объект на котором произвели нажатие</param>
		/// <param name="args">Параметры события</param>
		private void DecorationsChanged( Object o, RoutedEventArgs args ) {
			// The whole collection is rebuilt from all three checkboxes rather than toggling one
			// entry, so the result depends only on their current states.
			this.UpdateDecorations();
		}

		/// <summary>
		/// Событие при смене разметки строки
		/// </summary>
		/// <param name="sender">Объект на котором произвели нажатие</param>
		/// <param name="args">Параметры события</param>
		private void LineHeightChanged( object sender, TextChangedEventArgs args ) {
			double result = -1;
			// Unparsable or empty text sets the value to null rather than keeping the previous
			// number; this handler does no range check, which is left to the text box filter.
			if( Double.TryParse( tbLineHeight.Text, NumberStyles.Float, culture, out result ) )
				formatSettings.LineHeight = result;
			else formatSettings.LineHeight = null;
		}

		/// <summary>
		/// Событие при выборе отступа первой строки
		/// </summary>
		/// <param name="sender">Объект на котором произвели нажатие</param>
		/// <param name="args">Параметры события</param>
		private void FirstLineIndentChanged( object sender, TextChangedEventArgs args ) {
			double result = -1;
			// Same rule as for line height: any text that fails to parse clears the pending value
			// to null.
			if( Double.TryParse( tbFirstLineIndent.Text, NumberStyles.Float, culture, out result ) )
				formatSettings.FirstLineIndent = result;
			else formatSettings.FirstLineIndent = null;
		}

		/// <summary>
		/// Событие при выборе размера шрифта
		/// </summary>
		/// <param name="size">Объект на котором произвели нажатие</param>
		/// <param name="args">Параметры события</param>
		private void FontSizeChanged( Object size, TextChangedEventArgs args ) {
			Int32 intSize = -1;
			// A failed parse leaves intSize at 0, which the next check rejects, so empty or
			// partial text leaves the size unchanged.
			Int32.TryParse( FontSizeTextBox.Text, NumberStyles.Integer, culture, out intSize ); 
			if( intSize <= 0 ) return; 
			// Selects the matching list entry when the value is in the list; a value such as 21
			// keeps only the typed text.
			fontSize.SetSelection( (double)intSize );

			//put cursor to end
			this.FontSizeTextBox.Select( FontSizeTextBox.Text.Length, FontSizeTextBox.Text.Length );

			formatSettings.FontSize = intSize;
			// Uses the same points-to-preview scaling as the list handler.
			Preview.SetValue( TextElement.FontSizeProperty, formatSettings.FontSize*WpfRenderer.DPI/72 );
		}

		//font sizes
		private static double[] CommonlyUsedFontSizes = new double[] {
				3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,
				22,24,26,28,30,32,34,36,38,
				40,44,48,
				52,56,60,64,68,
				72,76,80,88,96,104,112,120,128,
				136,144,152,160,176,192,208,224,240, 256, 272, 288,
				304, 320, 352, 384,409
			};

		//set the visibility of "indents and interval" tab
		public bool MarginsSetupVisible {
			get {
				// Reports true only for Visible, so both Hidden and Collapsed read as false.
				return this.tabItemIndents.Visibility == Visibility.Visible; 
			} 
			set {
				// False uses Hidden rather than Collapsed, so the tab keeps its place in the
				// layout while it is not shown.
				this.tabItemIndents.Visibility = value ? Visibility.Visible : Visibility.Hidden;
			}
		}
	}
}
