/*
 * Reads and applies text-selection properties using null for "no single value":
 * GetPropertyValueOrNull turns UnsetValue, which a selection with mixed values returns, and NaN
 * into null, and ApplyPropertyValue does nothing for null, so a mixed value read back and applied
 * leaves the selection unchanged.
 */
using System.Windows;
using System.Windows.Documents;
using System;

namespace Dorlalix.P5.WPF.Utils.Text
{
    public sealed class SelectionHelper
    {
        private TextSelection selection;

        public SelectionHelper(TextSelection selection)
        {
            this.selection = selection;
        }

        public object GetPropertyValueOrNull(DependencyProperty property)
        {
            object value = selection.GetPropertyValue(property);
            if (DependencyProperty.UnsetValue.Equals(value))
            {
                return null;
            }

            if (double.NaN.Equals(value))
            {
                return null;
            }

            return value;
        }

        public void ApplyPropertyValue(DependencyProperty property, object value)
        {
            if (value != null)
            {
                selection.ApplyPropertyValue(property, value);
            }
        }
    }
}
