using System;

using System.Collections.Generic;

using System.Threading;

using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;

using TextAlignment = System.Windows.TextAlignment;

namespace Dorlalix.P5.WPF.Utils.Text
{
	/// <summary>
	/// Représente un texte formaté au format WPF
	/// </summary>
	public sealed class WpfFormattedText : IWpfFormattedText
	{
		/// <summary>
		/// These names are used as resource keys to store flags that TextBlock and Paragraph have
		/// no property for. SetFormat treats the mere presence of a key as true, whatever its
		/// value.
		/// </summary>
		public static readonly string GENERAL_ALIGNMENT = "GeneralAlignment";
		public static readonly string UNDERLINE = "Underline";
		public static readonly string STRIKETHROUGH = "Strikethrough";

		/// <summary>
		/// Size in points. 0 means unset: GetFormat and AdjustSuperscriptSize then leave sizes
		/// alone.
		/// </summary>
		private double fontSize = 0;
		private List<Inline> inlines = new List<Inline>();
		private WpfTextFormat format = new WpfTextFormat();

		/// <summary>
		/// Constructeur par défaut
		/// </summary>
		public WpfFormattedText()
		{
		}

		/// <summary>
		/// Constructeur avec texte sans formatage
		/// </summary>
		/// <param name="plainText"></param>
		public WpfFormattedText(string plainText)
		{
			inlines.Add(new Run(plainText));
		}

		/// <summary>
		/// Crée un <see cref="WpfFormattedText"/> thread-safe pour le thread courant
		/// </summary>
		/// <returns>Le nouvel <see cref="IWpfFormattedText"/> créé</returns>
		public static IWpfFormattedText CreateThreadSafeFormattedText()
		{
			// Only an MTA thread gets the StaHolder wrapper. STA, and any other apartment state,
			// gets the plain object.
			if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
			{
				return new MTAWpfFormattedText();
			}
			else
			{
				return new WpfFormattedText();
			}
		}

		/// <summary>
		/// Crée un <see cref="WpfFormattedText"/> thread-safe avec son texte formaté initialisé sur le texte sans formatage passé en paramètre
		/// </summary>
		/// <param name="plainText">Texte sans formatage</param>
		/// <returns>Le nouvel <see cref="IWpfFormattedText"/> créé</returns>
		public static IWpfFormattedText CreateThreadSafeFormattedText(string plainText)
		{
			if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
			{
				return new MTAWpfFormattedText(plainText);
			}
			else
			{
				return new WpfFormattedText(plainText);
			}
		}

		/// <summary>
		/// Retourne les éléments en ligne dans une collection <see cref="BlockCollection"/>
		/// </summary>
		/// <param name="blocks">Collection de blocks a lire</param>
		public void SetInlines(BlockCollection blocks)
		{
			// Only Paragraph blocks contribute. A LineBreak goes between paragraphs, never before
			// the first, and skipped blocks do not count. The result is appended to the existing
			// inlines without clearing them.
			bool first = true;

			foreach (Block blk in blocks)
			{
				if (blk is Paragraph)
				{
					if (!first)
					{
						inlines.Add(new LineBreak());
					}

					WpfDuplicate.Duplicate<Inline>(TextPointerUtils.EnumInlines(blk), inlines);
					first = false;
				}
			}
		}

		/// <summary>
		/// Retourne les éléments en ligne dans un textblock
		/// </summary>
		/// <param name="textBlock">Texte dans le quel on souhaite récupérer la mise en ligne</param>
		public void SetInlines(TextBlock textBlock)
		{
			// Appends to the existing inlines; it does not replace them.
			WpfDuplicate.Duplicate<Inline>(textBlock.Inlines, inlines);
		}

		/// <summary>
		/// Duplique les éléments en ligne du texte formaté dans un textblock
		/// </summary>
		/// <param name="textBlock">textblock dans lequel on va appliquer la mise en ligne</param>
		/// <param name="duplicateInlines">mettre en vrai si on veut dupliquer et en faux sinon</param>
		public void GetInlines(TextBlock textBlock, bool duplicateInlines)
		{
			// Without duplication, the same Inline objects are added to the TextBlock and shared
			// with this text.
			if (duplicateInlines)
				WpfDuplicate.Duplicate<Inline>(inlines, textBlock.Inlines);
			else
				textBlock.Inlines.AddRange(inlines);

			// Runs over the whole target collection, including inlines it held before this call.
			AdjustSuperscriptSize(textBlock.Inlines);
		}

		/// <summary>
		/// Duplique les éléments en ligne du texte formaté dans un paragraph
		/// </summary>
		/// <param name="paragraph">textblock dans lequel on va appliquer la mise en ligne</param>
		/// <param name="duplicateInlines">mettre en vrai si on veut dupliquer et en faux sinon</param>
		public void GetInlines(Paragraph paragraph, bool duplicateInlines)
		{
			if (duplicateInlines)
				WpfDuplicate.Duplicate<Inline>(inlines, paragraph.Inlines);
			else
				paragraph.Inlines.AddRange(inlines);

			AdjustSuperscriptSize(paragraph.Inlines);
		}

		/// <summary>
		/// Ajuste la taille du texte en munieture ou en indices.
		/// Uniquement si ces inlines n'ont pas de taille spccifique.
		/// </summary>
		/// <param name="inlines">Collection d'inline</param>
		public void AdjustSuperscriptSize(IEnumerable<Inline> inlines)
		{
			foreach (Inline inline in inlines)
			{
				// Only raised or lowered inlines without a local FontSize are resized. Explicit
				// sizes are kept.
				if (fontSize > 0 && inline.BaselineAlignment != System.Windows.BaselineAlignment.Baseline &&
					DependencyProperty.UnsetValue.Equals(inline.ReadLocalValue(TextElement.FontSizeProperty)))
				{
					// Points are converted to device units and then scaled. For example, with DPI
					// 96 and fontSize 12, the base is 12 * 96 / 72 = 16, then multiplied by
					// SUPERSCRIPT_RATIO.
					inline.FontSize = fontSize * WpfRenderer.DPI / 72d * WpfTextSelection.SUPERSCRIPT_RATIO;
				}
			}
		}

		/// <summary>
		/// Méthode ajoutant le texte passé en paramètre a la fin de ce texte formaté.
		/// </summary>
		/// <param name="txt">IWpfFormattedText contenant le texte a ajouter</param>
		public void Append(IWpfFormattedText txt)
		{
			// Only the inlines are copied. The format and font size of txt are not taken over.
			WpfDuplicate.Duplicate<Inline>(txt.Inlines, inlines);
		}

		/// <summary>
		/// Obtient le format à partir du paragraphe
		/// </summary>
		/// <param name="paragraph">paragraphe dont on souhaite obtenir son format</param>
		public void GetFormat(Paragraph paragraph)
		{
			// The cast relies on TextHorizontalAlignment having the same numeric values as
			// TextAlignment.
			paragraph.TextAlignment = (System.Windows.TextAlignment)Format.HorizontalAlignment;
			if (Format.IsGeneralAlignment)
			{
				ResourcesHelper.SetResource(paragraph.Resources, GENERAL_ALIGNMENT, Boolean.TrueString);
			}
			else
			{
				paragraph.Resources.Remove(GENERAL_ALIGNMENT);
			}
			paragraph.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(Format.Background.A, Format.Background.R, Format.Background.G, Format.Background.B));
			// An empty or whitespace family clears the local value, so the paragraph inherits its
			// font.
			if (Format.FontFamily != null && Format.FontFamily.Trim() != "")
			{
				paragraph.FontFamily = new FontFamily(Format.FontFamily);
			}
			else
			{
				paragraph.ClearValue(TextElement.FontFamilyProperty);
			}
			// A zero or NaN size leaves the paragraph's current FontSize untouched; it is not
			// cleared.
			if (!double.NaN.Equals(FontSize) && FontSize > 0)
			{
				paragraph.FontSize = FontSize * WpfRenderer.DPI / 72d;
			}
			paragraph.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(Format.Foreground.A, Format.Foreground.R, Format.Foreground.G, Format.Foreground.B));
			if (Format.IsBold)
			{
				paragraph.FontWeight = FontWeights.Bold;
			}
			else
			{
				paragraph.FontWeight = FontWeights.Normal;
			}
			if (Format.IsItalic)
			{
				paragraph.FontStyle = FontStyles.Italic;
			}
			else
			{
				paragraph.FontStyle = FontStyles.Normal;
			}
			if (Format.IsUnderline)
			{
				ResourcesHelper.SetResource(paragraph.Resources, WpfFormattedText.UNDERLINE, Boolean.TrueString);
			}
			else
			{
				paragraph.Resources.Remove(WpfFormattedText.UNDERLINE);
			}
			if (Format.IsStrikethrough)
			{
				ResourcesHelper.SetResource(paragraph.Resources, WpfFormattedText.STRIKETHROUGH, Boolean.TrueString);
			}
			else
			{
				paragraph.Resources.Remove(WpfFormattedText.STRIKETHROUGH);
			}
			// Decorations are only added when the flag is true. Existing underline or
			// strikethrough on inlines is never removed here.
			foreach (Inline inline in paragraph.Inlines)
			{
				if (Format.IsUnderline)
				{
					DecorationsCollectionHelper.SetDecoration(inline.TextDecorations, TextDecorationLocation.Underline, true);
				}
				if (Format.IsStrikethrough)
				{
					DecorationsCollectionHelper.SetDecoration(inline.TextDecorations, TextDecorationLocation.Strikethrough, true);
				}
			}
		}

		/// <summary>
		/// Obtient le format à partir du textblock
		/// </summary>
		/// <param name="textBlock">textblock dont on souhaite obtenir son format</param>
		public void GetFormat(TextBlock textBlock)
		{
			textBlock.TextAlignment = (System.Windows.TextAlignment)Format.HorizontalAlignment;
			if (Format.IsGeneralAlignment)
			{
				ResourcesHelper.SetResource(textBlock.Resources, GENERAL_ALIGNMENT, Boolean.TrueString);
			}
			else
			{
				textBlock.Resources.Remove(GENERAL_ALIGNMENT);
			}
			// TextBlock also carries vertical alignment and wrapping, which the Paragraph overload
			// has no counterpart for.
			textBlock.VerticalAlignment = (VerticalAlignment)Format.VerticalAlignment;
			textBlock.TextWrapping = (TextWrapping)Format.TextWrap;
			textBlock.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(Format.Background.A, Format.Background.R, Format.Background.G, Format.Background.B));
			if (Format.FontFamily != null && Format.FontFamily.Trim() != "")
			{
				textBlock.FontFamily = new FontFamily(Format.FontFamily);
			}
			else
			{
				textBlock.ClearValue(TextBlock.FontFamilyProperty);
			}
			if (!double.NaN.Equals(FontSize) && FontSize > 0)
			{
				textBlock.FontSize = FontSize * WpfRenderer.DPI / 72d;
			}
			textBlock.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(Format.Foreground.A, Format.Foreground.R, Format.Foreground.G, Format.Foreground.B));
			if (Format.IsBold)
			{
				textBlock.FontWeight = FontWeights.Bold;
			}
			else
			{
				textBlock.FontWeight = FontWeights.Normal;
			}
			if (Format.IsItalic)
			{
				textBlock.FontStyle = FontStyles.Italic;
			}
			else
			{
				textBlock.FontStyle = FontStyles.Normal;
			}
			if (Format.IsUnderline)
			{
				ResourcesHelper.SetResource(textBlock.Resources, WpfFormattedText.UNDERLINE, Boolean.TrueString);
			}
			else
			{
				textBlock.Resources.Remove(WpfFormattedText.UNDERLINE);
			}

			if (Format.IsStrikethrough)
			{
				ResourcesHelper.SetResource(textBlock.Resources, WpfFormattedText.STRIKETHROUGH, Boolean.TrueString);
			}
			else
			{
				textBlock.Resources.Remove(WpfFormattedText.STRIKETHROUGH);
			}

			foreach (Inline inline in textBlock.Inlines)
			{
				if (Format.IsUnderline)
				{
					DecorationsCollectionHelper.SetDecoration(inline.TextDecorations, TextDecorationLocation.Underline, true);
				}
				if (Format.IsStrikethrough)
				{
					DecorationsCollectionHelper.SetDecoration(inline.TextDecorations, TextDecorationLocation.Strikethrough, true);
				}
			}
		}

		/// <summary>
		/// Définie le fomat à partir d'un textblock donné
		/// </summary>
		/// <param name="textBlock">textblock a partir duquel on souhaite définir le format</param>
		public void SetFormat(TextBlock textBlock)
		{
			this.Format.HorizontalAlignment = (TextHorizontalAlignment)textBlock.TextAlignment;
			this.Format.IsGeneralAlignment = textBlock.Resources.Contains(GENERAL_ALIGNMENT);
			this.Format.VerticalAlignment = (TextVerticalAlignment)textBlock.VerticalAlignment;
			this.Format.TextWrap = (TextWrap)textBlock.TextWrapping;
			// Any non-solid brush, or a null one, is stored as fully transparent black, so
			// gradients are lost.
			if (textBlock.Background is SolidColorBrush)
			{
				Format.Background = System.Drawing.Color.FromArgb(((SolidColorBrush)(textBlock.Background)).Color.A, ((SolidColorBrush)(textBlock.Background)).Color.R, ((SolidColorBrush)(textBlock.Background)).Color.G, ((SolidColorBrush)(textBlock.Background)).Color.B);
			}
			else
			{
				Format.Background = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			}
			// This reads the effective value, so an inherited or default family is stored as if it
			// had been set.
			if (textBlock.FontFamily != null)
			{
				Format.FontFamily = textBlock.FontFamily.Source;
			}
			else
			{
				Format.FontFamily = "";
			}
			// Writes the field, not FontSize, so inline sizes are not recomputed. This converts
			// device units back to points: with DPI 96, 16 gives 12.
			fontSize = textBlock.FontSize * 72d / WpfRenderer.DPI;
			if (textBlock.Foreground is SolidColorBrush)
			{
				Format.Foreground = System.Drawing.Color.FromArgb(((SolidColorBrush)(textBlock.Foreground)).Color.A, ((SolidColorBrush)(textBlock.Foreground)).Color.R, ((SolidColorBrush)(textBlock.Foreground)).Color.G, ((SolidColorBrush)(textBlock.Foreground)).Color.B);
			}
			else
			{
				Format.Foreground = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			}
			// Only exactly Bold counts. Other weights, such as SemiBold, read as not bold.
			Format.IsBold = FontWeights.Bold.Equals(textBlock.FontWeight);
			Format.IsItalic = FontStyles.Italic.Equals(textBlock.FontStyle);
			// Presence of the resource key is enough; its stored value is not read.
			Format.IsUnderline = textBlock.Resources.Contains(UNDERLINE);
			Format.IsStrikethrough = textBlock.Resources.Contains(STRIKETHROUGH);
		}

		/// <summary>
		/// Définie le fomat à partir d'un paragraphe donné
		/// </summary>
		/// <param name="paragraph">paragraphe a partir duquel on souhaite définir le format</param>
		public void SetFormat(Paragraph paragraph)
		{
			this.Format.HorizontalAlignment = (TextHorizontalAlignment)paragraph.TextAlignment;
			this.Format.IsGeneralAlignment = paragraph.Resources.Contains(GENERAL_ALIGNMENT);
			if (paragraph.Background is SolidColorBrush)
			{
				Format.Background = System.Drawing.Color.FromArgb(((SolidColorBrush)(paragraph.Background)).Color.A, ((SolidColorBrush)(paragraph.Background)).Color.R, ((SolidColorBrush)(paragraph.Background)).Color.G, ((SolidColorBrush)(paragraph.Background)).Color.B);
			}
			else
			{
				Format.Background = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			}
			if (paragraph.FontFamily != null)
			{
				Format.FontFamily = paragraph.FontFamily.Source;
			}
			else
			{
				Format.FontFamily = "";
			}
			// Same field write and conversion as the TextBlock overload.
			fontSize = paragraph.FontSize * 72d / WpfRenderer.DPI;
			if (paragraph.Foreground is SolidColorBrush)
			{
				Format.Foreground = System.Drawing.Color.FromArgb(((SolidColorBrush)(paragraph.Foreground)).Color.A, ((SolidColorBrush)(paragraph.Foreground)).Color.R, ((SolidColorBrush)(paragraph.Foreground)).Color.G, ((SolidColorBrush)(paragraph.Foreground)).Color.B);
			}
			else
			{
				Format.Foreground = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			}
			Format.IsBold = FontWeights.Bold.Equals(paragraph.FontWeight);
			Format.IsItalic = FontStyles.Italic.Equals(paragraph.FontStyle);
			Format.IsUnderline = paragraph.Resources.Contains(UNDERLINE);
			Format.IsStrikethrough = paragraph.Resources.Contains(STRIKETHROUGH);
		}

		/// <summary>
		/// Returns the live list; callers that modify it change this text.
		/// </summary>
		public ICollection<Inline> Inlines { get { return inlines; } }
		public WpfTextFormat Format
		{
			get
			{
				return format;
			}
			set
			{
				format = value;
			}
		}
		public double FontSize
		{
			get { return fontSize; }
			// Unlike AdjustSuperscriptSize, this overwrites explicit sizes on raised or lowered
			// inlines, except those whose alignment IsAlignmentForIndividualSize accepts.
			set
			{
				fontSize = value;
				foreach (Inline inline in inlines)
				{
					if (inline.BaselineAlignment != System.Windows.BaselineAlignment.Baseline &&
						!WpfTextSelection.IsAlignmentForIndividualSize(inline.BaselineAlignment))
					{
						inline.FontSize = fontSize * WpfTextSelection.SUPERSCRIPT_RATIO * WpfRenderer.DPI / 72d;
					}
				}
			}
		}

		/// <summary>
		/// Retire la propriété de police du texte.
		/// </summary>
		public void ClearInlinesProperty(WpfFormatProperty property)
		{
			new InlinesFormatHelper(inlines).ClearValue(property);
		}

		#region public string ToPlainText()
		/// <summary>
		/// Exporter le texte affiché sous forme de texte brut sans formatage.
		/// </summary>
		/// <returns></returns>
		public string ToPlainText()
		{
			string txt = "";

			foreach (Inline inline in inlines)
			{
				// Only top-level Run and LineBreak inlines contribute. Text inside other inline
				// types, such as spans, is left out.
				if (inline is Run)
				{
					txt += (inline as Run).Text;
				}
				else if (inline is LineBreak)
				{
					// Each LineBreak becomes CRLF.
					txt += "\r\n";
				}
			}
			
			return txt;
		} 
		#endregion

		/// <summary>
		/// Obtient le format présent dans les inlines et le déplace dans l'attribut format
		/// </summary>
		internal void NormalizeFormat()
		{
			InlinesFormatHelper inlinesFormatHelper = new InlinesFormatHelper(inlines);

			// A property is moved into format only when all inlines share one explicit value
			// (IsSet), and it is then cleared from the inlines.
			if (inlinesFormatHelper.FontFamily.IsSet)
			{
				format.FontFamily = inlinesFormatHelper.FontFamily.Value;
				inlinesFormatHelper.ClearValue(WpfFormatProperty.wfpFontFamily);
			}

			if (inlinesFormatHelper.IsItalic.IsSet)
			{
				format.IsItalic = inlinesFormatHelper.IsItalic.Value;
				inlinesFormatHelper.ClearValue(WpfFormatProperty.wfpItalic);
			}

			if (inlinesFormatHelper.IsBold.IsSet)
			{
				format.IsBold = inlinesFormatHelper.IsBold.Value;
				inlinesFormatHelper.ClearValue(WpfFormatProperty.wfpBold);
			}

			if (inlinesFormatHelper.IsUnderline.IsSet)
			{
				format.IsUnderline = inlinesFormatHelper.IsUnderline.Value;
				inlinesFormatHelper.ClearValue(WpfFormatProperty.wfpUnderline);
			}
			else
			{
				// Unlike the other properties, underline and strikethrough are reset to false when
				// not uniform, instead of keeping the previous format value.
				format.IsUnderline = false;
			}

			if (inlinesFormatHelper.IsStrikethrough.IsSet)
			{
				format.IsStrikethrough = inlinesFormatHelper.IsStrikethrough.Value;
				inlinesFormatHelper.ClearValue(WpfFormatProperty.wfpStrikethrough);
			}
			else
			{
				format.IsStrikethrough = false;
			}

			if (inlinesFormatHelper.Foreground.IsSet)
			{
				format.Foreground = inlinesFormatHelper.Foreground.Value;
				inlinesFormatHelper.ClearValue(WpfFormatProperty.wfpForeground);
			}

			if (inlinesFormatHelper.FontSize.IsSet)
			{
				// The inline size is in device units; it is stored back in points.
				fontSize = inlinesFormatHelper.FontSize.Value * 72d / WpfRenderer.DPI;
				inlinesFormatHelper.ClearValue(WpfFormatProperty.wfpFontSize);
			}
		}

		/// <summary>
		/// Détermine si le formatage est toujours celui par défaut
		/// </summary>
		public bool IsPlainText
		{
			get
			{
				InlinesFormatHelper inlinesFormatHelper = new InlinesFormatHelper(inlines);

				// With no inline formatting at all, only the decoration checks below apply.
				if (!inlinesFormatHelper.IsFormatUnset())
				{
					if (!inlinesFormatHelper.PropertyEqualsTo<string>(WpfFormatProperty.wfpFontFamily, format.FontFamily))
					{
						return false;
					}
					// The comparison is made in device units, so fontSize is converted from points
					// first.
					if (!inlinesFormatHelper.PropertyEqualsTo<double>(WpfFormatProperty.wfpFontSize, (fontSize * WpfRenderer.DPI / 72d)))
					{
						return false;
					}
					if (!inlinesFormatHelper.PropertyEqualsTo<System.Drawing.Color>(WpfFormatProperty.wfpForeground, format.Foreground))
					{
						return false;
					}
                    if (!inlinesFormatHelper.PropertyEqualsTo<bool>(WpfFormatProperty.wfpItalic, format.IsItalic))
                    {
                        return false;
                    }
                    if (!inlinesFormatHelper.PropertyEqualsTo<bool>(WpfFormatProperty.wfpBold, format.IsBold))
                    {
                        return false;
                    }
                    if (!inlinesFormatHelper.Background.IsUnset)
                    {
                        return false;
                    }
					// All inlines must sit on the same baseline alignment, and it must be unset.
					if (!inlinesFormatHelper.BaselineAlignment.IsSame || !inlinesFormatHelper.BaselineAlignment.IsUnset)
					{
						return false;
					}
				}

				// Decorations must be uniform across inlines, and overline must be absent or
				// false.
				return inlinesFormatHelper.IsStrikethrough.IsSame &&
				       inlinesFormatHelper.IsUnderline.IsSame &&
				       inlinesFormatHelper.IsOverline.IsSame &&
                       (inlinesFormatHelper.IsOverline.IsUnset || !inlinesFormatHelper.IsOverline.Value);
			}
		}
	}

	/// <summary>
	/// Permet de connaitre des informations relatives à un Inline
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal class InlinesProperty<T>
	{
		public bool IsUnset
		{
			get;
			private set;
		}

		public bool IsSame
		{
			get;
			private set;
		}

		public T Value
		{
			get;
			private set;
		}

		public bool IsSet { get; private set; }

		public InlinesProperty(bool isUnset, bool isSame, T value)
		{
			IsUnset = isUnset;
			IsSame = isSame;
			Value = value;

			// IsSet is true only when every inline has the same explicit value. Value is
			// meaningful only then.
			IsSet = IsSame && !IsUnset;
		}
	}
}
