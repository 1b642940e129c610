/*
 * Holds optional text formatting read from or written to a WpfTextSelection, where a null value
 * means the setting is left alone. One constructor reads a selection, turning bold and italic
 * flags into FontWeight and FontStyle and GDI+ colors into WPF brushes; another copies an existing
 * instance. ApplyToRange writes the set values back to a selection inside one change block.
 * ApplyToDependencyObject sets them as WPF dependency properties through DependencyObjectHelper,
 * converting font size and first-line indent from points with WpfRenderer.DPI.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using D = System.Drawing;
using Dorlalix.P5.WPF.Utils.Wpf2Gdi;

namespace Dorlalix.P5.WPF.Utils.Text
{
    public sealed class FormatSettings
    {
        public FontFamily FontFamily
        {
            get;
            set;
        }

        public FontStyle? FontStyle
        {
            get;
            set;
        }

        public bool? IsItalic
        {
            get;
            set;
        }

        public FontWeight? FontWeight
        {
            get;
            set;
        }

        public double? FontSize
        {
            get;
            set;
        }

        public TextDecorationCollection TextDecorationCollection
        {
            get;
            set;
        }

        /// <summary>
        /// This and the following Contains/Differs flags are filled only by the selection
        /// constructor, and only when the selection's Decorations is null; neither apply method
        /// reads them.
        /// </summary>
        public bool ContainsUnderline
        {
            get;
            set;
        }

        public bool UnderlineDiffers
        {
            get;
            set;
        }

        public bool ContainsOverline
        {
            get;
            set;
        }

        public bool OverlineDiffers
        {
            get;
            set;
        }

        public bool ContainsStrikethrough
        {
            get;
            set;
        }

        public bool StrikethroughDiffers
        {
            get;
            set;
        }

        public SolidColorBrush Foreground
        {
            get;
            set;
        }

        public double? LineHeight
        {
            get;
            set;
        }

        public double? FirstLineIndent
        {
            get;
            set;
        }

        public TextAlignment? TextAlignment
        {
            get;
            set;
        }

        public BaselineAlignment? BaselineAlignment
        {
            get;
            set;
        }

        public FormatSettings()
        {}

        /// <summary>
        /// Copies references, so FontFamily, TextDecorationCollection and the Foreground brush are
        /// shared with copyMe rather than cloned.
        /// </summary>
        public FormatSettings(FormatSettings copyMe)
        {
            FontFamily = copyMe.FontFamily;
            FontStyle = copyMe.FontStyle;
            FontWeight = copyMe.FontWeight;
            FontSize = copyMe.FontSize;
            TextDecorationCollection = copyMe.TextDecorationCollection;
            ContainsUnderline = copyMe.ContainsUnderline;
            UnderlineDiffers = copyMe.UnderlineDiffers;
            ContainsOverline = copyMe.ContainsOverline;
            OverlineDiffers = copyMe.OverlineDiffers;
            ContainsStrikethrough= copyMe.ContainsStrikethrough;
            StrikethroughDiffers = copyMe.StrikethroughDiffers;
            Foreground = copyMe.Foreground;
            TextAlignment = copyMe.TextAlignment;
            LineHeight = copyMe.LineHeight;
            FirstLineIndent = copyMe.FirstLineIndent;
            BaselineAlignment = copyMe.BaselineAlignment;
        }

        /// <summary>
        /// Each value is taken only when the selection reports one; a null family or color, a flag
        /// without a value, or a NaN number leaves the property null, so the apply methods skip it
        /// later.
        /// </summary>
        public FormatSettings(WpfTextSelection selection)
        {
            if (selection.FontFamily != null)
            {
                FontFamily = new FontFamily(selection.FontFamily);
            }

            if (selection.IsItalic.HasValue)
            {
                if (selection.IsItalic.Value)
                {
                    FontStyle = System.Windows.FontStyles.Italic;
                }
                else
                {
                    FontStyle = System.Windows.FontStyles.Normal;
                }
            }

            if (selection.IsBold.HasValue)
            {
                if (selection.IsBold.Value)
                {
                    FontWeight = System.Windows.FontWeights.Bold;
                }
                else
                {
                    FontWeight = System.Windows.FontWeights.Normal;
                }
            }

            // A null collection sends the code into the per-decoration checks, which compare
            // against the first element of each predefined TextDecorations collection.
            TextDecorationCollection = selection.Decorations;

            if (TextDecorationCollection == null)
            {
                ContainsUnderline = selection.ContainsDecoration(System.Windows.TextDecorations.Underline[0]);
                UnderlineDiffers = selection.DecorationDiffers(System.Windows.TextDecorations.Underline[0]);
                ContainsStrikethrough = selection.ContainsDecoration(System.Windows.TextDecorations.Strikethrough[0]);
                StrikethroughDiffers = selection.DecorationDiffers(System.Windows.TextDecorations.Strikethrough[0]);
                ContainsOverline = selection.ContainsDecoration(System.Windows.TextDecorations.OverLine[0]);
                OverlineDiffers = selection.DecorationDiffers(System.Windows.TextDecorations.OverLine[0]);
            }

            // The GDI+ channels are copied one to one, so A=255, R=0, G=128, B=0 becomes an opaque
            // green SolidColorBrush.
            D.Color? fcolor = selection.Foreground;
                        
            if (fcolor != null)
            {
                D.Color color = selection.Foreground.Value;
                Foreground=new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
            }

            // double.NaN.Equals returns true for a NaN argument, unlike the == operator, so a NaN
            // size is treated as no value and FontSize stays null.
            if (!double.NaN.Equals(selection.FontSize))
            {
                FontSize = selection.FontSize;
            }

            if (!double.NaN.Equals(selection.LineHeight))
            {
                LineHeight = selection.LineHeight;
            }

            if (!double.NaN.Equals(selection.FirstLineIndent))
            {
                FirstLineIndent = selection.FirstLineIndent;
            }

            // These two are copied as they are, with no null or NaN check in this constructor.
            TextAlignment = selection.TextAlignment;
            BaselineAlignment = selection.BaselineAlignment;
        }

        /// <summary>
        /// Only non-null properties are written, all inside the selection's change block, which is
        /// disposed when the using block ends. FontSize and FirstLineIndent are passed unscaled
        /// here, unlike in ApplyToDependencyObject.
        /// </summary>
        public void ApplyToRange(WpfTextSelection sel)
        {
            using (sel.DeclareChangeBlock())
            {
                if (FontFamily != null)
                {
                    sel.FontFamily = FontFamily.Source;
                }
                if (FontSize.HasValue)
                {
                    sel.FontSize = FontSize.Value;
                }
                if (BaselineAlignment.HasValue)
                {
                    sel.BaselineAlignment = BaselineAlignment.Value;
                }
                if (FontStyle.HasValue)
                {
                    // Any style other than Italic, including Oblique, clears italic on the
                    // selection.
                    sel.IsItalic = System.Windows.FontStyles.Italic.Equals(FontStyle);
                }
                if (FontWeight.HasValue)
                {
                    // Any weight other than Bold, such as SemiBold or Black, sets IsBold to false.
                    sel.IsBold = System.Windows.FontWeights.Bold.Equals(FontWeight);
                }
                if (TextDecorationCollection != null)
                {
                    sel.Decorations = TextDecorationCollection;
                }
                if (Foreground != null)
                {
                    // Only the brush's Color is converted back to a GDI+ color; the brush's own
                    // Opacity is not carried over.
                    sel.Foreground = Foreground.Color.ToGdiPlus();
                }
                if (this.TextAlignment.HasValue)
                {
                    sel.TextAlignment = this.TextAlignment.Value;
                }
                if (LineHeight.HasValue)
                {
                    sel.LineHeight = LineHeight.Value;
                }
                if (FirstLineIndent.HasValue)
                {
                    sel.FirstLineIndent = FirstLineIndent.Value;
                }
            }
        }

        /// <summary>
        /// Sets each non-null property on the target through DependencyObjectHelper. Text element
        /// properties and the block, paragraph and inline ones are all sent to the same object.
        /// </summary>
        public void ApplyToDependencyObject(DependencyObject dependencyObject)
        {
            DependencyObjectHelper helper=new DependencyObjectHelper(dependencyObject);
            if (FontFamily != null)
            {
                helper.SetValue(TextElement.FontFamilyProperty, FontFamily);
            }
            if (FontStyle.HasValue)
            {
                helper.SetValue(TextElement.FontStyleProperty, FontStyle);
            }
            if (FontWeight.HasValue)
            {
                helper.SetValue(TextElement.FontWeightProperty, FontWeight);
            }
            // With WpfRenderer.DPI at 96, a FontSize of 12 becomes 12 * 96 / 72 = 16.
            if (FontSize.HasValue)
            {
                // Перевод из пунктов (72 dpi) в нативные пиксели (96 dpi)
                helper.SetValue(TextElement.FontSizeProperty, FontSize * WpfRenderer.DPI / 72);
            }
            if (TextDecorationCollection != null)
            {
                helper.SetValue(Inline.TextDecorationsProperty, TextDecorationCollection);
            }
            if (Foreground != null)
            {
                helper.SetValue(TextElement.ForegroundProperty, Foreground);
            }
            if (TextAlignment.HasValue)
            {
                // The value is already nullable, so the cast leaves it unchanged before it is
                // passed to the helper.
                helper.SetValue(Block.TextAlignmentProperty, (System.Windows.TextAlignment?)TextAlignment);
            }
            if (FirstLineIndent.HasValue)
            {
                // Scaled in the same way as the font size, so an indent of 18 becomes 24 when DPI
                // is 96.
                helper.SetValue(Paragraph.TextIndentProperty, FirstLineIndent * WpfRenderer.DPI / 72);
            }
            // Unlike size and indent, the baseline alignment is an enum and is passed without any
            // scaling.
            if (BaselineAlignment.HasValue)
            {
                helper.SetValue(Inline.BaselineAlignmentProperty, (System.Windows.BaselineAlignment?)BaselineAlignment);
            }
        }
    }
}
