/*
 * Declares paired Load and Save conversions, each taking and returning an object.
 */
namespace Dorlalix.P5.WPF.Utils
{
    public interface ISTAWraperObjectSerializer
    {
        object Load(object value);
        object Save(object value);
    }
}
