using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Windows.Media;

using DrawingColor = System.Drawing.Color;

namespace Dorlalix.P5.WPF.Utils.Text
{
	/// <summary>
	/// Вспомогательный класс Inlines-формата <see cref="WpfFormattedText">Текста</see>.
	/// </summary>
	internal class InlinesFormatHelper
	{
		#region Приватные свойства

		/// <summary>
		/// Последовательность <see cref="Inline">Элементов</see> <see cref="WpfFormattedText">Текста</see>, для которых рассчитывается Inlines-формат.
		/// </summary>
		private IEnumerable<Inline> inlines;
		#endregion

		/// <summary>
		/// Получает флаг, указывающий является ли текущий Inlined-формат Простым.
		/// </summary>
		public bool IsSimpleFormat { get; private set; }

		/// <summary>
		/// Получает Inlines-формат цвета фона <see cref="WpfFormattedText">Текста</see>.
		/// </summary>
		public InlinesProperty<DrawingColor> Background { get; private set; }

		/// <summary>
		/// Получает Inlines-формат цвета текста <see cref="WpfFormattedText">Текста</see>.
		/// </summary>
		public InlinesProperty<DrawingColor> Foreground { get; private set; }

		/// <summary>
		/// Получает Inlines-формат семейства шрифтов <see cref="WpfFormattedText">Текста</see>.
		/// </summary>
		public InlinesProperty<string> FontFamily { get; private set; }

		/// <summary>
		/// Получает Inlines-формат размера шрифта <see cref="WpfFormattedText">Текста</see>.
		/// </summary>
		public InlinesProperty<double> FontSize { get; private set; }

		/// <summary>
		/// Получает Inlines-формат жирного начертания шрифта <see cref="WpfFormattedText">Текста</see>.
		/// </summary>
		public InlinesProperty<bool> IsBold { get; private set; }

		/// <summary>
		/// Получает Inlines-формат курсивного начертания шрифта <see cref="WpfFormattedText">Текста</see>.
		/// </summary>
		public InlinesProperty<bool> IsItalic { get; private set; }

		/// <summary>
		/// Получает Inlines-формат выравнивания <see cref="WpfFormattedText">Текста</see>.
		/// </summary>
		public InlinesProperty<BaselineAlignment> BaselineAlignment { get; private set; }

		/// <summary>
		/// Получает Inlines-формат декорации зачеркивания <see cref="WpfFormattedText">Текста</see>.
		/// </summary>
		public InlinesProperty<bool> IsStrikethrough { get; private set; }

		/// <summary>
		/// Получает Inlines-формат декорации подчеркивания <see cref="WpfFormattedText">Текста</see>.
		/// </summary>
		public InlinesProperty<bool> IsUnderline { get; private set; }

		/// <summary>
		/// Получает Inlines-формат декорации надстрочного подчеркивания <see cref="WpfFormattedText">Текста</see>.
		/// </summary>
		public InlinesProperty<bool> IsOverline { get; private set; }

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="InlinesFormatHelper"/>.
		/// </summary>
		/// <param name="inlines">Последовательность <see cref="Inline">Элементов</see> <see cref="WpfFormattedText">Текста</see>, для которых должен быть рассчитан Inlines-формат.</param>
		public InlinesFormatHelper(IEnumerable<Inline> inlines)
		{
			// The sequence is enumerated once per property below and again by every public method.
			// It must therefore be a collection that can be read repeatedly, not a one-shot
			// iterator.
			this.inlines = inlines;

			// Each check below can only clear this flag. It stays true only if every property is
			// uniform, overline is unset or false, and no run sets a baseline alignment or
			// background.
			IsSimpleFormat = true;

			Background = GetInlinesProperty<DrawingColor>(WpfFormatProperty.wfpBackground);
			IsSimpleFormat &= Background.IsSame;

			Foreground = GetInlinesProperty<DrawingColor>(WpfFormatProperty.wfpForeground);
			IsSimpleFormat &= Foreground.IsSame;

			FontFamily = GetInlinesProperty<string>(WpfFormatProperty.wfpFontFamily);
			IsSimpleFormat &= FontFamily.IsSame;

			FontSize = GetInlinesProperty<double>(WpfFormatProperty.wfpFontSize);
			IsSimpleFormat &= FontSize.IsSame;

			IsBold = GetInlinesProperty<bool>(WpfFormatProperty.wfpBold);
			IsSimpleFormat &= IsBold.IsSame;

			IsItalic = GetInlinesProperty<bool>(WpfFormatProperty.wfpItalic);
			IsSimpleFormat &= IsItalic.IsSame;

			BaselineAlignment = GetInlinesProperty<BaselineAlignment>(WpfFormatProperty.wfpBaselineAlignment);
			IsSimpleFormat &= BaselineAlignment.IsSame;

			IsStrikethrough = GetInlinesProperty<bool>(WpfFormatProperty.wfpStrikethrough);
			IsSimpleFormat &= IsStrikethrough.IsSame;

			IsUnderline = GetInlinesProperty<bool>(WpfFormatProperty.wfpUnderline);
			IsSimpleFormat &= IsUnderline.IsSame;

			IsOverline = GetInlinesProperty<bool>(WpfFormatProperty.wfpOverline);
			IsSimpleFormat &= IsOverline.IsSame;

            IsSimpleFormat = IsSimpleFormat &&
                   ((IsOverline.IsUnset) || (!IsOverline.Value));

			IsSimpleFormat &= BaselineAlignment.IsUnset;

			IsSimpleFormat &= Background.IsUnset;
		}

        /// <summary>
        /// Очищает указанную характеристику Inlines-формата для Текста.
        /// </summary>
        /// <param name="property">Характеристика Inlines-формата, которую нужно очистить.</param>
		public void ClearValue(WpfFormatProperty property)
		{
			// The property must be one of the listed cases. Otherwise runProperty stays null, and
			// DependencyObject.ClearValue rejects a null property. The decoration and baseline
			// cases return early because they do their own clearing.
			DependencyProperty runProperty = null;

			switch (property) 
			{
				case WpfFormatProperty.wfpFontFamily:
					{
						runProperty = TextElement.FontFamilyProperty;
						break;
					}

				case WpfFormatProperty.wfpFontSize:
					{
						runProperty = TextElement.FontSizeProperty;

						// Чтобы текст был на одной линии надо привести к общему знаменателю высотные характеристики
						foreach (var inline in inlines)
						{
							// Only the alignment is rewritten in this loop. The local sizes are
							// removed afterwards by ClearProperty at the end of the method.
							if (inline.BaselineAlignment == System.Windows.BaselineAlignment.TextBottom)
								inline.BaselineAlignment = System.Windows.BaselineAlignment.Bottom;
							if (inline.BaselineAlignment == System.Windows.BaselineAlignment.TextTop)
								inline.BaselineAlignment = System.Windows.BaselineAlignment.Top;
						}

						break;
					}

				case WpfFormatProperty.wfpForeground:
					{
						runProperty = TextElement.ForegroundProperty;
						break;
					}

				case WpfFormatProperty.wfpBackground:
					{
						runProperty = TextElement.BackgroundProperty;
						break;
					}

				case WpfFormatProperty.wfpBold:
					{
						runProperty = TextElement.FontWeightProperty;
						break;
					}

				case WpfFormatProperty.wfpItalic:
					{
						runProperty = TextElement.FontStyleProperty;
						break;
					}

				case WpfFormatProperty.wfpUnderline:
					{
						ClearDecoration(TextDecorationLocation.Underline);
						return;
					}

				case WpfFormatProperty.wfpStrikethrough:
					{
						ClearDecoration(TextDecorationLocation.Strikethrough);
						return;
					}

				case WpfFormatProperty.wfpOverline:
					{
						ClearDecoration(TextDecorationLocation.OverLine);
						return;
					}

				case WpfFormatProperty.wfpBaselineAlignment:
					{
						runProperty = Inline.BaselineAlignmentProperty;

						foreach (var inline in inlines)
						{
							// Alignments without their own size just lose the local size. The
							// others have their size divided by SUPERSCRIPT_RATIO, the same
							// division TryGetRunProperty applies when reading. The alignment is
							// removed in both cases.
							if (!WpfTextSelection.IsAlignmentForIndividualSize(inline.BaselineAlignment))
								inline.ClearValue(TextElement.FontSizeProperty);
							else
								inline.FontSize /= WpfTextSelection.SUPERSCRIPT_RATIO;

							inline.ClearValue(Inline.BaselineAlignmentProperty);
						}
						return;
					}
			}

			ClearProperty(runProperty);
		}


        ///<summary>
        ///Возвращает значения характеристики оформления для элемента <see cref="Run"/>.
        ///</summary>
        ///<param name="run">Элемент для которого нужно получить значение характеристики Inlines-формата.</param>
        ///<param name="property">Характеристика Inlines-формата для которой нужно получить значение.</param>
        ///<param name="result">Полученное значение характеристики оформления для заданного элемента.</param>
        ///<typeparam name="T">Значение возвращается компонентой, соответствующей указанному параметру.</typeparam>
        ///<returns>Истина, если характеристика найдена для заданного элемента, ложь в противном случае.</returns>
		public bool TryGetRunProperty<T>(Run run, WpfFormatProperty property, ref T result)
		{
			// Reads local values only, so inherited or styled formatting counts as absent. T must
			// match the property (string, double, DrawingColor, bool or BaselineAlignment), or the
			// cast throws InvalidCastException. On false, result is left untouched.
			DependencyProperty dp = null;
			Object resultObject = null;
			Object unsetValue = DependencyProperty.UnsetValue;
			switch (property) 
			{
				case WpfFormatProperty.wfpFontFamily:
					{
						dp = TextElement.FontFamilyProperty;
						Object value = run.ReadLocalValue(dp);
						if (unsetValue.Equals(value))
							return false;

						FontFamily fontFamily = (FontFamily)value;
						resultObject = fontFamily.Source;
						result = (T)resultObject;
						return true;
					}

				case WpfFormatProperty.wfpFontSize:
					{
						dp = TextElement.FontSizeProperty;
						Object value = run.ReadLocalValue(dp);
						if (unsetValue.Equals(value))
							return false;

						double res = (double)value;

						// A run with a local non-Baseline alignment stores a scaled size, and
						// dividing by SUPERSCRIPT_RATIO reports the unscaled one. A local Baseline
						// alignment makes the size count as absent.
						value = run.ReadLocalValue(Inline.BaselineAlignmentProperty);
						if (!unsetValue.Equals(value))
						{
							var baseline = (System.Windows.BaselineAlignment)value;
							if (baseline != System.Windows.BaselineAlignment.Baseline)
							{
								res = res / WpfTextSelection.SUPERSCRIPT_RATIO;
								resultObject = res;
								result = (T)resultObject;
								return true;
							}

							return false;
						}

						resultObject = res;
						result = (T)resultObject;
						return true;
					}

				case WpfFormatProperty.wfpForeground:
					{
						dp = TextElement.ForegroundProperty;

						Object value = run.ReadLocalValue(dp);
						if (unsetValue.Equals(value))
							return false;

						// Non-solid brushes count as absent. The color is copied channel by
						// channel into a System.Drawing color.
						if (!(value is SolidColorBrush))
							return false;

						var color = (value as SolidColorBrush).Color;
						resultObject = DrawingColor.FromArgb(color.A, color.R, color.G, color.B);
						result = (T)resultObject;
						return true;
					}

				case WpfFormatProperty.wfpBackground:
					{
						dp = TextElement.BackgroundProperty;

						Object value = run.ReadLocalValue(dp);
						if (unsetValue.Equals(value))
							return false;

						if (!(value is SolidColorBrush))
							return false;

						var color = (value as SolidColorBrush).Color;
						resultObject = DrawingColor.FromArgb(color.A, color.R, color.G, color.B);
						result = (T)resultObject;
						return true;
					}

				case WpfFormatProperty.wfpBold:
					{
						dp = TextElement.FontWeightProperty; 
						Object value = run.ReadLocalValue(dp);
						if (unsetValue.Equals(value))
							return false;

						// Any weight other than Bold reads as false.
						resultObject = FontWeights.Bold.Equals(value);
						result = (T)resultObject;
						return true;
					}

				case WpfFormatProperty.wfpItalic:
					{
						dp = TextElement.FontStyleProperty;
						Object value = run.ReadLocalValue(dp);
						if (unsetValue.Equals(value))
							return false;

						resultObject = FontStyles.Italic.Equals(value);
						result = (T)resultObject;
						return true;
					}

				case WpfFormatProperty.wfpUnderline:
					{
						dp = Inline.TextDecorationsProperty; 

						// Unlike overline, underline and strikethrough do not check for a local
						// value and always return true, so these two never count as unset.
						resultObject = run.TextDecorations.GetDecoration( TextDecorationLocation.Underline );
						result = (T)resultObject;
						return true;
					}

				case WpfFormatProperty.wfpStrikethrough:
					{
						dp = Inline.TextDecorationsProperty; 

						resultObject = run.TextDecorations.GetDecoration( TextDecorationLocation.Strikethrough );
						result = (T)resultObject;
						return true;
					}

				case WpfFormatProperty.wfpOverline:
					{
						dp = Inline.TextDecorationsProperty; 
						Object value = run.ReadLocalValue(dp);
						if (unsetValue.Equals(value))
							return false;

						resultObject = run.TextDecorations.GetDecoration( TextDecorationLocation.OverLine );
						result = (T)resultObject;
						return true;
					}

				case WpfFormatProperty.wfpBaselineAlignment:
					{
						dp = Inline.BaselineAlignmentProperty; 
						Object value = run.ReadLocalValue(dp);
						if (unsetValue.Equals(value))
							return false;

						System.Windows.BaselineAlignment baseline = (System.Windows.BaselineAlignment)value;
						resultObject = baseline;
						result = (T)resultObject;
						return true;
					}
			}

			return false;
		}

        /// <summary>
        /// Возвращает значения характеристики оформления для элемента <see cref="Run"/>.
        /// </summary>
        /// <param name="run">Элемент для которого нужно получить значение характеристики Inlines-формата.</param>
        /// <param name="property">Характеристика Inlines-формата для которой нужно получить значение.</param>
        /// <typeparam name="T">Значение возвращается компонентой, соответствующей указанному параметру.</typeparam>
        /// <returns>Полученное значение характеристики оформления для заданного элемента.</returns>
		public T GetRunProperty<T>(Run run, WpfFormatProperty property)
		{
			// Returns default(T) when the value is absent, so an unset flag cannot be told from
			// false, or an unset size from 0.
			T result = default(T);
			TryGetRunProperty(run, property, ref result);
			return result;
		}

        /// <summary>
        /// Проверяет, равно ли значение указанной характеристики Inlines-формата в Run-ах Текста указанному значению.
        /// </summary>
        /// <param name="property">Характеристика Inlines-формата.</param>
        /// <param name="value">Значение.</param>
        /// <typeparam name="T">Значение компоненты, соответствующей указанному параметру, равна переданному значению.</typeparam>
		public bool PropertyEqualsTo<T>(WpfFormatProperty property, T value)
		{
			// Runs without a local value and non-Run inlines are ignored. An empty or all-unset
			// sequence gives true.
			foreach (var item in inlines)
			{
				if (item is Run)
				{
					T propValue = default(T);
					bool hasValue = TryGetRunProperty((item as Run), property, ref propValue);
					if (hasValue && !ValuesEqual(propValue, value))
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Проверяет все ли компоненты Inlines-формата являются не установленными для данного Текста.
		/// </summary>
		public bool IsFormatUnset()
		{
			// Checks every inline, not only Runs. An empty sequence gives true.
			foreach (var inline in inlines)
			{
				if (!IsFormatUnset(inline))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Проверяет, все ли компоненты Inlines-формата являются не установленными для данного Элемента.
		/// </summary>
		private bool IsFormatUnset(Inline inline)
		{
			// Only these local values are checked. TextDecorations is not among them, so
			// decorations alone do not make an inline count as formatted.
			Object unsetValue = DependencyProperty.UnsetValue;

			if (!unsetValue.Equals(inline.ReadLocalValue(TextElement.FontFamilyProperty)))
				return false;

			if (!unsetValue.Equals(inline.ReadLocalValue(TextElement.FontStyleProperty)))
				return false;

			if (!unsetValue.Equals(inline.ReadLocalValue(TextElement.FontWeightProperty)))
				return false;

			if (!unsetValue.Equals(inline.ReadLocalValue(TextElement.FontStretchProperty)))
				return false;

			if (!unsetValue.Equals(inline.ReadLocalValue(TextElement.ForegroundProperty)))
				return false;

            if (!unsetValue.Equals(inline.ReadLocalValue(TextElement.BackgroundProperty)))
                return false;

			if (!unsetValue.Equals(inline.ReadLocalValue(TextElement.FontSizeProperty)))
				return false;

			if (!unsetValue.Equals(inline.ReadLocalValue(Inline.BaselineAlignmentProperty)))
				return false;

			return true;
		}

        /// <summary>
        /// Рассчитывает Inlines-формат для заданного свойства.
        /// </summary>
        /// <param name="property">Характеристика Inlines-формата.</param>
        /// <typeparam name="T">Значение возвращается компонентой, соответствующей указанному параметру.</typeparam>
        /// <returns>Inlines-свойство.</returns>
		private InlinesProperty<T> GetInlinesProperty<T>(WpfFormatProperty property)
		{
			// Non-Run inlines are ignored, and the first Run fixes whether a value is expected. A
			// later Run that differs in having a value, or whose value is not ValuesEqual to the
			// first, gives the mixed result (false, false). With no Runs, the result is (true,
			// true, default).
			bool? hasSameProperty = null;

			T value = default(T);
			bool firstSucceeded = false;
			foreach (var item in inlines)
			{
				if (item is Run)
				{
					T newValue = default(T);
					bool hasValue = TryGetRunProperty((item as Run), property, ref newValue);

					if (!hasSameProperty.HasValue)
						hasSameProperty = !hasValue;
					else if (hasSameProperty.Value ^ !hasValue)
						return new InlinesProperty<T>(false, false, default(T));
						
					if (hasValue)
					{
						if (firstSucceeded)
						{
							if (ValuesEqual(value, newValue))
								continue;

							return new InlinesProperty<T>(false, false, default(T));
						}

						firstSucceeded = true;
						value = newValue;
					}
				}
			}

			// The first argument is true only when no Run has a local value.
			return new InlinesProperty<T>(hasSameProperty ?? true, true, value);
		}

        /// <summary>
        /// Значениях равны?
        /// </summary>
        /// <param name="lhs">Первое сравниваемое значение.</param>
        /// <param name="rhs">Второе сравниваемое значение.</param>
		public static bool ValuesEqual(Object lhs, Object rhs)
		{
			// Doubles match within 0.01: 10.0 and 10.009 are equal, 10.0 and 10.02 are not, and
			// NaN never matches. rhs must then also be a boxed double, or unboxing throws.
			if (lhs is double)
			{
				return Math.Abs(((double)lhs) - ((double)rhs)) < 0.01;
			}

			if (lhs == null)
			{
				return rhs == null;
			}

			// Brushes compare by color only; opacity and other brush settings are not compared.
			if (lhs is SolidColorBrush && rhs is SolidColorBrush)
			{
				SolidColorBrush lhsBrush = lhs as SolidColorBrush;
				SolidColorBrush rhsBrush = rhs as SolidColorBrush;
				return lhsBrush.Color == rhsBrush.Color;
			}

			return lhs.Equals(rhs);
		}

        /// <summary>
        /// Очищает указанное свойство для всех элементов Текста.
        /// </summary>
        /// <param name="property">Свойство.</param>
		private void ClearProperty(DependencyProperty property)
		{
			// Clears the property on every inline, not only Runs.
			foreach (var item in inlines)
				item.ClearValue(property);
		}

		private void ClearDecoration(TextDecorationLocation location)
		{
			// Only inlines with a local decoration collection are touched. A new collection is
			// built instead of removing in place, because the local one may be frozen or shared
			// with other inlines.
			foreach (var item in inlines)
			{
				Object colObj = item.ReadLocalValue(Inline.TextDecorationsProperty); 
				if (!DependencyProperty.UnsetValue.Equals(colObj))
				{
					TextDecorationCollection col = (TextDecorationCollection)colObj;

					TextDecoration decoration = col.FirstOrDefault(d => d.Location.Equals(location));
					if (decoration != null)
					{
						TextDecorationCollection newCol = new TextDecorationCollection();
						foreach (var dec in col)
						{
							if (dec.Location != location)
								newCol.Add(dec);
						}

						item.TextDecorations = newCol;
					}

					// An empty local collection is cleared so the inline falls back to inherited
					// decorations. This also clears a local collection that was already empty.
					if (item.TextDecorations.Count == 0)
						item.ClearValue(Inline.TextDecorationsProperty);
				}
			}
		}
	}
}
