/*
 * Exposes the formatting of a RichTextBox's current selection as nullable properties. Getters read
 * the selection and return null when WPF reports a property as mixed across it. Setters either
 * apply the value to the whole range or walk the blocks or inlines that TextPointerUtils finds
 * between the selection's start and end. Sizes are stored in WPF units and shown in points (1/72
 * inch), converted through WpfRenderer.DPI. Superscript and subscript inlines are kept at
 * SUPERSCRIPT_RATIO of their nominal size, so FontSize and BaselineAlignment both apply or undo
 * that scale.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;

namespace Dorlalix.P5.WPF.Utils.Text
{
    public sealed class WpfTextSelection
    {
        /// <summary>
        /// The box is held by reference and its Selection is read on every access, so this wrapper
        /// always follows the box's current selection instead of a snapshot.
        /// </summary>
        public WpfTextSelection(RichTextBox richTextBox)
        {
            this.richTextBox = richTextBox;
        }

        /// <summary>
        /// Scale applied to inlines whose baseline alignment is not Baseline. FontSize divides by
        /// it to report the nominal size, and the FontSize and BaselineAlignment setters multiply
        /// by it.
        /// </summary>
        public static readonly double SUPERSCRIPT_RATIO = 0.6363636363636;

        #region Implementation

        RichTextBox richTextBox = null;
        /// <summary>
        /// Re-read each time, so every member sees the live selection, which is collapsed to the
        /// caret when nothing is selected.
        /// </summary>
        TextRange TextRange
        {
            get
            {
                return richTextBox.Selection;
            }
        }

        /// <summary>
        /// GetPropertyValue returns UnsetValue when the property differs within the range. In that
        /// case result is left as passed in and false is returned. Otherwise the value is cast to
        /// T, which throws if T does not match the property's type.
        /// </summary>
        bool TryGetRangeProperty<T>(DependencyProperty property, ref T result)
        {
            object value = TextRange.GetPropertyValue(property);
            if(DependencyProperty.UnsetValue.Equals(value))
                return false;
            result = (T)value;
            return true;
        }

        /// <summary>
        /// Hides the mixed case by returning default(T): 0 for double, and Top (value 0) for the
        /// WPF BaselineAlignment enum.
        /// </summary>
        T GetRangeProperty<T>(DependencyProperty property)
        {
            T result = default(T);
            TryGetRangeProperty(property, ref result);
            return result;
        }
        #endregion

        /// <summary>
        /// Counts the characters of the range's plain text, which includes any separators
        /// TextRange.Text puts between paragraphs.
        /// </summary>
        public int Length
        {
            get
            {
                return TextRange.Text.Length;
            }
        }

        /// <summary>
        /// Смещение начала от начала документа
        /// </summary>
        public int StartOffset
        {
            get
            {
                // Offset of the selection start as computed by TextPointerUtils over the whole
                // document.
                return TextPointerUtils.GetIndexInText(richTextBox.Document, TextRange.Start);
            }
        }

        /// <summary>
        /// Смещение конца от начала документа
        /// </summary>
        public int EndOffset
        {
            get
            {
                // Offset of the selection end, measured the same way as StartOffset.
                return TextPointerUtils.GetIndexInText(richTextBox.Document, TextRange.End);
            }
        }

        /// <summary>
        /// Открытие блока изменений
        /// </summary>
        /// <remarks> Блок соответсттвует транзакции </remarks> 
        public IDisposable DeclareChangeBlock()
        {
            // Edits made while the returned object is alive are grouped into one change unit. The
            // caller must dispose it, for example with using, to close the block.
            return richTextBox.DeclareChangeBlock();
        }

        /// <summary>
        /// Имя семейства текущего шрифта
        /// </summary>
        public string FontFamily
        {
            get
            {
                // Placeholder only; it is overwritten when the range has a single font family.
                var value = new FontFamily();
                if(!TryGetRangeProperty(TextElement.FontFamilyProperty, ref value))
                    return null;
                // Source is the family name string, such as the name passed to the setter.
                return value.Source;
            }
            set
            {
                // A null name is ignored. With an empty selection, the font is applied at the
                // caret for text typed next.
                if(value == null) return;
                TextRange.ApplyPropertyValue(TextElement.FontFamilyProperty, new FontFamily(value));
            }
        }

        /// <summary>
        /// Текущий размер шрифта ( 1/72 дюйма )
        /// </summary>
        public double? FontSize
        {
            get
            {
                // Stays null if the selection intersects no inlines, and the getter then returns
                // null.
                double? result = null;
                // Если курсор в одной позиции
                if(TextRange.Start.CompareTo(TextRange.End) == 0)
                {
                    // Caret case: WPF reports the formatting at the caret, and a mixed reading
                    // becomes 0 through GetRangeProperty.
                    result = GetRangeProperty<double>(TextElement.FontSizeProperty);
                    // A mixed reading yields default Top, which is not Baseline, so it also takes
                    // the division below.
                    var alignment = GetRangeProperty<System.Windows.BaselineAlignment>(Inline.BaselineAlignmentProperty);
                    if(alignment != System.Windows.BaselineAlignment.Baseline)
                    {
                        // Undoes the sub/superscript shrink. For example, 7 units / 0.6363636…
                        // gives about 11 units of nominal size.
                        result /= SUPERSCRIPT_RATIO;
                    }
                    // Converts units to points and rounds to two decimals. For example, with a DPI
                    // of 96, 16 units × 72 / 96 = 12 pt.
                    return Math.Round(
                    result.Value * 72 / WpfRenderer.DPI, 2, MidpointRounding.AwayFromZero);
                }
                // пройдемся по инлайнам, которые входят в выделенный текст, соберем их шрифты,
                // убедимся, что шрифты этих инлайнов одинаковые и вернем его
                foreach (Inline inline in TextPointerUtils.IntersectInlines(
                    richTextBox.Document, TextRange.Start, TextRange.End))
                {
                    // Converted to points, and unshrunk below, before comparing, so a 10 pt
                    // superscript and a 10 pt baseline run count as equal.
                    double fontSize = inline.FontSize * 72 / WpfRenderer.DPI;
                    if (inline.BaselineAlignment != System.Windows.BaselineAlignment.Baseline)
                    {
                        fontSize /= SUPERSCRIPT_RATIO;
                    }
                    if (result != null)
                    {
                        // The 0.01 pt tolerance absorbs floating error from dividing by the ratio.
                        if (Math.Abs(fontSize - result.Value) > 0.01)
                            return null;
                    }
                    else
                    {
                        result = fontSize;
                    }
                }
                // Rounded like the caret case; null when no inline was visited.
                return result != null ? Math.Round(result.Value, 2, MidpointRounding.AwayFromZero) : (double?)null;
            }
            set
            {
                // A null size is ignored and nothing is changed.
                if(!value.HasValue) return;
                // Sets the full nominal size, in WPF units, on the whole range first. The shrink
                // step below relies on every run starting at full size; without this step,
                // multiplying would compound sizes that are already scaled.
                TextRange.ApplyPropertyValue(TextElement.FontSizeProperty, value * WpfRenderer.DPI / 72);
                // Если курсор в одной позиции
                if(TextRange.Start.CompareTo(TextRange.End) == 0)
                {
                    // Caret case: if the caret sits in sub/superscript formatting, the full size
                    // just applied is replaced by the shrunk size.
                    System.Windows.BaselineAlignment alignment =
                        GetRangeProperty<System.Windows.BaselineAlignment>(Inline.BaselineAlignmentProperty);
                    if(alignment != System.Windows.BaselineAlignment.Baseline)
                    {
                        // For example, 12 pt at a DPI of 96 gives 16 units, and 16 × 0.6363… ≈
                        // 10.18 units for the caret.
                        TextRange.ApplyPropertyValue(TextElement.FontSizeProperty, value * SUPERSCRIPT_RATIO * WpfRenderer.DPI / 72);
                    }
                }
                else
                {
                    // Selection case: only inlines that are not at Baseline are scaled down, and
                    // baseline runs keep the full size.
                    foreach (Inline inline in TextPointerUtils.InlinesBetween(richTextBox.Document, 
                                                                            TextRange.Start, 
                                                                            TextRange.End))
                    {
                        if (inline.BaselineAlignment != System.Windows.BaselineAlignment.Baseline)
                        {
                            inline.FontSize *= SUPERSCRIPT_RATIO;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Межстрочный интервал
        /// </summary>
        public double? LineHeight
        {
            get
            {
                // Left at 0 unless the blocks agree; a mixed reading returns null.
                double value = 0;
                if (!TryGetRangeProperty(Block.LineHeightProperty, ref value))
                    return null;
                // NaN is WPF's automatic line height. It is reported as 0, which the setter turns
                // back into a cleared value.
                if(Double.NaN.Equals(value))
                    value = 0;
                // Units to points, using the same conversion as FontSize.
                return value * 72 / WpfRenderer.DPI;
            }
            set
            {
                // A null value is ignored.
                if(value == null)
                    return;
                if (value > 0)
                {
                    // Applied per block rather than to the range, so every paragraph the selection
                    // touches gets the spacing, even if only partly selected.
                    foreach (Block block in TextPointerUtils.IntersectBlocks(richTextBox.Document, TextRange.Start, TextRange.End))
                    {
                        block.LineHeight = (double)value * WpfRenderer.DPI / 72;
                    }
                }
                else
                {
                    // Zero or a negative value clears the local LineHeight, so the block falls
                    // back to its inherited or automatic value.
                    foreach (Block block in TextPointerUtils.IntersectBlocks(richTextBox.Document, TextRange.Start, TextRange.End))
                    {
                        block.ClearValue(Block.LineHeightProperty);
                    }
                }
            }
        }
        
        /// <summary>
        /// Красная строка
        /// </summary>
        public double? FirstLineIndent
        {
            get
            {
                double value = 0;
                if(!TryGetRangeProperty(Paragraph.TextIndentProperty, ref value))
                    return null;
                // Converted to points; unlike LineHeight, no NaN mapping is done here.
                return value * 72 / WpfRenderer.DPI;
            }
            set
            {
                // A null value is ignored.
                if(value == null)
                    return;
                if (value > 0)
                {
                    // Only Paragraph blocks get an indent, and other block kinds in the selection
                    // are skipped.
                    foreach(Block block in TextPointerUtils.IntersectBlocks(richTextBox.Document, TextRange.Start, TextRange.End))
                    {
                        if (block is Paragraph)
                            (block as Paragraph).TextIndent = (double)value * WpfRenderer.DPI / 72;
                    }
                }
                else
                {
                    // Zero or a negative value clears the indent on every touched block, so a
                    // negative (hanging) indent cannot be set through this property.
                    foreach (Block block in TextPointerUtils.IntersectBlocks(richTextBox.Document, TextRange.Start, TextRange.End))
                    {
                        block.ClearValue(Paragraph.TextIndentProperty);
                    }
                }
            }
        }
        
        /// <summary>
        /// Начертание полужирным
        /// </summary>
        public bool? IsBold
        {
            get
            {
                var value = new FontWeight();
                if(!TryGetRangeProperty(TextElement.FontWeightProperty, ref value))
                    return null;
                // Only exactly FontWeights.Bold reads as true; other heavy weights such as
                // SemiBold read as false.
                return value.Equals(FontWeights.Bold);
            }
            set
            {
                if(value == null) return;
                // False applies Normal weight rather than clearing the local value.
                if ((bool)value)
                {
                    TextRange.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.Bold);
                }
                else
                {
                    TextRange.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.Normal);
                }
            }
        }
        
        /// <summary>
        /// Подчеркнутый текст
        /// </summary>
        /// <remarks>
        /// Метод проверяет, содержится ли декорация TextDecorations.Underline в свойстве Inline.TextDecorations. 
        /// Если она содержится, то возвращается 'true', если декорация не содержится, то возвращается 'false', 
        /// если же декорация отсутствует хотя бы в одном слове, возвращается 'null'.
        /// </remarks>
        public bool? IsUnderline
        {
            get
            {
                var value = new TextDecorationCollection();
                // A null decoration collection is reported like a mixed selection, as null.
                if(!TryGetRangeProperty(Inline.TextDecorationsProperty, ref value) || value == null)
                    return null;
                foreach (TextDecoration decoration in value)
                {
                    // Any decoration at the Underline location counts, whatever its pen.
                    if (decoration.Location == TextDecorationLocation.Underline)
                        return true;
                }
                // Runs with only a strikethrough or overline read as false.
                return false;
            }
            set
            {
                if(value == null) return;
                // The whole decoration collection is replaced. Setting true or false therefore
                // also drops any strikethrough or overline on the selection.
                TextDecorationCollection decorationCollection = new TextDecorationCollection();
                if (value == true)
                    decorationCollection.Add(TextDecorations.Underline);
                TextRange.ApplyPropertyValue(Inline.TextDecorationsProperty, decorationCollection);
            }
        }

        /// <summary>
        /// Декорация текста
        /// </summary>
        public TextDecorationCollection Decorations
        {
            get
            {
                // Если ничего не выделено, то возвращается текущее свойство
                var value = new TextDecorationCollection();
                // Null when the runs carry different decoration collections.
                if (!TryGetRangeProperty(Inline.TextDecorationsProperty, ref value))
                    return null;
                return value;
            }
            set
            {
                // A null collection is ignored, so this setter cannot remove decorations; pass an
                // empty collection instead.
                if(value == null) return;
                TextRange.ApplyPropertyValue(Inline.TextDecorationsProperty, value);
            }
        }

        /// <summary>
        /// Проверяет, содержит ли декорацию выбранный текст
        /// </summary>
        /// <param name="decoration"> Декорация </param>
        /// <returns> Содержит ли </returns>
        public bool ContainsDecoration(TextDecoration decoration)
        {
            // Scans the runs the selection touches and stops at the first match. An empty result
            // gives false.
            foreach (Inline inline in TextPointerUtils.IntersectInlines(
                            richTextBox.Document, TextRange.Start, TextRange.End))
            {
                foreach(TextDecoration dec in inline.TextDecorations)
                {
                    // Matches by Location only, so any underline matches TextDecorations.Underline
                    // whatever its pen.
                    if (dec.Location == decoration.Location)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Проверяет, различаются ли декорации у выбранного текста
        /// </summary>
        /// <param name="decoration"> Декорация </param>
        /// <returns> Различаются ли </returns>
        /// <remarks> Используется для проверки однотипных свойств </remarks>
        public bool DecorationDiffers(TextDecoration decoration)
        {
            // Holds whether the previous run had the decoration; null until the first run is seen.
            bool? prev = null;
            foreach (Inline inline in TextPointerUtils.IntersectInlines(
                                        richTextBox.Document, TextRange.Start, TextRange.End))
            {
                var current = false;
                foreach(TextDecoration dec in inline.TextDecorations)
                {
                    if (dec.Location == decoration.Location)
                    {
                        current = true;
                        break;
                    }
                }
                // The first run only seeds prev, so a selection with zero or one run never
                // differs.
                if(prev != null)
                {
                    // For example, runs with, with, then without the decoration return true at the
                    // third run.
                    if(current != prev)
                        return true;
                }
                prev = current;
            }
            return false;
        }
        
        /// <summary>
        /// Наклонное начертание
        /// </summary>
        public bool? IsItalic 
        {
            get
            {
                var value = new FontStyle(); 
                if(!TryGetRangeProperty(TextElement.FontStyleProperty, ref value))
                    return null;
                // Only Italic counts; Oblique reads as false.
                return value.Equals(FontStyles.Italic);
            }
            set
            {
                if(value == null) return;
                // False applies Normal rather than clearing the local style.
                if ((bool)value)
                {
                    TextRange.ApplyPropertyValue(TextElement.FontStyleProperty, FontStyles.Italic);
                }
                else
                {
                    TextRange.ApplyPropertyValue(TextElement.FontStyleProperty, FontStyles.Normal);
                }
            }
        }

        #region Цвет
        System.Drawing.Color? GetColorProperty(DependencyProperty property)
        {
            object value = TextRange.GetPropertyValue(property);
            // Null also covers non-solid brushes such as gradients, which have no single color.
            if ((value == null) || 
                value.Equals(DependencyProperty.UnsetValue) || 
                !(value is SolidColorBrush))
                return null;
            SolidColorBrush brush = (SolidColorBrush)value;
            // Only RGB is copied, so the result is always opaque and any brush alpha or opacity is
            // lost.
            return System.Drawing.Color.FromArgb(brush.Color.R, brush.Color.G, brush.Color.B);
        }

        void SetColorProperty(DependencyProperty property, System.Drawing.Color? value)
        {
            if (value != null)
            {
                // The brush is built from RGB only, so alpha in the input color is ignored.
                var color = (System.Drawing.Color)value;
                TextRange.ApplyPropertyValue(property, new SolidColorBrush(
                    Color.FromRgb(color.R, color.G, color.B)));
            }
            else
                TextRange.ApplyPropertyValue(property, null);
        }

        /// <summary>
        /// Цвет фона текста
        /// </summary>
        public System.Drawing.Color? Background
        {
            get
            {
                return GetColorProperty(TextElement.BackgroundProperty);
            }
            set
            {
                SetColorProperty(TextElement.BackgroundProperty, value);
            }
        }

        /// <summary>
        /// Цвет текста
        /// </summary>
        public System.Drawing.Color? Foreground
        {
            get
            {
                return GetColorProperty(TextElement.ForegroundProperty);

            }
            set
            {
                SetColorProperty(TextElement.ForegroundProperty, value);
            }
        }
        #endregion
        
        /// <summary>
        /// Switches line-relative Top and Bottom to the font-relative TextTop and TextBottom; all
        /// other values pass through unchanged.
        /// </summary>
        BaselineAlignment GetAlignmentForIndividualSize(BaselineAlignment baselineAlignment)
        {
            if (baselineAlignment == Dorlalix.P5.WPF.Utils.Text.BaselineAlignment.Top)
                baselineAlignment = Dorlalix.P5.WPF.Utils.Text.BaselineAlignment.TextTop;
            if (baselineAlignment == Dorlalix.P5.WPF.Utils.Text.BaselineAlignment.Bottom)
                baselineAlignment = Dorlalix.P5.WPF.Utils.Text.BaselineAlignment.TextBottom;
            return baselineAlignment;
        }

        /// <summary>
        /// Выравнивание текста шрифтом меньшего размера
        /// </summary>
        /// <param name="baselineAlignment"> Текущее выравнивание </param>
        /// <returns> Выравнивание содержит ли значения BaselineAlignment.TextBotton 
        /// и BaselineAlignment.TextTop </returns>
        public static bool IsAlignmentForIndividualSize(System.Windows.BaselineAlignment baselineAlignment)
        {
            // True only for TextTop and TextBottom, which the BaselineAlignment setter picks for
            // runs that have their own font size.
            return ((baselineAlignment == System.Windows.BaselineAlignment.TextBottom) ||
                            (baselineAlignment == System.Windows.BaselineAlignment.TextTop));
        }

        /// <summary>
        /// Вертикальное выравнивание
        /// </summary>
        public BaselineAlignment? BaselineAlignment
        {
            get
            {
                // Placeholder overwritten on success; a mixed reading returns null.
                var value = System.Windows.BaselineAlignment.Top;
                if(!TryGetRangeProperty(Inline.BaselineAlignmentProperty, ref value))
                    return null;
                // Отличия выравнивания по верху линии и выравнивания по верхнему краю шрифта не имеет смысла.
                if ((value == System.Windows.BaselineAlignment.Top) ||
                    (value == System.Windows.BaselineAlignment.TextTop))
                    return Dorlalix.P5.WPF.Utils.Text.BaselineAlignment.Superscript;
                if ((value == System.Windows.BaselineAlignment.Bottom) ||
                    (value == System.Windows.BaselineAlignment.TextBottom))
                    return Dorlalix.P5.WPF.Utils.Text.BaselineAlignment.Subscript;
                // The remaining values cast directly because the two enums share numbering; for
                // example, WPF Center (1) becomes Center (1).
                return (BaselineAlignment)value;
            }
            set
            {
                // A null value is ignored.
                if(value == null)
                    return;
                var alignment = (BaselineAlignment)value;
                // Superscript и Subscript - условные обозначения
                if (alignment == Dorlalix.P5.WPF.Utils.Text.BaselineAlignment.Superscript)
                    alignment = Dorlalix.P5.WPF.Utils.Text.BaselineAlignment.Top;
                if (alignment == Dorlalix.P5.WPF.Utils.Text.BaselineAlignment.Subscript)
                    alignment = Dorlalix.P5.WPF.Utils.Text.BaselineAlignment.Bottom;
                
                // Defaults used when no inline exists at the selection start, which is then
                // treated as Baseline.
                var prevAlignment = System.Windows.BaselineAlignment.Baseline;
                // Fallback size used only when no inline is found at the start; with an empty
                // selection it then feeds ScaleFontSize.
                var fontSize = 10.666;
                // Only the inline at the selection start decides the previous alignment and the
                // size, even for a selection spanning several runs.
                Inline inline = TextPointerUtils.GetInlineAt(richTextBox.Document, TextRange.Start);
                if (inline != null)
                {
                    prevAlignment = inline.BaselineAlignment;
                    fontSize = inline.FontSize;
                    // ReadLocalValue returns UnsetValue when the run has no size of its own. A run
                    // with a local size gets the font-relative TextTop/TextBottom instead.
                    if (!DependencyProperty.UnsetValue.Equals(inline.ReadLocalValue(TextElement.FontSizeProperty)))
                    {
                        alignment = GetAlignmentForIndividualSize(alignment);
                    }
                }
                TextRange.ApplyPropertyValue(Inline.BaselineAlignmentProperty, (System.Windows.BaselineAlignment)alignment);

                // Moving from Baseline to any other alignment shrinks the text. For example, a
                // 16-unit run set to Superscript becomes about 10.18 units.
                if ((value != Dorlalix.P5.WPF.Utils.Text.BaselineAlignment.Baseline) && (prevAlignment == System.Windows.BaselineAlignment.Baseline))
                {
                    ScaleFontSize(fontSize, SUPERSCRIPT_RATIO);
                }

                // Returning to Baseline from any other alignment enlarges by the inverse ratio,
                // restoring about 16 units. A switch between two non-baseline alignments leaves
                // the size unchanged.
                if ((value == Dorlalix.P5.WPF.Utils.Text.BaselineAlignment.Baseline) && (prevAlignment != System.Windows.BaselineAlignment.Baseline))
                {
                    ScaleFontSize(fontSize, 1 / SUPERSCRIPT_RATIO);
                }
            }
        }
        
        /// <summary>
        /// Масштабирует размер шрифта каждого инлайна выделения (пустому выделению задает fontSize * ratio)
        /// </summary>
        void ScaleFontSize(double fontSize, double ratio)
        {
            // With an empty selection, the scaled size is applied at the caret from fontSize,
            // since there is no run to scale.
            if (TextRange.IsEmpty)
            {
                TextRange.ApplyPropertyValue(TextElement.FontSizeProperty, fontSize * ratio);
                return;
            }
            // Otherwise each run is scaled from its own current size, and the fontSize argument is
            // ignored.
            foreach (Inline inline in TextPointerUtils.InlinesBetween(richTextBox.Document, TextRange.Start, TextRange.End))
            {
                inline.FontSize *= ratio;
            }
        }

        /// <summary>
        /// Горизонтальное выравнивание
        /// </summary>
        public TextAlignment? TextAlignment
        {
            get
            {
                // Placeholder overwritten on success; null when the touched blocks disagree.
                var value = System.Windows.TextAlignment.Left;
                if(!TryGetRangeProperty(Block.TextAlignmentProperty, ref value))
                    return null;
                // Direct cast works because both enums list Left, Right, Center and Justify in the
                // same order.
                return (TextAlignment)value;
            }
            set
            {
                if(value == null)
                    return;
                // Applied per block, so every paragraph the selection touches is realigned as a
                // whole.
                foreach(Block block in TextPointerUtils.IntersectBlocks(richTextBox.Document, TextRange.Start, TextRange.End))
                {
                    block.TextAlignment = (System.Windows.TextAlignment)value.Value;
                }
            }
        }
    }
}
