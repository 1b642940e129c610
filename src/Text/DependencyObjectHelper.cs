/*
 * Sets dependency properties on one object but skips null values, so a null leaves the current
 * property value untouched instead of being written.
 */
using System.Windows;

namespace Dorlalix.P5.WPF.Utils.Text
{
    public sealed class DependencyObjectHelper
    {
        private DependencyObject dependencyObject;

        public DependencyObjectHelper(DependencyObject dependencyObject)
        {
            this.dependencyObject = dependencyObject;
        }

        public void SetValue(DependencyProperty property, object value)
        {
            if (value != null)
            {
                dependencyObject.SetValue(property, value);
            }
        }
    }
}
