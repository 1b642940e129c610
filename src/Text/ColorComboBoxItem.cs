/*
 * Shows a color swatch beside its name as a list item and keeps the brush and the name as passed
 * for code that reads the selection. The constructor puts a horizontal panel as the item's
 * Content, with a 25-wide, gray-outlined rectangle filled by the brush, followed by the trimmed
 * name.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Dorlalix.P5.WPF.Utils.Text
{
    public class ColorComboBoxItem : ListBoxItem
    {
        private SolidColorBrush _brush;
        private string _colorName;
        public ColorComboBoxItem(string ColorName, SolidColorBrush brush)
        {
            _brush = brush;

            StackPanel p = new StackPanel();
            // NaN leaves the height automatic, so the panel sizes to its tallest child, the text.
            p.Height = Double.NaN;
            p.Orientation = Orientation.Horizontal;

            Rectangle colorRect = new Rectangle();
            // With automatic height, the swatch stretches to the height of the text beside it.
            colorRect.Height = Double.NaN;
            colorRect.Width = 25;
            colorRect.Fill = brush;
            colorRect.StrokeThickness = 1;
            colorRect.Stroke = Brushes.DarkGray;
            colorRect.Margin = new Thickness(1, 1, 1, 1);

            TextBlock colorText = new TextBlock();
            // The two leading spaces set the label apart from the swatch; a null name throws here.
            colorText.Text = "  " + ColorName.Trim();
            colorText.Height = Double.NaN;
            colorText.Width = Double.NaN;
            colorText.Margin = new Thickness(1, 1, 1, 1);

            p.Children.Add(colorRect);
            p.Children.Add(colorText);

            Content = p;
            _colorName = ColorName;
        }
        /// <summary>
        /// Returns the name untrimmed, unlike the displayed label.
        /// </summary>
        public override string ToString()
        {
            return _colorName;
        }
        public SolidColorBrush Brush
        {
            get { return _brush; }
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool RestrictToListedValues()
        {
            return true;
        }
    }
}
