/*
 * Numbering matches System.Windows.BaselineAlignment value for value, so the two enums cast
 * directly into each other.
 */
namespace Dorlalix.P5.WPF.Utils.Text
{
    public enum BaselineAlignment
    {
        Top = 0,
        Center = 1,
        Bottom = 2,
        Baseline = 3,
        TextTop = 4,
        TextBottom = 5,
        Subscript = 6,
        Superscript = 7,
    }
}
