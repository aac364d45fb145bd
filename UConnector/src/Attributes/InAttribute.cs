/*
 * Defines an empty internal attribute that holds no data or logic.
 */
namespace UConnector.Attributes
{
    internal class InAttribute : System.Attribute
    {
    }
}
